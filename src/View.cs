/// <summary>
/// Base view joining Base with IView; OnMessage ignores every message unless a subclass overrides
/// it.
/// </summary>
public class View : Base, IView
{
	
	public View()
	{
		
	}
	
	#region IView 成员
	
	public virtual void OnMessage(IMessage message) { }
	
	#endregion
}
