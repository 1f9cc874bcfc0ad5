using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using LuaFramework;
using Xunit;

public class DownloadTests
{
	static string Temp => Util.DataPath + "/streamAssets.zxt";
	static string Installed => Util.DataPath + "/streamAssets.zip";

	/// <summary>A WishDownload with its percentage Text, and the button wired to DoanloadClick as the scene would.</summary>
	static Button Downloader(out Text percent)
	{
		GameObject go = new GameObject("download");
		WishDownload download = go.AddComponent<WishDownload>();
		download.txtObj = LaunchScene.Child(go, "percent");
		percent = download.txtObj.AddComponent<Text>();
		Button button = LaunchScene.Child(go, "button").AddComponent<Button>();
		button.onClick.AddListener(download.DoanloadClick);
		Engine.Step();
		return button;
	}

	/// <summary>Serves 300000 random bytes and leaves their first 100000 as the partial download.</summary>
	static byte[] ServedWithPartial(Host host)
	{
		byte[] served = new byte[300000];
		new System.Random(7).NextBytes(served);
		File.WriteAllBytes(Path.Combine(host.www, "StreamingAssets.zip"), served);
		Directory.CreateDirectory(Util.DataPath);
		File.WriteAllBytes(Temp, served.Take(100000).ToArray());
		return served;
	}

	[Fact]
	public void PartialFileIsResumedIntoTheServedBytes()
	{
		using (Host host = new Host())
		{
			byte[] served = ServedWithPartial(host);

			Button button = Downloader(out Text percent);
			button.onClick.Invoke();
			List<string> shown = new List<string>();
			Assert.True(Host.Frames(() => { shown.Add(percent.text); return percent.text == "100%"; }));
			Assert.Equal(served, File.ReadAllBytes(Installed));
			Assert.False(File.Exists(Temp));
			// a HEAD for the length, then one ranged GET from 100000 on: nothing below a third was shown
			Assert.Equal(2, host.Server.RequestCount);
			Assert.DoesNotContain(shown, s => s.Length > 0 && double.Parse(s.TrimEnd('%')) < 33.3);

			// a host that ignores the range sends the whole file, which replaces the partial one
			File.Delete(Installed);
			ServedWithPartial(host);
			host.Server.IgnoreRange = true;
			percent.text = "";
			button.onClick.Invoke();
			Assert.True(Host.Frames(() => percent.text == "100%"));
			Assert.Equal(served, File.ReadAllBytes(Installed));
			Assert.Empty(Engine.errors);
		}
	}

	[Fact]
	public void UnreachableServerShowsTheFailureAndTheNextClickResumes()
	{
		using (Host host = new Host())
		{
			byte[] served = ServedWithPartial(host);
			host.StopServer();

			Button button = Downloader(out Text percent);
			button.onClick.Invoke();
			Assert.True(Host.Frames(() => percent.text == "下载失败"));
			// the partial file was closed and kept
			using (FileStream fs = new FileStream(Temp, FileMode.Open, FileAccess.ReadWrite, FileShare.None))
				Assert.Equal(100000, fs.Length);

			host.Serve();
			button.onClick.Invoke();
			Assert.True(Host.Frames(() => percent.text == "100%"));
			Assert.Equal(served, File.ReadAllBytes(Installed));
			Assert.Empty(Engine.errors);
		}
	}

	[Fact]
	public void InstalledFileIsNotFetchedAgain()
	{
		using (Host host = new Host())
		{
			host.Publish("StreamingAssets.zip", "served");
			Directory.CreateDirectory(Util.DataPath);
			File.WriteAllText(Installed, "installed");

			Downloader(out Text percent).onClick.Invoke();
			Host.Frames(() => false, 0.5f);
			Assert.Equal(0, host.Server.RequestCount);
			Assert.False(File.Exists(Temp));
			Assert.Equal("installed", File.ReadAllText(Installed));
			Assert.Empty(Engine.errors);
		}
	}
}
