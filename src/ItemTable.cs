/*
 * Builds a dictionary of item records keyed by Id from a tab-separated text asset. TableParser
 * turns the asset into rows of column-name-to-text pairs, and each row is converted field by field
 * into one ItemRecord before being added.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Globalization;

public class ItemTable
{
	/// <summary>
	/// Filled only by LoadFromTextAsset; loading twice into the same instance throws on the first
	/// Id already present, because Add rejects duplicate keys.
	/// </summary>
	public Dictionary<int, ItemRecord> m_rItemTable = new Dictionary<int, ItemRecord>();

	public ItemTable()
	{
	}

	public bool LoadFromTextAsset(TextAsset rAsset)
	{
		Dictionary<int, Dictionary<string, string>> rTableDic = new Dictionary<int, Dictionary<string, string>>();

		if (TableParser.LoadFromTextAsset(rAsset, "\t", ref rTableDic) == true)
		{
			foreach (KeyValuePair<int, Dictionary<string, string>> rPair in rTableDic)
			{
				ItemRecord rItemRecord = new ItemRecord();

				// Columns with other names are ignored, and a missing column leaves that field as
				// the new ItemRecord set it.
				foreach (KeyValuePair<string, string> rValuePair in rPair.Value)
				{
					// Parse failures are not caught here; they escape the method and leave the
					// rows already added in the table.
					if (rValuePair.Key.Equals("Id")) rItemRecord.m_iId = int.Parse(rValuePair.Value);
					else if (rValuePair.Key.Equals("Name")) rItemRecord.m_strName = rValuePair.Value;
					else if (rValuePair.Key.Equals("ComboKey")) rItemRecord.m_chComboKey = char.Parse(rValuePair.Value);
					else if (rValuePair.Key.Equals("GroundOffset")) rItemRecord.m_fGroundOffset = float.Parse(rValuePair.Value, CultureInfo.InvariantCulture);
					else if (rValuePair.Key.Equals("Type")) rItemRecord.m_eType = (CompItem.ItemType)(int.Parse(rValuePair.Value));
					else if (rValuePair.Key.Equals("Power")) rItemRecord.m_fPower = float.Parse(rValuePair.Value, CultureInfo.InvariantCulture);
					else if (rValuePair.Key.Equals("AssaultRadius")) rItemRecord.m_fAssaultRadius = float.Parse(rValuePair.Value, CultureInfo.InvariantCulture);
					else if (rValuePair.Key.Equals("ReloadTime")) rItemRecord.m_fReloadTime = float.Parse(rValuePair.Value, CultureInfo.InvariantCulture);
					else if (rValuePair.Key.Equals("AmmoTid")) rItemRecord.m_iAmmoTid = int.Parse(rValuePair.Value);
					else if (rValuePair.Key.Equals("AmmoCount")) rItemRecord.m_iAmmoCount = int.Parse(rValuePair.Value);
					else if (rValuePair.Key.Equals("SoundTid")) rItemRecord.m_iSoundTid = int.Parse(rValuePair.Value);
				}

				m_rItemTable.Add(rItemRecord.m_iId, rItemRecord);
			}

			return true;
		}

		return false;
	}
}
