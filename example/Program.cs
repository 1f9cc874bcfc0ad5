// The start: does what Unity and the launch scene would do for the game's scripts, on the stand-ins.
// Serves example/server (plus SamplePatch's 1.0.0-1.0.1.zip) as the patch CDN and version server, builds
// the launch scene, runs frames until the Lua entry has run, then loads the triple game and turns typed
// commands into pointer input.
// The data folder stays between runs (a second start skips extraction); `-- --clean` starts from none.
using System;
using System.IO;
using System.Threading;
using UnityEngine;
using LuaFramework;
using Server;

public static class Program
{
	public static int Main(string[] args)
	{
		string baseDir = AppContext.BaseDirectory;
		string data = Path.Combine(Path.GetTempPath(), "triple-example");
		if (Array.IndexOf(args, "--clean") >= 0 && Directory.Exists(data))
			Directory.Delete(data, true);
		Application.persistentDataPath = Path.Combine(data, "persistent");
		Application.temporaryCachePath = Path.Combine(data, "cache");
		Directory.CreateDirectory(Application.temporaryCachePath);

		SamplePatch.Write(Path.Combine(baseDir, "server/update/version/patch/android/official/v1.0"), Util.AppContentPath() + "StreamingAssets.zip");
		using (StaticServer server = new StaticServer(Path.Combine(baseDir, "server")))
		{
			AppConst.PatchUrl = server.Url + "/update/version";
			AppConst.GmUrl = server.Url + "/gm/index.php?p=front&c=Link&act=version";
			AppConst.DownloadUrl = server.Url + "/StreamingAssets.zip";
			LuaManager.extraSearchPaths.Add(Path.Combine(baseDir, "GameServer", "lua"));

			LaunchController launcher = LaunchScene.Build();
			string initLog = Util.DataPath + "log/init.log";
			if (File.Exists(initLog))
				File.Delete(initLog);
			string shown = null;
			if (!Frames(() =>
			{
				if (launcher.progMsg.text != shown)
					Console.WriteLine("[progress] " + (shown = launcher.progMsg.text));
				return File.Exists(initLog);
			}, 30))
			{
				Console.WriteLine("the launcher did not reach the Lua entry");
				return 1;
			}
			Console.WriteLine("launch done");
			TripleScene.Load();
			Commands.Run(Console.In, args);
		}
		return 0;
	}

	/// <summary>Runs frames at about real time (the servers answer in real time) until done or the time is up.</summary>
	public static bool Frames(Func<bool> done, float seconds)
	{
		DateTime end = DateTime.Now.AddSeconds(seconds);
		while (!done())
		{
			if (DateTime.Now > end)
				return false;
			Engine.Step(1f / 60f);
			Thread.Sleep(5);
		}
		return true;
	}
}
