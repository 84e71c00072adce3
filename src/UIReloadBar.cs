/*
 * Progress bar that fills over a set time and hides itself when done.
 */
using UnityEngine;

public class UIReloadBar : MonoBehaviour
{
    public UILabel m_rText;
    public UISlider m_rTime;

    private float m_fCurTime;
    private float m_fEndTime;

    private void Update()
    {
        m_fCurTime += Time.deltaTime;
        if (m_fCurTime < m_fEndTime)
        {
            // E.g. with an end time of 2 s, after 0.5 s the slider shows 0.25.
            m_rTime.sliderValue = m_fCurTime / m_fEndTime;
        }
        else
        {
            m_rTime.sliderValue = 1.0f;
            gameObject.SetActive(false);
        }
    }

    public void SetReload(object rObject)
    {
        // Expects an array holding a label string and a boxed float duration; any other types make
        // the casts throw.
        object[] rData = (object[])rObject;
        m_rText.text = (string)rData[0];
        m_fCurTime = 0.0f;
        m_fEndTime = (float)rData[1];
    }
}
