/*
 * Loads localized message records from a tab-separated asset into a two-level lookup: message Id,
 * then locale Id.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class MessageRecord
{
	public int m_iId;
	public int m_iLocaleId;
	public string m_strMessage;

	public MessageRecord()
	{
	}
}

public class MessageTable
{
	/// <summary>
	/// Outer key is Id and inner key is LocaleId; rows (Id 5, LocaleId 0) and (Id 5, LocaleId 1)
	/// share the inner dictionary created for 5.
	/// </summary>
	public Dictionary<int, Dictionary<int, MessageRecord>> m_rMessageTable = new Dictionary<int, Dictionary<int, MessageRecord>>();

	public MessageTable()
	{
	}

	public bool LoadFromTextAsset(TextAsset rAsset)
	{
		Dictionary<int, Dictionary<string, string>> rTableDic = new Dictionary<int, Dictionary<string, string>>();

		if (TableParser.LoadFromTextAsset(rAsset, "\t", ref rTableDic) == true)
		{
			foreach (KeyValuePair<int, Dictionary<string, string>> rPair in rTableDic)
			{
				MessageRecord rMessageRecord = new MessageRecord();

				foreach (KeyValuePair<string, string> rValuePair in rPair.Value)
				{
					if (rValuePair.Key.Equals("Id")) rMessageRecord.m_iId = int.Parse(rValuePair.Value);
					else if (rValuePair.Key.Equals("LocaleId")) rMessageRecord.m_iLocaleId = int.Parse(rValuePair.Value);
					else if (rValuePair.Key.Equals("Message")) rMessageRecord.m_strMessage = rValuePair.Value;
				}

				// The inner dictionary is created on the first row with a given Id; a repeated Id
				// and LocaleId pair throws on Add.
				if (m_rMessageTable.ContainsKey(rMessageRecord.m_iId) == false) m_rMessageTable.Add(rMessageRecord.m_iId, new Dictionary<int, MessageRecord>());

				m_rMessageTable[rMessageRecord.m_iId].Add(rMessageRecord.m_iLocaleId, rMessageRecord);
			}

			return true;
		}

		return false;
	}
}
