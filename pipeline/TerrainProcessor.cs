using System.ComponentModel;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content.Pipeline;
using Microsoft.Xna.Framework.Content.Pipeline.Graphics;
using Microsoft.Xna.Framework.Content.Pipeline.Processors;

namespace AMG.Pipeline
{
    /// <summary>
    /// Builds a terrain Model from a greyscale height-map image. Pixel (x, y) becomes the grid
    /// point at world X = x * cellSize - (W - 1) * cellSize / 2, world Z = y * cellSize -
    /// (H - 1) * cellSize / 2, at height grey / 255 * TerrainScale. The model's Tag holds the
    /// heights, read at runtime by AMG.HeightMapInfoReader. Its one mesh has a BasicEffect.
    /// </summary>
    [ContentProcessor(DisplayName = "Terrain - AvatarMazeGame")]
    public class TerrainProcessor : ContentProcessor<Texture2DContent, ModelContent>
    {
        [DefaultValue(60f)]
        [Description("Height of a white pixel.")]
        public float TerrainScale { get; set; } = 60f;

        [DefaultValue(10f)]
        [Description("Distance between grid points.")]
        public float TerrainCellSize { get; set; } = 10f;

        public override ModelContent Process(Texture2DContent input, ContentProcessorContext context)
        {
            input.ConvertBitmapType(typeof(PixelBitmapContent<Color>));
            PixelBitmapContent<Color> bitmap = (PixelBitmapContent<Color>)input.Mipmaps[0];
            int width = bitmap.Width;
            int height = bitmap.Height;

            float[,] heights = new float[width, height];
            for (int x = 0; x < width; x++)
                for (int y = 0; y < height; y++)
                    heights[x, y] = bitmap.GetPixel(x, y).R / 255f * TerrainScale;

            // One vertex per pixel, row by row, so point (x, y) is vertex y * width + x. The mesh
            // is built directly: MeshBuilder adds a vertex per triangle corner and its merge of
            // the duplicates takes about a second for a 129x129 map.
            MeshContent mesh = new MeshContent();
            mesh.Name = "terrain";
            GeometryContent geometry = new GeometryContent();
            // The game draws the terrain untextured in full ambient light, so the walls are told
            // apart from the floor by their vertex colour.
            geometry.Material = new BasicMaterialContent { VertexColorEnabled = true };
            mesh.Geometry.Add(geometry);

            Vector2[] texCoords = new Vector2[width * height];
            Color[] colors = new Color[width * height];
            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    mesh.Positions.Add(new Vector3(
                        x * TerrainCellSize - (width - 1) * TerrainCellSize / 2,
                        heights[x, y],
                        y * TerrainCellSize - (height - 1) * TerrainCellSize / 2));
                    geometry.Vertices.Add(y * width + x);
                    texCoords[y * width + x] = new Vector2((float)x / (width - 1), (float)y / (height - 1));
                    colors[y * width + x] = Color.Lerp(Color.LightGray, Color.DimGray, heights[x, y] / TerrainScale);
                }
            }
            geometry.Vertices.Channels.Add(VertexChannelNames.TextureCoordinate(0), texCoords);
            geometry.Vertices.Channels.Add(VertexChannelNames.Color(0), colors);

            // Two clockwise triangles per cell, seen from above.
            for (int y = 0; y < height - 1; y++)
            {
                for (int x = 0; x < width - 1; x++)
                {
                    int topLeft = y * width + x;
                    int bottomLeft = topLeft + width;
                    geometry.Indices.Add(topLeft);
                    geometry.Indices.Add(topLeft + 1);
                    geometry.Indices.Add(bottomLeft + 1);

                    geometry.Indices.Add(topLeft);
                    geometry.Indices.Add(bottomLeft + 1);
                    geometry.Indices.Add(bottomLeft);
                }
            }

            MeshHelper.CalculateNormals(mesh, true);

            ModelContent model = context.Convert<MeshContent, ModelContent>(mesh, "ModelProcessor");
            model.Tag = new HeightMapInfoContent(heights, TerrainCellSize);
            return model;
        }
    }
}
