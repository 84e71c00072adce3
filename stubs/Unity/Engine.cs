// Stand-in for the Unity engine's player loop: the lifecycle messages, coroutines, Destroy at the end of
// the frame, Instantiate of a hierarchy and scene loading. The start (example/) drives it with Step.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		public static readonly List<GameObject> Live = new List<GameObject>();
		/// <summary>Scene builders by level index, registered by the start.</summary>
		public static readonly Dictionary<int, Action> Scenes = new Dictionary<int, Action>();
		/// <summary>What the screen showed since the start last read it (label texts, panels shown or hidden).</summary>
		public static readonly List<string> Printed = new List<string>();
		internal static readonly List<KeyValuePair<Object, float>> m_rDestroyList = new List<KeyValuePair<Object, float>>();
		internal static int m_iPendingLevel = -1;
		static float s_fFixedAccumulator;
		static readonly Dictionary<Type, Dictionary<string, MethodInfo>> s_rMethods = new Dictionary<Type, Dictionary<string, MethodInfo>>();

		public static void Print(string strLine) { Printed.Add(strLine); }

		/// <summary>A fresh start: no objects, time at zero, prefs read again from their file.</summary>
		public static void Reset()
		{
			foreach (GameObject g in Live.ToArray()) if (g.transform.parent == null) DestroyNow(g);
			Live.Clear();
			m_rDestroyList.Clear();
			Printed.Clear();
			Debug.Errors.Clear();
			m_iPendingLevel = -1;
			s_fFixedAccumulator = 0;
			Time.time = Time.unscaledTime = Time.realtimeSinceStartup = Time.m_fLevelLoadTime = 0;
			Time.timeScale = 1;
			Time.frameCount = 0;
			Input.Touches.Clear();
			Input.KeysDown.Clear();
			Physics.Reset();
			PlayerPrefs.Reload();
			Resources.Reset();
			Application.m_iLoadedLevel = 0;
			PhotonNetwork.Reset();
			TapjoyPlugin.Reset();
		}

		/// <summary>As in Unity, an exception in a script is logged and the frame goes on.</summary>
		public static void LogException(Exception e) { Debug.LogError(e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace); }

		/// <summary>A prefab: an object that is not live until it is instantiated.</summary>
		public static GameObject Prefab(string strName) { return new GameObject(strName, true); }

		internal static MethodInfo FindMethod(Type t, string strName)
		{
			Dictionary<string, MethodInfo> rMap;
			if (!s_rMethods.TryGetValue(t, out rMap)) s_rMethods[t] = rMap = new Dictionary<string, MethodInfo>();
			MethodInfo m;
			if (rMap.TryGetValue(strName, out m)) return m;
			for (Type b = t; b != null && m == null; b = b.BaseType)
				m = b.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.Where(x => x.Name == strName && x.GetParameters().Length <= 1).OrderBy(x => x.GetParameters().Length).FirstOrDefault();
			return rMap[strName] = m;
		}

		/// <summary>Calls a message method by name, as SendMessage does; an IEnumerator one starts as a coroutine.</summary>
		public static bool Call(MonoBehaviour b, string strMethod, object rValue)
		{
			MethodInfo m = FindMethod(b.GetType(), strMethod);
			if (m == null) return false;
			ParameterInfo[] rParams = m.GetParameters();
			try
			{
				object rResult = m.Invoke(b, rParams.Length == 0 ? null : new object[] { rValue });
				if (rResult is IEnumerator) StartCoroutine(b, (IEnumerator)rResult, strMethod);
			}
			catch (TargetInvocationException e) { LogException(e.InnerException); }
			return true;
		}

		internal static void Wake(Component c)
		{
			MonoBehaviour b = c as MonoBehaviour;
			if (b == null || b.m_bAwake || b.m_bDestroyed) return;
			b.m_bAwake = true;
			Call(b, "Awake", null);
			if (b.m_bEnabled && !b.m_bDestroyed && b.gameObject.activeInHierarchy) Call(b, "OnEnable", null);
		}

		internal static void ActivationChanged(GameObject g, bool bActive)
		{
			foreach (Transform t in g.transform.Walk().ToArray())
			{
				if (t != g.transform && !t.gameObject.m_bActive) continue;
				if (t.gameObject.GetComponent("UIPanel") != null) Print((bActive ? "shown: " : "hidden: ") + t.gameObject.name);
				foreach (Component c in t.gameObject.m_rComponents.ToArray())
				{
					MonoBehaviour b = c as MonoBehaviour;
					if (b == null) continue;
					if (bActive) { if (!b.m_bAwake) Wake(b); else if (b.m_bEnabled) Call(b, "OnEnable", null); }
					else if (b.m_bAwake)
					{
						if (b.m_bEnabled) Call(b, "OnDisable", null);
						b.StopAllCoroutines();
					}
				}
			}
		}

		internal static Coroutine StartCoroutine(MonoBehaviour b, IEnumerator rRoutine, string strName)
		{
			Coroutine c = new Coroutine { m_rRoutine = rRoutine, m_strName = strName };
			b.m_rCoroutines.Add(c);
			Resume(c);
			return c;
		}

		static void Resume(Coroutine c)
		{
			if (c.m_bDone) return;
			bool bMore;
			try { bMore = c.m_rRoutine.MoveNext(); }
			catch (Exception e) { LogException(e); bMore = false; }
			if (!bMore) { c.m_bDone = true; return; }
			object y = c.m_rRoutine.Current;
			c.m_rWaitFor = y;
			c.m_fWaitUntil = y is WaitForSeconds ? Time.time + ((WaitForSeconds)y).m_fSeconds : 0;
		}

		static bool Ready(Coroutine c)
		{
			if (c.m_rWaitFor is WaitForSeconds) return Time.time >= c.m_fWaitUntil;
			if (c.m_rWaitFor is Coroutine) return ((Coroutine)c.m_rWaitFor).m_bDone;
			// Unity polls a pending request once a frame. This call instead blocks the frame until
			// the request ends or 11 s pass. A request still unfinished after that counts as not
			// ready and is waited on again in the next frame.
			if (c.m_rWaitFor is WWW) return ((WWW)c.m_rWaitFor).Wait();
			return true;
		}

		static IEnumerable<MonoBehaviour> Behaviours()
		{
			return Live.ToArray().Where(g => !g.m_bDestroyed && g.activeInHierarchy)
				.SelectMany(g => g.m_rComponents.ToArray()).OfType<MonoBehaviour>();
		}

		/// <summary>Calls a message method on every running script: the frame's updates, and the app's pause and quit.</summary>
		public static void Broadcast(string strMethod, object rValue = null)
		{
			foreach (MonoBehaviour b in Behaviours())
				if (b.m_bEnabled && b.m_bStarted && !b.m_bDestroyed && b.gameObject.activeInHierarchy) Call(b, strMethod, rValue);
		}

		/// <summary>One frame of dt seconds (unscaled).</summary>
		public static void Step(float fDeltaTime)
		{
			Time.Advance(fDeltaTime);
			foreach (MonoBehaviour b in Behaviours())
			{
				if (b.m_bStarted || !b.m_bEnabled || !b.m_bAwake || b.m_bDestroyed || !b.gameObject.activeInHierarchy) continue;
				b.m_bStarted = true;
				Call(b, "Start", null);
			}
			s_fFixedAccumulator += fDeltaTime * Time.timeScale;
			// Every whole fixed step in the accumulated time runs within this one frame, with no
			// cap. With a fixedDeltaTime of 0.02, a Step(1) runs 50 FixedUpdate calls. Unity
			// instead limits the time fed to fixed steps in a frame by Time.maximumDeltaTime.
			while (s_fFixedAccumulator >= Time.fixedDeltaTime)
			{
				s_fFixedAccumulator -= Time.fixedDeltaTime;
				Time.m_bInFixed = true;
				Broadcast("FixedUpdate");
				Physics.Step(Time.fixedDeltaTime);
				Time.m_bInFixed = false;
			}
			Broadcast("Update");
			foreach (MonoBehaviour b in Behaviours().ToArray())
			{
				foreach (Coroutine c in b.m_rCoroutines.ToArray())
					if (!c.m_bDone && !b.m_bDestroyed && b.gameObject.activeInHierarchy && Ready(c)) Resume(c);
				b.m_rCoroutines.RemoveAll(c => c.m_bDone);
			}
			Broadcast("LateUpdate");
			EndOfFrame();
		}

		static void EndOfFrame()
		{
			foreach (KeyValuePair<Object, float> p in m_rDestroyList.ToArray())
			{
				if (p.Value > Time.time) continue;
				m_rDestroyList.Remove(p);
				DestroyNow(p.Key);
			}
			if (m_iPendingLevel >= 0)
			{
				int iLevel = m_iPendingLevel;
				m_iPendingLevel = -1;
				foreach (GameObject g in Live.ToArray())
					if (g.transform.parent == null && !g.m_bKeep) DestroyNow(g);
				m_rDestroyList.Clear();
				Application.m_iLoadedLevel = iLevel;
				Time.m_fLevelLoadTime = Time.time;
				Scenes[iLevel]();
			}
		}

		internal static void ScheduleDestroy(Object o, float fDelay) { m_rDestroyList.Add(new KeyValuePair<Object, float>(o, Time.time + fDelay)); }

		internal static void DestroyNow(Object o)
		{
			if (o.m_bDestroyed) return;
			GameObject g = o as GameObject;
			if (g != null)
			{
				foreach (Transform t in g.transform.Walk().Reverse().ToArray())
				{
					foreach (Component c in t.gameObject.m_rComponents.ToArray()) DestroyComponent(c);
					t.gameObject.m_bDestroyed = true;
					Live.Remove(t.gameObject);
				}
				if (g.transform.m_rParent != null) g.transform.m_rParent.m_rChildren.Remove(g.transform);
			}
			else if (o is Component) DestroyComponent((Component)o);
			else o.m_bDestroyed = true;
		}

		static void DestroyComponent(Component c)
		{
			MonoBehaviour b = c as MonoBehaviour;
			if (b != null && b.m_bAwake && !b.m_bDestroyed)
			{
				if (b.m_bEnabled && b.gameObject.activeInHierarchy) Call(b, "OnDisable", null);
				Call(b, "OnDestroy", null);
				b.StopAllCoroutines();
			}
			c.m_bDestroyed = true;
			c.gameObject.m_rComponents.Remove(c);
			Physics.Colliders.Remove(c as Collider);
		}

		/// <summary>Instantiate: clones a hierarchy, points references inside it at the clone, and wakes it
		/// (after rBeforeAwake, which Photon uses to fill the PhotonView).</summary>
		public static Object Clone(Object rOriginal, Vector3? vPosition, Quaternion? qRotation, Action<GameObject> rBeforeAwake)
		{
			GameObject rSource = rOriginal as GameObject ?? ((Component)rOriginal).gameObject;
			Dictionary<object, object> rMap = new Dictionary<object, object>();
			GameObject rClone = CloneObject(rSource, null, rMap);
			// Only a prefab's copy gets the (Clone) suffix here. Unity's Instantiate appends it to
			// the copy of a scene object as well, so a clone made here from a live object keeps
			// the bare name.
			if (rSource.m_bPrefab) rClone.name = rSource.name + "(Clone)";
			foreach (KeyValuePair<object, object> p in rMap.ToArray())
				if (p.Key is Component && !(p.Key is Transform)) CopyFields((Component)p.Key, (Component)p.Value, rMap);
			if (vPosition.HasValue) rClone.transform.position = vPosition.Value;
			if (qRotation.HasValue) rClone.transform.rotation = qRotation.Value;
			if (rBeforeAwake != null) rBeforeAwake(rClone);
			if (rClone.activeInHierarchy)
				foreach (Transform t in rClone.transform.Walk().ToArray())
					if (t.gameObject.activeInHierarchy) foreach (Component c in t.gameObject.m_rComponents.ToArray()) Wake(c);
			return rOriginal is GameObject ? (Object)rClone : (Object)rMap[rOriginal];
		}

		static GameObject CloneObject(GameObject rSource, Transform rParent, Dictionary<object, object> rMap)
		{
			GameObject g = new GameObject(rSource.name) { layer = rSource.layer, tag = rSource.tag };
			g.m_bActive = rSource.m_bActive;
			rMap[rSource] = g;
			rMap[rSource.transform] = g.transform;
			g.transform.localPosition = rSource.transform.localPosition;
			g.transform.localRotation = rSource.transform.localRotation;
			g.transform.localScale = rSource.transform.localScale;
			if (rParent != null) { g.transform.m_rParent = rParent; rParent.m_rChildren.Add(g.transform); }
			foreach (Component c in rSource.m_rComponents)
			{
				if (c is Transform) continue;
				Component n = (Component)Activator.CreateInstance(c.GetType(), true);
				n.m_rGameObject = g;
				g.m_rComponents.Add(n);
				rMap[c] = n;
			}
			foreach (Transform t in rSource.transform.m_rChildren) CloneObject(t.gameObject, g.transform, rMap);
			return g;
		}

		static void CopyFields(Component rFrom, Component rTo, Dictionary<object, object> rMap)
		{
			bool bStub = rFrom.GetType().Assembly == typeof(Engine).Assembly;
			for (Type t = rFrom.GetType(); t != typeof(Component) && t != null; t = t.BaseType)
			{
				bool bStubType = t.Assembly == typeof(Engine).Assembly;
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.Name == "m_bAwake" || f.Name == "m_bStarted" || f.Name == "m_rCoroutines" || f.Name == "m_iInstanceId") continue;
					if (!bStubType && !f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
					if (f.GetCustomAttribute<NonSerializedAttribute>() != null) continue;
					f.SetValue(rTo, Remap(f.GetValue(rFrom), rMap, bStubType));
				}
			}
		}

		static object Remap(object v, Dictionary<object, object> rMap, bool bDeep)
		{
			if (v == null) return null;
			object r;
			if (v is Object) return rMap.TryGetValue(v, out r) ? r : v;
			// A stand-in's own state (an AnimationState, say) belongs to the clone alone.
			if (bDeep && v.GetType().IsClass && v.GetType().Assembly == typeof(Engine).Assembly)
				return typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(v, null);
			if (v is Array && ((Array)v).Rank == 1)
			{
				Array a = (Array)((Array)v).Clone();
				for (int i = 0; i < a.Length; ++i) a.SetValue(Remap(a.GetValue(i), rMap, bDeep), i);
				return a;
			}
			if (v is IList && v.GetType().IsGenericType && (bDeep || v.GetType().GetGenericTypeDefinition() == typeof(List<>)))
			{
				IList l = (IList)Activator.CreateInstance(v.GetType());
				foreach (object e in (IList)v) l.Add(Remap(e, rMap, bDeep));
				return l;
			}
			// Any other value, such as an instance of a script's plain class, is shared with the
			// original by reference. Unity's Instantiate gives the clone its own copy of a
			// serializable class.
			return v;
		}
	}
}
