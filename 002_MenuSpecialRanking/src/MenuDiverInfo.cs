/*
 * Drives one diver list entry by feeding its header, body and stats components from a saved diver
 * record and the master data looked up by DiverID. Both init methods store the two records, wire
 * the click and press handlers, and then fill the header, body and stats in that order. A record
 * with DiverID 0 is treated as an empty slot. The remaining public methods adjust the display
 * after init: the header variant, the level, the mini layout and the left stars.
 */
using UnityEngine;
using Gallerex.Sdk.Manager;
using Gallerex.GeneralUtil;
using Gallerex.Sdk.Util;
using Gallerex.Sdk.Extensions;

/// <summary>
/// ダイバースクロールリストのアイテム
/// </summary>
public class MenuDiverInfo : MonoBehaviour {

	/// <summary>
	/// The values match DiverInfo_Header.Type by number; Cooperator and Supporter are both 3.
	/// </summary>
	public enum Type
	{
		None = 0,
		Invisible,
		Leader,
		Cooperator
	};
	public enum MODE { NONE = (int)Type.None }

	[SerializeField]
	private GameObject _rootObject;
	[SerializeField]
	private ButtonObject _buttonObject;
	[SerializeField]
	private UIEventTrigger _eventTrigger;
	[SerializeField]
	private DiverInfo_Header _topHeader;
	[SerializeField]
	private DiverInfo_Header _leftHeader;
	[SerializeField]
	private DiverInfo_Body _body;
	[SerializeField]
	private DiverInfo_States _states;

	private SaveData.DiverInfo diverInfo;
	private DiversData.DiverData diverData;
	void Awake()
	{
		// Placeholder records, so that reads such as diverData.rarity in showStarLeft do not hit
		// null before an init call.
		diverInfo = new SaveData.DiverInfo();
		diverData = new DiversData.DiverData();
	}

	/// <summary>
	/// ダイバー情報リストに基づき、アイテムを初期化
	/// </summary>
	public void initWithDiverInfo(SaveData.DiverInfo info)
	{
		this.initWithDiverInfo(info, 0);
	}

	/// <summary>
	/// ダイバー情報リストに基づき、タイプと状態を指定してアイテムを初期化
	/// </summary>
	public void initWithDiverInfo(SaveData.DiverInfo info, int type, bool enablebutton = false)
	{
		// DiverID 0 is an empty slot. The header is reset to variant 0, and unless enablebutton is
		// true, the stars, body and stats are cleared and the handlers removed. The stored records
		// are not replaced.
		if(0 == info.DiverID)
		{
			_topHeader.setMatType((int)MenuDiverInfo.Type.None);

			if (false == enablebutton) 
			{
				setDiverOff();
			}
		}
		else
		{
			diverInfo = info;
			// DiverSets must contain the DiverID, or this lookup fails.
			diverData = SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets[info.DiverID];

			resetEventTrigger();

			setTop(type);
			setBody();
			setStates();
		}
	}

	/// <summary>
	/// ダイバーデータに基づきアイテムを初期化
	/// </summary>
	public void initWithDiverData(DiversData.DiverData data)
	{
		// There is no saved record here, so the level, overdive and stats come from a newly
		// constructed DiverInfo.
		diverInfo = new SaveData.DiverInfo();
		diverData = data;
		
		resetEventTrigger();

		setTop(0);
		setBody();
		setStates();
	}

	/// <summary>
	/// 見出し記号と星の数を指定してセット
	/// </summary>
	void setTop(int type)
	{
		if (diverInfo != null && diverData != null)
		{
			_topHeader.setMatType(type);
			// For example, rarity 4 shows five stars.
			_topHeader.setStars(diverData.rarity + 1);
		}
	}
	/// <summary>
	/// 顔画像と各種フレームを指定してセット
	/// </summary>
	void setBody(int main = (int)ELEMENT.NONE)
	{
		if (diverInfo != null && diverData != null)
		{
			_body.setFaceIcon(diverData.image_id);
			_body.setRarity(diverData.rarity);
			// The main override applies only when it is greater than ELEMENT.NONE. Both calls in
			// this class pass no argument, so the master data's attribution is used.
			_body.setAttribute((int)ELEMENT.NONE < main ? main : diverData.attribution, diverData.attribution_sub);
			_body.setLevel(diverInfo.Level);
			_body.setOverdive(diverInfo.overlap_count);
			// Each init resets the master frame to tier 0. Call setFrameMaster afterwards to show
			// a real tier.
			_body.setMaster();
		}
	}
	/// <summary>
	/// ステータス (HP/攻撃力/回復力)
	/// </summary>
	private void setStates()
	{
		if (diverInfo != null && diverData != null)
		{
			_states.setHP(diverInfo.hp);
			_states.setAtk(diverInfo.atk);
			_states.setHeal(diverInfo.heal);
		}
	}

	public void setFrameMaster(int frame = 0)
	{
		_body.setMaster(frame);
	}

	private void setDiverOff()
	{
		_topHeader.setStars(0);
		_body.setDefault();
		_states.setActive(false);
		// Clearing the handlers lets resetEventTrigger add fresh ones on the next non-empty init.
		_eventTrigger.onClick.Clear();
		_eventTrigger.onPress.Clear();
	}

	private void resetEventTrigger()
	{
		// Handlers are added only when a list is empty, so calling init repeatedly never registers
		// the same button twice.
		if (0 == _eventTrigger.onClick.Count)
		{
			EventDelegate onClickInfo = new EventDelegate(_buttonObject, "onButton");
			_eventTrigger.onClick.Add(onClickInfo);
		}
		if (0 == _eventTrigger.onPress.Count)
		{
			EventDelegate onClickInfo = new EventDelegate(_buttonObject, "onTap");
			_eventTrigger.onPress.Add(onClickInfo);
		}
	}

	/// <summary>
	/// アイテムが表示/見えない
	/// </summary>
	public void showStars(bool flag = false)
	{
		_topHeader.setActive(flag);
	}
	/// <summary>
	/// 見出しをリーダーのものに
	/// </summary>
	public void setLeader()
	{
		_topHeader.setMatType((int)DiverInfo_Header.Type.Leader);
	}
	/// <summary>
	/// 見出しを控えのものに
	/// </summary>
	public void setInvisible()
	{
		_topHeader.setMatType((int)DiverInfo_Header.Type.Invisible);
	}
	/// <summary>
	/// 見出しをサポーターのものに
	/// </summary>
	public void setCooperator()
	{
		_topHeader.setMatType((int)DiverInfo_Header.Type.Supporter);
	}
	/// <summary>
	/// ダイバーレベルをセット
	/// </summary>
	public void setLevel(int level)
	{
		_body.setLevel(level);
	}
	/// <summary>
	/// HP/攻撃力/回復力
	/// </summary>
	public void showStates(bool flag = false)
	{
		_states.setActive(flag);
	}

	/// <summary>
	/// Sets up a placeholder entry coloured only by the given element, with an empty header and
	/// empty stats.
	/// </summary>
	public void initWithDiverElementDefaultInfo(ELEMENT element)
	{
		_topHeader.setDefault();
		_body.setDefault((int)element);
		_states.setDefault();
	}

	public void setMiniMode()
	{
		_topHeader.setActive(false);
		_body.hideLevel();
		showStates(false);
	}

	public void showStarLeft(bool flag = false)
	{
		//このレアリティを持つ星の数を見出しスプライトにセット
		_leftHeader.setActive(true);
		// Reads the stored master data, so it shows a real rarity only after an init call.
		_leftHeader.setStars(diverData.rarity + 1);
	}
}
