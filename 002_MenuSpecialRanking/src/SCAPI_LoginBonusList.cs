using UnityEngine;
using System.Collections.Generic;

#pragma warning disable 0414

//========================================
// 
//========================================
public class SCAPI_LoginBonusList : SCAPI_Base
{
	[System.Serializable]
	public class _ITEM_BONUS_LIST
	{
		public int id;					            // [name: "login_bonus_item_id",	 type: "int"]
		public int login_type;					    // [name: "login_type",	 type: "int"]
		public int login_count;					    // [name: "login_count",	 type: "int"]
		public int item_category;					// [name: "item_category",	 type: "int"]
		public int item_icon;					    // [name: "item_icon",	 type: "int"]
		public int item_id;					        // [name: "item_id",	 type: "int"]
		public int item_level;					    // [name: "item_level",	 type: "int"]
		public int item_amount;					    // [name: "item_amount",	 type: "int"]
		public int game_gem;					      // [name: "game_gem",	 type: "int"]
		public int game_coin;					      // [name: "game_coin",	   type: "int"]
		public int gacha_point;				      	// [name: "gacha_point",	 type: "int"]
		public string language_code;				// [name: "language_code",	 type: "string"]  
		public string presentbox_subject;		// [name: "presentbox_subject",	type: "string"]
		public string presentbox_message;		// [name: "presentbox_message",	type: "string"]
		public int status_flag;						          // [name: "status_flag",	 type: "int"]
	}

	[System.Serializable]
	public class _GAME_DATA
	{
		public List<_ITEM_BONUS_LIST> gameDataLoginBonusItem = new List<_ITEM_BONUS_LIST>();
	}

	[System.Serializable]
	public class LoginBonusList
	{
		public long CURRENT_TIME;
		/// <summary>
		/// RESULT defaults to 1, so a response missing the RESULT field counts as success.
		/// </summary>
		public int RESULT = 1;
		public _GAME_DATA GAME_DATA = new _GAME_DATA();
	}

	//--------------------

	public static LoginBonusList Data = new LoginBonusList();
	
	public override void Open()
	{
		sc = ServerClient.Instance;
		sc.createConnectGet("/config/gamedata/login_bonus_item/", null);
	}

	public override bool Done(string res)
	{
		Data = LitJson.JsonMapper.ToObject<LoginBonusList>(res);
		UpdateTime(Data.CURRENT_TIME);
		ResultCode(Data.RESULT);

		switch (Data.RESULT)
		{
		case 1:
			// Without an active connection the lists are left as they were, yet the call still
			// returns true.
			if(ServerClient.Instance.ConnectActive)
			{
				// リスト登録
				ServerClientDB.Instance.LoginBonusDayLists.Clear();
				ServerClientDB.Instance.LoginBonusTotalDayLists.Clear();
				
				foreach(SCAPI_LoginBonusList._ITEM_BONUS_LIST item in Data.GAME_DATA.gameDataLoginBonusItem)
				{
					var info = new ServerClientDB.LoginBonusInfo();
					info.id = item.id;
					info.icon_name = string.Empty;
					info.loginday = item.login_count;
					info.category = GetType( item );
					info.item_icon = item.item_icon;
					info.item_category = item.item_category;
					info.item_id = item.item_id;
					info.item_level = item.item_level;
					info.item_amount = GetNum( item );
					info.subject = item.presentbox_subject;
					info.message = item.presentbox_message;
					info.status_flag = item.status_flag;
					//登録
					if(item.login_type == 0)
						ServerClientDB.Instance.LoginBonusDayLists.Add(info);
					else
						ServerClientDB.Instance.LoginBonusTotalDayLists.Add(info);
				}
			}
			return true;
		}

		return false;
	}

	/// <summary>
	/// Maps item_category to a category name. 0 and unknown values give null.
	/// </summary>
	private string GetType( _ITEM_BONUS_LIST data )
	{
		switch( data.item_category )
		{
		case 0:	// no_bonus
			break;
		case 1:	// gem
			return "gem";
		case 2:	// coin
			return "coin";
		case 3:	// gacha_point
			return "gacha";
		case 4:	// card
			return "card";
		case 5:	// item
			return "item";
		}		
		return null;
	}
	
	/// <summary>
	/// Amount shown for a bonus. A card always counts as 1; 0 and unknown categories give 0.
	/// </summary>
	private int GetNum( _ITEM_BONUS_LIST data )
	{
		switch( data.item_category )
		{
		case 0:	// no_bonus
			break;
		case 1:	// gem
			return data.game_gem;
		case 2:	// coin
			return data.game_coin;
		case 3:	// gacha_point
			return data.gacha_point;
		case 4:	// card
			return 1;
		case 5:	// item
			return data.item_amount;
		}		
		return 0;
	}
}
