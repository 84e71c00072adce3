/*
 * Pause menu buttons. Only in versus AI is Time.timeScale reset to 1 on resume or end, and ending
 * calls the game's GotoLobby before hiding the menu.
 */
using UnityEngine;

public class UIPauseMenu : MonoBehaviour
{
	public void OnResume()
	{
		switch(Singleton<PlayerData>.Ref.VersusType)
		{
			case VersusType.VT_COLISEUM_1VSAI:
				Time.timeScale = 1f;
				break;
		}

		gameObject.SetActive(false);
	}

	public void OnEnd()
	{
		switch(Singleton<PlayerData>.Ref.VersusType)
		{
			case VersusType.VT_COLISEUM_1VSAI:
				Time.timeScale = 1f;
				break;
		}
		
		Singleton<PlayerData>.Ref.Game.GotoLobby();
		gameObject.SetActive(false);
	}
}
