// Stand-in for the engine's post-processing stack v1: profiles hold their bloom and vignette
// settings; nothing is drawn.
namespace UnityEngine.PostProcessing
{
    public class PostProcessingProfile : ScriptableObject
    {
        public BloomModel bloom = new BloomModel();
        public VignetteModel vignette = new VignetteModel();
    }

    public class BloomModel
    {
        /// <summary>
        /// Only intensity is kept; the real settings also hold threshold, soft knee, radius and
        /// anti-flicker.
        /// </summary>
        public struct BloomSettings
        {
            public float intensity;

            public static BloomSettings defaultSettings { get { return new BloomSettings { intensity = 0.5f }; } }
        }

        public struct Settings
        {
            public BloomSettings bloom;

            public static Settings defaultSettings { get { return new Settings { bloom = BloomSettings.defaultSettings }; } }
        }

        public Settings settings = Settings.defaultSettings;
    }

    public class VignetteModel
    {
        public struct Settings
        {
            public float intensity;

            public static Settings defaultSettings { get { return new Settings { intensity = 0.45f }; } }
        }

        public Settings settings = Settings.defaultSettings;
    }

    public class PostProcessingBehaviour : Behaviour
    {
        public PostProcessingProfile profile;
    }
}
