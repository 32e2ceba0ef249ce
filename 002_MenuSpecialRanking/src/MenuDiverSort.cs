using UnityEngine;
using System.Collections.Generic;

// The diver sort popup (popup_diver_sort). Button 1 cancels; buttons 2 to 13 pick SORT_TYPE 1 to
// 12, which is saved and applied to callBackList. The owner's callback runs after either.
public class MenuDiverSort : MonoBehaviour {
	public int callBackParam;
	public List<int> callBackList;
	public callbackSort callBackSortBack;

	public delegate void callbackSort( int idx , int param , List<int> lists);

	// Master-data categories in list order; the one the screen's SortCategory names comes first.
	static readonly string[] categoryOrder = { "diver", "grow_exp", "grow_skill", "grow_evolve", "grow_param" };
	static readonly string[] sortCategoryNames = { null, "diver", "grow_exp", "grow_evolve", "grow_skill", "grow_param" };

	static readonly Dictionary<SORT_TYPE, string> sortNames = new Dictionary<SORT_TYPE, string> {
		{SORT_TYPE.GETORDER, "ms_sort_getorder"}, {SORT_TYPE.USE, "ms_sort_cost"}, {SORT_TYPE.ATTRIBUTE, "ms_sort_attribute"},
		{SORT_TYPE.LEVEL, "ms_sort_level"}, {SORT_TYPE.RARITY, "ms_sort_rarity"}, {SORT_TYPE.OVERDIVE, "ms_sort_overdive"},
		{SORT_TYPE.ATK, "ms_sort_atk"}, {SORT_TYPE.HEAL, "ms_sort_heal"}, {SORT_TYPE.HP, "ms_sort_hp"},
		{SORT_TYPE.TYPE, "ms_sort_type"}, {SORT_TYPE.EXPT, "ms_sort_exp"}, {SORT_TYPE.ID, "ms_sort_id"},
	};

	void Start () {
		ButtonsObject bo = gameObject.GetComponent<ButtonsObject>();
		if( bo != null ) {
			bo.callBackParam = 0;
			bo.callBack = selectCallback;
		}
	}

	public void selectCallback( int idx , int param ) {
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("Result", idx == 1 ? 1 : 0);
		if( idx > 1 && callBackList != null ) {
			MenuDiverInventory inventory = SingletonMonoBehaviour<MenuDiverInventory>.Instance;
			inventory.SortType = (SORT_TYPE)(idx - 1);
			SortDivers( (int)inventory.SortType, callBackList, inventory.bSortOrder );
			SaveData.saveSortParam();
		}
		if( callBackSortBack != null ) {
			callBackSortBack(idx, callBackParam, callBackList);
		}
	}

	public static string SortName(SORT_TYPE sortType) {
		string id;
		// Unknown types give a single space, as the friend sort does.
		return sortNames.TryGetValue(sortType, out id) ? SingletonMonoBehaviour<MessageData>.Instance.Get("menu", id) : " ";
	}

	// Rebuilds ids from the inventory: every diver that passes the filters, its category first,
	// then by sortType (values high to low, attribute, type and id low to high, get order as
	// acquired); order reverses that. Equal keys keep inventory order.
	public static void SortDivers(int sortType, List<int> ids, bool order) {
		MenuDiverInventory inventory = SingletonMonoBehaviour<MenuDiverInventory>.Instance;
		Dictionary<int, DiversData.DiverData> sets = RootController.Instance.diverData.DiverSets;
		string first = sortCategoryNames[(int)inventory.SortCategory];
		ids.Clear();
		for (int index = 1; index < SaveData.Data.diverList.Count; index++) {
			int diverID = SaveData.DiverIndexToDiverID(index);
			if (sets.ContainsKey(diverID) && inventory.PassFilter(sets[diverID])) {
				ids.Add(index);
			}
		}
		System.Func<int, int> category = index => {
			string c = sets[SaveData.DiverIndexToDiverID(index)].category;
			int rank = System.Array.IndexOf(categoryOrder, c);
			return c == first ? -1 : (rank < 0 ? categoryOrder.Length : rank);
		};
		ids.Sort((a, b) => {
			int result = category(a) - category(b);
			if (result == 0) {
				result = sortKey(sortType, a) - sortKey(sortType, b);
				if (order) result = -result;
			}
			return result != 0 ? result : a - b;
		});
	}

	// Ascending key of one inventory index; values shown high to low are negated.
	static int sortKey(int sortType, int index) {
		SaveData.DiverInfo info = SaveData.GetDiverInfoIndex(index);
		DiversData.DiverData data = RootController.Instance.diverData.DiverSets[info.DiverID];
		switch ((SORT_TYPE)sortType) {
		case SORT_TYPE.USE:			return -data.cost;
		case SORT_TYPE.ATTRIBUTE:	return data.attribution;
		case SORT_TYPE.LEVEL:		return -info.Level;
		case SORT_TYPE.RARITY:		return -data.rarity;
		case SORT_TYPE.OVERDIVE:	return -info.overlap_count;
		case SORT_TYPE.ATK:			return -info.atk;
		case SORT_TYPE.HEAL:		return -info.heal;
		case SORT_TYPE.HP:			return -info.hp;
		case SORT_TYPE.TYPE:		return data.type;
		case SORT_TYPE.EXPT:		return -info.Exp;
		case SORT_TYPE.ID:			return info.DiverID;
		default:					return index;
		}
	}
}
