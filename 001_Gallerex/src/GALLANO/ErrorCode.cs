/*
 * Holds two unrelated pieces. Crypt turns a string into Base64 AES ciphertext and back, using one
 * fixed key and IV, so Decrypt reverses any output of EnCrypt. ErrorCode defines the SDK's
 * internal error numbers, a table mapping server and store codes to them, and a table of Japanese
 * messages for them. ConvertCodeExToIn and GetErrorMessage are meant to be chained, and each falls
 * back to UNDEFINED_ERROR.
 */
using System.Collections.Generic;

public class Crypt
{
    /// <summary>
    /// The key and IV are the UTF-8 bytes of these constants. Each must be exactly 16 bytes to
    /// match the 128-bit KeySize and BlockSize set below, and both methods must use the same pair.
    /// </summary>
    private const string AesIV = "AES_IV__16_BYTES";
    private const string AesKey = "AES_KEY_16_BYTES";
    
    public Crypt() {}

    public static string EnCrypt(string text)
    {
        // Rijndael with a 128-bit block is AES, used here as AES-128 in CBC mode with PKCS7
        // padding.
        var rijndael = new System.Security.Cryptography.RijndaelManaged();

        rijndael.BlockSize   = 128;
        rijndael.KeySize     = 128;
        rijndael.Padding     = System.Security.Cryptography.PaddingMode.PKCS7;
        rijndael.Mode        = System.Security.Cryptography.CipherMode.CBC;
        rijndael.Key         = System.Text.Encoding.UTF8.GetBytes(AesKey);
        rijndael.IV          = System.Text.Encoding.UTF8.GetBytes(AesIV);
        var encryptor        = rijndael.CreateEncryptor();
        var encryptStream    = new System.IO.MemoryStream();
        var cryptStream      = new System.Security.Cryptography.CryptoStream(
                               encryptStream,
                               encryptor,
                               System.Security.Cryptography.CryptoStreamMode.Write);

        // A null text makes GetBytes throw ArgumentNullException.
        var data             = System.Text.Encoding.UTF8.GetBytes(text);
        cryptStream.Write(data, 0, data.Length);
        // FlushFinalBlock pads and writes the last block; without it the final block never reaches
        // encryptStream. Example: a 5-byte input pads to one 16-byte block, which Base64 encodes
        // as 24 characters.
        cryptStream.FlushFinalBlock();
        var cryptData        = encryptStream.ToArray();
        return System.Convert.ToBase64String(cryptData);
    }

    public static string Decrypt(string cryptText)
    {
        var rijndael = new System.Security.Cryptography.RijndaelManaged();

        rijndael.BlockSize   = 128;
        rijndael.KeySize     = 128;
        rijndael.Padding     = System.Security.Cryptography.PaddingMode.PKCS7;
        rijndael.Mode        = System.Security.Cryptography.CipherMode.CBC;
        rijndael.Key         = System.Text.Encoding.UTF8.GetBytes(AesKey);
        rijndael.IV          = System.Text.Encoding.UTF8.GetBytes(AesIV);
        var decryptor        = rijndael.CreateDecryptor();
        // Input that is not valid Base64 throws FormatException here. Data under another key, or
        // damaged data, usually fails later during the reads with a CryptographicException on the
        // padding.
        var cryptData        = System.Convert.FromBase64String(cryptText);
        // Plaintext is always shorter than its PKCS7-padded ciphertext, so a buffer the size of
        // the ciphertext is big enough.
        var data             = new byte[cryptData.Length];
        var cryptStream      = new System.IO.MemoryStream(cryptData);
        var decryptStream    = new System.Security.Cryptography.CryptoStream(
                               cryptStream, 
                               decryptor, 
                               System.Security.Cryptography.CryptoStreamMode.Read);

        // A single Read may return fewer bytes than asked for, so the loop keeps reading at offset
        // length until Read returns 0. length then counts only real plaintext bytes, and only
        // those are decoded; the unused tail of data is dropped.
        int length = 0, read;
        while ((read = decryptStream.Read(data, length, data.Length - length)) > 0) length += read;
        return System.Text.Encoding.UTF8.GetString(data, 0, length);
    }
}
namespace Gallerex.GALLANO {
    public class ErrorCode
    {
        /// <summary>
        /// The 3999xxxx block is not a value in errorCodeTable, so the only one ConvertCodeExToIn
        /// can return is the UNDEFINED_ERROR fallback.
        /// </summary>
        public static readonly long CONNECTION_ERROR = 39990000L;
        public static readonly long TIMEOUT_ERROR = 39990001L;
        public static readonly long VAILID_ERROR = 39990002L;
        public static readonly long SDK_INIT_ERROR = 39990003L;
        public static readonly long SDK_BANKINIT_ERROR = 39990004L;
        public static readonly long UNKNOWN_ERROR = 39999998L;
        public static readonly long UNDEFINED_ERROR = 39999999L;

        /// <summary>
        /// The attribute points callers to CONNECTION_ERROR, and both codes map to the same message
        /// text.
        /// </summary>
        [System.ObsoleteAttribute("CONNECTION_ERROR")]
        public static readonly long NETWORK_ERROR = 500L;

        public static readonly long API_INPUT_ERROR = 30000000L;
        public static readonly long API_TIMEOUT_ERROR = 30000001L;

        public static readonly long AUTH_SESSION_FAILED_ERROR = 30010101L;
        public static readonly long AUTH_DATA_INVALID_ERROR = 30010102L;
        public static readonly long AUTH_CANNOT_GET_DATA_ERROR = 30010103L;
        public static readonly long AUTH_INVALID_PFUID_ERROR = 30010104L;
        public static readonly long AUTH_INVALID_APPUID_ERROR = 30010105L;
        public static readonly long AUTH_NULL_PFUID_ERROR = 30010106L;

        /// <summary>
        /// PURCHASE_NOT_FINISH_ERROR, PURCHASE_NOT_RESTART_DATA, PURCHASE_CONSUME_NOT_FINISH_ERROR
        /// and PURCHASE_GROUP_NOT_FOUND are not values in errorCodeTable, so ConvertCodeExToIn
        /// never returns them.
        /// </summary>
        public static readonly long PURCHASE_NOT_FINISH_ERROR = 30020101L;
        public static readonly long PURCHASE_ID_ERROR = 30020102L;
        public static readonly long PURCHASE_DUPLICATE_ORDER_ERROR = 30020103L;
        public static readonly long PURCHASE_UPDATE_FAILED_ERROR = 30020104L;
        public static readonly long PURCHASE_SHORT_BALANCE_ERROR = 30020105L;
        public static readonly long PURCHASE_NO_ITEM_ERROR = 30020106L;
        public static readonly long PURCHASE_NOT_RIGHT_RECEIPT_DATA = 30020107L;
        public static readonly long PURCHASE_NOT_RESTART_DATA= 30020108L;
        public static readonly long PURCHASE_CONSUME_NOT_FINISH_ERROR = 30020109L;
        public static readonly long PURCHASE_GROUP_NOT_FOUND = 30020110L;

        /// <summary>
        /// The suffixes here don't line up with the server codes: 10120108 maps to 30020111, for
        /// example. A new code therefore needs an explicit errorCodeTable entry and can't be
        /// derived from its number.
        /// </summary>
        public static readonly long PURCHASE_PRODUCT_OUT_OF_TIME = 30020111L;
        public static readonly long PURCHASE_TIMES_OVER = 30020112L;
        public static readonly long PURCHASE_GET_USER_DATA_FAILED = 30020113L;
        public static readonly long PURCHASE_PRODUCT_NOT_DEFINED = 30020114L;
        public static readonly long PURCHASE_COMPARISON_ERROR = 30020115L;

        public static readonly long PURCHASE_USER_CANCEL = 37000000L;
        public static readonly long PURCHASE_ERROR = 37000001L;


        /// <summary>
        /// Every code declared above has a message here, so each value ConvertCodeExToIn can return
        /// has text. Static initializers run in textual order, so this table must stay below the
        /// codes; moved above them it would see every code as 0, and Dictionary would throw on the
        /// repeated key when the class is first used.
        /// </summary>
        private static System.Collections.Generic.Dictionary<long, string> ErrorDetail = new System.Collections.Generic.Dictionary<long, string>() 
        {
            {SDK_INIT_ERROR, "SDKの初期化が行われていません"},
            {SDK_BANKINIT_ERROR, "仮想通貨の初期化が行われていません"},
            {UNDEFINED_ERROR, "不明なエラーコードです"},
            {UNKNOWN_ERROR, "想定外のエラーです"},
            {CONNECTION_ERROR, "通信エラーです"},
            {NETWORK_ERROR, "通信エラーです"},
            {TIMEOUT_ERROR, "通信中のタイムアウトエラーです"},
            {API_TIMEOUT_ERROR, "API通信中のタイムアウトエラーです"},
            {API_INPUT_ERROR, "入力チェックエラーです"},
            {VAILID_ERROR, "パラメータエラー/バリデーションエラー"},
            {PURCHASE_NOT_FINISH_ERROR, "購入処理未終了です"},
            {PURCHASE_CONSUME_NOT_FINISH_ERROR, "consume処理に失敗しました"},
            {PURCHASE_GROUP_NOT_FOUND, "存在しない商品グループIDです"},
            {AUTH_SESSION_FAILED_ERROR, "セッションID作成に失敗しました"},
            {AUTH_DATA_INVALID_ERROR, "PF情報とアプリ情報が一致しません"},
            {AUTH_CANNOT_GET_DATA_ERROR, "外部PFユーザ情報を取得できません"},
            {AUTH_INVALID_PFUID_ERROR, "既に他のpfuidと紐付いています"},
            {AUTH_INVALID_APPUID_ERROR, "既に他のappuidと紐付いています"},
            {AUTH_NULL_PFUID_ERROR, "存在しない共通ユーザIDです"},
            {PURCHASE_ID_ERROR, "注文ID取得エラーです"},
            {PURCHASE_DUPLICATE_ORDER_ERROR, "二重注文エラーです"},
            {PURCHASE_UPDATE_FAILED_ERROR, "残高レコード更新エラーです"},
            {PURCHASE_SHORT_BALANCE_ERROR, "残高不足エラーです"},
            {PURCHASE_NO_ITEM_ERROR, "マーケット商品に対応する仮想通貨商品がありません"},
            {PURCHASE_NOT_RIGHT_RECEIPT_DATA, "不正なレシートIDです"},
            {PURCHASE_NOT_RESTART_DATA, "再購入対象のデータがありません"},
            {PURCHASE_USER_CANCEL, "ストア決済の途中でユーザーによってキャンセルされました"},
            {PURCHASE_ERROR, "ストア決済に失敗しました"},
            {PURCHASE_PRODUCT_OUT_OF_TIME, "公開期間外のアイテム"},
            {PURCHASE_TIMES_OVER, "回数制限オーバー"},
            {PURCHASE_GET_USER_DATA_FAILED, "比較データ取得失敗"},
            {PURCHASE_PRODUCT_NOT_DEFINED, "存在しない商品"},
            {PURCHASE_COMPARISON_ERROR, "初回限定のユーザステータス判定の結果、falseになる"}
        };

        /// <summary>
        /// app.js上の定義済みコードに対応するSDK独自の定数値のテーブル。
        /// </summary>
        public static readonly Dictionary<long, long> errorCodeTable = new Dictionary<long, long>()
        {
            { -1L, PURCHASE_USER_CANCEL },
            { -1005L, PURCHASE_USER_CANCEL },
            { -1000L, PURCHASE_ERROR },
            { -1001L, PURCHASE_ERROR },
            { -1002L, PURCHASE_ERROR },
            { -1003L, PURCHASE_ERROR },
            { -1004L, PURCHASE_ERROR },
            { -1006L, PURCHASE_ERROR },
            { -1007L, PURCHASE_ERROR },
            { -1008L, PURCHASE_ERROR },
            { -1009L, PURCHASE_ERROR },
            { -1010L, PURCHASE_ERROR },
            { 10020100L, API_INPUT_ERROR },
            { 10020101L, AUTH_SESSION_FAILED_ERROR },
            { 10020102L, AUTH_DATA_INVALID_ERROR },
            { 10020103L, AUTH_CANNOT_GET_DATA_ERROR },
            { 10020104L, AUTH_INVALID_PFUID_ERROR },
            { 10020105L, AUTH_INVALID_APPUID_ERROR },
            { 10020106L, AUTH_NULL_PFUID_ERROR },
            { 10110100L, API_INPUT_ERROR },
            { 10120101L, API_TIMEOUT_ERROR },
            { 10120102L, PURCHASE_ID_ERROR },
            { 10120103L, PURCHASE_DUPLICATE_ORDER_ERROR },
            { 10120104L, PURCHASE_UPDATE_FAILED_ERROR },
            { 10120105L, PURCHASE_SHORT_BALANCE_ERROR },
            { 10120106L, PURCHASE_NO_ITEM_ERROR },
            { 10120107L, PURCHASE_NOT_RIGHT_RECEIPT_DATA },
            { 10120108L, PURCHASE_PRODUCT_OUT_OF_TIME },
            { 10120109L, PURCHASE_TIMES_OVER },
            { 10120110L, PURCHASE_GET_USER_DATA_FAILED },
            { 10120111L, PURCHASE_PRODUCT_NOT_DEFINED },
            { 10120112L, PURCHASE_COMPARISON_ERROR },
            { 10210100L, API_INPUT_ERROR },
        }; 

        /// <summary>
        /// The constructor is private because ErrorCode is used only through its static members.
        /// </summary>
        private ErrorCode()
        {
        }
        
        // app.jsから渡される定義値をSDK値に変換する
        public static long ConvertCodeExToIn(long exCode)
        {
            // Looks exCode up in errorCodeTable. Store results -1 and -1005 become
            // PURCHASE_USER_CANCEL, the other listed negatives become PURCHASE_ERROR, and 10120105
            // becomes PURCHASE_SHORT_BALANCE_ERROR (30020105). Server codes 10020100, 10110100 and
            // 10210100 all become API_INPUT_ERROR. An unlisted code such as 42 returns
            // UNDEFINED_ERROR, so the result is never 0, and the original code is kept only if the
            // caller stores it.
            long inCode = 0L;
            if (errorCodeTable.TryGetValue(exCode, out inCode))
            {
                return inCode;
            }
            
            return ErrorCode.UNDEFINED_ERROR;
        }

        /// <summary>
        /// Returns the message for inCode, or the UNDEFINED_ERROR text for any code without an
        /// entry. That key is always in ErrorDetail, so the last indexer cannot throw
        /// KeyNotFoundException.
        /// </summary>
        public static string GetErrorMessage(long inCode)
        {
            string message;
            if(ErrorDetail.TryGetValue(inCode, out message)) 
            {
                return message;
            }
            return ErrorDetail[UNDEFINED_ERROR];
        }
    }
}
