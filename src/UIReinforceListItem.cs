/*
 * One robot's row in the reinforce list: it shows the next level and its silver cost, and runs the
 * purchase. OnBuyItem checks silver and opens a confirmation whose callback is BuyReinforce.
 * BuyReinforce sends the reduced silver to the shop and starts GachaReinforce, which spins the
 * digit, rolls against the level's probability, saves a success and advances the row. SetRobot
 * must run before SetReinforce, because the cost lookup is indexed by the robot id.
 */
using System.Collections;
using UnityEngine;

public class UIReinforceListItem : MonoBehaviour
{
    public UIScrollList m_rScrollList;
    public UISlicedSprite m_rBg;
    public UISprite m_rIcon;
    public UILabel m_rNickname;
    public UILabel m_rReinforce;
    public UILabel m_rSilver;
    public UIImageButton m_rBuy;
    private int m_iReinforce;
    /// <summary>
    /// Stays -1 until SetRobot runs.
    /// </summary>
    private int m_iRobotTid = -1;

    private void Start()
    {
        
    }

    public void SetRobot(int iRobotTid)
    {
        m_iRobotTid = iRobotTid;
        m_rIcon.spriteName = "Robot" + m_iRobotTid;
        m_rNickname.text = Singleton<TableSystem>.Ref.RobotTable[m_iRobotTid].m_strNickName;
    }

    public void SetReinforce(int iReinforce)
    {
        // Capped at 9, e.g. a requested 10 shows and prices level 9.
        m_iReinforce = Mathf.Min(iReinforce, 9);
        m_rReinforce.text = m_iReinforce.ToString();
        m_rSilver.text = Singleton<TableSystem>.Ref.ReinforceTable[m_iRobotTid][m_iReinforce].m_iSilver.ToString("N0");
        // At the last row of the robot's reinforce table, the buy button is disabled and labelled
        // Max.
        if (m_iReinforce >= Singleton<TableSystem>.Ref.ReinforceTable[m_iRobotTid].Count - 1)
        {
            m_rBuy.enabled = false;
            m_rBuy.GetComponentInChildren<UILabel>().text = "Max";
        }
    }

    public void OnSelectItem(bool bSelect)
    {
        m_rBg.spriteName = !bSelect ? "ListItemBG_White" : "ListItemBG_Red";
        if (bSelect)
        {
            object[] rObject = new object[3];
            rObject[0] = m_iRobotTid;
            // Paint is passed only when this robot is the one currently selected in ROBOT;
            // otherwise 0 is passed.
            rObject[1] = m_iRobotTid == Singleton<GameData>.Ref.GetGVar("ROBOT").IVal ? Singleton<GameData>.Ref.GetGVar("PAINT").IVal : 0;
            rObject[2] = m_iReinforce;
            Singleton<PlayerData>.Ref.Lobby.m_rShop.SendMessage(
                "OnSelectRobot", rObject, SendMessageOptions.DontRequireReceiver);
        }
    }

    public void OnBuyItem()
    {
        m_rScrollList.SendMessage(
            "OnSelectItem", gameObject, SendMessageOptions.DontRequireReceiver);
        if (Singleton<GameData>.Ref.GetGVar("SILVER").IVal >= Singleton<TableSystem>.Ref.ReinforceTable[m_iRobotTid][m_iReinforce].m_iSilver)
        {
            string strReinforce = Singleton<TableSystem>.Ref.MessageTable[6][Singleton<GameData>.Ref.GetGVar("LOCALE").IVal].m_strMessage;
            strReinforce += "\n\n";
            // The confirmation adds a note chosen by level band (0-2, 3-4, 5-6, 7-8, then 9 and
            // above), using messages 11 to 15.
            if (m_iReinforce <= 2)
            {
                strReinforce += Singleton<TableSystem>.Ref.MessageTable[11][Singleton<GameData>.Ref.GetGVar("LOCALE").IVal].m_strMessage;
            }
            else if (m_iReinforce >= 3 && m_iReinforce <= 4)
            {
                strReinforce += Singleton<TableSystem>.Ref.MessageTable[12][Singleton<GameData>.Ref.GetGVar("LOCALE").IVal].m_strMessage;
            }
            else if (m_iReinforce >= 5 && m_iReinforce <= 6)
            {
                strReinforce += Singleton<TableSystem>.Ref.MessageTable[13][Singleton<GameData>.Ref.GetGVar("LOCALE").IVal].m_strMessage;
            }
            else if (m_iReinforce >= 7 && m_iReinforce <= 8)
            {
                strReinforce += Singleton<TableSystem>.Ref.MessageTable[14][Singleton<GameData>.Ref.GetGVar("LOCALE").IVal].m_strMessage;
            }
            else if (m_iReinforce >= 9)
            {
                strReinforce += Singleton<TableSystem>.Ref.MessageTable[15][Singleton<GameData>.Ref.GetGVar("LOCALE").IVal].m_strMessage;
            }

            // Confirming calls BuyReinforce on this object; without enough silver, the dialog
            // offers GotoSpanner instead.
            Singleton<PlayerData>.Ref.Lobby.MessageBox(strReinforce, gameObject,
                "BuyReinforce", true);
        }
        else
        {
            Singleton<PlayerData>.Ref.Lobby.MessageBox(Singleton<TableSystem>.Ref.MessageTable[3][Singleton<GameData>.Ref.GetGVar("LOCALE").IVal].m_strMessage, gameObject,
                "GotoSpanner", true);
        }
    }

    public void BuyReinforce()
    {
        // Only owned robots can be reinforced. The silver is deducted before the roll, so it is
        // spent whether or not the roll succeeds.
        if (!Singleton<GameData>.Ref.GetRVar.ContainsKey(m_iRobotTid))
            return;
		
        object[] rObject = new object[2];
        rObject[0] = Singleton<GameData>.Ref.GetGVar("GOLD").IVal;
        rObject[1] = Singleton<GameData>.Ref.GetGVar("SILVER").
            IVal - Singleton<TableSystem>.Ref.ReinforceTable[m_iRobotTid][m_iReinforce].m_iSilver;
        Singleton<PlayerData>.Ref.Lobby.m_rShop.SendMessage(
            "SetSpanner", rObject, SendMessageOptions.DontRequireReceiver);

        StartCoroutine("GachaReinforce");
    }

    public IEnumerator GachaReinforce()
    {
        Singleton<PlayerData>.Ref.Lobby.MessageBar(Singleton<TableSystem>.Ref.MessageTable[8][Singleton<GameData>.Ref.GetGVar("LOCALE").IVal].m_strMessage);
        // 50 steps of 0.04 s give about two seconds of digits cycling from 0 to 9.
        for (int i = 0; i < 50; i++)
        {
            m_rReinforce.text = (i % 10).ToString();
            yield return new WaitForSeconds(0.04f);
        }

        m_rReinforce.text = m_iReinforce.ToString();
        // Random.Range with integers excludes the upper bound and gives 0-99, so a probability of
        // 30 succeeds on 30 of 100 values.
        bool bGachaResult = Random.Range(0, 100)
            < Singleton<TableSystem>.Ref.ReinforceTable[m_iRobotTid][m_iReinforce].m_iProbability;
        if (bGachaResult)
        {
            // The stored level becomes the one just bought and is saved at once.
            Singleton<GameData>.Ref.GetRVar[m_iRobotTid].Reinforce = m_iReinforce;
            Singleton<GameData>.Ref.Save();
            // Below the last level, the row moves on to the next price and re-sends the selection
            // so the shop preview updates.
            if (m_iReinforce < Singleton<TableSystem>.Ref.ReinforceTable[m_iRobotTid].Count - 1)
            {
                m_iReinforce++;
                m_rReinforce.text = m_iReinforce.ToString();
                m_rSilver.text = Singleton<TableSystem>.Ref.ReinforceTable[m_iRobotTid][m_iReinforce].m_iSilver.ToString("N0");
                OnSelectItem(true);
            }
            else
            {
                m_rBuy.enabled = false;
                m_rBuy.GetComponentInChildren<UILabel>().text = "Max";
            }
        }

        // The spinning message bar is hidden, then a result dialog (message 9 or 10) and a sound
        // (6 or 7) follow.
        Singleton<PlayerData>.Ref.Lobby.m_rMessageBar.SetActive(false);
        Singleton<PlayerData>.Ref.Lobby.MessageBox(
            Singleton<TableSystem>.Ref.MessageTable[bGachaResult ? 9 : 10]
            [Singleton<GameData>.Ref.GetGVar("LOCALE").IVal].m_strMessage,
            null, string.Empty, false);
        Singleton<SoundSystem>.Ref.PlayUI(bGachaResult ? 6 : 7);
    }

    public void GotoSpanner()
    {
        Singleton<PlayerData>.Ref.Lobby.m_rSpanner.SetActive(true);
    }
}
