/*
 * Records each combo's blocks, element, multiplier level and skill power, and keeps them in a list
 * that is handed out in list order. Get marks the first uncharged entry as charged but leaves it
 * in the list. Pop removes the front entry, and PopDefault removes the first entry at the default
 * multiplier that has no skill power.
 */
using UnityEngine;
using System.Collections.Generic;

public class ComboInfo
{
	public int num;
	public int heal_num;
	public int multi_level;
	public float skillPow;
	public string name;
	public int slotID;
	public bool charged;
	public ELEMENT element = ELEMENT.NONE;
	public List<BlockObject> blocks = new List<BlockObject> ();
}

/* 一度に残っているコンボ情報を格納する
 * リストとして、ドライバが持つ
 * そのリストを現在処理すべき場所を持つ人が取り出して、描画＆ダメージ、回復処理を取り扱う
 * */
public class ComboInfoLists
{
	public int ComboDefaultPow;
	public int ComboAddPow = 1;
	public List<ComboInfo> ComboInfoList = new List<ComboInfo>();
	/// <summary>
	/// Only indices 0 to 5 are cleared by ResetElementCount; index 6 keeps its value.
	/// </summary>
	public int[] ElementCount = new int[7];
	public bool All = false;
	public int EventCount = 0;

	public void Reset()
	{
		this.ComboInfoList.Clear();
		EventCount = 0;
	}

	public void ResetEvent()
	{
		EventCount = 0;
	}

	public void ResetElementCount()
	{
		for (int i = 0; i < 6; ++i) {
			this.ElementCount [i] = 0;
		}
	}

	public void ClearNone()
	{
		// Walks backwards so that removing an entry does not skip the next one. Entries with no
		// blocks and no skill power are dropped.
		for(int i = this.ComboInfoList.Count - 1; i >= 0; --i) {
			ComboInfo comboInfo = this.ComboInfoList[i];
			if(comboInfo.blocks.Count <= 0 && comboInfo.skillPow <= 0.0f) {
				this.ComboInfoList.Remove(comboInfo);
			}
		}
	}

	public bool Empty()
	{
		return this.ComboInfoList.Count == 0 ? true : false;
	}

	/// <summary>
	/// Returns true when every entry is charged, and also when the list is empty.
	/// </summary>
	public bool ChargeEmpty()
	{
		foreach (ComboInfo info in this.ComboInfoList) {
			if( info.charged == false ) {
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// Returns null when all entries are charged.
	/// </summary>
	public ComboInfo Get()
	{
		foreach (ComboInfo info in this.ComboInfoList) {
			if( info.charged == false ) {
				info.charged = true;
				return info;
			}
		}
		return null;
	}

	public ComboInfo Get(ELEMENT element)
	{
		foreach (ComboInfo info in this.ComboInfoList) {
			if( info.charged == false && info.element == element ) {
				info.charged = true;
				return info;
			}
		}
		return null;
	}

	public ComboInfo Pop()
	{
		if (this.ComboInfoList.Count == 0) {
			return null;
		}
		
		ComboInfo info = this.ComboInfoList [0];
		
		this.ComboInfoList.Remove (info);
		
		return info;
	}

	public int TotalComboCount()
	{
		int total = 0;
		foreach(ComboInfo combo in this.ComboInfoList) {
			total += combo.blocks.Count;
		}
		return total;
	}

	public float TotalComboSkillRate()
	{
		float total = 0.0f;
		foreach(ComboInfo combo in this.ComboInfoList) {
			total += combo.skillPow;
		}
		return total;
	}

	/// <summary>
	/// Returns right after Remove, so the foreach never advances over the changed list.
	/// </summary>
	public ComboInfo PopDefault()
	{
		foreach (ComboInfo comboInfo in this.ComboInfoList) {
			if (comboInfo.multi_level == this.ComboDefaultPow && comboInfo.skillPow <= 0.0f) {
				this.ComboInfoList.Remove (comboInfo);
				return comboInfo;
			}
		}
		return null;
	}
}
