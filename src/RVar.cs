/*
 * Serializable per-robot save record holding a reinforce value and the owned paint ids; a new
 * record starts owning paint 0.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[Serializable]
public class RVar
{
	#region Variables
	private int m_iReinforce; // 떡칠 수치
	private List<int> m_rPaintList; // 구매한 페인트
	#endregion

	#region Properties
	public int Reinforce
	{
		get { return m_iReinforce; }
		set { m_iReinforce = value; }
	}

	public List<int> PaintList
	{
		get { return m_rPaintList; }
	}
	#endregion

	#region Constructor
	public RVar()
	{
		m_rPaintList = new List<int>();
		m_rPaintList.Add(0);
	}
	#endregion
}
