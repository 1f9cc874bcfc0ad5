using LuaFramework;

/// <summary>
/// 视图接口
/// </summary>
public interface IView {
    /// <summary>
    /// This is the single entry point through which views react to messages.
    /// </summary>
    void OnMessage(IMessage message);
}
