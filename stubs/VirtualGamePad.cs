// Stand-in for an Xbox 360 controller, driven from the keyboard: machines without a game controller
// attach an SDL virtual game controller, so screens that read only GamePad.GetState can be played.
using System;
using System.Reflection;
using System.Runtime.InteropServices;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace rogue
{
    /// <summary>
    /// Attaches an SDL virtual game controller when SDL reports no joystick and drives it from the keyboard.
    /// </summary>
    public unsafe class VirtualGamePad : GameComponent
    {
        /// <summary>
        /// Key per button, in the order of SDL's default virtual game controller mapping:
        /// A, B, X, Y, Back, Guide (none), Start, left stick, right stick, left shoulder, right shoulder,
        /// D-pad up, down, left, right.
        /// </summary>
        static readonly Keys[] buttonKeys =
        {
            Keys.Enter, Keys.Escape, Keys.X, Keys.Y, Keys.Tab, Keys.None, Keys.Space, Keys.Home, Keys.End,
            Keys.PageUp, Keys.PageDown, Keys.Up, Keys.Down, Keys.Left, Keys.Right
        };

        // Static: one virtual controller per process. The crash screen's game, started while the
        // crashed game is still alive, drives the controller that game attached.
        static IntPtr joystick;
        static delegate* unmanaged[Cdecl]<IntPtr, int, byte, int> setButton;
        static delegate* unmanaged[Cdecl]<IntPtr, int, short, int> setAxis;
        static delegate* unmanaged[Cdecl]<void> joystickUpdate;

        /// <summary>
        /// Attaches and opens the virtual controller, unless one is attached already; call after the
        /// Game base constructor has run.
        /// </summary>
        public VirtualGamePad(Game game)
            : base(game)
        {
            UpdateOrder = int.MinValue;
            if (joystick != IntPtr.Zero)
                return;

            // Use the SDL library MonoGame loaded, so the controller is seen by GamePad.
            FieldInfo field = typeof(Game).Assembly.GetType("Sdl")?.GetField("NativeLibrary",
                BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public);
            IntPtr sdl = field == null ? IntPtr.Zero : (IntPtr)field.GetValue(null);
            if (sdl == IntPtr.Zero)
                return;

            var numJoysticks = (delegate* unmanaged[Cdecl]<int>)NativeLibrary.GetExport(sdl, "SDL_NumJoysticks");
            if (numJoysticks() != 0)
                return;

            var attachVirtual = (delegate* unmanaged[Cdecl]<int, int, int, int, int>)
                NativeLibrary.GetExport(sdl, "SDL_JoystickAttachVirtual");
            var open = (delegate* unmanaged[Cdecl]<int, IntPtr>)NativeLibrary.GetExport(sdl, "SDL_JoystickOpen");

            // Type 1 is SDL_JOYSTICK_TYPE_GAMECONTROLLER: 6 axes, 15 buttons, no hats.
            int index = attachVirtual(1, 6, 15, 0);
            if (index < 0)
                return;
            joystick = open(index);

            setButton = (delegate* unmanaged[Cdecl]<IntPtr, int, byte, int>)
                NativeLibrary.GetExport(sdl, "SDL_JoystickSetVirtualButton");
            setAxis = (delegate* unmanaged[Cdecl]<IntPtr, int, short, int>)
                NativeLibrary.GetExport(sdl, "SDL_JoystickSetVirtualAxis");
            joystickUpdate = (delegate* unmanaged[Cdecl]<void>)NativeLibrary.GetExport(sdl, "SDL_JoystickUpdate");
        }

        /// <summary>
        /// Copies the keyboard state to the virtual controller before anything reads GamePad.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            if (joystick == IntPtr.Zero)
                return;

            KeyboardState keys = Keyboard.GetState();
            for (int i = 0; i < buttonKeys.Length; i++)
                setButton(joystick, i, (byte)(buttonKeys[i] != Keys.None && keys.IsKeyDown(buttonKeys[i]) ? 1 : 0));

            // Axes: left x, left y (down is positive), right x, right y, left trigger, right trigger.
            setAxis(joystick, 0, Deflection(keys, Keys.Left, Keys.Right));
            setAxis(joystick, 1, Deflection(keys, Keys.Up, Keys.Down));
            setAxis(joystick, 2, 0);
            setAxis(joystick, 3, 0);
            setAxis(joystick, 4, short.MinValue);
            setAxis(joystick, 5, short.MinValue);
            joystickUpdate();
        }

        /// <summary>
        /// Full deflection of an axis towards the pressed key, or zero.
        /// </summary>
        static short Deflection(KeyboardState keys, Keys negative, Keys positive)
        {
            if (keys.IsKeyDown(negative) == keys.IsKeyDown(positive))
                return 0;
            return keys.IsKeyDown(negative) ? short.MinValue : short.MaxValue;
        }
    }
}
