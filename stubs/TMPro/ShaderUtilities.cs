// Stand-in for the text plug-in's ShaderUtilities: the ids of the text shader's properties.
using UnityEngine;

namespace TMPro
{
    public static class ShaderUtilities
    {
        public static int ID_FaceColor = Shader.PropertyToID("_FaceColor");
        public static int ID_ScaleX = Shader.PropertyToID("_ScaleX");
        public static int ID_ScaleY = Shader.PropertyToID("_ScaleY");
    }
}
