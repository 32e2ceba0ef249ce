/*
 * Breaks blocks in a plus shape around a block the player picks, reusing the rectangle break
 * skill's state. Update reads touches through selectBlock: tapping a block reserves and marks its
 * cross, tapping the same block again locks the choice, and dragging off it while held drops the
 * reservation. Once updateSelPanel reports false, a ready skill plays its sound and cut-in and
 * returns FIELD. Otherwise the reservation is dropped and the skill ends or returns DIRECT. The
 * close button cancels while the panel is up.
 */
using UnityEngine;

// 指定した切り口状に属性を消去
public class SkillCrossBreak : SkillRectBreak
{
	public SkillCrossBreak(int skillID, int imageID, int elementID, int left, int top, int right, int bottom, float heal_point)
		: base(skillID, imageID, elementID, left, top, right, bottom, heal_point)
	{
		// Each arm reaches at least one cell: left and top become at most -1, and right and bottom
		// at least 1.
		if (-1 < this.rc_left)
		{
			this.rc_left = -1;
		}
		if (this.rc_right < 1)
		{
			this.rc_right = 1;
		}
		if (-1 < this.rc_top)
		{
			this.rc_top = -1;
		}
		if (this.rc_bottom < 1)
		{
			this.rc_bottom = 1;
		}
	}

	public override Skill.RESULT Update()
	{
		if (this.b_Active == false)
		{
			return Skill.RESULT.IDLE;
		}
		if (this.IsLoadTexture == false)
		{
			return Skill.RESULT.IDLE;
		}

		/////////////////////////////////
		//		タッチ処理

		this.selectBlock();

		if (updateSelPanel() == false)
		{
			this.b_Active = false;

			/////////////////////////////////
			//		準備完了？

			// 切り口が載ったら完了
			if (this.Ready() == true)
			{
				this.setBreakSE();

				this.startCutin();
				this.b_skill_ready = false;

				// フィールド上のblockの状態を変化させる
				return Skill.RESULT.FIELD;
			}

			////////////////////////////////
			//		ブロック選択の取り消し

			// 確定していない切り口を取り消す
			releaseSelBlock();

			if (this.isCancel() == true)
			{
				// スキル発動の取り消し
				return Skill.RESULT.END;
			}

			return Skill.RESULT.DIRECT;
		}

		////////////////////////
		//	キャンセル

		if (this.isCloseButtonOn() == true)
		{
			// 確定していない切り口を取り消す
			this.releaseSelBlock();
			this.closeSelPanel();
			this.cancel();
		}

		/////////////////////

		return Skill.RESULT.IDLE;
	}


	// 確定済み切り口を記憶
	void makeCrossPosXY(int cx, int cy)
	{
		// The arms are clipped to the field and stored in posXY as flat x, y pairs, horizontal arm
		// first, and the centre appears in both arms. Example: centre (0, 3) with offsets -1 and 1
		// gives (0,3), (1,3), then (0,2), (0,3), (0,4).
		int sx = Mathf.Max(cx + this.rc_left, 0);
		int sy = Mathf.Max(cy + this.rc_top, 0);
		int ex = Mathf.Min(cx + this.rc_right, GlobalDefine.fieldX - 1);
		int ey = Mathf.Min(cy + this.rc_bottom, GlobalDefine.fieldY - 1);

		this.posXY.Clear();

		for (int x = sx; x <= ex; x++)
		{
			this.posXY.Add(x);
			this.posXY.Add(cy);
		}
		for (int y = sy; y <= ey; y++)
		{
			this.posXY.Add(cx);
			this.posXY.Add(y);
		}
	}


	bool selectBlock()
	{
		// Once the choice is locked, touches are ignored.
		if (this.b_Lock == true)
		{
			return false;
		}

		if (Input.GetMouseButtonDown(0) == true)
		{
			this.b_Touch = true;
		}
		if (Input.GetMouseButtonUp(0) == true)
		{
			this.b_Touch = false;
		
			Vector2 t = SingletonMonoBehaviour<GameSystem>.Instance.param.getScreenToBlockPos(Input.mousePosition);
			int x = (int)t.x;
			int y = (int)t.y;

			int xMax = (GlobalDefine.fieldX - 1);
			int yMax = (GlobalDefine.fieldY - 1);

			if (0 <= x && x <= xMax && 0 <= y && y <= yMax)
			{
				BlockObject blk = this.getBlock(x, y);
				if (blk.IsBlock() == true)
				{
					// A second tap on the selected block confirms it and locks further input.
					if (this.sel_block == blk)
					{
						// スキル発動可能
						this.b_skill_ready = true;
						this.b_Lock = true;
						this.setTouchIconBlockPos(x, y, false);
						this.closeSelPanel();

						return true;
					}

					// On the first selection the help text switches to its second label.
					if (this.isActiveTouchIcon() == false)
					{
						this.textFade[0] = false;
						this.textFade[1] = true;
						this.resetLabelScroll();
					}

					this.setTouchIconBlockPos(x, y, true);

					// 新たな切り口を作成
					// 前回まで触れていた切り口を取り消す
					releaseSelBlock();
					this.sel_block = blk;
					// 切り口の情報を設定
					setBlockStatusReserve(this.sel_block);
				}
			}
		}

		// While the button is held, moving onto another block drops the current cross, so
		// confirming takes a tap that starts and ends on the same block.
		if (this.b_Touch == true)
		{
			// 直線を描くかどうか判定
			Vector2 t = SingletonMonoBehaviour<GameSystem>.Instance.param.getScreenToBlockPos(Input.mousePosition);
			int x = (int)t.x;
			int y = (int)t.y;

			if (x >= 0 && y >= 0)
			{
				BlockObject blk = this.getBlock(x, y);
				if (this.sel_block != blk)
				{
					releaseSelBlock();
					this.sel_block = null;
				}
			}
		}

		return false;

	}


	/// <summary>
	/// 切り口の情報を設定
	/// </summary>
	/// <param name="selblock">Selblock.</param>
	void setBlockStatusReserve(BlockObject selblock)
	{
		int x = selblock.GetX();
		int y = selblock.GetY();

		// makeCrossPosXY fills posXY, which is cleared again afterwards because only the markers
		// and reserve flags are kept.
		this.makeCrossPosXY(x, y);

		for (int i = 0; i < this.posXY.Count; i += 2)
		{
			x = this.posXY[i + 0];
			y = this.posXY[i + 1];

			BlockObject blk = this.getBlock(x, y);

			if (blk.IsBlock() == true)
			{
				blk.Set(BlockObject.BLOCK_STATUS.BLOCK_SKILL_RESERVE);
				this.setMarker(x, y);
			}
		}

		this.posXY.Clear();
	}


	/// <summary>
	/// 切り口状態を解除
	/// </summary>
	/// <param name="selblock">Selblock.</param>
	void releaseBlockStatusReserve(BlockObject selblock)
	{
		int x = selblock.GetX();
		int y = selblock.GetY();

		this.makeCrossPosXY(x, y);

		for (int i = 0; i < this.posXY.Count; i += 2)
		{
			x = this.posXY[i + 0];
			y = this.posXY[i + 1];

			BlockObject blk = this.getBlock(x, y);

			// Only cells still flagged are cleared, and then all markers are removed.
			if (blk.Test(BlockObject.BLOCK_STATUS.BLOCK_SKILL_RESERVE) == true)
			{
				blk.Clear(BlockObject.BLOCK_STATUS.BLOCK_SKILL_RESERVE);
			}
		}

		this.posXY.Clear();

		this.releaseMarker();
	}

	/// <summary>
	/// 選択ブロック内の切り口を解除
	/// </summary>
	void releaseSelBlock()
	{
		if (this.sel_block != null)
		{
			this.releaseBlockStatusReserve(this.sel_block);
			this.sel_block = null;
		}
	}
}
