// Stand-in for the Xbox LIVE gamer services (Microsoft.Xna.Framework.GamerServices), which
// MonoGame does not have: only the members the game calls. Nobody is signed in and the game is
// never bought: IsTrialMode answers unpaid, ShowMarketplace fails as it does with no profile, and
// message boxes are written to standard output.
using System;
using System.Collections.Generic;
using System.Threading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Storage;

namespace Microsoft.Xna.Framework.GamerServices
{
    public enum MessageBoxIcon { None, Error, Warning, Alert }

    public class GamerServicesComponent : GameComponent
    {
        public GamerServicesComponent(Game game) : base(game) { }
    }

    public static class Guide
    {
        static bool purchased;

        public static bool SimulateTrialMode { get; set; }

        /// <summary>Unpaid, whatever SimulateTrialMode says; only a test may buy the game.</summary>
        public static bool IsTrialMode { get { return !purchased; } }

        internal static void SetPurchased(bool value) { purchased = value; }

        public static bool IsVisible { get { return false; } }

        public static void ShowMarketplace(PlayerIndex player)
        {
            throw new InvalidOperationException("No signed-in profile can purchase content.");
        }

        public static IAsyncResult BeginShowMessageBox(PlayerIndex player, string title, string text,
            IEnumerable<string> buttons, int focusButton, MessageBoxIcon icon, AsyncCallback callback, object state)
        {
            Console.WriteLine(title + ": " + text);
            return Complete(callback, state, (int?)0);
        }

        public static int? EndShowMessageBox(IAsyncResult result)
        {
            return (int?)((CompletedResult)result).Value;
        }

        public static IAsyncResult BeginShowStorageDeviceSelector(AsyncCallback callback, object state)
        {
            return Complete(callback, state, new StorageDevice());
        }

        public static StorageDevice EndShowStorageDeviceSelector(IAsyncResult result)
        {
            return (StorageDevice)((CompletedResult)result).Value;
        }

        static IAsyncResult Complete(AsyncCallback callback, object state, object value)
        {
            CompletedResult result = new CompletedResult(state, value);
            if (callback != null)
                callback(result);
            return result;
        }

        class CompletedResult : IAsyncResult
        {
            public CompletedResult(object state, object value) { AsyncState = state; Value = value; }
            public object Value { get; private set; }
            public object AsyncState { get; private set; }
            public WaitHandle AsyncWaitHandle { get { return new ManualResetEvent(true); } }
            public bool CompletedSynchronously { get { return true; } }
            public bool IsCompleted { get { return true; } }
        }
    }
}
