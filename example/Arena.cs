// The play scenes, built in code: 8-11 the coliseum arenas, 2-7 the destruction villages. Each holds
// Game and what its fields hold, the camera object, spawn points 0-8, the ground, the play controls
// and the panels that the scripts look up by name.
using UnityEngine;

namespace Example
{
	/// <summary>
	/// Builds every play scene through Build; the flag passed in is the only difference between a
	/// coliseum and a village.
	/// </summary>
	public static class Arena
	{
		public static void Register()
		{
			// The loop index is not passed to Build, so every scene in a range gets the same
			// layout; when the flag is true, Build adds buildings and the team health sliders.
			for (int i = 8; i < 12; ++i) Engine.Scenes[i] = () => Build(false);
			for (int i = 2; i < 8; ++i) Engine.Scenes[i] = () => Build(true);
		}

		static void Build(bool bVillage)
		{
			// The root is made with false as its third argument and is set active only at the end
			// of Build, once Game's fields and every child are in place.
			GameObject rRoot = UI.Node("Game", null, false);
			Game rGame = rRoot.AddComponent<Game>();

			GameObject rGround = UI.Node("Ground", rRoot);
			rGround.layer = LayerMask.NameToLayer("Ground");
			BoxCollider rFloor = rGround.AddComponent<BoxCollider>();
			rFloor.center = new Vector3(0, -0.5f, 0);
			rFloor.size = new Vector3(40, 1, 40);

			rGame.m_rSpawnPointList = new Transform[9];
			for (int i = 0; i < 9; ++i)
			{
				Transform t = UI.Node("SpawnPoint" + i, rRoot).transform;
				float fAngle = i * 40f;
				// Point 0 sits 4 units from the centre on -z. Points 1-8 sit on a ring of radius
				// 8, each turned 40 degrees further about y, so point 1 is near (5.1, 0, 6.1) and
				// point 8 is at 320 degrees. No point stands at 0 degrees.
				t.position = i == 0 ? new Vector3(0, 0, -4) : Quaternion.Euler(0, fAngle, 0) * new Vector3(0, 0, 8);
				// Each point looks at the centre along the ground plane, so point 0, at (0, 0,
				// -4), faces +z.
				t.rotation = Quaternion.LookRotation(-new Vector3(t.position.x, 0, t.position.z));
				rGame.m_rSpawnPointList[i] = t;
			}

			GameObject rCamera = UI.Node("Camera", rRoot);
			rCamera.tag = "MainCamera";
			// The mask clears only the UI layer's bit, so this camera draws the play world and
			// leaves the widgets to the camera that UI.UICamera sets up under the UI root.
			rCamera.AddComponent<Camera>().cullingMask = ~(1 << UI.Layer);
			rCamera.AddComponent<AudioListener>();
			GObject rCameraObject = rGame.m_rCamera = rCamera.AddComponent<GObject>();
			rCameraObject.m_eType = GObjectType.GOT_CAMERA;
			rCamera.AddComponent<CompCamera>();

			// The UI root stands far from the play area, as NGUI's does, so its colliders touch no robot.
			if (bVillage) Buildings(rRoot);

			GameObject rUI = UI.Panel("UI", rRoot);
			rUI.transform.position = new Vector3(0, 5000, 0);
			UI.UICamera(rUI);
			Controls(rUI, rGame);
			Panels(rUI, rGame, bVillage);
			rGame.m_rLoading = UI.Panel("Loading", rUI);
			rRoot.SetActive(true);
		}

		/// <summary>Building group 0: each team's landmark behind its spawn points, and a plain building
		/// in the middle; scene objects with their own view ids.</summary>
		static void Buildings(GameObject rRoot)
		{
			string[] rNames = { "LM00", "LM01", "B00" };
			// Landmarks LM00 and LM01 stand at z = -12 and 12, beyond the spawn ring of radius 8,
			// and B00 stands at x = 6, inside it; each one's index in these arrays becomes its
			// table id.
			Vector3[] rPositions = { new Vector3(0, 0, -12), new Vector3(0, 0, 12), new Vector3(6, 0, 0) };
			for (int i = 0; i < 3; ++i)
			{
				GameObject g = UI.Node(rNames[i], rRoot);
				g.transform.position = rPositions[i];
				g.layer = LayerMask.NameToLayer("Building");
				// A fresh copy on each pass, so the lambda below keeps this building's index
				// instead of the loop variable, which all passes share.
				int iTableId = i;
				UI.Add<GObject>(g, o => { o.m_iTableId = iTableId; o.m_eType = GObjectType.GOT_BUILDING; });
				UI.Add<PhotonView>(g, v => { v.viewID = 900 + i; v.isSceneView = true; });
				BoxCollider c = g.AddComponent<BoxCollider>();
				c.center = new Vector3(0, 1.5f, 0);
				c.size = new Vector3(3, 3, 3);
				g.AddComponent<MeshFilter>().sharedMesh.bounds = new Bounds(new Vector3(0, 1.5f, 0), new Vector3(3, 3, 3));
				g.AddComponent<MeshRenderer>().sharedMaterial.shader = Shader.Find("Diffuse");
			}
		}

		static void Controls(GameObject rUI, Game rGame)
		{
			GameObject rStick = UI.Node("VirtualStick", rUI);
			rStick.transform.localPosition = new Vector3(-350, -200, 0);
			rStick.AddComponent<BoxCollider>().size = new Vector3(160, 160, 1);
			// Holding the stick sends OnRun and letting go sends OnStand; Launcher's stick command
			// presses and drags this object, and stick 0 0 releases it.
			UI.Add<UIVirtualStick>(rStick, s =>
			{
				s.thumb = UI.Node("Thumb", rStick).transform;
				s.pressFunctionName = "OnRun";
				s.releaseFunctionName = "OnStand";
			});
			// The buttons sit at the screen's right and top edges, leaving the middle to camera drags.
			UI.Button("Jump", rUI, null, "OnJump", "Jump").transform.localPosition = new Vector3(400, -260, 0);
			UI.Button("Punch", rUI, null, "OnPunch", "Punch").transform.localPosition = new Vector3(400, -200, 0);
			UI.Button("Kick", rUI, null, "OnKick", "Kick").transform.localPosition = new Vector3(400, -140, 0);
			GameObject rGuard = UI.Button("Guard", rUI, null, "OnGuardStart", "Guard");
			rGuard.transform.localPosition = new Vector3(400, -80, 0);
			// Guard carries two messages on one object: the first, set here to fire on press,
			// sends OnGuardStart, and the second sends OnGuardEnd on release, so guarding lasts
			// while the button is held.
			rGuard.GetComponent<UIButtonMessage>().trigger = UIButtonMessage.Trigger.OnPress;
			UI.Add<UIButtonMessage>(rGuard, m => { m.functionName = "OnGuardEnd"; m.trigger = UIButtonMessage.Trigger.OnRelease; });
			// Pause is the only button here that names a target: DisplayPauseMenu goes to Game's
			// own object, while the other buttons pass null.
			UI.Button("Pause", rUI, rGame.gameObject, "DisplayPauseMenu", "Pause").transform.localPosition = new Vector3(400, 280, 0);
		}

		static void Panels(GameObject rUI, Game rGame, bool bVillage)
		{
			// Each of these panels is kept in a field of Game and is made with false as its last
			// argument; Resume and End send their messages to the pause menu's own object.
			GameObject rPause = rGame.m_rPauseMenu = UI.Panel("PauseMenu", rUI, false);
			rPause.AddComponent<UIPauseMenu>();
			UI.Button("Resume", rPause, rPause, "OnResume", "Resume");
			UI.Button("End", rPause, rPause, "OnEnd", "End");

			GameObject rCountdown = rGame.m_rCountdown = UI.Panel("Countdown", rUI, false);
			UI.Add<UICountdown>(rCountdown, c => c.m_rTime = UI.Label("Time", rCountdown));

			GameObject rBoard = rGame.m_rScoreBoard = UI.Panel("ScoreBoard", rUI, false);
			UIGrid rGrid;
			UI.Add<UIScoreBoard>(rBoard, b =>
			{
				b.m_rScoreList = UI.List("ScoreList", rBoard, out rGrid);
				b.m_rWinLose = UI.Sprite("WinLose", rBoard);
			});
			UI.Button("Close", rBoard, rBoard, "OnClose", "OK");

			GameObject rNotice = rGame.m_rNotice = UI.Node("Notice", rUI);
			UI.Add<UINotice>(rNotice, n => { n.m_rBg = UI.Sprite("Bg", rNotice); n.m_rText = UI.Label("Text", rNotice); });

			GameObject rReload = rGame.m_rReloadBar = UI.Panel("ReloadBar", rUI, false);
			UI.Add<UIReloadBar>(rReload, r => { r.m_rText = UI.Label("Text", rReload); r.m_rTime = UI.Node("Time", rReload).AddComponent<UISlider>(); });

			rGame.m_rSpanner = UI.Label("Spanner", rUI).gameObject;
			UI.Node("CombatTextPanel", rUI);
			UI.Node("HealthPanel", rUI);
			UI.Label("DisplayInfo", rUI).gameObject.AddComponent<DisplayInfo>();
			// The team health sliders exist only in villages, one for each side.
			if (bVillage)
			{
				UI.Node("BlueHealthVal", rUI).AddComponent<UISlider>();
				UI.Node("RedHealthVal", rUI).AddComponent<UISlider>();
			}
		}
	}
}
