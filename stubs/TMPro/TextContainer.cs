// Stand-in for the text plug-in's text container: the box a 3D text is laid out in, which is its
// RectTransform's size.
using UnityEngine;

namespace TMPro
{
    [RequireComponent(typeof(RectTransform))]
    public class TextContainer : MonoBehaviour
    {
        public Vector2 size
        {
            get => transform is RectTransform rt ? rt.rect.size : Vector2.zero;
            set
            {
                if (!(transform is RectTransform rt)) return;
                rt.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, value.x);
                rt.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, value.y);
            }
        }
    }
}
