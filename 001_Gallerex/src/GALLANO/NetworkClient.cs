/*
 * Callers add headers and url-encoded fields first; Request then starts a coroutine on the host.
 * The coroutine sends a POST when there is form data and a GET otherwise, polls each frame until
 * the request is done or times out, and then calls one of the callback fields, none of which are
 * null-checked.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace Gallerex.GALLANO
{
	// One request, run as a coroutine on its host: exactly one of OnDone, OnFail or OnDisposed (timeout) follows.
	public class NetworkClient
	{
		public Action<WWW> OnDone;
		public Action<string> OnFail;
		public Action OnDisposed;
		public float Timeout;

		private MonoBehaviour host;
		private string url;
		private bool debugMode;
		private Dictionary<string, string> headers = new Dictionary<string, string>();
		private StringBuilder form = new StringBuilder();

		public NetworkClient(MonoBehaviour host, string url)
		{
			this.host = host;
			this.url = url;
		}

		public void AddHeader(string name, string value)
		{
			headers[name] = value;
		}

		public void AddData(string name, string value)
		{
			// Fields are joined with & and escaped, and a null value becomes empty. For example,
			// AddData("a","1") followed by AddData("b",null) gives "a=1&b=".
			form.Append(form.Length > 0 ? "&" : "").Append(WWW.EscapeURL(name)).Append('=').Append(WWW.EscapeURL(value ?? ""));
		}

		public void SetDebugMode(bool debug)
		{
			debugMode = debug;
		}

		public void Request()
		{
			host.StartCoroutine(Run());
		}

		private IEnumerator Run()
		{
			if (url == null || !url.StartsWith("http")) {
				OnFail("bad url: " + url);
				yield break;
			}
			// Headers go out only with the form post; the GET constructor takes none.
			WWW www = form.Length > 0 ? new WWW(url, Encoding.UTF8.GetBytes(form.ToString()), headers) : new WWW(url);
			float start = Time.realtimeSinceStartup;
			while (!www.isDone) {
				// Timeout is in real seconds, and a value of 0 or less waits forever.
				if (Timeout > 0f && Time.realtimeSinceStartup - start > Timeout) {
					www.Dispose();
					OnDisposed();
					yield break;
				}
				yield return null;
			}
			if (debugMode) {
				Logger.Log(url + " -> " + (www.error ?? www.text));
			}
			// A null or empty error counts as success.
			if (string.IsNullOrEmpty(www.error)) {
				OnDone(www);
			} else {
				OnFail(www.error);
			}
		}
	}
}
