using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 爆弾の起動時間をを早めるインターフェース
/// </summary>
public interface ITurnQuick
{
	/// <summary>
	/// 起動時間を早める
	/// </summary>
	/// <param name="count">遅延</param>
	/// <param name="turn">時間短縮</param>
	/// <param name="action">時間短縮するブロックを引数にしたアクション</param>
	void TurnQuick(int count, int turn ,Action<BlockObject> action);
}

/// <summary>
/// ボム等の爆弾の起動時間を早める敵の技
/// </summary>
public class EnemyAttackTurnQuick : EnemyAttack
{
	/// <summary>
	/// 遅延
	/// </summary>
	int count;
	/// <summary>
	/// 時間短縮
	/// </summary>
	int turn;
	/// <summary>
	/// エフェクトのキャッシュ
	/// </summary>
	GameObject effect;
	/// <summary>
	/// エフェクトのキャッシュ
	/// </summary>
	GameObject Effect
	{
		// Loaded lazily on first access and cached after that.
		get { return effect??
					(effect = SingletonMonoBehaviour<GameSystem>.Instance.enemy_atk_manager.GetEffect(EnemyAttackManager.EFFECT.ADD_TIME)); }
	}

	/// <summary>
	/// 加減対象リスト
	/// </summary>
	List<ITurnQuick> targetList = new List<ITurnQuick>();

	/// <summary>
	/// 文字列設定値
	/// </summary>
	Dictionary<string, string> Params = new Dictionary<string, string>();

	/// <summary>
	/// コンストラクタ
	/// </summary>
	public EnemyAttackTurnQuick(){}

	/// <summary>
	/// デストラクタ
	/// </summary>
	~EnemyAttackTurnQuick(){}

	/// <summary>
	/// アップデート処理
	/// </summary>
	override public void update()
	{
	}

	/// <summary>
	/// パラメータ設定
	/// </summary>
	/// <param name="param">設定値</param>
	/// <param name="param_str">文字列設定値</param>
	/// <param name="elem">エレメント</param>
	/// <param name="enmy_guid">敵GUID</param>
	override public void SetEnemyAttackParam(int param, string param_str, ELEMENT elem, int enmy_guid)
	{
		targetList.Clear();
		Params = StringParser.Parse(param_str);

		// 数値変換
		if (!Int32.TryParse(Params["count"],out this.count)) new Exception("設定値が不正です");
		if (!Int32.TryParse(Params["turn"],out this.turn)) new Exception("設定値が不正です");
		// ターゲットに設定されている爆弾を検索
		var targetNames = Params["target"].Split('|');

		var eatkLists = SingletonMonoBehaviour<GameSystem>.Instance.enemy_atk_manager.eatkLists;

		// ターゲットとして判定する項目
		foreach (var n in targetNames)
		{
			switch (n)
			{
				case "bomb":
					// The 'as' cast adds null if the attack at that slot does not implement
					// ITurnQuick.
					targetList.Add(eatkLists[ (int)EnemyAttackManager.ATTACK_TYPE.BOMB ] as ITurnQuick);
					break;
				case "big_bomb":
					targetList.Add(eatkLists[(int)EnemyAttackManager.ATTACK_TYPE.BIG_BOMB] as ITurnQuick);
					break;
				case "fire_bomb":
					targetList.Add(eatkLists[(int)EnemyAttackManager.ATTACK_TYPE.FIRE_BOMB] as ITurnQuick);
					break;
				case "meteo":
					targetList.Add(eatkLists[(int)EnemyAttackManager.ATTACK_TYPE.METEOROID] as ITurnQuick);
					break;
			}
		}
	}

	/// <summary>
	/// ターゲット時間早の増減
	/// </summary>
	override public void SetEnemyAttackStart()
	{
		// Each target calls ShowEffect for every block whose timer it shortened.
		foreach (var target in targetList)
			target.TurnQuick(count,turn, o => ShowEffect(o));
	}

	/// <summary>
	/// ターン終了処理
	/// </summary>
	override public void EndField()
	{
		b_done = false;
	}

	/// <summary>
	/// エフェクト表示
	/// </summary>
	/// <param name="block">表示するブロック</param>
	void ShowEffect(BlockObject block)
	{
		var effect = SingletonMonoBehaviour<GameSystem>.Instance.enemy_atk_manager.GetEffect(EnemyAttackManager.EFFECT.SUB_TIME);
		var ptcl = NGUITools.AddChild(SingletonMonoBehaviour<GameSystem>.Instance.Panel_BottomLeft, effect);
		MenuUtil.SetLayer(ptcl, effect.layer);
		var pos = block.position;
		ptcl.transform.localPosition = SingletonMonoBehaviour<GameFieldParam>.Instance.getLocalPosition(pos.x, pos.y);
		MenuUtil.LabelText(ptcl, "panel/label_root/add_time", turn.ToString());
	}
}
