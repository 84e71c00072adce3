/*
 * A toggle for one battle type that remembers the versus item last reported under it. Choosing the
 * tab then restores that item's versus mode along with the battle type.
 */
using UnityEngine;

public class UIBattleTab : MonoBehaviour
{
	public GameObject m_rBattleListItem;
	public BattleType m_eBattleType;

	void Start()
	{
		if(Singleton<PlayerData>.Ref.BattleType == m_eBattleType)
		{
			gameObject.GetComponent<UICheckbox>().isChecked = true;
		}
	}

	public void OnSelect(bool bSelect)
	{
		if (bSelect)
		{
			Singleton<PlayerData>.Ref.BattleType = m_eBattleType;

			if (m_rBattleListItem != null)
			{
				Singleton<PlayerData>.Ref.VersusType = m_rBattleListItem.GetComponent<UIBattleListItem>().m_eVersusType;
			}
		}
	}

	/// <summary>
	/// UIBattleListItem.Start sends this through SendMessage when that item matches the stored
	/// versus type.
	/// </summary>
	public void OnSelectItem(GameObject rGameObject)
	{
		m_rBattleListItem = rGameObject;
	}
}
