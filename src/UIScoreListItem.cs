/*
 * Shows one player's row on the scoreboard: check mark, rank, team colour, nickname, score and
 * spanner reward. SetSpanner also adds the reward to the saved SILVER value and saves it, but only
 * for the row whose check mark is already on.
 */
using UnityEngine;

public class UIScoreListItem : MonoBehaviour
{
    public UISlicedSprite m_rBg;
    public GameObject     m_rCheck;
    public UILabel        m_rRank;
    public UILabel        m_rNickname;
    public UILabel        m_rScore;
    public UILabel        m_rSpanner;

	void Start()
    {
	}

    public void SetCheck(bool bCheck)
    {
        m_rCheck.SetActive(bCheck);
    }

    public void SetRank(int iRank)
    {
        m_rRank.text = iRank.ToString();
    }

    public void SetTeamId(int iTeamId)
    {
        // Team 0 gets the blue background; every other team id gets red.
        m_rBg.spriteName = (iTeamId == 0) ? "ListItemBG_DarkBlue" : "ListItemBG_DarkRed";
    }

    public void SetNickname(string strNickname)
    {
        m_rNickname.text = strNickname;
    }

    public void SetScore(float fScore)
    {
        // "N0" formats with group separators and no decimals, so 1234.6 shows as 1,235.
        m_rScore.text = fScore.ToString("N0");
    }

    public void SetSpanner(int iSpanner)
    {
        m_rSpanner.text = iSpanner.ToString();

        // Because the credit depends on the check mark, SetCheck must run first, and only the
        // local player's row changes the saved silver.
        if(m_rCheck.activeSelf)
        {
            Singleton<GameData>.Ref.GetGVar("SILVER").Val = (Singleton<GameData>.Ref.GetGVar("SILVER").IVal + iSpanner).ToString();
            Singleton<GameData>.Ref.Save();
        }
    }
}
