/*
 * Animates and draws the knight and its mount. LoadContent must be called first with a modelKit
 * whose knight and horse models carry SkinningData. Update then advances both animations, counts
 * down a red hit tint started by hit, and, once unHorsed is set, pulls the rider back and tips it
 * over. DrawKnight places both models from the caller's position and bearing.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using SkinnedModel;

namespace JoustingGame
{
    public class Knight : Microsoft.Xna.Framework.GameComponent
    {
        private AnimationPlayer animationPlayerKnight;
        private AnimationPlayer animationPlayerHorse;
        public bool unHorsed = false;
        /// <summary>
        /// Derived from hitCounter in Update, and read by DrawKnight to pick the light colours.
        /// </summary>
        bool shadeRed = false;
        int hitCounter = 0;
        /// <summary>
        /// Tilt about X added to the rider in DrawKnight, growing 0.05 radians per Update once
        /// unHorsed is set.
        /// </summary>
        float roll;
        public Vector3 lag; //effects model displayed on screen not collisions.
        /// <summary>
        /// Holds the models handed to LoadContent, which DrawKnight draws.
        /// </summary>
        modelKit models;

        /// <summary>
        /// Far clip distance for DrawKnight's projection. It must be above the near plane of 1.
        /// </summary>
        public float farPlaneDist;

        public Knight(Game game)
            : base(game)
        {
        }

        public override void Initialize()
        {
            base.Initialize();
        }

        /// <summary>
        /// Puts the rider back in the saddle with no tilt and no lag. hitCounter is not touched, so
        /// a running tint continues.
        /// </summary>
        public void reset(){
            unHorsed = false;
            roll = 0;
            lag = new Vector3(0, 0, 0);
        }

        /// <summary>
        /// Stores the models and starts the "Default Take" clip on both players. It throws if
        /// either model lacks SkinningData, and otherwise returns true.
        /// </summary>
        public bool LoadContent(ref modelKit m)
        {
            models = m;
            
            //Load bone animation for knight
            SkinningData skinningDataKnight = models.knightModel.Tag as SkinningData;
            if (skinningDataKnight == null)
                throw new InvalidOperationException
                    ("This model does not contain a SkinningData tag.");

            //Load bone animation for horse
            SkinningData skinningDataHorse = models.horse.Tag as SkinningData;
            if (skinningDataHorse == null)
                throw new InvalidOperationException
                    ("This model does not contain a SkinningData tag.");
            
            animationPlayerKnight = new AnimationPlayer(skinningDataKnight);
            animationPlayerHorse = new AnimationPlayer(skinningDataHorse);

            AnimationClip clipKnight = skinningDataKnight.AnimationClips["Default Take"];
            AnimationClip clipHorse = skinningDataHorse.AnimationClips["Default Take"];

            animationPlayerKnight.StartClip(clipKnight);
            animationPlayerHorse.StartClip(clipHorse);

            return true;
        }
        public void hit()
        {
            // The tint lasts 60 Update calls. The counter is checked before it drops, so values 60
            // down to 1 each give one red call and the 61st call is normal.
            hitCounter = 60;
        }

        public override void Update(GameTime gameTime)
        {
            animationPlayerKnight.Update(gameTime.ElapsedGameTime, true, Matrix.Identity);
            animationPlayerHorse.Update(gameTime.ElapsedGameTime, true, Matrix.Identity);

            if (hitCounter > 0)
            {
                hitCounter--;
                shadeRed = true;
            }
            else
                shadeRed = false;

            // After unhorsing, lag.Z grows by 0.4 and roll by 0.05 per call. After 60 calls the
            // rider is 24 units back and tipped 3 radians.
            if (unHorsed)
            {
                lag.Z += 0.4f;
                roll += 0.05f;
            }

            base.Update(gameTime);
        }

        /// <summary>
        /// The world transform is folded into the View parameter, and the skinned effect is given
        /// bones, view and projection but no separate world matrix.
        /// </summary>
        public void DrawKnight(Vector3 knightPos, Vector3 cameraPos, Vector3 cameraLookAt, float aspectRatio, float knightBearing)
        {
            // Look up the bone transform matrices.
            Matrix[] transformsKnight = animationPlayerKnight.GetSkinTransforms();
            // The rider's matrix below stands it up a quarter turn plus roll, lifts it 6.5 and
            // moves it 3 in Z. It then turns it by knightBearing and places it at knightPos minus
            // lag.
            Matrix[] transformsHorse = animationPlayerHorse.GetSkinTransforms();
            // Compute the world matrix for the character
            Matrix view = Matrix.CreateRotationX(-(float)(Math.PI / 2) + roll) * Matrix.CreateTranslation(new Vector3(0, 6.5f, 3)) * Matrix.CreateRotationY(knightBearing) * Matrix.CreateRotationZ(-knightBearing) * Matrix.CreateTranslation(knightPos - lag) *
                                Matrix.CreateLookAt(cameraPos,
                                                cameraLookAt,
                                                Vector3.Up);

            Matrix projection = Matrix.CreatePerspectiveFieldOfView(
                                    MathHelper.ToRadians(45.0f), aspectRatio,
                                    1.0f, farPlaneDist);

            foreach (ModelMesh meshKnight in models.knightModel.Meshes)
            {
                foreach (SkinnedEffect effectKnight in meshKnight.Effects)
                {
                    // Both branches write the colours because effect settings stay on the model
                    // between draws; without the else branch the red would remain after the tint
                    // ends. The red branch drives the red channel to 10 for a strong tint.
                    if (shadeRed)
                    {
                        effectKnight.DirectionalLight0.DiffuseColor = new Vector3(10.0f, 0.1f, 0.1f);
                        effectKnight.DirectionalLight1.DiffuseColor = new Vector3(0.8f, 0, 0f);
                    }
                    else
                    {
                        effectKnight.DirectionalLight0.DiffuseColor = new Vector3(0.9f, 0.8f, 0.9f);
                        effectKnight.DirectionalLight1.DiffuseColor = new Vector3(0.7f, 0.7f, 0.7f);
                    }
                    effectKnight.SetBoneTransforms(transformsKnight);
                    effectKnight.View = view;
                    effectKnight.Projection = projection;
                }
                meshKnight.Draw();
            }

            // The horse uses the same bearing but no roll or lag, so it stays put while the rider
            // falls off. It sits 4 below knightPos instead of 6.5 above.
            view = Matrix.CreateTranslation(new Vector3(0, -4, 3)) * Matrix.CreateRotationY(knightBearing) * Matrix.CreateRotationZ(-knightBearing) * Matrix.CreateTranslation(knightPos) *
                                Matrix.CreateLookAt(cameraPos,
                                                cameraLookAt,
                                                Vector3.Up);
            
            foreach (ModelMesh meshHorse in models.horse.Meshes)
            {
                foreach (SkinnedEffect effectHorse in meshHorse.Effects)
                {
                    effectHorse.SetBoneTransforms(transformsHorse);
                    effectHorse.View = view;
                    effectHorse.Projection = projection;
                }
                meshHorse.Draw();
            }
        }
    }
}
