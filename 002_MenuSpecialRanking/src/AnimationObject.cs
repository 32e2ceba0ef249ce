/*
 * Keeps an end flag for a playing animation: setEnd raises it and calls callBack with
 * callBackParam, IsEnd reads it, and reset clears it together with param.
 */
using UnityEngine;

/// <summary>
/// アニメーション
/// </summary>
/// <remarks>
/// 汎用再生
/// </remarks>

public class AnimationObject : MonoBehaviour
{
	/// <summary>
	/// setEnd passes this value to callBack, whatever argument setEnd itself receives.
	/// </summary>
	[HideInInspector]
	[SerializeField]
	public int callBackParam;
	
	[HideInInspector]
	[SerializeField]
	public callbackAnimEnd callBack;
	
	/// <summary>
	/// False until setEnd runs; reset sets it back to false so the object can be reused.
	/// </summary>
	bool	b_endanime;
	int param=0;
	
    [HideInInspector]
    [SerializeField]
    public delegate void callbackAnimEnd(int param);

	//-----------------------------------------------------
	//	初期化処理
	//-----------------------------------------------------
	void Start ()
	{
	}
	
	//-----------------------------------------------------
	//	更新処理
	//-----------------------------------------------------
	void Update()
	{
	}
	//-----------------------------------------------------
	//	リセットする
	//-----------------------------------------------------
	public void reset()
	{
		b_endanime = false;
		param = 0;
	}
	
	//-----------------------------------------------------
	//	終了しているかどうか
	//-----------------------------------------------------
	public bool IsEnd()
	{
		return b_endanime;
	}
	//-----------------------------------------------------
	//	パラメータ取得
	//-----------------------------------------------------
	public int getParam()
	{
		return param;
	}
	
	//-----------------------------------------------------
	//	アニメ終了を触れるようにする
	//-----------------------------------------------------
	void setEnd(int param)
	{
		// アニメ終了
		b_endanime = true;
		// With no callback set, only the flag changes, and callers must poll IsEnd.
		if(callBack != null)
		{
			callBack(callBackParam);
		}
	}
}
