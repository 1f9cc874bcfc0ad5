// Stand-in for Lean.Touch.LeanZoomCameraSmooth (Lean Touch plugin): keeps the zoom target the game sets.
using UnityEngine;

namespace Lean.Touch
{
	public class LeanZoomCameraSmooth : MonoBehaviour
	{
		public float Target;
	}
}
