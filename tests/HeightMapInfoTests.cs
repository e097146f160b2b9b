using Microsoft.Xna.Framework;
using Xunit;

namespace JoustingGame.Tests
{
    public class HeightMapInfoTests
    {
        [Fact]
        public void HeightIsBlendedBetweenSamplesAndOffTheMapIsSaid()
        {
            // 3 by 3 samples 60 apart, centred: X and Z run from -60 to 60.
            float[,] heights = { { 0, 10, 20 }, { 40, 50, 60 }, { 0, 0, 0 } };
            HeightMapInfo map = new HeightMapInfo(heights, 60);

            Assert.True(map.IsOnHeightmap(new Vector3(0, 0, 0)));
            Assert.Equal(50, map.GetHeight(new Vector3(0, 0, 0)), 3);
            // Halfway between x samples 0 and 1 at z sample 1: (10 + 50) / 2.
            Assert.Equal(30, map.GetHeight(new Vector3(-30, 0, 0)), 3);
            // Halfway between z samples 1 and 2 at x sample 1: (50 + 60) / 2.
            Assert.Equal(55, map.GetHeight(new Vector3(0, 0, 30)), 3);

            Assert.False(map.IsOnHeightmap(new Vector3(61, 0, 0)));
            Assert.False(map.IsOnHeightmap(new Vector3(0, 0, -60)));
        }
    }
}
