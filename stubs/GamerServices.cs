// Stand-in for Microsoft.Xna.Framework.GamerServices, the Xbox LIVE sign-in and billing service of
// XNA 3.1, which MonoGame does not have. Nobody is signed in, and the game is not bought:
// Guide.IsTrialMode answers true unless a test's own call sets Guide.SimulateTrialMode to false.
using System.Collections.Generic;

namespace Microsoft.Xna.Framework.GamerServices
{
    /// <summary>Registers the service with the game; there is nothing to pump here.</summary>
    public class GamerServicesComponent : GameComponent
    {
        public GamerServicesComponent(Game game)
            : base(game)
        {
        }
    }

    public static class Guide
    {
        /// <summary>Whether the licence is a trial. Unpaid until a test sets it off.</summary>
        public static bool SimulateTrialMode { get; set; } = true;

        public static bool IsTrialMode
        {
            get { return SimulateTrialMode; }
        }

        /// <summary>No marketplace can be reached, so no purchase is offered.</summary>
        public static void ShowMarketplace(PlayerIndex player)
        {
        }
    }

    public enum GamerPresenceMode
    {
        AtMenu,
    }

    public class GamerPresence
    {
        public GamerPresenceMode PresenceMode { get; set; }
    }

    public class GamerPrivileges
    {
        public bool AllowPurchaseContent { get; }
    }

    public abstract class Gamer
    {
        /// <summary>Nobody signs in to this stand-in.</summary>
        public static IList<SignedInGamer> SignedInGamers { get; } = new List<SignedInGamer>().AsReadOnly();
    }

    public class SignedInGamer : Gamer
    {
        public PlayerIndex PlayerIndex { get; }
        public GamerPrivileges Privileges { get; } = new GamerPrivileges();
        public GamerPresence Presence { get; } = new GamerPresence();
    }
}
