/*
 * A toggle for one versus mode. On start it checks itself and reports to its battle tab when its
 * mode is the stored one, and selecting it stores its mode in PlayerData.
 */
using UnityEngine;

public class UIBattleListItem : MonoBehaviour
{
	public GameObject m_rBattleTab;
	public VersusType m_eVersusType;

	protected virtual void Start()
	{
		if(Singleton<PlayerData>.Ref.VersusType == m_eVersusType)
		{
			gameObject.GetComponent<UICheckbox>().isChecked = true;

			if (m_rBattleTab != null)
			{
				m_rBattleTab.SendMessage("OnSelectItem", gameObject, SendMessageOptions.DontRequireReceiver);
			}
		}
	}

	public void OnSelect(bool bSelect)
	{
		if (bSelect)
		{
			Singleton<PlayerData>.Ref.VersusType = m_eVersusType;
		}
	}
}
