/*
 * Places stackable locks on field blocks and wears them down. set_lock_block stores a stack of 1
 * to 3 in the block's hit_count and shows it by activating one of three children on a lock icon.
 * CheckBlockDelete lowers the stack on a cleared cell and its four neighbours. Skill effects,
 * breakLock and Cancel release a lock in one step through release_complete. The block's hit_turn
 * lets each block lose only one stack per clear: ReleaseAttackBlock sets it to 1 and skips blocks
 * already marked, and EndField sets it back to -1.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// ブロック封印
/// </summary>
public class EnemyAttackBlockLock : EnemyAttack {

	/// <summary>
	/// Stack amount added per lock, kept in 1..3 by SetEnemyAttackParam; with the default of 1 an
	/// unlocked block goes from hit_count 0 to 1.
	/// </summary>
	private int lockCount = 1;

#region -override-

	// インスタンス生成
	public EnemyAttackBlockLock() {

	}

	// 破棄
	~EnemyAttackBlockLock() {

	}

	// 更新
	public override void update() {
	}

	/// <summary>
	/// 強制的にロック解除
	/// </summary>
	/// <param name="x"></param>
	/// <param name="y"></param>
	public void breakLock(int x, int y) {
		BlockObject block = getBlock(x, y);
		GameObject effect = block.GetEffect(this);
		// The LOCK flag is cleared whether or not this attack's icon is attached; the effect and
		// hit_count reset only run when the icon exists.
		if (effect != null) {
			// ロック解除時の処理
			release_complete(block, x, y);
		}
		// ロック状態をクリア
		block.Clear(BlockObject.BLOCK_STATUS.BLOCK_LOCK);
	}

	/// <summary>
	/// ロック数のスタック数を減らす
	/// </summary>
	/// <param name="num"></param>
	public override void Cancel(int num) {

		GameFieldObject field = SingletonMonoBehaviour<GameSystem>.Instance.field;

		// ロックしているブロック一覧
		List<BlockObject> lockBlockList = new List<BlockObject>();
		// Scans x 0..6 by y 0..8 and collects each block IsAttackBlock accepts; fieldBlocks is
		// indexed [x, y].
		for (int i = 0; i < 9; i++) {
			for (int j = 0; j < 7; j++) {
				if (IsAttackBlock(j, i)) {//ロック時
					lockBlockList.Add(field.GemManager.fieldBlocks[j, i]);
				}
			}
		}

		// ロック解除
		if (num == 0) {
			// A num of zero releases every collected lock regardless of stack height.
			foreach (BlockObject block in lockBlockList) {
				breakLock(block.GetX(), block.GetY());
			}
		}
		else {
			// Otherwise at most num locks are released; num 5 with 3 locked blocks becomes 3, and
			// the loop ends with the list empty.
			num = Mathf.Min(num, lockBlockList.Count);//リストの数より多く削除できないよーに対策
			while (0 < num) {
				// The integer Range excludes its upper bound, so the index is 0..num-1. Removing
				// the chosen entry keeps one block from being released twice.
				int num2 = UnityEngine.Random.Range(0, num);
				breakLock(lockBlockList[num2].GetX(), lockBlockList[num2].GetY());
				lockBlockList.Remove(lockBlockList[num2]);
				--num;
			}
		}
	}

	/// <summary>
	/// 表示回数の切り替え
	/// </summary>
	private void changeDisp(GameObject obj, int count) {
		// Only the child whose index equals count is active. A stack of 2 passes 1 and shows child
		// 1. A count outside 0..2 hides all three.
		for (int i = 0; i < 3; i++) {
			obj.transform.GetChild(i).gameObject.SetActive((i == count) ? true : false);
		}
	}


	/// <summary>
	/// 敵がブロックを削除したときのチェック
	/// </summary>
	public override void CheckBlockDelete(int x, int y) {
		CheckLockBlockObject(x, y);
	}

	/// <summary>
	/// 爆発などブロック盤面効果配置時の削除チェック
	/// </summary>
	public override void CheckBlockDeleteBySkill(int x, int y) {
		// A skill-placed effect skips the stack and releases the lock at once.
		if (this.IsAttackBlock(x, y)) {
			BlockObject block = getBlock(x, y);
			release_complete(block, x, y);
		}
	}

	/// <summary>
	/// ブロックをロックする
	/// </summary>
	/// <param name="block"></param>
	private void set_lock_block(BlockObject block) {
		// The combined status mask passed to Test decides which blocks cannot take a lock.
		if (block.Test((BlockObject.BLOCK_STATUS.BLOCK_NOBLOCK | BlockObject.BLOCK_STATUS.BLOCK_FIXED | BlockObject.BLOCK_STATUS.BLOCK_BREAK | BlockObject.BLOCK_STATUS.BLOCK_DROP | BlockObject.BLOCK_STATUS.BLOCK_POWER_UP))) {
			// ロック出来ない条件
			return;
		}
		// ３回攻撃済みと同じ条件なので問題ない
		if (block.hit_count == 3) {
			return;
		}
		// ロック完了
		int xpos = block.GetX();
		int ypos = block.GetY();

		// ロック実行前に爆発と闇を削除
		SingletonMonoBehaviour<GameSystem>.Instance.enemy_atk_manager.ClearEnemyAttackBlock(xpos, ypos, "bomb");
		SingletonMonoBehaviour<GameSystem>.Instance.enemy_atk_manager.ClearEnemyAttackBlock(xpos, ypos, "big_bomb");
		SingletonMonoBehaviour<GameSystem>.Instance.enemy_atk_manager.ClearEnemyAttackBlock(xpos, ypos, "poison");

		// ロック前にエフェクトを削除し状態も解除
		block.RemoveEffect(typeof(EnemyAttackBlockBomb), true);
		block.RemoveEffect(typeof(EnemyAttackBlockBigBomb), true);
		block.RemoveEffect(typeof(EnemyAttackPoison), true);

		// The icon is attached with SetEffect before the flag and stack are set; later steps fetch
		// it back with GetEffect(this).
		GameObject effect = CreateLockEffect(xpos, ypos);
		block.SetEffect(this, effect, true);
		block.Set(BlockObject.BLOCK_STATUS.BLOCK_LOCK);
		//ロック数のスタック数をセットする
		block.hit_count = Mathf.Clamp(block.hit_count + lockCount, 1, 3);
		// -1 marks the block as not yet reduced in the current clear. Stack example: hit_count 1
		// with lockCount 3 clamps to 3.
		block.hit_turn = -1;

		// ロック表示設定
		changeDisp(effect, block.hit_count - 1);

		//SE
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("EneLockAppear", 0);
	}

	/// <summary>
	/// ロック用エフェクト発生
	/// </summary>
	private GameObject CreateLockEffect(int x, int y) {
		// The lasting icon sits under PanelGemTop at the cell's local position; the one-shot
		// GEM_LOCK_ON effect is placed from the grid's world point.
		GameObject effect = SingletonMonoBehaviour<GameFieldEffectManager>.Instance.CreateEffect(GameFieldEffectManager.EFFECT_ID.GEM_LOCK, null, ELEMENT.WHITE);
		effect.transform.transform.parent = SingletonMonoBehaviour<GameSystem>.Instance.PanelGemTop.transform;
		effect.transform.localPosition = SingletonMonoBehaviour<GameFieldParam>.Instance.getLocalPosition(x, y);
		effect.transform.localScale = Vector3.one;

		// ロックがかかった時に出るエフェクト
		Vector3 pos = SingletonMonoBehaviour<GameFieldParam>.Instance.getGridScreenToWorldPoint(x, y);
		SingletonMonoBehaviour<GameFieldEffectManager>.Instance.CreateEffect(GameFieldEffectManager.EFFECT_ID.GEM_LOCK_ON, pos, ELEMENT.WHITE);
		return (effect);
	}

	/// <summary>
	/// 周囲のロック数を減らす
	/// </summary>
	private void CheckLockBlockObject(int x, int y) {
		// The cleared cell itself always loses a stack. A neighbour is visited only when its x
		// stays in 0..6 and its y in 0..7.
		ReleaseAttackBlock(x, y);
		if (0 <= (x - 1)) {
			ReleaseAttackBlock(x - 1, y);
		}
		if (7 > (x + 1)) {
			ReleaseAttackBlock(x + 1, y);
		}
		if (0 <= (y - 1)) {
			ReleaseAttackBlock(x, y - 1);
		}
		if (8 > (y + 1)) {
			ReleaseAttackBlock(x, y + 1);
		}
	}

	/// <summary>
	/// ロックがかかってるかどうか?
	/// </summary>
	/// <param name="x"></param>
	/// <param name="y"></param>
	/// <returns></returns>
	private bool IsAttackBlock(int x, int y) {
		BlockObject block = getBlock(x, y);
		// A block counts as locked only with LOCK set and neither GUARD nor POWER_UP set. This
		// keeps out powered-up blocks, which the power-up attack also flags LOCK.
		return (
			block.Test(BlockObject.BLOCK_STATUS.BLOCK_LOCK) &&
			!block.Test(BlockObject.BLOCK_STATUS.BLOCK_GUARD) &&
			block.Test(BlockObject.BLOCK_STATUS.BLOCK_LOCK) &&
			!block.Test(BlockObject.BLOCK_STATUS.BLOCK_POWER_UP)
		) ? true : false;
	}

	/// <summary>
	/// ロック数を減らす
	/// </summary>
	/// <param name="x"></param>
	/// <param name="y"></param>
	public override void ReleaseAttackBlock(int x, int y) {
		if (IsAttackBlock(x, y)) {//ロック時であれば
			BlockObject block = getBlock(x, y);
			// A positive hit_turn means this block already lost a stack in this clear, so
			// overlapping calls from adjacent deletions count once.
			if (0 < block.hit_turn) {
				// 既に削除している(一度の消去に対して複数回削除が発生している)
				return;
			}
			block.hit_turn = 1;//中で-1する（あんまりきれいじゃない）
			block.hit_count--;
			// Stack 3 drops to 2 and the icon shows child 1; stack 1 drops to 0 and the lock is
			// released.
			if (0 < block.hit_count) {
				GameObject effect = block.GetEffect(this);
				if (effect != null) {
					// ロック表示数設定
					changeDisp(effect, block.hit_count - 1);
				}
				// ロック数を減らした時に再生されるエフェクト
				playBreakEffect(x, y);
			}
			else {
				release_complete(block, x, y);
			}
		}
	}

	/// <summary>
	/// ロック解除
	/// </summary>
	/// <param name="block"></param>
	/// <param name="x"></param>
	/// <param name="y"></param>
	private void release_complete(BlockObject block, int x, int y) {
		// The break effect runs before RemoveEffect so playBreakEffect can still read the icon's
		// position.
		GameObject effect = block.GetEffect(this);
		if (effect != null) {
			// ロックを解除するときに再生されるエフェクト
			playBreakEffect(x, y);
			block.RemoveEffect(this, true);
		}
		// Only the LOCK bit is masked off, and other status bits stay; hit_count is zeroed even
		// when no icon is attached.
		block.hit_count = 0;
		BlockObject.BLOCK_STATUS block_status = block.getStatus();
		block_status &= ~BlockObject.BLOCK_STATUS.BLOCK_LOCK;
		block.setStatus(block_status);
	}

	/// <summary>
	/// エフェクト再生
	/// </summary>
	/// <param name="x"></param>
	/// <param name="y"></param>
	private void playBreakEffect(int x, int y) {
		// When the icon is present, the break effect is moved onto its world position, which
		// overrides the grid position set below.
		GameObject lock_effect = SingletonMonoBehaviour<GameSystem>.Instance.field.GemManager.fieldBlocks[x, y].GetEffect(this);

		// ロック解除時に出るエフェクト
		GameObject effect = SingletonMonoBehaviour<GameFieldEffectManager>.Instance.CreateEffect(GameFieldEffectManager.EFFECT_ID.GEM_LOCK_BREAK, null, ELEMENT.WHITE);
		effect.transform.localPosition = SingletonMonoBehaviour<GameFieldParam>.Instance.getGridScreenToWorldPoint(x, y);
		effect.transform.localScale = Vector3.one;
		if (lock_effect != null) {
			effect.transform.position = lock_effect.transform.position;
		}

		// SE
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("EneLockBreak", 0);
	}

	/// <summary>
	/// ロック開始
	/// </summary>
	/// <param name="x"></param>
	/// <param name="y"></param>
	/// <param name="enemy_guid"></param>
	public override void SetEnemyAttack(int x, int y, int enemy_guid) {
		BlockObject block = getBlock(x, y);
		set_lock_block(block);
	}

	/// <summary>
	/// 攻撃パラメータ設定
	/// </summary>
	/// <param name="param"> ロックされるブロック個数 (1～3)</param>
	/// <param name="param_str"></param>
	/// <param name="elem"></param>
	/// <param name="enmy_guid"></param>
	public override void SetEnemyAttackParam(int param, string param_str, ELEMENT elem, int enmy_guid) {
		// Zero or negative falls back to 1, and larger values clamp, so 5 becomes 3.
		if (param > 0) {
			lockCount = Mathf.Clamp(param, 1, 3);
		}
		else{ lockCount = 1; }
	}

	/// <summary>
	/// フィールド終了
	/// </summary>
	public override void EndField() {
		// Sets hit_turn back to -1 so the next clear can reduce stacks again.
		for (int y = 0; y < 7; ++y) {
			for (int x = 0; x < 8; ++x) {
				SingletonMonoBehaviour<GameSystem>.Instance.field.GemManager.fieldBlocks[y, x].hit_turn = -1;
			}
		}
	}

	/// <summary>
	/// ブロックアタックマネージャーの復帰
	/// </summary>
	/// <param name="block"></param>
	/// <param name="x"></param>
	/// <param name="y"></param>
	public override void Restore(BlockObject block, int x, int y) {
		//　セーブ時にロックならロックを復帰
		GameObject effect = CreateLockEffect(x, y);
		// Only the icon is recreated; status bits and hit_count are used as they stand, and the
		// icon shows child hit_count-1.
		block.SetEffect(this, effect, false);

		// ロック表示設定
		changeDisp(effect, block.hit_count - 1);
	}
#endregion -override-
}
