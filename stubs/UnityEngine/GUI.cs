// Stand-in for UnityEngine.GUI, GUIStyle and GUIStyleState (Unity immediate-mode GUI): there is no screen, so nothing is drawn.
namespace UnityEngine
{
	public class GUI
	{
		public static void Label(Rect position, string text, GUIStyle style) { }
	}

	public sealed class GUIStyle
	{
		public int fontSize { get; set; }
		public GUIStyleState normal { get; set; } = new GUIStyleState();
	}

	public sealed class GUIStyleState
	{
		public Color textColor { get; set; }
	}
}
