/*
 * Runs a match scene: it spawns the local robot through Photon using instantiation data in the
 * layout GObject.OnPhotonInstantiate reads, fades out the loading screen, and offers UI display
 * helpers. Leaving goes through GotoLobby, which may post a score and then calls LeaveRoom.
 * Photon's OnLeftRoom callback then starts FadeOut, which clears the systems, waits until the room
 * is gone and loads level 1. PhotonPlayerDic, filled by GObject, maps object ids to Photon players
 * so a disconnect can be traced to a team.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Game : MonoBehaviour
{
	#region Variables
	public GameObject m_rLoading = null;
	public GameObject m_rPauseMenu = null;
	public GameObject m_rCountdown = null;
	public GameObject m_rScoreBoard = null;
	public GameObject m_rNotice = null;
	public GameObject m_rReloadBar = null;
	public GameObject m_rSpanner = null;

	public GObject m_rCamera = null;
	public Transform[] m_rSpawnPointList = null;

	/// <summary>
	/// Keys are GObject ids, added when player robots are Photon-instantiated.
	/// </summary>
	private Dictionary<int, PhotonPlayer> m_rPhotonPlayerDic = new Dictionary<int, PhotonPlayer>();
	#endregion

	#region Properties
	public GObject Camera
	{
		get { return m_rCamera; }
	}

	public Transform[] SpawnPointList
	{
		get	{ return m_rSpawnPointList; }
	}

	public Dictionary<int, PhotonPlayer> PhotonPlayerDic
	{
		get { return m_rPhotonPlayerDic; }
	}
	#endregion
	
	#region Methods
	private void Awake()
	{
		Singleton<PlayerData>.Ref.Game = this;

		// The background track index is the loaded level index minus one.
		Singleton<SoundSystem>.Ref.PlayBGM(Application.loadedLevel - 1);
	}

	private void Start()
	{
		PhotonNetwork.isMessageQueueRunning = true;

		// Without a connection nothing is spawned and the scene goes straight to leaving.
		if (!PhotonNetwork.connected)
		{
			GotoLobby();
			return;
		}

		// Instantiation Data
		object[] rData = new object[6];
		rData[0] = GObjectType.GOT_PLAYER; // ObjectType
		rData[1] = Singleton<PlayerData>.Ref.TeamId; // TeamId
		rData[2] = Singleton<PlayerData>.Ref.SpawnId; // SpawnId
		rData[3] = Singleton<GameData>.Ref.GetGVar("NICKNAME").Val; // Nickname
		rData[4] = Singleton<GameData>.Ref.GetRVar[Singleton<GameData>.Ref.GetGVar("ROBOT").IVal].Reinforce; // Reinforce
		rData[5] = Singleton<GameData>.Ref.GetGVar("PAINT").IVal; // Paint

		// Spawns at the chosen spawn point's x and z, with y set to the ground height there, using
		// the spawn point's rotation.
		PhotonNetwork.Instantiate("Objects/Robot/" + Singleton<TableSystem>.Ref.RobotTable[Singleton<GameData>.Ref.GetGVar("ROBOT").IVal].m_strName, new Vector3(m_rSpawnPointList[Singleton<PlayerData>.Ref.SpawnId].position.x, FuncUtil.GetGroundHeight(m_rSpawnPointList[Singleton<PlayerData>.Ref.SpawnId].position.x, m_rSpawnPointList[Singleton<PlayerData>.Ref.SpawnId].position.z), m_rSpawnPointList[Singleton<PlayerData>.Ref.SpawnId].position.z), m_rSpawnPointList[Singleton<PlayerData>.Ref.SpawnId].rotation, 0, rData);

		DisplaySpanner(Singleton<GameData>.Ref.GetGVar("SILVER").IVal);

		switch (Singleton<PlayerData>.Ref.VersusType)
		{
			case VersusType.VT_COLISEUM_1VSAI:
				Singleton<WaveSystem>.Ref.Init();
				break;
		}

		StartCoroutine("FadeIn");
	}
	
	/// <summary>
	/// Fades every loading panel to transparent over 0.3 seconds, waits that long, then hides the
	/// loading root.
	/// </summary>
	private IEnumerator FadeIn()
	{
        UIPanel[] rPanels = m_rLoading.GetComponentsInChildren<UIPanel>();
        foreach (UIPanel rPanel in rPanels)
            TweenAlpha.Begin(rPanel.gameObject, 0.3f, 0.0f);

        yield return new WaitForSeconds(0.3f);

		m_rLoading.SetActive(false);
	}

	private IEnumerator FadeOut()
	{
		m_rLoading.SetActive(true);

        UIPanel[] rPanels = m_rLoading.GetComponentsInChildren<UIPanel>();
        foreach (UIPanel rPanel in rPanels)
            TweenAlpha.Begin(rPanel.gameObject, 0.3f, 1.0f);

        yield return new WaitForSeconds(0.3f);

		switch (Singleton<PlayerData>.Ref.VersusType)
		{
			case VersusType.VT_COLISEUM_1VSAI:
				Destroy(Singleton<WaveSystem>.Ref.gameObject);
				break;
		}

		Singleton<InputSystem>.Ref.Clear();
		Singleton<MessageSystem>.Ref.Clear();
		// Destroys this client's objects, over the network for those that were Photon-spawned.
		Singleton<GObjectSystem>.Ref.Clear();
		Singleton<NetworkSystem>.Ref.Clear();

		// 포톤 서버와의 통신이 마무리 될 때 까지 대기
		while (PhotonNetwork.room != null)
			yield return 0;

		Application.LoadLevel(1);
	}

	/// <summary>
	/// In 1VSAI the posted score is the WAVE setting plus one, so wave 4 posts 5; in FFA it is the
	/// local player's score truncated to int; other modes post nothing. The post runs as a
	/// coroutine alongside LeaveRoom.
	/// </summary>
	public void GotoLobby()
	{
		switch (Singleton<PlayerData>.Ref.VersusType)
		{
			case VersusType.VT_COLISEUM_1VSAI: // 1:1 AI
				StartCoroutine("PostScore", Singleton<GameData>.Ref.GetGVar("WAVE").IVal + 1);
				break;
				
			case VersusType.VT_COLISEUM_FFA: // FFA Battle
				StartCoroutine("PostScore", (int)Singleton<PlayerData>.Ref.Player.GetComponent<CompScore>(CompType.CT_SCORE).Score);
				break;
		}

		PhotonNetwork.LeaveRoom();
	}

	public void DisplayPauseMenu()
	{
		switch (Singleton<PlayerData>.Ref.VersusType)
		{
			case VersusType.VT_COLISEUM_1VSAI:
				// Only the single-player mode freezes time; networked modes keep running behind
				// the menu.
				Time.timeScale = 0.0f;
				break;
		}

		m_rPauseMenu.SetActive(true);
		Singleton<SoundSystem>.Ref.PlayUI(2);
	}
	
	public void DisplayCountdown(float fRemainTime)
	{
		// Ignored while the countdown is already showing, so a running countdown is not restarted.
		if (m_rCountdown == null || m_rCountdown.activeSelf)
			return;

		m_rCountdown.SetActive(true);
		m_rCountdown.SendMessage("SetRemainTime", fRemainTime, SendMessageOptions.DontRequireReceiver);
	}

	public void DisplayScoreBoard(int iWinTeamId)
	{
		if (m_rScoreBoard == null || m_rScoreBoard.activeSelf)
			return;

		m_rScoreBoard.SetActive(true);
		m_rScoreBoard.SendMessage("Display", iWinTeamId, SendMessageOptions.DontRequireReceiver);
		Singleton<SoundSystem>.Ref.PlayUI(2);
	}

	public void DisplayNotice(string strText)
	{
		m_rNotice.SendMessage("Display", strText, SendMessageOptions.DontRequireReceiver);
	}

	public void DisplaySpanner(int iSpanner)
	{
		if (m_rSpanner == null)
			return;

		// N0 adds group separators and no decimals; for example, 12345 shows as 12,345 under an
		// English culture.
		m_rSpanner.GetComponent<UILabel>().text = iSpanner.ToString("N0");
	}

	public void DisplayReloadBar(string strText, float fTime)
	{
		m_rReloadBar.SetActive(true);
		// SendMessage passes a single argument, so the text and duration travel packed in an
		// array.
		object[] rData = new object[2];
		rData[0] = strText;
		rData[1] = fTime;
		m_rReloadBar.SendMessage("SetReload", rData, SendMessageOptions.DontRequireReceiver);
	}

	void OnApplicationPause(bool bPause)
	{
		if (bPause)
			DisplayPauseMenu();
	}

	void OnLeftRoom()
	{
		StartCoroutine("FadeOut");
	}
	
    /// <summary>
    /// Finds the disconnected player's robot team and drops its entry, breaking right after Remove
    /// so the enumeration never continues over the changed dictionary. An unmatched player leaves
    /// iTeamId at -1. If no scoreboard is up and no remaining player shares that team, it shows
    /// Draw, waits 2 seconds and leaves.
    /// </summary>
    IEnumerator OnPhotonPlayerDisconnected(PhotonPlayer rPlayer)
	{
		int iTeamId = -1;
		foreach (KeyValuePair<int, PhotonPlayer> rPair in m_rPhotonPlayerDic)
		{
			if (rPair.Value == rPlayer)
			{
				GObject rGObject = Singleton<GObjectSystem>.Ref.GetGObjectById(rPair.Key);
				if (rGObject == null)
					continue;

				iTeamId = rGObject.GetComponent<CompRobot>(CompType.CT_ROBOT).TeamId;
				m_rPhotonPlayerDic.Remove(rPair.Key);
				break;
			}
		}

		if (m_rScoreBoard != null && !m_rScoreBoard.activeSelf)
		{
			bool bGoneAll = true;
			foreach (KeyValuePair<int, PhotonPlayer> rPair in m_rPhotonPlayerDic)
			{
				GObject rGObject = Singleton<GObjectSystem>.Ref.GetGObjectById(rPair.Key);
				if (rGObject == null)
					continue;

				if (iTeamId == rGObject.GetComponent<CompRobot>(CompType.CT_ROBOT).TeamId)
				{
					bGoneAll = false;
					break;
				}
			}

			if (bGoneAll)
			{
				DisplayNotice("Draw");

				yield return new WaitForSeconds(2.0f);

				GotoLobby();
			}
		}
	}

	/// <summary>
	/// Posts mode, device id, nickname, score and selected robot as a form and waits for the reply.
	/// Mode codes are 0 for single-player, 1 for FFA, 2 for any destruction mode and -1 otherwise.
	/// </summary>
	private IEnumerator PostScore(int iScore)
	{
		string strUrl = "http://scores.example/scoreboard.php";
		
		int iMode = -1;
		switch (Singleton<PlayerData>.Ref.VersusType)
		{
			case VersusType.VT_COLISEUM_1VSAI: // 싱글
				iMode = 0;
				break;

			case VersusType.VT_COLISEUM_FFA: // FFA
				iMode = 1;
				break;

			case VersusType.VT_DESTRUCTION_1VS1: // 배틀
			case VersusType.VT_DESTRUCTION_2VS2:
			case VersusType.VT_DESTRUCTION_3VS3:
				iMode = 2;
				break;
		}
		
		WWWForm rForm = new WWWForm();
		rForm.AddField("select", "post");
		rForm.AddField("mode", iMode);
		rForm.AddField("id", SystemInfo.deviceUniqueIdentifier);
		rForm.AddField("name", Singleton<GameData>.Ref.GetGVar("NICKNAME").Val);
		rForm.AddField("score", iScore);
		rForm.AddField("robot", Singleton<GameData>.Ref.GetGVar("ROBOT").IVal);
		
		WWW rWWW = new WWW(strUrl, rForm);
		yield return rWWW;

		// Add New Robot (대전에서만 획득)
		if (iMode == 2 && rWWW.isDone && rWWW.error == null && iScore > 0)
		{
			// Robots unlock only after a successful destruction-mode post with a positive score,
			// and the reply body is parsed as a total score, which throws if it is not an integer.
			// Example: a total of 55 with neither robot owned unlocks table ids 12 and 13, saving
			// and showing a notice for each.
			int iTotalScore = int.Parse(rWWW.text);

			if (iTotalScore >= 20)
			{
				int iRewardRobotTid = 12;
				if (!Singleton<GameData>.Ref.GetRVar.ContainsKey(iRewardRobotTid))
				{
					// A new robot record owns paints 0 to 3: 0 from the RVar constructor and 1 to
					// 3 from this loop.
					RVar rRVar = new RVar();
					for (int i=1; i<=3; i++)
					{
						rRVar.PaintList.Add(i);
					}

					Singleton<GameData>.Ref.GetRVar.Add(iRewardRobotTid, rRVar);
					Singleton<GameData>.Ref.Save();

					Singleton<PlayerData>.Ref.Game.DisplayNotice(Singleton<TableSystem>.Ref.RobotTable[iRewardRobotTid].m_strNickName + " Added");
				}
			}

			if (iTotalScore >= 50)
			{
				int iRewardRobotTid = 13;
				if (!Singleton<GameData>.Ref.GetRVar.ContainsKey(iRewardRobotTid))
				{
					RVar rRVar = new RVar();
					for (int i=1; i<=3; i++)
					{
						rRVar.PaintList.Add(i);
					}

					Singleton<GameData>.Ref.GetRVar.Add(iRewardRobotTid, rRVar);
					Singleton<GameData>.Ref.Save();

					Singleton<PlayerData>.Ref.Game.DisplayNotice(Singleton<TableSystem>.Ref.RobotTable[iRewardRobotTid].m_strNickName + " Added");
				}
			}
		}
	}
	#endregion
}
