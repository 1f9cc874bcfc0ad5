/// <summary>
/// 剧情: the story layer of the triple game, one for the app. Logic initialises it once the
/// game has started; nothing in the game plays a story yet.
/// </summary>
public class Plot {

	private static Plot _instance;

	public static Plot Instance {
		get {
			if (_instance == null) {
				_instance = new Plot();
			}
			return _instance;
		}
	}

	public void Init() {
	}
}
