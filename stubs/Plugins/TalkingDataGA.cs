// Stand-in for TalkingDataGA (TalkingData Game Analytics Unity SDK): records and prints each call; nothing is sent.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class TalkingDataGA
{
	public static List<string> calls = new List<string>();

	static void Record(string call)
	{
		calls.Add(call);
		Debug.Log("[TalkingData] " + call);
	}

	public static void OnStart(string appId, string channelId) { Record("OnStart(" + appId + ", " + channelId + ")"); }
	public static void OnEnd() { Record("OnEnd()"); }

	public static void OnEvent(string actionId, Dictionary<string, object> parameters)
	{
		string args = parameters == null ? "null" : "{" + string.Join(", ", parameters.Select(p => p.Key + "=" + p.Value)) + "}";
		Record("OnEvent(" + actionId + ", " + args + ")");
	}
}
