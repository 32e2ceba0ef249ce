/*
 * Keeps in-app purchase state across app runs in Unity PlayerPrefs. The transaction, its status,
 * the product ID, the Android store token, the order ID and the purchase payload each sit under a
 * fixed key, and a running purchase total sits under a key built from the current month. Each
 * value is written and read on its own, so a caller saves with a Write method and later gets the
 * value back with the matching Read. Nothing here calls PlayerPrefs.Save, so when the data reaches
 * disk is left to PlayerPrefs itself.
 */
using UnityEngine;
using System;

namespace Gallerex.GALLANO 
{
    public class DataStore
    {
        /// <summary>
        /// These are the PlayerPrefs keys. Renaming any of them leaves values already stored on
        /// devices under the old key, where no Read method finds them.
        /// </summary>
        private const string TRANSACTION_KEY	= "com.gallerex.gallano.transaction";
        private const string STATUS_KEY			= "com.gallerex.gallano.status";
        private const string PRODUCT_ID			= "com.gallerex.gallano.productid";
        private const string ANDROID_TOKEN		= "com.gallerex.gallano.android.token";
        private const string ANDROID_ORDER_ID   = "com.gallerex.gallano.android.orderid";
        private const string ANDROID_PURCHASE   = "com.gallerex.gallano.android.purchase";


        public DataStore()
        {
        }

        /// <summary>
        /// Android.OSの購入のために保存する.
        /// </summary>
        /// <param name="purchase">Purchase.</param>
        public static void WritePurchase(string purchase)
        {
            // Overwrites any earlier payload, so only one saved purchase exists at a time.
            PlayerPrefs.SetString(ANDROID_PURCHASE, purchase);
        }
        
        public static string ReadPurchase()
        {
            // PlayerPrefs.GetString returns an empty string, not null, when this key was never
            // set.
            return PlayerPrefs.GetString(ANDROID_PURCHASE);
        }

        /// <summary>
        /// Writes the transaction.
        /// </summary>
        /// <param name="transaction">Transaction.</param>
        public static void WriteTransaction(string transaction)
        {
            PlayerPrefs.SetString(TRANSACTION_KEY, transaction);
        }
        
        public static string ReadTransaction()
        {
            return PlayerPrefs.GetString(TRANSACTION_KEY);
        }

        /// <summary>
        /// 端末に取引ステータスを保存.
        /// </summary>
        /// <param name="param">Param.</param>
        public static void WriteStatus(TransactionStatus param)
        {
            // Stored as the enum's integer value, so renumbering TransactionStatus members changes
            // what saved statuses read back as.
            PlayerPrefs.SetInt(STATUS_KEY, (int)param);
        }

        /// <summary>
        /// 端末から取引ステータスを取得.
        /// </summary>
        /// <returns>The status.</returns>
        public static TransactionStatus ReadStatus() {
            // An unset key gives GetInt's default of 0, which casts to whichever TransactionStatus
            // member has the value 0, or to an unnamed value if none does.
            TransactionStatus status = (TransactionStatus)PlayerPrefs.GetInt(STATUS_KEY);
            return status;
        }

        /// <summary>
        /// ローカルデータの保存key名を作る.
        /// </summary>
        /// <returns>The date key.</returns>
        private static string getDateKey() {
            // Uses device local time, so the month boundary follows the device clock and time
            // zone.
            DateTime now = DateTime.Now;
            //key:当月 value:ユーザの当月の購入合計
            string key = string.Format("{0}.{1}", "com.gallerex.gallano", now.ToString("yyyyMM"));
            return key;
        }


        /// <summary>
        /// 当月課金分のカウント.
        /// </summary>
        /// <param name="param">Key:"com.gallerex.gallano.yyyyMM" Value:単価</param>
        public static void AddMonthlyPurchase(int param) {
            //当月課金額を取得
            int total_price = readMonthlyPurchase();
            // Example: with 500 already stored this month, a param of 120 stores 620. On the first
            // purchase of a month the read gives 0, so 120 is stored.
            total_price = total_price + param;
            PlayerPrefs.SetInt(getDateKey(), total_price);
        }

        /// <summary>
        /// 当月課金額を取得.
        /// </summary>
        /// <returns>The monthly purchase.</returns>
        public static int readMonthlyPurchase() {
            // Returns 0 when nothing has been counted under this month's key.
            return PlayerPrefs.GetInt(getDateKey());
        }

        /// <summary>
        /// 端末に課金対象の商品IDを保存.
        /// </summary>
        /// <param name="param">Param.</param>
        public static void WritePurchaseProductID(int s)
        {
            // Stored as an int; ReadPurchaseProductID returns 0 when this was never called, so a
            // real ID of 0 can't be told apart from "not set".
            PlayerPrefs.SetInt(PRODUCT_ID, s);
        }

        /// <summary>
        /// 端末から課金対象の商品IDを取得.
        /// </summary>
        /// <returns>The status.</returns>
        public static int ReadPurchaseProductID() {
            int productID = PlayerPrefs.GetInt(PRODUCT_ID);
            return productID;
        }

        /// <summary>
        /// 端末にPurchaseTokenを保存.
        /// </summary>
        /// <param name="param">Param.</param>
        public static void WriteAndroidStoreToken(string s)
        {
            Logger.Log("Android token is saved");
            // Overwrites any earlier token, so only the latest purchase's token is kept.
            PlayerPrefs.SetString(ANDROID_TOKEN, s);
        }

        /// <summary>
        /// 端末からPurchaseTokenを取得.
        /// </summary>
        /// <returns>The status.</returns>
        public static string ReadAndroidStoreToken() {
            string token = PlayerPrefs.GetString(ANDROID_TOKEN);
            return token;
        }


        /// <summary>
        /// 端末に注文IDを保存.
        /// </summary>
        /// <param name="param">Param.</param>
        public static void WriteAndroidStoreOrderID(string s)
        {
            Logger.Log("Android OrderID is:" + s);
            // Overwrites any earlier order ID.
            PlayerPrefs.SetString(ANDROID_ORDER_ID, s);
        }

        /// <summary>
        /// 端末から注文を取得.
        /// </summary>
        /// <returns>The status.</returns>
        public static string ReadAndroidStoreOrderID() {
            string orderID = PlayerPrefs.GetString(ANDROID_ORDER_ID);
            return orderID;
        }
    }
}
