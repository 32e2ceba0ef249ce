/*
 * Turns field blocks into bombs that count down and explode when the count reaches 0.
 * SetEnemyAttackParam stores the starting count. SetEnemyAttack plays a drop effect and schedules
 * cbChangeBom, which attaches the bomb graphic and adds a bombInfo to bombList. UpdateField lowers
 * the counts and hands expired blocks to the field with a break callback; AddTurn raises the
 * counts and TurnQuick steps them down. Entries are tied to blocks by uid, and the shared px, py
 * are looked up again from the uid before each use, so moved blocks stay tracked.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class EnemyAttackBlockBomb : EnemyAttack, ITurnQuick {
/////////////////////////////////////////////////////////
	// クラス定義

	// 爆弾情報
	public class bombInfo {
		public int uid = -1;		// ブロックのuid
		private int count = 32;		// 爆弾の猶予カウンタ :32でN(ノーマル)
		public int power;			// エネミーの攻撃力
		public int px, py;			// 現在の座標
		public GameObject effect;	// エフェクトオブジェクト

		public ELEMENT element = ELEMENT.NONE;

		// コンストラクタ
		public bombInfo(){}

		// 全パラメータをコピーするコンストラクタ
		public bombInfo(bombInfo info){
			this.uid = info.uid;
			this.count = info.count;
			this.power = info.power;
			this.element = info.element;
			this.px = info.px;
			this.py = info.py;
		}

		public int Count {
			get {
				return count;
			}
			// Results below zero clamp to 0, so 1 minus 3 gives 0 and the bomb counts as expired.
			set {
				if(value > 0){
					count = value;
				}else{
					count = 0;
				}
			}
		}
		/// <summary>
		/// Finds the block again by uid and leaves everything unchanged if it is gone. A count of 0
		/// fires "end", 1 and 2 set different n1/n2/n3 pairs, and 3 or more shows the normal state
		/// and fires cd_n.
		/// </summary>
		public void updateNumber(){
			if(!SingletonMonoBehaviour<GameSystem>.Instance.field.GemManager.FindBlock(ref this.px,ref this.py,uid)){
				return;
			}
			if(effect != null)
			{
				// テキストは非表示化
				MenuUtil.LabelText( effect, "Gem_Bom/Label", count.ToString(), false );
				Animator anime = effect.GetComponent<Animator>();
				if( anime != null ){
					switch( count ) {
					case 0:	anime.SetTrigger("end");	break;
					case 1:
						anime.SetBool("n1", true );
						anime.SetBool("n2", true );
						anime.SetBool("n3", false );
						break;
					case 2:
						anime.SetBool("n1", true );
						anime.SetBool("n2", false );
						anime.SetBool("n3", true );
						break;
					default:
						anime.SetBool("n1", false);
						anime.SetBool("n2", true );
						anime.SetBool("n3", true );
						anime.SetTrigger("cd_n");
						break;
					}
				}
			}

		}
	}
////////////////////////////////////////////////////////

	public List<bombInfo> bombList = new List<bombInfo>();	// 爆弾のリスト

	protected GameObject pfEffect;					// エフェクトリソース
	protected GameObject pfSpawn;					// 生成時のエフェクト
	protected GameObject pfBreak;					// 攻撃時のエフェクト
	protected GameObject pfClear;					// 消滅時のエフェクト

	protected int px, py;
	protected bool se_bomb_set;
	protected bool se_bomb_clear;
	int attackParam;

	/// <summary>
	/// 初期化
	/// </summary>
	public override void Init() {
		// エフェクトのリソース
		pfEffect = Resources.Load("INGame/Gem_Bom_All") as GameObject;
		pfSpawn = Resources.Load("INGame/Effect_Bom_Drop") as GameObject;
		pfBreak = Resources.Load("INGame/Effect_Bom_001") as GameObject;
		pfClear = Resources.Load("INGame/Effect_Bom_cl") as GameObject;
		return;
	}
	
	/// <summary>
	/// フレーム更新
	/// </summary>
	public override void update() {
		// 特に処理なし
		return;
	}

	/// <summary>
	/// Adds turn to every countdown and shows an ADD_TIME popup, labelled with the added amount,
	/// over each bomb still on the field. The sound plays once per call, and only when bombs exist.
	/// </summary>
	public override void AddTurn(int turn) {
		GameObject resObj = SingletonMonoBehaviour<GameSystem>.Instance.enemy_atk_manager.GetEffect( EnemyAttackManager.EFFECT.ADD_TIME );
		for(int n = bombList.Count-1; n >= 0; n--) {
			bombList[n].Count += turn;
			bombList[n].updateNumber ();
			// FindBlock fills the shared px, py, which the fieldBlocks lookup below depends on.
			if( !SingletonMonoBehaviour<GameSystem>.Instance.field.GemManager.FindBlock( ref px, ref py, bombList[n].uid ) )
				continue;
			//エフェクト生成
			GameObject obj = NGUITools.AddChild( SingletonMonoBehaviour<GameSystem>.Instance.Panel_BottomLeft, resObj );
			GameObject effect = SingletonMonoBehaviour<GameSystem>.Instance.field.GemManager.fieldBlocks[px, py].GetEffect(this);
			//親の再設定
			if(effect != null)
			{
				obj.transform.localPosition = effect.transform.localPosition;
			}

			//回数表示
			MenuUtil.LabelText( obj, "panel/label_root/add_time", "" + turn, false );
		}
		if( bombList.Count > 0 )
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("bomb_count_plus");
	}


	// ブロック破壊時の演出
	protected void cbBreakBom(int px,int py) {
		// Set as the block's break callback by UpdateField when its countdown expires.
		createEffect( px, py, pfBreak );
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("CmbSkillCross", 0 );
	}
	// 爆弾の消滅時
	void cbClearBom(int px,int py){
		createEndEffect( px, py );
		// Limits the clear sound to once per attack phase; EndField re-arms it.
		if( !se_bomb_clear ) {
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("bomb_clear");
			se_bomb_clear = true;
		}
	}
    // 爆弾数の＋－
	void cbChangeBom(int param) {
		// 座標を算出。
		if( !SingletonMonoBehaviour<GameSystem>.Instance.field.GemManager.FindBlock( ref px, ref py, param ) )
			return;
		// エフェクトの生成
		BlockObject block = getBlock( px, py );
		// Runs as the field event that setBlock scheduled, with the block uid as param. The block
		// may have moved during the delay, which is why its position is looked up again.
		GameObject obj = createEffect( block.GetX(), block.GetY(), pfEffect );
		block.SetEffect( this, obj, false );
		
		bombInfo b = new bombInfo();
		b.uid = block.uid;
	
		b.power = SingletonMonoBehaviour<GameSystem>.Instance.enemy_manager.GetEnemyPower( block.enemy_guid );
		b.element = SingletonMonoBehaviour<GameSystem>.Instance.enemy_manager.GetEnemyElement( block.enemy_guid );
		b.effect  = obj;
		b.Count =  attackParam;
		b.updateNumber ();
		
		// リストに格納
		bombList.Add(b);
		// Limits the set sound to once per attack start; SetEnemyAttackStart re-arms it.
		if( !se_bomb_set ) {
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("bomb_set");
			se_bomb_set = true;
		}
	}
	// エフェクト生成
	GameObject createEffect(int x,int y,GameObject resObj) {
		GameObject obj = NGUITools.AddChild( SingletonMonoBehaviour<GameSystem>.Instance.Panel_BottomLeft, resObj );
		Vector2 pos = SingletonMonoBehaviour<GameFieldParam>.Instance.getLocalPosition(x ,y);
		obj.transform.localPosition = pos;
		MenuUtil.SetLayer( obj, resObj );
		return obj;
	}
	GameObject createEndEffect(int x,int y) {
		GameObject obj = createEffect( x, y, pfClear );
		// Moves the clear effect onto the bomb graphic already on the block, so the block must
		// still carry this attack's effect; CheckBlockDelete checks this before calling.
		GameObject effect = SingletonMonoBehaviour<GameSystem>.Instance.field.GemManager.fieldBlocks[x, y].GetEffect(this);
		obj.transform.localPosition = effect.transform.localPosition;
		return obj;
	}

	// 敵の攻撃状態更新
	public override bool UpdateField() {
		// b_done limits this to one pass per attack phase, which lowers every bomb by 1; EndField
		// clears it.
		if( b_done ) { return false; }
		bool bSE;
		bSE =UpdateField( 0, 1 );
		b_done = true;
		return bSE;
	}
	bool b_done = false;
	public virtual bool UpdateField( int count, int turn, System.Action<BlockObject> showEffect = null ) {
		bool se_count = false;
		bool isBomb   = false;
		// 対象を走査
		for( int n=bombList.Count-1 ; n >= count ; n-- ) {
			if( !SingletonMonoBehaviour<GameSystem>.Instance.field.GemManager.FindBlock( ref px, ref py, bombList[n].uid ) ) {
				bombList.Remove( bombList[n] );
				continue;
			}

			// カウンタ更新
			bombList[n].Count -= turn;
			bombList[n].updateNumber();
			BlockObject block = getBlock( px, py );

			// カウンタが切れれば爆弾の爆発
			if( bombList[n].Count <= 0 ) {
				// イベント登録
				block.cbBreak = new BlockObject.callbackBreak(cbBreakBom);
				// The block carries the bomb's power and element into the explosion. Adding it to
				// enemyAttackBlockselList hands it to the field, and the graphic stays until the
				// block breaks.
				block.enemy_power   = bombList[n].power;
				block.enemy_element = bombList[n].element;
				SingletonMonoBehaviour<GameSystem>.Instance.field.enemyAttackBlockselList.Add(block);
				// 自体は削除（エフェクトは爆発時に削除）
				bombList.Remove( bombList[n] );
				isBomb = true;
			}else {
				se_count = true;
			}
			if( showEffect != null )
				showEffect(block);

		}
		// SE on
		if( se_count ) {
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("bomb_count");
		}
		// True when at least one bomb expired. The count sound plays only if some bomb is still
		// ticking.
		return isBomb;
	}


	/// <summary>
	/// エネミーの攻撃終了時に呼ばれる関数
	/// </summary>
	public override void EndField() {
		se_bomb_clear = false;
		b_done = false;
	}

	/// <summary>
	/// 攻撃データのセットアップ
	/// </summary>
	/// <param name="block">BlockObject</param>
	/// <param name="enemy_guid">Enemy guid.</param>
	void setBlock(BlockObject block,int enemy_guid) {
		// 状態チェック 削除 属性チェック
		if( block.Test(
			BlockObject.BLOCK_STATUS.BLOCK_DELETE|
			BlockObject.BLOCK_STATUS.BLOCK_ORBIT|
			BlockObject.BLOCK_STATUS.BLOCK_MOVE
			) ) {
			return;
		}
		// エフェクト設定確認
		if (block.GetEffect (this) != null) {
			return;
		}
		//属性を確認
		if(!ElementUtil.IsNormal(block.element))
		{
			return;
		}


		// Only blocks that pass the checks above get here. The bomb becomes active only when
		// cbChangeBom runs on the field event, after a delay of 15.
		block.enemy_guid = enemy_guid;
		createEffect( block.GetX(), block.GetY(), pfSpawn );

		SingletonMonoBehaviour<GameSystem>.Instance.field.SetEvent(
		    new GameFieldObject.callbackEvent(this.cbChangeBom), block.uid, 15,true );
	}
	public override void SetEnemyAttackParam(int param, string param_str , ELEMENT elem, int enmy_guid ) {
		// Becomes the starting count of bombs created afterwards.
		attackParam = param;
	}
	public override void SetEnemyAttackStart() {
		se_bomb_set = false;
	}

	/// <summary>
	/// 敵の攻撃をセットする。
	/// </summary>
	public override void SetEnemyAttack(int x,int y,int enemy_guid) {
		setBlock( getBlock(x,y),enemy_guid );
	}

	/// <summary>
	/// ブロックが削除されるときに呼び出されます
	/// </summary>
	/// <param name="x"></param>
	/// <param name="y"></param>
	public override void CheckBlockDelete(int x,int y) {
		// ブロック、エフェクトの取得
		BlockObject block   = getBlock( x, y );
		GameObject effect   = block.GetEffect(this);
		if (effect == null) {
			return;
		}
		// 自身が持つ情報から削除
		foreach(bombInfo b in bombList){
			if(b.uid != block.uid) continue;
			cbClearBom(x, y);
			block.RemoveEffect(this, true);
			bombList.Remove(b);
			return;
		}
	}

	// エフェクトの復元
	public override void Restore(){
		// Recreates and reattaches graphics only for bombs whose block is still found; bombs whose
		// block is missing stay in the list unchanged.
		foreach(bombInfo b in bombList){
			if( !SingletonMonoBehaviour<GameSystem>.Instance.field.GemManager.FindBlock( ref px, ref py, b.uid ) ) {
				continue;
			}
			GameObject effect   = createEffect(px, py, pfEffect);
			SingletonMonoBehaviour<GameSystem>.Instance.field.GemManager.fieldBlocks[px, py].SetEffect(this,effect,false);
			b.effect = effect;
			b.updateNumber();
		}
	}
	public override bool IsChangeField() {
		return isChangeField;
	}
	bool isChangeField = false;
	public void TurnQuick( int count, int turn, System.Action<BlockObject> showEffect ) {
		// count becomes a start index, so only the last count bombs advance: with 5 bombs and
		// count 2, that is indices 3 and 4. turn is capped at the largest remaining count, or 0
		// when the list is empty.
		count = Mathf.Min( bombList.Count, count );
		count = bombList.Count-count;
		turn   = Mathf.Min( bombList.Select(o => o.Count ).DefaultIfEmpty(0).Max() , turn );
		isChangeField = true;
		// A zero-turn pass first drops lost blocks, runs showEffect and explodes any bomb already
		// at 0.
		UpdateField( count, 0, showEffect );
		int intval = 0;
		// Schedules one step of 1 every 45. With turn 3 the steps fall at 45, 90 and 135, and
		// isChangeField clears at 135, or at 0 when turn is 0.
		for( intval = 0 ; intval < turn ; intval ++ ) {
			SingletonMonoBehaviour<GameSystem>.Instance.field.SetEvent( ( int n ) => {
				UpdateField( count, 1 ); }, 0, (intval+1)*45, true );
		}
		SingletonMonoBehaviour<GameSystem>.Instance.field.SetEvent( ( int n ) => {
			isChangeField = false;
		}, 0, intval*45, true );
	}
}
