/*
 * Asset holding a source texture and a list of sprite entries.
 */
using UnityEngine;
using System.Collections.Generic;

public class SpriteAsset : ScriptableObject {

	public List<SpriteInfor> listSpriteInfor;
	public Texture texSource;
}
