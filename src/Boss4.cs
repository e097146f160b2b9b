/*
 * Runs a boss fight as a state machine driven by the public state field. reset must run first, and
 * Update must run once before draw because state 0 creates the spike positions. A fade-in comes
 * first, then attack phases 2, 4, 6 and 8 that switch between a fireball and a row of rising earth
 * spikes, with states 3, 5 and 7 between them, then a victory wave and a fade-out. Update reads
 * knight and projectile positions, lowers health, bossHealth and score through ref parameters, and
 * leaves the wizard, ball and spike positions, alpha and scale for draw to render.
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
    class Boss4 : Microsoft.Xna.Framework.GameComponent
    {
        private Model projectile;
        private Vector3 ballPos;
        /// <summary>
        /// Set once per fireball, at attack counter 99, as a unit vector toward the knight times 5.
        /// It is added to ballPos on each later update.
        /// </summary>
        private Vector3 ballDirection;
        private float ballScale;
        /// <summary>
        /// True after the wizard is struck during the current fireball. It stops the charge, the
        /// ball and the animation until the next switch to the spike attack clears it.
        /// </summary>
        private bool hit;
        private float moveLeftRight;
        private float moveUpDown;
        private int moveLeftRightCounter;
        private int moveUpDownCounter;

        /// <summary>
        /// 0 initialises, 1 fades in, even states 2 to 8 attack, 3, 5 and 7 speed up the drift, 9
        /// plays the victory, 10 fades out, and 11 is idle.
        /// </summary>
        public int state;
        public int attackMode;
        public int attackCounter;
        /// <summary>
        /// Vertical offset added to every spike when drawn. Raising it lifts all five spikes
        /// together.
        /// </summary>
        private Vector3 spikeOffset;
        public Vector3 activeBossPos;
        private Vector3 drawOffset;
        public Vector3 wizzardPos;
        public Vector3 wizzardBasePos;
        public Vector3[] spikePoses;
        private Model wizzard;
        private Model earthSpike;
        private AnimationPlayer animationPlayer;
        private AnimationClip clipFireball;
        private AnimationClip clipSummon;
        private AnimationClip clipWave;
        private SoundEffect shieldHit;
        private SoundEffect victory;
        /// <summary>
        /// Set to true whenever the knight takes damage. This class clears it only in reset.
        /// </summary>
        public bool playHit = false;
        private float roll = 0f;
        public float alpha;
        public float scale;
        public float farPlaneDist;



        public Boss4(Game game) : base(game)
        {

        }

        public void load()
        {
            earthSpike = Game.Content.Load<Model>(@"Models\Scenery\earthSpike");
            projectile = Game.Content.Load<Model>(@"Models\Bosses\boss4Ball");
            shieldHit = Game.Content.Load<SoundEffect>(@"sounds\swordHit");
            victory = Game.Content.Load<SoundEffect>(@"sounds\redGoal");
            // Load the wizard model.
            wizzard = Game.Content.Load<Model>(@"Models\Bosses\boss4WizzardTopHalf");

            // Look up our custom skinning information.
            SkinningData skinningData = wizzard.Tag as SkinningData;

            if (skinningData == null)
                throw new InvalidOperationException
                    ("This model does not contain a SkinningData tag.");

            // Load the animations and store some local references to them for easy selection.
            clipFireball = skinningData.AnimationClips["fireball"];
            clipSummon = skinningData.AnimationClips["summon"];
            clipWave = skinningData.AnimationClips["wave"];

            // Create an animation player, and start decoding an animation clip.
            animationPlayer = new AnimationPlayer(skinningData);
            animationPlayer.StartClip(clipFireball);
        }

        /// <summary>
        /// attackMode 0 means the first attack phase opens with the fireball. The counters start at
        /// half their later reload values (250 of 500, 150 of 300), so the first drift reversal
        /// comes halfway through a swing and the wizard sways around its start point.
        /// </summary>
        public void reset()
        {
            state = 0;
            attackMode = 0;
            attackCounter = 0;
            alpha = 0;
            scale = 0;
            ballScale = 0;
            hit = false;
            playHit = false;
            moveLeftRight = 0.2f;
            moveUpDown = 0.15f;
            moveLeftRightCounter = 250;
            moveUpDownCounter = 150;
            drawOffset = new Vector3();
        }

        public void Update(GameTime gameTime, Vector3 knightPos, Vector3 projectilePos, Vector3 projectileDirection,
             ref int health, ref int score, ref int bossHealth)
        {
            // Five spikes in a row at X -200 to 200, 100 apart, at Z 100, sunk 180 units below
            // their base. One animation update poses the first clip before drawing starts.
            if (state == 0)
            {
                scale = 0;
                spikeOffset = new Vector3(0, -180, 0);
                spikePoses = new Vector3[5];
                wizzardPos = new Vector3();
                wizzardBasePos = new Vector3();

                spikePoses[0].Z = 100;
                spikePoses[1].Z = 100;
                spikePoses[2].Z = 100;
                spikePoses[3].Z = 100;
                spikePoses[4].Z = 100;
                spikePoses[0].X = -200;
                spikePoses[1].X = -100;
                spikePoses[2].X = 0;
                spikePoses[3].X = 100;
                spikePoses[4].X = 200;
                animationPlayer.Update(gameTime.ElapsedGameTime, true, Matrix.Identity);
                state++;
            }
            // Keeps the wizard locked 30 above activeBossPos while fading in. Each step adds 0.002
            // to alpha and 0.032 to scale, so about 250 updates bring alpha past 0.5, which is
            // where scale reaches 8. Because attackCounter climbs at the same rate, the phase
            // moves to state 2 at about the moment the fade ends.
            if (state == 1)
            {
                wizzardPos.X = activeBossPos.X;
                wizzardPos.Y = activeBossPos.Y + 30;
                wizzardPos.Z = activeBossPos.Z;
                wizzardBasePos.X = activeBossPos.X;
                wizzardBasePos.Y = activeBossPos.Y + 30;
                wizzardBasePos.Z = activeBossPos.Z;
                attackCounter++;
                alpha += 0.002f;
                scale += 0.032f;
                if (alpha > 0.5f)
                {
                    alpha = 0.5f;
                    scale = 8f;
                    if (attackCounter > 250)
                    {
                        attackCounter = 0;
                        state++;
                    }
                }
            }
            // attackCounter runs from 0 to 251 and then wraps. On each wrap the attack switches
            // between fireball (0) and spikes (1).
            if (state == 2 || state == 4 || state == 6 || state == 8)
            {
                attackCounter++;

                // The clip advances only during the first 143 updates of a cycle and freezes once
                // the wizard is hit.
                if (attackCounter < 144 && !hit)
                    animationPlayer.Update(gameTime.ElapsedGameTime, true, Matrix.Identity);
                
                if (attackCounter > 250)
                {
                    attackCounter = 0;
                    attackMode++;
                    if (attackMode > 1) attackMode = 0;
                    if (attackMode == 1)
                    {
                        animationPlayer.StartClip(clipSummon);
                        hit = false;
                    }
                    if (attackMode == 0)
                    {
                        animationPlayer.StartClip(clipFireball);
                        ballScale = 0;
                    }
                }

                if (attackMode == 1)
                {
                    // At count 75 the spikes jump to 50 units past the boss in Z and drop back to
                    // -180. They then rise 5 per update over counts 75 to 110, which is 36 steps,
                    // and end at offset 0.
                    if (attackCounter == 75)
                    {
                        for (int i = 0; i < 5; ++i)
                        {
                            spikePoses[i].Z = activeBossPos.Z + 50;
                            spikeOffset.Y = -180;
                        }
                    }
                    if (attackCounter < 111)
                    {
                        spikeOffset.Y += 5;
                    }
                    
                }

                // Runs on every attack update, whatever the mode or spike height, and uses spike
                // 0's Z for all five spikes. A knight inside the 1-unit Z window and within one of
                // the five X bands around -200, -100, 0, 100 and 200 loses 10 health on each
                // update it stays there.
                if (knightPos.Z < spikePoses[0].Z - 6.5f && knightPos.Z > spikePoses[0].Z - 7.5f)
                {
                    if ((knightPos.X < 228 && knightPos.X > 170) ||
                        (knightPos.X < 129 && knightPos.X > 68) ||
                        (knightPos.X < 29 && knightPos.X > -29) ||
                        (knightPos.X < -69 && knightPos.X > -130) ||
                        (knightPos.X < -171 && knightPos.X > -229))
                    {
                        health -= 10;
                        playHit = true;
                    }
                }

                if (attackMode == 0)
                {
                    if (hit == false)
                    {
                        if (attackCounter < 100)
                        {
                            ballPos = wizzardPos;
                            // Charge growth from 0 gives 0.002, then 0.0042, then about 0.0066.
                            // Growth is geometric at 1.1 per update and is capped at 10.
                            ballScale *= 1.1f;
                            ballScale += 0.002f;
                            if (ballScale > 10)
                                ballScale = 10;

                            if (attackCounter == 99)
                            {
                                ballDirection = knightPos - wizzardPos;
                                ballDirection.Normalize();
                                ballDirection *= 5;
                            }


                            // Same swept test as the bonus targets: the projectile's last step
                            // must cross the wizard's Z plane moving toward larger Z. It only
                            // applies while the ball is charging, counts 0 to 99.
                            if (wizzardPos.Z < projectilePos.Z && wizzardPos.Z > projectilePos.Z - projectileDirection.Z)
                            {
                                float t = (projectilePos.Z - wizzardPos.Z) / projectileDirection.Z;
                                Vector3 positionAtTargetZ = new Vector3();
                                positionAtTargetZ.X = projectilePos.X - t * projectileDirection.X;
                                positionAtTargetZ.Y = projectilePos.Y - t * projectileDirection.Y;
                                positionAtTargetZ.Z = wizzardPos.Z;
                                float length = (float)(Math.Pow((positionAtTargetZ.X - wizzardPos.X), 2) + Math.Pow((positionAtTargetZ.Y - wizzardPos.Y), 2));
                                // The squared distance must be under 80, a radius of about 8.9
                                // units.
                                if (length < 80)
                                {
                                    score += 1;
                                    animationPlayer.StartClip(clipSummon);
                                    animationPlayer.Update(gameTime.ElapsedGameTime, true, Matrix.Identity);
                                    hit = true;
                                    ballPos = Vector3.Zero;
                                    bossHealth -= 20;
                                    // Each hit removes 20, and each phase ends below its own
                                    // threshold. For example, bossHealth 80 in state 2 drops to
                                    // 60, which is under 61, so the state moves to 3.
                                    if ((state == 2 && bossHealth < 61) || (state == 4 && bossHealth < 41) || (state == 6 && bossHealth < 21) || (state == 8 && bossHealth < 1))
                                    {
                                        state++;
                                    }
                                    shieldHit.Play();
                                }
                            }
                        }
                        else
                        {
                            // After count 99 the ball flies along ballDirection, 5 units per
                            // update.
                            ballPos += ballDirection;

                            // Holds only when the ball's step went toward smaller Z and passed the
                            // knight's Z. t is then positive and steps the ball back to that
                            // plane. The Y test is lowered by 5.5.
                            if (knightPos.Z > ballPos.Z && knightPos.Z < ballPos.Z - ballDirection.Z)
                            {
                                float t = (ballPos.Z - knightPos.Z) / ballDirection.Z;
                                Vector3 positionAtTargetZ = new Vector3();
                                positionAtTargetZ.X = ballPos.X - t * ballDirection.X;
                                positionAtTargetZ.Y = ballPos.Y -5.5f - t * ballDirection.Y;
                                positionAtTargetZ.Z = knightPos.Z;
                                float length = (float)(Math.Pow((positionAtTargetZ.X - knightPos.X), 2) + Math.Pow((positionAtTargetZ.Y - knightPos.Y), 2));
                                // The squared distance must be under 250, a radius of about 15.8
                                // units. The ball is not removed on a hit, so each update that
                                // passes this test costs 5 health.
                                if (length < 250)
                                {
                                    health -= 5;
                                    playHit = true;
                                }
                            }
                        }
                    }
                }

                // After the first reversal, the horizontal drift flips direction every 500
                // updates.
                moveLeftRightCounter--;
                if (moveLeftRightCounter < 0)
                {
                    moveLeftRight = -moveLeftRight;
                    moveLeftRightCounter = 500;
                }

                moveUpDownCounter--;
                if (moveUpDownCounter < 0)
                {
                    moveUpDown = -moveUpDown;
                    moveUpDownCounter = 300;
                }

                wizzardPos.X += moveLeftRight;
                // Works out to wizzardBasePos.Y + 30 + moveUpDown, so Y does not accumulate. It
                // only toggles between two heights moveUpDown apart on either side, 60 above
                // activeBossPos.Y.
                wizzardPos.Y += (wizzardBasePos.Y - wizzardPos.Y) + 30 + moveUpDown;
                wizzardPos.Z = activeBossPos.Z;
                wizzardBasePos.X = wizzardPos.X;
                wizzardBasePos.Z = activeBossPos.Z;
            
            }

            // This method never moves state out of 3, 5 or 7. While state stays there, both drift
            // steps grow by these factors on every update.
            if (state == 3 || state == 5 || state == 7)
            {
                moveLeftRight *= 1.6f;
                moveUpDown *= 1.1f;
            }

            // Restarts the wave clip and plays the sound on every update for as long as state
            // stays 9. Nothing here advances it.
            if (state == 9)
            {
                animationPlayer.StartClip(clipWave);
                victory.Play();
            }

            // Drifts the wizard away in Z and enlarges it while alpha falls 0.005 per step. From
            // 0.5 that takes about 100 updates, and then state 11 stops all updating.
            if (state == 10)
            {
                animationPlayer.Update(gameTime.ElapsedGameTime, true, Matrix.Identity);
                drawOffset.Z +=0.9f;
                scale += 0.1f;
                alpha -= 0.005f;
                if (alpha < 0)
                {
                    alpha = 0;
                    state++;
                }
            }
        }

        public void draw(Vector3 cameraPos, Vector3 cameraLookAt, float aspectRatio)
        {
            // All five spikes are drawn every frame at a quarter scale, raised by the shared
            // spikeOffset.
            Matrix[] transforms = new Matrix[earthSpike.Bones.Count];
            earthSpike.CopyAbsoluteBoneTransformsTo(transforms);

            for (int i = 0; i < 5; i++)
            {
                foreach (ModelMesh mesh in earthSpike.Meshes)
                {
                    foreach (BasicEffect effect in mesh.Effects)
                    {
                        effect.World = transforms[mesh.ParentBone.Index] * Matrix.CreateScale(0.25f) *  Matrix.CreateTranslation(spikePoses[i] + spikeOffset);
                        effect.View = Matrix.CreateLookAt(cameraPos, cameraLookAt, Vector3.Up);
                        effect.Projection = Matrix.CreatePerspectiveFieldOfView(MathHelper.ToRadians(45.0f), aspectRatio,1f, farPlaneDist);
                    }
                    mesh.Draw();
                }
            }

            // While attackMode is 0 the ball is drawn, even after a hit, when it sits at
            // Vector3.Zero.
            if (attackMode == 0)
            {
                Matrix[] transforms2 = new Matrix[projectile.Bones.Count];
                projectile.CopyAbsoluteBoneTransformsTo(transforms2);

                foreach (ModelMesh mesh in projectile.Meshes)
                {
                    foreach (BasicEffect effect in mesh.Effects)
                    {
                        effect.World = transforms2[mesh.ParentBone.Index] * Matrix.CreateScale(ballScale) * Matrix.CreateTranslation(ballPos);
                        effect.View = Matrix.CreateLookAt(cameraPos, cameraLookAt, Vector3.Up);
                        effect.Projection = Matrix.CreatePerspectiveFieldOfView(MathHelper.ToRadians(45.0f), aspectRatio, 1f, farPlaneDist);
                    }
                    mesh.Draw();
                }
            }

            Matrix[] bones = animationPlayer.GetSkinTransforms();
            // As with the bonus targets, scale, rotation, placement at wizzardPos plus the
            // fade-out drift, and the camera view are combined into the effect's View. roll stays
            // 0 in this class.
            Matrix world = Matrix.CreateScale(scale) * Matrix.CreateRotationX(-MathHelper.PiOver2 + roll) *
                Matrix.CreateRotationY(MathHelper.Pi) *
                Matrix.CreateTranslation(wizzardPos + drawOffset) * Matrix.CreateLookAt(cameraPos, cameraLookAt, Vector3.Up);
            Matrix projection = Matrix.CreatePerspectiveFieldOfView(MathHelper.PiOver4, aspectRatio, 1f, farPlaneDist);

            foreach (ModelMesh mesh in wizzard.Meshes)
            {
                foreach (SkinnedEffect effect in mesh.Effects)
                {
                    effect.Alpha = alpha;
                    effect.SetBoneTransforms(bones);
                    effect.View = world;
                    effect.Projection = projection;
                }
                mesh.Draw(); // draw wizard
            }
        }
    }
}
