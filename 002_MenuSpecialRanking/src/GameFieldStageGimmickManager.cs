/*
 * Owns the move field, cannon and black hole gimmicks and runs each as a once-per-turn step.
 * TurnOnceReset raises all three once-flags. Each Run method advances its gimmick by one Update
 * per call and, only when Update returns false, lowers its flag and invokes the callback, so
 * callers keep calling until then. Initialize creates any gimmick that is missing and lowers the
 * flags; it must run before restore or save, which move the cannon and black hole lists through
 * PlayData.
 */
using UnityEngine;
using System.Collections.Generic;

public class GameFieldStageGimmickManager : GameFieldManager<GameFieldStageGimmickManager>
{
    // move filed
    private MoveField moveField;
    // 発射台
    public Cannons cannons { get; set; }
    // ブラックホール
    private BlackHole blackHole;
    [SerializeField]
    public GameObject BlackHolePrefab;
    // ターンに１回フラグ move field
    public bool isTurnOnceMoveField { get; set; }
    // ターンに１回フラグ cannon
    public bool isTurnOnceCannon { get; set; }
    // ターンに１回フラグ black_hole
    public bool isTurnOnceBlackHole { get; set; }

    public void Initialize()
    {
        // Existing gimmicks are kept across calls; only the once-flags are reset every time.
        if (moveField == null)
        {
            moveField = new MoveField();
            moveField.Init();
        }
        if (cannons == null)
        {
            cannons = new Cannons();
            cannons.Init();
        }
        if (blackHole == null)
        {
            blackHole = new BlackHole(BlackHolePrefab);
        }

        isTurnOnceMoveField = false;
        isTurnOnceCannon = false;
        isTurnOnceBlackHole = false;
    }

    /// <summary>
    /// turn once install move_field
    /// </summary>
    public void RunMoveField( UnityEngine.Events.UnityAction callback )
    {
        // While Update returns true, the callback is held back and the flag stays raised.
        if ( moveField.Update() == false )
        {
            isTurnOnceMoveField = false;
            callback();
        }
    }

    /// <summary>
    /// turn once install cannon
    /// </summary>
    public void RunCannon( UnityEngine.Events.UnityAction callback )
    {
        if ( cannons.Update() == false )
        {
            isTurnOnceCannon = false;
            callback();
        }
    }

    /// <summary>
    /// turn once install black_hole
    /// </summary>
    public void RunBlackHole( UnityEngine.Events.UnityAction callback )
    {
        if ( blackHole.Update() == false )
        {
            isTurnOnceBlackHole = false;
            callback();
        }
    }

    /// <summary>
    /// ムーブフィールド上で色がうねっビジブル切り替える
    /// </summary>
    public void VisibleMoveField()
    {
        // ターンだけで色のうねっビジブル能力が変わる
        moveField.Visible();
        // The move field's visibility is switched before its cell statuses are checked.
        moveField.CheckCellStatus();
    }

    /// <summary>
    /// 波発生時にwaveが増えるらしい
    /// </summary>
    public void WaveStart()
    {
        // とりあえずムーブフィールドは不参加
        cannons.WaveStart();
        // The move field takes no part in a wave; only cannons and black holes react.
        blackHole.WaveStart();
    }

    /// <summary>
    /// ムーブフィールド描き
    /// </summary>
    public void DrawUpdateMoveField()
    {
        moveField.DrawUpdate();
    }

    /// <summary>
    /// ターン終了時？
    /// </summary>
    public void TurnOnceReset()
    {
        isTurnOnceMoveField = true;
        isTurnOnceCannon = true;
        isTurnOnceBlackHole = true;
    }

    /// <summary>
    /// バッファーに保存した情報を元に戻す(MapLoad時)
    /// </summary>
    public override void OnRestoreData(PlayData data)
    {
        // Saved cannons replace the current list only when present, while the black hole list is
        // assigned as stored; each Restore runs after its data is in place.
        if (data.RESUME_INFO.SG_CANNON_INFO != null)
        {
            cannons.cannons = data.RESUME_INFO.SG_CANNON_INFO;
        }
        cannons.Restore();
        blackHole.BlackHoles = data.RESUME_INFO.SG_BLACKHOLE_INFO;
        blackHole.Restore();
    }

    /// <summary>
    /// ステージ情報を保存
    /// </summary>
    public override void OnWriteData(PlayData data)
    {
        data.RESUME_INFO.SG_CANNON_INFO = new List<Cannons.Cannon>();
        // Each entry is written as a new Cannon built from the live one, into a list created fresh
        // on every write.
        foreach(var cannon in this.cannons.cannons )
        {
            data.RESUME_INFO.SG_CANNON_INFO.Add( new Cannons.Cannon(cannon) );
        }

        data.RESUME_INFO.SG_BLACKHOLE_INFO = new List<BlackHole.BlackHoleInfo>();
        foreach ( var blackhole in this.blackHole.BlackHoles )
        {
            data.RESUME_INFO.SG_BLACKHOLE_INFO.Add( new BlackHole.BlackHoleInfo( blackhole ) );
        }
    }
}
