// Stand-in for XNA's GamerServices (console sign-in, Guide, marketplace, avatars), which no package
// serves here. There is one local profile, "Player" on PlayerIndex.One, never signed in to LIVE; the
// Guide is never visible, its dialogs end at once, and the game always runs as a trial unless a test
// sets Guide.SimulateTrialMode.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading;
using Microsoft.Xna.Framework.Storage;

namespace Microsoft.Xna.Framework.GamerServices
{
    /// <summary>
    /// The component that ran the console's gamer services each frame. Nothing runs here.
    /// </summary>
    public class GamerServicesComponent : GameComponent
    {
        public GamerServicesComponent(Game game)
            : base(game)
        {
        }
    }

    public enum MessageBoxIcon
    {
        None,
        Warning,
    }

    /// <summary>
    /// The console's system overlay. It never shows here, and every dialog completes at once.
    /// </summary>
    public static class Guide
    {
        /// <summary>
        /// Test hook: what IsTrialMode answers. True (trial) unless a test changes it; no game code,
        /// setting or environment variable touches it.
        /// </summary>
        public static bool SimulateTrialMode { get; set; } = true;

        /// <summary>True: the game runs as a trial, unless a test sets SimulateTrialMode to false.</summary>
        public static bool IsTrialMode
        {
            get { return SimulateTrialMode; }
        }

        /// <summary>The overlay is never open.</summary>
        public static bool IsVisible
        {
            get { return false; }
        }

        /// <summary>
        /// Completes at once with the one local storage device; the callback, if any, is invoked
        /// before this returns.
        /// </summary>
        public static IAsyncResult BeginShowStorageDeviceSelector(AsyncCallback callback, object state)
        {
            return GuideAsyncResult.Complete(new StorageDevice(), callback, state);
        }

        public static StorageDevice EndShowStorageDeviceSelector(IAsyncResult result)
        {
            return (StorageDevice)GuideAsyncResult.From(result).Value;
        }

        /// <summary>
        /// Completes at once as if the box were closed without choosing a button; the callback, if
        /// any, is invoked before this returns.
        /// </summary>
        public static IAsyncResult BeginShowMessageBox(PlayerIndex player, string title, string text,
            IEnumerable<string> buttons, int focusButton, MessageBoxIcon icon, AsyncCallback callback, object state)
        {
            return GuideAsyncResult.Complete(null, callback, state);
        }

        /// <summary>The chosen button index; always null (no button chosen).</summary>
        public static int? EndShowMessageBox(IAsyncResult result)
        {
            return (int?)GuideAsyncResult.From(result).Value;
        }

        /// <summary>There is no marketplace; nothing changes.</summary>
        public static void ShowMarketplace(PlayerIndex player)
        {
        }

        /// <summary>There is no sign-in service; nothing changes.</summary>
        public static void ShowSignIn(int paneCount, bool onlineOnly)
        {
        }

        /// <summary>There is no messaging service; nothing is sent.</summary>
        public static void ShowComposeMessage(PlayerIndex player, string text, IEnumerable<Gamer> recipients)
        {
        }

        /// <summary>
        /// The result of a Guide operation that has already finished.
        /// </summary>
        private sealed class GuideAsyncResult : IAsyncResult
        {
            private ManualResetEvent waitHandle;

            private GuideAsyncResult(object value, object state)
            {
                Value = value;
                AsyncState = state;
            }

            public object Value { get; private set; }
            public object AsyncState { get; private set; }
            public bool CompletedSynchronously { get { return true; } }
            public bool IsCompleted { get { return true; } }

            public WaitHandle AsyncWaitHandle
            {
                get
                {
                    if (waitHandle == null)
                        waitHandle = new ManualResetEvent(true);
                    return waitHandle;
                }
            }

            public static GuideAsyncResult Complete(object value, AsyncCallback callback, object state)
            {
                GuideAsyncResult result = new GuideAsyncResult(value, state);
                if (callback != null)
                    callback(result);
                return result;
            }

            public static GuideAsyncResult From(IAsyncResult result)
            {
                GuideAsyncResult r = result as GuideAsyncResult;
                if (r == null)
                    throw new ArgumentException("The result did not come from this Guide operation.", "result");
                return r;
            }
        }
    }

    /// <summary>
    /// A player profile: the signed-in local profile, or a player in a network session.
    /// </summary>
    public abstract class Gamer
    {
        private static readonly SignedInGamerCollection signedInGamers = new SignedInGamerCollection(
            new SignedInGamer[] { new SignedInGamer("Player", PlayerIndex.One) });

        internal Gamer(string gamertag)
        {
            Gamertag = gamertag;
        }

        public string Gamertag { get; private set; }

        /// <summary>Free for the game's own data.</summary>
        public object Tag { get; set; }

        /// <summary>The local profiles: one, "Player" on PlayerIndex.One.</summary>
        public static SignedInGamerCollection SignedInGamers
        {
            get { return signedInGamers; }
        }
    }

    /// <summary>
    /// The signed-in local profiles, enumerable and indexed by controller.
    /// </summary>
    public class SignedInGamerCollection : ReadOnlyCollection<SignedInGamer>
    {
        internal SignedInGamerCollection(IList<SignedInGamer> gamers)
            : base(gamers)
        {
        }

        /// <summary>The profile signed in on that controller, or null.</summary>
        public SignedInGamer this[PlayerIndex index]
        {
            get
            {
                foreach (SignedInGamer gamer in this)
                {
                    if (gamer.PlayerIndex == index)
                        return gamer;
                }
                return null;
            }
        }
    }

    /// <summary>
    /// A local profile. It is not signed in to LIVE and may not purchase content.
    /// </summary>
    public class SignedInGamer : Gamer
    {
        internal SignedInGamer(string gamertag, PlayerIndex playerIndex)
            : base(gamertag)
        {
            PlayerIndex = playerIndex;
            Privileges = new GamerPrivileges();
            Avatar = new AvatarDescription();
        }

        public PlayerIndex PlayerIndex { get; private set; }

        public bool IsSignedInToLive
        {
            get { return false; }
        }

        public GamerPrivileges Privileges { get; private set; }

        /// <summary>The profile's avatar; there is none here, so it is not valid.</summary>
        public AvatarDescription Avatar { get; private set; }
    }

    public class GamerPrivileges
    {
        internal GamerPrivileges()
        {
        }

        public bool AllowPurchaseContent
        {
            get { return false; }
        }
    }

    /// <summary>
    /// A profile's avatar. No avatar data exists here, so it is never valid.
    /// </summary>
    public class AvatarDescription
    {
        public bool IsValid
        {
            get { return false; }
        }
    }

    public enum AvatarAnimationPreset
    {
        Celebrate,
    }

    /// <summary>
    /// Thrown when a profile lacks the privilege an operation needs.
    /// </summary>
    public class GamerPrivilegeException : Exception
    {
        public GamerPrivilegeException()
        {
        }

        public GamerPrivilegeException(string message)
            : base(message)
        {
        }
    }
}
