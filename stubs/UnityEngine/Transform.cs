// Stand-in for UnityEngine.Transform and UnityEngine.RectTransform (Unity engine): the hierarchy, local values
// and world values computed through the parents, Find/FindChild by path, enumeration over the children.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine {
	public class Transform : Component, IEnumerable {
		internal Transform p;
		internal List<Transform> kids = new List<Transform>();
		Vector3 lp, ls = Vector3.one;
		Quaternion lr = Quaternion.identity;

		internal Transform() { }

		internal void CopyFrom(Transform t) {
			lp = t.lp;
			lr = t.lr;
			ls = t.ls;
			p = t.p;
			if ((object)p != null) p.kids[p.kids.IndexOf(t)] = this;
			kids = t.kids;
			foreach (Transform k in kids) k.p = this;
		}

		public Vector3 localPosition { get => lp; set => lp = value; }
		public Quaternion localRotation { get => lr; set => lr = value; }
		public Vector3 localScale { get => ls; set => ls = value; }
		public Vector3 localEulerAngles { get => lr.eulerAngles; set => lr = Quaternion.Euler(value); }

		public Vector3 position {
			get => (object)p == null ? lp : p.localToWorldMatrix.MultiplyPoint3x4(lp);
			set => lp = (object)p == null ? value : p.worldToLocalMatrix.MultiplyPoint3x4(value);
		}
		public Quaternion rotation {
			get => (object)p == null ? lr : p.rotation * lr;
			set => lr = (object)p == null ? value : Quaternion.Inverse(p.rotation) * value;
		}
		public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
		public Vector3 lossyScale => (object)p == null ? ls : Vector3.Scale(p.lossyScale, ls);

		public Matrix4x4 localToWorldMatrix {
			get {
				Matrix4x4 m = Matrix4x4.TRS(lp, lr, ls);
				return (object)p == null ? m : p.localToWorldMatrix * m;
			}
		}
		public Matrix4x4 worldToLocalMatrix {
			get {
				Matrix4x4 m = Matrix4x4.TRS(Vector3.zero, Quaternion.identity, new Vector3(Inv(ls.x), Inv(ls.y), Inv(ls.z)))
					* Matrix4x4.TRS(Vector3.zero, Quaternion.Inverse(lr), Vector3.one)
					* Matrix4x4.TRS(-lp, Quaternion.identity, Vector3.one);
				return (object)p == null ? m : m * p.worldToLocalMatrix;
			}
		}
		static float Inv(float f) => f == 0 ? 0 : 1 / f;

		public Vector3 TransformPoint(Vector3 position) => localToWorldMatrix.MultiplyPoint3x4(position);
		public void Rotate(Vector3 eulers) => lr = lr * Quaternion.Euler(eulers);

		public Transform parent { get => p; set => SetParent(value); }
		public void SetParent(Transform parent) => SetParent(parent, true);
		public void SetParent(Transform parent, bool worldPositionStays) {
			if (ReferenceEquals(parent, p)) return;
			for (Transform t = parent; (object)t != null; t = t.p)
				if (t == this) {
					Debug.LogError("Can't make " + name + " a child of itself");
					return;
				}
			Vector3 wp = position, ws = lossyScale;
			Quaternion wr = rotation;
			Engine.Activation(gameObject, () => {
				p?.kids.Remove(this);
				p = parent;
				p?.kids.Add(this);
			});
			if (!worldPositionStays) return;
			position = wp;
			rotation = wr;
			Vector3 s = (object)p == null ? Vector3.one : p.lossyScale;
			ls = new Vector3(ws.x * Inv(s.x), ws.y * Inv(s.y), ws.z * Inv(s.z));
		}

		public IEnumerator GetEnumerator() => kids.ToArray().GetEnumerator();

		// Path of child names separated by '/'; inactive children are found too.
		public Transform Find(string name) {
			Transform t = this;
			foreach (string part in name.Split('/')) {
				t = t.kids.Find(k => k.name == part);
				if ((object)t == null) return null;
			}
			return t;
		}
		public Transform FindChild(string name) => Find(name);
	}

	public sealed class RectTransform : Transform {
		internal RectTransform() { }
		public Vector2 sizeDelta { get; set; }
		/// <summary>
		/// Equal to localPosition here; in Unity it is the pivot's offset from the anchor reference
		/// point, which matches localPosition only when that point lies on the parent's pivot.
		/// </summary>
		public Vector3 anchoredPosition3D { get => localPosition; set => localPosition = value; }
	}
}
