using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;

namespace JoustingGame
{
    /// <summary>
    /// Shared store of models and sounds that stage loaders receive by ref. Everything loads
    /// through Game.Content, so it stays loaded until the game's content manager is unloaded.
    /// </summary>
    public class modelKit : Microsoft.Xna.Framework.GameComponent
    {
        public Model knightModel;
        public Model bowmenModel;
        public Model man;
        public Model ball;
        public Model bowmen;
        public Model hawk;
        public Model horse;
        public Model SwordsmenModel;
        public Model arrow;
        public Model notAnimated;
        public SoundEffect arrowLaunch;
        public SoundEffect baddieHit;
        public SoundEffect squadKill;
        public SoundEffect swordHit;
        public SoundEffect hit;
        public SoundEffect shoot;
        public SoundEffect trot;
        /// <summary>
        /// trotLoop is not set by loadModels, so it stays null until code elsewhere assigns it.
        /// </summary>
        public SoundEffectInstance trotLoop;
    

        /// <summary>
        /// Loads every asset in turn. It returns true only if all loads succeed, because a missing
        /// asset throws from Content.Load before the return.
        /// </summary>
        public bool loadModels()
        {
            knightModel = Game.Content.Load<Model>(
            "Models/Characters/MainCharacterKnight3");
            arrow = Game.Content.Load<Model>(
                "Models\\characters\\lanceExtender1");
            bowmenModel = Game.Content.Load<Model>(
                "Models\\Characters\\bowman2");
            man = Game.Content.Load<Model>(
                "Models\\Characters\\deathRollerMan");
            ball = Game.Content.Load<Model>(
                "Models\\Characters\\deathRollerBall");
            notAnimated = Game.Content.Load<Model>(
                "Models\\Characters\\ghostRider2");
            bowmen = Game.Content.Load<Model>(
                "Models\\Characters\\horseArcher");
            hawk = Game.Content.Load<Model>(
                "Models\\Characters\\hawk");
            horse = Game.Content.Load<Model>(
                "Models\\Characters\\commonHorse");
            SwordsmenModel = Game.Content.Load<Model>(
            "Models\\Characters\\swordsman2");
            
            arrowLaunch = Game.Content.Load<SoundEffect>(
                "sounds\\arrowLaunch");
            baddieHit = Game.Content.Load<SoundEffect>(
                "sounds\\baddieHit");
            squadKill = Game.Content.Load<SoundEffect>(
                "sounds\\squadKill");
            swordHit = Game.Content.Load<SoundEffect>(
                "sounds\\swordHit");
            hit = Game.Content.Load<SoundEffect>(
                "sounds\\hitSound2");
            shoot = Game.Content.Load<SoundEffect>(
                "sounds\\shoot");
            trot = Game.Content.Load<SoundEffect>(
                "sounds\\trot");
            return true;
        }
        public modelKit(Game game)
            : base(game)
        {
        }

        public override void Initialize()
        {
            base.Initialize();
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
        }

    }
}
