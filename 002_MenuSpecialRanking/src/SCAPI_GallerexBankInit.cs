/*
 * Initializes the payment SDK and then asks it for the product list, with progress kept in the
 * public Status field. Every callback path, including both error handlers, ends by setting Status
 * to COMPLTE and clearing sc.wwwAccessDummy. A caller polling Status therefore sees completion
 * whether or not initialization succeeded.
 */
using UnityEngine;
using LitJson;
using System.Collections.Generic;
using Gallerex.Coconut.Common;
using Gallerex.GALLANO;

public class SCAPI_GallerexBankInit : SCAPI_Base
{
	enum STATUS
	{
		ERROR = -1,
		NONE = 0,
		COMPLTE,
	}

	public int Status;

	// 商品情報
	public static List<Product> products = new List<Product>();

	/**
	 * 決済初期化API送信
	 */
	public override void Open ()
	{
		sc = SingletonMonoBehaviour<ServerClient>.Instance;
		Status = (int)STATUS.NONE;

		sc.wwwAccessDummy = true;
		int serviceId = sc.MPZ_GALLEREX_GAME_ID;
		string userId = sc.GALLEREX_USER_ID_PREFIX + SaveData.Data.USER_ID;
		Gallerex.GALLANO.ENV_TYPE type = sc.gallerexEnvType;
		RuntimePlatform platform = sc.sdkPlatform;
		// Settings must be initialized with the service id, the prefixed user id, the platform and
		// the environment before BankInit is called below.
		Settings.Initialize(serviceId, userId, platform, type);
		Settings.DebugPurchase = sc.sdkDebugMode;

		string deviceToken = string.Empty;

		GallerexBridge.Instance.BankInit(
			deviceToken,
			delegate() {
				// 成功時
				// 商品一覧を取得
				GallerexEventManager.getPurchaseProductSuccessEvent =
					delegate(List<Product> pList) {
						Status = (int)STATUS.COMPLTE;
						sc.wwwAccessDummy = false;
						return;
					};
				// Both product handlers are assigned before getProductDetail is called, so its
				// result has a handler to land in.
				GallerexEventManager.getPurchaseProductErrorEvent = 
					delegate(long errorCode) {
						Status = (int)STATUS.COMPLTE;
						sc.wwwAccessDummy = false;
						return;
					};
				GallerexBridge.Instance.getProductDetail();
				return;
			},
			delegate(long errorCode) {
				// 失敗時
				Status = (int)STATUS.COMPLTE;
				sc.wwwAccessDummy = false;
				return;
			}
		);
	}

	/**
	 * 決済初期化APIのレスポンス処理
	 */
	public override bool Done (string res)
	{
		return true;
	}
}
