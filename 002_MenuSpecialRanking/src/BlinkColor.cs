/*
 * Each frame copies MenuUtil.BlinkColor2 into the UIWidget on the same object, so the widget
 * follows that shared blinking color.
 */
using UnityEngine;

/// <summary>
/// 点滅ラベルの点滅
/// </summary>
/// <remarks>
/// 点滅処理
/// </remarks>

public class BlinkColor : MonoBehaviour
{
	private UIWidget wid;
	
	//-----------------------------------------------------
	//	初期化処理
	//-----------------------------------------------------
	void Awake()
	{
		// Looked up only once; if this object has no widget, Update does nothing.
		wid = GetComponent<UIWidget>();
	}

	//-----------------------------------------------------
	//	更新処理
	//-----------------------------------------------------
	void Update()
	{
		if(wid != null)
		{
			wid.color = MenuUtil.BlinkColor2;	// 点滅色
		}
	}
}
