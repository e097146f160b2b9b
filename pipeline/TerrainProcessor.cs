using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content.Pipeline;
using Microsoft.Xna.Framework.Content.Pipeline.Graphics;
using Microsoft.Xna.Framework.Content.Pipeline.Processors;

namespace JoustingGame.Pipeline
{
    /// <summary>
    /// Turns a heightmap image into the terrain model: one vertex per pixel, terrainScale apart,
    /// centred on the origin, with the heights attached to the Tag as HeightMapInfo for the
    /// levels' ground tests.
    /// </summary>
    [ContentProcessor(DisplayName = "Terrain - JoustingGame")]
    public class TerrainProcessor : ContentProcessor<Texture2DContent, ModelContent>
    {
        const float terrainScale = 60f;

        /// <summary>Depth of a black pixel below a white one, which lies at 0.</summary>
        const float terrainBumpiness = 640f;

        public override ModelContent Process(Texture2DContent input, ContentProcessorContext context)
        {
            MeshBuilder builder = MeshBuilder.StartMesh("terrain");

            input.ConvertBitmapType(typeof(PixelBitmapContent<float>));

            PixelBitmapContent<float> heightfield = (PixelBitmapContent<float>)input.Mipmaps[0];
            int width = heightfield.Width;
            int height = heightfield.Height;

            float[,] heights = new float[width, height];

            // Integer halves, as HeightMapInfo places the map.
            float startX = -(width - 1) / 2 * terrainScale;
            float startZ = -(height - 1) / 2 * terrainScale;

            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    heights[x, y] = (heightfield.GetPixel(x, y) - 1) * terrainBumpiness;

                    builder.CreatePosition(startX + x * terrainScale, heights[x, y],
                                           startZ + y * terrainScale);
                }
            }

            BasicMaterialContent material = new BasicMaterialContent();
            material.DiffuseColor = new Vector3(0.45f, 0.6f, 0.3f);
            builder.SetMaterial(material);

            for (int y = 0; y < height - 1; y++)
            {
                for (int x = 0; x < width - 1; x++)
                {
                    builder.AddTriangleVertex(x + y * width);
                    builder.AddTriangleVertex(x + 1 + y * width);
                    builder.AddTriangleVertex(x + 1 + (y + 1) * width);

                    builder.AddTriangleVertex(x + y * width);
                    builder.AddTriangleVertex(x + 1 + (y + 1) * width);
                    builder.AddTriangleVertex(x + (y + 1) * width);
                }
            }

            MeshContent terrainMesh = builder.FinishMesh();

            ModelContent model = context.Convert<MeshContent, ModelContent>(terrainMesh, "ModelProcessor");

            model.Tag = new HeightMapInfoContent(heights, terrainScale);

            return model;
        }
    }
}
