using System;
using Microsoft.Xna.Framework;

namespace AMG
{
    /// <summary>
    /// The height data of a terrain model, built by the terrain processor and read back by
    /// HeightMapInfoReader. The grid is centred on the origin with its points cellSize apart:
    /// heights[x, y] sits at world X = x * cellSize - (width - 1) * cellSize / 2 and world Z =
    /// y * cellSize - (height - 1) * cellSize / 2.
    /// </summary>
    public class HeightMapInfo
    {
        private float[,] heights;
        private float cellSize;
        private Vector3 heightmapPosition;

        public HeightMapInfo(float[,] heights, float cellSize)
        {
            this.heights = heights;
            this.cellSize = cellSize;

            heightmapPosition = new Vector3(
                -(heights.GetLength(0) - 1) * cellSize / 2, 0,
                -(heights.GetLength(1) - 1) * cellSize / 2);
        }

        /// <summary>
        /// The terrain height at a world position, interpolated between the four grid points
        /// around it. A point off the map gives float.MaxValue, so it counts as a wall.
        /// </summary>
        public float GetHeight(Vector3 position)
        {
            Vector3 positionOnHeightmap = position - heightmapPosition;

            float gridX = positionOnHeightmap.X / cellSize;
            float gridY = positionOnHeightmap.Z / cellSize;

            if (gridX < 0 || gridY < 0 ||
                gridX > heights.GetLength(0) - 1 || gridY > heights.GetLength(1) - 1)
            {
                return float.MaxValue;
            }

            // On the far edges the last cell is used, so those grid points still count.
            int left = Math.Min((int)gridX, heights.GetLength(0) - 2);
            int top = Math.Min((int)gridY, heights.GetLength(1) - 2);

            float xNormalized = gridX - left;
            float yNormalized = gridY - top;

            float topHeight = MathHelper.Lerp(
                heights[left, top], heights[left + 1, top], xNormalized);
            float bottomHeight = MathHelper.Lerp(
                heights[left, top + 1], heights[left + 1, top + 1], xNormalized);

            return MathHelper.Lerp(topHeight, bottomHeight, yNormalized);
        }
    }
}
