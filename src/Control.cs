/*
 * Turns gamepad and keyboard state into one ControlInput snapshot per frame, which callers read
 * through Input and LastInput. Init sets DoUpdate and the repeat delays and then builds the
 * bindings. SetDefaultKeyBindings registers each button and key that Update later queries through
 * movementHandler, and its keyboard part depends on CurrentControllingDevice, so the bindings must
 * be rebuilt whenever the device changes, as Load does. Update feeds both device states to
 * movementHandler, then reads it in three passes with different ShowAnyActivity settings to fill
 * the movement, held-button and pressed-button fields. Save and Load store the controlling device
 * as a single byte.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;

namespace rogue
{
    public class Control
    {
        public static void Init()
        {
            DoUpdate = true;
            // These match the menu values Update picks, and Update overwrites both on every call
            // that gets past the DoUpdate check, so they only hold until then.
            Control.Delay_FirstPressed = TimeSpan.FromSeconds(0.5);
            Control.Delay_SecondPressed = TimeSpan.FromSeconds(0.1);
            SetDefaultKeyBindings();
        }

        /// <summary>
        /// Update enumerates screens through this, so ControlManager.ScreenManager must be set
        /// before the first Update call.
        /// </summary>
        static ScreenManager ScreenManager { get { return ControlManager.ScreenManager; } }

        public static TimeSpan Delay_FirstPressed { get; private set; }
        public static TimeSpan Delay_SecondPressed { get; private set; }

        /// <summary>
        /// Gamepad reads and ChatPad keyboard reads use this player; a USB keyboard is read without
        /// a player index.
        /// </summary>
        public static PlayerIndex ControllingPlayer = PlayerIndex.One;
        public static ControllingDevice CurrentControllingDevice = ControllingDevice.GamePad;

        /// <summary>
        /// Update shifts each current state into its previous field before reading the new one, so
        /// the previous fields lag exactly one Update call.
        /// </summary>
        static GamePadState gamePadState;
        static GamePadState prevGamePadState;

        static KeyboardState keyboardState;
        static KeyboardState prevKeyboardState;

        /// <summary>
        /// Null until SetDefaultKeyBindings runs; while it is null, Update stores an empty
        /// snapshot.
        /// </summary>
        static MovementHandlerWrapper movementHandler;

        /// <summary>
        /// Update moves cur into prev before building the new snapshot, so LastInput holds the
        /// snapshot from the preceding Update call that passed the DoUpdate check.
        /// </summary>
        static ControlInput curControlInput;
        static ControlInput prevControlInput;

        public static void SetDefaultKeyBindings()
        {
            // A new wrapper replaces the old one, so bindings for a previous device do not survive
            // a device change; its two timings are separate from Delay_FirstPressed and
            // Delay_SecondPressed.
            movementHandler = new MovementHandlerWrapper(TimeSpan.FromSeconds(0.5), TimeSpan.FromSeconds(0.25));

            movementHandler.Add(Buttons.LeftThumbstickUp);
            movementHandler.Add(Buttons.LeftThumbstickDown);
            movementHandler.Add(Buttons.LeftThumbstickLeft);
            movementHandler.Add(Buttons.LeftThumbstickRight);

            // Diagonals are registered as pairs so the direction methods can query both buttons
            // together with the two-argument IsActive.
            movementHandler.Add(Buttons.LeftThumbstickUp, Buttons.LeftThumbstickLeft);
            movementHandler.Add(Buttons.LeftThumbstickUp, Buttons.LeftThumbstickRight);
            movementHandler.Add(Buttons.LeftThumbstickDown, Buttons.LeftThumbstickLeft);
            movementHandler.Add(Buttons.LeftThumbstickDown, Buttons.LeftThumbstickRight);

            movementHandler.Add(Buttons.DPadUp);
            movementHandler.Add(Buttons.DPadDown);
            movementHandler.Add(Buttons.DPadLeft);
            movementHandler.Add(Buttons.DPadRight);

            movementHandler.Add(Buttons.DPadUp, Buttons.DPadLeft);
            movementHandler.Add(Buttons.DPadUp, Buttons.DPadRight);
            movementHandler.Add(Buttons.DPadDown, Buttons.DPadLeft);
            movementHandler.Add(Buttons.DPadDown, Buttons.DPadRight);


            // Face, menu, right stick and shoulder buttons are registered for every device,
            // because Update's button passes query them without checking the device.
            movementHandler.Add(Buttons.A);
            movementHandler.Add(Buttons.B);
            movementHandler.Add(Buttons.X);
            movementHandler.Add(Buttons.Y);

            movementHandler.Add(Buttons.Start);
            movementHandler.Add(Buttons.Back);
            movementHandler.Add(Buttons.RightThumbstickUp);
            movementHandler.Add(Buttons.RightThumbstickDown);

            movementHandler.Add(Buttons.RightStick);
            movementHandler.Add(Buttons.LeftStick);
            movementHandler.Add(Buttons.RightShoulder);
            movementHandler.Add(Buttons.LeftShoulder);
            
            

            // Only the controlling device's keys are added, and any other device gets none:
            // USBKeyboard gets the numpad, arrows and a few editing keys, and ChatPad gets the W E
            // R, S D F, Z X C block, a 3x3 grid around D.
            switch (CurrentControllingDevice)
            {
                case ControllingDevice.USBKeyboard:
                    movementHandler.Add(Keys.NumPad1);
                    movementHandler.Add(Keys.NumPad2);
                    movementHandler.Add(Keys.NumPad3);
                    movementHandler.Add(Keys.NumPad4);
                    movementHandler.Add(Keys.NumPad5);
                    movementHandler.Add(Keys.NumPad6);
                    movementHandler.Add(Keys.NumPad7);
                    movementHandler.Add(Keys.NumPad8);
                    movementHandler.Add(Keys.NumPad9);
                    movementHandler.Add(Keys.NumPad0);
                    movementHandler.Add(Keys.Enter);
                    movementHandler.Add(Keys.Add);
                    movementHandler.Add(Keys.Subtract);
                    movementHandler.Add(Keys.Multiply);
                    movementHandler.Add(Keys.Divide);
                    movementHandler.Add(Keys.Decimal);
                    movementHandler.Add(Keys.PageUp);
                    movementHandler.Add(Keys.PageDown);
                    movementHandler.Add(Keys.End);
                    movementHandler.Add(Keys.Up);
                    movementHandler.Add(Keys.Down);
                    movementHandler.Add(Keys.Left);
                    movementHandler.Add(Keys.Right);
                    break;
                case ControllingDevice.ChatPad:
                    movementHandler.Add(Keys.W);
                    movementHandler.Add(Keys.E);
                    movementHandler.Add(Keys.R);
                    movementHandler.Add(Keys.S);
                    movementHandler.Add(Keys.D);
                    movementHandler.Add(Keys.F);
                    movementHandler.Add(Keys.Z);
                    movementHandler.Add(Keys.X);
                    movementHandler.Add(Keys.C);
                    break;
            }
        }

        /// <summary>
        /// Reads the first byte of controls.dat as the controlling device and rebuilds the bindings
        /// for it. If storage is not ready or the file does not exist, the device and bindings stay
        /// unchanged; any exception is swallowed.
        /// </summary>
        public static void Load()
        {
            try
            {
                if (StorageComponent.GetStorageState() == StorageDeviceState.IsReady)
                {
                    using (StorageContainer container = StorageComponent.GetStorageDevice().OpenContainer("Dungeon Adventure - Save Data"))
                    {
                        string filepath = System.IO.Path.Combine(container.Path, "controls.dat");

                        if (System.IO.File.Exists(filepath) == true)
                        {
                            using System.IO.FileStream file = System.IO.File.Open(filepath, System.IO.FileMode.Open);
                            System.IO.BinaryReader reader = new System.IO.BinaryReader(file);

                            // An empty file makes ReadByte throw, which leaves the device
                            // unchanged. A byte that matches no ControllingDevice member is still
                            // cast, and SetDefaultKeyBindings then adds no keyboard keys.
                            CurrentControllingDevice = (ControllingDevice)reader.ReadByte();

                            // Must come after the device assignment, because the key set chosen
                            // depends on CurrentControllingDevice.
                            SetDefaultKeyBindings();


                            reader.Close();
                            file.Close();
                            file.Dispose();
                        }
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Writes the device as one byte to controls.dat in the same container Load reads, and
        /// FileMode.Create replaces any earlier file. Nothing is written when storage is not ready,
        /// and failures are swallowed.
        /// </summary>
        public static void Save()
        {
            try
            {
                if (StorageComponent.GetStorageState() == StorageDeviceState.IsReady)
                {
                    using (StorageContainer container = StorageComponent.GetStorageDevice().OpenContainer("Dungeon Adventure - Save Data"))
                    {
                        string filepath = System.IO.Path.Combine(container.Path, "controls.dat");

                        using System.IO.FileStream file = System.IO.File.Open(filepath, System.IO.FileMode.Create);
                        System.IO.BinaryWriter writer = new System.IO.BinaryWriter(file);

                        // Narrowed to a byte so that it matches the single ReadByte in Load.
                        writer.Write((byte)CurrentControllingDevice);

                        writer.Close();
                        file.Close();
                        file.Dispose();
                    }
                }
            }
            catch
            {
            }
        }

        public static ControlInput Input { get { return curControlInput; } }
        public static ControlInput LastInput { get { return prevControlInput; } }

        public static bool DoUpdate { get; set; }
        /// <summary>
        /// Builds a fresh ControlInput on each call. When DoUpdate is false it does nothing, and
        /// Input and LastInput keep their values.
        /// </summary>
        public static void Update()
        {
            if (DoUpdate == false)
                return;

            // Set when any active screen is a MenuScreen, or when an active GameplayScreen's
            // player has MenuAlpha above zero.
            bool delaytrigger = false;

            foreach (GameScreen screen in ScreenManager.GetScreens())
            {
                if (screen.IsActive)
                {
                    if (screen is MenuScreen)
                    {
                        delaytrigger = true;
                    }

                    // Each link is null-checked so that a gameplay screen without main or player
                    // does not throw.
                    if (screen is GameplayScreen)
                        if ((screen as GameplayScreen).main != null)
                            if ((screen as GameplayScreen).main.player != null)
                                if ((screen as GameplayScreen).main.player.MenuAlpha > 0)
                                {
                                    delaytrigger = true;
                                }
                }
            }

            // Only the second delay differs: 0.1 s while the menu condition holds and 0.2 s
            // otherwise, with the first delay at 0.5 s in both cases.
            if (delaytrigger)
            {
                Control.Delay_FirstPressed = TimeSpan.FromSeconds(0.5);
                Control.Delay_SecondPressed = TimeSpan.FromSeconds(0.1);
            }
            else
            {
                Control.Delay_FirstPressed = TimeSpan.FromSeconds(0.5);
                Control.Delay_SecondPressed = TimeSpan.FromSeconds(0.2);
            }

            // This shift happens before the null-handler check below, so LastInput still advances
            // when the method returns early.
            prevControlInput = curControlInput;

            ControlInput input = new ControlInput();

            prevGamePadState = gamePadState;
            prevKeyboardState = keyboardState;
            gamePadState = GamePad.GetState(ControllingPlayer);

            // A ChatPad belongs to a controller, so its keys come from that player's keyboard
            // state; other devices read the plain keyboard state.
            if (CurrentControllingDevice == ControllingDevice.ChatPad)
                keyboardState = Keyboard.GetState(ControllingPlayer);
            else
                keyboardState = Keyboard.GetState();

            // Without bindings, the empty snapshot still replaces the current one.
            if (movementHandler == null)
            {
                curControlInput = input;
                return;
            }
            // Both states are fed on every call, gamepad first, before any IsActive query.
            movementHandler.Update(gamePadState);
            movementHandler.Update(keyboardState);
            // First pass, with ShowAnyActivity false: directions go into Velocity. The keyboard is
            // read second, so a keyboard direction overrides a thumbstick or D-pad direction.
            movementHandler.ShowAnyActivity = false;

            {

                Vector2? direction;

                direction = GetDirection_Thumbstick();
                if (direction.HasValue)
                    input.Velocity = direction.Value;

                direction = GetDirection_Keyboard();
                if (direction.HasValue)
                    input.Velocity = direction.Value;
            }
            // Second pass, with ShowAnyActivity true: the direction queries are repeated into dir
            // and the held-button flags are filled. IsActive is read under the other flag setting
            // here, so dir and Velocity are filled independently.
            movementHandler.ShowAnyActivity = true;
            {
                Vector2? direction;

                direction = GetDirection_Thumbstick();
                if (direction.HasValue)
                    input.dir = direction.Value;

                direction = GetDirection_Keyboard();
                if (direction.HasValue)
                    input.dir = direction.Value;


                if (movementHandler.IsActive(Buttons.A))
                    input.buttondown_A = true;
                if (movementHandler.IsActive(Buttons.X))
                    input.buttondown_X = true;
                // Checked for every device, although NumPad0 is only bound when the device is
                // USBKeyboard.
                if (movementHandler.IsActive(Keys.NumPad0))
                    input.buttondown_X = true;

                // Enter counts as a held A for both ChatPad and USBKeyboard.
                if (CurrentControllingDevice == ControllingDevice.ChatPad || CurrentControllingDevice == ControllingDevice.USBKeyboard)
                    if (movementHandler.IsActive(Keys.Enter))
                        input.buttondown_A = true;
            }
            // Third pass, back with ShowAnyActivity false: fills the buttonhit_ flags.
            movementHandler.ShowAnyActivity = false;
            {
                if (movementHandler.IsActive(Buttons.A))
                    input.buttonhit_A = true;

                if (movementHandler.IsActive(Buttons.B))
                    input.buttonhit_B = true;

                if (movementHandler.IsActive(Buttons.X))
                    input.buttonhit_X = true;

                if (movementHandler.IsActive(Buttons.Y))
                    input.buttonhit_Y = true;


                if (movementHandler.IsActive(Buttons.Start))
                    input.buttonhit_start = true;

                if (movementHandler.IsActive(Buttons.Back))
                    input.buttonhit_select = true;

                if (movementHandler.IsActive(Buttons.LeftStick))
                    input.buttonhit_leftstick = true;

                // Right stick up and down map to zoom in and out, and clicking the right stick
                // maps to the default zoom.
                if (movementHandler.IsActive(Buttons.RightThumbstickUp))
                    input.buttonhit_zoomin = true;

                if (movementHandler.IsActive(Buttons.RightThumbstickDown))
                    input.buttonhit_zoomout = true;

                if (movementHandler.IsActive(Buttons.RightStick))
                    input.buttonhit_zoomdefault = true;

                if (movementHandler.IsActive(Buttons.LeftShoulder))
                    input.buttonhit_leftshoulder = true;

                if (movementHandler.IsActive(Buttons.RightShoulder))
                    input.buttonhit_rightshoulder = true;

                // Flags are only ever set to true, so a key and a button mapped to the same flag
                // combine as an OR. For example, NumPad5 or Enter on a USB keyboard triggers
                // buttonhit_A just as the A button does.
                switch (CurrentControllingDevice)
                {
                    case ControllingDevice.USBKeyboard:
                        if (movementHandler.IsActive(Keys.NumPad5) || movementHandler.IsActive(Keys.Enter))
                            input.buttonhit_A = true;

                        if (movementHandler.IsActive(Keys.Decimal))
                            input.buttonhit_B = true;

                        if (movementHandler.IsActive(Keys.NumPad0))
                            input.buttonhit_X = true;

                        if (movementHandler.IsActive(Keys.Divide))
                            input.buttonhit_Y = true;

                        if (movementHandler.IsActive(Keys.Multiply))
                            input.buttonhit_rightshoulder = true;

                        if (movementHandler.IsActive(Keys.Subtract))
                            input.buttonhit_start = true;

                        if (movementHandler.IsActive(Keys.Add))
                            input.buttonhit_leftshoulder = true;

                        if (movementHandler.IsActive(Keys.PageUp))
                            input.buttonhit_zoomin = true;

                        if (movementHandler.IsActive(Keys.PageDown))
                            input.buttonhit_zoomout = true;

                        if (movementHandler.IsActive(Keys.End))
                            input.buttonhit_zoomdefault = true;
                        break;

                    case ControllingDevice.ChatPad:
                        // On a ChatPad, D, the centre of the movement grid, acts as A.
                        if (movementHandler.IsActive(Keys.D))
                            input.buttonhit_A = true;
                        break;
                }
            }

            curControlInput = input;
        }

        /// <summary>
        /// Returns null when no left thumbstick or D-pad binding is active. The checks run in a
        /// fixed order and each match overwrites the one before, so diagonals beat single
        /// directions and the D-pad beats the thumbstick.
        /// </summary>
        static Vector2? GetDirection_Thumbstick()
        {
            Vector2? direction = null;

            if (movementHandler.IsActive(Buttons.LeftThumbstickUp))
                direction = Vector2.UnitY;
            if (movementHandler.IsActive(Buttons.LeftThumbstickDown))
                direction = -Vector2.UnitY;
            if (movementHandler.IsActive(Buttons.LeftThumbstickLeft))
                direction = -Vector2.UnitX;
            if (movementHandler.IsActive(Buttons.LeftThumbstickRight))
                direction = Vector2.UnitX;



            // Two-button checks come after the single ones. With up and right held, the single
            // checks end on right, giving (1, 0), and this check then replaces it with (1, 1).
            if (movementHandler.IsActive(Buttons.LeftThumbstickUp, Buttons.LeftThumbstickRight))
                direction = Vector2.UnitY + Vector2.UnitX;
            if (movementHandler.IsActive(Buttons.LeftThumbstickUp, Buttons.LeftThumbstickLeft))
                direction = Vector2.UnitY + (-Vector2.UnitX);
            if (movementHandler.IsActive(Buttons.LeftThumbstickDown, Buttons.LeftThumbstickRight))
                direction = (-Vector2.UnitY) + Vector2.UnitX;
            if (movementHandler.IsActive(Buttons.LeftThumbstickDown, Buttons.LeftThumbstickLeft))
                direction = (-Vector2.UnitY) + (-Vector2.UnitX);



            // The D-pad is checked after the thumbstick, so when both are held the D-pad direction
            // is returned.
            if (movementHandler.IsActive(Buttons.DPadUp))
                direction = Vector2.UnitY;
            if (movementHandler.IsActive(Buttons.DPadDown))
                direction = -Vector2.UnitY;
            if (movementHandler.IsActive(Buttons.DPadLeft))
                direction = -Vector2.UnitX;
            if (movementHandler.IsActive(Buttons.DPadRight))
                direction = Vector2.UnitX;



            if (movementHandler.IsActive(Buttons.DPadUp, Buttons.DPadRight))
                direction = Vector2.UnitY + Vector2.UnitX;
            if (movementHandler.IsActive(Buttons.DPadUp, Buttons.DPadLeft))
                direction = Vector2.UnitY + (-Vector2.UnitX);
            if (movementHandler.IsActive(Buttons.DPadDown, Buttons.DPadRight))
                direction = (-Vector2.UnitY) + Vector2.UnitX;
            if (movementHandler.IsActive(Buttons.DPadDown, Buttons.DPadLeft))
                direction = (-Vector2.UnitY) + (-Vector2.UnitX);


            // Y is flipped so that up yields negative Y. For example, D-pad up plus right gives
            // (1, 1) before this line and (1, -1) after it; diagonals are not normalized, so their
            // length is about 1.41.
            if (direction.HasValue)
                direction = new Vector2(direction.Value.X, -direction.Value.Y);
            return direction;
        }
        /// <summary>
        /// Follows the same overwrite-in-order rule as GetDirection_Thumbstick, and returns null
        /// for any device other than USBKeyboard and ChatPad or when no movement key is active.
        /// </summary>
        static Vector2? GetDirection_Keyboard()
        {
            Vector2? direction = null;


            switch (CurrentControllingDevice)
            {
                case ControllingDevice.USBKeyboard:
                    if (movementHandler.IsActive(Keys.NumPad8))
                        direction = Vector2.UnitY;
                    if (movementHandler.IsActive(Keys.NumPad2))
                        direction = -Vector2.UnitY;
                    if (movementHandler.IsActive(Keys.NumPad4))
                        direction = -Vector2.UnitX;
                    if (movementHandler.IsActive(Keys.NumPad6))
                        direction = Vector2.UnitX;

                    // Numpad corners are diagonals and are checked after the single directions, so
                    // a corner key overrides any of them.
                    if (movementHandler.IsActive(Keys.NumPad7))
                        direction = Vector2.UnitY + (-Vector2.UnitX);
                    if (movementHandler.IsActive(Keys.NumPad9))
                        direction = Vector2.UnitY + Vector2.UnitX;
                    if (movementHandler.IsActive(Keys.NumPad1))
                        direction = (-Vector2.UnitY) + (-Vector2.UnitX);
                    if (movementHandler.IsActive(Keys.NumPad3))
                        direction = (-Vector2.UnitY) + Vector2.UnitX;


                    // Arrow keys come last, so an arrow overrides any numpad key held at the same
                    // time.
                    if (movementHandler.IsActive(Keys.Up))
                        direction = Vector2.UnitY;
                    if (movementHandler.IsActive(Keys.Down))
                        direction = -Vector2.UnitY;
                    if (movementHandler.IsActive(Keys.Left))
                        direction = -Vector2.UnitX;
                    if (movementHandler.IsActive(Keys.Right))
                        direction = Vector2.UnitX;
                    break;
                case ControllingDevice.ChatPad:
                    if (movementHandler.IsActive(Keys.E))
                        direction = Vector2.UnitY;
                    if (movementHandler.IsActive(Keys.X))
                        direction = -Vector2.UnitY;
                    if (movementHandler.IsActive(Keys.S))
                        direction = -Vector2.UnitX;
                    if (movementHandler.IsActive(Keys.F))
                        direction = Vector2.UnitX;

                    if (movementHandler.IsActive(Keys.W))
                        direction = Vector2.UnitY + (-Vector2.UnitX);
                    if (movementHandler.IsActive(Keys.R))
                        direction = Vector2.UnitY + Vector2.UnitX;
                    if (movementHandler.IsActive(Keys.Z))
                        direction = (-Vector2.UnitY) + (-Vector2.UnitX);
                    if (movementHandler.IsActive(Keys.C))
                        direction = (-Vector2.UnitY) + Vector2.UnitX;
                    break;
            }

            // Same Y flip as the thumbstick path, so NumPad8 yields (0, -1).
            if (direction.HasValue)
                direction = new Vector2(direction.Value.X, -direction.Value.Y);
            return direction;
        }
    }
}
