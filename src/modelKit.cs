/*
 * Loads the game's shared models and sound effects through the game's own ContentManager and
 * exposes each one as a public field for other code to read. Nothing is loaded when the component
 * is constructed, initialized or updated. The fields assigned in loadModels stay null until it is
 * called, then it loads them all in one pass and returns true. The shared ContentManager keeps
 * what it loads until it is unloaded, so these assets remain in memory for the life of the game.
 */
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
        public Model knight;
        public Model hat;
        public Model sword;
        public Model lance;
        public Model shield;

        public Model discEnemy;

        public Model footman;

        public Model throne;
        public Model hang;
        public Model hang2;
        public Model cannon;
        public Model poorCannon;
        public Model wood;
        public Model wood2;
        public Model spike;
        public Model ogre;
        public Model wall;
        public Model chair;
        public Model chest;
        public Model chair22;
        public Model chair2;
        public Model greyThrone;
        public Model stool;
        public Model blanket;
        public Model blanket2;
        public Model plate;
        public Model omlette;
        public Model gothic;
        public Model armour;
        public Model theatreBox;
        public Model statue;
        public Model statueBroken;
        public Model axe;
        public Model loveSeat;
        public Model armchair;
        public Model cookBook;
        public SoundEffect arrowLaunch;
        public SoundEffect baddieHit;
        public SoundEffect squadKill;
        public SoundEffect swordHit;
        public SoundEffect hit;
        public SoundEffect shoot;
        public SoundEffect trot;
        public SoundEffectInstance trotLoop;
    

        /// <summary>
        /// Loads in a fixed order and returns true only after the last asset is in.
        /// ContentManager.Load throws if an asset cannot be loaded, so a failure ends this method
        /// with an exception rather than a false result: fields loaded before it are set, and the
        /// rest keep their previous values.
        /// </summary>
        public bool loadModels()
        {
            // Asset names mix forward slashes, escaped backslashes and verbatim strings; each one
            // is a path under the content root.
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

            // The full knight body and its hat, sword, lance and shield are loaded as separate
            // models.
            knight = Game.Content.Load<Model>(@"models\characters\knightFullLowRes01");
            hat = Game.Content.Load<Model>(@"models\bits\FullkHat01");
            sword = Game.Content.Load<Model>(@"models\bits\sword01");
            lance = Game.Content.Load<Model>(@"models\bits\ProjectileLance");
            shield = Game.Content.Load<Model>(@"models\bits\crestShield");

            discEnemy = Game.Content.Load<Model>(@"models\characters\Bumping Enemies\bumpingDiscEnemy");

            footman = Game.Content.Load<Model>(@"models\characters\FootmanFullModel");
            
            throne = Game.Content.Load<Model>(@"models\throne");
            wood = Game.Content.Load<Model>(@"models\wood");
            wood2 = Game.Content.Load<Model>(@"models\wood2");
            hang = Game.Content.Load<Model>(@"models\hang");
            hang2 = Game.Content.Load<Model>(@"models\hang2");
            cannon = Game.Content.Load<Model>(@"models\cannon");
            poorCannon = Game.Content.Load<Model>(@"models\poorCannon");
            ogre = Game.Content.Load<Model>(@"models\ogre");
            wall = Game.Content.Load<Model>(@"models\wall");
            // Clears the wall's root bone transform right after loading, dropping any transform
            // stored on the root. ContentManager hands back the same Model object for later loads
            // of the same asset name, so every holder of this wall sees the identity root.
            wall.Root.Transform = Matrix.Identity;

            chair = Game.Content.Load<Model>(@"models\chair");
            chair2 = Game.Content.Load<Model>(@"models\chair2");
            chair22 = Game.Content.Load<Model>(@"models\chair22");
            chest = Game.Content.Load<Model>(@"models\chest");
            greyThrone = Game.Content.Load<Model>(@"models\greyThrone");
            stool = Game.Content.Load<Model>(@"models\stool");
            blanket = Game.Content.Load<Model>(@"models\blanket");
            blanket2 = Game.Content.Load<Model>(@"models\blanket2");
            plate = Game.Content.Load<Model>(@"models\plate");
            omlette = Game.Content.Load<Model>(@"models\omlette");
            gothic = Game.Content.Load<Model>(@"models\gothic");
            armour = Game.Content.Load<Model>(@"models\armour");
            theatreBox = Game.Content.Load<Model>(@"models\theatreBox");
            statue = Game.Content.Load<Model>(@"models\statue");
            statueBroken = Game.Content.Load<Model>(@"models\statueBroken");
            axe = Game.Content.Load<Model>(@"models\oldAxe");
            loveSeat = Game.Content.Load<Model>(@"models\loveSeat");
            armchair = Game.Content.Load<Model>(@"models\armchair");
            cookBook = Game.Content.Load<Model>(@"models\cookbooks");
            spike = Game.Content.Load<Model>(@"models\spike");
            return true;
        }
        /// <summary>
        /// Only hands the game to GameComponent; loading needs Game.Content to be available when
        /// loadModels is called.
        /// </summary>
        public modelKit(Game game)
            : base(game)
        {
        }

        /// <summary>
        /// No loading happens here; callers must call loadModels themselves.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
        }

        /// <summary>
        /// No per-frame work; the component only holds the loaded assets.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
        }

    }
}
