/*
 * Posts an item use with sc.currentStringParam as the path tail. On success it writes the returned
 * amount into the local item whose ID and ItemID both match, and it runs OnSuccess for every code
 * 1 response, even when no connection is active.
 */
using UnityEngine;
using LitJson;

public class SCAPI_ItemUse : SCAPI_Base
{
	public SCAPI_ItemUse(){
	}
	
	[System.SerializableAttribute]
	public class _ITEM_INVENTORY
	{
		public int id;
		public int user_id;
		public int item_id;
		public string item_name;
		public int item_type;
		public int item_effect;
		public int item_amount;
		public long  created_at;
		public long  updated_at;
	}
	[System.Serializable]
	public class ItemUse{
		public int RESULT = 1;
		public _ITEM_INVENTORY ITEM_INVENTORY = new _ITEM_INVENTORY();
		public string ACCESS_TOKEN_REGEN;
		public long  CURRENT_TIME;
	}
	public static SCAPI_ItemUse.ItemUse Data = new SCAPI_ItemUse.ItemUse();

	public override void Open()
	{
		sc = ServerClient.Instance;
		sc.createConnectPost_SID(
		                                 "/user/item/use/" +
		                                 sc.SESSION_ID + "@" +
		                                 sc.ACCESS_TOKEN + "/" + sc.currentStringParam,null);
	}
	
	public override bool Done(string res)
	{
		Data = JsonMapper.ToObject<SCAPI_ItemUse.ItemUse>(res);
		UpdateTime(Data.CURRENT_TIME);
		UpdateToken(Data.ACCESS_TOKEN_REGEN);
		ResultCode (Data.RESULT);
		
		switch (Data.RESULT)
		{
		case 1:	//成功
			if(sc.ConnectActive){
				SCAPI_ItemUse._ITEM_INVENTORY ITEM = Data.ITEM_INVENTORY;
				
				// Only the first match is updated; if nothing matches, the local list stays
				// unchanged.
				foreach( SaveData.ItemInfo T in SaveData.Data.itemList ){
					if( T.ID == ITEM.id
					   && T.ItemID == ITEM.item_id ){
						T.ItemNum = ITEM.item_amount;
						break;
					}
				}
			}
			OnSuccess.Exec();
			return true;
		// Any result other than 1 returns false without touching SaveData.
		default:
			return false;
		}
	}
}
