using System.Linq;
using Xunit;

namespace rogue.Tests
{
    [Collection("game")]
    public class StartTests
    {
        readonly GameHarness game;

        public StartTests(GameHarness harness)
        {
            game = harness;
        }

        [Fact]
        public void StartsToTheMainMenuWithTheDemoPlayingBehindIt()
        {
            game.ToMainMenu();

            game.WaitFor(() => game.Screens.GetScreens().OfType<GameplayScreen>().Any(g => g.FinishedLoading),
                         "the attract demo");
        }
    }
}
