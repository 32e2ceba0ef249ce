/*
 * Deletes field gems across three calls. SetEnemyAttackStart empties the position list, each
 * SetEnemyAttack appends an x and a y, and SetEnemyAttackEnd performs the deletion chosen by
 * breakParam. A breakParam of 1 deletes only the collected cells. Any other value deletes every
 * non-empty cell, and -1 also fills forceGem. Gem break sounds are off while gems are broken.
 */
using System;
using UnityEngine;
using System.Collections.Generic;


/// <summary>
/// ブロック削除
/// </summary>
public class EnemyAttackBreak : EnemyAttack
{
    private const int c_stopFrame = 24;

    private UnityEngine.GameObject pfEffectRes;
    /// <summary>
    /// Flat x, y pairs: entries 2k and 2k+1 form one cell. SetEnemyAttack always appends both, so
    /// the count stays even.
    /// </summary>
    private List<int> posXY = new List<int>();
    private int breakParam;

    public EnemyAttackBreak()
    {
        // とりあえず魔女っ娘をリソースに
        pfEffectRes = UnityEngine.Resources.Load("INGame/FX_Gem_Break_witch") as UnityEngine.GameObject;
    }
    ~EnemyAttackBreak() { }

    public override void SetEnemyAttackStart()
    {
        posXY.Clear();
    }

    public override void SetEnemyAttack(int x, int y, int enemy_guid)
    {
        posXY.Add(x);
        posXY.Add(y);
    }

    public override void SetEnemyAttackEnd()
    {
        GameFieldObject field = SingletonMonoBehaviour<GameFieldObject>.Instance;

        SingletonMonoBehaviour<GameSystem>.Instance.field.GemManager.EnableGemBreakSE(false);
        // Values other than 1, including 0 and -1, fall to the full deletion; only case 1 reads
        // posXY.
        switch (breakParam)
        {

        case -1://ビッグモンスター
        case 0:
        default:
            // 全削除
            for (int y = 0; y < 9; ++y)
            {
                for (int x = 0; x < 7; ++x)
                {
                    // Empty cells are skipped; every other cell is broken, released and given a
                    // break effect.
                    if (!field.GemManager.fieldBlocks[x, y].Test(BlockObject.BLOCK_STATUS.BLOCK_NOBLOCK))
                    {
                        field.GemManager.BreakGem(x, y, true);
                        field.GemManager.ReleaseBlockObject(x, y);
                        createEffect(x, y);
                    }
                }
            }
                if (breakParam == -1)
                {//ビッグモンスターなら例の場所にジェム配置
                    int gemUiid = SingletonMonoBehaviour<GameFieldGemManager>.Instance.blockUID;
                    string gems = "123,129,125,126,127,122,116,115,114,113,108,103,98,99,105,106,107,102";
                    int v = -91;
                    string[] gemsV = gems.Split(',');
                    for (int i = 0; i < gemsV.Length; i++){
                        // Each listed number is offset by the current blockUID and by v, then
                        // added with value 1; entry 123 with blockUID 500 gives key 532.
                        field.GemManager.forceGem.Add( (int.Parse(gemsV[i]) + gemUiid) + v, 1);
                    }
                }

            // SE
            SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("ene_break_all");
            break;
        
        case 1:
            // 指定部分のみ削除
            for (int i = 0; i < posXY.Count; i += 2)
            {
                // Reads one pair per step, which is why i advances by 2.
                int x = posXY[i];
                int y = posXY[i + 1];
                if (!field.GemManager.fieldBlocks[x, y].Test(BlockObject.BLOCK_STATUS.BLOCK_NOBLOCK))
                {
                    field.GemManager.BreakGem(x, y, true);
                    field.GemManager.ReleaseBlockObject(x, y);
                    createEffect(x, y);
                }
            }

            // SE
            SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("ene_break_point");
            break;
        }


        // 演出のためにバトルに移る前にストップさせる
        SingletonMonoBehaviour<GameSystem>.Instance.field.SetEvent(null, 0, c_stopFrame, true);
        // Break sounds come back on only after either branch has finished and the stop event with
        // c_stopFrame is set.
        SingletonMonoBehaviour<GameSystem>.Instance.field.GemManager.EnableGemBreakSE(true);
    }

    /// <summary>
    /// 攻撃パラメータ設定
    /// </summary>
    /// <param name="param"> 削除方法(0:全削除 1:指定部分のみ -1:ビッグモンスター)</param>
    /// <param name="param_str"></param>
    /// <param name="elem"></param>
    /// <param name="enmy_guid"></param>
    public override void SetEnemyAttackParam(int param, string param_str, ELEMENT elem, int enmy_guid)
    {
        // Kept until the next call and read only in SetEnemyAttackEnd.
        breakParam = param;
    }

    private void createEffect(int x, int y)
    {
        // When the prefab did not load, no effect appears but the gem is still deleted.
        if (pfEffectRes == null)
        {
            return;
        }
        GameObject effect = NGUITools.AddChild(SingletonMonoBehaviour<GameSystem>.Instance.Panel_BottomLeft, pfEffectRes);
        Vector2 pos = SingletonMonoBehaviour<GameFieldParam>.Instance.getLocalPosition(x, y);
        effect.transform.localPosition = new Vector3(pos.x, pos.y, 0);

        MenuUtil.SetLayer(effect, pfEffectRes);
    }


}
