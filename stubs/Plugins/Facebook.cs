// Stand-in for the Facebook Unity SDK (FB, FBResult): never initialised nor logged in; every call answers with an error.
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
		public static bool IsInitialized { get { return false; } }
		public static bool IsLoggedIn { get { return false; } }
		public static string AppId { get { return ""; } }
		public static string UserId { get { return ""; } }
		public static string AccessToken { get { return ""; } }

		static void Fail(FacebookDelegate callback)
		{
			if (callback != null) callback(new FBResult("", "not available"));
		}

		public static void Login(string scope = "", FacebookDelegate callback = null) { Fail(callback); }

		public static void Logout() { }

		public static void API(string query, HttpMethod method, FacebookDelegate callback = null, Dictionary<string, string> formData = null) { Fail(callback); }

		public static void AppRequest(string message, OGActionType actionType, string objectId, string[] to, string data = "", string title = "", FacebookDelegate callback = null) { Fail(callback); }

		public static void AppRequest(string message, string[] to = null, List<object> filters = null, string[] excludeIds = null, int? maxRecipients = null, string data = "", string title = "", FacebookDelegate callback = null) { Fail(callback); }
	}
}
