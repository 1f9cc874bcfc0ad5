// Stand-in for UnityEngine.UI (Unity UI) and UnityEngine.Canvas: components that keep their values; nothing is drawn.
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
	public sealed class Canvas : Behaviour
	{
		public Camera worldCamera { get; set; }
	}
}

namespace UnityEngine.UI
{
	public class Selectable : UIBehaviour { }

	public class Button : Selectable
	{
		public class ButtonClickedEvent : UnityEvent { }
		public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
	}

	public class InputField : Selectable
	{
		public class OnChangeEvent : UnityEvent<string> { }
		string _text = "";
		public OnChangeEvent onValueChanged { get; set; } = new OnChangeEvent();
		public string text
		{
			get { return _text; }
			set { value = value ?? ""; if (value == _text) return; _text = value; onValueChanged.Invoke(value); }
		}
	}

	public class LayoutElement : UIBehaviour
	{
		public virtual float preferredWidth { get; set; } = -1;
		public virtual float preferredHeight { get; set; } = -1;
	}

	public abstract class Graphic : UIBehaviour
	{
		protected static Texture2D s_WhiteTexture = new Texture2D(4, 4);
		public virtual Color color { get; set; } = Color.white;
		public virtual Texture mainTexture { get { return s_WhiteTexture; } }
		// Unity gives UI objects a RectTransform; here the Transform becomes one when first asked for.
		public RectTransform rectTransform { get { return transform as RectTransform ?? (RectTransform)gameObject.AddComponent(typeof(RectTransform)); } }
		protected virtual void UpdateMaterial() { }
		public virtual void SetNativeSize() { }
	}

	public abstract class MaskableGraphic : Graphic { }

	public class Image : MaskableGraphic
	{
		public Sprite sprite { get; set; }
		/// <summary>
		/// Uses the sprite's rect size as it is; Unity divides it by the image's pixels-per-unit
		/// ratio, so the two agree only when that ratio is one.
		/// </summary>
		public override void SetNativeSize() { if (sprite != null) rectTransform.sizeDelta = new Vector2(sprite.rect.width, sprite.rect.height); }
	}

	public class RawImage : MaskableGraphic
	{
		public Texture texture { get; set; }
		public override void SetNativeSize() { if (texture != null) rectTransform.sizeDelta = new Vector2(texture.width, texture.height); }
	}

	public class Text : MaskableGraphic
	{
		public virtual string text { get; set; } = "";
	}
}
