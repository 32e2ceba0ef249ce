/*
 * Diver skill that lets the player pick a block and reserves a rectangle of blocks around it.
 * StartSkill resets state and opens the selection panel, and Update then calls selectBlock each
 * frame. A released tap reserves the rectangle around the block, and a second tap on the same
 * block confirms and locks the choice. When the panel stops updating, a confirmed choice sets a
 * break sound, starts the cut-in and returns FIELD with the blocks still reserved. Otherwise the
 * reservation is released and END or DIRECT is returned.
 */
using UnityEngine;
using System.Collections.Generic;

public class SkillRectBreak : Skill
{
    protected BlockObject		sel_block;
    protected bool				b_Touch;
    protected bool				b_Active;
    protected bool				b_Lock;
    /// <summary>
    /// These are offsets from the selected block, not absolute cells. Negative left/top values
    /// reach up and left, and all four at zero means only the tapped block.
    /// </summary>
    protected int				rc_left;
    protected int				rc_top;
    protected int				rc_right;
    protected int				rc_bottom;
    /// <summary>
    /// Flat list of cell pairs x0, y0, x1, y1, ...; makeRectPosXY fills it and the callers clear it
    /// after each use.
    /// </summary>
    protected List<int>			posXY = new List<int>();

    public SkillRectBreak(int skillID, int imageID, int elementID, int left, int top, int right, int bottom, float heal_point)
    {
        Id          = skillID;
        ElementID   = elementID;
        createCutin(skillID, imageID, elementID);
		createSelPanel();
        createTouchIcon();
        
        sel_block = null;
		b_Touch = false;
        rc_left     = left;
        rc_top      = top;
        rc_right    = right;
        rc_bottom   = bottom;
		HealPoint = heal_point;
    }

    ~SkillRectBreak()
    {
    }

    //スキルの効果が反映される属性を返す
	//属性無しの場合はELEMENT.NONE
	public override ELEMENT SkillElement()
	{
		// Any positive heal point makes this a life-element skill, and SkillElementPower returns
		// HealPoint truncated to an int.
		if(0 < HealPoint) {
			return ELEMENT.LIFE;
		}

		return ELEMENT.NONE;
	}

    //スキルの効果値を返す
	//属性無しの場合は0
	public override int SkillElementPower()
	{
		return (int)HealPoint;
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
        // StartSkill sets b_Active and each finishing path clears it, so frames outside that
        // window return IDLE.
        if (!b_Active) {
            return Skill.RESULT.IDLE;
        }
            
        if (!IsLoadTexture) {
            return Skill.RESULT.IDLE;
        }

        //ブロック選択
        selectBlock();
        
        if (!updateSelPanel()) {
            b_Active = false;
            // On the confirmed path the reserved blocks are kept, unlike the paths below, which
            // release them.
            if (Ready()) {
                setBreakSE();
                startCutin();
                b_skill_ready = false;
                return Skill.RESULT.FIELD;
            }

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

    private void makeRectPosXY(int cx, int cy)
    {
		// Clamps to the grid, x 0..6 and y 0..7. For example, block (0, 3) with offsets -1, 0, 1,
		// 0 gives left 0 and right 1, so posXY becomes 0, 3, 1, 3.
		int left = Mathf.Max(cx +rc_left,   0);
		int top = Mathf.Max(cy + rc_top,    0);
		int right = Mathf.Min(cx + rc_right,    6);
		int bottom = Mathf.Min(cy + rc_bottom,  7);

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
        // After confirmation, input is ignored so the chosen rectangle cannot change.
        if (b_Lock) {
            return false;
        }

        if (Input.GetMouseButtonDown(0)) {
            b_Touch = true;
        }
        // Selection happens on release. The pointer is converted to grid cells and bounds-checked
        // before getBlock is called.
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
                    // A second release on the block that is already selected confirms the choice:
                    // the skill becomes ready, input locks and the panel closes.
                    if (sel_block == select) {
                        b_skill_ready = true;
						b_Lock = true;
                        setTouchIconBlockPos(x, y, false);
                        closeSelPanel();
                        return true;
                    }
                    // When the touch icon is not yet active, this swaps the two text fade flags
                    // and restarts the label scroll.
                    if (!isActiveTouchIcon()) {
                        textFade[0] = false;
                        textFade[1] = true;
                        resetLabelScroll();
                    }
                    setTouchIconBlockPos(x, y, true);
                    releaseSelBlock();
                    sel_block = select;
                    setBlockStatusReserve(sel_block);
                }
            }
        }
        // While the pointer is held, moving onto a block other than the selected one drops the
        // selection, so dragging away cancels instead of confirming.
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
		b_Active		= false;
	}

    //共通処理

    //予約ステータスにする
    private void setBlockStatusReserve(BlockObject selblock)
    {
        // Only real blocks inside the clamped rectangle get the reserve flag and a marker; empty
        // cells are skipped.
        int x = selblock.GetX();
        int y = selblock.GetY();
        makeRectPosXY(x, y);
        for (int i = 0; i < posXY.Count; i += 2) {
            x = posXY[i];
            y = posXY[i + 1];
            BlockObject block = getBlock(x, y);
            if (block.IsBlock() == true) {
                block.Set(BlockObject.BLOCK_STATUS.BLOCK_SKILL_RESERVE);
                setMarker(x, y);
            }
        }
        posXY.Clear();
    }

    //予約ステータスを解除
    private void releaseBlockStatusReserve(BlockObject selblock)
    {
        // The rectangle is rebuilt from the block position, so the rc offsets must stay unchanged
        // while a block is reserved.
        int x = selblock.GetX();
        int y = selblock.GetY();
        makeRectPosXY(x, y);
        for (int i = 0; i < posXY.Count; i += 2) {
            x = posXY[i];
            y = posXY[i + 1];
            BlockObject block = getBlock(x, y);
            if (block.Test(BlockObject.BLOCK_STATUS.BLOCK_SKILL_RESERVE) == true) {
                block.Clear(BlockObject.BLOCK_STATUS.BLOCK_SKILL_RESERVE);
            }
        }
        posXY.Clear();
        releaseMarker();
    }

    //選択しているブロックを解除
    private void releaseSelBlock()
    {
        if (sel_block != null) {
            releaseBlockStatusReserve(sel_block);
            sel_block = null;
        }
    }

    //遷移直前に呼ぶ
    protected void setBreakSE()
    {
        // The sound tag follows the shape given by the raw offsets. A 0 x 0 span is a point burst;
        // a single column or row spanning fewer than 7 is a cut, and a wider one is a break. For
        // example, left -6 and right 6 give xDist 12, a line break. When both spans are non-zero,
        // no tag is set.
        int xDist = rc_right - rc_left;
        int yDist = rc_bottom - rc_top;
        if (xDist == 0 && yDist == 0) {
            SingletonMonoBehaviour<GameSystem>.Instance.field.SetSkillSETag("dvrskl_pointburst");
        }
        else if (xDist == 0) {
            if (yDist < 7) {
                SingletonMonoBehaviour<GameSystem>.Instance.field.SetSkillSETag("dvrskl_wallcut");
            }
            else {
                SingletonMonoBehaviour<GameSystem>.Instance.field.SetSkillSETag("dvrskl_wallbreak");
            }
        }
        else if (yDist == 0) {
            if (xDist < 7) {
                SingletonMonoBehaviour<GameSystem>.Instance.field.SetSkillSETag("dvrskl_linecut");
            }
            else {
                SingletonMonoBehaviour<GameSystem>.Instance.field.SetSkillSETag("dvrskl_linebreak");
            }
        }
    }
}
