// Stand-in for Lean.Touch.LeanPanSmooth (Lean Touch plugin): the map camera's pan component, only switched on and off.
using UnityEngine;

namespace Lean.Touch
{
	public class LeanPanSmooth : MonoBehaviour
	{
	}
}
