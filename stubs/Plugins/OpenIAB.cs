// Stand-in for OnePF OpenIAB (billing): no store here, so nothing is bought and every purchase ends in the failure event; a test may set the next purchase.
using System;
using UnityEngine;

namespace OnePF
{
	public class Purchase
	{
		public string OrderId { get; set; }
		public string Token { get; set; }
		public string OriginalJson { get; set; }
	}

	public class OpenIABEventManager
	{
		public static event Action<Purchase> purchaseSucceededEvent;
		public static event Action<int, string> purchaseFailedEvent;

		internal static void Answer(Purchase purchase)
		{
			if (purchase != null) {
				purchaseSucceededEvent?.Invoke(purchase);
			} else {
				// IabHelper's generic error code
				purchaseFailedEvent?.Invoke(-1000, "billing not available");
			}
		}
	}

	public class OpenIAB
	{
		static GameObject eventManager;
		static Purchase testPurchase;

		public static GameObject EventManager {
			get {
				if (eventManager == null) eventManager = new GameObject("OpenIABEventManager");
				return eventManager;
			}
		}

		// For tests only: the next purchaseProduct succeeds with this purchase.
		public static void SetTestPurchase(Purchase purchase) { testPurchase = purchase; }

		public static void purchaseProduct(string sku, string developerPayload = "")
		{
			Purchase purchase = testPurchase;
			testPurchase = null;
			OpenIABEventManager.Answer(purchase);
		}
	}
}
