// Stand-in for the text plug-in's UI text: a TMP text drawn by its canvas; bounds are where its text
// lies in its rect.
using UnityEngine;

namespace TMPro
{
    public class TextMeshProUGUI : TMP_Text
    {
        public Bounds bounds => TextBounds();
    }
}
