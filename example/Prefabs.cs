// The prefabs and assets that the scripts load by path, built in code from the tables: lobby list
// items, robots, paint textures and sound clips (blank placeholders).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Example
{
	public static class Prefabs
	{
		public static void Register()
		{
			Resources.Registered["UI/Lobby/OwnRobotListItem"] = p => OwnRobotListItem();
			Resources.Registered["UI/Lobby/OwnPaintListItem"] = p => OwnPaintListItem();
			Resources.Registered["UI/Lobby/ReinforceListItem"] = p => ReinforceListItem();
			Resources.Registered["UI/Lobby/RankListItem"] = p => RankListItem();
			Resources.Registered["Objects/Robot/"] = RobotAsset;
			Resources.Registered["Sound/"] = p => new AudioClip { name = p, length = 1 };
			Resources.Registered["Objects/Fx/"] = p => Fx(Id(p));
			Resources.Registered["Objects/Item/"] = p => Item(Id(p));
			Resources.Registered["Objects/Ammo/"] = p => Ammo(Id(p));
			Resources.Registered["Objects/Misc/P00"] = p => Shadow();
			foreach (string s in new[] { "P01", "P02", "P03" }) Resources.Registered["Objects/Misc/" + s] = p => HealthBar(p);
			foreach (string s in new[] { "T00", "T01" }) Resources.Registered["Objects/Misc/" + s] = p => TeamTag(p);
			Resources.Registered["UI/Play/C00"] = p => CombatText();
			Resources.Registered["UI/Play/H00"] = p => BuildingHealthBar();
			Resources.Registered["UI/Play/ScoreListItem"] = p => ScoreListItem();
		}

		/// <summary>The table id in a prefab's name: F07 is 7, I12 is 12.</summary>
		static int Id(string strPath) { return int.Parse(strPath.Substring(strPath.LastIndexOf('/') + 2)); }

		/// <summary>A networked game object: GObject with its table id, PhotonView and a rigidbody.</summary>
		static GameObject Networked(string strName, int iTableId)
		{
			GameObject g = Engine.Prefab(strName);
			GObject o = g.AddComponent<GObject>();
			o.m_iTableId = iTableId;
			g.AddComponent<PhotonView>();
			g.AddComponent<Rigidbody>();
			g.AddComponent<MeshRenderer>();
			return g;
		}

		/// <summary>An effect: it expires by its FxTable life time; the power, armor and speed auras spin
		/// and the others scroll their texture.</summary>
		static GameObject Fx(int iId)
		{
			GameObject g = Engine.Prefab("F0" + iId);
			UI.Add<GObject>(g, o => { o.m_iTableId = iId; o.m_eType = GObjectType.GOT_FX; });
			g.AddComponent<MeshRenderer>();
			if (iId >= 4 && iId <= 6) g.AddComponent<SimpleRotate>();
			else g.AddComponent<ShiftUV>().m_rOffset = new Vector2(0, 1);
			return g;
		}

		/// <summary>An item, resting where it lies until thrown: swung ones carry a weapon trail and report
		/// their hits, fired ones have a SpawnPoint for their ammo.</summary>
		static GameObject Item(int iId)
		{
			GameObject g = Networked("I" + iId.ToString("00"), iId);
			Rigidbody r = g.GetComponent<Rigidbody>();
			r.isKinematic = true;
			r.useGravity = false;
			BoxCollider c = g.AddComponent<BoxCollider>();
			c.size = new Vector3(0.3f, 0.3f, 1f);
			c.isTrigger = true;
			CompItem.ItemType eType = Singleton<TableSystem>.Ref.ItemTable[iId].m_eType;
			if (eType == CompItem.ItemType.PHYSICAL) { g.AddComponent<Swoosh>(); g.AddComponent<TriggerSender>(); }
			if (eType == CompItem.ItemType.LAUNCH) UI.Node("SpawnPoint", g).transform.localPosition = new Vector3(0, 0, 0.6f);
			return g;
		}

		static GameObject Ammo(int iId)
		{
			GameObject g = Networked("A0" + iId, iId);
			g.GetComponent<Rigidbody>().useGravity = false;
			SphereCollider c = g.AddComponent<SphereCollider>();
			c.radius = 0.2f;
			c.isTrigger = true;
			g.AddComponent<TriggerSender>();
			return g;
		}

		static GameObject Shadow()
		{
			GameObject g = Engine.Prefab("P00");
			g.tag = "Shadow";
			g.AddComponent<MeshRenderer>();
			return g;
		}

		/// <summary>A robot's health bar, facing the camera; HealthVal is scaled to the health left.</summary>
		static GameObject HealthBar(string strPath)
		{
			GameObject g = Engine.Prefab(strPath.Substring(strPath.LastIndexOf('/') + 1));
			g.AddComponent<Billboard>();
			UI.Node("HealthVal", g).AddComponent<MeshRenderer>();
			return g;
		}

		static GameObject TeamTag(string strPath)
		{
			GameObject g = Engine.Prefab(strPath.Substring(strPath.LastIndexOf('/') + 1));
			g.AddComponent<Billboard>();
			g.AddComponent<MeshRenderer>();
			return g;
		}

		static GameObject CombatText()
		{
			GameObject g = Engine.Prefab("C00");
			g.layer = UI.Layer;
			g.AddComponent<WorldToScreen>();
			UI.Label("CombatText", g);
			return g;
		}

		static GameObject BuildingHealthBar()
		{
			GameObject g = Engine.Prefab("H00");
			g.layer = UI.Layer;
			g.AddComponent<WorldToScreen>();
			UI.Node("HealthVal", g).AddComponent<UISlider>();
			return g;
		}

		static GameObject ScoreListItem()
		{
			GameObject g = Engine.Prefab("ScoreListItem");
			g.layer = UI.Layer;
			g.AddComponent<UIDragPanelContents>();
			UI.Add<UIScoreListItem>(g, r =>
			{
				r.m_rBg = UI.Background(g);
				r.m_rCheck = UI.Sprite("Check", g).gameObject;
				r.m_rRank = UI.Label("Rank", g);
				r.m_rNickname = UI.Label("Nickname", g);
				r.m_rScore = UI.Label("Score", g);
				r.m_rSpanner = UI.Label("Spanner", g);
			});
			return g;
		}

		/// <summary>A list item: touching it sends OnSelectItem to the list that the script sets as its target.</summary>
		static GameObject ListItem(string strName)
		{
			GameObject g = Engine.Prefab(strName);
			g.layer = UI.Layer;
			g.AddComponent<BoxCollider>().size = new Vector3(100, 40, 1);
			g.AddComponent<UIDragPanelContents>();
			g.AddComponent<UIButtonMessage>().functionName = "OnSelectItem";
			return g;
		}

		static GameObject OwnRobotListItem()
		{
			GameObject g = ListItem("OwnRobotListItem");
			UI.Add<UIOwnRobotListItem>(g, r =>
			{
				r.m_rBg = UI.Background(g);
				r.m_rIcon = UI.Sprite("Icon", g);
				r.m_rNickname = UI.Label("Nickname", g);
				r.m_rReinforce = UI.Label("Reinforce", g);
			});
			return g;
		}

		static GameObject OwnPaintListItem()
		{
			GameObject g = ListItem("OwnPaintListItem");
			UI.Add<UIOwnPaintListItem>(g, r =>
			{
				r.m_rBg = UI.Background(g);
				r.m_rPaint = UI.Sprite("Paint", g);
			});
			return g;
		}

		static GameObject ReinforceListItem()
		{
			GameObject g = ListItem("ReinforceListItem");
			UI.Add<UIReinforceListItem>(g, r =>
			{
				r.m_rBg = UI.Background(g);
				r.m_rIcon = UI.Sprite("Icon", g);
				r.m_rNickname = UI.Label("Nickname", g);
				r.m_rReinforce = UI.Label("Reinforce", g);
				r.m_rSilver = UI.Label("Silver", g);
				r.m_rBuy = UI.ImageButton("Buy", g, g, "OnBuyItem", "Buy");
			});
			return g;
		}

		static GameObject RankListItem()
		{
			GameObject g = Engine.Prefab("RankListItem");
			g.layer = UI.Layer;
			g.AddComponent<UIDragPanelContents>();
			UI.Add<UIRankListItem>(g, r =>
			{
				r.m_rBg = UI.Background(g);
				r.m_rIcon = UI.Sprite("Icon", g);
				r.m_rRank = UI.Label("Rank", g);
				r.m_rNickname = UI.Label("Nickname", g);
				r.m_rScore = UI.Label("Score", g);
			});
			return g;
		}

		/// <summary>Objects/Robot/NAME: a robot prefab by its table name, or a paint texture by its paint name.</summary>
		static UnityEngine.Object RobotAsset(string strPath)
		{
			string strName = strPath.Substring(strPath.LastIndexOf('/') + 1);
			foreach (RobotRecord r in Singleton<TableSystem>.Ref.RobotTable.Values)
				if (r.m_strName == strName) return Robot(r);
			return new Texture { name = strName };
		}

		/// <summary>
		/// A robot: GObject with its table id, PhotonView, Rigidbody, body collider, an Animation clip for
		/// each of its AnimationTable rows (30 frames a second), limbs named by its RobotTable columns
		/// (trigger colliders), HealthBar, ATTACH_HAND_PARTS_01 and Waist. Its own type matters only where
		/// it is not Photon-instantiated (the shop's preview), which takes no game components.
		/// </summary>
		static GameObject Robot(RobotRecord r)
		{
			GameObject g = Engine.Prefab(r.m_strName);
			GObject o = g.AddComponent<GObject>();
			o.m_iTableId = r.m_iId;
			o.m_eType = GObjectType.GOT_CAMERA;
			g.AddComponent<PhotonView>();
			g.AddComponent<Rigidbody>();
			BoxCollider rBody = g.AddComponent<BoxCollider>();
			rBody.center = new Vector3(0, 1, 0);
			rBody.size = new Vector3(1, 2, 1);
			g.AddComponent<MeshRenderer>();
			Animation rAnimation = g.AddComponent<Animation>();
			foreach (KeyValuePair<string, AnimationRecord> p in Singleton<TableSystem>.Ref.AnimationTable[r.m_iId])
				rAnimation.AddClip(new AnimationClip { name = p.Key, length = Math.Max(1, p.Value.m_iEndFrame - p.Value.m_iStartFrame) / 30f }, p.Key);
			foreach (string strLimb in new[] { r.m_strRHand, r.m_strLHand, r.m_strRFoot, r.m_strLFoot, r.m_strHead, r.m_strMouth })
			{
				BoxCollider c = UI.Node(strLimb, g).AddComponent<BoxCollider>();
				c.size = new Vector3(0.6f, 0.6f, 0.6f);
				c.isTrigger = true;
				c.enabled = false;
				c.transform.localPosition = new Vector3(0, 1, 0.8f);
			}
			UI.Node("HealthBar", g).transform.localPosition = new Vector3(0, 2.5f, 0);
			UI.Node("ATTACH_HAND_PARTS_01", g).transform.localPosition = new Vector3(0.5f, 1, 0.5f);
			UI.Node("Waist", g).transform.localPosition = new Vector3(0, 1, 0);
			return g;
		}
	}
}
