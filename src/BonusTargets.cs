/*
 * Places up to five animated shield targets at fixed positions chosen by level number, scores
 * projectile hits on them, and draws them. The constructor fills the positions, load must run
 * before Update or draw because it creates the model and the five animation players, and Update
 * then tests the projectile against each unbested target on every frame. A hit marks the slot
 * bested, adds to the score and lets that slot's animation run for a fixed number of updates. The
 * three parallel arrays share one index per target.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using SkinnedModel;

namespace JoustingGame
{
    public class BonusTargets : Microsoft.Xna.Framework.GameComponent
    {
        private Model target;

        /// <summary>
        /// One player per slot, so each target's animation advances on its own even though all
        /// share the single model and clip.
        /// </summary>
        private AnimationPlayer[] animationPlayer = new AnimationPlayer[5];
        private SoundEffect targetHit;
        public Vector3[] pos = new Vector3[5];
        public bool[] bested = new bool[5];
        /// <summary>
        /// Updates left in which the slot's animation is advanced. Starting at 1 advances each
        /// animation once on the first Update, then it holds until a hit sets 39.
        /// </summary>
        int[] hitCounter = new int[5] { 1, 1, 1, 1, 1 };
        int level;
        public float farPlaneDist;
        /// <summary>
        /// Levels other than 1 to 6 set no positions, and levels 1, 3, 5 and 6 fill only slots 0 to
        /// 2. Slots left unset stay at Vector3.Zero and are still tested and drawn.
        /// </summary>
        public BonusTargets(Game game, int l)
            : base(game)
        {
            level = l;
            if (level == 1)
            {
                pos[0].X = 129;
                pos[0].Y = -230;
                pos[0].Z = 2219;

                pos[1].X = -157;
                pos[1].Y = -450;
                pos[1].Z = 3709;

                pos[2].X = 180;
                pos[2].Y = -280;
                pos[2].Z = 4875;
            }
            if (level == 2)
            {
                pos[0].X = -45;
                pos[0].Y = -456;
                pos[0].Z = 1850;

                pos[1].X = 174;
                pos[1].Y = -500;
                pos[1].Z = 3063;

                pos[2].X = -133;
                pos[2].Y = -490;
                pos[2].Z = 3782;

                pos[3].X = -39;
                pos[3].Y = -542;
                pos[3].Z = 6520;

                pos[4].X = -19;
                pos[4].Y = -371;
                pos[4].Z = 8015;
            }

            if (level == 3)
            {
                pos[0].X = -191;
                pos[0].Y = -334;
                pos[0].Z = 1491;

                pos[1].X = 140;
                pos[1].Y = -445;
                pos[1].Z = 5402;

                pos[2].X = -105;
                pos[2].Y = -490;
                pos[2].Z = 7327;
            }

            if (level == 4)
            {
                pos[0].X = -60;
                pos[0].Y = -212;
                pos[0].Z = 2204;

                pos[1].X = 200;
                pos[1].Y = -365;
                pos[1].Z = 3674;

                pos[2].X = 13;
                pos[2].Y = -285;
                pos[2].Z = 4781;

                pos[3].X = 98;
                pos[3].Y = -276;
                pos[3].Z = 6305;

                pos[4].X = 44;
                pos[4].Y = -259;
                pos[4].Z = 6785;

            }

            if (level == 5)
            {
                pos[0].X = -2;
                pos[0].Y = -526;
                pos[0].Z = 3691;

                pos[1].X = -90;
                pos[1].Y = -400;
                pos[1].Z = 4826;

                pos[2].X = -55;
                pos[2].Y = -453;
                pos[2].Z = 7200;
            }

            if (level == 6)
            {
                pos[0].X = 131;
                pos[0].Y = -417;
                pos[0].Z = 3424;

                pos[1].X = -192;
                pos[1].Y = -415;
                pos[1].Z = 4964;

                pos[2].X = 179;
                pos[2].Y = -405;
                pos[2].Z = 5421;
            }
        }

        /// <summary>
        /// Throws InvalidOperationException when the model carries no SkinningData tag; otherwise
        /// it returns true.
        /// </summary>
        public bool load()
        {
            target = Game.Content.Load<Model>(@"Models\Scenery\targetShield");

            // Look up our custom skinning information.
            SkinningData skinningData = target.Tag as SkinningData;

            if (skinningData == null)
                throw new InvalidOperationException
                    ("This model does not contain a SkinningData tag.");

            // All five players start the same "Default Take" clip, so the targets differ only in
            // when their animation is advanced.
            for (int i = 0; i < 5; ++i)
            {
                // Load the animations and store some local references to them for easy selection.
                AnimationClip clip = skinningData.AnimationClips["Default Take"];

                // Create an animation player, and start decoding an animation clip.
                animationPlayer[i] = new AnimationPlayer(skinningData);
                animationPlayer[i].StartClip(clip);
            }
            targetHit = Game.Content.Load <SoundEffect> (@"sounds\swordHit");
            return true;
        }

        public override void Initialize()
        {
            base.Initialize();
        }

        /// <summary>
        /// knightPos and health are not used here; only score is changed. projectileDirection is
        /// treated as the projectile's movement during the last frame.
        /// </summary>
        public void Update(GameTime gameTime, Vector3 knightPos, Vector3 projectilePos, Vector3 projectileDirection, ref int health, ref int score)
        {
            for (int i = 0; i < 5; ++i)
            {
                if (!bested[i])
                {
                    // True only when the target's Z lies between the projectile's previous Z
                    // (projectilePos - projectileDirection) and its current Z. That can hold only
                    // if projectileDirection.Z is positive, so a projectile moving toward smaller
                    // Z never scores here.
                    if (pos[i].Z < projectilePos.Z && pos[i].Z > projectilePos.Z - projectileDirection.Z)
                    {
                        // Fraction of the last step to go back to reach the target's Z plane. With
                        // projectilePos.Z 2225, direction Z 10 and target Z 2219, t is 0.6.
                        float t = (projectilePos.Z - pos[i].Z) / projectileDirection.Z;
                        Vector3 positionAtTargetZ = new Vector3();
                        positionAtTargetZ.X = projectilePos.X - t * projectileDirection.X;
                        positionAtTargetZ.Y = projectilePos.Y - t * projectileDirection.Y;
                        positionAtTargetZ.Z = pos[i].Z;
                        // Squared distance in the target's Z plane, so 100 means a radius of 10
                        // units. Tracing target (129,-230,2219) with projectile (130,-228,2225)
                        // and direction (1,0,10): X becomes 129.4 and Y stays -228, giving 0.16 +
                        // 4 = 4.16, which is a hit.
                        float length = (float)(Math.Pow((positionAtTargetZ.X - pos[i].X), 2) + Math.Pow((positionAtTargetZ.Y - pos[i].Y), 2));
                        if (length < 100)
                        {
                            score += 5;
                            bested[i] = true;
                            targetHit.Play();
                            // Lets the hit animation play for the next 39 updates, counting this
                            // frame's decrement below.
                            hitCounter[i] = 39;
                        }
                    }
                }
                if (hitCounter[i] > 0)
                {
                    animationPlayer[i].Update(gameTime.ElapsedGameTime, true, Matrix.Identity);
                    hitCounter[i]--;
                }
            }

            base.Update(gameTime);
        }

        /// <summary>
        /// Every slot is drawn, bested or not, and the projection is rebuilt for each target.
        /// </summary>
        public void draw(Vector3 cameraPos, Vector3 cameraLookAt, float aspectRatio)
        {
            for (int i = 0; i < 5; ++i)
            {
                Matrix[] bones = animationPlayer[i].GetSkinTransforms();
                // Model rotation, placement and camera view are multiplied into one matrix and
                // assigned to the effect's View, so World is left untouched here.
                Matrix world = Matrix.CreateRotationZ(MathHelper.PiOver2) * Matrix.CreateRotationY(-MathHelper.PiOver2) *
                    Matrix.CreateTranslation(pos[i]) * Matrix.CreateLookAt(cameraPos, cameraLookAt, Vector3.Up);
                Matrix projection = Matrix.CreatePerspectiveFieldOfView(MathHelper.PiOver4, aspectRatio, 1, farPlaneDist);

                foreach (ModelMesh mesh in target.Meshes)
                {
                    foreach (SkinnedEffect effect in mesh.Effects)
                    {
                        effect.SetBoneTransforms(bones);
                        effect.View = world;
                        effect.Projection = projection;
                    }
                    mesh.Draw();
                }
            }
        }
    }
}
