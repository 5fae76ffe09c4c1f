// Stand-in for the text plug-in's sub-mesh: the mesh and material of a part of a text drawn with
// another font or sprite sheet.
using UnityEngine;

namespace TMPro
{
    public class TMP_SubMesh : MonoBehaviour
    {
        public Mesh mesh;
        public Material sharedMaterial;
    }
}
