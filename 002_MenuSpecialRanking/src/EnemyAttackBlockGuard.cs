/*
 * Puts enemy guard shields on field blocks and shows how many each enemy holds. setGuardBlock
 * removes bomb and poison attacks from the cell, attaches a shield icon, locks the block and
 * raises that enemy's count in guardBlockCount. ReleaseAttackBlock reverses this when a guarded
 * block is deleted. Both paths end in update_guard_count, which destroys surplus count markers and
 * re-spaces the rest through sort_guard_count. Released icons wait in deleteList and are destroyed
 * one per frame by update.
 */
using UnityEngine;
using System.Collections.Generic;

public class EnemyAttackBlockGuard : EnemyAttack {

	private enum EFFECT : int
	{
		GUARD_LOGO = 0,
		GUARD_COUNT = 1,
		GUARD_COUNT_ZAKO = 2,
		NUM,
	}

	/** ガード数表示MAX数 */
	private const int GUARD_NUM = 5;
	/** ガードカウント表示数 */
	private const int GUARD_COUNT_NUM = 8;

	/// <summary>
	/// Indexed by EFFECT values; NUM sets the array size.
	/// </summary>
	private GameObject[] pfEffect  = new GameObject[(int)EFFECT.NUM];	// エフェクトリソース
	private GameObject   pfIcon;										// ガードアイコン
	private GameObject guardLogo;
	/// <summary>
	/// The boss marker row, with at most GUARD_COUNT_NUM markers; guard_pos_base keeps each
	/// marker's position at creation.
	/// </summary>
	private GameObject[] guardCount  = new GameObject[GUARD_COUNT_NUM];
	/// <summary>
	/// Markers of regular enemies, stored flat at enemy_index * GUARD_COUNT_NUM + i; for example,
	/// enemy 2 marker 3 is slot 19.
	/// </summary>
	private GameObject[] guardCountS = new GameObject[GUARD_NUM*GUARD_COUNT_NUM];
	private List<GameObject> deleteList = new List<GameObject>();


	/// <summary>
	/// Shield counts by enemy index; guardIsBoss records which marker row each index uses.
	/// </summary>
	private int[] guardBlockCount     = new int[GUARD_NUM];		// 敵の攻撃ブロック数(盾数カウント)
	private bool[] guardIsBoss        = new bool[GUARD_NUM];
	private Vector3[] guard_pos_base  = new Vector3[GUARD_COUNT_NUM];	// ガード数表示の座標
	private bool se_guard_set;
	private bool se_break_set;


	/// <summary>
	/// コンストラクタ
	/// </summary>
	public EnemyAttackBlockGuard() {
		// リソースの登録
		pfEffect[(int)EFFECT.GUARD_LOGO] = Resources.Load("chara/dmg_gauard_logo") as GameObject;
		pfEffect[(int)EFFECT.GUARD_COUNT] = Resources.Load("chara/dmg_guard_count") as GameObject;
		pfEffect[(int)EFFECT.GUARD_COUNT_ZAKO] = Resources.Load("chara/dmg_guard_count_zako") as GameObject;
		pfIcon = Resources.Load("chara/st_dmg_guard_w") as GameObject;

		deleteList.Clear();
		for(int i = 0; i < GUARD_NUM; ++i){
			guardBlockCount[i] = 0;
		}
	}

	/// <summary>
	/// フレーム更新
	/// </summary>
	public override void update() {
		// Destroys at most one queued icon per frame, oldest first.
		if (deleteList.Count > 0){
			GameObject obj;
			obj = deleteList[0];
			Object.Destroy(obj);
			deleteList.RemoveAt(0);
		}

		// Clearing this every frame limits the appear sound to once per frame.
		se_guard_set = false;
	}

	public override void CheckBlockDelete(int x, int y)
	{
		CheckGuardBlockObject(x, y);
	}

	/// <summary>
	/// 攻撃状態をセット ガードブロック
	/// </summary>
	/// <param name="block">Block.</param>
	/// <param name="enemy_guid">Enemy guid.</param>
	private void setGuardBlock(BlockObject block, int enemy_guid, bool bTest = true) {
		// Restore passes false so a shield can be reapplied without the status check.
		if (bTest) {
			// 盾状態かロック状態、削除もしくは攻撃状態中ならなにもしない
			if (block.Test (
				BlockObject.BLOCK_STATUS.BLOCK_DELETE |
					BlockObject.BLOCK_STATUS.BLOCK_ORBIT |
					BlockObject.BLOCK_STATUS.BLOCK_LOCK |
					BlockObject.BLOCK_STATUS.BLOCK_MOVE |
					BlockObject.BLOCK_STATUS.STEALTH)) {
				return;
			}
		}
		int x = block.GetX();
		int y = block.GetY();
		int elemnt = (int)block.getElement();
		//その座標について、他の属性の攻撃のブロックを何もない状態に戻す
		SingletonMonoBehaviour<GameSystem>.Instance.enemy_atk_manager.ClearEnemyAttackBlock(x, y, "bomb");
		SingletonMonoBehaviour<GameSystem>.Instance.enemy_atk_manager.ClearEnemyAttackBlock(x, y, "big_bomb");
		SingletonMonoBehaviour<GameSystem>.Instance.enemy_atk_manager.ClearEnemyAttackBlock(x, y, "poison");
		block.RemoveEffect (typeof(EnemyAttackBlockBomb), true);
		block.RemoveEffect (typeof(EnemyAttackBlockBigBomb), true);
		block.RemoveEffect (typeof(EnemyAttackPoison), true);
		//盾の作成
		GameObject effect = CreateGuardEffect (elemnt, x, y);
		// 盾の情報を設定する。
		block.SetEffect(this, effect, false);//RemoveEffectも兼ねて
		//敵情報を設定する。
		block.setStatus (block.getStatus() | BlockObject.BLOCK_STATUS.BLOCK_LOCK | BlockObject.BLOCK_STATUS.BLOCK_GUARD);
		// LOCK and GUARD are set together here and cleared together in ReleaseAttackBlock. The
		// guid tells ReleaseAttackBlock which enemy's count to lower.
		block.enemy_guid = enemy_guid;

		int index = SingletonMonoBehaviour<GameSystem>.Instance.enemy_manager.GetEnemyIndex(enemy_guid);
		//カウントに加算する。
		++guardBlockCount[index];
		// Markers shown are capped at GUARD_COUNT_NUM, so a tenth shield still shows 8.
		int disp_guard_cnt = Mathf.Min( guardBlockCount[index] , GUARD_COUNT_NUM );
		bool is_boss = SingletonMonoBehaviour<GameSystem>.Instance.enemy_manager.IsBoss(enemy_guid);
		guardIsBoss[index] = is_boss;
		if (is_boss) {
			// The logo is made once and destroyed when a boss's count reaches 0. It takes the
			// boss's x on screen but keeps its prefab y.
			if (guardLogo == null) {
				//ガードロゴの制作
				effect = NGUITools.AddChild( SingletonMonoBehaviour<GameSystem>.Instance.Panel_TopBottom, pfEffect [(int)EFFECT.GUARD_LOGO] );
				if (effect != null) {
					guardLogo = effect;
						
					Vector2 vec2_init_pos = guardLogo.transform.position;
		
					Vector3 boss_disp_pos = SingletonMonoBehaviour<GameSystem>.Instance.enemy_manager.GetEnemyDispPos( index );
					guardLogo.transform.position = new Vector2( boss_disp_pos.x, vec2_init_pos.y );
				}
			}

			// ボス個数
			GameObject boss_root = GameObject.Find("Boss_Connecters");
			if (boss_root) {
				// Creates only the missing markers up to the capped count, so repeated calls add
				// just new ones. Each one records its base position for sort_guard_count.
				for (int i = 0; i < disp_guard_cnt; i++) {
					if (guardCount [i] == null) {
						effect = NGUITools.AddChild (boss_root, pfEffect [(int)EFFECT.GUARD_COUNT]);
						if (effect != null) {
							guardCount [i] = effect;
							guard_pos_base[i] = effect.transform.position;
						}
					}
				}
			}
		}else{
			// 雑魚個数
			GameObject root = GameObject.Find("Enemy_Connecters");
			if (root) {
				// Each regular enemy has its own block of slots, parented under its connector by a
				// one-based number; index 0 goes under Enemy_Connect_01.
				int start = (index * GUARD_COUNT_NUM);
				for (int i = 0; i < disp_guard_cnt; i++) 
				{
					int idx = start+i;
					if (guardCountS [idx] == null) 
					{
						GameObject parent = root.transform.Find(string.Format("ip4_offset/Enemy_Connect_0{0}",index+1)).gameObject;
						effect = NGUITools.AddChild (parent, pfEffect [(int)EFFECT.GUARD_COUNT_ZAKO]);
						if (effect != null) {
							guardCountS [idx] = effect;
						}
					}
				}
			}
		}
		if( !se_guard_set ) {
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("ene_osawari_appear");
			se_guard_set = true;
		}
		// Destroys surplus markers and re-spaces the rest for the new count.
		update_guard_count(index);
	}

	/**
	 * ガードエフェクトを作成する
	 */
	private GameObject CreateGuardEffect(int element, int x, int y) {
		// ガードアイコン作成
		Vector2 pos = SingletonMonoBehaviour<GameFieldParam>.Instance.getLocalPosition(x ,y);
		Vector3 local_pos = new Vector3(pos.x, pos.y, 0);
		GameObject icon_obj = NGUITools.AddChild(SingletonMonoBehaviour<GameSystem>.Instance.Panel_BottomLeft, pfIcon);
		icon_obj.transform.localPosition = local_pos;

		// A white field effect plays at the same spot, but only the icon is returned and stored on
		// the block.
		GameObject effectObj = SingletonMonoBehaviour<GameFieldEffectManager>.Instance.CreateEffect(GameFieldEffectManager.EFFECT_ID.ENEMY_GUARD_GEM, local_pos, ELEMENT.WHITE);
		effectObj.transform.parent = SingletonMonoBehaviour<GameSystem>.Instance.Panel_BottomLeft.transform;
		effectObj.transform.localPosition = local_pos;
		effectObj.transform.localScale = Vector3.one; //効果エフェクトのサイズ調整
		return icon_obj;
	}

	/// <summary>
	/// ガードブロックの状態を確認する
	/// </summary>
	/// <param name="px"></param>
	/// <param name="py"></param>
	private void CheckGuardBlockObject( int px,int py ) {
		ReleaseAttackBlock( px, py );
	}

	/// <summary>
	/// 攻撃ブロックが壊れた時の処理
	/// </summary>
	/// <param name="x"></param>
	/// <param name="y"></param>
	public override void ReleaseAttackBlock( int x, int y ) {
		//盾じゃなければ、即座に抜ける。
		if (!getBlock(x, y).Test (BlockObject.BLOCK_STATUS.BLOCK_GUARD)) {
			return;
		}

		// ブロック、エフェクトの取得
		BlockObject block   = getBlock( x, y );
		// The icon leaves the block at once, but update destroys it on a later frame, so the
		// endflag animation can start first.
		GameObject effect   = block.GetEffect(this);
		if (effect != null) {
			//削除待ちリストに登録
			//削除アニメをさせて消す。
			Animator anime = effect.transform.Find ("Sprite_st_dmg_guard").GetComponent<Animator>();
			if (anime != null) {
				anime.SetBool ("endflag", true);
			}
			// 自コンポーネントから情報を削除
			block.RemoveEffect (this, true);
			deleteList.Add(effect);
		}

		BlockObject.BLOCK_STATUS s = block.getStatus();
		// Clears only LOCK and GUARD and keeps the other status bits.
		s &= ~(BlockObject.BLOCK_STATUS.BLOCK_LOCK|BlockObject.BLOCK_STATUS.BLOCK_GUARD);
		block.setStatus(s);
		int enemy_guid = block.enemy_guid;
		int index = SingletonMonoBehaviour<GameSystem>.Instance.enemy_manager.GetEnemyIndex(enemy_guid);
		// Uses the guid stored by setGuardBlock to find which enemy's count to lower.
		--guardBlockCount[index];

		update_guard_count(index);

		//エフェクト発生
		Vector3 centerPos = SingletonMonoBehaviour<GameFieldParam>.Instance.getGridScreenToWorldPoint(x, y);
		GameObject breakEffect = SingletonMonoBehaviour<GameFieldEffectManager>.Instance.CreateEffect(
			GameFieldEffectManager.EFFECT_ID.ENEMY_GUARD_BREAK, centerPos, ELEMENT.WHITE);
		// The break effect starts at the cell's world point and is moved onto the icon when there
		// is one.
		if (effect != null) {
			breakEffect.transform.position = effect.transform.position;
		}

		// SE
		if (guardBlockCount[index] <= 0) {
			// This enemy's last shield is gone: play the break sound and, for a boss, remove the
			// logo. Otherwise the partial-break sound plays once per attack phase, until EndField
			// re-arms it.
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("ene_osawari_break");
			if(SingletonMonoBehaviour<GameSystem>.Instance.enemy_manager.IsBoss(enemy_guid)) {
				if(guardLogo != null) {
					Object.Destroy (guardLogo);
					guardLogo = null;
				}
			}
		}else if( !se_break_set ) {
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("ene_osawari_breakall" );
			se_break_set = true;
		}

	}

	/// <summary>
	/// Centres the markers in a row in screen space through the NGUI camera. half starts at
	/// -(n-1)*offset/2, so three boss markers with an offset of 12 shift by -12, 0 and +12 pixels.
	/// </summary>
	private void sort_guard_count(bool is_boss, int enemy_index, int guard_count_num) {
		GameObject camera_obj = GameObject.Find("NGUICamera");
		Camera camera = camera_obj.GetComponent<Camera> ();
		if( is_boss ) {
			float offset = 12f;
			float half = (guard_count_num - 1) * offset * -0.5f;
			for( int i = 0 ; i < guard_count_num ; ++i ) {
				if( guardCount[i] != null ) {
					// Each boss marker shifts from its own recorded base position, while regular
					// markers below all start from the enemy's connect position.
					Vector2 screen_guard_pos = camera.WorldToScreenPoint( guard_pos_base[i] );
					screen_guard_pos = new Vector2( screen_guard_pos.x + half, screen_guard_pos.y );
					Vector3 world_guard_pos = camera.ScreenToWorldPoint( new Vector3( screen_guard_pos.x, screen_guard_pos.y, 0 ) );

					guardCount[i].transform.position = world_guard_pos;
					half += offset;
				}
			}
		}else{
			float offset = 8f;
			float half = (guard_count_num - 1) * offset * -0.5f;
			int start = (enemy_index * GUARD_COUNT_NUM);
			Vector2 pos = SingletonMonoBehaviour<GameSystem>.Instance.enemy_manager.GetEnemyConnectPos(enemy_index);

			for( int i = 0 ; i < guard_count_num ; ++i ) {
				int idx = start+i;
				if( guardCountS[idx] != null ) {

					Vector2 screen_guard_pos = camera.WorldToScreenPoint(pos);
					screen_guard_pos = new Vector2( screen_guard_pos.x + half , screen_guard_pos.y );
					Vector3 world_guard_pos = camera.ScreenToWorldPoint(new Vector3(screen_guard_pos.x, screen_guard_pos.y, 0));

					guardCountS[idx].transform.position = world_guard_pos;
					half += offset;
				}
			}
		}
	}

	private void update_guard_count( int enemy_index ) {
		// Markers at or past the shown count are destroyed with a break effect; dropping from 4
		// shields to 3 removes marker 3.
		int disp_guard_count = Mathf.Min (guardBlockCount[enemy_index], GUARD_COUNT_NUM);
		if (guardIsBoss[enemy_index]) {
		for (int i = 0; i < GUARD_COUNT_NUM; ++i) {
			if (disp_guard_count <= i && guardCount [i] != null) {
				SingletonMonoBehaviour<GameFieldEffectManager>.Instance.CreateEffect(
					GameFieldEffectManager.EFFECT_ID.ENEMY_GUARD_BREAK, guardCount[i].transform.position, ELEMENT.WHITE);
				Object.Destroy(guardCount [i]);
				guardCount [i] = null;
			}
		}
		// The boss markers are re-spaced only when enemy_index belongs to the boss.
		sort_guard_count (true, enemy_index, disp_guard_count);
		}

		// The regular marker slots of enemy_index are checked and re-spaced on every call, also
		// for a boss.
		int start = (enemy_index * GUARD_COUNT_NUM);

		for (int i = 0; i < GUARD_COUNT_NUM; ++i) {
			int idx = start + i;
			if (disp_guard_count <= i && guardCountS [idx] != null) {
				SingletonMonoBehaviour<GameFieldEffectManager>.Instance.CreateEffect(
					GameFieldEffectManager.EFFECT_ID.ENEMY_GUARD_BREAK, guardCountS[idx].transform.position, ELEMENT.WHITE);
				Object.Destroy (guardCountS [idx]);
				guardCountS [idx] = null;
			}
		}
		sort_guard_count (false, enemy_index, disp_guard_count);
	}

	/// <summary>
	/// 敵の攻撃数を取得する
	/// </summary>
	/// <returns></returns>
	public int getGuardBlockNum(int enemy_index) {
		return guardBlockCount[enemy_index];
	}

	/// <summary>
	/// エネミーの攻撃終了時に呼ばれる関数
	/// </summary>
	public override void EndField() {
		// Re-arms the partial-break sound for the next attack phase.
		se_break_set = false;
	}

	/// <summary>
	/// 敵の攻撃をセットする。
	/// </summary>
	public override void SetEnemyAttack(int x, int y, int enemy_guid) {
		setGuardBlock(getBlock(x, y), enemy_guid, true);
	}

	public override void Restore( BlockObject block, int x, int y ){
		// Reapplies the shield with the stored guid and no status test. Going through
		// setGuardBlock, this also adds to that enemy's count and creates any missing markers.
		setGuardBlock( block, block.enemy_guid, false );
	}
}
