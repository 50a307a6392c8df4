/*
 * Starts the shared game to the main menu and checks what runs at start: the attract demo loads
 * behind the menu, and the loading screen reaches the menu when a storage device is already
 * chosen.
 */
using System.Linq;
using Microsoft.Xna.Framework;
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

            // The demo counts once its GameplayScreen has finished loading.
            game.WaitFor(() => game.Screens.GetScreens().OfType<GameplayScreen>().Any(g => g.FinishedLoading),
                         "the attract demo");
        }

        [Fact]
        public void TheLoadingScreenOpensTheMenuWhenAStorageDeviceIsAlreadyChosen()
        {
            game.ResetToMainMenu();
            // The storage device must already be ready before the loading screen is opened.
            Assert.Equal(StorageDeviceState.IsReady, game.Do(() => StorageComponent.GetStorageState()));
            game.Do(() => LoadingScreen.Load(game.Screens, false, PlayerIndex.One, new MainLoadingScreen()));
            game.WaitFor(() => game.Screens.GetScreens().Any(s => s is MainLoadingScreen), "the loading screen");
            // The menu is given a wait limit of 20.
            game.WaitFor(() => game.Screens.GetScreens().Any(s => s is MainMenuScreen), "the main menu", 20);
        }
    }
}
