using LuaFramework;

/// <summary>
/// 命令接口
/// </summary>
public interface ICommand {
    /// <summary>
    /// Each call handles one message and returns nothing.
    /// </summary>
    void Execute(IMessage message);
}
