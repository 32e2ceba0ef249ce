/*
 * Builds the ranking recollection menu in Start. An opening row replays the "ranking" event. Grade
 * rows 1 to 18 follow, each placed lower than the one before. A grade row replays its
 * "ranking_grade_up" event only if its grade is at or below the highest grade reached. That value
 * is the larger of the all-season profile grade and the grade after the current season's change.
 * Higher grades are dimmed, framed, titled as unknown and only play the error sound. The back
 * button returns to the special ranking root.
 */
using UnityEngine;

namespace MenuSpecialRanking
{
//--------------------------------------------------------------------------------
// ランキング報酬システム
//--------------------------------------------------------------------------------
public class RankingRecollection : MenuSpecialRankingBase
{
	//=============================================================================
	// プロパティ
	//=============================================================================
	public const int GRADE_START_NO = 1;
	/// <summary>
	/// The grade loop stops before this value, so the rows cover grades 1 to 18.
	/// </summary>
	public const int GRADE_END_NUM = 19;

	[SerializeField]
	private GameObject m_scrollObject = null;
	[SerializeField]
	private UIScrollView m_scrollView = null;
	[SerializeField]
	private UIWidget m_buttonWidget = null;

	private GameObject m_openingButton	= null;
	private GameObject m_sroryButton	= null;

	//=============================================================================
	// メソッド
	//=============================================================================

	//-------------------------------------------------------------------------------
	/*!
	 * \brief	開始
	*/
	void Start()
	{
		m_openingButton = Resources.Load("menu/menu_special_ranking/list_recollection_opening") as GameObject;
		m_sroryButton = Resources.Load("menu/menu_special_ranking/list_recollection_story") as GameObject;

		// バックボタンの設定はこちら
		buttonBack.callBack = delegate(int _dummy1 ,int _dummy2)
		{
			// Back returns to the special ranking root screen and plays the cancel sound.
			ChangeScreen( SUB_MENU.MENU_SPECIAL_RANKING_ROOT, null, false );
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysNG();
			buttonBack.enableBack();
		};

		// 導入のオブジェクト追加
		GameObject obj = NGUITools.AddChild(m_scrollObject, m_openingButton); 
		obj.transform.localPosition = new Vector3(0f, 0f, 0f);
		RankingRecollectionParts parts = obj.GetComponent<RankingRecollectionParts>();
		if(parts.m_button != null){ 
			parts.m_button.callBack = delegate(int _dummy1 ,int _dummy2)
			{
				// The recollection flag is set before each event starts; every replay callback
				// here does the same.
				SingletonMonoBehaviour<GlobalParamObject>.Instance.isEventRecollectionFlag = true;
				SingletonMonoBehaviour<EventManager>.Instance.Start("ranking", 1, 0, 0, true);
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
			};
		}

		MessageData messageData = SingletonMonoBehaviour<MessageData>.Instance;
		// 現在のグレードが解放されているかを確認する
		SCAPI_GameResult._CURRENT_SEASON_GRADE_CHANGE_DATA gradeChangeData = SCAPI_GameResult.Data.CURRENT_SEASON_GRADE_CHANGE_DATA;
		// Without current-season grade change data the lifted grade counts as 0, so only the
		// profile's highest grade applies.
		int liftedGrade	= ( null != gradeChangeData ) ? gradeChangeData.gradeLevelAfter : 0;
		// グレード報酬を受領した最大のグレードを取得する
		int clearedMax	= Mathf.Max( SCAPI_UserProfile.GetHighestGradeLevelAllOfSeason(), liftedGrade );

		for(int i = 1; i < GRADE_END_NUM; i++)
		{
			// グレードボタン追加
			obj = NGUITools.AddChild(m_scrollObject, m_sroryButton); 
			// The y position is i * (-height - 20) - 10; for example, a button height of 100 gives
			// -130 for grade 1 and -250 for grade 2, with an x offset of 50.
			obj.transform.localPosition = new Vector3(50f, i * (-m_buttonWidget.localSize.y - 20f) - 10, 0f);
			parts = obj.GetComponent<RankingRecollectionParts>();

			// Grades map to two-digit sprite names, for example grade 3 uses "grade_03".
			parts.m_symbol.spriteName = string.Format("grade_{0:D2}", i);
			// isKnown starts as true, so a row without a button still shows its real title.
			bool isKnown	= true;

			if(parts.m_button != null){ 
				if(i <= clearedMax){
					// Copying i into a local gives each callback its own grade; capturing the loop
					// variable would make every button use the value i has after the loop.
					int level = i;
					parts.m_button.callBack = delegate(int _dummy1 ,int _dummy2)
					{
						SingletonMonoBehaviour<GlobalParamObject>.Instance.isEventRecollectionFlag = true;
						SingletonMonoBehaviour<EventManager>.Instance.Start("ranking_grade_up", level, 0, 0, true);
						SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
					};
					isKnown	= true;
				} else {
					parts.m_button.callBack = delegate(int _dummy1 ,int _dummy2)
					{
						// 未解放なら警告音
						SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysNG();
					};
					int j;
					for( j = 0; j < parts.m_sprites.Length; j++ ){
						// The third sprite gets its own dark colour and the other sprites are
						// greyed at 0.3.
						parts.m_sprites[ j ].color	= ( 2 == j ) ? new Color( 0.09019608f, 0.06666667f, 0.1764706f ) :  new Color( 0.3f, 0.3f, 0.3f );
					}
					parts.m_frame.SetActive( true );
					isKnown	= false;
				}
			}

			if(parts.m_title != null){ 
				if( isKnown ){
					parts.m_title.text = messageData.Get("menu", string.Format("ranking_recollection_title_{0}", i));
				} else {
					parts.m_title.text = messageData.Get("menu", "ranking_recollection_title_unknown");
				}
			}

			if(parts.m_description != null){ 
				// The description is shown for locked grades as well; only the title is hidden.
				parts.m_description.text = messageData.Get("menu", string.Format("ranking_recollection_description_{0}", i));
			}
		}

		// Background aspect and scroll position are set once, after every row exists.
		SetBackgroundAspect();
		m_scrollView.ResetPosition();
	}
}
}
