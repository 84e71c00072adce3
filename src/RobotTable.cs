/*
 * Defines RobotRecord and loads a tab-separated text asset into RobotRecords keyed by Id.
 * TableParser yields each data row as column-name-to-text pairs; the loop matches each column name
 * against a fixed chain of comparisons, parses numeric cells with the invariant culture and copies
 * text cells as they are. LobbyPos is the one column that packs several values, three
 * space-separated numbers read into a Vector3. Parse errors are not caught here and escape the
 * method after earlier rows are stored.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Globalization;

public class RobotRecord
{
	public int m_iId;
	public string m_strName;
	public float m_fPower;
	public float m_fArmor;
	public float m_fMoveSpeed;
	public float m_fTurnSpeed;
	public float m_fJumpSpeed;
	public float m_fChaseRadius;
	public float m_fAssaultRadius;
	public int m_iHp;
	public string m_strNickName;
	public string m_strRHand;
	public string m_strLHand;
	public string m_strRFoot;
	public string m_strLFoot;
	public string m_strHead;
	public string m_strMouth;
	public int m_iGold;
	public int m_iSilver;
	public int m_iAmmoTid;
	/// <summary>
	/// A Vector3 struct field, so x, y and z can be set one by one; it stays (0, 0, 0) when the
	/// asset has no LobbyPos column.
	/// </summary>
	public Vector3 m_rLobbyPos;

	public RobotRecord()
	{
	}
}

public class RobotTable
{
	/// <summary>
	/// One record per Id; a duplicate Id makes Add throw ArgumentException.
	/// </summary>
	public Dictionary<int, RobotRecord> m_rRobotTable = new Dictionary<int, RobotRecord>();

	public RobotTable()
	{
	}

	public bool LoadFromTextAsset(TextAsset rAsset)
	{
		Dictionary<int, Dictionary<string, string>> rTableDic = new Dictionary<int, Dictionary<string, string>>();

		if (TableParser.LoadFromTextAsset(rAsset, "\t", ref rTableDic) == true)
		{
			foreach (KeyValuePair<int, Dictionary<string, string>> rPair in rTableDic)
			{
				RobotRecord rRobotRecord = new RobotRecord();

				// Unrecognized columns are skipped, and any field whose column is absent keeps its
				// default value.
				foreach (KeyValuePair<string, string> rValuePair in rPair.Value)
				{
					// Id gets no special handling, so a row missing the Id column is stored under
					// key 0.
					if (rValuePair.Key.Equals("Id")) rRobotRecord.m_iId = int.Parse(rValuePair.Value);
					else if (rValuePair.Key.Equals("Name")) rRobotRecord.m_strName = rValuePair.Value;
					else if (rValuePair.Key.Equals("Power")) rRobotRecord.m_fPower = float.Parse(rValuePair.Value, CultureInfo.InvariantCulture);
					else if (rValuePair.Key.Equals("Armor")) rRobotRecord.m_fArmor = float.Parse(rValuePair.Value, CultureInfo.InvariantCulture);
					else if (rValuePair.Key.Equals("MoveSpeed")) rRobotRecord.m_fMoveSpeed = float.Parse(rValuePair.Value, CultureInfo.InvariantCulture);
					else if (rValuePair.Key.Equals("TurnSpeed")) rRobotRecord.m_fTurnSpeed = float.Parse(rValuePair.Value, CultureInfo.InvariantCulture);
					else if (rValuePair.Key.Equals("JumpSpeed")) rRobotRecord.m_fJumpSpeed = float.Parse(rValuePair.Value, CultureInfo.InvariantCulture);
					else if (rValuePair.Key.Equals("ChaseRadius")) rRobotRecord.m_fChaseRadius = float.Parse(rValuePair.Value, CultureInfo.InvariantCulture);
					else if (rValuePair.Key.Equals("AssaultRadius")) rRobotRecord.m_fAssaultRadius = float.Parse(rValuePair.Value, CultureInfo.InvariantCulture);
					else if (rValuePair.Key.Equals("Hp")) rRobotRecord.m_iHp = int.Parse(rValuePair.Value);
					else if (rValuePair.Key.Equals("NickName")) rRobotRecord.m_strNickName = rValuePair.Value;
					else if (rValuePair.Key.Equals("RHand")) rRobotRecord.m_strRHand = rValuePair.Value;
					else if (rValuePair.Key.Equals("LHand")) rRobotRecord.m_strLHand = rValuePair.Value;
					else if (rValuePair.Key.Equals("RFoot")) rRobotRecord.m_strRFoot = rValuePair.Value;
					else if (rValuePair.Key.Equals("LFoot")) rRobotRecord.m_strLFoot = rValuePair.Value;
					else if (rValuePair.Key.Equals("Head")) rRobotRecord.m_strHead = rValuePair.Value;
					else if (rValuePair.Key.Equals("Mouth")) rRobotRecord.m_strMouth = rValuePair.Value;
					else if (rValuePair.Key.Equals("Gold")) rRobotRecord.m_iGold = int.Parse(rValuePair.Value);
					else if (rValuePair.Key.Equals("Silver")) rRobotRecord.m_iSilver = int.Parse(rValuePair.Value);
					else if (rValuePair.Key.Equals("AmmoTid")) rRobotRecord.m_iAmmoTid = int.Parse(rValuePair.Value);
					else if (rValuePair.Key.Equals("LobbyPos"))
					{
						// Splits on single spaces only: "1.5 0 -2" gives (1.5, 0, -2), fewer than
						// three parts throws IndexOutOfRangeException, parts after the third are
						// ignored, and a double space yields an empty part that float.Parse
						// rejects.
						string[] arrLobbyPos = rValuePair.Value.Split(' ');
						rRobotRecord.m_rLobbyPos.x = float.Parse(arrLobbyPos[0], CultureInfo.InvariantCulture);
						rRobotRecord.m_rLobbyPos.y = float.Parse(arrLobbyPos[1], CultureInfo.InvariantCulture);
						rRobotRecord.m_rLobbyPos.z = float.Parse(arrLobbyPos[2], CultureInfo.InvariantCulture);
					}						
				}
						
				m_rRobotTable.Add(rRobotRecord.m_iId, rRobotRecord);
			}

			return true;
		}

		return false;
	}
}
