/*
 * Shows a popup that lists ranking conditions. Callers add one row per condition with
 * AddCondition, and each row is a copy of the hidden template m_Parts placed under the table.
 * Start then moves the tail marker after the rows and sizes the window to fit them, or shows the
 * body text when there are no rows. It resets the scroll view a few frames later and starts the
 * "switch" open state. Because Start does the sizing, GetCount there only counts rows added before
 * Start runs. OnClick_Close turns the switch back off and destroys the window.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

namespace MenuSpecialRanking
{
	//--------------------------------------------------------------------------------
	// ランキング報酬を示す汎用画面
	//--------------------------------------------------------------------------------
	public class RankingDetailCondition : MonoBehaviour
	{
		//=============================================================================
		// プロパティ
		//=============================================================================
		const int WINDOW_ADJUST_SIZE = 176;									// ウィンドウサイズの余裕

		[SerializeField]
		private UILabel					m_LabelTitle			= null;		// ラベル
		[SerializeField]
		private UILabel					m_LabelBody				= null;		// ラベル
		[SerializeField]
		private UITable					m_TableConditions		= null;		// テーブル
		[SerializeField]
		private UIScrollView			m_ScrollViewConditions	= null;		// スクロールビュー
		[SerializeField]
		private RankingDetailConditionParts	m_Parts				= null;		// パーツ
		[SerializeField]
		private UIWidget				m_WidgetListHead		= null;		// リスト先頭のWidget
		[SerializeField]
		private UIWidget				m_WidgetListTail		= null;		// リスト末尾のWidget
		[SerializeField]
		private UIWidget				m_WidgetWindow			= null;		// このウィンドウののサイズ
		[SerializeField]
		private UIPanel					m_BasePanel				= null;		// 基準パネル
		[SerializeField]
		private ButtonObject			m_ButtonObject			= null;		// バックボタン
		[SerializeField]
		private UIButton				m_Button				= null;		// バックボタン

		//=============================================================================
		// メソッド
		//=============================================================================
		
		//-------------------------------------------------------------------------------
		/*!
		* \brief	開始
		*/
		void Start()
		{
			// Both the back button and the on-screen close button run the delegates in
			// m_Button.onClick, so the two behave the same; the two int arguments are ignored.
			m_ButtonObject.callBack = delegate(int _dummy0, int _dummy1){
				EventDelegate.Execute( m_Button.onClick );
			};
			// バックボタンのレイヤー
			m_ButtonObject.gameObject.layer = 19;
			// The template row is hidden so it never appears in the list itself; AddCondition
			// activates each copy explicitly.
			m_ButtonObject.enableBack();
			
			// 仕込みのアレを非表示
			m_Parts.gameObject.SetActive( false );

			// リスト末尾を調節する
			m_WidgetListTail.gameObject.transform.parent = null;
			// Detaching and reattaching the tail widget makes it the last child of the table, so
			// Reposition places it after every added row and its y marks where the list ends.
			m_WidgetListTail.gameObject.transform.parent = m_TableConditions.gameObject.transform;
			// The table is laid out first, because the head and tail positions read below are only
			// valid after Reposition.
			m_TableConditions.Reposition();

			// 要素の有無により表示を切り替え
			if( 0 < GetCount() ){
				// Window content height is the head-to-tail distance; for example, a head at y 0
				// and a tail at y -300 give 300, so the window becomes 476 with the 176 margin.
				int size						= ( int )Mathf.Abs( m_WidgetListTail.gameObject.transform.localPosition.y - m_WidgetListHead.gameObject.transform.localPosition.y );
				// The window only shrinks to fit when the result is below the root's manual
				// height; otherwise it keeps its authored height and the scroll view handles the
				// overflow.
				if( size + WINDOW_ADJUST_SIZE < m_BasePanel.root.manualHeight ){
					m_WidgetWindow.height			= size + WINDOW_ADJUST_SIZE;
				}
				m_LabelBody.gameObject.SetActive( false );
			} else {
				// With no rows the window uses a fixed height of 376 and shows the body label
				// instead of the list.
				m_WidgetWindow.height				= 376;
				m_LabelBody.gameObject.SetActive( true );
			}

			// スクロールビュー初期化
			StartCoroutine( Coroutine_ResetScrollView() );

			// Sets the "switch" flag to true to open the window; OnClick_Close sets it back to
			// false.
			MenuUtil.SetBool( gameObject, null, "switch", true );
		}
		
		//-------------------------------------------------------------------------------
		/*!
		* \brief	スクロールビュー初期化コルーチン
		* \return	null
		*/
		IEnumerator Coroutine_ResetScrollView()
		{
			// Three frames pass before the reset, so ResetPosition runs after the repositioned
			// table and resized window have gone through several updates.
			yield return null;
			yield return null;
			yield return null;
			
			m_ScrollViewConditions.ResetPosition();
		}

		//-------------------------------------------------------------------------------
		/*!
		* \brief	更新
		*/
		void Update () 
		{
		}

		//-------------------------------------------------------------------------------
		/*!
		* \brief	タイトルを設定する
		* \param[in]	Text		タイトルテキスト
		*/
		public void SetTitle( string Text )
		{
			// The title and body labels may be left unassigned, in which case the text is silently
			// dropped.
			if( null != m_LabelTitle ){
				m_LabelTitle.text									= Text;
			}
		}

		//-------------------------------------------------------------------------------
		/*!
		* \brief	さらのテキストを設定する
		* \param[in]	Text		さらのテキスト
		*/
		public void SetBody( string Text )
		{
			if( null != m_LabelBody ){
				m_LabelBody.text									= Text;
			}
		}

		//-------------------------------------------------------------------------------
		/*!
		* \brief	条件を追加する
		* \param[in]		Title			タイトルテキスト
		* \param[in]		Body			ボディテキスト
		* \param[in]		DiverList			ダイバーのリスト
		* \param[in]		ElementList			属性のリスト
		* \param[in]		Element			属性テキスト
		*/
		public void AddCondition( string Title="", string Body="", List<int> DiverList=null, List<int> ElementList=null, string Element="" )
		{
			// Clones the template row as a child of the condition table. The copy is activated
			// below whether or not Start has already hidden the template.
			GameObject Add						= MenuUtil.AddChild(m_TableConditions.gameObject, m_Parts.gameObject, false);
			RankingDetailConditionParts Parts	= Add.GetComponent< RankingDetailConditionParts >();
			Parts.SetText( Title, Body, Element );
			Parts.gameObject.SetActive( true );
			
			// Diver and element lists are optional; each id adds one icon to the row, in list
			// order.
			if(null != DiverList)
			{
				foreach( int id in DiverList )
					Parts.SetDiver( id );
			}
			
			if(null != ElementList)
			{
				foreach( int id in ElementList )
					Parts.SetElement( ( ELEMENT )id );
			}
		}
		
		//-------------------------------------------------------------------------------
		/*!
		* \brief	内容数を得る
		* \return	内容数
		*/
		public int GetCount()
		{
			// The two non-row children of the table, the head and tail widgets, are subtracted
			// from its child count. For example, 5 children give 3 rows, and the result never
			// drops below 0.
			return Mathf.Max( 0, m_TableConditions.GetChildList().Count - 2 );
		}

		//-------------------------------------------------------------------------------
		/*!
		* \brief	閉じる
		*/
		public void OnClick_Close()
		{
			// The back callback is replaced with a no-op, so pressing back again while the window
			// closes does not run the close again.
			m_ButtonObject.callBack = delegate(int _dummy0, int _dummy1){ };

			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();

			MenuUtil.SetBool( gameObject, null, "switch", false );
			// The window stays alive during the switch-off and is handed to MenuUtil.DestroyObject
			// with 10 as the second argument.
			MenuUtil.DestroyObject( gameObject, 10 );
		}
	}
}
