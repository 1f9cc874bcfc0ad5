// Stand-in for UnityEngine.Camera (Unity engine): an orthographic camera looking along its transform's forward (+Z unrotated);
// orthographicSize world units is half the screen height (Screen.width x Screen.height pixels, origin bottom-left).
namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public float orthographicSize { get; set; } = 5f;

		// First enabled active camera tagged "MainCamera", else the first enabled one.
		public static Camera main
		{
			get
			{
				Camera first = null;
				foreach (Camera c in FindObjectsOfType<Camera>())
					if (c.enabled)
					{
						if (c.gameObject.tag == "MainCamera") return c;
						if (first == null) first = c;
					}
				return first;
			}
		}

		float PixelsPerUnit { get { return Screen.height / (2f * orthographicSize); } }

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 l = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			return new Vector3(l.x * PixelsPerUnit + Screen.width / 2f, l.y * PixelsPerUnit + Screen.height / 2f, l.z);
		}

		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			var l = new Vector3((position.x - Screen.width / 2f) / PixelsPerUnit, (position.y - Screen.height / 2f) / PixelsPerUnit, position.z);
			return transform.rotation * l + transform.position;
		}

		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 s = WorldToScreenPoint(position);
			return new Vector3(s.x / Screen.width, s.y / Screen.height, s.z);
		}

		public Vector3 ViewportToWorldPoint(Vector3 position)
		{
			return ScreenToWorldPoint(new Vector3(position.x * Screen.width, position.y * Screen.height, position.z));
		}

		public Ray ScreenPointToRay(Vector3 position)
		{
			return new Ray(ScreenToWorldPoint(new Vector3(position.x, position.y, 0)), transform.rotation * Vector3.forward);
		}
	}
}
