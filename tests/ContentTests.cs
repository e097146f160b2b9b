using Microsoft.Xna.Framework;
using Xunit;

namespace JoustingGame.Tests
{
    /// <summary>The content loads as ScreenManager and GameLobby load it, with the game's device.</summary>
    [Collection("Game")]
    public class ContentTests
    {
        readonly GameHarness game;

        public ContentTests(GameHarness game)
        {
            this.game = game;
        }

        [Fact]
        public void EveryLevelLoadsItsContentAndItsTerrainCarriesTheTrack()
        {
            // ScreenManager's loader builds the model kit, Level 3 and Level 1.
            game.WaitUntil(() => game.Screens.isLoaded, 3000);
            ScreenManager screens = game.Screens;
            Assert.True(screens.modelsLoaded && screens.isLoaded3 && screens.isLoaded1);

            // GameLobby loads the others on a thread of their own, as here.
            Assert.True(screens.level2.loadContent(ref screens.models));
            Assert.True(screens.level4.loadContent(ref screens.models));
            Assert.True(screens.level5.loadContent(ref screens.models));
            Assert.True(screens.level6.loadContent(ref screens.models));
            Assert.True(screens.level7.loadContent(ref screens.models));

            LevelTemplate[] levels = { screens.level1, screens.level2, screens.level3, screens.level4,
                                       screens.level5, screens.level6, screens.level7 };
            game.Do(() =>
            {
                foreach (LevelTemplate level in levels)
                {
                    level.reset();
                    level.Update(new GameTime());
                    // On the map the knight rides 12 above the flat ground, which the placeholder's
                    // grey of 100 lays 640 × (1 - 100/255) below white's 0; off it, at 100.
                    Assert.Equal(12 - 640 * (1 - 100 / 255f), level.knightPos.Y, 3);
                }
                foreach (LevelTemplate level in levels)
                    level.reset();
            });
        }
    }
}
