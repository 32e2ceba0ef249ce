/*
 * Connects the game to a native Android SDK and to TalkingDataGA analytics from one persistent
 * object. Init, Login and LogOut call same-named methods on the current Unity activity, and the
 * native side reports back through SdkCallBack strings. SdkCallBack updates the YESDK_ flags,
 * records the account, forwards purchase results to OpenIAB's event manager, or returns to the
 * logo scene. The inInit and inLogin flags block repeated requests until a matching callback
 * clears them.
 */
using UnityEngine;
using System;  
using System.Net.Sockets;  
using OnePF;

public class SDKRootController : SingletonMonoBehaviour<SDKRootController> {
	
	private const string TalkingDataID = "YOUR_TALKINGDATA_APP_ID";
	private bool inInit = false;
	private bool inLogin = false;
	
	public string YESDK_MD5{set;get;}
	public string YESDK_UID{set;get;}
	public string YESDK_CHANNEL_ID{set;get;}
	public bool YESDK_Init{set;get;}
	public bool YESDK_Login{set;get;}
	
	void Awake() {
		//<< test code
		if(this != SingletonMonoBehaviour<SDKRootController>.Instance) {
			Destroy(gameObject);
			return;
		}
		DontDestroyOnLoad(gameObject);
		TestinInit testinInit = this.gameObject.AddComponent<TestinInit>();
		//>> test code
	}
	
	void Start () {
		YESDK_Init = false;
		YESDK_Login = false;
	}
	
	void OnEnable(){
		string channelId = "czk";
		// The analytics session starts on each enable and ends in OnDisable.
		TalkingDataGA.OnStart (TalkingDataID, channelId);
	}
	
	void OnDisable(){
		TalkingDataGA.OnEnd ();
	}
	
	public void Init() {
		if(!inInit) {
			using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
			{
				using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity"))
				{
					jo.Call("YeSDKInit");
				}
			}
			// Set only after the native call returns, so a throwing call leaves Init retryable.
			// Afterwards only an init_success callback clears it.
			inInit = true;
		}
		
	}
	
	public void Login() {
		if(!inLogin) {
			using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
			{
				using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity"))
				{
					jo.Call("YeSDKLogin");
				}
			}
			inLogin = true;
		}
	}
	
	
	public void LogOut(){
		using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
		{
			using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity"))
			{
				jo.Call("YeSDKLogout");
			}
		}
		
	}
	
	public void SdkCallBack(string message) {
		// Messages are '+'-separated, for example "login_success+<uid>+<channel>". login_success
		// needs three fields and pay_success two, else indexing throws. Unrecognized first fields
		// are ignored.
		string[] msgList = message.Split(new char[]{'+'});
		switch(msgList[0]) {
			case "init_success":
				YESDK_Init = true;
				inInit = false;
				break;
			case "login_success":
				YESDK_Login = true;
				inLogin = false;
				YESDK_UID = msgList[1];
				YESDK_CHANNEL_ID = msgList[2];
				
				TDGAAccount.SetAccount(YESDK_UID);
				
				break;
			case "login_fail":
				YESDK_Login = false;
				inLogin = false;
				SingletonMonoBehaviour<RootViewController>.Instance.ChangeScene("MpLogo", false);
				break;
			case "pay_success":
				OpenIAB.EventManager.SendMessage("OnPurchaseSucceeded", msgList[1]);
				break;
			case "pay_fail":
				OpenIAB.EventManager.SendMessage("OnPurchaseFailed", "-1|Error");
				break;
			case "logout":
				YESDK_Login = false;
				SingletonMonoBehaviour<RootViewController>.Instance.ChangeScene("MpLogo", false);
				break;
		}
	}
	
	public static string GetMD5(string sDataIn){  
		System.Security.Cryptography.MD5CryptoServiceProvider md5 = new System.Security.Cryptography.MD5CryptoServiceProvider();  
		byte[] bytValue,bytHash;  
		bytValue = System.Text.Encoding.UTF8.GetBytes(sDataIn);  
		bytHash = md5.ComputeHash(bytValue);  
		md5.Clear();  
		string sTemp = "";  
		for(int i = 0; i < bytHash.Length; i++){  
			// Each byte becomes two hex digits; for example, 10 gives "A", which is padded to
			// "0A". The 16-byte hash therefore yields 32 characters, lowercased on return.
			sTemp += bytHash[i].ToString("X").PadLeft(2, '0');  
		}  
		return sTemp.ToLower();  
	}
	
	public static string GetTempUID(){  
		// Calls that format to the same time string return the same value.
		return GetMD5(DateTime.Now.ToString());
	}
	
}
