/*
 * Tests package extraction at launch. The first start in an empty persistent folder unpacks the
 * package, writes the unzip marker, files.txt and version.txt, and then runs the Lua entry. The
 * second test restarts the engine twice over the same data folder. An appVersion.txt matching
 * Application.version (1.0, set by Host) keeps extracted files, and any other value extracts again
 * and removes them.
 */
using System.IO;
using UnityEngine;
using LuaFramework;
using Xunit;
using static Host;

public class LaunchTests
{
	[Fact]
	public void FirstStartExtractsThePackageAndRunsTheLuaEntry()
	{
		using (Host host = new Host())
		{
			host.PublishVersions("1.0.0");
			LaunchController launcher = LaunchScene.Build();
			Assert.True(Host.Frames(InitRan));

			Assert.True(File.Exists(Util.DataPath + AppConst.unzipOverFile));
			Assert.True(File.Exists(Util.DataPath + "files.txt"));
			Assert.Equal("1.0.0", File.ReadAllText(Util.DataPath + "version.txt"));
			Assert.Contains(TalkingDataGA.calls, c => c.Contains("EVENT_Unzip_start"));
			Assert.Contains(TalkingDataGA.calls, c => c.Contains("EVENT_Unzip_end"));
			// The entry's log contains the var folder under DataPath, which shows Lua was given
			// that path.
			Assert.Contains(Util.DataPath + "var", File.ReadAllText(Util.DataPath + "log/init.log"));
			Assert.NotNull(AppFacade.Instance.GetManager<LuaManager>("LuaManager").CallFunction("require", "wrap.registry")[0]);
			Assert.Empty(Engine.errors);
		}
	}

	[Fact]
	public void MarkerSkipsExtractionUntilTheAppVersionChanges()
	{
		using (Host host = new Host())
		{
			host.PublishVersions("1.0.0");
			LaunchScene.Build();
			Assert.True(Host.Frames(InitRan));
			Engine.Reset();
			File.WriteAllText(Util.DataPath + "appVersion.txt", "1.0");
			// No package contains this file, so whether it survives shows whether extraction ran.
			File.WriteAllText(Util.DataPath + "lua/marker.lua", "return 1");
			// Deleting the log lets InitRan detect only the next entry run.
			File.Delete(Util.DataPath + "log/init.log");

			LaunchScene.Build();
			Assert.True(Host.Frames(InitRan));
			Assert.True(File.Exists(Util.DataPath + "lua/marker.lua"));

			Engine.Reset();
			File.WriteAllText(Util.DataPath + "appVersion.txt", "0.9");
			File.Delete(Util.DataPath + "log/init.log");
			LaunchScene.Build();
			Assert.True(Host.Frames(InitRan));
			Assert.False(File.Exists(Util.DataPath + "lua/marker.lua"));
			Assert.Empty(Engine.errors);
		}
	}
}
