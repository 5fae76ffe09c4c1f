// Stand-in for the engine's CommandBuffer: records its draws in order, each with the view and
// projection matrices and the property values in force when it was queued; nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine.Rendering
{
    public class CommandBuffer
    {
        internal struct Draw
        {
            public Mesh mesh;
            public Matrix4x4 matrix, view, projection;
            public Material material;
            public int submeshIndex, shaderPass;
            public MaterialPropertyBlock properties;
        }

        internal readonly List<Draw> draws = new List<Draw>();
        Matrix4x4 view = Matrix4x4.identity, projection = Matrix4x4.identity;

        public void Clear() { draws.Clear(); view = projection = Matrix4x4.identity; }
        public void SetViewMatrix(Matrix4x4 view) => this.view = view;
        public void SetProjectionMatrix(Matrix4x4 proj) => projection = proj;

        public void DrawMesh(Mesh mesh, Matrix4x4 matrix, Material material, int submeshIndex, int shaderPass, MaterialPropertyBlock properties)
        {
            UI.ScreenTexts.MeshDrawn(mesh, projection * view * matrix, properties);
            draws.Add(new Draw
            {
                mesh = mesh, matrix = matrix, view = view, projection = projection, material = material,
                submeshIndex = submeshIndex, shaderPass = shaderPass, properties = properties?.Snapshot()
            });
        }
    }
}
