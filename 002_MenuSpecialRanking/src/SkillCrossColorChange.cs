/*
 * Recolors the blocks in a plus shape around a chosen block to elem_dst, built on the rectangle
 * color-change skill with a zero final argument. Selection works as in the cross break: tap once
 * to reserve a cross, tap again to confirm. After updateSelPanel reports false, a ready skill
 * starts its cut-in and stays active. On a later pass where Ready() is false, the reserved
 * non-item cells listed in posXY are recolored, the conversion sound plays if any changed, and the
 * selection is released.
 */
using UnityEngine;

/// <summary>
/// 切り口色の変化
/// </summary>
public class SkillCrossColorChange : SkillRectColorChange {
	public SkillCrossColorChange(int skillID, int imageID, int elementID, int left, int top, int right, int bottom, ELEMENT elem_dst)
		: base( skillID, imageID, elementID, left, top, right, bottom, elem_dst, 0)
	{
		// Each arm reaches at least one cell in every direction.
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

		if (updateSelPanel() == false) {
			// 切り口が載ったら完了
			if (this.Ready() == true) {
				this.startCutin();
				this.b_skill_ready = false;
				return Skill.RESULT.IDLE;
			}
			bool b_change = false;

			this.b_Active = false;

			GameFieldObject	field = SingletonMonoBehaviour<GameSystem>.Instance.field;
			// posXY still holds the cross last reserved by setBlockStatusReserve. The centre is
			// listed twice, so it is passed to ChangeBlockElementOnly twice.
			for(int i=0;i<this.posXY.Count;i+=2){
				int x = this.posXY[i+0];
				int y = this.posXY[i+1];
				if((field.GemManager.fieldBlocks[x,y].Test(BlockObject.BLOCK_STATUS.BLOCK_SKILL_RESERVE)==true)
				   && (field.GemManager.fieldBlocks[x,y].Test(BlockObject.BLOCK_STATUS.BLOCK_ITEM)==false)
				   ){
					// ターゲットブロックにしちゃう
					field.LookBlock(x,y);
					if (field.GemManager.ChangeBlockElementOnly(x, y, this.elem_dst) == true){
						b_change = true;
					}
				}
			}
			if(b_change == true){
				// The purple sound variant is picked from the skill's own element, not from the
				// colors replaced.
				playConvertSE ( this.ElementID == (int)ELEMENT.PURPLE);
			}
			this.releaseSelBlock();

			if (this.isCancel() == true) {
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
		// Builds the same clipped plus shape as the cross break: flat x, y pairs, horizontal arm
		// first.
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
					if (this.sel_block == blk)
					{
						// スキル発動可能
						this.b_skill_ready = true;
						this.b_Lock = true;
						this.setTouchIconBlockPos(x, y, false);
						// Confirming also hides the touch-NG indicator.
						this.hideTouchNg();
						this.closeSelPanel();
						return true;
					}

					if (this.isActiveTouchIcon() == false)
					{
						this.textFade[0] = false;
						this.textFade[1] = true;
						this.hideTouchNg();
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

		this.makeCrossPosXY(x, y);

		// posXY is left filled here because Update reads it to know which cells to recolor.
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
	}

}
