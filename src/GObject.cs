/*
 * Wraps a scene object as a game entity with its own type-keyed table of components and a
 * per-message table of callbacks that Invoke fires. On spawn it registers with GObjectSystem,
 * which assigns Id and attaches components chosen by Type. For Photon-spawned objects,
 * OnPhotonInstantiate first derives Type and Faction from the instantiation data, then registers,
 * then forwards the remaining data fields as messages.
 */
using UnityEngine;
using System.Collections.Generic;

public class GObject : MonoBehaviour
{
	// Callback
	public delegate void Callback(object rObject);

	#region Variables
	/// <summary>
	/// Cached in Awake; null when the GameObject has no PhotonView.
	/// </summary>
	private PhotonView m_rPhotonView = null;
	/// <summary>
	/// Set only by OnPhotonInstantiate; GObjectSystem uses it to choose PhotonNetwork.Destroy over
	/// a plain Destroy.
	/// </summary>
	private bool m_bPhotonInstantiate = false;

	public GObjectType m_eType;
	public FactionType m_eFaction;

	/// <summary>
	/// The first component registered for a type stays; later registrations for the same type are
	/// ignored.
	/// </summary>
	private Dictionary<CompType, CompBase> m_rComponentDic = new Dictionary<CompType, CompBase>(); // <Key, Value> : <Component Type, Component>
	private Dictionary<string, System.Delegate> m_rMessageListenerDic = new Dictionary<string, System.Delegate>(); // <Key, value> : <Message, Callback>
	
	public int m_iTableId = -1;
	/// <summary>
	/// Stays int.MaxValue until GObjectSystem.AddGObject overwrites it with the GameObject's
	/// instance id.
	/// </summary>
	private int m_iId = int.MaxValue;
	private int m_iViewId = int.MaxValue;
	#endregion

	#region Properties
	public PhotonView PhotonView
	{
		get { return m_rPhotonView; }
	}

	public bool PhotonInstantiate
	{
		get { return m_bPhotonInstantiate; }
	}

	public GObjectType Type
	{
		get { return m_eType; }
		set { m_eType = value; }
	}

	public FactionType Faction
	{
		get { return m_eFaction; }
		set { m_eFaction = value; }
	}

	public int TableId
	{
		get { return m_iTableId; }
		set { m_iTableId = value; }
	}

	public int Id
	{
		get { return m_iId; }
		set { m_iId = value; }
	}

	public int ViewId
	{
		get { return m_iViewId; }
		set { m_iViewId = value; }
	}
	#endregion

	#region Methods
	private void Awake()
	{
		m_rPhotonView = gameObject.GetComponent<PhotonView>();
		if (m_rPhotonView != null)
			m_iViewId = m_rPhotonView.viewID;
	}

	private void Start()
	{
		// If this object is already registered, AddGObject finds its id in the table and returns
		// early.
		Singleton<GObjectSystem>.Ref.AddGObject(this);
	}

	
	/// <summary>
	/// Reuses a T already on the GameObject and adds one only when none is found, so repeated calls
	/// do not stack duplicates.
	/// </summary>
	public void AddComponent<T>(CompType eCompType) where T : Component
	{
		CompBase rComponent = gameObject.GetComponent<T>() as CompBase;
		if (rComponent == null)
		{
			rComponent = gameObject.AddComponent<T>() as CompBase;
		}

		if (!m_rComponentDic.ContainsKey(eCompType))
		{
			m_rComponentDic.Add(eCompType, rComponent);
		}
	}

	/// <summary>
	/// Looks only in the table filled by AddComponent; returns null for an unregistered type or
	/// when the stored component is not a T.
	/// </summary>
	public T GetComponent<T>(CompType eCompType) where T : class
	{
		if (!m_rComponentDic.ContainsKey(eCompType))
			return null;
		else
			return m_rComponentDic[eCompType] as T;
	}
	
	public void AddMessageListener(string strMessage, Callback rCallback)
	{
		if (!m_rMessageListenerDic.ContainsKey(strMessage))
		{
			m_rMessageListenerDic.Add(strMessage, null);
		}
		
		// Combining with the null placeholder yields just rCallback, which starts the chain;
		// adding the same callback twice makes it run twice.
		m_rMessageListenerDic[strMessage] = (m_rMessageListenerDic[strMessage] as Callback) + rCallback;
	}

	public void Invoke(string strMessage, object rObject)
	{
		if (!m_rMessageListenerDic.ContainsKey(strMessage))
			return;

		Callback rCallback = m_rMessageListenerDic[strMessage] as Callback;
		if (rCallback != null)
			rCallback(rObject);
	}

	void OnPhotonInstantiate(PhotonMessageInfo rMessageInfo)
	{
		this.m_bPhotonInstantiate = true;

		// Instantiation Data
		object[] rData = m_rPhotonView.instantiationData;

		// 진영
		FactionType rFactionType = FactionType.FT_NEUTRAL;
		// rData[1] is a team id, and a negative value leaves the faction neutral. Example: with
		// local TeamId 2, a value of 2 gives friendly, 3 gives hostile and -1 gives neutral.
		if ((int)rData[1] >= 0)
			rFactionType = (Singleton<PlayerData>.Ref.TeamId == (int)rData[1]) ? FactionType.FT_FRIENDLY : FactionType.FT_HOSTILE;

		switch ((GObjectType)(int)rData[0])
		{
			case GObjectType.GOT_PLAYER:
				// The owner's copy becomes the local player; other clients see it as
				// GOT_OTHERPLAYER, hostile when it carries no team.
				if (m_rPhotonView.isMine)
				{
					m_eType = GObjectType.GOT_PLAYER;
					m_eFaction = FactionType.FT_FRIENDLY;
				}
				else
				{
					m_eType = GObjectType.GOT_OTHERPLAYER;
					if ((int)rData[1] >= 0)
						m_eFaction = rFactionType;
					else
						m_eFaction = FactionType.FT_HOSTILE;
				}
				// Type must be set before this call because AddGObject picks components by Type;
				// the call also assigns m_iId, which the next line uses as the key.
				Singleton<GObjectSystem>.Ref.AddGObject(this);

				Singleton<PlayerData>.Ref.Game.PhotonPlayerDic.Add(m_iId, rMessageInfo.sender);

				Instantiate(Resources.Load("Objects/Fx/F07"), transform.position, transform.rotation);
				Singleton<SoundSystem>.Ref.PlaySFX((int)SoundType.SFX_STANDUP, transform.position);

				// Send Data
				Singleton<MessageSystem>.Ref.SendMessage("CompRobot.SetTeamId", m_iId, m_iId, rData[1]); // TeamId
				Singleton<MessageSystem>.Ref.SendMessage("CompRobot.SetSpawnId", m_iId, m_iId, rData[2]); // SpawnId
				Singleton<MessageSystem>.Ref.SendMessage("CompRobot.SetNickname", m_iId, m_iId, rData[3]); // Nickname
				Singleton<MessageSystem>.Ref.SendMessage("CompRobot.SetReinforce", m_iId, m_iId, rData[4]); // Reinforce
				Singleton<MessageSystem>.Ref.SendMessage("CompRobot.SetPaint", m_iId, m_iId, rData[5]); // Paint
				break;

			case GObjectType.GOT_NPC:
				m_eType = GObjectType.GOT_NPC;
				m_eFaction = rFactionType;

				Singleton<GObjectSystem>.Ref.AddGObject(this);
				break;
				
			case GObjectType.GOT_ITEM:
				m_eType = GObjectType.GOT_ITEM;
				m_eFaction = rFactionType;

				Singleton<GObjectSystem>.Ref.AddGObject(this);

				// Send Data
				Singleton<MessageSystem>.Ref.SendMessage("CompItem.SetEquipId", m_iId, m_iId, rData[2]); // EquipId
				Singleton<MessageSystem>.Ref.SendMessage("CompItem.SetQuantity", m_iId, m_iId, rData[3]); // Quantity
				break;

			default:
				// AddGObject attaches no components for types its switch does not list.
				m_eType = (GObjectType)(int)rData[0];
				m_eFaction = rFactionType;

				Singleton<GObjectSystem>.Ref.AddGObject(this);
				break;
		}
	}
	#endregion
}
