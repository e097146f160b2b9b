/*
 * Runs a boss fight against a floating skinned figure that takes turns charging and throwing a
 * ball at the knight and raising a row of five spikes, and it is hurt when the player's projectile
 * crosses its depth close to it. load must run first to fetch the models, the sound and the
 * animation clips, and reset then clears the fight state. Update is called once per tick and
 * drives everything through the integer state: 0 sets up, 1 fades in, 2/4/6/8 fight, 3/5/7 follow
 * each health threshold, and 9 and 10 wave and fade out. Health, score and boss health are passed
 * by ref and changed in place, and playHit is raised for the caller. draw renders the spikes, the
 * ball and the figure from the fields Update leaves behind.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;

using SkinnedModel;

namespace JoustingGame {
    class Boss7a : GameComponent {
        /// <summary>
        /// Phase counter read and advanced by Update. Values above 10 are reached only after the
        /// fade-out, and this class does nothing for them.
        /// </summary>
        public int state = 0;
        /// <summary>
        /// 0 means the ball attack and 1 means the spike attack. It flips each time attackCounter
        /// passes 250 in a fighting state.
        /// </summary>
        public int attackMode = 0;
        public int attackCounter = 0;
        public Vector3 activeBossPos;
        public Vector3 wizzardPos, wizzardBasePos;
        /// <summary>
        /// Five spike positions that all share one Z. They are created in state 0, so draw needs
        /// Update to have run that state first.
        /// </summary>
        public Vector3[] spikePoses;
        Vector3 ballPos, ballDirection, spikeOffset, drawOffset;
        Model projectile, wizzard, earthSpike;
        float ballScale, roll = 0, moveLeftRight, moveUpDown;
        bool hit;
        int moveLeftRightCounter, moveUpDownCounter;
        SoundEffect shieldHit;

        AnimationPlayer animationPlayer;
        AnimationClip clipFireball, clipSummon, clipWave;

        /// <summary>
        /// Fades from 0 to 0.5 in state 1 and back to 0 in state 10. It is applied to every skinned
        /// effect of the figure.
        /// </summary>
        public float alpha;
        public float scale;
        public float farPlaneDist;

        public bool playHit = false;

        public Boss7a(Game game)
            : base(game) {
        }

        /// <summary>
        /// Throws InvalidOperationException if the figure model carries no SkinningData tag. Update
        /// and draw use the fields set here, so this must run before them.
        /// </summary>
        public void load() {
            earthSpike = this.Game.Content.Load<Model>("Models\\Scenery\\earthSpike");
            projectile = this.Game.Content.Load<Model>("Models\\Bosses\\boss4Ball");
            shieldHit = this.Game.Content.Load<SoundEffect>("sounds\\swordHit");

            wizzard = this.Game.Content.Load<Model>("Models\\Bosses\\boss4WizzardTopHalf");
            SkinningData skinningData = wizzard.Tag as SkinningData;
            if (skinningData == null)
                throw new InvalidOperationException("This model does not contain a SkinningData tag.");
            clipFireball = skinningData.AnimationClips["fireball"];
            clipSummon = skinningData.AnimationClips["summon"];
            clipWave = skinningData.AnimationClips["wave"];
            animationPlayer = new AnimationPlayer(skinningData);
            animationPlayer.StartClip(clipFireball);

        }

        /// <summary>
        /// Starts the movement counters at 250 and 150, half of the later reload values of 500 and
        /// 300, so the first swing leaves the figure centred on its oscillation range.
        /// </summary>
        public void reset() {
            state = 0;
            attackMode = 0;
            attackCounter = 0;
            alpha = 0;
            scale = 0;
            ballScale = 0;
            hit = false;
            playHit = false;
            moveLeftRight = 0.12f;
            moveUpDown = 0.1f;
            moveLeftRightCounter = 250;
            moveUpDownCounter = 150;
            drawOffset = Vector3.Zero;
        }

        /// <summary>
        /// Each branch below tests state after earlier branches may have changed it. So one call
        /// can go from 0 to 1, or from a fighting state into the next one, and run both blocks.
        /// </summary>
        public void Update(GameTime gameTime, Vector3 knightPos, Vector3 projectilePos, Vector3 projectileDirection, ref int health, ref int score, ref int bossHealth) {
            if (state == 0) {
                scale = 0;
                // The spikes start 180 units below their rest height, which hides them until a
                // spike attack raises them.
                spikeOffset = new Vector3(0, -180, 0);
                spikePoses = new Vector3[5];
                wizzardPos = Vector3.Zero;
                wizzardBasePos = Vector3.Zero;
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
            if (state == 1) {
                wizzardPos.X = activeBossPos.X;
                wizzardPos.Y = activeBossPos.Y + 30;
                wizzardPos.Z = activeBossPos.Z;
                wizzardBasePos.X = activeBossPos.X;
                wizzardBasePos.Y = activeBossPos.Y + 30;
                wizzardBasePos.Z = activeBossPos.Z;
                attackCounter++;
                // At 0.002 per tick, alpha passes 0.5 after about 251 ticks, and scale reaches 8
                // at the same time. attackCounter has passed 250 by then, so the move to state 2
                // happens in the same tick.
                alpha += 0.002f;
                scale += 0.032f;
                if (alpha > 0.5f) {
                    alpha = 0.5f;
                    scale = 8f;
                    if (attackCounter > 250) {
                        attackCounter = 0;
                        state++;
                    }
                }
            }
            // Every fighting state runs the same logic. Only the health threshold checked on a hit
            // tells them apart.
            if (state == 2 || state == 4 || state == 6 || state == 8) {
                attackCounter++;
                // The clip advances only for the first 143 ticks of each 251-tick cycle and stops
                // after a hit, so the pose holds for the rest of the cycle.
                if (attackCounter < 144 && !hit)
                    animationPlayer.Update(gameTime.ElapsedGameTime, true, Matrix.Identity);
                if (attackCounter > 250) {
                    attackCounter = 0;
                    attackMode++;
                    if (attackMode > 1)
                        attackMode = 0;
                    if(attackMode == 1) {
                        animationPlayer.StartClip(clipSummon);
                        hit = false;
                    }
                    if (attackMode == 0) {
                        animationPlayer.StartClip(clipFireball);
                        ballScale = 0;
                    }
                }
                if (attackMode == 1) {
                    // At tick 75 the spikes move 50 units in front of the boss and start again
                    // from -180. Ticks 75 to 110 each add 5, which is 36 steps, so they end at an
                    // offset of exactly 0.
                    if (attackCounter == 75) {
                        for (int i = 0; i < 5; i++) {
                            spikePoses[i].Z = activeBossPos.Z + 50;
                            spikeOffset.Y = -180;
                        }
                    }
                    if (attackCounter < 111) {
                        spikeOffset.Y += 5;
                    }
                }
                // This check runs in both attack modes. It deals 10 damage on every tick that the
                // knight is inside a narrow Z slab 6.5 to 7.5 units in front of the spikes and
                // within about 29 units in X of one of the five spike columns.
                if (knightPos.Z < spikePoses[0].Z - 6.5f && knightPos.Z > spikePoses[0].Z - 7.5f)
                    if ((knightPos.X < 228 && knightPos.X > 170) || (knightPos.X < 129 && knightPos.X > 68) || (knightPos.X < 29 && knightPos.X > -29) || (knightPos.X < -69 && knightPos.X > -130) || (knightPos.X < -171 && knightPos.X > -229)) {
                        health -= 10;
                        playHit = true;
                    }
                if(attackMode == 0) {
                    if (!hit) {
                        // The ball can only be shot down while it charges in the first 99 ticks.
                        // After that it flies and can only hurt the knight.
                        if (attackCounter < 100) {
                            ballPos = wizzardPos;
                            // Starting from 0, the scale grows by about 10% plus 0.002 each tick
                            // until it is capped at 10, which it reaches well before tick 99.
                            ballScale *= 1.1f;
                            ballScale += 0.002f;
                            if (ballScale > 10)
                                ballScale = 10;
                            // The aim is fixed once, toward where the knight is at tick 99, and
                            // set to a speed of 5 units per tick.
                            if (attackCounter == 99) {
                                ballDirection = knightPos - wizzardPos;
                                ballDirection.Normalize();
                                ballDirection *= 5;
                            }
                            // True when the player's projectile crossed the figure's Z plane
                            // during its last step. The step is then traced back by time =
                            // (projectileZ - figureZ) / dirZ to find where it pierced that plane.
                            if (wizzardPos.Z < projectilePos.Z && wizzardPos.Z > projectilePos.Z - projectileDirection.Z) {
                                float time = (projectilePos.Z - wizzardPos.Z) / projectileDirection.Z;
                                Vector3 pointAtDepth = new Vector3();
                                pointAtDepth.X = projectilePos.X - time * projectileDirection.X;
                                pointAtDepth.Y = projectilePos.Y - time * projectileDirection.Y;
                                pointAtDepth.Z = wizzardPos.Z;
                                // This is a squared distance, so 80 means a radius of about 8.9
                                // units in X and Y.
                                float distance = (float)(Math.Pow(pointAtDepth.X - wizzardPos.X, 2) + Math.Pow(pointAtDepth.Y - wizzardPos.Y, 2));
                                if (distance < 80) {
                                    score += 1;
                                    animationPlayer.StartClip(clipSummon);
                                    animationPlayer.Update(gameTime.ElapsedGameTime, true, Matrix.Identity);
                                    hit = true;
                                    ballPos = Vector3.Zero;
                                    bossHealth -= 20;
                                    // Each hit removes 20, so starting from 100, the first hit
                                    // leaves 80, which is below 81, and state 2 moves to 3. Each
                                    // later fighting state needs one more hit.
                                    if (state == 2 && bossHealth < 81 || state == 4 && bossHealth < 61 || state == 6 && bossHealth < 41 || state == 8 && bossHealth < 21) {
                                        state++;
                                    }
                                    shieldHit.Play();
                                }
                            }
                        }
                        else {
                            ballPos += ballDirection;
                            // The ball moves toward negative Z. This catches the tick in which it
                            // passed the knight's depth and traces back to that plane, with a 5.5
                            // drop in Y. Squared distance 250 is about a 15.8-unit radius.
                            if (knightPos.Z > ballPos.Z && knightPos.Z < ballPos.Z - ballDirection.Z) {
                                float time = (ballPos.Z - knightPos.Z) / ballDirection.Z;
                                Vector3 pointAtDepth = new Vector3();
                                pointAtDepth.X = ballPos.X - time * ballDirection.X;
                                pointAtDepth.Y = ballPos.Y - 5.5f - time * ballDirection.Y;
                                pointAtDepth.Z = knightPos.Z;
                                float distance = (float)(Math.Pow(pointAtDepth.X - knightPos.X, 2) + Math.Pow(pointAtDepth.Y - knightPos.Y, 2));
                                if (distance < 250) {
                                    health -= 5;
                                    playHit = true;
                                }
                            }

                        }
                    }
                }
                // A counter below zero flips the direction, so each swing after the first lasts
                // 501 ticks. At 0.12 per tick that is about 60 units of sideways travel.
                moveLeftRightCounter--;
                if (moveLeftRightCounter < 0) {
                    moveLeftRight = -moveLeftRight;
                    moveLeftRightCounter = 500;
                }
                moveUpDownCounter--;
                if (moveUpDownCounter < 0) {
                    moveUpDown = -moveUpDown;
                    moveUpDownCounter = 300;
                }
                wizzardPos.X += moveLeftRight;
                // This sets Y absolutely rather than adding to it. The wizard sits at
                // wizzardBasePos.Y + 30 ± moveUpDown, which puts it 60 above activeBossPos when
                // coming from state 1.
                wizzardPos.Y += wizzardBasePos.Y - wizzardPos.Y + 30 + moveUpDown;
                wizzardPos.Z = activeBossPos.Z;
                wizzardBasePos.X = wizzardPos.X;
                wizzardBasePos.Z = activeBossPos.Z;
            }
            // The speeds are multiplied on every tick spent in these states, not once, and this
            // method never moves out of them.
            if (state == 3 || state == 5 || state == 7) { 
                moveLeftRight *= 1.6f;
                moveUpDown *= 1.1f;
            }
            // The wave clip is restarted on every tick spent here, and this method does not leave
            // state 9.
            if (state == 9) {
                animationPlayer.StartClip(clipWave);
            }
            // At 0.005 per tick, alpha falls from 0.5 to 0 in about 100 ticks while the figure
            // drifts 0.9 per tick in +Z and grows. Then the state moves to 11.
            if (state == 10) {
                animationPlayer.Update(gameTime.ElapsedGameTime, true, Matrix.Identity);
                drawOffset.Z += 0.9f;
                scale += 0.1f;
                alpha -= 0.005f;
                if (alpha < 0) {
                    alpha = 0;
                    state++;
                }
            }
        }

        /// <summary>
        /// Builds new view and projection matrices for each mesh on every call, with a 1 to
        /// farPlaneDist depth range.
        /// </summary>
        public void draw(Vector3 cameraPos, Vector3 cameraLookAt, float aspectRatio) {
            Matrix[] boneTransforms = new Matrix[earthSpike.Bones.Count];
            earthSpike.CopyAbsoluteBoneTransformsTo(boneTransforms);

            for(int i = 0;i < 5;i++) {
                foreach (ModelMesh mesh in earthSpike.Meshes) {
                    foreach (BasicEffect effect in mesh.Effects) {
                        // The spike model is drawn five times at a quarter of its size, each time
                        // at its own position plus the shared rising offset.
                        effect.World = boneTransforms[mesh.ParentBone.Index] * Matrix.CreateScale(0.25f) * Matrix.CreateTranslation(spikePoses[i] + spikeOffset);
                        effect.View = Matrix.CreateLookAt(cameraPos, cameraLookAt, Vector3.Up);
                        effect.Projection = Matrix.CreatePerspectiveFieldOfView(MathHelper.ToRadians(45.0f), aspectRatio, 1.0f, farPlaneDist);
                    }
                    mesh.Draw();
                }
            }

            // The ball is drawn only in ball mode. After a hit it sits at the origin with whatever
            // scale it had reached.
            if (attackMode == 0) {
                Matrix[] boneTransforms2 = new Matrix[projectile.Bones.Count];
                projectile.CopyAbsoluteBoneTransformsTo(boneTransforms2);
                foreach (ModelMesh mesh in projectile.Meshes) {
                    foreach (BasicEffect effect in mesh.Effects) {
                        effect.World = boneTransforms2[mesh.ParentBone.Index] * Matrix.CreateScale(ballScale) * Matrix.CreateTranslation(ballPos);
                        effect.View = Matrix.CreateLookAt(cameraPos, cameraLookAt, Vector3.Up);
                        effect.Projection = Matrix.CreatePerspectiveFieldOfView(MathHelper.ToRadians(45.0f), aspectRatio, 1.0f, farPlaneDist);
                    }
                    mesh.Draw();
                }
            }

            Matrix[] bones = animationPlayer.GetSkinTransforms();
            // The figure's world transform is merged into the matrix given as View: it is scaled,
            // turned -90° about X plus roll, turned 180° about Y, moved to its position plus the
            // fade-out drift, and then viewed by the camera. The effects' World is never set here.
            Matrix view = Matrix.CreateScale(scale) * Matrix.CreateRotationX(MathHelper.PiOver2 * -1 + roll) * Matrix.CreateRotationY(MathHelper.Pi) * Matrix.CreateTranslation(wizzardPos + drawOffset) * Matrix.CreateLookAt(cameraPos, cameraLookAt, Vector3.Up);
            Matrix projection = Matrix.CreatePerspectiveFieldOfView(MathHelper.PiOver4, aspectRatio, 1, farPlaneDist);

            foreach (ModelMesh mesh in wizzard.Meshes) {
                foreach (SkinnedEffect effect in mesh.Effects) {
                    effect.Alpha = alpha;
                    effect.SetBoneTransforms(bones);
                    effect.View = view;
                    effect.Projection = projection;
                }
                mesh.Draw();
            }
        }
    }
}
