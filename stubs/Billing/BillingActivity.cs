// Stand-in for the game's Android billing activity (the player activity's Java side): init,
// showExitDialog says so, and requestProduct answers unpaid by sending FailedPurchase to the
// BillingSystem object, as the activity's UnitySendMessage would. Nothing here completes a purchase.
using System;

namespace UnityEngine
{
	public class BillingActivity : AndroidJavaObject
	{
		public override void Call(string strMethod, params object[] rArgs)
		{
			switch (strMethod)
			{
				case "init":
					break;
				case "showExitDialog":
					Engine.Print("billing: exit dialog shown");
					break;
				case "requestProduct":
					Engine.Print("billing: " + rArgs[0] + " not paid");
					UnitySendMessage("BillingSystem", "FailedPurchase", string.Empty);
					break;
			}
		}

		static void UnitySendMessage(string strObject, string strMethod, string strArg)
		{
			GameObject g = GameObject.Find(strObject);
			if (g != null) g.SendMessage(strMethod, strArg, SendMessageOptions.DontRequireReceiver);
		}
	}
}
