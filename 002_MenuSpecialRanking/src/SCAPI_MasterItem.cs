using UnityEngine;
using System.Collections.Generic;

#pragma warning disable 0414

//==========================================================================
///  SCAPI_MQ
//==========================================================================
public class SCAPI_MQ : SCAPI_Base
{
	//----------------------------------------------------------------------
	// [Serializable]
	//----------------------------------------------------------------------
	[System.Serializable]
	public class _MQ_NOTICE_LISTS
	{
		public int id;              // [name:   "mq_id", type:   "int"]
		public string notice_message;    // [name:   "notice_message", type:   "string"]
		public long enabled_at;       // [name:   "enabled_at", type:   "long"]
		public long expired_at;       // [name:   "expired_at", type:   "long"]
	}
	
	/// <summary>
	/// Response for the notice list; RESULT 1 means success.
	/// </summary>
	public class MQ_List
	{
		public int RESULT;            // [name:   "RESULT", type:   "int"]
		public long CURRENT_TIME;       // [name:   "CURRENT_TIME", type:   "long"]
		public List<_MQ_NOTICE_LISTS> MQ_NOTICE_LISTS = new List<_MQ_NOTICE_LISTS>();
	}
	
	public static MQ_List Data;

	public override void Open()
	{
		sc = ServerClient.Instance;
		sc.createConnectGet("/notice/list/mq", null);
	}

	public override bool Done(string res)
	{
		// The parsed list stays in the static Data; nothing else is stored here.
		Data = LitJson.JsonMapper.ToObject<MQ_List>(res);
		UpdateTime(Data.CURRENT_TIME);
		ResultCode(Data.RESULT);
		switch (Data.RESULT)
		{
		case 1:
			return true;
		}
		return false;
	}
}

//========================================
// 
//========================================
public class SCAPI_ItemList : SCAPI_Base
{
	[System.Serializable]
	public class ITEM
	{
		public int id;					// [name: "item_id",				  type: "int"]
		public string item_name;		// [name: "item_name",				type: "string"]
		public int item_type;			// [name: "item_type",				type: "int"]
		public int item_effect;			// [name: "item_effect",			type: "int"]
		public int item_icon;			// [name: "item_icon",				type: "int"]
		public string item_description;	// [name: "item_description",		type: "string"]
	}

	public class _GAME_DATA
	{
		public List<ITEM> gameDataItem = new List<ITEM>();
	}

	public class ItemList
	{
		public int RESULT;			// ["name" : "RESULT", "type" : "int"]
		public _GAME_DATA GAME_DATA;// ["name" : "GAME_DATA", "type" : "_GAME_DATA"]
		public long CURRENT_TIME;	// ["name" : "CURRENT_TIME", "type" : "long"]
	}

	//--------------------

	public static ItemList Data;
  
    public override void Open()
    {
        sc = ServerClient.Instance;
        sc.createConnectGet("/config/gamedata/item", null);
    }
    
    public override bool Done(string res)
    {
        Data = LitJson.JsonMapper.ToObject<ItemList>(res);
        UpdateTime(Data.CURRENT_TIME);
        ResultCode(Data.RESULT);

        switch (Data.RESULT)
        {
        case 1:
            ServerClientDB ascdb = ServerClientDB.Instance;
            // The table is cleared first so that stale items do not remain. A duplicate id in the
            // response makes Dictionary-style Add throw partway through.
            ascdb.ItemInfoTable.Clear();
            foreach(SCAPI_ItemList.ITEM item in Data.GAME_DATA.gameDataItem)
            {
            	var info = new ServerClientDB.ItemInfo();
            	info.id = item.id;
				info.item_name = item.item_name;
				info.item_type = item.item_type;
				info.item_effect = item.item_effect;
				info.item_icon = item.item_icon;
				info.item_description = item.item_description;
				ascdb.ItemInfoTable.Add(info.id, info);
            }
            return true;
        }

        return false;
    }
}
