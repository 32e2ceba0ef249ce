/*
 * Runs a test screen for Facebook features. Start sets up the platform SDK and runs a version
 * check, and OnGUI draws whichever screen the state field selects. Button presses and Facebook or
 * SDK callbacks only change the state and the cached results, and the next OnGUI pass draws them.
 * The screen flow is login, then profile fetch, then friend listing or invites. Friend pictures
 * are downloaded by requestFBPicture into a texture cache keyed by Facebook user id. When a
 * friend's app user id is resolved through two SDK lookups, it is shown beside them in the
 * playing-friends list.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Facebook;
using facebook;
using LitJson;
using Gallerex.GALLANO;

public class FacebookScene : MonoBehaviour
{
	/// <summary>
	/// フォントサイズ
	/// </summary>
	private const int FONT_SIZE = 30;
	
	/// <summary>
	/// 保持しているFriend情報
	/// </summary>
	private FBFriendApiResult myFriendListApiResult;
	
	/// <summary>
	/// 招待可能な友達リスト
	/// </summary>
	private FBFriendApiResult myInvitableFriendListApiResult;
	
	/// <summary>
	/// 画面状態
	/// </summary>
	private State state = State.Main;
	
	/// <summary>
	/// 画面の状態
	/// </summary>
	private enum State : int
	{
		Main = 0,
		LoginConfirm,
		LoginExecute,
		GetMyProfile,
		/// <summary>
		/// GetMyProfile sends the profile request once and moves here straight away, so later OnGUI
		/// passes wait for the callback instead of sending the request again.
		/// </summary>
		GetMyProfileWait,
		LoginResult,
		LogoutResult,
		PlayingFriendList,
		InvitableFriendList,
		InviteConfirm,
		InviteResult,
		InviteCancel,
		Error,
	}
	
	/// <summary>
	/// 自分のプロフィール
	/// </summary>
	private FBUserData myFBProfile;
	
	/// <summary>
	/// FB画像キャッシュ
	/// </summary>
	private Dictionary<string, Texture> fbTextureMap = new Dictionary<string, Texture>();
	/// <summary>
	/// Marks ids whose picture download has started. Entries are added before the download and
	/// never removed, so each id is fetched at most once even though OnGUI calls requestFBPicture
	/// on every pass until the texture arrives.
	/// </summary>
	private Dictionary<string, bool> fbTextureRequestFlgMap = new Dictionary<string, bool>();
	
	/// <summary>
	/// FBユーザーIDとアプリユーザーIDの対応
	/// </summary>
	private Dictionary<string, string> fbUserIdMap = new Dictionary<string, string>();
	
	/// <summary>
	/// Default invite text. CallAppRequestAsFriendSelector drops any message longer than 60
	/// characters, so edits must stay within that length.
	/// </summary>
	private string sendMessage = "あなたを招待します！";
	
	// Use this for initialization
	void Start ()
	{
		// MnptSDKSettings定義
		var server = SingletonMonoBehaviour<ServerClient>.Instance;
		var appVersion = 7; // MnptSDKではコードから設定する。Version.Checkはここで使う。（options.txtのstrClientVersionは使わない）
		var gameId = server.MPZ_GALLEREX_GAME_ID;
		// The SDK user id is the server prefix with the saved USER_ID appended; for example,
		// prefix "P" and USER_ID 42 give "P42".
		var userId = server.GALLEREX_USER_ID_PREFIX + SaveData.Data.USER_ID;
		var envType = server.gallerexEnvType;
		var platform = server.sdkPlatform;
		Settings.Initialize(gameId, userId, platform, envType);
		
		Settings.CurrentAppVersion = appVersion;
		Settings.marketType = server.marketType;
		
		Version.CheckUpdate((int param) =>
		{
			var url = Version.GetMarketURL();
			
			// Only result 2 does anything, opening the market URL; 0, 1 and any error callback are
			// ignored, so the scene stays usable.
			switch(param)
			{
			case 0: break;
			case 1: break;
			case 2: Application.OpenURL(url);break;
			}
		}, (long errorCode) => { });
	}
	
	// Update is called once per frame
	void Update () {
	}
	
	void OnGUI ()
	{
		// A new style is built on every OnGUI call so the buttons on this screen use the larger
		// font; the per-friend "招待する" buttons use the default skin instead.
		GUIStyle btn = new GUIStyle(GUI.skin.button);
		btn.fontSize = FONT_SIZE;
		
		// Everything is laid out inside an area inset by 5 pixels. These Begin calls are matched
		// by the End calls after the switch, so a return inside the switch would leave them
		// unmatched.
		GUILayout.BeginArea(new Rect(5, 5, Screen.width - 10, Screen.height - 10));
		GUILayout.BeginVertical();

		if (GUILayout.Button("課金テスト", btn))
		{
			Application.LoadLevel("MpPurchaseTest");
		}
		
		if (myFBProfile != null)
		{
			GUILayout.TextField(myFBProfile.name);
			// OnGUI runs several times per frame, so this check and the request flag inside
			// requestFBPicture keep the profile picture from being downloaded more than once.
			if(!fbTextureMap.ContainsKey(myFBProfile.id))
			{
				StartCoroutine(requestFBPicture(myFBProfile.id, myFBProfile.picture.data.url));
			}
		}
		
		switch (state)
		{
		case State.Main:
			// FB友達にフレンド申請
			if (GUILayout.Button("FB友達にフレンド申請", btn))
			{
				if(FB.IsLoggedIn)
				{
					// The state switches before the request returns, so the list screen shows
					// "通信中..." until the callback fills myFriendListApiResult.
					state = State.PlayingFriendList;

					// フレンド情報の取得
					// 友達（redirect_url[true]）に情報を要求（picture[id,name]fields=）
					FB.API("/me/friends?redirect=true&fields=id,name,picture", Facebook.HttpMethod.GET, result =>
					       {
						if (result.Error != null)
						{
							state = State.Error;
						}
						else
						{
							myFriendListApiResult = JsonMapper.ToObject<FBFriendApiResult>(result.Text);
							if (myFriendListApiResult.data.Count > 0)
							{
								var tmpfbUidList = new List<string>();
								foreach (FBUserData u in myFriendListApiResult.data)
								{
									tmpfbUidList.Add(u.id);
								}
								//FacebookIdListからmntgユーザー検索
								Auth.FacebookIdToPlatformUserIds(
									FB.AppId,
									tmpfbUidList,
									(fbUsersList) => {
										var tmpPlatformUidList = new List<string>();// platformUid
										Dictionary<string, string> pfuidMap = new Dictionary<string, string>(); // key:platformUid value:fbappuid
										foreach(var fbUsers in fbUsersList)
										{
											pfuidMap.Add(fbUsers.pfuid, fbUsers.fbappuid);
											tmpPlatformUidList.Add(fbUsers.pfuid);
										}
										//platformUidListからappid取得
										if(tmpPlatformUidList.Count > 0)
										{
											Auth.PlatformUidToAppUid(
												PlatformID.FACEBOOK,
												tmpPlatformUidList,
												(platformUsersList) => {
													foreach(var platformUsers in platformUsersList)
													{
														var tmpPlatformUid = platformUsers.pfuids[(long)PlatformID.FACEBOOK];
														var tmpfbUid = pfuidMap[tmpPlatformUid];
														// Existing entries are kept, so pressing the button
														// again neither overwrites nor duplicates an id that
														// is already resolved.
														if(!this.fbUserIdMap.ContainsKey(tmpfbUid))
														{
															this.fbUserIdMap.Add(tmpfbUid, platformUsers.appuid);
														}
													}
												},
												(errorCode) => {
												}
											);
										}
									},
									(errorCode) => {
									}
								);
							}
						}
					});
				}
				else
				{
					state = State.LoginConfirm;
				}
			}
			
			// FB友達を招待 (Canvasアプリなし)
			if (GUILayout.Button("FB友達を招待 (Canvasアプリなし)", btn))
			{
				if (FB.IsLoggedIn)
				{
					try
					{
						this.CallAppRequestAsFriendSelector(this.sendMessage, result =>
						{
							if (result.Error != null)
							{
								state = State.Error;
							}
							else if (result.Text.Contains("cancelled"))
							{
								state = State.InviteCancel;
							}
							else
							{
								state = State.InviteResult;
							}
						});
					}
					catch (System.Exception)
					{
						// ignore
					}
				}
				else
				{
					state = State.LoginConfirm;
				}
			}
			
			// FB友達を招待 (Canvasアプリあり)
			if (GUILayout.Button("FB友達を招待 (Canvasアプリあり)", btn))
			{
				if (FB.IsLoggedIn)
				{
					state = State.InvitableFriendList;
					
					// 招待できる友達リストの取得
					FB.API("/me/invitable_friends", Facebook.HttpMethod.GET, apiRequest =>
					{
						if (apiRequest.Error != null)
						{
							state = State.Error;
						}
						else
						{
							myInvitableFriendListApiResult = JsonMapper.ToObject<FBFriendApiResult>(apiRequest.Text);
						}
					});
				}
				else
				{
					state = State.LoginConfirm;
				}
			}
			
			// ログアウト
			if (FB.IsLoggedIn && GUILayout.Button("FaceBookログアウト", btn))
			{
				FB.Logout();
				fbTextureMap.Clear();
				myFriendListApiResult = null;
				myInvitableFriendListApiResult = null;
				state = State.LogoutResult;
			}
			break;
		case State.LoginConfirm:
			// ログイン
			if (GUILayout.Button("FaceBookログイン", btn))
			{
				string perms = "publish_actions, user_friends";
				FB.Login(perms, loginResult =>
				{
					if (loginResult.Error != null)
					{
						state = State.Error;
					}
					else if (!FB.IsLoggedIn)
					{
						state = State.InviteCancel;
					}
					else
					{
						state = State.GetMyProfile;
						
						//Datastore設定
						Auth.Authenticate(
							PlatformID.FACEBOOK,
							FB.AccessToken,
							(result) => {
							},
							(errorCode) => {
							}
						);
					}
					
				});
			}
			if (GUILayout.Button("キャンセル", btn))
			{
				state = FacebookScene.State.Main;
			}
			break;
		case State.GetMyProfile:
			//自分の詳細情報
			FB.API("me?fields=id,name,picture", Facebook.HttpMethod.GET, getMyProfileResult =>
			{
				if(getMyProfileResult.Error != null)
				{
					state = State.Error;
				}
				else
				{
					myFBProfile = JsonMapper.ToObject<FBUserData>(getMyProfileResult.Text);
					state = State.LoginResult;
				}
			});
			state = State.GetMyProfileWait;
			break;
		case State.GetMyProfileWait:
			break;
		case State.LoginResult:
			GUILayout.TextField("ログインしました。");
			if (GUILayout.Button("OK", btn))
			{
				state = State.Main;
			}
			break;
		case State.LogoutResult:
			GUILayout.TextField("ログアウトしました。");
			if (GUILayout.Button("OK", btn))
			{
				state = State.Main;
			}
			break;
		case State.PlayingFriendList:
			if (myFriendListApiResult != null)
			{
				if (GUILayout.Button("戻る", btn))
				{
					state = FacebookScene.State.Main;
				}
				foreach (var data in myFriendListApiResult.data)
				{
					GUILayout.BeginHorizontal();
					string textData = data.name + "\n" + data.id;
					// The app user id appears as a third line only after the two-step lookup
					// started from Main has filled fbUserIdMap for this friend.
					if(this.fbUserIdMap.ContainsKey(data.id))
					{
						textData += "\n" + this.fbUserIdMap[data.id];
					}
					GUILayout.TextField(textData);
					if (!fbTextureMap.ContainsKey(data.id))
					{
						StartCoroutine(requestFBPicture(data.id, data.picture.data.url));
					}
					GUILayout.EndHorizontal();
					if (GUILayout.Button("招待する"))
					{
						// The request targets only this friend by passing an array with one id.
						string[] tmpids = { data.id };
						this.CallAppRequestAsFriendSelector("リクエストテスト", result =>
						{
							if (result.Error != null)
							{
								state = State.Error;
							}
							else if (result.Text.Contains("cancelled"))
							{
								state = State.InviteCancel;
							}
							else
							{
								state = State.InviteResult;
							}
						}, tmpids);
					}
				}
			}
			else
			{
				GUILayout.TextField("通信中...");
			}
			break;
		case State.InvitableFriendList:
			if (myInvitableFriendListApiResult != null)
			{
				if (GUILayout.Button("戻る", btn))
				{
					state = FacebookScene.State.Main;
				}
				// Friends are laid out two per row: isRow opens a horizontal group on the first of
				// a pair and closes it on the second. With three friends, the first two share a
				// row, the third opens a new row, and the check after the loop closes it.
				bool isRow = true;
				foreach (var data in myInvitableFriendListApiResult.data)
				{
					if (isRow)
					{
						GUILayout.BeginHorizontal();
					}
					GUILayout.BeginVertical();
					GUILayout.TextField(data.name);
					if(fbTextureMap.ContainsKey(data.id))
					{
						var texture = fbTextureMap[data.id];
						GUILayout.Box(texture);
					}
					else
					{
						StartCoroutine(requestFBPicture(data.id, data.picture.data.url));
					}
					if (GUILayout.Button("招待する"))
					{
						string[] tmpids = { data.id };
						this.CallAppRequestAsFriendSelector(this.sendMessage, result =>
						{
							if (result.Error != null)
							{
								state = State.Error;
							}
							else if (result.Text.Contains("cancelled"))
							{
								state = State.InviteCancel;
							}
							else
							{
								state = State.InviteResult;
							}
						}, tmpids);
					}
					GUILayout.EndVertical();
					if (!isRow)
					{
						GUILayout.EndHorizontal();
					}
					isRow = !isRow;
				}
				if (!isRow)
				{
					GUILayout.EndHorizontal();
				}
			}
			else
			{
				GUILayout.TextField("通信中...");
			}
			break;
		case State.InviteResult:
			GUILayout.TextField("招待リクエストを送りました。");
			if (GUILayout.Button("OK", btn))
			{
				state = State.Main;
			}
			break;
		case State.InviteCancel:
			GUILayout.TextField("キャンセルしました。");
			if (GUILayout.Button("OK", btn))
			{
				state = State.Main;
			}
			break;
		case State.Error:
			GUILayout.TextField("エラーが発生しました。");
			if (GUILayout.Button("OK", btn))
			{
				state = State.Main;
			}
			break;
		}
		GUILayout.EndVertical();
		GUILayout.EndArea();
	}
	
	/// <summary>
	/// FBバリュー取得
	/// </summary>
	private IEnumerator requestFBPicture(string fbUserId, string pictureUrl)
	{
		// Only the first call for a user id starts a download. If the download fails, nothing is
		// cached and the flag stays set.
		if(!fbTextureRequestFlgMap.ContainsKey(fbUserId) || !this.fbTextureRequestFlgMap[fbUserId])
		{
			this.fbTextureRequestFlgMap.Add(fbUserId, true);
			WWW www = new WWW(pictureUrl);
			yield return www;
			if (string.IsNullOrEmpty(www.error))
			{
				Texture texture = www.texture;
				fbTextureMap.Add(fbUserId, texture);
			}
		}
	}
	
	/// <summary>
	/// 任意の友人に、ランダムに招待
	/// </summary>
	private void CallAppRequestAsFriendSelector(string message, FacebookDelegate callback, string[] ids = null)
	{
		// Messages that are empty or longer than 60 characters are dropped without calling
		// FB.AppRequest, so the callback never runs and the screen keeps its current state.
		if (string.IsNullOrEmpty(message) || message.Length > 60)
		{
			return;
		}

		// The invite button without a Canvas app passes no ids; the list screens pass exactly one.
		FB.AppRequest(
			message,
			OGActionType.Send,
			"FACEBOOK_OBJECT_ID",
			ids,
			string.Empty,
			"Titel",
			callback
			);
	}
}
