/*
 * One entry in the owned-paint list, and selecting it stores its paint id as PAINT. SetRobot must
 * be called before SetPaint, because the colour lookup indexes PaintTable by robot id and then
 * paint id.
 */
using UnityEngine;

public class UIOwnPaintListItem : MonoBehaviour
{
	public UISlicedSprite m_rBg;
	public UISlicedSprite m_rPaint;
	
	private int m_iRobotTid = -1;
	private int m_iPaintTid = -1;

	
	void Start()
	{
	}

	public void SetRobot(int iRobotTid)
	{
		m_iRobotTid = iRobotTid;
	}

	public void SetPaint(int iPaintTid)
	{
		m_iPaintTid = iPaintTid;
		m_rPaint.color = Singleton<TableSystem>.Ref.PaintTable[m_iRobotTid][m_iPaintTid].m_rColor;
	}

	public void OnSelectItem(bool bSelect)
	{
		m_rBg.spriteName = bSelect ? "ListItemBG_Blue" : "ListItemBG_White";

		if(bSelect)
		{
			Singleton<GameData>.Ref.GetGVar("PAINT").Val = m_iPaintTid.ToString();
		}
	}
}
