// The triple-game scene as the Lua UI would load it: the TripleUI and TripleGame placeholder prefabs
// instantiated under Canvas/TripleUI and HomeSpace, the UI camera given to the UIRoot canvas.
using UnityEngine;

public static class TripleScene
{
	public static Logic Load()
	{
		GameObject canvas = GameObject.Find("Canvas") ?? new GameObject("Canvas", typeof(RectTransform));
		GameObject ui = (GameObject)Object.Instantiate(Resources.Load("prefabs/ui/TripleUI"));
		ui.transform.SetParent(LaunchScene.Child(canvas, "TripleUI").transform, false);
		GameObject.FindGameObjectWithTag("UIRoot").GetComponent<Canvas>().worldCamera =
			GameObject.FindGameObjectWithTag("UICamera").GetComponent<Camera>();

		GameObject home = new GameObject("HomeSpace");
		GameObject game = (GameObject)Object.Instantiate(Resources.Load("prefabs/triple_game/TripleGame"));
		game.transform.SetParent(home.transform, false);
		return Logic.Instance;
	}
}
