/*
 * Fetches the user's item inventory with a GET. On success while connected, it replaces SaveData's
 * item list with one entry per returned item, each typed "item". Only code 1 returns true.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;

public class SCAPI_UserItemList : SCAPI_Base
{
	public SCAPI_UserItemList(){
	}
	
	[System.SerializableAttribute]
	public class _ITEM_INVENTORY_LIST
	{
		public int id;
		public int user_id;
		public int item_id;
		public string item_name;
		public int item_type;
		public int item_effect;
		public int item_amount;

	}
	[System.Serializable]
	public class UserItemList {
		public int RESULT=1;
		
		public List<_ITEM_INVENTORY_LIST> ITEM_INVENTORY_LIST = new List<_ITEM_INVENTORY_LIST>();
		public string ACCESS_TOKEN_REGEN;
		public long  CURRENT_TIME;
	}

	public static SCAPI_UserItemList.UserItemList Data = new SCAPI_UserItemList.UserItemList();

	public override void Open()
	{
		sc = ServerClient.Instance;
		sc.createConnectGet_SID("/user/item/list/" + 
		                                sc.SESSION_ID + "@" +
		                                sc.ACCESS_TOKEN);
	}
	
	public override bool Done(string res)
	{
		Data = JsonMapper.ToObject<SCAPI_UserItemList.UserItemList>(res);
		UpdateTime(Data.CURRENT_TIME);
		UpdateToken(Data.ACCESS_TOKEN_REGEN);
		ResultCode (Data.RESULT);
		
		switch (Data.RESULT)
		{
		case 1:	//成功
			if(sc.ConnectActive){
				SaveData.ItemInfo T;
				
				// The list is cleared first, so items missing from the response disappear locally,
				// and an empty response leaves the list empty.
				SaveData.Data.itemList.Clear();
				foreach( SCAPI_UserItemList._ITEM_INVENTORY_LIST ITEM in Data.ITEM_INVENTORY_LIST ){
					T = new SaveData.ItemInfo();
					// ID holds the inventory row id and ItemID holds the item id; SCAPI_ItemUse
					// later matches on both.
					T.ID = ITEM.id;
					T.Type = "item";
					T.ItemID = ITEM.item_id;
					T.ItemNum = ITEM.item_amount;
					SaveData.Data.itemList.Add(T);
				}
			}
			return true;
		default:
			return false;
		}
	}
}
