/*
 * Drives the asynchronous Guide storage device selector and reports its outcome through shared
 * static state and two events. BeginStorageDeviceSelection clears earlier state and either starts
 * the selector or, if the Guide is already showing, marks it to start later. Update, run as a game
 * component, starts that deferred selector, collects the finished result, and treats exceptions or
 * a null device as a cancel. After a result, Update raises OnCancel or OnDisconnect at most once
 * per selection, and GetStorageState and GetStorageDevice expose the outcome.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.GamerServices;

namespace rogue{
    public class StorageComponent: GameComponent{
        public StorageComponent(Game g): base(g){}
        
        private static bool StorageDeviceRequested = false;
        private static bool UserCancelledSelection = false;
        /// <summary>
        /// Stays false until the first selection finishes, so no event fires before then;
        /// ResetState does not clear it.
        /// </summary>
        private static bool HasInitialized = false;
        private static IAsyncResult result;
        private static StorageDevice storageDevice;
        private static bool WaitingForGuideToClose = false;
        private static bool HaveFiredOnDisconnect = false;
        private static bool HaveFiredOnCancel = false;

        public static event EventHandler OnDisconnect;
        public static event EventHandler OnCancel;

        /// <summary>
        /// Checks in priority order: a pending request, then a cancel, then a missing device, then
        /// the connection. A cancelled selection therefore reports IsCancelled even though
        /// storageDevice is null.
        /// </summary>
        public static StorageDeviceState GetStorageState(){
            if (!StorageDeviceRequested){
                 if (!UserCancelledSelection){
                    if (storageDevice != null){
                        if (storageDevice.IsConnected){
                            return StorageDeviceState.IsReady;
                        } else {
                            return StorageDeviceState.IsDisconnected;
                        }
                    } else {
                        return StorageDeviceState.IsNull;
                    }
                 } else {
                     return StorageDeviceState.IsCancelled;
                 }
            } else {
                return StorageDeviceState.IsRequested;
            }
        }

        public static StorageDevice GetStorageDevice(){
            return storageDevice;
        }

        public static void BeginStorageDeviceSelection(){
            // Also clears the event-fired flags, so a new selection can raise OnCancel or
            // OnDisconnect again.
            ResetState();

            StorageDeviceRequested = true;
            if (!Guide.IsVisible){
                try {
                    // If this throws, StorageDeviceRequested stays true with a null result, and
                    // the next Update's result.IsCompleted lands in the outer catch, which records
                    // a cancel and raises OnCancel.
                    result = Guide.BeginShowStorageDeviceSelector(null, null);
                } catch { // device selection prevented by app (ie: storage device access prevented while YN pending)
                    // do nothing
                }
            } else {
                // Update starts the selector on the first call where the Guide is no longer
                // visible.
                WaitingForGuideToClose = true;
            }
        }

        private static void ResetState(){
            UserCancelledSelection = false;
            StorageDeviceRequested = false;
            result = null;
            storageDevice = null;
            HaveFiredOnCancel = false;
            HaveFiredOnDisconnect = false;
            WaitingForGuideToClose = false;
        }

        public override void Update(GameTime gameTime){
            base.Update(gameTime);
            try {
                // If starting the deferred selector throws, the wait is dropped with
                // StorageDeviceRequested still true and result null, so the next call reaches the
                // outer catch and records a cancel.
                if (WaitingForGuideToClose){
                    if (!Guide.IsVisible) {
                        try {
                            result = Guide.BeginShowStorageDeviceSelector(null, null);
                            WaitingForGuideToClose = false;

                        } catch {
                            // device selection prevented by app (ie: storage device access prevented while YN pending)
                            // do nothing
                            WaitingForGuideToClose = false;
                        }
                    }
                } else if (StorageDeviceRequested && result.IsCompleted){
                    try {
                        // The request flag is cleared first so the completed result is not handled
                        // a second time.
                        StorageDeviceRequested = false;
                        storageDevice = Guide.EndShowStorageDeviceSelector(result);
                        // A null device from EndShowStorageDeviceSelector is treated the same as a
                        // cancel.
                        if (storageDevice == null){
                            UserCancelledSelection = true;
                        } else {
                            UserCancelledSelection = false;
                        }
                        HasInitialized = true;
                    } catch {  // user pressed b during the selection
                        StorageDeviceRequested = false;
                        UserCancelledSelection = true;
                        HasInitialized = true;
                    }
                }
            } catch { // guide is closing...
                StorageDeviceRequested = false;
                UserCancelledSelection = true;
                WaitingForGuideToClose = false;
                HasInitialized = true;
            }
            
            // Example: a device is chosen and later unplugged, so GetStorageState returns
            // IsDisconnected. OnDisconnect then fires on that call, and HaveFiredOnDisconnect
            // blocks repeats until the next BeginStorageDeviceSelection.
            if (HasInitialized){
                if (!UserCancelledSelection) {
                    if (GetStorageState() == StorageDeviceState.IsDisconnected){
                        if (!HaveFiredOnDisconnect){
                            if (OnDisconnect != null){
                                // Both events are raised with a null sender and null arguments.
                                OnDisconnect(null, null);
                            }
                            HaveFiredOnDisconnect = true;
                        }
                    }
                } else {
                    if (!HaveFiredOnCancel){
                        if (OnCancel != null){
                            OnCancel(null, null);
                        }
                        HaveFiredOnCancel = true;
                    }
                }
            }
        }
    }
}
