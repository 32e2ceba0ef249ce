/*
 * Destroys its GameObject once setEnd has been called: setEnd sets the flag and calls callBack
 * with callBackParam at once, and the next Update destroys the object.
 */
using UnityEngine;

/// <summary>
/// アニメーション
/// </summary>
/// <remarks>
/// ワンショットOBJ
/// </remarks>

public class AnimationOneShot : MonoBehaviour
{
	[HideInInspector]
	[SerializeField]
	public int callBackParam;

    [HideInInspector]
    [SerializeField]
    public callbackAnimEnd callBack;

	
	private bool	b_endanime;

	//-----------------------------------------------------
	//	初期化処理
	//-----------------------------------------------------
	void Start()
	{
		b_endanime = false;
	}
	
	//-----------------------------------------------------
	//	更新処理
	//-----------------------------------------------------
	void Update()
	{
		// Destruction waits for Update, so the callback always runs while the object still exists.
		if(b_endanime)
		{
			Destroy(gameObject);
		}
	}
	
	//-----------------------------------------------------
	//	アニメ終了を触れるようにする
	//-----------------------------------------------------
	public void setEnd()
	{
		// アニメ終了
		b_endanime = true;
		if(callBack != null)
		{
			callBack(callBackParam);
		}
	}
    [HideInInspector]
    [SerializeField]
    public delegate void callbackAnimEnd(int param);
}
