/*
 * Builds a scrollable list a few items per frame through callBackCreate and keeps the created
 * items in objects. CreateListStart resets the list and sets Seq to 1; Update then creates items
 * until listIndex reaches listMax, calls OnCreateFinished, moves to Seq 2 and afterwards only
 * refreshes visibility through MenuUtil.ShowCheck each frame. Separately, Update places scrollBtn
 * along the scroll bar every frame.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

//--
//リストのスクロールビュー管理
//GUIControlSortPanelItemList などの各リストと組み合わせて使う。本リストを独立では(CreateListStart_xxxx ができないので)使えない
//--
public class ScrollViewController : MonoBehaviour
{
	//デリゲートクラス
	[SerializeField][HideInInspector]
	public delegate GameObject callbackCreateObject(GameObject parent, int index );

	//パラメータ
	[HideInInspector]	[SerializeField]
	public callbackCreateObject callBackCreate;

	//内部データ
	int Seq;
	/// <summary>
	/// Next index to request; it advances even when the callback returns null, so objects can hold
	/// fewer items than listMax.
	/// </summary>
	int listIndex;
	int listMax;
	GameObject parentObject;
	Vector2 panelClipOffset;		// 初期ｐａｎｅｌクリップ量
	int scrolldir;					// スクロール量（メインスクロールバーに生成完了通知の方向を渡す為）
	GameObject m_DammyObject = null;
	
	//リストのオブジェクト保存用
	[HideInInspector][SerializeField]
	public List<GameObject> objects = new List<GameObject>();
	public int firstSetNum = 2;	// 表示画面の高さで後どれくらいを画面内に出し続けるか
	
	public UIScrollBar scrollBar = null;			// スクロールバー
	public GameObject  scrollBtn = null;			// スクロールバーの位置をずれなく移動させる為に親子付けをやめて独立
	
	public System.Action OnCreateFinished = null;	//リスト生成完了コールバック
	
	// Use this for initialization
	void Awake () {
	}
	
	void Start() {
		UIPanel uip = gameObject.GetComponent<UIPanel>();
		// The starting clipOffset is kept so ResetScroll can restore it; a UIPanel is expected on
		// this GameObject.
		panelClipOffset = uip.clipOffset;
	}
	
	void Update () {
		switch (Seq) {
		case 0:		//情報なし
			break;
		case 1:		//生成
			// フレーム内に処理が終わらない量がある場合は時間を見て次フレームに持ち越す
			float fStartTime = Time.realtimeSinceStartup;		//現在時間
			// Items are created until 3 ms of real time have passed in this frame, but at least
			// until listIndex reaches firstSetNum, so the first items appear in the first frame
			// even when they are slow to build.
			do {
				if (objects.Count <= listIndex && listIndex < listMax) {
					if (callBackCreate != null) {
						GameObject obj = callBackCreate(parentObject, listIndex);
						if (obj != null) {
							objects.Add(obj);
						}
					}
				}
				// With listMax 0 this makes listIndex 1, so the list finishes on the first pass
				// without calling callBackCreate.
				listIndex++;
				
				//リストが終わりなら
				if (listIndex >= listMax) {
					if (OnCreateFinished != null) {
						OnCreateFinished();
					}
					Seq++;
					if( null != m_DammyObject ) {
						// Destroyed Unity objects compare equal to null, so the next
						// CreateListStart that needs a placeholder makes a new one.
						Destroy( m_DammyObject );
					}

					break;
				}
			} while ((Time.realtimeSinceStartup - fStartTime) < 0.003f || listIndex < firstSetNum);	//ループしてはいけない条件範囲
		
			MenuUtil.ShowCheck( ref objects, scrolldir );		// 画面表示されそうなオブジェクトだけを有効にする（高速化）

			break;
		case 2:		//生存
			MenuUtil.ShowCheck( ref objects, scrolldir );
			break;
		}

		// スクロールバーの位置をずれなく移動させる為に親子付けをやめて独立
		if( null != scrollBtn && null != scrollBar ) {
			// Places the handle's centre along the bar: with a height of 400 and barSize 0.25,
			// value 0 gives 200 - 0 - 50 = 150 at the top and value 1 gives 200 - 300 - 50 = -150
			// at the bottom.
			float posY = scrollBar.backgroundWidget.height * 0.5f - ( ( scrollBar.backgroundWidget.height - scrollBar.backgroundWidget.height * scrollBar.barSize ) * scrollBar.value ) - scrollBar.backgroundWidget.height * scrollBar.barSize * 0.5f;
			scrollBtn.transform.localPosition = new Vector3( 0, posY, 0 );
		}
		
	}

	//リスト生成開始
	public void CreateListStart(GameObject parent, int list_max, callbackCreateObject callback, Func<int, Vector3> cbCalcPosition = null) {
		objects.Clear();
		callBackCreate = callback;
		parentObject = parent;
		listIndex = 0;
		listMax = list_max;
		Seq = 1;

		// 位置補正が有れば仮オブジェクトを作る
		if( null != cbCalcPosition ) {
			if( null == m_DammyObject ) {
				m_DammyObject = new GameObject();
			}
			// The placeholder is a UIWidget under parent at the position cbCalcPosition gives for
			// list_max, and lives until the list finishes.
			m_DammyObject.transform.parent = parent.transform;
			m_DammyObject.transform.localScale = Vector3.one;
			m_DammyObject.AddComponent<UIWidget>();
			m_DammyObject.transform.localPosition = cbCalcPosition( list_max );
		}
	}
	
	//リストを開放する
	public void ReleaseList() {
		for (int i = 0; i < objects.Count; i++) {
			//すべて削除
			Destroy(objects[i]);
		}
		objects.Clear();
	}
	
	//スクロール位置リセット
	public void ResetScroll() {
		gameObject.transform.localPosition = new Vector3( 0, 0, 0 );
		UIPanel uip = gameObject.GetComponent<UIPanel>();
		uip.clipOffset = panelClipOffset;		//クリップ量初期化
	}
	
	//リストの生成が終わったか？
	public bool IsMakeListComplete() {
		// True once listIndex has reached or passed listMax.
		if (listIndex >= listMax) {
			return true;
		}
		return false;
	}
	
	//スクロール方向
	public void ScrollDirection( int dir ) {
		scrolldir = dir;
	}
	
	//初期化
	public void Initialize() {
		ReleaseList();
		listIndex = 0;
		// Seq 0 stops both creation and visibility refresh; listMax is kept, so IsMakeListComplete
		// reports false afterwards unless listMax was 0.
		Seq = 0;
	}
}
