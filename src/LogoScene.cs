using UnityEngine;
using UnityEngine.SceneManagement;

using LuaFramework;

public class LogoScene : MonoBehaviour {

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {

        

        // Waits about one second of frame time, then loads "main"; the flag prevents repeated
        // loads.
        if (bFirstEnter)
        {
            fDelta += Time.deltaTime;

            if (fDelta >= 1.0f)
            {
                bFirstEnter = false;
                SceneManager.LoadScene("main");
            }

        }
	}

    float fDelta = 0.0f;
    bool bFirstEnter = true;
}
