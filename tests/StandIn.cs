using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Starts the server stand-in on a free port over a data folder of the test's own, and points a fresh engine at it.
static class StandIn
{
	public static Server.StandInServer Start(params string[] pathAndJson)
	{
		string root = Path.Combine(Path.GetTempPath(), "standin-" + Guid.NewGuid().ToString("N"));
		for (int i = 0; i < pathAndJson.Length; i += 2) {
			string file = Path.Combine(root, pathAndJson[i] + ".json");
			Directory.CreateDirectory(Path.GetDirectoryName(file));
			File.WriteAllText(file, pathAndJson[i + 1]);
		}
		EngineLoop.Reset();
		EngineLoop.DataPath = Path.Combine(root, "save");
		var server = new Server.StandInServer(root).Start();
		EngineLoop.HostMap = new Dictionary<string, string> { { "sandbox.api.example:83", "127.0.0.1:" + server.Port } };
		return server;
	}
}
