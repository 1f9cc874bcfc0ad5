/*
 * Copies a string to the Android clipboard through a Java helper called over Unity's Android
 * bridge, passing the current activity, then reads the clipboard text back.
 */
namespace ixteria
{
    using UnityEngine;

    public class CopyTextToClipboard : MonoBehaviour
    {
        public void OnClickCopyText( string str )
        {
            using AndroidJavaObject jo = new AndroidJavaObject("com.androidclicp.ClipboardTools");
            using AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            using AndroidJavaObject currentActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
            // Without an activity, return before the helper is called. The using declarations
            // still release all three Java references.
            if ( null == currentActivity) {
                return;
            }

            jo.Call("copyTextToClipboard", currentActivity, str);

            string clip = jo.Call<string>("getTextFromClipboard");
        }
    }
}
