/*
 * Create gives the SDK one host object for coroutines and requests. The static Action fields are
 * the game's handlers for each result, and the shown callers invoke them with ?., so an unset
 * handler is skipped.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Gallerex.GALLANO
{
	// Hosts the SDK's requests and carries its results to the game; Auth finds it by its full type name.
	public class GallerexEventManager : MonoBehaviour
	{
		public static Action<string> authAuthenticateSuccessEvent;
		public static Action<long> authAuthenticateErrorEvent;
		public static Action<List<FBUsers>> getPfuidByFBidSuccessEvent;
		public static Action<long> getPfuidByFBidErrorEvent;
		public static Action<List<PlatformUsers>> getAppuidByPfidSuccessEvent;
		public static Action<long> getAppuidByPfidErrorEvent;
		public static Action<Balance[]> getBalanceSuccessEvent;
		public static Action<long> getBalanceErrorEvent;
		public static Action<List<Product>> getPurchaseProductSuccessEvent;
		public static Action<long> getPurchaseProductErrorEvent;
		public static Action<string> purchaseSuccessEvent;
		public static Action<long> purchaseCancelEvent;
		public static Action<long> purchaseErrorEvent;

		/// <summary>
		/// The existing instance is looked up first, so Settings.Initialize, every
		/// ApiResponse.Request and GallerexBridge.Instance all share one object. A new object is
		/// named after the full type name and is kept across scene loads.
		/// </summary>
		internal static GallerexEventManager Create()
		{
			GallerexEventManager manager = (GallerexEventManager)FindObjectOfType(typeof(GallerexEventManager));
			if (manager == null) {
				GameObject go = new GameObject(typeof(GallerexEventManager).ToString());
				DontDestroyOnLoad(go);
				manager = go.AddComponent<GallerexEventManager>();
			}
			return manager;
		}
	}
}
