using UnityEngine;

public class RotateAnimation : MonoBehaviour {

	public float speed = 5.00f;


	// Update is called once per frame
	void Update () {
		// speed is in degrees per frame about z; 5 at 60 fps is 300° a second.
		this.transform.eulerAngles = new Vector3(this.transform.eulerAngles.x,this.transform.eulerAngles.y,this.transform.eulerAngles.z + speed);
	}
}
