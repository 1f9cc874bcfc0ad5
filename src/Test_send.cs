/*
 * Detects a repeated circular drag and, once enough circles are drawn, opens a dialog through Lua.
 * Each frame, Update calls isGestureDone. That method samples finger or mouse positions into
 * gestureDetector, checks the sampled path for smoothness and closure, and counts finished circles
 * in gestureCount. A true result makes Update find the notice layer and call the Lua function
 * ShowSpecialDialog.
 */
using UnityEngine;
using System.Collections.Generic;

public class Test_send : MonoBehaviour
{

	/// <summary>
	/// A sample closer than 10 pixels to the previous one is dropped, so slow movement does not
	/// flood the list.
	/// </summary>
	private const float minGestureDistanceToCalculate = 10f;
	/// <summary>
	/// At least 40 samples must be collected before the path is analysed as a circle.
	/// </summary>
	private const int minGestureVectorCount = 40;
	/// <summary>
	/// Consecutive segments with a negative dot product, which is a turn of more than 90 degrees,
	/// abort the gesture.
	/// </summary>
	private const float angleThreshold = 0;

	List<Vector2> gestureDetector = new List<Vector2>();  
	Vector2 gestureSum = Vector2.zero;  
	private int startIndex;
	private float gestureLength;  
	private int gestureCount;
	/// <summary>
	/// The number of finished circles needed before isGestureDone returns true.
	/// </summary>
	public int numOfCircleToShow = 3;


	// Use this for initialization
	void Awake ()
	{
	}

	// Use this for initialization
	void Start ()
	{
		
	}

	void calculateStartIndex ()
	{
	}

	//计算是否完成了一次绘制的圆
	bool isGestureDone ()
	{
		// Mobile builds read touches, and other platforms read the left mouse button.
		if (Application.platform == RuntimePlatform.Android
			|| Application.platform == RuntimePlatform.IPhonePlayer) {
			// Zero fingers or several fingers discard both the samples and the circle count, so
			// only a single-finger gesture builds up.
			if (Input.touches.Length != 1) {
				gestureDetector.Clear ();
				gestureCount = 0;
			} else if (Input.touches [0].phase == TouchPhase.Ended || Input.touches [0].phase == TouchPhase.Canceled) {
				// Lifting the finger clears only the samples, and gestureCount survives, so
				// circles drawn in separate strokes still add up.
				gestureDetector.Clear ();
			} else if (Input.touches [0].phase == TouchPhase.Moved) {
				Vector2 tPos = Input.touches [0].position;
				if (gestureDetector.Count == 0 || (tPos - gestureDetector [gestureDetector.Count - 1]).magnitude > minGestureDistanceToCalculate) {
					gestureDetector.Add (tPos);
				}
			}
		} else {
			// Releasing the mouse button also resets the circle count, unlike the touch path, so
			// mouse circles must all be drawn in one drag.
			if (Input.GetMouseButtonUp (0)) {
				gestureDetector.Clear ();
				gestureCount=0;
			} else if (Input.GetMouseButton (0)) {

				Vector2 tPos = (Vector2)Input.mousePosition;
				if (gestureDetector.Count == 0 || 
					(tPos - gestureDetector [gestureDetector.Count - 1]).magnitude > minGestureDistanceToCalculate) {
					gestureDetector.Add (tPos);
				}
			}
		}

		// With fewer than 40 samples nothing is evaluated, and samples keep building up across
		// frames.
		if (gestureDetector.Count < minGestureVectorCount) {
			
			return false;  
		}

		gestureSum = Vector2.zero;  
		gestureLength = 0f;  
		Vector2 prevDelta = Vector2.zero;  
		// The loop adds segment vectors into gestureSum, the net displacement, and their lengths
		// into gestureLength, the path length, and checks each turn against the previous segment.
		// The first segment is compared with zero, which gives a dot product of 0 and passes.
		for (int i = 0; i < gestureDetector.Count - 2; i++) {  
			Vector2 tDelta = gestureDetector [i + 1] - gestureDetector [i];  
			float tLength = tDelta.magnitude;  
			gestureSum += tDelta;
			gestureLength += tLength;
			float tDif = Vector2.Dot (tDelta, prevDelta);
			if (tDif < angleThreshold) {
				gestureDetector.Clear ();  
				gestureCount = 0;
				return false;
			}
			prevDelta = tDelta;
		}  
  
		// With integer division on a 1920 by 1080 screen, maxSize is 750, so a path longer than
		// 750 pixels that ends within 375 pixels of its start counts as one circle.
		int maxSize = (Screen.width+Screen.height)/4;
		if (gestureLength > maxSize && gestureSum.magnitude < maxSize/2) {  
			gestureDetector.Clear ();  
			// A counted circle clears the samples, so the next circle is measured from scratch.
			gestureCount++;
			if (gestureCount >= numOfCircleToShow) {
				return true;
			}
		}  
  
		return false; 
	}
	
	// Update is called once per frame
	void Update ()
	{  
		calculateStartIndex ();
		if (isGestureDone ()) {
			Debug.Log ("打开");
			// The dialog opens only if the tagged notice layer and its special_user child both
			// exist. Then the Lua module map.UIContrl is loaded with require and its
			// ShowSpecialDialog function is called with no arguments.
			GameObject noticeLayer = ixteria.TaggedGameObjects.FindGameObjectWithTag ("NoticeLayerTag");
			if (noticeLayer != null) {
				Transform special_user = noticeLayer.transform.FindChild ("special_user");
				if (special_user != null) {
					LuaFramework.LuaManager luaMgr = AppFacade.Instance.GetManager<LuaFramework.LuaManager> ("LuaManager");
					LuaInterface.LuaTable package = luaMgr.CallFunction ("require", "map.UIContrl") [0] as LuaInterface.LuaTable;
					LuaInterface.LuaFunction func = package ["ShowSpecialDialog"] as LuaInterface.LuaFunction;
					func.Call ();
				}
			}
		}
	}
}
