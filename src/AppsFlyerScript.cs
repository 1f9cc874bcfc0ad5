/*
 * On Start, keeps the app running in the background, fixes portrait orientation and keeps this
 * object across scene loads, then configures AppsFlyer and reports an app launch. The four public
 * methods are callbacks that only print the string they receive.
 */
using UnityEngine;

public class AppsFlyerScript : MonoBehaviour {
    public GameObject text;
    private bool tokenSent;

	// Use this for initialization
	void Start () {
        Application.runInBackground = true;  
        Screen.orientation = ScreenOrientation.Portrait;  
        // DontDestroyOnLoad keeps this component alive across scene changes, so the callbacks
        // below can still arrive after the first scene unloads.
        Object.DontDestroyOnLoad(this);

        AppsFlyer.setIsDebug(true);
        AppsFlyer.init("YOUR_APPSFLYER_DEV_KEY");
        AppsFlyer.setAppID("YOUR_APPSFLYER_APP_ID");
        AppsFlyer.loadConversionData("AppsFlyerObj");
        AppsFlyer.trackAppLaunch();
    }
	
    // Update is called once per frame
    void Update () {
	    
	}

    // Mark - AppsFlyer Callback examples
    public void didReceiveConversionData(string conversionData)
    {
        print("AppsFlyerTrackerCallbacks:: got conversion data = " + conversionData);
    }
    public void didReceiveConversionDataWithError(string error)
    {
        print("AppsFlyerTrackerCallbacks:: got conversion data error = " + error);
    }
    public void onAppOpenAttribution(string validateResult)
    {
        print("AppsFlyerTrackerCallbacks:: got onAppOpenAttribution  = " + validateResult);
    }
    public void onAppOpenAttributionFailure(string error)
    {
        print("AppsFlyerTrackerCallbacks:: got onAppOpenAttributionFailure error = " + error);
    }
}
