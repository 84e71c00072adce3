/*
 * Runs the lobby: it shows and hides the battle, shop, room, option, rank and spanner panels, and
 * starts a match from the stored versus type. Against AI it goes offline and creates a hidden,
 * closed room. The online modes connect if needed, try a random room filtered by a VersusType
 * property, and create an open one when none matches. Photon's room callbacks then either fade out
 * and load a scene or open the room panel for destruction modes, and leaving a room returns to the
 * battle panel.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using Hashtable = ExitGames.Client.Photon.Hashtable;

public class UILobby : MonoBehaviour
{
	public GameObject m_rBattle;
	public GameObject m_rOption;
	public GameObject m_rRank;
	public GameObject m_rMessageBar;
	public GameObject m_rMessageBox;
	public GameObject m_rShop;
	public GameObject m_rSpanner;
	public GameObject m_rRoom;
	public GameObject m_rLoading;


	void Awake()
	{
		// Other lobby items reach this component through PlayerData.Lobby for message boxes and
		// panel access.
		Singleton<PlayerData>.Ref.Lobby = this;
		Singleton<SoundSystem>.Ref.PlayBGM(0);
	}

	void Start()
	{
		StartCoroutine("FadeIn");
	}

	IEnumerator FadeIn()
	{
		UIPanel[] rPanels = m_rLoading.GetComponentsInChildren<UIPanel>();

		foreach (UIPanel rPanel in rPanels)
		{
			TweenAlpha.Begin(rPanel.gameObject, 0.3f, 0f);
		}

		// The wait matches the 0.3 second tween, so the loading panel is hidden only after it has
		// faded to transparent.
		yield return new WaitForSeconds(0.3f);

		m_rLoading.SetActive(false);
	}

	IEnumerator FadeOut(int iVilTid)
	{
		m_rLoading.SetActive(true);

		UIPanel[] rPanels = m_rLoading.GetComponentsInChildren<UIPanel>();

		foreach (UIPanel rPanel in rPanels)
		{
			TweenAlpha.Begin(rPanel.gameObject, 0.3f, 1f);
		}

		// Waiting 0.4 seconds gives the 0.3 second fade time to finish before the systems are
		// cleared and the scene changes.
		yield return new WaitForSeconds(0.4f);

		Singleton<InputSystem>.Ref.Clear();
		Singleton<GObjectSystem>.Ref.Clear();
		Singleton<NetworkSystem>.Ref.Clear();

		// Pausing Photon's message queue holds incoming network messages back from dispatch while
		// the new level loads.
		PhotonNetwork.isMessageQueueRunning = false;

		// The argument is a build scene index. Callers pass Random.Range(8, 12), whose integer
		// upper bound is exclusive, so the value is 8 to 11.
		Application.LoadLevel(iVilTid);
	}

	public void GotoPlay()
	{
		// A negative ROBOT value means no robot is selected, so play is refused with a message.
		if (Singleton<GameData>.Ref.GetGVar("ROBOT").IVal < 0)
		{
			Singleton<PlayerData>.Ref.Lobby.MessageBox(Singleton<TableSystem>.Ref.MessageTable[5][Singleton<GameData>.Ref.GetGVar("LOCALE").IVal].m_strMessage, null, string.Empty, false);
			return;
		}

		switch (Singleton<PlayerData>.Ref.VersusType)
		{
			// Versus AI runs in Photon offline mode, so the room is created locally without a
			// server connection.
			case VersusType.VT_COLISEUM_1VSAI:
				Singleton<NetworkSystem>.Ref.Disconnect();
                PhotonNetwork.offlineMode = true;
                PhotonNetwork.automaticallySyncScene = false;

				CreateRoom();
				break;
			case VersusType.VT_COLISEUM_FFA:
			case VersusType.VT_DESTRUCTION_1VS1:
			case VersusType.VT_DESTRUCTION_2VS2:
			case VersusType.VT_DESTRUCTION_3VS3:
				MessageBar(Singleton<TableSystem>.Ref.MessageTable[0][Singleton<GameData>.Ref.GetGVar("LOCALE").IVal].m_strMessage);

				PhotonNetwork.offlineMode = false;
				PhotonNetwork.automaticallySyncScene = true;

				// Before Connect, JoinRandomRoom is stored as the NetworkSystem callback;
				// JoinRandomRoom clears that callback when it runs.
				if (!PhotonNetwork.connected)
				{
					Singleton<NetworkSystem>.Ref.OnCallback = JoinRandomRoom;
					Singleton<NetworkSystem>.Ref.Connect();
				}
				else
				{
					JoinRandomRoom();
				}
				break;
			// Boss co-op only shows a message and starts no match.
			case VersusType.VT_BOSS_COOP:
				Singleton<PlayerData>.Ref.Lobby.MessageBox(Singleton<TableSystem>.Ref.MessageTable[22][Singleton<GameData>.Ref.GetGVar("LOCALE").IVal].m_strMessage, null, string.Empty, false);
				break;
		}
	}

	public void GotoBattle()
	{
		// Returning to battle also closes the shop, room and message bar panels.
		m_rBattle.SetActive(true);
		m_rShop.SetActive(false);
		m_rRoom.SetActive(false);
		m_rMessageBar.SetActive(false);

		Singleton<SoundSystem>.Ref.PlayUI(4);
	}

	public void GotoOption()
	{
		m_rOption.SetActive(true);

		Singleton<SoundSystem>.Ref.PlayUI(2);
	}

	public void GotoRank()
	{
		m_rRank.SetActive(true);

		Singleton<SoundSystem>.Ref.PlayUI(2);
	}

	public void GotoShop()
	{
		m_rShop.SetActive(true);
		m_rBattle.SetActive(false);

		Singleton<SoundSystem>.Ref.PlayUI(4);
	}

	public void GotoSpanner()
	{
		m_rSpanner.SetActive(true);

		Singleton<SoundSystem>.Ref.PlayUI(2);
	}

	public void GotoRoom()
	{
		m_rRoom.SetActive(true);
		m_rBattle.SetActive(false);
		m_rMessageBar.SetActive(false);

		m_rRoom.SendMessage("JoinedRoom", SendMessageOptions.DontRequireReceiver);

		Singleton<SoundSystem>.Ref.PlayUI(4);
	}

	public void CreateRoom()
	{
		// Only versus AI gets fixed team and spawn ids here; the FFA mode sets its ids in
		// JoinRandomRoom.
		switch(Singleton<PlayerData>.Ref.VersusType)
		{
			case VersusType.VT_COLISEUM_1VSAI:
				Singleton<PlayerData>.Ref.TeamId = 0;
				Singleton<PlayerData>.Ref.SpawnId = 0;
				break;
		}

		RoomOptions rRoomOptions = new RoomOptions();
		// A hidden, closed room cannot be found or joined by other players.
		rRoomOptions.isVisible = false;
		rRoomOptions.isOpen = false;
		rRoomOptions.maxPlayers = FuncUtil.GetMaxPlayersByVersusType(Singleton<PlayerData>.Ref.VersusType);

		PhotonNetwork.CreateRoom(null, rRoomOptions, null);
	}

	public void JoinRandomRoom()
	{
		Singleton<NetworkSystem>.Ref.OnCallback = null;

		if(PhotonNetwork.connected)
		{
			switch (Singleton<PlayerData>.Ref.VersusType)
			{
				case VersusType.VT_COLISEUM_FFA:
					// FFA uses team -1 and a random spawn from 1 to 8, because the integer
					// Random.Range excludes 9. The VilTid value of 9 set below is replaced in
					// OnJoinedRoom.
					Singleton<PlayerData>.Ref.TeamId = -1;
					Singleton<PlayerData>.Ref.SpawnId = Random.Range(1, 9);

					Hashtable rVilTidTable = new Hashtable();
					rVilTidTable.Add("VilTid", 9);

					PhotonNetwork.player.SetCustomProperties(rVilTidTable);
					break;
				case VersusType.VT_DESTRUCTION_1VS1:
				case VersusType.VT_DESTRUCTION_2VS2:
				case VersusType.VT_DESTRUCTION_3VS3:
					Hashtable rPlayerInfoTable = new Hashtable();
					rPlayerInfoTable.Add("RobotTid", Singleton<GameData>.Ref.GetGVar("ROBOT").IVal);
					rPlayerInfoTable.Add("Nickname", Singleton<GameData>.Ref.GetGVar("NICKNAME").Val);

					PhotonNetwork.player.SetCustomProperties(rPlayerInfoTable);
					break;
			}
			
			Hashtable rCustomRoomProperties = new Hashtable();
			// The VersusType string is the matchmaking filter, so only rooms made for the same
			// mode and player count match.
			rCustomRoomProperties.Add("VersusType", Singleton<PlayerData>.Ref.VersusType.ToString());

			PhotonNetwork.JoinRandomRoom(rCustomRoomProperties, (byte)FuncUtil.GetMaxPlayersByVersusType(Singleton<PlayerData>.Ref.VersusType));
		}
		else
		{
			m_rMessageBar.SetActive(false);
			MessageBox(Singleton<TableSystem>.Ref.MessageTable[7][Singleton<GameData>.Ref.GetGVar("LOCALE").IVal].m_strMessage, null, string.Empty, false);
		}
	}

	/// <summary>
	/// Photon calls this when no matching random room exists. The new room is open and visible and
	/// lists VersusType for the lobby, so later JoinRandomRoom calls for the same mode can find it.
	/// </summary>
	void OnPhotonRandomJoinFailed()
	{
        RoomOptions rRoomOptions = new RoomOptions();
        rRoomOptions.isVisible = true;
		rRoomOptions.isOpen = true;
		rRoomOptions.maxPlayers = FuncUtil.GetMaxPlayersByVersusType(Singleton<PlayerData>.Ref.VersusType);
        rRoomOptions.customRoomProperties = new Hashtable() { { "VersusType", Singleton<PlayerData>.Ref.VersusType.ToString() } };
		rRoomOptions.customRoomPropertiesForLobby = new string[] { "VersusType", Singleton<PlayerData>.Ref.VersusType.ToString() };

        PhotonNetwork.CreateRoom(null, rRoomOptions, null);
	}

	IEnumerator OnJoinedRoom()
	{
        // Waits frame by frame until Photon reports the joined room.
        while (PhotonNetwork.room == null)
            yield return 0;

        switch (Singleton<PlayerData>.Ref.VersusType)
        {
            case VersusType.VT_COLISEUM_1VSAI:
                StartCoroutine("FadeOut", Random.Range(8, 12));
                break;
            case VersusType.VT_COLISEUM_FFA:
                // The master client picks a scene index from 8 to 11, and other players copy the
                // master's VilTid property so they take the scene the master chose. Each player
                // then publishes its own VilTid.
                int iVilTid = PhotonNetwork.isMasterClient ? Random.Range(8, 12) : (int)PhotonNetwork.masterClient.customProperties["VilTid"];
                PhotonNetwork.player.SetCustomProperties(new Hashtable() { { "VilTid", iVilTid } });

                StartCoroutine("FadeOut", iVilTid);
                break;
            case VersusType.VT_DESTRUCTION_1VS1:
            case VersusType.VT_DESTRUCTION_2VS2:
            case VersusType.VT_DESTRUCTION_3VS3:
                GotoRoom();
                break;
        }
	}

	IEnumerator OnLeftRoom()
	{
		// Leaving a room restores the system's screen sleep setting.
		Screen.sleepTimeout = SleepTimeout.SystemSetting;

		// Waits until the room reference clears before switching back to the battle panel.
		while (PhotonNetwork.room != null)
			yield return 0;

		GotoBattle();
	}

	void OnApplicationPause(bool bPause)
	{
		if (!bPause)
		{
			// Runs only on resume, when bPause is false.
			Singleton<AdSystem>.Ref.GetTapPoints();
		}
	}

	public void MessageBar(string strMessage)
	{
		m_rMessageBar.SetActive(true);
		m_rMessageBar.SendMessage("SetMessage", strMessage, SendMessageOptions.DontRequireReceiver);

		Singleton<SoundSystem>.Ref.PlayUI(2);
	}

	/// <summary>
	/// SendMessage passes a single argument, so the four values are packed into one array that
	/// UIMessageBox.SetMessage unpacks in this order. With a target and a method name, Ok later
	/// sends that method name to the target.
	/// </summary>
	public void MessageBox(string strMessage, GameObject rTarget = null, string strFuncName = "", bool bCancelable = true)
	{
		m_rMessageBox.SetActive(true);
		m_rMessageBox.SendMessage("SetMessage", new object[] { strMessage, rTarget, strFuncName, bCancelable }, SendMessageOptions.DontRequireReceiver);

		Singleton<SoundSystem>.Ref.PlayUI(2);
	}
}
