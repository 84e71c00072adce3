/*
 * Loads paint records from a tab-separated asset into a lookup by Id and then PaintId, turning 0
 * to 255 color columns into a Unity Color.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Globalization;

public class PaintRecord
{
	public int m_iId;
	public int m_iPaintId;
	/// <summary>
	/// A struct field, so the per-channel assignments below change the record's color in place; a
	/// missing channel column leaves that channel at 0.
	/// </summary>
	public Color m_rColor;
	public string m_strName;
	public int m_iSilver;

	public PaintRecord()
	{
	}
}

public class PaintTable
{
	public Dictionary<int, Dictionary<int, PaintRecord>> m_rPaintTable = new Dictionary<int, Dictionary<int, PaintRecord>>();

	public PaintTable()
	{
	}

	public bool LoadFromTextAsset(TextAsset rAsset)
	{
		Dictionary<int, Dictionary<string, string>> rTableDic = new Dictionary<int, Dictionary<string, string>>();

		if (TableParser.LoadFromTextAsset(rAsset, "\t", ref rTableDic) == true)
		{
			foreach (KeyValuePair<int, Dictionary<string, string>> rPair in rTableDic)
			{
				PaintRecord rPaintRecord = new PaintRecord();

				foreach (KeyValuePair<string, string> rValuePair in rPair.Value)
				{
					if (rValuePair.Key.Equals("Id")) rPaintRecord.m_iId = int.Parse(rValuePair.Value);
					else if (rValuePair.Key.Equals("PaintId")) rPaintRecord.m_iPaintId = int.Parse(rValuePair.Value);
					else if (rValuePair.Key.Equals("Red")) rPaintRecord.m_rColor.r = float.Parse(rValuePair.Value, CultureInfo.InvariantCulture) / 255.0f;
					else if (rValuePair.Key.Equals("Green")) rPaintRecord.m_rColor.g = float.Parse(rValuePair.Value, CultureInfo.InvariantCulture) / 255.0f;
					else if (rValuePair.Key.Equals("Blue")) rPaintRecord.m_rColor.b = float.Parse(rValuePair.Value, CultureInfo.InvariantCulture) / 255.0f;
					else if (rValuePair.Key.Equals("Alpha")) rPaintRecord.m_rColor.a = float.Parse(rValuePair.Value, CultureInfo.InvariantCulture) / 255.0f;
					else if (rValuePair.Key.Equals("Name")) rPaintRecord.m_strName = rValuePair.Value;
					else if (rValuePair.Key.Equals("Silver")) rPaintRecord.m_iSilver = int.Parse(rValuePair.Value);
				}

				// The inner dictionary is created the first time an Id appears; a repeated Id and
				// PaintId pair throws on Add.
				if (m_rPaintTable.ContainsKey(rPaintRecord.m_iId) == false) m_rPaintTable.Add(rPaintRecord.m_iId, new Dictionary<int, PaintRecord>());

				m_rPaintTable[rPaintRecord.m_iId].Add(rPaintRecord.m_iPaintId, rPaintRecord);
			}

			return true;
		}

		return false;
	}
}
