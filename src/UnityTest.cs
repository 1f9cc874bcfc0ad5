/*
 * On Start, hides the scene object named LogView and makes the child button logBtn toggle its
 * visibility on every click.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class UnityTest : MonoBehaviour {
    GameObject log;

	// Use this for initialization
	void Start () {
        log = GameObject.Find("LogView");
        log.SetActive(false);

        var btn = transform.FindChild("logBtn").GetComponent<Button>();
        btn.onClick.AddListener(() =>
        {
            log.SetActive(!log.activeSelf);
        });
    }
}
