/*
 * Manages the witch-breath enemy attack, which turns a board block into a countdown bomb that
 * fires a stored damage and element when its counter hits zero. SetEnemyAttack or
 * CreateWitchBreathe call setAttackBreathe, which marks the block, attaches an idle effect and
 * adds a WitchBreatheItemObject to wbList. Each entry is found again by its block uid through
 * GemManager.FindBlock, which writes the current cell into the px and py scratch fields, so
 * entries follow blocks as they move. UpdateField counts entries down once per field phase until
 * EndField clears b_done, and TurnQuick schedules several countdown steps as timed field events.
 * Reset, ReleaseAttackBlock, CheckFieldBottom and CheckBlockDelete drop entries early when their
 * block is cleared, destroyed or reaches the bottom.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class EnemyAttackWitchBreathe : EnemyAttack, ITurnQuick
{
    /// <summary>
    /// One live breath bomb: the uid of its block, its remaining count, its payload and the idle
    /// effect that shows the count.
    /// </summary>
    public class WitchBreatheItemObject
    {
        public int uid = -1;

        public int blast_count = 3;

        public int DamagePower { get; set; }

        public ELEMENT Element = ELEMENT.PURPLE;

        public int px;

        public int py;

        public GameObject effect;

        public WitchBreatheItemObject()
        {
        }

        /// <summary>
        /// Copies every field except effect, so the copy has no label to refresh until Restore
        /// attaches a new effect.
        /// </summary>
        public WitchBreatheItemObject(WitchBreatheItemObject info)
        {
            uid = info.uid;
            blast_count = info.blast_count;
            DamagePower = info.DamagePower;
            Element = info.Element;
            px = info.px;
            py = info.py;
        }

        public int getBlastCount()
        {
            return blast_count;
        }

        /// <summary>
        /// Negative counts are clamped to 0, e.g. 1 minus 2 stores 0. The label is refreshed only
        /// when the block with this uid is still on the field and an effect exists; FindBlock
        /// updates this object's own px and py.
        /// </summary>
        public void setBlastCount(int count)
        {
            blast_count = ((count > 0) ? count : 0);
            if (SingletonMonoBehaviour<GameSystem>.Instance.field.GemManager.FindBlock(ref px, ref py, uid) && effect != null)
            {
                UILabel component = effect.transform.Find("breath_count/label").GetComponent<UILabel>();
                if (component != null)
                {
                    component.text = blast_count.ToString();
                }
            }
        }
    }

    /// <summary>
    /// Order matches the pfEffect slots loaded in the constructor: start, idle, end and clear.
    /// </summary>
    private enum EFFECT
    {
        START,
        IDLE,
        END,
        CLEAR,
        COUNT
    }

    private GameObject[] pfEffect = new GameObject[4];

    /// <summary>
    /// Starting count for new bombs; replaced by SetEnemyAttackParam or CreateWitchBreathe.
    /// </summary>
    private int blastCountMax = 5;

    public List<WitchBreatheItemObject> wbList = new List<WitchBreatheItemObject>();

    private bool isChangeField;

    /// <summary>
    /// Scratch coordinates overwritten by every FindBlock call; read them only right after a
    /// successful lookup.
    /// </summary>
    private int px;

    private int py;

    public EnemyAttackWitchBreathe()
    {
        pfEffect[0] = Resources.Load("breath_fx_start") as GameObject;
        pfEffect[1] = Resources.Load("breath_fx_idle") as GameObject;
        pfEffect[2] = Resources.Load("breath_fx_end") as GameObject;
        pfEffect[3] = Resources.Load("breath_fx_cl") as GameObject;
        wbList.Clear();
    }

    ~EnemyAttackWitchBreathe()
    {
    }

    /// <summary>
    /// Adds turn to every entry, even one whose block is gone, but shows the add-time popup only
    /// over blocks still found. The sound plays once, and only if at least one popup was shown.
    /// </summary>
    public override void AddTurn(int turn)
    {
        GameObject effect = SingletonMonoBehaviour<GameSystem>.Instance.enemy_atk_manager.GetEffect(EnemyAttackManager.EFFECT.ADD_TIME);
        bool flag = false;
        for (int num = wbList.Count - 1; num >= 0; num--)
        {
            WitchBreatheItemObject witchBreatheItemObject = wbList[num];
            witchBreatheItemObject.setBlastCount(witchBreatheItemObject.getBlastCount() + turn);
            if (!SingletonMonoBehaviour<GameSystem>.Instance.field.GemManager.FindBlock(ref px, ref py, wbList[num].uid))
            {
                continue;
            }
            Vector2 localPosition = SingletonMonoBehaviour<GameFieldParam>.Instance.getLocalPosition(px, py);
            GameObject gameObject = NGUITools.AddChild(SingletonMonoBehaviour<GameSystem>.Instance.Panel_BottomLeft, effect);
            gameObject.transform.localPosition = localPosition;
            MenuUtil.LabelText(gameObject, "panel/label_root/add_time", turn.ToString());
            flag = true;
        }
        if (flag)
        {
            SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("bomb_count_plus");
        }
    }

    public override void Reset()
    {
        // Visits columns 0 to 6 and rows 0 to 7; the single-cell overload skips cells that hold no
        // breath block.
        for (int i = 0; i < 7; i++)
        {
            for (int j = 0; j < 8; j++)
            {
                Reset(i, j, ELEMENT.PURPLE);
            }
        }
    }

    /// <summary>
    /// Plays the end effect if one is attached, forgets the entry for this block, then clears the
    /// item status and turns the block into elem.
    /// </summary>
    public void Reset(int x, int y, ELEMENT elem)
    {
        if (!is_witch_breathe_block(x, y))
        {
            return;
        }
        BlockObject block = getBlock(x, y);
        GameObject effect = block.GetEffect(this);
        if (effect != null)
        {
            CreateEndEffect(x, y);
        }
        WitchBreatheItemObject witchBreatheItemObject = wbList.FirstOrDefault((WitchBreatheItemObject b) => b.uid == block.uid);
        if (witchBreatheItemObject != null)
        {
            wbList.Remove(witchBreatheItemObject);
        }
        SingletonMonoBehaviour<GameSystem>.Instance.field.GemManager.fieldBlocks[x, y].Clear(BlockObject.BLOCK_STATUS.BLOCK_ITEM);
        SingletonMonoBehaviour<GameSystem>.Instance.field.GemManager.ChangeBlock(x, y, elem, false);
    }

    private bool checkBlastCount(WitchBreatheItemObject wobj)
    {
        return wobj.getBlastCount() == 0;
    }

    public override void update()
    {
    }

    /// <summary>
    /// b_done limits this to one countdown per field phase until EndField clears it; count 0 means
    /// every entry, counted down by one turn.
    /// </summary>
    public override bool UpdateField()
    {
        if (b_done)
        {
            return false;
        }
        bool result = false;
        result = UpdateField(0, 1);
        b_done = true;
        return result;
    }

    /// <summary>
    /// Counts the first count entries down by turn. Example: count 3 and turn 1 gives 2 and only
    /// updates the label; count 1 and turn 1 gives 0, so the block takes the damage and element,
    /// joins the field's attack list and loses its effect. Turn 0 changes no count and only fires
    /// entries already at zero. Entries whose block is not found are skipped.
    /// </summary>
    public bool UpdateField(int count, int turn, Action<BlockObject> showEffect = null)
    {
        if (count == 0)
        {
            count = wbList.Count;
        }
        bool result = false;
        for (int i = 0; i < count && wbList.Count > i; i++)
        {
            WitchBreatheItemObject witchBreatheItemObject = wbList[i];
            if (!SingletonMonoBehaviour<GameSystem>.Instance.field.GemManager.FindBlock(ref px, ref py, wbList[i].uid) || witchBreatheItemObject == null)
            {
                continue;
            }
            int num = witchBreatheItemObject.getBlastCount();
            num -= turn;
            witchBreatheItemObject.setBlastCount(num);
            BlockObject blockFromCache = getBlock(px, py);
            if (num <= 0)
            {
                blockFromCache.enemy_power = witchBreatheItemObject.DamagePower;
                blockFromCache.enemy_element = witchBreatheItemObject.Element;
                SingletonMonoBehaviour<GameSystem>.Instance.field.enemyAttackBlockselList.Add(blockFromCache);
                CreateEndEffect(px, py);
                blockFromCache.RemoveEffect(this);
                result = true;
            }
            if (showEffect != null)
            {
                showEffect(blockFromCache);
            }
        }
        if (result)
        {
            SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("EneSkill_majyo_move");
            SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("EneSkill_majyo_fly");
        }
        // Entries at zero are removed only after the loop, so the indices used above stay valid
        // during the pass.
        wbList.RemoveAll(checkBlastCount);
        return result;
    }

    /// <summary>
    /// True only for an in-range, non-null block that carries the item status and whose element
    /// ElementUtil reports as witch breath.
    /// </summary>
    private bool is_witch_breathe_block(int x, int y)
    {
        if (!SingletonMonoBehaviour<GameSystem>.Instance.field.IsRange(x, y))
        {
            return false;
        }
        BlockObject blockFromCache = getBlock(x, y);
        if (blockFromCache == null)
        {
            return false;
        }
        if (blockFromCache.Test(BlockObject.BLOCK_STATUS.BLOCK_ITEM))
        {
            return ElementUtil.IsWitchBreathe(blockFromCache.getElement());
        }
        return false;
    }

    private bool setAttackBreathe(BlockObject block, int power, ELEMENT elem)
    {
        // Blocks with any status in this mask, or blocks that are already enemy specials, cannot
        // host a bomb.
        if (block.Test((BlockObject.BLOCK_STATUS)33554961) || block.IsEnemySp())
        {
            return false;
        }
        int x = block.GetX();
        int y = block.GetY();
        // Clears any other enemy attack on the cell and unbinds the block before it is taken over.
        SingletonMonoBehaviour<GameSystem>.Instance.enemy_atk_manager.ClearEnemyAttackBlock(x, y);
        block.ReleaseBindObject();
        WitchBreatheItemObject witchBreatheItemObject = new WitchBreatheItemObject();
        if (witchBreatheItemObject == null)
        {
            return false;
        }
        GameObject gameObject = CreateEffect(x, y);
        if (gameObject == null)
        {
            return false;
        }
        if (gameObject.transform.Find("breath_fx") != null)
        {
            ParticleSystem component = gameObject.transform.Find("breath_fx").GetComponent<ParticleSystem>();
            MenuUtil.SetLayer(component.gameObject, pfEffect[1].layer);
        }
        // Clears an older effect from this attack first, so the block holds only the new idle
        // effect.
        block.RemoveEffect(this);
        block.SetEffect(this, gameObject);
        witchBreatheItemObject.effect = gameObject;
        witchBreatheItemObject.uid = block.uid;
        witchBreatheItemObject.setBlastCount(blastCountMax);
        witchBreatheItemObject.DamagePower = power;
        witchBreatheItemObject.Element = elem;
        wbList.Add(witchBreatheItemObject);
        // The block sprite is hidden because the breath effect now draws in its place; its element
        // and status then mark it as an enemy special.
        getBlock(x, y).Show(false);
        block.setElement(ELEMENT.ENEMY_SP);
        block.setStatus((BlockObject.BLOCK_STATUS)514);
        return true;
    }

    /// <summary>
    /// Spawns the one-shot start effect and the looping idle effect at the cell; only the idle one
    /// is returned and kept, and its label shows the count.
    /// </summary>
    private GameObject CreateEffect(int x, int y)
    {
        Vector2 localPosition = SingletonMonoBehaviour<GameFieldParam>.Instance.getLocalPosition(x, y);
        GameObject gameObject = NGUITools.AddChild(SingletonMonoBehaviour<GameSystem>.Instance.Panel_BottomLeft, pfEffect[0]);
        gameObject.transform.localPosition = localPosition;
        MenuUtil.SetLayer(gameObject, pfEffect[0].layer);
        gameObject = NGUITools.AddChild(SingletonMonoBehaviour<GameSystem>.Instance.Panel_BottomLeft, pfEffect[1]);
        gameObject.transform.localPosition = localPosition;
        MenuUtil.SetLayer(gameObject, pfEffect[1].layer);
        return gameObject;
    }

    public override void ReleaseAttackBlock(int x, int y)
    {
        if (!is_witch_breathe_block(x, y))
        {
            return;
        }
        // Searches from the end for the entry whose block sits at this cell and stops at the first
        // match, so at most one entry is removed.
        for (int num = wbList.Count - 1; num >= 0; num--)
        {
            if (SingletonMonoBehaviour<GameSystem>.Instance.field.GemManager.FindBlock(ref px, ref py, wbList[num].uid) && x == px && y == py)
            {
                WitchBreatheItemObject witchBreatheItemObject = wbList[num];
                if (witchBreatheItemObject != null)
                {
                    CreateEndEffect(x, y);
                    wbList.Remove(witchBreatheItemObject);
                    SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("EneSkill_majyo_break");
                }
                // The block object is released even if the matched entry was null.
                SingletonMonoBehaviour<GameSystem>.Instance.field.GemManager.ReleaseBlockObject(x, y);
                break;
            }
        }
    }

    private void CreateEndEffect(int x, int y)
    {
        // The end effect is placed where the idle effect was; with no idle effect it stays at the
        // panel origin.
        GameObject gameObject = NGUITools.AddChild(SingletonMonoBehaviour<GameSystem>.Instance.Panel_BottomLeft, pfEffect[2]);
        BlockObject blockObject = SingletonMonoBehaviour<GameSystem>.Instance.field.GemManager.fieldBlocks[x, y];
        GameObject effect = blockObject.GetEffect(this);
        if (effect != null)
        {
            gameObject.transform.localPosition = effect.transform.localPosition;
        }
        blockObject.RemoveEffect(this);
        MenuUtil.SetLayer(gameObject, pfEffect[2].layer);
    }

    public override void SetEnemyAttack(int x, int y, int enemy_guid)
    {
        EnemyObject enemy = SingletonMonoBehaviour<GameSystem>.Instance.enemy_manager.GetEnemy(enemy_guid);
        if (!(enemy == null) && setAttackBreathe(getBlock(x, y), enemy.DustAttack, enemy.Element))
        {
            SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("EneSkill_majyo_appear");
        }
    }

    public void check(int x, int y)
    {
        if (is_witch_breathe_block(x, y))
        {
            ReleaseAttackBlock(x, y);
        }
    }

    public override void CheckFieldBottom(int x, int y)
    {
        // Does nothing unless the cell holds a breath block and the clear prefab loaded; the
        // prefab test uses Unity's object-to-bool conversion.
        if (!is_witch_breathe_block(x, y) || !pfEffect[3])
        {
            return;
        }
        // Removes every entry matched at this cell and plays the clear effect and break sound for
        // each.
        for (int num = wbList.Count - 1; num >= 0; num--)
        {
            if (SingletonMonoBehaviour<GameSystem>.Instance.field.GemManager.FindBlock(ref px, ref py, wbList[num].uid) && x == px && y == py)
            {
                Vector2 localPosition = SingletonMonoBehaviour<GameFieldParam>.Instance.getLocalPosition(x, y);
                GameObject gameObject = NGUITools.AddChild(SingletonMonoBehaviour<GameSystem>.Instance.Panel_BottomLeft, pfEffect[3]);
                gameObject.transform.localPosition = localPosition;
                MenuUtil.SetLayer(gameObject, pfEffect[3].layer);
                SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("EneSkill_majyo_break");
                wbList.Remove(wbList[num]);
            }
        }
    }

    public override void CheckBlockDelete(int x, int y)
    {
        check(x, y);
    }

    public override void SetEnemyAttackParam(int param, string param_str, ELEMENT elem, int enmy_guid)
    {
        // A param of 0 or less falls back to 5.
        blastCountMax = ((param > 0) ? param : 5);
    }

    /// <summary>
    /// Clears b_done so the next UpdateField call counts down again.
    /// </summary>
    public override void EndField()
    {
        base.b_done = false;
    }

    /// <summary>
    /// Rebuilds the idle effect for each entry whose block is still found, then reapplies the
    /// stored count so the new label shows it.
    /// </summary>
    public override void Restore()
    {
        foreach (WitchBreatheItemObject wb in wbList)
        {
            if (!SingletonMonoBehaviour<GameSystem>.Instance.field.GemManager.FindBlock(ref px, ref py, wb.uid))
            {
                continue;
            }
            GameObject gameObject = CreateEffect(px, py);
            if (gameObject != null)
            {
                if (gameObject.transform.Find("breath_fx") != null)
                {
                    ParticleSystem component = gameObject.transform.Find("breath_fx").GetComponent<ParticleSystem>();
                    MenuUtil.SetLayer(component.gameObject, pfEffect[1].layer);
                }
                BlockObject blockFromCache = getBlock(px, py);
                blockFromCache.RemoveEffect(this);
                blockFromCache.SetEffect(this, gameObject);
                wb.effect = gameObject;
                wb.setBlastCount(wb.blast_count);
            }
        }
    }

    public override bool IsChangeField()
    {
        return isChangeField;
    }

    /// <summary>
    /// Capped example: entries with counts 2, 5 and 1 and a call with count 2 and turn 9 give count
    /// 2 and turn 5. The first pass uses turn 0 so that showEffect runs on each handled block
    /// without lowering any count. If count is capped to 0, UpdateField treats it as every entry.
    /// </summary>
    public void TurnQuick(int count, int turn, Action<BlockObject> showEffect)
    {
        count = Mathf.Min(wbList.Count, count);
        turn = Mathf.Min(wbList.Select((WitchBreatheItemObject o) => o.getBlastCount()).DefaultIfEmpty().Max(), turn);
        UpdateField(count, 0, showEffect);
        isChangeField = true;
        int num = 0;
        // Schedules one single-turn countdown per step with delays of 45, 90 and onward. The
        // entries handled are the first count in the list when each step runs, since earlier steps
        // may have removed entries.
        for (num = 0; num < turn; num++)
        {
            SingletonMonoBehaviour<GameSystem>.Instance.field.SetEvent(delegate
            {
                UpdateField(count, 1);
            }, 0, (num + 1) * 45);
        }
        // isChangeField stays true until this event clears it, with the same delay as the last
        // countdown step.
        SingletonMonoBehaviour<GameSystem>.Instance.field.SetEvent(delegate
        {
            isChangeField = false;
        }, 0, num * 45);
    }

    /// <summary>
    /// Overwrites blastCountMax, so later bombs created through SetEnemyAttack start from this
    /// count too.
    /// </summary>
    public void CreateWitchBreathe(int x, int y, int damage, ELEMENT element, int blastCount)
    {
        blastCountMax = blastCount;
        if (setAttackBreathe(getBlock(x, y), damage, element))
        {
            SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("EneSkill_majyo_appear");
        }
    }
}
