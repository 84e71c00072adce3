/*
 * Scrolls the material's main texture offset by m_rOffset units per second.
 */
using UnityEngine;

public class ShiftUV : MonoBehaviour
{
    public Vector2 m_rOffset = Vector2.zero;

    private void Update()
    {
        renderer.material.mainTextureOffset += m_rOffset * Time.deltaTime;
    }
}
