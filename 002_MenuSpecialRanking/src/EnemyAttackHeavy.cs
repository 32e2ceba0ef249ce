/*
 * Turns chosen field blocks into weighted stone blocks, which later break the blocks next to them
 * in their column. SetEnemyAttack places a stone through setAttackHeavy, which stores a
 * HeavyObject keyed by the block uid and attaches an animated effect that shows the weight. After
 * each field update, UpdateFieldAfter schedules cbFall for each stone past its first turn, and
 * cbFall schedules one staggered cbBreakDelay per block in reach. Clearing a stone moves its
 * effect into deleteList, which update counts down and destroys. Lookups by uid write into the
 * shared px and py fields, and EndField must run between turns to re-arm UpdateFieldAfter and the
 * sounds.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

/// <summary>
/// 敵攻撃　重り石
/// </summary>
public class EnemyAttackHeavy : EnemyAttack
{
    /// <summary>
    /// Per-stone state, matched to its field block through uid rather than a stored position.
    /// </summary>
    public class HeavyObject
    {
        /// <summary>
        /// 石のuid
        /// </summary>
        public int uid = -1;

        /// <summary>
        /// 重さ
        /// </summary>
        public int weight_count = 1;

        /// <summary>
        /// 初めてか
        /// </summary>
        public bool is_first = true;

        /// <summary>
        /// 敵エレメント
        /// </summary>
        public ELEMENT Element = ELEMENT.PURPLE;

        /// <summary>
        /// エフェクト
        /// </summary>
        public GameObject effect = null;
        /// <summary>
        /// Scratch position that setWeightCount fills through FindBlock by uid.
        /// </summary>
        public int px;
        public int py;

        public HeavyObject()
        {
        }

        /// <summary>
        /// Copies every value except the effect, which is left null so the copy does not point at
        /// the original's GameObject.
        /// </summary>
        public HeavyObject(HeavyObject info)
        {
            this.uid = info.uid;
            this.weight_count = info.weight_count;
            this.is_first = info.is_first;
            this.Element = info.Element;
            this.px = info.px;
            this.py = info.py;
            this.effect = null;
        }

        public int getWeightCount() { return this.weight_count; }
        public void setWeightCount(int count)
        {
            this.weight_count = count;
            // FindBlock also refreshes px and py. The label is updated only while the stone's
            // block still exists and an effect is attached, so a count set before the effect
            // exists is shown only by a later call.
            if (SingletonMonoBehaviour<GameSystem>.Instance.field.GemManager.FindBlock(ref px, ref py, uid) &&
                this.effect != null)
            {
                // Reads the child "pos/heavy_value" of the effect prefab, which holds the number
                // on the stone.
                UILabel uiLabel
                    = this.effect.transform.Find("pos/heavy_value").GetComponent<UILabel>();
                if (uiLabel != null)
                {
                    uiLabel.text = this.weight_count.ToString();
                }
            }
        }
    };

    /// <summary>
    /// An effect whose "end" animation has been triggered, waiting to be destroyed by update.
    /// </summary>
    private class DeleteInfo
    {
        /// <summary>
        /// Number of update calls an effect survives after it is queued, giving its "end" animation
        /// time to play.
        /// </summary>
        public const int DELAY_MAX = 20;
        public GameObject effect = null;
        public int delay = DELAY_MAX;
    };

    //------------------------------------------------------------------------------------------------
    private enum EFFECT
    {
        START = 0x00,
        IDLE,
        END,
        CLEAR,
        COUNT,
    }
    /// <summary>
    /// Delay passed to SetEvent before a stone's cbFall runs.
    /// </summary>
    private const int c_fall_delay = 20;
    /// <summary>
    /// Extra delay added for each further block that cbFall breaks, so the breaks run in sequence
    /// instead of all at once.
    /// </summary>
    private const int c_fall_per_block = (2);
    private const int c_delete_delay = 20;

    private GameObject pfEffect = null;

    /// <summary>
    /// Weight given to new stones; SetEnemyAttackParam replaces it.
    /// </summary>
    private int weightCountMax = 7;

    /// <summary>
    /// The three se flags let each sound play at most once between EndField calls, even when many
    /// stones act in the same turn.
    /// </summary>
    private bool se_appear = false;
    private bool se_fall = false;
    private bool se_break = false;

    /// <summary>
    /// Live stones; an entry leaves when its block is released or reaches the bottom.
    /// </summary>
    public List<HeavyObject> heavyList = new List<HeavyObject>();

    /// <summary>
    /// Scratch coordinates written by every FindBlock call in this class, so read them right after
    /// the lookup that set them.
    /// </summary>
    private int px;
    private int py;

    private List<DeleteInfo> deleteList = new List<DeleteInfo>();

    public EnemyAttackHeavy()
    {
        // The effect prefab is loaded once here and reused by CreateEffect for every stone.
        pfEffect = Resources.Load("InGame/FX_fundou") as GameObject;

        heavyList.Clear();
    }

    ~EnemyAttackHeavy()
    {
    }

    public override void update()
    {
        // Walks backwards so that Remove does not shift entries that have not yet been visited.
        for (int i = (deleteList.Count - 1); 0 <= i; i--)
        {
            DeleteInfo info = deleteList[i];
            if (info.delay > DeleteInfo.DELAY_MAX)
                continue;
            // With delay starting at DELAY_MAX (20), the effect is destroyed on the 20th update
            // call after it was queued.
            info.delay--;
            if (info.delay <= 0)
            {
                if (info.effect != null)
                {
                    GameObject.Destroy(info.effect);
                }
                deleteList.Remove(info);
            }
        }
    }

    public override void Reset()
    {
        // Scans a fixed 7-by-8 index range and turns every heavy block found back into a plain
        // purple block, dropping its effect and item status.
        for (int y = 0; y < 7; ++y)
        {
            for (int x = 0; x < 8; ++x)
            {
                if (this.is_heavy_block(y, x))
                {
                    BlockObject block = getBlock(y, x);
                    block.RemoveEffect(this);
                    block.Clear(BlockObject.BLOCK_STATUS.BLOCK_ITEM);
                    GameSystem.Instance.field.GemManager.ChangeBlock(y, x, ELEMENT.PURPLE, false);
                }
            }
        }
    }

    public override bool UpdateFieldAfter()
    {
        // b_done makes this run once per field turn; EndField clears it.
        if (this.b_done)
        {
            return false;
        }

        bool is_fall = false;

        GameFieldObject field = GameSystem.Instance.field;

        for (int i = 0; i < heavyList.Count; ++i)
        {
            HeavyObject info = heavyList[i];

            if (info == null)
                continue;

            if (!field.GemManager.FindBlock(ref px, ref py, heavyList[i].uid))
                continue;

            // A stone does not act on the turn it was placed: the first pass only clears is_first,
            // and later passes schedule its fall.
            if (info.is_first)
            {
                info.is_first = false;
            }
            else
            {
                // The uid is passed, not a position, because the block may move before the event
                // fires; cbFall looks it up again.
                GameSystem.Instance.field.SetEvent(cbFall,
                    heavyList[i].uid, c_fall_delay, true);
                is_fall = true;
            }
        }

        b_done = true;
        // True when at least one fall was scheduled this turn.
        return is_fall;
    }

    private void cbFall(int param)
    {
        GameFieldObject field = GameSystem.Instance.field;

        // The stone may have been removed before the event fired; in that case nothing happens.
        if (!field.GemManager.FindBlock(ref px, ref py, param))
            return;

        for (int ii = 0; ii < heavyList.Count; ++ii)
        {
            HeavyObject info = heavyList[ii];

            if (param != info.uid)
                continue;

            int weight = info.getWeightCount();

            // Scans the same column from the row just below the stone's y index down to weight
            // rows away, clamped at 0. Example: stone at py 5 with weight 7 gives fall_min =
            // max(0, -2) = 0, so rows 4, 3, 2, 1 and 0 are visited.
            int y = this.py - 1;

            int fall_min = Mathf.Max(0, (py - weight));

            int delay = 0;
            for (int fall_y = y; fall_min <= fall_y; --fall_y)
            {
                BlockObject block = field.GemManager.fieldBlocks[px, fall_y];

                // 落下できない
                if (block.Test(BlockObject.BLOCK_STATUS.BLOCK_NONE) ||
                    block.Test(BlockObject.BLOCK_STATUS.BLOCK_NOBLOCK))
                {
                    // 落下中止
                    break;
                }

                // Another stone also stops the scan, so stones never break each other.
                if (ElementUtil.IsHeavy(block.getElement()))
                {
                    break;
                }

                if (this.se_fall == false)
                {
                    SoundManager.Instance.PlaySE("ene_heavy_fall");
                    this.se_fall = true;
                }

                // Breaks are queued at delays 0, 2, 4 and so on. The block uid is passed so that
                // cbBreakDelay finds the block even if it has moved.
                field.SetEvent(cbBreakDelay, block.uid, delay, false);
                delay += c_fall_per_block;
            }
        }
    }



    /// <summary>
    /// Breaks one block found by uid: clears any enemy attack on its cell, breaks the gem and
    /// releases the block object, in that order.
    /// </summary>
    private void cbBreakDelay(int param)
    {
        GameFieldObject field = GameSystem.Instance.field;
        if (!field.GemManager.FindBlock(ref px, ref py, param))
            return;
        GameSystem.Instance.enemy_atk_manager.ClearEnemyAttackBlock(px, py);
        field.GemManager.BreakGem(px, py, true);
        field.GemManager.ReleaseBlockObject(px, py);
    }

    /// <summary>
    /// 攻撃対象かチェック
    /// </summary>
    /// <param name="x"></param>
    /// <param name="y"></param>
    /// <returns></returns>
    private bool is_heavy_block(int x, int y)
    {
        GameFieldObject field = GameSystem.Instance.field;
        if (!field.IsRange(x, y))
            return false;

        BlockObject block = getBlock(x, y);
        if (block == null)
            return false;
        if (block.Test(BlockObject.BLOCK_STATUS.BLOCK_ITEM)
        && (ElementUtil.IsHeavy(block.getElement()))
        )
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Refuses blocks that are selected, already hold an enemy attack, or are enemy specials, and
    /// returns false for them. Otherwise it clears the cell's previous attack and bound object
    /// before the stone is built. isFirst marks the stone as ready to fall on the next
    /// UpdateFieldAfter.
    /// </summary>
    private bool setAttackHeavy(BlockObject block, ELEMENT elem, bool isFirst)
    {
        if (block.Test((BlockObject.BLOCK_STATUS.BLOCK_SELECTED |
                        BlockObject.BLOCK_STATUS.BLOCK_ENEMY_ATTACK)) ||
           block.IsEnemySp())
        {
            return false;
        }

        int x = block.GetX();
        int y = block.GetY();

        GameSystem.Instance.enemy_atk_manager.ClearEnemyAttackBlock(x, y);

        block.ReleaseBindObject();
        HeavyObject heavy_obj = new HeavyObject();
        if (heavy_obj == null)
            return false;
        GameObject effect = CreateEffect(x, y);
        if (effect == null)
        {
            return false;
        }

        // The effect is attached before setWeightCount below, so the weight label is filled in
        // right away.
        block.SetEffect(this, effect, false);
        heavy_obj.effect = effect;
        Animator anim
            = effect.GetComponent<Animator>();
        if (anim != null)
        {
            anim.SetTrigger("start");
        }

        heavy_obj.uid = block.uid;
        // Every stone starts at the current weightCountMax.
        heavy_obj.setWeightCount(this.weightCountMax);
        heavy_obj.Element = elem;
        heavy_obj.effect = effect;
        if (isFirst)
        {
            heavy_obj.is_first = false;
        }


        heavyList.Add(heavy_obj);

        BlockObject gemObj = getBlock(x, y);
        gemObj.Show(false);
        // The heavy element and the ITEM plus ENEMY_ATTACK status are what is_heavy_block and
        // setAttackHeavy's own guard test for later.
        block.setElement(ELEMENT.E_HEAVY);
        block.setStatus(BlockObject.BLOCK_STATUS.BLOCK_ITEM |
                        BlockObject.BLOCK_STATUS.BLOCK_ENEMY_ATTACK);

        return true;
    }

    private GameObject CreateEffect(int x, int y)
    {
        // Puts the effect at the cell's local position under the bottom-left panel.
        Vector2 localPos = SingletonMonoBehaviour<GameFieldParam>.Instance.getLocalPosition(x, y);

        GameObject effect = NGUITools.AddChild(SingletonMonoBehaviour<GameSystem>.Instance.Panel_BottomLeft, this.pfEffect);
        effect.transform.localPosition = localPos;

        return effect;
    }
    /// <summary>
    /// 攻撃ブロック解除
    /// </summary>
    /// <param name="x"></param>
    /// <param name="y"></param>
    public override void ReleaseAttackBlock(int x, int y)
    {
        if (is_heavy_block(x, y) == false)
            return;

        // Finds the one stone whose block is at (x, y). It runs backwards, and the return after
        // the first match ends the loop once the list has changed.
        for (int i = heavyList.Count - 1; i >= 0; --i)
        {
            GameFieldObject field = GameSystem.Instance.field;

            if (!field.GemManager.FindBlock(ref px, ref py, heavyList[i].uid))
                continue;
            if (x != px || y != py)
                continue;

            HeavyObject info = heavyList[i];
            if (info != null)
            {
                BlockObject block = getBlock(px, py);
                block.RemoveEffect(this);
                // The effect is not destroyed here; its "end" animation is triggered and update
                // destroys it DELAY_MAX calls later.
                DeleteInfo delete_info = new DeleteInfo();
                delete_info.effect = info.effect;
                delete_info.delay = DeleteInfo.DELAY_MAX;

                if (delete_info.effect != null)
                {
                    Animator animator
                        = delete_info.effect.GetComponent<Animator>();
                    if( animator != null )
                    {
                        animator.SetTrigger("end");
                    }
                }

                deleteList.Add(delete_info);
                heavyList.Remove(info);

                if (se_break == false)
                {
                    SoundManager.Instance.PlaySE("ene_heavy_break");
                    se_break = true;
                }
            }

            // Unlike CheckFieldBottom, this also releases the block object at the cell.
            field.GemManager.ReleaseBlockObject(px, py);
            return;
        }
    }

    /// <summary>
    /// 敵攻撃ブロックをセット
    /// </summary>
    /// <param name="x"></param>
    /// <param name="y"></param>
    /// <param name="enemy_guid"></param>
    public override void SetEnemyAttack(int x, int y, int enemy_guid)
    {
        EnemyObject enemy = GameSystem.Instance.enemy_manager.GetEnemy( enemy_guid );
        if (enemy == null)
            return;
        BlockObject block = getBlock(x, y);

        // A stone placed by an enemy whose GetActionBlockTurnTotal() is 0 is marked to fall on the
        // very next turn. The appear sound plays only when placement succeeds, and at most once
        // per turn.
        if (setAttackHeavy(block, enemy.Element, enemy.GetActionBlockTurnTotal() == 0) && se_appear == false)
        {
            SoundManager.Instance.PlaySE("ene_heavy_appear");
            se_appear = true;
        }
    }

    /// <summary>
    /// ダメージチェック
    /// </summary>
    /// <param name="x"></param>
    /// <param name="y"></param>
    public void check(int x, int y)
    {
        if (is_heavy_block(x, y))
        {
            ReleaseAttackBlock(x, y);
        }
    }

    /// <summary>
    /// 消して落下したらフィールドの端のブロックを調べる
    /// </summary>
    /// <param name="x"></param>
    /// <param name="y"></param>
    public override void CheckFieldBottom(int x, int y)
    {
        if (is_heavy_block(x, y))
        {
            // Same removal as ReleaseAttackBlock, but it keeps scanning, skips stones without an
            // effect and leaves the block object in place. Iterating backwards keeps the removal
            // at index i safe.
            for (int i = heavyList.Count - 1; i >= 0; --i)
            {
                GameFieldObject field = GameSystem.Instance.field;

                if (!field.GemManager.FindBlock(ref px, ref py, heavyList[i].uid))
                {
                    continue;
                }

                if (x != px || y != py)
                    continue;

                if( heavyList[i].effect == null)
                    continue;

                DeleteInfo info = new DeleteInfo();
                info.effect = heavyList[i].effect;

                BlockObject block = getBlock(px, py);
                block.RemoveEffect(this);

                info.delay = DeleteInfo.DELAY_MAX;

                if (info.effect != null)
                {
                      Animator animator
                        = heavyList[i].effect.GetComponent<Animator>();
                    if (animator != null)
                    {
                        animator.SetTrigger("end");
                    }
                }

                deleteList.Add(info);
                heavyList.Remove(heavyList[i]);

                if (se_break == false)
                {
                    SoundManager.Instance.PlaySE("ene_heavy_break");
                    se_break = true;
                }
            }
        }
    }


    /// <summary>
    /// 消去されたのでチェック
    /// </summary>
    /// <param name="x"></param>
    /// <param name="y"></param>
    public override void CheckBlockDelete(int x, int y)
    {
        this.check(x, y);
    }

    //パラメーターを設定する
    /// <summary>
    /// 「変化攻撃のパラメータ」を設定する
    /// </summary>
    /// <param name="param"></param>
    /// <param name="param_str"></param>
    /// <param name="elem"></param>
    /// <param name="enmy_guid"></param>
    public override void SetEnemyAttackParam(int param, string param_str, ELEMENT elem, int enmy_guid)
    {
        // Values of 0 or below become 1. For example, param 3 gives new stones weight 3 and param
        // 0 gives weight 1.
        this.weightCountMax = (param > 0) ? param : 1;
    }

    public override void EndField()
    {
        // Re-arms UpdateFieldAfter and all three sounds for the next turn.
        this.b_done = false;

        this.se_appear = false;
        this.se_fall = false;
        this.se_break = false;
    }

    /// <summary>
    /// Rebuilds a fresh effect for every stone still on the field, starts its animation and sets
    /// its weight again to refill the label.
    /// </summary>
    public override void Restore()
    {
        foreach (HeavyObject heavy in heavyList)
        {
            GameFieldObject field = GameSystem.Instance.field;
            if (!field.GemManager.FindBlock(ref px, ref py, heavy.uid))
                continue;
            GameObject effect = CreateEffect(px, py);
            if (effect != null)
            {
                BlockObject block = getBlock(px, py);
                // The old effect binding is removed before the new one is attached, so each block
                // holds only one effect from this attack.
                block.RemoveEffect(this);
                block.SetEffect(this, effect, false);
                Animator anim
                    = effect.GetComponent<Animator>();
                if (anim != null)
                {
                    anim.SetTrigger("start");
                }
                heavy.effect = effect;
                // Setting the same count again refreshes the label on the new effect.
                heavy.setWeightCount(heavy.weight_count);
            }
        }
    }
};
