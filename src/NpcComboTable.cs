/*
 * Loads NPC combo records from a tab-separated asset into a three-level lookup keyed by the Key
 * character, then Index, then SubIndex.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class NpcComboRecord
{
	public char m_chKey;
	public int m_iIndex;
	public int m_iSubIndex;
	public string m_strName;

	public NpcComboRecord()
	{
	}
}

public class NpcComboTable
{
	/// <summary>
	/// A record is read as m_rNpcComboTable['A'][2][0]; each indexer level throws
	/// KeyNotFoundException if its key is absent.
	/// </summary>
	public Dictionary<char, Dictionary<int, Dictionary<int, NpcComboRecord>>> m_rNpcComboTable = new Dictionary<char, Dictionary<int, Dictionary<int, NpcComboRecord>>>();

	public NpcComboTable()
	{
	}

	public bool LoadFromTextAsset(TextAsset rAsset)
	{
		Dictionary<int, Dictionary<string, string>> rTableDic = new Dictionary<int, Dictionary<string, string>>();

		if (TableParser.LoadFromTextAsset(rAsset, "\t", ref rTableDic) == true)
		{
			foreach (KeyValuePair<int, Dictionary<string, string>> rPair in rTableDic)
			{
				NpcComboRecord rNpcComboRecord = new NpcComboRecord();

				foreach (KeyValuePair<string, string> rValuePair in rPair.Value)
				{
					// char.Parse accepts exactly one character, so a Key cell of "AB" or an empty
					// cell throws.
					if (rValuePair.Key.Equals("Key")) rNpcComboRecord.m_chKey = char.Parse(rValuePair.Value);
					else if (rValuePair.Key.Equals("Index")) rNpcComboRecord.m_iIndex = int.Parse(rValuePair.Value);
					else if (rValuePair.Key.Equals("SubIndex")) rNpcComboRecord.m_iSubIndex = int.Parse(rValuePair.Value);
					else if (rValuePair.Key.Equals("Name")) rNpcComboRecord.m_strName = rValuePair.Value;
				}

				// Intermediate dictionaries are created on first use so rows can come in any
				// order; only a repeated Key, Index and SubIndex triple makes the final Add throw.
				if (m_rNpcComboTable.ContainsKey(rNpcComboRecord.m_chKey) == false) m_rNpcComboTable.Add(rNpcComboRecord.m_chKey, new Dictionary<int, Dictionary<int, NpcComboRecord>>());

				if (m_rNpcComboTable[rNpcComboRecord.m_chKey].ContainsKey(rNpcComboRecord.m_iIndex) == false) m_rNpcComboTable[rNpcComboRecord.m_chKey].Add(rNpcComboRecord.m_iIndex, new Dictionary<int, NpcComboRecord>());

				m_rNpcComboTable[rNpcComboRecord.m_chKey][rNpcComboRecord.m_iIndex].Add(rNpcComboRecord.m_iSubIndex, rNpcComboRecord);
			}

			return true;
		}

		return false;
	}
}
