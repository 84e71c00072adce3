/*
 * Panel that resets its scroll bar to the start whenever it is enabled and hides itself on close.
 */
using UnityEngine;

public class UISpanner : MonoBehaviour
{
    public UIScrollBar m_rScrollBar;

    protected virtual void OnEnable()
    {
        if(m_rScrollBar != null)
        {
            m_rScrollBar.scrollValue = 0;
        }
    }

    public void OnClose()
    {
        gameObject.SetActive(false);
    }
}
