/*
 * Keeps a rumble request for each controller, made of an intensity, a start tick and a duration.
 * SetVibration records a request. Update runs each frame, zeroes any request that has expired, and
 * sends the intensity to both motors through GamePad.SetVibration. DamageRumble and
 * UpdateHeartbeat are preset patterns for Control.ControllingPlayer. In attract mode, Update sends
 * nothing and DamageRumble does nothing.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;

namespace rogue
{
    class RumbleComponent : GameComponent
    {
        /// <summary>
        /// Entries are filled by the constructor, and each one holds the PlayerIndex its slot
        /// drives.
        /// </summary>
        static RumbleController[] controllers = new RumbleController[InputState.MaxInputs];
        public static bool IsInAttractMode = false;
		static int LastHeartbeatTime = 0;
        public RumbleComponent(Game game)
            : base(game)
        {
            for (int i = 0; i < InputState.MaxInputs; i++)
            {
                controllers[i] = new RumbleController();
                controllers[i].controllerIndex = IndexToPlayerIndex(i);
            }
        }

        public static void SetVibration(PlayerIndex controller, float value, TimeSpan duration)
        {
            // Each field is written through the array index. Because RumbleController is a struct,
            // copying it to a local would change only the copy.
            controllers[PlayerIndexToIndex(controller)].timeSinceStart = Environment.TickCount;
            controllers[PlayerIndexToIndex(controller)].intensity = value;
            controllers[PlayerIndexToIndex(controller)].duration = duration;
        }

        struct RumbleController
        {
            public PlayerIndex controllerIndex;
            public int timeSinceStart;
            public float intensity;
            public TimeSpan duration;
        }
        /// <summary>
        /// Any value other than One to Four maps to slot 0.
        /// </summary>
        private static int PlayerIndexToIndex(PlayerIndex index)
        {
            switch (index)
            {
                case PlayerIndex.One:
                    return 0;
                case PlayerIndex.Two:
                    return 1;
                case PlayerIndex.Three:
                    return 2;
                case PlayerIndex.Four:
                    return 3;
                default:
                    return 0;
            }
        }
        /// <summary>
        /// Slots past 3 map to PlayerIndex.One.
        /// </summary>
        private static PlayerIndex IndexToPlayerIndex(int index)
        {
            switch (index)
            {
                case 0:
                    return PlayerIndex.One;
                case 1:
                    return PlayerIndex.Two;
                case 2:
                    return PlayerIndex.Three;
                case 3:
                    return PlayerIndex.Four;
                default:
                    return PlayerIndex.One;
            }
        }
        public override void Update(GameTime gameTime)
        {
            // Shut off the rumble pack, if necessary.
            base.Update(gameTime);
            // While in attract mode the motors keep whatever value was last sent.
            if (!IsInAttractMode)
                for (int i = 0; i < controllers.Length; i++)
                {
                    // For example, a 0.5 s request made at tick 10000 runs until the first Update
                    // at or after tick 10500, which then sends 0.
                    if (Environment.TickCount >= (controllers[i].timeSinceStart + controllers[i].duration.TotalMilliseconds))
                    {
                        controllers[i].intensity = 0;
                    }
                    // The same intensity drives both the low- and high-frequency motors.
                    GamePad.SetVibration(controllers[i].controllerIndex, controllers[i].intensity, controllers[i].intensity);
                }
        }

        public static void DamageRumble()
        {
            if (!IsInAttractMode)
            {
                // Fires only when the rumble preference is Damage or Full: full strength for half a
                // second.
                if (ColorPref.RumbleMode == RumbleMode.Damage || ColorPref.RumbleMode == RumbleMode.Full)
                {
                    SetVibration(Control.ControllingPlayer, 1, TimeSpan.FromSeconds(0.5));
                }
            }
        }
        /// <summary>
        /// The beat repeats every 1.5 s. A strong 0.65 pulse sets LastHeartbeatTime. Calls from
        /// 1300 ms to 1500 ms later keep restarting a weak 0.25 pulse, and then the next strong
        /// pulse begins. When both thresholds are passed in one call, the strong pulse overwrites
        /// the weak one. Calls with HealthIsLow false leave everything unchanged.
        /// </summary>
        public static void UpdateHeartbeat(bool HealthIsLow)
        {
            if (HealthIsLow)
            {
				if (Environment.TickCount >= (LastHeartbeatTime + 1300))
				{
					SetVibration(Control.ControllingPlayer, 0.25f, TimeSpan.FromSeconds(0.1));
				}
				if (Environment.TickCount >= (LastHeartbeatTime + 1500))
				{
					LastHeartbeatTime = Environment.TickCount;
					SetVibration(Control.ControllingPlayer, 0.65f, TimeSpan.FromSeconds(0.1));
				}
            }
        }
    }
}
