/*
 * Fetches the present box and copies it into SaveData. Open issues a GET with the session ID and
 * access token. Done parses the reply into the static Data and forwards time, token and result
 * code. On OK with ConnectActive set, it sorts the list by descending id and rebuilds SaveData's
 * present info, turning each entry's item_category into a type string and an amount through
 * GetType and GetNum.
 */
using UnityEngine;
using System.Collections.Generic;


///----------------------------------------
/// プレゼントボックス一覧取得
///----------------------------------------
public class SCAPI_PresentBoxList : SCAPI_Base {
	public static PresentBox Data = null;

	///------------------------------
	[System.Serializable]
	public class _PRESENT_BOX_LIST{
		public long 	id;
		public int 		user_id;
		public int 		present_type;
		public int 		item_category;
		public int 		item_icon;
		public int 		item_id;
		public int 		gacha_point;
		public	int 	game_coin;
		public int 		game_gem;
		public int 		present_status;
		public string	present_subject	= string.Empty;
		public string	present_message	= string.Empty;
		public long 	created_at;
	}
	
	///
	[System.Serializable]
	public class PresentBox{
		public int RESULT;
		public List<SCAPI_PresentBoxList._PRESENT_BOX_LIST> PRESENT_BOX_LIST
												= new List<SCAPI_PresentBoxList._PRESENT_BOX_LIST>();
		public string ACCESS_TOKEN_REGEN;
		public long CURRENT_TIME;
	}
	
	///----------------------------------------
	public override void Open(){
		sc = ServerClient.Instance;
		sc.createConnectGet_SID( "/user/presentbox/list/" + sc.SESSION_ID + "@" + sc.ACCESS_TOKEN);
	}
	
	/// <summary>
	/// Categories 1 to 5 map to "gem", "coin", "gacha", "card" and "item". Category 0 and any other
	/// value give null.
	/// </summary>
	private string GetType( SCAPI_PresentBoxList._PRESENT_BOX_LIST data )
	{
		switch( data.item_category ){		
		case 0: break;
		case 1: 		return "gem";
		case 2: 		return "coin";
		case 3: 		return "gacha";
		case 4: 		return "card";
		case 5: 		return "item";
		}
		return null;
	}

	/// <summary>
	/// Returns the amount matching GetType: the gem, coin or gacha-point value for categories 1 to
	/// 3, and 1 for a card or item. Category 0 or an unknown one gives 0. For example, category 2
	/// with game_coin 500 gives 500.
	/// </summary>
	private int GetNum( SCAPI_PresentBoxList._PRESENT_BOX_LIST data )
	{
		switch( data.item_category ){		
		case 0: break;
		case 1: 		return data.game_gem;
		case 2: 		return data.game_coin;
		case 3: 		return data.gacha_point;
		case 4: 		return 1;
		case 5: 		return 1;
		}
		return 0;
	}

	public override bool Done( string res ){
		Data = LitJson.JsonMapper.ToObject<PresentBox>(res);
		UpdateTime( Data.CURRENT_TIME );
		UpdateToken( Data.ACCESS_TOKEN_REGEN );
		ResultCode(Data.RESULT);

		if (Data.RESULT == (int)SCAPI_Base.RESULT_CODE.OK){
			//API送信の結果返ってきたもので再ログイン中なら
			//情報を更新する
			if (ServerClient.Instance.ConnectActive == true)
			{
				// Sorts Data's own list in place, so Data is left in descending id order as well.
				Data.PRESENT_BOX_LIST.Sort(compareId);

				SaveData.ClearPresentInfo();
				foreach( var item in Data.PRESENT_BOX_LIST )
				{
					SaveData.AddPresentInfo(new SaveData.PresentInfo(){
						ID = item.id, 
						Type = GetType(item),
						Num = GetNum(item),
						ItemID = item.item_id,
						ItemIcon = item.item_icon,
                        Subject = item.present_subject,
						Message = item.present_message,
					});
				}

			}
			return true;
		}
		return false;
	}

	/// <summary>
	/// Compares b to a so that the sort is descending. For example, ids 3, 7, 5 end up as 7, 5, 3.
	/// </summary>
	private int compareId(_PRESENT_BOX_LIST a, _PRESENT_BOX_LIST b) {
		return b.id.CompareTo(a.id);
	}

}
