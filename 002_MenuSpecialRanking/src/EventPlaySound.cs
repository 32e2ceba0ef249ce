/*
 * Plays sound effects through SoundManager.PlaySE using the entries in sources. PlayN plays the
 * tag and index of sources[N] for N from 0 to 9. PlayFast plays the tag of sources[0] through the
 * PlaySE overload that takes only a tag. Every method is private and takes no arguments.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One sound reference: the tag and index handed to PlaySE. It is serializable so that lists of it
/// can be edited in the Inspector.
/// </summary>
[System.Serializable]
public class EventSoundSource
{
	public string tag       =       string.Empty;
	public int    index     =       0;
}

/// <summary>
/// サウンド再生オブジェクトデータ
/// </summary>
/// <remarks>
/// サウンド再生オブジェクトデータクラス
/// </remarks>

public class EventPlaySound : MonoBehaviour
{

	/// <summary>
	/// A sound's position in this list is the number of the PlayN method that plays it.
	/// </summary>
	public List<EventSoundSource>   sources = new List<EventSoundSource>();
	//-----------------------------------------------------
	//	初期化処理
	//-----------------------------------------------------
	void Start()
	{
	}
	
	//-----------------------------------------------------
	//	更新処理
	//-----------------------------------------------------
	void Update()
	{
	}
	
	//-----------------------------------------------------
	//	SE再生（ 0 〜 9番にイベントにパラメータ記載してください）
	//-----------------------------------------------------
	private void Play0()
	{
		// Indexing throws when the list is too short; for example, Play3 needs at least four
		// entries.
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE( sources[ 0 ].tag, sources[ 0 ].index );
	}
	
	private void Play1()
	{
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE( sources[ 1 ].tag, sources[ 1 ].index );
	}
	
	private void Play2()
	{
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE( sources[ 2 ].tag, sources[ 2 ].index );
	}
	private void Play3()
	{
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE( sources[ 3 ].tag, sources[ 3 ].index );
	}
	
	private void Play4()
	{
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE( sources[ 4 ].tag, sources[ 4 ].index );
	}
	
	private void Play5()
	{
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE( sources[ 5 ].tag, sources[ 5 ].index );
	}
	
	private void Play6()
	{
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE( sources[ 6 ].tag, sources[ 6 ].index );
	}

	private void Play7()
	{
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE( sources[ 7 ].tag, sources[ 7 ].index );
	}
	
	private void Play8()
	{
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE( sources[ 8 ].tag, sources[ 8 ].index );
	}
	
	private void Play9()
	{
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE( sources[ 9 ].tag, sources[ 9 ].index );
	}
	
	private void PlayFast()
	{
		// Uses only the tag of the first entry; its index is not passed.
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE( sources[ 0 ].tag );
	}
}
