/*
 * Repaints a chain of normal gems for an enemy attack. SetEnemyAttack calls setBlock, which checks
 * each cell and schedules cbChangeGem with staggered delays. Each callback changes the gem's
 * element, points its link toward the next queued cell and moves one shared paint effect along the
 * path. blockIdList holds the uids still waiting, so IsChangeField stays true until the queued
 * gems have changed. SetEnemyAttackStart must run before a new chain to reset the delay counter
 * and the path.
 */
using UnityEngine;
using System.Collections.Generic;

public class EnemyAttackStroke : EnemyAttack
{
	/// <summary>
	/// Frames before the first gem changes and the extra delay for each following gem; with 4 and
	/// 3, gems change at 4, 7, 10 and so on.
	/// </summary>
	private const int s_ChangeFrameStart = 4;	// 1つ取りあえず変化させるまでの所要時間
	private const int s_PtclFramePerGem = 3;	// 1つの色を変え終わるまでの所要時間
	public enum PATTERN
	{
		RANDOM = 0,
		CYCLE,
	}

	// エフェクト用
	protected GameObject	pfPtclRes = null;
	/// <summary>
	/// The one paint effect instance, created on first use and then reused and moved to each
	/// repainted cell.
	/// </summary>
	protected GameObject	pfPtcl = null;

	protected int			px = 0;
	protected int			py = 0;
	protected int			select_dx_old = 0;
	protected int			select_dy_old = 0;
	
	/// <summary>
	/// Next position in elemList under the cycle pattern.
	/// </summary>
	protected int elemIndex = 0;
	protected List<ELEMENT> elemList = new List<ELEMENT>();
	protected PATTERN pattern = PATTERN.RANDOM;
	
	protected int ptclFrame = -1;
	protected bool ptclStart = false;
	protected bool ptclStartTop = true;
	
	public List<int> blockIdList = new List<int>();
	/// <summary>
	/// Flat x, y pairs of the queued cells in order; cbChangeGem reads the first two pairs and
	/// removes the first.
	/// </summary>
	public List<int> blockPosList = new List<int>();
	
	public EnemyAttackStroke()
	{}

	~EnemyAttackStroke()
	{}

	// 初期化
	override public void Init()
	{
		pfPtclRes = Resources.Load("INGame/gem_random_change") as GameObject;
	}
	
	// ブロック選択
	void setBlock(int x, int y, int enemy_guid)
	{
		BlockObject obj = getBlock(x, y);

		// すでに敵attackがかかっていれば保留
		if(obj.Test(BlockObject.BLOCK_STATUS.BLOCK_FIXED | BlockObject.BLOCK_STATUS.BLOCK_ANIM))
			return;

		// そのほかエフェクトがかかっていれば保留
		if(obj.GetEffectCount() > 0)
			return; 

		// 通常ジェム以外なら保留
		if(!ElementUtil.IsNormal(obj.element))
			return;
		
		obj.enemy_guid = enemy_guid;

		// 待機状態で予約
		SingletonMonoBehaviour<GameSystem>.Instance.field.SetEvent(cbChangeGem, obj.uid, ptclFrame, true);
		// Each scheduled gem pushes the next gem's delay back by s_PtclFramePerGem.
		ptclFrame += s_PtclFramePerGem;
		blockIdList.Add(obj.uid);
		blockPosList.Add(x);
		blockPosList.Add(y);
	}
	
	// ブロック移行
	void cbChangeGem(int param)
	{
		if(!SingletonMonoBehaviour<GameSystem>.Instance.field.GemManager.FindBlock(ref px, ref py, param))
			return;
		
		// ブロック取得
		BlockObject obj = getBlock(px, py);

		// ブロック変更
		ELEMENT elem = ELEMENT.ANY;
		switch(pattern)
		{
		case PATTERN.RANDOM:
		default:
			{
				elem = ElementUtil.GetRandomRange(elemList, ELEMENT.NONE);
			}
			break;
		case PATTERN.CYCLE:
			{
				// The guard leaves elem as ANY when elemList is empty; otherwise the index wraps,
				// so with three elements index 2 picks the third and goes back to 0.
				if(elemIndex < elemList.Count)
				{
					elem = elemList[elemIndex];
					elemIndex = (elemIndex + 1) % elemList.Count;
				}
			}
			break;
		}
		
		SingletonMonoBehaviour<GameSystem>.Instance.field.GemManager.ChangeBlockElementOnly(px, py, elem);
		
		// つなぎ初期化
		if(3 < blockPosList.Count)
		{
			// Direction from this cell to the next queued one, clamped to -1..1; cells (2,3) then
			// (3,3) give dx 1 and dy 0.
			obj.select_dx = blockPosList[2] - blockPosList[0];
			obj.select_dy = blockPosList[3] - blockPosList[1];
			obj.select_dx = Mathf.Clamp(obj.select_dx, -1, 1);
			obj.select_dy = Mathf.Clamp(obj.select_dy, -1, 1);
			
			select_dx_old = obj.select_dx;
			select_dy_old = obj.select_dy;
		}else
		{
			// The last cell has no successor, so it reuses the previous direction.
			obj.select_dx = select_dx_old;
			obj.select_dy = select_dy_old;
		}
		obj.select_count = 24;

		// Drops this cell's pair so the next callback starts from its own position.
		blockPosList.RemoveRange(0, 2);
		
		// エフェクト
		Vector2 position = SingletonMonoBehaviour<GameFieldParam>.Instance.getLocalPosition(px, py);
		// Only the first gem of a chain turns the animation on and plays the paint sound.
		if(!ptclStart)
		{
			if(pfPtcl == null)
			{	
				pfPtcl = NGUITools.AddChild(SingletonMonoBehaviour<GameSystem>.Instance.Panel_BottomLeft, pfPtclRes);
			}
			
			// アニメーションオン
			pfPtcl.GetComponent<Animator>().SetBool("switch", true);
			
			pfPtcl.transform.localPosition = position;
				
			SoundManager.Instance.PlaySE("paint_gem");
			
			ptclStart = true;
		}
		
		if(pfPtcl != null)
		{
			pfPtcl.transform.localPosition = position;
		}
		
		// ブロック検索
		if(0 < blockIdList.Count)
		{
			// Removing the last waiting uid turns the animation off and makes IsChangeField return
			// false.
			blockIdList.Remove(obj.uid);
			if(blockIdList.Count < 1)
			{
				if(pfPtcl != null)
				{
					// アニメーションオフ
					pfPtcl.GetComponent<Animator>().SetBool("switch", false);
				}
			}
		}
	}

	// パラメータ設定
	override public void SetEnemyAttackParam(int param, string param_str, ELEMENT elem, int enmy_guid)
	{
		// Nothing changes when the string has no elem key; otherwise elem is a comma list whose
		// entries become elements by suffix.
		string elemstr = StringParser.Parse(param_str, "elem");
		if(elemstr != null)
		{
			elemList.Clear();
			string[] stra = elemstr.Split(',');
			for(int i = 0 ; i < stra.Length ; i++)
			{
				elemList.Add(ElementUtil.SuffixToElement(stra[i]));
			}
			
			
			string patternstr = StringParser.Parse(param_str, "pattern");
			
			// Any other pattern value, or none, selects random.
			if(patternstr == "cycle")
			{
				pattern = PATTERN.CYCLE;
			}else
			{
				pattern = PATTERN.RANDOM;
			}
			
			
			// csvから値設定
			elemIndex = param == 0 ? Random.Range(0, stra.Length-1) : 0;
		}
	}

	// フィールド開始反映
	override public void SetEnemyAttackStart ()
	{
		// Resets the per-attack state: the delay returns to s_ChangeFrameStart, the paint sound
		// and animation can start again, and old cell pairs are cleared.
		ptclFrame = s_ChangeFrameStart;
		ptclStartTop = !ptclStartTop;
		ptclStart = false;
		blockPosList.Clear();
	}
	
	// 操作部分設定
	override public void SetEnemyAttack(int x, int y, int enemy_guid)
	{
		setBlock(x, y, enemy_guid);
	}

	// フィールド変化中
	override public bool IsChangeField ()
	{
		return (0 < blockIdList.Count);
	}
}
