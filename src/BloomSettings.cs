namespace BloomPostprocess
{
    /// <summary>
    /// The values of the bloom post-process. PresetSettings holds a few named sets; index 0 is the
    /// default.
    /// </summary>
    public class BloomSettings
    {
        public readonly string Name;

        /// <summary>
        /// Brightness, from 0 to 1, above which a pixel blooms.
        /// </summary>
        public readonly float BloomThreshold;

        /// <summary>
        /// Spread of the blur, as the deviation of its curve in pixels of the half-size target.
        /// </summary>
        public readonly float BlurAmount;

        public readonly float BloomIntensity;
        public readonly float BaseIntensity;
        public readonly float BloomSaturation;
        public readonly float BaseSaturation;

        public BloomSettings(string name, float bloomThreshold, float blurAmount,
                             float bloomIntensity, float baseIntensity,
                             float bloomSaturation, float baseSaturation)
        {
            Name = name;
            BloomThreshold = bloomThreshold;
            BlurAmount = blurAmount;
            BloomIntensity = bloomIntensity;
            BaseIntensity = baseIntensity;
            BloomSaturation = bloomSaturation;
            BaseSaturation = baseSaturation;
        }

        public static BloomSettings[] PresetSettings =
        {
            new BloomSettings("Default", 0.3f, 3.0f, 1.0f, 1.0f, 1.0f, 1.0f),
            new BloomSettings("Glow", 0.1f, 5.0f, 1.5f, 0.8f, 1.2f, 1.0f),
            new BloomSettings("Faint", 0.6f, 2.0f, 0.6f, 1.0f, 1.0f, 1.0f),
        };
    }
}
