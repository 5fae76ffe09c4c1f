// Stand-in for the engine's post-processing stack (v1): a camera's behaviour holds a profile whose
// colour-grading model is switched and set; nothing is drawn.
namespace UnityEngine.PostProcessing
{
    public class PostProcessingBehaviour : MonoBehaviour
    {
        public PostProcessingProfile profile;
    }

    public class PostProcessingProfile : Object
    {
        // A value, so a profile copied with Instantiate owns its own model.
        public ColorGradingModel colorGrading;
    }

    public struct ColorGradingModel
    {
        public bool enabled;
        public Settings settings;

        public struct Settings
        {
            public BasicSettings basic;

            /// Neutral grading: no hue shift, saturation unchanged.
            public static Settings defaultSettings => new Settings { basic = new BasicSettings { hueShift = 0f, saturation = 1f } };
        }

        public struct BasicSettings
        {
            public float hueShift;
            public float saturation;
        }
    }
}
