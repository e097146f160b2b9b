/*
 * Manages one group of five animated enemy swordsmen along the knight's path. set places the five
 * at hard-coded coordinates for a chosen level and group and switches the group on. load stores
 * the shared model kit and starts a single looping run animation. Update moves soldiers toward the
 * knight, applies contact damage, tests lance hits and awards score, and draw renders every
 * soldier not yet bested. The caller must call load before Update or draw, call set to activate a
 * group, and assign farPlaneDist; health and score live with the caller and change through ref
 * parameters.
 */
#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;
using SkinnedModel;
#endregion

namespace JoustingGame
{
    /// <summary>
    /// Its Update takes extra arguments, so it is an overload, not an override, of
    /// GameComponent.Update and has to be called directly by the owner with the knight and lance
    /// data.
    /// </summary>
    public class Swordsmen : GameComponent
    {
        /// <summary>
        /// One player drives the skeleton for all five soldiers; draw reads its skin transforms
        /// once per frame and applies them to each, so all five move in lockstep.
        /// </summary>
        private AnimationPlayer animationPlayer;
        /// <summary>
        /// Whether the five-kill bonus is still available for the current group; set decides it per
        /// layout and Update clears it once the bonus is paid.
        /// </summary>
        private bool isSquad;
        /// <summary>
        /// Only levels 1 to 6 have layouts in set, each with its own range of groups (level 1 up to
        /// 3, level 2 up to 2, level 3 up to 6, levels 4 to 6 up to 4).
        /// </summary>
        private int level;
        private int group;
        /// <summary>
        /// Master switch: false until set runs, and Update turns it off once the knight is past the
        /// group; while false, Update skips all game logic and draw renders nothing.
        /// </summary>
        private bool on = false;
        private Random random;
        /// <summary>
        /// Shared assets from the caller: the skinned soldier model plus the sounds for a contact
        /// hit, a lance hit and a whole-squad kill.
        /// </summary>
        private modelKit models;
        /// <summary>
        /// Current world positions of soldiers 0 to 4; set writes the layout and Update then moves
        /// them, so these drift from the layout values during play.
        /// </summary>
        public Vector3[] pos = new Vector3[5];
        /// <summary>
        /// Yaw per soldier in radians, applied about the Y axis in draw; this class only reads it,
        /// and every entry starts at 0.
        /// </summary>
        public float[] rot = new float[5];
        /// <summary>
        /// Read both as the distance ahead of the knight within which soldiers act in Update and as
        /// the far clip plane in draw, where it must exceed the near plane of 1.0.
        /// </summary>
        public float farPlaneDist;
        /// <summary>
        /// Set once a soldier is hit by the lance; a bested soldier no longer moves, strikes, takes
        /// lance hits or gets drawn.
        /// </summary>
        public bool[] bested = new bool[5];
        /// <summary>
        /// Gives each soldier a single strike attempt when it reaches the knight, whether or not
        /// that attempt lands.
        /// </summary>
        public bool[] hasStruck = new bool[5];
        /// <summary>
        /// Raised whenever a contact strike lands; this class sets it but never clears it, so
        /// whoever reads it is responsible for resetting it.
        /// </summary>
        public bool playHit = false;

        /// <summary>
        /// Does no setup of its own; load and set must still run before Update or draw touch the
        /// animation player, models and positions.
        /// </summary>
        public Swordsmen(Game game)
            : base(game)
        {
        }

        /// <summary>
        /// Positions the five soldiers for level l and group g, decides whether the squad bonus
        /// applies, clears bested and switches the group on. Most layouts fix soldier 0 and place
        /// the others at X offsets +50, +30, -50, -30 and Z offsets +10, +15, +20, +25 from it. If
        /// no branch matches, pos and isSquad keep their earlier values, yet the group is still
        /// switched on.
        /// </summary>
        public void set(int l, int g)
        {
            level = l;
            group = g;

            // level 1 layout
            if (level == 1)
            {
                // Fully hand-placed layout: all five coordinates are absolute, spread from Z 831
                // to 2200 rather than a tight formation.
                if (group == 1)
                {
                    pos[0].X = 10.0f;
                    pos[0].Y = -350.0f;
                    pos[0].Z = 831.0f;
                    pos[1].X = 58.0f;
                    pos[1].Y = -352.0f;
                    pos[1].Z = 1363.0f;
                    pos[2].X = 0.0f;
                    pos[2].Y = -312.0f;
                    pos[2].Z = 1839.0f;
                    pos[3].X = 20.0f;
                    pos[3].Y = -257.0f;
                    pos[3].Z = 2150.0f;
                    pos[4].X = -5.0f;
                    pos[4].Y = -266.0f;
                    pos[4].Z = 2200.0f;

                    isSquad = true;
                }
                if (group == 2)
                {
                    // Anchor of the formation; with these values soldier 1 lands at X 2, Z 4139
                    // and soldier 3 at X -98, Z 4149.
                    pos[0].X = -48.0f;
                    pos[0].Y = -421.0f;
                    pos[0].Z = 4129.0f;
                    pos[1].X = pos[0].X + 50.0f;
                    pos[1].Y = pos[0].Y;
                    pos[1].Z = pos[0].Z + 10.0f;
                    pos[2].X = pos[0].X + 30.0f;
                    pos[2].Y = pos[0].Y;
                    pos[2].Z = pos[0].Z + 15.0f;
                    pos[3].X = pos[0].X - 50.0f;
                    pos[3].Y = pos[0].Y;
                    pos[3].Z = pos[0].Z + 20.0f;
                    pos[4].X = pos[0].X - 30.0f;
                    pos[4].Y = pos[0].Y;
                    pos[4].Z = pos[0].Z + 25.0f;
                    isSquad = true;
                }
                if (group == 3)
                {
                    pos[0].X = 9.0f;
                    pos[0].Y = -271.0f;
                    pos[0].Z = 5840.0f;
                    pos[1].X = pos[0].X + 50.0f;
                    pos[1].Y = pos[0].Y;
                    pos[1].Z = pos[0].Z + 10.0f;
                    pos[2].X = pos[0].X + 30.0f;
                    pos[2].Y = pos[0].Y;
                    pos[2].Z = pos[0].Z + 15.0f;
                    pos[3].X = pos[0].X - 50.0f;
                    pos[3].Y = pos[0].Y;
                    pos[3].Z = pos[0].Z + 20.0f;
                    pos[4].X = pos[0].X - 30.0f;
                    pos[4].Y = pos[0].Y;
                    pos[4].Z = pos[0].Z + 25.0f;
                    isSquad = true;
                }
            }
            // level 2 layout
            if ( level ==2 )
            {
                if ( group == 1 )
                {
                    // Same formation pattern with narrower X offsets of +40, +20, -40, -20; for
                    // example soldier 3 ends at X -100, Z 1220.
                    pos[0].X = -60.0f;
                    pos[0].Y = 0.0f;
                    pos[0].Z = 1200.0f;
                    pos[1].X = pos[0].X + 40.0f;
                    pos[1].Y = pos[0].Y;
                    pos[1].Z = pos[0].Z + 10.0f;
                    pos[2].X = pos[0].X + 20.0f;
                    pos[2].Y = pos[0].Y;
                    pos[2].Z = pos[0].Z + 15.0f;
                    pos[3].X = pos[0].X - 40.0f;
                    pos[3].Y = pos[0].Y;
                    pos[3].Z = pos[0].Z + 20.0f;
                    pos[4].X = pos[0].X - 20.0f;
                    pos[4].Y = pos[0].Y;
                    pos[4].Z = pos[0].Z + 25.0f;
                    isSquad = true;
                }
                if ( group == 2 )
                {
                    // Mixed layout: soldiers 1 and 3 are offset from the anchor while 2 and 4 sit
                    // at absolute coordinates further along Z, so this group is spread out rather
                    // than bunched.
                    pos[0].X = -141.0f;
                    pos[0].Y = 0.0f;
                    pos[0].Z = 6151.0f;
                    pos[1].X = pos[0].X + 40.0f;
                    pos[1].Y = pos[0].Y;
                    pos[1].Z = pos[0].Z + 10.0f;
                    pos[2].X = -181.0f;
                    pos[2].Y = pos[0].Y;
                    pos[2].Z = 6280.0f;
                    pos[3].X = pos[0].X - 40.0f;
                    pos[3].Y = pos[0].Y;
                    pos[3].Z = pos[0].Z + 20.0f;
                    pos[4].X = -56.0f;
                    pos[4].Y = pos[0].Y;
                    pos[4].Z = 6516.0f;
                    // With isSquad false the five-kill check in Update is skipped, so this group
                    // pays no squad bonus.
                    isSquad = false;
                }
            }
            // level 3 layout
            if ( level == 3 )
            {
                if (group == 1)
                {
                    pos[0].X = 150.0f;
                    pos[0].Y = -477.0f;
                    pos[0].Z = 1200.0f;
                    pos[1].X = pos[0].X + 50.0f;
                    pos[1].Y = pos[0].Y;
                    pos[1].Z = pos[0].Z + 10.0f;
                    pos[2].X = pos[0].X + 30.0f;
                    pos[2].Y = pos[0].Y;
                    pos[2].Z = pos[0].Z + 15.0f;
                    pos[3].X = pos[0].X - 50.0f;
                    pos[3].Y = pos[0].Y;
                    pos[3].Z = pos[0].Z + 20.0f;
                    pos[4].X = pos[0].X - 30.0f;
                    pos[4].Y = pos[0].Y;
                    pos[4].Z = pos[0].Z + 25.0f;
                    isSquad = true;
                }
                if (group == 2)
                {
                    pos[0].X = -50.0f;
                    pos[0].Y = (-350.0f);
                    pos[0].Z = 900.0f;
                    pos[1].X = pos[0].X + 50.0f;
                    pos[1].Y = pos[0].Y;
                    pos[1].Z = pos[0].Z + 10.0f;
                    pos[2].X = pos[0].X + 30.0f;
                    pos[2].Y = pos[0].Y;
                    pos[2].Z = pos[0].Z + 15.0f;
                    pos[3].X = pos[0].X - 50.0f;
                    pos[3].Y = pos[0].Y;
                    pos[3].Z = pos[0].Z + 20.0f;
                    pos[4].X = pos[0].X - 30.0f;
                    pos[4].Y = pos[0].Y;
                    pos[4].Z = pos[0].Z + 25.0f;
                    isSquad = true;
                }
                if (group == 3)
                {
                    pos[0].X = 74.0f;
                    pos[0].Y = -435.0f;
                    pos[0].Z = 4627.0f;
                    pos[1].X = pos[0].X + 50.0f;
                    pos[1].Y = pos[0].Y;
                    pos[1].Z = pos[0].Z + 10.0f;
                    pos[2].X = pos[0].X + 30.0f;
                    pos[2].Y = pos[0].Y;
                    pos[2].Z = pos[0].Z + 15.0f;
                    pos[3].X = pos[0].X - 50.0f;
                    pos[3].Y = pos[0].Y;
                    pos[3].Z = pos[0].Z + 20.0f;
                    pos[4].X = pos[0].X - 30.0f;
                    pos[4].Y = pos[0].Y;
                    pos[4].Z = pos[0].Z + 25.0f;
                    isSquad = true;
                }
                if (group == 4)
                {
                    pos[0].X = 100.0f;
                    pos[0].Y = -435.0f;
                    pos[0].Z = 3200.0f;
                    pos[1].X = pos[0].X + 50.0f;
                    pos[1].Y = pos[0].Y;
                    pos[1].Z = pos[0].Z + 10.0f;
                    pos[2].X = pos[0].X + 30.0f;
                    pos[2].Y = pos[0].Y;
                    pos[2].Z = pos[0].Z + 15.0f;
                    pos[3].X = pos[0].X - 50.0f;
                    pos[3].Y = pos[0].Y;
                    pos[3].Z = pos[0].Z + 20.0f;
                    pos[4].X = pos[0].X - 30.0f;
                    pos[4].Y = pos[0].Y;
                    pos[4].Z = pos[0].Z + 25.0f;
                    isSquad = true;
                }
                if (group == 5)
                {
                    pos[0].X = -108.0f;
                    pos[0].Y = -400.0f;
                    pos[0].Z = 7696.0f;
                    pos[1].X = pos[0].X + 50.0f;
                    pos[1].Y = pos[0].Y;
                    pos[1].Z = pos[0].Z + 10.0f;
                    pos[2].X = pos[0].X + 30.0f;
                    pos[2].Y = pos[0].Y;
                    pos[2].Z = pos[0].Z + 15.0f;
                    pos[3].X = pos[0].X - 50.0f;
                    pos[3].Y = pos[0].Y;
                    pos[3].Z = pos[0].Z + 20.0f;
                    pos[4].X = pos[0].X - 30.0f;
                    pos[4].Y = pos[0].Y;
                    pos[4].Z = pos[0].Z + 25.0f;
                    isSquad = true;
                }
                if (group == 6)
                {
                    pos[0].X = -88.0f;
                    pos[0].Y = -402f;
                    pos[0].Z = 7437.0f;
                    pos[1].X = pos[0].X + 50.0f;
                    pos[1].Y = pos[0].Y;
                    pos[1].Z = pos[0].Z + 10.0f;
                    pos[2].X = pos[0].X + 30.0f;
                    pos[2].Y = pos[0].Y;
                    pos[2].Z = pos[0].Z + 15.0f;
                    pos[3].X = pos[0].X - 50.0f;
                    pos[3].Y = pos[0].Y;
                    pos[3].Z = pos[0].Z + 20.0f;
                    pos[4].X = pos[0].X - 30.0f;
                    pos[4].Y = pos[0].Y;
                    pos[4].Z = pos[0].Z + 25.0f;
                    isSquad = true;
                }
            }
            // level 4 layout
            if (level == 4)
            {
                if (group == 1)
                {
                    pos[0].X = 27.0f;
                    pos[0].Y = -353.0f;
                    pos[0].Z = 1150.0f;
                    pos[1].X = pos[0].X + 50.0f;
                    pos[1].Y = pos[0].Y;
                    pos[1].Z = pos[0].Z + 10.0f;
                    pos[2].X = pos[0].X + 30.0f;
                    pos[2].Y = pos[0].Y;
                    pos[2].Z = pos[0].Z + 15.0f;
                    pos[3].X = pos[0].X - 50.0f;
                    pos[3].Y = pos[0].Y;
                    pos[3].Z = pos[0].Z + 20.0f;
                    pos[4].X = pos[0].X - 30.0f;
                    pos[4].Y = pos[0].Y;
                    pos[4].Z = pos[0].Z + 25.0f;
                    isSquad = true;
                }
                if (group == 2)
                {
                    pos[0].X = 179.0f;
                    pos[0].Y = -242.0f;
                    pos[0].Z = 2457.0f;
                    pos[1].X = pos[0].X + 50.0f;
                    pos[1].Y = pos[0].Y;
                    pos[1].Z = pos[0].Z + 10.0f;
                    pos[2].X = pos[0].X + 30.0f;
                    pos[2].Y = pos[0].Y;
                    pos[2].Z = pos[0].Z + 15.0f;
                    pos[3].X = pos[0].X - 50.0f;
                    pos[3].Y = pos[0].Y;
                    pos[3].Z = pos[0].Z + 20.0f;
                    pos[4].X = pos[0].X - 30.0f;
                    pos[4].Y = pos[0].Y;
                    pos[4].Z = pos[0].Z + 25.0f;
                    isSquad = true;
                }
                if (group == 3)
                {
                    pos[0].X = 7.0f;
                    pos[0].Y = -415.0f;
                    pos[0].Z = 4230.0f;
                    pos[1].X = pos[0].X + 50.0f;
                    pos[1].Y = pos[0].Y;
                    pos[1].Z = pos[0].Z + 10.0f;
                    pos[2].X = pos[0].X + 30.0f;
                    pos[2].Y = pos[0].Y;
                    pos[2].Z = pos[0].Z + 15.0f;
                    pos[3].X = pos[0].X - 50.0f;
                    pos[3].Y = pos[0].Y;
                    pos[3].Z = pos[0].Z + 20.0f;
                    pos[4].X = pos[0].X - 30.0f;
                    pos[4].Y = pos[0].Y;
                    pos[4].Z = pos[0].Z + 25.0f;
                    isSquad = true;
                }
                if (group == 4)
                {
                    pos[0].X = 96.0f;
                    pos[0].Y = -300.0f;
                    pos[0].Z = 5961.0f;
                    pos[1].X = pos[0].X + 50.0f;
                    pos[1].Y = pos[0].Y;
                    pos[1].Z = pos[0].Z + 10.0f;
                    pos[2].X = pos[0].X + 30.0f;
                    pos[2].Y = pos[0].Y;
                    pos[2].Z = pos[0].Z + 15.0f;
                    pos[3].X = pos[0].X - 50.0f;
                    pos[3].Y = pos[0].Y;
                    pos[3].Z = pos[0].Z + 20.0f;
                    pos[4].X = pos[0].X - 30.0f;
                    pos[4].Y = pos[0].Y;
                    pos[4].Z = pos[0].Z + 25.0f;
                    isSquad = true;
                }
            }
            // level 5 layout
            if (level == 5)
            {
                if (group == 1)
                {
                    pos[0].X = 52.0f;
                    pos[0].Y = (-522.0f);
                    pos[0].Z = 2147.0f;
                    pos[1].X = pos[0].X + 50.0f;
                    pos[1].Y = pos[0].Y;
                    pos[1].Z = pos[0].Z + 10.0f;
                    pos[2].X = pos[0].X + 30.0f;
                    pos[2].Y = pos[0].Y;
                    pos[2].Z = pos[0].Z + 15.0f;
                    pos[3].X = pos[0].X - 50.0f;
                    pos[3].Y = pos[0].Y;
                    pos[3].Z = pos[0].Z + 20.0f;
                    pos[4].X = pos[0].X - 30.0f;
                    pos[4].Y = pos[0].Y;
                    pos[4].Z = pos[0].Z + 25.0f;
                    isSquad = true;
                }
                if (group == 2)
                {
                    pos[0].X = -12.0f;
                    pos[0].Y = (-545.0f);
                    pos[0].Z = 3644.0f;
                    pos[1].X = pos[0].X + 50.0f;
                    pos[1].Y = pos[0].Y;
                    pos[1].Z = pos[0].Z + 10.0f;
                    pos[2].X = pos[0].X + 30.0f;
                    pos[2].Y = pos[0].Y;
                    pos[2].Z = pos[0].Z + 15.0f;
                    pos[3].X = pos[0].X - 50.0f;
                    pos[3].Y = pos[0].Y;
                    pos[3].Z = pos[0].Z + 20.0f;
                    pos[4].X = pos[0].X - 30.0f;
                    pos[4].Y = pos[0].Y;
                    pos[4].Z = pos[0].Z + 25.0f;
                    isSquad = true;
                }
                if (group == 3)
                {
                    pos[0].X = 4.0f;
                    pos[0].Y = (-550.0f);
                    pos[0].Z = 9343.0f;
                    pos[1].X = pos[0].X + 50.0f;
                    pos[1].Y = pos[0].Y;
                    pos[1].Z = pos[0].Z + 10.0f;
                    pos[2].X = pos[0].X + 30.0f;
                    pos[2].Y = pos[0].Y;
                    pos[2].Z = pos[0].Z + 15.0f;
                    pos[3].X = pos[0].X - 50.0f;
                    pos[3].Y = pos[0].Y;
                    pos[3].Z = pos[0].Z + 20.0f;
                    pos[4].X = pos[0].X - 30.0f;
                    pos[4].Y = pos[0].Y;
                    pos[4].Z = pos[0].Z + 25.0f;
                    isSquad = true;
                }
                if (group == 4)
                {
                    pos[0].X = 56.0f;
                    pos[0].Y = (-541.0f);
                    pos[0].Z = 8768.0f;
                    pos[1].X = pos[0].X + 50.0f;
                    pos[1].Y = pos[0].Y;
                    pos[1].Z = pos[0].Z + 10.0f;
                    pos[2].X = pos[0].X + 30.0f;
                    pos[2].Y = pos[0].Y;
                    pos[2].Z = pos[0].Z + 15.0f;
                    pos[3].X = pos[0].X - 50.0f;
                    pos[3].Y = pos[0].Y;
                    pos[3].Z = pos[0].Z + 20.0f;
                    pos[4].X = pos[0].X - 30.0f;
                    pos[4].Y = pos[0].Y;
                    pos[4].Z = pos[0].Z + 25.0f;
                    isSquad = true;
                }
            }
            // level 6 layout
            if (level == 6)
            {
                if (group == 1)
                {
                    pos[0].X = -16.0f;
                    pos[0].Y = -414.0f;
                    pos[0].Z = 949.0f;
                    pos[1].X = pos[0].X + 50.0f;
                    pos[1].Y = pos[0].Y;
                    pos[1].Z = pos[0].Z + 10.0f;
                    pos[2].X = pos[0].X + 30.0f;
                    pos[2].Y = pos[0].Y;
                    pos[2].Z = pos[0].Z + 15.0f;
                    pos[3].X = pos[0].X - 50.0f;
                    pos[3].Y = pos[0].Y;
                    pos[3].Z = pos[0].Z + 20.0f;
                    pos[4].X = pos[0].X - 30.0f;
                    pos[4].Y = pos[0].Y;
                    pos[4].Z = pos[0].Z + 25.0f;
                    isSquad = true;
                }
                if (group == 2)
                {
                    pos[0].X = 100.0f;
                    pos[0].Y = -404f;
                    pos[0].Z = 1739.0f;
                    pos[1].X = pos[0].X + 50.0f;
                    pos[1].Y = pos[0].Y;
                    pos[1].Z = pos[0].Z + 10.0f;
                    pos[2].X = pos[0].X + 30.0f;
                    pos[2].Y = pos[0].Y;
                    pos[2].Z = pos[0].Z + 15.0f;
                    pos[3].X = pos[0].X - 50.0f;
                    pos[3].Y = pos[0].Y;
                    pos[3].Z = pos[0].Z + 20.0f;
                    pos[4].X = pos[0].X - 30.0f;
                    pos[4].Y = pos[0].Y;
                    pos[4].Z = pos[0].Z + 25.0f;
                    isSquad = true;
                }
                if (group == 3)
                {
                    pos[0].X = 105.0f;
                    pos[0].Y = -413f;
                    pos[0].Z = 6293.0f;
                    pos[1].X = pos[0].X + 50.0f;
                    pos[1].Y = pos[0].Y;
                    pos[1].Z = pos[0].Z + 10.0f;
                    pos[2].X = pos[0].X + 30.0f;
                    pos[2].Y = pos[0].Y;
                    pos[2].Z = pos[0].Z + 15.0f;
                    pos[3].X = pos[0].X - 50.0f;
                    pos[3].Y = pos[0].Y;
                    pos[3].Z = pos[0].Z + 20.0f;
                    pos[4].X = pos[0].X - 30.0f;
                    pos[4].Y = pos[0].Y;
                    pos[4].Z = pos[0].Z + 25.0f;
                    isSquad = true;
                }
                if (group == 4)
                {
                    pos[0].X = 26.0f;
                    pos[0].Y = -425.0f;
                    pos[0].Z = 7553.0f;
                    pos[1].X = pos[0].X + 50.0f;
                    pos[1].Y = pos[0].Y;
                    pos[1].Z = pos[0].Z + 10.0f;
                    pos[2].X = pos[0].X + 30.0f;
                    pos[2].Y = pos[0].Y;
                    pos[2].Z = pos[0].Z + 15.0f;
                    pos[3].X = pos[0].X - 50.0f;
                    pos[3].Y = pos[0].Y;
                    pos[3].Z = pos[0].Z + 20.0f;
                    pos[4].X = pos[0].X - 30.0f;
                    pos[4].Y = pos[0].Y;
                    pos[4].Z = pos[0].Z + 25.0f;
                    isSquad = true;
                }
            }
            // Clearing bested makes all five soldiers movable, hittable and drawn again for the
            // new layout.
            for (int i = 0; i < 5; i++)
                bested[i] = false;

            // Switching on after the layout is written means Update and draw only ever act on a
            // complete layout; it also reactivates a group that Update turned off.
            on = true;
        }

        /// <summary>
        /// Stores the model kit and starts the animation; it returns true on success and throws
        /// when the soldier model carries no skinning data. It must run before Update or draw, both
        /// of which dereference animationPlayer and models.
        /// </summary>
        public bool load(ref modelKit m)
        {
            // The kit is shared with the caller; Update plays its sounds and draw renders its
            // soldier model.
            models = m;
            random = new Random();

            // The SkinnedModel content processor attaches SkinningData to the model's Tag; a model
            // built without that processor yields null here.
            SkinningData skinningData = models.SwordsmenModel.Tag as SkinningData;
            if (skinningData == null)
                throw new InvalidOperationException
                    ("This model does not contain a SkinningData tag.");

            // Look up our running animation clip
            AnimationClip run = skinningData.AnimationClips["run"];

            // Create an animation player, and start decoding the run animation.
            animationPlayer = new AnimationPlayer(skinningData);
            // The run clip then plays for the life of this component; nothing else here changes
            // the clip, and Update advances it each frame while the group is on.
            animationPlayer.StartClip(run);
            
            return true;
        }

        /// <summary>
        /// Adds nothing to the base initialization; the real setup happens in load and set.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
        }

        /// <summary>
        /// Advances one frame for the group. The steps run in order: switch off once the knight has
        /// passed, advance the shared animation, let each live soldier approach or strike, test
        /// each live soldier against the lance's latest flight step, then pay the squad bonus.
        /// While on is false only the base update runs.
        /// </summary>
        public void Update(GameTime gameTime, Vector3 knightPos, Vector3 projectilePos, Vector3 projectileDirection, ref int health, ref int score )
        {
            if (on)
            {
                // When set runs, pos[4] has the largest Z in every layout, so once the knight is
                // 20 units beyond it the group is behind him; the rest of this frame still runs
                // before the switch takes effect.
                if (knightPos.Z > pos[4].Z + 20)
                    on = false;
                // True makes the elapsed time relative to the clip's current position, and the
                // identity root leaves the skeleton in model space; each soldier is placed later
                // in draw.
                animationPlayer.Update(gameTime.ElapsedGameTime, true, Matrix.Identity);
                for (int i = 0; i < 5; i++)
                {
                    if ( !bested[i] )
                    {
                        // Only soldiers from 10 units behind the knight up to farPlaneDist ahead
                        // take part; soldiers further ahead stand still.
                        if (pos[i].Z > knightPos.Z - 10.0f && pos[i].Z < knightPos.Z + farPlaneDist)
                        {
                            // More than 12 units ahead the soldier approaches; from 10 behind to
                            // 12 ahead it is in strike range, handled by the else branch.
                            if (pos[i].Z > (knightPos.Z + 12.0f))
                            {
                                // Only soldiers within 500 units advance, so a visible but distant
                                // soldier waits in place.
                                if (pos[i].Z < (knightPos.Z + 500.0f))
                                {
                                    // Each call moves the soldier 0.2 units toward the knight in
                                    // Z, a fixed step not scaled by elapsed time.
                                    pos[i].Z -= 0.2f;
                                    // X is nudged 0.1 per call toward the band from knight.X to
                                    // knight.X + 6 and left alone inside it; for a knight at X 0,
                                    // a soldier at X 10 steps down until it reaches 6 or less.
                                    if (pos[i].X > (knightPos.X + 6.0f))
                                        pos[i].X -= 0.1f;
                                    if (pos[i].X < knightPos.X)
                                        pos[i].X += 0.1f;
                                }
                            }
                            // deal with hits against health too
                            else
                            {
                                // The strike is attempted only on the first frame in range;
                                // hasStruck stays set afterwards, hit or miss.
                                if (!hasStruck[i])
                                {
                                    hasStruck[i] = true;
                                    // Only the X gap counts: squaring it and comparing with 100
                                    // means a hit when the soldier is under 10 units to either
                                    // side, so a gap of 9 gives 81 and lands while a gap of 10
                                    // gives 100 and misses.
                                    double d = Math.Pow(pos[i].X - knightPos.X, 2.0);
                                    if (d < 100.0)
                                    {
                                        models.swordHit.Play();
                                        playHit = true;
                                        // Each landed strike costs 5 health through the caller's
                                        // ref variable.
                                        health -= 5;
                                    }
                                }
                            }
                        }
                    }
                }
                // The lance test is a separate pass after movement, so it sees this frame's
                // positions, and a soldier that just struck can still be hit in the same frame.
                for (int i = 0; i < 5; i++)
                {
                    if (!bested[i])
                    {
                        // Determine if swordsman intersects with projectile
                        if (pos[i].Z < projectilePos.Z && pos[i].Z > (projectilePos.Z - projectileDirection.Z))
                        {
                            // Parametric distance back along the flight step: 0 at the lance tip,
                            // 1 at its previous position. The Z bracket above already keeps this
                            // between 0 and 1, and projectileDirection.Z is nonzero whenever that
                            // bracket passes, so the division is defined. Example: tip at Z 1000,
                            // direction Z 20, soldier at Z 990 gives t = 0.5.
                            float t = (projectilePos.Z - pos[i].Z) / projectileDirection.Z;
                            Vector3 interPos = new Vector3();
                            // Stepping back by t along the flight step gives the lance's X and Y
                            // where it crossed the soldier's Z; for tip X 4, direction X 2 and t
                            // 0.5 that is X 3.
                            interPos.X = projectilePos.X - t * projectileDirection.X;
                            interPos.Y = projectilePos.Y - t * projectileDirection.Y;
                            interPos.Z = pos[i].Z;
                            // Squared distance in the X-Y plane only, since Z already matches;
                            // under 64 means the crossing point passed within 8 units of the
                            // soldier's origin.
                            float dist = (float)(Math.Pow(interPos.X - pos[i].X, 2.0) + Math.Pow(interPos.Y - pos[i].Y, 2.0));
                            if (dist < 64.0f)
                            {
                                // Each lance hit gives one point and removes the soldier from
                                // movement, strikes, later lance tests and drawing.
                                score++;
                                bested[i] = true;
                                models.baddieHit.Play();
                            }
                        }
                    }
                }
                // A bested flag is only ever set by a lance hit, so a full squad scores 5 single
                // points plus this 5-point bonus, 10 in total; clearing isSquad ensures the bonus
                // is paid just once.
                if ( isSquad )
                {
                    if (bested[4] && bested[3] && bested[2] && bested[1] && bested[0])
                    {
                        score += 5;
                        models.squadKill.Play();
                        isSquad = false;
                    }
                }
            }

            // The base update runs even while the group is off.
            base.Update(gameTime);
        }

        /// <summary>
        /// Renders every live soldier with the shared pose, using the camera the caller passes each
        /// frame; while off it draws nothing.
        /// </summary>
        public void draw(Vector3 cameraPos, Vector3 cameraLookAt, float aspectRatio)
        {
            // Draw the model.
            if (on)
            {
                // Fetched once and reused for all five soldiers, which is why they all show the
                // same pose.
                Matrix[] bones = animationPlayer.GetSkinTransforms();
                // Uses a 45-degree field of view and a near plane of 1.0; farPlaneDist must be
                // greater than 1.0 for this projection to be built.
                Matrix projection = Matrix.CreatePerspectiveFieldOfView(
                    MathHelper.PiOver4, aspectRatio,
                    1.0f, farPlaneDist);
            
                for (int j = 0; j < 5; j++)
                {
                    if ( !bested[j] )
                    {
                        // The soldier's placement is multiplied into View: with XNA's row-vector
                        // order the leftmost factor applies first, so the model is turned 90
                        // degrees about X, yawed by rot[j], moved to pos[j], and only then seen
                        // through the camera.
                        Matrix view = Matrix.CreateRotationX(MathHelper.PiOver2) * Matrix.CreateRotationY(rot[j]) *
                            Matrix.CreateTranslation(pos[j]) * Matrix.CreateLookAt(cameraPos, cameraLookAt, Vector3.Up);
                        // Every mesh is drawn once per live soldier with the settings just
                        // written, so five live soldiers mean five passes over the model.
                        foreach (ModelMesh mesh in models.SwordsmenModel.Meshes)
                        {
                            // The typed foreach casts each effect, so every effect on this model
                            // has to be a SkinnedEffect or the loop throws InvalidCastException.
                            foreach (SkinnedEffect effect in mesh.Effects)
                            {
                                effect.SetBoneTransforms(bones);
                                effect.View = view;
                                effect.Projection = projection;
                            }
                            mesh.Draw();
                        }
                    }
                }
            }
        }
    }
}
