/*
 * Reads a tab-separated table asset of Name and Combo text pairs into ComboRecord objects keyed by
 * Name.
 */
using UnityEngine;
using System.Collections.Generic;


public class ComboRecord
{
    public string m_strName;
    public string m_strCombo;
}


public class ComboTable
{
    public Dictionary<string, ComboRecord> m_rComboTable = new Dictionary<string, ComboRecord>();


    public bool LoadFromTextAsset(TextAsset rAsset)
    {
        // 테이블 파일(*.tsv)을 파싱하여 Dictionary 컨테이너에 기록해둔다.
		Dictionary<int, Dictionary<string, string>> rTableList = new Dictionary<int, Dictionary<string, string>>();

		if(TableParser.LoadFromTextAsset(rAsset, "\t", ref rTableList))
		{
			foreach(KeyValuePair<int, Dictionary<string, string>> item in rTableList)
			{
                ComboRecord rTable = new ComboRecord();

				// Both columns are kept as raw text; no other column is read.
				foreach(KeyValuePair<string, string> var in item.Value)
				{
                    if(var.Key.Equals("Name"))
                    {
                        rTable.m_strName = var.Value;
                    }
                    else if(var.Key.Equals("Combo"))
                    {
                        rTable.m_strCombo = var.Value;
                    }
				}

                // The key is the Name text itself. A duplicate Name makes Add throw, and so does a
                // row without a Name column, which gives a null key.
                m_rComboTable.Add(rTable.m_strName, rTable);
			}

			return true;
		}

		return false;
    }
}
