/*
 * Parses a tab-separated text asset into wave records keyed by their Id. Each row's columns fill a
 * WaveRecord: Id becomes an integer, and RobotList, ItemList and ReinforceList become
 * space-separated integer lists. Other column names are ignored.
 */
using System.Collections.Generic;
using UnityEngine;

public class WaveTable
{
	/// <summary>
	/// 웨이브 테이블을 읽어온다.
	/// </summary>
	public bool LoadFromTextAsset(TextAsset rAsset)
	{
		Dictionary<int, Dictionary<string, string>> rTableDic = new Dictionary<int, Dictionary<string, string>>();

		// When TableParser fails, this returns false and leaves m_rWaveTable untouched.
		if (TableParser.LoadFromTextAsset(rAsset, "\t", ref rTableDic))
		{
			foreach (KeyValuePair<int, Dictionary<string, string>> rPair in rTableDic)
			{
				WaveRecord rRecord = new WaveRecord();

				foreach (KeyValuePair<string, string> rValuePair in rPair.Value)
				{
					if (rValuePair.Key.Equals("Id"))
					{
						rRecord.m_iId = int.Parse(rValuePair.Value);
					}
					else if (rValuePair.Key.Equals("RobotList"))
					{
						// Splitting on a single space keeps empty parts, so a doubled or trailing
						// space, or an empty cell, makes int.Parse throw.
						string[] rStringArray = rValuePair.Value.Split(' ');

						for (int i = 0; i < rStringArray.Length; i++)
						{
							rRecord.m_rRobotList.Add(int.Parse(rStringArray[i]));
						}
					}
					else if (rValuePair.Key.Equals("ItemList"))
					{
						string[] rStringArray = rValuePair.Value.Split(' ');

						for (int i = 0; i < rStringArray.Length; i++)
						{
							rRecord.m_rItemList.Add(int.Parse(rStringArray[i]));
						}
					}
					else if (rValuePair.Key.Equals("ReinforceList"))
					{
						string[] rStringArray = rValuePair.Value.Split(' ');

						for (int i = 0; i < rStringArray.Length; i++)
						{
							rRecord.m_rReinforceList.Add(int.Parse(rStringArray[i]));
						}
					}
				}

				// Dictionary.Add throws on a repeated Id, including one loaded by an earlier call,
				// because the table is not cleared first.
				m_rWaveTable.Add(rRecord.m_iId, rRecord);
			}

			return true;
		}

		return false;
	}

	public Dictionary<int, WaveRecord> m_rWaveTable = new Dictionary<int, WaveRecord>();
}
