/*
 * Poisons gems on the puzzle field for an enemy attack. SetEnemyAttack checks a cell, shows a drop
 * effect and schedules cbChangeBom, which attaches the poison overlay and records a poisonInfo
 * keyed by block uid. Each turn UpdateField marks those blocks with BLOCK_POISON and the enemy's
 * power and element and queues them for battle, and EndField strips that status again and prunes
 * entries whose blocks left the field. Breaking a poisoned gem through CheckBlockDelete plays the
 * break effect and drops its entry. poisonList is the shared state: Restore rebuilds overlays from
 * it, and the life gauge's poison flag follows whether it is empty.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class EnemyAttackPoison : EnemyAttack
{
	/// <summary>
	/// Record of one poisoned gem; uid finds the block wherever it has moved, and UpdateField
	/// copies power and element onto that block every turn.
	/// </summary>
	public class poisonInfo
	{
		public int uid = -1;
		public int power = 0;
		public ELEMENT element = ELEMENT.NONE;
		public int count = 32;
		public int px = 0;
		public int py = 0;
		public GameObject effect = null;

		public poisonInfo()
		{}

		/// <summary>
		/// Copies uid, power, element and the cell; count keeps its initializer value of 32 and
		/// effect stays null.
		/// </summary>
		public poisonInfo(poisonInfo info)
		{
			this.uid	= info.uid;
			this.power	= info.power;
			this.element= info.element;
			this.px		= info.px;
			this.py		= info.py;
		}
	}
	/// <summary>
	/// Live poisoned blocks: filled by cbChangeBom, pruned by CheckBlockDelete and
	/// UpdateLifeGuageAnimation, and read by UpdateField, EndField and Restore.
	/// </summary>
	public List<poisonInfo> poisonList = new List<poisonInfo>();

	protected GameObject	pfEffect = null;
	protected GameObject	pfSpawn = null;
	protected GameObject	pfClear = null;

	/// <summary>
	/// Scratch coordinates that FindBlock writes through ref, shared by every method here that
	/// looks a block up by uid.
	/// </summary>
	protected int px = 0;
	protected int py = 0;

	/// <summary>
	/// se_posion_clear is reset in EndField, so the break sound plays at most once per turn however
	/// many poisoned gems break.
	/// </summary>
	protected bool	se_posion_set = false;
	protected bool	se_posion_clear = false;

	public EnemyAttackPoison()
	{}

	~EnemyAttackPoison()
	{}

	// 初期化
	override public void Init()
	{
		// Prefabs for the poison overlay, the drop effect shown while the poison is pending, and
		// the break effect; createEffect instantiates them.
		pfEffect	= Resources.Load("INGame/Gem_Poison") as GameObject;
		pfSpawn		= Resources.Load("INGame/Effect_Bom_Drop") as GameObject;
		pfClear		= Resources.Load("INGame/Effect_Poison_Break") as GameObject;
	}

	// Update
	override public void update()
	{
	}

	void cbClearBom(int px, int py)
	{
		// Endエフェクト表示
		createEndEffect(px, py);

		if(!se_posion_clear)
		{
			SoundManager.Instance.PlaySE("ene_poison_clear");
			se_posion_clear = true;
		}
	}
	/// <summary>
	/// Scheduled callback where param is the block uid; the block is looked up again because it may
	/// have moved or vanished during the delay, and then nothing is poisoned.
	/// </summary>
	void cbChangeBom(int param)
	{
		if(!SingletonMonoBehaviour<GameSystem>.Instance.field.GemManager.FindBlock(ref px, ref py, param))
			return;

		// ブロック取得
		BlockObject obj = getBlock(px, py);

		// エフェクト生成
		GameObject ptcl = createEffect(obj.GetX(), obj.GetY(), pfEffect);

		// エフェクト追加
		obj.SetEffect(this, ptcl);

		// Power and element come from the enemy that set the attack, through the enemy_guid that
		// SetEnemyAttack stored on the block.
		EnemyManager em = SingletonMonoBehaviour<GameSystem>.Instance.enemy_manager;
		poisonInfo info = new poisonInfo();
		info.uid = obj.uid;
		info.power = em.GetEnemyPoisonPower(obj.enemy_guid);
		info.element = em.GetEnemyElement(obj.enemy_guid);
		info.effect = ptcl;
		poisonList.Add(info);

		if(!se_posion_set)
		{
			SoundManager.Instance.PlaySE("ene_poison_appear");
			se_posion_set = true;
		}
	}

	GameObject createEffect(int x, int y, GameObject resObj)
	{
		// Each effect becomes a child of the bottom-left panel, sits at the grid cell's local
		// position and takes the prefab's layer.
		GameObject ptcl = NGUITools.AddChild(SingletonMonoBehaviour<GameSystem>.Instance.Panel_BottomLeft, resObj);
		Vector2 position = SingletonMonoBehaviour<GameFieldParam>.Instance.getLocalPosition(x, y);
		ptcl.transform.localPosition = position;
		MenuUtil.SetLayer(ptcl, resObj);
		return ptcl;
	}
	/// <summary>
	/// Spawns the break effect and detaches this attack's overlay from the block; when an overlay
	/// exists, the break effect is moved onto its position so the two line up.
	/// </summary>
	GameObject createEndEffect(int x, int y)
	{
		GameObject ptcl = createEffect(x, y, pfClear);
		BlockObject obj = SingletonMonoBehaviour<GameSystem>.Instance.field.GemManager.fieldBlocks[x, y];

		// エフェクト削除
		GameObject child = obj.GetEffect(this);
		if(child != null)
		{
			ptcl.transform.localPosition = child.transform.localPosition;
		}

		// 敵attackを外す
		obj.RemoveEffect(this);
		return ptcl;
	}

	// フィールド反映
	override public bool UpdateField()
	{
		// b_done limits the field update to once per turn; EndField clears it.
		if(b_done)
			return false;

		bool isBomb = false;

		EnemyManager em = SingletonMonoBehaviour<GameSystem>.Instance.enemy_manager;
		// Entries whose block FindBlock cannot locate are skipped here and only pruned later in
		// UpdateLifeGuageAnimation.
		for(int i = poisonList.Count-1 ; i >= 0 ; i--)
		{
			if(SingletonMonoBehaviour<GameSystem>.Instance.field.GemManager.FindBlock(ref px, ref py, poisonList[i].uid))
			{
				BlockObject block = getBlock(px, py);
				block.enemy_power = poisonList[i].power;
				block.enemy_element = poisonList[i].element;
				block.playDamageSE = delegate(){
					SoundManager.Instance.PlaySE("ene_poison_damage");
				};
				block.attackEffect = GameFieldEffectManager.EFFECT_ID.PTCL_ENEMY_POISON;
				block.Set(BlockObject.BLOCK_STATUS.BLOCK_POISON);
				// 戦闘用リストに追加
				if(!SingletonMonoBehaviour<GameSystem>.Instance.field.enemyAttackBlockselList.Contains(block))
				{
					// The Contains check keeps each block in the battle list at most once.
					SingletonMonoBehaviour<GameSystem>.Instance.field.enemyAttackBlockselList.Add(block);
				}
				// Set when at least one poisoned block was marked, and returned as the method's
				// result.
				isBomb = true;
			}
		}

		b_done = true;

		return isBomb;
	}

	/// <summary>
	/// ライフゲージの毒演出の更新
	/// </summary>
	private void UpdateLifeGuageAnimation()
	{
		// ライフゲージ
		var obj = SingletonMonoBehaviour<GameSystem>.Instance.Panel_Bottom.transform.Find("life_guage").gameObject;
		if(obj != null)
		{
			// フィールドのブロック一覧
			var fieldBlocks = from b in SingletonMonoBehaviour<GameSystem>.Instance.field.GemManager.fieldBlocks.Cast<BlockObject>()
							  select b;

			// フィールドに存在しなくなったブロックの毒情報を集める
			var del = new List<poisonInfo>();
			// Entries are collected first and removed afterwards, because removing inside this
			// foreach would break the enumerator. Example: with uids 5 and 9 listed and only 5 on
			// the field, 9 is dropped and the gauge keeps its poison look.
			foreach(var p in poisonList)
			{
				var poison_info = p;
				if(fieldBlocks.FirstOrDefault(b => b.uid == poison_info.uid) == null)
				{
					del.Add(poison_info);
				}
			}

			// 毒リストから消す
			foreach(var d in del)
			{
				poisonList.Remove(d);
			}

			// まだリスト内に残っている物が居るなら毒状態のゲージを表示
			if(poisonList.Count > 0)
			{
				MenuUtil.SetBool(obj, null, "poison", true);
			}
			else
			{
				MenuUtil.SetBool(obj, null, "poison", false);
			}
		}
	}

	// ターン終了時のフィールド反映
	override public void EndField()
	{
		// Re-arms the once-per-turn break sound.
		se_posion_clear = false;

		// Lets UpdateField run again next turn.
		b_done = false;

		// The poison status lasts one turn: it is stripped here and applied again by UpdateField,
		// while the overlay and the list entry remain.
		for(int i = poisonList.Count-1 ; i >= 0 ; i--)
		{
			if(SingletonMonoBehaviour<GameSystem>.Instance.field.GemManager.FindBlock(ref px, ref py, poisonList[i].uid))
			{
				BlockObject block = getBlock(px, py);
				block.Clear(BlockObject.BLOCK_STATUS.BLOCK_POISON);
			}
		}


		// ゲージ演出更新
		UpdateLifeGuageAnimation();

	}

	// 操作部分設定
	override public void SetEnemyAttack(int x, int y, int enemy_guid)
	{
		// すでに攻撃セットされていたらバツ
		BlockObject obj = getBlock(x, y);

		// 主回線・演出・ゲートは無視
		if(obj.Test(BlockObject.BLOCK_STATUS.BLOCK_FIXED | BlockObject.BLOCK_STATUS.BLOCK_ANIM |
					BlockObject.BLOCK_STATUS.BLOCK_GATE))
		{
			return;
		}
		
		// A block that already carries this attack's overlay is skipped, so a cell is never
		// poisoned twice.
		GameObject ptcl = obj.GetEffect(this);
		if(ptcl != null)
			return;

		// 通常ジェム以外ダメ
		if(!ElementUtil.IsGem(obj.element))
			return;

		// Stored so cbChangeBom can look up the enemy's power and element; the SetEvent below
		// fires cbChangeBom with the block uid after a delay of 15.
		obj.enemy_guid = enemy_guid;

		// 待機状態で確定エフェクト作成
		createEffect(obj.GetX(), obj.GetY(), pfSpawn);

		// 予約設定
		SingletonMonoBehaviour<GameSystem>.Instance.field.SetEvent(cbChangeBom, obj.uid, 15, true);

		// ゲージ演出更新
		UpdateLifeGuageAnimation();
	}

	// 通常のブロックンブレイクしたときのやつ
	override public void CheckBlockDelete(int x, int y)
	{
		BlockObject obj = getBlock(x, y);
		GameObject ptcl = obj.GetEffect(this);
		// Only blocks carrying this attack's overlay count as poisoned.
		if(ptcl == null)
			return;

		obj.Clear(BlockObject.BLOCK_STATUS.BLOCK_POISON);

		foreach(var poison in poisonList)
		{
			if(poison.uid != obj.uid)
				continue;

			// Endエフェクト表示
			cbClearBom(x, y);

			// エフェクト削除
			obj.RemoveEffect(this);

			// Returning right after Remove keeps the foreach from advancing over the changed list.
			poisonList.Remove(poison);
			return;
		}
	}

	// リストア
	override public void Restore()
	{
		foreach(var poison in poisonList)
		{
			// Only entries whose block can still be found get a fresh poison overlay.
			if(SingletonMonoBehaviour<GameSystem>.Instance.field.GemManager.FindBlock(ref px, ref py, poison.uid))
			{
				SingletonMonoBehaviour<GameSystem>.Instance.field.GemManager.fieldBlocks[px, py].SetEffect(this, createEffect(px, py, pfEffect));
			}
		}

		// ゲージ演出更新
		UpdateLifeGuageAnimation();
	}
}
