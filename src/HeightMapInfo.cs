using Microsoft.Xna.Framework;

namespace JoustingGame
{
    /// <summary>
    /// The terrain's heights, as TerrainProcessor attaches them to the terrain model's Tag. The
    /// map is centred on the origin, one sample every terrainScale units along X and Z.
    /// </summary>
    public class HeightMapInfo
    {
        private float terrainScale;
        private float[,] heights;
        private Vector3 heightmapPosition;
        private float heightmapWidth;
        private float heightmapHeight;

        public HeightMapInfo(float[,] heights, float terrainScale)
        {
            this.terrainScale = terrainScale;
            this.heights = heights;

            heightmapWidth = (heights.GetLength(0) - 1) * terrainScale;
            heightmapHeight = (heights.GetLength(1) - 1) * terrainScale;

            // Integer halves, as the terrain mesh is built: 256 samples at scale 60 start at -7620.
            heightmapPosition.X = -(heights.GetLength(0) - 1) / 2 * terrainScale;
            heightmapPosition.Z = -(heights.GetLength(1) - 1) / 2 * terrainScale;
        }

        public bool IsOnHeightmap(Vector3 position)
        {
            Vector3 positionOnHeightmap = position - heightmapPosition;

            return (positionOnHeightmap.X > 0 &&
                    positionOnHeightmap.X < heightmapWidth &&
                    positionOnHeightmap.Z > 0 &&
                    positionOnHeightmap.Z < heightmapHeight);
        }

        /// <summary>
        /// The height under position, blended between the four samples around it. The position
        /// must be on the map (IsOnHeightmap).
        /// </summary>
        public float GetHeight(Vector3 position)
        {
            Vector3 positionOnHeightmap = position - heightmapPosition;

            int left = (int)positionOnHeightmap.X / (int)terrainScale;
            int top = (int)positionOnHeightmap.Z / (int)terrainScale;

            float xNormalized = (positionOnHeightmap.X % terrainScale) / terrainScale;
            float zNormalized = (positionOnHeightmap.Z % terrainScale) / terrainScale;

            float topHeight = MathHelper.Lerp(heights[left, top], heights[left + 1, top], xNormalized);
            float bottomHeight = MathHelper.Lerp(heights[left, top + 1], heights[left + 1, top + 1], xNormalized);

            return MathHelper.Lerp(topHeight, bottomHeight, zNormalized);
        }
    }
}
