/*
 * Loads action-to-reaction pairs from a tab-separated asset into a dictionary keyed by the Action
 * text.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class ReactionRecord
{
	public string m_strAction;
	public string m_strReaction;

	public ReactionRecord()
	{
	}
}

public class ReactionTable
{
	/// <summary>
	/// Keys are case-sensitive strings exactly as written in the asset, with no trimming.
	/// </summary>
	public Dictionary<string, ReactionRecord> m_rReactionTable = new Dictionary<string, ReactionRecord>();

	public ReactionTable()
	{
	}

	public bool LoadFromTextAsset(TextAsset rAsset)
	{
		Dictionary<int, Dictionary<string, string>> rTableDic = new Dictionary<int, Dictionary<string, string>>();

		if (TableParser.LoadFromTextAsset(rAsset, "\t", ref rTableDic))
		{
			foreach (KeyValuePair<int, Dictionary<string, string>> rPair in rTableDic)
			{
				ReactionRecord rReactionRecord = new ReactionRecord();

				foreach (KeyValuePair<string, string> rValuePair in rPair.Value)
				{
					if (rValuePair.Key.Equals("Action")) rReactionRecord.m_strAction = rValuePair.Value;
					else if (rValuePair.Key.Equals("Reaction")) rReactionRecord.m_strReaction = rValuePair.Value;
				}

				// A row without an Action column leaves the key null, and a null or repeated key
				// makes Add throw.
				m_rReactionTable.Add(rReactionRecord.m_strAction, rReactionRecord);
			}

			return true;
		}
		
		return false;
	}
}
