/*
 * Builds a leader-selection screen of five slots, one per element, each showing that element's
 * saved leader diver or a default placeholder. Start clones the slot prefab under a parent, checks
 * each saved leader against the diver data, and resets any that no longer match. Clicking a slot
 * sets the shared diver inventory's filter and attribute sort, then asks the formation root to
 * open the diver list for that slot.
 */
using UnityEngine;

public class MenuLeaderSelect : MonoBehaviour
{
	private void Start()
	{
		Menu.MenuSubRoot.showItemResources(-425f);
		// The formation root is looked up among the parent's children; if it is absent, the back
		// and slot clicks do nothing.
		this.menuFomationRoot = base.transform.parent.GetComponentInChildren<MenuFormationRoot>();
		ButtonObject component = base.GetComponentInChildren<ButtonObject>();
		if (component)
		{
			component.enableBack();
			component.callBack = delegate(int index, int param)
			{
				this.OnClick_BackButton();
			};
		}
		// The positions, callbacks and elements arrays are parallel by slot index; for example,
		// slot 1 sits at (-90, 111), uses the Red handler and ELEMENT.RED.
		float[,] positions = new float[,]
		{
			{
				0f,
				-180f
			},
			{
				-90f,
				111f
			},
			{
				90f,
				111f
			},
			{
				-180f,
				-180f
			},
			{
				180f,
				-180f
			}
		};
		EventDelegate.Callback[] callbacks = new EventDelegate.Callback[]
		{
			new EventDelegate.Callback(this.OnClick_DiverSelect_White),
			new EventDelegate.Callback(this.OnClick_DiverSelect_Red),
			new EventDelegate.Callback(this.OnClick_DiverSelect_Blue),
			new EventDelegate.Callback(this.OnClick_DiverSelect_Green),
			new EventDelegate.Callback(this.OnClick_DiverSelect_Purple)
		};
		ELEMENT[] elements = new ELEMENT[]
		{
			ELEMENT.WHITE,
			ELEMENT.RED,
			ELEMENT.BLUE,
			ELEMENT.GREEN,
			ELEMENT.PURPLE
		};
		// The count of 5 must match the length of all three arrays.
		for (int i = 0; i < 5; i++)
		{
			GameObject gameObject = NGUITools.AddChild(this.m_diverPearent, this.m_diverInfo);
			gameObject.transform.localPosition = new Vector3(positions[i, 0], positions[i, 1], 1f);
			MenuDiverInfo diverInfo = gameObject.GetComponent<MenuDiverInfo>();
			// A stored value of -1 (INVALID_LEADER_ID) means no leader is saved for this slot.
			if (SaveData.GetElementLeader(i) == -1)
			{
				diverInfo.initWithDiverElementDefaultInfo(elements[i]);
			}
			else
			{
				SaveData.DiverInfo diverInfoIndex = SaveData.GetDiverInfoIndex(SaveData.DiverInventoryIDToIndex(SaveData.GetElementLeader(i)));
				DiversData.DiverData diverData = SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets[diverInfoIndex.DiverID];
				// If the diver data is missing, or its attribution no longer equals the slot's
				// element, the save entry is cleared and the slot shows the default.
				if (diverData == null || diverData.attribution != (int)elements[i])
				{
					SaveData.UpdateElementLeader(i, -1);
					diverInfo.initWithDiverElementDefaultInfo(elements[i]);
				}
				else
				{
					diverInfo.initWithDiverInfo(diverInfoIndex);
				}
			}
			UIEventTrigger trigger = gameObject.GetComponent<UIEventTrigger>();
			EventDelegate.Add(trigger.onClick, callbacks[i]);
		}
	}

	private void OnClick_BackButton()
	{
		if (this.menuFomationRoot)
		{
			this.menuFomationRoot.BackToRoot();
		}
	}

	private void OnClick_DiverSelect_White()
	{
		// The filter strings do not follow slot order: White passes "5" here but slot 0 below.
		SingletonMonoBehaviour<MenuDiverInventory>.Instance.ElementSortFilter = 5.ToString();
		this.OnClick_DiverSelect(0);
	}

	private void OnClick_DiverSelect_Red()
	{
		SingletonMonoBehaviour<MenuDiverInventory>.Instance.ElementSortFilter = 2.ToString();
		this.OnClick_DiverSelect(1);
	}

	private void OnClick_DiverSelect_Blue()
	{
		SingletonMonoBehaviour<MenuDiverInventory>.Instance.ElementSortFilter = 3.ToString();
		this.OnClick_DiverSelect(2);
	}

	private void OnClick_DiverSelect_Green()
	{
		SingletonMonoBehaviour<MenuDiverInventory>.Instance.ElementSortFilter = 4.ToString();
		this.OnClick_DiverSelect(3);
	}

	private void OnClick_DiverSelect_Purple()
	{
		SingletonMonoBehaviour<MenuDiverInventory>.Instance.ElementSortFilter = 6.ToString();
		this.OnClick_DiverSelect(4);
	}

	/// <summary>
	/// element is the slot index 0–4, not an ELEMENT value.
	/// </summary>
	private void OnClick_DiverSelect(int element)
	{
		SingletonMonoBehaviour<MenuDiverInventory>.Instance.SortType = SORT_TYPE.ATTRIBUTE;
		if (this.menuFomationRoot)
		{
			this.menuFomationRoot.GoToDiverList(element);
		}
	}

	public const int INVALID_LEADER_ID = -1;

	[SerializeField]
	private GameObject m_diverInfo;

	[SerializeField]
	private GameObject m_diverPearent;

	private MenuFormationRoot menuFomationRoot;
}
