/*
 * Each frame, turns this object so its forward axis points at the main camera.
 */
using UnityEngine;

public class Billboard : MonoBehaviour
{
    private void Update()
    {
        transform.LookAt(Camera.main.transform.position);
    }
}
