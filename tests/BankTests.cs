using System.Collections.Generic;
using Gallerex.GALLANO;
using OnePF;
using UnityEngine;
using Xunit;

public class BankTests
{
	/// <summary>
	/// Path prefix for this user's currency calls; it holds the app id 1 and user id that Start
	/// passes to Settings.Initialize.
	/// </summary>
	const string User = "currency/apps/1/appusers/app-user-1";

	/// <summary>
	/// Takes request paths and their JSON replies in alternating order, as each test below lists
	/// them.
	/// </summary>
	static Server.StandInServer Start(params string[] pathAndJson)
	{
		var server = StandIn.Start(pathAndJson);
		Settings.Initialize(1, "app-user-1", RuntimePlatform.IPhonePlayer, ENV_TYPE.SAND);
		return server;
	}

	[Fact]
	public void BalancesAndProductsComeFromTheCurrencyApi()
	{
		using (var server = Start(User, "{\"status\":\"ok\",\"currencies\":[{\"currency_id\":1,\"amount\":30},{\"currency_id\":3,\"amount\":70},{\"currency_id\":2,\"amount\":5}]}",
			"currency/apps/1/currency_products", "{\"status\":\"ok\",\"currency_products\":[{\"id\":1,\"product_id\":\"gem_1\",\"name\":\"a\",\"price\":120,\"amount\":5,\"free\":0,\"group_id\":3},{\"id\":2,\"product_id\":\"gem_2\",\"name\":\"b\",\"price\":480,\"amount\":25,\"free\":1,\"group_id\":0}]}",
			"currency/apps/1/currency_product_terms", "{\"status\":\"ok\",\"currency_product_terms\":[{\"id\":10,\"product_id\":\"first\",\"name\":\"c\",\"price\":120,\"amount\":10,\"free\":5,\"group_id\":3}]}",
			"currency/apps/1/currency_product_group", "{\"status\":\"ok\",\"currency_product_groups\":[{\"group_id\":3,\"type_code\":5,\"payment_count\":2,\"start_time\":0,\"end_time\":1893456000000}]}")) {
			Balance[] balances = null;
			List<Product> products = null;
			// These callbacks are static fields, so each test assigns its own before making the
			// calls.
			GallerexEventManager.getBalanceSuccessEvent = (b) => balances = b;
			GallerexEventManager.getPurchaseProductSuccessEvent = (p) => products = p;
			GallerexBridge.Instance.getBalances();
			GallerexBridge.Instance.getProductDetail();
			// Both requests are sent before waiting; the asserts below rely on both callbacks
			// having fired by the time WaitIdle returns.
			EngineLoop.WaitIdle();
			// Currency 1 gives the free balance, 30, and the charge adds the other two currencies,
			// 70 + 5 = 75.
			Assert.Equal(30, balances[0].free);
			Assert.Equal(75, balances[0].charge);
			// Two currency products plus one term product make 3.
			Assert.Equal(3, products.Count);
			ProductGroup group = Assert.Single(GallerexBridge.ProductGroupList);
			Assert.Equal(GROUP_TYPE.gem, group.TypeCode);
			// Group 3 gathers the product with id 1 and the term with id 10, both with group_id 3;
			// gem_2 has group_id 0 and so gets no group.
			Assert.Equal(new long[] { 1, 10 }, group.Products.ConvertAll((p) => p.Serial));
			Assert.Null(products[1].Group);
		}
	}

	[Fact]
	public void APurchaseWithoutTheStoreEndsUnpaidAndAPaidOneIsConfirmed()
	{
		using (var server = Start(User + "/currency_product_check", "{\"status\":\"ok\"}",
			User + "/transactions", "{\"status\":\"ok\",\"transaction_id\":\"tx-9\"}",
			User + "/transactions/tx-9", "{\"status\":\"ok\"}",
			"currency/apps/1/currency_products", "{\"status\":\"ok\",\"currency_products\":[{\"id\":4,\"product_id\":\"gem_4\",\"name\":\"d\",\"price\":240,\"amount\":12,\"free\":0,\"group_id\":0}]}",
			"currency/apps/1/currency_product_terms", "{\"status\":\"ok\",\"currency_product_terms\":[]}",
			"currency/apps/1/currency_product_group", "{\"status\":\"ok\",\"currency_product_groups\":[]}")) {
			GallerexBridge.Instance.getProductDetail();
			EngineLoop.WaitIdle();
			Product product = GallerexBridge.ProductList[0];
			long error = 0;
			string paid = null;
			GallerexEventManager.purchaseErrorEvent = (code) => error = code;
			GallerexEventManager.purchaseSuccessEvent = (transaction) => paid = transaction;

			// No test purchase is set yet, so the purchase fails: an error code, no success
			// callback, the status left at NONE and no monthly spend recorded.
			GallerexBridge.Instance.startPurchase(product);
			EngineLoop.WaitIdle();
			Assert.Equal(ErrorCode.PURCHASE_ERROR, error);
			Assert.Null(paid);
			Assert.Equal(TransactionStatus.NONE, DataStore.ReadStatus());
			Assert.Equal(0, Bank.ReadMonthlyPurchase());

			// With a test purchase set the flow completes: success with the server's transaction
			// id, the monthly spend raised by the price 240, the status back at NONE and the
			// confirm POST sent to the transaction's path.
			OpenIAB.SetTestPurchase(new Purchase { OrderId = "o-1", Token = "tk", OriginalJson = "{}" });
			GallerexBridge.Instance.startPurchase(product);
			EngineLoop.WaitIdle();
			Assert.Equal("tx-9", paid);
			Assert.Equal(240, Bank.ReadMonthlyPurchase());
			Assert.Equal(TransactionStatus.NONE, DataStore.ReadStatus());
			Assert.Contains("POST /currency/apps/1/appusers/app-user-1/transactions/tx-9", server.Requests);
		}
	}

	[Fact]
	public void AConfirmWithoutTheStoresReceiptIsRefused()
	{
		using (var server = Start(User + "/transactions", "{\"status\":\"ok\",\"transaction_id\":\"tx-9\"}")) {
			long error = 0;
			string paid = null;
			GallerexEventManager.purchaseErrorEvent = (code) => error = code;
			GallerexEventManager.purchaseSuccessEvent = (transaction) => paid = transaction;
			// A stored transaction id but no store receipt: the confirm POST is still sent, yet
			// the purchase ends with the receipt error and no success.
			DataStore.WriteTransaction("tx-9");
			// As a native plug-in's message would reach it.
			GallerexBridge.Instance.gameObject.SendMessage("ConfirmPurchase");
			EngineLoop.WaitIdle();
			Assert.Contains("POST /currency/apps/1/appusers/app-user-1/transactions/tx-9", server.Requests);
			Assert.Null(paid);
			Assert.Equal(ErrorCode.PURCHASE_NOT_RIGHT_RECEIPT_DATA, error);
		}
	}

	[Fact]
	public void ContinuePurchaseWithNothingPendingIsAFinalError()
	{
		using (var server = Start()) {
			long error = 0;
			GallerexEventManager.purchaseErrorEvent = (code) => error = code;
			// The error arrives without any wait, since the assert follows at once.
			Bank.ContinuePurchase();
			Assert.Equal(ErrorCode.PURCHASE_NOT_RESTART_DATA, error);
		}
	}

	[Fact]
	public void VersionCheckComparesTheMarketVersionWithTheApp()
	{
		using (var server = Start("app_version/apps/1", "{\"status\":\"ok\",\"release_version\":5,\"display_type\":2,\"market_url\":\"https://store.example/1\"}")) {
			int shown = -1;
			// Release version 5 against app version 4 gives the update display type and IsReleased
			// true; with app version 6 the display type is none and IsReleased is false.
			Settings.CurrentAppVersion = 4;
			Version.CheckUpdate((type) => shown = type, (code) => { });
			EngineLoop.WaitIdle();
			Assert.Equal(VersionUpdateDisplayTypeSet.UPDATE_DISPLAY_TYPE_UPDATE_RELEASE, shown);
			Assert.Equal("https://store.example/1", Version.GetMarketURL());
			Assert.True(Version.IsReleased());

			Settings.CurrentAppVersion = 6;
			Version.CheckUpdate((type) => shown = type, (code) => { });
			EngineLoop.WaitIdle();
			Assert.Equal(VersionUpdateDisplayTypeSet.UPDATE_DISPLAY_TYPE_NONE, shown);
			Assert.False(Version.IsReleased());
		}
	}
}
