/*
 * UI graphic that draws with its SpriteAsset's texture, and falls back to the white texture when
 * the asset or its texture is unset.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class SpriteGraphic : MaskableGraphic 
{
	public SpriteAsset m_spriteAsset;

	public override Texture mainTexture
	{
		get {
			if (m_spriteAsset == null)
				return s_WhiteTexture;
			
			if (m_spriteAsset.texSource == null)
				return s_WhiteTexture;

			return m_spriteAsset.texSource;
		}
	}

	protected override void OnEnable()
	{
	}

	protected override void OnRectTransformDimensionsChange()
	{
	}

	public void UpdateMaterial()
    {
        base.UpdateMaterial();
    }
}
