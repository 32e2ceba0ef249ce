/*
 * Static helpers and one per-instance update routine for NGUI-based menus. Helpers such as
 * LabelNumber, Gauge, WidgetColor and DestroyObject do not animate anything themselves: they add
 * entries to the lists of the shared MenuSystem.Instance.menuUtil object, and each call to that
 * object's Update advances or expires those entries by one step. Update also drives static blink
 * alpha values and a UV scroll rectangle that other code can read. Most other helpers find a child
 * by name with transform.Find, falling back to the object itself when tag is null, and set text,
 * textures, sprites, sizes, layers or Animator parameters on it. Party and diver helpers combine
 * SaveData with the master table RootController.Instance.diverData.DiverSets to check costs,
 * categories and evolve flags.
 */
using UnityEngine;
using System.Collections.Generic;
using MiniJSON;

/// <summary>
/// メニューユーティリティ
/// </summary>
public class MenuUtil
{
	/// <summary>
	/// One queued tween. The type field selects which fields matter: 0 counts a label from
	/// srcNumber to dstNumber, 1 moves a gauge's fillAmount from srcRate to dstRate after delay
	/// calls, and 2 blends a widget colour from scol to dcol. The frame field counts the steps done
	/// so far, out of frameMax.
	/// </summary>
	public class countUp
	{
		public UISprite		gauge;
		public float		srcRate;
		public float		dstRate;
		public UILabel		label;
		public int			srcNumber;
		public int 			dstNumber;
		public int			frame; 
		public int 			delay;

		public UIWidget		widget;
		public Color		scol;
		public Color 		dcol;
		public int			type;
		/// <summary>
		/// Defaults to 1 so an entry built without setting it can never divide by zero. The public
		/// helpers replace a requested 0 with 30.
		/// </summary>
		public int 			frameMax	= 1;
	}
	/// <summary>
	/// Only the list on MenuSystem.Instance.menuUtil is filled by the static helpers, so only that
	/// instance's Update advances them.
	/// </summary>
	public List<countUp> CountUpList		= new List<countUp>();

	/// <summary>
	/// Pairs an object with the number of Update calls it has left before it is destroyed.
	/// </summary>
	public class deleteObject
	{
		public GameObject	obj;
		public int			count;
	}
	public List<deleteObject> DeleteObjectList	= new List<deleteObject>();

	/// <summary>
	/// 点滅ワーク
	/// </summary>
	private static int	blink_count		= 0;
	/// <summary>
	/// A blink cycle fades in over blink_change_time calls, holds for blink_disp_time calls, then
	/// fades out over blink_change_time calls. That is 25 + 50 + 25 = 100 calls, plus one more call
	/// to reset.
	/// </summary>
	private static int	blink_disp_time = 50;
	private static int	blink_change_time = 25;
	/// <summary>
	/// Alpha runs from 0 to 1 and back over each cycle. BlinkColor2 maps the same fraction into
	/// 0.1–1, so it never fully disappears during the fades.
	/// </summary>
	public static Color BlinkColor		= new Color( 1.0f,1.0f,1.0f,0.0f );
	public static Color BlinkColor2		= new Color( 1.0f,1.0f,1.0f,0.0f );
	/// <summary>
	/// Flipped once per full blink cycle, so it alternates between cycles.
	/// </summary>
	public static bool	BlinkMain		= true;
	/// <summary>
	/// Its x offset is advanced by UVScrollSpeed on every Update and wrapped into 0..1. Width and
	/// height stay at 1.
	/// </summary>
	public static Rect	UVScrollU		= new Rect( 0.0f, 0.0f, 1.0f, 1.0f );	
	private static float	UVScrollSpeed	= 0.02f;
	private static float	UVScroll		= 0.0f;

	/// <summary>
	/// ダイバー表示
	/// </summary>
	public static float	showCheckHalf	= 1.2f;

	/// <summary>
	/// アイコンの表示数(一列)
	/// </summary>
	public static int	diverIconDispRow = 5;

	// Animatorのhash値。
	private static Dictionary<string, int> animatorHashes = new Dictionary<string, int>();

	//------------------------------------------------------------------------------
	// ゲームの状態更新
	//------------------------------------------------------------------------------
	public void	Update()
	{
		// NGUIアニメーション
		for( int i = CountUpList.Count - 1; i >= 0; i-- )
		{
			// The loop walks backwards so that removing the current entry does not shift entries
			// that have not been visited yet.
			countUp	ud		= CountUpList[i];
			switch( ud.type )
			{
			case	0:	// ラベル
				// A finished label tween only nulls its label. Removal happens on the following
				// call, so each entry stays in the list for one extra Update.
				if( ud.label == null )
				{
					CountUpList.Remove( ud );
				}
				else
				{
					ud.frame ++;
					// Multiplying before dividing keeps integer precision. Example: src 0, dst
					// 100, frameMax 30 gives 3 at frame 1, 50 at frame 15 and exactly 100 at frame
					// 30. The product (dst - src) * frame must fit in an int.
					int	num	= ud.srcNumber + ( ud.dstNumber - ud.srcNumber ) * ud.frame / ud.frameMax;
					ud.label.text	= num.ToString ();
	
					if( ud.frame >= ud.frameMax )
					{
						ud.label	= null;
					}
				}
				break;
			case	1:	// ゲージ
				if( ud.gauge == null )
				{
					CountUpList.Remove( ud );
				}
				else
				{
					// During the delay, frame does not advance and fillAmount is left untouched.
					if( ud.delay > 0 )
					{
						ud.delay --;
					}
					else
					{
						ud.frame ++;
						// The arithmetic is in float. Example: src 0.2, dst 1.0, frameMax 4 gives
						// 0.4 at frame 1 and 1.0 at frame 4.
						ud.gauge.fillAmount	= ud.srcRate + ( ud.dstRate - ud.srcRate ) * ud.frame / ud.frameMax;
						
						if( ud.frame >= ud.frameMax )
						{
							ud.gauge	= null;
						}
					}
				}
				break;
			case	2:	// wwidget
				if( ud.widget == null )
				{
					CountUpList.Remove( ud );
				}
				else
				{
					ud.frame ++;
					// Color.Lerp clamps its factor to 0..1. The final step (frame == frameMax)
					// lands exactly on dcol.
					ud.widget.color	= Color.Lerp( ud.scol, ud.dcol, (float)ud.frame / (float)ud.frameMax );

					if( ud.frame >= ud.frameMax )
					{
						ud.widget	= null;
					}
				}
				break;
			}
		}

		// Traced with the defaults: calls 1–25 fade in with a = count/25, and calls 26–75 hold
		// full alpha. Calls 76–100 fade out; for example, call 88 gives a = 1 - 13/25 = 0.48. Call
		// 101 flips BlinkMain and resets the counter without touching the alphas, which stay at 0
		// from call 100.
		blink_count ++;
		if( blink_count <= blink_change_time )
		{
			float	a 	= (float)blink_count / (float)blink_change_time;
			BlinkColor.a	= a;
			BlinkColor2.a	= Mathf.Lerp( 0.1f, 1.0f, a );
		}
		else if( blink_count <= blink_change_time + blink_disp_time )
		{
			BlinkColor.a	= 1.0f;
			BlinkColor2.a	= 1.0f;
		}
		else if( blink_count <= blink_change_time + blink_disp_time + blink_change_time )
		{
			float	a 	= 1.0f - (float)( blink_count - (blink_change_time+blink_disp_time) ) / (float)blink_change_time;
			BlinkColor.a	= a;
			BlinkColor2.a	= Mathf.Lerp( 0.1f, 1.0f, a );
		}
		else if( blink_count > blink_change_time + blink_disp_time + blink_change_time )
		{
			BlinkMain		= BlinkMain ? false : true;
			blink_count		= 0;
		}

		UVScroll	+= UVScrollSpeed;
		// Subtracting 1 instead of resetting to 0 keeps the overshoot, so the scroll speed stays
		// even across the wrap.
		if( UVScroll > 1.0f )
		{
			UVScroll -= 1.0f;
		}
		UVScrollU.Set( UVScroll, 0.0f, 1.0f, 1.0f );

		for( int i = DeleteObjectList.Count - 1; i >= 0; i -- )
		{
			deleteObject	dwk		= DeleteObjectList[i];
			// The count is decremented before the test. A count of 0 or 1 destroys the object on
			// the next Update; a count of 3 destroys it on the third Update.
			if( (--dwk.count) <= 0 )
			{
				GameObject.Destroy( dwk.obj );
				DeleteObjectList.Remove( dwk );
			}
		}
	}

	//------------------------------------------------------------------------------
	// クリッピング
	//------------------------------------------------------------------------------
	public static void	SetClip()
	{
		// Multiplies the current value, so each call compounds the scale on top of the previous
		// one.
		if( RootViewController.aspect5x8 )
		{
			showCheckHalf	= showCheckHalf * 1.109375f * RootViewController.fr;
		}
	}

	//------------------------------------------------------------------------------
	// 一定時間後削除
	//------------------------------------------------------------------------------
	public static void	DestroyObject( GameObject obj, int delayCount = 0 )
	{
		// Only queues the object. It stays alive until Update has counted delayCount down.
		deleteObject	dobj		= new deleteObject();
		dobj.obj		= obj;
		dobj.count		= delayCount;
		MenuSystem.Instance.menuUtil.DeleteObjectList.Add( dobj );
	}

	//------------------------------------------------------------------------------
	/// <summary>
	/// ラベル書き換え
	/// </summary>
	//------------------------------------------------------------------------------
	public static UILabel	LabelText( GameObject obj, string tag, string text, bool bMakeNow = false )
	{
		// Returns null when obj is null, when the named child is missing, or when the target has
		// no UILabel. The text is set only when a label is found.
		UILabel		label		= null;
		
		if( obj == null )
		{
			return	label;
		}

		if( tag == null )
		{
			label = obj.GetComponent<UILabel>();
		}
		else
		{
			Transform	tfm = obj.transform.Find( tag );
			if( tfm != null )
			{
				label = tfm.GetComponent<UILabel>();
			}
		}
	
		if( label != null )
		{
			label.text = text;
			if( bMakeNow )
			{
				// Runs after the text change, so the pixel-perfect adjustment is based on the new
				// text.
				label.MakePixelPerfect();
			}
		}

		return	label;
	}

	//------------------------------------------------------------------------------
	/// <summary>
	/// ラベルの色をセット
	/// </summary>
	//------------------------------------------------------------------------------
	public static void	LabelTextColor( GameObject obj, string tag, string text, Color color )
	{
		UILabel		label		= null;
		
		// Looks up the label the same way as LabelText, but obj itself is not null-checked here.
		if( tag == null )
		{
			label = obj.GetComponent<UILabel>();
		}
		else
		{
			Transform	tfm = obj.transform.Find( tag );
			if( tfm != null )
			{
				label = tfm.GetComponent<UILabel>();
			}
		}
	
		if( label != null )
		{
			label.text	= text;
			label.color	= color;
		}
	}


	//------------------------------------------------------------------------------
	/// <summary>
	/// ラベル・数値設定
	/// </summary>
	//------------------------------------------------------------------------------
	public static UILabel	LabelNumber( GameObject obj, string tag, int srcNumber, int dstNumber, int frame )
	{
		// ラベルの取得 & 設定
		UILabel		label		= null;
		if( tag == null )
		{
			label = obj.GetComponent<UILabel>();
		}
		else
		{
			// When a tag is given, the named child must exist.
			label = obj.transform.Find( tag ).GetComponent<UILabel>();
		}

		// カウントアップオブジェクトに設定
		if( label != null )
		{
			// The label's text is not set here. It keeps its old text until the next Update, and
			// the first value shown is src + (dst - src) / frameMax rather than srcNumber.
			countUp	ud		= new countUp();
			ud.label		= label;
			ud.srcNumber	= srcNumber;
			ud.dstNumber	= dstNumber;
			ud.frame		= 0;
			// A frame count of 0 means the default of 30 Update steps.
			ud.frameMax		= ( frame == 0 ) ? 30 : frame;
			ud.type			= 0;
			MenuSystem.Instance.menuUtil.CountUpList.Add( ud );
		}

		return	label;
	}
	//------------------------------------------------------------------------------
	/// <summary>
	/// テクスチャをセットする
	/// </summary>
	//------------------------------------------------------------------------------
	public static void	Texture( GameObject obj, string tag, Texture texture )
	{
		// The named child must exist. A child without a UITexture is left alone.
		UITexture	texr	= ( obj.transform.Find( tag )).GetComponent<UITexture>();

		if( texr != null )
		{
			texr.mainTexture	= texture;
		}
	}
	
	//------------------------------------------------------------------------------
	// テクスチャを変更する
	//------------------------------------------------------------------------------
	public static void	Texture( GameObject obj, string tag, string rcName )
	{
		UITexture	texr	= ( obj.transform.Find( tag )).GetComponent<UITexture>();

		if( texr != null )
		{
			if( rcName == null )
			{
				texr.mainTexture	= null;
			}
			else
			{
				// The as-cast leaves mainTexture null when the resource is missing or is not a
				// Texture2D.
				texr.mainTexture		= Resources.Load( rcName ) as Texture2D;
			}
		}
	}

	//------------------------------------------------------------------------------
	// テクスチャを遅延ロードで読み込む
	//------------------------------------------------------------------------------
	public static void TextureASync(GameObject obj, string tag, string rcName, string rcPath=null, string ext=".png")
	{
		// Loads the texture through GameResourceManager. The assignment to the child is done by
		// that manager's Texture method once LoadTexture calls back.
		Gallerex.Sdk.Util.UnitySingleton<GameResourceManager>.Instance.LoadTexture( rcName, ()=>
		{
			Gallerex.Sdk.Util.UnitySingleton<GameResourceManager>.Instance.Texture( obj, tag, rcName );
		} );
	}

	//------------------------------------------------------------------------------
	// スプライトを変更する
	//------------------------------------------------------------------------------
	public static void	Sprite( GameObject obj, string tag, string rcName )
	{
		SpriteRenderer	spr		= ( obj.transform.Find( tag )).GetComponent<SpriteRenderer>();

		if( spr != null )
		{
			spr.sprite		= Resources.Load<Sprite>( rcName );
		}
	}
	
	//------------------------------------------------------------------------------
	// スプライトを遅延ロードで読み込む
	//------------------------------------------------------------------------------
	public static void SpriteASync(GameObject obj, string tag, string rcName, string rcPath=null, string ext=".png")
	{
		// The renderer is found up front and captured by the callback. When it is missing, nothing
		// is loaded at all.
		SpriteRenderer	sp		= ( obj.transform.Find( tag )).GetComponent<SpriteRenderer>();
		
		if( sp != null )
		{
			Gallerex.Sdk.Util.UnitySingleton<GameResourceManager>.Instance.LoadSprite( rcName, ()=>
			{
				sp.sprite = Gallerex.Sdk.Util.UnitySingleton<GameResourceManager>.Instance.Sprite( rcName );
			} );
		}
	}
	//------------------------------------------------------------------------------
	// ウィジェットを変更する(現状SpriteのみNGUI)
	//------------------------------------------------------------------------------
	public static void	SpriteName( GameObject obj, string tag, string spriteName )
	{
		// Changes only the atlas sprite name; the size and colour of the UISprite stay as they
		// were.
		UISprite	spr		= ( obj.transform.Find( tag )).GetComponent<UISprite>();

		if( spr != null )
		{
			spr.spriteName	= spriteName;
		}
	}

	//------------------------------------------------------------------------------
	// ウィジェットカラー設する
	//------------------------------------------------------------------------------
	public static void	WidgetColor( GameObject obj, string tag, Color col )
	{
		GameObject	o		= ( obj.transform.Find( tag ) ).gameObject;

		if( o != null )
		{
			UIWidget	wgt		= o.GetComponent<UIWidget>();
			if( wgt != null )
			{
				wgt.color	= col;
			}
		}
	}
	//------------------------------------------------------------------------------
	// ウィジェットカラー設する(補間)
	//------------------------------------------------------------------------------
	public static void	WidgetColor( GameObject obj, string tag, Color scol, Color dcol, int frame=0 )
	{
		// With a null tag, the tween applies to obj itself.
		GameObject	o		= obj;

		if( tag != null )
		{
			o		= ( obj.transform.Find( tag ) ).gameObject;
		}

		UIWidget	wgt		= o.GetComponent<UIWidget>();

		countUp	ud			= new countUp();
		// The start colour is applied at once, so the widget does not show its previous colour
		// before the first Update step. A UIWidget must be present.
		wgt.color		= scol;

		ud.widget			= wgt;
		ud.scol				= scol;
		ud.dcol				= dcol;
		ud.frame			= 0;
		ud.frameMax			= ( frame == 0 ) ? 30 : frame;
		ud.type				= 2;
		MenuSystem.Instance.menuUtil.CountUpList.Add( ud );
	}

	//------------------------------------------------------------------------------
	// コライダーサイズ設定
	//------------------------------------------------------------------------------
	public static void	ColliderSize( GameObject obj, string tag, int width, int height )
	{
		GameObject	o		= obj;

		if( tag != null )
		{
			Transform	tfm		= o.transform.Find( tag );
			if( tfm == null )
			{
				// A missing child makes the call do nothing instead of resizing the parent.
				return;
			}

			o	= tfm.gameObject;
		}

		BoxCollider		bc	= o.GetComponent<BoxCollider>();
		// The Vector2 converts to a Vector3 with z set to 0.
		bc.size				= new Vector2( width, height );
	}

	//------------------------------------------------------------------------------
	// ウィジットサイズ設定
	//------------------------------------------------------------------------------
	public static void	WidgetSize( GameObject obj, string tag, int width, int height )
	{
		GameObject	o		= obj;

		if( tag != null )
		{
			Transform	tfm		= o.transform.Find( tag );
			if( tfm == null )
			{
				return;
			}

			o	= tfm.gameObject;
		}

		// Unlike ColliderSize, the target found here must carry a UIWidget.
		UIWidget		wgt	= o.GetComponent<UIWidget>();
		wgt.SetDimensions( width, height );
	}

	//------------------------------------------------------------------------------
	// スケール
	//------------------------------------------------------------------------------
	public static void	Scale( GameObject obj, string tag, float sx, float sy )
	{
		GameObject	o		= obj;
		
		if( tag != null )
		{
			o		= ( obj.transform.Find( tag ) ).gameObject;
		}
		// Assigning a Vector2 sets z to 0, so the z scale becomes 0.
		o.transform.localScale	= new Vector2( sx, sy );
	}

	//------------------------------------------------------------------------------
	// 位置
	//------------------------------------------------------------------------------
	public static void	Position( GameObject obj, string tag, float px, float py )
	{
		GameObject	o		= obj;
		
		if( tag != null )
		{
			o					= ( obj.transform.Find( tag ) ).gameObject;
		}
		// As with Scale, the Vector2 sets the local z position to 0.
		o.transform.localPosition	= new Vector2( px, py );
	}

	/// <summary>
	/// Returns the object whose active state was set, or null when the named child was not found.
	/// Callers can use this to tell whether anything changed.
	/// </summary>
	public static GameObject Active(GameObject obj, string tag, bool bActive)
	{
		if (tag != null)
		{
			Transform transform = obj.transform.Find(tag);
			if (transform != null)
			{
				obj = transform.gameObject;
			}
			else
			{
				obj = null;
			}
		}

		if (obj != null)
		{
			obj.SetActive(bActive);
		}
		return obj;
	}

	//------------------------------------------------------------------------------
	// ゲージ設定
	//------------------------------------------------------------------------------
	public static void	Gauge( GameObject obj, string tag, float rate )
	{
		if( tag != null )
		{
			obj		= ( obj.transform.Find( tag ) ).gameObject;
		}
		
		if( obj != null )
		{
			UISprite	spr	= obj.GetComponent<UISprite>();
			
			if( spr != null )
			{
				// Sets fillAmount at once. A tween already queued for the same sprite by the
				// interpolated Gauge keeps running and overwrites this value.
				spr.fillAmount	= rate;
			}
		}
	}

	//------------------------------------------------------------------------------
	// ゲージ設定(補間)
	//------------------------------------------------------------------------------
	public static void	Gauge( GameObject obj, string tag, float srcRate, float dstRate, int frame, int delay = 0 )
	{
		if( tag != null )
		{
			obj		= ( obj.transform.Find( tag ) ).gameObject;
		}

		if( obj != null )
		{
			UISprite	spr	= obj.GetComponent<UISprite>();

			if( spr != null )
			{			
				// No value is applied now. The first change comes after delay Updates plus one
				// step, so the gauge keeps its current fill until then.
				countUp	ud		= new countUp();
				ud.gauge		= spr;
				ud.srcRate		= srcRate;
				ud.dstRate		= dstRate;
				ud.frame		= 0;
				ud.frameMax		= ( frame == 0 ) ? 30 : frame;
				ud.delay		= delay;
				ud.type			= 1;
			
				MenuSystem.Instance.menuUtil.CountUpList.Add( ud );
			}
		}

	}

	/// <summary>
	/// Removes every queued tween whose gauge is this sprite. The fill stays wherever the tween
	/// last left it.
	/// </summary>
	public static void	GaugeCancel( GameObject obj, string tag )
	{
		if( tag != null )
		{
			obj		= ( obj.transform.Find( tag ) ).gameObject;
		}
		
		if( obj != null )
		{
			UISprite	spr	= obj.GetComponent<UISprite>();
			
			if( spr != null )
			{
				for( int i = MenuSystem.Instance.menuUtil.CountUpList.Count - 1; i >= 0; i-- )
				{
					countUp	ud		= MenuSystem.Instance.menuUtil.CountUpList[i];
					if( ud.gauge == spr )
					{
						MenuSystem.Instance.menuUtil.CountUpList.Remove( ud );
					}
				}
			}
		}
	}

	//------------------------------------------------------------------------------
	/// <summary>
	/// 子供含めて、下のウィジットカラー設定
	/// </summary>
	//------------------------------------------------------------------------------
	public static void	ChildListWidgetColor( GameObject obj, string tag, Color col )
	{
		// GetComponentsInChildren includes obj itself and, by default, skips inactive children.
		Transform[]	childs		= obj.transform.GetComponentsInChildren<Transform>();

		foreach( Transform cf in childs )
		{
			if( tag == null )
			{
				UIWidget		wgt		= cf.gameObject.GetComponent<UIWidget>();

				if( wgt != null )
				{
					wgt.color		= col;
				}
			}
			else if( cf.gameObject.ToString().StartsWith( tag ) )
			{
				UIWidget		wgt		= cf.gameObject.GetComponent<UIWidget>();

				if( wgt != null )
				{
					wgt.color		= col;
				}
			}
		}
	}

	//------------------------------------------------------------------------------
	// レイヤーのセット  obj と 子供のオブジェクト全てのレイヤーをセット
	//------------------------------------------------------------------------------
	public static void SetLayer(GameObject obj, int layer)
	{
		// Covers obj and its active descendants; inactive children keep their layer.
		Transform[]	childs		= obj.transform.GetComponentsInChildren<Transform>();

		foreach( Transform cf in childs )
		{
			cf.gameObject.layer	= layer;
		}
	}

	//------------------------------------------------------------------------------
	// レイヤーのセット( src 形状のレイヤーを、tgt にセットする )
	//------------------------------------------------------------------------------
	public static void SetLayer(GameObject tgt, GameObject src)
	{
		Transform[]	tchilds		= tgt.transform.GetComponentsInChildren<Transform>();
		Transform[]	schilds		= src.transform.GetComponentsInChildren<Transform>();

		// Nodes are paired by traversal order, so the two hierarchies must have the same shape.
		// When the node counts differ, nothing is changed.
		if (tchilds.Length != schilds.Length)
		{
			return ;
		}

		for (int i = 0; i < tchilds.Length; i ++)
		{
			tchilds[i].gameObject.layer = schilds[i].gameObject.layer;
		}
	}

	//------------------------------------------------------------------------------
	// アニメーション設定
	//------------------------------------------------------------------------------
	public static void SetTrigger(GameObject obj, string tag, string trigger)
	{
		if( tag != null )
		{
			obj		= ( obj.transform.Find( tag ) ).gameObject;
		}

		if (null != obj)
		{
			// The hashed name comes from the cache, so repeated triggers with the same name hash
			// it only once.
			obj.GetComponent<Animator>().SetTrigger(getAnimatorHash(trigger));
		}
	}

	//------------------------------------------------------------------------------
	// アニメーション設定
	//------------------------------------------------------------------------------
	public static void SetBool(GameObject obj, string tag, string name, bool value)
	{
		if( tag != null )
		{
			obj		= ( obj.transform.Find( tag ) ).gameObject;
		}

		// The target must carry an Animator; the same applies to GetBool and SetInteger.
		obj.GetComponent<Animator>().SetBool(getAnimatorHash(name), value);
	}

	public static bool GetBool(GameObject obj, string tag, string name)
	{
		if (tag != null)
		{
			obj = (obj.transform.Find(tag)).gameObject;
		}

		return obj.GetComponent<Animator>().GetBool(getAnimatorHash(name));
	}

	//------------------------------------------------------------------------------
	// アニメーション設定
	//------------------------------------------------------------------------------
	public static void SetInteger(GameObject obj, string tag, string name, int value)
	{
		if( tag != null )
		{
			obj		= ( obj.transform.Find( tag ) ).gameObject;
		}
		
		obj.GetComponent<Animator>().SetInteger(getAnimatorHash(name), value);
	}

	//------------------------------------------------------------------------------
	// レフレッシュ
	//------------------------------------------------------------------------------
	public static void	Refresh( GameObject obj, string tag )
	{
		// A null tag uses obj's own UIPanel. A missing child or panel makes the call do nothing.
		UIPanel		pn		= null;
		if( tag != null )
		{
			Transform	tfm = obj.transform.Find( tag );
			if( tfm != null )
			{
				pn = tfm.GetComponent<UIPanel>();
			}
		}
		else
		{
			pn = obj.GetComponent<UIPanel>();
		}
	
		if( pn != null )
		{
			pn.Refresh();
		}
	}
	
	//------------------------------------------------------------------------------
	// ダーティ
	//------------------------------------------------------------------------------
	public static void	SetDirty( GameObject obj, string tag )
	{
		// Uses the same lookup as Refresh, but marks the panel dirty instead of refreshing it
		// immediately.
		UIPanel		pn		= null;
		if( tag != null )
		{
			Transform	tfm = obj.transform.Find( tag );
			if( tfm != null )
			{
				pn = tfm.GetComponent<UIPanel>();
			}
		}
		else
		{
			pn = obj.GetComponent<UIPanel>();
		}
		
		if( pn != null )
		{
			pn.SetDirty();
		}
	}
	
	//------------------------------------------------------------------------------
	// ゲームオブジェクトの登録「レイヤーチル」
	//------------------------------------------------------------------------------
	public static GameObject	AddChild( GameObject parent, GameObject obj, bool bChild = false )
	{
		// The copy's layers are set from obj rather than from parent. With bChild, each node
		// copies the layer of its counterpart in obj; without it, every node gets obj's root
		// layer.
		GameObject	newObj = NGUITools.AddChild(parent, obj);
		if( bChild )
		{
			SetLayer( newObj, obj );
		}
		else
		{
			SetLayer( newObj, obj.layer );
		}
		
		return	newObj;
	}

	//------------------------------------------------------------------------------
	// ゲームオブジェクトの登録「レイヤーなし」
	//------------------------------------------------------------------------------
	public static GameObject	AddPanelChild( GameObject panel, GameObject obj, bool bRemovePanel = true )
	{
		// Only a UIPanel on the copy's root is removed. Destroy is deferred, so the component
		// still exists when this returns.
		GameObject	newObj = NGUITools.AddChild(panel, obj );
		if( bRemovePanel )
		{
			UIPanel	pn	= newObj.GetComponent<UIPanel>();
			if( pn != null )
			{
				GameObject.Destroy( pn );
			}
		}

		return	newObj;
	}
	
	/// <summary>
	/// パーティチェック
	/// </summary>
	public static bool CheckParty(int partyIndex, int diverID)
	{
		// Scans the four slots of one party and compares each stored slot value with the given
		// value.
		for (int i = 0; i < 4; i ++)
		{
			int idx = SaveData.GetPartySetsIndex(partyIndex, i);
			if (diverID == idx)
			{
				return true;
			}
		}
		
		return	false;
	}
	
	/// <summary>
	/// パーティチェック
	/// </summary>
	public static int CheckPartyNomber(int partyIndex, int diverID)
	{
		// Returns the slot number, 0–3, that holds the value, or -1 when the value is not in the
		// party.
		for (int i = 0; i < 4; i ++)
		{
			int idx = SaveData.GetPartySetsIndex(partyIndex, i);
			if (diverID == idx)
			{
				return	i;
			}
		}
		
		return	-1;
	}



	/// <summary>
	/// 全パーティチェック
	/// </summary>
	public static bool CheckPartyAll(int diverID)
	{
		// Checks all five parties of four slots each.
		for (int j = 0; j < 5; j ++)
		{
			for (int i = 0; i < 4; i ++)
			{
				int idx = SaveData.GetPartySetsIndex(j, i);
				if (diverID == idx)
				{
					return true;
				}
			}
		}
		
		return	false;
	}
	/// <summary>
	/// 全属性リーダーかどうか
	/// </summary>
	public static bool IsLeaderDiver(int diverIndex )
	{
		// Leader entries of -1 are skipped. The other entries are converted from inventory IDs to
		// indexes before they are compared.
		var leaders		= SaveData.GetElementLeader();
		foreach( int id in leaders )
		{
			if( id != -1 && diverIndex == SaveData.DiverInventoryIDToIndex( id ) )
			{
				return true;
			}
		}

		// 元リーダーじゃない
		return	false;
	}

	/// <summary>
	/// コスト的にパーティに入れられるかどうか
	/// </summary>
	public static bool CheckPartyJoin(int partyIndex, int idx, int diverIndex)
	{
		// Sums the cost of every occupied slot except slot idx, the one being replaced. A stored
		// value of 0 or less counts as empty. Example: partyCost 50, other slots costing 10, 15
		// and one empty gives a total of 25, so a candidate costing 25 fits and one costing 26
		// does not.
		int	total	= 0;
		for (int i = 0; i < 4; i ++)
		{			
			if (idx != i)
			{
				if (SaveData.GetPartySetsIndex(partyIndex, i) > 0)
				{
					SaveData.DiverInfo	wkd			= SaveData.GetDiverInfoIndex(SaveData.GetPartySetsIndex(partyIndex, i));
					DiversData.DiverData wkdd		= RootController.Instance.diverData.DiverSets[wkd.DiverID];
					total		+= wkdd.cost;
				}
			}
		}

		SaveData.DiverInfo		di		= SaveData.GetDiverInfoIndex(diverIndex);
		DiversData.DiverData	dd		= RootController.Instance.diverData.DiverSets[di.DiverID];

		if (dd.cost + total <= SaveData.Data.partyCost)
		{
			return	true;
		}

		return	false;
	}

	/// <summary>
	/// コスト的にパーティに入れられるかどうか(ダイバーID指定)
	/// </summary>
	public static bool CheckPartyJoinDiverID(int partyIndex, int idx, int diverID)
	{
		int	total	= 0;
		for (int i = 0; i < 4; i ++)
		{			
			if (idx != i)
			{
				if (SaveData.GetPartySetsIndex(partyIndex, i) > 0)
				{
					SaveData.DiverInfo	wkd			= SaveData.GetDiverInfoIndex(SaveData.GetPartySetsIndex(partyIndex, i));
					DiversData.DiverData wkdd		= RootController.Instance.diverData.DiverSets[wkd.DiverID];
					total		+= wkdd.cost;
				}
			}
		}
		
		// The candidate is looked up directly by master-table key, not through the saved diver
		// info as CheckPartyJoin does.
		DiversData.DiverData	dd		= RootController.Instance.diverData.DiverSets[diverID];
		
		if (dd.cost + total <= SaveData.Data.partyCost)
		{
			return	true;
		}
		
		return	false;
	}
	
	/// <summary>
	/// パーティのコストが上限内に収まっているか
	/// </summary>
	public static bool CheckPartyCost(int partyIndex)
	{
		// Sums the costs of all four occupied slots, with no slot excluded.
		int	total	= 0;
		for (int i = 0; i < 4; i ++)
		{			
			if (SaveData.GetPartySetsIndex(partyIndex, i) > 0)
			{
				SaveData.DiverInfo	wkd			= SaveData.GetDiverInfoIndex(SaveData.GetPartySetsIndex(partyIndex, i));
				DiversData.DiverData wkdd		= RootController.Instance.diverData.DiverSets[wkd.DiverID];
				total		+= wkdd.cost;
			}
		}
		
		if (total <= SaveData.Data.partyCost)
		{
			return	true;
		}
		
		return	false;
	}

	/// <summary>
	/// ゲームオブジェクトの画面表示化
	/// </summary>
	/// <param name="list"></param>
	public static void	ShowCheck( ref List<GameObject> list, int dir = 0 )
	{
		// A positive dir tests world x (horizontal lists); any other value tests world y. Example:
		// with showCheckHalf 1.2, a y of 1.19 is shown and 1.2 is hidden. Null entries are
		// skipped.
		if( dir > 0 )
		{
			foreach( GameObject obj in list )
			{
				if( obj != null )
				{
					float	x		= obj.transform.position.x;

					// ここで x 値をチェックして表示する･しないを判断する
					if( x < showCheckHalf && x > - showCheckHalf )
					{	
						obj.SetActive( true );
					}
					else
					{
						obj.SetActive( false );
					}
				}
			}
		}
		else
		{
			foreach( GameObject obj in list )
			{
				if( obj != null )
				{
					float	y		= obj.transform.position.y;
					
					// ここで y 値をチェックして表示する･しないを判断する
					if( y < showCheckHalf && y > - showCheckHalf )
					{	
						obj.SetActive( true );
					}
					else
					{
						obj.SetActive( false );
					}
				}
			}
		}
	}

	/// <summary>
	/// ゲームオブジェクトの画面表示化
	/// </summary>
	public static bool Show( GameObject obj )
	{
		// Applies the same y test as ShowCheck but only reports the result; it does not change
		// whether obj is active.
		if( obj == null )
		{
			return	false;
		}
		float	y		= obj.transform.position.y;

		// ここで y 値をチェックして表示する･しないを判断する
		if( y < showCheckHalf && y > - showCheckHalf )
		{	
			return true;
		}
	
		return	false;
	}

	/// <summary>
	/// 画面表示オフセットを見て、ダイバーの位置設定
	/// </summary>
	public static void DiverOffset(GameObject obj, string tag, DiversData.DiverData dd, string type)
	{
		if (dd != null)
		{
			Transform transform = obj.transform.Find(tag);
			// Any other type string leaves the position unchanged. The diverget and skill_cutin
			// types also set x to 0.
			if (transform != null && type != null)
			{
				// ホーム
				if (type == "home")
				{
					transform.gameObject.transform.localPosition = new Vector2(dd.offset_home_w, dd.offset_home_h);
				}
				// ガチャの演出
				else if (type == "diverget")
				{
					transform.gameObject.transform.localPosition = new Vector2(0, dd.offset_diverget_h);
				}
				// スキルカットイン画面
				else if (type == "skill_cutin")
				{
					transform.gameObject.transform.localPosition = new Vector2(0, dd.offset_skill_cutin_h);
				}
			}
		}
	}
	
	/// <summary>
	/// 画面表示オフセットを見て、ダイバーの位置設定
	/// </summary>
	public static void DiverOffset(GameObject obj, string tag, int diverID, string type)
	{
		// diverID must be a key of DiverSets.
		DiversData.DiverData dd			= RootController.Instance.diverData.DiverSets[diverID];	
		DiverOffset( obj, tag, dd, type );
	}
	
	/// <summary>
	/// ダイバーカテゴリかどうかのチェック
	/// </summary>
	/// <param name="diverID"></param>
	/// <returns></returns>
	public static bool	isDiverCategory( int diverID, int bits )
	{
		// Returns false when the ID is absent from the master table.
		if( RootController.Instance.diverData.DiverSets.ContainsKey( diverID ) == false  )
		{
			return false;
		}
		
		DiversData.DiverData	dd	= RootController.Instance.diverData.DiverSets[diverID];
		// bits is a mask of accepted categories: 1 diver, 2 grow_exp, 4 grow_skill, 16
		// grow_evolve, 64 grow_param. For example, bits 3 accepts either diver or grow_exp. The
		// values 8 and 32 match nothing.
		if ( ( bits & 1 ) > 0 && dd.category == "diver" )
		{
			return true;
		}
		if ( ( bits & 2 ) > 0 && dd.category == "grow_exp" )
		{
			return true;
		}
		if ( ( bits & 4 ) > 0 && dd.category == "grow_skill" )
		{
			return true;
		}
		if ( ( bits & 16 ) > 0 && dd.category == "grow_evolve" )
		{
			return true;
		}
		if ( ( bits & 64 ) > 0 && dd.category == "grow_param" )
		{
			return true;
		}
		
		return	false;
	}
    /// <summary>
    /// パラメータカテゴリかどうかのチェック
    /// </summary>
    /// <param name="diverID"></param>
    /// <returns></returns>
    public static bool isParamCategory(int diverID)
    {
        if (RootController.Instance.diverData.DiverSets.ContainsKey(diverID) == false)
        {
            return false;
        }

        DiversData.DiverData dd = RootController.Instance.diverData.DiverSets[diverID];
      
        // Same as isDiverCategory with bits 64.
        if (dd.category == "grow_param")
        {
            return true;
        }

        return false;
    }
	/// <summary>
	/// ダイバーカテゴリかどうかのチェック
	/// </summary>
	/// <param name="diverIndex"></param>
	/// <returns></returns>
	public static bool	IsCategoryDiverIndex( int diverIndex )
	{
		// Converts the inventory index to a master-table ID, then accepts only the diver category.
		return	isDiverCategory( SaveData.DiverIndexToDiverID( diverIndex ), 1 );
	}

	/// <summary>
	/// ダイバーカテゴリかどうかのチェック
	/// </summary>
	/// <param name="diverID"></param>
	/// <returns></returns>
	public static bool	IsCategoryDiverID( int diverID )
	{
		return	isDiverCategory( diverID, 1 );
	}

	/// <summary>
	/// ダイバー所持数ラベル表示(説明)
	/// </summary>
	public static void	LabelHaveCard( GameObject obj, string tag )
	{
		// Shows the list count minus one. It turns red when that number exceeds CardMax: with a
		// max of 100, a count of 101 shows a white 100, and a count of 102 shows a red 101.
		int			ncard	= SaveData.Data.diverList.Count - 1;
		int			maxcard	= SaveData.Data.CardMax;
		Color		col		= ( ncard  <= maxcard ) ? new Color(1.0f, 1.0f, 1.0f, 1.0f) : new Color(1.0f, 0.0f, 0.0f, 1.0f);

		if( tag == null )
		{
			MenuUtil.LabelTextColor( obj, "value", ncard.ToString(), col );
			string	ncardMax = string.Format("/{0}", maxcard);
			MenuUtil.LabelTextColor( obj, "value_max", ncardMax, col );
		}
		else
		{
			// The named child must exist. Its "value" and "value_max" labels are set just as in
			// the untagged case.
			GameObject	wobj	= ( obj.transform.Find( tag ) ).gameObject;

			MenuUtil.LabelTextColor( wobj, "value", ncard.ToString(), col );
			string	ncardMax = string.Format("/{0}", maxcard);
			MenuUtil.LabelTextColor( wobj, "value_max", ncardMax, col );
		}
	}

	/// <summary>
	/// タグを改行コードへ変換
	/// </summary>
	public static void	ReplaceTagToBR( ref string buf )
	{
		buf	= ReplaceTagToBR( buf );
	}
	public static string ReplaceTagToBR( string buf )
	{
		if (buf == null)
		{
			return buf;
		}
		
		// Only the exact lowercase "<br>" is replaced; "<BR>" or "<br/>" are left as they are.
		return buf.Replace("<br>", "\n");
	}

	/// <summary>
	/// 改行コードをタグへ変換
	/// </summary>
	public static void	ReplaceBRToTag( ref string buf )
	{
		buf	= ReplaceBRToTag( buf );
	}
	
	public static string ReplaceBRToTag( string buf )
	{
		if (buf == null)
		{
			return buf;
		}
		
		// Each "\n" becomes "<br>". A "\r" from "\r\n" line ends is kept.
		return buf.Replace("\n", "<br>");
	}

	/// <summary>
	/// ダイバーのプライフアイコンを表示していいかどうか
	/// </summary>
	/// <param name="diverIndex"></param>
	/// <returns></returns>
	public static	bool	IsShowDiverProfile( int diverIndex, int partyIndex, int memberIndex )
	{
		// ダイバーカテゴリのみ
		if( isDiverCategory( SaveData.DiverIndexToDiverID( diverIndex ), 1 ) )
		{
			// 自分がパーティ内にいるかどうか
			if( CheckParty( partyIndex, diverIndex) == false  )
			{
				// データ的にパーティに入れられるかどうか
				return CheckPartyJoin(partyIndex, memberIndex, diverIndex);
			}
			else
			{
				// パーティに入っているのが自分か
				int idx = CheckPartyNomber( partyIndex, diverIndex );
				
				// 該当スロットにいるなら表示
				int	curidx = SaveData.GetPartySetsIndex( partyIndex, memberIndex );
				// The diver is already in this party at slot idx. It is hidden when idx is the
				// slot being edited. Otherwise it is shown unless it is the leader (slot 0) and
				// the target slot is empty. For example, idx 0 with an empty target slot returns
				// false, and idx 2 returns true.
				if( idx != memberIndex )
				{
					// 被ってても、ブランクでないなら表示してよし！
					// ただし、リーダーの場合だけ注意
					if( ( idx != 0 ) || ( curidx > 0 ) )
					{
						return	true;
					}
				}
			}
		}
		
		return	false;
	}

	/// <summary>
	/// 文字列の先頭・行末の空白・改行を除く処理
	/// </summary>
	/// <param name="dat"></param>
	/// <returns></returns>
	public static	string	CutCodeString(string dat)
	{
		// Trim removes all leading and trailing whitespace, including newlines. The string must
		// not be null.
		return dat.Trim();
	}

	/// <summary>
	/// 改行以外の文字列が含まれているか。
	/// </summary>
	/// <param name="src"></param>
	/// <returns></returns>
	public static	bool	CheckCodeString(string src)
	{
		string	dst		= CutCodeString( src );

		// True when anything other than whitespace remains.
		if (string.IsNullOrEmpty(dst) == false)
		{
			return true;
		}
		else
		{
			return false;
		}
	}

	/// <summary>
	/// ダイバーのデータを取得
	/// </summary>
	/// <param name="diverIndex"></param>
	/// <returns></returns>
	public static	DiversData.DiverData	GetDiverData( int diverIndex )
	{
		Dictionary<int, DiversData.DiverData>	dd		= RootController.Instance.diverData.DiverSets;
		SaveData.DiverInfo						di		= SaveData.GetDiverInfoIndex(diverIndex);

		// Returns null when the saved diver's ID is not in the master table.
		if( dd.ContainsKey( di.DiverID ) )
		{
			return	dd[di.DiverID];
		}
		
		return	null;
	}
	/// <summary>
	/// 進化するかどうか
	/// </summary>
	/// <param name="diverIndex"></param>
	/// <returns></returns>
	public static	bool	IsEvolve( int diverIndex )
	{
		SaveData.DiverInfo						di		= SaveData.GetDiverInfoIndex(diverIndex);
		// Reads the evolve field. IsGemEvolve below reads param_promote_evolve_flag instead; the
		// two can disagree.
		DiversData.DiverData					dd		= RootController.Instance.diverData.DiverSets[di.DiverID];

		if( dd.evolve == 0 )
		{
			return	false;
		}

		return	true;
	}
    /// <summary>
    /// 進化するかどうか
    /// </summary>
    /// <param name="diverIndex"></param>
    /// <returns></returns>
    public static bool IsGemEvolve(int diverIndex)
    {
        SaveData.DiverInfo di = SaveData.GetDiverInfoIndex(diverIndex);
        DiversData.DiverData dd = RootController.Instance.diverData.DiverSets[di.DiverID];

        if (dd.param_promote_evolve_flag == 0)
        {
            return false;
        }

        return true;
    }

	/// <summary>
	/// パワーアップ可能か(全て最大なら不可)
	/// </summary>
	/// <param name="diverIndex"></param>
	/// <returns></returns>
	public static	bool	canPowerup( int diverIndex )
	{
		// Returns false only when the level, skill level and overlap count are all at their
		// maximum.
		if( SaveData.IsDiverLevelMax( diverIndex ) && SaveData.IsSkillLevelMax( diverIndex ) && SaveData.IsDiverOverlapMax( diverIndex ) )
		{
			return	false;
		}

		return	true;
	}

	/// <summary>
	/// 進化するかどうか
	/// </summary>
	/// <param name="diverID"></param>
	/// <returns></returns>
	public static	bool	IsEvolveDiverID( int diverID )
	{
		Dictionary<int, DiversData.DiverData>	dd		= RootController.Instance.diverData.DiverSets;
		// Unlike IsEvolve, an unknown ID returns false here.
		if( dd.ContainsKey( diverID ) == false )
		{
			return	false;
		}

		DiversData.DiverData					div		= dd[diverID];

		if( div.evolve == 0 )
		{
			return	false;
		}
		
		return	true;
	}

	/// <summary>
	/// 所持金ラベル設定
	/// </summary>
	/// <param name="obj"></param>
	/// <param name="tag"></param>
	public static void	LabelMoney( GameObject obj, string tag )
	{
		// Sets the money value at once, with no count-up.
		MenuUtil.LabelText( obj, tag, SaveData.Data.Money.ToString() );
	}

	/// <summary>
	/// お知らせの読み込みを最後の Updateから行った時間に更新する
	/// </summary>
	public static	void	UpdateNoticeTime()
	{
		// Stores the server time as a string. IsUpdateNoticeTime later parses it back with
		// long.Parse.
		SaveData.Data.NoticeUpdateTime	= ServerClient.Instance.ServerTime.ToString();
		SaveData.Save();
	}

	/// <summary>
	/// お知らせのデータをRead していいかどうか。　true:Read してよし > お知らせ読み込みを行い最終Readから 更新されてる
	/// </summary>
	/// <returns></returns>
	public static	bool	IsUpdateNoticeTime( bool bOverOneDay = false )
	{
		// ローカルに情報がある。
		if( string.IsNullOrEmpty( SaveData.Data.NoticeUpdateTime ) == false )
		{
			// Returns true when no time is stored, when the summary data is missing, or when
			// RESULT is not 1.
			if( SCAPI_SummaryInfomation.Data != null && SCAPI_SummaryInfomation.Data.RESULT == 1 )
			{
				ServerClient	wk		= ServerClient.Instance;
				System.DateTime	LocalUpdateTime	=  wk.GetTimeLocalTime( long.Parse( SaveData.Data.NoticeUpdateTime ) );
				System.DateTime	ServerInfoUpdateTime	= wk.GetDateTime( SCAPI_SummaryInfomation.Data.NOTICE_UPDATE_TIME);
				System.TimeSpan t1 = ServerInfoUpdateTime - LocalUpdateTime;
			
				// True when the server's notice time is later than the stored read time.
				if( t1.Ticks > 0 )
				{
					return	true;
				}
				else
				{
					// 日付が変わっていれば Updateする
					if( bOverOneDay )
					{
						System.DateTime	NowTime	=  wk.GetTimeLocalTime( wk.ServerTime );
						// Only the day-of-month field is compared. A stored time on the 3rd and a
						// current time on the 4th return true, but the 3rd of two different months
						// counts as the same day.
						if(	LocalUpdateTime.Day != NowTime.Day )
						{
							return	true;
						}
					}

					return	false;
				}
			}
		}

		return	true;
	}

	/// <summary>
	/// ガチャで排出されるアイテムの中に超激レアダイバーがあるかどうかチェックします
	/// </summary>
	/// <param name="diver_id_list"></param>
	/// <returns></returns>
	public static bool CheckListInRareDiver(List<int> diver_id_list)
	{
		// 排出ダイバーに超激レアがあるかチェック
		foreach (var id in diver_id_list)
		{
			var di = SaveData.GetDiverInfoIndex(id);
			var dd = RootController.Instance.diverData.DiverSets[di.DiverID];
			// Equivalent to rarity >= 2. Each id is resolved as an inventory index through
			// GetDiverInfoIndex.
			if (dd.rarity + 1 >= 3)		return	true;
		}
		
		return	false;
	}

	/// <summary>
	/// ItemIcon にアイコンをセット
	/// </summary>
	public static void SetItemIcon(GameObject obj, string tag, string itemName, string frameName, string bgName, Color color, int depth = -1, int dimensions = -1)
	{
		// The named child must carry a PrefabInstantiateHelper, and its instance must have an
		// ItemIcon.
		PrefabInstantiateHelper	pih		= ( obj.transform.Find( tag ) ).gameObject.GetComponent<PrefabInstantiateHelper>();
		pih.Instantiate();
		ItemIcon		ii	= pih.PrefabInstance.GetComponent<ItemIcon>();

		ii.SetIcon(itemName, frameName, bgName, color);

		if (depth > 0)
		{
			// Layers are stacked in descending order. For example, depth 10 gives 10, 9, 8 and 7.
			ii.SetDepth(depth, depth - 1, depth - 2, depth - 3);
		}

		if (dimensions > 0)
		{
			ii.SetDimensions(dimensions, dimensions);
		}

		// ガチャチケットの場合、ハイライト演出生成
		if( itemName.Contains( "gacha_ticket_base" ) )
		{
			GameObject	wobj			= NGUITools.AddChild( ii.gameObject, Resources.Load( itemName ) as GameObject );
			if( dimensions > 0 )
			{
				// Scales relative to a 96-unit base, so dimensions 72 gives a scale of 0.75.
				float	sc				= dimensions / 96.0f;
				wobj.transform.localScale	 = new Vector3( sc, sc, sc );
			}
			
			(( wobj.transform.FindChild( "bg" ) ).GetComponent<UISprite>() ).color = color;
		}
	}

#region Animator
	/// <summary>
	/// Animatorのhash値を取得する。
	/// </summary>
	/// <param name="name">名前。</param>
	/// <returns>hash値。</returns>
	private static int getAnimatorHash(string name)
	{
		if (animatorHashes.ContainsKey(name))
		{
			return animatorHashes[name];
		}

		// StringToHash returns the same value for the same name, so caching it changes no result;
		// it only avoids recomputing it.
		int hash = Animator.StringToHash(name);
		animatorHashes.Add(name, hash);

		return hash;
	}
#endregion
}
