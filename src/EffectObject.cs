using UnityEngine;

/// <summary>
/// Pairs a spawned effect with its lookup id; ids are not checked for uniqueness.
/// </summary>
public class EffectObject
{

	public GameObject gameObject;

	private int _uId;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public void setId(int id)
	{
		_uId = id;
	}

	public int getId()
	{
		return _uId;
	}
}
