/*
 * Loads reinforcement records from a tab-separated asset into a lookup by Id, then by Reinforce
 * value. Each data row from TableParser is copied column by column into a new ReinforceRecord
 * before being filed.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Globalization;

public class ReinforceRecord
{
	public int m_iId;
	public int m_iReinforce;
	public float m_fPower;
	public float m_fArmor;
	public int m_iSilver;
	public int m_iProbability;

	public ReinforceRecord()
	{
	}
}

public class ReinforceTable
{
	/// <summary>
	/// Outer key Id, inner key Reinforce; rows (Id 3, Reinforce 1) and (Id 3, Reinforce 2) become
	/// m_rReinforceTable[3][1] and m_rReinforceTable[3][2].
	/// </summary>
	public Dictionary<int, Dictionary<int, ReinforceRecord>> m_rReinforceTable = new Dictionary<int, Dictionary<int, ReinforceRecord>>();

	public ReinforceTable()
	{
	}

	public bool LoadFromTextAsset(TextAsset rAsset)
	{
		Dictionary<int, Dictionary<string, string>> rTableDic = new Dictionary<int, Dictionary<string, string>>();

		if (TableParser.LoadFromTextAsset(rAsset, "\t", ref rTableDic) == true)
		{
			foreach (KeyValuePair<int, Dictionary<string, string>> rPair in rTableDic)
			{
				ReinforceRecord rReinforceRecord = new ReinforceRecord();

				foreach (KeyValuePair<string, string> rValuePair in rPair.Value)
				{
					if (rValuePair.Key.Equals("Id")) rReinforceRecord.m_iId = int.Parse(rValuePair.Value);
					else if (rValuePair.Key.Equals("Reinforce")) rReinforceRecord.m_iReinforce = int.Parse(rValuePair.Value);
					else if (rValuePair.Key.Equals("Power")) rReinforceRecord.m_fPower = float.Parse(rValuePair.Value, CultureInfo.InvariantCulture);
					else if (rValuePair.Key.Equals("Armor")) rReinforceRecord.m_fArmor = float.Parse(rValuePair.Value, CultureInfo.InvariantCulture);
					else if (rValuePair.Key.Equals("Silver")) rReinforceRecord.m_iSilver = int.Parse(rValuePair.Value);
					else if (rValuePair.Key.Equals("Probability")) rReinforceRecord.m_iProbability = int.Parse(rValuePair.Value);
				}

				// Creates the inner dictionary the first time an Id appears; a repeated Id and
				// Reinforce pair makes Add throw.
				if (m_rReinforceTable.ContainsKey(rReinforceRecord.m_iId) == false) m_rReinforceTable.Add(rReinforceRecord.m_iId, new Dictionary<int, ReinforceRecord>());

				m_rReinforceTable[rReinforceRecord.m_iId].Add(rReinforceRecord.m_iReinforce, rReinforceRecord);
			}

			return true;
		}

		return false;
	}
}
