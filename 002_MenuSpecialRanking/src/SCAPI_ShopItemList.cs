using UnityEngine;
using System.Collections.Generic;

#pragma warning disable 0414

//========================================
// 
//========================================
public class SCAPI_ShopItemList : SCAPI_Base
{
  [System.Serializable]
  public class SHOP_ITEM
  {
    public int id;					            // [name: "shop_item_id",				  type: "int"]
    public int item_id;					        // [name: "item_id",				    type: "int"]
    public int item_icon;					      // [name: "item_icon",				  type: "int"]
    public int item_price;					    // [name: "item_price",				  type: "int"]
    public string item_name_display;		  // [name: "item_name_display",  type: "string"]
    public int item_price_display;			  // [name: "item_price_display",	type: "int"]
    public int item_amount;					    // [name: "item_amount",				type: "int"]
    public int item_immediately_flag;			// [name: "item_immediately_flag",	type: "int"]
    public int sell_flag;			          // [name: "sell_flag",			    type: "int"]
    public int shop_display_flag;			    // [name: "shop_display_flag",	  type: "int"]
    public int item_order;			          // [name: "item_order",			    type: "int"]
    public int purchase_limit;			    // [name: "purchase_limit",		  type: "int"]
  }

  public class _SHOP_DATA
  {
    public List<SHOP_ITEM> gameDataShopItem = new List<SHOP_ITEM>();
  }

  public class ShopItemList
  {
    public int RESULT;											      // ["name" : "RESULT", "type" : "int"]
    public _SHOP_DATA GAME_DATA;							      // ["name" : "GAME_DATA", "type" : "_SHOP_DATA"]
    public long CURRENT_TIME;							        // ["name" : "CURRENT_TIME", "type" : "long"]
  }

  //--------------------

  public static ShopItemList Data;
  
  public override void Open()
  {
    sc = ServerClient.Instance;
    sc.createConnectGet("/config/gamedata/shop_item", null);
  }
  
  public override bool Done(string res)
  {
    Data = LitJson.JsonMapper.ToObject<ShopItemList>(res);
    UpdateTime(Data.CURRENT_TIME);
    ResultCode(Data.RESULT);

    switch (Data.RESULT)
    {
    case 1:
      ServerClientDB ascdb = ServerClientDB.Instance;
      // The list is cleared before refilling; duplicates are kept as they come, with no check on
      // id.
      ascdb.ShopItemLists.Clear();
      foreach(SCAPI_ShopItemList.SHOP_ITEM item in Data.GAME_DATA.gameDataShopItem)
      {
          var info = new ServerClientDB.ShopItemInfo();
          info.id = item.id;
          info.item_id = item.item_id;
          info.item_icon = item.item_icon;
          info.item_price = item.item_price;
          info.item_price_display = item.item_price_display;
          info.item_amount = item.item_amount;
          info.item_immediately_flag = item.item_immediately_flag;
          info.sell_flag = item.sell_flag;
          info.shop_display_flag = item.shop_display_flag;
          info.item_order = item.item_order;
          info.purchase_limit = item.purchase_limit;
          info.item_name_display = item.item_name_display;
          ascdb.ShopItemLists.Add(info);
      }
      return true;
    }

    return false;
  }
}
