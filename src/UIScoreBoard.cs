/*
 * Builds the end-of-match scoreboard from the players in the current game and shows whether the
 * local player's team won. Display looks up each player's GObject and reads its robot and score
 * components. It splits players into winners and losers, sorts each group, and gives every winner
 * the same spanner reward and every loser zero. It then creates one list row per player, winners
 * first. Each row's SetCheck must run before SetSpanner, because the row credits the reward only
 * when its check mark is active.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIScoreBoard : MonoBehaviour
{
    public GameObject m_rScoreList;
    public UISprite   m_rWinLose;

	/// <summary>
	/// Rank is the position in the combined list, so every winner ranks above every loser
	/// regardless of score. Players whose GObject cannot be found are left out entirely.
	/// </summary>
	public void Display(int iWinTeamId)
    {
        List<Robot> rWinnerList = new List<Robot>();
        List<Robot> rLoserList  = new List<Robot>();

        if(Singleton<PlayerData>.Ref.Game.PhotonPlayerDic.Count > 0)
        {
            // The dictionary keys are used as GObject ids; the PhotonPlayer values themselves are
            // not read here.
            foreach(KeyValuePair< int, PhotonPlayer > rPair in Singleton<PlayerData>.Ref.Game.PhotonPlayerDic)
            {
                GObject rGObject = Singleton<GObjectSystem>.Ref.GetGObjectById(rPair.Key);
                if(rGObject == null) continue;

                CompRobot rCompRobot = rGObject.GetComponent< CompRobot >(CompType.CT_ROBOT);
                CompScore rCompScore = rGObject.GetComponent< CompScore >(CompType.CT_SCORE);

                Robot rRobot         = new Robot();
                rRobot.m_iId         = rGObject.Id;
                rRobot.m_iTeamId     = rCompRobot.TeamId;
                rRobot.m_strNickname = rCompRobot.Nickname;
                rRobot.m_fScore      = rCompScore.Score;

                if(iWinTeamId == rRobot.m_iTeamId)
                {
                    rWinnerList.Add(rRobot);
                }
                else
                {
                    rLoserList.Add(rRobot);
                }
            }
        }

        List<Robot> rResultList = new List<Robot>();

        // Sort uses Robot's own comparison, so ordering within each group depends on that type.
        rWinnerList.Sort();
        for(int i = 0; i < rWinnerList.Count; ++i)
        {
            // Each winner gets ((max players / 2) + 4) * 40 with integer division, e.g. a maximum
            // of 4 gives (2 + 4) * 40 = 240, and 6 gives (3 + 4) * 40 = 280.
            rWinnerList[i].m_iSpanner = (((FuncUtil.GetMaxPlayersByVersusType(Singleton<PlayerData>.Ref.VersusType)) / 2) + 4) * 40;
            rResultList.Add(rWinnerList[i]);
        }

        rLoserList.Sort();
        for(int i = 0; i < rLoserList.Count; ++i)
        {
            rLoserList[i].m_iSpanner = 0;
            rResultList.Add(rLoserList[i]);
        }

        UIGrid               rGrid  = m_rScoreList.GetComponentInChildren< UIGrid >();
        UIDraggablePanel rDrag = m_rScoreList.GetComponentInChildren< UIDraggablePanel >();

        GameObject rScoreListItem = null;
        // Rows are parented under the grid with an identity local transform so that the grid alone
        // decides where they sit.
        for(int i = 0; i < rResultList.Count; ++i)
        {
            rScoreListItem = (GameObject)Instantiate(Resources.Load("UI/Play/ScoreListItem"));
            rScoreListItem.transform.parent        = rGrid.transform;
            rScoreListItem.transform.localPosition = Vector3.zero;
            rScoreListItem.transform.localRotation = Quaternion.identity;
            rScoreListItem.transform.localScale    = Vector3.one;

            rScoreListItem.GetComponent< UIDragPanelContents >().draggablePanel = rDrag;
            // Marks the row belonging to the local player; UIScoreListItem.SetSpanner depends on
            // this flag, so it has to come before the SetSpanner call below.
            rScoreListItem.GetComponent< UIScoreListItem >().SetCheck(rResultList[i].m_iId == Singleton<PlayerData>.Ref.Player.Id);
            rScoreListItem.GetComponent< UIScoreListItem >().SetRank(i + 1);
            rScoreListItem.GetComponent< UIScoreListItem >().SetTeamId(rResultList[i].m_iTeamId);
            rScoreListItem.GetComponent< UIScoreListItem >().SetNickname(rResultList[i].m_strNickname);
            rScoreListItem.GetComponent< UIScoreListItem >().SetScore(rResultList[i].m_fScore);
            rScoreListItem.GetComponent< UIScoreListItem >().SetSpanner(rResultList[i].m_iSpanner);
        }
        // Reposition is called once after all rows exist so the grid lays them out together.
        rGrid.Reposition();

        // The banner compares the local player's team with the winning team, not any per-row data.
        m_rWinLose.spriteName = (Singleton<PlayerData>.Ref.TeamId == iWinTeamId) ? "Win" : "Lose";

        // Only the three destruction modes report a result, passing 1 for a win and 0 for a loss
        // to the PostScore coroutine; other modes post nothing.
        switch(Singleton<PlayerData>.Ref.VersusType)
        {
            case VersusType.VT_DESTRUCTION_1VS1:
            case VersusType.VT_DESTRUCTION_2VS2:
            case VersusType.VT_DESTRUCTION_3VS3:
                Singleton<PlayerData>.Ref.Game.StartCoroutine("PostScore", ((Singleton<PlayerData>.Ref.TeamId == iWinTeamId) ? 1 : 0));
                break;
        }
    }

    /// <summary>
    /// Sends the game back to the lobby before hiding the scoreboard.
    /// </summary>
    public void OnClose()
    {
        Singleton<PlayerData>.Ref.Game.GotoLobby();
        gameObject.SetActive(false);
    }
}
