/*
 * Keeps one integer bitmask as the toggle's state and maps it onto GameObjects. In Value mode the
 * lowest set bit picks a ToggleData entry, whose sprite, text, colors, active flag and collider
 * state are applied to this object. In ToggleGroup mode each bit drives the boolean of a child
 * toggle, and in ActiveSwitch mode each bit activates one GameObject. Every change through
 * bitMaskValue reruns ObjectUpdate, copies the mask to syncToggleList and fires onValueChange
 * during play. Child toggles report their booleans back to the group parent through
 * NotifyToSyncParentToggle, and mIsNotifyLocked stops the echo.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 複合型トグル
/// </summary>
/// <remarks>
/// NGUIのトグルの機能を拡張したクラス
/// </remarks>
public class UICompositeToggle : MonoBehaviour 
{
	#region List
	/// <summary>
	/// レイヤーの状態リスト
	/// </summary>
	[System.Serializable]
	public class ToggleData
	{
		/// <summary> 設定対象</summary>
		public UICompositeToggle toggle;
		public GameObject gameObject;
		/// <summary> ウィジェットを描画するかどうか </summary>
		public bool enableWidget = true;
		/// <summary> オブジェクトを描画するかどうか </summary>
		public bool activeSelf = true;
		/// <summary> コライダーを有効にするかどうか </summary>
		public bool enableCollider = true;

		/// <summary> ウィジェットの色 </summary>
		public Color color = Color.white;

		/// <summary> UISprite用プロパティ </summary>
		public string spriteName = string.Empty;

		/// <summary> UILabel用プロパティ </summary>
		public string labelText = string.Empty;
		public Color gradientTop = Color.white;
		public Color gradientBottom = Color.white;
		public Color effectColor = Color.white;
	};
	#endregion
	
	/// <summary> 切り替わる値の種類 </summary>
	[HideInInspector,SerializeField] ValueType mValueType;
	public ValueType valueType { get { return mValueType; } }

	/// <summary> 切替方法 </summary>
	[HideInInspector,SerializeField] ToggleType mToggleType = ToggleType.Value;
	public ToggleType toggleType { get { return mToggleType; } }

	public enum ToggleType
	{
		Value,			// トグルの値
		ToggleGroup,	// トグルコンポーネントのGroupとして動作
		ActiveSwitch,	// ゲームオブジェクトのアクティブ状態切り替えモード
	};

	bool mCached;
	UIWidget mWidget;
	UISprite mSprite;
	UILabel mLabel;
	Collider mCollider;

	public void Cache ()
	{
		mCached = true;
		mWidget = GetComponent<UIWidget> ();
		// The as casts leave sprite or label null when the widget is of the other kind.
		mSprite = mWidget as UISprite;
		mLabel = mWidget as UILabel;
		mCollider = GetComponent<Collider> ();
		OnListChanged();
	}

	public UIWidget widget 		{ get { if (!mCached) Cache(); return mWidget; }}
	public UISprite sprite 		{ get { if (!mCached) Cache(); return mSprite; }}
	public UILabel label 		{ get { if (!mCached) Cache(); return mLabel; }}
	Collider collider 		{ get { if (!mCached) Cache(); return mCollider; }}

	[HideInInspector,SerializeField] UICompositeToggle mSyncParentToggle;

	// Use this for initialization
	void Start () 
	{
	}

	[HideInInspector,SerializeField] int mBitMaskValue;

	/// <summary> 値が変化した時に呼ばれるイベント </summary>
	[HideInInspector] public List<EventDelegate> onValueChange = new List<EventDelegate>();

	[HideInInspector,SerializeField] public List<ToggleData> mToggleList = new List<ToggleData>();
	/// <summary> このToggleが管理しているToggleList </summary>
	public List<ToggleData> toggleList {get{return mToggleList;}}
	/// <summary> 下位の要素の個数 </summary>
	public int toggleNum { get { return mToggleList.Count; } }

	/// <summary> 展開処理関係が走ってる時は次の展開を呼びたくないから呼ばないように用意したフラグ </summary>
	bool mIsNotifyLocked = false;
	/// <summary>
	/// Runs with mIsNotifyLocked set, so toggles it changes do not write back into this one
	/// mid-update.
	/// </summary>
	void ObjectUpdate()
	{
		mIsNotifyLocked = true;
		int bitMaskValue = this.bitMaskValue;

		switch(mToggleType)
		{
		case ToggleType.Value:
			
			int index = indexValue;
			// An index outside the list, including -1 for an empty mask, returns before anything
			// is applied or synced.
			if(index < 0 || toggleNum <= index || toggleList[index] == null)
			{
				mIsNotifyLocked = false;
				return;
			}

			SetToggleData( toggleList[ index ] );
			
			// 親があって通知可能状態なら親の表示状態を更新する
			if( mSyncParentToggle && !mSyncParentToggle.mIsNotifyLocked && mSyncParentToggle.mToggleType == ToggleType.ToggleGroup )
			{
				NotifyToSyncParentToggle();
			}

			// Only direct children are updated: the component on this object and deeper
			// descendants fail the parent check. Clearing each child's parent link first keeps it
			// from notifying back.
			if(syncChildToggle)
			{
				foreach( UICompositeToggle child in GetComponentsInChildren< UICompositeToggle >( true ) )
				{
					if(child.transform.parent != transform)
					{
						continue;
					}
					child.mSyncParentToggle = null;
					child.indexValue = index;
				}
			}
			break;
		case ToggleType.ToggleGroup:
			for( int i = 0; i < toggleNum; i++ )
			{
				// Child toggles that are themselves mid-update are skipped, so a change coming
				// from a child does not loop back into it.
				if( toggleList[ i ] == null || toggleList[ i ].toggle == null || toggleList[ i ].toggle.mIsNotifyLocked )
				{
					continue;
				}
				
				// 該当bitが有効かどうか？
				bool IsActiveBit = (0 < ( bitMaskValue & ( 1 << i ) ));
				bool current = toggleList[ i ].toggle.booleanValue;
				if( current != IsActiveBit )
				{
					toggleList[ i ].toggle.booleanValue = IsActiveBit;
				}
			}
			break;
		case ToggleType.ActiveSwitch:
			for( int i = 0; i < toggleNum; i++ )
			{
				if( toggleList[ i ] == null || toggleList[ i ].gameObject == null )
				{
					continue;
				}
				
				// 該当bitが有効かどうか？
				bool IsActiveBit = (0 < ( bitMaskValue & ( 1 << i ) ));
				
				toggleList[ i ].gameObject.SetActive( IsActiveBit );
			}
			break;
		}
		
		// Listed toggles receive the same raw mask, which their own setter trims to their list
		// length.
		foreach(UICompositeToggle toggle in syncToggleList)
		{
			toggle.bitMaskValue = this.bitMaskValue;
		}

		NGUITools.SetDirty(this);
		mIsNotifyLocked = false;
	}

	/// <summary> 描画対象を制限するための表示オプション
	/// 空/0のデータが指示され際に表示対象を制限することを目的にしている</summary>
	[SerializeField, HideInInspector] CullingType mCullingType = CullingType.WidgetValue | CullingType.WidgetColor | CullingType.LabelGradientTop | CullingType.LabelGradientBottom | CullingType.LabelEffectColor;	// 通常は全部有効
	[System.Flags] public enum CullingType
	{
		WidgetValue			= 1 << 0,	// スプライト名やラベルテキストの値
		WidgetColor			= 1 << 1,	// スプライトの色
		LabelGradientTop	= 1 << 2,	// ラベルのグラデーション色(上)
		LabelGradientBottom	= 1 << 3,	// ラベルのグラデーション色(下)
		LabelEffectColor	= 1 << 4,	// ラベルのエフェクトカラー
	};
	public CullingType cullingType { get { return mCullingType; } }

	void SetToggleData( ToggleData _data )
	{
		if( !this.enabled )
		{
			// キャッシュ前に呼ばれるケースがあるのでキャッシュするとnullになる
			// がWidget系はきっちり止まっているので描画は正しい表示のまま
			return;
		}
		if( widget )
		{
			// Each flag in mCullingType gates one property, while the widget's enabled state,
			// activeSelf and the collider follow the data regardless.
			if( 0 < ( (int)mCullingType & (int)CullingType.WidgetColor ) )		widget.color = _data.color;
			widget.enabled = _data.enableWidget;

			if( sprite )
			{
				if( 0 < ( (int)mCullingType & (int)CullingType.WidgetValue ) )	sprite.spriteName = _data.spriteName;
			}
			else if( label )
			{
				if( 0 < ( (int)mCullingType & (int)CullingType.WidgetValue ) )	label.text = _data.labelText;
				if( 0 < ( (int)mCullingType & (int)CullingType.LabelGradientTop ) )		label.gradientTop = _data.gradientTop;
				if( 0 < ( (int)mCullingType & (int)CullingType.LabelGradientBottom ) )	label.gradientBottom = _data.gradientBottom;
				if( 0 < ( (int)mCullingType & (int)CullingType.LabelEffectColor ) )		label.effectColor = _data.effectColor;
			}
		}
		gameObject.SetActive( _data.activeSelf );
		if(collider)
		{
			collider.enabled = _data.enableCollider;
		}
	}

	void Awake ()
	{
		OnListChanged ();
	}

	[SerializeField] bool syncChildToggle = true;
	[SerializeField] List<UICompositeToggle> syncToggleList = new List<UICompositeToggle>();

	void NotifyToSyncParentToggle()
	{
		int index = indexInParent;
		if (index < 0)
		{
			return;
		}
		bool value = booleanValue;
		switch( mSyncParentToggle.mValueType )
		{
		case ValueType.Boolean:
		case ValueType.Index:
			// Boolean or Index parents take the child's index when it turns on and the next index
			// otherwise: with 3 children, child 2 turning off sets the parent to 0.
			mSyncParentToggle.indexValue = value ? index : ( index + 1 ) % mSyncParentToggle.toggleNum;
			break;
		case ValueType.Count:
			// Count parents treat the children as a filled bar: turning child 2 on gives 3, and
			// turning it off gives 2.
			mSyncParentToggle.countValue = value ? index + 1 : index;
			break;
		case ValueType.BitMask:
			int bit = 1 << index;
			int mask = mSyncParentToggle.bitMaskValue;
			mSyncParentToggle.bitMaskValue = value ? ( mask | bit ) : ( mask & ~bit );
			break;
		}
	}

	#region Toggle値系

	/// <summary> トグル値をBoolで扱いたい場合に利用するプロパティ </summary>
	public bool booleanValue
	{
		get
		{
			// True means the lowest set bit is at position 1 or higher, so mask 0 (index -1) and
			// mask 1 (index 0) both read as false.
			return 1 <= indexValue;
		}
		set
		{
			// True stores 0b10 and false stores 0b01, so a boolean toggle needs at least two list
			// entries or true is trimmed to 0.
			indexValue = value ? 1 : 0;
		}
	}
	public void SetBooleanValue( bool _value )
	{
		booleanValue = _value;
	}
	
	/// <summary> トグル値をIndexで扱いたい場合に利用するプロパティ </summary>
	public int indexValue
	{
		get
		{
			// Gives the index of the lowest set bit, or -1 when no bit is set.
			return GetCountTailingZero( mBitMaskValue );
		}
		set
		{
			// For example, index 2 stores 0b100.
			bitMaskValue = (1 << value);
		}
	}
	public void SetIndexValue( int _value )
	{
		indexValue = _value;
	}

	/// <summary> トグル値をCountで扱いたい場合に利用するプロパティ </summary>
	public int countValue
	{
		get
		{
			// Counts the unbroken run of set bits from bit 0: 0b0111 gives 3 and 0b0101 gives 1.
			return GetCountTailingZero( ~mBitMaskValue );
		}
		set
		{
			// Count 3 stores 0b111; count 0 stores 0.
			bitMaskValue = (1 << value) - 1;
		}
	}
	public void SetCountValue( int _value )
	{
		countValue = _value;
	}

	/// <summary> トグル値をそのまま扱いたい場合に利用するプロパティ </summary>
	public int bitMaskValue
	{
		get
		{
			return mBitMaskValue;
		}
		set
		{
			// true の値を増やせる最大の値以上となる場合は算出時にキャップをかけてしまう
			// 値が変化した時は通知を投げる
			int v = value & ((1 << toggleNum) -1);
			// Bits beyond the list length were dropped above: with 3 entries 0b1010 becomes 0b010,
			// and with an empty list every value becomes 0.
			if( mBitMaskValue != v )
			{
				mBitMaskValue = v;
				ObjectUpdate ();

				// ちゃんと実行中と判定できない場合は通知投げない
				if( Application.isPlaying )
				{
					// Listeners run after ObjectUpdate, so they see the object already updated.
					EventDelegate.Execute( onValueChange );
				}
			}
		}
	}
	public void SetBitMaskValue( int _value )
	{
		bitMaskValue = _value;
	}

	public void AddToggleList( ToggleData _data )
	{
		toggleList.Add(_data);
		OnListChanged ();
	}
	
	/// <summary>
	/// Only a ToggleGroup accepts toggles and only an ActiveSwitch accepts GameObjects; other calls
	/// are ignored.
	/// </summary>
	public void AddToggleList( UICompositeToggle _toggle )
	{
		if(mToggleType != ToggleType.ToggleGroup)
		{
			return;
		}

		ToggleData _data = new ToggleData()
		{
			toggle = _toggle
		};
		AddToggleList (_data);
	}
	
	public void AddToggleList( GameObject _go )
	{
		if(mToggleType != ToggleType.ActiveSwitch)
		{
			return;
		}
		
		ToggleData _data = new ToggleData()
		{
			gameObject = _go
		};
		AddToggleList (_data);
	}

	int mMaxBitMaskValue;
	/// <summary>
	/// Turns every listed child toggle into a Boolean Value toggle linked to this one, which lets
	/// its changes flow back through NotifyToSyncParentToggle.
	/// </summary>
	void OnListChanged()
	{
		foreach( ToggleData data in toggleList )
		{
			if( data == null )
			{
				continue;
			}

			if( data.toggle )
			{
				data.toggle.mToggleType = ToggleType.Value;
				data.toggle.mValueType = ValueType.Boolean;
				data.toggle.mSyncParentToggle = this;
			}
		}
		mMaxBitMaskValue = (1 << toggleNum) - 1;
	}

	/// <summary> 自身がブーリアンなり値なりを保持する場合の切り替え方法 </summary>
	public enum ValueType
	{
		/// <summary> オンオフのみ </summary>
		Boolean,
		/// <summary> ステートIndex数値として扱う </summary>
		Index,
		/// <summary> 第一要素が0、状態の候補が1、第２要素が2,第３要素が3、第Nが(1<<n) </summary>
		BitMask,
		/// <summary> 要素数で扱いたい場合に利用 </summary>
		Count,
	}

	#endregion Toggle値系
	
	#region 親子関係を利用した動作
	
	/// <summary> 親がいる場合に取得できるインデックス </summary>
	public int indexInParent
	{
		get
		{
			// A parent that no longer lists this toggle, or is not a group, yields -1; in the
			// first case the link is also cleared.
			if( mSyncParentToggle && mSyncParentToggle.mToggleType == ToggleType.ToggleGroup )
			{
				int index = mSyncParentToggle.toggleList.FindIndex(
					x => (x.toggle == this)
				);
				if( 0 <= index )
				{
					return index;
				}
				mSyncParentToggle = null;	// 親が存在しない状態で呼び出しが走ることはないので該当データ消す
			}
			return -1;
		}
	}
	#endregion 親子関係を利用した動作
	
	#region Bit演算用
	
	static int[] _countingTailingZeroTable = null;
	/// <summary>
	/// The 64-entry table is built once on first use by shifting the same constant that
	/// GetCountTailingZero multiplies by.
	/// </summary>
	static int[] countingTailingZeroTable { get { 
			if (_countingTailingZeroTable == null) {
				_countingTailingZeroTable = new int[64];
				ulong x = 0x03f566ed27179461UL;
				for( int i = 0; i < 64; i++ ) {
					_countingTailingZeroTable[x >> 58] = i;
					x <<= 1;
				}
			}
			return _countingTailingZeroTable;
	}}

	public static int GetCountTailingZero( long x )
	{
		if( x == 0 ) return -1;
		// x & -x keeps only the lowest set bit, so 12 (0b1100) gives 4; the top six bits of its
		// product with the constant index the table.
		ulong y = (ulong)(x & -x);
		int i = (int)((y * 0x03f566ed27179461UL) >> 58);
		return countingTailingZeroTable[ i ];
	}
	#endregion Bit演算用
}
