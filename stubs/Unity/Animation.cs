// Stand-in for Unity's Animation (clips with lengths, CrossFade, states whose time advances by speed
// while playing), NavMeshAgent (walks straight to its destination) and WWW/WWWForm (a real HTTP POST).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;

namespace UnityEngine
{
	public enum AnimationCullingType { AlwaysAnimate, BasedOnRenderers }

	public class AnimationClip : Object
	{
		public float length;
	}

	public class AnimationState
	{
		public string name;
		public AnimationClip clip;
		public float time, speed = 1;
		public bool enabled;
		public float length { get { return clip.length; } }

	}

	public class Animation : MonoBehaviour
	{
		public List<AnimationState> m_rStates = new List<AnimationState>();
		public AnimationCullingType cullingType;

		public void AddClip(AnimationClip c, string strName) { m_rStates.Add(new AnimationState { name = strName, clip = c }); }
		public AnimationState this[string strName] { get { return m_rStates.FirstOrDefault(s => s.name == strName); } }
		/// <summary>Plays the clip at once; the blend is not modelled.</summary>
		public void CrossFade(string strName, float fFade = 0)
		{
			AnimationState s = this[strName];
			if (s == null) return;
			foreach (AnimationState o in m_rStates) o.enabled = false;
			s.enabled = true;
		}

		void Update()
		{
			foreach (AnimationState s in m_rStates.Where(x => x.enabled)) s.time += Time.deltaTime * s.speed;
		}
	}

	public class NavMeshPath { }

	public class NavMeshAgent : MonoBehaviour
	{
		public float speed = 3.5f, acceleration = 8, angularSpeed = 120, stoppingDistance, height = 2, radius = 0.5f;
		public bool autoBraking = true, updatePosition = true, updateRotation = true;
		public int avoidancePriority = 50;
		public Vector3 velocity;
		Vector3 m_vDestination;
		bool m_bHasPath;
		public Vector3 destination { get { return m_vDestination; } set { m_vDestination = value; m_bHasPath = true; } }
		public void Stop() { m_bHasPath = false; velocity = Vector3.zero; }
		public bool CalculatePath(Vector3 p, NavMeshPath path) { return true; }
		static Vector3 Flat(Vector3 v) { return new Vector3(v.x, 0, v.z); }

		void Update()
		{
			if (!m_bHasPath) { velocity = Vector3.zero; return; }
			Vector3 d = Flat(m_vDestination) - Flat(transform.position);
			if (d.magnitude <= Mathf.Max(stoppingDistance, 0.01f)) { velocity = Vector3.zero; return; }
			velocity = d.normalized * speed;
			if (updatePosition) transform.position += Vector3.ClampMagnitude(velocity * Time.deltaTime, d.magnitude);
			if (updateRotation && angularSpeed > 0) transform.rotation = Quaternion.LookRotation(d);
		}
	}

	public class WWWForm
	{
		internal readonly List<KeyValuePair<string, string>> m_rFields = new List<KeyValuePair<string, string>>();
		public void AddField(string strName, string strValue) { m_rFields.Add(new KeyValuePair<string, string>(strName, strValue)); }
		public void AddField(string strName, int iValue) { AddField(strName, iValue.ToString()); }
	}

	/// <summary>Posts the form for real; the standard http_proxy variable, read at each request, is honoured.</summary>
	public class WWW
	{
		readonly System.Threading.Tasks.Task m_rTask;
		public string text = string.Empty, error;
		public string url;
		public WWW(string strUrl, WWWForm rForm)
		{
			url = strUrl;
			m_rTask = Post(strUrl, rForm);
		}
		async System.Threading.Tasks.Task Post(string strUrl, WWWForm rForm)
		{
			string strProxy = Environment.GetEnvironmentVariable("http_proxy");
			HttpClientHandler rHandler = new HttpClientHandler { UseProxy = !string.IsNullOrEmpty(strProxy), Proxy = string.IsNullOrEmpty(strProxy) ? null : new WebProxy(strProxy) };
			try
			{
				using HttpClient rClient = new HttpClient(rHandler) { Timeout = TimeSpan.FromSeconds(10) };
				HttpResponseMessage r = await rClient.PostAsync(strUrl, new FormUrlEncodedContent(rForm.m_rFields)).ConfigureAwait(false);
				string s = await r.Content.ReadAsStringAsync().ConfigureAwait(false);
				if (r.IsSuccessStatusCode) text = s; else error = ((int)r.StatusCode).ToString() + " " + r.ReasonPhrase;
			}
			catch (Exception e) { error = e.Message; }
		}
		public bool isDone { get { return m_rTask.IsCompleted; } }
		/// <summary>The start's frames run faster than real time, so a coroutine that yields the request
		/// waits for its answer (or its 10 s timeout) and goes on in the next frame.</summary>
		internal bool Wait() { return m_rTask.Wait(TimeSpan.FromSeconds(11)); }
	}

	/// <summary>The Android bridge: the only Java class the scripts reach is the player activity, whose
	/// billing part stands in here (see stubs/Billing).</summary>
	public class AndroidJavaObject : IDisposable
	{
		public virtual void Call(string strMethod, params object[] rArgs) { }
		public void Dispose() { }
	}
	public class AndroidJavaClass : AndroidJavaObject
	{
		readonly string m_strClass;
		public AndroidJavaClass(string strClass) { m_strClass = strClass; }
		public T GetStatic<T>(string strField) where T : class
		{
			if (m_strClass == "com.unity3d.player.UnityPlayer" && strField == "currentActivity") return new BillingActivity() as T;
			return null;
		}
	}
	public static class AndroidJNI { public static int AttachCurrentThread() { return 0; } }
}
