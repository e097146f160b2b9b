/*
 * Runs one pair of rolling balls, each carrying a rider, as a single enemy group. load must run
 * first: it binds the models and starts the two shared animation clips. set then places the pair
 * for a level and group and arms it. Each Update rolls the balls toward the knight, tests the
 * projectile against the riders, charges the knight when a ball reaches him and adds to the score.
 * draw renders the balls and the unbeaten riders, and the owner reads playHit and rewrites ballPos
 * Y after each Update.
 */
using System;
using Microsoft.Xna.Framework; //making use of XNA
using Microsoft.Xna.Framework.Graphics;
using SkinnedModel;



namespace JoustingGame {
    public class DeathRollers:Microsoft.Xna.Framework.GameComponent {


        AnimationPlayer animationPlayerMan; //all the squad men are clones and share the same animation player
        AnimationPlayer animationPlayerBall; //all the squad men are clones and share the same animation player

        /// <summary>
        /// Gates both Update and draw. It is false until set runs and is cleared once the knight is
        /// more than 20 units past ballPos[1], so a group acts for a single pass after each set.
        /// </summary>
        bool on=false;

        /// <summary>
        /// Rider positions are recomputed every Update from the balls, 15 units above each.
        /// </summary>
        public Vector3[] manPos=new Vector3[2];
        public Vector3[] ballPos=new Vector3[2];
        /// <summary>
        /// Yaw per rider, used in draw. Nothing in this class writes it, so it stays 0 unless the
        /// owner sets it.
        /// </summary>
        public float[] rot=new float[2];

        /// <summary>
        /// Marks a rider unseated by the projectile; from then on it is neither tested, steered nor
        /// drawn.
        /// </summary>
        public bool[] bested = new bool[2];
        /// <summary>
        /// Marks a ball that has reached the knight, so each ball charges at most once per set,
        /// whether it hits or misses.
        /// </summary>
        public bool[] hasStruck = new bool[2];
        /// <summary>
        /// Raised when a ball damages the knight; the owner plays its own effects and clears it.
        /// </summary>
        public bool playHit=false;
        /// <summary>
        /// Stays true until both riders are bested, so the squad bonus is paid once per set.
        /// </summary>
        bool isSquad;

        int level, group;
        Random random;

        modelKit models;

        /// <summary>
        /// Roll angle in radians shared by both balls; Update winds it down and wraps it.
        /// </summary>
        float ballSpin;

        /// <summary>
        /// Far clip distance for the projections in draw; the owner assigns it after load.
        /// </summary>
        public float farPlaneDist;

        public DeathRollers(Game game)
            : base(game) {
        }

        /// <summary>
        /// Coordinates are fixed per level and group. A pair not listed below keeps its previous
        /// ballPos but is still switched on. In Level6 the owner overwrites Y from the terrain
        /// every frame, so only X and Z decide placement there.
        /// </summary>
        public void set(int l, int g) {

            level = l;
            group = g;

            if (level == 1) {
                if (group == 1) {
                    ballPos[0].X = 0;
                    ballPos[0].Y = -350;
                    ballPos[0].Z = 3311;
                    ballPos[1].X = 100;
                    ballPos[1].Y = -352;
                    ballPos[1].Z = 3311 + 52;
                }
                if (group == 2) {
                    ballPos[0].X = 0 + 64;
                    ballPos[0].Y = -350 + 69;
                    ballPos[0].Z = 5311 + 186;
                    ballPos[1].X = -39;
                    ballPos[1].Y = -352 + 85;
                    ballPos[1].Z = 5311 + 52 + 240;
                }
            }
            if (level == 2) {
                if (group == 1) {
                    ballPos[0].X = 70;
                    ballPos[0].Y = 0;
                    ballPos[0].Z = 4782;
                    ballPos[1].X = 153;
                    ballPos[1].Y = 0;
                    ballPos[1].Z = 4782 + 28;
                }
            }

            
            if (level == 5) {
                if (group == 1) {
                    ballPos[1].X = -133 - 54;
                    ballPos[1].Y = 0;
                    ballPos[1].Z = 5064;
                    ballPos[0].X = -133 + 79;
                    ballPos[0].Y = -22 + 22;
                    ballPos[0].Z = 5064 - 106;
                }

            } 

            if(level==6){
                if (group == 1) {
                    ballPos[1].X = -8;
                    ballPos[1].Y = -263 - 153;
                    ballPos[1].Z = 3806 + 630 + 28;
                    ballPos[0].X = 8 + 92;
                    ballPos[0].Y = -253 - 163;
                    ballPos[0].Z = 3806 + 630 - 22;
                }
                if (group == 2) { 
                    ballPos[0].X = -199;
                    ballPos[0].Y = -423;
                    ballPos[0].Z = 8241;
                    ballPos[1].X = -120;
                    ballPos[1].Y = -263 -153 + 11;
                    ballPos[1].Z = 8307;
                }
                if (group == 3) {
                    ballPos[1].X = 189;
                    ballPos[1].Y = -301;
                    ballPos[1].Z = 7922;
                    ballPos[0].X = 135;
                    ballPos[0].Y = -326;
                    ballPos[0].Z = 8326 - 462;
                }
            }

            // Clearing these lets a group placed again strike, be unseated and pay its squad bonus
            // anew.
            bested[0] = false;
            bested[1] = false;
            hasStruck[0] = false;
            hasStruck[1] = false;
            on = true;
            isSquad = true;
           

           
        }

        public override void Initialize() {
            base.Initialize();
        }

        /// <summary>
        /// Binds the model kit and starts the "Default Take" clip on one player for the rider model
        /// and one for the ball model. It throws if either model lacks skinning data. It must
        /// precede Update and draw, which both use these players.
        /// </summary>
        public bool load(ref modelKit m) {


            models = m;

            random = new Random();


            SkinningData skinningDataMan = models.man.Tag as SkinningData;
            if (skinningDataMan == null)
                throw new InvalidOperationException("This model does not contain a SkinningData tag.");

            AnimationClip clipMan = skinningDataMan.AnimationClips["Default Take"];
            animationPlayerMan = new AnimationPlayer(skinningDataMan);
            animationPlayerMan.StartClip(clipMan);

            SkinningData skinningDataBall = models.ball.Tag as SkinningData;
            if (skinningDataBall == null)
                throw new InvalidOperationException("This model does not contain a SkinningData tag.");

            AnimationClip clipBall = skinningDataBall.AnimationClips["Default Take"];
            animationPlayerBall = new AnimationPlayer(skinningDataBall);
            animationPlayerBall.StartClip(clipBall);


            return true;
        }

        /// <summary>
        /// Nothing moves or scores while on is false. health and score are the caller's running
        /// totals, changed in place.
        /// </summary>
        public void Update(GameTime gameTime, Vector3 knightPos, Vector3 projectilePos, Vector3 projectileDirection, ref int health, ref int score) {

            if (on) {

                // Turning off here still lets the rest of this frame run; the group goes quiet
                // from the next call.
                if (knightPos.Z > ballPos[1].Z + 20) {
                    on = false;
                }



                // Riders follow the balls as they stand now. The owner lifts the balls onto the
                // terrain after Update, so rider Y lags by one frame.
                manPos[0].X = ballPos[0].X;
                manPos[0].Y = ballPos[0].Y + 15;
                manPos[0].Z = ballPos[0].Z;

                manPos[1].X = ballPos[1].X ;
                manPos[1].Y = ballPos[1].Y + 15;
                manPos[1].Z = ballPos[1].Z;

                // set the skinning transforms defining the model's current animation pose
                animationPlayerMan.Update(gameTime.ElapsedGameTime, true, Matrix.Identity);
                animationPlayerBall.Update(gameTime.ElapsedGameTime, true, Matrix.Identity);


                // While a ball is more than 1 unit ahead of the knight and within 1000, it rolls 1
                // unit toward him per Update. Within 300, an unbeaten rider also steers X by 0.5,
                // with a dead zone from knight.X to knight.X+6. For example, a ball at X 20 with
                // the knight at 10: since 20 > 16, X drops to 19.5.
                for (int i = 0; i < 2; i++) {

             
                
                    if (ballPos[i].Z > knightPos.Z + 1) {
                        if (ballPos[i].Z < knightPos.Z + 1000) {
                            ballPos[i].Z -= 1;

                            if (!bested[i]) { // octi zigzag
                                if (ballPos[i].Z < knightPos.Z + 300) {
                                    if (ballPos[i].X > knightPos.X + 6) {
                                        ballPos[i].X -= 0.5f;
                                    }
                                    if (ballPos[i].X < knightPos.X) {
                                        ballPos[i].X += 0.5f;
                                    }
                                }
                            }
                        }
                        
                        
                    } else {
                        
                        // A ball counts once when it reaches the knight. A squared X gap under 200
                        // means |dx| is below about 14.1; for example, dx 14 gives 196, a hit
                        // costing 5 health.
                        if (!hasStruck[i]) {
                            hasStruck[i] = true;
                            if (Math.Pow(ballPos[i].X - knightPos.X, 2) < 200) {
                                models.swordHit.Play();
                                playHit = true;
                                health -= 5;
                            }
                        }
                        
                        
                    }
                    
                }
                for (int i = 0; i < 2; i++) {
                    if (!bested[i]) {
                        // The projectile's last step runs from projectilePos - projectileDirection
                        // to projectilePos, and this asks whether the rider's Z lies inside that
                        // step. If direction Z is zero or negative the range is empty, so the
                        // division below never sees zero.
                        if (manPos[i].Z < projectilePos.Z && manPos[i].Z > projectilePos.Z - projectileDirection.Z) {
                            // t is the fraction of the step to back off to reach the rider's Z
                            // plane. For example, projectile Z 110, direction Z 20 and rider Z 100
                            // give t 0.5, the step's midpoint.
                            float t = (projectilePos.Z - manPos[i].Z) / projectileDirection.Z;
                            Vector3 closestPos = new Vector3();
                            closestPos.X = projectilePos.X - t * projectileDirection.X;
                            closestPos.Y = projectilePos.Y - t * projectileDirection.Y;
                            closestPos.Z = manPos[i].Z;
                            float distSquared = (float)(Math.Pow(closestPos.X - manPos[i].X, 2) + Math.Pow(closestPos.Y - manPos[i].Y, 2));

                            // A squared distance below 64 means the projectile passed within 8
                            // units of the rider in X and Y; each rider scores 2 once.
                            if (distSquared < 64) {
                                score += 2;
                                bested[i] = true;
                                models.baddieHit.Play();
                            }
                        }
                    }
                }
                // Pays 5 once both riders are down, in whatever order they fell.
                if (isSquad) {
                    if (bested[1] && bested[0]) {
                        score += 5;
                        models.squadKill.Play();
                        isSquad = false;
                    }

                }

                // Wraps from below zero back to 2π, keeping the angle in that range.
                ballSpin -= 0.05f;
                if (ballSpin < 0) ballSpin = MathHelper.TwoPi;
            }
            base.Update(gameTime);
        }

        /// <summary>
        /// Both balls draw while on, beaten or not; riders draw only while unbeaten. The model
        /// transform is folded into View, and World is left as the effect already had it.
        /// </summary>
        public void draw(Vector3 cameraPos, Vector3 cameraLookAt, float aspectRatio) {
            if (on) {

                for (int i = 0; i < 2; i++) {
                    // Both balls take their pose from the one shared player, so they animate in
                    // step.
                    Matrix[] bones2 = animationPlayerBall.GetSkinTransforms();



                    Matrix view2 = Matrix.CreateRotationX(ballSpin) * Matrix.CreateTranslation(ballPos[i]) * Matrix.CreateLookAt(cameraPos, cameraLookAt, Vector3.Up);
                    Matrix projection2 = Matrix.CreatePerspectiveFieldOfView(MathHelper.ToRadians(45.0f), aspectRatio, 1.0f, farPlaneDist);


                    // Render the skinned mesh.
                    foreach (ModelMesh mesh in models.ball.Meshes) {
                        foreach (SkinnedEffect effect in mesh.Effects) {
                            effect.SetBoneTransforms(bones2);
                            effect.View = view2;
                            effect.Projection = projection2;
                        }

                        mesh.Draw();
                    }
                }
                for (int i = 0; i < 2; i++) {
                    if (!bested[i]) {
                        Matrix[] bones1 = animationPlayerMan.GetSkinTransforms();



                        // The rider is turned 90 degrees about X, then by rot[i] about Y, before
                        // moving to manPos.
                        Matrix view1 = Matrix.CreateRotationX(MathHelper.ToRadians(90)) * Matrix.CreateRotationY(rot[i]) * Matrix.CreateTranslation(manPos[i]) * Matrix.CreateLookAt(cameraPos, cameraLookAt, Vector3.Up);
                        Matrix projection1 = Matrix.CreatePerspectiveFieldOfView(MathHelper.ToRadians(45.0f), aspectRatio, 1.0f, farPlaneDist);


                        // Render the skinned mesh.
                        foreach (ModelMesh mesh in models.man.Meshes) {
                            foreach (SkinnedEffect effect in mesh.Effects) {
                                effect.SetBoneTransforms(bones1);
                                effect.View = view1;
                                effect.Projection = projection1;
                            }

                            mesh.Draw();
                        }

                    }
                }
            }
        }

    }
}
