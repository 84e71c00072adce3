/*
 * Drives the lobby panels by tapping, typing, dragging and keys on named objects, then checks the
 * printed lines and the GVar and RVar values the panels wrote. Most tests start from BootOwning
 * balances so each price can be traced, for example 1,100 silver left at 600 after one paint. A
 * second Boot after a change checks that the panel saved it, and "takes no touch" lines mark a
 * button that ignores taps.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class LobbyTests : GameTest
	{
		[Fact]
		public void BattlePanel_ListsOwnedRobotsAndStoresChoices()
		{
			// Starts with no gold and no silver, owning robots 0 and 1, with robot 0 selected.
			BootOwning(0, 0, 0, 1);
			List<string> rList = Run("show OwnRobotList");
			Assert.Contains(rList, s => s.EndsWith("Nickname: Rookie"));
			Assert.Contains(rList, s => s.EndsWith("Nickname: Striker"));

			Run("tap Striker");
			// Choosing Striker selects robot 1 with paint 0.
			Assert.Equal("1", Var("ROBOT").Val);
			Assert.Equal("0", Var("PAINT").Val);
			// Robot 1 owns paints 0 and 2, so its paint list has two rows, each with a white or a
			// blue background.
			Assert.Equal(2, Run("show OwnPaintList").Count(s => s.EndsWith("/Bg: [ListItemBG_White]") || s.EndsWith("/Bg: [ListItemBG_Blue]")));

			// The #2 clone sets PAINT to 2, and the typed nickname is in NICKNAME at once, without
			// a Save.
			Run("tap OwnPaintListItem(Clone)#2", "input Nickname Ace");
			Assert.Equal("2", Var("PAINT").Val);
			Assert.Equal("Ace", Var("NICKNAME").Val);
		}

		[Fact]
		public void ModeChoice_SoloWaveResetAndVersusStepping()
		{
			Boot();
			Var("WAVE").Val = "12";
			Singleton<GameData>.Ref.Save();
			Boot();
			// The panel shows the stored wave plus one, so WAVE 12 reads Wave 13.
			Assert.Contains("Lobby/Battle/Modes/Solo/Wave: Wave 13", Run("show Solo"));
			Assert.Contains("Message: Reset to wave 1?", Run("tap Reset"));
			Assert.Contains("Wave: Wave 1", Run("tap Ok"));
			// Reset stores 0, which is shown as Wave 1, and the mode stays NONE until a mode is
			// tapped.
			Assert.Equal("0", Var("WAVE").Val);
			Assert.Equal(VersusType.NONE, Singleton<PlayerData>.Ref.VersusType);

			Run("tap Solo");
			Assert.Equal(VersusType.VT_COLISEUM_1VSAI, Singleton<PlayerData>.Ref.VersusType);
			Run("tap FreeForAll");
			Assert.Equal(VersusType.VT_COLISEUM_FFA, Singleton<PlayerData>.Ref.VersusType);
			Run("tap Versus");
			Assert.Equal(VersusType.VT_DESTRUCTION_1VS1, Singleton<PlayerData>.Ref.VersusType);
			// Next steps from 1 vs 1 to 2 vs 2 to 3 vs 3 and wraps back to 1 vs 1; Prev wraps the
			// other way.
			Assert.Contains("Versus: 2 vs 2", Run("tap Next"));
			Assert.Contains("Versus: 3 vs 3", Run("tap Next"));
			Assert.Contains("Versus: 1 vs 1", Run("tap Next"));
			Assert.Contains("Versus: 3 vs 3", Run("tap Prev"));
			Assert.Equal(VersusType.VT_DESTRUCTION_3VS3, Singleton<PlayerData>.Ref.VersusType);

			Boot();
			// The reset wave survived the restart, and with the wave already at its start Reset
			// ignores taps.
			Assert.Contains("takes no touch: Reset", Run("tap Reset"));
		}

		[Fact]
		public void Shop_PreviewsRotatesAndBuysRobot()
		{
			Boot();
			List<string> rShop = Run("tap ShopButton");
			Assert.Contains("Power: 60", rShop);
			Assert.Contains("Power: 70", Run("tap Robot1"));
			Transform rPreview = GameObject.Find("R01(Clone)").transform;
			Run("drag 200 0");
			Assert.NotEqual(0f, rPreview.localRotation.eulerAngles.y);

			Assert.Contains("Message: Buy this robot?", Run("tap Robot1/Buy"));
			List<string> rBought = Run("tap Ok");
			// Robot 1 costs 2,500: the fresh 3,000 silver drops to 500, the bought robot becomes
			// the selected one, and its Buy then ignores taps.
			Assert.Contains("Silver: 500", rBought);
			Assert.Contains("Label: Owned", rBought);
			Assert.Equal("1", Var("ROBOT").Val);
			Assert.True(Singleton<GameData>.Ref.GetRVar.ContainsKey(1));
			Assert.Contains("takes no touch: Robot1/Buy", Run("tap Robot1/Buy"));

			// 500 silver is too little for robot 2, and Ok on that message opens the spanner
			// panel.
			Assert.Contains("Message: Not enough spanners. Get more spanners?", Run("tap Robot2/Buy"));
			Assert.Contains("shown: Spanner", Run("tap Ok"));
		}

		[Fact]
		public void Paint_BoughtForOwnedRobotOnly()
		{
			BootOwning(0, 1100, 0);
			Run("tap ShopButton", "tap Paint0_1/Buy");
			Assert.Contains("Label: Owned", Run("tap Ok"));
			Assert.Equal(new[] { 0, 1 }, Singleton<GameData>.Ref.GetRVar[0].PaintList);
			// Paint 0_1 costs 500, leaving 600 of the 1,100.
			Assert.Equal("600", Var("SILVER").Val);

			// Robot 1 is not owned, so its paints can't be bought; Paint0_3 costs more than the
			// 600 left, and the paint list stays 0 and 1.
			Assert.Contains("Message: Buy a robot first.", Run("tap Paint1_1/Buy"));
			Assert.Contains("Message: Not enough spanners. Get more spanners?", Run("tap Ok", "tap Paint0_3/Buy"));
			Assert.Equal(new[] { 0, 1 }, Singleton<GameData>.Ref.GetRVar[0].PaintList);
		}

		[Fact]
		public void Reinforce_PaysRollsAndKeepsLevelByProbability()
		{
			BootOwning(0, 1000, 0);
			// Row 1 of robot 0 is used when going from level 0 to 1; 100 makes the roll succeed
			// and is described as very high.
			Singleton<TableSystem>.Ref.ReinforceTable[0][1].m_iProbability = 100;
			Run("tap ShopButton");
			Assert.Contains("Message: Reinforce this robot?\n\nSuccess chance: very high", Run("tap ReinforceListItem(Clone)/Buy"));
			Run("tap Ok");
			// Ok pays 200 at once; the result shows about two seconds later.
			Assert.Equal("800", Var("SILVER").Val);
			List<string> rSucceeded = Run("wait 2.1");
			Assert.Contains("Message: Reinforce succeeded!", rSucceeded);
			Assert.Contains("Silver: 400", rSucceeded);
			Assert.Equal(1, Singleton<GameData>.Ref.GetRVar[0].Reinforce);

			Singleton<TableSystem>.Ref.ReinforceTable[0][2].m_iProbability = 0;
			Run("tap Ok", "tap ReinforceListItem(Clone)/Buy", "tap Ok");
			Assert.Contains("Message: Reinforce failed.", Run("wait 2.1"));
			// A failed roll keeps level 1 but still costs: silver falls from 800 to 400.
			Assert.Equal(1, Singleton<GameData>.Ref.GetRVar[0].Reinforce);
			Assert.Equal("400", Var("SILVER").Val);

			// At level 8 the reopened shop shows Max and the row's Buy ignores taps.
			Singleton<GameData>.Ref.GetRVar[0].Reinforce = 8;
			Assert.Contains("Label: Max", Run("tap Ok", "tap Back", "tap ShopButton"));
			Assert.Contains("takes no touch: ReinforceListItem(Clone)/Buy", Run("tap ReinforceListItem(Clone)/Buy"));
		}

		[Fact]
		public void Spanners_SilverForGoldBillingUnpaidAndFreeOffers()
		{
			BootOwning(20, 0);
			Run("tap ShopButton", "tap SpannerButton");
			Assert.Contains("Message: Exchange gold spanners for silver spanners?", Run("tap Silver0/Buy"));
			List<string> rBought = Run("tap Ok");
			Assert.Contains("Silver: 1,000", rBought);
			// Silver0 trades 10 of the 20 gold for 1,000 silver; Silver2 needs more than the 10
			// gold left.
			Assert.Contains("Gold: 10", rBought);
			Assert.Contains("Message: Not enough gold spanners.", Run("tap Silver2/Buy"));

			Run("tap Ok", "tap Gold1/Buy");
			List<string> rBilling = Run("tap Ok");
			// Gold1 asks billing for gold_10, which reports it not paid; the message bar is hidden
			// and the failure is shown.
			Assert.Contains("billing: gold_10 not paid", rBilling);
			Assert.Contains("hidden: MessageBar", rBilling);
			Assert.Contains("Message: Purchase failed.", rBilling);

			List<string> rOffers = Run("tap Ok", "tap Gold0/Buy");
			// The free offer view stops the lobby music while it is open and restarts it on close;
			// it adds no gold.
			Assert.Equal(new[] { "tapjoy: offer view opened", "music: stops", "tapjoy: offer view closed", "music: plays Sound/bgm_lobby" },
				rOffers.Where(s => s.StartsWith("tapjoy") || s.StartsWith("music")));
			Assert.Equal("10", Var("GOLD").Val);

			Run("tap Ok");
			// A purchase completed outside the panel shows its message within 0.1 s and adds 60 to
			// the 10 gold.
			Singleton<BillingSystem>.Ref.CompletePurchase("gold_60");
			Assert.Contains("Message: Purchase complete.", Run("wait 0.1"));
			Assert.Equal("70", Var("GOLD").Val);
		}

		[Fact]
		public void Options_SwitchMusicAndSaveOnCloseOnlyWhenChanged()
		{
			Boot();
			// Opening and closing without a change prints only the show and hide lines and writes
			// no save file.
			Assert.Equal(new[] { "shown: Option", "hidden: Option" }, Run("tap OptionButton", "tap Close"));
			Assert.False(File.Exists(m_strPrefs));

			Run("tap OptionButton");
			Assert.Contains("music: stops", Run("tap Music"));
			Run("tap Effects", "tap Close");
			// Music and Effects are both switched off and saved on Close, so both read 0 after the
			// restart; turning Music on again restarts the lobby music.
			Boot();
			Assert.Equal("0", Var("BGM").Val);
			Assert.Equal("0", Var("SFX").Val);
			Assert.Contains("music: plays Sound/bgm_lobby", Run("tap OptionButton", "tap Music"));
		}

		[Fact]
		public void Exit_BackKeyShowsBillingExitDialog()
		{
			Boot();
			// Escape in the lobby opens the billing exit dialog.
			Assert.Contains("billing: exit dialog shown", Run("key Escape"));
		}
	}
}
