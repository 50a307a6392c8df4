/*
 * Drives the running game through GameHarness the way a player would: it taps keys, runs frames
 * and waits for screens, then reads or changes game state inside game.Do. The constructor records
 * the ColorPref options the tests may change, and Dispose writes them back and returns control to
 * the gamepad, because tests in the "game" collection share one harness. Helpers start a fresh
 * adventure through the main menu and character creation, carve a known corridor, and place items
 * and monsters. They also swap main.random for scripted Rolls or Highest, so fights, potions and
 * finds come out the same every run. The Jobs tests check whole player flows, and the Rules tests
 * mostly call game methods directly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using SpriteSheetRuntime;
using Xunit;

namespace rogue.Tests
{
    /// <summary>
    /// A new adventure as a player runs it: character creation, the dungeon, fighting, items,
    /// stairs, hunger and death.
    /// </summary>
    [Collection("game")]
    public class AdventureTests : IDisposable
    {
        /// <summary>
        /// The shared harness that runs the game. Each test drives it with Tap, Frames and WaitFor,
        /// and reads game state mostly through Do.
        /// </summary>
        readonly GameHarness game;
        /// <summary>
        /// Option values read when the test starts. Dispose writes them back, because tests change
        /// them directly or by playing, and the collection's later tests would see them otherwise.
        /// </summary>
        readonly TutorialState tutorial;
        readonly bool shownTip;
        readonly GraphicMode graphicMode;
        readonly MusicMode musicMode;
        readonly RumbleMode rumbleMode;
        readonly Vignette vignette;

        /// <summary>
        /// Key codes for Home and End. VirtualGamePad also turns these keys into the left and right
        /// stick buttons while it drives the controller. Home is tapped on a staircase, and End is
        /// tapped after zooming.
        /// </summary>
        const int Home = 0x4000004A, End = 0x4000004D;
        /// <summary>
        /// Key codes for the numeric keypad. They are tapped only after UseKeyboard has given
        /// control to the keyboard bindings.
        /// </summary>
        const int NumPad4 = 0x4000005C, NumPad5 = 0x4000005D, NumPadPlus = 0x40000057;

        /// <summary>
        /// Records the options a test may change, so Dispose can restore them whatever the test
        /// sets.
        /// </summary>
        public AdventureTests(GameHarness harness)
        {
            game = harness;
            tutorial = ColorPref.TutorialState;
            shownTip = ColorPref.ShownOptionsPlugMenu;
            graphicMode = ColorPref.GraphicMode;
            musicMode = ColorPref.MusicMode;
            rumbleMode = ColorPref.RumbleMode;
            vignette = ColorPref.Vignette;
        }

        public void Dispose()
        {
            // Restores the options inside game.Do, as the tests make their own state changes. It
            // also hands control back to the gamepad with default key bindings, undoing any
            // UseKeyboard.
            game.Do(() =>
            {
                ColorPref.TutorialState = tutorial;
                ColorPref.ShownOptionsPlugMenu = shownTip;
                ColorPref.GraphicMode = graphicMode;
                ColorPref.MusicMode = musicMode;
                ColorPref.RumbleMode = rumbleMode;
                ColorPref.Vignette = vignette;
                Control.CurrentControllingDevice = ControllingDevice.GamePad;
                Control.SetDefaultKeyBindings();
            });
        }

        #region Jobs

        /// <summary>
        /// Escape first backs out of character creation. The character is then chosen by hand, and
        /// the new dungeon is checked: more than one room and door, exactly one staircase, items
        /// and monsters present, no monster nearer than 10 tiles, and a walkable route to the
        /// stairs.
        /// </summary>
        [Fact]
        public void BeginLeadsThroughCharacterCreationIntoANewDungeon()
        {
            ToCharacterCreation();
            // Escape is B on the virtual controller, which leaves character creation. The wait
            // also requires the creation screen to be gone, not just the menu to be present.
            game.Tap(GameHarness.Escape);
            game.WaitFor(() => game.Screens.GetScreens().Any(s => s is MainMenuScreen)
                               && !game.Screens.GetScreens().Any(s => s is CharacterCreationScreen), "B back to the main menu");

            ToCharacterCreation();
            // Down then Enter picks the second answer of a question. The Right before the sprite
            // choice moves it to sprite 2, which the assertion below expects.
            game.Tap(GameHarness.Down);
            game.Tap(GameHarness.Enter);                          // no, let me choose
            game.Tap(GameHarness.Enter);                          // rogue
            game.Tap(GameHarness.Down);
            game.Tap(GameHarness.Enter);                          // Elf
            game.Tap(GameHarness.Down);
            game.Tap(GameHarness.Enter);                          // Female
            game.Tap(GameHarness.Right);
            game.Tap(GameHarness.Enter);                          // sprite "2"
            game.Tap(GameHarness.Enter);                          // values OK
            Main main = Play();

            game.Do(() =>
            {
                Player.Description d = main.player.description;
                Assert.Equal(new object[] { Occupation.rogue, Race.Elf, Gender.Female, 2 },
                             new object[] { d.occupation, d.race, d.gender, d.IndexOfPlayerSprite });
                Level level = main.level;
                Assert.True(level.rooms.Count > 1 && level.doors.Count > 1);
                Assert.Single(level.staircases);
                Assert.NotEmpty(main.staticItems.levelItems);
                Assert.NotEmpty(main.staticMonsters.levelMonsters);
                // Vector2.Distance is a straight-line distance in tiles, so a monster 6 across and
                // 8 down, exactly 10 away, still passes.
                Assert.All(main.staticMonsters.levelMonsters, m => Assert.True(Vector2.Distance(m.position, main.player.Position) >= 10));
                // Path builds its own walkability grid from the tiles, so a non-empty result here
                // is a route found from the player to the stairs.
                Assert.NotEmpty(Path(main, main.player.Position, level.staircases[0].position));
                // Switching to ASCII graphics and running five frames checks that the new dungeon
                // also draws in that mode. Dispose restores the earlier graphic mode.
                ColorPref.GraphicMode = GraphicMode.Ascii;
            });
            game.Frames(5);
        }

        /// <summary>
        /// Setting the private static flag makes the game act as if an avatar picture exists. The
        /// finally clears it again, because the static flag outlives this test in the shared
        /// process.
        /// </summary>
        [Fact]
        public void ARandomCharacterShowsTheSpriteItUsesWhenTheAvatarIsListed()
        {
            FieldInfo have = typeof(AvatarPictureTaker).GetField("haveAvatarPicture", BindingFlags.NonPublic | BindingFlags.Static);
            game.Do(() => have.SetValue(null, true));
            try
            {
                ToCharacterCreation();
                game.Tap(GameHarness.Enter);                      // let the game choose
                CharacterCreationScreen screen = game.Screen<CharacterCreationScreen>();
                game.Do(() =>
                {
                    BindingFlags flags = BindingFlags.NonPublic | BindingFlags.Instance;
                    RetroMenu sprites = (RetroMenu)typeof(CharacterCreationScreen).GetField("menuSprite", flags).GetValue(screen);
                    var state = (CharacterCreationScreen.Stats)typeof(CharacterCreationScreen).GetField("curState", flags).GetValue(screen);
                    // The selected answer's text in the sprite menu must be the index of the
                    // sprite that the random stats use, so the menu shown matches the character.
                    Assert.Equal(state.IndexOfSprite.ToString(), sprites.Answers[sprites.selected]);
                });
            }
            finally
            {
                game.Do(() => have.SetValue(null, false));
            }
        }

        /// <summary>
        /// Gold sits one step right and a frozen one-health bat three steps right. Rolls(0) feeds
        /// Stats a 0 and then each range's minimum, so the walk, fight and level-up come out the
        /// same every run.
        /// </summary>
        [Fact]
        public void WalkingStepsPicksUpFightsWaitsDashesSureMovesAndZooms()
        {
            Main main = NewAdventure();
            Vector2 p = Corridor(main);
            game.Do(() =>
            {
                Item gold = main.staticItems.GetGold(7);
                gold.position = p + Vector2.UnitX;
                main.staticItems.AddLevelItem(gold);
                // Frozen keeps the bat in place at p+3, so the third step right runs into it.
                Bat(main, p + new Vector2(3, 0), 1, 0).Frozen = true;
                main.level.UpdateItemTiles();
                main.random = new Rolls(0);
                Stats.Initialize(main);
            });

            // Two steps right: the first picks up the 7 gold at p+1. The player ends at p+2 after
            // 2 turns.
            game.Tap(GameHarness.Right);
            game.Tap(GameHarness.Right);
            Assert.Equal(new object[] { p + new Vector2(2, 0), 7, 2 }, game.Do(() => new object[] { main.player.Position, main.player.Gold, main.player.TotalTurns }));

            // The bump kills the bat without moving the player, and the wait brings the count to 4
            // turns. Experience 10 equals the Experiance_Drop that Bat gives, and the player is
            // then at level 2.
            game.Tap(GameHarness.Right);                          // into the bat: it dies
            game.Tap(GameHarness.Enter);                          // wait
            Assert.Equal(new object[] { p + new Vector2(2, 0), 4, 0, 2, 10 },
                         game.Do(() => new object[] { main.player.Position, main.player.TotalTurns, main.staticMonsters.levelMonsters.Count, main.player.Level, main.player.Experience }));

            // X held with Right dashes until the wall that Corridor puts at x 29. The run stops on
            // x 28, which is p+8.
            game.Tap(GameHarness.Right, GameHarness.KeyX);
            Assert.Equal(p + new Vector2(8, 0), game.Do(() => main.player.Position));

            // B, then A with Left, then B again. The assertion checks one step left to p+7, one
            // sure move counted and the radial menu closed.
            game.Tap(GameHarness.Escape);
            game.Tap(GameHarness.Enter, GameHarness.Left);
            game.Tap(GameHarness.Escape);
            Assert.Equal(new object[] { p + new Vector2(7, 0), 1, false }, game.Do(() => new object[] { main.player.Position, main.player.NumSureMoves, main.InRadial }));

            // With keyboard bindings, keypad 4 steps left to p+6 and keypad 5 stays put. Four
            // PageUp taps leave Scale at 7, and End then sets it to 4.
            UseKeyboard();
            game.Tap(NumPad4);
            game.Tap(NumPad5);
            for (int i = 0; i < 4; i++)
                game.Tap(GameHarness.PageUp);
            Assert.Equal(new object[] { p + new Vector2(6, 0), 7f }, game.Do(() => new object[] { main.player.Position, main.Scale }));
            game.Tap(End);
            Assert.Equal(4f, game.Do(() => main.Scale));
        }

        /// <summary>
        /// Corridor's floor spans y 18 to 22, and the wall row laid at y 17 ends the dash. From
        /// (20,20) it goes to (21,19) and (22,18), then stops before (23,17), which gives p+(2,-2).
        /// </summary>
        [Fact]
        public void HoldingXAndTwoDirectionsDashesDiagonally()
        {
            Main main = NewAdventure();
            Vector2 p = Corridor(main);
            game.Do(() =>
            {
                for (int x = 10; x < 30; x++)
                    main.level.SetTile(x, 17, TileType.HorizontalWall);
            });
            // X is held first, then both directions go down in the same frame.
            Hold(GameHarness.KeyX);
            // Hold waits until the game reads the keys down, so X is already held when both
            // directions arrive in the same frame.
            Hold(GameHarness.Up, GameHarness.Right);
            game.Frames(3);
            game.Do(() =>
            {
                // Pushes event code 0x301 for each key. The wait below then expects no key to read
                // down, so these events let the keys go.
                foreach (int key in new[] { GameHarness.Up, GameHarness.Right, GameHarness.KeyX })
                    game.PushKey(0x301, key);
            });
            // The extra frames after the release let the dash finish before the position is read.
            game.WaitFor(() => Keyboard.GetState().GetPressedKeyCount() == 0, "the keys to be released");
            game.Frames(3);
            Assert.Equal(p + new Vector2(2, -2), game.Do(() => main.player.Position));
        }

        [Fact]
        public void ThePackEquipsUsesUnequipsAndMarksItemsToDrop()
        {
            Main main = NewAdventure();
            Vector2 p = Corridor(main);
            Item potion = null, scroll = null, ring = null, food = null, mace = null, armor = null, spare = null;
            // Carries four extra items and drops health to 1, so the healing potion's effect shows
            // as the asserted 10. The food, mace and armor are the ones the adventure already
            // gave.
            game.Do(() =>
            {
                potion = Carry(main, "pheal");
                spare = Carry(main, "APLATE");
                scroll = Carry(main, "S003");
                ring = Carry(main, "rpoison");
                food = main.player.ItemsCarried.First(i => i.itemType == ItemType.Food);
                mace = main.player.CurrentWeapon;
                armor = main.player.CurrentArmor;
                main.player.CurHealth = 1;
            });

            // A on the potion, the scroll and the ring uses each one. The potion and scroll are
            // used up, the ring is worn, and DisplayMenu false shows that the pack has closed.
            UseFromPack(main, potion, GameHarness.Enter);
            UseFromPack(main, scroll, GameHarness.Enter);
            UseFromPack(main, ring, GameHarness.Enter);
            Assert.Equal(new object[] { 10, true, true, false },
                         game.Do(() => new object[] { main.player.CurHealth, main.level.tiles[0, 0].Visible, main.player.IsCurrentRing(ring), main.player.DisplayMenu }));
            Assert.DoesNotContain(potion, main.player.ItemsCarried);
            Assert.DoesNotContain(scroll, main.player.ItemsCarried);

            // X takes off worn gear, but the poison ring stays on, as the later assertion shows. X
            // on the spare plate armor, which is not worn, leaves the worn armor in place.
            UseFromPack(main, ring, GameHarness.KeyX);              // cursed: stays on
            Choose(main, spare);
            game.Tap(GameHarness.KeyX);                             // not worn: the armor worn stays on
            Assert.Equal(armor, game.Do(() => main.player.CurrentArmor));
            Choose(main, armor);
            game.Tap(GameHarness.KeyX);
            // Y on the worn mace both unequips it and marks it to drop. A on the food eats it.
            Choose(main, mace);
            game.Tap(GameHarness.KeyY);
            Choose(main, food);
            game.Tap(GameHarness.Enter);
            Assert.Equal(new object[] { true, null, null, true, false },
                         game.Do(() => new object[] { main.player.IsCurrentRing(ring), main.player.CurrentArmor, main.player.CurrentWeapon, mace.MarkedToDrop, main.player.DisplayMenu }));
            Assert.DoesNotContain(food, main.player.ItemsCarried);

            // Opening and closing the pack, then stepping right, drops the marked mace at p, the
            // tile the player left, where staticItems now holds it.
            game.Tap(GameHarness.PageDown);
            game.Tap(GameHarness.Escape);
            game.Tap(GameHarness.Right);
            Assert.Equal(new object[] { false, false, p },
                         game.Do(() => new object[] { main.player.DisplayMenu, main.player.ItemsCarried.Contains(mace), mace.position }));
            Assert.Contains(mace, main.staticItems.levelItems);
        }

        /// <summary>
        /// Keypad plus on the staircase goes down to floor 2. The player lands on a floor tile,
        /// with one new staircase that can be reached. Home on that staircase in trial mode opens
        /// the purchase nag, and the floor stays 2.
        /// </summary>
        [Fact]
        public void TheStairsLeadDownAndTheTrialStopsBelowTheSecondFloor()
        {
            Main main = NewAdventure();
            game.Do(() => Place(main, main.level.staircases[0].position));
            UseKeyboard();
            game.Tap(NumPadPlus);
            Assert.Equal(new object[] { 2, TileType.Floor, 1 },
                         game.Do(() => new object[] { main.level.CURRENT_LEVEL, main.level.GetTileFromPosition(main.player.Position).tileType, main.level.staircases.Count }));
            Assert.NotEmpty(game.Do(() => Path(main, main.player.Position, main.level.staircases[0].position)));

            game.Do(() => Place(main, main.level.staircases[0].position));
            game.Tap(Home);
            game.WaitFor(() => game.Screens.GetScreens().Any(s => s is BuyMeNagScreen), "the purchase nag");
            Assert.Equal(2, game.Do(() => main.level.CURRENT_LEVEL));
        }

        /// <summary>
        /// WaitFrom sets TotalTurns so that one wait lands on each threshold. At the hunger
        /// threshold the player is hungry but not weak, and at hunger plus weakness the player is
        /// weak. At the death threshold the starting food is eaten instead, which clears hunger and
        /// sets the next hunger 400 turns on. With no food left, the same threshold kills by
        /// starvation.
        /// </summary>
        [Fact]
        public void HungerWeakensEatsAndStarves()
        {
            Main main = NewAdventure();
            Corridor(main);
            WaitFrom(main, main.player.TurnsToHunger);
            Assert.Equal(new object[] { true, false }, game.Do(() => new object[] { main.player.Hungry, main.player.Weak }));
            WaitFrom(main, main.player.TurnsToHunger + main.player.TurnsToWeakness);
            Assert.True(game.Do(() => main.player.Weak));

            WaitFrom(main, main.player.TurnsToHunger + main.player.TurnsToDeath);
            // The expected TotalTurns is read before game.Do runs, so it is the turn the wait
            // ended on.
            Assert.Equal(new object[] { false, false, main.player.TotalTurns + 400, true },
                         game.Do(() => new object[] { main.player.Hungry, main.player.ItemsCarried.Any(i => i.itemType == ItemType.Food), main.player.TurnsToHunger, main.player.Alive }));

            WaitFrom(main, main.player.TurnsToHunger + main.player.TurnsToDeath);
            game.WaitFor(() => game.Screens.GetScreens().Any(s => s is DeathScreen), "the death screen");
            Assert.Equal("starvation", PlayerDeathAttributes.killedByWhat);
        }

        /// <summary>
        /// Tab is the virtual Back button and opens the overview map each time. Back, A and B each
        /// close it in turn. After ten frames the map screen and map mode are gone, the stats draw
        /// again and the radial menu is shut.
        /// </summary>
        [Fact]
        public void BackShowsTheOverviewMapAndABOrBackClosesIt()
        {
            Main main = NewAdventure();
            foreach (int close in new[] { GameHarness.Tab, GameHarness.Enter, GameHarness.Escape })
            {
                game.Tap(GameHarness.Tab);
                Assert.True(game.Do(() => main.level.IsInGlobalMapMode && game.Screens.GetScreens().Any(s => s is GlobalMapScreen)));
                game.Tap(close);
                game.WaitFor(() => !game.Screens.GetScreens().Any(s => s is GlobalMapScreen), "the map to close");
                game.Frames(10);
                Assert.Equal(new object[] { false, false, true, false },
                             game.Do(() => new object[] { game.Screens.GetScreens().Any(s => s is GlobalMapScreen), main.level.IsInGlobalMapMode, main.player.DoDrawStats, main.InRadial }));
            }
        }

        /// <summary>
        /// A strength-50 bat that always hits kills the 1-health player on the first wait. The
        /// death records 4321 gold in the score and then leads through the grave, the scores and
        /// the main menu.
        /// </summary>
        [Fact]
        public void DeathRecordsTheScoreAndShowsTheGraveThenTheScoresThenTheMenu()
        {
            Main main = NewAdventure();
            Vector2 p = Corridor(main);
            game.Do(() =>
            {
                Bat(main, p + Vector2.UnitX, 5, 50);
                main.player.CurHealth = 1;
                main.player.Gold = 4321;
            });
            game.Tap(GameHarness.Enter);
            game.WaitFor(() => game.Screens.GetScreens().Any(s => s is DeathScreen), "the death screen");
            // DeathScreen keeps the last frame in its private prevScreen texture. One pixel with
            // red above 0 shows that the capture is not blank.
            Color[] lastFrame = game.Do(() =>
            {
                Texture2D shot = (Texture2D)typeof(DeathScreen).GetField("prevScreen", BindingFlags.NonPublic | BindingFlags.Instance)
                    .GetValue(game.Screens.GetScreens().OfType<DeathScreen>().First());
                Color[] pixels = new Color[shot.Width * shot.Height];
                shot.GetData(pixels);
                return pixels;
            });
            Assert.Contains(lastFrame, c => c.R > 0);
            Assert.Equal(new object[] { "killed by a bat", 1, 1, 4321 },
                         new object[] { PlayerDeathAttributes.killedByWhat, PlayerDeathAttributes.Floor, PlayerDeathAttributes.Level, PlayerDeathAttributes.Gold });
            Highscore[] scores = new Highscore[100];
            // Fills the array from the high score table named "1" and looks for this death's
            // score. Slots left null are skipped, because the table may hold fewer than 100
            // scores.
            game.Do(() => HighscoreComponent.Global.GetHighscores(scores, "1"));
            Assert.Contains(scores, h => h != null && h.Score == 4321 && h.Message == "11");

            game.Frames(20);
            game.Tap(GameHarness.Enter);
            game.WaitFor(() => game.Screens.GetScreens().Any(s => s is HighScoreScreen), "the scores");
            // Waits until 600 ms have passed since each HighScoreScreen started, which the wait's
            // message names as the time before the screen takes input, so the next A press is not
            // lost.
            game.WaitFor(() => game.Screens.GetScreens().OfType<HighScoreScreen>().All(s => s.TimeSinceStart + 600 < Environment.TickCount), "the scores to take input");
            game.Tap(GameHarness.Enter);
            game.WaitFor(() => game.Screens.GetScreens().Any(s => s is MainMenuScreen), "the main menu");
        }

        [Fact]
        public void AHitSoundsRumblesAndFlashesWhileTheGameMusicPlays()
        {
            // Turns on music, full rumble and the vignette, then lets a bat hit the player once.
            game.Do(() =>
            {
                ColorPref.MusicMode = MusicMode.On;
                ColorPref.RumbleMode = RumbleMode.Full;
                ColorPref.Vignette = Vignette.On;
            });
            Main main = NewAdventure();
            Vector2 p = Corridor(main);
            game.Do(() => Bat(main, p + Vector2.UnitX, 5, 50));
            // before is taken ahead of the tap, so any stamp at or after it comes from this hit.
            // This holds for the vignette's activation time and the first rumble controller's
            // start time, both read from private statics.
            int before = Environment.TickCount;
            game.Tap(GameHarness.Enter);
            object pad = game.Do(() => ((Array)Static(typeof(RumbleComponent), "controllers")).GetValue(0));
            Assert.Equal(new object[] { 9, "Game", true, true },
                         game.Do(() => new object[] { main.player.CurHealth, ((Microsoft.Xna.Framework.Audio.Cue)Static(typeof(SoundComponent), "cue")).Name,
                                                      (int)Static(typeof(VignetteManager), "timeSinceActivated") >= before,
                                                      (int)pad.GetType().GetField("timeSinceStart").GetValue(pad) >= before }));
        }

        #endregion

        #region Rules

        /// <summary>
        /// Drives Stats.Fight with scripted rolls. A roll equal to the accuracy hits and one above
        /// misses: 80 and 50 against accuracies 80 and 50 hit, while 81 and 51 miss.
        /// </summary>
        [Fact]
        public void AFightHitsOrMissesAndTheMonsterStrikesBackOnlyWhileAlive()
        {
            Main main = NewAdventure();
            game.Do(() =>
            {
                Stats.Initialize(main);
                Combat_Player you = new Combat_Player { Accuracy = 80, Strength = 3, Health = 10, MaxHealth = 12 };
                Combat_Monster it = new Combat_Monster { Accuracy = 50, Strength = 10, Defense = 1, Health = 5, Level = 1 };
                main.random = new Rolls(80, 50, 0);                 // both hit; the cap of 12 / 6 holds
                FightResults r = Stats.Fight(ref you, ref it);
                Assert.Equal(new object[] { true, 2, true, 2, 3, 8 }, new object[] { r.p1Hit, r.p1Damage, r.p2Hit, r.p2Damage, it.Health, you.Health });

                main.random = new Rolls(81, 51);                    // both miss
                r = Stats.Fight(ref you, ref it);
                Assert.Equal(new object[] { false, false, 3, 8 }, new object[] { r.p1Hit, r.p2Hit, it.Health, you.Health });

                // Defense 9 against strength 3 still lets the blow do 1 damage, leaving 2 of 3
                // health. The monster's reply kills the 1-health player.
                it.Defense = 9;
                you.Health = 1;
                main.random = new Rolls(0, 0, -2);                  // a hit does at least 1; the answer kills
                r = Stats.Fight(ref you, ref it);
                Assert.Equal(new object[] { 1, 2, false }, new object[] { r.p1Damage, it.Health, r.p1Alive });

                // At 1 health the monster dies to the player's hit, so it is not alive and does
                // not hit back.
                it.Health = 1;
                main.random = new Rolls(0, 0);                      // a monster killed does not strike back
                r = Stats.Fight(ref you, ref it);
                Assert.Equal(new object[] { false, false }, new object[] { r.p2Alive, r.p2Hit });

                Player player = main.player;
                // Armor granting 3 health must not change CurHealth when a round of FightMonster
                // misses on both sides. The bat's accuracy is also 0.
                player.CurrentArmor.Modifier_CurHealth = 3;
                int health = player.CurHealth;
                Bat(main, player.Position + Vector2.UnitX, 5, 1).combat.Accuracy = 0;
                main.random = new Rolls(81, 51);                    // both miss: the armor's health stays out of the player's own
                player.FightMonster(player.Position, Vector2.UnitX);
                Assert.Equal(health, player.CurHealth);
            });
        }

        /// <summary>
        /// Outside trial mode, Home on floor 2's staircase goes down to floor 3 with no nag. The
        /// finally turns trial simulation back on, which the other stair test needs for its nag.
        /// </summary>
        [Fact]
        public void TheFullVersionGoesOnBelowTheSecondFloor()
        {
            Main main = NewAdventure();
            try
            {
                game.Do(() =>
                {
                    Guide.SimulateTrialMode = false;
                    main.level.CURRENT_LEVEL = 2;
                    Place(main, main.level.staircases[0].position);
                });
                game.Tap(Home);
                Assert.Equal(new object[] { 3, false }, game.Do(() => new object[] { main.level.CURRENT_LEVEL, game.Screens.GetScreens().Any(s => s is BuyMeNagScreen) }));
            }
            finally
            {
                game.Do(() => Guide.SimulateTrialMode = true);
            }
        }

        /// <summary>
        /// With an empty Rolls, each two-argument Next gives the range's minimum. Seven scrolls are
        /// read, S005 last. Together they must freeze the adjacent bat, raise and enchant the worn
        /// armor's defense by one, show every tile, set sleep to 10, turn on Identify, lift the
        /// curse from the carried poison ring, and leave the player in the room holding the stairs.
        /// </summary>
        [Fact]
        public void EveryScrollTakesEffectAndIsIdentified()
        {
            Main main = NewAdventure();
            game.Do(() =>
            {
                Player you = main.player;
                Monster bat = Bat(main, you.Position + Vector2.UnitX, 5, 1);
                Item ring = Carry(main, "rpoison");
                int defense = you.CurrentArmor.Modifier_CurDefense;
                Vector2 stair = main.level.staircases[0].position;
                main.random = new Rolls();
                foreach (string tag in new[] { "S001", "S002", "S003", "S004", "S006", "S007", "S005" })
                    main.scrolls.UseScroll(Item.CopyOf(main.staticItems.staticItems.Single(i => i.CodeTag == tag)));

                Assert.Equal(new object[] { true, defense + 1, true, true, 10, true, false },
                             new object[] { bat.Frozen, you.CurrentArmor.Modifier_CurDefense, you.CurrentArmor.Enchanted, main.level.tiles.Cast<Tile>().All(t => t.Visible), you.SleepTime, you.Identify, ring.Cursed });
                Assert.Contains(main.level.rooms, r => r.sizePosition.Contains((int)stair.X, (int)stair.Y) && r.sizePosition.Contains((int)you.Position.X, (int)you.Position.Y));
                // Reading each scroll once must unlock every scroll's description.
                Assert.All(main.staticItems.staticItems.Where(i => i.itemType == ItemType.Scroll), i => Assert.False(i.DescriptionLocked));
            });
        }

        [Fact]
        public void EveryPotionTakesEffectAndIsIdentified()
        {
            Main main = NewAdventure();
            game.Do(() =>
            {
                Player you = main.player;
                // Each entry reads the value its potion changes. For poison the entry also reads
                // what last hurt the player, which is how the test checks the cause.
                var effects = new Dictionary<string, Func<object>>
                {
                    { "pheal", () => you.CurHealth },
                    { "pgreatheal", () => you.CurHealth },
                    { "ppoison", () => you.CurHealth + " " + you.LastHurtyThing },
                    { "pskill", () => you.Experience },
                    { "ppstrength", () => you.MaxStrength + " " + you.CurStrength },
                };
                var seen = new List<object>();
                // Each potion starts from 1 health, or from 10 for poison so its loss shows, with
                // a roll of 3 and then minimums. Health is 10 after both heals and 7 after poison,
                // experience is 11, and strength is 6 for both maximum and current.
                foreach (var effect in effects)
                {
                    you.CurHealth = effect.Key == "ppoison" ? 10 : 1;
                    main.random = new Rolls(3);
                    main.potions.UsePotion(Item.CopyOf(main.staticItems.staticItems.Single(i => i.CodeTag == effect.Key)));
                    seen.Add(effect.Value());
                }
                Assert.Equal(new object[] { 10, 10, "7 poison", 11, "6 6" }, seen);
                Assert.All(main.staticItems.staticItems.Where(i => i.itemType == ItemType.Potion), i => Assert.False(i.DescriptionLocked));
            });
        }

        /// <summary>
        /// Each ring is worn and removed on its own. The deltas hold what wearing changed, in the
        /// order strength, max strength, defense, max defense, agility, and removing the ring must
        /// restore the exact values. For example, rdef adds 3 to defense and max defense, and
        /// rpoison takes 2 from strength and defense alike.
        /// </summary>
        [Fact]
        public void RingsChangeTheStatsWhileWornAtMostTwoAtATime()
        {
            Main main = NewAdventure();
            game.Do(() =>
            {
                Player you = main.player;
                Func<int[]> stats = () => new[] { you.CurStrength, you.MaxStrength, you.CurDefense, you.MaxDefense, you.Agility };
                int[] before = stats();
                var deltas = new List<int[]>();
                foreach (string tag in new[] { "rstr", "ragl", "rdef", "rpoison" })
                {
                    Item ring = Carry(main, tag);
                    main.rings.EquipRing(ring);
                    deltas.Add(stats().Zip(before, (a, b) => a - b).ToArray());
                    main.rings.UnequipRing(ring);
                    Assert.Equal(before, stats());
                }
                Assert.Equal(new[] { new[] { 3, 3, 0, 0, 0 }, new[] { 0, 0, 0, 0, 2 }, new[] { 0, 0, 3, 3, 0 }, new[] { -2, -2, -2, -2, 0 } }, deltas);

                // AddRing on every carried ring must stop at two worn.
                foreach (Item ring in you.ItemsCarried.Where(i => i.itemType == ItemType.Ring).ToList())
                    you.AddRing(ring);
                Assert.Equal(2, you.CurrentNumRings);
            });
        }

        /// <summary>
        /// Highest makes every roll the top of its range. Of 100 items found on floor 1 under it,
        /// each one that can be cursed must be cursed.
        /// </summary>
        [Fact]
        public void GearFoundOnTheHighestRollsIsCursed()
        {
            Main main = NewAdventure();
            game.Do(() =>
            {
                main.random = new Highest();
                List<Item> found = Enumerable.Range(0, 100).Select(n => main.staticItems.GetRandomItem(1)).ToList();
                Assert.All(found.Where(i => main.staticItems.ItemCanBeCursed(i)), i => Assert.True(i.Cursed));
            });
        }

        /// <summary>
        /// Two AIUpdate calls run with the path search blocked. Even the second update, while the
        /// first search is still pending, must not leave the demo player with a target.
        /// </summary>
        [Fact]
        public void TheDemoPlayerTakesNoTargetWhileItsSearchGoesOn()
        {
            Main main = NewAdventure();
            game.Do(() =>
            {
                Player you = main.player;
                BindingFlags own = BindingFlags.NonPublic | BindingFlags.Instance;
                // The search ends by taking this lock, so it cannot finish while the test holds it.
                lock (typeof(Player).GetField("AI_currentPath", own).GetValue(you))
                {
                    you.AIUpdate();
                    you.AIUpdate();
                    Assert.False((bool)typeof(Player).GetField("AI_has_target", own).GetValue(you));
                }
            });
        }

        /// <summary>
        /// Gold on the starting tile p keeps that tile from being empty. Three Y presses mark the
        /// armor, unmark it and mark it again, and the mace is marked too. Three steps right then
        /// leave 3, 2 and 1 items carried, with the mace on p+1 and the armor on p+2.
        /// </summary>
        [Fact]
        public void MarkedItemsDropOnePerMoveAndOnlyOntoAnEmptyTile()
        {
            Main main = NewAdventure();
            Vector2 p = Corridor(main);
            Item mace = null, armor = null, gold = null;
            game.Do(() =>
            {
                mace = main.player.CurrentWeapon;
                armor = main.player.CurrentArmor;
                gold = main.staticItems.GetGold(1);
                gold.position = p;
                main.staticItems.AddLevelItem(gold);
            });
            game.Tap(GameHarness.PageDown);
            foreach (Item item in new[] { mace, armor, armor, armor })
            {
                Choose(main, item);
                game.Tap(GameHarness.KeyY);                         // armor: marked, unmarked, marked
            }
            game.Tap(GameHarness.Escape);

            var carried = new List<int>();
            for (int i = 0; i < 3; i++)
            {
                game.Tap(GameHarness.Right);
                carried.Add(game.Do(() => main.player.ItemsCarried.Count));
            }
            Assert.Equal(new[] { 3, 2, 1 }, carried);
            Assert.Equal(new[] { p + Vector2.UnitX, p + 2 * Vector2.UnitX }, new[] { mace.position, armor.position });
        }

        /// <summary>
        /// After eating the food and marking everything else, three steps drop the marked items and
        /// the pack is empty.
        /// </summary>
        [Fact]
        public void AnEmptyPackStillOpensAndClosesAndTheGameGoesOn()
        {
            Main main = NewAdventure();
            Corridor(main);
            Item food = game.Do(() => main.player.ItemsCarried.First(i => i.itemType == ItemType.Food));
            UseFromPack(main, food, GameHarness.Enter);
            game.Tap(GameHarness.PageDown);
            foreach (Item item in game.Do(() => main.player.ItemsCarried.ToArray()))
            {
                Choose(main, item);
                game.Tap(GameHarness.KeyY);
            }
            game.Tap(GameHarness.Escape);
            for (int i = 0; i < 3; i++)
                game.Tap(GameHarness.Right);
            Assert.Empty(main.player.ItemsCarried);

            // Every pack key is then pressed on the empty pack. Thirty frames later the pack is
            // shut, the game screen is active and the player is at (24,20): three steps from
            // (20,20), then this final Right.
            foreach (int key in new[] { GameHarness.PageDown, GameHarness.Enter, GameHarness.KeyX, GameHarness.KeyY, GameHarness.Escape, GameHarness.Right })
                game.Tap(key);
            game.Frames(30);
            Assert.Equal(new object[] { false, true, new Vector2(24, 20) },
                         game.Do(() => new object[] { main.player.DisplayMenu, main.gameplayScreen.IsActive, main.player.Position }));
        }

        /// <summary>
        /// Two Levels are built and initialized in turn, and each loads the mono sprite sheet. The
        /// stair sprite's pixels must match between the two and include at least one visible pixel.
        /// </summary>
        [Fact]
        public void ANewGameLoadsTheSpriteSheetsAfreshSoTheStairKeepsItsLook()
        {
            Main main = NewAdventure();
            game.Do(() =>
            {
                var stairs = new List<Color[]>();
                for (int i = 0; i < 2; i++)
                {
                    Level level = new Level(game.Game, game.Screens);
                    level.Initialize(game.Game.Content, main);
                    SpriteSheet sheet = (SpriteSheet)typeof(Level).GetField("spriteSheet_MonoSprites", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(level);
                    // Sized for the 16 by 16 stair sprite that SourceRectangle returns for
                    // "stair".
                    Color[] pixels = new Color[16 * 16];
                    sheet.Texture.GetData(0, sheet.SourceRectangle("stair"), pixels, 0, pixels.Length);
                    stairs.Add(pixels);
                }
                Assert.Equal(stairs[0], stairs[1]);
                Assert.Contains(stairs[0], c => c.A > 0);
            });
        }

        /// <summary>
        /// A 3 by 3 block of walls round (1,1) holds a down staircase there, the only one because
        /// Corridor cleared the list. CheckIfStaircaseIsReachable must move it off (1,1) and leave
        /// exactly one tile marked Staircase, at its new position.
        /// </summary>
        [Fact]
        public void AnUnreachableStaircaseMovesToThePlayerAndLeavesNoStairBehind()
        {
            Main main = NewAdventure();
            Corridor(main);
            game.Do(() =>
            {
                for (int x = 0; x < 3; x++)
                    for (int y = 0; y < 3; y++)
                        main.level.SetTile(x, y, x == 1 && y == 1 ? TileType.Floor : TileType.VerticalWall);
                main.level.staircases.Add(new Staircase { position = Vector2.One, direction = StaircaseDirection.Down });
                main.level.SetTileCovered(Vector2.One, CoveredBy.Staircase);
                main.level.CheckIfStaircaseIsReachable();

                Vector2 stair = main.level.staircases[0].position;
                Assert.NotEqual(Vector2.One, stair);
                Assert.Equal(new[] { stair }, main.level.tiles.Cast<Tile>().Where(t => t.coveredBy == CoveredBy.Staircase).Select(t => t.position));
            });
        }

        #endregion

        #region Helpers

        /// <summary>
        /// From the main menu through Begin to the first question of character creation, with the
        /// tutorial done and the options tip seen.
        /// </summary>
        void ToCharacterCreation()
        {
            // ResetToMainMenu returns to the menu. With the tutorial done and the tip marked seen,
            // the wait below holds until the save check and its screen are gone.
            game.ResetToMainMenu();
            game.Do(() =>
            {
                ColorPref.TutorialState = TutorialState.Completed;
                ColorPref.ShownOptionsPlugMenu = true;
            });
            game.WaitFor(() => !MainMenuScreen.CheckForSaveOurself && !game.Screens.GetScreens().Any(s => s is SaveGameScreen), "the save check");
            game.Frames(5);
            // A saved adventure puts Continue above Begin, and Begin then asks to confirm.
            bool saved = game.Do(() => MainMenuScreen.IsSaveThere);
            // Down moves from Continue to Begin.
            if (saved)
                game.Tap(GameHarness.Down);
            game.Tap(GameHarness.Enter);
            if (saved)
            {
                // Begin over a save asks to confirm, and A accepts.
                game.WaitFor(() => game.Screens.GetScreens().Any(s => s is MessageBoxScreen), "the confirmation");
                game.Tap(GameHarness.Enter);
            }
            // Waits for the creation screen to be active, not just present, so the next tap
            // reaches it.
            game.WaitFor(() => game.Screens.GetScreens().OfType<CharacterCreationScreen>().Any(s => s.IsActive), "character creation");
        }

        /// <summary>
        /// A new adventure with the character chosen for the player.
        /// </summary>
        Main NewAdventure()
        {
            // The first A lets the game choose, as in the random-character test. The second A goes
            // on into play.
            ToCharacterCreation();
            game.Tap(GameHarness.Enter);
            game.Tap(GameHarness.Enter);
            return Play();
        }

        /// <summary>
        /// Waits for the new game to load and take turns, and returns it.
        /// </summary>
        Main Play()
        {
            // The game returned is the active, fully loaded gameplay screen that is not in attract
            // mode. Millisecs above 0 shows it has started running.
            Func<Main> play = () => game.Screens.GetScreens().OfType<GameplayScreen>()
                .Where(g => g.FinishedLoading && g.main != null && !g.main.AttractMode && g.IsActive).Select(g => g.main).FirstOrDefault();
            game.WaitFor(() => play() != null && play().Millisecs > 0, "the new game");
            return game.Do(play);
        }

        /// <summary>
        /// Empties the level of monsters, items and stairs and carves open floor round (20,20),
        /// closed by a wall at x 29, with the player at (20,20).
        /// </summary>
        Vector2 Corridor(Main main)
        {
            // Clears monsters, items and stairs, then lays floor over x 10 to 28 and y 18 to 22
            // with a wall at x 29. Covered marks are reset and the area round p is made visible.
            // Tiles outside the area keep what the level made.
            Vector2 p = new Vector2(20, 20);
            game.Do(() =>
            {
                main.staticMonsters.levelMonsters.Clear();
                main.staticItems.levelItems.Clear();
                main.level.staircases.Clear();
                for (int x = 10; x < 30; x++)
                    for (int y = 18; y < 23; y++)
                        main.level.SetTile(x, y, x == 29 ? TileType.VerticalWall : TileType.Floor);
                main.player.Position = p;
                main.level.ResetTileCoveredByStatus();
                main.level.SetTilesVisible(p);
            });
            return p;
        }

        /// <summary>
        /// Opens the pack, moves the cursor to the item and presses the key.
        /// </summary>
        void UseFromPack(Main main, Item item, int key)
        {
            game.Tap(GameHarness.PageDown);
            Choose(main, item);
            game.Tap(key);
        }

        /// <summary>
        /// Taps Down until the pack cursor is on the item, at most 20 times. If the item is never
        /// reached, the cursor stays wherever the last tap left it.
        /// </summary>
        void Choose(Main main, Item item)
        {
            for (int i = 0; i < 20 && game.Do(() => main.player.ItemsCarried[main.player.CurrentMenuSelection] != item); i++)
                game.Tap(GameHarness.Down);
        }

        /// <summary>
        /// A copy of the item with that CodeTag, picked up by the player.
        /// </summary>
        static Item Carry(Main main, string codeTag)
        {
            // Picks up a copy, so the entry in staticItems is never carried itself.
            Item item = Item.CopyOf(main.staticItems.staticItems.Single(i => i.CodeTag == codeTag));
            main.player.PickupItem(item);
            return item;
        }

        /// <summary>
        /// Presses the keys together and waits until the game reads them all down.
        /// </summary>
        void Hold(params int[] keys)
        {
            // Counts the keys already down, pushes event code 0x300 for each key, then waits until
            // the count has risen by the number of keys given.
            int before = game.Do(() => Keyboard.GetState().GetPressedKeyCount());
            game.Do(() =>
            {
                foreach (int key in keys)
                    game.PushKey(0x300, key);
            });
            game.WaitFor(() => Keyboard.GetState().GetPressedKeyCount() == before + keys.Length, "the keys");
        }

        /// <summary>
        /// Clears the cover mark on the tile the player leaves before moving, then updates what the
        /// player sees from the new spot.
        /// </summary>
        static void Place(Main main, Vector2 position)
        {
            main.level.SetTileCovered(main.player.Position, CoveredBy.Nothing);
            main.player.Position = position;
            main.player.UpdatePlayerTileVisibility();
        }

        /// <summary>
        /// Waits a turn (A) that ends on the given turn.
        /// </summary>
        void WaitFrom(Main main, int turn)
        {
            // Sets TotalTurns one short of the target, so the single wait that A taps ends on it.
            // For example, turn 500 sets 499, and the wait brings 500.
            game.Do(() => main.player.TotalTurns = turn - 1);
            game.Tap(GameHarness.Enter);
        }

        /// <summary>
        /// Reads a non-public static field by reflection. GetField returns null for a wrong name,
        /// so the call then throws.
        /// </summary>
        static object Static(Type type, string field)
        {
            return type.GetField(field, BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
        }

        /// <summary>
        /// A bat at pos with the given health and strength that always hits.
        /// </summary>
        static Monster Bat(Main main, Vector2 pos, int health, int strength)
        {
            // Accuracy 100 makes the bat always hit. Experiance_Drop 10 is the experience the
            // walking test expects after one kill. The tile is marked as covered by a monster.
            Monster m = main.staticMonsters.CreateMonster();
            m.position = pos;
            m.combat = new Combat_Monster { Health = health, MaxHealth = health, Strength = strength, Accuracy = 100, Level = 1, Experiance_Drop = 10 };
            main.staticMonsters.AddLevelMonster(m);
            main.level.SetTileCovered(pos, CoveredBy.Monster);
            return m;
        }

        void UseKeyboard()
        {
            // Keypad keys need the USB keyboard's default bindings in control. Dispose hands
            // control back to the gamepad.
            game.Do(() =>
            {
                Control.CurrentControllingDevice = ControllingDevice.USBKeyboard;
                Control.SetDefaultKeyBindings();
            });
        }

        /// <summary>
        /// Builds a fresh node grid over the level. A tile is walkable unless it is empty or a
        /// horizontal or vertical wall. The tests treat a non-empty result as a route found.
        /// </summary>
        static List<Node> Path(Main main, Vector2 from, Vector2 to)
        {
            Node[,] nodes = new Node[Map.LevelXsize, Map.LevelYsize];
            foreach (Tile t in main.level.tiles)
                nodes[(int)t.position.X, (int)t.position.Y] = new Node(t.tileType != TileType.Empty && t.tileType != TileType.HorizontalWall && t.tileType != TileType.VerticalWall, false);
            return new PathFinder(nodes).SearchPath((int)from.X, (int)from.Y, (int)to.X, (int)to.Y);
        }

        /// <summary>
        /// Answers each Next from a script, then the lowest value allowed.
        /// </summary>
        class Rolls : Random
        {
            /// <summary>
            /// The scripted rolls, taken in order. Only the two-argument Next reads them, so other
            /// Random members keep Random's own behaviour.
            /// </summary>
            readonly Queue<int> rolls;

            public Rolls(params int[] script)
            {
                rolls = new Queue<int>(script);
            }

            public override int Next(int minValue, int maxValue)
            {
                // Once the script is used up, each call gives minValue. For example, Rolls(3)
                // answers 3 and then 1 for each Next(1, 7).
                return rolls.Count > 0 ? rolls.Dequeue() : minValue;
            }
        }

        /// <summary>
        /// Answers each Next with the highest value allowed.
        /// </summary>
        class Highest : Random
        {
            public override int Next(int minValue, int maxValue)
            {
                // maxValue is exclusive in Random.Next, so maxValue - 1 is the top of the range:
                // Next(1, 7) gives 6.
                return maxValue - 1;
            }
        }

        #endregion
    }
}
