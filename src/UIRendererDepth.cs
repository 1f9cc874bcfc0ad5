/*
 * On start, sets sortingOrder on each Renderer of this object and its children to order.
 */
using UnityEngine;

public class UIRendererDepth : MonoBehaviour {
	public int order;
	// Use this for initialization
	void Start ()
	{
		Renderer[] list = GetComponentsInChildren<Renderer>();
		for (int i = 0; i < list.Length; i++) {
			list [i].sortingOrder = order;
		}
	}
}
