#region Using Statements
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
#endregion

namespace JoustingGame {
    /// <summary>
    /// This is a game component that implements IUpdateable.
    /// </summary>
    public class SoundEffects : GameComponent {
        private SoundEffect hit;

        public SoundEffects(Game game)
            : base(game) { }

        /// <summary>
        /// Allows the game component to perform any initialization it needs to before starting
        /// to run.  This is where it can query for any required services and load content.
        /// </summary>
        public override void Initialize() {
            base.Initialize();
        }

        /// <summary>
        /// Allows the game component to update itself.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        public override void Update(GameTime gameTime) {
            base.Update(gameTime);
        }

        /**
        * Loads the sound effects .wav.
        */
        public bool load() {
            // Load must run before playHit, or hit is still null.
            hit = Game.Content.Load<SoundEffect>(@"sounds\hitSound");
            return true;
        }

        /**
        * plays... sound effect.
        */
        public void playHit() {
            // volume, pitch and pan.
            hit.Play(1, 0.5f, 0);
        }
    }
}
