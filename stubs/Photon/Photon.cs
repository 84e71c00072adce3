// Stand-in for Photon (PUN) and its server, in process: offline mode as PUN has it; online, connecting
// reaches this stand-in server, which holds no other rooms, so a random join fails and a created room
// makes this player its master. Instantiate fills the PhotonView before Awake, RPCs run on this client
// for each target that is this client, and the start can have other players join or leave the room.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Hashtable = ExitGames.Client.Photon.Hashtable;
using Object = UnityEngine.Object;

namespace ExitGames.Client.Photon
{
	/// <summary>A missing key reads as null, as in Photon.</summary>
	public class Hashtable : Dictionary<object, object>
	{
		public new object this[object key]
		{
			get { object v; return TryGetValue(key, out v) ? v : null; }
			set { base[key] = value; }
		}
	}
}

/// <summary>Marks a method that PhotonView.RPC may call.</summary>
[AttributeUsage(AttributeTargets.Method)]
public class RPC : Attribute { }

public enum PhotonTargets { All, Others, MasterClient, AllBuffered, OthersBuffered }
public enum DisconnectCause { ExceptionOnConnect, DisconnectByServerLogic, InternalReceiveException }

public class PhotonPlayer
{
	public readonly int ID;
	public string name;
	public readonly bool isLocal;
	public Hashtable customProperties = new Hashtable();
	public PhotonPlayer(int iId, bool bLocal, string strName) { ID = iId; isLocal = bLocal; name = strName; }
	public void SetCustomProperties(Hashtable rProps) { foreach (KeyValuePair<object, object> p in rProps) customProperties[p.Key] = p.Value; }
	public override string ToString() { return "#" + ID + " " + name; }
}

public class RoomOptions
{
	public bool isVisible = true, isOpen = true;
	public int maxPlayers;
	public Hashtable customRoomProperties;
	public string[] customRoomPropertiesForLobby;
}

public class TypedLobby { }

public class Room
{
	public string name;
	public int maxPlayers;
	public bool visible;
}

public class PhotonMessageInfo
{
	public PhotonPlayer sender;
	public double timestamp;
	public PhotonView photonView;
}

public class PhotonStream
{
	readonly List<object> m_rData = new List<object>();
	int m_iRead;
	public bool isWriting;
	public void SendNext(object o) { m_rData.Add(o); }
	public object ReceiveNext() { return m_rData[m_iRead++]; }
}

public class PhotonView : MonoBehaviour
{
	public int viewID;
	public PhotonPlayer owner;
	public bool isSceneView;
	public object[] instantiationData;
	public Component observed;
	public bool isMine { get { return isSceneView ? PhotonNetwork.isMasterClient : owner == null || owner.isLocal; } }

	public void RPC(string strMethod, PhotonTargets eTargets, params object[] rArgs)
	{
		// Others and OthersBuffered run nowhere here, and AllBuffered is not kept for players who
		// join later, unlike PUN, which sends to the other clients and buffers the buffered
		// targets.
		bool bHere = eTargets == PhotonTargets.All || eTargets == PhotonTargets.AllBuffered || (eTargets == PhotonTargets.MasterClient && PhotonNetwork.isMasterClient);
		if (bHere) Execute(strMethod, rArgs, PhotonNetwork.player);
	}
	/// <summary>
	/// A remote target is dropped here, where PUN sends the call to that player's client.
	/// </summary>
	public void RPC(string strMethod, PhotonPlayer rTarget, params object[] rArgs) { if (rTarget.isLocal) Execute(strMethod, rArgs, PhotonNetwork.player); }

	/// <summary>Runs the [RPC] method of that name on this object's scripts, as an RPC arriving from rSender.</summary>
	public void Execute(string strMethod, object[] rArgs, PhotonPlayer rSender)
	{
		rArgs = rArgs ?? new object[0];
		PhotonMessageInfo rInfo = new PhotonMessageInfo { sender = rSender, timestamp = Time.time, photonView = this };
		foreach (MonoBehaviour b in gameObject.GetComponents<MonoBehaviour>())
		{
			for (Type t = b.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				MethodInfo m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.FirstOrDefault(x => x.Name == strMethod && x.GetCustomAttribute<RPC>() != null && Fits(x, rArgs));
				if (m == null) continue;
				object[] rCall = m.GetParameters().Length > rArgs.Length ? rArgs.Concat(new object[] { rInfo }).ToArray() : rArgs;
				object r = m.Invoke(b, rCall);
				if (r is System.Collections.IEnumerator) b.StartCoroutine((System.Collections.IEnumerator)r);
				break;
			}
		}
	}

	static bool Fits(MethodInfo m, object[] rArgs)
	{
		ParameterInfo[] p = m.GetParameters();
		int n = p.Length > 0 && p[p.Length - 1].ParameterType == typeof(PhotonMessageInfo) ? p.Length - 1 : p.Length;
		return n == rArgs.Length;
	}
}

/// <summary>Carries the stand-in server's answers a frame later, as they would arrive.</summary>
public class PhotonHandler : MonoBehaviour
{
	internal readonly List<Action> m_rPending = new List<Action>();
	void Update()
	{
		Action[] rNow = m_rPending.ToArray();
		m_rPending.Clear();
		foreach (Action a in rNow) a();
	}
}

public static class PhotonNetwork
{
	/// <summary>
	/// These rates change nothing in this stub; in PUN they set how often messages and
	/// serialization are sent.
	/// </summary>
	public static int sendRate = 20, sendRateOnSerialize = 10;
	public static bool autoJoinLobby = true, automaticallySyncScene, isMessageQueueRunning = true;
	static bool s_bOffline, s_bConnected;
	static int s_iNextViewId = 1, s_iNextPlayerId = 2;
	static Room s_rRoom;
	static readonly List<PhotonPlayer> s_rOthers = new List<PhotonPlayer>();
	static PhotonPlayer s_rMaster;
	static PhotonHandler s_rHandler;
	public static PhotonPlayer player = new PhotonPlayer(1, true, string.Empty);

	public static bool offlineMode
	{
		get { return s_bOffline; }
		set
		{
			if (value == s_bOffline) return;
			s_bOffline = value;
			s_bConnected = false;
			if (value) Broadcast("OnConnectedToMaster", null);
		}
	}
	public static bool connected { get { return s_bOffline || s_bConnected; } }
	public static Room room { get { return s_rRoom; } }
	public static PhotonPlayer masterClient { get { return s_rRoom == null ? null : s_rMaster; } }
	public static bool isMasterClient { get { return s_bOffline || (s_rRoom != null && s_rMaster == player); } }
	public static PhotonPlayer[] otherPlayers { get { return s_rOthers.ToArray(); } }
	/// <summary>
	/// Always 0 here, where PUN reports the measured round-trip time.
	/// </summary>
	public static int GetPing() { return 0; }

	internal static void Reset()
	{
		s_bOffline = s_bConnected = false;
		s_rRoom = null;
		s_rOthers.Clear();
		s_rHandler = null;
		player = new PhotonPlayer(1, true, string.Empty);
	}
	/// <summary>
	/// Does nothing here; PUN sends its queued commands at once.
	/// </summary>
	public static void SendOutgoingCommands() { }

	static void Later(Action a)
	{
		if (s_rHandler == null)
		{
			GameObject g = new GameObject("PhotonMono");
			Object.DontDestroyOnLoad(g);
			s_rHandler = g.AddComponent<PhotonHandler>();
		}
		s_rHandler.m_rPending.Add(a);
	}

	/// <summary>Sends a Photon callback to every active script; an IEnumerator one starts as a coroutine.</summary>
	static void Broadcast(string strMethod, object rArg)
	{
		foreach (MonoBehaviour b in Object.FindObjectsOfType(typeof(MonoBehaviour)).Cast<MonoBehaviour>())
			if (b.enabled) Engine.Call(b, strMethod, rArg);
	}

	public static bool ConnectToBestCloudServer(string strVersion)
	{
		if (s_bOffline) return false;
		Later(() => { s_bConnected = true; Broadcast("OnConnectedToMaster", null); });
		return true;
	}

	public static void Disconnect()
	{
		if (s_bOffline) { s_bOffline = false; s_rRoom = null; return; }
		s_bConnected = false;
		s_rRoom = null;
		s_rOthers.Clear();
		Later(() => Broadcast("OnDisconnectedFromPhoton", null));
	}

	public static bool JoinRandomRoom(Hashtable rExpected, byte iMaxPlayers)
	{
		if (!connected) return false;
		// The stand-in server holds no other rooms.
		Later(() => Broadcast("OnPhotonRandomJoinFailed", null));
		return true;
	}

	public static bool CreateRoom(string strName, RoomOptions rOptions, TypedLobby rLobby)
	{
		if (!connected || s_rRoom != null) return false;
		s_rRoom = new Room { name = strName ?? Guid.NewGuid().ToString(), maxPlayers = rOptions.maxPlayers, visible = rOptions.isVisible };
		s_rMaster = player;
		Action a = () => { Broadcast("OnCreatedRoom", null); Broadcast("OnJoinedRoom", null); };
		if (s_bOffline) a(); else Later(a);
		return true;
	}

	public static void LeaveRoom()
	{
		if (s_rRoom == null) return;
		s_rRoom = null;
		s_rOthers.Clear();
		foreach (PhotonView v in Object.FindObjectsOfType(typeof(PhotonView)).Cast<PhotonView>().ToArray())
			if (v.instantiationData != null && (v.isSceneView || v.owner == player)) Object.Destroy(v.gameObject);
		Action a = () => Broadcast("OnLeftRoom", null);
		if (s_bOffline) a(); else Later(a);
	}

	public static GameObject Instantiate(string strPrefab, Vector3 vPosition, Quaternion qRotation, int iGroup, object[] rData)
	{
		return Spawn(strPrefab, vPosition, qRotation, rData, false);
	}
	public static GameObject Instantiate(string strPrefab, Vector3 vPosition, Quaternion qRotation, int iGroup) { return Instantiate(strPrefab, vPosition, qRotation, iGroup, null); }
	public static GameObject InstantiateSceneObject(string strPrefab, Vector3 vPosition, Quaternion qRotation, int iGroup, object[] rData)
	{
		return isMasterClient ? Spawn(strPrefab, vPosition, qRotation, rData, true) : null;
	}

	static GameObject Spawn(string strPrefab, Vector3 vPosition, Quaternion qRotation, object[] rData, bool bScene)
	{
		if (s_rRoom == null && !s_bOffline) return null;
		GameObject rPrefab = Resources.Load(strPrefab) as GameObject;
		if (rPrefab == null) { Debug.LogError("PhotonNetwork.Instantiate: no prefab " + strPrefab); return null; }
		GameObject g = (GameObject)Engine.Clone(rPrefab, vPosition, qRotation, c =>
		{
			PhotonView v = c.GetComponent<PhotonView>();
			v.viewID = s_iNextViewId++;
			v.owner = bScene ? null : player;
			v.isSceneView = bScene;
			v.instantiationData = rData ?? new object[0];
		});
		g.SendMessage("OnPhotonInstantiate", new PhotonMessageInfo { sender = player, timestamp = Time.time, photonView = g.GetComponent<PhotonView>() }, SendMessageOptions.DontRequireReceiver);
		return g;
	}

	/// <summary>
	/// Destroys only this local copy and checks no ownership, unlike PUN, which removes the object
	/// on every client and refuses objects this client does not own or control as master.
	/// </summary>
	public static void Destroy(GameObject g) { if (g != null) Object.Destroy(g); }
	public static void Destroy(PhotonView v) { if (v != null) Object.Destroy(v.gameObject); }

	/// <summary>The server reports another player joining the room (the start's `peer join`); a full room refuses.</summary>
	public static PhotonPlayer PeerJoin(string strNickname, int iRobot)
	{
		if (s_rRoom == null || s_bOffline || s_rOthers.Count + 1 >= s_rRoom.maxPlayers) return null;
		PhotonPlayer p = new PhotonPlayer(s_iNextPlayerId++, false, strNickname);
		p.customProperties["RobotTid"] = iRobot;
		p.customProperties["Nickname"] = strNickname;
		s_rOthers.Add(p);
		Broadcast("OnPhotonPlayerConnected", p);
		return p;
	}

	/// <summary>The server reports a player leaving the room (the start's `peer leave`).</summary>
	public static bool PeerLeave(string strNickname)
	{
		PhotonPlayer p = s_rOthers.FirstOrDefault(o => o.name == strNickname);
		if (p == null) return false;
		s_rOthers.Remove(p);
		foreach (PhotonView v in Object.FindObjectsOfType(typeof(PhotonView)).Cast<PhotonView>().ToArray())
			if (v.owner == p) Object.Destroy(v.gameObject);
		Broadcast("OnPhotonPlayerDisconnected", p);
		return true;
	}
}
