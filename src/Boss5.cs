/*
 * Runs a flying boss fight. The caller sets activeBossPos and farPlaneDist, calls load once, then
 * calls Update and draw each frame. Update moves the state number through an entry glide, three
 * combat phases with flight phases between them, and a death drift. Each call it derives the
 * chariot, rider and mount positions from activeBossPos plus a vertical bob. In combat, a shield
 * timer opens a window in which a projectile crossing the rider's Z plane scores and cuts
 * bossHealth, and the boss fires an arrow at the knight. Health, score and bossHealth change
 * through ref parameters, and draw renders the mount, rider and arrow from the fields Update sets.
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
    public class Boss5 : Microsoft.Xna.Framework.GameComponent
    {
        /// <summary>
        /// Phase number: 0 starts the rider's animation, 1 glides in, 2, 5 and 8 are combat phases,
        /// 3, 4, 6 and 7 are flight phases, and 9 and 10 are the death drift. Update itself only
        /// moves 0 to 1, 1 to 2, 2 to 3, 5 to 6 and 8 to 9, and sets 10. It leaves states 3, 4, 6
        /// and 7 as they are.
        /// </summary>
        public int state;
        /// <summary>
        /// activeBossPos is the anchor the caller supplies, and the other three are recomputed from
        /// it in Update. actualPos is the rider's point, used for hit tests, arrow launches and
        /// drawing.
        /// </summary>
        public Vector3 activeBossPos, chariotPos, numberTwoPos, actualPos;
        Random random;

        Model chariot, horse, numberTwo, arrow;
        /// <summary>
        /// Vertical bob added to the rider's height, with heightMove as the step per Update call.
        /// </summary>
        float height = 0, heightMove = 0.15f;
        /// <summary>
        /// heightCounter runs 1 to 425 and then wraps to 0, so one bob cycle lasts 426 calls: 213
        /// rising (counter 0 to 212) and 213 falling. The bob therefore nets to zero, with a swing
        /// of 213 × 0.15 = 31.95 units.
        /// </summary>
        int heightCounter = 0, maxHeightCounter = 425;
        Vector3 horsePos1;
        /// <summary>
        /// The entry starts 240 steps of this vector away, 240 × (1.5, 0, 0.25) = (360, 0, 60) from
        /// activeBossPos, and shrinks by one step per call.
        /// </summary>
        Vector3 initialOffset = new Vector3(1.5f, 0, 0.25f);
        int initialOffSetMult = 240;
        /// <summary>
        /// Flight displacement per offsetMult step. offsetMult is capped at 60, so the chariot
        /// moves up to 60 × 4 = 240 along Z from activeBossPos.
        /// </summary>
        Vector3 offset = new Vector3(0, 0, 4);
        /// <summary>
        /// Sideways displacement per swerveMult step. swerveMult swings between -61 and 61, which
        /// gives about ±30.5 in X in state 5 and, doubled, ±61 in state 8.
        /// </summary>
        Vector3 swerve = new Vector3(.5f, 0, 0); int offsetMult;
        int swerveMult;
        bool swerveDirection = false;
        /// <summary>
        /// The arrow's position and its per-call step. A launch sets the step to length 5 toward
        /// the knight.
        /// </summary>
        public Vector3 arrowPos, arrowDirection;
        /// <summary>
        /// Extra rotation about X added to the rider in draw, growing 0.1 radians per call during
        /// the death drift.
        /// </summary>
        float roll = 0;

        AnimationPlayer animationPlayerHorse, animationPlayer;
        AnimationClip clip;

        /// <summary>
        /// shieldDown marks the vulnerable window, and shieldDownCounter counts calls in the
        /// current half of the shield cycle.
        /// </summary>
        bool shieldDown;
        int shieldDownCounter;

        /// <summary>
        /// Set when a projectile lands in the current window, so the window cannot score twice. It
        /// is cleared when the window closes.
        /// </summary>
        bool hit;
       /// <summary>
       /// Raised when an arrow reaches the knight. Update never lowers it; only reset does.
       /// </summary>
       public bool playHit;

       SoundEffect shieldHit, victory, arrowLaunch;


        /// <summary>
        /// Far clip distance for both projections in draw. It must be above the near plane of 1.
        /// </summary>
        public float farPlaneDist;

        public Boss5(Game game)
            : base(game)
        {

        }
        /// <summary>
        /// Returns the fight to state 0 and restarts its counters. shieldDownCounter starts at 120,
        /// so in state 2 the shield first drops after 121 calls rather than the full 241.
        /// </summary>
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
                height = 0;
                heightCounter = 0;
        }
        /// <summary>
        /// Loads the models and sounds. It must run before Update or draw, because both use the
        /// animation players and sound effects it creates. Each skinned model must carry
        /// SkinningData in its Tag, or an InvalidOperationException is thrown.
        /// </summary>
        public void load()
        {
            chariot = Game.Content.Load<Model>(@"Models\Bosses\boss3Chariot"); arrow = Game.Content.Load<Model>(@"Models\characters\lanceExtender1");
            horse = Game.Content.Load<Model>(@"Models\Characters\kingHawk");
            SkinningData skinningDataHorse = horse.Tag as SkinningData;
            if (skinningDataHorse == null)
                throw new InvalidOperationException
                    ("This model does not contain a SkinningData tag.");
            AnimationClip clipHorse = skinningDataHorse.AnimationClips["Default Take"];
            animationPlayerHorse = new AnimationPlayer(skinningDataHorse);
            animationPlayerHorse.StartClip(clipHorse);
                        

            numberTwo = Game.Content.Load<Model>(@"Models\Characters\cag4"); 
            SkinningData skinningDataNum2 = numberTwo.Tag as SkinningData;
            if (skinningDataNum2 == null)
                throw new InvalidOperationException
                    ("This model does not contain a SkinningData tag.");

            // The rider's clip is kept in a field because each combat window restarts it from the
            // beginning when the shield reopens.
            clip = skinningDataNum2.AnimationClips["Default Take"];
            animationPlayer = new AnimationPlayer(skinningDataNum2);
            animationPlayer.StartClip(clip);

            shieldHit = Game.Content.Load<SoundEffect>(@"sounds\swordHit");
            victory = Game.Content.Load<SoundEffect>(@"sounds\redGoal");
            arrowLaunch = Game.Content.Load<SoundEffect>(@"sounds\arrowLaunch");
        }

        /// <summary>
        /// Advances the fight by one call. knightPos is both the arrow's target and the point
        /// tested for arrow hits. projectilePos and projectileDirection describe the projectile
        /// after its latest step. health, score and bossHealth are written back to the caller.
        /// </summary>
        public void Update(GameTime gameTime, Vector3 knightPos, Vector3 projectilePos, Vector3 projectileDirection, ref int health, ref int score, ref int bossHealth)
        {
            // The mount animates on every call in every state, unlike the rider.
            animationPlayerHorse.Update(gameTime.ElapsedGameTime, true, Matrix.Identity);

            heightCounter++;
            if (heightCounter > maxHeightCounter)
                heightCounter = 0;

            // The bob rises while the counter is in the first half of its range. With a maximum of
            // 425, counter 212 passes (212 × 2 = 424 < 425) and 213 fails.
            if (heightCounter * 2 < maxHeightCounter)
                height += heightMove;
            else
                height -= heightMove;

            // These are plain ifs rather than else-ifs, so a phase change falls through. State 0
            // also runs the state 1 code in the same call, and state 1 runs the state 2 code on
            // the call where it finishes.
            if (state == 0)//set the animation to the flying animation
            {
                animationPlayer.Update(gameTime.ElapsedGameTime, true, Matrix.Identity);
                state++;
            }
            if (state == 1)//enter the screen, boss is flying so it does not have to enter the same way that the boss 1 does.
            {
                // The glide takes 241 calls, counting 240 down to -1, at which point the check
                // switches to state 2.
                initialOffSetMult--;
                if(initialOffSetMult < 0)
                    state = 2;

                // The rider is placed from the chariot position of the previous call, because
                // chariotPos is updated after it. The rider therefore trails the chariot by one
                // call.
                numberTwoPos = chariotPos + new Vector3(0, 8.5f, 2);
                actualPos = numberTwoPos + new Vector3(0, 17 + height, 0);
                // On the first call the multiplier is 239, so the chariot sits 239 × (1.5, 0,
                // 0.25) = (358.5, 0, 59.75) from activeBossPos.
                chariotPos = activeBossPos + (initialOffSetMult * initialOffset);
            }

            // First combat phase. The chariot keeps using initialOffSetMult, which stays at -1
            // from the glide, so it sits at activeBossPos - (1.5, 0, 0.25).
            if (state == 2)
            {
                numberTwoPos = chariotPos + new Vector3(0, 8.5f, 2);
                actualPos = numberTwoPos + new Vector3(0, 17 + height, 0);

                chariotPos = activeBossPos + (initialOffSetMult * initialOffset);
                

                // The counter runs on every combat call, and its meaning depends on shieldDown.
                shieldDownCounter++;

                if (shieldDown)
                {
                    // The rider animates only during the window, so it holds its pose while the
                    // shield is up.
                    animationPlayer.Update(gameTime.ElapsedGameTime, true, Matrix.Identity);

                    if (!hit)
                    {
                        // The projectile crossed the rider's Z plane on its last step if
                        // actualPos.Z lies between its previous Z (projectilePos.Z -
                        // projectileDirection.Z) and its current Z. This test holds for a
                        // projectile moving toward +Z. For example, projectile Z 50, step Z 4 and
                        // rider Z 48 pass, since 46 < 48 < 50.
                        if (actualPos.Z < projectilePos.Z && actualPos.Z > projectilePos.Z - projectileDirection.Z)
                        {
                            // t1 is how far back along the step the plane was crossed, as a
                            // fraction of the step. In the example, (50 - 48) / 4 = 0.5, so the
                            // crossing point is the current position minus half a step.
                            float t1 = (projectilePos.Z - actualPos.Z) / projectileDirection.Z;

                            Vector3 intersectPoint = new Vector3();
                            intersectPoint.X = projectilePos.X - t1 * projectileDirection.X;
                            intersectPoint.Y = projectilePos.Y - t1 * projectileDirection.Y;
                            intersectPoint.Z = actualPos.Z;

                            // Squared XY distance from the crossing point to the rider. A value
                            // under 100 means within a radius of 10.
                            float dist = (float)(Math.Pow((intersectPoint.X - actualPos.X), 2) + Math.Pow((intersectPoint.Y - actualPos.Y), 2));
                            if (dist < 100)
                            {
                                score++;
                                // Forcing the counter past 120 makes the reopen block below close
                                // the window in this same call, so one hit ends the window.
                                shieldDownCounter = 121;
                                hit = true;
                                bossHealth -= 10;
                                shieldHit.Play();
                                // Each hit removes 10, and the phase ends once bossHealth drops to
                                // 70 or lower, for example from 80 to 70.
                                if (bossHealth < 71) state++;
                            }
                        }
                        
                        //shoot the arrow if it's time			
                        if (shieldDownCounter == 105)
                        {   
                            // On the 105th call of an unhit window, an arrow starts at the rider,
                            // aimed at the knight's current position.
                            arrowPos = actualPos; 
                            arrowDirection = knightPos - actualPos; 
                            arrowDirection.Normalize();
                            // Normalizing and then scaling by 5 gives a fixed speed of 5 units per
                            // call, whatever the distance to the knight.
                            arrowDirection *= 5; arrowLaunch.Play();
                        }
                    }

                    //after the shield opens back up.
                    if (shieldDownCounter > 120)
                    {
                        // The window closes on its 121st call, or at once after a hit. The clip
                        // restarts, the counter resets and the shield goes back up.
                        animationPlayer.StartClip(clip);
                        animationPlayer.Update(gameTime.ElapsedGameTime,true,Matrix.Identity);

                        shieldDownCounter = 0;
                        shieldDown = false;
                        hit = false;
                    }
                }
                else//when the shield is up
                {
                    // With the shield up, the counter counts 1 to 241 before the next window
                    // opens.
                    if (shieldDownCounter > 240)
                    {
                        shieldDownCounter = 0;
                        shieldDown = true;
                    }
                }

                // The arrow keeps flying on every combat call, hit or miss, and the next launch
                // replaces it.
                arrowPos += arrowDirection;
                //Checks if the knight is hit when the boss shoots.
                if (knightPos.Z > arrowPos.Z && knightPos.Z < arrowPos.Z - arrowDirection.Z)
                {
                    // The numerator and the step's Z are both negative here, so t1 is a positive
                    // fraction of a step back to the crossing.
                    float t1 = (arrowPos.Z - knightPos.Z) / arrowDirection.Z;

                    Vector3 intersectPoint = new Vector3();
                    intersectPoint.X = arrowPos.X - t1 * arrowDirection.X;
                    // The arrow's crossing height is taken 5.5 lower before it is compared with
                    // knightPos.
                    intersectPoint.Y = arrowPos.Y - 5.5f - t1 * arrowDirection.Y;
                    intersectPoint.Z = knightPos.Z;
                    
                    float dist = (float)(Math.Pow((intersectPoint.X - knightPos.X), 2) + Math.Pow((intersectPoint.Y - knightPos.Y), 2));
                    // A squared distance under 144 means within a radius of 12 of the knight, and
                    // each such crossing costs 5 health.
                    if (dist < 144)
                    {
                        health -= 5;
                        playHit = true;
                    }
                }
            }
            
            //flight one
            if(state == 3 || state == 4 || state == 6 || state == 7)
            {
                numberTwoPos = chariotPos + new Vector3(0, 8.5f, 2);
                actualPos = numberTwoPos + new Vector3(0, 17 + height, 0);
                chariotPos = activeBossPos + (offsetMult * offset);

                offsetMult++;
                if(offsetMult > 60)
                    offsetMult = 60;
                
                // Clearing swerveMult means state 5 starts its swerve from the centre line.
                swerveMult = 0;
            }

            //flight two
            if(state == 5 )
            {
                //swerves to a different part of the screen
                if (swerveDirection)
                {
                    // swerveDirection flips only after the bound is passed, so swerveMult reaches
                    // 61 or -61 before turning. A full swing from -61 to 61 takes 122 calls.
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

                numberTwoPos = chariotPos + new Vector3(0, 8.5f, 2);
                actualPos = numberTwoPos + new Vector3(0, 17 + height, 0);
                // Second combat phase: it uses the same shield, projectile and arrow logic as
                // state 2, while the chariot swerves sideways.
                chariotPos = activeBossPos + (offsetMult * offset) + (swerveMult * swerve);

                // offsetMult counts back down from 60, bringing the chariot 4 units closer per
                // call until it reaches zero offset.
                offsetMult--;
                if (offsetMult < 0)
                    offsetMult = 0;

                shieldDownCounter++;

                if (shieldDown)
                {
                    animationPlayer.Update(gameTime.ElapsedGameTime, true, Matrix.Identity);

                    if (!hit)
                    {
                        if (actualPos.Z < projectilePos.Z && actualPos.Z > projectilePos.Z - projectileDirection.Z)
                        {
                            float t1 = (projectilePos.Z - actualPos.Z) / projectileDirection.Z;

                            Vector3 intersectPoint = new Vector3();
                            intersectPoint.X = projectilePos.X - t1 * projectileDirection.X;
                            intersectPoint.Y = projectilePos.Y - t1 * projectileDirection.Y;
                            intersectPoint.Z = actualPos.Z;

                            float dist = (float)(Math.Pow((intersectPoint.X - actualPos.X), 2) + Math.Pow((intersectPoint.Y - actualPos.Y), 2));
                            if (dist < 100)
                            {
                                score++;
                                shieldDownCounter = 121;
                                hit = true;
                                bossHealth -= 10;
                                shieldHit.Play();
                                // Here the phase ends once bossHealth drops to 40 or lower.
                                if (bossHealth < 41) state++;
                            }
                        }
                         //shoot the arrow if it's time			
                        if (shieldDownCounter == 105)
                        {    arrowPos = actualPos; 
                            arrowDirection = knightPos - actualPos; 
                            arrowDirection.Normalize();
                            arrowDirection *= 5; arrowLaunch.Play();
                        }
                    }

                    //after the shield opens back up.
                    if (shieldDownCounter > 120)
                    {
                        animationPlayer.StartClip(clip);
                        animationPlayer.Update(gameTime.ElapsedGameTime, true, Matrix.Identity);

                        shieldDownCounter = 0;
                        shieldDown = false;
                        hit = false;
                    }
                }
                else//when the shield is up
                {
                    if (shieldDownCounter > 240)
                    {
                        shieldDownCounter = 0;
                        shieldDown = true;
                    }
                }

                arrowPos += arrowDirection;
                //Checks if the knight is hit when the boss shoots.
                if (knightPos.Z > arrowPos.Z && knightPos.Z < arrowPos.Z - arrowDirection.Z)
                {
                    float t1 = (arrowPos.Z - knightPos.Z) / arrowDirection.Z;

                    Vector3 intersectPoint = new Vector3();
                    intersectPoint.X = arrowPos.X - t1 * arrowDirection.X;
                    intersectPoint.Y = arrowPos.Y - 5.5f - t1 * arrowDirection.Y;
                    intersectPoint.Z = knightPos.Z;

                    float dist = (float)(Math.Pow((intersectPoint.X - knightPos.X), 2) + Math.Pow((intersectPoint.Y - knightPos.Y), 2));
                    if (dist < 144)
                    {
                        health -= 5;
                        playHit = true;
                    }
                }
            }
            //flight three
            if (state == 8)
            {
                //swerves to a different part of the screen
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

                numberTwoPos = chariotPos + new Vector3(0, 8.5f, 2);
                actualPos = numberTwoPos + new Vector3(0, 17 + height, 0);
                // Final combat phase: like state 5, but the swerve is doubled, so the chariot
                // sways about ±61 in X.
                chariotPos = activeBossPos + (offsetMult * offset) + (swerveMult * swerve * 2);

                offsetMult--;
                if (offsetMult < 0)
                    offsetMult = 0;
                shieldDownCounter++;

                if (shieldDown)
                {
                    animationPlayer.Update(gameTime.ElapsedGameTime, true, Matrix.Identity);

                    if (!hit)
                    {
                        if (actualPos.Z < projectilePos.Z && actualPos.Z > projectilePos.Z - projectileDirection.Z)
                        {
                            float t1 = (projectilePos.Z - actualPos.Z) / projectileDirection.Z;

                            Vector3 intersectPoint = new Vector3();
                            intersectPoint.X = projectilePos.X - t1 * projectileDirection.X;
                            intersectPoint.Y = projectilePos.Y - t1 * projectileDirection.Y;
                            intersectPoint.Z = actualPos.Z;

                            float dist = (float)(Math.Pow((intersectPoint.X - actualPos.X), 2) + Math.Pow((intersectPoint.Y - actualPos.Y), 2));
                            if (dist < 100)
                            {
                                score++;
                                shieldDownCounter = 121;
                                hit = true;
                                bossHealth -= 10;
                                shieldHit.Play();
                                // At 0 or lower the boss moves to state 9. The victory sound plays
                                // only once, since the state 8 code no longer runs.
                                if (bossHealth < 1)
                                {
                                    state++;
                                    victory.Play();
                                }
                            }
                        }
                        //shoot the arrow if it's time			
                        if (shieldDownCounter == 105)
                        {
                            arrowPos = actualPos;
                            arrowDirection = knightPos - actualPos;
                            arrowDirection.Normalize();
                            arrowDirection *= 5; 
                            arrowLaunch.Play();
                        }
                    }

                    //after the shield opens back up.
                    if (shieldDownCounter > 120)
                    {
                        animationPlayer.StartClip(clip);
                        animationPlayer.Update(gameTime.ElapsedGameTime, true, Matrix.Identity);

                        shieldDownCounter = 0;
                        shieldDown = false;
                        hit = false;
                    }
                }
                else//when the shield is up
                {
                    if (shieldDownCounter > 240)
                    {
                        shieldDownCounter = 0;
                        shieldDown = true;
                    }
                }
                arrowPos += arrowDirection;
                //Checks if the knight is hit when the boss shoots.
                if (knightPos.Z > arrowPos.Z && knightPos.Z < arrowPos.Z - arrowDirection.Z)
                {
                    float t1 = (arrowPos.Z - knightPos.Z) / arrowDirection.Z;

                    Vector3 intersectPoint = new Vector3();
                    intersectPoint.X = arrowPos.X - t1 * arrowDirection.X;
                    intersectPoint.Y = arrowPos.Y - 5.5f - t1 * arrowDirection.Y;
                    intersectPoint.Z = knightPos.Z;

                    float dist = (float)(Math.Pow((intersectPoint.X - knightPos.X), 2) + Math.Pow((intersectPoint.Y - knightPos.Y), 2));
                    if (dist < 144)
                    {
                        health -= 5;
                        playHit = true;
                    }
                }
            }

            //if the boss is dead the animattion plays
            if(state == 9 || state == 10)
            {
                // Death drift: the rider slides 0.5 per call in +X and +Z, while the chariot
                // recedes to offsetMult 60 again.
                numberTwoPos.Z += 0.5f;
                numberTwoPos.X += 0.5f;
                actualPos = numberTwoPos + new Vector3(0, 17 + height, 0);
                // Each call tips the rider 0.1 radians further, so about 31 calls make half a
                // turn.
                roll += 0.1f;
                chariotPos = activeBossPos + (offsetMult * offset);
                offsetMult++;
                if (offsetMult > 60)
                    offsetMult = 60;
                // Once the knight's Z passes the falling rider, the state becomes 10, which keeps
                // running this same drift.
                if (knightPos.Z > numberTwoPos.Z)
                {
                    state = 10;
                }
            }

            // The mount follows the rider in X but the chariot in Z, and its height is set in
            // draw.
            horsePos1.X = actualPos.X;
            horsePos1.Z = chariotPos.Z;
            base.Update(gameTime);
        }

        /// <summary>
        /// Draws the mount, the rider and the arrow using the positions left by the last Update.
        /// Each skinned model's world transform is multiplied into the View matrix rather than set
        /// separately.
        /// </summary>
        public void draw(Vector3 cameraPos, Vector3 cameraLookAt, float aspectRatio)
        {
            if (state < 9)
            {
                // Before the death drift, the mount flies at the rider's height.
                horsePos1.Y = actualPos.Y;
            }
            else
            {
                // During the death drift, the whole mount position is taken from the chariot, so
                // the mount stays with the chariot while the rider drifts away.
                horsePos1 = chariotPos + new Vector3(0, 17 + height, 0);
            }

            //draw horse 1
            Matrix[] transformsHorse = animationPlayerHorse.GetSkinTransforms();
            // The mount is tilted 0.3 radians about X and shifted by (0, -6, 18) from horsePos1.
            Matrix view = Matrix.CreateRotationX(-.3f) * Matrix.CreateTranslation(new Vector3(0, -6, 18)) * Matrix.CreateTranslation(horsePos1) *
                                Matrix.CreateLookAt(cameraPos,
                                                cameraLookAt,
                                                Vector3.Up);

            Matrix projection = Matrix.CreatePerspectiveFieldOfView(
                                    MathHelper.ToRadians(45.0f), aspectRatio,
                                    1.0f, farPlaneDist);
            foreach (ModelMesh mesh in horse.Meshes)
            {
                foreach (SkinnedEffect effect in mesh.Effects)
                {
                    effect.SetBoneTransforms(transformsHorse);
                    effect.View = view;
                    effect.Projection = projection;
                }
                mesh.Draw();
            }

            //draw boss
            Matrix[] transforms = animationPlayer.GetSkinTransforms();
            // The rider is turned a quarter turn about X plus roll and a half turn about Y, then
            // placed at actualPos.
            view = Matrix.CreateRotationX((float)(-Math.PI / 2.0f) + roll) * Matrix.CreateRotationY((float)(Math.PI)) * Matrix.CreateTranslation(actualPos) *
                    Matrix.CreateLookAt(cameraPos,
                                    cameraLookAt,
                                    Vector3.Up);
            
            foreach (ModelMesh mesh in numberTwo.Meshes)
            {
                foreach (SkinnedEffect effect in mesh.Effects)
                {
                    effect.SetBoneTransforms(transforms);
                    effect.View = view;
                    effect.Projection = projection;
                }
                mesh.Draw();
            }

            //Draw the arrow
            Matrix[] transforms1 = new Matrix[arrow.Bones.Count];
            // The arrow is not skinned, so it uses its absolute bone transforms with a world
            // matrix. It is drawn at arrowPos on every call.
            arrow.CopyAbsoluteBoneTransformsTo(transforms1);
            foreach (ModelMesh meshArrow in arrow.Meshes)
            {
                foreach (BasicEffect arrowEffect in meshArrow.Effects)
                {
                    // The arrow is scaled to half size before being moved to arrowPos.
                    arrowEffect.World = transforms1[meshArrow.ParentBone.Index] * Matrix.CreateScale(.5f) * Matrix.CreateTranslation(arrowPos);
                    arrowEffect.View = Matrix.CreateLookAt(cameraPos, cameraLookAt, Vector3.Up);
                    arrowEffect.Projection = Matrix.CreatePerspectiveFieldOfView(MathHelper.ToRadians(45.0f), aspectRatio, 1.0f, farPlaneDist);
                }
                meshArrow.Draw();
            }
        }
    }
}
