/*
 * Fetches the maintenance setting from /config/maintenance and decides whether the client may go
 * on. Open starts the request through the shared ServerClient. Done parses the reply into the
 * static Data, passes its time and result code on, and returns true only when the result is
 * successful and the maintenance flag is off. A failed result is parsed a second time into
 * DataError so that its error message can be read.
 */
using System;

using UnityEngine;
using LitJson;

// [/config/maintenance/]の結果クラス.
public class SCAPI_Maintenance : SCAPI_Base
{
    //結果データ
    public static Maintenance Data;
    /// <summary>
    /// Created up front, so callers can read it even before any failed reply has been parsed.
    /// </summary>
    public static MaintenanceError DataError = new MaintenanceError();

    //--------------------------------------------------------------------------
    /// <summary>
    /// 接続
    /// </summary>
    public override void Open()
    {
        sc = ServerClient.Instance;
        sc.createConnectGet_Maintenance("/config/maintenance");
    }

    //--------------------------------------------------------------------------
    /// <summary>
    /// 結果取得
    /// </summary>
    /// <param name='res'>結果文字列</param>
    public override bool Done(string res)
    {
        // Data is replaced on every reply, failed ones included, so the time and result code
        // passed on below come from this parse.
        Data = JsonMapper.ToObject<SCAPI_Maintenance.Maintenance>(res);

        UpdateTime(Data.CURRENT_TIME);
        ResultCode(Data.RESULT);

        if (Data.RESULT == 1)
        {
            // Example: RESULT 1 with maintenance true returns false, the same value a failed
            // request returns. The return value alone does not separate the two cases; Data.RESULT
            // does.
            if (Data.MAINTENANCE_DATA.maintenance == true)
            {
                return false;
            }
            else
            {
                return true;
            }
        }
        else
        {
            // The same text is parsed again so that ERROR_MESSAGE can be read, since the
            // Maintenance shape has no field for it.
            DataError = JsonMapper.ToObject<SCAPI_Maintenance.MaintenanceError>(res);
            return false;
        }
    }

    //API別クラス
    #region 渡されるデータ定義
    [Serializable]
    public class _MAINTENACE_DATA
    {
        public Boolean maintenance; //	メンテナンス設定(true:メンテナンス中、false:メンテナンスでない)
        public Int32 maintenance_type;	// メンテナンスタイプ ver2.0.0
        public String maintenance_message;	//	メンテナンス設定のメッセージ
    }

    [Serializable]
    public class Maintenance
    {
        public Int32 RESULT;
        public _MAINTENACE_DATA MAINTENANCE_DATA;
        public Int64 CURRENT_TIME;
    }
    // メンテナンスで帰ってくる情報が違う
    public class MaintenanceError
    {
        public Int32 RESULT;
        public Int64 CURRENT_TIME;
        public string ERROR_MESSAGE = string.Empty;
    }
    #endregion
}
