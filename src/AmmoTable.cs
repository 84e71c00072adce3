/*
 * Reads a tab-separated table asset into AmmoRecord objects keyed by Id.
 * TableParser.LoadFromTextAsset turns the asset into rows, each a dictionary from column name to
 * text; LoadFromTextAsset copies the recognised columns into typed fields and stores one record
 * per row in m_rAmmoTable.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Globalization;


public class AmmoRecord
{
    public int    m_iId;
    public string m_strName;
    public float  m_fMoveSpeed;
    public float  m_fMoveDistance;
    public string m_strReaction;
    public float  m_fPower;
}


public class AmmoTable
{
    /// <summary>
    /// Filled by LoadFromTextAsset and never cleared by it, so loading a second asset adds to the
    /// rows already here.
    /// </summary>
    public Dictionary<int, AmmoRecord> m_rAmmoTable = new Dictionary<int, AmmoRecord>();


    public bool LoadFromTextAsset(TextAsset rAsset)
    {
        // 테이블 파일(*.tsv)을 파싱하여 Dictionary 컨테이너에 기록해둔다.
        Dictionary<int, Dictionary<string, string>> rTableList = new Dictionary<int, Dictionary<string, string>>();

        // When the parser reports failure nothing is added and false is returned.
        if(TableParser.LoadFromTextAsset(rAsset, "\t", ref rTableList))
        {
            foreach(KeyValuePair<int, Dictionary<string, string>> item in rTableList)
            {
                AmmoRecord rTable = new AmmoRecord();

                // Columns are matched by exact, case-sensitive name; unknown columns are skipped
                // and a missing column leaves its field at 0 or null.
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
                    else if(var.Key.Equals("MoveSpeed"))
                    {
                        // float.Parse and int.Parse throw on text they cannot read. Decimals are
                        // read with a dot, whatever the device's locale.
                        rTable.m_fMoveSpeed = float.Parse(var.Value, CultureInfo.InvariantCulture);
                    }
                    else if(var.Key.Equals("MoveDistance"))
                    {
                        rTable.m_fMoveDistance = float.Parse(var.Value, CultureInfo.InvariantCulture);
                    }
                    else if(var.Key.Equals("Reaction"))
                    {
                        rTable.m_strReaction = var.Value;
                    }
                    else if(var.Key.Equals("Power"))
                    {
                        rTable.m_fPower = float.Parse(var.Value, CultureInfo.InvariantCulture);
                    }
                }

                // Add throws on a duplicate Id, so two rows with the same Id stop the load
                // part-way, keeping the rows added before it.
                m_rAmmoTable.Add(rTable.m_iId, rTable);
            }

            return true;
        }

        return false;
    }
}
