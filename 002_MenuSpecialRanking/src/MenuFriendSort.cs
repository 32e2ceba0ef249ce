/*
 * Orders a friend search result by sorting a list of indices into the static searchFriendInfoList
 * rather than the FriendInfo objects. selectCallback is registered on ButtonsObject in Start and
 * maps button indices 2 to 11 onto sort IDs 1 to 10, plays a sound and sorts callBackList in place
 * before notifying callBackSortBack. Each sort first refills the index list with 0..Count-1. It
 * then sorts with a comparer: category rank first and a descending stat after that, except
 * attribute order, which compares element first and category after. The list to sort against has
 * to be stored first, through the three-argument SortFriends or directly.
 */
using UnityEngine;
using System.Collections.Generic;

public class MenuFriendSort : MonoBehaviour {
	/// <summary>
	/// Shared by every instance and by the static sort methods; the comparers index into it with
	/// the values in the list being sorted.
	/// </summary>
	[HideInInspector][SerializeField]public static System.Collections.Generic.List<SaveData.FriendInfo> searchFriendInfoList = null;
	[HideInInspector][SerializeField]public int callBackParam;
	/// <summary>
	/// Index list that selectCallback sorts in place and hands back through callBackSortBack.
	/// </summary>
	[HideInInspector][SerializeField]public List<int> callBackList;
	[HideInInspector][SerializeField]public callbackSort callBackSortBack;
	
	[HideInInspector][SerializeField]public delegate void callbackSort( int idx , int param , List<int> lists);
	
	// Use this for initialization
	void Awake () {
	}
	void Start () {
		ButtonsObject bo = gameObject.GetComponent<ButtonsObject>();
		if( bo != null ) {
			bo.callBackParam = 0;
			bo.callBack = selectCallback;
		}
	}
	
	// Update is called once per frame
	void Update () {
	}
	
	/// <summary>
	/// Button 1 plays sound variant 1 and does not sort; every other index plays variant 0. Indices
	/// outside 2 to 11 leave the list unsorted. callBackSortBack still runs even when sorting was
	/// skipped because a list was null.
	/// </summary>
	public void selectCallback( int idx , int param ) {
		if( callBackList != null && searchFriendInfoList != null ) {
			switch( idx ) {
			case 1: SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("Result",1); break;
			default: SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("Result",0); break;
			}
			switch( idx ) {
			case 1:
				break;
			case 2:		// 入手順
				SortFriends( 1 , callBackList );
				break;
			case 3:		// 属性
				SortFriends( 2 , callBackList );
				break;
			case 4:		// Lv順
				SortFriends( 3 , callBackList );
				break;
			case 5:		// コスト
				SortFriends( 4 , callBackList );
				break;
			case 6:		// HP順
				SortFriends( 5 , callBackList );
				break;
			case 7:		// 攻撃力順
				SortFriends( 6 , callBackList );
				break;
			case 8:		// レアリティ
				SortFriends( 7 , callBackList );
				break;
			case 9:		// 回復順
				SortFriends( 8 , callBackList );
				break;
			case 10:		// 最終ログイン
				SortFriends( 9 , callBackList );
				break;
			case 11:		// プレイヤーランク
				SortFriends( 10 , callBackList );
				break;
			}
		}
		if( callBackSortBack != null ) {
			callBackSortBack(idx,callBackParam,callBackList);
		}
	}
	
	/**
	 * 入手順ソート補助用
	 */
	static void SortFriendsGetOrder(List<int> slists) {
		// "Get order" is just the search list's own order: with 3 friends the list becomes [0, 1,
		// 2]. Every other sort starts from this too.
		slists.Clear();
		for( int idx = 0; idx < searchFriendInfoList.Count; idx++) {
			slists.Add(idx);
		}
	}
	/*
	 * カテゴリ順ソート比較
	 * リターン子供がでかければプラス子供が小さければマイナス
	 */
	static int compareCategory( int a , int b ) {
		// Ranks categories as diver 10, grow_exp 8, grow_skill 6, grow_evolve 4, grow_param 2 and
		// anything else 0. Returning bc - ac puts higher ranks first. For example, a diver against
		// a grow_exp gives 8 - 10 = -2, so the diver sorts ahead.
		int ac = 0;
		int bc = 0;
		SaveData.FriendInfo fa = searchFriendInfoList[a];
		DiversData.DiverData da = SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets[fa.DiverID];
		SaveData.FriendInfo fb = searchFriendInfoList[b];
		DiversData.DiverData db = SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets[fb.DiverID];
		
		if( da.category == "diver" ) ac = 10;
		else
		if( da.category == "grow_exp" ) ac = 8;
		else
		if( da.category == "grow_skill" ) ac = 6;
		else
		if( da.category == "grow_evolve" ) ac = 4;
		
		if( da.category == "grow_param" ) ac = 2;
		if( db.category == "diver" ) bc = 10;
		else
		if( db.category == "grow_exp" ) bc = 8;
		else
		if( db.category == "grow_skill" ) bc = 6;
		else
		if( db.category == "grow_evolve" ) bc = 4;
		
		if( db.category == "grow_param" ) bc = 2;
		return bc - ac;
	}
	
	/*
	 * 属性順ソート
	 */
	static int compareAttribute( int a , int b ) {
		SaveData.FriendInfo fa = searchFriendInfoList[a];
		DiversData.DiverData da = SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets[fa.DiverID];
		SaveData.FriendInfo fb = searchFriendInfoList[b];
		DiversData.DiverData db = SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets[fb.DiverID];
		int cat = compareCategory(a,b);
		// Attribution sorts ascending, so attribution 0 against 2 gives -2 and the first one
		// leads. Only ties in attribution fall back to category rank.
		if( da.attribution-db.attribution == 0 ) return cat;
		return da.attribution-db.attribution;
	}
	static void SortFriendsAttribute(List<int> slists) {
		SortFriendsGetOrder(slists);
		slists.Sort( compareAttribute );
	}

	/*
	 * レベル順ソート
	 */
	static int compareLevelMax( int a , int b ) {
		SaveData.FriendInfo fa = searchFriendInfoList[a];
		SaveData.FriendInfo fb = searchFriendInfoList[b];
		int cat = compareCategory(a,b);
		// Inside one category, higher level comes first: levels 10 and 20 give 20 - 10 = 10, so
		// the level 20 friend sorts ahead.
		if( cat == 0 ) return fb.Level-fa.Level;
		return cat;
	}
	static void SortFriendsLevel(List<int> slists) {
		SortFriendsGetOrder(slists);
		slists.Sort( compareLevelMax );
	}

	/*
	 * コスト順ソート
	 */
	static int compareCost( int a , int b ) {
		SaveData.FriendInfo fa = searchFriendInfoList[a];
		DiversData.DiverData da = SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets[fa.DiverID];
		SaveData.FriendInfo fb = searchFriendInfoList[b];
		DiversData.DiverData db = SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets[fb.DiverID];
		int cat = compareCategory(a,b);
		// Within a category, the higher cost from the diver master data comes first.
		if( cat == 0 ) return db.cost-da.cost;
		return cat;
	}
	static void SortFriendsCost(List<int> slists) {
		SortFriendsGetOrder(slists);
		slists.Sort( compareCost );
	}
	
	/*
	 * HP順
	 */
	static int compareHP( int a , int b ) {
		SaveData.FriendInfo fa = searchFriendInfoList[a];
		// HP, attack and heal are read from a DiverInfo built from each FriendInfo, and the
		// conversion is redone on every comparison.
		SaveData.DiverInfo da = SaveData.GetFriendInfoToDiverInfo(fa);
		SaveData.FriendInfo fb = searchFriendInfoList[b];
		SaveData.DiverInfo db = SaveData.GetFriendInfoToDiverInfo(fb);
		int cat = compareCategory(a,b);
		if( cat == 0 ) return db.hp-da.hp;
		return cat;
	}
	static void SortFriendsHP(List<int> slists) {
		SortFriendsGetOrder(slists);
		slists.Sort( compareHP );
	}
	
	/*
	 * Atk順
	 */
	static int compareAtk( int a , int b ) {
		SaveData.FriendInfo fa = searchFriendInfoList[a];
		SaveData.DiverInfo da = SaveData.GetFriendInfoToDiverInfo(fa);
		SaveData.FriendInfo fb = searchFriendInfoList[b];
		SaveData.DiverInfo db = SaveData.GetFriendInfoToDiverInfo(fb);
		int cat = compareCategory(a,b);
		if( cat == 0 ) return db.atk-da.atk;
		return cat;
	}
	static void SortFriendsAtk(List<int> slists) {
		SortFriendsGetOrder(slists);
		slists.Sort( compareAtk );
	}
	
	/*
	 * Rarity順
	 */
	static int compareRarity( int a , int b ) {
		SaveData.FriendInfo fa = searchFriendInfoList[a];
		DiversData.DiverData da = SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets[fa.DiverID];
		SaveData.FriendInfo fb = searchFriendInfoList[b];
		DiversData.DiverData db = SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets[fb.DiverID];
		int cat = compareCategory(a,b);
		// Within a category, the higher rarity comes first.
		if( cat == 0 ) return db.rarity-da.rarity;
		return cat;
	}
	static void SortFriendsRarity(List<int> slists) {
		SortFriendsGetOrder(slists);
		slists.Sort( compareRarity );
	}
	
	/*
	 * Heal順
	 */
	static int compareHeal( int a , int b ) {
		SaveData.FriendInfo fa = searchFriendInfoList[a];
		SaveData.DiverInfo da = SaveData.GetFriendInfoToDiverInfo(fa);
		SaveData.FriendInfo fb = searchFriendInfoList[b];
		SaveData.DiverInfo db = SaveData.GetFriendInfoToDiverInfo(fb);
		int cat = compareCategory(a,b);
		if( cat == 0 ) return db.heal-da.heal;
		return cat;
	}
	static void SortFriendsHeal(List<int> slists) {
		SortFriendsGetOrder(slists);
		slists.Sort( compareHeal );
	}
	
	/*
	 * LastPlay順
	 */
	static int compareLastPlay( int a , int b ) {
		SaveData.FriendInfo fa = searchFriendInfoList[a];
		SaveData.FriendInfo fb = searchFriendInfoList[b];
		int cat = compareCategory(a,b);
		// The difference is cast to int, and the larger PlayTime sorts first within a category.
		if( cat == 0 ) return (int)(fb.PlayTime-fa.PlayTime);
		return cat;
	}
	static void SortFriendsLastPlay(List<int> slists) {
		SortFriendsGetOrder(slists);
		slists.Sort( compareLastPlay );
	}

	/*
	 * PlayerRank順
	 */
	static int comparePlayerRank( int a , int b ) {
		SaveData.FriendInfo fa = searchFriendInfoList[a];
		SaveData.FriendInfo fb = searchFriendInfoList[b];
		int cat = compareCategory(a,b);
		// Within a category, the higher player rank comes first.
		if( cat == 0 ) return fb.Rank-fa.Rank;
		return cat;
	}
	static void SortFriendsPlayerRank(List<int> slists) {
		SortFriendsGetOrder(slists);
		slists.Sort( comparePlayerRank );
	}

	/*
	 * フレンドソート時にGeyOrderで取得した検索フレンドのリスト
	 */
	public static void SortFriends(int sortID, List<int> slists,List<SaveData.FriendInfo> search_lists ) {
		// Stores the list for the comparers to read, then sorts with the two-argument overload.
		searchFriendInfoList = search_lists;
		SortFriends(sortID,slists);
	}
	
	/*
	 * フレンドソート
	 * ソートIDは1入手順 2属性順 3Lv順 4コスト順 5HP順 6Atk順 7ﾚｱﾘﾃｨ順 8回復順 9最終ﾛｸﾞｲﾝ順 10ﾌﾟﾚｲﾔｰﾗﾝｸ順
	 */
	public static void SortFriends(int sortID, List<int> slists) {
		// An unknown sortID leaves slists as it was.
		switch( sortID ) {
		case 1:
				SortFriendsGetOrder(slists);
				break;
		case 2:
				SortFriendsAttribute(slists);
				break;
		case 3:     
				SortFriendsLevel(slists);
				break;
		case 4:
				SortFriendsCost(slists);
				break;
		case 5:
				SortFriendsHP(slists);
				break;
		case 6:
				SortFriendsAtk(slists);
				break;
		case 7:
				SortFriendsRarity(slists);
				break;
		case 8:
				SortFriendsHeal(slists);
				break;
		case 9:
				SortFriendsLastPlay(slists);
				break;
		case 10:
				SortFriendsPlayerRank(slists);
				break;
		}
		// Stored even when sortID matched no case.
		SaveData.Data.FriendSortID = sortID;
	}
	
	/*
	 * ソート方法を取得
	 */
	public static string SortName(int sortID) {
		// Maps sort IDs 1 to 10 to their display text from the "menu" message table; any other ID
		// gives a single space.
		switch( sortID ) {
		case 1:
			return SingletonMonoBehaviour<MessageData>.Instance.Get("menu","ms_sort_getorder");
		case 2:
			return SingletonMonoBehaviour<MessageData>.Instance.Get("menu","ms_sort_attribute");
		case 3:     
			return SingletonMonoBehaviour<MessageData>.Instance.Get("menu","ms_sort_level");
		case 4:
			return SingletonMonoBehaviour<MessageData>.Instance.Get("menu","ms_sort_cost");
		case 5:
			return SingletonMonoBehaviour<MessageData>.Instance.Get("menu","ms_sort_hp");
		case 6:
			return SingletonMonoBehaviour<MessageData>.Instance.Get("menu","ms_sort_atk");
		case 7:
			return SingletonMonoBehaviour<MessageData>.Instance.Get("menu","ms_sort_rarity");
		case 8:
			return SingletonMonoBehaviour<MessageData>.Instance.Get("menu","ms_sort_heal");
		case 9:
			return SingletonMonoBehaviour<MessageData>.Instance.Get("menu","ms_sort_lastplay");
		case 10:
			return SingletonMonoBehaviour<MessageData>.Instance.Get("menu","ms_sort_rank");
		}
		return " ";
	}
}
