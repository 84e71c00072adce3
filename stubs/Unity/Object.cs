// Stand-in for UnityEngine's object model: Object (with Unity's == null for destroyed objects),
// GameObject, Component, Behaviour, MonoBehaviour and Transform (parent-child, local and world).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		static int s_iNextId = 1;
		internal int m_iInstanceId = s_iNextId++;
		internal bool m_bDestroyed;
		string m_strName = string.Empty;

		public virtual string name { get { return m_strName; } set { m_strName = value; } }
		public int GetInstanceID() { return m_iInstanceId; }

		static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.m_bDestroyed; }
		public static bool operator ==(Object a, Object b) { return IsNull(a) ? IsNull(b) : !IsNull(b) && ReferenceEquals(a, b); }
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return !IsNull(o); }
		public override bool Equals(object o) { return o is Object ? this == (Object)o : o == null && IsNull(this); }
		public override int GetHashCode() { return m_iInstanceId; }
		public override string ToString() { return name; }

		public static void Destroy(Object o) { Destroy(o, 0); }
		public static void Destroy(Object o, float fDelay) { if (!IsNull(o)) Engine.ScheduleDestroy(o, fDelay); }
		public static void DontDestroyOnLoad(Object o)
		{
			GameObject g = o as GameObject ?? (o as Component)?.gameObject;
			if (g != null) g.transform.root.gameObject.m_bKeep = true;
		}
		public static Object Instantiate(Object original) { return Engine.Clone(original, null, null, null); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Engine.Clone(original, position, rotation, null); }
		public static Object FindObjectOfType(Type t) { return FindObjectsOfType(t).FirstOrDefault(); }
		public static Object[] FindObjectsOfType(Type t)
		{
			// Only components on active game objects are searched, so asking for GameObject or an
			// asset type such as Material gives an empty array in this stub, unlike Unity, which
			// returns every loaded object of that type.
			return Engine.Live.Where(g => g.activeInHierarchy).SelectMany(g => g.m_rComponents).Where(c => t.IsInstanceOfType(c) && !c.m_bDestroyed).ToArray();
		}
	}

	public sealed class GameObject : Object
	{
		internal List<Component> m_rComponents = new List<Component>();
		internal bool m_bActive = true, m_bKeep, m_bPrefab;
		public int layer;
		public string tag = "Untagged";
		Transform m_rTransform;

		public GameObject() : this("New Game Object") { }
		public GameObject(string strName) : this(strName, false) { }
		internal GameObject(string strName, bool bPrefab)
		{
			name = strName;
			m_bPrefab = bPrefab;
			m_rTransform = new Transform();
			m_rTransform.m_rGameObject = this;
			m_rComponents.Add(m_rTransform);
			if (!bPrefab) Engine.Live.Add(this);
		}

		public Transform transform { get { return m_rTransform; } }
		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return m_bActive; } }
		public bool activeInHierarchy { get { return m_bActive && !m_bPrefab && !m_bDestroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }
		public void SetActive(bool bValue)
		{
			if (m_bActive == bValue) return;
			bool bWas = activeInHierarchy;
			m_bActive = bValue;
			if (bWas != activeInHierarchy) Engine.ActivationChanged(this, !bWas);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type t)
		{
			Component c = (Component)Activator.CreateInstance(t, true);
			c.m_rGameObject = this;
			m_rComponents.Add(c);
			if (activeInHierarchy) Engine.Wake(c);
			return c;
		}

		public T GetComponent<T>() where T : class { return m_rComponents.FirstOrDefault(c => c is T && !c.m_bDestroyed) as T; }
		public Component GetComponent(Type t) { return m_rComponents.FirstOrDefault(c => t.IsInstanceOfType(c) && !c.m_bDestroyed); }
		public Component GetComponent(string strType) { return m_rComponents.FirstOrDefault(c => c.GetType().Name == strType && !c.m_bDestroyed); }
		public T[] GetComponents<T>() where T : class { return m_rComponents.Where(c => !c.m_bDestroyed).OfType<T>().ToArray(); }
		public T GetComponentInChildren<T>() where T : class { return InChildren(false).OfType<T>().FirstOrDefault(); }
		public T[] GetComponentsInChildren<T>() where T : class { return GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool bIncludeInactive) where T : class { return InChildren(bIncludeInactive).OfType<T>().ToArray(); }
		IEnumerable<Component> InChildren(bool bIncludeInactive)
		{
			return transform.Walk().Where(t => bIncludeInactive || t.gameObject.activeInHierarchy || m_bPrefab)
				.SelectMany(t => t.gameObject.m_rComponents).Where(c => !c.m_bDestroyed);
		}

		public void SendMessage(string strMethod) { SendMessage(strMethod, null, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string strMethod, object rValue) { SendMessage(strMethod, rValue, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string strMethod, SendMessageOptions eOptions) { SendMessage(strMethod, null, eOptions); }
		public void SendMessage(string strMethod, object rValue, SendMessageOptions eOptions)
		{
			if (!activeInHierarchy) return;
			bool bFound = false;
			foreach (Component c in m_rComponents.ToArray())
			{
				MonoBehaviour b = c as MonoBehaviour;
				if (b != null && !b.m_bDestroyed && Engine.Call(b, strMethod, rValue)) bFound = true;
			}
			if (!bFound && eOptions == SendMessageOptions.RequireReceiver) Debug.LogError("SendMessage " + strMethod + " has no receiver on " + name);
		}

		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Animation animation { get { return GetComponent<Animation>(); } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }

		public static GameObject Find(string strName)
		{
			string[] rPath = strName.Trim('/').Split('/');
			foreach (GameObject g in Engine.Live.ToArray())
			{
				if (g.m_bDestroyed || !g.activeInHierarchy || g.name != rPath[0] || (strName.StartsWith("/") && g.transform.parent != null)) continue;
				Transform t = g.transform;
				for (int i = 1; i < rPath.Length && t != null; ++i) t = t.Find(rPath[i]);
				if (t != null) return t.gameObject;
			}
			return null;
		}
	}

	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

	public class Component : Object
	{
		internal GameObject m_rGameObject;
		public GameObject gameObject { get { return m_rGameObject; } }
		public Transform transform { get { return m_rGameObject.transform; } }
		public override string name { get { return m_rGameObject.name; } set { m_rGameObject.name = value; } }
		public string tag { get { return m_rGameObject.tag; } set { m_rGameObject.tag = value; } }
		public T GetComponent<T>() where T : class { return m_rGameObject.GetComponent<T>(); }
		public Component GetComponent(string strType) { return m_rGameObject.GetComponent(strType); }
		public T[] GetComponents<T>() where T : class { return m_rGameObject.GetComponents<T>(); }
		public T GetComponentInChildren<T>() where T : class { return m_rGameObject.GetComponentInChildren<T>(); }
		public T[] GetComponentsInChildren<T>() where T : class { return m_rGameObject.GetComponentsInChildren<T>(); }
		public T[] GetComponentsInChildren<T>(bool bIncludeInactive) where T : class { return m_rGameObject.GetComponentsInChildren<T>(bIncludeInactive); }
		public void SendMessage(string strMethod) { m_rGameObject.SendMessage(strMethod); }
		public void SendMessage(string strMethod, object rValue) { m_rGameObject.SendMessage(strMethod, rValue); }
		public void SendMessage(string strMethod, object rValue, SendMessageOptions eOptions) { m_rGameObject.SendMessage(strMethod, rValue, eOptions); }
		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Animation animation { get { return GetComponent<Animation>(); } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }
	}

	public class Behaviour : Component
	{
		internal bool m_bEnabled = true;
		public bool enabled
		{
			get { return m_bEnabled; }
			set
			{
				if (m_bEnabled == value) return;
				m_bEnabled = value;
				if (gameObject.activeInHierarchy && this is MonoBehaviour && ((MonoBehaviour)this).m_bAwake)
					Engine.Call((MonoBehaviour)this, value ? "OnEnable" : "OnDisable", null);
			}
		}
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool m_bAwake, m_bStarted;
		internal List<Coroutine> m_rCoroutines = new List<Coroutine>();

		public Coroutine StartCoroutine(IEnumerator rRoutine) { return Engine.StartCoroutine(this, rRoutine, null); }
		public Coroutine StartCoroutine(string strMethod) { return StartCoroutine(strMethod, null); }
		public Coroutine StartCoroutine(string strMethod, object rValue)
		{
			MethodInfo m = Engine.FindMethod(GetType(), strMethod);
			if (m == null) { Debug.LogError("Coroutine " + strMethod + " not found"); return null; }
			object[] rArgs = m.GetParameters().Length == 0 ? null : new object[] { rValue };
			return Engine.StartCoroutine(this, (IEnumerator)m.Invoke(this, rArgs), strMethod);
		}
		public void StopCoroutine(string strMethod) { foreach (Coroutine c in m_rCoroutines) if (c.m_strName == strMethod) c.m_bDone = true; }
		public void StopAllCoroutines() { foreach (Coroutine c in m_rCoroutines) c.m_bDone = true; }
	}

	public sealed class Transform : Component, IEnumerable
	{
		internal Transform m_rParent;
		internal List<Transform> m_rChildren = new List<Transform>();
		public Vector3 localPosition = Vector3.zero;
		public Quaternion localRotation = Quaternion.identity;
		public Vector3 localScale = Vector3.one;

		public Transform parent
		{
			get { return m_rParent; }
			set
			{
				// World position and rotation are carried across the reparenting, but localScale
				// is left as it was, unlike Unity, whose parent setter also keeps the world scale.
				Vector3 p = position; Quaternion r = rotation;
				bool bWas = gameObject.activeInHierarchy;
				if (m_rParent != null) m_rParent.m_rChildren.Remove(this);
				m_rParent = value;
				if (value != null) value.m_rChildren.Add(this);
				position = p; rotation = r;
				if (bWas != gameObject.activeInHierarchy) Engine.ActivationChanged(gameObject, !bWas);
			}
		}
		public Transform root { get { return m_rParent == null ? this : m_rParent.root; } }
		public int childCount { get { return m_rChildren.Count; } }
		public Transform GetChild(int i) { return m_rChildren[i]; }
		public IEnumerator GetEnumerator() { return m_rChildren.ToList().GetEnumerator(); }
		internal IEnumerable<Transform> Walk()
		{
			yield return this;
			foreach (Transform c in m_rChildren.ToArray()) foreach (Transform t in c.Walk()) yield return t;
		}
		public Transform Find(string strName)
		{
			Transform t = this;
			foreach (string s in strName.Split('/'))
			{
				t = t.m_rChildren.FirstOrDefault(c => c.name == s && !c.m_bDestroyed);
				if (t == null) return null;
			}
			return t;
		}
		public Transform FindChild(string strName) { return Find(strName); }

		public Vector3 position
		{
			get { return m_rParent == null ? localPosition : m_rParent.TransformPoint(localPosition); }
			set { localPosition = m_rParent == null ? value : m_rParent.InverseTransformPoint(value); }
		}
		public Quaternion rotation
		{
			get { return m_rParent == null ? localRotation : m_rParent.rotation * localRotation; }
			set { localRotation = m_rParent == null ? value : Quaternion.Inverse(m_rParent.rotation) * value; }
		}
		public Vector3 lossyScale { get { return m_rParent == null ? localScale : Vector3.Scale(m_rParent.lossyScale, localScale); } }
		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
		public Vector3 localEulerAngles { get { return localRotation.eulerAngles; } set { localRotation = Quaternion.Euler(value); } }
		public Vector3 forward { get { return rotation * Vector3.forward; } set { rotation = Quaternion.LookRotation(value); } }
		public Vector3 right { get { return rotation * Vector3.right; } }
		public Vector3 up { get { return rotation * Vector3.up; } }

		/// <summary>
		/// Parent scale is applied per axis through lossyScale, so a rotated child under a
		/// non-uniformly scaled parent gets no skew here, unlike Unity, which multiplies by the
		/// full local-to-world matrix.
		/// </summary>
		public Vector3 TransformPoint(Vector3 p) { return position + rotation * Vector3.Scale(lossyScale, p); }
		public Vector3 InverseTransformPoint(Vector3 p)
		{
			Vector3 s = lossyScale, l = Quaternion.Inverse(rotation) * (p - position);
			return new Vector3(s.x == 0 ? 0 : l.x / s.x, s.y == 0 ? 0 : l.y / s.y, s.z == 0 ? 0 : l.z / s.z);
		}
		public Vector3 TransformDirection(Vector3 d) { return rotation * d; }
		public Vector3 InverseTransformDirection(Vector3 d) { return Quaternion.Inverse(rotation) * d; }
		public void Rotate(float x, float y, float z) { localRotation = localRotation * Quaternion.Euler(x, y, z); }
		public void LookAt(Transform t) { LookAt(t.position); }
		public void LookAt(Vector3 p) { if ((p - position).sqrMagnitude > 1e-9f) rotation = Quaternion.LookRotation(p - position); }
		/// <summary>
		/// The up argument is ignored, unlike Unity, which uses it as the hint for the turned
		/// transform's up direction.
		/// </summary>
		public void LookAt(Vector3 p, Vector3 up) { LookAt(p); }
	}

	public class YieldInstruction { }
	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float m_fSeconds;
		public WaitForSeconds(float fSeconds) { m_fSeconds = fSeconds; }
	}
	public sealed class Coroutine : YieldInstruction
	{
		internal IEnumerator m_rRoutine;
		internal string m_strName;
		internal bool m_bDone;
		internal float m_fWaitUntil;
		internal object m_rWaitFor;
	}

	[AttributeUsage(AttributeTargets.Class)]
	public class AddComponentMenu : Attribute { public AddComponentMenu(string strMenu) { } }
	[AttributeUsage(AttributeTargets.Field)]
	public class SerializeField : Attribute { }
}
