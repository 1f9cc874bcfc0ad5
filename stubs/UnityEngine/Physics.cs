// Stand-in for UnityEngine.Physics, Ray, RaycastHit, Collider and BoxCollider (Unity engine): rays against the
// oriented boxes of the enabled BoxColliders on active scene objects (rotation, lossyScale and position of their transforms).
using System;

namespace UnityEngine
{
	public struct Ray
	{
		public Vector3 origin { get; set; }
		public Vector3 direction { get; set; }
		public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
	}

	public struct RaycastHit
	{
		public Collider collider { get; internal set; }
		public Vector3 point { get; internal set; }
		public float distance { get; internal set; }
		public Transform transform { get { return collider == null ? null : collider.transform; } }
	}

	public class Collider : Component
	{
		public bool enabled { get; set; } = true;
	}

	public class BoxCollider : Collider
	{
		public Vector3 center { get; set; }
		public Vector3 size { get; set; } = Vector3.one;
	}

	public static class Physics
	{
		// Nearest box hit in front of the ray's origin; a ray starting inside a box does not hit it.
		public static bool Raycast(Ray ray, out RaycastHit hitInfo)
		{
			hitInfo = default(RaycastHit);
			float best = float.PositiveInfinity;
			foreach (BoxCollider b in Object.FindObjectsOfType<BoxCollider>())
			{
				Transform t = b.transform;
				Vector3 s = t.lossyScale;
				if (!b.enabled || s.x == 0 || s.y == 0 || s.z == 0) continue;
				Quaternion inv = Quaternion.Inverse(t.rotation);
				Vector3 o = inv * (ray.origin - t.position), d = inv * ray.direction;
				float[] O = { o.x / s.x - b.center.x, o.y / s.y - b.center.y, o.z / s.z - b.center.z };
				float[] D = { d.x / s.x, d.y / s.y, d.z / s.z };
				float[] H = { b.size.x / 2, b.size.y / 2, b.size.z / 2 };
				float near = float.NegativeInfinity, far = float.PositiveInfinity;
				for (int i = 0; i < 3; i++)
				{
					if (Math.Abs(D[i]) < 1e-9f)
					{
						if (Math.Abs(O[i]) > H[i]) far = -1;
						continue;
					}
					float t1 = (-H[i] - O[i]) / D[i], t2 = (H[i] - O[i]) / D[i];
					near = Math.Max(near, Math.Min(t1, t2));
					far = Math.Min(far, Math.Max(t1, t2));
				}
				if (near < 0 || near > far || near >= best) continue;
				best = near;
				hitInfo = new RaycastHit { collider = b, point = ray.origin + ray.direction * near, distance = near };
			}
			return best < float.PositiveInfinity;
		}
	}
}
