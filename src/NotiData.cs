/// <summary>
/// 线程通知: event name and its parameter, handed back to the game manager.
/// </summary>
public class NotiData {
	public string evName;
	public object evParam;
}
