using UnityEngine;

[AddComponentMenu("NGUI/Interaction/VirtualStick")]
public class UIVirtualStick : MonoBehaviour {

    public GameObject target;
    public string pressFunctionName;
    public string releaseFunctionName;
    public bool includeChildren = false;

    public Transform thumb;

    public Vector2 position;

    private Vector3 lastTouchPos;

    // radius of your virtual joystick in Unity Units
    public float radius = 40;

    // The dead zone of your virtual joystick.
    public float deadZone = 2;

    // to scale your position by the radius
    public bool normalize = true;

    void OnPress(bool isPressed) {
        if (this.thumb == null)
            return;
        if (isPressed) {
            // Remembers the knob's resting place so release can put it back; DoDrag measures
            // movement from here.
            this.lastTouchPos = this.thumb.position;
            // Runs before Send so press receivers already see the new position.
            this.DoDrag();
            Send(pressFunctionName);
        } else {
            // Zeroed before Send so release receivers see no input.
            this.position = Vector2.zero;
            this.thumb.position = this.lastTouchPos;
            Send(releaseFunctionName);
        }
    }

    void OnDrag(Vector2 delta) {
        if (this.thumb == null)
            return;
        this.DoDrag();
    }

    private void DoDrag() {
        Ray cameraRay = UICamera.currentCamera.ScreenPointToRay(UICamera.lastTouchPosition);
        // GetPoint(0) is the ray origin, the touch point in world space.
        Vector3 projected = cameraRay.GetPoint(0f);
        Vector3 delta = projected - lastTouchPos;
        if (delta.x != 0f || delta.y != 0f)
        {
            delta = this.thumb.InverseTransformDirection(delta); // to local coordinates
            delta = this.thumb.TransformDirection(delta); // back to world coordinates
            delta.z = 0;
        }

        // Move thumb
        this.thumb.position = lastTouchPos + delta;

        // Flatten to the z = 0 plane
        Vector3 clampedPos = thumb.position;
        clampedPos.z = 0;
        this.thumb.position = clampedPos;

        // calculate axes
        float tMagnitude = thumb.localPosition.magnitude;
        //Check against deadzone
        if (tMagnitude < deadZone)
        {
            // if thumb's position magnitude is less than the deadZone, then set position to 0
            this.thumb.localPosition = Vector2.zero;
            this.position = this.thumb.localPosition;
        }
        // Check outside the deadzone until we reach the range
        else if (tMagnitude >= deadZone && tMagnitude < radius)
        {
            // already within the radius, no clamping needed
            this.position = (Vector2)this.thumb.localPosition;
        }
        // Fixed radius
        else {
            // Keeps direction but caps length; 60 units along x with radius 40 becomes 40.
            this.thumb.localPosition = Vector3.ClampMagnitude(this.thumb.localPosition, this.radius);
            this.position = (Vector2)this.thumb.localPosition;
        }

        // The knob never exceeds radius, so 20 units over radius 40 gives 0.5. With radius 40 and
        // deadZone 2 the InverseLerp factor clamps to 1.
        if(normalize)
        {
            // Finally scale the axes by dividing them by the radius
            this.position = (this.position / radius) * Mathf.InverseLerp(radius, this.deadZone, 1);
        }

    }

    private void Send(string functionName) {
        if (string.IsNullOrEmpty(functionName)) return;
        // The fallback is stored, so later calls reuse this object.
        if (target == null) target = gameObject;

        if (includeChildren)
        {
            // Includes target itself.
            var targets = target.GetComponentsInChildren<Transform>();
            for (int i = 0, imax = targets.Length; i < imax; ++i)
            {
                var t = targets[i];
                t.gameObject.SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
            }
        }
        else
        {
            target.SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
        }


    }

}
