/*
 * Runs a three-phase boss fight in which a chariot pulled by two horses carries a crossbow rider,
 * and draws all of it. Update is a state machine on the public state field. It covers the approach
 * (states 0–2), the retreats and fighting phases (3–8), and a fly-off once boss health runs out
 * (9–10). In each fighting phase a timed shield window opens, during which the caller's projectile
 * can hit the rider and the rider fires one arrow at the knight. Health, score and boss health are
 * passed by reference and changed in place. load must run before Update or draw, because both use
 * the models and animation players it creates.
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
    /// <summary>
    /// Update here is an overload with extra arguments, not an override, and draw is its own
    /// method, so both run only when called directly.
    /// </summary>
    public class Boss3 : Microsoft.Xna.Framework.GameComponent
    {

        /// <summary>
        /// Anchor of the fight: every chariot position is this plus a scaled offset. Nothing in
        /// this class writes it.
        /// </summary>
        public Vector3 activeBossPos;
        /// <summary>
        /// Recomputed each update from activeBossPos and the current state's offsets. The horses
        /// follow it, and so does the rider until the fly-off.
        /// </summary>
        public Vector3 chariotPos;
        /// <summary>
        /// Target for the caller's projectile and launch point for arrows. It is copied from
        /// chariotPos before chariotPos is recomputed, so it trails the chariot by one update.
        /// </summary>
        public Vector3 numberTwoPos;
        /// <summary>
        /// Set in X and Z at the end of Update and in Y by draw: 4 units left or right of the
        /// chariot and 27 along Z.
        /// </summary>
        private Vector3 horsePos1;
        private Vector3 horsePos2;
        /// <summary>
        /// Direction of the approach, scaled by initialOffSetMult in states 1 and 2.
        /// </summary>
        private Vector3 initialOffset = new Vector3(1.5f,0,0.25f);

        /// <summary>
        /// Approach countdown, from 240 down to -1. reset restores 240.
        /// </summary>
        int initialOffSetMult = 240;
        /// <summary>
        /// Step for the retreat and the return: each unit of offsetMult moves the chariot 4 along
        /// Z.
        /// </summary>
        private Vector3 offset = new Vector3(0, 0, 4);
        private Vector3 swerve = new Vector3(0.5f, 0, 0);

        /// <summary>
        /// Number of offset steps between the chariot and activeBossPos, kept between 0 and 60.
        /// </summary>
        int offsetMult;
        /// <summary>
        /// Sideways swerve count. It runs from -61 to 61, because the direction flips one step past
        /// 60.
        /// </summary>
        int swerveMult;
        /// <summary>
        /// True while swerveMult climbs, false while it falls. reset leaves it unchanged, so a new
        /// fight may start swerving either way.
        /// </summary>
        bool swerveDirection = false;

        /// <summary>
        /// 0 poses the rider, 1 is the approach, 2, 5 and 8 are the fighting phases, 3, 4, 6 and 7
        /// move the chariot back, 9 and 10 are the fly-off. Update moves 0 to 1, 1 to 2, each
        /// fighting phase to the next number, and 9 to 10. It never moves state out of 3, 4, 6, 7
        /// or 10 itself.
        /// </summary>
        public int state;
        /// <summary>
        /// Extra rotation about X in radians given to the rider in draw. It grows by 0.1 per update
        /// in states 9 and 10.
        /// </summary>
        float roll = 0;

        Model chariot;
        Model horse;
        Model numberTwo;
        Model arrow;

        /// <summary>
        /// Stays at the origin until the first shot. It only moves in states 2, 5 and 8, so an
        /// arrow in flight stops where it is between phases.
        /// </summary>
        public Vector3 arrowPos;
        
        /// <summary>
        /// Arrow movement per update: length 5, aimed at where the knight stood at launch. While it
        /// is zero the knight hit test can never pass, because that test needs knightPos.Z both
        /// above and below arrowPos.Z.
        /// </summary>
        public Vector3 arrowDirection;

        /// <summary>
        /// Reallocated in every draw with the chariot's bone count, then reused for the arrow.
        /// </summary>
        private Matrix[] boneTransforms;
        //Animation
        AnimationPlayer animationPlayerHorse;
        /// <summary>
        /// Rider animation. It advances only in state 0 and while the shield window is open, so the
        /// rider holds still otherwise.
        /// </summary>
        AnimationPlayer animationPlayer;
        /// <summary>
        /// Kept so each closing of the shield window can restart the rider's clip from its
        /// beginning.
        /// </summary>
        AnimationClip clip;
        /// <summary>
        /// Skin matrices for the SkinnedEffects. draw fills it first from the horse player and then
        /// from the rider's.
        /// </summary>
        Matrix[] objectTransform = new Matrix[1];

        //shield
        bool shieldDown;
        /// <summary>
        /// Update count within the current shield cycle. With shieldDown false it runs to 241
        /// before the window opens; with it true, to 121 before it closes. Starting at 120 makes
        /// the first window open 121 updates into a fighting phase.
        /// </summary>
        int shieldDownCounter = 120;

        //hit
        bool hit;
        /// <summary>
        /// Set when an arrow hits the knight. In this class only reset clears it.
        /// </summary>
        public bool playHit;

        //sound effects
        SoundEffect shieldHit;
        SoundEffect victory;
        SoundEffect arrowLaunch;

        //far plane
        public float farPlaneDist;

        public Boss3(Game game)
            : base(game)
        {
        }

        public void reset()
        {

            state = 0;
            shieldDown = false;
            shieldDownCounter = 120;
            hit = false;
            playHit = false;
            initialOffSetMult = 240;
            offsetMult = 0;
            swerveMult = 0;
            roll = 0;
        }

        /// <summary>
        /// Loads the chariot, arrow, horse and rider models and three sounds, and starts both
        /// skinned models on their "Default Take" clip. Both skinned models must carry SkinningData
        /// in Tag, or an InvalidOperationException is thrown before the remaining assets load.
        /// </summary>
        public void load() {

            chariot = Game.Content.Load<Model>(@"Models\Bosses\boss3Chariot");
            arrow = Game.Content.Load<Model>(@"Models\characters\lanceExtender1");

            //horse
            horse = Game.Content.Load<Model>(@"Models\Characters\commonHorse");
            SkinningData skinningDataHorse = horse.Tag as SkinningData;
            if (skinningDataHorse == null)
                throw new InvalidOperationException
                    ("This model does not contain a SkinningData tag.");
            AnimationClip clipHorse = skinningDataHorse.AnimationClips["Default Take"];
            // One player drives both horses, so they always move in step.
            animationPlayerHorse = new AnimationPlayer(skinningDataHorse);
            animationPlayerHorse.StartClip(clipHorse);

            //number two
            numberTwo = Game.Content.Load<Model>(@"Models\Characters\NumberTwoCrossbow");
            SkinningData skinningData = numberTwo.Tag as SkinningData;
            if (skinningData == null)
                throw new InvalidOperationException
                    ("This model does not contain a SkinningData tag.");
            clip = skinningData.AnimationClips["Default Take"];
            animationPlayer = new AnimationPlayer(skinningData);
            animationPlayer.StartClip(clip);

            //sound effects
            shieldHit = Game.Content.Load<SoundEffect>(@"sounds\swordHit");
            victory = Game.Content.Load<SoundEffect>(@"sounds\redGoal");
            arrowLaunch = Game.Content.Load<SoundEffect>(@"sounds\arrowLaunch");

        }


        /// <summary>
        /// Advances the fight by one update. The hit test treats projectilePos minus
        /// projectileDirection as where the projectile was one update earlier. A rider hit lowers
        /// bossHealth by 10 and raises score by 1; an arrow hit lowers health by 5. The state
        /// blocks are checked in order, so a state change in one block lets a later block run on
        /// the new value within the same call, for example 1 to 2.
        /// </summary>
        public void Update(GameTime gameTime, Vector3 knightPos, Vector3 projectilePos, Vector3 projectileDirection, ref int health, ref int score, ref int bossHealth)
        {

            // The horses animate and loop in every state.
            animationPlayerHorse.Update(gameTime.ElapsedGameTime, true, Matrix.Identity);

            if (state == 0)
            {
                // A single update poses the rider before the approach begins.
                animationPlayer.Update(gameTime.ElapsedGameTime, true, Matrix.Identity);
                state++;
            }

            if (state == 1)
            {

                // The chariot starts at 240 times (1.5, 0, 0.25), which is (360, 0, 60) from
                // activeBossPos, and closes in by one step per update. It reaches state 2 after 241
                // updates, with the multiplier at -1.
                initialOffSetMult--;
                if (initialOffSetMult < 0)
                    state = 2;

                //adjust positions
                numberTwoPos = chariotPos + new Vector3(0, 8.5f, 2f);

                chariotPos = activeBossPos + initialOffSetMult * initialOffset;
            }

            if (state == 2)
            {
                //fighting phase 1

                //adjust positions
                numberTwoPos = chariotPos + new Vector3(0, 8.5f, 2f);

                // initialOffSetMult is no longer changed here, so in phase 1 the chariot stays
                // fixed at its last intro offset from activeBossPos.
                chariotPos = activeBossPos + initialOffSetMult * initialOffset;


                shieldDownCounter++;
                //shield up
                if (shieldDown)
                {
                    // The shield window: the rider animates, can be struck and shoots.
                    animationPlayer.Update(gameTime.ElapsedGameTime, true, Matrix.Identity);
                    // After a hit, the rest of the window is skipped.
                    if (!hit)
                    {
                        //check crashes
                        if (numberTwoPos.Z < projectilePos.Z && numberTwoPos.Z > (projectilePos.Z - projectileDirection.Z))
                        {
                            // The projectile crossed the rider's Z plane during its last step,
                            // moving toward +Z. t is the part of that step past the plane, so
                            // stepping back by t times the direction gives X and Y at the
                            // crossing. Example: projectilePos.Z 12, direction.Z 4 and the rider
                            // at Z 10 give t = 0.5. A zero or negative direction.Z fails the test
                            // above, so this never divides by zero.
                            float t = (projectilePos.Z - numberTwoPos.Z) / (projectileDirection.Z);

                            Vector3 projectileMoment;
                            projectileMoment.X = projectilePos.X - t * projectileDirection.X;
                            projectileMoment.Y = projectilePos.Y - t * projectileDirection.Y;
                            projectileMoment.Z = numberTwoPos.Z;

                            // Squared XY distance. Under 100 means within 10 units of the rider.
                            double diff = Math.Pow(projectileMoment.X - numberTwoPos.X, 2) + Math.Pow(projectileMoment.Y - numberTwoPos.Y, 2);

                            if (diff < 10 * 10)
                            {
                                score++;
                                // 121 passes the > 120 check below, so the window closes in this
                                // same update.
                                shieldDownCounter = 121;
                                hit = true;
                                bossHealth -= 10;
                                shieldHit.Play();
                                // Example: bossHealth 80 drops to 70, which is under 71, so phase
                                // 1 ends. Phases 2 and 3 use 41 and 1.
                                if (bossHealth < 71)
                                    state++;
                            }


                        }

                        //shoot sign
                        if (shieldDownCounter == 105)
                        {
                            // Fires once per window, 105 updates after it opens, unless the rider
                            // was hit first.
                            arrowPos = numberTwoPos;
                            arrowDirection = knightPos - numberTwoPos;
                            arrowDirection.Normalize();
                            arrowDirection *= 5f;
                            arrowLaunch.Play();
                        }

                    }

                    // Restarting the clip and stepping it once returns the rider to near its first
                    // frame, which it holds until the next window.
                    if (shieldDownCounter > 120)
                    {
                        animationPlayer.StartClip(clip);
                        animationPlayer.Update(gameTime.ElapsedGameTime, true, Matrix.Identity);
                        shieldDownCounter = 0;
                        shieldDown = false;
                        hit = false;
                    }


                }
                //shield down
                else
                {
                    // The window reopens 241 updates after the last one closed.
                    if (shieldDownCounter > 240)
                    {
                        shieldDownCounter = 0;
                        shieldDown = true;
                    }
                }

                //arrows
                arrowPos += arrowDirection;

                //crash knight
                if (knightPos.Z > arrowPos.Z && knightPos.Z < (arrowPos.Z - arrowDirection.Z))
                {
                    //moment hit
                    float t = (arrowPos.Z - knightPos.Z) / (arrowDirection.Z);

                    // The arrow moves toward -Z: the knight lies between its new position and the
                    // previous one, arrowPos minus arrowDirection. t is negative over negative, a
                    // fraction between 0 and 1, and steps back to where the arrow crossed the
                    // knight's Z. Y is lowered by 5.5 before the comparison. A zero or positive
                    // arrowDirection.Z fails the test, so no division by zero occurs.
                    Vector3 projectileMoment;
                    projectileMoment.X = arrowPos.X - t * arrowDirection.X;
                    projectileMoment.Y = arrowPos.Y - 5.5f - t * arrowDirection.Y;
                    projectileMoment.Z = knightPos.Z;

                    // Hit radius of 12 around the knight in X and Y.
                    double diff = Math.Pow(projectileMoment.X - knightPos.X, 2) + Math.Pow(projectileMoment.Y - knightPos.Y, 2);

                    if (diff < 12 * 12)
                    {
                        health -= 5;
                        playHit = true;
                    }


                }

            }


            // Between phases the chariot pulls back by one offset step per update. It stops at 60
            // steps, which is (0, 0, 240) from activeBossPos. The swerve is reset so the next phase
            // starts centred.
            if (state == 3 || state == 4 || state == 6 || state == 7)
            {


                //adjust positions
                numberTwoPos = chariotPos + new Vector3(0, 8.5f, 2f);

                // Computed before the step, so the chariot lags offsetMult by one update. From 0
                // it takes 60 updates to reach the cap.
                chariotPos = activeBossPos + offsetMult * offset;

                offsetMult++;
                if (offsetMult > 60)
                    offsetMult = 60;

                swerveMult = 0;
            }

            if (state == 5)
            {
                //fighting phase 2

                //swerve effect
                if (swerveDirection)
                {
                    // Starting at 0 and falling, the count goes to -61, flips, climbs to 61 and
                    // flips again. A full swing is 244 updates and moves the chariot between -30.5
                    // and +30.5 in X.
                    swerveMult++;
                    if (swerveMult > 60)
                        swerveDirection = !swerveDirection;
                }
                else
                {
                    swerveMult--;
                    if (swerveMult < -60)
                        swerveDirection = !swerveDirection;
                }

                //adjust positions
                numberTwoPos = chariotPos + new Vector3(0, 8.5f, 2f);

                chariotPos = activeBossPos + offsetMult * offset + swerveMult * swerve;

                // In phase 2 the chariot comes back toward activeBossPos at one offset step per
                // update and stops there.
                offsetMult--;
                if (offsetMult < 0)
                    offsetMult = 0;



                // Same shield cycle as phase 1: 241 updates closed, 121 open, shot at 105.
                shieldDownCounter++;
                //shield up
                if (shieldDown)
                {
                    animationPlayer.Update(gameTime.ElapsedGameTime, true, Matrix.Identity);
                    if (!hit)
                    {
                        //check crashes
                        if (numberTwoPos.Z < projectilePos.Z && numberTwoPos.Z > (projectilePos.Z - projectileDirection.Z))
                        {
                            float t = (projectilePos.Z - numberTwoPos.Z) / (projectileDirection.Z);

                            Vector3 projectileMoment;
                            projectileMoment.X = projectilePos.X - t * projectileDirection.X;
                            projectileMoment.Y = projectilePos.Y - t * projectileDirection.Y;
                            projectileMoment.Z = numberTwoPos.Z;

                            double diff = Math.Pow(projectileMoment.X - numberTwoPos.X, 2) + Math.Pow(projectileMoment.Y - numberTwoPos.Y, 2);

                            if (diff < 10 * 10)
                            {
                                score++;
                                shieldDownCounter = 121;
                                hit = true;
                                bossHealth -= 10;
                                shieldHit.Play();
                                // Phase 2 ends once bossHealth is 40 or below, moving to state 6.
                                if (bossHealth < 41)
                                    state++;
                            }


                        }

                        //shoot sign
                        if (shieldDownCounter == 105)
                        {
                            arrowPos = numberTwoPos;
                            arrowDirection = knightPos - numberTwoPos;
                            arrowDirection.Normalize();
                            arrowDirection *= 5f;
                            arrowLaunch.Play();
                        }

                    }

                    if (shieldDownCounter > 120)
                    {
                        animationPlayer.StartClip(clip);
                        animationPlayer.Update(gameTime.ElapsedGameTime, true, Matrix.Identity);
                        shieldDownCounter = 0;
                        shieldDown = false;
                        hit = false;
                    }
                }
                //shield down
                else
                {
                    if (shieldDownCounter > 240)
                    {
                        shieldDownCounter = 0;
                        shieldDown = true;
                    }
                }

                //arrows
                arrowPos += arrowDirection;

                //crash knight
                if (knightPos.Z > arrowPos.Z && knightPos.Z < (arrowPos.Z - arrowDirection.Z))
                {
                    //moment hit
                    float t = (arrowPos.Z - knightPos.Z) / (arrowDirection.Z);

                    Vector3 projectileMoment;
                    projectileMoment.X = arrowPos.X - t * arrowDirection.X;
                    projectileMoment.Y = arrowPos.Y - 5.5f - t * arrowDirection.Y;
                    projectileMoment.Z = knightPos.Z;

                    double diff = Math.Pow(projectileMoment.X - knightPos.X, 2) + Math.Pow(projectileMoment.Y - knightPos.Y, 2);

                    if (diff < 12 * 12)
                    {
                        health -= 5;
                        playHit = true;
                    }


                }
 
            }


            if ( state == 8)
            {
                //fighting phase 3

                //swerve effect
                if (swerveDirection)
                {
                    swerveMult++;
                    if (swerveMult > 60)
                        swerveDirection = !swerveDirection;
                }
                else
                {
                    swerveMult--;
                    if (swerveMult < -60)
                        swerveDirection = !swerveDirection;
                }

                //adjust positions
                numberTwoPos = chariotPos + new Vector3(0, 8.5f, 2f);

                // The swerve step is doubled, so the chariot sways between -61 and +61 in X, twice
                // phase 2's range.
                chariotPos = activeBossPos + offsetMult * offset + swerveMult * swerve * 2;

                offsetMult--;
                if (offsetMult < 0)
                    offsetMult = 0;



                shieldDownCounter++;
                //shield up
                if (shieldDown)
                {
                    animationPlayer.Update(gameTime.ElapsedGameTime, true, Matrix.Identity);
                    if (!hit)
                    {
                        //check crashes
                        if (numberTwoPos.Z < projectilePos.Z && numberTwoPos.Z > (projectilePos.Z - projectileDirection.Z))
                        {
                            float t = (projectilePos.Z - numberTwoPos.Z) / (projectileDirection.Z);

                            Vector3 projectileMoment;
                            projectileMoment.X = projectilePos.X - t * projectileDirection.X;
                            projectileMoment.Y = projectilePos.Y - t * projectileDirection.Y;
                            projectileMoment.Z = numberTwoPos.Z;

                            double diff = Math.Pow(projectileMoment.X - numberTwoPos.X, 2) + Math.Pow(projectileMoment.Y - numberTwoPos.Y, 2);

                            if (diff < 10 * 10)
                            {
                                score++;
                                shieldDownCounter = 121;
                                hit = true;
                                bossHealth -= 10;
                                shieldHit.Play();
                                // bossHealth at 0 or below ends the fight. State 9 starts the
                                // fly-off, and the victory sound plays here once.
                                if (bossHealth < 1)
                                {
                                    state++;
                                    victory.Play();
                                }
                                    
                            }


                        }

                        //shoot sign
                        if (shieldDownCounter == 105)
                        {
                            arrowPos = numberTwoPos;
                            arrowDirection = knightPos - numberTwoPos;
                            arrowDirection.Normalize();
                            arrowDirection *= 5f;
                            arrowLaunch.Play();
                        }

                    }

                    if (shieldDownCounter > 120)
                    {
                        animationPlayer.StartClip(clip);
                        animationPlayer.Update(gameTime.ElapsedGameTime, true, Matrix.Identity);
                        shieldDownCounter = 0;
                        shieldDown = false;
                        hit = false;
                    }
                }
                //shield down
                else
                {
                    if (shieldDownCounter > 240)
                    {
                        shieldDownCounter = 0;
                        shieldDown = true;
                    }
                }

                //arrows
                arrowPos += arrowDirection;

                //crash knight
                if (knightPos.Z > arrowPos.Z && knightPos.Z < (arrowPos.Z - arrowDirection.Z))
                {
                    //moment hit
                    float t = (arrowPos.Z - knightPos.Z) / (arrowDirection.Z);

                    Vector3 projectileMoment;
                    projectileMoment.X = arrowPos.X - t * arrowDirection.X;
                    projectileMoment.Y = arrowPos.Y - 5.5f - t * arrowDirection.Y;
                    projectileMoment.Z = knightPos.Z;

                    double diff = Math.Pow(projectileMoment.X - knightPos.X, 2) + Math.Pow(projectileMoment.Y - knightPos.Y, 2);

                    if (diff < 12 * 12)
                    {
                        health -= 5;
                        playHit = true;
                    }


                }
 
            }


            // The rider no longer follows chariotPos. It drifts 0.5 in X and Z each update while
            // rolling, and the chariot pulls back to 60 offset steps. No hit tests or arrow motion
            // run here.
            if (state == 9 || state == 10)
            {
                //flying phase

                //chariot flies off
                numberTwoPos.Z +=0.5f;
                numberTwoPos.X += 0.5f;
                roll += 0.1f;
                chariotPos = activeBossPos + offsetMult * offset;

                offsetMult++;
                if (offsetMult > 60)
                    offsetMult = 60;

                // State 10 marks that the knight has passed the rider in Z. The motion is the same
                // in 9 and 10.
                if (knightPos.Z > numberTwoPos.Z)
                {
                    state = 10;
                }



            }

            //set horse positions
            horsePos1.X = chariotPos.X - 4f;
            // Y is left for draw, which copies the chariot's height.
            horsePos1.Z = chariotPos.Z + 27;

            horsePos2.X = chariotPos.X + 4;
            horsePos2.Z = chariotPos.Z + 27f;

            base.Update(gameTime);
        }

        /// <summary>
        /// Draws the chariot, both horses, the rider and the arrow with one view from cameraPos to
        /// cameraLookAt and a 45-degree projection from 1 to farPlaneDist. farPlaneDist must exceed
        /// the near plane of 1, and this class never sets it.
        /// </summary>
        public void draw( Vector3 cameraPos, Vector3 cameraLookAt, float aspectRatio)
        {
            //draw chariot
            boneTransforms = new Matrix[chariot.Bones.Count];

            chariot.CopyAbsoluteBoneTransformsTo(boneTransforms);

            foreach (ModelMesh mesh in chariot.Meshes)
            {
                foreach (BasicEffect effect in mesh.Effects)
                {
                    // Applied left to right in XNA's row-vector convention: bone transform, scale
                    // 1.8, a turn of -1.5π about X and -π about Y to orient the mesh, then the
                    // move to chariotPos.
                    effect.World = boneTransforms[mesh.ParentBone.Index] *
                        Matrix.CreateScale(1.8f) *
                        Matrix.CreateRotationX((float)Math.PI * -1.5f) *
                        Matrix.CreateRotationY((float)Math.PI * -1.0f) *
                        Matrix.CreateTranslation(chariotPos);

                    effect.View = Matrix.CreateLookAt(cameraPos,
                            cameraLookAt,
                        Vector3.Up);

                    effect.Projection = Matrix.CreatePerspectiveFieldOfView(
                        MathHelper.ToRadians(45), aspectRatio, 1f, farPlaneDist);
                }
                mesh.Draw();
            }

            //draw horse

            horsePos1.Y = chariotPos.Y;
            horsePos2.Y = chariotPos.Y;

            objectTransform = animationPlayerHorse.GetSkinTransforms();

            // The horse's placement, a lift of (0, 8, 3) and then horsePos1, is folded into the
            // View matrix rather than the effect's World, which this method never sets.
            Matrix viewHorse = Matrix.CreateTranslation(new Vector3(0, 8.0f, 3.0f)) * Matrix.CreateTranslation(horsePos1) * Matrix.CreateLookAt(cameraPos,
                            cameraLookAt,
                        Vector3.Up);
            // π/4 equals the 45 degrees used for the chariot. This projection is reused for the
            // second horse and the rider.
            Matrix projectionHorse = Matrix.CreatePerspectiveFieldOfView(
                        (float)Math.PI / 4, aspectRatio, 1f, farPlaneDist);

            foreach (ModelMesh mesh in horse.Meshes)
            {

                foreach (SkinnedEffect effect in mesh.Effects)
                {
                    effect.SetBoneTransforms(objectTransform);
                    effect.View = viewHorse;
                    effect.Projection = projectionHorse;
                }

                mesh.Draw();
            }

            // The second horse has the same pose and projection; only its translation differs.
            Matrix viewHorse2 = Matrix.CreateTranslation(new Vector3(0, 8.0f, 3.0f)) * Matrix.CreateTranslation(horsePos2) * Matrix.CreateLookAt(cameraPos,
                            cameraLookAt,
                        Vector3.Up);
            //skinned model effects
            foreach (ModelMesh mesh in horse.Meshes)
            {

                foreach (SkinnedEffect effect in mesh.Effects)
                {
                    effect.SetBoneTransforms(objectTransform);
                    effect.View = viewHorse2;
                    effect.Projection = projectionHorse;
                }

                mesh.Draw();
            }

            

     


            //draw numberTwo
            objectTransform = animationPlayer.GetSkinTransforms();

            // The rider's placement is folded into View like the horses. roll is added to the
            // -1.5π turn about X so the rider tumbles during the fly-off, followed by a half turn
            // about Y and the move to numberTwoPos.
            Matrix viewNumberTwo = Matrix.CreateRotationX((float)Math.PI * -1.5f + roll) *
                        Matrix.CreateRotationY((float)Math.PI * 1.0f) * Matrix.CreateTranslation(numberTwoPos) * Matrix.CreateLookAt(cameraPos,
                            cameraLookAt,
                        Vector3.Up);

            //skinned model effects
            foreach (ModelMesh mesh in numberTwo.Meshes)
            {

                foreach (SkinnedEffect effect in mesh.Effects)
                {
                    effect.SetBoneTransforms(objectTransform);
                    effect.View = viewNumberTwo;
                    effect.Projection = projectionHorse;
                }

                mesh.Draw();
            }

            //draw arrows
            arrow.CopyAbsoluteBoneTransformsTo(boneTransforms);

            // boneTransforms now holds the arrow's bones. The arrow is drawn at half scale with no
            // rotation, so it does not turn toward arrowDirection.
            foreach (ModelMesh mesh in arrow.Meshes)
            {
                foreach (BasicEffect effect in mesh.Effects)
                {
                    effect.World = boneTransforms[mesh.ParentBone.Index] *
                        Matrix.CreateScale(0.5f) *
                        Matrix.CreateTranslation(arrowPos);

                    effect.View = Matrix.CreateLookAt(cameraPos,
                            cameraLookAt,
                        Vector3.Up);

                    effect.Projection = Matrix.CreatePerspectiveFieldOfView(
                        MathHelper.ToRadians(45), aspectRatio, 1f, farPlaneDist);
                }
                mesh.Draw();
            }

        }

    }
}
