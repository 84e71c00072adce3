/*
 * One entry in the owned-robot list, showing the robot's icon, name and reinforce level. Selecting
 * it stores the robot as ROBOT and asks the battle panel to rebuild the paint list.
 */
using UnityEngine;

public class UIOwnRobotListItem : MonoBehaviour
{
	public UISlicedSprite m_rBg;
	public UISprite m_rIcon;
	public UILabel m_rNickname;
	public UILabel m_rReinforce;

	private int m_iRobotTid = -1;

	void Start()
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
		m_rReinforce.text = iReinforce.ToString();
	}

	public void OnSelectItem(bool bSelect)
	{
		m_rBg.spriteName = bSelect ? "ListItemBG_Blue" : "ListItemBG_White";

		if(bSelect)
		{
			// Switching to a different robot resets PAINT to 0, so the previous robot's paint id
			// is not carried over; reselecting the same robot keeps it.
			if (Singleton<GameData>.Ref.GetGVar("ROBOT").IVal != m_iRobotTid)
				Singleton<GameData>.Ref.GetGVar("PAINT").Val = "0";
			Singleton<GameData>.Ref.GetGVar("ROBOT").Val = m_iRobotTid.ToString();
			// ReloadOwnPaint reads ROBOT, so this call must come after ROBOT is written above.
			Singleton<PlayerData>.Ref.Lobby.m_rBattle.SendMessage("ReloadOwnPaint", SendMessageOptions.DontRequireReceiver);
		}
	}
}
