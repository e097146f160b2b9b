/*
 * Loads a shield model and a skinned trebuchet model, places them for a level, plays a short
 * launch animation and renders both with a shared camera. The call order is load first (it creates
 * the animation player and loads the models that set, Update and draw use), then set, then Update
 * and draw each frame. Update steps the animation while launch1 is true and, once it stops, checks
 * whether the projectile has reached the shield. A hit restarts the launch and plays a sound.
 */
using System;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Audio;
using SkinnedModel;

namespace JoustingGame
{
    public class Trebuchets : GameComponent
    {
        Model trebuchetModel;
        Model redShield;

        /// <summary>
        /// Positions and rotations of trebuchets on each array
        /// </summary>
        public Vector3 trebuchetPos1;
        public Vector3 shieldPos1;

        public float trebuchetRot1;

        /// <summary>
        /// Flags when a trebuchet is launching
        /// </summary>
        public bool launch1 = true;

        /// <summary>
        /// Set by the first shield hit and cleared only by set, so each call to set allows at most
        /// one hit-triggered relaunch.
        /// </summary>
        private bool hit = false;

        /// <summary>
        /// Time at launch
        /// </summary>
        private int launchCounter1;

        /// <summary>
        /// Animation handlers for launches
        /// </summary>
        private AnimationPlayer animationPlayer1;

        SoundEffect shieldHit;

        /// <summary>
        /// Far clip distance for both projections; it must be set above the near distance of 1.0
        /// before draw is called.
        /// </summary>
        public float farPlaneDist;

        public Trebuchets(Game game)
            : base(game)
        {
            
        }

        public override void Initialize()
        {
            

            base.Initialize();
        }

        /// <summary>
        /// Returns true or throws; the trebuchet model must carry a SkinningData tag with a
        /// "Default Take" clip.
        /// </summary>
        public bool load()
        {
            redShield = Game.Content.Load<Model>("Models\\Scenery\\redShield");
            trebuchetModel = Game.Content.Load<Model>("Models\\Scenery\\trebuchet");

            shieldHit = Game.Content.Load<SoundEffect>("sounds\\swordHit");

            SkinningData skinningData = trebuchetModel.Tag as SkinningData;

            if (skinningData == null)
                throw new InvalidOperationException
                    ("This model does not contain a SkinningData tag.");

            animationPlayer1 = new AnimationPlayer(skinningData);

            AnimationClip clip = skinningData.AnimationClips["Default Take"];

            animationPlayer1.StartClip(clip);

            // Starting at 32 means the first Update raises it to 33 and animates one frame, and
            // the next raises it to 34 and ends the launch.
            launchCounter1 = 32;
            this.launch1 = true;

            return true;
        }

        /// <summary>
        /// Only level 1, and level 3 with p equal to 1, move the pieces; any other values keep the
        /// previous positions but still reset the launch and hit state.
        /// </summary>
        public void set( int levelNum, int p)
        {
            if (levelNum == 1)
            {
                trebuchetPos1 = new Vector3(54, -201, 1141);
                trebuchetRot1 = 0.0f;

                shieldPos1 = new Vector3(trebuchetPos1.X + 50, trebuchetPos1.Y + 15, trebuchetPos1.Z - 10);

                
                

                
            }

            if (levelNum == 3)
            {

                if (p == 1)
                {
                    trebuchetPos1.X = -49;
                    trebuchetPos1.Y = -428;
                    trebuchetPos1.Z = 3622;
                    trebuchetRot1 = 0.1f;

                    shieldPos1.X = -39;
                    shieldPos1.Y = -410;
                    shieldPos1.Z = 3592;
                }
            }


            // Zero elapsed time refreshes the bone pose without advancing the clip.
            animationPlayer1.Update(TimeSpan.Zero, true, Matrix.Identity);
            launchCounter1 = 32;
            this.launch1 = true;
            hit = false;
        }

        public void Update(GameTime gameTime, Vector3 projectilePos)
        {
            // After a hit the counter is 0, so frames at 1 through 33 animate (33 frames) and the
            // frame reaching 34 clears launch1.
            if (launch1)
            {
                launchCounter1++;
                if (launchCounter1 < 34)
                {
                    animationPlayer1.Update(gameTime.ElapsedGameTime, true, Matrix.Identity);
                    
                }
                else
                {
                    launchCounter1 = 0;
                    this.launch1 = false;
                }
            }
            else
            {
                animationPlayer1.Update(TimeSpan.Zero, true, Matrix.Identity);
            }

            // The hit test runs only while no launch is playing.
            if (!hit && !launch1)
            {
                // The hit volume is a slab 20 units deep in Z (ends excluded) around the shield,
                // combined with a circle of radius 12 in X and Y, since 144 is 12 squared.
                if (projectilePos.Z > shieldPos1.Z - 10 && projectilePos.Z < shieldPos1.Z + 10)
                {
                    if (Math.Pow(projectilePos.X - shieldPos1.X, 2) + Math.Pow(projectilePos.Y - shieldPos1.Y, 2) < 144)
                    {
                        launch1 = true;
                        hit = true;
                        shieldHit.Play();
                       
                        
                    }
                }
            }

            base.Update(gameTime);
        }

        public void draw(Vector3 cameraPos, Vector3 cameraLookAt, float aspectRatio)
        {
 	        Matrix[] transforms;
            foreach (ModelMesh mesh in redShield.Meshes)
            {
                transforms = new Matrix[redShield.Bones.Count];
                redShield.CopyAbsoluteBoneTransformsTo(transforms);
                foreach (BasicEffect effect in mesh.Effects)
                {
                    // The shield mesh is drawn at half size at shieldPos1, with no rotation.
                    effect.World = transforms[mesh.ParentBone.Index] * Matrix.CreateScale(.5f) * Matrix.CreateTranslation(shieldPos1);
                    effect.View = Matrix.CreateLookAt(cameraPos, cameraLookAt, Vector3.Up);
                    effect.Projection = Matrix.CreatePerspectiveFieldOfView
                        (MathHelper.ToRadians(45.0f), aspectRatio, 1.0f, farPlaneDist);
                }
                mesh.Draw();
            }
            Matrix[] skinTransforms = animationPlayer1.GetSkinTransforms();
            // The trebuchet is rotated so the model faces along trebuchetRot1, then its world
            // transform is multiplied into the view matrix and assigned as the effect's View.
            Matrix world1 =
                        Matrix.CreateRotationY(trebuchetRot1 - MathHelper.PiOver2) *
                        Matrix.CreateRotationX(-MathHelper.PiOver2) *
                        Matrix.CreateTranslation(trebuchetPos1) *
                        Matrix.CreateLookAt(cameraPos, cameraLookAt, Vector3.Up);

            Matrix projection =
                    Matrix.CreatePerspectiveFieldOfView(
                    MathHelper.ToRadians(45.0f), aspectRatio,
                    1.0f, farPlaneDist);

            foreach (ModelMesh mesh in trebuchetModel.Meshes)
            {
                foreach (SkinnedEffect effect in mesh.Effects)
                {
                    effect.SetBoneTransforms(skinTransforms);
                    effect.View = world1;
                    effect.Projection = projection;


                }
                mesh.Draw();
            }
        }
    }

}
