/*
 * Drives scene components inside a Host, moving simulated time forward with Engine.Run or
 * Engine.Step and checking transforms, texts and recorded calls. Every test except the
 * money-format one ends by asserting that Engine.errors stayed empty. Effect commands are
 * pipe-separated strings passed to the components by reflection, so one script covers both
 * controller types. The number text, money formatting, analytics posts, health bar mask, red-point
 * bounce and fps counter each get a test of their own.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using LuaFramework;
using ixteria;
using Xunit;

public class SceneScriptTests
{
	/// <summary>
	/// Sets the invariant culture so that any parsing or grouping done through the current culture
	/// reads "0.5" and writes "1,005" the same way on any machine.
	/// </summary>
	public SceneScriptTests()
	{
		CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
	}

	/// <summary>
	/// The 0.01 tolerance absorbs float error in Euler angles read back from rotations, such as 90
	/// returning as 89.99.
	/// </summary>
	static void Near(float expected, float actual) => Assert.InRange(actual, expected - 0.01f, expected + 0.01f);

	/// <summary>
	/// Counts direct children only, so an effect under "slot" is not included.
	/// </summary>
	static int Kids(Transform t) => t.Cast<Transform>().Count();

	/// <summary>
	/// DoNotWrapExceptions lets a failure inside the invoked method reach Assert.Throws as its own
	/// type instead of as TargetInvocationException. GetMethod by name alone needs the method to be
	/// public and not overloaded.
	/// </summary>
	static void Call(Component c, string method, params object[] args) =>
		c.GetType().GetMethod(method).Invoke(c, BindingFlags.DoNotWrapExceptions, null, args, null);

	[Fact]
	public void EffectCommandsPlaceScaleTurnAndRemoveEffectsById()
	{
		using (new Host())
		{
			new GameObject("GameManager");
			AppFacade.Instance.AddManager<ResourceManager>("ResourceManager");
			// Both controller types get the same commands. They differ only in the shader of the
			// loaded mesh and in the exception raised for the short path "kuang".
			foreach (Type type in new[] { typeof(AnimationContrller), typeof(AnimationContrller_old) })
			{
				GameObject boss = new GameObject("boss");
				// The "slot" child is the named parent that createEffectInObject looks up below.
				LaunchScene.Child(boss, "slot");
				Component c = boss.AddComponent(type);
				// Fields are path|position|id|scale|euler. Here the id is 7, the uniform scale 2
				// becomes (2,2,2), and the effect turns 90 degrees about y. The clone is found by
				// its last path segment plus "(Clone)".
				Call(c, "createFBXEffect", "effects/dun/dun-po1|0,1,0|7|2|0,90,0");
				Transform fx = boss.transform.Find("dun-po1(Clone)");
				Assert.Equal(new Vector3(0, 1, 0), fx.localPosition);
				Assert.Equal(new Vector3(2, 2, 2), fx.localScale);
				Near(90, fx.localEulerAngles.y);
				MeshRenderer mesh = fx.Find("dun-po").GetComponent<MeshRenderer>();
				Assert.Equal("boneSortLayer", mesh.sortingLayerName);
				Assert.Equal(100, mesh.sortingOrder);
				Assert.Equal(type == typeof(AnimationContrller) ? "Unlit/Transparent Cutout" : "Standard", mesh.material.shader.name);

				// Fields are path|position|id|child name, optionally followed by scale and euler.
				// "slot" exists, so this effect is parented there. "nowhere" is not found, so the
				// next effect lands on the boss itself.
				Call(c, "createEffectInObject", "effects/kuang/kuang-prefab|1,0,0|8|slot");
				Call(c, "createEffectInObject", "effects/kuang/kuang-prefab|0,0,0|9|nowhere|3|0,0,30");
				Transform inSlot = boss.transform.Find("slot/kuang-prefab(Clone)");
				Transform onSelf = boss.transform.Find("kuang-prefab(Clone)");
				Assert.Equal(new Vector3(1, 0, 0), inSlot.localPosition);
				Assert.Equal(new Vector3(3, 3, 3), onSelf.localScale);
				Near(30, onSelf.localEulerAngles.z);

				// scaleEffect takes comma-separated id,scale,duration, while rotateEffect uses
				// pipes. Both tween over 0.5 s, so running 0.6 s lets them finish.
				Call(c, "scaleEffect", "7,4,0.5");
				Call(c, "rotateEffect", "8|0,0,45|0.5");
				// hideEffect and showEffect take the int id and only toggle activeSelf; the effect
				// stays a child of the boss.
				Call(c, "hideEffect", 9);
				Engine.Run(0.6f);
				Assert.Equal(new Vector3(4, 4, 4), fx.localScale);
				Near(45, inSlot.localEulerAngles.z);
				Assert.False(onSelf.gameObject.activeSelf);
				Call(c, "showEffect", 9);
				Assert.True(onSelf.gameObject.activeSelf);

				// Malformed commands throw to the caller; a bad scale still leaves the effect listed under its id.
				Assert.Throws<IndexOutOfRangeException>(() => Call(c, "createFBXEffect", "effects/kuang/kuang-prefab|0,0|5"));
				// "big" fails the float parse only after the instance with id 5 already exists,
				// which is why four children are counted below.
				Assert.Throws<FormatException>(() => Call(c, "createFBXEffect", "effects/kuang/kuang-prefab|0,0,0|5|big"));
				Assert.Throws<FormatException>(() => Call(c, "scaleEffect", "7|4|0.5"));
				Assert.Throws<IndexOutOfRangeException>(() => Call(c, "rotateEffect", "8|0,45|0.5"));
				if (type == typeof(AnimationContrller))
					Assert.Throws<ArgumentOutOfRangeException>(() => Call(c, "createFBXEffect", "kuang|0,0,0|6"));
				// The four direct children are slot, the id-7 effect, the id-9 effect and the one
				// from the bad-scale call. The id-8 effect sits under slot.
				Assert.Equal(4, Kids(boss.transform));
				Call(c, "removeEffect", 5);
				Call(c, "removeEffect", 7);
				// Destroy takes effect at the end of a frame, so a step is needed before Unity's
				// overloaded == reports the object as null.
				Engine.Step();
				Assert.True(fx == null);
				Assert.Equal(2, Kids(boss.transform));
				// removeAllEffect also clears the effect parented under slot, leaving slot empty
				// but still in place.
				Call(c, "removeAllEffect");
				Engine.Step();
				Assert.Equal(1, Kids(boss.transform));
				Assert.Equal(0, Kids(boss.transform.Find("slot")));
				Call(c, "destroySelf");
				Engine.Step();
				Assert.True(boss == null);
			}
			// Errors are checked once, after both controller types have run.
			Assert.Empty(Engine.errors);
		}
	}

	[Fact]
	public void NumberRollsToEachNewValue()
	{
		using (new Host())
		{
			GameObject coins = new GameObject("coins");
			Text text = LaunchScene.Child(coins, "Text").AddComponent<Text>();
			InputField field = coins.AddComponent<InputField>();
			coins.AddComponent(Type.GetType("ixteria.NumberChangeEffect, Game"));

			// Setting the field text starts a roll from 0. About 0.52 s in, the text reads 500; by
			// 1.12 s it shows the comma-grouped 1,005, with the text scale back at one.
			field.text = "1005";
			Engine.Run(0.52f);
			Assert.Equal("500", text.text);
			Engine.Run(0.6f);
			Assert.Equal("1,005", text.text);
			Assert.Equal(Vector3.one, text.transform.localScale);

			// A gap under 20 moves by one a tick; a new value mid-roll starts from the previous target.
			field.text = "1000";
			Engine.Run(0.25f);
			Assert.Equal("1,004", text.text);
			field.text = "2000";
			// The jump to 1,000 happens at the assignment itself. After 0.06 s the text has
			// climbed to 1,050, and within a second it reaches 2,000.
			Assert.Equal("1,000", text.text);
			Engine.Run(0.06f);
			Assert.Equal("1,050", text.text);
			Engine.Run(1f);
			Assert.Equal("2,000", text.text);
			// the value already shown stays shown, and the next roll starts from it
			field.text = "02000";
			Engine.Run(1f);
			Assert.Equal("2,000", text.text);
			field.text = "2010";
			Engine.Run(1.1f);
			Assert.Equal("2,010", text.text);
			// A non-number throws FormatException out of the text setter itself, so the change
			// handler runs inside the assignment.
			Assert.Throws<FormatException>(() => field.text = "12k");
			Assert.Empty(Engine.errors);
		}
	}

	[Fact]
	public void FormatMoneyGroupsThousandsAndReadsThemBack()
	{
		// Commas go every three digits from the right, and a leading minus stays in front of the
		// groups.
		Assert.Equal("1,234,567", FormatMoney.convert(1234567L));
		Assert.Equal("-1,000", FormatMoney.convert("-1000"));
		Assert.Equal("0", FormatMoney.convert(0));
		// recover reads comma-grouped text back into a number. A space separator is rejected with
		// FormatException.
		Assert.Equal(1234567, FormatMoney.recover("1,234,567"));
		// 3,000,000,000 is above int.MaxValue, so only the long overload can hold it.
		Assert.Equal("3,000,000,000", FormatMoney.convert(3000000000L));
		Assert.Throws<FormatException>(() => FormatMoney.recover("1 234"));
	}

	[Fact]
	public void TalkingDataPostsTheErrorFormAndTagsAccounts()
	{
		using (Host host = new Host())
		{
			TalkingDataScript td = new GameObject("UIRoot").AddComponent<TalkingDataScript>();
			// The error form goes to the test server. Host.Frames runs frames until exactly one
			// post has arrived.
			td.PostErrorMsg("boom at x=1", host.Server.Url + "/error");
			Assert.True(Host.Frames(() => host.Server.posts.Count == 1));
			string body = host.Server.posts[0];
			// Each value is percent-escaped, so the space becomes %20 and "=" becomes %3D. The
			// fields run msg, name, model and so on, ending with version and channel.
			Assert.StartsWith("msg=boom%20at%20x%3D1&name=" + Uri.EscapeDataString(SystemInfo.deviceName) + "&model=", body);
			Assert.EndsWith("&version=" + Uri.EscapeDataString(AppConst.version) + "&channel=official", body);

			// TDGAAccount and TalkingDataGA record each call as text. The account list is cleared
			// so that only the calls below are compared.
			TDGAAccount.calls.Clear();
			// SetLevel before any account records nothing, since the expected list begins with
			// SetAccount(u1).
			td.SetLevel(2);
			td.SetAccount("u1", "fb1", 3);
			// A non-empty second argument gives TYPE1 and facebookUser, while an empty one gives
			// TYPE2 and nomalUser. The third argument becomes the account level.
			td.SetAccount("u2", "", 1);
			// The name goes to the latest account, u2.
			td.SetAccountName("bob");
			Assert.Equal(new[] { "SetAccount(u1)", "u1.SetAccountType(TYPE1)", "u1.SetGameServer(facebookUser)", "u1.SetLevel(3)",
				"SetAccount(u2)", "u2.SetAccountType(TYPE2)", "u2.SetGameServer(nomalUser)", "u2.SetLevel(1)", "u2.SetAccountName(bob)" }, TDGAAccount.calls);
			// The event carries the step number as step, the description as des, and the channel.
			td.AddEvent("guide", 2, "step two");
			Assert.Equal("OnEvent(guide, {step=2, des=step two, channel=official})", TalkingDataGA.calls[TalkingDataGA.calls.Count - 1]);
			Assert.Empty(Engine.errors);
		}
	}

	[Fact]
	public void BloodBarSlidesTheMaskToThePercent()
	{
		using (new Host())
		{
			GameObject boss = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("prefabs/guai1/boss2"));
			BloodBar bar = boss.transform.Find("bloodBar").GetComponent<BloodBar>();
			Transform mask = boss.transform.Find("bloodBar/mask");
			// At 0.5 the mask settles at x -0.104, and at 0 it settles at -0.208. At 0.6 s in it
			// is still on its way, between -0.1 and -0.01.
			bar.updatePercent(0.5f);
			Engine.Run(0.6f);
			Assert.InRange(mask.localPosition.x, -0.1f, -0.01f);
			Engine.Run(0.7f);
			Near(-0.104f, mask.localPosition.x);
			bar.updatePercent(0f);
			Engine.Run(1.3f);
			Near(-0.208f, mask.localPosition.x);
			Assert.Empty(Engine.errors);
		}
	}

	[Fact]
	public void RedPointBouncesUntilTheBadgeIsDestroyed()
	{
		using (new Host())
		{
			GameObject badge = new GameObject("badge");
			Component red = badge.AddComponent(Type.GetType("ixteria.RedPointAnimation, Game"));
			// delay is private, so reflection sets it to 0.5 s before any frame has run.
			red.GetType().GetField("delay", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(red, 0.5f);
			// The RedPoint child already exists right after AddComponent.
			Transform dot = badge.transform.Find("RedPoint");
			Engine.Run(0.7f);
			Assert.InRange(dot.localPosition.y, 0f, 1.9f);
			// The badge is destroyed mid-bounce, and three more seconds pass before the tween
			// count is taken.
			UnityEngine.Object.Destroy(badge);
			Engine.Run(3f);
			// nothing is left tweening
			Assert.Equal(0, DG.Tweening.DOTween.KillAll());
			Assert.Empty(Engine.errors);
		}
	}

	[Fact]
	public void FpsIsTheFrameCountOverEachSecond()
	{
		using (new Host())
		{
			new GameObject("fps").AddComponent<TestFpsLog>();
			// At the default step the count lands near 60 per second. The 1/20 s step passed to
			// Run brings it to about 20.
			Engine.Run(2.5f);
			Assert.InRange(TestFpsLog.getFps(), 59f, 61.5f);
			Engine.Run(2.5f, 1f / 20);
			Assert.InRange(TestFpsLog.getFps(), 19f, 21f);
			Assert.Empty(Engine.errors);
		}
	}
}
