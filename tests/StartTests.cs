using System.Linq;
using Xunit;

namespace JoustingGame.Tests
{
    [Collection("Game")]
    public class StartTests
    {
        readonly GameHarness game;

        public StartTests(GameHarness game)
        {
            this.game = game;
        }

        [Fact]
        public void SplashGivesWayToPressStart()
        {
            game.WaitUntil(() => game.Screens.GetScreens().All(s => !(s is SplashScreen)), 1200);
            Assert.IsType<PressStartScreen>(game.ScreenStack().Last());
        }
    }
}
