/*
 * Creates a server session and stores its ID. Open posts the SDK user and channel IDs with device,
 * language, market, device UUID and push registration ID. On RESULT 1, Done sets the client's
 * SESSION_ID, resets the save data for a new user and writes the ID to the session data file.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;

#pragma warning disable 0414

//========================================
// 
//========================================
public class SCAPI_Session : SCAPI_Base
{
	[System.Serializable]
	public class _SESSION_DATA
	{
		public int user_id;						// ["name" : "user_id", "type" : "int"]
		public string session_id;				// ["name" : "session_id", "type" : "string"]
	}

	[System.Serializable]
	public class SessionCreate
	{
		public int RESULT;								// ["name" : "RESULT", "type" : "int"]
		public string SESSION_ID;						// ["name" : "SESSION_ID", "type" : "string"]
		public _SESSION_DATA SESSION_DATA;				// ["name" : "SESSION_DATA", "type" : "_SESSION_DATA"]
		public string ACCESS_TOKEN_REGEN;				// ["name" : "ACCESS_TOKEN_REGEN", "type" : "string"]
		public long CURRENT_TIME;						// ["name" : "CURRENT_TIME", "type" : "long"]
		public bool IS_NEW;								// 新規フラグ
	}

	//--------------------

	public static SessionCreate Data;

	/// <summary>
	/// After session creation the client sequence moves on to the token request.
	/// </summary>
	public override ServerClient.SEQ Next()
	{
		return ServerClient.SEQ.TOKEN;
	}

	public override void Open()
	{
		sc = ServerClient.Instance;
		int deviceId = DeviceID();
		int marketId = MarketID();
		string lang = LanguageID();
		SDKRootController sdk = SingletonMonoBehaviour<SDKRootController>.Instance;
		sc.createConnectPost("/session/create/" + sdk.YESDK_UID + "/" + sdk.YESDK_CHANNEL_ID + "/" + deviceId + "/" + lang + "/" + marketId + "/" +
				DeviceUUID() + "/" + PushRegistrationID(), null, null);
	}
	
	public override bool Done(string res)
	{
		Data = LitJson.JsonMapper.ToObject<SessionCreate>(res);
		UpdateTime(Data.CURRENT_TIME);
		ResultCode(Data.RESULT);
		
		if (Data.RESULT == 1)
		{
			sc.SESSION_ID = Data.SESSION_ID;
			if (Data.IS_NEW)
			{
				// The patch file list is carried over into the fresh save file, so patches already
				// downloaded are not queued again.
				List <string> fileName = SaveData.Data.patchFileList;
				SaveData.CreateSaveFile();
				SaveData.Data.patchFileList = fileName;
			}
			// Opening the path this way overwrites the file, so it holds only the newest session
			// ID.
			StreamWriter sessionData = new StreamWriter(sc.SessionDataPath);
			sessionData.WriteLine(sc.SESSION_ID);
			sessionData.Close();

			return true;
		}
		
		return false;
	}
}
