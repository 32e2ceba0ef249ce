/*
 * Drives the goddess advent overlay: Setup loads the goddess illustration asynchronously and shows
 * or hides the attribute-rate block, while the Set methods fill the message, turn count and rate
 * digits. The Animator is fetched in Start, so StartInAnimation, StartOutAnimation and
 * StartRateAnimation need Start to have run first; the in and out calls toggle the same goddes_adv
 * flag. Attribute codes map to elements and then to icon sprite names through two private
 * switches.
 */
using UnityEngine;
using Gallerex.Sdk.Util;
using ConstParameter;

public class goddes_advent : MonoBehaviour
{
	private const int GODDES_RATE_POSITION_X = 212;

	[SerializeField] private UITexture imageUITexture;		// 顕現挿絵
	[SerializeField] private UILabel messageUILabel;		// 顕現口上
	[SerializeField] private UILabel turnCountUILabel;		// 現在ターン数

	[SerializeField] private GameObject attributionRateGameObject;	// 女神の属性威力上昇率
	[SerializeField] private Transform upperDigit;			// 3桁の数値の一の位、2桁の数値の十の位
	[SerializeField] private Transform lowerDigit;			// 3桁の数値の十の位、2桁の数値の一の位
	[SerializeField] private Transform dot;					// ％の位置
	[SerializeField] private UISprite elementIconUISprite;	// 属性アイコン

	private Animator animator;	// 顕現演出アニメーター

	// Use this for initialization
	void Start ()
	{
		animator = GetComponent<Animator>();
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}

	public void Setup( GoddessesData.GoddessData goddessData )
	{
		// The image ID is zero-padded to four digits, e.g. 12 gives chL_0012; the texture is
		// assigned only when the load callback runs.
		string loadTexturePath = string.Format( "chL_{0:D4}", goddessData.image_id );
		UnitySingleton<GameResourceManager>.Instance.LoadTexture( loadTexturePath, delegate()
		{
			imageUITexture.mainTexture = UnitySingleton<GameResourceManager>.Instance.Texture( loadTexturePath );
		});

		// A goddess with id 0 gets no rate block, so no element icon is set for it.
		if( goddessData.id == 0 ) attributionRateGameObject.SetActive( false );
		else
		{
			attributionRateGameObject.SetActive( true );
			elementIconUISprite.spriteName = GetGoddessElementSpriteName( goddessData.attribution );
		}
	}

	/// <summary> 女神の属性を取得 </summary>
	private ELEMENT GetGoddessElementFromAttribution( int attribution )
	{
		switch( attribution )
		{
		case 1:		return ELEMENT.WHITE;
		case 2:		return ELEMENT.RED;
		case 3:		return ELEMENT.BLUE;
		case 4:		return ELEMENT.GREEN;
		case 5:		return ELEMENT.PURPLE;
		case 99:	return ELEMENT.MULTI;
		default:
			break;
		}
		// Unlisted codes fall back to RED, e.g. attribution 7 yields the red icon.
		return ELEMENT.RED;
	}

	/// <summary> 女神の属性に合致するスプライト名を取得 </summary>
	private string GetGoddessElementSpriteName( int attribution )
	{
		switch( GetGoddessElementFromAttribution( attribution ) )
		{
		case ELEMENT.WHITE:		return "atb_icon_48_w";
		case ELEMENT.RED:		return "atb_icon_48_r";
		case ELEMENT.BLUE:		return "atb_icon_48_b";
		case ELEMENT.GREEN:		return "atb_icon_48_g";
		case ELEMENT.PURPLE:	return "atb_icon_48_p";
		}
		// MULTI, from attribution 99, has no case above, so it ends here with an empty sprite
		// name.
		return string.Empty;
	}

	/// <summary>
	/// 女神のメッセージ設定
	/// </summary>
	public void SetGoddessMessage( string message )
	{
		messageUILabel.text = message;
	}

	/// <summary>
	/// ターン数
	/// </summary>
	public void SetTurnCount( int turnCount )
	{
		turnCountUILabel.text = turnCount.ToString();
	}

	/// <summary>
	/// 顕現演出をスタート
	/// </summary>
	public void StartInAnimation()
	{
		animator.SetBool( "goddes_adv", true );
	}

	/// <summary>
	/// 顕現演出をストップ
	/// </summary>
	public void StartOutAnimation()
	{
		animator.SetBool( "goddes_adv", false );
	}

	/// <summary> 属性威力上昇率設定 </summary>
	public void SetElementRate( int upper, int lower )
	{
		// A zero lower value hides the dot and lower digit and shifts the upper digit 30 units
		// right to x 242, e.g. (3, 0) shows only the upper digit; otherwise the upper digit sits
		// at x 212.
		if( lower == 0 )
		{
			upperDigit.localPosition = new Vector3( GODDES_RATE_POSITION_X + 30, upperDigit.localPosition.y, upperDigit.localPosition.z );
			dot.gameObject.SetActive( false );
			lowerDigit.gameObject.SetActive( false );
		}
		else
		{
			upperDigit.localPosition = new Vector3( GODDES_RATE_POSITION_X, upperDigit.localPosition.y, upperDigit.localPosition.z );
			dot.gameObject.SetActive( true );
			lowerDigit.gameObject.SetActive( true );
		}

		UISprite upperSprite = upperDigit.GetComponent<UISprite>();
		upperSprite.spriteName = GetElementRateUpperSpriteName( upper );

		UISprite lowerSprite = lowerDigit.GetComponent<UISprite>();
		lowerSprite.spriteName = GetElementRateLowerSpriteName( lower );
	}

	/// <summary> スプライト名を取得 / 上の数値 </summary>
	private string GetElementRateUpperSpriteName( int number )
	{
		// Plain concatenation after a fixed 0, e.g. 5 gives 18_count_m05, while values of 10 or
		// more give names such as 18_count_m012.
		return "18_count_m0" + number;
	}

	/// <summary> スプライト名を取得 / 下の数値 </summary>
	private string GetElementRateLowerSpriteName( int number )
	{
		return "18_count_n0" + number;
	}

	/// <summary> 属性威力上昇率表示アニメーションをスタート </summary>
	public void StartRateAnimation()
	{
		animator.Play( "goddes_adv_up" );
	}
}
