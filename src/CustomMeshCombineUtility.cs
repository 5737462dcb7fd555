using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Builds one mesh out of sub-meshes placed by their matrices, for CustomCombineChildren.
/// </summary>
public class CustomMeshCombineUtility {
	/// <summary>
	/// A struct, so each copy added to a list keeps its own subMeshIndex.
	/// </summary>
	public struct MeshInstance {
		public Mesh mesh;
		public int subMeshIndex;
		public Matrix4x4 transform;
	}

	/// <summary>
	/// Every instance's vertices go in, moved by its matrix, with the triangles of its sub-mesh.
	/// Normals are turned by the inverse transpose of the matrix and normalised, so they stay
	/// square to a stretched or mirrored surface and point out of it.
	/// Colours are kept only if some mesh has them (white for the rest). The triangles are the
	/// same with or without strips, so generateStrips changes nothing.
	/// </summary>
	public static Mesh Combine(MeshInstance[] instances, bool generateStrips) {
		List<Vector3> vertices = new List<Vector3>(), normals = new List<Vector3>();
		List<Vector2> uv = new List<Vector2>();
		List<Color> colors = new List<Color>();
		List<int> triangles = new List<int>();
		bool hasColors = false;
		foreach (MeshInstance mi in instances) {
			int offset = vertices.Count;
			Vector3[] v = mi.mesh.vertices, n = mi.mesh.normals;
			Vector2[] t = mi.mesh.uv;
			Color[] c = mi.mesh.colors;
			hasColors |= c.Length > 0;
			Matrix4x4 normalMatrix = mi.transform.inverse.transpose;
			for (int i = 0; i < v.Length; i++) {
				vertices.Add(mi.transform.MultiplyPoint(v[i]));
				normals.Add(i < n.Length ? normalMatrix.MultiplyVector(n[i]).normalized : Vector3.zero);
				uv.Add(i < t.Length ? t[i] : Vector2.zero);
				colors.Add(i < c.Length ? c[i] : Color.white);
			}
			foreach (int index in mi.mesh.GetTriangles(mi.subMeshIndex))
				triangles.Add(index + offset);
		}
		Mesh mesh = new Mesh();
		mesh.vertices = vertices.ToArray();
		mesh.normals = normals.ToArray();
		mesh.uv = uv.ToArray();
		if (hasColors)
			mesh.colors = colors.ToArray();
		mesh.triangles = triangles.ToArray();
		return mesh;
	}
}
