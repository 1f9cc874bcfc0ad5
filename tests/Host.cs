using System;
using System.IO;
using System.Threading;
using UnityEngine;
using LuaFramework;
using LuaInterface;
using Server;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test gets a fresh engine, its own data folders and a local server folder; Dispose tears them down.
/// </summary>
public class Host : IDisposable
{
	public readonly string root;
	public readonly string www;
	StaticServer server;

	public Host()
	{
		Engine.Reset();
		root = Path.Combine(Path.GetTempPath(), "triple-tests", Guid.NewGuid().ToString("N"));
		www = Path.Combine(root, "www");
		Directory.CreateDirectory(www);
		Application.platform = RuntimePlatform.Android;
		Application.version = "1.0";
		Application.persistentDataPath = Path.Combine(root, "persistent");
		Application.temporaryCachePath = Path.Combine(root, "cache");
		Directory.CreateDirectory(Application.temporaryCachePath);
		LuaManager.extraSearchPaths.Clear();
		LuaManager.extraSearchPaths.Add(Path.Combine(AppContext.BaseDirectory, "GameServer", "lua"));
		Serve();
	}

	public StaticServer Server => server;

	/// <summary>(Re)starts the local server on the test's folder and points the game's addresses at it.</summary>
	public void Serve()
	{
		server = new StaticServer(www);
		AppConst.PatchUrl = server.Url + "/update/version";
		AppConst.GmUrl = server.Url + "/gm/index.php?p=front&c=Link&act=version";
		AppConst.DownloadUrl = server.Url + "/StreamingAssets.zip";
	}

	public void StopServer() => server.Dispose();

	/// <summary>Writes a file under the served folder.</summary>
	public string Publish(string path, string text)
	{
		string file = Path.Combine(www, path);
		Directory.CreateDirectory(Path.GetDirectoryName(file));
		File.WriteAllText(file, text);
		return file;
	}

	/// <summary>Serves the version list that says the shipped data is current.</summary>
	public void PublishVersions(params string[] versions) =>
		Publish("update/version/patch/android/official/v1.0/version.manifest", string.Join("\n", versions) + "\n");

	/// <summary>True once the Lua entry script has run (init.lua writes its log line).</summary>
	public static bool InitRan() => File.Exists(Util.DataPath + "log/init.log");

	/// <summary>Serves the shipped version as current, builds the launch scene and runs until the Lua entry has run.</summary>
	public LaunchController Launch()
	{
		PublishVersions("1.0.0");
		LaunchController launcher = LaunchScene.Build();
		Assert.True(Frames(InitRan));
		return launcher;
	}

	/// <summary>Runs a Lua chunk in the game's Lua state with the given arguments; returns what it returns.</summary>
	public static object[] Lua(string chunk, params object[] args) =>
		((LuaFunction)AppFacade.Instance.GetManager<LuaManager>("LuaManager").CallFunction("load", chunk)[0]).Call(args);

	public static int Num(string expr) => Convert.ToInt32(Lua("return " + expr)[0]);

	/// <summary>Steps frames, pausing a little so the local server's answers arrive, until done.</summary>
	public static bool Frames(Func<bool> done, float seconds = 20) => Program.Frames(done, seconds);

	public void Dispose()
	{
		Engine.Reset();
		server.Dispose();
		try { Directory.Delete(root, true); } catch (IOException) { }
	}
}
