// Stand-in for iTweenPath (Pixelplacement iTween path component, with the project's duringtime/loopTimes): the path's nodes and timing.
using System.Collections.Generic;
using UnityEngine;

public class iTweenPath : MonoBehaviour
{
	public float duringtime;
	public int loopTimes;
	public int nodeCount;
	public List<Vector3> nodes = new List<Vector3>();
}
