using UnityEngine;

/*
 * イベント：回想シーン
 * シナリオ１つ分のパーツ
 */
public class RecollectionParts : MonoBehaviour {

    //! ボタンオブジェクト
    public ButtonObject m_button;
    //! タイトル
    public UILabel m_title;
    //! ステージ概要
    public UILabel m_description;
}
