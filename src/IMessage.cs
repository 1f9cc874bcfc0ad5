/// <summary>
/// 消息接口: what a command or view receives.
/// </summary>
public interface IMessage {
	string Name { get; }

	object Body { get; set; }

	string Type { get; set; }
}
