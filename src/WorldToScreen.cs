/*
 * Keeps a UI object over a world target. Each frame the target's position is mapped through the
 * main camera to viewport space and back out through the UI camera, and the object can optionally
 * shrink with distance.
 */
using UnityEngine;


public class WorldToScreen : MonoBehaviour
{
    //-------------------------------------
    private Camera    m_rCamera   = null;
    private Transform m_rTarget   = null;
    private bool      m_bUseScale = false;


    public Transform Target
    {
        set
        {
            m_rTarget = value;
            // Places the object at once, so the value must not be null; Update tolerates a target
            // that later becomes null.
            transform.position = GetScreenPointByWorldPoint(m_rTarget.position);
        }
    }

    public bool UseScale { set { m_bUseScale = value; } }


    //-------------------------------------
    private void Awake()
    {
        m_rCamera = NGUITools.FindCameraForLayer(LayerMask.NameToLayer("UI"));
    }

    private void Update()
    {
        if(m_rTarget == null)
        {
            return;
        }

        transform.position = GetScreenPointByWorldPoint(m_rTarget.position);

        if(m_bUseScale)
        {
            float fDis = Vector3.Distance(m_rTarget.position, Camera.main.transform.position);

            if(fDis < 5.0f)
            {
                transform.localScale = Vector3.one;
            }
            else
            {
                // Shrinks linearly from 1 at 5 units to a floor of 0.3. At 15 units, 1 - 10/25
                // gives 0.6, and from 22.5 units on the scale stays at 0.3.
                float fScale = Mathf.Max(Mathf.Max(1.0f - (fDis - 5.0f) / 25.0f, 0.0f), 0.3f);
                transform.localScale = new Vector3(fScale, fScale, 1.0f);
            }
        }
    }

    private Vector3 GetScreenPointByWorldPoint(Vector3 rWorldPoint)
    {
        Vector3 rScreenPoint = m_rCamera.ViewportToWorldPoint(Camera.main.WorldToViewportPoint(rWorldPoint));
        // World z is fixed at 1, whatever the target's depth.
        rScreenPoint.z = 1.0f;

        return rScreenPoint;
    }
}
