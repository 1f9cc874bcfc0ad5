/*
 * Exercises the launch-time updater against the Host's local server. Versions are published, patch
 * zips are built on the fly, and LaunchScene.Build runs frames until the Lua entry has run or the
 * retry prompt appears. Each zip holds an update.manifest whose lines are new|path, del|path or
 * mod|path|md5, with a path.delta shipped beside a mod line. Patches are applied one version step
 * at a time into Util.DataPath. Tests check the resulting files, progress texts and server request
 * counts, and how failures, retries and a manifest path leaving the data folder are handled.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using LuaFramework;
using Xunit;
using static Host;

public class UpdateTests
{
	static byte[] T(string text) => Encoding.UTF8.GetBytes(text);

	/// <summary>Serves &lt;from&gt;-&lt;to&gt;.zip with its update.manifest and files.</summary>
	static void PublishPatch(Host host, string from, string to, string manifest, params (string name, byte[] data)[] files)
	{
		// Publish reserves the served path and returns the local file behind it, and the zip is
		// then written into that file.
		string zipFile = host.Publish("update/version/patch/android/official/v1.0/" + from + "-" + to + ".zip", "");
		using (ZipArchive zip = new ZipArchive(File.Create(zipFile), ZipArchiveMode.Create))
			foreach ((string name, byte[] data) in files.Prepend(("update.manifest", T(manifest))))
				using (Stream s = zip.CreateEntry(name).Open())
					s.Write(data, 0, data.Length);
	}

	/// <summary>Builds the launch scene and runs frames until `until`, keeping each progress text shown.</summary>
	static LaunchController Launch(Func<LaunchController, bool> until, List<string> shown = null)
	{
		LaunchController launcher = LaunchScene.Build();
		// progMsg is sampled every frame, so texts shown only briefly still land in shown.
		Assert.True(Host.Frames(() => { shown?.Add(launcher.progMsg.text); return until(launcher); }));
		return launcher;
	}

	[Fact]
	public void PatchesApplyInOrderThenTheLuaEntryRuns()
	{
		using (Host host = new Host())
		{
			byte[] b1 = T("basis of b\n"), b2 = T("basis of b, patched\n");
			host.PublishVersions("1.0.0", "1.0.1", "1.0.2");
			// The first patch ships every file as new, including version.txt with the next
			// version.
			PublishPatch(host, "1.0.0", "1.0.1", "new|version.txt\nnew|doc/a.txt\nnew|doc/b.txt\nnew|doc/c.txt\n",
				("version.txt", T("1.0.1")), ("doc/a.txt", T("a")), ("doc/b.txt", b1), ("doc/c.txt", T("c")));
			// c already matches its md5: skipped, so its missing delta is never read
			PublishPatch(host, "1.0.1", "1.0.2", "new|version.txt\ndel|doc/a.txt\nmod|doc/b.txt|"
				+ Convert.ToHexStringLower(MD5.HashData(b2)) + "\nmod|doc/c.txt|" + Convert.ToHexStringLower(MD5.HashData(T("c"))) + "\n",
				("version.txt", T("1.0.2")), ("doc/b.txt.delta", SamplePatch.Delta(b1, b2)));

			List<string> shown = new List<string>();
			Launch(l => InitRan(), shown);
			// The progress text names each from-to pair as its patch begins.
			Assert.Contains("0% 更新内容 从 1.0.0 到 1.0.1 ...", shown);
			Assert.Contains("0% 更新内容 从 1.0.1 到 1.0.2 ...", shown);
			Assert.Equal("1.0.2", File.ReadAllText(Util.DataPath + "version.txt"));
			Assert.False(File.Exists(Util.DataPath + "doc/a.txt"));
			Assert.Equal(b2, File.ReadAllBytes(Util.DataPath + "doc/b.txt"));
			Assert.Equal("c", File.ReadAllText(Util.DataPath + "doc/c.txt"));
			Assert.Empty(Engine.errors);

			// the next start finds nothing newer: the version list is all it fetches
			Engine.Reset();
			File.Delete(Util.DataPath + "log/init.log");
			int requests = host.Server.RequestCount;
			Launch(l => InitRan());
			Assert.Equal(requests + 1, host.Server.RequestCount);
			Assert.Empty(Engine.errors);
		}
	}

	[Fact]
	public void UnreachableServerShowsTheRetryPromptAndItsClickRecovers()
	{
		using (Host host = new Host())
		{
			host.PublishVersions("1.0.0", "1.0.1");
			PublishPatch(host, "1.0.0", "1.0.1", "new|version.txt\n", ("version.txt", T("1.0.1")));
			// With the server stopped, the version fetch fails and the retry prompt appears.
			host.StopServer();
			LaunchController launcher = Launch(l => l.tryObj.activeSelf);
			Assert.Equal("更新失败！", launcher.progMsg.text);
			Transform retry = launcher.tryObj.transform.FindChild("con/retry");
			Assert.Equal("无法连接", retry.FindChild("Text1").GetComponent<Text>().text);
			Assert.Equal("再试一次", retry.FindChild("Text3").GetComponent<Text>().text);
			Assert.False(InitRan());

			host.Serve();
			// The click hides the prompt at once and restarts the update, which now reaches the
			// server and applies 1.0.1.
			retry.FindChild("Image").GetComponent<Button>().onClick.Invoke();
			Assert.False(launcher.tryObj.activeSelf);
			Assert.True(Host.Frames(InitRan));
			Assert.Equal("1.0.1", File.ReadAllText(Util.DataPath + "version.txt"));
			Assert.Empty(Engine.errors);
		}
	}

	[Fact]
	public void RetryPromptShownTwiceRunsTheUpdateOnceOnOneClick()
	{
		using (Host host = new Host())
		{
			host.PublishVersions("1.0.0", "1.0.1", "1.0.2");
			PublishPatch(host, "1.0.0", "1.0.1", "new|version.txt\n", ("version.txt", T("1.0.1")));
			PublishPatch(host, "1.0.1", "1.0.2", "new|version.txt\n", ("version.txt", T("1.0.2")));
			host.StopServer();
			LaunchController launcher = Launch(l => l.tryObj.activeSelf);
			Button retry = launcher.tryObj.transform.FindChild("con/retry/Image").GetComponent<Button>();
			// Clicked while the server is still down, the update fails again and the prompt
			// returns.
			retry.onClick.Invoke();
			Assert.True(Host.Frames(() => launcher.tryObj.activeSelf));

			host.Serve();
			retry.onClick.Invoke();
			Assert.True(Host.Frames(InitRan));
			// The extra half second gives a second update run time to show up in the counts below.
			Host.Frames(() => false, 0.5f);
			// Three requests are expected: the version list and the two patch zips.
			Assert.Equal(3, host.Server.RequestCount);
			// A single line in init.log shows that the entry ran once.
			Assert.Single(File.ReadAllLines(Util.DataPath + "log/init.log"));
			Assert.Equal("1.0.2", File.ReadAllText(Util.DataPath + "version.txt"));
			Assert.Empty(Engine.errors);
		}
	}

	[Fact]
	public void MissingPatchStopsAndAManifestLineLeavingTheDataFolderIsRefused()
	{
		using (Host host = new Host())
		{
			host.PublishVersions("1.0.0", "1.0.1");
			// No zip exists for 1.0.0 to 1.0.1, so the prompt shows a failure naming both
			// versions.
			LaunchController launcher = Launch(l => l.tryObj.activeSelf);
			Assert.Equal("从 1.0.0 更新到 1.0.1 失败", launcher.progMsg.text);
			Host.Frames(() => false, 0.5f);
			Assert.False(InitRan());

			// were the line applied, this file would be copied next to the data folder
			File.WriteAllText(Path.Combine(Application.temporaryCachePath, "outside.txt"), "x");
			// The manifest line points one folder up from the data path. The updater reports
			// "update.manifest maybe corrupted!" and applies nothing, so no copy appears and
			// version.txt stays at 1.0.0.
			PublishPatch(host, "1.0.0", "1.0.1", "new|../outside.txt\n");
			List<string> shown = new List<string>();
			launcher.tryObj.transform.FindChild("con/retry/Image").GetComponent<Button>().onClick.Invoke();
			Host.Frames(() => { shown.Add(launcher.progMsg.text); return false; }, 1);
			Assert.Contains("update.manifest maybe corrupted!", shown);
			Assert.False(InitRan());
			Assert.False(File.Exists(Path.Combine(Application.persistentDataPath, "outside.txt")));
			Assert.Equal("1.0.0", File.ReadAllText(Util.DataPath + "version.txt"));
		}
	}
}
