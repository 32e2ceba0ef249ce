// Console start of the server stand-in: dotnet run --project stubs/Server -- [PORT] [DATA]
using System;
using System.IO;

namespace Server
{
	static class Program
	{
		static void Main(string[] args)
		{
			int port = args.Length > 0 ? int.Parse(args[0]) : 8780;
			string data = args.Length > 1 ? args[1] : Path.Combine(AppContext.BaseDirectory, "data");
			using (var server = new StandInServer(data, port).Start()) {
				Console.WriteLine("serving " + data + " on " + server.Url);
				Console.ReadLine();
			}
		}
	}
}
