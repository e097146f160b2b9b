using Microsoft.Xna.Framework.Content.Pipeline;
using Microsoft.Xna.Framework.Content.Pipeline.Serialization.Compiler;

namespace JoustingGame.Pipeline
{
    /// <summary>The terrain's heights at build time, written for HeightMapInfoReader.</summary>
    public class HeightMapInfoContent
    {
        public float[,] Heights { get; private set; }
        public float TerrainScale { get; private set; }

        public HeightMapInfoContent(float[,] heights, float terrainScale)
        {
            Heights = heights;
            TerrainScale = terrainScale;
        }
    }

    /// <summary>
    /// Writes scale, width, height, then every height with x outer and y inner: the order that
    /// HeightMapInfoReader (Level4.cs) reads.
    /// </summary>
    [ContentTypeWriter]
    public class HeightMapInfoWriter : ContentTypeWriter<HeightMapInfoContent>
    {
        protected override void Write(ContentWriter output, HeightMapInfoContent value)
        {
            output.Write(value.TerrainScale);

            output.Write(value.Heights.GetLength(0));
            output.Write(value.Heights.GetLength(1));

            for (int x = 0; x < value.Heights.GetLength(0); x++)
                for (int y = 0; y < value.Heights.GetLength(1); y++)
                    output.Write(value.Heights[x, y]);
        }

        public override string GetRuntimeType(TargetPlatform targetPlatform)
        {
            return "JoustingGame.HeightMapInfo, JoustingGame";
        }

        public override string GetRuntimeReader(TargetPlatform targetPlatform)
        {
            return "JoustingGame.HeightMapInfoReader, JoustingGame";
        }
    }
}
