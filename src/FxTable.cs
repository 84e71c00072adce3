/*
 * Reads a tab-separated table asset of effects into FxRecord objects keyed by Id, each holding a
 * Name and a LifeTime parsed as a float.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Globalization;


public class FxRecord
{
    public int    m_iId;
    public string m_strName;
    public float  m_fLifeTime;      //주기는 시간 기준으로 처리
}


public class FxTable
{
    /// <summary>
    /// Entries accumulate across calls to LoadFromTextAsset; nothing here removes them.
    /// </summary>
    public Dictionary<int, FxRecord> m_rFxTable = new Dictionary<int, FxRecord>();


    public bool LoadFromTextAsset(TextAsset rAsset)
    {
        // 테이블 파일(*.tsv)을 파싱하여 Dictionary 컨테이너에 기록해둔다.
		Dictionary<int, Dictionary<string, string>> rTableList = new Dictionary<int, Dictionary<string, string>>();

		if(TableParser.LoadFromTextAsset(rAsset, "\t", ref rTableList))
		{
			foreach(KeyValuePair<int, Dictionary<string, string>> item in rTableList)
			{
                FxRecord rTable = new FxRecord();

				foreach(KeyValuePair<string, string> var in item.Value)
				{
                    if(var.Key.Equals("Id"))
                    {
                        rTable.m_iId = int.Parse(var.Value);
                    }
                    else if(var.Key.Equals("Name"))
                    {
                        rTable.m_strName = var.Value;
                    }
                    else if(var.Key.Equals("LifeTime"))
                    {
                        // Parsed with the invariant culture, so a value like 1.5 reads the same
                        // under every device locale; text that is not a number throws.
                        rTable.m_fLifeTime = float.Parse(var.Value, CultureInfo.InvariantCulture);
                    }
				}

                // A duplicate Id makes Add throw.
                m_rFxTable.Add(rTable.m_iId, rTable);
			}

			return true;
		}

		return false;
    }
}
