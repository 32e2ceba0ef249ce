/*
 * Powers up field blocks on behalf of the enemy that placed them, and keeps per enemy a count of
 * live blocks and a rate for getPowerUpRate. setPowerUpBlock flags a block LOCK and POWER_UP,
 * saves the enemy guid on it and raises that enemy's count. On the first block it also creates a
 * boss logo and counter, or a counter for a non-boss enemy. ReleaseAttackBlock reverses this when
 * the block goes. At zero, update_power_up_count destroys the counters and resets the rate to 1.
 * Released icons are queued and destroyed one per update call.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// ブロック強化
/// </summary>
public class EnemyAttackBlockPowerUp : EnemyAttack
{
    /// <summary>
    /// エフェクト種類
    /// </summary>
    private enum EFFECT : int
    {
        POWER_UP_LOGO,
        POWER_UP_COUNT,     // パワーアップ数
        POWER_UP_COUNT_ZAKO,  // パワーアップ数(ザコ)
        NUM
    }

    /// <summary>
    /// Length of the per-enemy arrays; the indices from GetEnemyIndex are used directly, so they
    /// must be 0..4.
    /// </summary>
    private const int POWER_UP_NUM = 5;

    private GameObject[] pfEffect = new GameObject[(int)EFFECT.NUM];    // エフェクトプレハブ
    private GameObject pfIcon;	// アイコンプレハブ
    private GameObject powerUpLogo = null;    // パワーアップアイコンゲームオブジェクト
    private GameObject powerUpCount = null;   // パワーアップ数ゲームオブジェクト
    /// <summary>
    /// Only one boss counter exists at a time; this records its enemy so update_power_up_count
    /// destroys it only for that enemy.
    /// </summary>
    private int powerUpCountIndex = -1;       // パワーアップ数を表示している敵インデックス
    private GameObject[] powerUpCountS = new GameObject[POWER_UP_NUM];  // パワーアップ数ゲームオブジェクト
    /// <summary>
    /// Cleared on every update call, so several blocks powered between calls play the appear sound
    /// once.
    /// </summary>
    private bool se_power_up_set = false;     // パワーアップSE(一度だけ鳴らす)
    /// <summary>
    /// Cleared only in EndField.
    /// </summary>
    private bool se_break_set = false;        // パフォーマンス用パワーアップ解除SE(一度だけ鳴らす)

    /// <summary>
    /// Released icons wait here so none is destroyed in the same call that sets its end flag.
    /// </summary>
    private List<UnityEngine.GameObject> deleteList = new List<UnityEngine.GameObject>();

    private int[] powerUpBlockCount = new int[POWER_UP_NUM];   // 敵ごとの強化ブロック数
    /// <summary>
    /// Percentage from SetEnemyAttackParam as a factor; copied into powerUpRate when an enemy's
    /// counter is created.
    /// </summary>
    private float powerUpRateSet = 1f;                         // 強化割合設定値
    private float[] powerUpRate = new float[POWER_UP_NUM];     // 敵ごとの強化割合

    public EnemyAttackBlockPowerUp()
    {
        pfEffect[(int)EFFECT.POWER_UP_LOGO]     = Resources.Load("chara/atk_powerup_logo") as GameObject;     // パワーアップ
        pfEffect[(int)EFFECT.POWER_UP_COUNT]    = Resources.Load("chara/atk_powerup_count") as GameObject;    // パワーアップ数
        pfEffect[(int)EFFECT.POWER_UP_COUNT_ZAKO]= Resources.Load("chara/atk_powerup_count_zako") as GameObject;    // パワーアップ数(ザコ)
        pfIcon = Resources.Load("chara/st_atk_powerup") as GameObject;  // 強化アイコンプレハブ

        // インスタンス生成時にクリア
        deleteList.Clear();

        // Every enemy starts with no powered blocks and a rate of 1.
        for (int i = 0; i < POWER_UP_NUM; ++i)
        {
            powerUpBlockCount[i] = 0;
            powerUpRate[i] = 1f;
        }
    }
    ~EnemyAttackBlockPowerUp() { }
    public override void update() 
    {
        // At most one queued icon is destroyed per call, oldest first, so three releases take
        // three update calls to clear.
        if( 0 < deleteList.Count ) {
            GameObject o = deleteList[0];
            GameObject.Destroy( o );
            deleteList.RemoveAt( 0 );
        }
        se_power_up_set = false;
    }

    public override void SetEnemyAttackParam(int param, string param_str, ELEMENT elem, int enmy_guid)
    {
        if (0 < param)
        {
            // The float cast makes this a real division: 150 gives 1.5 and 50 gives 0.5. A param
            // of 0 or below keeps the previous value.
            powerUpRateSet = (float)param / 100;
        }
    }

    /// <summary>
    /// 強化ブロックが消えた時にチェック
    /// </summary>
    /// <param name="x"></param>
    /// <param name="y"></param>
    public override void CheckBlockDelete(int x, int y)
    {
        CheckPowerUpBlockObject(x, y);
    }

    /// <summary>
    /// ブロックを強化させる
    /// </summary>
    /// <param name="block"></param>
    private void setPowerUpBlock(BlockObject block, int enemy_guid, bool bTest = true)
    {
        // ロック状態になっている場合は処理しない。
        if (bTest && block.Test((BlockObject.BLOCK_STATUS.BLOCK_NOBLOCK | BlockObject.BLOCK_STATUS.BLOCK_FIXED | BlockObject.BLOCK_STATUS.BLOCK_BREAK | BlockObject.BLOCK_STATUS.BLOCK_POWER_UP | BlockObject.BLOCK_STATUS.BLOCK_LOCK)))
        {
            // Restore passes bTest false, so a saved block already carrying LOCK and POWER_UP is
            // rebuilt instead of skipped.
            return;
        }

        // 差し込み(爆発・カオスを上書きして出せるように)
        int xpos = block.GetX();
        int ypos = block.GetY();
        int element = (int)block.getElement();
        SingletonMonoBehaviour<GameSystem>.Instance.enemy_atk_manager.ClearEnemyAttackBlock(xpos, ypos, "bomb");
        SingletonMonoBehaviour<GameSystem>.Instance.enemy_atk_manager.ClearEnemyAttackBlock(xpos, ypos, "big_bomb");
        SingletonMonoBehaviour<GameSystem>.Instance.enemy_atk_manager.ClearEnemyAttackBlock(xpos, ypos, "poison");
        block.RemoveEffect(typeof(EnemyAttackBlockBomb), true);
        block.RemoveEffect(typeof(EnemyAttackBlockBigBomb), true);
        block.RemoveEffect(typeof(EnemyAttackPoison), true);

        // エフェクト設定
        GameObject icon = CreatePowerUpEffect(element, xpos, ypos);
        // The returned icon, not the guard effect, is what ReleaseAttackBlock later gets back from
        // GetEffect(this).
        block.SetEffect(this, icon, false);

        // ブロックに情報を設定
        block.setStatus(block.getStatus() | BlockObject.BLOCK_STATUS.BLOCK_LOCK | BlockObject.BLOCK_STATUS.BLOCK_POWER_UP);

        // 誰の強化状態か保存しておく
        block.enemy_guid = enemy_guid;

        // ブロック強化状況更新
        int e_index = SingletonMonoBehaviour<GameSystem>.Instance.enemy_manager.GetEnemyIndex(enemy_guid);
        // Restore also passes through here, so each restored block adds one again;
        // ReleaseAttackBlock subtracts one using the guid saved on the block.
        powerUpBlockCount[e_index]++;

        // パワーアップロゴ表示
        bool is_boss = SingletonMonoBehaviour<GameSystem>.Instance.enemy_manager.IsBoss(enemy_guid);
        if (is_boss)
        {
            // The logo is created once and shared. Its x follows this enemy's display position,
            // and its y keeps the prefab's.
            if (powerUpLogo == null)
            {
                icon = NGUITools.AddChild(SingletonMonoBehaviour<GameSystem>.Instance.Panel_TopBottom, pfEffect[(int)EFFECT.POWER_UP_LOGO]);
                if (icon != null)
                {
                    powerUpLogo = icon;
                    // パワーアップ文字位置修正
                    Vector2 pos = powerUpLogo.transform.position;
                    Vector3 dispPos = SingletonMonoBehaviour<GameSystem>.Instance.enemy_manager.GetEnemyDispPos(e_index);
                    powerUpLogo.transform.position = new Vector2(dispPos.x, pos.y);
                }
            }

            // ブロックアイコンにチェーン数を表示
            GameObject parent = GameObject.Find("Boss_Connecters");
            // The counter is made only if Boss_Connecters exists and no counter exists yet. The
            // rate is copied only at creation, so a boss reaching here while a counter already
            // exists keeps its current rate.
            if (parent && (powerUpCount == null))
            {
                icon = NGUITools.AddChild(parent, pfEffect[(int)EFFECT.POWER_UP_COUNT]);
                if (icon != null)
                {
                    powerUpCount = icon;
                    powerUpCountIndex = e_index;
                    powerUpRate[e_index] = powerUpRateSet;
                }
            }
        }
        else
        {
            // ブロックアイコンにチェーン数を表示
            GameObject parent = GameObject.Find("Enemy_Connecters");
            if (parent)
            {
                if (powerUpCountS[(int)e_index] == null)
                {
                    // Each enemy's counter goes under Enemy_Connect_0N with N = index + 1; index 2
                    // uses Enemy_Connect_03.
                    GameObject _parent = parent.transform.Find(string.Format("ip4_offset/Enemy_Connect_0{0}", e_index + 1)).gameObject;
                    icon = NGUITools.AddChild(_parent, pfEffect[(int)EFFECT.POWER_UP_COUNT_ZAKO]);
                    if (icon != null)
                    {
                        powerUpCountS[(int)e_index] = icon;
                        powerUpRate[e_index] = powerUpRateSet;
                    }
                }
            }
        }

        // SE
        if (se_power_up_set == false)
        {
            SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("ene_osawari_appear");
            se_power_up_set = true;
        }

        // パワーアップブロック数更新
        update_power_up_count(e_index);
    }

    /// <summary>
    /// 強化用エフェクトの作成
    /// </summary>
    private GameObject CreatePowerUpEffect(int element, int x, int y)
    {
        // The icon and an ENEMY_GUARD_GEM effect both sit at the cell's local position under
        // Panel_BottomLeft. Only the icon is returned, and the guard effect is not referenced
        // again here.
        Vector2 pos = SingletonMonoBehaviour<GameFieldParam>.Instance.getLocalPosition(x, y);
        Vector3 targetPos = new Vector3(pos.x, pos.y, 0);
        GameObject icon = NGUITools.AddChild(SingletonMonoBehaviour<GameSystem>.Instance.Panel_BottomLeft, pfIcon);
        icon.transform.localPosition = targetPos;

        GameObject effect = SingletonMonoBehaviour<GameFieldEffectManager>.Instance.CreateEffect(GameFieldEffectManager.EFFECT_ID.ENEMY_GUARD_GEM, targetPos, ELEMENT.WHITE);
        effect.transform.parent = SingletonMonoBehaviour<GameSystem>.Instance.Panel_BottomLeft.transform;
        effect.transform.localPosition = targetPos;
        effect.transform.localScale = Vector3.one;
        return (icon);
    }

    /// <summary>
    /// 強化ブロックが消えた時にOFFにするか判定
    /// </summary>
    private void CheckPowerUpBlockObject(int x, int y)
    {
        ReleaseAttackBlock(x, y);
    }

    /// <summary>
    /// ブロック強化解除
    /// </summary>
    /// <param name="x"></param>
    /// <param name="y"></param>
    public override void ReleaseAttackBlock(int x, int y)
    {
        // ブロック強化
        if (getBlock(x, y).Test(BlockObject.BLOCK_STATUS.BLOCK_POWER_UP))
        {
            // エフェクト設定
            BlockObject block = getBlock(x, y);
            // The end flag starts the icon's animator. The icon is then detached from the block
            // and left for update to destroy.
            GameObject icon = block.GetEffect(this);
            if (icon != null )
            {
                Animator animator = icon.transform.Find("Sprite_st_dmg_guard").GetComponent<Animator>();
                if (animator != null)
                {
                    animator.SetBool("endflag", true);
                }

                block.RemoveEffect(this, true);
                deleteList.Add(icon);
            }

            // ブロックに情報を設定
            BlockObject.BLOCK_STATUS block_status = block.getStatus();
            // Clears both bits that setPowerUpBlock set.
            block_status &= ~(BlockObject.BLOCK_STATUS.BLOCK_LOCK | BlockObject.BLOCK_STATUS.BLOCK_POWER_UP);
            block.setStatus(block_status);

            // ブロック強化状況更新
            int enemy_guid = block.enemy_guid;
            // The guid saved on the block maps back to the enemy index whose count drops; at zero
            // update_power_up_count removes that enemy's counters.
            int e_index = SingletonMonoBehaviour<GameSystem>.Instance.enemy_manager.GetEnemyIndex(enemy_guid);
            powerUpBlockCount[e_index]--;
            update_power_up_count(e_index);

            // 解除エフェクト
            Vector3 ePos = SingletonMonoBehaviour<GameFieldParam>.Instance.getGridScreenToWorldPoint(x, y);
            GameObject effect = SingletonMonoBehaviour<GameFieldEffectManager>.Instance.CreateEffect(GameFieldEffectManager.EFFECT_ID.ENEMY_GUARD_BREAK, ePos, ELEMENT.WHITE);
            if (icon != null)
            {
                // The break effect moves onto the icon's world position when one was attached.
                effect.transform.position = icon.transform.position;
            }
            // At zero, ene_osawari_break plays and a boss's shared logo is destroyed. Otherwise
            // ene_osawari_breakall plays, but only once until EndField clears se_break_set.
            if (powerUpBlockCount[e_index] <= 0)
            {
                // SE
                SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("ene_osawari_break");

                // パワーアップロゴ解除
                if (SingletonMonoBehaviour<GameSystem>.Instance.enemy_manager.IsBoss(enemy_guid))
                {
                    if (powerUpLogo != null)
                    {
                        GameObject.Destroy(powerUpLogo);
                        powerUpLogo = null;
                    }
                }
            }
            else if (se_break_set == false)
            {
                // SE
                SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("ene_osawari_breakall");
                se_break_set = true;
            }
        }
    }

    /// <summary>
    /// 強化ブロックの残り数を更新
    /// </summary>
    private void update_power_up_count(int enemy_index)
    {
        // Acts only at zero or below. Each counter this enemy owns is destroyed after a
        // guard-break effect at its position, and the rate returns to 1.
        if (powerUpBlockCount[enemy_index] <= 0)
        {
            // 強化終了
            if (powerUpCount != null && powerUpCountIndex == enemy_index)
            {
                SingletonMonoBehaviour<GameFieldEffectManager>.Instance.CreateEffect(GameFieldEffectManager.EFFECT_ID.ENEMY_GUARD_BREAK, powerUpCount.transform.position, ELEMENT.WHITE);
                GameObject.Destroy(powerUpCount);
                powerUpCount = null;
            }
            if (powerUpCountS[enemy_index] != null)
            {
                SingletonMonoBehaviour<GameFieldEffectManager>.Instance.CreateEffect(GameFieldEffectManager.EFFECT_ID.ENEMY_GUARD_BREAK, powerUpCountS[enemy_index].transform.position, ELEMENT.WHITE);
                GameObject.Destroy(powerUpCountS[enemy_index]);
                powerUpCountS[enemy_index] = null;
            }
            powerUpRate[enemy_index] = 1f;
        }
    }

    /// <summary>
    /// 強化割合取得
    /// </summary>
    /// <param name="enemy_index"></param>
    /// <returns></returns>
    public float getPowerUpRate(int enemy_index)
    {
        // enemy_index must be 0..4. The value is the rate copied when that enemy's counter was
        // created, or 1 before that and after its count reaches zero.
        return powerUpRate[enemy_index];
    }

    /// <summary>
    /// フィールドを終える時の処理
    /// </summary>
    public override void EndField()
    {
        // パフォーマンス用パワーアップ解除SE(一度だけ鳴らす)
        se_break_set = false;
    }

    /// <summary>
    /// ブロックを強化状態に遷移させる
    /// </summary>
    /// <param name="x"></param>
    /// <param name="y"></param>
    public override void SetEnemyAttack(int x, int y, int enemy_guid)
    {
        BlockObject block = getBlock(x, y);
        setPowerUpBlock(block, enemy_guid, true);
    }

    public override void Restore(BlockObject block, int x, int y)
    {
        // Rebuilds from the guid saved on the block and skips the status test.
        setPowerUpBlock(block, block.enemy_guid, false);
    }
}
