// Stand-in for the rest of UnityEngine that the scripts call: Time, Application, Debug, PlayerPrefs (kept
// in a file), Resources (TextAssets from the output's Resources/ folder, other assets registered by the
// start), Screen, SystemInfo, Input (fed by the start), LayerMask (over Resources/Layers.txt), Camera,
// audio, rendering state, WWW (a real HTTP POST), Animation, NavMeshAgent and the Android bridge.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public static class Time
	{
		public static float time, unscaledTime, timeScale = 1, realtimeSinceStartup;
		/// <summary>The frame's scaled time; inside FixedUpdate, the fixed step, as in Unity.</summary>
		public static float deltaTime { get { return m_bInFixed ? fixedDeltaTime : m_fDelta; } }
		public static float fixedDeltaTime = 0.02f;
		public static int frameCount;
		internal static float m_fLevelLoadTime, m_fDelta;
		internal static bool m_bInFixed;
		public static float timeSinceLevelLoad { get { return time - m_fLevelLoadTime; } }
		/// <summary>
		/// realtimeSinceStartup grows by the step the caller passes, not by wall-clock time as in
		/// Unity.
		/// </summary>
		internal static void Advance(float dt)
		{
			m_fDelta = dt * timeScale;
			time += m_fDelta;
			unscaledTime += dt;
			realtimeSinceStartup += dt;
			frameCount++;
		}
	}

	public static class Application
	{
		internal static int m_iLoadedLevel;
		public static int loadedLevel { get { return m_iLoadedLevel; } }
		/// <summary>Loads at the end of this frame, as Unity does.</summary>
		public static void LoadLevel(int iLevel) { Engine.m_iPendingLevel = iLevel; }
	}

	public static class Debug
	{
		public static bool m_bVerbose = Environment.GetEnvironmentVariable("GAME_DEBUG") == "1";
		/// <summary>
		/// Messages and warnings are dropped unless GAME_DEBUG is 1, unlike Unity, which always
		/// writes them to the log.
		/// </summary>
		public static void Log(object o) { if (m_bVerbose) Console.Error.WriteLine(o); }
		public static void LogWarning(object o) { Log(o); }
		/// <summary>Errors since the last Engine.Reset, as the console shows them.</summary>
		public static readonly List<string> Errors = new List<string>();
		public static void LogError(object o) { Errors.Add(o.ToString()); Console.Error.WriteLine("error: " + o); }
	}

	/// <summary>Kept in the file that GAME_PREFS names (default: prefs.txt beside the program), one key and value a line, tab between.</summary>
	public static class PlayerPrefs
	{
		static Dictionary<string, string> s_rValues;
		public static string Path { get { return Environment.GetEnvironmentVariable("GAME_PREFS") ?? System.IO.Path.Combine(AppContext.BaseDirectory, "prefs.txt"); } }
		static Dictionary<string, string> Values
		{
			get
			{
				if (s_rValues == null)
				{
					s_rValues = new Dictionary<string, string>();
					if (File.Exists(Path))
						foreach (string s in File.ReadAllLines(Path))
						{
							int i = s.IndexOf('\t');
							if (i > 0) s_rValues[s.Substring(0, i)] = s.Substring(i + 1);
						}
				}
				return s_rValues;
			}
		}
		public static bool HasKey(string strKey) { return Values.ContainsKey(strKey); }
		public static string GetString(string strKey) { string s; return Values.TryGetValue(strKey, out s) ? s : string.Empty; }
		public static void SetString(string strKey, string strValue) { Values[strKey] = strValue; }
		public static void DeleteAll() { Values.Clear(); }
		public static void Save() { File.WriteAllLines(Path, Values.Select(p => p.Key + "\t" + p.Value)); }
		/// <summary>Forgets what was read, so the next read comes from the file (a restart).</summary>
		public static void Reload() { s_rValues = null; }
	}

	public class TextAsset : Object
	{
		public string text;
	}

	public static class Resources
	{
		/// <summary>Assets that the start builds (prefabs, clips, textures), by path or by folder ("Sound/").</summary>
		public static readonly Dictionary<string, Func<string, Object>> Registered = new Dictionary<string, Func<string, Object>>();
		static readonly Dictionary<string, Object> s_rLoaded = new Dictionary<string, Object>();
		public static Object Load(string strPath) { return Load(strPath, typeof(Object)); }
		public static Object Load(string strPath, Type t)
		{
			Object o;
			if (s_rLoaded.TryGetValue(strPath, out o) && t.IsInstanceOfType(o)) return o;
			string strFile = System.IO.Path.Combine(AppContext.BaseDirectory, "Resources", strPath + ".txt");
			string strFolder = strPath.Substring(0, strPath.LastIndexOf('/') + 1);
			Func<string, Object> rMake;
			if (t.IsAssignableFrom(typeof(TextAsset)) && File.Exists(strFile)) o = new TextAsset { name = strPath, text = File.ReadAllText(strFile) };
			else if (Registered.TryGetValue(strPath, out rMake) || Registered.TryGetValue(strFolder, out rMake)) o = rMake(strPath);
			if (o == null) { Debug.Log("Resources.Load: nothing at " + strPath); return null; }
			return s_rLoaded[strPath] = o;
		}
		internal static void Reset() { s_rLoaded.Clear(); }
	}

	public static class Screen
	{
		/// <summary>
		/// The size stays fixed unless code assigns it, unlike Unity, which reports the real window
		/// or display.
		/// </summary>
		public static int width = 960, height = 640, sleepTimeout;
	}
	public static class SleepTimeout { public const int NeverSleep = -1; public const int SystemSetting = -2; }

	public static class SystemInfo
	{
		public static string deviceUniqueIdentifier = Environment.GetEnvironmentVariable("GAME_DEVICE_ID") ?? "device-" + Environment.MachineName;
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
	public struct Touch
	{
		public int fingerId;
		public Vector2 position, deltaPosition;
		public TouchPhase phase;
	}
	public enum KeyCode { None, Escape, Return, Space }

	/// <summary>Touches and keys for this frame, as the start feeds them.</summary>
	public static class Input
	{
		public static readonly List<Touch> Touches = new List<Touch>();
		public static readonly HashSet<KeyCode> KeysDown = new HashSet<KeyCode>();
		public static Touch[] touches { get { return Touches.ToArray(); } }
		public static int touchCount { get { return Touches.Count; } }
		public static bool GetKeyDown(KeyCode k) { return KeysDown.Contains(k); }
	}

	public struct LayerMask
	{
		static string[] s_rNames;
		static string[] Names
		{
			get
			{
				if (s_rNames == null)
				{
					s_rNames = new string[32];
					foreach (string s in File.ReadAllLines(System.IO.Path.Combine(AppContext.BaseDirectory, "Resources", "Layers.txt")))
					{
						string[] r = s.Trim().Split(new[] { ' ', '\t' }, 2);
						if (r.Length == 2) s_rNames[int.Parse(r[0])] = r[1].Trim();
					}
				}
				return s_rNames;
			}
		}
		public int value;
		public static int NameToLayer(string strName) { return Array.IndexOf(Names, strName); }
		public static string LayerToName(int i) { return i >= 0 && i < 32 ? Names[i] ?? string.Empty : string.Empty; }
		public static implicit operator int(LayerMask m) { return m.value; }
		public static implicit operator LayerMask(int i) { return new LayerMask { value = i }; }
	}

	/// <summary>A perspective camera; screen points map through its field of view onto rays.</summary>
	public class Camera : Behaviour
	{

		public float fieldOfView = 60, orthographicSize = 1;
		public bool orthographic;
		public int cullingMask = -1;
		public static Camera main { get { return Object.FindObjectsOfType(typeof(Camera)).Cast<Camera>().FirstOrDefault(c => c.tag == "MainCamera" && c.enabled); } }
		float HalfHeight(float z) { return orthographic ? orthographicSize : Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad) * z; }
		static float Aspect { get { return (float)Screen.width / Screen.height; } }
		public Ray ScreenPointToRay(Vector3 p)
		{
			Vector3 v = ScreenToViewportPoint(p);
			Vector3 o = new Vector3((v.x * 2 - 1) * Aspect, v.y * 2 - 1, 0);
			if (orthographic) return new Ray(transform.position + transform.rotation * (o * orthographicSize), transform.forward);
			return new Ray(transform.position, transform.rotation * (o * HalfHeight(1) + Vector3.forward));
		}
		public Vector3 ScreenToViewportPoint(Vector3 p) { return new Vector3(p.x / Screen.width, p.y / Screen.height, p.z); }
		public Vector3 ViewportToScreenPoint(Vector3 p) { return new Vector3(p.x * Screen.width, p.y * Screen.height, p.z); }
		public Vector3 WorldToViewportPoint(Vector3 p)
		{
			Vector3 l = Quaternion.Inverse(transform.rotation) * (p - transform.position);
			float h = HalfHeight(Mathf.Abs(l.z) < 1e-6f ? 1e-6f : l.z);
			return new Vector3((l.x / (h * Aspect) + 1) * 0.5f, (l.y / h + 1) * 0.5f, l.z);
		}
		public Vector3 WorldToScreenPoint(Vector3 p) { return ViewportToScreenPoint(WorldToViewportPoint(p)); }
		public Vector3 ViewportToWorldPoint(Vector3 p)
		{
			float h = HalfHeight(p.z);
			return transform.position + transform.rotation * new Vector3((p.x * 2 - 1) * h * Aspect, (p.y * 2 - 1) * h, p.z);
		}
	}

	public class AudioClip : Object { public float length = 1; }
	public class AudioListener : Behaviour { }
	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1, pitch = 1, minDistance = 1, maxDistance = 500;
		public bool loop;
		bool m_bPlaying;
		float m_fStarted;
		/// <summary>
		/// Playing time ignores pitch, unlike Unity, where a pitch of 2 plays a clip in half its
		/// length.
		/// </summary>
		public bool isPlaying { get { return m_bPlaying && (loop || clip == null || Time.time - m_fStarted < clip.length); } }
		/// <summary>Music (a looping source) says when it starts and stops.</summary>
		public void Play() { if (loop && !m_bPlaying) Engine.Print("music: plays " + (clip == null ? "nothing" : clip.name)); m_bPlaying = true; m_fStarted = Time.time; }
		public void Stop() { if (loop && m_bPlaying) Engine.Print("music: stops"); m_bPlaying = false; }
		/// <summary>
		/// PlayOneShot plays nothing and leaves isPlaying unchanged in this stub, unlike Unity,
		/// which plays the clip once at the given volume scale.
		/// </summary>
		public void PlayOneShot(AudioClip c, float fVolume) { }
	}

	public class Texture : Object { }
	public class Shader : Object
	{
		/// <summary>
		/// A new shader comes back for any name, never null, unlike Unity, which returns null for a
		/// name it does not know.
		/// </summary>
		public static Shader Find(string strName) { return new Shader { name = strName }; }
	}
	public class Material : Object
	{
		public Shader shader;
		public Texture mainTexture;
		public Color color = Color.white;
		public Vector2 mainTextureOffset;

		public Material() { }
		public Material(Material m) { shader = m.shader; mainTexture = m.mainTexture; color = m.color; mainTextureOffset = m.mainTextureOffset; }
	}
	public class Renderer : Component
	{
		public bool enabled = true;
		Material m_rShared = new Material();
		Material m_rOwn;
		public Material sharedMaterial { get { return m_rShared; } set { m_rShared = value; m_rOwn = null; } }
		public Material material
		{
			get { return m_rOwn ?? (m_rOwn = new Material(m_rShared)); }
			set { m_rOwn = value; }
		}
	}
	public class MeshRenderer : Renderer { }
	public class Mesh : Object
	{
		public Bounds bounds = new Bounds(Vector3.zero, Vector3.one);
	}
	public class MeshFilter : Component
	{
		public Mesh sharedMesh = new Mesh();
		/// <summary>
		/// Reading mesh gives the shared mesh itself, unlike Unity, which first makes a copy for
		/// this filter.
		/// </summary>
		public Mesh mesh { get { return sharedMesh; } set { sharedMesh = value; } }
	}
}
