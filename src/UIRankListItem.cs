/*
 * One row of the ranking list: it fills in rank, nickname, score and robot icon, and gives the
 * player's own row a red background and other rows a blue one.
 */
using UnityEngine;

public class UIRankListItem : MonoBehaviour
{
    public UISlicedSprite m_rBg;
    public UISprite m_rIcon;
    public UILabel m_rRank;
    public UILabel m_rNickname;
    public UILabel m_rScore;

    public void SetRank(string strRank)
    {
        m_rRank.text = strRank;
    }

    public void SetMine(bool bMine)
    {
        m_rBg.spriteName = bMine ? "ListItemBG_DarkRed" : "ListItemBG_DarkBlue";
    }

    public void SetNickname(string strNickname)
    {
        m_rNickname.text = strNickname;
    }

    public void SetScore(int iScore)
    {
        // N0 adds group separators and no decimals, e.g. 12345 shows as 12,345 under an English
        // culture.
        m_rScore.text = iScore.ToString("N0");
    }
    
    public void SetRobot(string strRobotTid)
    {
        m_rIcon.spriteName = "Robot" + strRobotTid;
    }
}
