/*
 * Counts rendered frames over windows of roughly one second and writes the count and the current
 * network ping into this object's label. Start hides the object, so nothing is measured or shown
 * until other code activates it.
 */
using UnityEngine;

public class DisplayInfo : MonoBehaviour
{
    private UILabel m_rText = null;
    private float m_fTime = 0;
    private int m_iFps = 0;

    private void Start()
    {
        m_rText = gameObject.GetComponent<UILabel>();
        m_rText.text = string.Empty;
        gameObject.SetActive(false);
    }

    private void Update()
    {
        // The frame that closes a window is not counted before m_iFps restarts at zero; at a
        // steady 60 frames per second the label shows about 60.
        if (Time.timeSinceLevelLoad - m_fTime <= 1.0f)
        {
            m_iFps++;
        }
        else
        {
            m_rText.text = "FPS: " + m_iFps.ToString() + "\nPING: " + PhotonNetwork.GetPing().ToString();
            m_iFps = 0;
            m_fTime = Time.timeSinceLevelLoad;
        }
    }
}
