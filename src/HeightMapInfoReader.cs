using Microsoft.Xna.Framework.Content;

namespace AMG
{
    /// <summary>
    /// This class will be instantiated by the XNA Framework Content Pipeline
    /// to hold the specified data type.
    /// </summary>
    public class HeightMapInfoReader : ContentTypeReader<HeightMapInfo>
    {
        protected override HeightMapInfo Read(ContentReader input,
             HeightMapInfo existingInstance)
        {
            // Cell size comes first, then width and height. The order must match the stream.
            float cellSize = input.ReadSingle();

            int width = input.ReadInt32();
            int height = input.ReadInt32();

            float[,] heights = new float[width, height];

            // Heights are read column by column, x outer and y inner, so width*height floats
            // follow.
            for (int x = 0; x < width; x++)
                for (int y = 0; y < height; y++)
                    heights[x, y] = input.ReadSingle();

            return new HeightMapInfo(heights, cellSize);
        }
    }
}
