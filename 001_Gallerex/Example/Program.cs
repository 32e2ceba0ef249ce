// Example: the caller's part of the publisher SDK against the server stand-in: sign in, id look-ups, purchase records.
using System;
using System.Collections.Generic;
using System.IO;
using Gallerex.GALLANO;
using UnityEngine;
using PlatformID = Gallerex.GALLANO.PlatformID;

static class Program
{
	static void Main()
	{
		using (var server = new Server.StandInServer(Path.Combine(AppContext.BaseDirectory, "data")).Start()) {
			// A new GUID in the folder name gives every run its own data path under the temp
			// folder.
			EngineLoop.DataPath = Path.Combine(Path.GetTempPath(), "gallerex-example-" + Guid.NewGuid().ToString("N"));
			EngineLoop.HostMap = new Dictionary<string, string> { { "sandbox.api.example:83", "127.0.0.1:" + server.Port } };
			// The AppID of 1 matters here, because GallerexBridge.BankInit reports SDK_INIT_ERROR
			// while AppID is still 0. Initialize also creates the event manager host that requests
			// run on.
			Settings.Initialize(1, "app-user-1", RuntimePlatform.IPhonePlayer, ENV_TYPE.SAND);

			// Sign-in runs twice: first with callbacks passed in, then again below with no
			// callbacks, after static handlers are set on GallerexEventManager.
			Auth.Authenticate(PlatformID.FACEBOOK, "fb-token", (result) => Console.WriteLine("Authenticate: " + result + ", session " + Auth.sessions.csid), (code) => Console.WriteLine("Authenticate failed: " + code));
			EngineLoop.WaitIdle();
			// The handler fields are assigned with =, so each one replaces whatever handler was
			// there before.
			GallerexEventManager.authAuthenticateSuccessEvent = (result) => Console.WriteLine("Authenticate (event): " + result + ", session " + Auth.sessions.csid);
			GallerexEventManager.authAuthenticateErrorEvent = (code) => Console.WriteLine("Authenticate (event) failed: " + code);
			Auth.Authenticate(PlatformID.FACEBOOK, "fb-token");
			EngineLoop.WaitIdle();

			List<string> facebookIds = new List<string> { "fb-100", "fb-200" };
			// The same printer serves as the direct callback and as the success event handler of
			// the second look-up.
			Action<List<FBUsers>> printFB = (users) => users.ForEach((user) => Console.WriteLine("  facebook " + user.fbappuid + " -> platform user " + user.pfuid));
			Console.WriteLine("FacebookIdToPlatformUserIds:");
			Auth.FacebookIdToPlatformUserIds("fbapp-1", facebookIds, printFB, (code) => Console.WriteLine("  failed: " + code));
			EngineLoop.WaitIdle();
			Console.WriteLine("getPfuidByFBid:");
			GallerexEventManager.getPfuidByFBidSuccessEvent = printFB;
			Auth.getPfuidByFBid("fbapp-1", facebookIds);
			EngineLoop.WaitIdle();

			List<string> platformIds = new List<string> { "pf-100", "pf-200" };
			// Indexing pfuids with key 1 (FACEBOOK) throws KeyNotFoundException for any user
			// without a Facebook entry.
			Action<List<PlatformUsers>> printApp = (users) => users.ForEach((user) => Console.WriteLine("  common user " + user.cuid + " -> app user " + user.appuid + " (facebook pfuid " + user.pfuids[(long)PlatformID.FACEBOOK] + ")"));
			Console.WriteLine("PlatformUidToAppUid:");
			Auth.PlatformUidToAppUid(PlatformID.FACEBOOK, platformIds, printApp, (code) => Console.WriteLine("  failed: " + code));
			EngineLoop.WaitIdle();
			Console.WriteLine("getAppuidByPfid:");
			GallerexEventManager.getAppuidByPfidSuccessEvent = printApp;
			Auth.getAppuidByPfid(PlatformID.FACEBOOK, platformIds);
			EngineLoop.WaitIdle();

			// These calls record a transaction the way startPurchase does: an id, product serial 3
			// and the PURCHASING status. ConfirmPurchase likewise adds each confirmed product's
			// price to the monthly purchase.
			DataStore.WriteTransaction("tx-1");
			DataStore.WritePurchaseProductID(3);
			DataStore.WriteStatus(TransactionStatus.PURCHASING);
			DataStore.AddMonthlyPurchase(120);
			DataStore.AddMonthlyPurchase(480);
			Console.WriteLine("DataStore: transaction " + DataStore.ReadTransaction() + ", status " + DataStore.ReadStatus() + ", product " + DataStore.ReadPurchaseProductID() + ", this month " + DataStore.readMonthlyPurchase());
		}
	}
}
