/*
 * Runs an on-screen gem purchase test as a small state machine drawn with IMGUI. Awake initializes
 * the payment SDK in its develop environment with debug purchasing and subscribes the purchase
 * result handlers. Start chains SDK calls, each from the previous success callback: bank init,
 * then balance fetch, then product fetch. Only the last of these moves the state from Ready to
 * Menu, and any error sets Error. OnGUI draws the balance and the buttons for the current state;
 * buying calls startPurchase, and onComplete refreshes the balance before showing success.
 */
using UnityEngine;
using SimpleJson;
using Gallerex.Sdk.Util;

using Gallerex;
using Gallerex.Coffee.UI;
using Gallerex.GALLANO;
using UnityEngine.SceneManagement;

/// <summary>
/// ジェム購入テスト
/// </summary>
public class PurchaseTestController : MonoBehaviour {
    /**********************************************************************************/

    /// <summary>
    /// ステート.
    /// </summary>
    private enum State {
        /// <summary>
        /// While Ready, OnGUI draws nothing, so the screen stays blank until products arrive or an
        /// error occurs.
        /// </summary>
        Ready = 0,                         //!< 準備中

        Menu,                              //!< メニュー

        GemShopProductList,                //!< ジェムショップ : 商品一覧
        GemShopPurchaseConfirm,            //!< ジェムショップ : 購入確認
        GemShopPurchaseWait,               //!< ジェムショップ : 購入中待ち
        GemShopPurchaseBuy,                //!< ジェムショップ : 購入成功
        GemShopPurchaseCancel,             //!< ジェムショップ : 購入失敗
       
        Error,                             //!< エラー
    };

    private const int MPZ_GALLEREX_GAME_ID  = 1;         //!< 決済サーバAPIに必要
    private const int MPZ_CURRENCY_TYPE_DREAM_CRYSTAL = 1; //!< 通貨を示すID
    /// <summary>
    /// Unit label appended to each balance line in OnGUI.
    /// </summary>
    private const string BALANCE_NAME = "ｼﾞｪﾑ";         //!< 通貨名

    /// <summary>
    /// Applied to buttonStyle, which also styles the missing-products text field.
    /// </summary>
    private const int FONT_SIZE = 30;  //!< 文字サイズ

    /**********************************************************************************/

    /// <summary>
    /// 初期化.
    /// </summary>
    void Awake()
    {
	    int MPZ_GALLEREX_GAME_ID = 1;
        // Gallerex管理ID(AppID)
        string gallerex_managed_id = "YOUR_APP_ID";
        // Set up in Awake so the SDK is initialized before Start issues BankInit.
        RuntimePlatform RUNTIME_PLATFORM = RuntimePlatform.IPhonePlayer;
        // Gallerex初期化
        Gallerex.GALLANO.Settings.Initialize(MPZ_GALLEREX_GAME_ID, gallerex_managed_id, RUNTIME_PLATFORM, Gallerex.GALLANO.ENV_TYPE.DEVELOP);
        Gallerex.GALLANO.Settings.DebugPurchase = true;

        // Purchase results arrive only through these handlers: success goes to onComplete and
        // failure to onError.
        Gallerex.GALLANO.GallerexEventManager.purchaseSuccessEvent += onComplete;
        Gallerex.GALLANO.GallerexEventManager.purchaseErrorEvent += onError;
    }

    /// <summary>
    /// 初期化開始.
    /// </summary>
    void Start()
    {
        // Android固定
        int MPZ_GALLEREX_PURCHASE_ANDROIDP_ID = 1;   //!< アプリのAndroidストアでのID
        // AndroidのアプリのGooglePublicKey
         string purchase_key = string.Empty;
         
        // Gallerex通貨りょう通信初期化
        GallerexBridge.Instance.BankInit(purchase_key, delegate()
        {
            // 購入情報の初期化終了

                 // 通貨残高通信成功
                 Gallerex.GALLANO.GallerexEventManager.getBalanceSuccessEvent = delegate(Balance[] balances)
                 {
                    // Only the first balance is kept. The product request is issued inside this
                    // handler, so it starts after the balance is known.
                    this.myBalance = balances[0];

                    // 無限商品通信成功
                    Gallerex.GALLANO.GallerexEventManager.getPurchaseProductSuccessEvent = delegate (System.Collections.Generic.List<Product> pList)
                    {
                        this.products = pList;
                        // Apart from errors, this is the only way out of Ready.
                        this.state = State.Menu;

                         foreach (Product p in pList)
                         {
                         }
                    };

                    // 無限商品通信エラー

                    Gallerex.GALLANO.GallerexEventManager.getPurchaseProductErrorEvent = delegate (long errorCode)
                    {
                        this.state  = State.Error;
                    };

                    GallerexBridge.Instance.getProductDetail();
                 };

                 // 通貨残高通信エラー

                 Gallerex.GALLANO.GallerexEventManager.getBalanceErrorEvent = delegate(long errorCode)
                 {
                    this.state  = State.Error;
                 };
                   
                 // Called only after both balance handlers are assigned. They are set with =,
                 // replacing earlier handlers.
                 GallerexBridge.Instance.getBalances();
        }, delegate(long errorCode)
        {
            // 購入情報初期化エラー
            this.state  = State.Error;
        });

        // Only in the production environment is the referrer helper started with the current
        // Android activity; the using blocks dispose the Java references afterwards.
        if (SingletonMonoBehaviour<ServerClient>.Instance.ProductionEnvironment)
        {
            using (AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            {
                using (AndroidJavaObject currentActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity"))
                {
                    using (AndroidJavaClass referrerSender = new AndroidJavaClass("com.appanalyzerseed.unity.ReferrerSenderUnity"))
                    {
                        referrerSender.CallStatic("start", currentActivity);
                    }
                }
            }
        }
    }

    /// <summary>
    /// 画面描画
    /// </summary>
    /// <remarks>
    /// 通信確認用のテキスト出力
    /// </remarks>
    void OnGUI()
    {
        if(this.state == State.Ready){
            return;
        }

        // Built again on every OnGUI pass; a button click changes state, and the new state is
        // drawn on the next pass.
        GUIStyle buttonStyle    = new GUIStyle(GUI.skin.button);
        buttonStyle.fontSize    = FONT_SIZE;

        GUILayout.BeginArea( new Rect( 10f, 10f, Screen.width-20, Screen.height-20 ) );

        GUILayout.BeginVertical();

        // ステータス

        {
            // Shows the free, paid and total balance plus the current state name for checking.
            GUILayout.TextField(
                "無料分 " + myBalance.free + " " + BALANCE_NAME
                 + "\n有料分 " + myBalance.charge + " " + BALANCE_NAME
                 + "\nトータル分 " + myBalance.total + " " + BALANCE_NAME
                + "\n State " + this.state
               );
            GUILayout.Space(20);
        }

        switch(this.state){
        // メニュー
        case State.Menu:
            // ジェムショップ
            if(GUILayout.Button( "ジェムショップ", buttonStyle))
            {
                this.state = State.GemShopProductList;
            }
            break;

        // ジェムショップの商品一覧
        case State.GemShopProductList:
            if(GUILayout.Button( "もどる", buttonStyle))
            {
                this.state = State.Menu;
            }
            
            GUILayout.Space(10);

            if(this.products != null)
            {
                foreach(Product product in this.products)
                {
                    // Label example: Name "Pack", Amount 100, Price 120 gives "【Pack】 100コ  120円".
                    // A click stores the product and moves to confirmation.
                    if(GUILayout.Button(  "【" + product.Name + "】 " + product.Amount + "コ" + "  " + product.Price + "円", buttonStyle))
                    {
                        this.state  = State.GemShopPurchaseConfirm;

                        this.buyProduct = product;
                    }
                }
            }else{
                // Shown while products is still null, e.g. when Error's OK leads here before the
                // product fetch succeeded.
                GUILayout.TextField("ERR: ProductsNone", buttonStyle);
            }

            break;

        case State.GemShopPurchaseConfirm:
            // Back returns to Menu, while Cancel below returns to the product list.
            if(GUILayout.Button( "もどる", buttonStyle))
            {
                this.state = State.Menu;
            }
            
            GUILayout.Space(10);
            GUILayout.TextField(
                "【" + this.buyProduct.Name + "】 を" + this.buyProduct.Price + "円で購入します。\r" +
                "よろしいですか？"
            );

            GUILayout.Space(5);

            GUILayout.BeginHorizontal();

            // 通信開始
            if(GUILayout.Button( "購入する", buttonStyle ) )
            {
                // No result is returned here; it arrives through onComplete or onError, and the
                // screen waits until then.
                GallerexBridge.Instance.startPurchase(this.buyProduct);

                this.state = State.GemShopPurchaseWait; // 通信開始
            }

            if(GUILayout.Button( "キャンセル", buttonStyle  ) )
            {
                this.state = State.GemShopProductList;
            }

            GUILayout.EndHorizontal();
            break;

        case State.GemShopPurchaseWait:
            // No buttons here, so only the purchase handlers leave this state.
            GUILayout.TextField( "購入通信中" );
            break;

        case State.GemShopPurchaseBuy:
            GUILayout.TextField("【" + this.buyProduct.Name + "】 を" + this.buyProduct.Price + "円で購入しました。");
            if(GUILayout.Button( "OK", buttonStyle )){
                this.state = State.GemShopProductList;
            }
            break;

        case State.GemShopPurchaseCancel:
            GUILayout.TextField( "購入をキャンセルしました。");
            if(GUILayout.Button( "OK", buttonStyle)){
                this.state = State.GemShopProductList;
            }
            break;

        // エラー
        case State.Error:
            GUILayout.TextField( "エラーが発生しました。" );
            if(GUILayout.Button( "OK", buttonStyle )){
                // OK from Error leads to the product list even when the error came from startup.
                this.state = State.GemShopProductList;
            }
            break;
        }

        GUILayout.EndVertical();

        GUILayout.EndArea();
    }

    /// <summary>
    /// 購入情報の通信
    /// </summary>
    /// <remarks>
    /// 通信成功すればGemShopPurchaseBuyへ
    /// </remarks>
    private void onComplete( string args )
    {
        // 通貨残高通信成功
        Gallerex.GALLANO.GallerexEventManager.getBalanceSuccessEvent = delegate(Balance[] balances)
        {
            // Replaces Start's balance handler, so a later balance result shows the bought screen
            // instead of fetching products.
            this.myBalance = balances[0];
            // 通信成功
            this.state = State.GemShopPurchaseBuy;
        };

        // 通貨残高通信エラー
        Gallerex.GALLANO.GallerexEventManager.getBalanceErrorEvent = delegate(long s)
        {
            this.state = State.Error;
        };

        // Success is shown only once the refreshed balance arrives; a balance error shows Error
        // even though the purchase went through.
        GallerexBridge.Instance.getBalances();
    }

    /// <summary>
    /// 購入情報の通信エラー
    /// </summary>
    /// <remarks>
    /// 通信エラーでstateをError
    /// </remarks>
    private void onError( long str )
    {
        // Any purchase error moves to Error; the error code is not used.
        this.state = State.Error;
    }

    /**********************************************************************************/
    private State state  = State.Ready;    //!< 内部ステート

    /// <summary>
    /// Set from the first balance entry at startup and after each purchase; OnGUI reads it for the
    /// status text.
    /// </summary>
    private Gallerex.GALLANO.Balance               myBalance;               //!< 通貨情報
    private System.Collections.Generic.List<Gallerex.GALLANO.Product> products;                //!< 商品リスト
    /// <summary>
    /// Set when a product is chosen in the list and read by the confirm and success screens.
    /// </summary>
    private Gallerex.GALLANO.Product               buyProduct;              //!< 購入対象
}
