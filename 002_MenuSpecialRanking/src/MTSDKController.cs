/*
 * Bridges to native SDK functions linked into the app binary through DllImport("__Internal") and
 * receives their callbacks as string messages. The init state, login state, user ID and channel ID
 * are kept in properties.
 */
using UnityEngine;
using System.Runtime.InteropServices;

public class MTSDKController : SingletonMonoBehaviour<MTSDKController>
{

	//页面初始化
	[DllImport ("__Internal")]
	private static extern void _PlatformInit ();

	//显示
	[DllImport ("__Internal")]
	private static extern void _Show ();

	public string MTSDK_UID { get; set; }
	public string MTSDK_CHANNEL_ID { get; set; }
	public bool MTSDK_Init { get; set; }
	public bool MTSDK_Login { get; set; }

	void Awake(){
	}

	public static void InitSDK ()
	{
		_PlatformInit ();
	}

	//显示
	public static void ShowSDK ()
	{
		_Show ();
	}


	//初始化回调
	public void MTSdkOnIntial (string message)
	{
		// Only the message "0" marks initialisation as done, and only then is the SDK shown.
		if (message == "0") {
			this.MTSDK_Init = true;
			ShowSDK ();
		}
	}

	//登录回调
	public void MTSdkOnLogin (string message)
	{
		// Any login callback is taken as success, and its message is stored as the user ID; the
		// channel ID is always set to the same constant.
		this.MTSDK_Login = true;
		this.MTSDK_UID = message;
		//各渠道请登记自己的渠道ID到项目组 1414 local
		this.MTSDK_CHANNEL_ID = "1414";
	}

}
