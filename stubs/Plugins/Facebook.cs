// Stand-in for the Facebook Unity SDK (FB, FBResult): a plain sign-in stand-in. Login signs in as a local test user
// (unless the setting FACEBOOK_LOGIN=cancel makes the user cancel the dialog); the Graph calls the game makes (its
// profile, its friends, the invitable friends) and app requests are answered from the small data below.
using System;
using System.Collections.Generic;

namespace Facebook
{
	public enum HttpMethod { GET, POST, DELETE }

	public enum OGActionType { Send, AskFor, Turn }

	public delegate void FacebookDelegate(FBResult result);

	public class FBResult
	{
		public FBResult(string text, string error = null)
		{
			Text = text;
			Error = error;
		}

		public string Text { get; private set; }
		public string Error { get; private set; }
	}

	public static class FB
	{
		// The test user and its friends: fb-200 plays the game (platform user pf-200 in the server stand-in's auth data),
		// fb-300 does not and can be invited.
		const string Me = "{\"id\":\"fb-100\",\"name\":\"Test User\",\"picture\":{\"data\":{\"is_silhouette\":false,\"url\":\"http://cdn.game.example/facebook/fb-100.jpg\"}}}";
		const string Friends = "{\"data\":[{\"id\":\"fb-200\",\"name\":\"Sora\",\"picture\":{\"data\":{\"is_silhouette\":false,\"url\":\"http://cdn.game.example/facebook/fb-200.jpg\"}}}]}";
		const string Invitable = "{\"data\":[{\"id\":\"fb-300\",\"name\":\"Kai\",\"picture\":{\"data\":{\"is_silhouette\":false,\"url\":\"http://cdn.game.example/facebook/fb-300.jpg\"}}}]}";

		static bool loggedIn;

		public static bool IsInitialized { get { return true; } }
		public static bool IsLoggedIn { get { return loggedIn; } }
		public static string AppId { get { return "fbapp-1"; } }
		public static string UserId { get { return loggedIn ? "fb-100" : ""; } }
		public static string AccessToken { get { return loggedIn ? "fb-token" : ""; } }

		public static void Login(string scope = "", FacebookDelegate callback = null)
		{
			loggedIn = Environment.GetEnvironmentVariable("FACEBOOK_LOGIN") != "cancel";
			if (callback != null) callback(new FBResult(loggedIn ? "{\"access_token\":\"fb-token\",\"user_id\":\"fb-100\"}" : "{\"cancelled\":true}"));
		}

		public static void Logout() { loggedIn = false; }

		public static void API(string query, HttpMethod method, FacebookDelegate callback = null, Dictionary<string, string> formData = null)
		{
			string text = !loggedIn ? null : query.StartsWith("me?") ? Me : query.StartsWith("/me/friends") ? Friends : query.StartsWith("/me/invitable_friends") ? Invitable : null;
			if (callback != null) callback(text != null ? new FBResult(text) : new FBResult("", "not available"));
		}

		public static void AppRequest(string message, OGActionType actionType, string objectId, string[] to, string data = "", string title = "", FacebookDelegate callback = null)
		{
			AppRequest(message, to, null, null, null, data, title, callback);
		}

		public static void AppRequest(string message, string[] to = null, List<object> filters = null, string[] excludeIds = null, int? maxRecipients = null, string data = "", string title = "", FacebookDelegate callback = null)
		{
			if (callback != null) callback(loggedIn ? new FBResult("{\"request\":\"req-1\",\"to\":[\"" + string.Join("\",\"", to ?? new string[0]) + "\"]}") : new FBResult("", "not logged in"));
		}
	}
}
