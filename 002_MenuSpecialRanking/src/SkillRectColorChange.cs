/*
 * Diver skill that lets the player pick a block and converts the blocks in a rectangle around it
 * to elem_dst. Selection works as in the rectangle break skill, but in single-cell mode a tap on
 * an unsuitable block is rejected with an NG marker. posXY is kept after reserving and serves as
 * the list of reserved cells until releaseSelBlock clears it. After the cut-in, Update walks that
 * list and converts each cell that is still reserved and holds no item. A conversion to MULTI also
 * stores a special power derived from multiRate.
 */
using UnityEngine;
using System.Collections.Generic;

public class SkillRectColorChange : Skill
{
    protected BlockObject		sel_block;
    protected bool				b_Touch;
    protected bool				b_Active;
    protected bool				b_Lock;
    /// <summary>
    /// This flag is set when all four offsets are zero, meaning the rectangle is just the tapped
    /// block, and it enables the NG checks in selectBlock.
    /// </summary>
    protected bool              b_One;
    protected int				rc_left;
    protected int				rc_top;
    protected int				rc_right;
    protected int				rc_bottom;
    /// <summary>
    /// Stored as a factor of at least 1. A multiRate argument of 150 becomes 1.5, while any value
    /// below 100, including 0, becomes 1.0.
    /// </summary>
    protected float             multiRate;  //マルチの割合
    protected ELEMENT           elem_dst;
	protected List<int>			posXY = new List<int>();

    public SkillRectColorChange(int skillID, int imageID, int elementID, int left, int top, int right, int bottom, ELEMENT elem_dst, int multiRate=0)
    {
        Id          = skillID;
        ElementID   = elementID;
        createCutin(skillID, imageID, elementID);
		createSelPanel();
        createTouchIcon();
        createTouchNg();
        
        sel_block = null;
		b_Touch = false;
        rc_left     = left;
        rc_top      = top;
        rc_right    = right;
        rc_bottom   = bottom;
        if (rc_left == 0 && rc_top == 0 && rc_right == 0 && rc_bottom == 0) {
            b_One = true;
        }

        this.multiRate = Mathf.Max(1.0f, multiRate / 100.0f);

        // A target that is not a gem falls back to the skill's own element, cast from ElementID.
        if (ElementUtil.IsGem(elem_dst)) {
            this.elem_dst = elem_dst;
        }
        else {
            this.elem_dst = (ELEMENT)this.ElementID;
        }
    }

    ~SkillRectColorChange()
    {
    }

	//スキルを使用開始する時に一度だけ呼ばれる
	//カットインを開始させるようなスキルは以下
	//startCutin()
	//b_skill_ready = false;
	public override void StartSkill()
    {
        Reset();
        b_Active = true;
        startSelPanel();
    }

	//スキルの経過時間による更新(見た目上の変化などここ)
	//効果を反映させるならFIELD かDIRECT
	//カットイン演出終了、または演出のないスキルの時は真でくる
	//あとは任意。Headクラスを参照してください。
	//スキルとして何もせずやりたくないときは END_DO_NOTHING
	public override Skill.RESULT Update()
    {
        if (!b_Active) {
            return Skill.RESULT.IDLE;
        }
                
        if (!IsLoadTexture) {
            return Skill.RESULT.IDLE;
        }

        //ブロック選択
		selectBlock();
		
        if (!updateSelPanel()) {
            // Confirmation first starts the cut-in and returns IDLE. b_Active stays true, so a
            // later frame where Ready() no longer holds reaches the conversion below.
            if (Ready()) {
                startCutin();
                b_skill_ready = false;
				return Skill.RESULT.IDLE;
            }
            bool bSE = false;

            // ここでマーカーしているブロックを開放して変更対象とする
            GameFieldObject field = SingletonMonoBehaviour<GameSystem>.Instance.field;
            b_Active = false;
            // Each pair in posXY is a cell reserved by setBlockStatusReserve. Cells that lost the
            // reserve flag or hold an item are left alone.
            for (int i = 0; i < posXY.Count; i += 2) {
                int x = posXY[i];
                int y = posXY[i+1];
                if (field.GemManager.fieldBlocks[x, y].Test(BlockObject.BLOCK_STATUS.BLOCK_SKILL_RESERVE) && !field.GemManager.fieldBlocks[x, y].Test(BlockObject.BLOCK_STATUS.BLOCK_ITEM)) {
                    // ルック
                    field.LookBlock(x, y);

                    //予約ブロックをダイバーが認識できるスキル対象に変更
                    if (field.GemManager.ChangeBlockElementOnly(x, y, elem_dst)) {
                        bSE = true;

                        if (elem_dst == ELEMENT.MULTI) {
                            // 変換対象となるブロックの個数からマルチ倍率決定
                            int pow = Mathf.FloorToInt(Mathf.Max(0.0f, multiRate - 1.0f) / SingletonMonoBehaviour<RootController>.Instance.gameSystemData.AttackData.dmgRateCombo);
                            field.GemManager.fieldBlocks[x, y].specialPow = pow;
                        }
                    }
                }
            }

            // The sound plays once, and only if at least one block actually changed; the purple
            // flag is passed for purple skills.
            if (bSE) {
                playConvertSE(ElementID == (int)ELEMENT.PURPLE);
            }

            // This clears the reserve flags of any cells that were not converted and empties
            // posXY, then reports END if isCancel() holds, else DIRECT.
            releaseSelBlock();
            if (isCancel()) {
                return Skill.RESULT.END;
            }
            return Skill.RESULT.DIRECT;
        }
        else {
            if (isCloseButtonOn()) {
                releaseSelBlock();
                closeSelPanel();
                cancel();
            }
        }

        return Skill.RESULT.IDLE;
    }

    private void makeRcPosXY(int cx, int cy)
    {
		// Clamps to the grid, x 0..6 and y 0..7. For example, block (6, 7) with offsets -1, -1, 1,
		// 1 gives x 5..6 and y 6..7, four cells.
		int left	= Mathf.Max(cx +rc_left,   0);
		int top		= Mathf.Max(cy + rc_top,    0);
		int right	= Mathf.Min(cx + rc_right,    6);
		int bottom	= Mathf.Min(cy + rc_bottom,  7);

        posXY.Clear();
        for (int y = top; y <= bottom; y++) {
            for (int x = left; x <= right; x++) {
                posXY.Add(x);
                posXY.Add(y);
            }
        }
    }

    //ブロック選択
    private bool selectBlock()
    {
        // Locked after confirmation so the reserved rectangle cannot change before the conversion.
        if (b_Lock) {
            return false;
        }

        if (Input.GetMouseButtonDown(0)) {
            b_Touch = true;
        }
        if (Input.GetMouseButtonUp(0)) {
            b_Touch = false;
            Vector2 pos = SingletonMonoBehaviour<GameSystem>.Instance.param.getScreenToBlockPos(Input.mousePosition);
            int x = (int)pos.x;
            int y = (int)pos.y;
			int X_MAX = 6;
            int Y_MAX = 7;
            if (0 <= x && x <= X_MAX && 0 <= y && y <= Y_MAX) {
                BlockObject select = getBlock(x, y);
                if (select.IsBlock() == true) {
                    if (sel_block == select) {
                        b_skill_ready = true;
						b_Lock = true;
                        setTouchIconBlockPos(x, y, false);
                        hideTouchNg();
                        closeSelPanel();
                        return true;
                    }

                    bool ret = true;
                    // Single-cell mode rejects a block that already has the target element or
                    // carries the reserve or item flag. It plays the NG sound and shows the NG
                    // marker instead of moving the selection.
                    if (b_One) {
                        GameFieldObject field = SingletonMonoBehaviour<GameSystem>.Instance.field;
                        ELEMENT element = field.GemManager.fieldBlocks[x, y].getElement();

                        // NG判定：変化対象が同じ属性かブロック状態が正常以外
                        if (element == elem_dst || field.GemManager.fieldBlocks[x, y].Test(
                                BlockObject.BLOCK_STATUS.BLOCK_SKILL_RESERVE | BlockObject.BLOCK_STATUS.BLOCK_ITEM)) {
                            SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysNG();
                            
                            if (!isActiveTouchNg()) {
                                textFade[0] = true;
                                textFade[1] = false;
                                setTouchIconBlockPos(x, y, false);
                                resetLabelScroll();
                            }
                            dispTouchNg(x, y);
                            ret = false;
                        }
                    }

                    if (ret) {
                        // When the touch icon is not yet active, this swaps the text fades back,
                        // hides the NG marker and restarts the scroll.
                        if (!isActiveTouchIcon()) {
                            textFade[0] = false;
                            textFade[1] = true;
                            hideTouchNg();
                            resetLabelScroll();
                        }
                        setTouchIconBlockPos(x, y, true);
                        releaseSelBlock();
                        sel_block = select;
                        setBlockStatusReserve(sel_block);
                    }
                }
            }
        }
        // While the pointer is held, moving onto a block other than the selected one releases the
        // selection.
        if (b_Touch) {
            Vector2 pos = SingletonMonoBehaviour<GameSystem>.Instance.param.getScreenToBlockPos(Input.mousePosition);
            int x = (int)pos.x;
            int y = (int)pos.y;
            if (x >= 0 && y >= 0) {
                BlockObject select = getBlock(x, y);
                if (sel_block != select) {
                    releaseSelBlock();
                    sel_block = null;
                }
            }
        }
        return false;
    }

	public override void Reset ()
	{
		sel_block		= null;
		b_Touch			= false;
        b_Lock          = false;
        b_Active        = false;
	}

    //共通処理

    //予約ステータスにする
    private void setBlockStatusReserve(BlockObject selblock)
    {
        // posXY is deliberately left filled here, because Update and releaseBlockStatusReserve
        // read it later.
        int x = selblock.GetX();
        int y = selblock.GetY();
        makeRcPosXY(x, y);
        for (int i = 0; i < posXY.Count; i += 2) {
            x = posXY[i];
            y = posXY[i + 1];
            BlockObject block = getBlock(x, y);
            if (block.IsBlock() == true) {
                block.Set(BlockObject.BLOCK_STATUS.BLOCK_SKILL_RESERVE);
                setMarker(x, y);
            }
        }
    }

    //予約ステータスを解除
    protected void releaseBlockStatusReserve(BlockObject selblock)
    {
        int x = selblock.GetX();
        int y = selblock.GetY();
        // Walks the stored posXY instead of rebuilding the rectangle, so it clears exactly the
        // cells that were reserved.
        for (int i = 0; i < posXY.Count; i += 2) {
            x = posXY[i];
            y = posXY[i + 1];
            BlockObject block = getBlock(x, y);
            if (block.Test(BlockObject.BLOCK_STATUS.BLOCK_SKILL_RESERVE) == true) {
                block.Clear(BlockObject.BLOCK_STATUS.BLOCK_SKILL_RESERVE);
            }
        }
        releaseMarker();
    }

    //選択しているブロックを解除
    protected void releaseSelBlock()
    {
        if (sel_block != null) {
            releaseBlockStatusReserve(sel_block);
            sel_block = null;
        }
        // Emptied even when nothing is selected, so the conversion loop in Update finds no cells
        // afterwards.
        posXY.Clear();
    }
}
