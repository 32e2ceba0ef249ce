/*
 * Writes and lays out a "value/max" label pair, with an optional leading level label and "+over"
 * label, under a UI object. Init resets every static field, finds the child objects under obj or
 * under its child named tag, then update sets texts and colours and set_max_potion places the
 * labels from left to right. All state is static, so each Init replaces what the previous call
 * set.
 */
using System;
using UnityEngine;


public class MenuValueDisp {
	static GameObject valueObj,valueMaxObj,valueMaxOverObj;
	static bool offsetMove;
	static bool bOver;
	static int valueOffset;
	static bool ancValue;

	private static GameObject levelObj = null;

	public static void Init(GameObject obj , string tag , string value_name , string value_max_name , int value , int value_max , string level_name = null , int value_offset = 0
							,bool b_ancvalue = false , bool b_over = false , string value_max_over_name = null , int value_max_over = 0) {
		Transform tra;

		tra = obj.transform;

		levelObj = null;
		valueObj = null;
		valueMaxObj = null;
		valueMaxOverObj = null;
		offsetMove = false;
		valueOffset = value_offset;
		bOver = b_over;
		ancValue = b_ancvalue;

		// The searched transform is either obj or its child tag; if it is itself a label, its
		// width starts valueOffset, so a width of 80 with value_offset 0 gives 80.
		if ( tag == null ) {
			// 横１行
			UIWidget wid = tra.GetComponent<UIWidget>();
			if ( wid != null ) {
				if ( tra.GetComponent<UILabel>() != null ) {
					wid.ResizeCollider();
					valueOffset += wid.width;
					offsetMove = true;
				}
			}
			if ( level_name != null ) {
				// Each named child has to exist, since gameObject is read straight off the result
				// of Find.
				levelObj = tra.Find(level_name).gameObject;
			}
			valueObj = tra.Find(value_name).gameObject;
			valueMaxObj = tra.Find(value_max_name).gameObject;
			valueMaxOverObj = ( value_max_over_name == null ) ? null : tra.Find(value_max_over_name).gameObject;
		} else {
			// 縦並び
			Transform movetra = tra.Find(tag);
			UIWidget wid = movetra.GetComponent<UIWidget>();
			if ( wid != null ) {
				if ( movetra.GetComponent<UILabel>() != null ) {
					wid.ResizeCollider();
					valueOffset += wid.width;
					offsetMove = true;
				}
			}
			if ( level_name != null ) {
				levelObj = movetra.Find(level_name).gameObject;
			}
			valueObj = movetra.Find(value_name).gameObject;
			valueMaxObj = movetra.Find(value_max_name).gameObject;
			valueMaxOverObj = ( value_max_over_name == null ) ? null : movetra.Find(value_max_over_name).gameObject;
		}

		update(value,value_max,value_max_over);
		set_max_potion();
	}

	static void update(int value , int value_max , int value_max_over) {
		// Red only when over-colouring is on and the value exceeds the max, as in 105/100.
		Color col = ( bOver && value > value_max ) ? Color.red : Color.white;
		MenuUtil.LabelTextColor(valueObj , null , value.ToString() , col);
		MenuUtil.LabelTextColor(valueMaxObj , null , String.Format("/{0}",value_max) , col);
		if (valueMaxOverObj != null) {
			MenuUtil.LabelText(valueMaxOverObj , null , String.Format("+{0}",value_max_over), false);
			// The over label is hidden when value_max_over is zero or less.
			valueMaxOverObj.SetActive( value_max_over > 0 );
		}
	}

	/// <summary>
	/// Places labels left to right: a level label is moved to valueOffset when offsetMove is set,
	/// or else its own x becomes the base offset, and its width is then added to valueOffset.
	/// </summary>
	static void set_max_potion() {
		float offset = 0;

		if (levelObj != null) {
			if (offsetMove) {
				levelObj.transform.localPosition = new Vector2(valueOffset,levelObj.transform.localPosition.y);
			} else {
				offset = levelObj.transform.localPosition.x;
			}
			valueOffset += levelObj.GetComponent<UIWidget>().width;
		}

		UILabel lbl = valueObj.GetComponent<UILabel>();
		valueObj.GetComponent<UIWidget>().ResizeCollider();
		if ( lbl ) {
			// In anchored mode the value label keeps its position and only the max label moves.
			if (ancValue) {
				// 左揃えで最大数は右にかたよらない
				valueMaxObj.transform.localPosition = new Vector2(
							offset + valueObj.transform.localPosition.x + valueOffset + valueObj.GetComponent<UIWidget>().width ,
							valueMaxObj.transform.localPosition.y);
			} else {
				// With offset 0, valueOffset 80 and a value width of 30, the value goes to x = 80
				// and the max to x = 110.
				valueObj.transform.localPosition = new Vector2(offset + valueOffset,valueObj.transform.localPosition.y);

				valueMaxObj.transform.localPosition = new Vector2(
							offset + valueOffset + valueObj.GetComponent<UIWidget>().width ,
							valueMaxObj.transform.localPosition.y);
			}
		}
	}
	public static void InitHaveCard(GameObject obj){
		// Anchored layout and over-colouring are on, so a count above CardMax turns red.
		Init(obj,"have_diver","value","value_max",SaveData.Data.diverList.Count-1,SaveData.Data.CardMax,null,0,true , true , null , 0);
	}
	/// <summary>
	/// Uses the defaults, so a cost above partyCost is not coloured red.
	/// </summary>
	public static void InitCost(GameObject obj,int totalCost){
		Init(obj,"cost","cost_value","cost_value_max",totalCost,SaveData.Data.partyCost);
	}
}
