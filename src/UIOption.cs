/*
 * An option panel whose BGM and SFX checkboxes are bound to GameData values stored as "1" or "0".
 * Changes apply in memory at once, and GameData.Save runs only when the panel is closed after a
 * change.
 */
using UnityEngine;

public class UIOption : MonoBehaviour
{
	public UICheckbox m_rBGM;
	public UICheckbox m_rSFX;

	private bool m_bOptionChanged = false;

	void Awake()
	{
		m_rBGM.isChecked = Singleton<GameData>.Ref.GetGVar("BGM").IVal > 0;
		m_rSFX.isChecked = Singleton<GameData>.Ref.GetGVar("SFX").IVal > 0;
		
	}

	public void OnClose()
	{
		if(m_bOptionChanged)
		{
			// The flag is reset before saving, so closing again without changes does not save a
			// second time.
			m_bOptionChanged = false;

			Singleton<GameData>.Ref.Save();
		}
		
		gameObject.SetActive(false);
	}

	public void OnChangeBGM(bool bChecked)
	{
		Singleton<SoundSystem>.Ref.ToggleBGM(bChecked);
		Singleton<GameData>.Ref.GetGVar("BGM").Val = bChecked ? "1" : "0";
		m_bOptionChanged = true;
	}

	public void OnChangeSFX(bool bChecked)
	{
		Singleton<GameData>.Ref.GetGVar("SFX").Val = bChecked ? "1" : "0";
		m_bOptionChanged = true;
	}
}
