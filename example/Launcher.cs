// The engine's part of the start: registers the scenes and prefabs, runs scene 0, steps frames of
// 0.02 s and carries out the commands of a user (taps, presses, the stick, drags, keys, text input,
// popup choices, waits, other players joining or leaving), returning what the screen showed.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;

namespace Example
{
	public static class Launcher
	{
		public const float FRAME = 0.02f;
		static GameObject s_rStick;

		/// <summary>Starts the game at scene 0 and runs until the lobby has faded in.</summary>
		public static List<string> Boot()
		{
			CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
			Engine.Reset();
			s_rStick = null;
			Scenes.Register();
			Prefabs.Register();
			Application.LoadLevel(0);
			Step(FRAME);
			for (int i = 0; i < 1000 && Application.loadedLevel == 0; ++i) Step(FRAME);
			Step(0.5f);
			return Flush();
		}

		public static void Step(float fSeconds)
		{
			for (float t = 0; t < fSeconds - 1e-4f; t += FRAME)
			{
				Engine.Step(FRAME);
				Input.KeysDown.Clear();
				Input.Touches.RemoveAll(x => x.phase == TouchPhase.Ended);
				for (int i = 0; i < Input.Touches.Count; ++i) { Touch x = Input.Touches[i]; if (x.phase == TouchPhase.Began) { x.phase = TouchPhase.Stationary; Input.Touches[i] = x; } }
			}
		}

		static List<string> Flush()
		{
			List<string> r = new List<string>(Engine.Printed);
			Engine.Printed.Clear();
			return r;
		}

		/// <summary>Carries out one command line, lets the frame after it run, and returns what changed.</summary>
		public static List<string> Run(string strLine)
		{
			string[] w = strLine.Trim().Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
			if (w.Length == 0) return Flush();
			string strArg = w.Length > 1 ? strLine.Trim().Substring(w[0].Length).Trim() : string.Empty;
			try { if (Command(w, strArg)) return Flush(); }
			catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException || e is ArgumentException) { Engine.Print("cannot read: " + strLine); }
			Step(FRAME * 5);
			return Flush();
		}

		/// <summary>Carries out a command; true when it ran frames of its own.</summary>
		static bool Command(string[] w, string strArg)
		{
			switch (w[0])
			{
				case "tap": Touchable(strArg, g => UICamera.Tap(g)); break;
				case "press": Touchable(strArg, g => UICamera.Press(g)); break;
				case "release": Touchable(strArg, g => { UICamera.Release(g); return true; }); break;
				case "stick": Stick(Float(w, 1), Float(w, 2)); break;
				case "drag": Drag(Float(w, 1), Float(w, 2)); return true;
				case "key": Input.KeysDown.Add((KeyCode)Enum.Parse(typeof(KeyCode), w[1], true)); break;
				case "input": Touchable(w[1], g => { UICamera.Submit(g, w.Length > 2 ? w[2] : string.Empty); return true; }); break;
				case "select": Select(w[1], w.Length > 2 ? w[2] : string.Empty); break;
				case "wait": Step(Float(w, 1)); return true;
				case "peer": Peer(w); break;
				case "app": if (w.Length == 2 && (w[1] == "pause" || w[1] == "resume")) Engine.Broadcast("OnApplicationPause", w[1] == "pause"); else Engine.Print("app pause | app resume"); break;
				case "show": Show(strArg); break;
				default: Engine.Print("unknown command: " + w[0]); break;
			}
			return false;
		}

		static float Float(string[] w, int i) { return float.Parse(w[i].Split(' ')[0], CultureInfo.InvariantCulture); }

		static IEnumerable<GameObject> Visible() { return Engine.Live.Where(g => g.activeInHierarchy).ToArray(); }

		static string Path(GameObject g) { return g.transform.parent == null ? g.name : Path(g.transform.parent.gameObject) + "/" + g.name; }

		/// <summary>The object a user means by NAME: one whose path ends with it, or the touchable one
		/// that holds a label showing that text.</summary>
		/// <summary>NAME#N means the N-th of the objects that NAME fits.</summary>
		public static GameObject Find(string strName)
		{
			int iHash = strName.LastIndexOf('#'), iNth = 1;
			if (iHash > 0 && int.TryParse(strName.Substring(iHash + 1), out iNth)) strName = strName.Substring(0, iHash);
			else iNth = 1;
			GameObject[] rFits = Visible().Where(o => ("/" + Path(o)).EndsWith("/" + strName, StringComparison.Ordinal)).ToArray();
			GameObject g = rFits.Where(o => o.GetComponent<Collider>() != null).Concat(rFits.Where(o => o.GetComponent<Collider>() == null)).Skip(iNth - 1).FirstOrDefault();
			if (g != null) return g;
			foreach (UILabel l in Visible().Select(o => o.GetComponent<UILabel>()).Where(l => l != null && l.text == strName))
				for (Transform t = l.transform; t != null; t = t.parent)
					if (t.GetComponent<Collider>() != null) return t.gameObject;
			return null;
		}

		static void Touchable(string strName, Func<GameObject, bool> rAction)
		{
			GameObject g = Find(strName);
			if (g == null) Engine.Print("not on screen: " + strName);
			else if (!rAction(g)) Engine.Print("takes no touch: " + strName);
		}

		static void Select(string strName, string strItem)
		{
			GameObject g = Find(strName);
			UIPopupList p = g == null ? null : g.GetComponent<UIPopupList>();
			if (p == null) Engine.Print("no list: " + strName);
			else p.selection = strItem;
		}

		/// <summary>Holds the virtual stick at (x, y) of its radius from its centre; 0 0 lets go.</summary>
		static void Stick(float x, float y)
		{
			UIVirtualStick rStick = UnityEngine.Object.FindObjectOfType(typeof(UIVirtualStick)) as UIVirtualStick;
			if (rStick == null) { Engine.Print("no stick on screen"); return; }
			if (x == 0 && y == 0) { if (s_rStick != null) UICamera.Release(s_rStick); s_rStick = null; return; }
			Vector2 vPoint = UICamera.ScreenPointOf(rStick.gameObject) + new Vector2(x, y) * rStick.radius;
			if (s_rStick == null) { s_rStick = rStick.gameObject; UICamera.Press(s_rStick); }
			UICamera.Drag(s_rStick, vPoint);
		}

		/// <summary>A one-finger touch drag from the middle of the screen, over a few frames.</summary>
		static void Drag(float dx, float dy)
		{
			Vector2 vFrom = new Vector2(Screen.width / 2f, Screen.height / 2f);
			const int STEPS = 5;
			Input.Touches.Add(new Touch { fingerId = 0, position = vFrom, phase = TouchPhase.Began });
			Step(FRAME);
			for (int i = 1; i <= STEPS; ++i)
			{
				Input.Touches[0] = new Touch { fingerId = 0, position = vFrom + new Vector2(dx, dy) * i / STEPS, deltaPosition = new Vector2(dx, dy) / STEPS, phase = TouchPhase.Moved };
				Step(FRAME);
			}
			Input.Touches[0] = new Touch { fingerId = 0, position = vFrom + new Vector2(dx, dy), phase = TouchPhase.Ended };
			Step(FRAME);
		}

		static void Peer(string[] w)
		{
			string[] a = w.Length > 2 ? w[2].Split(' ') : new string[0];
			if (w.Length > 1 && w[1] == "join" && a.Length == 2) { if (PhotonNetwork.PeerJoin(a[0], int.Parse(a[1])) == null) Engine.Print(PhotonNetwork.room == null || PhotonNetwork.offlineMode ? "no room to join" : "room is full"); }
			else if (w.Length > 1 && w[1] == "leave" && a.Length == 1) { if (!PhotonNetwork.PeerLeave(a[0])) Engine.Print("no such player: " + a[0]); }
			else Engine.Print("peer join NICK ROBOT | peer leave NICK");
		}

		/// <summary>A robot, item or building as a user sees it: where it is, its health and what it does.</summary>
		static string Describe(GObject o)
		{
			CompHealth h = o.GetComponent<CompHealth>(CompType.CT_HEALTH);
			CompFSM f = o.GetComponent<CompFSM>(CompType.CT_FSM);
			CompAnimation a = o.GetComponent<CompAnimation>(CompType.CT_ANIMATION);
			Vector3 p = o.transform.position;
			return string.Format(CultureInfo.InvariantCulture, "{0} {1} at ({2:F1}, {3:F1}, {4:F1}){5}{6}{7}", o.Type, o.name, p.x, p.y, p.z,
				h != null ? " hp " + Mathf.CeilToInt(h.Health) : "", f != null && f.CurState != null ? " " + f.CurState.GetType().Name : "", a != null ? " " + a.AnimName : "");
		}

		/// <summary>Prints every visible label under NAME, sprites by name, sliders as percents, and robots, items and buildings.</summary>
		static void Show(string strName)
		{
			GameObject g = Find(strName);
			if (g == null) { Engine.Print("not on screen: " + strName); return; }
			foreach (Transform t in g.GetComponentsInChildren<Transform>())
			{
				GObject o = t.GetComponent<GObject>();
				if (o != null && o.Type != GObjectType.GOT_CAMERA && o.Type != GObjectType.GOT_FX) Engine.Print(Describe(o));
				UILabel l = t.GetComponent<UILabel>();
				UISlider s = t.GetComponent<UISlider>();
				UISprite p = t.GetComponent<UISprite>();
				if (l != null) Engine.Print(Path(t.gameObject) + ": " + l.text);
				if (p != null && p.spriteName.Length > 0) Engine.Print(Path(t.gameObject) + ": [" + p.spriteName + "]");
				if (s != null) Engine.Print(Path(t.gameObject) + ": " + Mathf.RoundToInt(s.sliderValue * 100) + "%");
			}
		}
	}
}
