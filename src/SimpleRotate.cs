/*
 * Spins the object about its local Z axis at m_fSpeed degrees per second.
 */
using UnityEngine;

public class SimpleRotate : MonoBehaviour
{
    public float m_fSpeed = 4.0f;

    private void Update()
    {
        transform.Rotate(0.0f, 0.0f, m_fSpeed * Time.deltaTime);
    }
}
