using System;
using Microsoft.Xna.Framework;

namespace JoustingGame
{
    /// <summary>
    /// Carries the PlayerIndex of the controller that raised an event to whoever handles that
    /// event.
    /// </summary>
    class PlayerIndexEventArgs : EventArgs
    {
        PlayerIndex playerIndex;

        /// <summary>
        /// Constructor.
        /// </summary>
        public PlayerIndexEventArgs(PlayerIndex playerIndex)
        {
            this.playerIndex = playerIndex;
        }


        /// <summary>
        /// Gets the player that this event refers to.
        /// </summary>
        public PlayerIndex PlayerIndex
        {
            get { return playerIndex; }
        }
    }
}
