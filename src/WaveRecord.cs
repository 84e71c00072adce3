/*
 * Holds a wave's Id and three integer lists, each created empty so callers can append without null
 * checks.
 */
using UnityEngine;
using System.Collections.Generic;

public class WaveRecord
{
	public int m_iId;
	public List<int> m_rRobotList = new List<int>();
	public List<int> m_rItemList = new List<int>();
	public List<int> m_rReinforceList = new List<int>();

	public WaveRecord()
	{
	}
}
