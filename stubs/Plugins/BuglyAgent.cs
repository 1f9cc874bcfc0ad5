// Stand-in for BuglyAgent (Tencent Bugly Unity plugin): records and prints each call; no crash reporting here.
using System.Collections.Generic;
using UnityEngine;

public sealed class BuglyAgent
{
	public static List<string> calls = new List<string>();

	static void Record(string call)
	{
		calls.Add(call);
		Debug.Log("[Bugly] " + call);
	}

	public static void ConfigDebugMode(bool enable) { Record("ConfigDebugMode(" + enable + ")"); }
	public static void InitWithAppId(string appId) { Record("InitWithAppId(" + appId + ")"); }
	public static void EnableExceptionHandler() { Record("EnableExceptionHandler()"); }
	public static void DisableExceptionHandler() { Record("DisableExceptionHandler()"); }
}
