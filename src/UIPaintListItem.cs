/*
 * A shop entry for one paint of one robot, with both ids taken from its public fields. Start fills
 * the icon, name, colour and silver price from the tables, and marks the entry Owned when the
 * robot already has that paint. Buying first selects the entry in its scroll list. It then opens a
 * message box whose Ok calls BuyPaint or GotoSpanner on this object, or one that only informs when
 * the robot is not owned.
 */
using UnityEngine;

public class UIPaintListItem : MonoBehaviour
{
	public UIScrollList m_rScrollList;
	public UISlicedSprite m_rBg;
	public UISprite m_rIcon;
	public UILabel m_rNickname;
	public UISlicedSprite m_rPaint;
	public UILabel m_rSilver;
	public UIImageButton m_rBuy;

	public int m_iRobotTid = -1;
	public int m_iPaintTid = -1;


	void Start()
	{
		m_rIcon.spriteName = "Robot" + m_iRobotTid.ToString();
		m_rNickname.text = Singleton<TableSystem>.Ref.RobotTable[m_iRobotTid].m_strNickName;
		m_rPaint.color = Singleton<TableSystem>.Ref.PaintTable[m_iRobotTid][m_iPaintTid].m_rColor;
		// N0 formats the price with group separators and no decimals, e.g. 12500 becomes 12,500 in
		// an English culture.
		m_rSilver.text = Singleton<TableSystem>.Ref.PaintTable[m_iRobotTid][m_iPaintTid].m_iSilver.ToString("N0");

		// Ownership needs both the robot in GetRVar and the paint id in its PaintList. The button
		// is then disabled and relabelled.
		if(Singleton<GameData>.Ref.GetRVar.ContainsKey(m_iRobotTid) && Singleton<GameData>.Ref.GetRVar[m_iRobotTid].PaintList.Contains(m_iPaintTid))
		{
			m_rBuy.enabled = false;
			m_rBuy.GetComponentInChildren<UILabel>().text = "Owned";
		}
	}

	public void OnSelectItem(bool bSelect)
	{
		m_rBg.spriteName = bSelect ? "ListItemBG_Red" : "ListItemBG_White";

		if(bSelect)
		{
			// SendMessage carries a single argument, so the ids go to the shop packed in one
			// array.
			object[] rObject = { m_iRobotTid, m_iPaintTid, 0 };
			Singleton<PlayerData>.Ref.Lobby.m_rShop.SendMessage("OnSelectRobot", rObject, SendMessageOptions.DontRequireReceiver);
		}
	}

	public void OnBuyItem()
	{
		m_rScrollList.SendMessage("OnSelectItem", gameObject, SendMessageOptions.DontRequireReceiver);

		// Enough silver and an owned robot lead to a confirm box whose Ok calls BuyPaint. Too
		// little silver gives a box whose Ok calls GotoSpanner, and a paint for an unowned robot
		// only shows a message.
		if (Singleton<GameData>.Ref.GetGVar("SILVER").IVal >= Singleton<TableSystem>.Ref.PaintTable[m_iRobotTid][m_iPaintTid].m_iSilver)
		{
			if (Singleton<GameData>.Ref.GetRVar.ContainsKey(m_iRobotTid))
			{
				Singleton<PlayerData>.Ref.Lobby.MessageBox(Singleton<TableSystem>.Ref.MessageTable[4][Singleton<GameData>.Ref.GetGVar("LOCALE").IVal].m_strMessage, gameObject, "BuyPaint");
			}
			else
			{
				Singleton<PlayerData>.Ref.Lobby.MessageBox(Singleton<TableSystem>.Ref.MessageTable[5][Singleton<GameData>.Ref.GetGVar("LOCALE").IVal].m_strMessage, null, string.Empty, false);
			}
		}
		else
		{
			Singleton<PlayerData>.Ref.Lobby.MessageBox(Singleton<TableSystem>.Ref.MessageTable[3][Singleton<GameData>.Ref.GetGVar("LOCALE").IVal].m_strMessage, gameObject, "GotoSpanner");
		}
	}

	public void BuyPaint()
	{
		if(Singleton<GameData>.Ref.GetRVar.ContainsKey(m_iRobotTid))
		{
			Singleton<GameData>.Ref.GetRVar[m_iRobotTid].PaintList.Add(m_iPaintTid);
			
			// The shop gets GOLD unchanged and SILVER minus the price; for example, 5000 silver
			// and a 1200 price sends 3800. This method itself does not write SILVER.
			object[] rObject = { Singleton<GameData>.Ref.GetGVar("GOLD").IVal, Singleton<GameData>.Ref.GetGVar("SILVER").IVal - Singleton<TableSystem>.Ref.PaintTable[m_iRobotTid][m_iPaintTid].m_iSilver };
			Singleton<PlayerData>.Ref.Lobby.m_rShop.SendMessage("SetSpanner", rObject, SendMessageOptions.DontRequireReceiver);

			m_rBuy.enabled = false;
			m_rBuy.GetComponentInChildren<UILabel>().text = "Owned";
		}
	}

	public void GotoSpanner()
	{
		Singleton<PlayerData>.Ref.Lobby.m_rSpanner.SetActive(true);
	}
}
