/*
 * Static controls for the map camera: setMapEnable toggles panning together with the LeanTouch
 * object, and setMapSize sets the zoom target. Each finds its objects by scene path on first use
 * and caches them in static fields.
 */
using UnityEngine;
using Lean.Touch;

namespace ixteria
{   
	public class MapController:MonoBehaviour
	{
        private static GameObject leanTouchObject;
		private static LeanPanSmooth LeanPanSmoothScript = null; 
		private static LeanZoomCameraSmooth LeanZoomCameraSmoothScript = null; 

		public MapController ()
		{
			
		}

		public static void setMapEnable(bool value){
			// The pan script and the LeanTouch object are looked up together, and only the pan
			// script's null check triggers that lookup.
			if (null == LeanPanSmoothScript) {
				LeanPanSmoothScript = GameObject.Find ("mapCameraP/Camera").GetComponent<LeanPanSmooth> ();
                leanTouchObject = GameObject.Find("mapCameraP/LeanTouch");
			}

			LeanPanSmoothScript.enabled = value;
            leanTouchObject.SetActive(value);
 
		}

		public static void setMapSize(float value) {

			if (null == LeanZoomCameraSmoothScript) {
				LeanZoomCameraSmoothScript = GameObject.Find ("mapCameraP/LeanTouch/LeanZoomCameraSmooth").GetComponent<LeanZoomCameraSmooth> ();
			}
				
            LeanZoomCameraSmoothScript.Target = value;
		}
	}



}
