/*
 * Runs a dragon boss fight. load() must be called before Update or draw, because it creates the
 * models, the animation player and the sounds. reset() restarts the fight. Update is called once
 * per frame: it takes the knight and projectile positions, changes the caller's score and
 * bossHealth through ref parameters, and raises playHit for the caller. draw renders the result
 * from actualBossPos, fireBallPos and drawFire. attackCounter counts 240 frames per attack mode,
 * and attackMode steps through 0 to 6 and wraps; state moves from emerging (0) to fighting (1),
 * defeat fly-off (2) and finished (3).
 */
#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using SkinnedModel;
#endregion

namespace JoustingGame {
    /// <summary>
    /// This is a game component that implements IUpdateable.
    /// </summary>
    public class Boss6 : GameComponent {

        //**************************Data members*************************
        private Model dragon;

        // fire ball. what else?
        private Model fireBall;

        // this thing follows the fire ball.
        private Model fireTrail;

        // dragon's base position
        public Vector3 bossBasePos;

        //Boss position.
        public Vector3 bossPos;

        // position the dragon is actually drawn at.
        public Vector3 actualBossPos;

        // target the dragon dives at.
        public Vector3 bossTargetPos;

        // whether the current attack has already hit.
        private bool isHit = false;

        // tells the platformer when the dragon has been hit.
        public bool playHit = false;

        // incrementer for dragoncycle.
        public int state = 0;
        
        /// <summary>
        /// Subtracted from the hover point in mode 2, scaled from full at attackCounter 0 to zero
        /// at 200. At counter 0 the dragon is drawn at bossPos + (50, 25, -250); at counter 100 it
        /// is drawn at half that offset.
        /// </summary>
        private Vector3 returnOffset = new Vector3(-50, -25, 250);
        
        /// <summary>
        /// Same glide-in for state 0. At counter 0 the dragon is drawn at bossPos + (0, 30, -150),
        /// and it reaches the hover point at counter 200.
        /// </summary>
        private Vector3 initialOffset = new Vector3(0, -30, 150);

        /// <summary>
        /// Built in load from the model's SkinningData. Update advances it each frame, mode changes
        /// switch its clip, and draw reads its skin transforms.
        /// </summary>
        private AnimationPlayer animationPlayer;
        private AnimationClip clipIdle;
        private AnimationClip clipCharge;
        private AnimationClip clipReturn;
        private AnimationClip clipFireAttack;

        /// <summary>
        /// Frames elapsed in the current attack mode, from 0 to 239. Every timing depends on it:
        /// the 200-frame glides, the dive's hit window after 30 and its fail at 115, and the fire
        /// sound at 90 with launch at 100.
        /// </summary>
        private int attackCounter;

        // counts how far she is in the boss long attack cycle.
        private int attackMode;

        /// <summary>
        /// hitSound plays on a successful dive hit or fireball hit, fire plays at counter 90 of a
        /// fire mode, and victory plays once when the defeat fly-off ends.
        /// </summary>
        private SoundEffect hitSound;
        private SoundEffect victory;
        private SoundEffect fire;
        /// <summary>
        /// Set by Update once a fire mode passes counter 100, and cleared in other modes and at
        /// every mode change. draw renders the fireball and trail only while it is true.
        /// </summary>
        private bool drawFire = false;

        //returns the fireball's position.
        public Vector3 fireBallPos;

        // randomizes the rotation of the fire trail.
        private Random random;

        // roll of the dragon when it is defeated.
        private float roll = 0;

        // rolling fireball.
        private float fireRoll = 0;

        // far plane distance of the projection.
        public float farPlaneDist;

        /// <summary>
        /// Only passes the game to the base class; nothing is usable until load() runs.
        /// </summary>
        public Boss6(Game game)
            : base(game) { }

        /// <summary>
        /// Allows the game component to perform any initialization it needs to before starting
        /// to run.  This is where it can query for any required services and load content.
        /// </summary>
        public override void Initialize() {
            base.Initialize();
        }

        /**
         * resets the dragon cycle.
         */
        public void reset() {
            // Puts the fight back at state 0, counter 0, with no pending hit and an upright
            // dragon, so it emerges again.
            isHit = false;
            playHit = false;
            roll = 0;
            state = 0;
            // Starts at 2 so the first full cycle opens with a fire attack rather than a dive.
            attackMode = 2;
            attackCounter = 0;
        }

        /**
        * Loads the dragon model.
        */
        public bool load() {
            // The model must carry SkinningData, otherwise an InvalidOperationException is thrown.
            // The four clips are then looked up by name from it.
            dragon = Game.Content.Load<Model>(@"Models\Characters\obvibexDragon3");
            SkinningData skinningData = dragon.Tag as SkinningData;
            if (skinningData == null)
                throw new InvalidOperationException
                    ("This model does not contain a SkinningData tag.");

            clipIdle = skinningData.AnimationClips["idle"];
            clipCharge = skinningData.AnimationClips["charge"];
            clipReturn = skinningData.AnimationClips["return"];
            clipFireAttack = skinningData.AnimationClips["fireAttack"];

            animationPlayer = new AnimationPlayer(skinningData);

            // The fireAttack clip plays until the first mode change starts another clip.
            animationPlayer.StartClip(clipFireAttack);

            fireBall = Game.Content.Load<Model>(@"Models\Bosses\fireBall");
            fireTrail = Game.Content.Load<Model>(@"Models\Characters\lanceTrail2");
            // Tints the fireball red once. The trail colour is set separately on every draw.
            foreach (ModelMesh mesh in fireBall.Meshes ){
                foreach (BasicEffect effect in mesh.Effects) {
                    effect.EnableDefaultLighting();
                    effect.DiffuseColor = new Vector3(0.8f, 0.1f, 0.1f);
                }
            }
            hitSound = Game.Content.Load<SoundEffect>(@"sounds\swordHit");
            victory = Game.Content.Load<SoundEffect>(@"sounds\redGoal");
            fire = Game.Content.Load<SoundEffect>(@"sounds\long_whoosh_00");

            bossPos = new Vector3(0, 0, 0);
            bossBasePos = new Vector3();
            // Parks the fireball at Z 1000 until a fire attack places it near the knight.
            fireBallPos = new Vector3(0, 0, 1000);

            random = new Random();
            return true;
        }

        /**
        * Update function of dragoncycle. Handles dragon attack interaction with knight.
        */
        public void Update(GameTime gameTime, Vector3 knightPos, Vector3 projectilePos, Vector3 projectileDirection,
            ref int health, ref int score, ref int bossHealth) {
            // Advances the skeleton by this frame's elapsed time with an identity root transform.
            animationPlayer.Update(gameTime.ElapsedGameTime, true, Matrix.Identity);

            // in this part, where it just emerges.
            if (state == 0) {
                // The hover point is 50 above the base. Worked example: at counter 100 the dragon
                // is drawn half of initialOffset away from the hover point. At counter 201 the
                // fight enters state 1, still in the attackMode set by reset.
                bossPos.X=bossBasePos.X;
                bossPos.Y = bossBasePos.Y + 50;
                bossPos.Z = bossBasePos.Z;
                actualBossPos = bossPos;
                if (attackCounter < 200) {
                    actualBossPos-=initialOffset*((200-attackCounter)/200f);
                }

                if (attackCounter > 200)
                    state++;
            }

            // attackMode selects the behaviour: 0 and 4 hover, 1 dives, 2 glides back in, and 3, 5
            // and 6 hover while firing.
            if (state == 1){
                //idle thing
                if (attackMode == 0 || attackMode == 3 || attackMode == 4 || attackMode == 5 || attackMode == 6) {
                    //hovering over the base position.
                    bossPos.X = bossBasePos.X;
                    bossPos.Y = bossBasePos.Y + 50;
                    bossPos.Z = bossBasePos.Z;
                    actualBossPos=bossPos;
                }

                // this is the diving attack.
                if (attackMode == 1) {
                    // Until the dive hits or fails, the position is rebuilt every frame from the
                    // hover point and the knight's current position.
                    if (!isHit) {
                        bossPos.X = bossBasePos.X;
                        bossPos.Y = bossBasePos.Y + 50;
                        bossPos.Z = bossBasePos.Z;
                        actualBossPos = bossPos;

                        // approaches the knight. 
                        bossTargetPos.X = knightPos.X;
                        bossTargetPos.Y = knightPos.Y + 8;
                        bossTargetPos.Z = knightPos.Z;

                        // markerVector points from the target to the hover point. From counter 0
                        // to 30 the dragon pulls back by up to half of it, then it moves toward
                        // the target. Traced: counter 15 gives bossPos + m/4, counter 60 the hover
                        // point again, and counter 115 is 11/12 of the way to the target.
                        Vector3 markerVector = (bossPos - bossTargetPos);
                        if (attackCounter<30){
                            actualBossPos+=markerVector*attackCounter/60f;}
                        else{
                            actualBossPos+= markerVector/2;
                            actualBossPos-=markerVector * (attackCounter-30)/60f;}

                        // attack succesfully performed!!!
                        if (attackCounter > 30 && projectilePos.Z < actualBossPos.Z && projectilePos.Z+10 > actualBossPos.Z) {
                            int distSquared =(int)(Math.Pow(projectilePos.X - actualBossPos.X, 2) + 
                                Math.Pow(projectilePos.Y-actualBossPos.Y,2));
                            if (distSquared < 200) {
                                hitSound.Play();
                                isHit = true;
                                bossHealth-=20;
                                score = score + 1;
                            }
                        }
                        // fail!! tell player to get off.
                        if (attackCounter==115){
                            isHit = true;
                            playHit = true;
                        }
                    }
                    // fly off.
                    else {
                        // The fly-off continues from where the dive stopped, rising 0.6 and moving
                        // 1 toward -Z each frame until the mode changes at counter 240.
                        actualBossPos.Y += 0.6f;
                        actualBossPos.Z -= 1;
                    }
                }

                // At counter 100 the dragon is drawn half of returnOffset away from the hover
                // point; from 200 to 239 it stays on the hover point.
                if (attackMode == 2){
                    bossPos.X = bossBasePos.X;
                    bossPos.Y = bossBasePos.Y + 50;
                    bossPos.Z = bossBasePos.Z;
                    actualBossPos = bossPos;
                    if (attackCounter<200){
                        actualBossPos -= returnOffset*(200-attackCounter)/200f;
                    }
                }

                // If the knight holds still, a fireball launched at knight Z + 200 and moving 3
                // per frame enters the ±10 window after 64 moves, at counter 164. The hit also
                // needs a squared XY distance under 250. isHit lets each fire mode land at most
                // once.
                if (attackMode == 3 || attackMode == 5 || attackMode == 6){
                    actualBossPos = bossPos;
                    if (attackCounter == 90)
                        fire.Play();

                    // this initiates fire ball attack
                    if (attackCounter == 100) {
                        fireBallPos.X = knightPos.X;
                        fireBallPos.Y = -400;
                        fireBallPos.Z = knightPos.Z + 200;
                    }

                    // this moves the fireball forward and checks whether it hits the knight.
                    if (attackCounter > 100) {
                        fireBallPos.Z -= 3;
                        drawFire = true;

                        if (!isHit && fireBallPos.Z > knightPos.Z - 10 && fireBallPos.Z < knightPos.Z + 10) {
                            int distSquared = (int)(Math.Pow(fireBallPos.X - knightPos.X, 2) +
                                Math.Pow(fireBallPos.Y - knightPos.Y, 2));
                            if (distSquared < 250) {
                                hitSound.Play();
                                isHit = true;
                                playHit = true;
                            }
                        }
                    }
                }
                else
                    drawFire = false;
            }

            //victory state.
            if (state == 2){
                // Defeat fly-off. It begins at counter 0 because state only changes at a mode
                // change. Traced from base + (400, 250, 0), the dragon moves 4 in -X and 1 in -Y
                // per frame to base + (-400, 50, 0) at counter 200, while roll tips it 0.1 rad per
                // frame.
                roll += 0.1f;
                actualBossPos.X = bossBasePos.X+400-attackCounter*4;
                actualBossPos.Y = bossBasePos.Y+250-attackCounter;
                actualBossPos.Z = bossBasePos.Z;
                if (attackCounter > 200){
                    victory.Play();
                    state++;
                }
            }

            // boss defeated!!!
            if (state == 3){
            }

            //meters dragon cycle.
            attackCounter++;
            // One mode lasts 240 frames, so the seven-mode cycle takes 1680 frames. The boss
            // health check runs only when mode 2 begins, so a dragon at zero health keeps
            // attacking until then.
            if (attackCounter > 239) {
                attackCounter = 0;
                attackMode++;

                // wraps the attack cycle.
                if (attackMode > 6)
                    attackMode = 0;

                // sets animation clip.
                if (attackMode == 1)
                    animationPlayer.StartClip(clipCharge);

                // sets animation clip.
                if (attackMode == 2){
                    // Entering mode 2 also starts the defeat fly-off when bossHealth is below 1.
                    animationPlayer.StartClip(clipReturn);
                    //if the dragon has no health left the battle ends.
                    if (bossHealth < 1) {
                        state++;
                    }
                }

                // sets animation clip.
                if (attackMode == 3 || attackMode == 5 || attackMode == 6)
                    animationPlayer.StartClip(clipFireAttack);

                // sets animation clip.
                if (attackMode == 0 || attackMode == 4 )
                    animationPlayer.StartClip(clipIdle);

                // Every new mode starts unhit and with no fireball drawn, so each dive and fireball
                // can land again.
                isHit = false;
                drawFire = false;
            }

            base.Update(gameTime);
        }

        /**
        * draws the dragon and eventually fire ball and cool fire trail.
        */
        public void draw(Vector3 cameraPos, Vector3 cameraLookAt, float aspectRatio) {
            // Scales the dragon by 2, tips it -90° about X plus roll, turns it 180° about Y, then
            // offsets it by (0, -6, 18) and moves it to actualBossPos. The camera look-at is
            // multiplied in as well, and the product is assigned to View.
            Matrix[] transforms = animationPlayer.GetSkinTransforms();
            Matrix worldMatrix = 
                Matrix.CreateScale(2)*
                Matrix.CreateRotationX(-(float)Math.PI / 2+roll)*
                Matrix.CreateRotationY((float)Math.PI) * 
                Matrix.CreateTranslation(new Vector3(0, -6, 18)) *
                Matrix.CreateTranslation(actualBossPos)*
                Matrix.CreateLookAt(cameraPos, cameraLookAt,
                    Vector3.Up);

            // Uses a 45° field of view with near plane 1, so farPlaneDist must be set by the
            // caller and be greater than 1.
            Matrix perspective =
                Matrix.CreatePerspectiveFieldOfView(MathHelper.PiOver4,
                    aspectRatio, 1, farPlaneDist);

            foreach (ModelMesh mesh in dragon.Meshes){
                // The foreach casts every effect of the dragon mesh to SkinnedEffect, so the model
                // must use skinned effects.
                foreach (SkinnedEffect effect in mesh.Effects){
                    effect.SetBoneTransforms(transforms);
                    effect.View = worldMatrix;
                    effect.Projection = perspective;
                }
                mesh.Draw();
            }

            if (drawFire){
                // Turns the fireball so its local forward (0, 0, -1) points along its flight from
                // the hover point. The angle is the acos of the dot product, and the axis is
                // flight × forward. Rotating by -angle about that axis carries forward onto the
                // flight direction. When the angle is 0 the cross product is zero, so the X axis
                // is used instead.
                Vector3 forward=new Vector3(0,0,-1),
                    flightDirection = new Vector3(fireBallPos.X - bossPos.X, fireBallPos.Y - bossPos.Y, fireBallPos.Z - bossPos.Z);
                flightDirection.Normalize();
                float axisAngle = (float)Math.Acos(flightDirection.X * forward.X + flightDirection.Y * forward.Y + flightDirection.Z * forward.Z);
                Vector3 axisVector;
                if (axisAngle==0){
                    axisVector=new Vector3(1,0,0);
                }
                else{
                    axisVector = new Vector3(flightDirection.Y * forward.Z - forward.Y * flightDirection.Z,
                                             flightDirection.Z * forward.X - forward.Z * flightDirection.X, 
                                             flightDirection.X * forward.Y - forward.X * flightDirection.Y);
                    axisVector.Normalize();
                }
                // Spins the fireball 0.2 rad about its own Z axis on every draw, before it is
                // aligned to the flight direction.
                fireRoll += 0.2f;
                Matrix[] transforms1 = new Matrix[fireBall.Bones.Count];
                fireBall.CopyAbsoluteBoneTransformsTo(transforms1);

                foreach (ModelMesh mesh in fireBall.Meshes) {
                    foreach (BasicEffect effect in mesh.Effects){
                        effect.World =
                            transforms1[mesh.ParentBone.Index] *
                            Matrix.CreateRotationZ(fireRoll) *
                            Matrix.CreateFromAxisAngle(axisVector, -axisAngle) *
                            Matrix.CreateTranslation(fireBallPos);
                        effect.View = Matrix.CreateLookAt(cameraPos, cameraLookAt,
                            Vector3.Up);
                        effect.Projection =
                            Matrix.CreatePerspectiveFieldOfView(
                                MathHelper.ToRadians(45), aspectRatio,
                                1, farPlaneDist);
                    }
                    mesh.Draw();
                }
                
                //trail starts here.
                Vector3 trailStep = fireBallPos - bossPos;
                Vector3 trailColor = new Vector3(1, 0, 0);
                int step = 1;
                float scale = 3 ;
                // Each copy is 0.99 the scale of the one before, starting at 3. Green rises by
                // 0.05 and blue by 0.005 per copy, both capped at 1, so after 20 copies the trail
                // has moved from red to yellow.
                for (int i = 0; i < attackCounter*step; i++){
                    float fraction = (float)i / (attackCounter * step);
                    Matrix[] transforms2 = new Matrix[fireTrail.Bones.Count];
                    Vector3 trailPos = fireBallPos - trailStep * (fraction*0.95f);
                    fireTrail.CopyAbsoluteBoneTransformsTo(transforms2);

                    // Blending is turned on only around each translucent copy (alpha 0.8) and
                    // switched off again right after its meshes are drawn.
                    Game.GraphicsDevice.RenderState.AlphaBlendEnable = true;
                    foreach (ModelMesh mesh in fireTrail.Meshes){
                        foreach (BasicEffect effect in mesh.Effects){
                            effect.Alpha = 0.8f;
                            effect.DiffuseColor = trailColor;
                            effect.World =
                                transforms2[mesh.ParentBone.Index] *
                                Matrix.CreateScale(scale)*
                                Matrix.CreateRotationY(314f / random.Next(1, 314)) *
                                Matrix.CreateTranslation(trailPos);

                            effect.View = Matrix.CreateLookAt(cameraPos, cameraLookAt,
                                Vector3.Up);
                            effect.Projection =
                                Matrix.CreatePerspectiveFieldOfView(
                                    MathHelper.ToRadians(45), aspectRatio,
                                    1, farPlaneDist);
                        }
                        mesh.Draw();
                    }
                    Game.GraphicsDevice.RenderState.AlphaBlendEnable = false;
                    scale = 0.99f * (scale);
                    trailColor.Y += 0.05f;
                    trailColor.Z += 0.005f;
                    if (trailColor.Y > 1)
                        trailColor.Y = 1;
                    if (trailColor.Z > 1)
                        trailColor.Z = 1;
                }
            }
        }
    }
}
