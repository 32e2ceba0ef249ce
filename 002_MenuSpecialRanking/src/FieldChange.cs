/*
 * Runs board-altering leader skills. FieldChangeSkill chooses a behaviour from the skill type and
 * checks a combo condition. It then plays the cut-in and schedules delayed field events, whose int
 * argument packs coordinates, element and combo index. Each delegate unpacks that argument and
 * acts on the field, the divers or the enemy attack. mPx, mPy, mIndex and mElem are scratch values
 * overwritten by each check and delegate. posXY carries marked positions from checkPositionLock to
 * delegate_clearPosLock.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class FieldChange : LeaderSkill {
	private int mPx = 0;
	private int mPy = 0;
	private int mIndex = 0;
	private ELEMENT mElem = 0;

	/// <summary>
	/// Returns the index of the first combo entry of elem with at least num blocks, or -1. For
	/// example, entries (A, 3 blocks) and (B, 5 blocks) searched for B with num 4 give 1.
	/// </summary>
	private int checkElementNum(ELEMENT elem, int num) {
		List<ComboInfo> list = SingletonMonoBehaviour<GameSystem>.Instance.field.ComboCtx.ComboInfoList;
		for (int i=0; i<list.Count; ++i) {
			if (elem == list [i].element && list [i].num >= num) {
				return i;
			}
		}

		return -1;
	}

	/// <summary>
	/// Cleared only by delegate_clearPosLock, so a position already stored is not counted again by
	/// a later check.
	/// </summary>
	List<int> posXY = new List<int> ();
	/// <summary>
	/// Counts marked positions of combo blocks that are new to posXY and stores each one. A
	/// position shared by two entries counts once.
	/// </summary>
	private int checkPositionLock(ELEMENT elem) {
		int cnt = 0;
		BlockMarker blockMarker = SingletonMonoBehaviour<GameSystem>.Instance.enemy_manager.blockMarker;
		List<ComboInfo> list = SingletonMonoBehaviour<GameSystem>.Instance.field.ComboCtx.ComboInfoList;
		for (int i = 0; i < list.Count; ++i) {
			for (int j = 0; j < list [i].blocks.Count; ++j) {
				BlockObject block = list [i].blocks[j];
				int x = block.GetX();
				int y = block.GetY();
				if (blockMarker.IsPositionMarker (x, y)) {
					int param = packedParam(x, y, elem, 0);
					if (!posXY.Contains(param)) {
						posXY.Add (param);
						++cnt;
					}
				}
			}
		}

		return cnt;
	}
	/// <summary>
	/// Packs one byte per value: x in bits 0-7, y in 8-15, element in 16-23, index in 24-31. For
	/// example, x 3, y 5, element value 2 and index 1 give 3 + 1280 + 131072 + 16777216 = 16909571.
	/// Values above 255 spill into the next byte.
	/// </summary>
	private int packedParam(int x, int y, ELEMENT elem, int index) {
		return x |
				(y << 8) |
				((int)elem << 16) |
				(index << 24);
	}

	private void unpackParam(int param, ref int x, ref int y, ref ELEMENT elem, ref int index) {
		x = param & 0xFF;
		y = (param >> 8) & 0xFF;
		elem = (ELEMENT)((param >> 16) & 0xFF);
		index = (param >> 24) & 0xFF;
	}

	private void delegate_changeBlock(int param) {
		unpackParam(param, ref mPx, ref mPy, ref mElem, ref mIndex);
		SingletonMonoBehaviour<GameSystem>.Instance.field.LookBlock (mPx, mPy);
		SingletonMonoBehaviour<GameSystem>.Instance.field.GemManager.ChangeBlock (mPx, mPy, mElem, false);
	}

	/// <summary>
	/// If the combo list has fewer entries than the packed index when the event runs, nothing
	/// happens. Otherwise the block is marked selected and appended to that entry.
	/// </summary>
	private void delegate_addBlock(int param) {
		GameFieldObject field = SingletonMonoBehaviour<GameSystem>.Instance.field;

		unpackParam(param, ref mPx, ref mPy, ref mElem, ref mIndex);
		if (mIndex >= field.ComboCtx.ComboInfoList.Count) {
			return;
		}
		BlockObject block = field.GemManager.fieldBlocks [mPx, mPy];
		block.Set (BlockObject.BLOCK_STATUS.BLOCK_SELECTED);
		field.ComboCtx.ComboInfoList [mIndex].blocks.Add (block);
		field.LookBlock (mPx, mPy);
	}

	/// <summary>
	/// param is ch_num, added to every diver's skill gauge.
	/// </summary>
	private void delegate_skillUp(int param) {
		DiverManager mgr = SingletonMonoBehaviour<GameFieldDiverManager>.Instance.diver_manager;
		for (int i=0; i<mgr.GetDiverNum (); ++i) {
			mgr.Diver (i).AddSkillGauge (param);
		}
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE ("goddess_charge");
	}

	private void delegate_unlock(int param) {
		EnemyAttack atk = SingletonMonoBehaviour<GameSystem>.Instance.enemy_atk_manager.GetEnemyAttack ("chain_lock");
		atk.Cancel (param);
	}

	/// <summary>
	/// Ignores param and removes the marker at each stored position, then empties posXY.
	/// </summary>
	private void delegate_clearPosLock(int param) {
		BlockMarker blockMarker = SingletonMonoBehaviour<GameSystem>.Instance.enemy_manager.blockMarker;
		int x=0, y=0, idx = 0;
		ELEMENT elem = ELEMENT.ANY;
		for (int i = 0; i < posXY.Count; ++i) {
			unpackParam (posXY [i], ref x, ref y, ref elem, ref idx);
			blockMarker.RemoveMarkerPos (x, y);
		}
		posXY.Clear ();
	}

	public void FieldChangeSkill() {
		int delay100 = 60;
		int delay200 = 120;

		// Scales the 60 and 120 base delays by the time multiplier. A multiplier of 0.5 gives 30
		// and 60, and the casts truncate fractions.
		delay100 = (int)(60 * SingletonMonoBehaviour<TimeScaleController>.Instance.getMulTime());
		delay200 = (int)(120 * SingletonMonoBehaviour<TimeScaleController>.Instance.getMulTime());

		GameFieldObject field = SingletonMonoBehaviour<GameSystem>.Instance.field;
		switch (skillData.type) {
		case LeaderSkillType.RM_N:
			{
				// A failed check breaks out of the switch, so no cut-in or event happens. The
				// found entry index stays in mIndex for packing.
				if ((mIndex = checkElementNum (skillData.elems [0], skillData.num)) < 0) {
					break;
				}

				CutIn (skillData.slotID, skillData.element, skillData.chF, skillData.name_cutin, skillData.info_cutin, skillData.diverID);
				field.GemManager.RandomPosStatusStart ();
				// Tries ch_num random idle blocks of elems[1], and a failed pick schedules
				// nothing. The packing happens at once, so later changes to mPx and mPy do not
				// alter queued events.
				for (int i = 0; i < skillData.ch_num; ++i) {
					if (field.GemManager.RandomPosStatusElem (ref mPx, ref mPy, BlockObject.BLOCK_STATUS.BLOCK_IDLE, skillData.elems [1], null)) {
						field.SetEvent (delegate_addBlock, packedParam(mPx, mPy, skillData.elems[1], mIndex), delay100, true);
					}
				}
			}
			break;

		case LeaderSkillType.CH_N:
			{
				if ((mIndex = checkElementNum (skillData.elems [0], skillData.num)) < 0) {
					break;
				}

				CutIn (skillData.slotID, skillData.element, skillData.chF, skillData.name_cutin, skillData.info_cutin, skillData.diverID);

				int cnt = 0;
				field.GemManager.RandomPosStatusStart ();
				for (int i = 0; i < skillData.ch_num; ++i) {
					if (field.GemManager.RandomPosStatusElem (ref mPx, ref mPy, BlockObject.BLOCK_STATUS.BLOCK_IDLE, skillData.elems [1], null)) {
						// elems[1] selects the eligible blocks; elems[2] is what they become.
						field.SetEvent (delegate_changeBlock, packedParam(mPx, mPy, skillData.elems[2], 0), delay100, true);
						++cnt;
					}
				}
				if (cnt > 0) {
					field.SetEvent (null, 0, delay200, true);
				}
			}
			break;

		case LeaderSkillType.ST_CH:
			{
				if ((mIndex = checkElementNum (skillData.elems [0], skillData.num)) < 0) {
					break;
				}

				CutIn (skillData.slotID, skillData.element, skillData.chF, skillData.name_cutin, skillData.info_cutin, skillData.diverID);
				field.SetEvent (delegate_skillUp, skillData.ch_num, delay100, true);
			}
			break;

		case LeaderSkillType.UNLOCK: 
			{
				if ((mIndex = checkElementNum (skillData.elems [0], skillData.num)) < 0) {
					break;
				}

				CutIn (skillData.slotID, skillData.element, skillData.chF, skillData.name_cutin, skillData.info_cutin, skillData.diverID);
				field.SetEvent (delegate_unlock, skillData.ch_num, delay100, true);
			}
			break;

		case LeaderSkillType.CLEAR_LOCK:
			{
				// Uses the diver's own element instead of elems and needs at least one newly found
				// marked position.
				if (checkPositionLock (skillData.element) <= 0) {
					break;
				}

				CutIn (skillData.slotID, skillData.element, skillData.chF, skillData.name_cutin, skillData.info_cutin, skillData.diverID);
				field.SetEvent (delegate_clearPosLock, skillData.ch_num, delay100, true);
			}
			break;
		}
	}
}
