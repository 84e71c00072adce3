/*
 * Turns Unity touches into calls to a single listener, keeping each finger's last position keyed
 * by finger id so that movement can be reported as a delta. Began and Ended pass screen positions,
 * while Moved passes a doubled delta. The Escape key asks the billing system to show its exit
 * dialog whether or not a listener is set.
 */
using System.Collections.Generic;
using UnityEngine;

public class InputPos
{
    public Vector2 m_rPosition;
    public Vector2 m_rDeltaPosition;
}

public class InputSystem : Singleton<InputSystem>
{
    public delegate void Callback(int iFingerId, InputEventType eType, float fX, float fY);
    public Callback OnInputEvent;
    private Dictionary<int, InputPos> m_rInputPosDic = new Dictionary<int, InputPos>();

    public override void Clear()
    {
        OnInputEvent = null;
        m_rInputPosDic.Clear();
    }

    private void Update()
    {
        // With no listener, touches are not tracked at all. A finger already moving when a
        // listener attaches starts from position zero, so its first delta is measured from the
        // screen origin.
        if (OnInputEvent != null)
        {
            if (Input.touchCount > 0)
            {
                foreach (Touch rTouch in Input.touches)
                {
                    InputPos rInputPos = AddInputPos(rTouch.fingerId);

                    // Stationary touches match no case and send nothing.
                    switch (rTouch.phase)
                    {
                        case TouchPhase.Began:
                            rInputPos.m_rPosition = rTouch.position;
                            rInputPos.m_rDeltaPosition = Vector2.zero;
                            OnInputEvent(rTouch.fingerId, InputEventType.IET_BEGAN, rInputPos.m_rPosition.x, rInputPos.m_rPosition.y);
                            break;
                        case TouchPhase.Moved:
                            // A finger moving from (100, 200) to (103, 199) gives (3, -1), doubled
                            // to (6, -2); a zero delta sends no event.
                            rInputPos.m_rDeltaPosition = rTouch.position - rInputPos.m_rPosition;
                            rInputPos.m_rDeltaPosition *= 2.0f;
                            rInputPos.m_rPosition = rTouch.position;
                            if (rInputPos.m_rDeltaPosition.x != 0.0f || rInputPos.m_rDeltaPosition.y != 0.0f)
                                OnInputEvent(rTouch.fingerId, InputEventType.IET_MOVED, rInputPos.m_rDeltaPosition.x, rInputPos.m_rDeltaPosition.y);
                            break;
                        case TouchPhase.Ended:
                        case TouchPhase.Canceled:
                            RemoveInputPos(rTouch.fingerId);
                            OnInputEvent(rTouch.fingerId, InputEventType.IET_ENDED, rTouch.position.x, rTouch.position.y);
                            break;
                    }
                }
            }
        }

        if (Input.GetKeyDown(KeyCode.Escape))
        {
            Singleton<BillingSystem>.Ref.ShowExitDialog();
        }
    }

    public InputPos AddInputPos(int iFingerId)
    {
        InputPos rInputPos;
        if (!m_rInputPosDic.TryGetValue(iFingerId, out rInputPos))
        {
            rInputPos = new InputPos();
            m_rInputPosDic.Add(iFingerId, rInputPos);
        }

        return rInputPos;
    }

    public void RemoveInputPos(int iFingerId)
    {
        if (!m_rInputPosDic.ContainsKey(iFingerId))
            return;

        m_rInputPosDic.Remove(iFingerId);
    }
}
