/*
 * Plays background music, sound effects and voice clips on one persistent object, adding one
 * AudioSource component per sound. Clip tables come from XML lists under Resources, loaded by
 * coroutines through grm into srcList and soundClipList, while voice clips go into voiceList when
 * requested. Play calls only queue work: SE and voice become SoundCue entries in CueList, and BGM
 * tracks become BGMCue entries in BgmList. Update calls Check every frame to start queued sounds
 * on tempo boundaries, step fades, apply saved volumes and destroy finished sources. The tempo
 * grid follows the BPM and playback time of the front BGM track.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using System.Linq;

public class SoundManager : SingletonMonoBehaviour<SoundManager>
{
	/// <summary>
	/// How a new track joins BgmList. IMMIDIATE clears all BGM first and starts at full volume.
	/// FADE starts at count 1 and fades in while older tracks fade out. MEASURE holds the new track
	/// silent until the next measure boundary, then swaps it in.
	/// </summary>
	public enum BGM_CONNECT
	{
		IMMIDIATE	= 0,
		FADE,
		MEASURE,
	};

	/// <summary>
	/// Tempo grids that queued sounds can wait for. NONE is set true every frame, so it never
	/// delays anything. GRID is a quarter of a beat, BEAT is one beat and MEASURE is four beats.
	/// MAX only sizes the per-type arrays.
	/// </summary>
	public enum TEMPO_TYPE
	{
		NONE		= 0,
		GRID,
		BEAT,
		MEASURE,

		MAX
	};

	public enum RESULT { EFFECT_CURSOR_DECIDE = 0, EFFECT_CURSOR_CANCEL }
	// BGM track indexes for PlayBGM(int).
	public static class BGM { public const int TITLE = 0, MainMenu = 1; }
	public static class eBGM { public const int D_2 = 3; }
	/// <summary>
	/// Only the BGM_NAME value matters: PlayBGM(BGM_DIR, BGM_NAME) ignores the directory.
	/// </summary>
	public enum BGM_DIR { BGM_DIR_COMMON }
	public enum BGM_NAME { BGM_RAIL = 1 }
	
	private const float Volume_BGM_Default = 0.25f;
	private const float Volume_SE_Default = 0.22f;
	private const float Volume_VOICE_Default = 0.50f;
	
	//セーブデータから読んだVolume値で再生中の音のパラメータを変更する処理
	//BGM
	float ref_Volume_BGM = 0;
	//SE
	float ref_Volume_SE = 0;
	//VOICE
	float ref_Volume_VOICE = 0;

	public float Volume_BGM = 1;
	public float Volume_SE = 1;
	public float Volume_VOICE = 1;
	
	public int BgmFadeFrame = 30;
	public int BgmCrossFadeFrame = 120;
	public int BgmFadeOutFrame = 120;
	
	/// <summary>
	/// Per TEMPO_TYPE values: the period length in milliseconds, the position inside the current
	/// period from 0 to 1, and whether a period boundary was crossed this frame.
	/// </summary>
	int[] TempoTime = new int[(int)TEMPO_TYPE.MAX];
	float[] TempoRate = new float[(int)TEMPO_TYPE.MAX];
	bool[] Tempo = new bool[(int)TEMPO_TYPE.MAX];
	
	/// <summary>
	/// Invoked with callbackParam at the moment a MEASURE-connected track actually starts.
	/// </summary>
	[HideInInspector]	[SerializeField]	public delegate void callbackPlay( int param );
	
	/// <summary>
	/// One BGM track in BgmList. count runs from 0 to countMax and sets the volume fraction. played
	/// becomes true after the track's first Check pass, so a freshly added cue with count 0 is not
	/// removed at once.
	/// </summary>
	private class BGMCue
	{
		public bool played;
		public bool fadeout;
		public bool active = true;
		
		public bool measureChange;
		public float tempo;
		public int index;
		public int count;
		public int countMax;
		public callbackPlay callback;
		public int callbackParam;
		public AudioClip clip;
		public AudioSource source;
		public System.Action onPlayEnd;
		
		public void Release() {
			if( source != null ) {
				Destroy( source );
			}
			source = null;
			clip = null;
		}
	}
	
	List<BGMCue> BgmList = new List<BGMCue>();
	
	/// <summary>
	/// A delayed PlayBGM. Check decrements waitCount once per frame, and only for the first request
	/// in the list.
	/// </summary>
	private class BGMReq
	{
		public int index;
		public int waitCount;
	}
	List<BGMReq> BgmReqList = new List<BGMReq>();
	
	/// <summary>
	/// A set of clips under one tag. Entries from SoundList hold one clip. BGM entries hold no
	/// clips and only infos, which list track name, tempo and whether to load from Resources (rc).
	/// playNum counts plays in the current frame, up to playNumMax.
	/// </summary>
	private class SoundSource
	{
		public enum TYPE
		{
			NONE = 0,
			RANDOM,
		};
		
		public TYPE type;
		
		public string name;
		
		public class Info
		{
			public string name;
			public float tempo;
			public bool rc;
		};
		
		public bool b_clip = true;
		
		public List<AudioClip> clips = new List<AudioClip>();
		public List<Info> infos = new List<Info>();
		
		public int playIndex;
		
		public int playNumMax = 1;
		public int playNum;
	};
	
	/// <summary>
	/// A queued SE or voice sound. playeStart turns true once Play was called on its tempo
	/// boundary. played turns true once Check sees it playing, so a sound that has stopped after
	/// that can be released.
	/// </summary>
	private class SoundCue
	{
		public enum TYPE
		{
			BGM = 0,
			SE,
			VOICE,
		};
		
		public bool playeStart = false;
		
		public bool played = false;
		public int tempoID = 0;
		
		public TYPE typeID;
		public AudioSource source;

		
		public SoundCue( TYPE type, TEMPO_TYPE tempo, AudioSource src ) {
			this.typeID = type;
			this.tempoID = (int)tempo;
			this.source = src;
			
			this.played = false;
			this.playeStart = false;
		}
		
		public void Release() {
			if( source != null ) {
				Destroy( source );
			}
			source = null;
		}
	}
	
	List<SoundCue> CueList = new List<SoundCue>();
    Dictionary<string, SoundSource> srcList = new Dictionary<string, SoundSource>();
    Dictionary<string, SoundSource> voiceList = new Dictionary<string, SoundSource>();
    Dictionary<string, AudioClip> soundClipList = new Dictionary<string, AudioClip>();
	
	bool Loaded = false;
	
	/// <summary>
	/// Keeps the first instance across scene loads and destroys any duplicate object.
	/// </summary>
	public void Awake()
	{
		if( this != SoundManager.Instance ) {
			Destroy( this.gameObject );
			return;
		}
		DontDestroyOnLoad( this.gameObject );
	}
	
	void LoadSoundList( string xml_name )
	{
		StartCoroutine( LoadSoundListAsync( xml_name ) );
	}
	
	/// <summary>
	/// SoundList nodes each load one clip by name through grm and register it under its tag in
	/// srcList and under its name in soundClipList. A repeated tag or name makes Dictionary.Add
	/// throw, which ends the coroutine. BGMList nodes add their attr entries to a clipless RANDOM
	/// source under the tag, so several files can add tracks to the same tag.
	/// </summary>
	private IEnumerator LoadSoundListAsync( string xml_name )
	{
		TextAsset text_asset = (TextAsset)Resources.Load( xml_name, typeof( TextAsset ) );
        XmlDocument doc = new XmlDocument();
        doc.LoadXml( text_asset.text );
		XmlNodeList list_tag = doc.SelectNodes("SoundSource/SoundList");
		foreach( XmlNode node_tag in list_tag ) {
			string tag = node_tag.Attributes["tag"].Value;
			string name = node_tag.Attributes["name"].Value;
			
			SoundSource src = null;
			
			AudioClip clip = null;
			// Each clip load is awaited before the next node is read, so the BGMList section runs
			// only after every SoundList clip has been tried.
			yield return StartCoroutine( grm.LoadAudioAsync( name, (result)=>{ clip = result; }));
			
			if( clip == null ) {
				Debug.LogError( "audio error:" + name );
				continue;
			}
			
			src = new SoundSource();
			src.name = name;
			
			src.clips.Add( clip );
			
			srcList.Add( tag, src );
			
			soundClipList.Add(name, clip);
		}

		XmlNodeList list_bgm = doc.SelectNodes("SoundSource/BGMList");
		foreach( XmlNode node in list_bgm ) {
			string tag = node.Attributes["tag"].Value;
			XmlNodeList list_attr = node.SelectNodes( "attr" );
			if( !srcList.ContainsKey( tag ) ) {
				SoundSource src = new SoundSource();
				src.type = SoundSource.TYPE.RANDOM;
				src.name = "bgm";
				src.b_clip = false;
				srcList.Add( tag, src );
			}
			SoundSource info = srcList[tag];
			foreach( XmlNode node_attr in list_attr ) {
				string str = node_attr.Attributes["name"].Value;

				SoundSource.Info src = new SoundSource.Info();
				src.name = str;
				
				str = node_attr.Attributes["tempo"].Value;
				src.tempo = float.Parse( str );
				
				if( node_attr.Attributes["rc"] != null ) {
					str = node_attr.Attributes["rc"].Value;
					src.rc = bool.Parse( str );
				}
				info.infos.Add( src );
			}
		}
	}
	
	/// <summary>
	/// Loads the main list once. Reset clears Loaded so that Load can run again.
	/// </summary>
	public void Load() {
		if( Loaded ) {
			return;
		}
		Loaded = true;

		LoadSoundList( "xml/soundlist" );
	}

	/// <summary>
	/// Sets a default 130 BPM grid: GRID = (int)(60000/130/4) = 115 ms, BEAT = 461 ms, MEASURE =
	/// 1846 ms. grm must be assigned before either list load starts, because the coroutines call
	/// into it.
	/// </summary>
	void Start() {
		SetTempo( 130 );
		
		grm = Gallerex.Sdk.Util.UnitySingleton<GameResourceManager>.Instance;
		LoadSoundList( "xml/soundlist_rc" );
		if( AssetFileManager.Instance.AssetBundleReady )
		{
			Load();
		}
	}
	
	/// <summary>
	/// Stops every sound and empties the tables, then reloads only the rc list. The main list waits
	/// for the next Load call. Voice clips are cleared inside ResetVoice.
	/// </summary>
	public void Reset() 
	{
		ResetBGM();
		ResetSE();
		ResetVoice();
		
		CueList.Clear();
		srcList.Clear();
		soundClipList.Clear();
		
		LoadSoundList("xml/soundlist_rc");

		Loaded = false;
	}
	
	public void Update()
	{
		if(SaveData.IsInitVolume() == true){
			SaveData.AddVolume();
		}
		
		// Saved volumes are scaled by 0.01, so a stored 50 becomes 0.5 and is applied to playing
		// sources in Check.
		ref_Volume_BGM = SaveData.GetVolume(SaveData.VOLUME_ID.BGM) * 0.01f;
		ref_Volume_SE = SaveData.GetVolume(SaveData.VOLUME_ID.SE) * 0.01f;
		ref_Volume_VOICE = SaveData.GetVolume(SaveData.VOLUME_ID.VOICE) * 0.01f;
        
		Check();
	}
	
	public float Bpm;
	
	/// <summary>
	/// Clears all boundary flags and recomputes period lengths in whole milliseconds from the BPM;
	/// see Start for the numbers at 130.
	/// </summary>
	public void SetTempo( float bpm ) {
		Bpm = bpm;
		for( int i = (int)TEMPO_TYPE.GRID; i < (int)TEMPO_TYPE.MAX; i++ ) {
			Tempo[i] = false;
		}
		TempoTime[(int)TEMPO_TYPE.GRID] = (int)(60*1000 / Bpm / 4.0f );
		TempoTime[(int)TEMPO_TYPE.BEAT] = (int)(60*1000 / Bpm );
		TempoTime[(int)TEMPO_TYPE.MEASURE] = (int)(60*1000 / Bpm * 4 );
	}
	
	public bool IsTempo( TEMPO_TYPE type ) {
		return Tempo[(int)type];
	}
	
	public float GetTempoRate( TEMPO_TYPE type ) {
		return TempoRate[(int)type];
	}
	
	int SoundTime = 0;
	/// <summary>
	/// A boundary counts as crossed when the playback position modulo the period becomes smaller
	/// than the previous frame's. Example with MEASURE 1846: 1840 then 1850 gives 1840 &gt; 4, so
	/// the flag is true. A loop back to time 0 also counts. With no BGM every flag is true, so
	/// queued sounds play immediately.
	/// </summary>
	private void updateTempo() {
		if( BgmList.Count <= 0 ) {
			for( int i = (int)TEMPO_TYPE.GRID; i < (int)TEMPO_TYPE.MAX; i++ ) {
				Tempo[i] = true;
			}
			Tempo[(int)TEMPO_TYPE.NONE] = true;
			return;
		}
		
		BGMCue cue = BgmList[0];
		int oldTime = SoundTime;
		SoundTime = (int)(cue.source.time*1000);
		for( int i = (int)TEMPO_TYPE.GRID; i < (int)TEMPO_TYPE.MAX; i++ ) {
			int oldt = oldTime % TempoTime[i];
			int curt = SoundTime % TempoTime[i];
			if( oldt > curt ) {
				Tempo[i] = true;
			}
			else {
				Tempo[i] = false;
			}
			TempoRate[i] = (float)(curt) / (float)TempoTime[i];
		}
		Tempo[(int)TEMPO_TYPE.NONE] = true;
	}
	
	/// <summary>
	/// Runs once per frame. It resets per-tag play counts, updates tempo flags, services CueList,
	/// then either performs a pending measure swap or steps BGM fades, and finally advances the
	/// delayed BGM queue. Lists are walked backwards so RemoveAt does not skip entries.
	/// </summary>
	void Check()
	{
		foreach( KeyValuePair<string, SoundSource> pair in srcList ) {
			SoundSource info = pair.Value;
			info.playNum = 0;
		}
		
		updateTempo();
		
		bool noBGM = false;
		for( int i = CueList.Count-1; i >= 0; i-- ) {
			// Cues released by ResetSE, ResetVoice or Release itself have a null source and are
			// dropped here.
			if( CueList[i].source == null ) {
				CueList[i].Release();
				CueList.RemoveAt(i);
				continue;
			}
			if( !CueList[i].playeStart ) {
				// SE queued by tag waits for the GRID boundary, up to about 115 ms at 130 BPM.
				// Cues on NONE start at once.
				if( Tempo[CueList[i].tempoID] ) {
					CueList[i].source.Play();
					CueList[i].playeStart = true;
				}
				continue;
			}
			if( CueList[i].source.isPlaying ) {
				switch( CueList[i].typeID ) {
				case SoundCue.TYPE.BGM:
					CueList[i].source.volume = ref_Volume_BGM;
					break;
				case SoundCue.TYPE.SE:
					CueList[i].source.volume = ref_Volume_SE;
					break;
				case SoundCue.TYPE.VOICE:
					CueList[i].source.volume = ref_Volume_VOICE;
					// Any playing voice halves all BGM volume later in this pass.
					noBGM = true;
					break;
				}
				if( !CueList[i].played ) {
					CueList[i].played = true;
				}
			}
			else {
				if( CueList[i].played ) {
					CueList[i].Release();
					CueList.RemoveAt(i);
				}
			}
		}

		bool bgmChange = false;
		// A MEASURE-connected track waits as the second entry. bgmChange also suppresses fade
		// stepping while it waits, so the current track holds its volume.
		if( BgmList.Count >= 2 ) {
			BGMCue cue = BgmList[1];
			if( cue.measureChange && !cue.fadeout ) {
				bgmChange = true;
				if( Tempo[(int)TEMPO_TYPE.MEASURE] ) {
					BGMCue pcue = BgmList[0];
					pcue.source.Stop();
					pcue.Release();
					BgmList.Remove( pcue );

					cue.source.Play();
					SetTempo( cue.tempo );
					if( cue.callback != null ) {
						cue.callback( cue.callbackParam );
					}
				}
			}
		}
		if( !bgmChange ) {
			for( int i = BgmList.Count-1; i >= 0; i-- ) {
				BGMCue cue = BgmList[i];
				// A track that has faded to 0 after at least one pass is removed.
				if( cue.count == 0 && cue.played ) {
					cue.source.Stop();
					cue.Release();
					BgmList.Remove( cue );
				}
				else {
					cue.played = true;
					// onPlayEnd fires within the last second of the clip and is then cleared, so
					// it runs once even though the source loops.
					if( cue.source.time >= cue.clip.length - 1.0f ) {
						DelegateExtension.Exec(cue.onPlayEnd);
						cue.onPlayEnd = null;
					}
					// Only the newest, non-fading track fades in. Every other track fades out, one
					// step per frame. Example: FADE over one running track starts at 1/120 and
					// reaches full volume after 119 more frames.
					if( i == BgmList.Count-1 && !cue.fadeout ) {
						if( ++cue.count >= cue.countMax ) {
							cue.count = cue.countMax;
						}
					}
					else {
						if( --cue.count <= 0 ) {
							cue.count = 0;
						}
					}
					cue.source.volume = ((float)(cue.count) / (float)cue.countMax) * ref_Volume_BGM;
					if( noBGM ) {
						cue.source.volume *= 0.5f;
					}
				}
			}
		}
		
		if( BgmReqList.Count > 0 ) {
			BGMReq req = BgmReqList[0];
			if( --req.waitCount <= 0 ) {
				PlayBGM( req.index );
				BgmReqList.Remove( req );
			}
		}
	}

	/// <summary>
	/// Queues a track to start through PlayBGM(int) after waitCount frames.
	/// </summary>
	public void PlayBGM( int index, int waitCount ) {
		BGMReq req = new BGMReq();
		req.index = index;
		req.waitCount = waitCount;
		BgmReqList.Add( req );
	}

	public void PlayBGM( BGM_DIR dir, BGM_NAME name ) { PlayBGM( (int)name, 30 ); }

	public void PlayBGM( int index ) {
		PlayBGM( index, BGM_CONNECT.FADE, null, 0, null);
	}
	
	public void PlayBGM( int index, System.Action onPlayEnd ) {
		PlayBGM( index, BGM_CONNECT.FADE, null, 0, onPlayEnd);
	}

	/// <summary>
	/// Needs a source tagged "bgm". A negative index fades out all BGM. Other indexes wrap by the
	/// track count, for example 7 with 5 tracks selects 2. Requesting the only track that is
	/// already playing does nothing and returns false. True means a load was started, not that the
	/// track plays.
	/// </summary>
	public bool PlayBGM( int index, BGM_CONNECT con, callbackPlay cb = null, int cbParam = 0, System.Action onPlayEnd = null ) {
		if( !srcList.ContainsKey( "bgm" ) ) {
			return false;
		}
		
		SoundSource src = srcList[ "bgm" ];
		if( index < 0 ) {
			FadeOutBGM();
			return false;
		}
		index = index % src.infos.Count;

		if( BgmList.Count == 1 ) {
			if( BgmList[0].index == index ) {
				return false;
			}
		}
		
		StartCoroutine( PlayBGMAsync( index, con, cb, cbParam, onPlayEnd ) );

		return true;
	}
	
	private IEnumerator PlayBGMAsync(int index, BGM_CONNECT con, callbackPlay cb, int cbParam, System.Action onPlayEnd = null)
	{
        SoundSource src = srcList["bgm"];

		AudioClip clip = null;
		
		// Tracks flagged rc load from Resources under "sound/". Others load through grm.
		if( src.infos[index].rc ) {
            ResourceRequest rq = Resources.LoadAsync("sound/" + src.infos[index].name);
            yield return new WaitWhile(() => !(rq.isDone));
            clip = rq.asset as AudioClip;
		} else {
			yield return StartCoroutine( grm.LoadAudioAsync( src.infos[index].name, (result)=>{ clip = result; } ) );
		}
		
		if( clip != null ) {
			
			if( con == BGM_CONNECT.IMMIDIATE ) {
				// Clears BGM only after the clip is loaded, so the old track keeps playing during
				// the load.
				ResetBGM();
			}
			
			AudioSource source = null;
			source = gameObject.AddComponent<AudioSource>();
			source.volume = ref_Volume_BGM;
			
			BGMCue cue = new BGMCue();
			cue.clip = clip;
			cue.source = source;
			
			cue.source.clip = cue.clip;
			cue.source.loop = true;
			cue.tempo = src.infos[index].tempo;
			cue.index = index;
			cue.onPlayEnd = onPlayEnd;
			
			if( con == BGM_CONNECT.MEASURE ) {
				cue.measureChange = true;
				cue.callback = cb;
				cue.callbackParam = cbParam;
			}
			else {
				cue.source.Play();
			
				SetTempo( cue.tempo );
			}
			
			// With tracks already present the fade spans BgmCrossFadeFrame (120) frames, otherwise
			// BgmFadeFrame (30). FADE starts at 1. Other modes start at countMax, which is full
			// volume.
			if( BgmList.Count >= 1 ) {
				cue.count = (con==BGM_CONNECT.FADE)?1:BgmCrossFadeFrame;
				cue.countMax = BgmCrossFadeFrame;
			}
			else {
				cue.count = (con==BGM_CONNECT.FADE)?1:BgmFadeFrame;
				cue.countMax = BgmFadeFrame;
			}
			
			BgmList.Add( cue );
		}
		
		yield break;
	}
	
	/// <summary>
	/// True when no delayed request is waiting and no crossfade or measure swap has two tracks in
	/// BgmList.
	/// </summary>
	public bool ReadyBGM() {
		if( BgmReqList.Count > 0 ) {
			return false;
		}
		if( BgmList.Count > 1 ) {
			return false;
		}
		return true;
	}
	
	public void CancelBGM_Callback() {
		for( int i = BgmList.Count-1; i >= 0; i-- ) {
			BGMCue cue = BgmList[i];
			cue.callback = null;
		}
	}
	
	/// <summary>
	/// Stops and destroys every track and also drops delayed requests.
	/// </summary>
	public void ResetBGM() {
		for( int i = BgmList.Count-1; i >= 0; i-- ) {
			BGMCue cue = BgmList[i];
			cue.source.Stop();
			cue.Release();
			BgmList.Remove( cue );
		}
		BgmList.Clear();
		BgmReqList.Clear();
	}
	
	/// <summary>
	/// Marks all tracks to fade out. A track at full volume has its count and countMax reset to
	/// BgmFadeOutFrame, so it fades over 120 frames. A track that is mid-fade keeps its current
	/// position and length.
	/// </summary>
	public void FadeOutBGM() {
		for( int i = BgmList.Count-1; i >= 0; i-- ) {
			BGMCue cue = BgmList[i];
			cue.fadeout = true;
			if( cue.count == cue.countMax ) {
				cue.count = cue.countMax = BgmFadeOutFrame;
			}
		}
	}
	
	public void StopBGM() {
		ResetBGM();
	}
	
	public void Pause( bool bPause ) {
		for( int i = BgmList.Count-1; i >= 0; i-- ) {
			BGMCue cue = BgmList[i];
			if( bPause ) {
				cue.source.Pause();
			} else {
				cue.source.Play();
			}
		}
	}

	/// <summary>
	/// Plays at most playNumMax (1) sounds per tag per frame, because Check resets playNum each
	/// frame. index is clamped to the last clip, so an index of 5 with 3 clips plays clip 2.
	/// </summary>
	public void PlaySE( string tag, int index ) {
		if( !srcList.ContainsKey( tag ) ) {
			return;
		}
		
		SoundSource info = srcList[tag];
		if( info.playNum >= info.playNumMax ) {
			return;
		}
		
		++info.playNum;
		
		AudioSource source = null;
		source = gameObject.AddComponent<AudioSource>();
		source.volume = ref_Volume_SE;
		if( info.type == SoundSource.TYPE.RANDOM ) {
			source.clip = info.clips[Random.Range(0,info.clips.Count)];
		}
		else {
			source.clip = info.clips[Mathf.Min(info.clips.Count-1, index)];
		}
		if( source.clip == null ) {
			if( source != null ) {
				Destroy( source );
			}
			return;
		}
		
		CueList.Add( new SoundCue( SoundCue.TYPE.SE, TEMPO_TYPE.GRID, source ) );
	}

    /// <summary>
    /// Plays a clip by file name from soundClipList with no tempo wait and no per-frame limit.
    /// </summary>
    public void PlaySE(string clipName)
    {
        if (!soundClipList.ContainsKey(clipName))
        {
            return;
        }
        AudioClip clip = soundClipList[clipName];
        if (clip != null)
        {
            AudioSource source = null;
            source = gameObject.AddComponent<AudioSource>();
            source.clip = clip;
            source.volume = ref_Volume_SE;
            CueList.Add(new SoundCue(SoundCue.TYPE.SE, TEMPO_TYPE.NONE, source));
        }
    }
		
	/// <summary>
	/// Releasing sets each source to null, and Check removes those cues on the next frame.
	/// </summary>
	public void ResetSE() {
		foreach( SoundCue cue in CueList ) {
			if( cue.typeID != SoundCue.TYPE.SE || cue.source == null ) {
				continue;
			}
			cue.source.Stop();
			cue.played = true;
			cue.Release();
		}
	}
	
	//SEシステム部分
	public void PlaySE_ButtonSysOK() { PlaySE( "sys_ok" ); }
	public void PlaySE_ButtonSysNG() { PlaySE( "sys_backicon" ); }
	public void PlaySE_ButtonSelectDiver() { PlaySE( "sys_select01" ); }
	public void PlaySE_ButtonFix() { PlaySE( "sys_diverselect" ); }

    GameResourceManager grm;
	
	
	/// <summary>
	/// Non-random sources cycle through their clips in order: with 3 clips, successive calls play
	/// 0, 1, 2, 0.
	/// </summary>
	public void PlayVoice( string tag ) {
		if( !voiceList.ContainsKey( tag ) ) {
			return;
		}
		
		AudioSource source = null;
		source = gameObject.AddComponent<AudioSource>();
		source.volume = ref_Volume_VOICE;
		SoundSource info = voiceList[tag];
		if( info.type == SoundSource.TYPE.RANDOM ) {
			source.clip = info.clips[Random.Range(0,info.clips.Count)];
		}
		else {
			source.clip = info.clips[info.playIndex];
			info.playIndex = (info.playIndex + 1)%info.clips.Count;
		}
		
		CueList.Add( new SoundCue( SoundCue.TYPE.VOICE, TEMPO_TYPE.GRID, source ) );
	}
	
	public void PlayVoice( int id, string tag ) {
		// Builds the same key format as LoadVoice: id 12 with tag "_win" becomes "id:12_win".
		string voice_tag = "id:" + id + tag;
		PlayVoice( voice_tag );
	}
	
	public bool ExistsVoice(string fileName)
	{
		if (fileName == null)
		{
			return false;
		}
		return grm.ExistsDataFile( fileName.ToLower() );
	}
	
	/// <summary>
	/// Loads synchronously through grm. A tag that already exists gets the clip appended, which
	/// extends its playback cycle.
	/// </summary>
	bool loadVoice( string tag, string name ) //vc_found_***
	{
		AudioClip clip = null;

		clip = grm.LoadAudio( name );
		
		if( clip == null ) {
			Debug.LogError( "voice error:" + tag+":"+name );
			return false;
		}
		
		if( voiceList.ContainsKey( tag ) ) {
			SoundSource src = voiceList[tag];
			src.clips.Add( clip );
		}
		else {
			SoundSource src = new SoundSource();
			src.name = name;
			
			src.clips.Add( clip );
			voiceList.Add( tag, src );
		}
		return true;
	}

	/// <summary>
	/// Coroutine form of loadVoice with the same append-or-create rule.
	/// </summary>
	IEnumerator LoadVoiceAsync( string tag, string name ) {
		AudioClip clip = null;
		
		yield return StartCoroutine( grm.LoadAudioAsync( name, (result)=>{ clip = result; })); 
		
		if( clip == null ) {
			Debug.LogError( "voice error:" + tag+":"+name );
			yield break;
		}
		
		if( voiceList.ContainsKey( tag ) ) {
			SoundSource src = voiceList[tag];
			src.clips.Add( clip );
		}
		else {
			SoundSource src = new SoundSource();
			src.name = name;
			
			src.clips.Add( clip );
			voiceList.Add( tag, src );
		}
	}
	
	public bool LoadVoice( string name )
	{
		return loadVoice( name, name );
	}
	
	public bool LoadVoice( int id, string tag, string name )
	{
		if( name == null ) {
			return false;
		}
		
		string voice_tag = "id:" + id + tag;
		return loadVoice( voice_tag, name );
	}
	
	public void ResetVoice() {
		foreach( SoundCue cue in CueList ) {
			if( cue.typeID != SoundCue.TYPE.VOICE || cue.source == null ) {
				continue;
			}
			cue.source.Stop();
			cue.played = true;
			cue.Release();
		}
		voiceList.Clear();
	}
	
	/// <summary>
	/// Stopped voice cues are released by Check on a later frame, once they have been seen playing.
	/// </summary>
	public void StopVoice() {
		foreach( SoundCue cue in CueList ) {
			if( cue.typeID != SoundCue.TYPE.VOICE || cue.source == null ) {
				continue;
			}
			if(!cue.source.isPlaying)
			{
				continue;
			}
			cue.source.Stop();
		}		
	}
	
	
	/// <summary>
	/// Any other id returns 0.01.
	/// </summary>
	public float GetVolumeDefault(SaveData.VOLUME_ID id)
	{
		switch(id)
		{
			case SaveData.VOLUME_ID.BGM:
			{
				return Volume_BGM_Default;
			}
			
			case SaveData.VOLUME_ID.SE:
			{
				return Volume_SE_Default;
			}

			case SaveData.VOLUME_ID.VOICE:
			{
				return Volume_VOICE_Default;
			}		
		}
		
		return 0.01f;
	}

	/// <summary>
	/// Reports the front track, which is the older one during a crossfade, and returns 1 when no
	/// BGM exists.
	/// </summary>
	public int GetPlayingBGMIndex()
	{
		if(BgmList.Count <= 0)
		{
			return 1;
		}
		return BgmList.First().index;
	}
}
