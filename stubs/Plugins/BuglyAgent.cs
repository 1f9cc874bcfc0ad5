// Stand-in for BuglyAgent (Tencent Bugly Unity plugin): prints each call; no crash reporting here.
using UnityEngine;

public sealed class BuglyAgent
{
	static void Record(string call)
	{
		Debug.Log("[Bugly] " + call);
	}

	public static void ConfigDebugMode(bool enable) { Record("ConfigDebugMode(" + enable + ")"); }
	public static void InitWithAppId(string appId) { Record("InitWithAppId(" + appId + ")"); }
	public static void EnableExceptionHandler() { Record("EnableExceptionHandler()"); }
	public static void DisableExceptionHandler() { Record("DisableExceptionHandler()"); }
}
