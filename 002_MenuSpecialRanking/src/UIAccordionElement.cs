/*
 * Acts as an accordion header. It owns a UIGrid on childRoot and hides or shows that grid by
 * tweening childRoot's scale, flattening it along the grid's layout axis when closed. Init must
 * run before the cell size or arrangement properties, which read grid and childTransform. The
 * owning panel calls Init and then listens to OnExpand and OnCollapse to move the headers below.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(UIDragScrollView))]
public class UIAccordionElement : MonoBehaviour
{
	/// <summary>
	/// 自身のTransform
	/// </summary>
	Transform			myTransform;
	/// <summary>
	/// 子要素のTransform
	/// </summary>
	Transform			childTransform;

	/// <summary>
	/// 子要素のパネル管理オブジェクト
	/// </summary>
	[SerializeField]
	GameObject 			childRoot;

	/// <summary>
	/// 子要素のコンテナ
	/// </summary>
	GameObject 			childContainer;

	/// <summary>
	/// 子要素を並べるUIGrid
	/// </summary>
	UIGrid				grid;

	/// <summary>
	/// Heightをオフセットで補正
	/// </summary>
	[SerializeField]
	float OffsetY;

	/// <summary>
	/// 閉じた時のスケール
	/// </summary>
	Vector3 targetScale = Vector3.one;
	
	/// <summary>
	/// 折りたたみアニメーションのコンポーネント
	/// </summary>
	TweenScale			tweenScale;

	/// <summary>
	/// 開状態かどうか
	/// </summary>
	bool isExpand;
	/// <summary>
	/// Setting true or false starts the tween even when already in that state, unless a tween is
	/// still running.
	/// </summary>
	public bool IsExpand
	{
		get{ return isExpand;}
		set
		{
			if (value) 
			{
				Expand();
			}
			else
			{
				Collapse();
			}
		}
	}
	/// <summary>
	/// 子要素のリスト
	/// </summary>
	List<GameObject> list 			= new List<GameObject>();
	public int Count
	{
		get{ return list.Count;}
	}

	public float CellHeight
	{
		get{ return grid.cellHeight;}
		set{ grid.cellHeight = value;}
	}

	public float CellWidth
	{
		get{ return grid.cellWidth;}
		set{ grid.cellWidth = value;}
	}

	public UIGrid.Arrangement arrangement
	{
		get{ return grid.arrangement;}
		set
		{ 
			grid.arrangement = value;
			switch (value) 
			{
			case UIGrid.Arrangement.Horizontal:
				// Horizontal layout collapses width to zero and vertical collapses height; this
				// also applies the collapsed scale at once. If no arrangement is ever set,
				// targetScale stays one, so Collapse tweens to full size.
				childTransform.localScale = targetScale = new Vector3 (0f, 1f, 1f);
				break;
			case UIGrid.Arrangement.Vertical:
				childTransform.localScale = targetScale = new Vector3 (1f, 0f, 1f);
				break;
			}
		}
	}

	bool isInit;
	void Awake(){}
	void Update(){}

	public void Init()
	{
		if (isInit) 
		{
			return;
		}
		UIDragScrollView drag = GetComponent<UIDragScrollView> ();
		myTransform = transform;
		
		childTransform = childRoot.transform;
		childRoot.transform.localPosition = new Vector3(0f, OffsetY, 0f);
		
		grid = childRoot.GetComponent<UIGrid>();

		// Initが呼ばれたのでスキップさせる
		isInit = true;
	}

	#region アコーディオンの開閉
	void OnClick()
	{
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
		Toggle ();
	}
	/// <summary>
	/// アコーディオン(パネル)の開閉のトグル
	/// </summary>
	public void Toggle () 
	{
		IsExpand = !IsExpand;
	}
	/// <summary>
	/// アコーディオン(パネル)を開く処理
	/// </summary>
	/// <param name="time">かかる時間</param>
	public void Expand (float time = 0.2f) 
	{
		// A call made while the previous open or close tween is still running is ignored, so
		// isExpand and the callbacks stay in step with the last tween started.
		if (tweenScale != null &&  tweenScale.enabled)
		{
			return;
		}
		tweenScale = TweenScale.Begin (childRoot, time, Vector3.one);
		
		isExpand = true;
		if (OnExpand != null) 
		{
			OnExpand(this);
		}
	}
	public System.Action<UIAccordionElement> OnExpand;
	
	/// <summary>
	/// アコーディオン(パネル)を閉じる処理
	/// </summary>
	/// <param name="time">かかる時間</param>
	public void Collapse (float time = 0.2f)
	{
		if (tweenScale != null &&  tweenScale.enabled)
		{
			return;
		}
		tweenScale = TweenScale.Begin (childRoot, time, targetScale);

		isExpand = false;
		if (OnCollapse != null) 
		{
			OnCollapse(this);
		}
	}
	public System.Action<UIAccordionElement> OnCollapse;
	#endregion

	#region 子要素を追加
	/// <summary>
	/// 子要素を追加し追加したオブジェクトを返す
	/// </summary>
	/// <param name="prefab">子要素</param>
	public GameObject Add (GameObject prefab) 
	{
		// 子要素を追加
		GameObject ret = NGUITools.AddChild (childRoot, prefab);
		// Children are added to list so that Count includes them; the panel multiplies Count by
		// its cell height to move later headers.
		grid.Reposition ();
		list.Add (ret);
		return ret;
	}
	#endregion
}
