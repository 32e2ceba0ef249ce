/*
 * Places zero marks on grid cells for an enemy attack and keeps them animated. SetEnemyAttack
 * spawns an idle effect and records a voidInfo per cell. update pulses every mark's center and
 * shrinks its frame while the player's selection covers the cell. Breaking the cell releases the
 * mark with an end effect. Released entries are only flagged is_delete and stay in voidList until
 * EndField removes them, so the loops skip them. Restore rebuilds effect objects from voidList,
 * and IsVoid reports whether a cell has an entry.
 */
using UnityEngine;
using System.Collections.Generic;

public class EnemyAttackVoid : EnemyAttack
{
	private enum EFFECT
	{
		ATK_ZERO_IDLE		= 0,
		ATK_ZERO_START		= 1,
		ATK_ZERO_END		= 2,
		NUM,
	};

	/// <summary>
	/// One mark: its cell, a selection frame counter from 0 to c_selectFrameMax, the spawned effect
	/// with its center and frame children, and the deletion flag.
	/// </summary>
	public class voidInfo
	{
		public int px = 0;
		public int py = 0;

		public int frame = 0;

		public GameObject effect_root = null;

		public GameObject effect_zero = null;
		public GameObject effect_frame = null;

		public bool is_delete = false;

		public voidInfo()
		{}

		/// <summary>
		/// Copies only the cell and the deletion flag; effects start null and frame at 0, for
		/// Restore to rebuild.
		/// </summary>
		public voidInfo(voidInfo info)
		{
			this.px				= info.px;
			this.py				= info.py;

			this.effect_root		= null;
			this.effect_zero	= null;
			this.effect_frame	= null;

			this.frame = 0;

			this.is_delete	= info.is_delete;
		}
	}

	/// <summary>
	/// Pulse period in update calls, easing exponent and scale range of the center; the frame
	/// shrinks to c_selectScaleMin over c_selectFrameMax calls.
	/// </summary>
	private const int c_animZeroMax = 120;
	private const float c_animZeroPow = 1.5f;
	private const float c_scaleZeroMin = 0.6f;
	private const float c_scaleZeroMax = 0.9f;
	private const int c_selectFrameMax = 5;
	private const float c_selectScaleMin = 0.8f;

	public List<voidInfo> voidList = new List<voidInfo>();

	GameObject[]	pfEffect = new GameObject[(int)EFFECT.NUM];

	/// <summary>
	/// Reset in EndField, so the appear and clear sounds each play at most once per turn.
	/// </summary>
	bool	se_void_appear = false;
	bool	se_void_clear = false;

	/// <summary>
	/// One shared pulse phase, so all marks pulse in step.
	/// </summary>
	int animZero = 0;

	public EnemyAttackVoid()
	{
		pfEffect[(int)EFFECT.ATK_ZERO_IDLE]		= Resources.Load("INGame/FX_atk_zero_idle") as GameObject;
		pfEffect[(int)EFFECT.ATK_ZERO_START]	= Resources.Load("INGame/FX_atk_zero_start") as GameObject;
		pfEffect[(int)EFFECT.ATK_ZERO_END]		= Resources.Load("INGame/FX_atk_zero_end") as GameObject;
	}
	
	~EnemyAttackVoid()
	{}

	override public void update()
	{
		//ゼロ部アニメ
		animZero = (animZero + 1) % c_animZeroMax;
		// time = sin((animZero / 120)^1.5 * pi) rises from 0, peaks near animZero 76 and falls
		// back; at 60 it is about 0.896, giving scale 0.6 + 0.3 * 0.896 ≈ 0.87 and alpha ≈ 0.90.
		float time = Mathf.Sin(Mathf.Pow(((float)animZero) / c_animZeroMax, c_animZeroPow) * Mathf.PI);
		
		float scaleZero = Mathf.Lerp(c_scaleZeroMin, c_scaleZeroMax, time);
		float alphaZero = Mathf.Lerp(0.0f, 1.0f, time);

		Vector3 vecScale = new Vector3(scaleZero, scaleZero, 1.0f);

		foreach(voidInfo info in voidList)
		{
			if(info.is_delete)
				continue;

			//ゼロ部アニメ
			if(info.effect_root != null && info.effect_zero != null)
			{
				info.effect_zero.transform.localScale = vecScale;

				UIWidget widget = info.effect_zero.GetComponent<UIWidget>();
				// Only alpha changes; the widget keeps its own RGB.
				Color maincolor = widget.color;
				maincolor.a = alphaZero;
				MenuUtil.WidgetColor(info.effect_zero, null, maincolor);
			}

			//選択中
			if(info.effect_frame != null)
			{
				bool findSel = false;
				// The mark counts as selected when any block in the field's selection list sits on
				// its cell.
				foreach(BlockObject block in SingletonMonoBehaviour<GameSystem>.Instance.field.selList)
				{
					int x = block.GetX();
					int y = block.GetY();

					if(info.px == x && info.py == y)
					{
						findSel = true;
						break;
					}
				}
				
				// The counter moves one step per call toward 5 while selected and back toward 0
				// otherwise, so shrinking and regrowing take five calls each.
				if(findSel)
				{
					if(info.frame < c_selectFrameMax)
					{
						info.frame += 1;
						
						//縮小
						animFrame(info);
					}
				}else
				{
					if(0 < info.frame)
					{
						info.frame -= 1;
						
						//拡大
						animFrame(info);
					}
				}
			}
		}
	}

	void animFrame(voidInfo info)
	{
		// Frame 0 gives scale 1.0, frame 2 gives 0.92 and frame 5 gives 0.8.
		float time = (info.frame / (float)c_selectFrameMax);
		
		float scale = Mathf.Lerp(1.0f, c_selectScaleMin, time);

		//拡大
		info.effect_frame.transform.localScale = new Vector3(scale, scale, 1.0f);
	}

	// 通常のブロックンブレイクしたときのやつ
	override public void CheckBlockDelete(int x, int y)
	{
		ReleaseAttackBlock(x, y);
	}

	/// <summary>
	/// Only the first live entry on the cell is released.
	/// </summary>
	public override void ReleaseAttackBlock(int x, int y)
	{
		foreach(voidInfo info in voidList)
		{
			if(info.is_delete)
				continue;

			if(info.px == x && info.py == y)
			{
				//エフェクト削除
				if(info.effect_root != null)
				{
					// The children are nulled along with the root, so update no longer touches
					// destroyed objects.
					UnityEngine.Object.Destroy(info.effect_root);
					info.effect_root = null;

					info.effect_zero = null;
					info.effect_frame = null;

					Vector2 position = SingletonMonoBehaviour<GameFieldParam>.Instance.getLocalPosition(x, y);
					GameObject ptcl = NGUITools.AddChild(SingletonMonoBehaviour<GameSystem>.Instance.Panel_BottomLeft, pfEffect[(int)EFFECT.ATK_ZERO_END]);
					ptcl.transform.localPosition = position;
					
					if(!se_void_clear)
					{
						SoundManager.Instance.PlaySE("ene_void_clear");
						se_void_clear = true;
					}
				}
				// Flagged even when no effect existed, so the entry stays inert until EndField
				// removes it.
				info.is_delete = true;
				break;
			}
		}
	}

	// ターン終了時のフィールド反映
	override public void EndField()
	{
		se_void_appear = false;
		se_void_clear = false;

		// Walking backward keeps removals from shifting entries not yet visited.
		for(int i = voidList.Count-1 ; 0 <= i ; i--)
		{
			if(voidList[i].is_delete)
				voidList.Remove(voidList[i]);
		}
	}

	// 操作部分設定
	override public void SetEnemyAttack(int x, int y, int enemy_guid)
	{
		// すでに攻撃セットされていたらバツ
		BlockObject obj = getBlock(x, y);
		
		// 攻撃中・固定・全消しした列はエラー
		if(obj.Test(BlockObject.BLOCK_STATUS.BLOCK_FIXED | BlockObject.BLOCK_STATUS.BLOCK_ANIM))
		{
			return;
		}

		// One live mark per cell; a deleted entry on the same cell does not block a new mark.
		foreach(voidInfo info in voidList)
		{
			if(info.is_delete)
				continue;

			if(info.px == x && info.py == y)
				return;
		}

		//grid位置
		Vector2 position = SingletonMonoBehaviour<GameFieldParam>.Instance.getLocalPosition(x, y);

		//エフェクト作成
		GameObject ptclZero = NGUITools.AddChild(SingletonMonoBehaviour<GameSystem>.Instance.Panel_BottomLeft, pfEffect[(int)EFFECT.ATK_ZERO_IDLE]);

		ptclZero.transform.localPosition = position;

		voidInfo info_prev = new voidInfo();
		info_prev.px = x;
		info_prev.py = y;
		info_prev.effect_root = ptclZero;
		// The prefab needs center and frame children, which update animates.
		info_prev.effect_zero = ptclZero.transform.Find("center").gameObject;
		info_prev.effect_frame = ptclZero.transform.Find("frame").gameObject;
		info_prev.is_delete = false;

		voidList.Add(info_prev);

		//完了エフェクト
		GameObject ptclStart = NGUITools.AddChild(SingletonMonoBehaviour<GameSystem>.Instance.Panel_BottomLeft, pfEffect[(int)EFFECT.ATK_ZERO_START]);
		ptclStart.transform.localPosition = position;
		
		if(!se_void_appear)
		{
			SoundManager.Instance.PlaySE("ene_void_appear");
			se_void_appear = true;
		}
	}

	// リストア
	override public void Restore()
	{
		// Deleted entries get no effects; update and ReleaseAttackBlock skip them as well.
		foreach(voidInfo info in voidList)
		{
			if(info.is_delete)
				continue;

			//grid位置
			Vector2 position = SingletonMonoBehaviour<GameFieldParam>.Instance.getLocalPosition(info.px, info.py);
			
			//エフェクト作成
			GameObject ptclZero = NGUITools.AddChild(SingletonMonoBehaviour<GameSystem>.Instance.Panel_BottomLeft, pfEffect[(int)EFFECT.ATK_ZERO_IDLE]);
			
			ptclZero.transform.localPosition = position;

			info.effect_root = ptclZero;
			info.effect_zero = ptclZero.transform.Find("center").gameObject;
			info.effect_frame = ptclZero.transform.Find("frame").gameObject;
		}
	}

	/// <summary>
	/// Also matches deleted entries until EndField removes them.
	/// </summary>
	public bool IsVoid(int x, int y)
	{
		foreach(voidInfo info in voidList)
		{
			if(info.px == x && info.py == y)
				return true;
		}
		return false;
	}
}
