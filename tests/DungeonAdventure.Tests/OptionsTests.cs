/*
 * Drives the options menus with real key taps and then checks the game's static settings and the
 * files in the save folder. Each test starts from a fresh main menu through ResetToMainMenu,
 * because one running game is shared by every test in the "game" collection. OpenOptions waits
 * until the menu is focused and has finished looking for a save, MoveTo taps Down to an entry, and
 * LeaveWithB closes with Escape. Several tests set a value, overwrite it in memory and then Load,
 * so an assert can only pass if the value really came back from the file. Some tests delete files
 * or save defaults again afterwards, so later tests do not inherit their changes.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

namespace rogue.Tests
{
    /// <summary>
    /// Options, controls, colours and character bindings: changed from the menus, saved and read back.
    /// </summary>
    [Collection("game")]
    public class OptionsTests
    {
        readonly GameHarness game;
        readonly string folder;

        public OptionsTests(GameHarness harness)
        {
            game = harness;
            // Save files are looked for and deleted under this path inside the harness's own data
            // folder.
            folder = Path.Combine(harness.DataFolder, "DungeonAdventure", "Dungeon Adventure - Save Data");
        }

        /// <summary>
        /// Moves the cursor of the topmost menu down to the entry whose text starts with text.
        /// </summary>
        void MoveTo(string text)
        {
            MenuScreen menu = game.Screen<MenuScreen>();
            // The index is counted from the first entry, so the taps land correctly only when the
            // cursor starts at the top, as on a freshly opened menu; an entry at index 3 takes
            // three taps.
            int target = game.Do(() => GameHarness.Entries(menu).FindIndex(e => e.Text.StartsWith(text)));
            // FindIndex gives -1 for a missing entry, which would otherwise tap nothing and carry
            // on; the entry text is the failure message.
            Assert.True(target >= 0, text);
            for (int i = 0; i < target; i++)
                game.Tap(GameHarness.Down);
        }

        /// <summary>
        /// Whether a screen of that type has the focus; for conditions, which run on the game's thread.
        /// </summary>
        bool Active<T>()
        {
            // IsActive is required as well, since a screen can be on the stack while covered or
            // still transitioning; this touches Screens, so it must run inside Do or WaitFor.
            return game.Screens.GetScreens().Any(s => s is T && s.IsActive);
        }

        OptionsMenuScreen OpenOptions()
        {
            game.ResetToMainMenu();
            // Until the menu has checked for a saved game, it takes no input.
            game.Frames(2);
            game.WaitFor(() => Active<MainMenuScreen>() && !game.Screens.GetScreens().Any(s => s is SaveGameScreen), "the menu");
            MoveTo("Options");
            game.Tap(GameHarness.Enter);
            game.WaitFor(() => Active<OptionsMenuScreen>(), "the options");
            // Screen<T> returns the last screen of that type, which is the one just opened.
            return game.Screen<OptionsMenuScreen>();
        }

        void LeaveWithB(OptionsMenuScreen options)
        {
            game.Tap(GameHarness.Escape);
            // Waiting for this instance to leave, and then for the main menu to regain focus,
            // shows that B closed only the options and did not also act on the menu beneath.
            game.WaitFor(() => !game.Screens.GetScreens().Contains(options), "the options to close");
            game.WaitFor(() => Active<MainMenuScreen>(), "the main menu, still there");
        }

        [Fact]
        public void ChangedAndResetOptionsAreSavedOnLeavingWithBAndReadBack()
        {
            OptionsMenuScreen options = OpenOptions();
            // Right on the Tiles entry is expected to switch Graphic to Ascii; the second half of
            // the test expects X to bring Graphic back.
            MoveTo("Tiles");
            game.Tap(GameHarness.Right);
            Assert.Equal(GraphicMode.Ascii, game.Do(() => ColorPref.GraphicMode));
            LeaveWithB(options);
            // The next start reads them back.
            game.Do(() => { ColorPref.GraphicMode = GraphicMode.Graphic; ColorPref.Load(); });
            // The opposite mode was set just before Load, so this passes only if Load read Ascii
            // from the saved file.
            Assert.Equal(GraphicMode.Ascii, game.Do(() => ColorPref.GraphicMode));

            options = OpenOptions();
            // X is pressed with the cursor still on the first entry; leaving with B must then save
            // the reset values.
            game.Tap(GameHarness.KeyX);
            LeaveWithB(options);
            game.Do(() => { ColorPref.GraphicMode = GraphicMode.Ascii; ColorPref.Load(); });
            Assert.Equal(GraphicMode.Graphic, game.Do(() => ColorPref.GraphicMode));
        }

        [Fact]
        public void EditedCharBindingIsSavedWithAAndReadBack()
        {
            // Enter is the A button here.
            EditWallToDoorAndLeaveWith(GameHarness.Enter);

            // Emptying the list first makes the next assert depend only on what Load reads from
            // charbindings.xml.
            game.Do(() => CharBindingComponent.CharBindings.Clear());
            game.Do(() => CharBindingComponent.Load());
            Assert.Equal("door", game.Do(() => CharBindingComponent.GetTileFromString("vertical_wall")));
            // Deleting the file and loading again keeps the door binding from being read back by
            // other tests.
            File.Delete(Path.Combine(folder, "charbindings.xml"));
            game.Do(() => CharBindingComponent.Load());
        }

        [Fact]
        public void EditedCharBindingIsDroppedWithB()
        {
            EditWallToDoorAndLeaveWith(GameHarness.Escape);
            // After B the wall must map to itself again, so leaving both skips the save and undoes
            // the edit in memory.
            Assert.Equal("vertical_wall", game.Do(() => CharBindingComponent.GetTileFromString("vertical_wall")));
        }

        /// <summary>
        /// Opens the bindings from Options, shows the vertical wall as a door, and leaves with key.
        /// </summary>
        void EditWallToDoorAndLeaveWith(int key)
        {
            OpenOptions();
            MoveTo("Edit Char Bindings");
            game.Tap(GameHarness.Enter);
            game.WaitFor(() => Active<EditCharBindingsScreen>(), "the bindings");
            // Down selects the second binding and Right steps its tile; the assert below pins that
            // this lands on door.
            game.Tap(GameHarness.Down);
            game.Tap(GameHarness.Right);
            Assert.Equal("door", game.Do(() => CharBindingComponent.GetTileFromString("vertical_wall")));
            // The screen takes A or B only after its first half second.
            System.Threading.Thread.Sleep(500);
            game.Tap(key);
            game.WaitFor(() => !game.Screens.GetScreens().Any(s => s is EditCharBindingsScreen), "the bindings to close");
        }

        [Fact]
        public void OptionsListSurvivesSaveAndLoad()
        {
            game.ResetToMainMenu();
            // Assert.Equal on lists compares elements in order, so { 3, 1 } also checks that the
            // order survives.
            game.Do(() => { ScreenManager.Options = new List<int> { 3, 1 }; ScreenManager.SaveOptions(); });
            game.Do(() => { ScreenManager.Options = new List<int>(); ScreenManager.LoadOptions(); });
            Assert.Equal(new List<int> { 3, 1 }, game.Do(() => ScreenManager.Options));
        }

        [Fact]
        public void AvatarPictureChoiceSurvivesSaveAndLoad()
        {
            game.ResetToMainMenu();
            // No is saved and Yes is set before Load, so the assert sees No only if it came from
            // the file.
            game.Do(() => { ColorPref.UseAvatarPicture = UseAvatarPicture.No; ColorPref.Save(); });
            game.Do(() => { ColorPref.UseAvatarPicture = UseAvatarPicture.Yes; ColorPref.Load(); });
            Assert.Equal(UseAvatarPicture.No, game.Do(() => ColorPref.UseAvatarPicture));
            // Saving Yes again leaves that value on disk for later tests.
            game.Do(() => { ColorPref.UseAvatarPicture = UseAvatarPicture.Yes; ColorPref.Save(); });
        }

        [Fact]
        public void ChangeStorageDeviceMakesTheMainMenuCheckAgainForASave()
        {
            OpenOptions();
            // The device object is kept so the change can be checked by reference.
            object device = game.Do(() => StorageComponent.GetStorageDevice());
            string save = Path.Combine(folder, "Playerplayer.xml");
            // An empty file under the player's save name is enough, because the test only expects
            // the main menu to find the file and never loads it.
            File.WriteAllText(save, "");
            try
            {
                MoveTo("Change storage device");
                game.Tap(GameHarness.Enter);
                game.WaitFor(() => MainMenuScreen.IsSaveThere, "the main menu to find the save");
                Assert.NotSame(device, game.Do(() => StorageComponent.GetStorageDevice()));
            }
            finally
            {
                File.Delete(save);
                // The file and the flag are cleared even if a wait times out, so later menus do
                // not offer Continue.
                game.Do(() => MainMenuScreen.IsSaveThere = false);
            }
        }

        [Fact]
        public void NothingIsWrittenOrReadWhileNoStorageDeviceIsReady()
        {
            game.ResetToMainMenu();
            string[] files = { "color.dat", "controls.dat", "charbindings.xml", "options.xml" };
            // Removing the four files first means any of them found afterwards was written during
            // this test.
            foreach (string f in files)
                File.Delete(Path.Combine(folder, f));
            game.Do(() => CharBindingComponent.CharBindings[2].SelectedCharBind = "door");
            game.Do(() =>
            {
                // The selector is open until the next frame.
                StorageComponent.BeginStorageDeviceSelection();
                // Every call runs inside one Do, within a single frame, so the device stays
                // requested throughout.
                Assert.Equal(StorageDeviceState.IsRequested, StorageComponent.GetStorageState());
                ColorPref.Save();
                Control.Save();
                CharBindingComponent.Save();
                ScreenManager.SaveOptions();
                CharBindingComponent.Load();
                ScreenManager.LoadOptions();
            });
            // None of the files exists, so no save call wrote anything while the device was only
            // requested.
            Assert.DoesNotContain(files, f => File.Exists(Path.Combine(folder, f)));
            Assert.Equal("vertical_wall", game.Do(() => CharBindingComponent.GetTileFromString("vertical_wall")));
            // Waiting for the device to be ready lets the next test start with storage usable.
            game.WaitFor(() => StorageComponent.GetStorageState() == StorageDeviceState.IsReady, "the device");
        }
    }
}
