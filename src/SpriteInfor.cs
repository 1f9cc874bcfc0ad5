/*
 * Serializable record of one sprite: its ID, name, pivot, rect and Sprite.
 */
using UnityEngine;
using System;

[Serializable]
public class SpriteInfor {

	public int ID;
	public string name;
	public Vector2 pivot;
	public Rect rect;
	public Sprite sprite;
}
