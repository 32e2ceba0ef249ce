/*
 * Runs the goddess mode on the puzzle field. Appear adds three turns, raises a capped continuation
 * step and plays the entry coroutine, which on the first appearance of a run saves and empties the
 * bottom block row; Countdown spends turns, and Disappear restores that row and resets the step to
 * -1. The step indexes GODDESS_CONTINUE_RATE for both the damage multiplier and the banner rate
 * text, and also sets the cut-in delay. Skills and voices go through the GoddessSkill and banner
 * objects built in Initialize, so Initialize must run before any other call, OnRestoreData
 * included. isSequenceStop stays raised while the entry and exit sequences play.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public class GameFieldGoddessManager : GameFieldManager<GameFieldGoddessManager>
{
    // 女神の出現ごとのターン残数追加分
    private const int GoddessAppearAddTurn = 3;
    // 連続出現回数 無
    public const int INVALID_GODDESS_CONTINUE_COUNT = -1;

    // 連続出現率
    public static readonly float[] GODDESS_CONTINUE_RATE = { 1.1f, 1.2f, 1.3f, 1.4f, 1.5f, 1.6f, 1.7f, 1.8f, 1.9f, 2.0f, 2.1f, 2.2f, 2.3f, 2.4f, 2.5f, 2.6f, 2.7f, 3.0f };
    
    // 女神残ターン
    public int lastTurn { get; set; }
    // 女神連続出現回数
    public int continuityCount { get; set; }
    // 敵の攻撃スキップフラグ
    public bool skipEnemyAttackReq { get; set; }
    // 追加攻撃フラグ
    public bool addAttackReq { get; set; }
    // スキル使用インスタンス
    public GoddessSkill goddessSkill { get; set; }
    // 女神存在フラグ
    public bool goddessExist { get; set; }
    // 女神開始フラグ
    public bool goddessStart { get; set; }
    // シーケンスを止めるフラグ
    public bool isSequenceStop { get; set; }

    /// <summary>
    /// Instantiated under the center panel on each Initialize; its goddess_skill_root plays the
    /// appearance effect and receives the current step.
    /// </summary>
    [SerializeField]
    private GameObject goddessSkillRootPrefab;
    /// <summary>
    /// Instantiated on each Initialize as the banner; its goddes_advent shows turn count, dialogue
    /// and rate and plays the in and out animations.
    /// </summary>
    [SerializeField]
    private GameObject goddessAppearPrefab;

    // 生成した女神演出エフェクト
    private GameObject createdGoddessAppearEffectGameObject;
    // 生成した女神バナー
    private GameObject createdGoddessBannerGameObject;
    // 生成した女神演出クラス
    private goddess_skill_root createdGoddessSkillRoot;
    // 生成した女神出現クラス
    private goddes_advent createdGoddesAppear;

    // 女神データ
    private GoddessesData.GoddessData goddessData;

    /// <summary>
    /// Indices into dialogue_def: 0 is the entry line, 1 the extension line, and wait lines start
    /// at 2, which GetMessageWait cycles through and wraps back to.
    /// </summary>
    enum DIALOGUE
    {
        START = 0,
        EXTEND = 1,
        NORMAL_START = 2,
    }

    // 行動台詞カウンター
    int actionMessage = 0;
    // 待機中台詞カウンター
    int waitMessage = 2;  

	// Use this for initialization
	void Start () 
	{	       	
	}
	
	// Update is called once per frame
	void Update () 
	{      
	}

    /// <summary>
    /// データ復帰
    /// </summary>
    /// <param name="data"></param>
    public override void OnRestoreData(PlayData data)
    {
        // goddessSkill and the banner come from Initialize, so it must already have run; the
        // values restored here overwrite those Initialize set.
        lastTurn = data.RESUME_INFO.GODDESS_INFO.goddessCount;
        goddessExist = data.RESUME_INFO.GODDESS_INFO.goddessExist;
        goddessStart = data.RESUME_INFO.GODDESS_INFO.goddessStart;
        continuityCount = data.RESUME_INFO.GODDESS_INFO.continueCount;
        skipEnemyAttackReq = data.RESUME_INFO.GODDESS_INFO.skipEnemyAttackReq;
        addAttackReq = data.RESUME_INFO.GODDESS_INFO.addAttackReq;
        // The saved bottom-row statuses are kept on the gem manager because Disappear reads them
        // back from there to rebuild the row.
        SingletonMonoBehaviour<GameFieldGemManager>.Instance.bottomBlockStatus = data.RESUME_INFO.GODDESS_INFO.bottomBlockStatus;
        goddessSkill.Restore( data.RESUME_INFO.GODDESS_INFO );

        // The view is rebuilt only for an active goddess, meaning turns left and no entry sequence
        // in progress; a save taken mid-entry has goddessStart true and skips this.
        if ( InGameGoddess() )
        {
            if ( goddessSkill.Skill == GoddessSkill.SKILL.DAMAGE_CUT )
            {
                goddessSkill.ToBehave<DamageCut>().BarrierEffect();
            }

            // 女神関連のビュー情報リストア
            UpdateLastTurn();
            // This also advances the action dialogue counter by one, as every GetMessageAction
            // call does.
            UpdateActionMessage();
            UpdateBottomBannerText();
            createdGoddesAppear.StartInAnimation();
            SingletonMonoBehaviour<GameFieldObject>.Instance.SetGoddessValidBottomIndex();
            // Empties the same seven bottom cells that DoAppear clears, but all at once, without
            // the 0.02 s stagger and without capturing statuses, since those were restored above.
            for ( int i = 0; i < 7; i++ )
            {
                SingletonMonoBehaviour<GameFieldGemManager>.Instance.BreakGem( i, 0, true );
                SingletonMonoBehaviour<GameFieldGemManager>.Instance.fieldBlocks[i, 0].setStatus( BlockObject.BLOCK_STATUS.BLOCK_NOBLOCK );
                SingletonMonoBehaviour<GameFieldGemManager>.Instance.fieldBlocks[i, 0].Clear( BlockObject.FIELD_STATUS.RANGE );
            }
        }
    }

    public override void OnWriteData(PlayData data)
    {
        // A fresh record is built on each write, so nothing from an earlier write carries into
        // this one.
        data.RESUME_INFO.GODDESS_INFO = new PlayData._GODDESS_INFO();
        data.RESUME_INFO.GODDESS_INFO.goddessCount = lastTurn;
        data.RESUME_INFO.GODDESS_INFO.goddessExist = goddessExist;
        data.RESUME_INFO.GODDESS_INFO.goddessStart = goddessStart;
        data.RESUME_INFO.GODDESS_INFO.skipEnemyAttackReq = skipEnemyAttackReq;
        data.RESUME_INFO.GODDESS_INFO.addAttackReq = addAttackReq;
        data.RESUME_INFO.GODDESS_INFO.bottomBlockStatus = SingletonMonoBehaviour<GameFieldGemManager>.Instance.bottomBlockStatus;
        data.RESUME_INFO.GODDESS_INFO.continueCount = continuityCount;
        // The skill appends its own state last; OnRestoreData hands the same record back to
        // goddessSkill.Restore.
        goddessSkill.Write( data.RESUME_INFO.GODDESS_INFO );
    }

    /// <summary>
    /// 初期設定
    /// </summary>
    /// <param name="goddessData"></param>
    public void Initialize( GoddessesData.GoddessData goddessData )
    {
        isSequenceStop = false;
        this.goddessData = goddessData;
        // Each call instantiates a new skill root and banner under the center panel and points the
        // fields at the new objects.
        createdGoddessAppearEffectGameObject = NGUITools.AddChild( SingletonMonoBehaviour<GameSystem>.Instance.Panel_Center_Center, goddessSkillRootPrefab );
        MenuUtil.SetLayer( createdGoddessAppearEffectGameObject, goddessSkillRootPrefab );
        createdGoddessSkillRoot = createdGoddessAppearEffectGameObject.GetComponent<goddess_skill_root>();
        createdGoddessSkillRoot.Setup( this.goddessData.image_id );
        createdGoddessBannerGameObject = NGUITools.AddChild( SingletonMonoBehaviour<GameSystem>.Instance.Panel_Center_Center, goddessAppearPrefab );
        createdGoddesAppear = createdGoddessBannerGameObject.GetComponent<goddes_advent>();
        createdGoddesAppear.Setup( this.goddessData );
        // Dialogue counters restart: action lines from 0 and wait lines from 2, the first index
        // not reserved for entry or extension.
        actionMessage = 0;
        waitMessage = 2;
        // The step starts at -1 so that the first Appear raises it to 0.
        continuityCount = INVALID_GODDESS_CONTINUE_COUNT;
        // 作成
        goddessSkill = GoddessSkill.Create();
    }

    /// <summary>
    /// ボイスの読み込みなどで使う
    /// </summary>
    public void SetupVoice()
    {
        goddessSkill.SetupVoice();
    }

    /// <summary>
    /// 女神出現
    /// </summary>
    public void Appear( UnityEngine.Events.UnityAction callback )
    {
        // Turns stack across appearances: a second Appear with 2 turns left leaves 5. The step
        // rises by one per call until the last rate index 17 and then stays there, so step 16
        // becomes 17 and step 17 stays 17.
        lastTurn += GoddessAppearAddTurn;
        if ( continuityCount < GODDESS_CONTINUE_RATE.Length - 1 )
        {
            continuityCount++;
        }
        // goddessStart keeps InGameGoddess false until DoAppear finishes, and DoAppear lowers
        // isSequenceStop after its first 5 seconds.
        goddessStart = true;
        isSequenceStop = true;

        // GODDESS NUMBER 可視化
        SingletonMonoBehaviour<GameSystem>.Instance.playScore.Add18();
        SingletonMonoBehaviour<GameSystem>.Instance.playScore.Enable18(true);

        // The callback runs when DoAppear ends: about 6.8 s on an extension, or about 6.94 s on a
        // first appearance, which adds seven 0.02 s row-clearing steps.
        StartCoroutine( DoAppear( () => {
            callback();
        } ) );
    }

    /// <summary>
    /// 女神出現処理
    /// </summary>
    /// <returns></returns>
    private IEnumerator DoAppear( UnityEngine.Events.UnityAction callback )
    {
        // The effect and banner get the new step and turn total before any waiting starts.
        createdGoddessSkillRoot.StartAnimation( continuityCount );
        createdGoddesAppear.SetTurnCount( lastTurn );

        // 台詞更新
        createdGoddesAppear.SetGoddessMessage( GetMessageStart() );

        // 倍率更新
        UpdateBottomBannerText();

        // The rate animation plays only on extensions (step 1 or higher); a first appearance shows
        // its 1.1 rate without it.
        if ( continuityCount > 0 )
        {
            createdGoddesAppear.StartRateAnimation();
        }
        // The sequence is held for 5 seconds, then isSequenceStop drops while the rest of the
        // entry continues.
        yield return new WaitForSeconds( 5f );
        isSequenceStop = false;

        // 女神飛んでくる＆退避ギミック実行
        yield return new WaitForSeconds( 1f );
        createdGoddesAppear.StartInAnimation();
        // Only the first appearance of a run touches the bottom row; an extension finds it already
        // cleared.
        if ( continuityCount == 0 )
        {
            for ( var i = 0; i < 7; ++i )
            {
                // A slot holding ZERO has nothing saved yet, so only those slots capture the cell
                // status; Disappear sets slots back to ZERO.
                if ( SingletonMonoBehaviour<GameFieldGemManager>.Instance.bottomBlockStatus[i] == BlockObject.BLOCK_STATUS.ZERO )
                {
                    SingletonMonoBehaviour<GameFieldGemManager>.Instance.bottomBlockStatus[i] = SingletonMonoBehaviour<GameFieldGemManager>.Instance.fieldBlocks[i, 0].getStatus();
                }
            }
            // Cells are cleared right to left, column 6 down to 0, one every 0.02 s.
            for ( var i = 6; i >= 0; --i )
            {
                SingletonMonoBehaviour<GameFieldGemManager>.Instance.BreakGem( i, 0, true );
                SingletonMonoBehaviour<GameFieldGemManager>.Instance.fieldBlocks[i, 0].setStatus( BlockObject.BLOCK_STATUS.BLOCK_NOBLOCK );
                SingletonMonoBehaviour<GameFieldGemManager>.Instance.fieldBlocks[i, 0].Clear( BlockObject.FIELD_STATUS.RANGE );
                yield return new WaitForSeconds( 0.02f );
            }
        }

        // 飛んできた女神が台詞をしゃべる
        if ( continuityCount == 0 )
        {
            // A first appearance plays the start voice and line; an extension plays the extend
            // voice and line, replacing the start line set at the top.
            PlayVoiceStart();
            UpdateStartMessage();
        }
        else
        {
            PlayVoiceExtend();
            UpdateExtendMessage();
        }
        yield return new WaitForSeconds( 0.8f );
        // Only now does the goddess count as active: InGameGoddess can return true and
        // goddessExist is set, before the caller is told.
        goddessStart = false;
        goddessExist = true;
        callback();
    }

    /// <summary>
    /// 女神退場
    /// </summary>
    public void Disappear( UnityEngine.Events.UnityAction callback )
    {
        // シーケンス止める
        isSequenceStop = true;

        // ブロックを元の状態に戻す
        for ( var i = 0; i < 7; ++i )
        {
            // A cell whose saved status was NOBLOCK goes back to NOBLOCK; any other saved status
            // is set to BLOCK_NONE rather than to the saved value, and the element is cleared in
            // both cases.
            if ( SingletonMonoBehaviour<GameFieldGemManager>.Instance.bottomBlockStatus[i] != BlockObject.BLOCK_STATUS.BLOCK_NOBLOCK )
            {
                SingletonMonoBehaviour<GameFieldGemManager>.Instance.fieldBlocks[i, 0].setStatus( BlockObject.BLOCK_STATUS.BLOCK_NONE );
            }
            else
            {
                SingletonMonoBehaviour<GameFieldGemManager>.Instance.fieldBlocks[i, 0].setStatus( BlockObject.BLOCK_STATUS.BLOCK_NOBLOCK );
            }
            SingletonMonoBehaviour<GameFieldGemManager>.Instance.fieldBlocks[i, 0].setElement( ELEMENT.NONE );
            // Marks the slot empty again so the next first appearance captures fresh statuses.
            SingletonMonoBehaviour<GameFieldGemManager>.Instance.bottomBlockStatus[i] = BlockObject.BLOCK_STATUS.ZERO;
        }
        SingletonMonoBehaviour<GameFieldObject>.Instance.CreateBgMesh();

        PlayVoiceBye();   // 退場のボイス再生
        goddessSkill.InActivate();
        // The step returns to -1 at once, while the exit animation is still playing, so
        // GetEighteenPowerUpDamage returns 0 and the next Appear restarts at step 0.
        continuityCount = INVALID_GODDESS_CONTINUE_COUNT;

        // GODDESS NUMBER 不可視化
        SingletonMonoBehaviour<GameSystem>.Instance.playScore.Enable18(false);

        // goddessExist and isSequenceStop are reset only after the 1 s exit animation, just before
        // the callback; lastTurn is left as it is.
        StartCoroutine( DoDisappear( () => {
            goddessExist = false;
            isSequenceStop = false;
            callback();
        } ) );
    }

    /// <summary>
    /// 女神退場処理
    /// </summary>
    private IEnumerator DoDisappear( UnityEngine.Events.UnityAction callback )
    {
        createdGoddesAppear.StartOutAnimation();
        yield return new WaitForSeconds( 1f );
        callback();
    }

    /// <summary>
    /// 女神稼働中か(画面の女神、女神モード状態かどうかの判定)
    /// </summary>
    /// <returns></returns>
    public bool InGameGoddess()
    {
        // Example: lastTurn 3 with goddessStart still true, meaning mid-entry, gives false.
        if ( goddessStart == false && lastTurn > 0 )
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// 女神の効果が継続している状態か(出現している状態かの判定)
    /// </summary>
    /// <returns></returns>
    public bool IsGoddessExist()
    {
        // Unlike InGameGoddess, this ignores goddessStart, so it is already true during the entry
        // sequence once Appear has added turns.
        return ( lastTurn > 0 );
    }

    /// <summary>
    /// 女神行動時の台詞取得
    /// </summary>
    string GetMessageAction()
    {
        // Returns the current index and then moves the counter one step, wrapping at
        // DIALOGUE_ATK_NUM, so attack lines rotate 0, 1, …, N-1, 0.
        int index = actionMessage;
        actionMessage = ++actionMessage % GoddessesData.GoddessData.DIALOGUE_ATK_NUM;
        return goddessData.dialogue_atk[index];
    }

    /// <summary>
    /// 女神登場時の台詞取得
    /// </summary>
    string GetMessageStart()
    {
        return goddessData.dialogue_def[(int)DIALOGUE.START];
    }

    /// <summary>
    /// 女神延長時の台詞取得
    /// </summary>
    string GetMessageExtend()
    {
        return goddessData.dialogue_def[(int)DIALOGUE.EXTEND];
    }

    /// <summary>
    /// 女神待機時の台詞取得
    /// </summary>
    string GetMessageWait()
    {
        // Wait lines rotate over indices 2 to DIALOGUE_DEF_NUM-1 because a wrap to 0 is bumped to
        // NORMAL_START; with a count of 5, calls would return 2, 3, 4, 2.
        int index = waitMessage;
        waitMessage = ++waitMessage % GoddessesData.GoddessData.DIALOGUE_DEF_NUM;

        if ( waitMessage == 0 )
        {
            waitMessage = (int)DIALOGUE.NORMAL_START;
        }

        return goddessData.dialogue_def[index];
    }

    /// <summary>
    /// 女神カットインの余韻
    /// </summary>
    /// <returns></returns>
    public int GetGoddessCutInDelay()
    {
        // 連続数による余韻の差をつける
        int delay = 0;
        // The base value falls by 24 per step, from 240 at step 0 to 120 at step 5 and above, and
        // step -1 also gets 120. It is then scaled by the time-scale factor, halved and truncated;
        // for example, step 2 with factor 1.0 gives 192 × 1.0 × 0.5 = 96.
        switch ( continuityCount )
        {
            case 0:
                delay = (int)( 240 * SingletonMonoBehaviour<TimeScaleController>.Instance.getMulTime() * 0.5 );
                break;
            case 1:
                delay = (int)( 216 * SingletonMonoBehaviour<TimeScaleController>.Instance.getMulTime() * 0.5 );
                break;
            case 2:
                delay = (int)( 192 * SingletonMonoBehaviour<TimeScaleController>.Instance.getMulTime() * 0.5 );
                break;
            case 3:
                delay = (int)( 168 * SingletonMonoBehaviour<TimeScaleController>.Instance.getMulTime() * 0.5 );
                break;
            case 4:
                delay = (int)( 144 * SingletonMonoBehaviour<TimeScaleController>.Instance.getMulTime() * 0.5 );
                break;
            default:
                delay = (int)( 120 * SingletonMonoBehaviour<TimeScaleController>.Instance.getMulTime() * 0.5 );
                break;
        }
        return delay;
    }

    /// <summary>
    /// 女神モード 18 ノ 倍率  
    /// </summary>
    /// <returns></returns>
    public int GetEighteenPowerUpDamage( int damage )
    {
        // 連続数が-1なら女神が出現していない状態
        if ( continuityCount == INVALID_GODDESS_CONTINUE_COUNT )
        {
            return 0;
        }

        // With the saved setGoddess setting at 0, the damage is returned unscaled.
        if ( SaveData.Data.setGoddess == 0 )
        {
            return damage;
        }

        // Otherwise the damage is scaled by the step's rate and truncated: damage 1000 at step 4,
        // rate 1.5, gives 1500.
        return (int)( damage * GODDESS_CONTINUE_RATE[continuityCount] );
    }

    /// <summary>
    /// 女神カウントダウン
    /// </summary>
    public void Countdown()
    {
        // 女神残数表示を減らす
        --lastTurn;

        // lastTurn itself is not clamped and can drop below zero; UpdateLastTurn clamps only what
        // is shown.
        UpdateLastTurn();
    }

    public void UpdateLastTurn()
    {
        // Display only: a lastTurn of -1 shows 0 and 120 shows 99.
        createdGoddesAppear.SetTurnCount( Mathf.Clamp( lastTurn, 0, 99 ) );
    }

    public void UseDiverAfterSkill( UnityEngine.Events.UnityAction callback )
    {
        // Both Use*AfterSkill methods share ActivateIEnumerator and differ only in which
        // GoddessSkill activation runs after the cut-in; the callback fires about 2 s later.
        StartCoroutine( ActivateIEnumerator(() =>
        {
            callback();
        },
        SkillActivateDiverAfterIEnumerator() ) );
    }
    
    public void UseEnemyAfterSkill( UnityEngine.Events.UnityAction callback )
    {
        StartCoroutine( ActivateIEnumerator(() =>
        {
            callback();
        },
        SkillActivateEnemyAfterIEnumerator() ) );
    }

    IEnumerator ActivateIEnumerator( UnityEngine.Events.UnityAction callback, IEnumerator activateIEnumerator )
    {
        // The cut-in, battle voice and next action line come first, then 1 s passes before the
        // skill itself runs.
        goddessSkill.CutIn_Attack();
        PlayVoiceBattle();    // 戦闘時ボイス
        UpdateActionMessage();
        yield return new WaitForSeconds( 1f );

        // The activation runs as its own coroutine, so the callback waits for its end-of-frame
        // wait and trailing 1 s.
        yield return StartCoroutine( activateIEnumerator );

        callback();
    }
    
    IEnumerator SkillActivateDiverAfterIEnumerator()
    {
        // The skill activates after the current frame is rendered, then 1 s is left for its
        // effect.
        yield return new WaitForEndOfFrame();
        goddessSkill.ActivateDiverAfter();
        yield return new WaitForSeconds( 1f );
    }

    IEnumerator SkillActivateEnemyAfterIEnumerator()
    {
        // Same timing as the diver-after routine, with the enemy-after activation.
        yield return new WaitForEndOfFrame();
        goddessSkill.ActivateEnemyAfter();
        yield return new WaitForSeconds( 1f );
    }
    
    /// <summary>
    /// 女神累積攻撃リクエスト
    /// </summary>
    public void AdditionalAttackReq()
    {
        // Only the flag is set; it is saved and restored with the other goddess state, and nothing
        // here clears it.
        addAttackReq = true;
    }

    /// <summary>
    /// 敵攻撃スキップリクエスト
    /// </summary>
    public void SkipEnemyAttackReq()
    {
        // 敵をスキップするリクエスト
        skipEnemyAttackReq = true;
    }

    /// <summary>
    /// 出現時ボイス再生
    /// </summary>
    private void PlayVoiceStart()
    {
        goddessSkill.PlayVoiceStart();
    }

    /// <summary>
    /// 延長時ボイス再生
    /// </summary>
    private void PlayVoiceExtend()
    {
        goddessSkill.PlayVoiceExtend();
    }

    /// <summary>
    /// 戦闘時ボイス再生
    /// </summary>
    private void PlayVoiceBattle()
    {
        goddessSkill.PlayVoiceBattle();
    }

    /// <summary>
    /// 退出時ボイス再生
    /// </summary>
    private void PlayVoiceBye()
    {
        goddessSkill.PlayVoiceBye();
    }

    /// <summary>
    /// 女神出現時の台詞更新
    /// </summary>
    private void UpdateStartMessage()
    {
        createdGoddesAppear.SetGoddessMessage( GetMessageStart() );
    }
    /// <summary>
    /// 女神延長時の台詞更新
    /// </summary>
    private void UpdateExtendMessage()
    {
        createdGoddesAppear.SetGoddessMessage( GetMessageExtend() );
    }

    /// <summary>
    /// 女神待機時の台詞更新
    /// </summary>
    public void UpdateWaitMessage()
    {
        createdGoddesAppear.SetGoddessMessage( GetMessageWait() );
    }

    /// <summary>
    /// 女神攻撃時の台詞更新
    /// </summary>
    private void UpdateActionMessage()
    {
        createdGoddesAppear.SetGoddessMessage( GetMessageAction() );
    }

    /// <summary>
    /// 倍率の表記更新
    /// </summary>
    private void UpdateBottomBannerText()
    {
        // The step must be 0 or higher, since it indexes the rate table. The invariant-culture
        // text of the rate is split into whole and fractional digits: 1.3 gives "1.3", which
        // becomes (1, 3), while 2.0 prints as "2", a single part, so the fraction becomes 0.
        var param = GODDESS_CONTINUE_RATE[continuityCount].ToString( CultureInfo.InvariantCulture ).Split( '.' );
        createdGoddesAppear.SetElementRate( int.Parse( param[0] ), param.Length == 1 ? 0 : int.Parse( param[1] ) );
    }
}
