// Stands in for BloomSettings of the XNA Bloom Postprocess sample, which cannot be had. The
// presets are plain names and numbers: no bloom effect is applied with them. The game uses
// index 0 for the Midnight style, 2 for Neo and 1 for Normal.
namespace BloomPostprocess
{
    public class BloomSettings
    {
        public readonly string Name;

        // Brightness above which a pixel would glow, 0 to 1.
        public readonly float BloomThreshold;

        // How far the glow would spread, in pixels.
        public readonly float BlurAmount;

        // How strong the glow and the scene would be in the mix.
        public readonly float BloomIntensity;
        public readonly float BaseIntensity;

        public BloomSettings(string name, float bloomThreshold, float blurAmount,
                             float bloomIntensity, float baseIntensity)
        {
            Name = name;
            BloomThreshold = bloomThreshold;
            BlurAmount = blurAmount;
            BloomIntensity = bloomIntensity;
            BaseIntensity = baseIntensity;
        }

        public static BloomSettings[] PresetSettings =
        {
            //                Name          Threshold  Blur  Bloom  Base
            new BloomSettings("Midnight",   0.2f,      3,    1.5f,  0.9f),
            new BloomSettings("Normal",     0.3f,      2,    1,     1),
            new BloomSettings("Neo",        0.1f,      5,    2,     1),
        };
    }
}
