/*
 * Tests the package check started from Lua. CheckFromLua shows the launcher's progress and calls
 * extralCallCheckpackage, which fetches the file served for AppConst.GmUrl. A reply with a url
 * shows the update dialog and stops the launch. A reply without one goes on to extraction and the
 * Lua entry. Three unanswered tries bring up the retry panel, whose button starts the check again.
 * Launch deletes the entry's log after a normal launch, so InitRan reports only the run the check
 * leads to.
 */
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using LuaFramework;
using LuaInterface;
using Xunit;
using static Host;

public class PackageCheckTests
{
	/// <summary>
	/// The path Host.Serve puts before the query string of AppConst.GmUrl, so publishing here sets
	/// the check's reply.
	/// </summary>
	const string Answer = "gm/index.php";

	static LaunchController Launch(Host host)
	{
		LaunchController launcher = host.Launch();
		File.Delete(Util.DataPath + "log/init.log");
		return launcher;
	}

	/// <summary>Has Lua show the progress and ask for a new package through the wraps, as a script would.</summary>
	static void CheckFromLua(LaunchController launcher)
	{
		LuaManager lua = AppFacade.Instance.GetManager<LuaManager>("LuaManager");
		// load compiles the chunk; its ... receives the GameManager and launcher passed to Call.
		LuaFunction check = lua.CallFunction("load", "local gm, launcher = ...; launcher:SetActiveDeal(true); gm:extralCallCheckpackage()")[0] as LuaFunction;
		check.Call(GameObject.Find("GameManager").GetComponent<GameManager>(), launcher);
	}

	[Fact]
	public void AnswerWithUrlShowsTheUpdateDialogWhoseButtonOpensIt()
	{
		using (Host host = new Host())
		{
			host.Publish(Answer, "{\"version\":\"1.1\",\"url\":\"http://example.invalid/tribal-1.1.apk\"}");
			LaunchController launcher = Launch(host);
			CheckFromLua(launcher);
			// Read before any frame: the progress text is set by the call itself.
			Assert.Equal("Check new version...", launcher.progMsg.text);
			GameObject dialog = null;
			Assert.True(Host.Frames(() => (dialog = GameObject.Find("LoadCanvas/Update(Clone)")) != null));
			Assert.Equal("Check new version complete.", launcher.progMsg.text);
			Assert.Equal("http://example.invalid/tribal-1.1.apk", dialog.transform.FindChild("url").GetComponent<Text>().text);
			dialog.transform.FindChild("ok").GetComponent<Button>().onClick.Invoke();
			Assert.Equal(new[] { "http://example.invalid/tribal-1.1.apk" }, Application.openedUrls);
			// After the dialog the Lua entry never ran.
			Assert.False(InitRan());
			Assert.Empty(Engine.errors);
		}
	}

	[Fact]
	public void AnswerWithoutUrlGoesOnToExtraction()
	{
		using (Host host = new Host())
		{
			host.Publish(Answer, "{\"version\":\"1.0\"}");
			CheckFromLua(Launch(host));
			Assert.True(Host.Frames(InitRan));
			Assert.Null(GameObject.Find("LoadCanvas/Update(Clone)"));
			Assert.Empty(Engine.errors);
		}
	}

	[Fact]
	public void ThreeFailedTriesGiveTheConnectRetryWhoseClickRecovers()
	{
		using (Host host = new Host())
		{
			host.Publish(Answer, "{\"version\":\"1.0\"}");
			LaunchController launcher = Launch(host);
			// each try waits timeOut (5 s of game time, run here without pauses) for an answer that comes later
			host.Server.DelayMs = 60000;
			int asked = host.Server.RequestCount;
			CheckFromLua(launcher);
			Assert.True(Engine.RunUntil(() => launcher.tryObj.activeSelf, 20));
			// Waits for three requests, then steps another 0.3 s to confirm that no fourth one
			// follows.
			Assert.True(Host.Frames(() => host.Server.RequestCount >= asked + 3, 5));
			Host.Frames(() => false, 0.3f);
			Assert.Equal(asked + 3, host.Server.RequestCount);
			Assert.Equal("Check new version error!", launcher.progMsg.text);
			Assert.Equal("无法连接", launcher.tryObj.transform.FindChild("con/retry/Text1").GetComponent<Text>().text);

			// Without the delay, the retried check gets its answer and the launch reaches the Lua
			// entry.
			host.Server.DelayMs = 0;
			launcher.tryObj.transform.FindChild("con/retry/Image").GetComponent<Button>().onClick.Invoke();
			Assert.False(launcher.tryObj.activeSelf);
			Assert.True(Host.Frames(InitRan));
			Assert.Empty(Engine.errors);
		}
	}
}
