// The scenes, built in code with the objects that the scripts look up, are wired to or send to:
// 0 splash, 1 lobby (arenas and villages are in Arena.cs).
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Example
{
	/// <summary>
	/// Fills scene slots 0 and 1 and builds the lobby's panels, wiring each widget to the script
	/// field it fills or the message it sends.
	/// </summary>
	public static class Scenes
	{
		public static void Register()
		{
			Engine.Scenes[0] = Splash;
			Engine.Scenes[1] = Lobby;
			// Arena fills the remaining slots, 2-11, from its own Register.
			Arena.Register();
		}

		static void Splash()
		{
			// The panel is made with false and is activated only after UISplash holds its hidden
			// loading panel.
			GameObject rRoot = UI.Panel("Splash", null, false);
			UI.UICamera(rRoot);
			UI.Label("Title", rRoot, "Robot Fighters");
			UI.Add<UISplash>(rRoot, s => s.m_rLoading = UI.Panel("Loading", rRoot, false));
			rRoot.SetActive(true);
		}

		static void Lobby()
		{
			GameObject rRoot = UI.Panel("Lobby", null, false);
			UI.UICamera(rRoot);
			// UILobby sits on the lobby root, which is the object the Battle and Shop buttons
			// target with their Goto messages.
			UILobby rLobby = rRoot.AddComponent<UILobby>();

			// Each builder returns its panel's root for UILobby to keep; Battle is the only one
			// built without the false argument that the others pass.
			rLobby.m_rBattle = Battle(rRoot);
			rLobby.m_rShop = Shop(rRoot);
			rLobby.m_rSpanner = Spanner(rRoot);
			rLobby.m_rOption = Option(rRoot);
			rLobby.m_rRank = Rank(rRoot);
			rLobby.m_rRoom = Room(rRoot);

			rLobby.m_rMessageBar = UI.Panel("MessageBar", rRoot, false);
			UI.Add<UIMessageBar>(rLobby.m_rMessageBar, b => b.m_rMessage = UI.Label("Message", rLobby.m_rMessageBar));

			// Ok stays at the panel's origin and Cancel is moved to (100, -100), so the two
			// buttons do not overlap.
			GameObject rBox = rLobby.m_rMessageBox = UI.Panel("MessageBox", rRoot, false);
			UI.Add<UIMessageBox>(rBox, b =>
			{
				b.m_rMessage = UI.Label("Message", rBox);
				b.m_rOk = UI.Button("Ok", rBox, rBox, "OnOk", "OK");
				b.m_rCancel = UI.Button("Cancel", rBox, rBox, "OnCancel", "Cancel");
				b.m_rCancel.transform.localPosition = new Vector3(100, -100, 0);
			});

			rLobby.m_rLoading = UI.Panel("Loading", rRoot);
			rRoot.SetActive(true);
		}

		static GameObject Battle(GameObject rRoot)
		{
			// rLobby is the same object as rRoot, used by the buttons at the end, which send
			// GotoPlay, GotoShop, GotoOption and GotoRank to it.
			GameObject rLobby = rRoot, rBattle = UI.Panel("Battle", rRoot);
			UIBattle rScript = rBattle.AddComponent<UIBattle>();
			UIGrid rGrid;
			// Both own lists get a UIScrollList on top of what UI.List builds.
			rScript.m_rOwnRobotList = UI.List("OwnRobotList", rBattle, out rGrid);
			rScript.m_rOwnRobotList.AddComponent<UIScrollList>();
			rScript.m_rOwnPaintList = UI.List("OwnPaintList", rBattle, out rGrid);
			rScript.m_rOwnPaintList.AddComponent<UIScrollList>();

			GameObject rNickname = UI.Node("Nickname", rBattle);
			// The collider lets the Nickname node take touches; UIInput writes into the Label
			// child and, on submit, sends OnSubmitNickname to the Battle panel.
			rNickname.AddComponent<BoxCollider>();
			rScript.m_rNickname = UI.Label("Label", rNickname);
			UI.Add<UIInput>(rNickname, i => { i.label = rScript.m_rNickname; i.eventReceiver = rBattle; i.functionName = "OnSubmitNickname"; });

			GameObject rTabs = UI.Node("Tabs", rBattle), rModes = UI.Node("Modes", rBattle);
			// The tabs pass Tabs as their group object and the modes pass Modes, so each set forms
			// its own radio group, and OnSelect goes to that group object.
			UIBattleTab rColiseum = Tab("Coliseum", rTabs, BattleType.BT_COLISEUM);
			UIBattleTab rDestruction = Tab("Destruction", rTabs, BattleType.BT_DESTRUCTION);

			// Solo and FreeForAll belong to the Coliseum tab and Versus to Destruction; Solo also
			// gets a wave label and a Reset button that sends to its own object.
			UISoloListItem rSolo = Mode<UISoloListItem>("Solo", rModes, rColiseum, VersusType.VT_COLISEUM_1VSAI);
			rSolo.m_rWave = UI.Label("Wave", rSolo.gameObject);
			rSolo.m_rReset = UI.ImageButton("Reset", rSolo.gameObject, rSolo.gameObject, "OnReset", "Reset");
			Mode<UIBattleListItem>("FreeForAll", rModes, rColiseum, VersusType.VT_COLISEUM_FFA);
			// Versus starts labelled 1 vs 1, and its Prev and Next buttons send OnPrev and OnNext
			// to the item's own object.
			UIPvPListItem rPvP = Mode<UIPvPListItem>("Versus", rModes, rDestruction, VersusType.VT_DESTRUCTION_1VS1);
			rPvP.m_rVersus = UI.Label("Versus", rPvP.gameObject, "1 vs 1");
			UI.Button("Prev", rPvP.gameObject, rPvP.gameObject, "OnPrev", "<");
			UI.Button("Next", rPvP.gameObject, rPvP.gameObject, "OnNext", ">");

			UI.Button("Play", rBattle, rLobby, "GotoPlay", "Play");
			UI.Button("ShopButton", rBattle, rLobby, "GotoShop", "Shop");
			UI.Button("OptionButton", rBattle, rLobby, "GotoOption", "Option");
			UI.Button("RankButton", rBattle, rLobby, "GotoRank", "Rank");
			return rBattle;
		}

		static UIBattleTab Tab(string strName, GameObject rTabs, BattleType eType)
		{
			UICheckbox c = UI.Checkbox(strName, rTabs, rTabs, null, "OnSelect");
			// UIBattleTab sits on the same object as the checkbox and keeps the battle type that
			// the tab stands for.
			UIBattleTab t = c.gameObject.AddComponent<UIBattleTab>();
			t.m_eBattleType = eType;
			return t;
		}

		/// <summary>A mode entry: a radio checkbox that selects the mode and tells its tab it was picked.</summary>
		static T Mode<T>(string strName, GameObject rModes, UIBattleTab rTab, VersusType eType) where T : UIBattleListItem
		{
			UICheckbox c = UI.Checkbox(strName, rModes, rModes, null, "OnSelect");
			// This second message on the checkbox object sends OnSelectItem to the tab, alongside
			// the checkbox's own OnSelect to Modes.
			UIButtonMessage m = c.gameObject.AddComponent<UIButtonMessage>();
			m.target = rTab.gameObject;
			m.functionName = "OnSelectItem";
			T t = c.gameObject.AddComponent<T>();
			t.m_rBattleTab = rTab.gameObject;
			t.m_eVersusType = eType;
			return t;
		}

		static GameObject Shop(GameObject rRoot)
		{
			GameObject rShop = UI.Panel("Shop", rRoot, false);
			UIShop rScript = rShop.AddComponent<UIShop>();
			rScript.m_rGold = UI.Label("Gold", rShop);
			rScript.m_rSilver = UI.Label("Silver", rShop);
			string[] rStats = { "Power", "Armor", "Speed" };
			// The list alternates bar and label (PowerBar, Power, ArmorBar, Armor, SpeedBar,
			// Speed), so indices 0, 2 and 4 are the bars that get sliders below.
			rScript.m_rStatList = rStats.SelectMany(s => new[] { UI.Node(s + "Bar", rShop), UI.Label(s, rShop).gameObject }).ToArray();
			for (int i = 0; i < 6; i += 2) rScript.m_rStatList[i].AddComponent<UISlider>();

			// The preview is turned by a drag that starts on this collider, in the middle of the screen.
			GameObject rModel = UI.Node("Model", rShop);
			rModel.AddComponent<BoxCollider>().size = new Vector3(400, 400, 10);

			UIGrid rGrid;
			GameObject rRobots = UI.List("RobotList", rShop, out rGrid);
			UIScrollList rList = rScript.m_rRobotList = rRobots.AddComponent<UIScrollList>();
			foreach (int iRobot in new[] { 0, 1, 2 })
			{
				// Robot items 0-2 sit under the grid but send OnSelectItem to the list object, and
				// each keeps its robot table id and the UIScrollList it belongs to.
				GameObject rItem = UI.Button("Robot" + iRobot, rGrid.gameObject, rRobots, "OnSelectItem");
				UI.Add<UIRobotListItem>(rItem, r =>
				{
					r.m_iRobotTid = iRobot;
					r.m_rScrollList = rList;
					r.m_rBg = UI.Background(rItem);
					r.m_rIcon = UI.Sprite("Icon", rItem);
					r.m_rNickname = UI.Label("Nickname", rItem);
					r.m_rGold = UI.Label("Gold", rItem);
					r.m_rSilver = UI.Label("Silver", rItem);
					r.m_rBuy = UI.ImageButton("Buy", rItem, rItem, "OnBuyItem", "Buy");
				});
				// Only the first pass finds the field empty, so Robot0 becomes the default
				// selection.
				if (rList.m_rDefaultSelectedItem == null) rList.m_rDefaultSelectedItem = rItem;
			}

			GameObject rPaints = UI.List("PaintList", rShop, out rGrid);
			UIScrollList rPaintList = rPaints.AddComponent<UIScrollList>();
			// This builds nine paint items, Paint0_1 to Paint2_3: paint ids 1-3 for each of robots
			// 0-2, and paint id 0 gets no item.
			foreach (int iRobot in new[] { 0, 1, 2 })
				for (int iPaint = 1; iPaint < 4; ++iPaint)
				{
					GameObject rItem = UI.Button("Paint" + iRobot + "_" + iPaint, rGrid.gameObject, rPaints, "OnSelectItem");
					// iPaint is one variable for the whole for loop, so both ids are copied before
					// the lambda captures them.
					int iR = iRobot, iP = iPaint;
					UI.Add<UIPaintListItem>(rItem, p =>
					{
						p.m_iRobotTid = iR;
						p.m_iPaintTid = iP;
						p.m_rScrollList = rPaintList;
						p.m_rBg = UI.Background(rItem);
						p.m_rIcon = UI.Sprite("Icon", rItem);
						p.m_rNickname = UI.Label("Nickname", rItem);
						p.m_rPaint = UI.Sprite("Paint", rItem);
						p.m_rSilver = UI.Label("Silver", rItem);
						p.m_rBuy = UI.ImageButton("Buy", rItem, rItem, "OnBuyItem", "Buy");
					});
				}

			GameObject rReinforce = UI.List("ReinforceList", rShop, out rGrid);
			rReinforce.AddComponent<UIReinforce>();

			// Back and Spanners send their messages to the lobby root, not to the shop.
			UI.Button("Back", rShop, rRoot, "GotoBattle", "Back");
			UI.Button("SpannerButton", rShop, rRoot, "GotoSpanner", "Spanners");
			return rShop;
		}

		static GameObject Spanner(GameObject rRoot)
		{
			GameObject rSpanner = UI.Panel("Spanner", rRoot, false);
			UISpanner rScript = rSpanner.AddComponent<UISpanner>();
			rScript.m_rScrollBar = UI.ScrollBar(rSpanner);
			// Seven pairs of class and spanner id: class 0 gives items Gold0-Gold3 and class 1
			// gives Silver0-Silver2.
			int[][] rItems = { new[] { 0, 0 }, new[] { 0, 1 }, new[] { 0, 2 }, new[] { 0, 3 }, new[] { 1, 0 }, new[] { 1, 1 }, new[] { 1, 2 } };
			foreach (int[] r in rItems)
			{
				GameObject rItem = UI.Node((r[0] == 0 ? "Gold" : "Silver") + r[1], rSpanner);
				UI.Add<UISpannerListItem>(rItem, s =>
				{
					s.m_iClassTid = r[0];
					s.m_iSpannerTid = r[1];
					s.m_rQuantity = UI.Label("Quantity", rItem);
					s.m_rPrice = UI.Label("Price", rItem);
					s.m_rIcon = UI.Sprite("GoldIcon", rItem).gameObject;
					// The Buy button is not kept in a field; it sends OnBuyItem to its own item.
					UI.Button("Buy", rItem, rItem, "OnBuyItem", "Buy");
				});
			}
			UI.Button("Close", rSpanner, rSpanner, "OnClose", "Close");
			return rSpanner;
		}

		static GameObject Option(GameObject rRoot)
		{
			GameObject rOption = UI.Panel("Option", rRoot, false);
			UI.Add<UIOption>(rOption, o =>
			{
				// Unlike the tabs and modes, these checkboxes pass no group object, and they name
				// the Option panel as the receiver of their change messages.
				o.m_rBGM = UI.Checkbox("Music", rOption, null, rOption, "OnChangeBGM");
				o.m_rSFX = UI.Checkbox("Effects", rOption, null, rOption, "OnChangeSFX");
			});
			UI.Button("Close", rOption, rOption, "OnClose", "Close");
			return rOption;
		}

		static GameObject Rank(GameObject rRoot)
		{
			GameObject rRank = UI.Panel("Rank", rRoot, false);
			UIGrid rGrid;
			UI.Add<UIRank>(rRank, r =>
			{
				r.m_rRankList = UI.List("RankList", rRank, out rGrid);
				r.m_rScrollBar = UI.ScrollBar(rRank);
				// The popup's three entries name the ranking modes; choosing one sends
				// OnSelectionChange to the Rank panel, and Launcher's select command sets its
				// selection directly.
				r.m_rModeList = UI.Add<UIPopupList>(UI.Node("Mode", rRank), p =>
				{
					p.items.AddRange(new[] { "Coliseum (Solo)", "Coliseum (PvP)", "Destruction (PvP)" });
					p.eventReceiver = rRank;
					p.functionName = "OnSelectionChange";
				});
			});
			UI.Button("Close", rRank, rRank, "OnClose", "Close");
			return rRank;
		}

		static GameObject Room(GameObject rRoot)
		{
			GameObject rRoom = UI.Panel("Room", rRoot, false);
			rRoom.AddComponent<PhotonView>();
			UI.Add<UIRoom>(rRoom, r =>
			{
				r.m_rBack = UI.ImageButton("Back", rRoom, rRoom, "GotoBack", "Back");
				r.m_rCountdown = UI.Label("Countdown", rRoom);
				// The countdown label exists from the start but is hidden.
				r.m_rCountdown.gameObject.SetActive(false);
				// Six slots, Slot0 to Slot5, are added to m_rAllPeerSlotList in index order, each
				// with an icon, a nickname and a check sprite.
				for (int i = 0; i < 6; ++i)
				{
					GameObject rSlot = UI.Node("Slot" + i, rRoom);
					UI.Add<UIPeerSlot>(rSlot, s =>
					{
						s.m_rIcon = UI.Sprite("Icon", rSlot);
						s.m_rNickname = UI.Label("Nickname", rSlot);
						s.m_rCheck = UI.Sprite("Check", rSlot).gameObject;
					});
					r.m_rAllPeerSlotList.Add(rSlot);
				}
			});
			return rRoom;
		}
	}
}
