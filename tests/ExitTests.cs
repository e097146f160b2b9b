/*
 * From the main menu, Up from the first entry selects Exit; A opens the confirm box, and holding A
 * there must end the game within the harness's limit of 600.
 */
using Xunit;

namespace JoustingGame.Tests
{
    [Collection("Exit")]
    public class ExitTests
    {
        readonly GameHarness game;

        public ExitTests(GameHarness game)
        {
            this.game = game;
        }

        [Fact]
        public void AyeInTheExitBoxEndsTheGame()
        {
            game.ToMainMenu();
            game.Press(GameHarness.Up);
            game.Press(GameHarness.A);
            game.WaitFor<MessageBoxScreen>();
            game.Do(() => game.SetButton(GameHarness.A, true));
            Assert.True(game.Exited(600));
        }
    }
}
