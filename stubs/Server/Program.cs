// Stand-in for the game's patch CDN, version-check (GM) server and download host, run from the command line:
//   dotnet run --project stubs/Server -- <folder> [port]
// prints the URL and serves the folder until Enter, end of input or Ctrl+C.
using System;
using System.Threading;

namespace Server
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			if (args.Length < 1)
			{
				Console.Error.WriteLine("usage: Server <folder> [port]");
				return 2;
			}
			using var server = new StaticServer(args[0], args.Length > 1 ? int.Parse(args[1]) : 0);
			Console.WriteLine(server.Url);
			var done = new ManualResetEventSlim();
			Console.CancelKeyPress += (s, e) => { e.Cancel = true; done.Set(); };
			new Thread(() => { Console.In.ReadLine(); done.Set(); }) { IsBackground = true }.Start();
			done.Wait();
			return 0;
		}
	}
}
