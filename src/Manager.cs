/*
 * Base class for managers: joins Base with IManager, with empty Start and Update.
 */
using UnityEngine;

public class Manager : Base, IManager
{
	void Start ()
	{

	}

	void Update ()
	{

	}
}
