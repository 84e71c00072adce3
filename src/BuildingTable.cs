/*
 * Reads a tab-separated table asset of building stats (Hp, Armor) into records grouped first by Id
 * and then by BuildingTid, so one Id can hold several BuildingTid variants.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Globalization;


public class BuildingRecord
{
    public int   m_iId;
    public int   m_iBuildingTid;
    public int   m_iHp;
    public float m_fArmor;
}


public class BuildingTable
{
    /// <summary>
    /// Lookup is m_rBuildingTable[Id][BuildingTid]; for example rows (2, 10) and (2, 11) share the
    /// entry for Id 2.
    /// </summary>
    public Dictionary<int, Dictionary<int, BuildingRecord>> m_rBuildingTable = new Dictionary<int, Dictionary<int, BuildingRecord>>();


    public bool LoadFromTextAsset(TextAsset rAsset)
    {
        // 테이블 파일(*.tsv)을 파싱하여 Dictionary 컨테이너에 기록해둔다.
		Dictionary<int, Dictionary<string, string>> rTableList = new Dictionary<int, Dictionary<string, string>>();

		if(TableParser.LoadFromTextAsset(rAsset, "\t", ref rTableList))
		{
			foreach(KeyValuePair<int, Dictionary<string, string>> item in rTableList)
			{
                BuildingRecord rTable = new BuildingRecord();

				// Columns other than Id, BuildingTid, Hp and Armor are ignored, and a missing
				// column leaves 0.
				foreach(KeyValuePair<string, string> var in item.Value)
				{
					if(var.Key.Equals("Id"))
                    {
                        rTable.m_iId = int.Parse(var.Value);
                    }
                    else if(var.Key.Equals("BuildingTid"))
                    {
                        rTable.m_iBuildingTid = int.Parse(var.Value);
                    }
                    else if(var.Key.Equals("Hp"))
                    {
                        rTable.m_iHp = int.Parse(var.Value);
                    }
                    else if(var.Key.Equals("Armor"))
                    {
                        rTable.m_fArmor = float.Parse(var.Value, CultureInfo.InvariantCulture);
                    }
				}

                if(!m_rBuildingTable.ContainsKey(rTable.m_iId))
                {
                    m_rBuildingTable.Add(rTable.m_iId, new Dictionary<int, BuildingRecord>());
                }

				// A repeated Id and BuildingTid pair makes Add throw, ending the load with the
				// earlier rows kept.
				m_rBuildingTable[rTable.m_iId].Add(rTable.m_iBuildingTid, rTable);
			}

			return true;
		}

		return false;
    }
}
