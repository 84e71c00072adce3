/*
 * Loads sound records from a tab-separated asset into a lookup by Id and then SoundId. The
 * AudioClip field is not filled by this loader and stays null after loading.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Globalization;

public class SoundRecord
{
    // The Id groups of the sound table.
    public enum SoundType
    {
        /// <summary>
        /// Implicit values: ST_BGM is 0, ST_SFX is 1 and ST_UI is 2.
        /// </summary>
        ST_BGM,
        ST_SFX,
        ST_UI,
    }

    public int m_iId;
    public int m_iSoundId;
    public string m_strName;
    public float m_fVolume;
    /// <summary>
    /// Not read from the table; it is null until other code assigns it.
    /// </summary>
    public AudioClip m_rClip;

    public SoundRecord() 
    {
    }
}

public class SoundTable
{
    /// <summary>
    /// Outer key Id, inner key SoundId; a row with Id 1 and SoundId 7 is reached as
    /// m_rSoundTable[1][7].
    /// </summary>
    public Dictionary<int, Dictionary<int, SoundRecord>> m_rSoundTable = new Dictionary<int, Dictionary<int, SoundRecord>>();

    public SoundTable()
    {
    }

    public bool LoadFromTextAsset(TextAsset rAsset)
    {
        Dictionary<int, Dictionary<string, string>> rTableDic = new Dictionary<int, Dictionary<string, string>>();

        if (TableParser.LoadFromTextAsset(rAsset, "\t", ref rTableDic) == true)
        {
            foreach (KeyValuePair<int, Dictionary<string, string>> rPair in rTableDic)
            {
                SoundRecord rSoundRecord = new SoundRecord();

                foreach (KeyValuePair<string, string> rValuePair in rPair.Value)
                {
                    if (rValuePair.Key.Equals("Id")) rSoundRecord.m_iId = int.Parse(rValuePair.Value);
                    else if (rValuePair.Key.Equals("SoundId")) rSoundRecord.m_iSoundId = int.Parse(rValuePair.Value);
                    else if (rValuePair.Key.Equals("Name")) rSoundRecord.m_strName = rValuePair.Value;
                    else if (rValuePair.Key.Equals("Volume")) rSoundRecord.m_fVolume = float.Parse(rValuePair.Value, CultureInfo.InvariantCulture);
                }

                // Inner dictionary created on first use of an Id; a repeated Id and SoundId pair
                // throws on Add.
                if (m_rSoundTable.ContainsKey(rSoundRecord.m_iId) == false) m_rSoundTable.Add(rSoundRecord.m_iId, new Dictionary<int, SoundRecord>());

                m_rSoundTable[rSoundRecord.m_iId].Add(rSoundRecord.m_iSoundId, rSoundRecord);
            }

            return true;
        }

        return false;
    }
}
