// Stand-in for the engine's Mesh: holds its vertices, their attributes and the triangles of each
// sub-mesh (copies, as the engine keeps its own), and works out its bounds from the vertices.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Mesh : Object
    {
        Vector3[] verts = new Vector3[0], norms = new Vector3[0];
        Vector4[] tans = new Vector4[0];
        Vector2[] uvs = new Vector2[0];
        Color32[] cols = new Color32[0];
        List<int[]> subMeshes = new List<int[]> { new int[0] };

        public Vector3[] vertices { get => Copy(verts); set => verts = Copy(value); }
        public Vector3[] normals { get => Copy(norms); set => norms = Copy(value); }
        public Vector4[] tangents { get => Copy(tans); set => tans = Copy(value); }
        public Vector2[] uv { get => Copy(uvs); set => uvs = Copy(value); }
        public Color32[] colors32 { get => Copy(cols); set => cols = Copy(value); }
        public Bounds bounds { get; private set; }

        /// All sub-meshes' triangles; setting them makes a single sub-mesh.
        public int[] triangles
        {
            get { var all = new List<int>(); foreach (int[] t in subMeshes) all.AddRange(t); return all.ToArray(); }
            set => subMeshes = new List<int[]> { Copy(value) };
        }

        public void SetTriangles(List<int> triangles, int submesh)
        {
            while (subMeshes.Count <= submesh) subMeshes.Add(new int[0]);
            subMeshes[submesh] = triangles.ToArray();
        }

        public void RecalculateBounds()
        {
            if (verts.Length == 0) { bounds = new Bounds(); return; }
            var b = new Bounds(verts[0], Vector3.zero);
            foreach (Vector3 v in verts) b.Encapsulate(new Bounds(v, Vector3.zero));
            bounds = b;
        }

        static T[] Copy<T>(T[] a) => a == null ? new T[0] : (T[])a.Clone();
    }
}
