/*
 * Spawns treasure box sprites where defeated enemies stand and tracks them until they are
 * collected. DropBox adds each box to three parallel records, holding the object, a running index
 * and a sprite name, and schedules its drop trigger through GameFieldObject. CheckDropBox fires
 * the get triggers and empties the object and index lists, while SetGetDropBox replays every name
 * collected so far onto the root icons. No method here resets the running index or the name list,
 * so icon slots keep counting across checks.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 宝箱マネージャ
/// </summary>
public class GameFieldTreasureManager : GameFieldManager<GameFieldTreasureManager>{
    public int dropBoxIndex = 0;
    /// <summary>
    /// ドロップボックス集合倉庫
    /// </summary>
    public GameObject dropBoxRoot = null;
    /// <summary>
    /// ドロップボックスインデックスリスト
    /// </summary>
    public List<int> dropBoxIndexList = new List<int>();
    /// <summary>
    /// ドロップボックス獲得アイコンリスト
    /// </summary>
    public List<string> dropBoxGetNameList = new List<string>();
    /// <summary>
    /// ドロップボックス リスト
    /// </summary>
    public List<GameObject> dropBoxList = new List<GameObject>();

    /// <summary>
    /// データ復帰時のイベント
    /// </summary>
    /// <param name="data"></param>
    public override void OnRestoreData(PlayData data)
    {
        base.OnRestoreData(data);
    }

    /// <summary>
    /// データ書き出し時のイベント
    /// </summary>
    /// <param name="data"></param>
    public override void OnWriteData(PlayData data)
    {
        base.OnWriteData(data);
    }

    /// <summary>
    /// 敵を倒したときに宝箱を落とす
    /// </summary>
    /// <param name="enemyIndex">落とした敵箇所</param>
    /// <param name="type">落とす宝箱のタイプ</param>
    public void DropBox(int enemyIndex, int type) {
        // 落とす箱
        int[] DROP_BOX = {
            1,2,3,4
        };

        // タイプ宝箱鍵などはクランプにかける
        var box_id = Mathf.Clamp(type,1,DROP_BOX.Length);

        // 敵の位置取得
        var pos = SingletonMonoBehaviour<EnemyManager>.Instance.GetEnemyDispPos( enemyIndex );

        // 箱生成
        var box = NGUITools.AddChild( SingletonMonoBehaviour<GameSystem>.Instance.Panel_BottomLeft, SingletonMonoBehaviour<GameFieldEffectManager>.Instance.PfEffect[7] );
        // Type 10 or above is a key and shows an area stone; lower types use the clamped box id,
        // so type 3 gives TX_UI_TreasureBox_03_0, type 0 becomes box 1 and type 7 becomes box 4.
        string boxName;
        // 鍵
        if ( type >= 10 )
        {
            boxName = string.Format( "tx_ui_stone_{0}_1", SingletonMonoBehaviour<GlobalParamObject>.Instance.getPieceId( SingletonMonoBehaviour<GlobalParamObject>.Instance.stageInfo.info.area_id ) );
        }
        else
        {
            boxName = string.Format( "TX_UI_TreasureBox_{0:D2}_0", DROP_BOX[box_id - 1] );
        }
        MenuUtil.SpriteName( box, "treasure", boxName );
        box.transform.position = new Vector3( pos.x, pos.y, 0 );

        // スプライト変更できるタイミングでフラグたてておく
        SingletonMonoBehaviour<GameFieldObject>.Instance.SetEvent( ( int x ) =>
        {
            // The event receives the box's position in dropBoxList, taken before the Add below, so
            // it targets this box; the count check skips it if the list was cleared first.
            if ( dropBoxList.Count > x )
            {
                MenuUtil.SetTrigger( dropBoxList[x], null, "drop" );
            }
        }, dropBoxList.Count, 90, false );

        // ドロップボックスリスト登録
        dropBoxList.Add( box );
        // ドロップボックスインデックス登録
        dropBoxIndexList.Add( dropBoxIndex += 1 );
        // ドロップボックス取得名称登録
        dropBoxGetNameList.Add( boxName );
        // アイコンアニメーションオブジェクトにフレーム名称情報上書き
        if ( dropBoxRoot != null )
        {
            // Because of the pre-increment, the first drop uses index 1 and slot strongbox_01;
            // after CheckDropBox clears the lists, the next drop continues from the following
            // number.
            MenuUtil.SpriteName( dropBoxRoot, string.Format( "strongbox_{0:D2}", dropBoxIndex ), boxName );
        }
    }

    /// <summary>
    /// アイコンに獲得アイコンセット
    /// </summary>
    public void SetGetDropBox()
    {
        // Walks every name since the start, numbering slots from 1, so the Nth collected box goes
        // to strongbox_N with trigger getN.
        for ( var index = 0; index < dropBoxGetNameList.Count; ++index )
        {
            MenuUtil.SpriteName( dropBoxRoot, string.Format( "strongbox_{0:D2}", index + 1 ), dropBoxGetNameList[index] );
            MenuUtil.SetTrigger( dropBoxRoot, null, "get" + (index + 1) );
        }
    }

    /// <summary>
    /// 獲得した宝箱をチェック
    /// </summary>
    /// <returns></returns>
    public bool CheckDropBox()
    {
        if ( dropBoxList.Count > 0 )
        {
            var count = dropBoxList.Count;
            for ( var i = 0; i < count; ++i )
            {
                // Picks each root trigger by the stored running index, not by list position.
                MenuUtil.SetTrigger( dropBoxRoot, null, "get" + dropBoxIndexList[i] );
                MenuUtil.SetTrigger( dropBoxList[i], null, "get" );
            }
            SingletonMonoBehaviour<GameFieldObject>.Instance.SetEvent( null, 0, 60, true );

            // The name list is kept, so SetGetDropBox still sees these boxes after this clear.
            dropBoxList.Clear();
            dropBoxIndexList.Clear();

            return true;
        }

        return false;
    }
}
