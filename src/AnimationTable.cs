/*
 * Reads a tab-separated table asset of animation clips into a two-level lookup, first by Id and
 * then by Name. Each parsed row becomes an AnimationRecord whose frame ranges, loop flag, movement
 * values, CollParts text and SoundTid come from the matching columns. Rows that share an Id are
 * grouped under one inner dictionary.
 */
using UnityEngine;


using System.Collections.Generic;
using System.Globalization;


public class AnimationRecord
{
    public int    m_iId;
    public string m_strName;
    public int    m_iStartFrame;
    public int    m_iEndFrame;
    public int    m_iEventStartFrame;
    public int    m_iEventEndFrame;
    public bool   m_bLoop;
    public float  m_fMoveDistance;
    public float  m_fMoveSpeed;
    public string m_strCollParts;
    public int    m_iSoundTid;
}


public class AnimationTable
{
    /// <summary>
    /// Outer key is the row's Id and inner key its Name; for example rows (1, Idle) and (1, Run)
    /// give one entry for 1 holding both names.
    /// </summary>
    public Dictionary<int, Dictionary<string, AnimationRecord>> m_rAnimationTable = new Dictionary<int, Dictionary<string, AnimationRecord>>();


    public bool LoadFromTextAsset(TextAsset rAsset)
    {
        // 테이블 파일(*.tsv)을 파싱하여 Dictionary 컨테이너에 기록해둔다.
		Dictionary<int, Dictionary<string, string>> rTableList = new Dictionary<int, Dictionary<string, string>>();

		if(TableParser.LoadFromTextAsset(rAsset, "\t", ref rTableList))
		{
			foreach(KeyValuePair<int, Dictionary<string, string>> item in rTableList)
			{
                AnimationRecord rTable = new AnimationRecord();

				// Only the listed column names are read; any other column is ignored, and a
				// missing one leaves its field at its default (0, false or null).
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
                    else if(var.Key.Equals("StartFrame"))
                    {
                        rTable.m_iStartFrame = int.Parse(var.Value);
                    }
                    else if(var.Key.Equals("EndFrame"))
                    {
                        rTable.m_iEndFrame = int.Parse(var.Value);
                    }
                    else if(var.Key.Equals("EventStartFrame"))
                    {
                        rTable.m_iEventStartFrame = int.Parse(var.Value);
                    }
                    else if(var.Key.Equals("EventEndFrame"))
                    {
                        rTable.m_iEventEndFrame = int.Parse(var.Value);
                    }
                    else if(var.Key.Equals("Loop"))
                    {
                        // Loop is written as a number: any value above zero, such as 1, gives
                        // true, while 0 or a negative gives false; text like true makes int.Parse
                        // throw.
                        rTable.m_bLoop = int.Parse(var.Value) > 0;
                    }
                    else if(var.Key.Equals("MoveDistance"))
                    {
                        rTable.m_fMoveDistance = float.Parse(var.Value, CultureInfo.InvariantCulture);
                    }
                    else if(var.Key.Equals("MoveSpeed"))
                    {
                        rTable.m_fMoveSpeed = float.Parse(var.Value, CultureInfo.InvariantCulture);
                    }
                    else if(var.Key.Equals("CollParts"))
                    {
                        rTable.m_strCollParts = var.Value;
                    }
                    else if(var.Key.Equals("SoundTid"))
                    {
                        rTable.m_iSoundTid = int.Parse(var.Value);
                    }
				}

                // The inner dictionary is created the first time an Id is seen, so later rows with
                // that Id can be added to it.
                if(!m_rAnimationTable.ContainsKey(rTable.m_iId))
                {
                    m_rAnimationTable.Add(rTable.m_iId, new Dictionary<string, AnimationRecord>());
                }

                // Add throws if the same Id and Name pair appears twice, or if the Name column is
                // missing and the key is therefore null.
                m_rAnimationTable[rTable.m_iId].Add(rTable.m_strName, rTable);
			}

			return true;
		}

		return false;
    }
}
