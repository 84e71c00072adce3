/*
 * Battle list entry that cycles through the three destruction match sizes and shows the chosen
 * size as text. Prev and Next wrap around the range, tick the entry's checkbox and report the
 * entry as selected. On start it takes the size stored in PlayerData, but only when both that size
 * and this entry's type lie in the destruction range.
 */
using UnityEngine;

public class UIPvPListItem : UIBattleListItem
{
    public UILabel m_rVersus;

    protected override void Start()
    {
        // The stored type is adopted and the entry preselected only when both types are
        // destruction sizes; otherwise the base start runs.
        if(m_eVersusType >= VersusType.VT_DESTRUCTION_1VS1 &&
            m_eVersusType <= VersusType.VT_DESTRUCTION_3VS3 &&
            Singleton<PlayerData>.Ref.VersusType >= VersusType.VT_DESTRUCTION_1VS1 &&
            Singleton<PlayerData>.Ref.VersusType <= VersusType.VT_DESTRUCTION_3VS3)
        {
            m_eVersusType = Singleton<PlayerData>.Ref.VersusType;
            m_rVersus.text = GetStringByVersusType(m_eVersusType);
            gameObject.GetComponent<UICheckbox>().isChecked = true;
            if(m_rBattleTab != null)
                m_rBattleTab.
                    SendMessage("OnSelectItem", gameObject, SendMessageOptions.DontRequireReceiver);
        }
        else
        {
            base.Start();
        }
    }

    public void OnPrev()
    {
        // Steps down one size and wraps from 1 vs 1 to 3 vs 3; the clamp keeps the result in
        // range.
        if (m_eVersusType > VersusType.VT_DESTRUCTION_1VS1)
            m_eVersusType = (VersusType)Mathf.Clamp((int)m_eVersusType - 1, (int)VersusType.VT_DESTRUCTION_1VS1, (int)VersusType.VT_DESTRUCTION_3VS3);
        else
            m_eVersusType = VersusType.VT_DESTRUCTION_3VS3;
        m_rVersus.text = GetStringByVersusType(m_eVersusType);
        gameObject.GetComponent<UICheckbox>().isChecked = true;
        OnSelect(true);
    }

    public void OnNext()
    {
        // Steps up one size and wraps from 3 vs 3 back to 1 vs 1.
        if (m_eVersusType < VersusType.VT_DESTRUCTION_3VS3)
            m_eVersusType = (VersusType)Mathf.Clamp((int)m_eVersusType + 1, (int)VersusType.VT_DESTRUCTION_1VS1, (int)VersusType.VT_DESTRUCTION_3VS3);
        else
            m_eVersusType = VersusType.VT_DESTRUCTION_1VS1;
        m_rVersus.text = GetStringByVersusType(m_eVersusType);
        gameObject.GetComponent<UICheckbox>().isChecked = true;
        OnSelect(true);
    }

    public string GetStringByVersusType(VersusType eVersusType)
    {
        switch (eVersusType)
        {
            case VersusType.VT_DESTRUCTION_1VS1: return "1 vs 1";
            case VersusType.VT_DESTRUCTION_2VS2: return "2 vs 2";
            case VersusType.VT_DESTRUCTION_3VS3: return "3 vs 3";
            // Types outside the destruction range show an empty label.
            default: return string.Empty;
        }
    }
}
