using Microsoft.Xna.Framework.Content.Pipeline;
using Microsoft.Xna.Framework.Content.Pipeline.Serialization.Compiler;

namespace AMG.Pipeline
{
    /// <summary>
    /// Build-time form of AMG.HeightMapInfo: heights[x, y] for pixel column x and row y.
    /// </summary>
    public class HeightMapInfoContent
    {
        public float[,] Heights { get; private set; }
        public float CellSize { get; private set; }

        public HeightMapInfoContent(float[,] heights, float cellSize)
        {
            Heights = heights;
            CellSize = cellSize;
        }
    }

    /// <summary>
    /// Writes what AMG.HeightMapInfoReader reads: cell size, width, height, then the heights
    /// with x outer and y inner.
    /// </summary>
    [ContentTypeWriter]
    public class HeightMapInfoWriter : ContentTypeWriter<HeightMapInfoContent>
    {
        protected override void Write(ContentWriter output, HeightMapInfoContent value)
        {
            int width = value.Heights.GetLength(0);
            int height = value.Heights.GetLength(1);

            output.Write(value.CellSize);
            output.Write(width);
            output.Write(height);

            for (int x = 0; x < width; x++)
                for (int y = 0; y < height; y++)
                    output.Write(value.Heights[x, y]);
        }

        public override string GetRuntimeReader(TargetPlatform targetPlatform)
        {
            return "AMG.HeightMapInfoReader, AvatarMazeGame";
        }

        public override string GetRuntimeType(TargetPlatform targetPlatform)
        {
            return "AMG.HeightMapInfo, AvatarMazeGame";
        }
    }
}
