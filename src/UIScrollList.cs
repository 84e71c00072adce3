/*
 * Keeps track of a single selected item in a scrolling list and resets the scroll bar when the
 * list is enabled. Selection goes through SendMessage("OnSelectItem", bool), so items react only
 * if they have a receiver for it.
 */
using UnityEngine;

public class UIScrollList : MonoBehaviour
{
    public UIScrollBar  m_rScrollBar;
    public GameObject   m_rDefaultSelectedItem;
    public bool         m_bOnEnableAtStart = true;

    GameObject          m_rSelectedItem;

//---------------------------------------------------------------------------------------------------

    protected virtual void OnEnable()
    {
        // Setting the flag to false skips exactly one enable, so the default selection and scroll
        // reset are not applied that time; the flag is restored so later enables behave normally.
        if(m_bOnEnableAtStart == false)
        {
            m_bOnEnableAtStart = true;
            return;
        }

        if(m_rDefaultSelectedItem != null)
        {
            OnSelectItem(m_rDefaultSelectedItem);
        }

        if(m_rScrollBar != null)
        {
            m_rScrollBar.scrollValue = 0;
        }
    }

    /// <summary>
    /// The previous item gets false before the new one gets true; reselecting the same item sends
    /// it false and then true.
    /// </summary>
    public void OnSelectItem(GameObject rGameObject)
    {
        if(m_rSelectedItem != null)
        {
            m_rSelectedItem.SendMessage("OnSelectItem", false, SendMessageOptions.DontRequireReceiver);
        }

        rGameObject.SendMessage("OnSelectItem", true, SendMessageOptions.DontRequireReceiver);
        m_rSelectedItem = rGameObject;
    }
}
