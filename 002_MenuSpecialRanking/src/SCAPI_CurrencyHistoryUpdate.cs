using UnityEngine;
using LitJson;

/// <summary>
/// 課金ショップ利用履歴を更新
/// </summary>
public class SCAPI_CurrencyHistoryUpdate : SCAPI_Base
{
	static public Response Data;
	
	/// <summary>
	/// (Inherited) Invoked when it is connected by server successfully.
	/// </summary>
	public override bool Done( string res )
	{
		Data = JsonMapper.ToObject<Response>( res );

		if( Data.RESULT == 1 )
		{
			if( SingletonMonoBehaviour<ServerClient>.Instance.ConnectActive )
			{
			}
			return true;
		}
		else
		{
			return false;
		}
	}

	/// <summary>
	/// (Inherited) サーバーへの問合せを行います。
	/// </summary>
	public override void Open()
	{
		sc = SingletonMonoBehaviour<ServerClient>.Instance;

		// currentStringParam on ServerClient must be set before Open is called, because it is
		// appended as the last path segment.
		string url = "/user/zero/currency/history/update/" + sc.SESSION_ID + "@" + sc.ACCESS_TOKEN + "/" + sc.currentStringParam;
		sc.createConnectPost_SID( url, null );
	}


	[System.Serializable]
	public class Response
	{
		public int RESULT;
	}
}
