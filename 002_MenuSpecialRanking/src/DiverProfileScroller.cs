/*
 * Lets the player swipe horizontally between profile windows for the entries of an integer list.
 * It uses two window objects that swap roles: one is on screen, and the other is a spare that is
 * filled with the next or previous entry and slid in. Callers first call CreateList, then
 * optionally SetCallback, then SetChildObject to supply the visible window and a template for the
 * spare, and then one Set* method to pick the list type and the starting entry. Each frame,
 * update() runs a state machine: INPUT waits for a press, SCROLL follows the drag and SCROLL_FIX
 * eases to rest. An optional partition marker moves in step with the windows.
 */
using UnityEngine;
using System.Collections.Generic;

public class DiverProfileScroller : MonoBehaviour {

	// インスペクタ上で設定
	[SerializeField][HideInInspector] public GameObject[] childObject = new GameObject[2];	// 子供1,2
	/// <summary>
	/// Copied into the spare window each time it is filled. CreateList resets this to null and
	/// callbackParam to 0, so SetCallback must be called after CreateList.
	/// </summary>
	[SerializeField][HideInInspector] public DiverProfileWindow.callbackProfile callback;
	[SerializeField][HideInInspector] public int callbackParam;
    [HideInInspector][SerializeField] public GameObject controller = null;
    /// <summary>
    /// Marker found under menu_sub_root in Start and hidden until SetChildObject shows it. During a
    /// drag it follows the finger from the edge the incoming window enters.
    /// </summary>
    [SerializeField][HideInInspector] public GameObject partition = null;

	// 定数
	private const int c_childCount = 2;			// 子の数
	/// <summary>
	/// SCROLL_FIX runs while scrollTime counts from 0 through 10, so one ease lasts 11 updates.
	/// </summary>
	private const int c_scrollTime = 10;		// スクロールの時間(60分の1)
	private const float c_width = 640.0f;		// 幅
	/// <summary>
	/// Partition x position: +640 or -640 depending on the drag direction.
	/// </summary>
	private const float c_offset = 640.0f;		// オフセット
	/// <summary>
	/// Off-screen rest x for a window; its sign picks the side.
	/// </summary>
	private const float c_nextPosX = 1280.0f;	// 次の子供の画面外の座標
	/// <summary>
	/// The drag distance is clamped to this value, and a page change happens only when the clamp is
	/// reached (see scale in SCROLL).
	/// </summary>
	private const float c_mouseOfsLimitX = 120.0f;	// マウスのオフセット制限
	private const float c_halfPI = (Mathf.PI / 2.0f);
	private const float c_scrollPow = 0.7f;

    /// <summary>
    /// Start and end x of the partition for the current drag or ease.
    /// </summary>
    float posPartSrcX;
    float posPartDstX;

    // ポップアップメニューリストを格納
    private MenuPopup MPopup;

	// 変数
	private float[] posSrcX = new float[c_childCount];		// スタート時のx座標
	private float[] posDstX = new float[c_childCount];		// ゴール時のx座標
	private int currentListIndex;							// 現在のリストインデックス
    /// <summary>
    /// Position in listView of the entry loaded into the spare. When it equals currentListIndex the
    /// spare holds nothing to reuse. A spare already loaded for the target entry is not rebuilt.
    /// </summary>
    private int reserveListIndex;							// 現在の予約リストインデックス
	private List<int> listView = new List<int>();			// リスト
	private Vector2 dragStartPos = new Vector2(0.0f,0.0f);	// マウスの開始位置
	private STATE seq = STATE.NONE;							// シーケンサ
	private int currentObjectIndex;							// 現在のオブジェクトインデックス
	/// <summary>
	/// +1280 on a left drag and -1280 on a right drag. The incoming window starts here and the
	/// outgoing window leaves toward the negated value.
	/// </summary>
	private float nextChildX;								// 次にセットする子供のX座標
	private int scrollTime;									// スクロールタイム
    private TYPE listType;									// リストのタイプ
    /// <summary>
    /// -1 keeps the powerup and evolve buttons off for DIVER_INDEX lists.
    /// </summary>
    private int currentMenuID = -1;

    /// <summary>
    /// Used only by DIVER_SELECT, to filter entries through MenuUtil.IsShowDiverProfile.
    /// </summary>
    private int partyIndex;
    private int memberIndex;

	// enum定義
	private enum STATE {
		NONE,		// 何もしていない
		INPUT,		// 入力状態
		SCROLL,		// スクロール状態
		SCROLL_FIX,	// スクロール修正状態
	}

	/// <summary>
	/// リストの種類
	/// </summary>
	private enum TYPE {
		DIVER_INDEX,			// ダイバーのインデックス
		DIVER_ID,				// ダイバーのID
		COOP_ID,				// 協力者のID
		FRIEND_ID,				// フレンドのID
		FRIEND_NOTICE_ID,		// 申請のID
        DIVER_SELECT,           // パーティセットのID
        FRIEND_PARTY_SETS,      // フレンドパーティのID
	}

	void Awake(){
	}

	// Use this for initialization
	void Start () {
		// 初期化
		for( int index = 0; index < c_childCount; ++index ) {
			childObject[index] = null;
			posSrcX[index] = 0.0f;
			posDstX[index] = 0.0f;
		}

        posPartDstX = posPartSrcX = 0.0f;

        GameObject sideParts = GameObject.Find("menu_sub_root");
        if (sideParts != null) {
            partition = sideParts.transform.Find("scroll_side/pos").gameObject;
            if ( partition != null ) partition.SetActive(false);
        }

	}
	
	// Update is called once per frame
	void Update () {
		// update() returns false whenever it changes state, and this loop then runs it again in
		// the same frame. A press is therefore handled by SCROLL at once, and a release gets its
		// first eased step without a frame of delay.
		while( !update() ) {
		}
	}

	/// <summary>
	/// 更新 1フレームで処理しきるときにはtrue
	/// そうでないときはfalse
	/// </summary>
	bool update() {

        // イベント進行中なら入力不可
        if (SingletonMonoBehaviour<EventManager>.Instance != null &&
            SingletonMonoBehaviour<EventManager>.Instance.IsActive()) {
            // While an event is active nothing moves, and the current state is held until the
            // event ends.
            return true;
        }

		// シーケンス
		switch( seq ) {
			case STATE.NONE:	// 何もしていない
				break;
			case STATE.INPUT:	// 入力中
				// プッシュされていなかったら戻る
				if ( Input.GetMouseButtonDown(0) == false ){
					break;
				}

                // poupupがあれば裏の処理終了
                if (MPopup != null && MPopup.IsMove()) break;


                // ドラッグ開始地点を格納
                dragStartPos = new Vector2(Input.mousePosition.x, Input.mousePosition.y);

                // 下部のUI部分であればなにもしない
                float touchY = 400.0f / RootViewController.screenHeight;
                float cy = dragStartPos.y / Screen.height;
                if (cy < touchY) break;

				// 移動フレーム数を０にする
				scrollTime = 0;

				// 現在地を設定
				posSrcX[currentObjectIndex] = 0.0f;
				// Drag offsets are added to these bases. The spare is parked at +1280 until a page
				// change repositions it.
				posSrcX[currentObjectIndex ^ 1] = c_nextPosX;

				// スクロールへ移行
				seq = STATE.SCROLL;
				return false;

			case STATE.SCROLL:	// スクロール中
				Vector2 dragCurPos = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
				float mx = dragCurPos.x - dragStartPos.x;			// マウスのスタートからの移動量
				mx = Mathf.Clamp( mx, -c_mouseOfsLimitX, c_mouseOfsLimitX );
				// Divided by slightly less than the limit, so only a clamped drag gives an
				// absolute scale of 1 or more. A drag of 120 gives about 1.0008, while 119 gives
				// 0.9925 and snaps back.
				float scale = mx / ( c_mouseOfsLimitX - 0.1f );				// スケール

                int total = listView.Count;
                int curIndex = currentListIndex;
                int index = currentListIndex;

                // Entries whose value is below the separator are skipped when searching for a
                // neighbour. For friend-type lists that means negative values; for the other types
                // it means values below 1.
                int separator;
                switch (listType) {
                    case TYPE.COOP_ID:
                    case TYPE.FRIEND_ID:
                    case TYPE.FRIEND_NOTICE_ID:
                    case TYPE.FRIEND_PARTY_SETS:
                        separator = 0;
                        break;
                    default:
                        separator = 1;
                        break;
                }

				// Left drag: search forward from the next position for the first entry that passes
				// the separator and, for DIVER_SELECT, MenuUtil.IsShowDiverProfile. If none is
				// found, index falls back to the current position, so a release snaps back.
				if ( scale < 0.0f ) {		// 左へ移動
                    nextChildX = c_nextPosX;
                    posPartSrcX = c_offset;
                    posPartDstX = -c_offset;

                    int breakIndex = index;
					if ( ++index < total ) {
                        for (; index < total; ++index) {
                            if (separator <= listView[index]) {
                                if (listType == TYPE.DIVER_SELECT) {
                                    if (MenuUtil.IsShowDiverProfile(listView[index], partyIndex, memberIndex)) {
                                        break;
                                    }
                                } else {
                                    break;
                                }
                            }
                        }
					}
					if ( total <= index ) {
						index = breakIndex;
					}

                    // A spare prepared for an earlier entry is hidden and forgotten, because on
                    // this drag the incoming window comes from the right.
                    if (reserveListIndex < currentListIndex) {
                        if (childObject[currentObjectIndex ^ 1] != null) childObject[currentObjectIndex ^ 1].SetActive(false);
                        reserveListIndex = currentListIndex;
                    }

				} else
				if ( 0.0f <= scale ) {		// 右へ移動
                    nextChildX = -c_nextPosX;
                    posPartSrcX = -c_offset;
                    posPartDstX = c_offset;

                    int breakIndex = index;
					if ( 0 <= --index ) {
						for ( ; 0 <= index; --index ) {
                            if (separator <= listView[index]) {
                                if (listType == TYPE.DIVER_SELECT) {
                                    if (MenuUtil.IsShowDiverProfile(listView[index], partyIndex, memberIndex)) {
                                        break;
                                    }
                                } else {
                                    break;
                                }
                            }
						}
					}
                    if (index < 0) {
                        index = breakIndex;
                    }

                    // A spare prepared for a later entry is hidden and forgotten, mirroring the
                    // left-drag case.
                    if (currentListIndex < reserveListIndex) {
                        if (childObject[currentObjectIndex ^ 1] != null) childObject[currentObjectIndex ^ 1].SetActive(false);
                        reserveListIndex = currentListIndex;
                    }
				}

				// 子供のオブジェクトを移動させとく
				for( int i = 0; i < c_childCount; ++i ) {
					if ( childObject[i] != null ) {
						Vector3 pos = childObject[i].transform.localPosition;
						float x = posSrcX[i] + mx;
						childObject[i].transform.localPosition = new Vector3( x, pos.y, pos.z );
					}
				}

                if (partition != null) {
                    Vector3 pos = partition.transform.localPosition;
                    float x = posPartSrcX + mx;
                    partition.transform.localPosition = new Vector3(x, pos.y, pos.z);
                }


				if ( Input.GetMouseButtonUp(0) == true ) {
					// 縮小値が規定値以下だったら、もしくはインデックスが変わっていなかったらスクロールを修正
					if ( Mathf.Abs(scale) < 1.0f || curIndex == index ) {
						// 現在値を再設定
						if ( childObject[currentObjectIndex] != null ) {
							Vector3 pos = childObject[currentObjectIndex].transform.localPosition;
							posSrcX[currentObjectIndex] = pos.x;
							posDstX[currentObjectIndex] = 0.0f;
						}
						if ( childObject[currentObjectIndex ^ 1] != null ) {
							Vector3 pos = childObject[currentObjectIndex ^ 1].transform.localPosition;
							posSrcX[currentObjectIndex ^ 1] = pos.x;
							posDstX[currentObjectIndex ^ 1] = nextChildX;
						}

                        if ( partition != null ) {
                            posPartSrcX = partition.transform.localPosition.x;

                            if (scale < 0.0f) {
                                posPartDstX = c_offset;
                            } else if (0.0f < scale) {
                                posPartDstX = -c_offset;
                            } else {
                                posPartDstX = posPartSrcX;
                            }
                        }

						// スクロール修正シーケンスへ
						seq = STATE.SCROLL_FIX;
						return false;
					} else {
                        // 予約状態とインデックスが異なるとき更新処理
                        if (reserveListIndex != index) {
                            GameObject resObj = childObject[currentObjectIndex ^ 1];

                            // オブジェクトを更新
                            if (resObj != null) {
                                resObj.SetActive(true);
                                MenuUtil.SetBool(resObj, null, "switch", true);

                                DiverProfileWindow profilePop = resObj.GetComponent<DiverProfileWindow>();
                                profilePop.callBack = callback;
                                profilePop.callBackParam = callbackParam;

                                DiverProfile profile = new DiverProfile();

                                // Builds the profile according to list type. FRIEND_ID and
                                // FRIEND_NOTICE_ID fall to the default branch, so for them the
                                // spare is only activated and given callbacks.
                                switch (listType) {
                                    case TYPE.DIVER_INDEX:
                                        {
                                            SaveData.DiverInfo diver = SaveData.GetDiverInfoIndex(listView[index]);
                                            var data = SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets[diver.DiverID];
                                            profile = profilePop.makeDiverProfileWithDiverInfoData(diver, data);
                                            profilePop.initWithDiverProfile(profile);
                                            profilePop.callBack = callback;

                                            // Powerup and evolve buttons are offered only when a
                                            // menu ID was passed to SetDiverIndex and the diver is
                                            // in category 1.
                                            if (currentMenuID != -1) {
                                                if (MenuUtil.isDiverCategory(diver.DiverID, 1)) {
                                                    if (MenuUtil.canPowerup(listView[index])) {
                                                        profilePop.setDiverPowerup(true, currentMenuID);
                                                    }
                                                    if (MenuUtil.IsEvolve(listView[index])) {
                                                        profilePop.setDiverEvolve(true, currentMenuID);
                                                    }
                                                }
                                            }
                                        }
                                        break;
                                    case TYPE.COOP_ID:
                                        {
                                            SaveData.FriendInfo friend = SaveData.GetCooperatorIndex(listView[index]);
                                            SaveData.DiverInfo divInfo = SaveData.GetFriendInfoToDiverInfo(friend);
                                            var data = SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets[divInfo.DiverID];
                                            profile = profilePop.makeDiverProfileWithDiverInfoData(divInfo, data);
                                            profilePop.initWithDiverProfile(profile);

                                            profilePop.setDiverName(friend.UserName);
                                            profilePop.hideLock();
                                            profilePop.hideSound();
                                        }
                                        break;

                                    case TYPE.DIVER_SELECT:
                                        {
                                            SaveData.DiverInfo diver = SaveData.GetDiverInfoIndex(listView[index]);
                                            var data = SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets[diver.DiverID];
                                            profile = profilePop.makeDiverProfileWithDiverInfoData(diver, data);
                                            profilePop.initWithDiverProfile(profile);
                                            profilePop.setTwoButtons();
                                        }
                                        break;

                                    case TYPE.DIVER_ID:
                                        {
                                            // A diver known only by ID gets a level 1 record
                                            // filled by ServerClientDB. It is then shown unlocked,
                                            // with skill level 1 and zero inventory ID and overlap
                                            // count.
                                            SaveData.DiverInfo diver = new SaveData.DiverInfo();
                                            diver.DiverID = listView[index];
                                            diver.Level = 1;
                                            SingletonMonoBehaviour<ServerClientDB>.Instance.GetDiverInfo(diver);
                                            diver.bLock = false;
                                            diver.InventoryDID = 0;
                                            diver.SkillLevel = 1;
                                            diver.overlap_count = 0;

                                            var data = SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets[diver.DiverID];
                                            profile = profilePop.makeDiverProfileWithDiverInfoData(diver, data);
                                            profilePop.initWithDiverProfile(profile);
                                            profilePop.hideLock();
                                            profilePop.hideSound();
                                        }
                                        break;

                                    case TYPE.FRIEND_PARTY_SETS:
                                        {
                                            SaveData.DiverInfo friend = SaveData.friendPartySets[listView[index]];
                                            var data = SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets[friend.DiverID];
                                            profile = profilePop.makeDiverProfileWithDiverInfoData(friend, data);
                                            profilePop.initWithDiverProfile(profile);

                                            if (friend.DiverID == 1) {
                                                profilePop.setDiverName(SaveData.friendPartySetsUserName);
                                            }
                                            profilePop.hideLock();
                                            profilePop.hideSound();
                                        }
                                        break;
                                    default:
                                        break;
                                }

                                // The spare is placed at its off-screen base plus the current
                                // drag, so it lines up beside the outgoing window before easing
                                // in.
                                Vector3 pos = resObj.transform.localPosition;
                                posSrcX[currentObjectIndex ^ 1] = nextChildX;
                                resObj.transform.localPosition = new Vector3(nextChildX + mx, pos.y, pos.z);
                                reserveListIndex = index;
                            }
                        }

						// ここまで来ている場合は次のページに移行
						if ( childObject[currentObjectIndex] != null ) {
							posSrcX[currentObjectIndex] = childObject[currentObjectIndex].transform.localPosition.x;
							posDstX[currentObjectIndex] = -nextChildX;
						}

						currentObjectIndex ^= 1;

						if ( childObject[currentObjectIndex] != null ) {
							posSrcX[currentObjectIndex] = childObject[currentObjectIndex].transform.localPosition.x;
							posDstX[currentObjectIndex] = 0.0f;
						}

				        if ( partition != null ) {
							// Only the start point is taken here; the partition's end point was
							// already set by the drag direction.
							posPartSrcX = partition.transform.localPosition.x;
				        }

                        currentListIndex = index;
                        reserveListIndex = index;

						if ( MPopup != null ) {
							// Keeps the popup pointed at whichever window is now on screen.
							MPopup.Object = childObject[currentObjectIndex];
						}

                        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("sys_page");
						seq = STATE.SCROLL_FIX;
						return false;
					}
				}
				break;

			case STATE.SCROLL_FIX:	// スクロール修正中
				// Eased fraction: t = scrollTime / 10, mapped through sin(t^0.7 · π/2), so motion
				// is fast early and settles at exactly 1. For example, scrollTime 5 gives 0.5,
				// which maps to about 0.823.
				float t = (float)scrollTime / (float)c_scrollTime;
				t = Mathf.Sin( Mathf.Pow( t, c_scrollPow ) * c_halfPI );
				// 各値を補間
				for( int i = 0; i < c_childCount; ++i ) {
					if ( childObject[i] != null ) {
						Vector3 pos = childObject[i].transform.localPosition;
						float x = Mathf.Lerp( posSrcX[i], posDstX[i], t );
						childObject[i].transform.localPosition = new Vector3( x, pos.y, pos.z );
					}
				}

                if ( partition != null ) {
                    Vector3 pos = partition.transform.localPosition;
                    float x = Mathf.Lerp(posPartSrcX, posPartDstX, t);
                    partition.transform.localPosition = new Vector3(x, pos.y, pos.z);
                }


				// After the step with scrollTime 10 (t = 1), the off-screen window is hidden and
				// the spare is marked empty before input resumes.
				if ( ++scrollTime > c_scrollTime ) {
					// 消えたほうを非活性化
					if ( childObject[currentObjectIndex ^ 1] != null ) {
                        childObject[currentObjectIndex ^ 1].SetActive(false);
                        reserveListIndex = currentListIndex;
					}

					seq = STATE.INPUT;
				}
				break;
		}

		return true;
	}

	/// <summary>
	/// 終了
	/// </summary>
	public void Close() {
		// Destroys the spare but only hides the on-screen window. It then clears both slots and
		// stops updates, so SetChildObject is needed before scrolling again.
		if ( childObject[currentObjectIndex ^ 1] != null ) {
			Destroy( childObject[currentObjectIndex ^ 1] );
			childObject[currentObjectIndex ^ 1] = null;
		}
		if ( childObject[currentObjectIndex] != null ) {
			childObject[currentObjectIndex].SetActive( false );
			childObject[currentObjectIndex] = null;
		}
        if (partition != null) partition.SetActive(false);
		currentObjectIndex = 0;
		seq = STATE.NONE;
	}

	/// <summary>
	/// ダイバーのインデックスからオブジェクトを作成
	/// </summary>
	public void CreateList( List<int> list, MenuPopup popup = null ) {
		// Replaces the list and popup and clears any callback set earlier.
		listView = list;
		MPopup = popup;
		callback = null;
		callbackParam = 0;
	}

	public void SetCallback( DiverProfileWindow.callbackProfile callBack, int param){
		callback = callBack;
		callbackParam = param;
	}

	/// <summary>
	/// 最初に一回オブジェクトを設定する
	/// </summary>
	public void SetChildObject( GameObject resObj, GameObject childObj ) {
		// 初期
		childObject[currentObjectIndex] = childObj;

		// リソースから追加生成
		GameObject addObj = NGUITools.AddChild( gameObject, resObj );
        // The given window becomes the current slot. An inactive copy of resObj is added under
        // this object as the spare, with its layer matched to resObj. Input starts only once both
        // windows exist.
        MenuUtil.SetLayer(addObj, resObj);

        addObj.SetActive(false);
		childObject[currentObjectIndex ^ 1] = addObj;

        if (partition != null) {
            partition.SetActive(true);
            partition.transform.localPosition = new Vector3( c_offset, 0f, 0f );
        }

		// シーケンスを進める
		seq = STATE.INPUT;
	}

	public void SetDiverIndex( int index, MenuPopup popup, int curMenuID = -1) {
		// Each Set* method locates its starting entry in listView, so CreateList must come first.
		// An ID not in the list leaves both indices unchanged.
		setListIndex( index );
		MPopup = popup;
        listType = TYPE.DIVER_INDEX;
        currentMenuID = curMenuID;
	}

    public void SetDiverID(int id, MenuPopup popup) {
        setListIndex(id);
        MPopup = popup;
        listType = TYPE.DIVER_ID;
    }
    public void SetCooperatorID(int id, MenuPopup popup) {
        setListIndex(id);
        MPopup = popup;
        listType = TYPE.COOP_ID;
    }
    public void SetFriendID(int id, MenuPopup popup) {
        setListIndex(id);
        MPopup = popup;
        listType = TYPE.FRIEND_ID;
    }
    public void SetFriendNoticeID(int id, MenuPopup popup) {
        setListIndex(id);
        MPopup = popup;
        listType = TYPE.FRIEND_NOTICE_ID;
    }

    public void SetDiverInfoSelect(int id, int partyIndex, int memberIndex) {
        setListIndex(id);
        this.partyIndex = partyIndex;
        this.memberIndex = memberIndex;
        // Runs without a popup and stores the party slot used to filter entries while scrolling.
        MPopup = null;
        listType = TYPE.DIVER_SELECT;
    }

    public void SetFriendPartyID(int id, MenuPopup popup) {
        setListIndex(id);
        MPopup = popup;
        listType = TYPE.FRIEND_PARTY_SETS;
    }

	public void DestroyObject() {
		// Unlike Close, this destroys both windows and keeps currentObjectIndex. The spare is
		// marked empty.
		for( int i = 0; i < c_childCount; ++i ) {
			if ( childObject[i] != null ) {
				Destroy( childObject[i] );
				childObject[i] = null;
			}
		}
        if ( partition != null ) partition.SetActive(false);
		// 予約リストのデバッグ訂正
		reserveListIndex = currentListIndex;
		seq = STATE.NONE;
	}

    public int GetCurrentListIndex() {
        return currentListIndex;
    }

    private void setListIndex( int id) {
        // IDの位置を探す
        for (int i = 0; i < listView.Count; ++i) {
            if (id == listView[i]) {
                currentListIndex = i;
                reserveListIndex = i;
                break;
            }
        }
    }

    /// <summary>
    /// スクロールを無効
    /// </summary>
    public void DisableScroll() {
        seq = STATE.NONE;
    }

    /// <summary>
    /// スクロールを有効
    /// </summary>
    public void EnableScroll() {
        // Forces INPUT, abandoning any drag or ease in progress.
        seq = STATE.INPUT;
    }
}
