/*
 * Every request goes through ApiResponse.Request with a URL from UserURL, and every outcome
 * reaches the game only through GallerexEventManager's events. A purchase runs in stages:
 * startPurchase checks the product and opens a server transaction, which DataStore records as
 * PURCHASING; the store takes payment; OnStorePurchased saves the receipt; and ConfirmPurchase
 * sends it, clearing the status once the server accepts. Because this state lives in DataStore,
 * Bank.ContinuePurchase can call ConfirmPurchase again for a payment never confirmed. Instance
 * puts this component on the event manager's object.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Gallerex.GALLANO;
using Gallerex.Impl;
using OnePF;

// The SDK's way to the publisher's currency API and the store: balances, products and purchases, each answered by one event.
public class GallerexBridge : MonoBehaviour
{
	/// <summary>
	/// The list is replaced as a whole by getProductDetail. ConfirmPurchase reads prices from it,
	/// so a purchase confirmed before products are loaded adds 0.
	/// </summary>
	public static List<Product> ProductList = new List<Product>();
	public static List<ProductGroup> ProductGroupList = new List<ProductGroup>();
	private static GallerexBridge instance;

	public static GallerexBridge Instance {
		get {
			if (instance == null) {
				GameObject manager = GallerexEventManager.Create().gameObject;
				instance = manager.GetComponent<GallerexBridge>() ?? manager.AddComponent<GallerexBridge>();
			}
			return instance;
		}
	}

	/// <summary>
	/// Subscribing in Awake and unsubscribing in OnDestroy keeps store events from reaching a
	/// destroyed component.
	/// </summary>
	private void Awake()
	{
		OpenIABEventManager.purchaseSucceededEvent += OnStorePurchased;
		OpenIABEventManager.purchaseFailedEvent += OnStoreFailed;
	}

	private void OnDestroy()
	{
		OpenIABEventManager.purchaseSucceededEvent -= OnStorePurchased;
		OpenIABEventManager.purchaseFailedEvent -= OnStoreFailed;
	}

	private static string UserURL(string format, params object[] args)
	{
		// The first three placeholders are always the base URL, AppID and AppUID, so the caller's
		// arguments start at {3}. For example, UserURL(f, 5, 2, 1) fills {3}=5, {4}=2 and {5}=1.
		object[] all = new object[args.Length + 3];
		all[0] = ENV.getBaseURL();
		all[1] = Settings.AppID;
		all[2] = Settings.AppUID;
		args.CopyTo(all, 3);
		return String.Format(format, all);
	}

	public void BankInit(string key, Action ok, Action<long> error)
	{
		// AppID is 0 until Settings.Initialize sets it.
		if (Settings.AppID == 0) {
			error(ErrorCode.SDK_INIT_ERROR);
		} else {
			ok();
		}
	}

	public void getBalances()
	{
		ApiResponse.Request(UserURL(ENV.GET_CURRENCY), null, (data) => {
			// Currencies whose id is CURRENCY_FREE add to free and all others to charge. For
			// example, amounts of 100 free plus 50 and 30 of other ids give Balance(100, 80), and
			// an empty list gives Balance(0, 0).
			long free = 0, charge = 0;
			foreach (IDictionary currency in (IList)data["currencies"]) {
				if ((long)currency["currency_id"] == ENV.CURRENCY_FREE) {
					free += (long)currency["amount"];
				} else {
					charge += (long)currency["amount"];
				}
			}
			GallerexEventManager.getBalanceSuccessEvent?.Invoke(new Balance[] { new Balance(free, charge) });
		}, (code) => GallerexEventManager.getBalanceErrorEvent?.Invoke(code));
	}

	// Both lists are filled before the event fires: products and term products, each joined to its group.
	public void getProductDetail()
	{
		Action<long> failed = (code) => GallerexEventManager.getPurchaseProductErrorEvent?.Invoke(code);
		// The three requests run one after another: terms are asked for only after products
		// succeed, and groups only after terms. A failure at any step stops the chain and fires
		// the error event once.
		ApiResponse.Request(UserURL(ENV.GET_PRODUCT), null, (products) =>
		ApiResponse.Request(UserURL(ENV.GET_TERM_PRODUCT), null, (terms) =>
		ApiResponse.Request(UserURL(ENV.GET_PRODUCT_GROUPS), null, (groups) => {
			// The lists are rebuilt only after all three replies have arrived, so a failed fetch
			// leaves the previous lists as they were.
			ProductGroupList = new List<ProductGroup>();
			foreach (IDictionary group in (IList)groups["currency_product_groups"]) {
				ProductGroupList.Add(new ProductGroup(group));
			}
			ProductList = new List<Product>();
			foreach (IList list in new IList[] { (IList)products["currency_products"], (IList)terms["currency_product_terms"] }) {
				foreach (IDictionary item in list) {
					Product product = new Product(item);
					// A product whose group is missing keeps a null Group but still goes into
					// ProductList.
					product.Group = ProductGroupList.Find(x => x.GroupID == product.GroupID);
					if (product.Group != null) {
						product.Group.Products.Add(product);
					}
					ProductList.Add(product);
				}
			}
			GallerexEventManager.getPurchaseProductSuccessEvent?.Invoke(ProductList);
		}, failed), failed), failed);
	}

	// Check, open a transaction, then let the store take the payment; the store's answer goes on below.
	public void startPurchase(Product product)
	{
		Action<long> failed = (code) => GallerexEventManager.purchaseErrorEvent?.Invoke(code);
		// The check reply is not read; its success alone lets the purchase go on.
		ApiResponse.Request(UserURL(ENV.GET_CURRENCY_PRODUCT_CHECK, product.Serial, product.GroupID, Settings.marketType), null, (check) => {
			Dictionary<string, string> form = new Dictionary<string, string>();
			form["currency_product_id"] = "" + product.Serial;
			form["market_id"] = "" + Settings.marketType;
			ApiResponse.Request(UserURL(ENV.CREATE_TRANSACTION_URL), form, (transaction) => {
				// DataStore is written before the store opens, so an interrupted payment leaves
				// PURCHASING behind. The receipt is emptied so that ContinuePurchase does not
				// confirm until a new receipt arrives.
				DataStore.WriteTransaction((string)transaction["transaction_id"]);
				DataStore.WritePurchaseProductID((int)product.Serial);
				DataStore.WritePurchase("");
				DataStore.WriteStatus(TransactionStatus.PURCHASING);
				OpenIAB.purchaseProduct(product.ProductID, DataStore.ReadTransaction());
			}, failed);
		}, failed);
	}

	private void OnStorePurchased(Purchase purchase)
	{
		// Token, order id and receipt are saved first because ConfirmPurchase, and any later
		// retry, reads them back from DataStore.
		DataStore.WriteAndroidStoreToken(purchase.Token);
		DataStore.WriteAndroidStoreOrderID(purchase.OrderId);
		DataStore.WritePurchase(purchase.OriginalJson);
		ConfirmPurchase();
	}

	private void OnStoreFailed(int storeCode, string message)
	{
		// Every store failure ends the transaction. Only the translated user-cancel code goes to
		// the cancel event; all other codes go to the error event.
		DataStore.WriteStatus(TransactionStatus.NONE);
		long code = ErrorCode.ConvertCodeExToIn(storeCode);
		if (code == ErrorCode.PURCHASE_USER_CANCEL) {
			GallerexEventManager.purchaseCancelEvent?.Invoke(code);
		} else {
			GallerexEventManager.purchaseErrorEvent?.Invoke(code);
		}
	}

	// Hands the store's receipt to the server; until it answers ok the transaction stays PURCHASING.
	internal void ConfirmPurchase()
	{
		Dictionary<string, string> form = new Dictionary<string, string>();
		// The form is read from DataStore rather than from the Purchase object, so a resumed
		// confirm sends the data that was saved.
		form["receipt"] = DataStore.ReadPurchase();
		form["token"] = DataStore.ReadAndroidStoreToken();
		form["order_id"] = DataStore.ReadAndroidStoreOrderID();
		ApiResponse.Request(UserURL(ENV.PURCHASE_URL, DataStore.ReadTransaction()), form, (data) => {
			// The purchased product is found by the saved serial; if it is not in ProductList, 0
			// is added to the monthly total.
			Product product = ProductList.Find(x => x.Serial == DataStore.ReadPurchaseProductID());
			DataStore.AddMonthlyPurchase(product != null ? (int)product.Price : 0);
			// Status and receipt are cleared only on success; a failed confirm leaves PURCHASING
			// for ContinuePurchase.
			DataStore.WritePurchase("");
			DataStore.WriteStatus(TransactionStatus.NONE);
			GallerexEventManager.purchaseSuccessEvent?.Invoke(DataStore.ReadTransaction());
		}, (code) => GallerexEventManager.purchaseErrorEvent?.Invoke(code));
	}
}
