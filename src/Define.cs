/// <summary>
/// Game-mode codes start at 1, while Gender uses 0 for UNKNOW.
/// </summary>
public enum GameType
{
	GT_STAGE = 1,
	GT_PVP = 2,
}

public enum Gender
{
	UNKNOW = 0,
	MALE = 1,
	FEMALE = 2
}
