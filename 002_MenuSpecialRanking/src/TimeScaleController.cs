/*
 * Persistent singleton that sets the frame rate at startup and controls Time.timeScale: outside
 * the "MpStage" scene it is reset to 1 after each load, while in that scene Update raises it as
 * the smoothed frame rate falls and derives fMulTime from the same rate.
 */
using System;
using UnityEngine;

public class TimeScaleController : SingletonMonoBehaviour<TimeScaleController>
{
	public const float	fBaseScaleTime	= 1.0f;	// ゲームの基本再生値
	public const float	fScaleTime		= 1.5f;	// ＨＰ閾値以下のスケール値

	// マルチプレイ用
	public const float	fMulBaseTime	= 1.0f;	// 再生タイム
	public const float	fMulDelayTime	= 2.0f;	// 遅延タイム
	public const float	fMulSkillTime	= 0.5f;	// 必殺再生タイム

	public const float	fMulComboTime	= 0.1f;	// 遅延再生タイム

	public float		fMulTime		= 0.5f;	// マルチプレイ用の再生可能タイム

	public GUIStyle		textStyle;

	private float deltaTime = 0.0f;
	private bool bMpScene = false;

	// here s the wake function
	public void Awake() {
		// A second copy destroys its whole GameObject, so only the first instance survives scene
		// loads.
		if (this != Instance) {
			Destroy(this.gameObject);
			
			return;
		}
		DontDestroyOnLoad(this.gameObject);
		
		
		QualitySettings.vSyncCount = 0; //垂直同期をOFFにする
		Application.targetFrameRate = 60; //60fpsで動かせるようにがんばる
		Shader.WarmupAllShaders();
		
	}

	// Level変更完了時に
	void OnLevelWasLoaded() {
		// マルチシーンに入ったらskillTime制御をかける
		string sceneName = Application.loadedLevelName;
		if(!sceneName.Equals("MpStage"))
		{
			// 経過時間とオブジェクトのプレイタイムを制御する
			Time.timeScale = fBaseScaleTime;
		}
	}

	// Update is called once per frame
	private void Update()
	{
		string sceneName = Application.loadedLevelName;
		if(sceneName.Equals("MpStage"))
		{
			// Moves the smoothed frame time 10% toward this frame's time; it starts at 0, so the
			// first frames read as a very high rate and leave the scale at 1.
			this.deltaTime += (Time.deltaTime - this.deltaTime) * fMulComboTime; // deltaTimeを均す

			// フレームレートから再生速度を決める
			float fps = 1.0f / this.deltaTime;
			// Log base fps of 60: 60 fps gives 1 and 30 fps about 1.20; the next line keeps the
			// scale between 1 and 50.
			float changeTimeScale = Mathf.Log(60.0f, fps);

			Time.timeScale = Mathf.Min(((changeTimeScale < fMulBaseTime) ? fMulBaseTime : changeTimeScale), 50.0f);

			// MultiStageSceneの遅延値を算出
			float delayVal = fps * 0.017453292f;
			// At 30 fps delayVal is about 0.52 and becomes fMulTime; at 60 fps it is about 1.05
			// and is capped at 1.
			fMulTime = (delayVal > fMulBaseTime) ? fMulBaseTime : delayVal;
		}
	}

	public float getMulTime()		{ return fMulTime; }
	public float getMulBaseTime()	{ return fMulBaseTime; }
	public int getComboTime()		{ return 0; }

}
