using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>1 vs AI: a match started from the lobby, played with the stick and the buttons.</summary>
	public class SoloTests : GameTest
	{
		static GObject Player { get { return Singleton<PlayerData>.Ref.Player; } }
		static List<GObject> Npcs { get { return Singleton<WaveSystem>.Ref.NpcList; } }
		static float Hp(GObject o) { return o.GetComponent<CompHealth>(CompType.CT_HEALTH).Health; }
		static StateBase State(GObject o) { return o.GetComponent<CompFSM>(CompType.CT_FSM).CurState; }

		void StartSolo(int iSeed = 1)
		{
			BootOwning(0, 1000, 0);
			UnityEngine.Random.seed = iSeed;
			Run("tap Solo", "tap Play", "wait 1");
		}

		/// <summary>Waits until the wave's first NPC has come within reach, then turns the player to it.</summary>
		GObject CloseInOnNpc()
		{
			for (int i = 0; i < 60 && (Npcs.Count == 0 || Vector3.Distance(Npcs[0].transform.position, Player.transform.position) > 2f); ++i) Run("wait 0.25");
			GObject rNpc = Npcs[0];
			Vector3 d = rNpc.transform.position - Player.transform.position;
			Player.transform.rotation = Quaternion.LookRotation(new Vector3(d.x, 0, d.z));
			return rNpc;
		}

		[Fact]
		public void Play_RefusedWithoutRobot_ThenArenaWithPlayerAndWave()
		{
			Boot();
			Assert.Contains("Message: Buy a robot first.", Run("tap Solo", "tap Play"));

			StartSolo();
			Assert.InRange(Application.loadedLevel, 8, 11);
			Assert.True(PhotonNetwork.offlineMode);
			Assert.False(PhotonNetwork.room.visible);
			Assert.Equal(GObjectType.GOT_PLAYER, Player.Type);
			CompRobot rRobot = Player.GetComponent<CompRobot>(CompType.CT_ROBOT);
			Assert.Equal("Guest Pilot", rRobot.Nickname);
			Assert.Equal(0, rRobot.TeamId);
			Assert.Equal(Singleton<PlayerData>.Ref.Game.SpawnPointList[0].position, Player.transform.position);
			Assert.Equal("1,000", GameObject.Find("Spanner").GetComponent<UILabel>().text);

			Assert.Contains("Text: Wave 1", Run("wait 3"));
			Run("wait 1.2");
			GObject rNpc = Assert.Single(Npcs);
			Assert.Equal(GObjectType.GOT_NPC, rNpc.Type);
			Assert.Contains(Singleton<PlayerData>.Ref.Game.SpawnPointList.Skip(1), t => Vector3.Distance(t.position, rNpc.transform.position) < 0.5f);
			Assert.Equal(StateStandup.Ref, State(rNpc));
		}

		[Fact]
		public void Control_StickRunsAndTurnsJumpLandsGuardHoldsPauseStopsTime()
		{
			StartSolo();
			Vector3 vStart = Player.transform.position;
			Run("stick 1 0", "wait 1");
			Assert.Equal(StateRun.Ref, State(Player));
			Assert.True(Player.transform.position.x > vStart.x + 1.5f);
			Assert.True(Player.transform.forward.x > 0.9f);
			Run("wait 10");
			Assert.InRange(Player.transform.position.x, 19f, 20.01f);
			Run("stick 0 0");
			Assert.Equal(StateStand.Ref, State(Player));

			Run("tap Jump", "wait 0.2");
			Assert.Equal(StateJump.Ref, State(Player));
			Assert.True(Player.transform.position.y > 0.5f);
			Run("wait 2");
			Assert.Equal(StateStand.Ref, State(Player));
			Assert.InRange(Player.transform.position.y, -0.05f, 0.05f);

			Run("press Guard", "wait 1");
			Assert.Equal(StateGuard.Ref, State(Player));
			Run("release Guard");
			Assert.Equal(StateStand.Ref, State(Player));

			Assert.Contains("shown: PauseMenu", Run("tap Pause"));
			Assert.Equal(0f, Time.timeScale);
			Run("tap Resume");
			Assert.Equal(1f, Time.timeScale);
			Run("tap Pause", "tap End", "wait 1");
			Assert.Equal(1, Application.loadedLevel);
		}

		[Fact]
		public void Fighting_PunchHitsNpcOncePerSwingWithDamageAndWhiteText()
		{
			StartSolo();
			GObject rNpc = null;
			float fHp = 1000, fDamage = 0;
			// The NPC fights back, so the player swings again until a punch lands between its hits.
			for (int i = 0; i < 6 && fDamage == 0; ++i)
			{
				rNpc = CloseInOnNpc();
				fHp = Hp(rNpc);
				Run("tap Punch", "wait 0.6");
				fDamage = fHp - Hp(rNpc);
			}
			Assert.InRange(fDamage, 60 - 10 - 20, 60 - 20);
			UILabel rText = GameObject.Find("CombatTextPanel").GetComponentsInChildren<UILabel>().First(l => l.text == Mathf.FloorToInt(fDamage).ToString());
			Assert.Equal(Color.white, rText.color);
			Assert.Equal(Hp(rNpc) / 1000f, FuncUtil.GetTransformByName(rNpc.gameObject, "HealthVal").localScale.x, 3);

			fHp = Hp(Player);
			for (int i = 0; i < 80 && Hp(Player) == fHp; ++i) Run("wait 0.05");
			rText = GameObject.Find("CombatTextPanel").GetComponentsInChildren<UILabel>().First(l => l.text == Mathf.FloorToInt(fHp - Hp(Player)).ToString());
			Assert.Equal(Color.red, rText.color);
		}

		[Fact]
		public void Camera_FollowsOrbitsOnDragAndShakesOnHit()
		{
			StartSolo();
			Transform rCamera = Singleton<PlayerData>.Ref.Game.Camera.transform;
			Run("stick 0 1", "wait 2", "stick 0 0", "wait 1");
			Assert.InRange(Vector3.Distance(rCamera.position, Player.transform.position), 1.5f, 3f);

			Vector3 vBefore = rCamera.position - Player.transform.position;
			Run("drag 200 0", "wait 1");
			Vector3 vAfter = rCamera.position - Player.transform.position;
			Assert.True(Vector3.Angle(new Vector3(vBefore.x, 0, vBefore.z), new Vector3(vAfter.x, 0, vAfter.z)) > 10f);
			Run("drag 0 -3000", "wait 1");
			float fPitch = Vector3.Angle(Vector3.up, rCamera.position - Player.transform.position - Vector3.up * 0.5f);
			Assert.InRange(fPitch, 39f, 81f);

			Run("wait 0.5");
			Vector3 vRest = rCamera.position;
			Singleton<MessageSystem>.Ref.SendMessage("CompCamera.Shake", Singleton<PlayerData>.Ref.Game.Camera.Id, Singleton<PlayerData>.Ref.Game.Camera.Id, 15.0f);
			Run("wait 0.04");
			Assert.NotEqual(vRest, rCamera.position);
		}

		static void Send(string strMessage, GObject rTo, object rArg) { Singleton<MessageSystem>.Ref.SendMessage(strMessage, rTo.Id, rTo.Id, rArg); }

		/// <summary>A hit as CompPhysics reports it: the assaulter strikes the target's body.</summary>
		static void Strike(GObject rAssaulter, GObject rTarget)
		{
			Singleton<MessageSystem>.Ref.SendMessage("CompCombat.Assaulted", rAssaulter.Id, rTarget.Id, new object[] { rAssaulter, rTarget.transform.position });
		}

		[Fact]
		public void Damage_IsPowerWithReinforceLessArmorAtLeastTwenty()
		{
			StartSolo();
			Run("wait 5");
			GObject rNpc = Npcs[0];
			float fHp = Hp(rNpc);
			Strike(Player, rNpc);
			Assert.InRange(fHp - Hp(rNpc), 60 - 10 - 20, 60 - 20);

			Send("CompRobot.SetReinforce", Player, 9);
			fHp = Hp(rNpc);
			Strike(Player, rNpc);
			Assert.InRange(fHp - Hp(rNpc), 60 + 45 - 10 - 20, 60 + 45 - 20);

			Send("CompRobot.SetArmor", rNpc, 500f);
			fHp = Hp(rNpc);
			Strike(Player, rNpc);
			Assert.Equal(CompCombat.DEFAULT_DAMAGE, fHp - Hp(rNpc));
		}

		[Fact]
		public void Combo_KeyInTheEventWindowChainsByPrefix()
		{
			StartSolo();
			CompAnimation rAnimation = Player.GetComponent<CompAnimation>(CompType.CT_ANIMATION);
			Run("tap Punch");
			Assert.Equal("Punch01", rAnimation.AnimName);
			Run("wait 0.2", "tap Punch", "wait 0.5");
			Assert.Equal("Punch02", rAnimation.AnimName);
			Run("wait 1");
			Assert.Equal(StateStand.Ref, State(Player));

			Run("tap Punch", "wait 0.2", "tap Kick", "wait 0.5");
			Assert.Equal("Kick03", rAnimation.AnimName);
			Run("wait 1");

			Run("tap Punch", "tap Punch", "wait 0.7");
			Assert.Equal(StateStand.Ref, State(Player));
		}

		[Fact]
		public void Guard_CancelledByDamage01AndStruckDownByDamage02()
		{
			StartSolo();
			Run("wait 5");
			GObject rNpc = Npcs[0];
			Run("press Guard", "wait 0.2");
			Send("CompAnimation.CrossFade", rNpc, "Punch01");
			Strike(rNpc, Player);
			Run("wait 0.05");
			Assert.Equal(StateGuardCancel.Ref, State(Player));
			Assert.Equal(1000 * 2, Hp(Player) * 2);

			Run("release Guard", "wait 1", "press Guard", "wait 0.2");
			Send("CompAnimation.CrossFade", rNpc, "Punch03");
			Strike(rNpc, Player);
			Run("wait 0.05");
			Assert.Equal(StateGuardStrikeDown.Ref, State(Player));
		}

		[Fact]
		public void ActionSequence_RunsTwoActionsInOrder()
		{
			StartSolo();
			Vector3 a = Player.transform.position, b = a + Vector3.forward * 2, c = b + Vector3.right * 2;
			ActionBase rSequence = ActionSequence.Create(ActionMove.Create(a, b, 4f), ActionMove.Create(b, c, 4f));
			Singleton<MessageSystem>.Ref.SendMessage("CompAction.RunAction", Player.Id, Player.Id, rSequence);
			Run("wait 0.4");
			Assert.True(Player.transform.position.z > a.z + 1f && Player.transform.position.x < a.x + 0.1f);
			Run("wait 1");
			Assert.True(Vector3.Distance(Player.transform.position, c) < 0.3f);
		}
	}
}
