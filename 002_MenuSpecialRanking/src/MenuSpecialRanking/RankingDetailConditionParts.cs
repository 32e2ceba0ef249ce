/*
 * Fills one condition row: three text labels plus two icon strips. The diver strip holds clickable
 * face icons that open that diver's profile. The element strip holds scaled element icons and is
 * hidden until the first one is added. Each icon is loaded from Resources as it is added, and its
 * table is repositioned after every addition.
 */
using UnityEngine;

namespace MenuSpecialRanking
{
	//--------------------------------------------------------------------------------
	// ランキング報酬を示す汎用画面用パーツ
	//--------------------------------------------------------------------------------
	public class RankingDetailConditionParts : MonoBehaviour
	{
		//=============================================================================
		// プロパティ
		//=============================================================================
		[SerializeField]
		private UILabel		m_LabelTitle		= null;				// ラベル
		[SerializeField]
		private UILabel		m_LabelCondition	= null;				// ラベル
		[SerializeField]
		private UITable		m_TableDiverIcons	= null;				// ダイバーアイコン並び
		[SerializeField]
		private UITable		m_TableElementIcons	= null;				// 属性アイコン並び
		[SerializeField]
		private UILabel		m_LabelElement		= null;				// ラベル

		//=============================================================================
		// メソッド
		//=============================================================================
		//-------------------------------------------------------------------------------
		/*!
		* \brief	テキストを設定する
		* \param[in]		Title		タイトルテキスト
		* \param[in]		Body		メインのテキスト
		* \param[in]		Element		属性情報テキスト
		*/
		public void SetText( string Title, string Body, string Element="" )
		{
			// Every label is assigned without a null check, so all three must be set on the
			// prefab; Element defaults to an empty string.
			m_LabelTitle.text											= Title;
			m_LabelCondition.text										= Body;
			m_LabelElement.text											= Element;
		}
		
		//-------------------------------------------------------------------------------
		/*!
		* \brief	ダイバーを設定する
		* \param[in]		DiverId		ダイバーID
		*/
		public void SetDiver( int DiverId )
		{
			// DiverId is used directly as the key into DiverSets, so it must be a valid entry
			// there.
			DiversData.DiverData Diver									= SingletonMonoBehaviour< RootController >.Instance.diverData.DiverSets[ DiverId ];
			// The face-icon prefab is loaded from Resources on every call and added under the
			// diver icon table.
			GameObject At												= NGUITools.AddChild( m_TableDiverIcons.gameObject, Resources.Load( "menu/menu_common/faceicon_for_list_simple" ) as GameObject );
			if( null != At ){
				FaceIconSimpleObject clsIcon							= At.GetComponent< FaceIconSimpleObject >();
				// The icon takes its image, main and sub attribute, and rarity from the looked-up
				// diver data.
				clsIcon.SetFaceIcon( Diver.image_id );
				clsIcon.SetAttribute( ( ELEMENT )Diver.attribution );
				clsIcon.SetSubAttribute( ( ELEMENT )Diver.attribution_sub );
				clsIcon.SetRarity( Diver.rarity );
				
				// Each icon's click delegate captures its own DiverId, so tapping an icon opens
				// the profile of that diver.
				EventDelegate.Add( At.GetComponent< UIButton >().onClick, new EventDelegate( delegate(){ OnClick_Icon( DiverId ); } ) );
				// A UIDragScrollView lets a drag that starts on an icon still scroll the enclosing
				// scroll view.
				At.AddComponent< UIDragScrollView >();
			}
			m_TableDiverIcons.Reposition();
		}

		//-------------------------------------------------------------------------------
		/*!
		* \brief	ダイバーアイコンをクリックした
		* \param[in]		DiverId		ダイバーID
		*/
		public void OnClick_Icon( int DiverId )
		{
			// Opens the profile screen for the diver id; the other three arguments are passed as
			// fixed values.
			Menu.MenuSubRoot.OpenProfileDiverID( DiverId, false, null, true );
		}

		//-------------------------------------------------------------------------------
		/*!
		* \brief	属性を追加する
		* \param[in]		elementID		属性
		*/
		public void SetElement( ELEMENT elementID )
		{
			// The element table is only switched on when an element is actually added, so rows
			// without elements keep it hidden.
			m_TableElementIcons.gameObject.SetActive(true);
			GameObject At = NGUITools.AddChild(m_TableElementIcons.gameObject, Resources.Load("ElementObject") as GameObject);
			if( null != At )
			{
				ElementObject element = At.GetComponent< ElementObject >();
				element.ElementIDSmall = elementID;
				// Element icons are shrunk to 70% of the prefab size.
				At.transform.localScale = new Vector3( 0.7f, 0.7f, 0.7f );
				At.AddComponent< UIDragScrollView >();
			}
			// Repositions after each icon, so the strip stays laid out however many elements are
			// added.
			m_TableElementIcons.Reposition();
		}
	}
}
