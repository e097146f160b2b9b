/*
 * Runs a staged boss encounter: two swaying wagons, each with two shields, and a lead vehicle
 * carrying a horse and the numberTwo rider. load must be called before Update or draw, because
 * both use the models, the animation players and the sounds it creates. Each Update call advances
 * a numbered state machine: state 0 lays out positions, states 1 to 3 let the projectile score
 * hits on shields and then on the rider, and states 4 to 6 play out the defeat and pin everything
 * in place. The draw method renders whatever the state machine last left in the position fields
 * and hit flags.
 */
#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;
using SkinnedModel;
#endregion

namespace JoustingGame
{
    /// <summary>
    /// This is a game component that implements IUpdateable.
    /// </summary>
    public class Boss2 : Microsoft.Xna.Framework.GameComponent
    {
        /// <summary>
        /// Reference point for the encounter; state 0 places the wagons and lead vehicle relative
        /// to its Z, and states 5 and 6 overwrite its Z with a fixed value.
        /// </summary>
        public Vector3 activeBossPos;
        public Vector3 waggon1pos;
        public Vector3 waggon2pos;
        public Vector3 leadCarPos;

        /// <summary>
        /// Shield centres, recomputed each frame as fixed offsets from their wagon: 8 to either
        /// side in X, 22 up and 15 back in Z.
        /// </summary>
        private Vector3 shieldPosL1;
        private Vector3 shieldPosR1;
        private Vector3 shieldPosL2;
        private Vector3 shieldPosR2;

        /// <summary>
        /// Rider position, kept 12 above and 10 behind leadCarPos until state 4 lets it fly off on
        /// its own.
        /// </summary>
        private Vector3 numberTwoPos;

        /// <summary>
        /// Filled in from outside this class; stage 1 needs entries 0 and 1 set, and stage 2 needs
        /// entries 2, 3 and 4.
        /// </summary>
        public bool[] archersBested = new bool[5];
        /// <summary>
        /// Each flag makes its shield scoreable only once and also hides that shield in draw.
        /// </summary>
        bool hitShieldL1;
        bool hitShieldR1;
        bool hitShieldL2;
        bool hitShieldR2;

        Model waggon;
        Model waggonDoor;
        Model shield;

        Model horse;
        Model numberTwo;
        AnimationPlayer animationPlayerHorse;
        AnimationPlayer animationPlayer;

        /// <summary>
        /// Side-to-side sway of whichever vehicle the current state is driving. Starting from 75
        /// and 0.5, the vehicle moves +0.5 per frame for 76 frames (38 units), then reverses at
        /// 0.75 of the speed (-0.375) for 151 frames, so each swing is damped and reversed.
        /// </summary>
        int moveCounter = 75;
        float moveDir = 0.5f;

        SoundEffect shieldHit;
        SoundEffect victory;

        /// <summary>
        /// Far clip distance used for every projection matrix in draw; it must be set before draw,
        /// since a value of zero gives no valid projection.
        /// </summary>
        public float farPlaneDist;
        public bool playHit = false;

        int finishCounter = 0;

        /// <summary>
        /// Encounter stage: 0 layout, 1 wagon 1 stage, 2 wagon 2 stage, 3 rider stage, 4 rider
        /// falling, 5 timed finish hold, 6 final hold.
        /// </summary>
        public int state = 0;
        /// <summary>
        /// Extra rotation about X added to the rider in draw; it only grows in state 4.
        /// </summary>
        float roll = 0.0f;

        public Boss2(Game game)
            : base(game)
        {
        }

        /// <summary>
        /// Allows the game component to perform any initialization it needs to before starting
        /// to run.  This is where it can query for any required services and load content.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
        }

        /// <summary>
        /// Loads every model and sound and starts both skinned animations looping on their first
        /// clip. It either returns true or throws, so the result carries no failure case.
        /// </summary>
        public bool load()
        {
            waggon = Game.Content.Load<Model>(@"Models\Bosses\boss2Waggon");
            shield = Game.Content.Load<Model>(@"Models\Scenery\yellowShield");

            horse = Game.Content.Load<Model>(@"Models\Characters\commonHorse");
            // Skinned models carry their animation data in Tag; the AnimationPlayer cannot be
            // built without it, so a model lacking it stops loading here.
            SkinningData skinningDataHorse = horse.Tag as SkinningData;
            if (skinningDataHorse == null)
                throw new InvalidOperationException("This model does not contain a SkinningData tag.");

            // Look up our walk animation clip.
            AnimationClip gallopS = skinningDataHorse.AnimationClips["Default Take"];

            // Start playing the walk animation.
            animationPlayerHorse = new AnimationPlayer(skinningDataHorse);
            animationPlayerHorse.StartClip(gallopS);

            numberTwo = Game.Content.Load<Model>(@"Models\Characters\NumberTwoRiding");
            SkinningData skinningData = numberTwo.Tag as SkinningData;
            if (skinningData == null)
                throw new InvalidOperationException("This model does not contain a SkinningData tag.");

            // Look up our walk animation clip.
            AnimationClip gallop = skinningData.AnimationClips["Default Take"];

            // Start playing the walk animation.
            animationPlayer = new AnimationPlayer(skinningData);
            animationPlayer.StartClip(gallop);

            shieldHit = Game.Content.Load<SoundEffect>(@"sounds\swordHit");
            victory = Game.Content.Load<SoundEffect>(@"sounds\redGoal");

            return true;
        }

        private void lightModels()
        { 
        }

        /// <summary>
        /// Returns the encounter to state 0 and restores the sway and finish counters to their
        /// starting values. Positions are not touched here, because state 0 rebuilds them on the
        /// next Update.
        /// </summary>
        public void reset()
        {
            state = 0;

            hitShieldL1 = false;
            hitShieldR1 = false;
            hitShieldL2 = false;
            hitShieldR2 = false;
            moveCounter = 75;
            moveDir = 0.5f;
            roll = 0.0f;

            finishCounter = 0;
        }

        /// <summary>
        /// Advances the encounter by one frame. The state blocks are separate if statements rather
        /// than else-if, so when a block raises state, the next block also runs in that same frame.
        /// score and bossHealth are changed through their ref parameters.
        /// </summary>
        public void Update(GameTime gameTime, 
            Vector3 knightPos,
            Vector3 projectilePos, Vector3 projectileDirection,
            ref int health, ref int score, ref int bossHealth)
        {
            if (state == 0)
            {
                // Positions are rebuilt from activeBossPos on the first frame after reset. Only X
                // and Z are set, so Y keeps whatever value it had. The wagons are spaced 200 apart
                // in Z, with the rider's vehicle in front.
                waggon1pos.X = 0;
                waggon1pos.Z = activeBossPos.Z + 600;

                waggon2pos.X =  0;
                waggon2pos.Z = activeBossPos.Z + 800;

                leadCarPos.X = 0;
                leadCarPos.Z = activeBossPos.Z + 1000;

                // With Y unchanged, shields sit 8 to each side of the wagon, 22 up and 15 back in
                // Z; for example, a wagon at (0, 0, 600) puts shieldPosL1 at (8, 22, 585).
                shieldPosL1.X = waggon1pos.X + 8;
                shieldPosL1.Y = waggon1pos.Y + 22;
                shieldPosL1.Z = waggon1pos.Z - 15;

                shieldPosR1.X = waggon1pos.X - 8;
                shieldPosR1.Y = waggon1pos.Y + 22;
                shieldPosR1.Z = waggon1pos.Z - 15;

                shieldPosL2.X = waggon2pos.X + 8;
                shieldPosL2.Y = waggon2pos.Y + 22;
                shieldPosL2.Z = waggon2pos.Z - 15;

                shieldPosR2.X = waggon2pos.X - 8;
                shieldPosR2.Y = waggon2pos.Y + 22;
                shieldPosR2.Z = waggon2pos.Z - 15;

                // The rider rides 12 above and 10 behind the lead vehicle.
                numberTwoPos.X = leadCarPos.X;
                numberTwoPos.Y = leadCarPos.Y + 12;
                numberTwoPos.Z = leadCarPos.Z - 10;

                // Moving to state 1 here lets the state 1 block run in this same frame.
                state++;
            }

            if (state == 1)
            {
                // Once both wagon-1 shields and archers 0 and 1 are done, the sway is reset to
                // -1.0 for 75 frames. Because the code below still runs this frame, wagon 1 takes
                // one step with the new direction before state 2 takes over moveDir for wagon 2.
                if (hitShieldL1 && hitShieldR1 && archersBested[0] && archersBested[1])
                {
                    state++;
                    moveCounter = 75;
                    moveDir = -1.0f;
                }

                // Only wagon 1 sways in this state; the other vehicles keep X = 0.
                moveCounter--;
                waggon1pos.X += moveDir;
                if (moveCounter < 0)
                {
                    moveDir = -moveDir * 0.75f;
                    moveCounter = 150;
                }

                // The wagons move forward more slowly while wagon 1 is ahead of activeBossPos, and
                // catch up at 1.0 per frame once behind it. All three vehicles move together so
                // their spacing is kept.
                if (waggon1pos.Z > activeBossPos.Z)
                {
                    waggon1pos.Z += 0.6f;
                    waggon2pos.Z += 0.6f;
                    leadCarPos.Z += 0.6f;

                }
                else
                {
                    waggon1pos.Z += 1.0f;
                    waggon2pos.Z += 1.0f;
                    leadCarPos.Z += 1.0f;
                }

                // Shield positions follow the wagons every frame so that the hit tests below use
                // this frame's positions.
                shieldPosL1.X = waggon1pos.X + 8;
                shieldPosL1.Y = waggon1pos.Y + 22;
                shieldPosL1.Z = waggon1pos.Z - 15;

                shieldPosR1.X = waggon1pos.X - 8;
                shieldPosR1.Y = waggon1pos.Y + 22;
                shieldPosR1.Z = waggon1pos.Z - 15;

                shieldPosL2.X = waggon2pos.X + 8;
                shieldPosL2.Y = waggon2pos.Y + 22;
                shieldPosL2.Z = waggon2pos.Z - 15;

                shieldPosR2.X = waggon2pos.X - 8;
                shieldPosR2.Y = waggon2pos.Y + 22;
                shieldPosR2.Z = waggon2pos.Z - 15;


                // The test passes when the shield's Z plane lies between the projectile's position
                // one step earlier (projectilePos - projectileDirection) and its current position.
                // Both comparisons can only hold when projectileDirection.Z is positive, so the
                // division below never divides by zero or a negative.
                if (!hitShieldL1)
                {
                    if (shieldPosL1.Z < projectilePos.Z &&
                        shieldPosL1.Z > projectilePos.Z - projectileDirection.Z)
                    {
                        // t is how far back along the last step the shield plane lies. For
                        // example, with the projectile at Z 620, a step of Z 10 and the shield at
                        // Z 615, t is 0.5, so the crossing point is half a step back in X and Y.
                        float t = (projectilePos.Z - shieldPosL1.Z) / projectileDirection.Z;
                        Vector3 boltProject = new Vector3();
                        boltProject.X = projectilePos.X - t * projectileDirection.X;
                        boltProject.Y = projectilePos.Y - t * projectileDirection.Y;
                        boltProject.Z = shieldPosL1.Z;

                        // This is the squared distance in the XY plane, so the test against 50
                        // means the bolt passed within about 7.07 units of the shield centre.
                        float distance = (float)(Math.Pow(boltProject.X - shieldPosL1.X, 2) +
                                Math.Pow(boltProject.Y - shieldPosL1.Y, 2));

                        if (distance < 50.0f)
                        {
                            hitShieldL1 = true;
                            shieldHit.Play();
                            score++;
                        }
                    }

                }

                // Same crossing test as the left shield, applied to the right shield of wagon 1.
                if (!hitShieldR1)
                {
                    if (shieldPosR1.Z < projectilePos.Z &&
                        shieldPosR1.Z > projectilePos.Z - projectileDirection.Z)
                    {
                        float t = (projectilePos.Z - shieldPosR1.Z) / projectileDirection.Z;
                        Vector3 boltProject = new Vector3();
                        boltProject.X = projectilePos.X - t * projectileDirection.X;
                        boltProject.Y = projectilePos.Y - t * projectileDirection.Y;
                        boltProject.Z = shieldPosR1.Z;

                        float distance = (float)(Math.Pow(boltProject.X - shieldPosR1.X, 2) +
                                Math.Pow(boltProject.Y - shieldPosR1.Y, 2));

                        if (distance < 50.0f)
                        {
                            hitShieldR1 = true;
                            shieldHit.Play();
                            score++;
                        }
                    }
                }

                numberTwoPos.X = leadCarPos.X;
                numberTwoPos.Y = leadCarPos.Y + 12;
                numberTwoPos.Z = leadCarPos.Z - 10;
            }

            if (state == 2)
            {
                // Stage 2 ends once both wagon-2 shields and archers 2, 3 and 4 are done; the lead
                // vehicle then sways starting at -3.0.
                if (hitShieldL2 && hitShieldR2 && archersBested[2] 
                    && archersBested[3] && archersBested[4])
                {
                    state++;
                    moveDir = -3.0f;
                    moveCounter = 75;
                }

                // In this state moveDir drives wagon 2, carrying on from the -1.0 that state 1 set
                // when it ended.
                moveCounter--;
                waggon2pos.X += moveDir;
                if (moveCounter < 0)
                {
                    moveDir = -moveDir * 0.75f;
                    moveCounter = 150;
                }

                // Wagon 1 has been beaten, so it drifts out of the way at +1.0 in X per frame,
                // capped at 500, while creeping forward at 0.4. Only wagon 2 and the lead vehicle
                // use the slow and catch-up speeds keyed to activeBossPos.
                if (waggon2pos.Z > activeBossPos.Z)
                {
                    waggon1pos.Z += 0.4f;
                    waggon1pos.X += 1.0f;
                    if (waggon1pos.X > 500) waggon1pos.X = 500;

                    waggon2pos.Z += 0.6f;
                    leadCarPos.Z += 0.6f;

                }
                else
                {
                    waggon1pos.Z += 0.4f;
                    waggon1pos.X += 1.0f;
                    if (waggon1pos.X > 500) waggon1pos.X = 500;
                    waggon2pos.Z += 1.0f;
                    leadCarPos.Z += 1.0f;
                }

               shieldPosL2.X = waggon2pos.X + 8;
                shieldPosL2.Y = waggon2pos.Y + 22;
                shieldPosL2.Z = waggon2pos.Z - 15;

                shieldPosR2.X = waggon2pos.X - 8;
                shieldPosR2.Y = waggon2pos.Y + 22;
                shieldPosR2.Z = waggon2pos.Z - 15;


                // Same crossing test and 50 threshold as in state 1, now against the wagon-2
                // shields.
                if (!hitShieldL2)
                {
                    if (shieldPosL2.Z < projectilePos.Z &&
                        shieldPosL2.Z > projectilePos.Z - projectileDirection.Z)
                    {
                        float t = (projectilePos.Z - shieldPosL2.Z) / projectileDirection.Z;
                        Vector3 boltProject = new Vector3();
                        boltProject.X = projectilePos.X - t * projectileDirection.X;
                        boltProject.Y = projectilePos.Y - t * projectileDirection.Y;
                        boltProject.Z = shieldPosL2.Z;

                        float distance = (float)(Math.Pow(boltProject.X - shieldPosL2.X, 2) +
                                Math.Pow(boltProject.Y - shieldPosL2.Y, 2));

                        if (distance < 50.0f)
                        {
                            hitShieldL2 = true;
                            shieldHit.Play();
                            score++;
                        }
                    }

                }

                if (!hitShieldR2)
                {
                    if (shieldPosR2.Z < projectilePos.Z &&
                        shieldPosR2.Z > projectilePos.Z - projectileDirection.Z)
                    {
                        float t = (projectilePos.Z - shieldPosR2.Z) / projectileDirection.Z;
                        Vector3 boltProject = new Vector3();
                        boltProject.X = projectilePos.X - t * projectileDirection.X;
                        boltProject.Y = projectilePos.Y - t * projectileDirection.Y;
                        boltProject.Z = shieldPosR2.Z;

                        float distance = (float)(Math.Pow(boltProject.X - shieldPosR2.X, 2) +
                                Math.Pow(boltProject.Y - shieldPosR2.Y, 2));

                        if (distance < 50.0f)
                        {
                            hitShieldR2 = true;
                            shieldHit.Play();
                            score++;
                        }
                    }
                }

                numberTwoPos.X = leadCarPos.X;
                numberTwoPos.Y = leadCarPos.Y + 12;
                numberTwoPos.Z = leadCarPos.Z - 10;
            }

            if (state == 3)
            {
                // The lead vehicle sways with a decay of 0.8 per reversal; for example, -3.0
                // becomes 2.4 after 76 frames.
                moveCounter--;
                leadCarPos.X += moveDir;
                if (moveCounter < 0)
                {
                    moveDir = -moveDir * 0.8f;
                    moveCounter = 150;
                }

                // Wagon 2 now drifts aside to X 500 the way wagon 1 did, while the lead vehicle
                // keeps the slow and catch-up speeds.
                if (leadCarPos.Z > activeBossPos.Z)
                {
                    waggon2pos.Z += 0.4f;
                    waggon2pos.X += 1.0f;
                    if (waggon2pos.X > 500) waggon2pos.X = 500;

                    leadCarPos.Z += 0.6f;

                }
                else
                {
                    waggon2pos.Z += 0.4f;
                    waggon2pos.X += 1.0f;
                    if (waggon2pos.X > 500) waggon2pos.X = 500;
                    leadCarPos.Z += 1.0f;
                }

              
                numberTwoPos.X = leadCarPos.X;
                numberTwoPos.Y = leadCarPos.Y + 12;
                numberTwoPos.Z = leadCarPos.Z - 10;



                // Same crossing test as for the shields, but against the rider and with no hit
                // flag, so every crossing frame scores.
                if (numberTwoPos.Z < projectilePos.Z &&
                    numberTwoPos.Z > projectilePos.Z - projectileDirection.Z)
                {
                    float t = (projectilePos.Z - numberTwoPos.Z) / projectileDirection.Z;
                    Vector3 boltProject = new Vector3();
                    boltProject.X = projectilePos.X - t * projectileDirection.X;
                    boltProject.Y = projectilePos.Y - t * projectileDirection.Y;
                    boltProject.Z = numberTwoPos.Z;
                    
                    float distance = (float)(Math.Pow(boltProject.X - numberTwoPos.X, 2) +
                            Math.Pow(boltProject.Y - numberTwoPos.Y, 2));

                    // A squared distance under 100 means the bolt passed within 10 units, a wider
                    // target than the shields. Each hit takes 10 from bossHealth, so a boss at 30
                    // falls after three hits.
                    if (distance < 100.0f)
                     {
                         score++;
                         bossHealth -= 10;
                         shieldHit.Play();
                     }
                }

                // Any value of 0 or below ends the rider stage.
                if (bossHealth < 1)
                    state++;
                   
            }

            // The rider detaches: it drifts up, sideways and slowly forward while rolling 0.1
            // radians per frame, and the lead vehicle races ahead at 3.0 per frame.
            if (state == 4)
            {
                numberTwoPos.Z += 0.3f;
                numberTwoPos.X -= 0.2f;
                numberTwoPos.Y += 0.2f;
                roll += 0.1f;

                leadCarPos.Z += 3.0f;

                // The knight passing the falling rider's Z ends the fall and plays the victory
                // sound once, because state moves on immediately.
                if (knightPos.Z > numberTwoPos.Z)
                {
                    state++;
                    victory.Play();
                }
            }

            // Pins all vehicles to fixed Z positions for 121 Update calls (finishCounter going
            // from 0 to 121) before state 6.
            if (state == 5)
            {
                activeBossPos.Z = 1300;
                numberTwoPos.Z = 1250;
                leadCarPos.Z = 1200;
                waggon2pos.Z = 1150;
                waggon1pos.Z = 1100;

                finishCounter++;

                if (finishCounter > 120) state++;
            }

            // Final resting state; it keeps reasserting the same fixed Z positions and never moves
            // on.
            if (state == 6)
            {
                activeBossPos.Z = 1300;
                numberTwoPos.Z = 1250;
                leadCarPos.Z = 1200;
                waggon2pos.Z = 1150;
                waggon1pos.Z = 1100;
            }


            // Both animations advance by real elapsed time, loop (true), and are rooted at the
            // identity matrix, because placement happens in draw.
            animationPlayerHorse.Update(gameTime.ElapsedGameTime, true, Matrix.Identity);
            animationPlayer.Update(gameTime.ElapsedGameTime, true, Matrix.Identity);
            base.Update(gameTime);
        }

        /// <summary>
        /// Renders the horse, the rider, both wagons and any unhit shields from the given camera.
        /// It uses a 45-degree perspective whose far plane is farPlaneDist.
        /// </summary>
        public void draw(Vector3 cameraPos, Vector3 cameraLookAt, float aspectRatio)
        {
            // skinning manager
            Matrix[] boneTransforms = animationPlayerHorse.GetSkinTransforms();
            // The horse is offset (0, 8, 3) from the lead vehicle. That offset, the vehicle
            // position and the camera look-at are combined into one matrix, which is assigned to
            // the effect's View.
            Matrix world = Matrix.CreateTranslation(new Vector3(0, 8, 3)) *
                Matrix.CreateTranslation(leadCarPos) *
                Matrix.CreateLookAt(cameraPos,
                          cameraLookAt, Vector3.Up);

            // Near plane 1 for the skinned models, while the wagons below use 0.1.
            Matrix projection = Matrix.CreatePerspectiveFieldOfView(
                    MathHelper.ToRadians(45), aspectRatio, 1, farPlaneDist);

            foreach (ModelMesh mesh in horse.Meshes)
            {
                foreach (SkinnedEffect effect in mesh.Effects)
                {
                    effect.SetBoneTransforms(boneTransforms);
                    // set the matrices
                    effect.View = world;
                    effect.Projection = projection;
                }
                mesh.Draw();
            }

            boneTransforms = animationPlayer.GetSkinTransforms();
            // The rider's model is turned -90 degrees about X to stand upright, plus roll, which
            // only grows in state 4. It is then placed at numberTwoPos and combined with the
            // camera into View, as the horse is.
            Matrix worldSol = Matrix.CreateRotationX(-MathHelper.Pi / 2.0f + roll) *
                Matrix.CreateTranslation(numberTwoPos) *
                Matrix.CreateLookAt(cameraPos,
                          cameraLookAt, Vector3.Up);

            foreach (ModelMesh mesh in numberTwo.Meshes)
            {
                foreach (SkinnedEffect effect in mesh.Effects)
                {
                    effect.SetBoneTransforms(boneTransforms);
                    // set the matrices
                    effect.View = worldSol;
                    effect.Projection = projection;
                }
                mesh.Draw();
            }

            // One wagon model is drawn twice, first at waggon1pos and then at waggon2pos, using
            // the same bone transforms.
            Matrix[] transforms = new Matrix[waggon.Bones.Count];
            waggon.CopyAbsoluteBoneTransformsTo(transforms);
            foreach (ModelMesh mesh in waggon.Meshes)
            {
                foreach (BasicEffect effect in mesh.Effects)
                {
                    // XNA matrices apply left to right: the bone transform comes first, then -90
                    // degree turns about X and Y to orient the wagon, then the move to its
                    // position.
                    effect.World = transforms[mesh.ParentBone.Index] *
                        Matrix.CreateRotationX(-MathHelper.Pi / 2.0f) *
                        Matrix.CreateRotationY(-MathHelper.Pi / 2.0f) *
                        Matrix.CreateTranslation(waggon1pos);
                    effect.View =
                        Matrix.CreateLookAt(cameraPos,
                        cameraLookAt, Vector3.Up);
                    effect.Projection =
                        Matrix.CreatePerspectiveFieldOfView(
                        MathHelper.ToRadians(45f), aspectRatio,
                       0.1f, farPlaneDist);
                }

                mesh.Draw();
            }

            foreach (ModelMesh mesh in waggon.Meshes)
            {
                foreach (BasicEffect effect in mesh.Effects)
                {
                    effect.World = transforms[mesh.ParentBone.Index] *
                        Matrix.CreateRotationX(-MathHelper.Pi / 2.0f) *
                        Matrix.CreateRotationY(-MathHelper.Pi / 2.0f) *
                        Matrix.CreateTranslation(waggon2pos);
                    effect.View =
                        Matrix.CreateLookAt(cameraPos,
                        cameraLookAt, Vector3.Up);
                    effect.Projection =
                        Matrix.CreatePerspectiveFieldOfView(
                        MathHelper.ToRadians(45f), aspectRatio,
                       0.1f, farPlaneDist);
                }

                mesh.Draw();
            }

            // The shield bone transforms are copied into the same array used for the wagon, and
            // all four shields share them.
            shield.CopyAbsoluteBoneTransformsTo(transforms);

            // A shield is hidden once its hit flag is set. Each shield is scaled to 0.3 and placed
            // at its current position from Update.
            if (!hitShieldL1)
            {
                foreach (ModelMesh mesh in shield.Meshes)
                {
                    foreach (BasicEffect effect in mesh.Effects)
                    {
                        effect.World = transforms[mesh.ParentBone.Index] *
                    Matrix.CreateScale(0.3f) * Matrix.CreateTranslation(shieldPosL1);
                        effect.View = Matrix.CreateLookAt(cameraPos,
                              cameraLookAt, Vector3.Up);
                        effect.Projection = Matrix.CreatePerspectiveFieldOfView(
                                MathHelper.ToRadians(45f), aspectRatio, 1f,
                                farPlaneDist);
                    }

                    mesh.Draw();
                }
            }

            if (!hitShieldR1)
            {
                foreach (ModelMesh mesh in shield.Meshes)
                {
                    foreach (BasicEffect effect in mesh.Effects)
                    {
                        effect.World = transforms[mesh.ParentBone.Index] *
                            Matrix.CreateScale(0.3f) *
                            Matrix.CreateTranslation(shieldPosR1);
                        effect.View = Matrix.CreateLookAt(cameraPos,
                              cameraLookAt, Vector3.Up);
                        effect.Projection = Matrix.CreatePerspectiveFieldOfView(
                                MathHelper.ToRadians(45f), aspectRatio, 1f,
                                farPlaneDist);
                    }

                    mesh.Draw();
                }
            }
            if (!hitShieldL2)
            {
                foreach (ModelMesh mesh in shield.Meshes)
                {
                    foreach (BasicEffect effect in mesh.Effects)
                    {
                        effect.World = transforms[mesh.ParentBone.Index] *
                            Matrix.CreateScale(0.3f) *
                            Matrix.CreateTranslation(shieldPosL2);
                        effect.View = Matrix.CreateLookAt(cameraPos,
                              cameraLookAt, Vector3.Up);
                        effect.Projection = Matrix.CreatePerspectiveFieldOfView(
                                MathHelper.ToRadians(45f), aspectRatio, 1f,
                                farPlaneDist);
                    }

                    mesh.Draw();
                }
            }
            if (!hitShieldR2)
            {
                foreach (ModelMesh mesh in shield.Meshes)
                {
                    foreach (BasicEffect effect in mesh.Effects)
                    {
                        effect.World = transforms[mesh.ParentBone.Index] *
                            Matrix.CreateScale(0.3f) *
                            Matrix.CreateTranslation(shieldPosR2);
                        effect.View = Matrix.CreateLookAt(cameraPos,
                              cameraLookAt, Vector3.Up);
                        effect.Projection = Matrix.CreatePerspectiveFieldOfView(
                                MathHelper.ToRadians(45f), aspectRatio, 1f,
                                farPlaneDist);
                    }

                    mesh.Draw();
                }
            }

        }
        
    }
}
