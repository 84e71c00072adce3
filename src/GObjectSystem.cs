/*
 * Keeps the registry of live game objects keyed by instance id, attaches each object's components
 * by type when it registers, and removes entries in Update. Removal is deferred: RemoveGObject and
 * objects destroyed elsewhere queue ids on a delete list, and the next Update destroys whatever is
 * still alive and drops the entries. Objects spawned through Photon are destroyed over the network
 * only by their owner; all others are destroyed locally. Clear tears everything down at once
 * except camera objects, whose entries are still dropped.
 */
using UnityEngine;
using System.Collections.Generic;

public class GObjectSystem : Singleton<GObjectSystem>
{
	#region Variables
	private Dictionary<int, GObject> m_rGObjectDic = new Dictionary<int, GObject>();
	private List<int> m_rGObjectDelList = new List<int>();
	#endregion
	
	#region Methods
	private void Awake()
	{
	}

	public override void Clear()
	{
		if (m_rGObjectDic.Count > 0)
		{
			foreach (KeyValuePair<int, GObject> rPair in m_rGObjectDic)
			{
				GObject rGObject = rPair.Value;
				if (rGObject == null) continue;
				
				if (rGObject.Type == GObjectType.GOT_CAMERA)
					continue;
				
				if (rGObject.PhotonInstantiate) // 포톤을 통해 생성된 구체
				{
					// Non-owners leave network objects alone; the owner's PhotonNetwork.Destroy
					// removes them on every client.
					if (rGObject.PhotonView != null && rGObject.PhotonView.isMine)
					{
						PhotonNetwork.Destroy(rGObject.gameObject);
					}
				}
				else // 그냥 생성된 구체
				{
					Destroy(rGObject.gameObject);
				}
			}
			m_rGObjectDic.Clear();
		}

		m_rGObjectDelList.Clear();
	}

	/// <summary>
	/// An entry whose GameObject was destroyed elsewhere reads as null through Unity's equality, so
	/// it is queued too, and Contains keeps an id from being queued twice. Queuing in one loop and
	/// removing in the next avoids changing the dictionary while it is being enumerated.
	/// </summary>
	private void Update()
	{
		// 게임에서 사라져야할 개체들을 삭제 리스트에 추가
		if (m_rGObjectDic.Count > 0)
		{
			foreach (KeyValuePair<int, GObject> rPair in m_rGObjectDic)
			{
				if (rPair.Value == null && !m_rGObjectDelList.Contains(rPair.Key))
				{
					m_rGObjectDelList.Add(rPair.Key);
				}
			}
		}

		// 삭제 리스트에 있는 개체들을 게임에서 사라지게 하기
		if (m_rGObjectDelList.Count > 0)
		{
			for (int i=0; i<m_rGObjectDelList.Count; i++)
			{
				if (m_rGObjectDic.ContainsKey(m_rGObjectDelList[i]))
				{
					GObject rGObject = m_rGObjectDic[m_rGObjectDelList[i]];
					// Null here means the object is already destroyed, so only its entry is
					// removed.
					if (rGObject != null)
					{
						if (rGObject.PhotonInstantiate) // 포톤을 통해 생성된 구체
						{
							if (rGObject.PhotonView != null && rGObject.PhotonView.isMine)
							{
								PhotonNetwork.Destroy(rGObject.gameObject);
							}
						}
						else // 그냥 생성된 구체
						{
							Destroy(rGObject.gameObject);
						}
					}
					// The entry is dropped even for a non-owned network object that was not
					// destroyed.
					m_rGObjectDic.Remove(m_rGObjectDelList[i]);
				}
			}
			m_rGObjectDelList.Clear();
		}
	}

	/// <summary>
	/// A duplicate registration does nothing, so calls from both GObject.Start and
	/// OnPhotonInstantiate are harmless. Components are attached before the object enters the
	/// table.
	/// </summary>
	public void AddGObject(GObject rGObject)
	{
		if (rGObject == null)
			return;

		rGObject.Id = rGObject.gameObject.GetInstanceID();
		if (m_rGObjectDic.ContainsKey(rGObject.Id))
			return;

		// 지역 Transform Vector가 World Transform Vector가 되게 하기 위해 부모를 GameObject로 한다
		if (rGObject.transform.parent == null)
			rGObject.transform.parent = Singleton<PlayerData>.Ref.Game.transform;

		switch (rGObject.Type)
		{
			// Only the local player gets controller and combo components; it also becomes
			// PlayerData.Player and the camera's follow target.
			case GObjectType.GOT_PLAYER: // Player
				rGObject.AddComponent<CompRobot>(CompType.CT_ROBOT);
				rGObject.AddComponent<CompNetwork>(CompType.CT_NETWORK);
				rGObject.AddComponent<CompController>(CompType.CT_CONTROLLER);
				rGObject.AddComponent<CompAnimation>(CompType.CT_ANIMATION);
				rGObject.AddComponent<CompPhysics>(CompType.CT_PHYSICS);
				rGObject.AddComponent<CompFSM>(CompType.CT_FSM);
				rGObject.AddComponent<CompCombat>(CompType.CT_COMBAT);
				rGObject.AddComponent<CompCombo>(CompType.CT_COMBO);
				rGObject.AddComponent<CompAction>(CompType.CT_ACTION);
				rGObject.AddComponent<CompTrigger>(CompType.CT_TRIGGER);
				rGObject.AddComponent<CompHealth>(CompType.CT_HEALTH);
				rGObject.AddComponent<CompEquipment>(CompType.CT_EQUIPMENT);
				rGObject.AddComponent<CompShadow>(CompType.CT_SHADOW);
				rGObject.AddComponent<CompCombatText>(CompType.CT_COMBATTEXT);
				rGObject.AddComponent<CompScore>(CompType.CT_SCORE);
				rGObject.AddComponent<CompSound>(CompType.CT_SOUND);

				Singleton<PlayerData>.Ref.Player = rGObject;
				Singleton<PlayerData>.Ref.Game.Camera.GetComponent<CompCamera>().Target = rGObject.transform;
				break;

			// Remote players get no controller, FSM, combo, action or trigger component, but do
			// get a team tag.
			case GObjectType.GOT_OTHERPLAYER: // Network Player
				rGObject.AddComponent<CompRobot>(CompType.CT_ROBOT);
				rGObject.AddComponent<CompNetwork>(CompType.CT_NETWORK);
				rGObject.AddComponent<CompAnimation>(CompType.CT_ANIMATION);
				rGObject.AddComponent<CompPhysics>(CompType.CT_PHYSICS);
				rGObject.AddComponent<CompCombat>(CompType.CT_COMBAT);
				rGObject.AddComponent<CompHealth>(CompType.CT_HEALTH);
				rGObject.AddComponent<CompEquipment>(CompType.CT_EQUIPMENT);
				rGObject.AddComponent<CompShadow>(CompType.CT_SHADOW);
				rGObject.AddComponent<CompCombatText>(CompType.CT_COMBATTEXT);
				rGObject.AddComponent<CompTeamTag>(CompType.CT_TEAMTAG);
				rGObject.AddComponent<CompScore>(CompType.CT_SCORE);
				rGObject.AddComponent<CompSound>(CompType.CT_SOUND);
				break;

			case GObjectType.GOT_NPC: // Computer Player
				rGObject.AddComponent<CompRobot>(CompType.CT_ROBOT);
				rGObject.AddComponent<CompAnimation>(CompType.CT_ANIMATION);
				rGObject.AddComponent<CompPhysics>(CompType.CT_PHYSICS);
				rGObject.AddComponent<CompFSM>(CompType.CT_FSM);
				rGObject.AddComponent<CompCombat>(CompType.CT_COMBAT);
				rGObject.AddComponent<CompNpcCombo>(CompType.CT_NPCCOMBO);
				rGObject.AddComponent<CompAction>(CompType.CT_ACTION);
				rGObject.AddComponent<CompTrigger>(CompType.CT_TRIGGER);
				rGObject.AddComponent<CompAI>(CompType.CT_AI);
				rGObject.AddComponent<CompHealth>(CompType.CT_HEALTH);
				rGObject.AddComponent<CompEquipment>(CompType.CT_EQUIPMENT);
				rGObject.AddComponent<CompShadow>(CompType.CT_SHADOW);
				rGObject.AddComponent<CompCombatText>(CompType.CT_COMBATTEXT);
				rGObject.AddComponent<CompScore>(CompType.CT_SCORE);
				rGObject.AddComponent<CompSound>(CompType.CT_SOUND);
				break;

			case GObjectType.GOT_BUILDING: // Building
				rGObject.AddComponent<CompBuilding>(CompType.CT_BUILDING);
				rGObject.AddComponent<CompCombat>(CompType.CT_COMBAT);
				rGObject.AddComponent<CompAction>(CompType.CT_ACTION);
				rGObject.AddComponent<CompHealth>(CompType.CT_HEALTH);
				rGObject.AddComponent<CompCombatText>(CompType.CT_COMBATTEXT);
				break;

			case GObjectType.GOT_ITEM: // Item
				rGObject.AddComponent<CompItem>(CompType.CT_ITEM);
				rGObject.AddComponent<CompNetwork>(CompType.CT_NETWORK);
				rGObject.AddComponent<CompPhysics>(CompType.CT_PHYSICS);
				rGObject.AddComponent<CompTrigger>(CompType.CT_TRIGGER);
				break;

			case GObjectType.GOT_AMMO: // Ammo
				rGObject.AddComponent<CompAmmo>(CompType.CT_AMMO);
				rGObject.AddComponent<CompNetwork>(CompType.CT_NETWORK);
				rGObject.AddComponent<CompPhysics>(CompType.CT_PHYSICS);
				rGObject.AddComponent<CompCombat>(CompType.CT_COMBAT);
				break;

			case GObjectType.GOT_FX:
				rGObject.AddComponent<CompFx>(CompType.CT_FX);
				break;
		}

		// Types the switch does not list, such as the camera, are still registered, just without
		// components.
		m_rGObjectDic.Add(rGObject.Id, rGObject);
	}
	
	/// <summary>
	/// Only queues the id; destruction and unregistering happen on the next Update. An id queued
	/// twice is handled once, because the second lookup no longer finds an entry.
	/// </summary>
	public void RemoveGObject(GObject rGObject)
	{
		if (rGObject == null)
			return;

		m_rGObjectDelList.Add(rGObject.Id);
	}

	public GObject GetGObjectById(int iId)
	{
		if (!m_rGObjectDic.ContainsKey(iId))
			return null;

		return m_rGObjectDic[iId];
	}

	/// <summary>
	/// Linear scan that returns the first match, or null when none matches.
	/// </summary>
	public GObject GetGObjectByViewId(int iViewId)
	{
		foreach (KeyValuePair<int, GObject> rPair in m_rGObjectDic)
		{
			if (rPair.Value == null)
				continue;

			if (rPair.Value.ViewId == iViewId)
				return rPair.Value;
		}

		return null;
	}
	#endregion
}
