using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Xunit;

namespace JoustingGame.Tests
{
    /// <summary>
    /// Behind the purchase check: each level played from the lobby's Start Next Level through its
    /// boss to its tally, with the gamepad, and back to the lobby.
    /// </summary>
    [Collection("Game")]
    public class LevelPlayTests : IDisposable
    {
        readonly GameHarness game;
        readonly ScreenManager screens;
        readonly CampaignTests campaign;

        public LevelPlayTests(GameHarness game)
        {
            this.game = game;
            screens = game.Screens;
            campaign = new CampaignTests(game);
        }

        public void Dispose()
        {
            campaign.Dispose();
        }

        static T Field<T>(object owner, string name)
        {
            return GameHarness.Field<T>(owner, name);
        }

        /// <summary>
        /// From the lobby at the given level (the ones before it at their tally), starts that level
        /// and plays it to its tally, then leaves it for the lobby at the next marker.
        /// </summary>
        void Play(int number, Func<LevelTemplate, Func<Vector3?>> target)
        {
            GameLobby lobby = campaign.ToLobby();
            LevelTemplate[] levels = { screens.level1, screens.level2, screens.level3, screens.level4,
                                       screens.level5, screens.level6, screens.level7 };
            // Each level before starts from the lobby, which begins the next one's load, as
            // GameLobby writes it, and is left at its tally.
            for (int before = 1; before < number; before++)
            {
                LevelTemplate done = levels[before - 1];
                game.WaitUntil(() => GameHarness.Field<bool>(screens, "isLoaded" + before), 6000);
                game.Press(GameHarness.A);
                game.WaitFor<GameplayScreen>();
                Assert.Equal(before, screens.onLevel);
                game.Do(() => done.state = 4);
                game.Press(GameHarness.Start);
                game.WaitFor<GameLobby>();
            }
            LevelTemplate level = levels[number - 1];
            game.WaitUntil(() => GameHarness.Field<bool>(screens, "isLoaded" + number), 6000);
            game.Press(GameHarness.A);
            game.WaitFor<GameplayScreen>();
            Assert.Equal(number, screens.onLevel);

            game.PlayToTally(level, target(level), 25000);

            Assert.True(level.score > 0);
            Assert.InRange(level.health, 1, 100);
            game.Frames(320);
            Assert.Equal(level.health + level.score, level.finalScore);
            game.Press(GameHarness.Start);
            game.WaitFor<GameLobby>();
            Assert.Equal(number + 1, game.Do(() => Field<int>(lobby, "level")));
        }

        [Fact]
        public void Level1PlaysThroughTheAirshipToItsTally()
        {
            Play(1, level =>
            {
                Boss1 boss = Field<Boss1>(level, "boss");
                return () =>
                {
                    if (Field<int>(level, "sector") < 6 || (boss.state != 2 && boss.state != 6 && boss.state != 10))
                        return null;
                    foreach (string part in new[] { "leftProp", "rightProp", "leftPeddler", "rightPeddler" })
                        if (Field<bool>(boss, part))
                            return boss.shipPos - Field<Vector3>(boss, part + "Pos");
                    return null;
                };
            });
        }
    
        [Fact]
        public void Level2PlaysThroughTheWaggonsToItsTally()
        {
            Play(2, level =>
            {
                Boss2 boss = Field<Boss2>(level, "boss");
                Bowmen archers = Field<Bowmen>(level, "bowmen1");
                return () =>
                {
                    if (Field<int>(level, "sector") < 5)
                        return null;
                    string[] shields = boss.state == 1 ? new[] { "L1", "R1" } : boss.state == 2 ? new[] { "L2", "R2" } : new string[0];
                    foreach (string shield in shields)
                        if (!Field<bool>(boss, "hitShield" + shield))
                            return Field<Vector3>(boss, "shieldPos" + shield);
                    int[] onWaggon = boss.state == 1 ? new[] { 0, 1 } : boss.state == 2 ? new[] { 2, 3, 4 } : new int[0];
                    foreach (int i in onWaggon)
                        if (!archers.bested[i])
                            return archers.pos[i];
                    return boss.state == 3 ? Field<Vector3>(boss, "numberTwoPos") : (Vector3?)null;
                };
            });
        }
    }
}
