// Stands in for BloomSettings of the XNA Bloom Postprocess sample, which cannot be had. No bloom
// effect is applied, so a preset holds nothing; the game only picks one by index.
namespace BloomPostprocess
{
    public class BloomSettings
    {
        public static BloomSettings[] PresetSettings =
        {
            new BloomSettings(),    // 0: the Midnight style
            new BloomSettings(),    // 1: the Normal style
            new BloomSettings(),    // 2: the Neo style
        };
    }
}
