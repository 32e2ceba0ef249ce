/*
 * Pushes player statistics to the Tapjoy and Metaps Analytics SDKs once a server response arrives;
 * the response text is ignored and Done always returns true. Debug logging for both SDKs is
 * switched off on every call, but user data goes out only when the server client reports a
 * production environment. Tapjoy receives values through SetCohort, which skips unchanged ones,
 * while Metaps receives them on every call.
 */
using UnityEngine;
using TapjoyUnity;
public class SCAPI_Analystycs : SCAPI_Base
{
	static public bool enable = false;

	public override bool Done( string res )
	{
		enable = SingletonMonoBehaviour<ServerClient>.Instance.ProductionEnvironment;

		// Tapjoy
		Tapjoy.SetDebugEnabled( false );

		// Metaps Analytics
		MetapsAnalyticsScript.SetLogEnabled( false );

		// Tapjoy を最新の状態にする
		if( enable )
		{
			SCAPI_UserProfile._USER_PROFILE userProfile = SCAPI_UserProfile.Data.USER_PROFILE;

			// アプリのバージョンを設定
			Tapjoy.SetAppDataVersion( ServerClient.AppVersion.ToString() );

			// ユーザーIDをトレース
			Tapjoy.SetUserID( userProfile.user_id.ToString() );

			// レベル
			SetCohort( Cohort.Level, userProfile.rank );

			// フレンド
			int friends = SCAPI_StageInfo.Data.GAME_FRIEND_STAGE_DATA.Count;
			SetCohort( Cohort.Friends, friends );

			// 王冠
			SetCohort( Cohort.Crowns, userProfile.total_stars, x =>
			{
				// Crowns fall into buckets of 50 by integer division, so 137 stars gives 100 and
				// the text "100~ Crowns".
				return string.Format( "{0}~ Crowns", x / 50 * 50 );
			} );

			// 担当した依頼数
			SetCohort( Cohort.Cleared, userProfile.stage_clear, x =>
			{
				// Below 20 the bucket width is 10, from 20 on it is 20: 15 gives "10~ Cleared", 47
				// gives "40~ Cleared".
				return string.Format( "{0}~ Cleared", ( x < 20 ) ? ( x / 10 * 10 ) : ( x / 20 * 20 ) );
			} );

			// Metaps Analytics
			MetapsAnalyticsScript.SetUserProfile( "ORIGINAL_ID", userProfile.user_id.ToString() );
			MetapsAnalyticsScript.SetUserProfile( "LEVEL", userProfile.rank.ToString() );
			MetapsAnalyticsScript.SetUserProfile( "FRIENDS_COUNT", friends.ToString() );

			int from, to;

			from = userProfile.total_stars / 50 * 50;
			to = from + 49;
			MetapsAnalyticsScript.SetAttribute( "Crowns", string.Format( "{0}~{1} Crowns", from, to ) );

			// Metaps always uses width-10 buckets for clears, so 47 becomes "40~49 Cleared".
			from = userProfile.stage_clear / 10 * 10;
			to = from + 9;
			MetapsAnalyticsScript.SetAttribute( "Cleared", string.Format( "{0}~{1} Cleared", from, to ) );
		}

		return true;
	}

	void SetCohort( Cohort cohort, int value, System.Func<int, string> onCohortConvert = null )
	{
		string prefsKey = "SCAPI_Tapjoy_Cohort_" + cohort.ToString();
		string customValue = ( onCohortConvert == null ) ? string.Empty : onCohortConvert( value );

		// Compares the raw value, not the bucket text, so any change in stars resends the crowns
		// cohort; the default of -1 makes the first call per cohort send.
		if( PlayerPrefs.GetInt( prefsKey, -1 ) != value )
		{
			Debug.Log( string.Format( "$$$$ [Tapjoy] Send cohort {0}, value = {1}, custom = {2},", cohort, value, customValue ) );

			PlayerPrefs.SetInt( prefsKey, value );

			if( cohort == Cohort.Level )
			{
				Tapjoy.SetUserLevel( value );
			}
			else if( cohort == Cohort.Friends )
			{
				Tapjoy.SetUserFriendCount( value );
			}
			else
			{
				// Crowns and Cleared go out as cohort variables 1 and 2, their enum values, with
				// the bucket text.
				Tapjoy.SetUserCohortVariable( (int)cohort, customValue );
			}
		}
	}

	// CS用の定義
	enum Cohort
	{
		Crowns		= 1, // 王冠数
			Cleared		= 2, // 担当した依頼数
			Level		= 3, // レベル
			Friends		= 4, // フレンド
	}

	public override void Open()
	{
	}

}
