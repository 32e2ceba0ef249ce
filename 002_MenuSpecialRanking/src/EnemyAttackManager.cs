using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// 敵の攻撃マネージャ: 攻撃の種類ごとに１つずつ持ち、盤面の各段階をそれぞれに伝える。
/// 種類の番号(eatkLists の添字)は盤面初期配置(initSetStatus)と攻撃データの prog_id に対応する。
/// </summary>
public class EnemyAttackManager : MonoBehaviour
{
	public enum ATTACK_TYPE
	{
		BOMB = 2,
		FIRE_BOMB = 3,
		BIG_BOMB = 10,
		METEOROID = 14,
	}

	public enum EFFECT
	{
		ADD_TIME,
		SUB_TIME,
	}

	// eatkLists の並び (1:ロック 3:魔女ブレス 16:削除 18:ストローク 24:移動爆弾は呼び出し側が番号で参照する)
	static readonly string[] PROG_IDS = {
		"none", "chain_lock", "bomb", "fire_bomb", "guard", "power_up", "gem_attack", "dust_attack",
		"dust_change", "dust_heal", "big_bomb", "direct_attack", "element_change", "poison", "meteo", "void",
		"break", "inverse_color", "stroke", "charm", "hypnosis", "seal_goddess", "heavy", "turn_quick",
		"moving_bomb", "ratio_attack_current_hp", "ratio_attack_max_hp",
	};
	const int DIRECT_ATTACK = 11;
	const int VOID = 15;
	const int SEAL_GODDESS = 21;

	public int ExtraTurn;
	public int ExtraTurnEnemyGUID;

	EnemyAttack[] lists;
	GameObject[] effects;

	// 攻撃の中には GameSystem.field を使うものがあるので、最初に使うときに作る
	public EnemyAttack[] eatkLists
	{
		get {
			if (lists == null) {
				lists = new EnemyAttack[] {
					new EnemyAttack(), new EnemyAttackBlockLock(), new EnemyAttackBlockBomb(), new EnemyAttackWitchBreathe(),
					new EnemyAttackBlockGuard(), new EnemyAttackBlockPowerUp(), new EnemyAttackGemAttack(), new EnemyAttackDustAttack(),
					new EnemyAttackDustChange(), new EnemyAttackDustHeal(), new EnemyAttackBlockBigBomb(), new EnemyAttackDirectAttack(),
					new EnemyAttackElementChange(), new EnemyAttackPoison(), new EnemyAttackMeteo(), new EnemyAttackVoid(),
					new EnemyAttackBreak(), new EnemyAttackInverseColor(), new EnemyAttackStroke(), new EnemyAttackCharm(),
					new EnemyAttackHypnosis(), new EnemyAttackSealGoddess(), new EnemyAttackHeavy(), new EnemyAttackTurnQuick(),
					new EnemyAttackMovingBomb(), new EnemyAttackRatioAttackCurrentHp(), new EnemyAttackRatioAttackMaxHp(),
				};
				foreach (EnemyAttack a in lists) {
					a.Init();
				}
				effects = new GameObject[] {
					Resources.Load("INGame/add_time") as GameObject,
					Resources.Load("INGame/sub_time") as GameObject,
				};
			}
			return lists;
		}
	}

	public GameObject GetEffect(EFFECT effect)
	{
		return eatkLists != null ? effects[(int)effect] : null;
	}

	// prog_id の番号、不明は -1
	public int GetAttackType(string progId)
	{
		return Array.IndexOf(PROG_IDS, progId);
	}

	public EnemyAttack GetEnemyAttack(string progId)
	{
		int type = GetAttackType(progId);
		return type < 0 ? null : eatkLists[type];
	}

	public void SetEnemyAttackStart(int type, int param, string str, ELEMENT elem, int guid)
	{
		EnemyAttack a = eatkLists[type];
		a.SetEnemyAttackParam(param, str, elem, guid);
		a.SetEnemyAttackStart();
	}

	public void SetEnemyAttack(int x, int y, int type, int guid)
	{
		eatkLists[type].SetEnemyAttack(x, y, guid);
	}

	public void SetEnemyAttackEnd(int type)
	{
		eatkLists[type].SetEnemyAttackEnd();
	}

	// マスに付いている敵の攻撃を外す (type 指定時はその攻撃だけ)
	public void ClearEnemyAttackBlock(int x, int y, string type = null)
	{
		foreach (EnemyAttack a in eatkLists) {
			if (type != null && a != GetEnemyAttack(type)) continue;
			a.ReleaseAttackBlock(x, y);
			a.CheckBlockDeleteBySkill(x, y);
			// 爆弾・毒は消去チェックで外れる
			if (a is EnemyAttackBlockBomb || a is EnemyAttackPoison) {
				a.CheckBlockDelete(x, y);
			}
		}
	}

	public void CheckBlockDelete(int x, int y)
	{
		foreach (EnemyAttack a in eatkLists) {
			a.CheckBlockDelete(x, y);
		}
	}

	public bool IsVoidField(int x, int y)
	{
		return ((EnemyAttackVoid)eatkLists[VOID]).IsVoid(x, y);
	}

	public bool IsChangeField()
	{
		foreach (EnemyAttack a in eatkLists) {
			if (a.IsChangeField()) return true;
		}
		return false;
	}

	public bool IsDirectAttack(int type)
	{
		return type == DIRECT_ATTACK;
	}

	public bool IsAttackNone(int type)
	{
		return type <= 0;
	}

	// 敵ターンの始まり (各攻撃の状態は EndField で戻している)
	public void BeginField()
	{
	}

	void Update()
	{
		if (lists == null) return;
		foreach (EnemyAttack a in lists) {
			a.update();
		}
	}

	// 盤面に変化を起こした攻撃があれば true (各攻撃はターンに１回だけ動く)
	public bool UpdateField()
	{
		foreach (EnemyAttack a in eatkLists) {
			if (a.UpdateField()) return true;
		}
		return false;
	}

	public bool UpdateFieldAfter()
	{
		foreach (EnemyAttack a in eatkLists) {
			if (a.UpdateFieldAfter()) return true;
		}
		return false;
	}

	public void EndField()
	{
		foreach (EnemyAttack a in eatkLists) {
			a.EndField();
		}
	}

	public void BindObject()
	{
		foreach (EnemyAttack a in eatkLists) {
			a.BindObject();
		}
	}

	public void UnbindObject()
	{
		foreach (EnemyAttack a in eatkLists) {
			a.UnbindObject();
		}
	}

	public void CheckFieldBottom(int x, int y)
	{
		foreach (EnemyAttack a in eatkLists) {
			a.CheckFieldBottom(x, y);
		}
	}

	public void OnWriteData(PlayData data)
	{
		PlayData._RESUME_INFO r = data.RESUME_INFO;
		r.extraTurn = ExtraTurn;
		r.extraTurnEnemyGUID = ExtraTurnEnemyGUID;
		r.BOMB = ((EnemyAttackBlockBomb)eatkLists[(int)ATTACK_TYPE.BOMB]).bombList.ConvertAll(b => new EnemyAttackBlockBomb.bombInfo(b));
		r.BIG_BOMB = ((EnemyAttackBlockBomb)eatkLists[(int)ATTACK_TYPE.BIG_BOMB]).bombList.ConvertAll(b => new EnemyAttackBlockBomb.bombInfo(b));
		r.BREATH = ((EnemyAttackWitchBreathe)eatkLists[(int)ATTACK_TYPE.FIRE_BOMB]).wbList.ConvertAll(b => new EnemyAttackWitchBreathe.WitchBreatheItemObject(b));
		r.METEO = ((EnemyAttackMeteo)eatkLists[(int)ATTACK_TYPE.METEOROID]).meteoList.ConvertAll(b => new EnemyAttackMeteo.MeteoItemObject(b));
		r.POISON = ((EnemyAttackPoison)GetEnemyAttack("poison")).poisonList.ConvertAll(b => new EnemyAttackPoison.poisonInfo(b));
		r.VOID = ((EnemyAttackVoid)eatkLists[VOID]).voidList.ConvertAll(b => new EnemyAttackVoid.voidInfo(b));
		r.HEAVY = ((EnemyAttackHeavy)GetEnemyAttack("heavy")).heavyList.ConvertAll(b => new EnemyAttackHeavy.HeavyObject(b));
		r.MOVING_BOMB = ((EnemyAttackMovingBomb)GetEnemyAttack("moving_bomb")).bombList.ConvertAll(b => new EnemyAttackMovingBomb.bombInfo(b));
		r.CHARM = ((EnemyAttackDiverStatusChange)GetEnemyAttack("charm")).statusList;
		r.HYPNOSIS = ((EnemyAttackDiverStatusChange)GetEnemyAttack("hypnosis")).statusList;
		// 封印中だけ残りターンを書く
		bool isSealed = SingletonMonoBehaviour<GameFieldDiverManager>.Instance.diver_manager.IsCondition(DiverManager.PlayerCondition.SealGoddess);
		r.sealTurn = isSealed ? ((EnemyAttackSealGoddess)eatkLists[SEAL_GODDESS]).SealTurn : 0;
	}

	// 盤面と敵の復帰のあとに呼ぶ
	public void OnRestoreData(PlayData data)
	{
		PlayData._RESUME_INFO r = data.RESUME_INFO;
		ExtraTurn = r.extraTurn;
		ExtraTurnEnemyGUID = r.extraTurnEnemyGUID;
		((EnemyAttackBlockBomb)eatkLists[(int)ATTACK_TYPE.BOMB]).bombList = r.BOMB;
		((EnemyAttackBlockBomb)eatkLists[(int)ATTACK_TYPE.BIG_BOMB]).bombList = r.BIG_BOMB;
		((EnemyAttackWitchBreathe)eatkLists[(int)ATTACK_TYPE.FIRE_BOMB]).wbList = r.BREATH;
		((EnemyAttackMeteo)eatkLists[(int)ATTACK_TYPE.METEOROID]).meteoList = r.METEO;
		((EnemyAttackPoison)GetEnemyAttack("poison")).poisonList = r.POISON;
		((EnemyAttackVoid)eatkLists[VOID]).voidList = r.VOID;
		((EnemyAttackHeavy)GetEnemyAttack("heavy")).heavyList = r.HEAVY;
		((EnemyAttackMovingBomb)GetEnemyAttack("moving_bomb")).bombList = r.MOVING_BOMB;
		((EnemyAttackDiverStatusChange)GetEnemyAttack("charm")).statusList = r.CHARM;
		((EnemyAttackDiverStatusChange)GetEnemyAttack("hypnosis")).statusList = r.HYPNOSIS;
		EnemyAttackSealGoddess seal = (EnemyAttackSealGoddess)eatkLists[SEAL_GODDESS];
		int sealTurn = seal.SealTurn;
		seal.SealTurn = r.sealTurn;
		foreach (EnemyAttack a in eatkLists) {
			a.Restore();
		}
		if (r.sealTurn <= 0) {
			seal.SealTurn = sealTurn;
		}
		// ブロックに付く攻撃(盾・パワーアップ・ロック)は見た目を作り直す
		BlockObject[,] blocks = SingletonMonoBehaviour<GameFieldGemManager>.Instance.fieldBlocks;
		foreach (BlockObject b in blocks) {
			string type = b.Test(BlockObject.BLOCK_STATUS.BLOCK_GUARD) ? "guard"
				: b.Test(BlockObject.BLOCK_STATUS.BLOCK_POWER_UP) ? "power_up"
				: b.Test(BlockObject.BLOCK_STATUS.BLOCK_LOCK) ? "chain_lock" : null;
			if (type != null) {
				GetEnemyAttack(type).Restore(b, b.GetX(), b.GetY());
			}
		}
	}
}
