using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using SkinnedModel;

namespace JoustingGame
{
    /// <summary>
    /// Holds the models shared across levels so each asset is loaded once, and levels receive it by
    /// reference after loadModels finishes. ContentManager caches by asset name, so loading the
    /// same path again returns the same Model instance.
    /// </summary>
    public class modelKit
    {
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
        public Model ball;
        public Model man;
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
        Game game;

        public modelKit(Game g)
        {
            game = g;
        }

        /// <summary>
        /// Throws if any asset is missing, leaving the later fields null. Otherwise it always
        /// returns true, which the caller keeps as a loaded flag. It runs on the screen manager's
        /// loader thread.
        /// </summary>
        public bool loadModels()
        {
            knight = game.Content.Load<Model>(@"models\characters\knightFullLowRes01");
            hat = game.Content.Load<Model>(@"models\bits\FullkHat01");
            sword = game.Content.Load<Model>(@"models\bits\sword01");
            lance = game.Content.Load<Model>(@"models\bits\ProjectileLance");
            shield = game.Content.Load<Model>(@"models\bits\crestShield");

            discEnemy = game.Content.Load<Model>(@"models\characters\Bumping Enemies\bumpingDiscEnemy");

            footman = game.Content.Load<Model>(@"models\characters\FootmanFullModel");
            
            throne = game.Content.Load<Model>(@"models\throne");
            wood = game.Content.Load<Model>(@"models\wood");
            wood2 = game.Content.Load<Model>(@"models\wood2");
            hang = game.Content.Load<Model>(@"models\hang");
            hang2 = game.Content.Load<Model>(@"models\hang2");
            ball = game.Content.Load<Model>(@"models\ballFactoryFullModel");
            cannon = game.Content.Load<Model>(@"models\cannon");
            poorCannon = game.Content.Load<Model>(@"models\poorCannon");
            man = game.Content.Load<Model>(@"models\footman");
            ogre = game.Content.Load<Model>(@"models\ogre");
            wall = game.Content.Load<Model>(@"models\wall");
            // Overwrites the root bone of the cached wall model, so absolute bone transforms place
            // the wall without its exported root transform. Because the instance is shared, this
            // change affects every user of this asset.
            wall.Root.Transform = Matrix.Identity;

            chair = game.Content.Load<Model>(@"models\chair");
            chair2 = game.Content.Load<Model>(@"models\chair2");
            chair22 = game.Content.Load<Model>(@"models\chair22");
            chest = game.Content.Load<Model>(@"models\chest");
            greyThrone = game.Content.Load<Model>(@"models\greyThrone");
            stool = game.Content.Load<Model>(@"models\stool");
            blanket = game.Content.Load<Model>(@"models\blanket");
            blanket2 = game.Content.Load<Model>(@"models\blanket2");
            plate = game.Content.Load<Model>(@"models\plate");
            omlette = game.Content.Load<Model>(@"models\omlette");
            gothic = game.Content.Load<Model>(@"models\gothic");
            armour = game.Content.Load<Model>(@"models\armour");
            theatreBox = game.Content.Load<Model>(@"models\theatreBox");
            statue = game.Content.Load<Model>(@"models\statue");
            statueBroken = game.Content.Load<Model>(@"models\statueBroken");
            axe = game.Content.Load<Model>(@"models\oldAxe");
            loveSeat = game.Content.Load<Model>(@"models\loveSeat");
            armchair = game.Content.Load<Model>(@"models\armchair");
            cookBook = game.Content.Load<Model>(@"models\cookbooks");
            spike = game.Content.Load<Model>(@"models\spike");
            return true;
        }
    }
}
