/*
 * Shop row for one robot that shows its gold and silver price and lets the player buy it.
 * OnBuyItem checks both currencies and opens a confirmation whose callback is BuyRobot. BuyRobot
 * records the robot as owned, sends the reduced balances to the shop and marks the row Owned.
 */
using UnityEngine;

public class UIRobotListItem : MonoBehaviour
{
    public UIScrollList m_rScrollList;
    public UISlicedSprite m_rBg;
    public UISprite m_rIcon;
    public UILabel m_rNickname;
    public UILabel m_rGold;
    public UILabel m_rSilver;
    public UIImageButton m_rBuy;
    /// <summary>
    /// Must be set before Start, which uses it to index the robot table.
    /// </summary>
    public int m_iRobotTid = -1;

    private void Start()
    {
        m_rIcon.spriteName = "Robot" + m_iRobotTid.ToString();
        m_rNickname.text = 
            Singleton<TableSystem>.Ref.RobotTable[m_iRobotTid].m_strNickName;
        m_rGold.text =
            Singleton<TableSystem>.Ref.RobotTable[m_iRobotTid].m_iGold.ToString("N0");
        m_rSilver.text =
            Singleton<TableSystem>.Ref.RobotTable[m_iRobotTid].m_iSilver.ToString("N0");
        // Robots already in the owned table start with the buy button disabled.
        if (Singleton<GameData>.Ref.GetRVar.ContainsKey(m_iRobotTid))
        {
            m_rBuy.enabled = false;
            m_rBuy.GetComponentInChildren<UILabel>().text = "Owned";
        }
    }

    public void OnSelectItem(bool bSelect)
    {
        m_rBg.spriteName = !bSelect ? "ListItemBG_White" : "ListItemBG_Red";
        if (bSelect)
        {
            object[] rObject = new object[3];
            rObject[0] = m_iRobotTid;
            // A shop robot is previewed with paint 0 and reinforce level 0.
            rObject[1] = rObject[2] = 0;
            Singleton<PlayerData>.Ref.Lobby.m_rShop.SendMessage(
                "OnSelectRobot", rObject, SendMessageOptions.DontRequireReceiver);
        }
    }

    public void OnBuyItem()
    {
        m_rScrollList.SendMessage(
            "OnSelectItem", gameObject, SendMessageOptions.DontRequireReceiver);
        // Both gold and silver must cover the price; otherwise the dialog offers GotoSpanner
        // instead.
        if (Singleton<GameData>.Ref.GetGVar("GOLD").IVal >= Singleton<TableSystem>.Ref.RobotTable[m_iRobotTid].m_iGold &&
            Singleton<GameData>.Ref.GetGVar("SILVER").IVal >= Singleton<TableSystem>.Ref.RobotTable[m_iRobotTid].m_iSilver)
        {
            Singleton<PlayerData>.Ref.Lobby.MessageBox(Singleton<TableSystem>.Ref.MessageTable[2][Singleton<GameData>.Ref.GetGVar("LOCALE").IVal].m_strMessage, gameObject,
                "BuyRobot", true);
        }
        else
        {
            Singleton<PlayerData>.Ref.Lobby.MessageBox(Singleton<TableSystem>.Ref.MessageTable[3][Singleton<GameData>.Ref.GetGVar("LOCALE").IVal].m_strMessage, gameObject,
                "GotoSpanner", true);
        }
    }

    public void BuyRobot()
    {
        // When no robot is selected yet, the purchased robot becomes the selected one, with paint
        // 0.
        if (Singleton<GameData>.Ref.GetGVar("ROBOT").IVal < 0)
        {
            Singleton<GameData>.Ref.GetGVar("ROBOT").Val = m_iRobotTid.ToString();
            Singleton<GameData>.Ref.GetGVar("PAINT").Val = "0";
        }

        // The robot must not already be owned, because Dictionary.Add throws on a duplicate key.
        Singleton<GameData>.Ref.GetRVar.Add(m_iRobotTid, new RVar());

        // The shop receives the new gold and silver totals, each the current value minus the
        // price.
        object[] rObject = new object[2];
        rObject[0] = Singleton<GameData>.Ref.GetGVar("GOLD").IVal -
            Singleton<TableSystem>.Ref.RobotTable[m_iRobotTid].m_iGold;
        rObject[1] = Singleton<GameData>.Ref.GetGVar("SILVER").IVal - 
            Singleton<TableSystem>.Ref.RobotTable[m_iRobotTid].m_iSilver;
        Singleton<PlayerData>.Ref.Lobby.m_rShop.SendMessage(
            "SetSpanner", rObject, SendMessageOptions.DontRequireReceiver);
        m_rBuy.enabled = false;
        m_rBuy.GetComponentInChildren<UILabel>().text = "Owned";
    }

    public void GotoSpanner()
    {
        Singleton<PlayerData>.Ref.Lobby.m_rSpanner.SetActive(true);
    }
}
