/*
 * Defines LodRecord and loads a tab-separated text asset into LodRecords keyed by Id. TableParser
 * supplies each data row as column-name-to-text pairs; the loop copies recognized columns into a
 * new record and adds it to m_rLodTable. The result reports whether parsing the asset succeeded.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Globalization;

public class LodRecord
{
	public int m_iId;
	public string m_strName;
	public float m_fAssaultStartDelay;
	public float m_fAssaultEndDelay;
	public float m_fAssaultedPercent;
	public float m_fDodgePercent;
	public float m_fGuardPercent;

	public LodRecord()
	{
	}
}

public class LodTable
{
	/// <summary>
	/// A duplicate Id in the asset, or loading twice without clearing, makes Add throw
	/// ArgumentException.
	/// </summary>
	public Dictionary<int, LodRecord> m_rLodTable = new Dictionary<int, LodRecord>();

	public LodTable()
	{
	}

	public bool LoadFromTextAsset(TextAsset rAsset)
	{
		Dictionary<int, Dictionary<string, string>> rTableDic = new Dictionary<int, Dictionary<string, string>>();

		if (TableParser.LoadFromTextAsset(rAsset, "\t", ref rTableDic) == true)
		{
			foreach (KeyValuePair<int, Dictionary<string, string>> rPair in rTableDic)
			{
				LodRecord rLodRecord = new LodRecord();

				foreach (KeyValuePair<string, string> rValuePair in rPair.Value)
				{
					if (rValuePair.Key.Equals("Id")) rLodRecord.m_iId = int.Parse(rValuePair.Value);
					else if (rValuePair.Key.Equals("Name")) rLodRecord.m_strName = rValuePair.Value;
					else if (rValuePair.Key.Equals("AssaultStartDelay")) rLodRecord.m_fAssaultStartDelay = float.Parse(rValuePair.Value, CultureInfo.InvariantCulture);
					else if (rValuePair.Key.Equals("AssaultEndDelay")) rLodRecord.m_fAssaultEndDelay = float.Parse(rValuePair.Value, CultureInfo.InvariantCulture);
					else if (rValuePair.Key.Equals("AssaultedPercent")) rLodRecord.m_fAssaultedPercent = float.Parse(rValuePair.Value, CultureInfo.InvariantCulture);
					else if (rValuePair.Key.Equals("DodgePercent")) rLodRecord.m_fDodgePercent = float.Parse(rValuePair.Value, CultureInfo.InvariantCulture);
					else if (rValuePair.Key.Equals("GuardPercent")) rLodRecord.m_fGuardPercent = float.Parse(rValuePair.Value, CultureInfo.InvariantCulture);
				}

				m_rLodTable.Add(rLodRecord.m_iId, rLodRecord);
			}

			return true;
		}

		return false;
	}
}
