/*
 * Drives single-player matches against AI waves end to end, mostly through the scripted command
 * strings passed to Run and its returned screen lines, with some steps posted straight to the
 * message system. Each test boots fresh through StartSolo, which fixes Unity's random seed so
 * spawns and AI rolls repeat, then taps through the lobby into an arena. Helpers read the live
 * wave list and FSM state, spawn items, and fake hits without physics. Many checks poll in short
 * waits with an iteration cap, because AI timing and attack windows vary; a cap that runs out
 * leaves the assertion after it to fail.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>1 vs AI: a match started from the lobby, played with the stick and the buttons.</summary>
	public class SoloTests : GameTest
	{
		/// <summary>
		/// Read on every access, so it reflects the wave system's current list rather than a
		/// snapshot.
		/// </summary>
		static List<GObject> Npcs { get { return Singleton<WaveSystem>.Ref.NpcList; } }
		/// <summary>
		/// Current state of the object's FSM component; tests compare it by reference against each
		/// state's shared Ref instance.
		/// </summary>
		static StateBase State(GObject o) { return o.GetComponent<CompFSM>(CompType.CT_FSM).CurState; }

		/// <summary>
		/// Seeding after BootOwning and before the lobby taps makes later random rolls in the match
		/// repeatable across runs.
		/// </summary>
		void StartSolo(int iSeed = 1)
		{
			BootOwning(0, 1000, 0);
			UnityEngine.Random.seed = iSeed;
			Run("tap Solo", "tap Play", "wait 1");
		}

		/// <summary>Waits until the wave's first NPC has come within reach, then turns the player to it.</summary>
		GObject CloseInOnNpc()
		{
			// Polls at most 60 times at 0.25 s each, so about 15 s, until an NPC exists within 2
			// units; if none ever spawns, Npcs[0] below throws.
			for (int i = 0; i < 60 && (Npcs.Count == 0 || Vector3.Distance(Npcs[0].transform.position, Player.transform.position) > 2f); ++i) Run("wait 0.25");
			GObject rNpc = Npcs[0];
			Vector3 d = rNpc.transform.position - Player.transform.position;
			// The direction is flattened to y = 0 so the player turns only about the vertical axis
			// even when the NPC stands higher or lower.
			Player.transform.rotation = Quaternion.LookRotation(new Vector3(d.x, 0, d.z));
			return rNpc;
		}

		[Fact]
		public void Play_RefusedWithoutRobot_ThenArenaWithPlayerAndWave()
		{
			Boot();
			// A plain Boot owns no robot, so the Play tap must be refused with a message before
			// any arena loads.
			Assert.Contains("Message: Buy a robot first.", Run("tap Solo", "tap Play"));

			StartSolo();
			Assert.InRange(Application.loadedLevel, 8, 11);
			Assert.True(PhotonNetwork.offlineMode);
			Assert.False(PhotonNetwork.room.visible);
			Assert.Equal(GObjectType.GOT_PLAYER, Player.Type);
			CompRobot rRobot = Player.GetComponent<CompRobot>(CompType.CT_ROBOT);
			Assert.Equal("Guest Pilot", rRobot.Nickname);
			Assert.Equal(0, rRobot.TeamId);
			// The player takes the first spawn point; the NPC check below uses the rest of the
			// list.
			Assert.Equal(Singleton<PlayerData>.Ref.Game.SpawnPointList[0].position, Player.transform.position);
			Assert.Equal("1,000", GameObject.Find("Spanner").GetComponent<UILabel>().text);

			// The wave banner must appear within 3 s of entering the arena, and the NPC only after
			// a further 1.2 s.
			Assert.Contains("Text: Wave 1", Run("wait 3"));
			Run("wait 1.2");
			GObject rNpc = Assert.Single(Npcs);
			Assert.Equal(GObjectType.GOT_NPC, rNpc.Type);
			// Skip(1) excludes the player's spawn point; the NPC must stand within 0.5 units of
			// one of the others.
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
			// After 1 s of full right stick the player must have covered more than 1.5 units in +x
			// and be facing along +x.
			Assert.True(Player.transform.position.x > vStart.x + 1.5f);
			Assert.True(Player.transform.forward.x > 0.9f);
			Run("wait 10");
			// After 11 s in total, x must have reached 19 to 20.01, so the run stops at that bound
			// rather than continuing.
			Assert.InRange(Player.transform.position.x, 19f, 20.01f);
			Run("stick 0 0");
			Assert.Equal(StateStand.Ref, State(Player));

			Run("tap Jump", "wait 0.2");
			Assert.Equal(StateJump.Ref, State(Player));
			// Mid-jump at 0.2 s the player is above 0.5; by 2 s it has landed back within 0.05 of
			// the ground.
			Assert.True(Player.transform.position.y > 0.5f);
			Run("wait 2");
			Assert.Equal(StateStand.Ref, State(Player));
			Assert.InRange(Player.transform.position.y, -0.05f, 0.05f);

			Run("press Guard", "wait 1");
			Assert.Equal(StateGuard.Ref, State(Player));
			Run("release Guard");
			Assert.Equal(StateStand.Ref, State(Player));

			Assert.Contains("shown: PauseMenu", Run("tap Pause"));
			// Pausing freezes game time through Time.timeScale, and Resume must set it back to
			// exactly 1.
			Assert.Equal(0f, Time.timeScale);
			Run("tap Resume");
			Assert.Equal(1f, Time.timeScale);
			// Ending from the pause menu returns to level 1, the same level the death test
			// expects.
			Run("tap Pause", "tap End", "wait 1");
			Assert.Equal(1, Application.loadedLevel);
		}

		[Fact]
		public void App_PauseFromThePhoneShowsThePauseMenu()
		{
			StartSolo();
			// A pause coming from the application, not the on-screen button, must open the same
			// menu and stop time.
			Assert.Contains("shown: PauseMenu", Run("app pause"));
			Assert.Equal(0f, Time.timeScale);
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
			// The accepted damage band works out to 30 through 40 inclusive.
			Assert.InRange(fDamage, 60 - 10 - 20, 60 - 20);
			// Finds the floating number by text; the label shows the damage floored, for example
			// 37.6 shows as "37".
			UILabel rText = GameObject.Find("CombatTextPanel").GetComponentsInChildren<UILabel>().First(l => l.text == Mathf.FloorToInt(fDamage).ToString());
			Assert.Equal(Color.white, rText.color);
			// The NPC's health bar scales its x by remaining health over 1000, compared to three
			// decimal places.
			Assert.Equal(Hp(rNpc) / 1000f, FuncUtil.GetTransformByName(rNpc.gameObject, "HealthVal").localScale.x, 3);

			fHp = Hp(Player);
			// Waits at most 80 × 0.05 = 4 s for the NPC to hit back; damage the player takes must
			// show in red.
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
			// After walking forward and stopping, the camera must have settled 1.5 to 3 units from
			// the player.
			Assert.InRange(Vector3.Distance(rCamera.position, Player.transform.position), 1.5f, 3f);

			Vector3 vBefore = rCamera.position - Player.transform.position;
			Run("drag 200 0", "wait 1");
			Vector3 vAfter = rCamera.position - Player.transform.position;
			// Only the horizontal parts of the offsets are compared, so a horizontal drag must
			// swing the camera around the player by more than 10 degrees.
			Assert.True(Vector3.Angle(new Vector3(vBefore.x, 0, vBefore.z), new Vector3(vAfter.x, 0, vAfter.z)) > 10f);
			// The vertical drag is far larger than any usable range, so the pitch measured next
			// must come out clamped.
			Run("drag 0 -3000", "wait 1");
			// Pitch is the angle from straight up to the camera as seen from a point 0.5 above the
			// player; 39 to 81 degrees keeps it between overhead and level.
			float fPitch = Vector3.Angle(Vector3.up, rCamera.position - Player.transform.position - Vector3.up * 0.5f);
			Assert.InRange(fPitch, 39f, 81f);

			Run("wait 0.5");
			Vector3 vRest = rCamera.position;
			// The shake goes through the message system addressed to the camera's own id, and 0.04
			// s later the camera must have moved off its resting position.
			Singleton<MessageSystem>.Ref.SendMessage("CompCamera.Shake", Singleton<PlayerData>.Ref.Game.Camera.Id, Singleton<PlayerData>.Ref.Game.Camera.Id, 15.0f);
			Run("wait 0.04");
			Assert.NotEqual(vRest, rCamera.position);
		}


		/// <summary>An item as the game drops one, in front of the player.</summary>
		static GameObject DropItem(int iItem, int iQuantity = 1)
		{
			return PhotonNetwork.InstantiateSceneObject("Objects/Item/" + Singleton<TableSystem>.Ref.ItemTable[iItem].m_strName,
				Player.transform.position + Player.transform.forward * 0.5f + Vector3.up * 0.3f, Quaternion.identity, 0, new object[] { GObjectType.GOT_ITEM, -1, int.MaxValue, iQuantity });
		}

		/// <summary>
		/// Scans every GObject in the scene, so it counts items and ammo lying loose as well as any
		/// held ones of that type.
		/// </summary>
		static GObject[] Loose(GObjectType eType) { return Object.FindObjectsOfType(typeof(GObject)).Cast<GObject>().Where(o => o.Type == eType).ToArray(); }

		/// <summary>A hit as CompPhysics reports it: the assaulter strikes the target's body.</summary>
		static void Strike(GObject rAssaulter, GObject rTarget)
		{
			Singleton<MessageSystem>.Ref.SendMessage("CompCombat.Assaulted", rAssaulter.Id, rTarget.Id, new object[] { rAssaulter, rTarget.transform.position });
		}

		[Fact]
		public void Damage_IsPowerWithReinforceLessArmorAtLeastTwenty()
		{
			StartSolo();
			// Five seconds lets the first wave's NPC spawn and stand up before it is struck.
			Run("wait 5");
			GObject rNpc = Npcs[0];
			float fHp = Hp(rNpc);
			Strike(Player, rNpc);
			// Base band is 30 to 40.
			Assert.InRange(fHp - Hp(rNpc), 60 - 10 - 20, 60 - 20);

			Send("CompRobot.SetReinforce", Player, 9);
			fHp = Hp(rNpc);
			Strike(Player, rNpc);
			// Reinforce level 9 lifts both ends by 45, giving 75 to 85.
			Assert.InRange(fHp - Hp(rNpc), 60 + 45 - 10 - 20, 60 + 45 - 20);

			Send("CompRobot.SetArmor", rNpc, 500f);
			fHp = Hp(rNpc);
			Strike(Player, rNpc);
			// With armor 500 the reduced value would drop below the floor, so exactly the fixed
			// default damage must land.
			Assert.Equal(CompCombat.DEFAULT_DAMAGE, fHp - Hp(rNpc));
		}

		[Fact]
		public void Combo_KeyInTheEventWindowChainsByPrefix()
		{
			StartSolo();
			CompAnimation rAnimation = Player.GetComponent<CompAnimation>(CompType.CT_ANIMATION);
			Run("tap Punch");
			Assert.Equal("Punch01", rAnimation.AnimName);
			// The second Punch arrives 0.2 s into Punch01, inside its input window, so the chain
			// advances to Punch02.
			Run("wait 0.2", "tap Punch", "wait 0.5");
			Assert.Equal("Punch02", rAnimation.AnimName);
			Run("wait 1");
			Assert.Equal(StateStand.Ref, State(Player));

			Run("tap Punch", "wait 0.2", "tap Kick", "wait 0.5");
			// A Kick entered during a Punch chains to Kick03, so the next animation is picked from
			// the keys pressed so far, not from the last key alone.
			Assert.Equal("Kick03", rAnimation.AnimName);
			Run("wait 1");

			// Two taps with no wait in between do not chain, and the player is back standing after
			// 0.7 s.
			Run("tap Punch", "tap Punch", "wait 0.7");
			Assert.Equal(StateStand.Ref, State(Player));

			// An extra key 'X' sent straight to the combo component; after it the next Punch must
			// again start from Punch01.
			Send("CompCombo.AddComboKey", Player, 'X');
			Run("wait 1", "tap Punch");
			Assert.Equal("Punch01", rAnimation.AnimName);
		}

		[Fact]
		public void Guard_CancelledByDamage01AndStruckDownByDamage02()
		{
			StartSolo();
			Run("wait 5");
			GObject rNpc = Npcs[0];
			Run("press Guard", "wait 0.2");
			// The NPC's current animation decides the reaction to its hit: Punch01 only breaks the
			// guard, Punch03 strikes the guarding player down.
			Send("CompAnimation.CrossFade", rNpc, "Punch01");
			Strike(rNpc, Player);
			Run("wait 0.05");
			Assert.Equal(StateGuardCancel.Ref, State(Player));
			// A cancelled guard costs no health, so the player keeps all 1000.
			Assert.Equal(1000 * 2, Hp(Player) * 2);

			Run("release Guard", "wait 1", "press Guard", "wait 0.2");
			Send("CompAnimation.CrossFade", rNpc, "Punch03");
			Strike(rNpc, Player);
			Run("wait 0.05");
			Assert.Equal(StateGuardStrikeDown.Ref, State(Player));
		}

		[Fact]
		public void Actions_SequenceRunsTwoInOrderAndTheEndTellsTheOwner()
		{
			StartSolo();
			Vector3 a = Player.transform.position, b = a + Vector3.forward * 2, c = b + Vector3.right * 2;
			// Each move covers 2 units at speed 4, about 0.5 s, so the sequence ends near 1 s.
			ActionBase rSequence = ActionSequence.Create(ActionMove.Create(a, b, 4f), ActionMove.Create(b, c, 4f));
			Singleton<MessageSystem>.Ref.SendMessage("CompAction.RunAction", Player.Id, Player.Id, rSequence);
			Run("wait 0.4");
			// At 0.4 s the player must have gone more than 1 unit along z while x is almost
			// unchanged, so the second move has not yet begun.
			Assert.True(Player.transform.position.z > a.z + 1f && Player.transform.position.x < a.x + 0.1f);
			Run("wait 1");
			Assert.True(Vector3.Distance(Player.transform.position, c) < 0.3f);

			ActionBase rSpeed = ActionSpeed.Create(0f, 0.06f);
			GObject rEnded = null;
			// The end callback must receive the object that ran the action.
			rSpeed.OnActionEnd = o => rEnded = o;
			Singleton<MessageSystem>.Ref.SendMessage("CompAction.RunAction", Player.Id, Player.Id, rSpeed);
			Run("wait 0.2");
			Assert.Equal(Player, rEnded);
		}
	
		[Fact]
		public void Wave_ClearedNpcDropsItemReturnsToPoolAndNextWaveIsSaved()
		{
			StartSolo();
			Run("wait 5");
			GObject rNpc = Npcs[0];
			// At most 60 strikes 0.05 s apart; the loop stops as soon as health reaches zero.
			for (int i = 0; i < 60 && Hp(rNpc) > 0; ++i) { Strike(Player, rNpc); Run("wait 0.05"); }
			Run("wait 0.5");
			Assert.Equal(StateDestroy.Ref, State(rNpc));
			List<string> rScreen = Run("wait 3");
			// The cleared NPC is deactivated rather than destroyed, and the saved WAVE value
			// becomes "1".
			Assert.False(rNpc.gameObject.activeSelf);
			Assert.Equal("1", Var("WAVE").Val);
			GObject rDrop = Assert.Single(Loose(GObjectType.GOT_ITEM));
			Assert.Equal(17, rDrop.TableId);
			Assert.Equal(10, rDrop.GetComponent<CompItem>(CompType.CT_ITEM).Quantity);
			// The banner can fall in either read window, so both sets of screen lines are joined
			// before the search.
			Assert.Contains("Text: Wave 2", rScreen.Concat(Run("wait 1.5")));
			Run("wait 2.5");
			// The next wave reuses the same NPC instance, back in the list and active.
			Assert.Contains(rNpc, Npcs);
			Assert.True(rNpc.gameObject.activeSelf);
		}

		[Fact]
		public void Items_EachConsumedOnPickupWithItsNotice()
		{
			StartSolo();
			CompRobot rRobot = Player.GetComponent<CompRobot>(CompType.CT_ROBOT);
			// Leaving 100 health, so the gauge items below can raise it without being capped.
			Send("CompHealth.Damage", Player, 900f);
			string[] rNotices = { "Speed Up", "Gauge +200", "Gauge +300", "Gauge +400", "Power Up", "Power&Armor Up", "Armor Up", "Spanner x5" };
			// Items 10 through 17 are each dropped five at a time and must be used up on pickup,
			// each showing the notice at index i - 10.
			for (int i = 10; i <= 17; ++i)
			{
				DropItem(i, 5);
				Assert.Contains("Text: " + rNotices[i - 10], Run("wait 0.2", "tap Punch", "wait 1"));
			}
			// Worked values: move speed 2.5 × 4/3 ≈ 3.333, and health 100 + 200 + 300 + 400 =
			// 1000.
			Assert.Equal(2.5f * 4f / 3f, rRobot.MoveSpeed, 3);
			Assert.Equal(100 + 200 + 300 + 400, Hp(Player));
			Assert.Equal(120f, rRobot.Power);
			Assert.Equal(40f, rRobot.Armor);
			// A spanner item equipped by the NPC must not add to the player's silver; only the
			// player's own pickup raised it to 1005.
			Send("CompEquipment.Equip", Npcs[0], DropItem(17, 5).GetComponent<GObject>());
			Assert.Equal("1005", Var("SILVER").Val);
			// Rebooting reloads saved data, so the value must have been written out, not only held
			// in memory.
			Boot();
			Assert.Equal("1005", Var("SILVER").Val);
		}

		[Fact]
		public void Items_SwungHitsWithItsPowerAndKickDropsIt()
		{
			StartSolo();
			DropItem(3);
			Run("wait 0.2", "tap Punch", "wait 1");
			GObject rItem = Player.GetComponent<CompEquipment>(CompType.CT_EQUIPMENT).Item;
			Assert.Equal(3, rItem.TableId);
			GObject rNpc = null;
			float fDamage = 0;
			bool bTrail = false;
			for (int i = 0; i < 6 && fDamage == 0; ++i)
			{
				rNpc = CloseInOnNpc();
				float fHp = Hp(rNpc);
				// The trail is sampled mid-swing at 0.3 s and must have stopped by the time the
				// swing ends.
				Run("tap Punch", "wait 0.3");
				bTrail = rItem.GetComponent<Swoosh>().Emit;
				Run("wait 0.4");
				fDamage = fHp - Hp(rNpc);
			}
			// Damage with the held item falls in a band of 90 to 100.
			Assert.InRange(fDamage, 120 - 10 - 20, 120 - 20);
			Assert.True(bTrail);
			Assert.False(rItem.GetComponent<Swoosh>().Emit);

			Run("tap Kick", "wait 0.2");
			Assert.Null(Player.GetComponent<CompEquipment>(CompType.CT_EQUIPMENT).Item);
			// The kicked item must first rise above 1 unit, then come to rest between 0.25 and
			// 0.35 units high.
			Assert.True(rItem.transform.position.y > 1f);
			Run("wait 1.5");
			Assert.InRange(rItem.transform.position.y, 0.25f, 0.35f);
		}

		[Fact]
		public void Items_FiredAmmoFliesHitsAndCountsDownWithReload()
		{
			StartSolo();
			DropItem(8);
			Run("wait 0.2", "tap Punch", "wait 1");
			GObject rNpc = CloseInOnNpc();
			float fHp = Hp(rNpc);
			List<string> rScreen = Run("tap Punch", "wait 0.3");
			Assert.Contains("shown: ReloadBar", rScreen);
			Assert.Contains("Text: Ammo 4", rScreen);
			Run("wait 1.5");
			// After 1.5 s the fired shot must have hit and gone, leaving no ammo in the scene.
			Assert.Empty(Loose(GObjectType.GOT_AMMO));
			Assert.InRange(fHp - Hp(rNpc), 120 - 10 - 20, 120 - 20);
		}

		[Fact]
		public void Launch_RefusedWhileReloadingAndWhenEmpty()
		{
			StartSolo();
			DropItem(6);
			Run("wait 0.2", "tap Punch", "wait 1");
			GObject rItem = Player.GetComponent<CompEquipment>(CompType.CT_EQUIPMENT).Item;
			GameObject rReloadBar = Singleton<PlayerData>.Ref.Game.m_rReloadBar;
			// Launch is sent twice with no wait between; the second must be refused while
			// reloading, so only one ammo object exists.
			Send("CompItem.Launch", rItem, null);
			Send("CompItem.Launch", rItem, null);
			Assert.Single(Loose(GObjectType.GOT_AMMO));
			Run("wait 1.1");
			Send("CompItem.Launch", rItem, null);
			Assert.Equal("Ammo 3", rReloadBar.GetComponent<UIReloadBar>().m_rText.text);
			// Four more launches, each after the 1.1 s reload, bring the count from 3 to 0.
			for (int i = 0; i < 4; ++i) { Run("wait 1.1"); Send("CompItem.Launch", rItem, null); }
			Assert.Equal("Ammo 0", rReloadBar.GetComponent<UIReloadBar>().m_rText.text);
			Run("wait 1.1");
			Send("CompItem.Launch", rItem, null);
			// A launch with no ammo left hides the reload bar.
			Assert.False(rReloadBar.activeSelf);
		}

		[Fact]
		public void Item_LooseOneExpiresAfterFifteenSeconds()
		{
			StartSolo();
			GameObject rItem = DropItem(0);
			// Checked on either side of 15 s: present at 14.5 s, gone at 15.5 s; Unity's == null
			// reports a destroyed object as null.
			Run("wait 14.5");
			Assert.True(rItem != null);
			Run("wait 1");
			Assert.True(rItem == null);
		}

		[Fact]
		public void Npc_StateFollowsItsTriggersAndCheckTarget()
		{
			StartSolo();
			Run("wait 6");
			GObject rNpc = Npcs[0];
			CompCombat rCombat = rNpc.GetComponent<CompCombat>(CompType.CT_COMBAT);
			// At 30 units away the NPC has no target and runs; at 5 units it takes the player as
			// target and chases.
			Player.transform.position = rNpc.transform.position + new Vector3(0, 0, 30);
			Run("wait 0.2");
			Assert.Null(rCombat.TargetList[0]);
			Assert.Equal(StateRun.Ref, State(rNpc));

			Player.transform.position = rNpc.transform.position + new Vector3(0, 0, 5);
			Run("wait 0.2");
			Assert.Equal(Player, rCombat.TargetList[0]);
			Assert.Equal(StateChase.Ref, State(rNpc));

			Player.transform.position = rNpc.transform.position + new Vector3(0, 0, 1.2f);
			// CheckTarget is sent directly so the close-range case is judged at once instead of on
			// the NPC's own schedule.
			Send("CompCombat.CheckTarget", rNpc, null);
			Run("wait 0.05");
			Assert.Equal(StateAssault.Ref, State(rNpc));

			Player.transform.position = rNpc.transform.position + new Vector3(0, 0, 5);
			Send("CompCombat.CheckTarget", rNpc, null);
			Run("wait 0.05");
			Assert.Equal(StateChase.Ref, State(rNpc));
		}

		[Fact]
		public void Npc_LodPercentsDecideAssaultedKnockDownAndDodge()
		{
			StartSolo();
			Run("wait 6");
			GObject rNpc = Npcs[0];
			Send("CompAnimation.CrossFade", Player, "Punch01");
			Strike(Player, rNpc);
			Run("wait 0.05");
			Assert.Equal(StateAssaulted.Ref, State(rNpc));

			Run("wait 2");
			// The test writes the shared table entry directly: with AssaultedPercent at 0, a
			// Punch01 hit no longer puts the NPC into the assaulted state.
			Singleton<TableSystem>.Ref.LodTable[0].m_fAssaultedPercent = 0;
			Send("CompAnimation.CrossFade", Player, "Punch01");
			Strike(Player, rNpc);
			Run("wait 0.05");
			Assert.NotEqual(StateAssaulted.Ref, State(rNpc));

			Send("CompAnimation.CrossFade", Player, "Punch03");
			Strike(Player, rNpc);
			Run("wait 0.05");
			Assert.Equal(StateKnockOut.Ref, State(rNpc));
			// Waits up to 10 s for the NPC to get back to standing or chasing.
			for (int i = 0; i < 100 && State(rNpc) != StateStand.Ref && State(rNpc) != StateChase.Ref; ++i) Run("wait 0.1");
			Assert.NotEqual(StateKnockOut.Ref, State(rNpc));

			// DodgePercent 100 with the player 1.2 units in front of the NPC, so a dodge must
			// appear within 10 s.
			Singleton<TableSystem>.Ref.LodTable[0].m_fDodgePercent = 100;
			Player.transform.position = rNpc.transform.position + rNpc.transform.forward * 1.2f;
			bool bDodged = false;
			for (int i = 0; i < 100 && !bDodged; ++i) { Run("wait 0.1"); bDodged = State(rNpc) == StateDodge.Ref; }
			Assert.True(bDodged);
		}

		[Fact]
		public void Death_YouLoseThenLobby()
		{
			StartSolo();
			Run("wait 5");
			GObject rNpc = Npcs[0];
			// At most 80 NPC strikes 0.05 s apart, stopping once the player's health reaches zero.
			for (int i = 0; i < 80 && Hp(Player) > 0; ++i) { Strike(rNpc, Player); Run("wait 0.05"); }
			Run("wait 0.5");
			Assert.Equal(StateDestroy.Ref, State(Player));
			Assert.Contains("Text: You Lose", Run("wait 4"));
			Run("wait 3.5");
			Assert.Equal(1, Application.loadedLevel);
		}
	
		[Fact]
		public void Display_BarsFaceTheCameraEffectsSpinScrollAndExpire()
		{
			StartSolo();
			Transform rGame = Singleton<PlayerData>.Ref.Game.transform;
			// The only DisplayInfo under the game object starts inactive.
			Assert.False(rGame.GetComponentsInChildren<DisplayInfo>(true).Single().gameObject.activeSelf);

			Send("CompHealth.Damage", Player, 10f);
			Run("stick 1 0", "wait 0.5", "stick 0 0", "wait 0.5");
			Transform rBar = FuncUtil.GetTransformByName(Player.gameObject, "P01(Clone)");
			Vector3 vToCamera = (Camera.main.transform.position - rBar.position).normalized;
			// The bar must face the camera: a dot product above 0.999 is within about 2.6 degrees.
			Assert.True(Vector3.Dot(rBar.forward, vToCamera) > 0.999f);

			Run("wait 2.7");
			GObject rFx = Object.FindObjectsOfType(typeof(GObject)).Cast<GObject>().Last(o => o.name == "F07(Clone)");
			// The newest effect's texture offset must change within 0.5 s and the effect must be
			// destroyed 2 s later.
			Vector2 vOffset = rFx.renderer.material.mainTextureOffset;
			Run("wait 0.5");
			Assert.NotEqual(vOffset, rFx.renderer.material.mainTextureOffset);
			Run("wait 2");
			Assert.True(rFx == null);

			DropItem(14);
			Run("wait 0.2", "tap Punch", "wait 1");
			Transform rAura = FuncUtil.GetTransformByName(Player.gameObject, "F04");
			float fAngle = rAura.localEulerAngles.z;
			Run("wait 1");
			// Over 1 s the aura's z rotation must grow by 3.5 to 4.5 degrees.
			Assert.InRange(rAura.localEulerAngles.z - fAngle, 3.5f, 4.5f);
		}
	}
}
