// Stand-in for UnityEngine.Mesh, MeshFilter and CombineInstance (Unity engine): vertex and triangle lists; CombineMeshes merges them.
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Mesh : Object
	{
		public Vector3[] vertices { get; set; } = new Vector3[0];
		public int[] triangles { get; set; } = new int[0];

		// Vertices are moved by each instance's matrix (if useMatrices); triangle indices are offset past the earlier meshes.
		public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes = true, bool useMatrices = true)
		{
			var v = new List<Vector3>();
			var t = new List<int>();
			foreach (var c in combine)
			{
				if (c.mesh == null) continue;
				foreach (int i in c.mesh.triangles) t.Add(i + v.Count);
				foreach (var p in c.mesh.vertices) v.Add(useMatrices ? c.transform.MultiplyPoint3x4(p) : p);
			}
			vertices = v.ToArray();
			triangles = t.ToArray();
		}
	}

	public sealed class MeshFilter : Component
	{
		Mesh _mesh;
		public Mesh sharedMesh { get { return _mesh; } set { _mesh = value; } }
		public Mesh mesh { get { return _mesh ?? (_mesh = new Mesh()); } set { _mesh = value; } }
	}

	public struct CombineInstance
	{
		public Mesh mesh { get; set; }
		public Matrix4x4 transform { get; set; }
	}
}
