/*
 * Manages a networked match room over Photon: it gives each player one of up to six slots, shows
 * their robot and nickname, and starts the match when the room is full. The master client hands
 * out slot indices and broadcasts each arrival through the JoinedRoom RPC. Every client keeps a
 * per-player record of index, robot and nickname. A full room triggers a buffered FadeOut RPC that
 * sets team and spawn on every client and runs a three-second countdown before the lobby fades
 * out.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UIRoom : MonoBehaviour
{
    public UIImageButton m_rBack;
    public UILabel m_rCountdown;
    public List<GameObject> m_rAllPeerSlotList = new List<GameObject>();

    private PhotonView m_rPhotonView;
    /// <summary>
    /// Marks which of the six slot indices are taken.
    /// </summary>
    private bool[] m_rIndices = new bool[6];
    private Dictionary<int, NetworkPeer> m_rNetworkPeerDic =
        new Dictionary<int, NetworkPeer>();
    private List<GameObject> m_rPeerSlotList = new List<GameObject>();

    public struct NetworkPeer
    {
        public int m_iIndex;
        public int m_iRobotTid;
        public string m_strNickname;
    }

    /// <summary>
    /// Reading this property claims the lowest free index and returns it, or returns -1 when all
    /// six are taken, so every read uses up a slot. Assigning an index frees it.
    /// </summary>
    public int Index
    {
        get
        {
            for (int i = 0; i < 6; i++)
            {
                if (!m_rIndices[i])
                {
                    m_rIndices[i] = true;
                    return i;
                }
            }
            return -1;
        }
        set { m_rIndices[value] = false; }
    }

    private void Awake()
    {
        m_rPhotonView = gameObject.GetComponent<PhotonView>();
    }

    private IEnumerator FadeOut(int iVilTid)
    {
		Screen.sleepTimeout = SleepTimeout.SystemSetting;
        m_rBack.enabled = false;
        m_rCountdown.gameObject.SetActive(true);
        for (int i = 3; i > 0; i--)
        {
            m_rCountdown.text = i.ToString();
            yield return new WaitForSeconds(1.0f);
        }
        m_rCountdown.gameObject.SetActive(false);
        Singleton<PlayerData>.Ref.Lobby.StartCoroutine("FadeOut", iVilTid);
    }

    [RPC]
    private void FadeOut(int iVilTid, PhotonMessageInfo rMessageInfo)
    {
        if (!m_rNetworkPeerDic.ContainsKey(PhotonNetwork.player.ID))
            return;
        // Team comes from the slot's parity and the spawn point from the slot itself, e.g. slot 3
        // gives team 1 and spawn 3. Players without a recorded slot ignore the call.
        Singleton<PlayerData>.Ref.TeamId =
            m_rNetworkPeerDic[PhotonNetwork.player.ID].m_iIndex % 2;
        Singleton<PlayerData>.Ref.SpawnId =
            m_rNetworkPeerDic[PhotonNetwork.player.ID].m_iIndex;

        StartCoroutine("FadeOut", iVilTid);
    }

    public void GotoBack()
    {
		Screen.sleepTimeout = SleepTimeout.SystemSetting;
        Singleton<PlayerData>.Ref.Lobby.MessageBar(Singleton<TableSystem>.Ref.MessageTable[1][Singleton<GameData>.Ref.GetGVar("LOCALE").IVal].m_strMessage);
        PhotonNetwork.LeaveRoom();
    }

    public void JoinedRoom()
    {
        // The screen stays awake while in the room; leaving the room or starting the countdown
        // restores the system setting.
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        for (int i = 0; i < 6; i++)
        {
            m_rIndices[i] = false;
        }

        m_rNetworkPeerDic.Clear();
        m_rPeerSlotList.Clear();
        // The visible slots depend on match size: slots 2 and 3 for 1 vs 1, slots 0, 1, 4 and 5
        // for 2 vs 2, and all slots for 3 vs 3.
        switch (Singleton<PlayerData>.Ref.VersusType)
        {
            case VersusType.VT_DESTRUCTION_1VS1:
                m_rPeerSlotList.Add(m_rAllPeerSlotList[2]);
                m_rPeerSlotList.Add(m_rAllPeerSlotList[3]);
                break;
            case VersusType.VT_DESTRUCTION_2VS2:
                m_rPeerSlotList.Add(m_rAllPeerSlotList[0]);
                m_rPeerSlotList.Add(m_rAllPeerSlotList[1]);
                m_rPeerSlotList.Add(m_rAllPeerSlotList[4]);
                m_rPeerSlotList.Add(m_rAllPeerSlotList[5]);
                break;
            case VersusType.VT_DESTRUCTION_3VS3:
                for (int i = 0; i < m_rAllPeerSlotList.Count; i++)
                    m_rPeerSlotList.Add(m_rAllPeerSlotList[i]);
                break;
        }
        for (int i = 0; i < m_rAllPeerSlotList.Count; i++)
        {
            m_rAllPeerSlotList[i].SetActive(false);
        }
        for (int i = 0; i < m_rPeerSlotList.Count; i++)
        {
            m_rPeerSlotList[i].SetActive(true);
            m_rPeerSlotList[i].SendMessage("SetIcon", -1, SendMessageOptions.DontRequireReceiver);
            m_rPeerSlotList[i].SendMessage("SetNickname", string.Empty, SendMessageOptions.DontRequireReceiver);
            m_rPeerSlotList[i].SendMessage("SetCheck", false, SendMessageOptions.DontRequireReceiver);
        }

        // The master registers itself with an index here; the master registers other clients in
        // OnPhotonPlayerConnected.
        if (PhotonNetwork.isMasterClient)
        {
            m_rPhotonView.RPC("JoinedRoom", PhotonTargets.MasterClient, new object[] { 
                PhotonNetwork.player.ID,
                Index,
                (int)PhotonNetwork.player.customProperties["RobotTid"],
                (string)PhotonNetwork.player.customProperties["Nickname"] });
        }
    }

    [RPC]
    private void JoinedRoom(int iId, int iIndex, int iRobotTid, string strNickname, PhotonMessageInfo rMessageInfo)
    {
        // Indices beyond the visible slots and repeated player ids are ignored, e.g. in 1 vs 1
        // only indices 0 and 1 are accepted.
        if (iIndex < 0 || iIndex >= m_rPeerSlotList.Count)
            return;
        if (m_rNetworkPeerDic.ContainsKey(iId))
            return;

        NetworkPeer rNetworkPeer = new NetworkPeer();
        rNetworkPeer.m_iIndex = iIndex;
        rNetworkPeer.m_iRobotTid = iRobotTid;
        rNetworkPeer.m_strNickname = strNickname;
        m_rNetworkPeerDic.Add(iId, rNetworkPeer);

        m_rPeerSlotList[iIndex].SendMessage("SetIcon", iRobotTid, SendMessageOptions.DontRequireReceiver);
        m_rPeerSlotList[iIndex].SendMessage("SetNickname", strNickname, SendMessageOptions.DontRequireReceiver);
        // The check mark marks the local player's own slot.
        m_rPeerSlotList[iIndex].SendMessage("SetCheck", iId == PhotonNetwork.player.ID, SendMessageOptions.DontRequireReceiver);

        if (m_rNetworkPeerDic.Count == PhotonNetwork.room.maxPlayers && PhotonNetwork.isMasterClient)
        {
            // The RPC is buffered, so players who join later also receive it; the argument is a
            // value from 2 to 7.
            m_rPhotonView.RPC("FadeOut", PhotonTargets.AllBuffered,
                new object[] { Random.Range(0, 6) + 2 });
        }
    }

    private void OnPhotonPlayerConnected(PhotonPlayer rPlayer)
    {
        if (!PhotonNetwork.isMasterClient)
            return;

        foreach (KeyValuePair<int, NetworkPeer> rPair in m_rNetworkPeerDic)
        {
            // The newcomer first receives every existing player, then everyone receives the
            // newcomer with a newly claimed index.
            m_rPhotonView.RPC("JoinedRoom", rPlayer, new object[] {
                rPair.Key,
                rPair.Value.m_iIndex,
                rPair.Value.m_iRobotTid,
                rPair.Value.m_strNickname });
        }

        m_rPhotonView.RPC("JoinedRoom", PhotonTargets.AllBuffered, new object[] { 
            rPlayer.ID,
            Index,
            (int)rPlayer.customProperties["RobotTid"],
            (string)rPlayer.customProperties["Nickname"] });
    }

    private void OnPhotonPlayerDisconnected(PhotonPlayer rPlayer)
    {
        if (!m_rNetworkPeerDic.ContainsKey(rPlayer.ID))
            return;

        int iIndex = m_rNetworkPeerDic[rPlayer.ID].m_iIndex;
        m_rPeerSlotList[iIndex].SendMessage("SetIcon", -1, SendMessageOptions.DontRequireReceiver);
        m_rPeerSlotList[iIndex].SendMessage("SetNickname", string.Empty, SendMessageOptions.DontRequireReceiver);
        m_rPeerSlotList[iIndex].SendMessage("SetCheck", false, SendMessageOptions.DontRequireReceiver);

        // The freed index can be given to the next player who connects.
        Index = iIndex;
        m_rNetworkPeerDic.Remove(rPlayer.ID);
    }
}
