// Stand-in for the text plug-in's 3D text: a TMP text whose mesh is drawn by its renderer or by a
// command buffer (the game's immediate-mode UI draws it so, with up to 16 sub-mesh slots, which the
// stand-in leaves empty). The mesh is named with the text, so that a drawn mesh shows as that text
// where its alignment lays it in its box.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    [RequireComponent(typeof(MeshRenderer))]
    [RequireComponent(typeof(TextContainer))]
    public class TextMeshPro : TMP_Text
    {
        [NonSerialized] Mesh textMesh;

        public bool isOrthographic;
        public TMP_SubMesh[] subMeshes { get; } = new TMP_SubMesh[16];

        public Mesh mesh
        {
            get
            {
                if (textMesh == null)
                {
                    textMesh = new Mesh();
                    ScreenTexts.Label(textMesh, () => (isActiveAndEnabled ? text : null, TextBounds().center));
                }
                return textMesh;
            }
        }

        // Not drawn by a canvas.
        internal override string shownText => null;
    }
}
