/*
 * Relays in-app purchases between the game and the current Android activity. Init fetches that
 * activity from UnityPlayer and calls its init; the other calls invoke its methods by name, so
 * Init must run first. A completed purchase adds the product's quantity to gold. With a lobby, it
 * updates the shop and shows a message; without one, it saves gold and silver.
 */
using UnityEngine;
using System.Collections.Generic;

public class BillingSystem : Singleton<BillingSystem> {

	AndroidJavaObject m_rAndroidObject;

	public override void Init () {
		AndroidJavaClass rUnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		m_rAndroidObject = rUnityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
		m_rAndroidObject.Call ("init");
	}

	// 종료 팝업창 보여주기
	public void ShowExitDialog () {
		m_rAndroidObject.Call ("showExitDialog");
	}

	// 구매 요청
	public void RequestProduct (string strProductId) {
		m_rAndroidObject.Call ("requestProduct", strProductId);
	}

	// 구매 완료
	public void CompletePurchase (string strProductId) {
		// An unknown product id adds nothing, because GetQuantity returns 0 for it.
		int iGOLD = Singleton<GameData>.Ref.GetGVar("GOLD").IVal + GetQuantity (strProductId);
		int iSILVER = Singleton<GameData>.Ref.GetGVar("SILVER").IVal;

		// With a lobby open, the new totals go to the shop through SetSpanner instead of being
		// saved here.
		if (Singleton<PlayerData>.Ref.Lobby != null) {
			object[] rArgs = new object[2];
			rArgs [0] = iGOLD;
			rArgs [1] = iSILVER;
			Singleton<PlayerData>.Ref.Lobby.m_rShop.SendMessage ("SetSpanner", rArgs, SendMessageOptions.DontRequireReceiver);
			Singleton<PlayerData>.Ref.Lobby.m_rMessageBar.SetActive (false);
			Singleton<PlayerData>.Ref.Lobby.MessageBox (Singleton<TableSystem>.Ref.MessageTable [19] [Singleton<GameData>.Ref.GetGVar("LOCALE").IVal].m_strMessage, null);
		}else {
			Singleton<GameData>.Ref.GetGVar("GOLD").Val = iGOLD.ToString ();
			Singleton<GameData>.Ref.GetGVar("SILVER").Val = iSILVER.ToString ();
			Singleton<GameData>.Ref.Save ();
		}
	}

	// 구매 실패
	public void FailedPurchase () {
		if (Singleton<PlayerData>.Ref.Lobby != null) {
			Singleton<PlayerData>.Ref.Lobby.m_rMessageBar.SetActive (false);
			Singleton<PlayerData>.Ref.Lobby.MessageBox (Singleton<TableSystem>.Ref.MessageTable [20] [Singleton<GameData>.Ref.GetGVar("LOCALE").IVal].m_strMessage, null);
		}
	}
	
	// 상품 수령
	public int GetQuantity (string strProductId) {
		// Only the first spanner table is searched, and the first record with a matching product
		// id wins.
		foreach (KeyValuePair<int, SpannerRecord> kvp in Singleton<TableSystem>.Ref.SpannerTable[0]) {
			if (kvp.Value.m_strProductId == strProductId) {
				return kvp.Value.m_iQuantity;
			}
		}

		return 0;
	}
}
