#define GALLEREX_SDK

using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Gallerex.GALLANO;

public class MenuDCShopRoot : MonoBehaviour
{
	public enum DCSHOP_SEQ
	{
		ERROR = -3,
		REMOVE = -2,
		WAITE = -1,

		SERVER_CHECK = 0,
		SELECT = 1,
		BUYPOPUP = 10000,
		BUY = 10010,
		AGE_LIMIT = 10020,

		WEBVIEW = 10030,

		END = 99999,
	}

	private class ItemInfo
	{
		public int id;
		public string name = "";
		public long price;
		public long num;
		public UIViewDCItem view;
		public Product product;
	}

	public enum BUY_STATUS
	{
		ERROR = -1,
		NONE = 0,
		COMPLTE,
		CANCEL,
		RETRY,
        
	}

	public enum ERROR_ID
	{
		NONE = 0,
		NO_POINT,
		NETWORK_ERROR,
		LIMIT_OVER,
	}


	public enum AGE_LIMIT_ID
	{
		NONE = -1,
		UNDER,
		OVER,
	}

	public enum WEB_ID
	{
		FUND_SETTLEMENT = 0,        //資金決済法に基づく表示
		TRADE_LAW       = 1,        //特定商取引法に基づく表示
	}


	[HideInInspector][SerializeField] public
		callbackDCShop callBack;
	[HideInInspector][SerializeField] public
		int callBackParam;
    [HideInInspector][SerializeField] public
        delegate void callbackDCShop(int idx, int param);

    public const int LimitAmount = 10000;

    [SerializeField] private UIViewDCItem viewDCItem;

    private int Seq;
	private int BackSeq;
	private int SubSeq;

	private float grid_sx;
	private float grid_sy;
	private float grid_dy = -120;

    private int WaitCount;

	private GameObject itemObject;
	private GameObject baseObject;
	private GameObject popupObject;
	private GameObject webObject;
	private int itemIndex;
	private bool bBuy;
	private int old_num = 0;

	private int ErrorID;
	private int buyStatus;
    const int c_RetryCountMax = 3;
    int RetryCount = c_RetryCountMax;
    float oiabActivityTimeout = -1f;

	private int WebID;

    private bool bBusy;

	private List<ItemInfo> items = new List<ItemInfo>();
	private List<int> itemsID = new List<int>();
    public Product purchasedProduct = null;

    private int ageLimit = -1;
    private UITable table;

    private Balance myBalance;

    private List<Product> products = null;

    private bool bDelegateRegist = false;

    private MessageData messageData = null;
    /// <summary>
    /// 起動時処理
    /// </summary>
    void Awake()
	{
        itemObject = Resources.Load("dc_shop_list") as GameObject;

        messageData = SingletonMonoBehaviour<MessageData>.Instance;

        Seq = (int)DCSHOP_SEQ.SERVER_CHECK;
		SubSeq = 0;
		WaitCount = 0;

		ErrorID = (int)ERROR_ID.NONE;

        ageLimit = (int)AGE_LIMIT_ID.OVER;

        items.Clear();
        itemsID.Clear();
		itemIndex = 0;
    }
    void registDelegete(bool bRegist)
    {
        if (bRegist)
        {
            if (!bDelegateRegist)
            {
                GallerexEventManager.purchaseSuccessEvent += onComplete;
                GallerexEventManager.purchaseCancelEvent += onCancel;
                GallerexEventManager.purchaseErrorEvent += onError;
                bDelegateRegist = true;
            }
        }
        else
        {
            if (bDelegateRegist)
            {
                GallerexEventManager.purchaseSuccessEvent -= onComplete;
                GallerexEventManager.purchaseCancelEvent -= onCancel;
                GallerexEventManager.purchaseErrorEvent -= onError;
                bDelegateRegist = false;
            }
        }
    }
	void Start(){
		//sdk init
		ServerClient sc = SingletonMonoBehaviour<ServerClient>.Instance;
		int gameId = sc.MPZ_GALLEREX_GAME_ID;
		string clientId = sc.GALLEREX_USER_ID_PREFIX + SaveData.Data.USER_ID;
		ENV_TYPE envType = sc.gallerexEnvType;
        RuntimePlatform platform = sc.sdkPlatform;
		Settings.Initialize(gameId, clientId, platform, envType);
    	Settings.DebugPurchase = sc.sdkDebugMode;
		Seq = (int)DCSHOP_SEQ.SERVER_CHECK;
    }

    private void OnDestroy()
    {
        registDelegete(false);

    }
    private void onComplete(string args)
    {

        ServerClient sc = SingletonMonoBehaviour<ServerClient>.Instance;

        var i = items[itemIndex];

		if( SCAPI_Analystycs.enable ){
			//metaps用
	        MetapsAnalyticsScript.TrackPurchase(i.product.ProductID, (double)i.product.Price, "JPY");
			//tapjoy用
	        #if GALLEREX_SDK
			TapjoyUnity.Tapjoy.TrackPurchase(i.product.ProductID, "JPY", (double)i.product.Price );
			#endif
		}
        // purchased. update local balance
        // ここで残高の更新
        int TransactionNum = 1;

        GallerexEventManager.getBalanceSuccessEvent = delegate (Balance[] balances)
        {
            int index = 0;

            myBalance = balances[index];

            // セーブデータへ反映（無料通貨と有償通貨）
            SaveData.Data.GiftPoint = (int)myBalance.free;
            SaveData.Data.BuyPoint = (int)myBalance.charge;

            buyStatus = (int)BUY_STATUS.COMPLTE;
        };

        GallerexEventManager.getBalanceErrorEvent = delegate (long e)
        {
            // error
            Seq = -3;
        };
        GallerexBridge.Instance.getBalances();


        //購入履歴の更新
        {
            string param = string.Format(
                        "{0}/{1}/{2}",
                        purchasedProduct.GroupID,
                        purchasedProduct.Serial,
                        DataStore.ReadTransaction()
                );
            sc.Request(ServerClient.SEQ.CURRENCY_HISTORY_UPDATE , param );
        }
        //各アイテムの付与情報の反映
        SCAPI_CurrencyHistoryCheck.LocalUpdate((int)purchasedProduct.GroupID, (int)purchasedProduct.Serial);

		UpdateItem();

		return;
    }
    private void onCancel(long e)
    {
        buyStatus = (int)BUY_STATUS.CANCEL;
    }
    private void onError(long e)
    {
		if( e == ErrorCode.NETWORK_ERROR ){
			if( --RetryCount <= 0 ){
				buyStatus = (int)BUY_STATUS.ERROR;
			}
			else{
				var status = DataStore.ReadStatus();
				if (status != TransactionStatus.PURCHASING)
				{
					buyStatus = (int)BUY_STATUS.ERROR;
                }
                else
                {
                    Bank.ContinuePurchase();
                    buyStatus = (int)BUY_STATUS.RETRY;
                }
            }

        }else{
			buyStatus = (int)BUY_STATUS.ERROR;
        }
    }

    void Update()
	{
        //-1(DCSHOP_SEQ.WAIT), 99999(DCSHOP_SEQ.END) 以外はビジー
        if (Seq != (int)DCSHOP_SEQ.WAITE && Seq != (int)DCSHOP_SEQ.END)
        {
            bBusy = true;
        }

        switch (Seq)
		{
		case (int)DCSHOP_SEQ.WAITE:		//処理待ち
			if((WaitCount--) < 0)
			{
				Seq = BackSeq;
				WaitCount = 0;
			}
			break;
		case (int)DCSHOP_SEQ.SERVER_CHECK:		//サーバーステータス
			UpdateServerCheck();
			break;
		case (int)DCSHOP_SEQ.SELECT:			//商品選択
			UpdateDCShopSelect();
			break;
		case (int)DCSHOP_SEQ.BUYPOPUP:			//購入確認
			UpdateBuyPopup();
			break;
		case (int)DCSHOP_SEQ.BUY:			//購入完了
			UpdateBuy();
			break;
		case (int)DCSHOP_SEQ.ERROR:			//エラー
			UpdateErrorPopup();
			break;

		case (int)DCSHOP_SEQ.AGE_LIMIT:			//年齢確認
			UpdateAgeLimitPopup();
			break;

		case (int)DCSHOP_SEQ.WEBVIEW:			//WebView
			UpdateWebView();
			break;
		}
	}
    void InitServerCheck()
    {
        GameObject parent = gameObject;
        GameObject baseObj = Resources.Load("dc_shop_select") as GameObject;
        GameObject itemObj = parent.AddChild(baseObj);

        itemObj.SetLayer(parent.layer);

        ActiveConnect(true);

        ButtonObject btn = itemObj.transform.Find("title/btn_back").GetComponent<ButtonObject>();
        if (btn != null) {
            btn.callBackParam = 1;
            btn.callBack = selectCallback;
            btn.enableBack();
        }

        btn = itemObj.transform.Find("list_bg/buttons/btn_a").GetComponent<ButtonObject>();
        if (btn != null) {
            btn.callBackParam = 2;
            btn.callBack = selectCallback;
        }

        btn = itemObj.transform.Find("list_bg/buttons/btn_b").GetComponent<ButtonObject>();
        if (btn != null)
        {
            btn.callBackParam = 3;
            btn.callBack = selectCallback;
        }

        int point = SaveData.Data.GiftPoint + SaveData.Data.BuyPoint;
        itemObj.LabelText("title/friend_value/txt/friend_value", point.ToString());

        baseObject = itemObj;

        itemObj.SetBool(null, "switch", true);

        buyStatus = (int)BUY_STATUS.NONE;
        //
        String controlID = String.Empty;
			GallerexBridge.Instance.BankInit(controlID, () => {
            // get server balance
            GallerexEventManager.getBalanceSuccessEvent = delegate (Balance[] balance)
            {
                int i = 0;

                myBalance = balance[i];

                // セーブデータへ反映（無料通貨と有償通貨）
                SaveData.Data.GiftPoint = (int)myBalance.free;
                SaveData.Data.BuyPoint = (int)myBalance.charge;

                // get products list
                GallerexEventManager.getPurchaseProductSuccessEvent = delegate (List<Product> prodList)
                {
					buyStatus = (int)BUY_STATUS.COMPLTE;

					// 一旦配列クリア
					products = new List<Product>();
					
					// 追加開始
					// ソートはgroupID降順、group無しは末尾に追加
					foreach (ProductGroup pg in GallerexBridge.ProductGroupList.OrderByDescending(x => x.GroupID))
					{
						products.AddRange(pg.Products);
					}

					//所属グループが無い製品を追加

					products.AddRange(GallerexBridge.ProductList.Where(x => x.Group == null));


					//併せてLocalバランス情報を更新
					SCAPI_CurrencyHistoryCheck.CheckAvailableSaleProduct();
                };

                GallerexEventManager.getPurchaseProductErrorEvent = delegate (long errorCode)
                {
                    Seq = -3;

                    ActiveConnect(false);
                };

                // fetch the product list
                GallerexBridge.Instance.getProductDetail();
            };

            // error
            GallerexEventManager.getBalanceErrorEvent = delegate (long errorCode)
            {
                Seq = (int)DCSHOP_SEQ.ERROR;

                ActiveConnect(false);
            };

            // get user balance
            GallerexBridge.Instance.getBalances();
        }, (errorCode) =>
        {
            Seq = (int)DCSHOP_SEQ.ERROR;

            ActiveConnect(false);

		})
		;
        SetWait(Seq, 30);

        SubSeq++;
    }
    void WaitServerCheck()
    {
        if (buyStatus == (int)BUY_STATUS.NONE)
        {
            return;
        }

        if (buyStatus == (int)BUY_STATUS.COMPLTE)
        {
            Seq = (int)DCSHOP_SEQ.SELECT;
            SubSeq = 0;
        }
        else if(buyStatus == (int)BUY_STATUS.CANCEL)
        {
            ChangeScreen("back_to_dcshop_select");
        }
        else if(buyStatus == (int)BUY_STATUS.ERROR)
        {
            ErrorID = (int)ERROR_ID.NETWORK_ERROR;
            ChangeScreen("error");
        }

        ActiveConnect(false);
    }
    void UpdateServerCheck()
    {
        switch (SubSeq)
        {
        case 0:
            //GOOGLE PLAY連携
            SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.GALLEREX_BANK_CHECK);
            SubSeq++;
            break;
        case 1:
            //GOOGLE PLAY連携待ち

            //なんか通信に失敗しているので、ハンドラを先にこちらで仕掛けておく
            if (!SingletonMonoBehaviour<ServerClient>.Instance.IsBusy())
            {
                registDelegete(true);
                SubSeq++;
            }
            break;
        case 2:
            InitServerCheck();
            break;
        case 3:
            WaitServerCheck();
            break;
        }
    }

    void InitDCShopSelect()
	{
		GameObject baseObj = baseObject; 
		GameObject tableObj = baseObj.transform.Find("list_bg/scroll_offset/scrollview/Table").gameObject;
        table = tableObj.GetComponent<UITable>();

		setBaseItemList(table, 11);

		//gui base view
		updateDCTitleInfo();

		SetWait( Seq, 30 );

		SubSeq ++;
	}

	void updateDCTitleInfo()
	{
        int point = SaveData.Data.GiftPoint + SaveData.Data.BuyPoint;

        baseObject.LabelText("title/friend_value/txt/friend_value", point.ToString());

        old_num = point;
	}

	void setBaseItemList(UITable parent, int offsetIndex)
	{
		ItemInfo item = null;
        int itemIndex = 0;
        //要素が空なら次いかない
        if (products == null)
        {
            return;
        }

        List<Product> sortedProduct = new List<Product>();

        // bestof,omakase
        sortedProduct.AddRange(
                products.Where(x => x.Group.TypeCode == GROUP_TYPE.spesial)
        );

        // other group
        sortedProduct.AddRange(

                        products
                        .Where(x => x.Group.TypeCode == GROUP_TYPE.evolution)
                        .OrderBy(x => x.Price)
        );

        // gem group
        sortedProduct.AddRange(

                        products
                        .Where(x => x.Group.TypeCode == GROUP_TYPE.gem)
                        .OrderBy(x => x.Price)
        );

        foreach (var product in sortedProduct)
        {
            item = new ItemInfo();

            item.id = itemIndex;
            item.price = product.Price;
            item.num = product.Amount + product.Free;
            item.name = "梦碎片";
            item.product = product;

            item.view = createItem(parent.gameObject, item);

            items.Add(item);

            itemIndex++;
        }

        UpdateItem();
    }

    private UIViewDCItem createItem(GameObject parent, ItemInfo info)
    {
        GameObject obj = parent.AddChild(viewDCItem.gameObject);

        var item = obj.GetComponent<UIViewDCItem>();

        item.SetupItem(info.product);
        item.onClickPurchase.RemoveAllListeners();
        item.onClickPurchase.AddDynamicListener(OnClick_Purchase);

        return item;
    }


	private void UpdateItem()
	{
        foreach (var info in items)
        {
            info.view.UpdateItem(ageLimit == (int)AGE_LIMIT_ID.UNDER ? LimitAmount : -1);
        }

        if (table)
        {
            table.repositionNow = true;
        }
	}

	void UpdateDCShopSelect()
	{
		switch(SubSeq){
		case 0:
			if(base.gameObject.GetBool(null, "switch"))
			{
				InitDCShopSelect();
			}
			break;
		case 1:

            if (ageLimit == (int)AGE_LIMIT_ID.NONE)
            {
                ChangeScreen("age_limit");
                break;
            }
            bBusy = false;

			if(!base.gameObject.GetBool(null, "switch"))
			{
				baseObject.SetBool(null, "switch", false);
				SetWait( Seq, 20 );
				SubSeq = 3;
			}
			break;
		case 2:
			baseObject.SetBool(null, "switch", false);
			SetWait( Seq, 10 );
			SubSeq ++;
			break;
		case 3:
			if(baseObject != null)
			{
				Destroy(baseObject);
				baseObject=null;
			}
			ChangeScreen("back_to_shop_select");
			break;
		}
	}

	void InitBuyPopup()
	{
		ItemInfo item = items[itemIndex];

		GameObject parent = gameObject;
		GameObject baseObj = Resources.Load("menu/menu_common/common_popup_2btn") as GameObject;
		GameObject itemObj = parent.AddChild(baseObj);
		itemObj.SetLayer(baseObj.layer);

		String buy_title = messageData.Get("menu", "dc_buy");
		String buy_info  = string.Format(messageData.Get("menu", "dc_buy_info"), item.name, item.num);

		itemObj.LabelText("pos/title_txt", buy_title);
		itemObj.LabelText("pos/txt", buy_info);

		//no
		ButtonObject btn = itemObj.transform.Find("pos/btn_no").GetComponent<ButtonObject>();
		if(btn != null)
		{
			btn.callBackParam = LimitAmount;
			btn.callBack = selectCallback;
			btn.enableBack();
		}

		//yes
		btn = itemObj.transform.Find("pos/btn_yes").GetComponent<ButtonObject>();
		if( btn != null )
		{
			btn.callBackParam = 10001;
			btn.callBack = selectCallback;
		}

		popupObject = itemObj;
		popupObject.SetBool(null, "switch", true);

		SubSeq ++;
	}

	bool isBuyPoint(long price)
	{
		return true;
	}

	void ChackBuyNextScene()
	{
		Destroy(popupObject);
		popupObject = null;

		if(bBuy)
		{
			ItemInfo item = items[itemIndex];
			if(isBuyPoint(item.product.Price))
			{
				ChangeScreen("buy");
			}else{
				//エラーダイアログ
				ErrorID = (int)ERROR_ID.NO_POINT;
				ChangeScreen("error");
			}
		}
		else
		{
			ChangeScreen("back_to_dcshop_select");
		}
	}

	void UpdateBuyPopup()
	{
		switch(SubSeq){
		case 0:
			InitBuyPopup();
			break;
		case 1:
			break;
		case 2:
			popupObject.SetBool(null, "switch", false);
			SetWait( Seq, 20 );
			SubSeq ++;
			break;
		case 3:
			ChackBuyNextScene();
			break;
		}
	}


	void InitBuy()
	{
		ItemInfo item = items[itemIndex];

		//finish
		GameObject parent = gameObject;
		GameObject baseObj = Resources.Load("shop_popup_06") as GameObject;
		GameObject itemObj = parent.AddChild(baseObj);
		itemObj.SetLayer(baseObj.layer);

		String buy_info  = string.Format(messageData.Get("menu", "dc_buy_end"), item.name, item.num);

		itemObj.LabelText("pos/explain/txt_01_value", buy_info);

		itemObj.LabelText("pos/explain/txt_03_value",old_num.ToString());

		int point = SaveData.Data.BuyPoint + SaveData.Data.GiftPoint;
		itemObj.LabelText("pos/explain/txt_04_value",point.ToString());

		//ok
		ButtonObject btn = itemObj.transform.Find("pos/btn_ok").GetComponent<ButtonObject>();
		if(btn != null)
		{
			btn.callBackParam = 10010;
			btn.callBack = selectCallback;
			btn.enableBack();
		}

		popupObject = itemObj;
		updateDCTitleInfo();
		UpdateItem();

		popupObject.SetBool(null, "switch", true);

		SubSeq ++;
	}

	void UpdateServerClient()
	{
		ItemInfo item = items[itemIndex];

        buyStatus = (int)BUY_STATUS.NONE;
        GallerexBridge.Instance.startPurchase(item.product);
        this.purchasedProduct = item.product;
        RetryCount = c_RetryCountMax;
        oiabActivityTimeout = -1f;
        ActiveConnect(true);
		SubSeq++;
	}

	void WaitServerClient()
	{
		if( 0f < oiabActivityTimeout ){
			oiabActivityTimeout -= Time.deltaTime;
			if( oiabActivityTimeout < 0f ){
				buyStatus = (int)BUY_STATUS.CANCEL;
			}
		}

		if( buyStatus == (int)BUY_STATUS.NONE){
			return;
		}
		if( buyStatus == (int)BUY_STATUS.RETRY ){
			return;
		}

		if( buyStatus == (int)BUY_STATUS.COMPLTE)
		{
			//データ保存
			SaveData.Save();

            SubSeq ++;
        }
		else if (buyStatus == (int)BUY_STATUS.CANCEL)
		{
			//キャンセル
			ChangeScreen("back_to_dcshop_select");
		}
		else if( buyStatus == (int)BUY_STATUS.ERROR)
		{
			//エラー
			ErrorID = (int)ERROR_ID.NETWORK_ERROR;
			ChangeScreen("error");
		}

		ActiveConnect(false);
	}
	void OnApplicationFocus(bool isFocus)
	{
		oiabActivityTimeout = 5f;
	}

	void UpdateBuy()
	{
	  switch(SubSeq){
		case 0:
			//ここでデーター保存と共にサーバー経由で購入札をだしている
			UpdateServerClient();
			break;
		case 1:
			//ここでプラットフォームアプリから通貨の更新がある
			WaitServerClient();
			break;
		case 2:
			InitBuy();
			break;
		case 3:
			break;
		case 4:
			popupObject.SetBool(null, "switch", false);
			SetWait( Seq, 20 );
			SubSeq ++;
			break;
		case 5:
			Destroy(popupObject);
			popupObject = null;
			ChangeScreen("back_to_dcshop_select");
			break;
		}
	}

	void InitAgeLimitPopup()
	{
		GameObject parent = gameObject;
		GameObject baseObj = Resources.Load("age_check_popup") as GameObject;
		GameObject itemObj = parent.AddChild(baseObj);
		itemObj.SetLayer(baseObj.layer);

		ButtonObject btn = itemObj.transform.Find("pos/btn_under").GetComponent<ButtonObject>();
		if(btn != null)
		{
			btn.callBackParam = 10020;
			btn.callBack = selectCallback;
			btn.enableBack();
		}

		btn = itemObj.transform.Find("pos/btn_over").GetComponent<ButtonObject>();
		if(btn != null)
		{
			btn.callBackParam = 10021;
			btn.callBack = selectCallback;
		}

		popupObject = itemObj;
		popupObject.SetBool(null, "switch", true);

		SubSeq ++;
	}

	void UpdateAgeLimitPopup()
	{
		switch(SubSeq){
		case 0:
			InitAgeLimitPopup();
			break;
		case 1:
			break;
		case 2:
			popupObject.SetBool(null, "switch", false);
			SetWait( Seq, 20 );
			SubSeq ++;
			break;
		case 3:
			Destroy(popupObject);
			popupObject = null;
            UpdateItem();
			ChangeScreen("back_to_dcshop_select");
			break;
		}
	}

	void InitErrorPopup()
	{

		GameObject parent = gameObject;
		GameObject baseObj = Resources.Load("menu/menu_common/common_popup_1btn") as GameObject;
		GameObject itemObj = parent.AddChild(baseObj);

		itemObj.SetLayer(baseObj.layer);
		setErrorInfo(itemObj);

		ButtonObject btn = itemObj.transform.Find("pos/btn_ok").GetComponent<ButtonObject>();
		if(btn != null)
		{
			btn.callBackParam = -3;
			btn.callBack = selectCallback;
		}

		popupObject = itemObj;
		popupObject.SetBool(null, "switch", true);

		SubSeq ++;
	}
	void setErrorInfo(GameObject parent)
	{
		switch(ErrorID){
		case 1:
            parent.LabelText("pos/title_txt", messageData.Get("menu", "dc_error_point"));
            parent.LabelText("pos/txt", messageData.Get("menu", "dc_error_point"));
			break;
		case 2:
            parent.LabelText("pos/title_txt", messageData.Get("menu", "dc_error_net"));
            parent.LabelText("pos/txt", messageData.Get("menu", "dc_error_net_info"));
			break;
		case 3:
            parent.LabelText("pos/title_txt", messageData.Get("menu", "dc_error_over"));
            parent.LabelText("pos/txt", messageData.Get("menu", "dc_error_over_info"));
			break;
		}
	}

	void UpdateErrorPopup()
	{
		switch(SubSeq){
		case 0:
			InitErrorPopup();
			break;
		case 1:
			break;
		case 2:
			popupObject.SetBool(null, "switch", false);
			SetWait( Seq, 20 );
			SubSeq ++;
			break;
		case 3:
			Destroy(popupObject);
			popupObject = null;
			ChangeScreen("back_to_dcshop_select");
			break;
		}
	}

	void InitWebView()
	{
		GameObject baseObj = Resources.Load("menu/menu_common/webview") as GameObject;
		GameObject itemObj = baseObject.AddChild(baseObj);
		itemObj.SetLayer(baseObj.layer);

		ButtonObject btn = itemObj.transform.Find("pos/btn_close").GetComponent<ButtonObject>();
		if(btn != null)
		{
			btn.callBackParam = 10030;
			btn.callBack = selectCallback;
			btn.enableBack();			
		}

		var webViewController = itemObj.GetComponentInChildren<WebViewController>();
		if(webViewController != null){
			if (WebID == 0) {
				//資金決済法に基づく表示
				webViewController.LoadUrl (SCAPI_Config.Data.GAME_CONFIG.webview_url_settlement_law);
			}else{
				//特定商取引法に基づく表示
				webViewController.LoadUrl (SCAPI_Config.Data.GAME_CONFIG.webview_url_commercial_law);
			}
		}

		itemObj.SetBool(null, "switch", true);

		webObject = itemObj;

		SubSeq ++;
	}

	void UpdateWebView()
	{
		switch(SubSeq){
		case 0:
			InitWebView();
			break;
		case 1:
			break;
		case 2:
			var webViewController = webObject.GetComponentInChildren<WebViewController>();
			if(webViewController != null){
				webViewController.SetVisibility(false);
			}

			webObject.SetBool(null, "switch", false);
			SetWait( Seq, 20 );
			SubSeq ++;
			break;
		case 3:
			if(webObject != null){
				Destroy(webObject);
			}
			webObject = null;
			ChangeScreen("back_to_dcshop_select");
			break;
		}
	}

    public void OnClick_Purchase(Product product)
    {
        bool isAlready = false;

        //set params
        switch ((AGE_LIMIT_ID)ageLimit)
        {
            case AGE_LIMIT_ID.OVER:
                isAlready = true;
                break;
            case AGE_LIMIT_ID.UNDER:
                //月の購入金額に＋１万円以内が対象
                Int64 purchase_value = Bank.ReadMonthlyPurchase();
                long totalValue = product.Price + purchase_value;

                isAlready = (LimitAmount >= totalValue);
                if(!isAlready)
                {
                    ErrorID = (int)ERROR_ID.LIMIT_OVER;
                    ChangeScreen("error");
                    return;
                }
                break;
        }
        if (isAlready)
        {
            itemIndex = items.FindIndex(x => x.product == product);
            ChangeScreen("buy_popup");
            SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("Result", 0);
        }
    }

    void selectCallback( int idx , int param )
	{
        if (Seq == (int)DCSHOP_SEQ.WAITE)
        {
            return;
        }

        //DCSHOPOFF
        if ( (param == (int)DCSHOP_SEQ.REMOVE) )
        {
            return;
        }

        //DCSHOPERROR
        if ((param == (int)DCSHOP_SEQ.ERROR))
		{
			if(SubSeq == 1){
				SubSeq ++;
			}
			return;
		}

		//PURCHASE
		if(param >= 1 && param < LimitAmount){
			if( Seq != (int)DCSHOP_SEQ.SELECT ){
				return;
			}
			
			if(param == 1 && SubSeq == 1)
			{
				SubSeq ++;
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE( "Result" , 1 );
			}
			else if(param == 2 && SubSeq == 1)
			{
				if (SCAPI_Config.Data.GAME_CONFIG.webview_url_settlement_law != null) {
					WebID = (int)WEB_ID.FUND_SETTLEMENT;
					ChangeScreen("webview");
					SingletonMonoBehaviour<SoundManager>.Instance.PlaySE( "Result" , 0 );
				}
			}
			else if(param == 3 && SubSeq == 1)
			{
				if (SCAPI_Config.Data.GAME_CONFIG.webview_url_commercial_law != null) {
					WebID = (int)WEB_ID.TRADE_LAW;
					ChangeScreen("webview");
					SingletonMonoBehaviour<SoundManager>.Instance.PlaySE( "Result" , 0 );
				}
			}

			return;
		}
        
		//購入確認ポップアップ
		else if(param >= LimitAmount && param < 10010)
		{
			bBuy = param == (LimitAmount+1) ? true : false;
			if(bBuy){
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE( "Result" , 0 );
			}
			else{
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE( "Result" , 1 );
			}
			SubSeq ++;
			return;
		}

		//購入完了ポップアップ
		else if(param >= 10010 && param < 10020)
		{
			if(SubSeq == 3)
			{
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE( "Result" , 0 );
				SubSeq ++;
			}
            return;
		}

		//未成年、成人確認ポップアップ
		else if(param >= 10020 && param < 10030)
		{
			if(SubSeq == 1)
			{
				if(param == 10020)
				{
					ageLimit = (int)AGE_LIMIT_ID.UNDER;
					SingletonMonoBehaviour<SoundManager>.Instance.PlaySE( "Result" , 0 );
				}else if(param == 10021)
				{
					ageLimit = (int)AGE_LIMIT_ID.OVER;
					SingletonMonoBehaviour<SoundManager>.Instance.PlaySE( "Result" , 0 );
				}
			 
				SubSeq ++;
			}
            return;
		}

		//webview
		else if(param >= 10030 && param < (int)DCSHOP_SEQ.END)
		{
			if(SubSeq == 1)
			{
				SubSeq ++;
			}
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE( "Result" , 1 );
			return;
		}
	}

	void CheckBuyLimitAmountAll()
	{
		if (ageLimit == (int)AGE_LIMIT_ID.UNDER) {
			//購入上限監査
			Int64 num = Bank.ReadMonthlyPurchase();
			foreach (var i in items) {
				bool over_limit = (LimitAmount < (i.product.Price + num)) ? true : false;
				i.view.gameObject.Active("cover", over_limit);
			}
		}
	}
	void SetWait( int nextSeq , int Count )
	{
		WaitCount = Count;
		BackSeq = nextSeq;
		Seq = (int)DCSHOP_SEQ.WAITE;
	}
    void ChangeScreen(string tag)
    {
        if (Seq == (int)DCSHOP_SEQ.WAITE)
        {
            return;
        }

        if(tag == "back_to_shop_select")
		{
            if (callBack != null)
            {
                callBack(0, callBackParam);
                Seq = (int)DCSHOP_SEQ.SELECT;
                SubSeq = 0;
            }
            else
            {
                bBusy = false;
                Menu.MenuSubRoot.ChangeMenu(38, false, 20, null);
                Seq = (int)DCSHOP_SEQ.END;
                SubSeq = 0;
            }
        }
		else if(tag == "buy_popup"){
			Seq = (int)DCSHOP_SEQ.BUYPOPUP;
			SubSeq = 0;
		}
		else if(tag == "buy"){
			Seq = (int)DCSHOP_SEQ.BUY;
			SubSeq = 0;

		}
		else if(tag == "error")
		{
			Seq = (int)DCSHOP_SEQ.ERROR;
			SubSeq = 0;
		}
		else if(tag == "back_to_dcshop_select")
		{
			Seq = (int)DCSHOP_SEQ.SELECT;
			SubSeq = 1;	//popup gone
		}
		else if(tag == "age_limit")
		{
			Seq = (int)DCSHOP_SEQ.AGE_LIMIT;
			SubSeq = 0;
		}
		else if(tag == "webview")
		{
			Seq = (int)DCSHOP_SEQ.WEBVIEW;
			SubSeq = 0;
		}
	}
	bool isScreen( string tag )
	{
		int TagNum = 0;
		if( tag == "shop_select" )
		{
			TagNum = 39;
		}
		return Menu.MenuSubRoot.IsMenuTask( TagNum );
	}

    void ActiveConnect(bool flag)
    {
        if (flag)
        {
            SingletonMonoBehaviour<ServerClient>.Instance.PopupConnectShow(false);
        }
        else
        {
            SingletonMonoBehaviour<ServerClient>.Instance.PopupConnectHide();
        }
    }
    public bool IsBusy()
    {
        return bBusy;
    }
}
