// Stand-in for the Tapjoy ad service: Connect; ShowOffers opens the offer view and the user closes it
// a frame later (viewOpened, viewClosed). No offer is ever completed, so nothing is earned.
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public enum TapjoyViewType { OFFERWALL, DAILY_REWARD, VIDEO }

public class TapjoyPlugin : MonoBehaviour
{
	public delegate void PointsHandler(int iPoints);
	public delegate void ViewHandler(TapjoyViewType eType);
	public static event PointsHandler tapPointsEarned, spendTapPointsSucceeded;
	public static event ViewHandler viewOpened, viewClosed;
	static TapjoyPlugin s_rInstance;
	static bool s_bConnected;

	void Awake() { s_rInstance = this; }

	internal static void Reset() { tapPointsEarned = spendTapPointsSucceeded = null; viewOpened = viewClosed = null; s_bConnected = false; }

	public static void RequestTapjoyConnect(string strAppId, string strSecretKey, Dictionary<string, object> rOptions) { s_bConnected = true; }
	public static void GetTapPoints() { }
	public static void SpendTapPoints(int iPoints) { }
	public static void ShowDefaultEarnedCurrencyAlert() { }

	public static void ShowOffers()
	{
		if (!s_bConnected || s_rInstance == null) return;
		Engine.Print("tapjoy: offer view opened");
		if (viewOpened != null) viewOpened(TapjoyViewType.OFFERWALL);
		s_rInstance.StartCoroutine(s_rInstance.Close());
	}

	IEnumerator Close()
	{
		yield return null;
		Engine.Print("tapjoy: offer view closed");
		if (viewClosed != null) viewClosed(TapjoyViewType.OFFERWALL);
	}
}
