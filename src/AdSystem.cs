/*
 * Connects the Tapjoy offer wall to the game's gold value. Awake creates the plugin object as a
 * child and subscribes to its events, and Start connects and asks for the balance. Earned points
 * are spent straight back through Tapjoy. The spend-success handler then adds them to gold,
 * passing the total to the lobby shop when a lobby exists or saving it otherwise.
 */
using UnityEngine;
using System.Collections.Generic;

public class AdSystem : Singleton<AdSystem> {
	
	private int m_iEarnedPoints = 0;			// 획득한 포인트
	
	void Awake () {
		(new GameObject("TapjoyPlugin") {
			transform = {parent = transform}
		}).AddComponent<TapjoyPlugin>();

		
		// The handlers are subscribed in Awake, so they are in place before Start connects and
		// makes the first points request.
		TapjoyPlugin.tapPointsEarned += HandleTapPointsEarned;
		TapjoyPlugin.spendTapPointsSucceeded += HandleSpendTapPointsSucceeded;
		TapjoyPlugin.viewOpened += HandleViewOpened;
		TapjoyPlugin.viewClosed += HandleViewClosed;
	}
	
	// Use this for initialization
	void Start () {
		AndroidJNI.AttachCurrentThread ();	// 사운드 스레드 생성에 의해 발생하는 오류 방지
		Dictionary<string,object> options = new Dictionary<string, object> ();
		TapjoyPlugin.RequestTapjoyConnect ("YOUR_TAPJOY_APP_ID", "YOUR_TAPJOY_SECRET_KEY", options);
		GetTapPoints ();
	}

	// 광고를 활성화 한다
	public void ShowOffers () {
		TapjoyPlugin.ShowOffers ();
	}

	// 광고로 얻은 포인트를 가져온다
	public void GetTapPoints () {
		TapjoyPlugin.GetTapPoints ();
	}

	// 광고로 얻은 포인트를 보낸다
	public void SpendTapPoints (int iPoints) {
		TapjoyPlugin.SpendTapPoints (iPoints);
	}

	public void HandleTapPointsEarned (int iPoints) {
		if (iPoints <= 0) {
			return;
		}

		// Only a positive balance is kept; the spend-success handler later adds it to gold.
		m_iEarnedPoints = iPoints;
		SpendTapPoints (m_iEarnedPoints);	// 얻은 포인트만큼 포인트를 돌려준다
		TapjoyPlugin.ShowDefaultEarnedCurrencyAlert ();
	}

	public void HandleSpendTapPointsSucceeded (int iPoints) {
		// The field now holds the new gold total, not the points earned.
		m_iEarnedPoints += Singleton<GameData>.Ref.GetGVar ("GOLD").IVal;

		if (Singleton<PlayerData>.Ref.Lobby != null) {
			object[] rArgs = new object[2];
			rArgs [0] = m_iEarnedPoints;
			rArgs [1] = Singleton<GameData>.Ref.GetGVar ("SILVER").IVal;
			Singleton<PlayerData>.Ref.Lobby.m_rShop.SendMessage ("SetSpanner", rArgs, SendMessageOptions.DontRequireReceiver);
		}else {
			Singleton<GameData>.Ref.GetGVar ("GOLD").Val = m_iEarnedPoints.ToString ();
			Singleton<GameData>.Ref.Save ();
		}
	}

	/// <summary>
	/// Background music is muted while a Tapjoy view is open. Closing the view turns it back on and
	/// asks for points again.
	/// </summary>
	public void HandleViewOpened (TapjoyViewType viewType) {
		Singleton<SoundSystem>.Ref.ToggleBGM (false);
	}

	public void HandleViewClosed(TapjoyViewType viewType) {
		GetTapPoints ();
		Singleton<SoundSystem>.Ref.ToggleBGM (true);
	}
}
