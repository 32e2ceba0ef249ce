/*
 * Runs the meteo enemy attack: it turns field blocks into countdown meteo blocks and tracks each
 * one in meteoList as a MeteoItemObject keyed by block uid. SetEnemyAttackParam sets the count and
 * damage, and SetEnemyAttack then places a meteo through SetAttackMeteo. UpdateField counts every
 * meteo down once per field cycle. At zero the block becomes an enemy attack block, and a witch
 * breath spread is queued on the field's CWBPList/CWBCBList. Positions are looked up again by uid
 * through FindBlock, which writes the shared px/py fields.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections.Generic;

public class EnemyAttackMeteo : EnemyAttack, ITurnQuick
{
	/// <summary>
	/// State for one meteo; px/py are refreshed from the uid lookup, and effect is the on-field
	/// view showing the count.
	/// </summary>
	public class MeteoItemObject
	{
		public int DamagePower;
		public int px, py;
		public GameObject effect; // エフェクト
		public int uid = -1;
		public int subPower;
		public int subCount;
		/// <summary>
		/// Placement overwrites this default with meteoBlastCount.
		/// </summary>
		public int blastCount = 3;
		public ELEMENT Element = ELEMENT.PURPLE;
		
		public MeteoItemObject()
		{
		}
		
		/// <summary>
		/// The copy leaves effect null, so view updates do nothing until Restore assigns a new
		/// view.
		/// </summary>
		public MeteoItemObject(MeteoItemObject info)
		{
			uid = info.uid;
			blastCount = info.blastCount;
			DamagePower = info.DamagePower;
			Element = info.Element;
			subPower = info.subPower;
			subCount = info.subCount;
			px = info.px;
			py = info.py;
		}

		public int GetBlastCount()
		{
			return blastCount;
		}

		public void SetBlastCountAndUpdateView(int count)
		{
			// Negative counts clamp to 0, e.g. -2 becomes 0. The view is touched only while a
			// block with this uid still exists, and FindBlock also refreshes px/py.
			blastCount = count>0 ? count : 0;
			if (SingletonMonoBehaviour<GameSystem>.Instance.field.GemManager.FindBlock(ref px, ref py, uid))
			{
				if (null != effect)
				{
					UILabel num = effect.GetComponentInChildren<UILabel>();
					if (null!=num)
						num.text = blastCount.ToString();

					Animator animator = effect.GetComponent<Animator>();
					if ( null != animator )
					{
						// Count 2 sets n1, count 1 sets n2, and 3 or more clears both. Count 0
						// leaves the previous flags as they were.
						switch( blastCount )
						{
						case 0:	// no action
							break;
						case 1:
							animator.SetBool("n1", false );
							animator.SetBool("n2", true );
							break;
						case 2:
							animator.SetBool("n1", true );
							animator.SetBool("n2", false );
							break;
						default:
							animator.SetBool("n1", false );
							animator.SetBool("n2", false );
							break;
						}
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Indices into pfEffect; COUNT gives the array size.
	/// </summary>
	enum EFFECT
	{
		START = 0,
		IDLE,
		END,
		CLEAR,
		COUNT
	}
	
	public List<MeteoItemObject> meteoList = new List<MeteoItemObject>();

	GameObject[] pfEffect = new GameObject[(int)EFFECT.COUNT];
	int meteoDamage;
	/// <summary>
	/// Default that SetEnemyAttackParam replaces with its param when positive.
	/// </summary>
	int meteoBlastCount = 5;
	/// <summary>
	/// Taken from the enemy's DustAttack and passed on to each witch breath.
	/// </summary>
	int witchBreathDamage;
	int witchBreatheBlastCount = 5;
	/// <summary>
	/// True while steps scheduled by TurnQuick are still pending.
	/// </summary>
	bool isChangeField = false;
	/// <summary>
	/// Scratch output of FindBlock, shared by every method here, so read it right after each
	/// lookup.
	/// </summary>
	int px, py;

	public EnemyAttackMeteo()
	{
		// Resources.Load with "as GameObject" yields null when an asset is missing.
		pfEffect[(int)EFFECT.START] = Resources.Load("meteo_fx_start") as GameObject;
		pfEffect[(int)EFFECT.IDLE] = Resources.Load("meteo_fx_idle") as GameObject;
		pfEffect[(int)EFFECT.END] = Resources.Load("INGame/Effect_Bom_001") as GameObject;
		pfEffect[(int)EFFECT.CLEAR] = Resources.Load("meteo_fx_cl") as GameObject;
		meteoList.Clear();
	}
	
	~EnemyAttackMeteo()
	{
	}
	

	//+++++++++++++++++++
// ターン進行
//+++++++++++++++++++
	public override void AddTurn(int turn)
	{
		// Adds turn to every meteo's count, e.g. 2 plus 3 gives 5, and shows a "+turn" label on
		// each block still found. The sound plays once if any label was shown.
		GameObject addEffect = SingletonMonoBehaviour<GameSystem>.Instance.enemy_atk_manager.GetEffect(EnemyAttackManager.EFFECT.ADD_TIME);
		bool played = false;
		
		for(int i=meteoList.Count-1; 0<=i; i--)
		{
			MeteoItemObject item = meteoList[i];
			item.SetBlastCountAndUpdateView(item.GetBlastCount()+turn);
			// This lookup repeats the one inside SetBlastCountAndUpdateView so that the class
			// px/py hold this meteo's cell.
			if (SingletonMonoBehaviour<GameSystem>.Instance.field.GemManager.FindBlock(ref px, ref py, meteoList[i].uid))
			{
				Vector2 pos = SingletonMonoBehaviour<GameFieldParam>.Instance.getLocalPosition(px, py);
				GameObject effect = NGUITools.AddChild(SingletonMonoBehaviour<GameSystem>.Instance.Panel_BottomLeft, addEffect);
				effect.transform.localPosition = pos;
				MenuUtil.LabelText(effect, "panel/label_root/add_time", turn.ToString());
				played = true;
			}
		}
		
		if (played)
		{
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("bomb_count_plus");
		}
	}
	
	public override void Reset()
	{
		// Reverts every meteo block on the grid to PURPLE.
		for(int x=0; x<GameFieldParam.PUZZLE_GRID_MAX_X; ++x)
			for(int y=0; y<GameFieldParam.PUZZLE_GRID_MAX_Y; ++y)
				Reset(x, y, ELEMENT.PURPLE);
	}

	/// <summary>
	/// Plays the end effect only if a view exists, drops the matching list entry, clears
	/// BLOCK_ITEM, and then changes the block's element.
	/// </summary>
	public void Reset(int x, int y, ELEMENT elem)
	{
		if(IsMeteoBlock(x, y))
		{
			BlockObject block = getBlock(x, y);
			GameObject effect = block.GetEffect(this);
			if( effect != null )
			{
				CreateEndEffect( x, y );
			}
			var item = meteoList.FirstOrDefault( b => b.uid == block.uid );
			if( item != null )
			{
				meteoList.Remove( item );
			}
			SingletonMonoBehaviour<GameSystem>.Instance.field.GemManager.fieldBlocks[x,y].Clear(BlockObject.BLOCK_STATUS.BLOCK_ITEM);
			SingletonMonoBehaviour<GameSystem>.Instance.field.GemManager.ChangeBlock( x, y, elem );
		}
	}

	public override void update()
	{
	}

	public override bool UpdateField()
	{
		// UpdateField counts down only once until EndField clears b_done.
		if (b_done)
		{
			return false;
		}
		// count 0 means all meteos, and turn 1 is one step of countdown.
		bool played = UpdateMeteoBlock( 0, 1 );
		b_done = true;
		return played;
	}

	/**
	 * カウントダウンしてカウントが 0 になったらウィッチブレスを撒く
	 * @param count お影響を受けるメテオブロックの数
	 * @param turn カウントダウンの数
	 * @param showEffect 影響を受けるメテオブロックのブロックを受け取るコールバック
	 */
	bool UpdateMeteoBlock(int count, int turn, Action<BlockObject> showEffect = null)
	{
		bool played = false;
		
		// With count 0 the whole list is used; otherwise only the first count entries are. Walking
		// backwards keeps RemoveAt(i) from shifting entries not yet visited.
		if (0 == count) count = meteoList.Count;
		for(int i=count-1; 0<=i; i--)
		{
			// Skips indices left past the end after the list shrank.
			if (meteoList.Count <= i) continue;
			if (SingletonMonoBehaviour<GameSystem>.Instance.field.GemManager.FindBlock(ref px, ref py, meteoList[i].uid))
			{
				MeteoItemObject item = meteoList[i];
				if (null != item)
				{
					int blastCount = item.GetBlastCount();
					// Example: count 1 minus turn 1 gives 0, so the meteo explodes. With turn 0,
					// as TurnQuick uses it, only meteos already at 0 explode and the others just
					// refresh.
					blastCount -= turn;
					item.SetBlastCountAndUpdateView(blastCount);
					
					BlockObject block = getBlock(px, py);
					if (blastCount <= 0)
					{
						// The block carries the meteo's damage and element, becomes unbreakable,
						// and is queued as an enemy attack block.
						block.enemy_power = item.DamagePower;
						block.enemy_element = item.Element;
						block.setStatus(BlockObject.BLOCK_STATUS.BLOCK_CANT_BREAK);
						SingletonMonoBehaviour<GameSystem>.Instance.field.enemyAttackBlockselList.Add(block);
						CreateEndEffect( px, py );
						// The spread is deferred: the parameters and the callback are appended as
						// a pair to the field's two lists.
						CreateWitchBreatheParam g = new CreateWitchBreatheParam();
						g.Px = px;
						g.Py = py;
						g.Element = item.Element;
						g.WitchBreatheBlastCount = witchBreatheBlastCount;
						g.WitchBreathDamage = witchBreathDamage;
						SingletonMonoBehaviour<GameSystem>.Instance.field.CWBPList.Add(g);
						SingletonMonoBehaviour<GameSystem>.Instance.field.CWBCBList.Add(CreateWitchBreathe);
						
						played = true;
						meteoList.RemoveAt(i);
					}
					
					// Called for every found block, whether or not it exploded.
					if (null != showEffect)
					{
						showEffect(block);
					}
				}
			}
		}
		
		if (played)
		{
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("CmbSkillCross");
		}
		
		return played;
	}

	public class CreateWitchBreatheParam
	{
		public int Px = 0;
		public int Py = 0;
		public ELEMENT Element = ELEMENT.NONE;
		public int WitchBreathDamage = 0;
		public int WitchBreatheBlastCount = 5;
	}
	
	void CreateWitchBreathe( CreateWitchBreatheParam param )
	{
		// Uses entry 3 of eatkLists as the witch breath attack.
		EnemyAttackWitchBreathe wb = SingletonMonoBehaviour<GameSystem>.Instance.enemy_atk_manager.eatkLists[3] as EnemyAttackWitchBreathe; 
		
		BlockObject block_base = getBlock(param.Px, param.Py);
		// Resets the centre block to idle with no element unless it already holds witch breath.
		if( !ElementUtil.IsWitchBreathe(block_base.element) )
		{
			block_base.setStatus(BlockObject.BLOCK_STATUS.BLOCK_IDLE);
			block_base.setElement(ELEMENT.NONE);
		}
		
		// Covers the centre and its in-grid orthogonal neighbours. At corner (0,0) that means only
		// (0,0), (0,1) and (1,0).
		wb.CreateWitchBreathe( param.Px, param.Py, param.WitchBreathDamage, param.Element, param.WitchBreatheBlastCount );
		if( param.Py+1 <= GameFieldParam.PUZZLE_GRID_MAX_Y-1 )
		{
			wb.CreateWitchBreathe( param.Px, param.Py+1, param.WitchBreathDamage, param.Element, param.WitchBreatheBlastCount );
		}

		if( param.Py-1 >= 0 )
		{
			wb.CreateWitchBreathe( param.Px, param.Py-1, param.WitchBreathDamage, param.Element, param.WitchBreatheBlastCount );
		}
		
		if( param.Px+1 <= GameFieldParam.PUZZLE_GRID_MAX_X-1 )
		{
			wb.CreateWitchBreathe( param.Px+1, param.Py, param.WitchBreathDamage, param.Element, param.WitchBreatheBlastCount );
		}

		if( param.Px-1 >= 0 )
		{
			wb.CreateWitchBreathe( param.Px-1, param.Py, param.WitchBreathDamage, param.Element, param.WitchBreatheBlastCount );
		}
	}

	/*
	 * 指定された位置がメテオブロックかどうか
	 */
	bool IsMeteoBlock(int x, int y)
	{
		BlockObject block;
		// A meteo block must be in range, non-null, flagged BLOCK_ITEM and carry a meteo element.
		if (!SingletonMonoBehaviour<GameSystem>.Instance.field.IsRange(x, y))
		{
			return false;
		}
		//属性
		block = getBlock(x, y);
		if (null == block)
		{
			return false;
		}
		else if (!block.Test(BlockObject.BLOCK_STATUS.BLOCK_ITEM))
		{
			return false;
		}
		else if (!ElementUtil.IsMeteo((ELEMENT)block.getElement()))
		{
			return false;
		}
		else
		{
			return true;
		}
	}

	bool SetAttackMeteo(BlockObject block, int power, ELEMENT elem)
	{
	    //メテオブロックの設置
		if (block.Test((BlockObject.BLOCK_STATUS)(BlockObject.BLOCK_STATUS.BLOCK_ATTACK | BlockObject.BLOCK_STATUS.BLOCK_SP | BlockObject.BLOCK_STATUS.BLOCK_ITEM)) || block.IsEnemySp())
		{
			return false;
		}

		int x = block.GetX();
		int y = block.GetY();
		// Clears any other attack on the cell and releases its bind before converting it.
		SingletonMonoBehaviour<GameSystem>.Instance.enemy_atk_manager.ClearEnemyAttackBlock(x, y);
		block.ReleaseBindObject();

		MeteoItemObject newItem = new MeteoItemObject();
		if (null == newItem)
		{
			// エラー処理
			return (false);
		}
		else
		{
			GameObject eff = CreateEffect(x,y);

			if( eff == null )
			{
				return false;
			}

			// Replaces any view this attack already attached to the block.
			block.RemoveEffect( this );
			block.SetEffect( this, eff, false );
			
			newItem.effect = eff;
			newItem.uid = block.uid;
			// Runs after effect and uid are set, so the new view gets its label and animator
			// state.
			newItem.SetBlastCountAndUpdateView( meteoBlastCount );
			newItem.DamagePower = power;
			newItem.Element = elem;
			// Saves the current witch breath settings so Restore can load them back.
			newItem.subPower = witchBreathDamage;
			newItem.subCount = witchBreatheBlastCount;
			meteoList.Add(newItem);
		}

		//ブロックの状態を変える
		getBlock(x, y).Show(false);
		block.setElement(ELEMENT.E_METEO);
		block.setStatus(BlockObject.BLOCK_STATUS.BLOCK_ITEM | BlockObject.BLOCK_STATUS.BLOCK_BIND);

		return (true);
	}

	GameObject CreateEffect(int x, int y)
	{
		Vector2 pos = SingletonMonoBehaviour<GameFieldParam>.Instance.getLocalPosition(x, y);
		// Idle view placed at the cell's local position under Panel_BottomLeft, on the prefab's
		// layer.
		GameObject eff = NGUITools.AddChild(SingletonMonoBehaviour<GameSystem>.Instance.Panel_BottomLeft, pfEffect[(int)EFFECT.IDLE]);
		eff.transform.localPosition = pos;
		MenuUtil.SetLayer(eff, pfEffect[(int)EFFECT.IDLE].layer);
		return (eff);
	}

	public override void ReleaseAttackBlock(int x, int y)
	{ //他の攻撃が上書きされたらエフェクトを削除
		if ( IsMeteoBlock(x, y) )
		{
			// Handles the first entry found at (x,y): end effect, removal, sound, block release,
			// then return. If no entry matches, nothing is released.
			for(int i=meteoList.Count-1; 0<=i; i--)
			{
				if (SingletonMonoBehaviour<GameSystem>.Instance.field.GemManager.FindBlock(ref px, ref py, meteoList[i].uid) && x==px && y==py)
				{
					MeteoItemObject info = meteoList[i];
					if( null != info )
					{
						CreateEndEffect( x, y );
						meteoList.Remove(info);
						SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("EneSkill_majyo_break");
					}
					SingletonMonoBehaviour<GameSystem>.Instance.field.GemManager.ReleaseBlockObject(x, y);
					return;
				}
			}
		}
	}
	
	private void CreateEndEffect( int x, int y )
	{
		// Uses the meteo view's position when one exists, then removes that view from the block.
		GameObject eff = NGUITools.AddChild(SingletonMonoBehaviour<GameSystem>.Instance.Panel_BottomLeft, pfEffect[(int)EFFECT.END]);

		BlockObject block = SingletonMonoBehaviour<GameSystem>.Instance.field.GemManager.fieldBlocks[x,y];
		GameObject item_eff = block.GetEffect(this);
		if( item_eff != null )
		{
			eff.transform.localPosition = item_eff.transform.localPosition;
		}
		block.RemoveEffect( this );
		MenuUtil.SetLayer( eff, pfEffect[(int)EFFECT.END].layer );
	}

	public override void CheckFieldBottom(int x, int y)
	{	// ガラスのエフェクトと一緒に出現した時用
		// The implicit bool test on the prefab runs this only when the clear effect loaded. Each
		// entry at (x,y) gets the clear effect and sound and is dropped from the list.
		if ( IsMeteoBlock(x, y) && true == pfEffect[(int)EFFECT.CLEAR] )
		{
			for(int i=meteoList.Count-1; 0<=i; i--)
			{
				if (SingletonMonoBehaviour<GameSystem>.Instance.field.GemManager.FindBlock(ref px, ref py, meteoList[i].uid) && x==px && y==py)
				{
					Vector2 pos = SingletonMonoBehaviour<GameFieldParam>.Instance.getLocalPosition(x, y);
					GameObject eff = NGUITools.AddChild(SingletonMonoBehaviour<GameSystem>.Instance.Panel_BottomLeft, pfEffect[(int)EFFECT.CLEAR]);
					eff.transform.localPosition = pos;
					MenuUtil.SetLayer(eff, pfEffect[(int)EFFECT.CLEAR].layer);
					SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("EneSkill_majyo_break");
					meteoList.Remove(meteoList[i]);
				}
			}
		}
	}

	public override void CheckBlockDelete(int x, int y)
	{	// 消去系に巻き込まれた場合
		if ( IsMeteoBlock(x, y) )
		{
			ReleaseAttackBlock(x, y);
		}
	}
	
	public override void SetEnemyAttackParam(int param, string param_str, ELEMENT elem, int enmy_guid)
	{
		// A param of 0 or below falls back to 5.
		meteoBlastCount = ( param > 0 ) ? param : 5;

		if (null != param_str)
		{
			// A key that is missing or can't be parsed keeps the previous value.
			string val = StringParser.Parse(param_str, "meteo_damage");
			if (null!=val)
			{
				int test_value;
				if (Int32.TryParse(val, out test_value))
				{
					meteoDamage = test_value;
				}
			}
			
			val = StringParser.Parse(param_str, "fire_bomb_count");
			if (null!=val)
			{
				int test_value;
				if (Int32.TryParse(val, out test_value))
				{
					witchBreatheBlastCount = test_value;
				}
			}
		}
		
		// Witch breath damage changes only when the enemy is found.
		EnemyObject enemy = SingletonMonoBehaviour<GameSystem>.Instance.enemy_manager.GetEnemy(enmy_guid);
		if (null != enemy)
		{
			witchBreathDamage = enemy.DustAttack;
		}
	}

	public override void SetEnemyAttack(int x, int y, int enemy_guid)
	{
		EnemyObject enemy = SingletonMonoBehaviour<GameSystem>.Instance.enemy_manager.GetEnemy(enemy_guid);
		
		if (null == enemy)
		{
			return;
		}
		
		// Damage comes from meteo_damage and the element from the enemy; the sound plays only on a
		// successful placement.
		if (true == SetAttackMeteo(getBlock(x, y), meteoDamage, enemy.Element))
		{
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("meteor");
		}
	}
	
	public override void EndField()
	{
		// Re-arms UpdateField for the next cycle.
		b_done = false;
	}



	public override void Restore()
	{
		// Rebuilds views for entries whose block still exists and reloads the witch breath
		// settings from each. With several entries, the last one found sets the shared values.
		foreach( MeteoItemObject item in meteoList )
		{
			// ブロック一覧からユニークIDで位置を取得
			if (SingletonMonoBehaviour<GameSystem>.Instance.field.GemManager.FindBlock(ref px, ref py, item.uid))
			{
				// エフェクトを生成
				GameObject eff = CreateEffect( px, py );
				if( eff != null )
				{
					BlockObject block = getBlock( px, py );
					block.SetEffect( this, eff, false );
					item.effect = eff;

					witchBreathDamage = item.subPower;
					witchBreatheBlastCount = item.subCount;
					item.SetBlastCountAndUpdateView( item.GetBlastCount() );
				}

			}
		}
	}
	
	public override bool IsChangeField()
	{
		return isChangeField;
	}

	// 爆弾に隣接メテオを巻き込んで前倒し
	public void TurnQuick(int count, int turn, Action<BlockObject> showEffect)
	{
		// Clamps count to the list size and turn to the largest remaining count, which is 0 for an
		// empty list. Example: counts {2,4} with turn 10 give turn 4.
		count = Mathf.Min(meteoList.Count, count);
		turn = Mathf.Min(meteoList.Select(o => o.GetBlastCount()).DefaultIfEmpty(0).Max(), turn);
		
		// A zero-turn pass that fires meteos already at 0 and reports every affected block to
		// showEffect.
		UpdateMeteoBlock(count, 0, showEffect);
		
		isChangeField = true;
		int i;
		for (i=0;i < turn;i++)
		{
			// Schedules one countdown step per turn at delays 45, 90, and so on; count is captured
			// by the lambda. The event after the loop uses 45*turn to clear isChangeField; for
			// turn 4 that is 180.
			SingletonMonoBehaviour<GameSystem>.Instance.field.SetEvent((n) => UpdateMeteoBlock( count, 1 ), 0, 45 * ( i + 1 ), true);
		}
		SingletonMonoBehaviour<GameSystem>.Instance.field.SetEvent((n) => isChangeField=false, 0, 45 * i, true);
	}
}
