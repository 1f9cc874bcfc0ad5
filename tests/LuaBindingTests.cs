/*
 * Drives C# objects from Lua through the wraps after a full launch. The tests cover the launcher
 * and GameManager, LuaBehaviour's life cycle, clicks and mesh combining, reload, pause and resume,
 * the back key, and scene scripts that call Lua modules. Launch replaces Lua's print with a
 * function that appends to the global table seen, and Seen drains that table. Each check therefore
 * sees only what Lua printed since the previous one. launcher is static and set by Launch; this
 * works because Host turns off parallel tests.
 */
using System.IO;
using System.IO.Compression;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using LuaFramework;
using LuaInterface;
using Xunit;
using static Host;

public class LuaBindingTests
{
	static LuaManager Lua => AppFacade.Instance.GetManager<LuaManager>("LuaManager");
	static GameManager Gm => AppFacade.Instance.GetManager<GameManager>("GameManager");

	static object[] Run(string chunk, params object[] args) => Host.Lua(chunk, args);

	/// <summary>The lines Lua printed since the last call (print is captured into a table).</summary>
	static string Seen() => (string)Run("local s = table.concat(seen, '\\n') seen = {} return s")[0];

	static LaunchController launcher;

	static Host Launch()
	{
		Host host = new Host();
		launcher = host.Launch();
		// seen starts empty here, so nothing printed during the launch itself is captured.
		Run("seen = {} print = function(s) seen[#seen + 1] = s end");
		return host;
	}

	[Fact]
	public void LuaReachesTheLauncherAndGameManagerThroughTheWraps()
	{
		using Host host = Launch();
		Text msg = launcher.progMsg;
		LuaBehaviour panel = new GameObject("panel").AddComponent<LuaBehaviour>();
		// Each Compnt becomes a field of the Lua table under its name, so Awake reads
		// self.launcher and self.gm.
		panel.compnts = new[] { new LuaBehaviour.Compnt { name = "launcher", component = launcher }, new LuaBehaviour.Compnt { name = "gm", component = Gm } };
		string zip = Path.Combine(host.root, "t.zip");
		using (ZipArchive a = ZipFile.Open(zip, ZipArchiveMode.Create))
		using (StreamWriter w = new StreamWriter(a.CreateEntry("t.txt").Open()))
			w.Write("unzipped");

		// Initiate runs Awake at once, since P.token and P.inits are read straight after it. The
		// three pcall'd functions make three errors: a call with the wrong argument count, a
		// RectTransform assigned to a Text field, and objs read from the class rather than an
		// instance. Their messages are collected in that order.
		object[] r = Run(@"local b, zip, dst = ...
			P = {}
			function P:Awake()
				local l, gm = self.launcher, self.gm
				l:UpdateProgress(40)
				l.progMsg = l.detail
				GameManager.tokenStr = 'tok'
				self.token = gm.tokenStr
				gm:OnInitialize(function() self.inits = 1 end)
				gm:OnInitialize(GameManager.LuaInitOver(function() self.inits = self.inits + 10 end))
				self.unzip = gm:UnzipWithPath(zip, dst, nil)
			end
			b:Initiate(P)
			local l, errs = P.launcher, {}
			for i, f in ipairs({ function() l:UpdateProgress() end, function() l.progMsg = l.progMax end,
					function() return LuaBehaviour.objs end }) do
				errs[i] = select(2, pcall(f))
			end
			return P.token, P.inits, P.unzip, tostring(l), l == P.gm, table.concat(errs, '\n')", panel, zip, host.root + "/");

		Assert.StartsWith("40%", msg.text);
		Assert.Same(launcher.detail, launcher.progMsg);
		Assert.Equal("tok", GameManager.tokenStr);
		// 11 = 1 set by the first OnInitialize callback, plus 10 added by the LuaInitOver one, so
		// both ran in that order; Lua numbers come back as double.
		Assert.Equal(new object[] { "tok", 11.0 }, r[..2]);
		// UnzipWithPath returns an enumerator that has not run yet; pulling it to the end performs
		// the extraction here without stepping frames.
		System.Collections.IEnumerator unzip = (System.Collections.IEnumerator)r[2];
		while (unzip.MoveNext()) { }
		Assert.Equal("unzipped", File.ReadAllText(Path.Combine(host.root, "t.txt")));
		// A wrapped object's tostring is "name (Type)"; the launcher and GameManager do not
		// compare equal.
		Assert.Equal(new object[] { "launch (LaunchController)", false }, r[3..5]);
		string[] errors = ((string)r[5]).Split('\n');
		Assert.EndsWith(": no overload for method takes '1' arguments", errors[0]);
		Assert.EndsWith(": bad argument #2 (UnityEngine.UI.Text expected, got UnityEngine.RectTransform)", errors[1]);
		Assert.EndsWith(": attempt to index objs on a nil value", errors[2]);
		Assert.Empty(Engine.errors);
	}

	[Fact]
	public void LuaBehaviourRunsItsTableThroughTheObjectsLife()
	{
		using Host host = Launch();
		GameObject go = new GameObject("panel");
		Button button = go.AddComponent<Button>();
		LuaBehaviour b = go.AddComponent<LuaBehaviour>();
		GameObject root = new GameObject("root");
		root.transform.position = new Vector3(5, 0, 0);
		for (int i = 0; i < 2; i++)
		{
			GameObject part = LaunchScene.Child(root, "part" + i);
			part.transform.localPosition = new Vector3(2 * i, 0, 0);
			part.AddComponent<MeshFilter>().sharedMesh = new Mesh { vertices = new[] { Vector3.zero, new Vector3(0, 1, 0), new Vector3(1, 0, 0) }, triangles = new[] { 0, 1, 2 } };
		}
		// NodePair entries also become fields by name (self.root), and the length of objs is what
		// Awake prints as 1.
		b.objs = new[] { new LuaBehaviour.NodePair { name = "root", node = root } };
		b.compnts = new[] { new LuaBehaviour.Compnt { name = "button", component = button } };

		// The chunk sets objs[1] to nil in Lua, and the test later finds objs[0] null in C#: Lua
		// index 1 is array element 0.
		Run(@"local b = ...
			P = {}
			function P:Awake() print('Awake ' .. tostring(self.root) .. ' ' .. #self.behaviour.objs) end
			function P:Start() print('Start') end
			function P:OnDestroy() print('OnDestroy') end
			b:Initiate(P)
			b:AddClick(function(go) print('click ' .. tostring(go)) end)
			b:CombineToMesh(P.root)
			b.compnts = { b.compnts[1], b.compnts[1] }
			b.objs[1] = nil", b);
		// This step runs Start; Awake already printed during Initiate.
		Engine.Step();
		button.onClick.Invoke();
		// After RemoveClick, the next Invoke prints nothing, so the expected output holds a single
		// click line.
		Run("P.behaviour:RemoveClick()");
		button.onClick.Invoke();
		Run("P.behaviour:SetObjActive(false)");
		Assert.False(go.activeSelf);
		Assert.Equal(2, b.compnts.Length);
		Assert.Null(b.objs[0]);
		Mesh mesh = root.GetComponent<MeshFilter>().sharedMesh;
		// Two triangles of three vertices each give indices 0..5. vertices[4] is part1's (0, 1, 0)
		// moved by its local (2, 0, 0), giving (2, 1, 0). root's x of 5 is not added, so the
		// vertices are in root's local space.
		Assert.Equal(new[] { 0, 1, 2, 3, 4, 5 }, mesh.triangles);
		Assert.Equal(new Vector3(2, 1, 0), mesh.vertices[4]);
		Assert.False(root.transform.FindChild("part1").gameObject.activeSelf);
		Object.Destroy(go);
		// Destroy takes effect on this step, which is when OnDestroy prints.
		Engine.Step();
		Assert.Equal("Awake root (UnityEngine.GameObject) 1\nStart\nclick panel (UnityEngine.GameObject)\nOnDestroy", Seen());
		Assert.Empty(Engine.errors);
	}

	[Fact]
	public void ReloadShowsTheLauncherAndRunsTheEntryAgainWithReLogin()
	{
		using Host host = Launch();
		launcher.gameObject.SetActive(false);
		bool tweenDone = false;
		// A 0.5 s tween still not complete after 1 s of running shows that the reload stopped
		// running tweens.
		new GameObject("tweened").transform.DOScale(2f, 0.5f).OnComplete(() => tweenDone = true);
		MessageJni.mToken = "token-1";
		File.Delete(Util.DataPath + "log/init.log");

		// Deleting the log before Reload lets InitRan show that the entry ran again.
		Run("local gm = ... gm:Reload()", Gm);
		Assert.True(launcher.gameObject.activeSelf);
		Assert.True(Engine.RunUntil(InitRan, 2));
		Engine.Run(1);
		Assert.False(tweenDone);
		// The token set on MessageJni reaches login.Ali together with relogin = true.
		Assert.Equal(new object[] { true, "token-1" }, Run("local ali = require('login.Ali') return ali.relogin, ali.token"));
		Assert.Empty(Engine.errors);
	}

	[Fact]
	public void ResumeChecksInLuaAndTheBackKeyQuits()
	{
		using Host host = Launch();
		// OnApplicationPause is private, so reflection delivers the pause and resume the engine
		// would send.
		MethodInfo pause = typeof(GameManager).GetMethod("OnApplicationPause", BindingFlags.Instance | BindingFlags.NonPublic);
		pause.Invoke(Gm, new object[] { true });
		Application.platform = RuntimePlatform.WindowsEditor;
		// On the editor platform a resume prints nothing; only on Android does Lua print its
		// check.
		pause.Invoke(Gm, new object[] { false });
		Assert.Equal("", Seen());
		Application.platform = RuntimePlatform.Android;
		pause.Invoke(Gm, new object[] { false });
		Assert.Equal("[lua] app resumed: check", Seen());

		Input.SetKey(KeyCode.Escape, true);
		Engine.Step();
		Assert.True(Application.quitRequested);
		Assert.Empty(Engine.errors);

		// Reset clears quitRequested, so the back dialog's own effect can be seen.
		Engine.Reset();
		BackScript back = new GameObject("back").AddComponent<BackScript>();
		back.okBtn = LaunchScene.Child(back.gameObject, "ok").AddComponent<Button>();
		back.cancelBtn = LaunchScene.Child(back.gameObject, "cancel").AddComponent<Button>();
		// Stepped before the clicks so the script's start-up runs first.
		Engine.Step();
		back.cancelBtn.onClick.Invoke();
		Assert.False(back.gameObject.activeSelf);
		Assert.False(Application.quitRequested);
		back.okBtn.onClick.Invoke();
		Assert.True(Application.quitRequested);
		Assert.False(back.okBtn.enabled);
		Assert.Empty(Engine.errors);
	}

	[Fact]
	public void SceneScriptsCallTheirLuaModules()
	{
		using Host host = Launch();
		Text title = new GameObject("title").AddComponent<Text>();
		title.gameObject.AddComponent<TextBinder>().textID = "stamina_double_2";
		Text kept = new GameObject("kept").AddComponent<Text>();
		kept.text = "authored";
		// A binder with an explicit Text and an unknown ID leaves the authored text in place.
		TextBinder keptBinder = new GameObject("binder").AddComponent<TextBinder>();
		keptBinder.text = kept;
		keptBinder.textID = "no_such_text";
		Engine.Step();
		Assert.Equal("Stamina x2: double score, double cost", title.text);
		Assert.Equal("authored", kept.text);

		new GameObject("open").AddComponent<openSrc>().OpenOver();
		// Nothing after 1.8 s, the line after 1.9 s: the call into Lua is delayed by a time in
		// between.
		Engine.Run(1.8f);
		Assert.Equal("", Seen());
		Engine.Run(0.1f);
		Assert.Equal("[lua] AniToGame", Seen());

		// Three circles with one finger; lifting it starts the count again.
		GameObject notice = new GameObject("NoticeLayer");
		notice.tag = "NoticeLayerTag";
		notice.AddComponent<Test_send>();
		for (int round = 0; round < 2; round++)
		{
			if (round == 1)
				LaunchScene.Child(notice, "special_user");
			// No touches on this step lifts the finger, restarting the count for the round.
			Input.SetTouches();
			Engine.Step();
			// Each step moves 2π/48 (7.5°) round a 150-px circle centred on (540, 960); 123 steps
			// sweep 922.5°.
			for (int i = 0; i < 3 * 41; i++)
			{
				float a = i * 2 * System.MathF.PI / 48;
				Input.SetTouches(new Touch { phase = TouchPhase.Moved, position = new Vector2(540 + 150 * System.MathF.Cos(a), 960 + 150 * System.MathF.Sin(a)) });
				Engine.Step();
			}
			// Without a special_user child the gesture prints nothing; with one, Lua shows the
			// special dialog.
			Assert.Equal(round == 0 ? "" : "[lua] special dialog shown", Seen());
		}
		Assert.Empty(Engine.errors);
	}
}
