// Stand-in for the standard assets' motion-blur image effect: holds its settings; nothing is drawn.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
    public class MotionBlur : MonoBehaviour
    {
        public float blurAmount;
        public bool extraBlur;
    }
}
