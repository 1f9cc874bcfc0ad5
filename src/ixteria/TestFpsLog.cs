/*
 * Measures frames per second over windows of at least one real-time second, and draws the result
 * in the lower-right corner when show is set. The latest value is kept in a static so getFps can
 * read it from anywhere.
 */
using UnityEngine;

namespace ixteria {
	public class TestFpsLog : MonoBehaviour {

		private float m_LastUpdateShowTime ;
		private int m_FrameUpdate ;
		private float m_UpdateShowDeltaTime = 1f;
		public bool show = true;

		//Only Show FPS
		private static float m_FPS = 0;

		void Awake() 
		{
			
		}

		// Use this for initialization
		void Start () {
			m_LastUpdateShowTime = Time.realtimeSinceStartup;
		}
		
		// Update is called once per frame
		void Update () 
		{
			m_FrameUpdate++;
			// Real time since startup is used, so Time.timeScale does not skew the reading.
			if (Time.realtimeSinceStartup - m_LastUpdateShowTime >= m_UpdateShowDeltaTime)
			{
				// Example: 62 frames over 1.02 seconds gives about 60.8.
				m_FPS = m_FrameUpdate / (Time.realtimeSinceStartup - m_LastUpdateShowTime);
				m_FrameUpdate = 0;
				m_LastUpdateShowTime = Time.realtimeSinceStartup;
			}
		}

		void OnGUI()
		{
			if(!show) return;
			GUIStyle fontStyle = new GUIStyle ();
			fontStyle.normal.textColor = new Color (255f, 0f, 0f);
			fontStyle.fontSize = 25;
			GUI.Label (new Rect (Screen.width - 100, Screen.height - 50, 100, 100), "FPS: " + m_FPS, fontStyle);
		}

		public static float getFps(){
			return m_FPS;
		}
	}
}
