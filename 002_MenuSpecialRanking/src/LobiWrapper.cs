/*
 * Wraps the Lobi recording SDK bridge for gameplay recording, posting and viewing. A private
 * status moves from OFF to CONFRIMATION while a yes/no popup is shown, then to RECORD_PERMIT or
 * back to OFF, to RECORDING in RecordStart, and back to OFF in RecordStop. PostMovie builds a
 * comment, a tag set and a movie id from GlobalParamObject and the current score and hands them to
 * the bridge. SeeThePlayVideos builds a matching movie id for viewing. The same status and the
 * save data flags decide whether diver images are tinted grey by SetIPFiltering through
 * IsNotIPDiver, and the button helpers drive the blinking record button.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Kayac.Lobi.SDK;
using UnityEngine;


/// <summary>
/// LOBI録画関係のラッパークラス.
/// </summary>
public class LobiWrapper
{
    private const bool CAN_USE_LOBI = true; // LOBIが使えるならtrue.
    private const int MOVIE_NORMAL = 0;
    private const int MOVIE_EVENT = 1;
    /// <summary>
    /// Numeric format that zero-pads the stage id to four digits in normal movie ids. For example,
    /// id 7 becomes 0007.
    /// </summary>
    private const string DIGITS = "D4";
    /// <summary>
    /// Together these bucket a high score for the post comment: floor to a multiple of CHECK_POINT,
    /// cap at MAX_POINT_LEVEL buckets, then divide by BASE_POINT.
    /// </summary>
    private const int BASE_POINT = 10000;
    private const int CHECK_POINT = 5000000;
    private const int MAX_POINT_LEVEL = 18;
    
    private Shader m_packShader;			//フィルター機能
    private Shader m_defaultShader;			//フィルター機能
    
    /// <summary>
    /// The single recording state that every public method reads or writes.
    /// </summary>
    private RecordStatus m_recordStats = RecordStatus.OFF;
	private Dictionary<RecordType, string> m_records = new Dictionary<RecordType, string>();


	//グレースケールのフィルター
	private Color m_color = new Color( 0x24/255f,0x24/255f,0x24/255f);
	private Color m_defaultColor = new Color(1.0f,1.0f,1.0f);

	//記録の問い合わせを表示する
	private MenuPopup m_menuPopup = new MenuPopup();

	private static readonly string[] MOVIE_TYPES = new string[]{ "normal_", "event_" };

	/// <summary>
	///	録画権が設定されているか.
	/// </summary>
	public bool canRecored
	{
		get { return this.m_recordStats == RecordStatus.RECORD_PERMIT; }
	}
	
	/// <summary>
	/// 録画中か.
	/// </summary>
	public bool isRecording
	{
		get { return this.m_recordStats == RecordStatus.RECORDING; }
	}
	
    /// <summary>
    /// Loads the packed and default unlit shaders that SetIPFiltering swaps between.
    /// </summary>
    public LobiWrapper()
	{
		//シェーダーの取得
		m_packShader = Resources.Load("Shaders/Unlit - Transparent Colored (Packed)") as Shader;
		m_defaultShader = Resources.Load("Shaders/Unlit - Transparent Colored") as Shader;

		//SDKが使用可能かどうか
		if (!CanUseRecord())
		{
			// When recording cannot be used, the saved permission is cleared, so IsNotIPDiver
			// cannot treat it as granted later.
			SaveData.Data.isLobiRecordPermit = false;
			return;
		}
    }

	/// <summary>
	/// 記録中に質問されたときの処理
	/// </summary>
	public bool IsRecoredCheckExit()
	{
		// Calling this also advances the popup, so it must keep being called while a confirmation
		// is pending. It returns true while the answer is awaited or while any popup is still
		// open.
		m_menuPopup.Update();
		if( m_recordStats == RecordStatus.CONFRIMATION )
		{
			//記録権の取得を問い合わせ中
			return true;
		}
		if( this.m_menuPopup.IsActive() )
		{
			//ポップアップ表示中
			return true;
		}
		return false;
	}

	/// <summary>
	/// 記録の使用の許可の取得.
	/// </summary>
    public void ConfirmationRecord(GameObject parentObject)
	{
		m_recordStats = RecordStatus.CONFRIMATION;
		// Status is set to CONFRIMATION before the popup exists, so IsRecoredCheckExit reports
		// busy at once.
		m_menuPopup.CreatePopup(parentObject, 5, false, null);

		var msg = SingletonMonoBehaviour<MessageData>.Instance;
		// Depends on CreatePopup having put a child named common_popup_2btn(Clone) under
		// parentObject. If it is missing, .gameObject throws.
		GameObject popup = parentObject.transform.Find( "common_popup_2btn(Clone)").gameObject;

		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();

		MenuUtil.LabelText( popup, "pos/title_txt", msg.Get( "menu", "lobi_record_title"), false);
		MenuUtil.LabelText( popup, "pos/txt",       msg.Get( "menu", "lobi_record_confrimation"), false);
		MenuUtil.LabelText( popup, "pos/btn_yes/ok_txt", msg.Get( "menu", "lobi_record_yes"), false);
		MenuUtil.LabelText( popup, "pos/btn_no/no_txt", msg.Get( "menu", "lobi_record_no"), false);

		var ok = popup.transform.Find( "pos/btn_yes").GetComponent<ButtonObject>();
		// Yes grants permission for this session only; it changes the status, not SaveData.
		ok.callBack = (dummy1,dummy2)=> { 
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
			m_recordStats = RecordStatus.RECORD_PERMIT;
			m_menuPopup.ClosePopup();
		};
		var no = popup.transform.Find( "pos/btn_no").GetComponent<ButtonObject>();
		no.callBack = (dummy1,dummy2)=> { 
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
			m_recordStats = RecordStatus.OFF;
			m_menuPopup.ClosePopup();
		};
	}

    /// <summary>
    /// 記録の開始.
    /// クリアや失敗はそれぞれPostMovieを使う
    /// </summary>
    public void RecordStart()
    {
		//記録できない時は即停止扱い
		if (!LobiRecBridge.IsSupported() || LobiRecBridge.IsCapturing()) 
		{
			m_recordStats = RecordStatus.OFF;
			return;
		}

		LobiRecBridge.SetGameSoundVolume( 0.2f);
		LobiRecBridge.SetPreventSpoiler( false);
		// Game sound is mixed at 0.2 volume, the spoiler guard is off, and the capture-per-frame
		// setting is 2.
		LobiRecBridge.SetCapturePerFrame ( 2 );
		LobiRecBridge.StartCapturing();

		m_recordStats = RecordStatus.RECORDING;
    }

    /// <summary>
    /// 記録の終了.
    /// クリアや失敗は
    /// 必ず Post する時は PostMovie を呼ぶこと.
    /// </summary>
    public void RecordStop()
    {
		// Status is cleared before the bridge check, so the wrapper reads as not recording even
		// when nothing was capturing.
		m_recordStats = RecordStatus.OFF;

		//記録できない時は無処理
		if (!LobiRecBridge.IsSupported() || !LobiRecBridge.IsCapturing())
		{
			return;
		} 

		LobiRecBridge.StopCapturing();
    }

    /// <summary>
    /// Post type.
    /// 勝利したとき、敗北したとき、途中終了時.
    /// </summary>
    public enum PostType
    {
        WIN,        // 勝利.
        LOSE,        // 敗北.
        /// <summary>
        /// EN_ROUTE has no case in PostMovie, so it posts with an empty comment and without the
        /// clear tag.
        /// </summary>
        EN_ROUTE,   // 途中終了.
    }

    /// <summary>
    /// 動画をPostする.
    /// </summary>
    /// <param name='type'>
    /// 状況.
    /// </param>
    public void PostMovie(PostType type)
    {
		if (!LobiRecBridge.IsSupported()) 
		{
			return;
		} 

		GlobalParamObject globalParam = SingletonMonoBehaviour<GlobalParamObject>.Instance;
		MessageData msg = SingletonMonoBehaviour<MessageData>.Instance;

		// Post時のコメントを作成
		string comment = string.Empty;
		switch (type)
		{
            case PostType.WIN:
			PlayScore.SCORE_INFO scoreInfo = SingletonMonoBehaviour<GameSystem>.Instance.playScore.ScoreInfo;
			if( 5000000 <= scoreInfo.score )
			{
				// Worked example: score 12,345,678 becomes 2 buckets of 5,000,000, which is
				// 10,000,000, under the 90,000,000 cap, and divided by 10,000 gives 1000. A score
				// of 100,000,000 is capped to 90,000,000, giving 9000.
				long score_pt = Math.Min((long)scoreInfo.score / CHECK_POINT * CHECK_POINT, (long)CHECK_POINT * MAX_POINT_LEVEL) / BASE_POINT;
				comment = string.Format(msg.Get("menu", "lobi_post_msg_score_pt"), score_pt);
			}
			else if( !globalParam.GameContinueEnable )
			{
                // 1回でもコンティニューしている場合の勝利コメント.
				comment = msg.Get("menu", "lobi_post_msg_no_continue");
			}
			else
			{
                // 通常の勝利コメント.
				comment = msg.Get("menu", "lobi_post_msg_clear");
			}
			break;
            
            case PostType.LOSE:
			// 敗北時のコメント.
			comment = msg.Get("menu", "lobi_post_msg_lose");
			break;
		}
		
		MapData.StageInfo stageInfo = globalParam.stageInfo.info;
		
		// Dictionary.Add throws on a repeated key. Every key added below is distinct, so each tag
		// appears at most once.
		var tags = new Dictionary<string, string>();
		
		//クリアタグ
		if (type == LobiWrapper.PostType.WIN)
		{
			tags.Add( LobiWrapper.JsonKind.lobi_post_tag_clear.GetAlias(), msg.Get("menu", LobiWrapper.JsonKind.lobi_post_tag_clear.ToString()));
		}
		//コンティニュー
		if( !globalParam.GameContinueEnable )
		{
			tags.Add("no_continue", msg.Get("menu", "lobi_post_tag_no_continue"));
		}

		//ステージ情報
		switch((StageType)globalParam.SpecialStageType)
		{
		case StageType.Normal:
			tags.Add("stage_01", "STAGE" + stageInfo.id);
			tags.Add("stage_02", stageInfo.chapter_title + " " + stageInfo.stage_name);
			break;
		case StageType.Ranking:
			tags.Add("stage_ranking", stageInfo.stage_name);
			tags.Add( LobiWrapper.JsonKind.lobi_post_tag_masters.GetAlias(), msg.Get("menu", LobiWrapper.JsonKind.lobi_post_tag_masters.ToString()));
			break;
		default:
			tags.Add("stage_sp", stageInfo.stage_name);
			break;
		}
		
		//女神チャレンジタグ
		if(SaveData.Data.areaList.Any (area => area.Stage[area.Stage.Count-1].StageNo == stageInfo.id))
		{
			tags.Add("witch", msg.Get("menu", "lobi_post_tag_witch"));
		}

		//ハイスコアタグ
		if(5000000 <= SingletonMonoBehaviour<GameSystem>.Instance.playScore.ScoreInfo.score)
		{
			tags.Add("high_score", msg.Get("menu", "lobi_post_tag_high_score"));
		}
		
		//JSONタグ作成
		string jsonTags = MakeJsonTags(tags);
		

		//Movie_IDの送信
		switch((StageType)globalParam.SpecialStageType)
		{
		case StageType.Normal:
			{
			string title = "STAGE" + stageInfo.id + comment;
			LobiRecBridge.PresentLobiPost(title,
			                              MakeDescription(stageInfo.chapter_title, title), 
			                              SingletonMonoBehaviour<GameSystem>.Instance.playScore.ScoreInfo.score, 
			                              MovieType.NORMAL.GetAlias() + stageInfo.id.ToString(DIGITS),
			                              jsonTags);
			}
			break;
		case StageType.Ranking:
			{
			string title = stageInfo.stage_name + comment;

			LobiRecBridge.PresentLobiPost(title, 
			                              MakeDescription( msg.Get("menu", LobiWrapper.JsonKind.lobi_post_tag_masters.ToString()) + " " + stageInfo.chapter_title, title), 
			                              SingletonMonoBehaviour<GameSystem>.Instance.playScore.ScoreInfo.score, 
			                              MovieType.RANKING.GetAlias() + globalParam.EventStageID,
			                              jsonTags);
			}
			break;

		default:
			{
			string title = stageInfo.stage_name + comment;
			LobiRecBridge.PresentLobiPost(title, 
			                              MakeDescription(stageInfo.chapter_title, title), 
			                              0, 
			                              MovieType.EVENT.GetAlias() + globalParam.EventStageID,
			                              jsonTags);
			}
			break;
		}
    }
    
	private string MakeJsonTags(Dictionary<string, string> jsonTags)
	{
		string jsonWords = string.Empty;
		// An empty tag set yields an empty string, not {}. Two tags give {"a":"x","b":"y"},
		// because the trailing comma is trimmed before the braces are added.
		if (0 < jsonTags.Count)
		{
			foreach (var kvp in jsonTags)
			{
				jsonWords += ("\"" + kvp.Key + "\"" + ":" + "\"" + kvp.Value + "\"" + ",");
			}
			jsonWords = "{" + jsonWords.TrimEnd(new char[]{','}) + "}";
		}
		return jsonWords;
    }
	
	private string MakeDescription(string chapter, string title)
	{
		// For example, chapter Ch1 and title STAGE3 give 【Ch1】 STAGE3.
		return "【"+chapter+"】" + " " + title;
    }

    /// <summary>
    /// LOBIの記録動画を見る.
    /// </summary>
    /// <param name="isTargetAllMovies">全記録動画を見る場合はtrue.</param>
    public void SeeThePlayVideos(bool isTargetAllMovies)
	{
		if (!CanMoviePlayed())
		{
			return;
		} 
		
		if (isTargetAllMovies)
		{
			// All-movies mode opens the viewer with no filter. The other branch limits it to this
			// stage's movie id and the clear tag.
			LobiRecBridge.PresentLobiPlay();
		}
		else
		{
			var parameters = new Dictionary<string, string>();
			parameters.Add( LobiWrapper.JsonKind.lobi_post_tag_clear.GetAlias(), SingletonMonoBehaviour<MessageData>.Instance.Get("menu", LobiWrapper.JsonKind.lobi_post_tag_clear.ToString()));
			string jsonTags = MakeJsonTags( parameters);

			GlobalParamObject globalParam = SingletonMonoBehaviour<GlobalParamObject>.Instance;

			string movieID = null;
			switch((StageType)globalParam.SpecialStageType)
			{
			case StageType.Normal:
				movieID = MovieType.NORMAL.GetAlias() + globalParam.stageInfo.info.id.ToString(DIGITS);
				break;
			case StageType.Ranking:
				movieID = MovieType.RANKING.GetAlias() + globalParam.EventStageID;
				break;

			default:
				movieID = MovieType.EVENT.GetAlias() + globalParam.EventStageID;
				break;
			}
			
			LobiRecBridge.PresentLobiPlay(string.Empty, movieID, false, jsonTags);
		}
    }
    
    /// <summary>
    /// LOBI記録が使用可能かどうかを返す.
    /// </summary>
    public bool CanUseRecord() 
    {
		bool canUse = false;
        return canUse && CAN_USE_LOBI;
    }

    /// <summary>
    /// 動画が再生できるかどうか.
    /// </summary>
      public bool CanMoviePlayed()
    {
        return CAN_USE_LOBI;
    }

    /// <summary>
    /// 記録ボタンを表示するかどうか.
    /// </summary>
    public bool IsRecordButtonDraw()
    {
        // LOBI記録機能が動作できるか.
        if (!CanUseRecord())
			return false;

        // LOBIボタンがオンかどうか.
		if (!SaveData.Data.canLobiRecord)
			return false;

        // チュートリアルはスキップされているか.
		if (!SaveData.Data.bTutorialEnd)
            return false;

        // IP配信しているかどうか.
        if (SingletonMonoBehaviour<GlobalParamObject>.Instance.EventStageIPFlag)
            return false;

        return true;
    }

    /// <summary>
    ///動画を見るボタンを表示するかどうか.
    /// </summary>
    public bool IsSeeThePlayButtonDraw()
    {
        // 動画が再生できるか.
        if (!CanMoviePlayed())
            return false;

        // チュートリアルはスキップされているか.
		if (!SaveData.Data.bTutorialEnd)
            return false;

        // IP配信しているかどうか.
        if (SingletonMonoBehaviour<GlobalParamObject>.Instance.EventStageIPFlag)
            return false;

        return true;
    }

	//録画ボタンの画像ファイル名を返す
	public string GetRecordFileName(RecordType type)
	{
		string texName;
		switch ( type)
		{
		case RecordType.GO:
			texName = "rec_go";
			break;
		case RecordType.OFF:
			texName = "rec_off";
			break;
		case RecordType.WAIT:
			texName = "rec_wait";
			break;
		case RecordType.TEXT:
			texName = "rec_txt";
			break;
		default:
			// Reached only for RecordType values outside the four named members.
			return string.Empty;
		}
		return texName;
	}

    /// <summary>
    /// ターン開始時の点滅アニメーションを作る.
    /// </summary>
    public void CreateTurmButtonAnimation(GameObject lobiObj)
    {
		var alpha = lobiObj.GetComponent<TweenAlpha>();
		if (alpha == null)
		{
			// The first call adds a one-second looping fade from 0 to 1 and back to 0. Later calls
			// reuse that component as it is and only re-enable and rewind it.
			alpha = lobiObj.AddComponent<TweenAlpha>();
			alpha.duration = 1.0f;
            alpha.from = 0;
            alpha.to = 1.0f;
			alpha.style = UITweener.Style.Loop;
	        Keyframe[] keys = new Keyframe[]{
	            new  Keyframe(0.00f, 0.0f),
	            new  Keyframe(0.50f, 1.0f), 
	            new  Keyframe(1.00f, 0.0f),
	        };
	        alpha.animationCurve = new AnimationCurve(keys);
		}
		else
		{
			alpha.enabled = true;
			alpha.ResetToBeginning();	//発火し直して先頭に戻す
		}
    }

    /// <summary>
    /// ターン開始時の赤色状態に戻す.
    /// </summary>
    public void DestroyTurmButtonAnimation(GameObject lobiObj)
    {
		var alpha = lobiObj.GetComponent<TweenAlpha>();
		if (alpha == null)
		{
			return;	//元から破棄されていればここへ
		}

		// The component is disabled, not removed, so the next CreateTurmButtonAnimation call takes
		// its re-enable branch.
		alpha.ResetToBeginning();	//アニメーション先頭に
		alpha.enabled = false; 
    }




	// diverIDからIP用のフィルターをかける.


	//指定要素に対してフィルター適用のオン/オフを行う
	public void SetIPFiltering(Transform image, int diverID, bool isFiltering=true)
	{
		//女神画像の取得
		UITexture tex = image.GetComponent<UITexture>();
		// The image must carry both UITexture and UIWidget, or the assignments below throw.
		UIWidget widget = image.GetComponent<UIWidget>();
		//共通
		if (!isFiltering || IsNotIPDiver(diverID))
		{
			// Default colour and shader are restored whenever filtering is turned off or the diver
			// is not an IP diver, so calling again with false undoes the grey tint.
			widget.color = m_defaultColor;
			tex.shader = m_defaultShader;

		}
		else
		{
			//白黒へ
			tex.shader = m_packShader;
			widget.color = m_color;
		}

		// The panel is refreshed only when the texture belongs to one.
		if (tex.panel)
		{
			//背景色を変えたときの描画更新を確実にする
			tex.panel.Refresh();
		}
	}

	/// <summary>
	/// IP専用DiverIDではない場合はtrue.
	/// </summary>
	public bool IsNotIPDiver( int diverId)
	{
		// Returns false only when recording is usable, the tutorial has ended, no IP event stage
		// is set, recording is enabled in save data, permission exists, and the diver has ip_flag
		// 1. For example, a diver with ip_flag 1 while RECORDING returns false and gets greyed.
		if( !CanUseRecord())
		{
			//LOBI端末じゃない場合はすべて有効
			return true;
		}
		if( !SaveData.Data.bTutorialEnd ||
		    SingletonMonoBehaviour<GlobalParamObject>.Instance.EventStageIPFlag)
	    {
			// IP配信しているかどうか.
			return true;
		}
		
		if( !SaveData.Data.canLobiRecord )
		{
			//記録設定がオフ
			return true;
		}
		
		// Permission counts if it was saved or granted in this session, or if recording is already
		// running.
		if( SaveData.Data.isLobiRecordPermit ||
		    m_recordStats == RecordStatus.RECORD_PERMIT ||
		    m_recordStats == RecordStatus.RECORDING )
		{
			var diverSetsData = SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets;
			// A diver id missing from DiverSets counts as non-IP, so its image is left untinted.
			bool isPermitIP = diverSetsData.ContainsKey( diverId) &&
				diverSetsData[ diverId].ip_flag == 1;
			return !isPermitIP;
		}
		return true;
	}

	
	//ゲームのから設定されるLOBIの録画状態
	private enum RecordStatus
	{
		OFF,
		CONFRIMATION,
		RECORD_PERMIT,
		RECORDING,
	};



    /// <summary>
    /// ToString of each member is used as the message key, and its alias as the tag key.
    /// </summary>
    private enum JsonKind
    {
		[AliasAttribute("clear")]
		lobi_post_tag_clear,
		[AliasAttribute("masters" )]
		lobi_post_tag_masters,
	};

	private enum MovieType
	{
		[AliasAttribute("normal_")]
		NORMAL,
		[AliasAttribute("event_")]
		EVENT,
		[AliasAttribute("ranking_")]
		RANKING,
	};

	/// <summary>
	/// Chooses the record button texture name in GetRecordFileName.
	/// </summary>
	public enum RecordType
	{
		GO,
		OFF,
		WAIT,
		TEXT,
	};
}
