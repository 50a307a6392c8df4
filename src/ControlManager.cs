/*
 * Game component that calls the static Control.Update on every game update, after the base update,
 * and keeps the screen manager it was built with in a static property.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace rogue
{
    public class ControlManager : GameComponent
    {

        public static ScreenManager ScreenManager
        {
            get;
            internal set;
        }
        
        public ControlManager(Game g, ScreenManager sm) : base(g)
        {
            ScreenManager = sm;
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            Control.Update();
        }
    }
}
