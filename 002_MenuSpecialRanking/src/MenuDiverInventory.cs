using System.Collections.Generic;

// Sort and filter settings of the diver lists, kept across screens, and the lists they give.
// Filters hold FILTER_* values as strings, "1" meaning all. SortCategory names the category the
// current screen lists first.
public class MenuDiverInventory : SingletonMonoBehaviour<MenuDiverInventory>
{
	const string FILTER_ALL = "1";

	public SORT_TYPE SortType { get; set; } = SORT_TYPE.GETORDER;
	public SORT_CATEGORY SortCategory { get; set; }
	public bool bSortOrder;
	public string ElementSortFilter = FILTER_ALL;
	public string RaritySortFilter = FILTER_ALL;
	public string CategorySortFilter = FILTER_ALL;

	// ELEMENT by FILTER_ELEMENT value (RED 2, BLUE 3, GREEN 4, WHITE 5, PURPLE 6).
	static readonly Dictionary<string, ELEMENT> filterElements = new Dictionary<string, ELEMENT> {
		{"2", ELEMENT.RED}, {"3", ELEMENT.BLUE}, {"4", ELEMENT.GREEN}, {"5", ELEMENT.WHITE}, {"6", ELEMENT.PURPLE},
	};
	// Master-data category by FILTER_CATEGORY value; ETC (6) is any category not named here.
	static readonly Dictionary<string, string> filterCategories = new Dictionary<string, string> {
		{"2", "grow_exp"}, {"3", "grow_evolve"}, {"4", "grow_skill"}, {"5", "grow_param"},
	};

	void Start()
	{
		// The settings saveSortParam stored.
		SaveData.GameData data = SaveData.Data;
		bSortOrder = data.bSortOrder;
		ElementSortFilter = data.ElementSortFilter;
		RaritySortFilter = data.RaritySortFilter;
		CategorySortFilter = data.CategorySortFilter;
		SortType = (SORT_TYPE)data.SortType;
	}

	// Fills list with the inventory indices that pass the filters, sorted by SortType.
	public void updateDiverInventory(List<int> list)
	{
		MenuDiverSort.SortDivers((int)SortType, list, bSortOrder);
	}

	// The same for the parameter power-up materials only.
	public void updateDiverInventoryParameter(List<int> list)
	{
		updateDiverInventory(list);
		list.RemoveAll(index => !MenuUtil.isParamCategory(SaveData.DiverIndexToDiverID(index)));
	}

	// Every diver with master data, in inventory order, ignoring the filters.
	public void setDefaultDiverList(List<int> list)
	{
		list.Clear();
		for (int index = 1; index < SaveData.Data.diverList.Count; index++) {
			if (RootController.Instance.diverData.DiverSets.ContainsKey(SaveData.DiverIndexToDiverID(index))) {
				list.Add(index);
			}
		}
	}

	public void restoreDiverFilterALL()
	{
		ElementSortFilter = RaritySortFilter = CategorySortFilter = FILTER_ALL;
	}

	public void restoreDiverCategoryFilter()
	{
		CategorySortFilter = FILTER_ALL;
	}

	public void restoreDiverRarityFilter()
	{
		RaritySortFilter = FILTER_ALL;
	}

	// Whether a diver of this master data passes the element, rarity and category filters.
	public bool PassFilter(DiversData.DiverData data)
	{
		if (ElementSortFilter != FILTER_ALL && filterElements.ContainsKey(ElementSortFilter)
			&& data.attribution != (int)filterElements[ElementSortFilter]) {
			return false;
		}
		// FILTER_RARITY: ONE (2) is rarity 0.
		int rarity;
		if (RaritySortFilter != FILTER_ALL && int.TryParse(RaritySortFilter, out rarity) && data.rarity != rarity - (int)FILTER_RARITY.ONE) {
			return false;
		}
		if (CategorySortFilter != FILTER_ALL) {
			string category;
			if (filterCategories.TryGetValue(CategorySortFilter, out category)) {
				return data.category == category;
			}
			return !filterCategories.ContainsValue(data.category);
		}
		return true;
	}
}
