// Stand-in for TDGAAccount (TalkingData Game Analytics Unity SDK): an account whose calls are recorded and printed.
using System.Collections.Generic;
using UnityEngine;

public class TDGAAccount
{
	public static List<string> calls = new List<string>();

	readonly string accountId;

	TDGAAccount(string accountId) { this.accountId = accountId; }

	static void Record(string call)
	{
		calls.Add(call);
		Debug.Log("[TalkingData] " + call);
	}

	public static TDGAAccount SetAccount(string accountId)
	{
		Record("SetAccount(" + accountId + ")");
		return new TDGAAccount(accountId);
	}

	public void SetAccountName(string accountName) { Record(accountId + ".SetAccountName(" + accountName + ")"); }
	public void SetAccountType(AccountType type) { Record(accountId + ".SetAccountType(" + type + ")"); }
	public void SetGameServer(string gameServer) { Record(accountId + ".SetGameServer(" + gameServer + ")"); }
	public void SetLevel(int level) { Record(accountId + ".SetLevel(" + level + ")"); }
}
