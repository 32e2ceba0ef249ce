/*
 * Drives the bulk approve/reject screen for friend notices. Its button handlers forward reset,
 * reject-all and confirm to a MenuFriendRoot that Start finds under m_transform's parent. The
 * script itself plays the button scale tweens, tints the OK, reset and reject-all widgets, and
 * scrolls the list back to the top. Start must run before any handler, because every forwarding
 * method dereferences m_friendRoot.
 */
using UnityEngine;

/// <summary>
/// 友だち通知の一括承認画面を操作するスクリプト
/// </summary>
public class FriendNoticeBulkActions : MonoBehaviour {

  [SerializeField]
  private Transform m_transform;

  [SerializeField]
  private TweenScale m_bulkActionButtonScale;

  [SerializeField]
  private TweenScale m_variousActionsButtonScale;

  [SerializeField]
  private UIWidget m_okWidget;

  [SerializeField]
  private UIWidget m_resetWidget;

  [SerializeField]
  private UIWidget m_allRejectWidget;

  [SerializeField]
  private UIScrollView m_scrollView;

  private MenuFriendRoot m_friendRoot;


	// Use this for initialization
  void Start () {
    // GetComponentInChildren searches the parent object and its descendants, so the root can sit
    // on a sibling branch; if none is found, m_friendRoot stays null.
    m_friendRoot = m_transform.parent.gameObject.GetComponentInChildren<MenuFriendRoot>();
	}

  /// <summary>
  /// 一括対応用に表示を行うメソッド
  /// </summary>
  public void StateToBulkActions(){
    // Each tween is enabled before Play, and the friend root is switched to bulk mode only after
    // both animations have been started.
    m_bulkActionButtonScale.enabled = true;
    m_variousActionsButtonScale.enabled = true;

    m_bulkActionButtonScale.Play();
    m_variousActionsButtonScale.Play();

    m_friendRoot.StateToBulkActions();
  }

  /// <summary>
  /// リセットの内容を行う
  /// </summary>
  public void Reset(){
    m_friendRoot.ResetCheck();
  }

  /// <summary>
  /// 全員却下の処理
  /// </summary>
  public void AllRejects(){
    m_friendRoot.AllRejects();
  }

  /// <summary>
  /// 一括承認画面およびサーバーへの処理
  /// </summary>
  public void BulkActionsOK(){
    m_friendRoot.RequestToAssentsOrRejects();
  }

  /// <summary>
  /// ボタンを押せない色を取得する
  /// </summary>
  /// <returns>The disabled color.</returns>
  private Color GetDisabledColor(){
    // Each RGB channel is 64/255 (about 0.25) with alpha 1, so every disabled widget turns the
    // same dark gray.
    return new Color( 64.0f/255.0f, 64.0f/255.0f, 64.0f/255.0f );
  }

  /// <summary>
  /// 一括承認画面のボタンが
  /// 押せる状態か押せない状態かを管理するメソッド
  /// </summary>
  /// <param name="isEnabled">押せる状態なら true / 押せない状態なら false</param>
  public void BulkActionsButtonEnabled( bool isEnabled ) {
    // Only the OK and reset widgets change color here; the reject-all widget is left alone, and
    // this class never restores it after AllRejectButttonDisabled.
    if(isEnabled){ // 押せる状態
      // 色をスクリプトで書き換え(押せる状態の色)
      m_okWidget.color= new Color( 23.0f/255.0f, 199.0f/255.0f, 126.0f/255.0f );
      m_resetWidget.color= new Color( 165.0f/255.0f, 19.0f/255.0f, 19.0f/255.0f );
    } else { // 押せない状態
      // 色をスクリプトで書き換え(押せない状態の色)      
      Color disabled = GetDisabledColor();
      m_okWidget.color = disabled;
      m_resetWidget.color = disabled;
    }
  }

  /// <summary>
  /// 全員却下ボタンを押せない状態にする
  /// </summary>
  public void AllRejectButttonDisabled(){
    m_allRejectWidget.color = GetDisabledColor();
  }

  #region 初期化メソッド関連
  /// <summary>
  /// ScrollViewを最上位の位置まで移動
  /// </summary>
  public void ScrollViewReset(){
    // The position and the panel clip offset are zeroed together, so the content and the clipping
    // window line up again at the top.
    m_scrollView.gameObject.transform.localPosition= new Vector3(0.0f,0.0f,0.0f);
    m_scrollView.panel.clipOffset= new Vector2( 0.0f,0.0f);
  }
  #endregion
}
