/*
 * Start runs as a coroutine that waits frame by frame until callBackStart is set and
 * callBackStringParam is non-empty, then calls callBackStart once with that string.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// 再生完了イベント通知クラス
/// </summary>
/// <remarks>
/// 再生完了イベント通知クラス
/// </remarks>

public class EventObject : MonoBehaviour
{
	[HideInInspector]
	[SerializeField]
	public int callBackParam;
	
	[HideInInspector]
	[SerializeField]
	public callbackEnd callBack;
	
	[HideInInspector]
	[SerializeField]
	public string	callBackStringParam;
	
	[HideInInspector]
	[SerializeField]
	public callbackString	callBackStart;

    [SerializeField]
    [HideInInspector]
    public delegate void callbackEnd(int param);

    [SerializeField]
    [HideInInspector]
    public delegate void callbackString(string strParam);

	// Use this for initialization
	IEnumerator Start()
	{
		// If either one is never set, the loop keeps yielding for as long as the object lives.
		while (this.callBackStart == null || string.IsNullOrEmpty(this.callBackStringParam) == true)
		{
			yield return null;
		}
		this.callBackStart(this.callBackStringParam);
		yield return null;
	}
}
