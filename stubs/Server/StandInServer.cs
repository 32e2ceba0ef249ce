// Stand-in for the game's server and the publisher's platform API: a plain HTTP server on
// 127.0.0.1 that answers every request by the JSON file under the data folder whose path matches
// the longest leading part of the request path (the query and any SID@TOKEN segment left out);
// a path naming a folder under data/patch/ (with or without .zip) gets that folder as a zip of its
// files, each encrypted with the game's DCrypt, as the title's download expects; the platform refuses
// a purchase confirm (POST .../transactions/ID) that carries no store receipt, with its bad-receipt code.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace Server
{
	public class StandInServer : IDisposable
	{
		public readonly string DataPath;
		public readonly int Port;
		public string Url { get { return "http://127.0.0.1:" + Port; } }
		// What was asked, in order: "METHOD /path?query" and the body, for tests to check (each a copy taken under the lock,
		// as requests still come in on the listener's thread).
		readonly List<string> requests = new List<string>(), bodies = new List<string>();
		public List<string> Requests { get { lock (requests) return new List<string>(requests); } }
		public List<string> Bodies { get { lock (requests) return new List<string>(bodies); } }
		HttpListener listener;

		public StandInServer(string dataPath, int port = 0)
		{
			DataPath = dataPath;
			Port = port > 0 ? port : FreePort();
		}

		static int FreePort()
		{
			var l = new TcpListener(IPAddress.Loopback, 0);
			l.Start();
			int port = ((IPEndPoint)l.LocalEndpoint).Port;
			l.Stop();
			return port;
		}

		public StandInServer Start()
		{
			listener = new HttpListener();
			listener.Prefixes.Add(Url + "/");
			listener.Start();
			Task.Run(Loop);
			return this;
		}

		async Task Loop()
		{
			while (listener != null && listener.IsListening) {
				HttpListenerContext ctx;
				try { ctx = await listener.GetContextAsync(); } catch { return; }
				try { Answer(ctx); } catch { ctx.Response.Abort(); }
			}
		}

		void Answer(HttpListenerContext ctx)
		{
			string body = new StreamReader(ctx.Request.InputStream).ReadToEnd();
			lock (requests) {
				requests.Add(ctx.Request.HttpMethod + " " + ctx.Request.RawUrl);
				bodies.Add(body);
			}
			byte[] reply = Find(ctx.Request.Url.AbsolutePath);
			if (Regex.IsMatch(ctx.Request.Url.AbsolutePath, "/transactions/[^/]*$") && !Regex.IsMatch(body, "(^|&)receipt=[^&]")) {
				reply = Encoding.UTF8.GetBytes("{\"status\":\"ng\",\"error\":{\"code\":10120107}}");
			} else if (reply == null) {
				ctx.Response.StatusCode = 404;
				reply = Encoding.UTF8.GetBytes("{\"status\":\"ng\",\"error\":{\"code\":404}}");
			}
			ctx.Response.ContentType = "application/json";
			ctx.Response.ContentLength64 = reply.Length;
			ctx.Response.OutputStream.Write(reply, 0, reply.Length);
			ctx.Response.Close();
		}

		// The reply file for a path: the longest leading run of its segments that names a file.
		public byte[] Find(string path)
		{
			string[] segments = path.Split('/', StringSplitOptions.RemoveEmptyEntries)
				.Select(Uri.UnescapeDataString).Where(s => !s.Contains('@')).ToArray();
			string patch = Path.ChangeExtension(Path.Combine(DataPath, Path.Combine(segments)), null);
			if (segments.Length == 2 && segments[0] == "patch" && Directory.Exists(patch)) return Zip(patch);
			for (int n = segments.Length; n > 0; n--) {
				string file = Path.Combine(DataPath, Path.Combine(segments.Take(n).ToArray()) + ".json");
				if (File.Exists(file)) {
					return File.ReadAllBytes(file);
				}
			}
			return null;
		}

		static byte[] Zip(string folder)
		{
			var ms = new MemoryStream();
			using (var zip = new ZipArchive(ms, ZipArchiveMode.Create, true))
				foreach (string file in Directory.GetFiles(folder))
					using (var w = new StreamWriter(zip.CreateEntry(Path.GetFileName(file)).Open()))
						w.Write(DCrypt.Encrypt(File.ReadAllText(file)));
			return ms.ToArray();
		}

		public void Dispose()
		{
			var l = listener;
			listener = null;
			if (l != null) {
				l.Close();
			}
		}
	}
}
