// Stand-in for UnityEngine.WWW: real HTTP (GET, or POST with data and headers) on a background task; hosts go through EngineLoop.HostMap.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Web;

namespace UnityEngine
{
	public class WWW : IDisposable
	{
		static readonly HttpClient http = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
		readonly CancellationTokenSource cancel = new CancellationTokenSource();
		volatile bool done;
		readonly int frame = EngineLoop.FrameCount; // as in Unity, a reply is seen no earlier than the next frame
		byte[] data;
		string err;
		Texture2D tex;

		public WWW(string url) : this(url, null, null) { }
		public WWW(string url, byte[] postData) : this(url, postData, null) { }
		public WWW(string url, byte[] postData, Dictionary<string, string> headers)
		{
			lock (EngineLoop.wwwLock) EngineLoop.wwwInFlight++;
			Task.Run(() => Send(MapHost(url), postData, headers));
		}

		/// <summary>
		/// Unlike Unity, which sends to the URL as given, this stub swaps in the host, and the port
		/// if one is given, that EngineLoop.HostMap lists under the URL's authority, then
		/// host:port, then host, in that order; a relative or unlisted URL is sent unchanged.
		/// </summary>
		static string MapHost(string url)
		{
			if (!Uri.TryCreate(url, UriKind.Absolute, out Uri u)) return url;
			Dictionary<string, string> map = EngineLoop.HostMap;
			if (!map.TryGetValue(u.Authority, out string to) && !map.TryGetValue(u.Host + ":" + u.Port, out to) && !map.TryGetValue(u.Host, out to)) return url;
			string[] hp = to.Split(':');
			var b = new UriBuilder(u) { Host = hp[0] };
			if (hp.Length > 1) b.Port = int.Parse(hp[1]);
			return b.Uri.AbsoluteUri;
		}

		async Task Send(string url, byte[] postData, Dictionary<string, string> headers)
		{
			try {
				using var req = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, url);
				if (postData != null) {
					req.Content = new ByteArrayContent(postData);
					req.Content.Headers.ContentType = new MediaTypeHeaderValue("application/x-www-form-urlencoded");
				}
				if (headers != null)
					foreach (KeyValuePair<string, string> h in headers) {
						if (h.Key.Equals("Content-Type", StringComparison.OrdinalIgnoreCase) && req.Content != null) req.Content.Headers.ContentType = MediaTypeHeaderValue.Parse(h.Value);
						else if (!req.Headers.TryAddWithoutValidation(h.Key, h.Value)) req.Content?.Headers.TryAddWithoutValidation(h.Key, h.Value);
					}
				using HttpResponseMessage resp = await http.SendAsync(req, cancel.Token);
				data = await resp.Content.ReadAsByteArrayAsync();
				if (!resp.IsSuccessStatusCode) err = (int)resp.StatusCode + " " + resp.ReasonPhrase;
			} catch (Exception e) {
				err = e.Message;
			} finally {
				done = true;
				lock (EngineLoop.wwwLock) {
					EngineLoop.wwwInFlight--;
					EngineLoop.wwwFinished++;
					Monitor.PulseAll(EngineLoop.wwwLock);
				}
			}
		}

		public bool isDone => done && EngineLoop.FrameCount > frame;
		/// <summary>
		/// Only 0 or 1 here; Unity's progress also gives fractions while a download runs.
		/// </summary>
		public float progress => isDone ? 1f : 0f;
		public string error => isDone ? err : null;
		public byte[] bytes => isDone && data != null ? data : new byte[0];
		public string text => isDone && data != null ? Encoding.UTF8.GetString(data) : "";
		public Texture2D texture {
			get {
				if (tex is null) {
					tex = new Texture2D(2, 2, TextureFormat.ARGB32, false);
					tex.LoadImage(bytes);
				}
				return tex;
			}
		}

		public void Dispose()
		{
			if (!done) cancel.Cancel();
		}

		public static string EscapeURL(string s) => HttpUtility.UrlEncode(s);
		public static string UnEscapeURL(string s) => HttpUtility.UrlDecode(s);
	}
}
