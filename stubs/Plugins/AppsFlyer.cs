// Stand-in for AppsFlyer (AppsFlyer Unity plugin, old API): prints each call; nothing is tracked.
using UnityEngine;

public class AppsFlyer
{
	static void Record(string call)
	{
		Debug.Log("[AppsFlyer] " + call);
	}

	public static void setIsDebug(bool isDebug) { Record("setIsDebug(" + isDebug + ")"); }
	public static void init(string devKey) { Record("init(" + devKey + ")"); }
	public static void setAppID(string appleAppId) { Record("setAppID(" + appleAppId + ")"); }
	public static void loadConversionData(string callbackObject) { Record("loadConversionData(" + callbackObject + ")"); }
	public static void trackAppLaunch() { Record("trackAppLaunch()"); }
}
