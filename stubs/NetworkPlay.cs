// Stand-in for the network play of the sample this game grew from (tanks, lobby, profile sign-in,
// session screens). It needs a LIVE or System Link session, which the Net stand-in never gives,
// and no menu of the game reaches it: the screens close at once and the tank does nothing.
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Net;

namespace rogue
{
    class Tank
    {
        public Vector2 Position;

        public Tank(int gamerIndex, ContentManager content, int screenWidth, int screenHeight) { }

        public void UpdateLocal(Vector2 tankInput, Vector2 turretInput) { }

        public void UpdateRemote(int framesBetweenPackets, bool enablePrediction) { }

        public void WriteNetworkPacket(PacketWriter packetWriter, GameTime gameTime) { }

        public void ReadNetworkPacket(PacketReader packetReader, GameTime gameTime, TimeSpan latency,
                                      bool enablePrediction, bool enableSmoothing) { }

        public void Draw(SpriteBatch spriteBatch) { }
    }

    class NetworkPlayScreen : GameScreen
    {
        public override void LoadContent()
        {
            ExitScreen();
        }
    }

    class LobbyScreen : NetworkPlayScreen
    {
        public LobbyScreen(NetworkSession networkSession) { }
    }

    class ProfileSignInScreen : NetworkPlayScreen
    {
        public event EventHandler<EventArgs> ProfileSignedIn;

        public ProfileSignInScreen(NetworkSessionType sessionType) { }
    }

    class CreateOrFindSessionScreen : NetworkPlayScreen
    {
        public CreateOrFindSessionScreen(NetworkSessionType sessionType) { }
    }

    static class NetworkSessionComponent
    {
        public static void LeaveSession(ScreenManager screenManager, PlayerIndex playerIndex) { }
    }
}
