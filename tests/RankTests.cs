/*
 * Tests the rank panel and score posting against a ScoreBoardServer run inside the test. The
 * constructor starts it and points http_proxy at its port so the game's score requests reach it,
 * Post talks to it directly, and Dispose stops it and restores the proxy before the base cleanup.
 * A post returns the id's new total for that mode; a get returns rows of '?'-separated fields,
 * each ended by '&', best total first.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Text;
using Example;
using ScoreBoard;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>The rank panel against the score-board replacement, which the game reaches through http_proxy.</summary>
	public class RankTests : GameTest, IDisposable
	{
		readonly ScoreBoardServer m_rServer = new ScoreBoardServer();
		/// <summary>
		/// Field initializers run before GameTest's constructor, so this captures http_proxy as it
		/// was before that constructor set the closed port.
		/// </summary>
		readonly string m_strProxy = Environment.GetEnvironmentVariable("http_proxy");

		public RankTests()
		{
			m_rServer.Start(0);
			Environment.SetEnvironmentVariable("http_proxy", "http://127.0.0.1:" + m_rServer.Port);
		}

		/// <summary>
		/// The class lists IDisposable again, so the interface call after each test lands here, and
		/// this method then runs the base checks.
		/// </summary>
		public new void Dispose()
		{
			m_rServer.Stop();
			Environment.SetEnvironmentVariable("http_proxy", m_strProxy);
			base.Dispose();
		}

		string Post(string strForm)
		{
			using HttpClient r = new HttpClient(new HttpClientHandler { UseProxy = false });
			StringContent rBody = new StringContent(strForm, Encoding.ASCII, "application/x-www-form-urlencoded");
			return r.PostAsync("http://127.0.0.1:" + m_rServer.Port + "/scoreboard.php", rBody).Result.Content.ReadAsStringAsync().Result;
		}

		void Seed(string strId, string strName, int iRobot, params int[] rTotals)
		{
			// Posts one total for each of modes 0 to 2, so rTotals needs at least three values.
			for (int i = 0; i < 3; ++i) Post("select=post&mode=" + i + "&id=" + strId + "&name=" + strName + "&score=" + rTotals[i] + "&robot=" + iRobot);
		}

		/// <summary>The listed rows: rank, nickname, score, background, icon.</summary>
		static string[] Board()
		{
			return Launcher.Find("Rank").GetComponentsInChildren<UIRankListItem>()
				.Select(r => string.Join(" ", r.m_rRank.text, r.m_rNickname.text, r.m_rScore.text, r.m_rBg.spriteName, r.m_rIcon.spriteName)).ToArray();
		}

		[Fact]
		public void Server_PostAddsToTheTotalGetListsBestFirst()
		{
			Assert.Equal("5", Post("select=post&mode=1&id=a&name=A&score=5&robot=1"));
			// Posts with the same id and mode add up, 5 + 7 = 12; the name and robot follow the
			// latest post.
			Assert.Equal("12", Post("select=post&mode=1&id=a&name=Ann&score=7&robot=2"));
			Assert.Equal("20", Post("select=post&mode=1&id=b&name=B&score=20&robot=0"));
			Post("select=post&mode=0&id=c&name=C&score=50&robot=0");

			// Only mode 1 is listed: b at 20 ranks above a at 12, and mode 0's c is left out.
			Assert.Equal("1?b?B?0?20?0?0&2?a?Ann?0?12?0?2&", Post("select=get&mode=1&id=a"));
		}

		[Fact]
		public void Rank_EachModeListsItsTotalsBestFirstWithOwnRowMarked()
		{
			// Ace is posted under this device's id, so the panel marks that row dark red and the
			// others dark blue, with names from the server; the panel opens on mode 0.
			Seed(SystemInfo.deviceUniqueIdentifier, "Ace", 1, 5, 20, 3);
			Seed("rival", "Rival", 2, 9, 2, 4);
			Boot();

			Run("tap RankButton");
			Assert.Equal(new[] { "1 Rival 9 ListItemBG_DarkBlue Robot2", "2 Ace 5 ListItemBG_DarkRed Robot1" }, Board());
			Run("select Mode Coliseum (PvP)");
			Assert.Equal(new[] { "1 Ace 20 ListItemBG_DarkRed Robot1", "2 Rival 2 ListItemBG_DarkBlue Robot2" }, Board());
			Run("select Mode Destruction (PvP)");
			Assert.Equal(new[] { "1 Rival 4 ListItemBG_DarkBlue Robot2", "2 Ace 3 ListItemBG_DarkRed Robot1" }, Board());
		}

		[Fact]
		public void Rank_ServerUnreachableEmptiesTheList()
		{
			Seed("rival", "Rival", 2, 9, 2, 4);
			Boot();
			Run("tap RankButton");
			Assert.Single(Board());

			// With the server gone, changing mode clears the list instead of keeping the old rows.
			m_rServer.Stop();
			Run("select Mode Coliseum (PvP)");

			Assert.Empty(Board());
		}
	
		string Totals(int iMode) { return Post("select=get&mode=" + iMode + "&id=x"); }

		[Fact]
		public void Posting_LeavingSoloPostsTheReachedWave()
		{
			BootOwning(0, 0, 0);
			Var("WAVE").Val = "4";
			Singleton<GameData>.Ref.Save();
			Boot();
			Run("tap Solo", "tap Play", "wait 1", "tap Pause", "tap End", "wait 1");
			Assert.Equal(1, Application.loadedLevel);
			// The stored WAVE of 4 means wave 5 was reached, and 5 is posted to mode 0 under Guest
			// Pilot with robot 0.
			Assert.Equal("1?" + SystemInfo.deviceUniqueIdentifier + "?Guest Pilot?0?0?5?0&", Totals(0));
		}

		[Fact]
		public void Posting_DestructionTotalsOf20And50AddRewardRobotsOnce()
		{
			BootOwning(0, 0, 0);
			Run("tap Solo", "tap Play", "wait 1");
			MonoBehaviour rGame = Singleton<PlayerData>.Ref.Game;
			// Destruction mode makes PostScore add to the mode 2 total, which is seeded next at
			// 18.
			Singleton<PlayerData>.Ref.VersusType = VersusType.VT_DESTRUCTION_1VS1;
			Post("select=post&mode=2&id=" + SystemInfo.deviceUniqueIdentifier + "&name=Guest Pilot&score=18&robot=0");

			rGame.StartCoroutine("PostScore", 1);
			Assert.DoesNotContain(12, Singleton<GameData>.Ref.GetRVar.Keys);
			// Each PostScore adds 1: 19 gives nothing, 20 adds robot 12 with paints 0 to 3, and 21
			// gives no second reward.
			rGame.StartCoroutine("PostScore", 1);
			Assert.Contains("Text: Blaze Added", Run("wait 0.1"));
			Assert.Equal(new[] { 0, 1, 2, 3 }, Singleton<GameData>.Ref.GetRVar[12].PaintList);
			rGame.StartCoroutine("PostScore", 1);
			Assert.DoesNotContain("Text: Blaze Added", Run("wait 3"));

			Post("select=post&mode=2&id=" + SystemInfo.deviceUniqueIdentifier + "&name=Guest Pilot&score=28&robot=0");
			// 28 more makes 49, and this PostScore reaches 50 and adds robot 13; both robots
			// survive the restart.
			rGame.StartCoroutine("PostScore", 1);
			Assert.Contains("Text: Thunder Added", Run("wait 0.1"));
			Boot();
			Assert.Contains(12, Singleton<GameData>.Ref.GetRVar.Keys);
			Assert.Contains(13, Singleton<GameData>.Ref.GetRVar.Keys);
		}
	}
}
