/*
 * Each test boots the game on its own prefs file and checks the printed screen lines, the loaded
 * tables or the saved variables. Some tests boot a second time to see what a restart reads back
 * from that file.
 */
using System.Collections.Generic;
using System.IO;
using Xunit;

namespace Game.Tests
{
	public class BootTests : GameTest
	{
		[Fact]
		public void Boot_StartsSystemsLoadsTablesAndFadesToLobby()
		{
			List<string> rScreen = Boot();

			Assert.Contains("shown: Splash", rScreen);
			Assert.Contains("Label: Guest Pilot", rScreen);
			Assert.Contains("hidden: Loading", rScreen);
			TableSystem t = Singleton<TableSystem>.Ref;
			// A fresh boot loads five robot rows, and each table listed below must hold at least
			// one entry.
			Assert.Equal(5, t.RobotTable.Count);
			Assert.All(new System.Collections.ICollection[] { t.PaintTable, t.ReinforceTable, t.SpannerTable, t.AnimationTable, t.ComboTable,
				t.NpcComboTable, t.LodTable, t.ReactionTable, t.BuildingTable, t.ItemTable, t.AmmoTable, t.FxTable, t.MessageTable,
				t.SoundTable, t.WaveTable }, c => Assert.NotEmpty(c));
			// A new save starts with 3,000 silver, printed with a thousands separator once the
			// shop opens.
			Assert.Contains("Silver: 3,000", Run("tap ShopButton"));
		}

		[Fact]
		public void Singleton_AfterQuitTakesTheInstanceStillInTheScene()
		{
			Boot();
			TableSystem rTables = Singleton<TableSystem>.Ref;
			UnityEngine.Engine.Broadcast("OnApplicationQuit");
			Assert.Same(rTables, Singleton<TableSystem>.Ref);
		}

		[Fact]
		public void Save_EveryVariableAndOwnedRobotSurvivesRestart()
		{
			Boot();
			string[] rKeys = { "BGM", "SFX", "REGION", "LOCALE", "NICKNAME", "ROBOT", "PAINT", "GOLD", "SILVER", "WAVE" };
			string[] rValues = { "0", "0", "kr", "0", "Ace", "1", "2", "15", "40", "7" };
			for (int i = 0; i < rKeys.Length; ++i) Var(rKeys[i]).Val = rValues[i];
			RVar rRobot = new RVar { Reinforce = 3 };
			rRobot.PaintList.Add(2);
			Singleton<GameData>.Ref.GetRVar.Add(1, rRobot);
			Singleton<GameData>.Ref.Save();
			// Save has written the file, yet the nickname does not appear in it as plain text.
			Assert.DoesNotContain("Ace", File.ReadAllText(m_strPrefs));

			Boot();

			for (int i = 0; i < rKeys.Length; ++i) Assert.Equal(rValues[i], Var(rKeys[i]).Val);
			RVar rLoaded = Singleton<GameData>.Ref.GetRVar[1];
			Assert.Equal(3, rLoaded.Reinforce);
			// Only paint 2 was added, but the reloaded list also holds paint 0 ahead of it.
			Assert.Equal(new[] { 0, 2 }, rLoaded.PaintList);
		}

		[Fact]
		public void Save_WrittenByTheOptionsIsReadAtNextBoot()
		{
			Boot();
			// Closing the options writes the save, with Music switched off stored as BGM 0.
			Run("input Nickname Ace", "tap OptionButton", "tap Music", "tap Close");

			Boot();

			Assert.Equal("Ace", Var("NICKNAME").Val);
			Assert.Equal("0", Var("BGM").Val);
		}
	}
}
