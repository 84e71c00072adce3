/*
 * Plays free-for-all and destruction matches from the lobby to their end, with the game clock
 * moved only by wait commands. Peers act through RPCs run on the local PhotonView as if sent by
 * them, or through messages sent straight to GObjects. UnityEngine.Random is seeded after the boot
 * so a match's random choices repeat. Destruction tests wait 3.5 s, past the 3 second countdown of
 * a full room, so the village is loaded.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>Free-for-all and destruction through the Photon stand-in; other players are the start's `peer` commands.</summary>
	public class NetworkTests : GameTest
	{
		static GObject Building(string strName) { return GameObject.Find(strName).GetComponent<GObject>(); }
		/// <summary>
		/// First throws when no peer with that nickname has joined.
		/// </summary>
		static PhotonPlayer Peer(string strNick) { return PhotonNetwork.otherPlayers.First(p => p.name == strNick); }

		/// <summary>Joins a destruction room of the given size (steps from 1 vs 1) and fills it with peers.</summary>
		void StartDestruction(int iSteps, params string[] rPeers)
		{
			BootOwning(0, 1000, 0);
			UnityEngine.Random.seed = 3;
			Run("tap Versus");
			// Each Next steps the room size up from 1 vs 1, so one step gives 2 vs 2.
			for (int i = 0; i < iSteps; ++i) Run("tap Next");
			// The 0.2 s wait lets the room be made before peers join it.
			Run("tap Play", "wait 0.2");
			foreach (string s in rPeers) Run("peer join " + s + " 1");
		}

		[Fact]
		public void FreeForAll_ConnectCreateArenaKillScoreGiftAndEnd()
		{
			BootOwning(0, 1000, 0);
			UnityEngine.Random.seed = 2;
			Assert.Contains("Message: Connecting... Please wait.", Run("tap FreeForAll", "tap Play"));
			Run("wait 1");
			// Free-for-all levels are 8 to 11; the player made the room, so it is visible and the
			// player is master client.
			Assert.InRange(Application.loadedLevel, 8, 11);
			Assert.True(PhotonNetwork.room.visible && PhotonNetwork.isMasterClient);
			Assert.Equal(2000, Hp(Player));
			int iSpawn = Player.GetComponent<CompRobot>(CompType.CT_ROBOT).SpawnId;
			// The player stands on spawn point SpawnId, which lies between 1 and 8.
			Assert.InRange(iSpawn, 1, 8);
			Assert.Equal(Singleton<PlayerData>.Ref.Game.SpawnPointList[iSpawn].position, Player.transform.position);

			Run("peer join Bob 1");
			// A SetScore of 1 from Bob's side counts one kill and pays 40 silver, so 1,000 becomes
			// 1,040.
			Player.PhotonView.Execute("SetScore", new object[] { 1f }, Peer("Bob"));
			Assert.Contains("Text: 1 Kills (Spanner x40)", Run("wait 0.1"));
			Assert.Equal("1040", Var("SILVER").Val);

			// 2,000 damage equals the starting health, so the player dies; three seconds later
			// exactly one item lies in the scene.
			Player.PhotonView.Execute("Damage", new object[] { 2000f }, Peer("Bob"));
			Run("wait 3");
			GObject rGift = Object.FindObjectsOfType(typeof(GObject)).Cast<GObject>().Single(o => o.Type == GObjectType.GOT_ITEM);
			Assert.Equal(rGift.TableId == 17 ? 40 : 1, rGift.GetComponent<CompItem>(CompType.CT_ITEM).Quantity);
			// Pause and then End return to level 1, where Boot leaves the game.
			Run("tap Pause", "tap End", "wait 1");
			Assert.Equal(1, Application.loadedLevel);
		}

		[Fact]
		public void Room_SlotsFillAndFreeThenFullRoomCountsDownToVillage()
		{
			StartDestruction(1);
			Assert.Equal(VersusType.VT_DESTRUCTION_2VS2, Singleton<PlayerData>.Ref.VersusType);
			Assert.True(PhotonNetwork.room.visible);
			List<string> rRoom = Run("show Room");
			Assert.Contains("Lobby/Room/Slot0/Nickname: Guest Pilot", rRoom);
			Assert.DoesNotContain(rRoom, s => s.StartsWith("Lobby/Room/Slot2"));

			// The number after the nickname is the peer's robot: Bob with 1 shows as Robot1 in his
			// slot.
			Assert.Contains("Nickname: Bob", Run("peer join Bob 1"));
			Assert.Contains("Lobby/Room/Slot1/Icon: [Robot1]", Run("show Room"));
			Run("peer leave Bob");
			// Leaving empties the slot, and Cid, the next to join, takes the freed Slot1.
			Assert.Contains("Lobby/Room/Slot1/Nickname: ", Run("show Room"));
			Run("peer join Cid 2", "peer join Dan 1");
			Assert.Contains("Lobby/Room/Slot1/Nickname: Cid", Run("show Room"));

			// Eve is the fourth player; she fills the 2 vs 2 room and starts a 3 second countdown,
			// and a fifth player is refused.
			Assert.Contains("Countdown: 3", Run("peer join Eve 1"));
			Assert.Contains("room is full", Run("peer join Fay 1"));
			Run("wait 3.5");
			// Destruction levels are 2 to 7; the player who made the room is team 0 at spawn 0.
			Assert.InRange(Application.loadedLevel, 2, 7);
			Assert.Equal(0, Singleton<PlayerData>.Ref.TeamId);
			Assert.Equal(0, Player.GetComponent<CompRobot>(CompType.CT_ROBOT).SpawnId);
		}

		[Fact]
		public void Room_BackLeavesToTheBattlePanel()
		{
			StartDestruction(0);
			List<string> rScreen = Run("tap Back", "wait 0.2");
			Assert.Contains("Message: Leaving the room...", rScreen);
			Assert.Contains("shown: Battle", rScreen);
			Assert.Null(PhotonNetwork.room);
		}

		[Fact]
		public void Village_BuildingDamagedInStagesSinksAndDrops()
		{
			StartDestruction(0, "Bob");
			Run("wait 3.5");
			GObject rBuilding = Building("B00");
			Renderer rRenderer = rBuilding.renderer;
			Vector2[] rOffsets = { new Vector2(0.5f, 0), new Vector2(0, 0.5f), new Vector2(0.5f, 0.5f) };
			Vector3 vRest = rBuilding.transform.position;
			// Assaulted carries the attacker and the hit point; one hit shakes the building off
			// its rest position and takes 45 to 55 of its 500 health.
			Singleton<MessageSystem>.Ref.SendMessage("CompCombat.Assaulted", Player.Id, rBuilding.Id, new object[] { Player, vRest });
			Run("wait 0.1");
			Assert.NotEqual(vRest, rBuilding.transform.position);
			float fHit = 500 - Hp(rBuilding);
			Assert.InRange(fHit, 60 - 10 - 5, 60 - 5);
			// There is no damage stage yet, so the texture offset is zero; the health bar shows
			// health over 500 to three places.
			Assert.Equal(Vector2.zero, rRenderer.material.mainTextureOffset);
			Transform rBar = GameObject.Find("HealthPanel").transform.GetChild(0);
			Assert.True(rBar.gameObject.activeSelf);
			Assert.Equal(Hp(rBuilding) / 500, rBar.Find("HealthVal").GetComponent<UISlider>().sliderValue, 3);
			Run("wait 0.5");
			// Tops the damage up to exactly 130, leaving 370 and the first stage offset; 250 in
			// total gives the second and 380 the third.
			Send("CompHealth.Damage", rBuilding, 130f - fHit);
			Assert.Equal(rOffsets[0], rRenderer.material.mainTextureOffset);
			Send("CompHealth.Damage", rBuilding, 120f);
			Assert.Equal(rOffsets[1], rRenderer.material.mainTextureOffset);
			Send("CompHealth.Damage", rBuilding, 130f);
			Assert.Equal(rOffsets[2], rRenderer.material.mainTextureOffset);
			float fY = rBuilding.transform.position.y;
			// 200 more takes the total past 500: within a second the building sinks over half a
			// unit, three seconds later it is gone, and one item is left.
			Send("CompHealth.Damage", rBuilding, 200f);
			Run("wait 1");
			Assert.True(rBuilding.transform.position.y < fY - 0.5f);
			Run("wait 3");
			// == null is true once the building has been destroyed.
			Assert.True(rBuilding == null);
			Assert.Single(Object.FindObjectsOfType(typeof(GObject)).Cast<GObject>(), o => o.Type == GObjectType.GOT_ITEM);
		}

	
		[Fact]
		public void Village_LandmarkDestroyedShowsBoardAwardsWinnersAndPosts()
		{
			StartDestruction(0, "Bob");
			Run("wait 3.5");
			Send("CompScore.SetScore", Player, 120f);
			// LM01 has 3,000 health; 2,900 damage leaves 100, which the red bar shows as 100/3000.
			Send("CompHealth.Damage", Building("LM01"), 2900f);
			Assert.Equal(3000 - 2900, Hp(Building("LM01")));
			Assert.Equal(100f / 3000, GameObject.Find("RedHealthVal").GetComponent<UISlider>().sliderValue, 3);
			List<string> rBoard = Run("wait 0.1").Concat(new string[0]).ToList();
			// The last 100 destroys the landmark: the score board comes up, 200 spanners take
			// silver from 1,000 to 1,200, and the player's side wins.
			Send("CompHealth.Damage", Building("LM01"), 100f);
			rBoard = Run("wait 0.2");
			Assert.Contains("shown: ScoreBoard", rBoard);
			Assert.Contains("Nickname: Guest Pilot", rBoard);
			Assert.Contains("Spanner: 200", rBoard);
			Assert.Equal("1200", Var("SILVER").Val);
			Assert.Equal("Win", GameObject.Find("WinLose").GetComponent<UISprite>().spriteName);
			Run("tap OK", "wait 1");
			Assert.Equal(1, Application.loadedLevel);
		}

		[Fact]
		public void ScoreBoard_OrdersEachGroupByScoreBestFirst()
		{
			// Sorting Robot rows puts the highest m_fScore first.
			List<Robot> r = new[] { 5f, 120f, 40f }.Select(f => new Robot { m_fScore = f }).ToList();
			r.Sort();
			Assert.Equal(new[] { 120f, 40f, 5f }, r.Select(x => x.m_fScore));
		}

		[Fact]
		public void Village_RespawnAfterFiveThenTenSeconds()
		{
			StartDestruction(0, "Bob");
			Run("wait 3.5");
			foreach (int iDelay in new[] { 5, 10 })
			{
				// 1,000 damage kills the player; three seconds later the countdown is shown and
				// the body is parked below y -100.
				Player.PhotonView.Execute("Damage", new object[] { 1000f }, Peer("Bob"));
				List<string> rScreen = Run("wait 3");
				Assert.Contains("shown: Countdown", rScreen);
				Assert.True(Player.transform.position.y < -100);
				// The player is still parked one second short of the delay, then half a second
				// past it is back at spawn 0 with 1,000 health; the first death waits 5 s, the
				// second 10 s.
				Run("wait " + (iDelay - 1));
				Assert.True(Player.transform.position.y < -100);
				Run("wait 1.5");
				Assert.Equal(Singleton<PlayerData>.Ref.Game.SpawnPointList[0].position, Player.transform.position);
				Assert.Equal(1000, Hp(Player));
				Run("wait 2");
			}
		}

		[Fact]
		public void Village_PlayerLeavingWhoseTeamIsGoneIsADraw()
		{
			StartDestruction(0, "Bob");
			Run("wait 3.5");
			// Bob is the only opponent, so his leaving ends the match as a draw within 0.5 s, and
			// three seconds on the game is back at level 1.
			Assert.Contains("Text: Draw", Run("peer leave Bob", "wait 0.5"));
			Run("wait 2.5");
			Assert.Equal(1, Application.loadedLevel);
		}

		[Fact]
		public void Camera_BuildingInTheWayTurnsSeeThroughAndBack()
		{
			StartDestruction(0, "Bob");
			Run("wait 3.5");
			// Puts B00 between the camera and the player.
			Player.transform.position = new Vector3(6, 0, 2.6f);
			Player.transform.rotation = Quaternion.identity;
			Singleton<PlayerData>.Ref.Game.Camera.GetComponent<CompCamera>().Target = Player.transform;
			Run("wait 1");
			Material rMaterial = Building("B00").renderer.material;
			// The blocking building fades to alpha 0.2 on a transparent shader.
			Assert.Equal(0.2f, rMaterial.color.a, 2);
			Assert.Equal("Custom/Transparent/VertexLitZ", rMaterial.shader.name);
			// Driving forward for 2 s clears the line of sight, and a second later the building is
			// opaque with Diffuse again.
			Run("stick 0 1", "wait 2", "stick 0 0", "wait 1");
			Assert.Equal(1f, rMaterial.color.a, 2);
			Assert.Equal("Diffuse", rMaterial.shader.name);
		}
	}
}
