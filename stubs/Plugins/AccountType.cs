// Stand-in for AccountType (TalkingData Game Analytics Unity SDK): the account kinds the game uses.
public enum AccountType
{
	TYPE1,
	TYPE2
}
