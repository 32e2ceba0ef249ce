/*
 * Sends ranking-stage results. It reuses the result handling of SCAPI_GameResult, with
 * specialStage set so that Done maps the item_* reward fields. Its own MakeScoreString takes the
 * sid from the ranking start response, and both versions write to the same static STAGE_SCORE.
 */
using UnityEngine;
using System;
using System.Text.RegularExpressions;

public class SCAPI_GameResultRanking : SCAPI_GameResult
{
	/**
	 * ステージ結果送信
	 */
	public override void Open ()
	{
		specialStage = true;
		sc = SingletonMonoBehaviour<ServerClient>.Instance;

		long ts = sc.ServerTime;
		string timestampS = ts.ToString ();
		string scoreString = LitJson.JsonMapper.ToJson (STAGE_SCORE.STAGE_SCORE);
		scoreString = Regex.Replace (scoreString, " ", string.Empty);
		scoreString = Regex.Replace (scoreString, "\n", string.Empty);
		scoreString = Regex.Replace (scoreString, "\r", string.Empty);
		// The hashing and body building match the base Open; only the endpoint differs.
		STAGE_SCORE.cs2 = SingletonMonoBehaviour<ServerClient>.Instance.MD5Hash (scoreString + timestampS + md5Key, 5);
		EBP = LitJson.JsonMapper.ToJson (STAGE_SCORE);
		sc.createConnectPost_SID_EBP ("/rankingstage/result/" + sc.SESSION_ID + "@" + sc.ACCESS_TOKEN + "/" + sc.currentStringParam, EBP, timestampS);
	}

	/// <summary>
	/// The sid comes from SCAPI_GameStartRanking.Data, so that start response must already have
	/// been parsed.
	/// </summary>
	static public void MakeScoreString (RES_STAGE_SCORE score)
	{
		if (score != null && SCAPI_GameStartRanking.Data.STAGE_SCORE != null) {
			int rnd = SCAPI_GameStartRanking.Data.STAGE_SCORE.sid;

			score.a = encryptVaule (rnd, "a", score.a);
			score.b = encryptVaule (rnd, "b", score.b);
			score.c = encryptVaule (rnd, "c", score.c);
			if (null != score.d) {
				foreach (var phase in score.d) {
					phase.d1 = encryptVaule (rnd, "d1", phase.d1);
					phase.d2 = encryptVaule (rnd, "d2", phase.d2);
				}
			}
			STAGE_SCORE.STAGE_SCORE = score;
		} else {
			STAGE_SCORE.STAGE_SCORE = new RES_STAGE_SCORE ();
		}
	}
}
