// The launch scene as Unity would load it: the objects that the launcher's scripts find by name and tag.
using UnityEngine;
using UnityEngine.UI;
using LuaFramework;

/// <summary>
/// Builds the launch hierarchy and returns the LaunchController whose fields it wires, so callers
/// can watch its progress text directly.
/// </summary>
public static class LaunchScene
{
	public static LaunchController Build()
	{
		GameObject canvas = new GameObject("LoadCanvas", typeof(RectTransform));
		Child(canvas, "logInfo").AddComponent<Text>();

		GameObject launch = new GameObject("launch", typeof(RectTransform));
		// The controller is added while this object is inactive, which holds back its Awake until
		// SetActive(true) below, by which point progMsg, progMax, progCurr, detail and tryObj are
		// all assigned.
		launch.tag = "launch";
		launch.SetActive(false);
		LaunchController launcher = launch.AddComponent<LaunchController>();
		GameObject progress = Child(launch, "progress");
		launcher.progMsg = Child(progress, "msg").AddComponent<Text>();
		launcher.progMax = Child(progress, "max").GetComponent<RectTransform>();
		launcher.progMax.sizeDelta = new Vector2(500, 20);
		launcher.progCurr = Child(progress, "curr").GetComponent<RectTransform>();
		// The filled bar starts at zero width against the 500 px of the full bar.
		launcher.progCurr.sizeDelta = new Vector2(0, 20);
		launcher.detail = Child(launch, "detail").AddComponent<Text>();
		Child(launch, "Image").AddComponent<Image>();
		launcher.tryObj = Child(launch, "try");
		GameObject retry = Child(Child(launcher.tryObj, "con"), "retry");
		Child(retry, "Image").AddComponent<Button>();
		for (int i = 1; i <= 3; i++)
			Child(retry, "Text" + i).AddComponent<Text>();
		launcher.tryObj.SetActive(false);
		launch.SetActive(true);

		GameObject uiRoot = new GameObject("UIRoot", typeof(RectTransform));
		uiRoot.tag = "UIRoot";
		uiRoot.AddComponent<Canvas>();
		uiRoot.AddComponent<ixteria.TalkingDataScript>();
		Child(uiRoot, "Canvas");

		// Facade.AddManager finds the manager host by the name "GameManager", so this object must
		// keep that name and exist before any manager is added.
		new GameObject("GameManager").AddComponent<Main>();
		return launcher;
	}

	public static GameObject Child(GameObject parent, string name)
	{
		// Each child gets a RectTransform, and SetParent with worldPositionStays false keeps its
		// local placement under the parent.
		GameObject go = new GameObject(name, typeof(RectTransform));
		go.transform.SetParent(parent.transform, false);
		return go;
	}
}
