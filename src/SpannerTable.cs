/*
 * Loads spanner records from a tab-separated asset into a lookup by Id and then SpannerId.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Globalization;

public class SpannerRecord
{
	public int m_iId;
	public int m_iSpannerId;
	/// <summary>
	/// Stored as text exactly as in the cell, with no parsing.
	/// </summary>
	public string m_strProductId;
	public int m_iQuantity;
	public float m_fPrice;

	public SpannerRecord()
	{
	}
}

public class SpannerTable
{
	/// <summary>
	/// Outer key Id, inner key SpannerId; rows sharing an Id share one inner dictionary.
	/// </summary>
	public Dictionary<int, Dictionary<int, SpannerRecord>> m_rSpannerTable = new Dictionary<int, Dictionary<int, SpannerRecord>>();

	public SpannerTable()
	{
	}

	public bool LoadFromTextAsset(TextAsset rAsset)
	{
		Dictionary<int, Dictionary<string, string>> rTableDic = new Dictionary<int, Dictionary<string, string>>();

		if (TableParser.LoadFromTextAsset(rAsset, "\t", ref rTableDic) == true)
		{
			foreach (KeyValuePair<int, Dictionary<string, string>> rPair in rTableDic)
			{
				SpannerRecord rSpannerRecord = new SpannerRecord();

				foreach (KeyValuePair<string, string> rValuePair in rPair.Value)
				{
					if (rValuePair.Key.Equals("Id")) rSpannerRecord.m_iId = int.Parse(rValuePair.Value);
					else if (rValuePair.Key.Equals("SpannerId")) rSpannerRecord.m_iSpannerId = int.Parse(rValuePair.Value);
					else if (rValuePair.Key.Equals("ProductId")) rSpannerRecord.m_strProductId = rValuePair.Value;
					else if (rValuePair.Key.Equals("Quantity")) rSpannerRecord.m_iQuantity = int.Parse(rValuePair.Value);
					else if (rValuePair.Key.Equals("Price")) rSpannerRecord.m_fPrice = float.Parse(rValuePair.Value, CultureInfo.InvariantCulture);
				}

				// A repeated Id and SpannerId pair makes the Add below throw ArgumentException.
				if (m_rSpannerTable.ContainsKey(rSpannerRecord.m_iId) == false) m_rSpannerTable.Add(rSpannerRecord.m_iId, new Dictionary<int, SpannerRecord>());

				m_rSpannerTable[rSpannerRecord.m_iId].Add(rSpannerRecord.m_iSpannerId, rSpannerRecord);
			}

			return true;
		}

		return false;
	}
}
