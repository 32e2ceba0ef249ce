/*
 * Builds a horizontal friend high-score ranking for one stage, moving forward one step per Update
 * call through Seq. Step 0 waits for the server client to be idle and requests ranking data only
 * when ranklist has no entry for stageIndex. Step 1 waits again, then initFriendScoreRank turns
 * the data into that cache, picks friends plus the player, attaches Facebook info, sorts, gives
 * tied ranks and starts the scroll view, which calls callbackCreateFriendList once per row. Step 2
 * keeps the arrow buttons in line with the scroll position and is the only step in which row taps
 * open the user popup.
 */
using UnityEngine;
using System.Linq;
using System;
using System.Collections.Generic;
using static DiversData;
using Starfish.ReceiveServerData;
using RailMap;

/// <summary>
/// フレンドランキング管理オブジェクト
/// </summary>
public class FriendScoreRankManager {
	GameObject gameObj;
	GameObject itemObj;
	GameObject popup_userinfo;
	/// <summary>
	/// Left scroll limit, set to scroll_wight minus total row width: with 10 rows it is 640 -
	/// 10*142 = -780.
	/// </summary>
	float scrollSize;

	GameObject listView;

	/// <summary>
	/// One displayed row; rank is zero-based, and bMy marks the player's own entry, built from save
	/// data rather than from the friend list.
	/// </summary>
	class FriendRankInfo
	{
		public bool bMy;
		public int rank;
		public long hi_score;
		public SaveData.FriendInfo info;
		public MenuFacebookAPI.FBFriendInfo fbinfo;
		public List<SaveData.DiverInfo> party;

		public GameObject obj;
	}
	/// <summary>
	/// Reported by IsBusy; it starts true and is cleared once the list has been built and on every
	/// step-2 frame.
	/// </summary>
	bool bBusy = true;
	/// <summary>
	/// Row i is placed at grid_x + i*grid_dx, so row 3 sits at -240 + 426 = 186.
	/// </summary>
	float grid_x = -240f;
	float grid_dx = 142f;
	float scroll_wight = 640f;
	/// <summary>
	/// Caps friend rows only; the player's row is added even past the cap, so the list holds at
	/// most listMax + 1 rows.
	/// </summary>
	int listMax = 10;
	int Seq;
	int stageIndex;
	List<FriendRankInfo> friendList = new List<FriendRankInfo>();
	List<int> friendPartyList = new List<int>();
	/// <summary>
	/// Keyed by stage index, then by user id; the caller's dictionary is stored here, so stages
	/// cached by initFriendScoreRank stay in it after this object is gone.
	/// </summary>
	Dictionary<int , Dictionary<int,MenuStageSelect.friendRankingInfo> > stageFriendRankingList = new Dictionary<int, Dictionary<int,MenuStageSelect.friendRankingInfo> >();

	private RailMap.StageInfoFriendRanking m_friendRanking;

	public FriendScoreRankManager(GameObject parent , GameObject item , GameObject user_window ,
	                              Dictionary<int , Dictionary<int,MenuStageSelect.friendRankingInfo> > ranklist , int stageno , RailMap.StageInfoFriendRanking friendRanking) {
		gameObj = parent;
		itemObj = item;
		popup_userinfo = user_window;
		stageIndex = stageno;
		stageFriendRankingList = ranklist;
		friendList.Clear();
		bBusy = true;

		m_friendRanking = friendRanking;
		// Both arrows stay off until step 2 can read the scroll position.
		m_friendRanking.LeftArrowEnable(false);
		m_friendRanking.RightArrowEnable(false);
	}

	public void Update() {
		switch ( Seq )
		{
		case 0:	// フレンドランキングリストを取る
			// Seq advances whether or not a request is sent, so step 1 reads either the cache or
			// the fresh response.
			if ( SingletonMonoBehaviour<ServerClient>.Instance.IsBusy() == false ) {
				// サーバーからランキングを取る
				if ( !stageFriendRankingList.ContainsKey(stageIndex)) {
					SingletonMonoBehaviour<ServerClient>.Instance.Request( ServerClient.SEQ.STAGE_INFO_RANKING , stageIndex );
				}
				Seq++;
			}
			break;

		case 1:	// フレンドランキングリストを初期化
			if ( SingletonMonoBehaviour<ServerClient>.Instance.IsBusy() == false ) {
				if ( SingletonMonoBehaviour<ServerClient>.Instance.IsError() == true ) {
					// リトライ受け入れなし
				} else {
					// ランキング表示開始
				}
				// Runs on error and on success alike; initFriendScoreRank itself moves Seq to 2,
				// so this step runs once.
				initFriendScoreRank();
			}
			break;

		case 2:	// スクロール範囲
			if(this.listView != null)
			{
				Vector3 pos =listView.transform.localPosition;
				// With 10 rows (scrollSize -780) and the list at x = 0, the left arrow is on (0 >
				// -780) and the right arrow is off (0 is not below -6).
				m_friendRanking.LeftArrowEnable(pos.x > scrollSize);
				m_friendRanking.RightArrowEnable(pos.x < -6);
			}
			bBusy = false;
			break;

		case 3:
			Seq++;
			break;

		case 4:
			Seq++;
			break;
		case 5:
			break;
		}
	}

	/// <summary>
	/// Takes id, level and skill level from the server slot, sets Exp to zero, then hands the
	/// object to ServerClientDB.GetDiverInfo before returning it.
	/// </summary>
	private SaveData.DiverInfo makeDiverInfo( SCAPI_StageInfoRanking._diver_info info ) {
		SaveData.DiverInfo diver = new SaveData.DiverInfo();
		diver.DiverID = info.diverId;
		diver.Level = info.diverLevel;
		diver.SkillLevel = info.diverSkillLevel;
		diver.Exp = 0;

		SingletonMonoBehaviour<ServerClientDB>.Instance.GetDiverInfo(diver);

		return diver;
	}
	/// <summary>
	/// Placeholder with id 0 so that an empty slot still takes its place and the party keeps five
	/// entries whenever party_info is present.
	/// </summary>
	private SaveData.DiverInfo emptyDiverInfo() {
		SaveData.DiverInfo diver = new SaveData.DiverInfo();
		diver.DiverID = 0;
		diver.Level = 0;
		diver.SkillLevel = 0;
		diver.Exp = 0;

		return diver;
	}
	/// <summary>
	/// フレンドランキングリスト初期化
	/// </summary>
	private void initFriendScoreRank() {
		SaveData.FriendInfo info = null;
		Dictionary<int , MenuStageSelect.friendRankingInfo> info_list = null;

		// スコアランキング
		// フレンドランキングの情報を取ってくる
		if ( !stageFriendRankingList.ContainsKey(stageIndex)) {
			// サーバーから新規取得
			info_list = new Dictionary<int, MenuStageSelect.friendRankingInfo>();
			// If any level of the response is null, info_list stays empty and nothing is cached,
			// so the next manager built for this stage requests again.
			if ( SCAPI_StageInfoRanking.Data != null ) {
				if (SCAPI_StageInfoRanking.Data.FRIEND_SCORE_RANKING_LIST != null)
				{
					if (SCAPI_StageInfoRanking.Data.FRIEND_SCORE_RANKING_LIST.ranking != null)
					{
						foreach ( SCAPI_StageInfoRanking._ranking data in SCAPI_StageInfoRanking.Data.FRIEND_SCORE_RANKING_LIST.ranking ) {
							// Scores of zero or less are dropped, and for a repeated user_id only
							// the first entry is kept.
							if ( data.high_score <= 0 ) {
								continue;
							}
							if ( !info_list.ContainsKey(data.user_id)) {
								MenuStageSelect.friendRankingInfo ranking = new MenuStageSelect.friendRankingInfo();
								ranking.user_id = data.user_id;
								ranking.hi_score = data.high_score;
								ranking.party.Clear();
								if ( data.party_info != null ) {
									ranking.party.Add( (data.party_info.diver1 != null) ? makeDiverInfo( data.party_info.diver1 ) : emptyDiverInfo() );
									ranking.party.Add( (data.party_info.diver2 != null) ? makeDiverInfo( data.party_info.diver2 ) : emptyDiverInfo() );
									ranking.party.Add( (data.party_info.diver3 != null) ? makeDiverInfo( data.party_info.diver3 ) : emptyDiverInfo() );
									ranking.party.Add( (data.party_info.diver4 != null) ? makeDiverInfo( data.party_info.diver4 ) : emptyDiverInfo() );
									ranking.party.Add( (data.party_info.diver5 != null) ? makeDiverInfo( data.party_info.diver5 ) : emptyDiverInfo() );
								}

								info_list.Add(data.user_id,ranking);
							}
						}
						// Add cannot hit an existing key here because the outer branch runs only
						// when stageIndex is absent.
						stageFriendRankingList.Add(stageIndex , info_list);
					}
				}
			}
		} else {
			info_list = stageFriendRankingList[stageIndex];
		}

		// 集計
		int cnt = 0;
		bool bFoundMe = false;
		// Which friends fit under listMax follows the enumeration order of info_list, not the
		// score, because sorting happens only afterwards.
		foreach ( KeyValuePair<int,MenuStageSelect.friendRankingInfo> kv in info_list) {
			// Stops only once the cap is reached and the player has been seen; until then it keeps
			// scanning so the player's row is not lost.
			if ( cnt >= listMax && bFoundMe == true ) {
				break;
			}

			int id =  kv.Key;
			MenuStageSelect.friendRankingInfo ranking =  kv.Value;

			// A non-null result means the id is a known friend; ids that are neither a friend nor
			// the player are skipped.
			info = SaveData.GetFriendUserID(id);

			if (info != null) {
				if ( cnt < listMax ) {
					FriendRankInfo finfo = null;
					finfo = new FriendRankInfo();
					finfo.bMy = false;
					finfo.rank = 0;
					finfo.hi_score = ranking.hi_score;
					finfo.info = info;
					finfo.fbinfo = null;
					finfo.obj = null;
					finfo.party = ranking.party;
					friendList.Add( finfo );
					cnt++;
				}
			} else if ( id == SaveData.Data.USER_ID) {
				bFoundMe = true;

				FriendRankInfo finfo = null;
				finfo = new FriendRankInfo();
				finfo.bMy = true;
				finfo.rank = 0;
				finfo.hi_score = ranking.hi_score;
				// 自身
				SaveData.FriendInfo _info = new SaveData.FriendInfo();
				// The player is not in the friend list, so a FriendInfo is assembled from the
				// player's own save data.
				_info.Type = "guest";
				_info.UserName = SaveData.Data.UserName;
				_info.UserID = SaveData.Data.USER_ID;
				_info.Rank = SaveData.Data.playerRank;
				_info.TotalStars = SaveData.Data.TotalStars;
				
				// メインのスロットにいるダイバー
				int SetsId = SaveData.GetPartySetsIndex(SaveData.Data.partyIndex, 0);
				// The icon diver comes from slot 0 of the current party set; if that lookup
				// returns null, DiverID keeps its default.
				SaveData.DiverInfo info2 = SaveData.GetDiverInfoIndex(SetsId);
				if (info2 != null) {
					_info.DiverID = info2.DiverID;						
				}

				finfo.info = _info;
				finfo.fbinfo = null;
				finfo.obj = null;
				finfo.party = ranking.party;
				
				friendList.Add( finfo );
				cnt++;
			}
		}

		// Friends are matched to Facebook accounts by game user id, while the player's row wraps
		// myFBProfile; without a login, fbinfo stays null and rows use diver icons.
		if (SingletonMonoBehaviour<MenuFacebookAPI>.Instance.IsLogin()) {
			// FBアカウント情報取得
			foreach ( FriendRankInfo finfo in friendList ) {
				if ( !finfo.bMy ) {
					MenuFacebookAPI.FBFriendInfo fbinfo = SingletonMonoBehaviour<MenuFacebookAPI>.Instance.SearchFacebookFriendUserID( finfo.info.UserID );
					if ( fbinfo != null ) {
						finfo.fbinfo = fbinfo;
					}
				} else {
					if(SingletonMonoBehaviour<MenuFacebookAPI>.Instance.myFBProfile != null) {
						MenuFacebookAPI.FBFriendInfo fbinfo = new MenuFacebookAPI.FBFriendInfo();
						fbinfo.fbUserData = SingletonMonoBehaviour<MenuFacebookAPI>.Instance.myFBProfile;
						fbinfo.UserID = finfo.info.UserID;
						fbinfo.gameUserData = finfo.info;
						
						finfo.fbinfo = fbinfo;
					}
				}
			}
		}

		if (friendList.Count > 0) {
			// compareHiScore orders by descending score and puts the player first among equal
			// scores.
			friendList.Sort(compareHiScore);
		}
		int rank = 0;
		long lastscore = 0;
		int lastrank = 0;

		foreach ( FriendRankInfo finfo in friendList ) {
			// Equal scores share the rank of the first of them, and the next distinct score takes
			// its list position: 500, 500, 300 gives ranks 0, 0, 2.
			if ( lastscore > 0 && lastscore == finfo.hi_score ) {
				finfo.rank = lastrank;
			} else {
				finfo.rank = rank;
			}
			rank++;
			lastscore = finfo.hi_score;
			lastrank = finfo.rank;
		}

		ScrollViewController svc = m_friendRanking.GetScrollViewController();
		listView = svc.gameObject;
		// The scroll view builds the rows through callbackCreateFriendList, one index at a time.
		svc.CreateListStart(listView, friendList.Count,callbackCreateFriendList);

		// Fewer rows give a larger limit: with 3 rows it is 640 - 426 = 214.
		scrollSize = scroll_wight - ( friendList.Count * grid_dx);

		bBusy = false;
		Seq++;
	}

	/// <summary>
	/// Returns -1 when a should come before b, giving descending score order with the player ahead
	/// on ties.
	/// </summary>
	private int compareHiScore(FriendRankInfo a,FriendRankInfo b) {
		if (b.hi_score == a.hi_score) {
			if ( a.bMy && !b.bMy ) {
				return -1;
			} else if ( !a.bMy && b.bMy ) {
				return  1;
			} else {
				return 0;
			}
		} else {
			// Compares instead of subtracting, so long scores cannot overflow the int result.
			return ( b.hi_score > a.hi_score ) ? 1:-1;
		}
	}

	GameObject callbackCreateFriendList(GameObject parent , int index) {
		// An index past the list or a null entry yields no row.
		if ( index < friendList.Count ) {
			FriendRankInfo finfo = friendList[index];
			if (finfo != null) {
				GameObject newItem;
				newItem = NGUITools.AddChild(parent,itemObj);
				FriendRankingInfo fItem = newItem.GetComponent<FriendRankingInfo>();

				fItem.SetPosition(new Vector3(grid_x + ( index * grid_dx ),
				                              0f,
				                              0f));
				// A tap on the row calls selectFriendScoreRank with this row's index.
				fItem.CallbackRegister(index,selectFriendScoreRank);

				// Without Facebook data or a FaceBookListID, the icon comes from the diver in
				// DiverSets and is left unset if that id is absent; otherwise the Facebook picture
				// is loaded into the pos/faceicon child.
				if ( finfo.fbinfo == null || finfo.info.FaceBookListID == null) {
					
					SaveData.FriendInfo entry = finfo.info;
					
					if(SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets.ContainsKey(entry.DiverID)) {
						DiverData info = SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets[entry.DiverID];
						fItem.SetIcon(info.image_id);
					}
				} else {
						string faceiconFilename = MenuFacebookAPI.GetFacebookIconFilename(finfo.fbinfo.fbUserData.picture.data.url);
						SingletonMonoBehaviour<WebFileManager>.Instance.Texture(newItem,"pos/faceicon",faceiconFilename,finfo.fbinfo.fbUserData.picture.data.url,WebFileManager.TYPE.FACEBOOK);
				}

				fItem.SetUserName(finfo.info.UserName);
				fItem.SetScore(finfo.hi_score.ToString("#,0"));

				// Ranks 0 to 2 get frames 1 to 3 and no rank text; from rank 3 on, the text is
				// shown and the frame is 4, or 5 for the player, so rank 6 shows "7".
				int frame = (finfo.rank + 1);
				if (frame > 3)
				{
					frame = 4;
					fItem.SetRank((finfo.rank + 1).ToString());
				}

				if ( frame > 3 && finfo.bMy) {
					frame = 5;
				}
	
				fItem.SetFrame(frame);

				// 参照で必要
				finfo.obj = newItem;

				return newItem;
			}
		}
		return null;
	}

	/// <summary>
	/// フレンド情報表示→ユーザー情報表示
	/// </summary>
	/// <param name="index">インデックス</param>
	void selectFriendScoreRank( int index ) {
		// Taps arriving before the list is built, or in any other step, are ignored.
		if ( Seq == 2 ) {
			initPopupFriendInfo( friendList[index] );
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
		}
	}

	/// <summary>
	/// ポップアップフレンド情報 ユーザー情報へ
	/// </summary>
	void initPopupFriendInfo(FriendRankInfo finfo) {
		// The shared friendPartySets is replaced with this row's party before the popup is told to
		// open; it ends up empty when the server sent no party_info.
		SaveData.friendPartySets.Clear();

		for ( int i=0;i<finfo.party.Count;i++ ) {
			SaveData.friendPartySets.Add(finfo.party[i]);
		}

		// The popup receives only the user id through SendMessage and finds the party in
		// SaveData.friendPartySets.
		popup_userinfo.SendMessage("initUserInfoWithoutParty",finfo.info.UserID);
	}

	/// <summary>
	/// 処理中かそうでないかを返す
	/// </summary>
	/// <returns><c>true</c>, if busy was ised, <c>false</c> otherwise.</returns>
	public bool IsBusy() {
		return bBusy;
	}
}
