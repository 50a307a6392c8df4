/*
 * Runs one game session: Initialize builds the level, player, item and monster tables, then either
 * generates a random level or hand-builds the small tutorial map, and may load a saved game.
 * LoadContent must follow Initialize. Update then runs each frame: it steps the tutorial script
 * when in tutorial mode, reads Control.Input, and sends movement either straight to the player or
 * through the radial move menu. It also clamps the zoom scale and stores this frame's gamepad
 * states for the hit-test helpers. Draw renders the level, the sliding radial menu and the
 * inventory and stats. When loading a save throws, doLoad is false: Update sends the player back
 * to the main menu once, and Draw does nothing.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.Content;
using System.Xml.Serialization;
using Microsoft.Xna.Framework.Input;

namespace rogue
{
    public class Main
    {
        // Resources
        ContentManager content;

        /// <summary>
        /// Seeded from the tick count. It picks the attract-mode player sprite and jitters the
        /// attract AI timing.
        /// </summary>
        public Random random = new Random(Environment.TickCount);

        public Level level;

        public ScreenManager screenManager;

        /// <summary>
        /// One previous-frame state per pad index, refreshed at the end of Update. ThumbstickHit,
        /// DPadHit and ButtonHit compare against it to tell a fresh press from a held one.
        /// </summary>
        private GamePadState[] prevGamePadState = new GamePadState[InputState.MaxInputs];
        /// <summary>
        /// Per-index values of Millisecs at the last accepted repeat. With the delay fields beside
        /// them, a held input fires again only after its delay: 500 ms for the thumbstick, 150 for
        /// the d-pad and 300 for buttons.
        /// </summary>
        private int[] TimeSinceThumbstickUsed = new int[InputState.MaxInputs];
        private int ThumbstickMoveDelay = 500;
        private int[] TimeSinceDPadUsed = new int[InputState.MaxInputs];
        private int DPadMoveDelay = 150;
        private int[] TimeSinceButtonHit = new int[InputState.MaxInputs];
        private int ButtonHitDelay = 300;

        int allInputDelay = 200;
        /// <summary>
        /// Zoom factor. The zoom buttons step it by 1, and Update clamps it to the range 2 to 7;
        /// the default is 4.
        /// </summary>
        public float Scale = 4f;

        public StaticItems staticItems;
        public StaticMonsters staticMonsters;

        /// <summary>
        /// Running clock in milliseconds. Update or UpdateAttract adds the Milliseconds component
        /// of each frame's elapsed time. The repeat delays and the attract AI timing are measured
        /// against it.
        /// </summary>
        public int Millisecs;

        public Player player;

        /// <summary>
        /// Cleared only when loading a save throws in Initialize. While false, LoadContent and Draw
        /// skip their work, and Update only queues the main-menu reload.
        /// </summary>
        bool doLoad = true;

        public Scrolls scrolls;
        public Potions potions;
        public Rings rings;

        /// <summary>
        /// The controlling player's pad state from the previous Update, used by ButtonHitOnce for
        /// press-edge detection.
        /// </summary>
        GamePadState controllingPlayer_LastValue;

        int TimeSinceLastInput;

        public GameplayScreen gameplayScreen;

        public bool AttractMode = false;

        public bool TutorialMode = false;

        /// <summary>
        /// The tutorial steps in play order. Update advances with tutorialState++, so the order of
        /// these members is the script order, and K_Finished has no case of its own.
        /// </summary>
        enum TutorialState
        {
            A_StartMenus,
            B_WaitingForRoom,
            C_KillingBat,
            D_WaitingForTreasureRoom,
            E_PickingUpItems,
            F_OpeningInventory,
            G_DropItems,
            H_Dash,
            I_SureMove,
            J_GoDownStairs,
            K_Finished
        }

        TutorialState tutorialState = TutorialState.A_StartMenus;

        public IMessageDisplay messageDisplay;

        DebugCounter debugCounter;

        /// <summary>
        /// Order matters here. The Scrolls, Potions and Rings helpers and the item and monster
        /// tables receive this instance, and level.Initialize runs only after those tables exist.
        /// The tutorial branch then hand-builds the map and places the player. Otherwise the player
        /// is initialized, monsters are spawned and culled, and a pending save is loaded, which may
        /// overwrite the fresh level.
        /// </summary>
        public void Initialize(Game game, ContentManager cnt, ScreenManager sc, GameplayScreen gs, bool attractMode, bool tutorialMode)
        {
            AttractMode = attractMode;
            TutorialMode = tutorialMode;

            AwardManager.Init();

            screenManager = sc;
            content = cnt;
            gameplayScreen = gs;
            scrolls = new Scrolls(this);
            potions = new Potions(this);
            rings = new Rings(this);

            level = new Level(game, sc);

            player = new Player();
            if (AttractMode)
            {
                // Next(1, 10) yields 1 to 9, so the attract player gets a random sprite index in
                // that range.
                player.description.IndexOfPlayerSprite = random.Next(1, 10);
            }
            staticItems = new StaticItems(this,content);
            staticMonsters = new StaticMonsters(this,content);
            level.Initialize(cnt,this);
            if (!TutorialMode)
            {
                level.CheckStairs = false;
                level.NewLevel();
                level.CheckStairs = true;
            }
            else
            {
                // Empties monsters, items, staircases, rooms and doors and resets the tiles, so
                // only the hand-built map below exists. Each room spans Left..Right and
                // Top..Bottom inclusive; the first is x 10–20, y 30–40. The passage at y 35 from x
                // 20 to 30 turns both room walls at its ends into doors. The vertical passage at x
                // 35 joins y 20 and y 30. The last passage runs from x 40 to 60 at y 15.
                staticMonsters.levelMonsters.Clear();
                staticItems.levelItems.Clear();
                level.staircases.Clear();
                level.InitTiles();
                level.rooms.Clear();
                level.doors.Clear();

                MakeRoom(new Rectangle(10, 30, 10, 10));
                MakeRoom(new Rectangle(30, 30, 10, 10));
                MakePassage_Horizontal(20, 30, 35);
                MakeRoom(new Rectangle(30, 10, 10, 10));
                MakePassage_Vertical(20, 30, 35);
                MakeRoom(new Rectangle(60, 10, 10, 10));
                MakePassage_Horizontal(40, 60, 15);
                // Puts back a wall at the west end of the last corridor, over the door
                // MakePassage_Horizontal placed there. The room beyond stays sealed until the
                // drop-items step reopens this tile.
                level.SetTile(40, 15, TileType.HorizontalWall);

                player.Initialize(screenManager, this, staticItems, false);
                // (12, 32) is inside the first room, whose walls lie on x 10 and 20 and y 30 and
                // 40. Tile visibility is refreshed after the move so the view matches the new
                // position.
                player.Position = new Vector2(12, 32);
                player.UpdatePlayerTileVisibility();
                player.IsTutorial = true;
            }

            if (!TutorialMode)
            {
                // The final argument is true here and false in the tutorial branch above.
                player.Initialize(screenManager, this, staticItems, true);

                level.AddMonsters();
                level.CheckIfStaircaseIsReachable();

                // Removes any spawned monster closer than 10 tiles to the player's start. The i--
                // after RemoveAt makes the loop recheck the index that the next monster shifted
                // into, so adjacent close monsters are all removed.
                for (int i = 0; i < staticMonsters.levelMonsters.Count; i++)
                {
                    Monster m = staticMonsters.levelMonsters[i];
                    if (Vector2.Distance(m.position, player.Position) < 10)
                    {
                        staticMonsters.levelMonsters.RemoveAt(i);
                        i--;
                    }
                }

                SaveGameComponent.Initialize(this);
                if (SaveGameComponent.LoadGameOnStart)
                {
                    try
                    {
                        // The flag is cleared before the load is attempted, so it stays false even
                        // if LOADGAME throws. The catch then turns off doLoad, and Update reacts
                        // by loading the main menu.
                        SaveGameComponent.LoadGameOnStart = false;
                        SaveGameComponent.LOADGAME();
                    }
                    catch
                    {
                        doLoad = false;
                    }
                }
            }
        }

        /// <summary>
        /// Fills the rectangle's tiles inclusively, so a 10×10 rectangle produces 11×11 tiles. Edge
        /// columns become vertical walls, but the row test runs second, so the four corners end up
        /// as horizontal walls. Every tile written is made visible.
        /// </summary>
        private void MakeRoom(Rectangle rect)
        {
            for (int i = rect.Left; i < rect.Right + 1; i++)
            {
                for (int j = rect.Top; j < rect.Bottom + 1; j++)
                {
                    TileType type = TileType.Floor;
                    if (i == rect.Left || i == rect.Right)
                    {
                        type = TileType.VerticalWall;
                    }
                    if (j == rect.Top || j == rect.Bottom)
                    {
                        type = TileType.HorizontalWall;
                    }

                    level.SetTile(i, j, type);
                    level.SetTilesVisible(new Vector2(i, j));
                }
            }
        }

        /// <summary>
        /// Lays tiles from startX to endX inclusive at row y, with doors on both end tiles. Those
        /// ends overwrite whatever room wall was there. If startX exceeds endX, nothing is written.
        /// </summary>
        private void MakePassage_Horizontal(int startX, int endX, int y)
        {
            for (int i = startX; i < endX + 1; i++)
            {
                TileType type = TileType.Passage;
                if (i == startX || i == endX)
                {
                    type = TileType.Door;
                }

                level.SetTile(i, y, type);
                level.SetTilesVisible(new Vector2(i, y));
            }
        }

        /// <summary>
        /// The vertical counterpart: tiles from startY to endY inclusive in column x, with doors at
        /// both ends that replace the room walls they land on.
        /// </summary>
        private void MakePassage_Vertical(int startY, int endY, int x)
        {
            for (int j = startY; j < endY + 1; j++)
            {
                TileType type = TileType.Passage;
                if (j == startY || j == endY)
                {
                    type = TileType.Door;
                }

                level.SetTile(x, j, type);
                level.SetTilesVisible(new Vector2(x,j));
            }
        }


        private void Message(string m)
        {
            screenManager.AddScreen(new TutorialMessageScreen(m), Control.ControllingPlayer);
        }

        /// <summary>
        /// Chains tutorial text: each nested message is added only when the previous screen invokes
        /// the handler passed to it. Steps that advance inside a handler therefore wait until that
        /// whole chain has run.
        /// </summary>
        private void Message(string m, EventHandler e)
        {
            screenManager.AddScreen(new TutorialMessageScreen(m, e), Control.ControllingPlayer);
        }

        /// <summary>
        /// messageDisplay and debugCounter are only assigned here, and Update uses both, so this
        /// must run before the first Update.
        /// </summary>
        public void LoadContent()
        {
            // Skipped when a save failed to load, so messageDisplay and debugCounter stay unset in
            // that case.
            if (doLoad)
            {
                if (!AttractMode)
                {
                    SoundComponent.StartMusic(GameMusic.Game);
                }

                Stats.Initialize(this);
                player.LoadContent(content);

                messageDisplay = (IMessageDisplay)screenManager.Game.Services.GetService(typeof(IMessageDisplay));

                debugCounter = new DebugCounter(screenManager.Font);
            }
        }

        /// <summary>
        /// Toggled by B while the inventory is closed. When set, Update routes movement through the
        /// radial move menu, and Draw fades that menu in.
        /// </summary>
        private bool inRadial = false;

        public bool InRadial
        {
            get { return inRadial; }
        }

        /// <summary>
        /// The AI steps when more than 400 ms, plus a random offset from -200 to 199, has passed
        /// since the last step. For example, with the last step at 1000 and an offset of -50, the
        /// next step comes once Millisecs exceeds 1350. The offset is redrawn on every call, so the
        /// threshold varies from frame to frame.
        /// </summary>
        public void UpdateAttract(GameTime gameTime)
        {
            RumbleComponent.IsInAttractMode = true;
            Millisecs += gameTime.ElapsedGameTime.Milliseconds;

            if (Millisecs > lastAttractUpdate + 400 + random.Next(-200,200))
            {
                lastAttractUpdate = Millisecs;
                player.AIUpdate();
            }

            level.Update();
        }


        int lastAttractUpdate = 0;

        /// <summary>
        /// The number of floor items right after the treasure room was stocked. E_PickingUpItems
        /// compares against it to notice pickups.
        /// </summary>
        private int prevItems = 0;

        /// <summary>
        /// Each is set once its matching item hint has been shown, so no hint repeats.
        /// </summary>
        private bool didfoodLeft = false;
        private bool didweaponLeft = false;
        private bool didpotionLeft = false;
        private bool didgoldLeft = false;

        /// <summary>
        /// Set once the inventory starts fading in. The inventory step then waits for it to fade
        /// fully out before continuing.
        /// </summary>
        private bool hadMenuOpen = false;

        /// <summary>
        /// Chooses where the tutorial ends: character creation when true, the main menu otherwise.
        /// </summary>
        public bool LaunchGameAfterTutorial = false;

        public void Update(GameTime gameTime)
        {
            if (doLoad)
            {

                // The tutorial script runs before normal input handling each frame. Each case
                // waits for its condition, queues messages and advances tutorialState, either
                // immediately or from inside the last message's handler.
                if (TutorialMode)
                {
                    switch (tutorialState)
                    {
                        case TutorialState.A_StartMenus:
                            Message("Welcome, Adventurer, to the Dungeons of Doom.", (object a, EventArgs b) =>
                            {
                                Message("Before you embark on your perilous journey, take the time to learn these basic survival skills.", (object k, EventArgs d) =>
                                {
                                    Message("First, practice moving around. Refer to the controls screen if necessary, and walk into the next room.");
                                });
                            });
                            tutorialState++;
                            break;
                        case TutorialState.B_WaitingForRoom:
                            // The first room's interior ends at x 19, and the passage reaches x
                            // 30. X above 30 therefore means the player has entered the second
                            // room.
                            if (player.Position.X > 30)
                            {
                                Message("Good.", (object a, EventArgs b) =>
                                {
                                    Message("The Dungeon is infested with evil creatures. Your next task is to prove you are combat ready.", (object k, EventArgs d) =>
                                    {
                                        Message("You attack enemies by walking into them. Defend yourself!");
                                    });
                                });
                                tutorialState++;

                                // Spawns the enemy at (35, 32) in the second room. It is read back
                                // as levelMonsters[0], the first entry of a list that Initialize
                                // emptied, to mark its tile as covered.
                                Monster m = staticMonsters.CreateMonster();
                                m.position = new Vector2(35, 32);
                                level.staticMonsters.AddLevelMonster(m);
                                staticMonsters.UpdateMonsters();

                                level.SetTileCovered(staticMonsters.levelMonsters[0].position, CoveredBy.Monster);
                            }
                            break;
                        case TutorialState.C_KillingBat:
                            // The step completes once no monsters remain, meaning the spawned one
                            // has been killed.
                            if (staticMonsters.levelMonsters.Count == 0)
                            {
                                Message("Excellent. It is worth noting that as you get deeper into the Dungeon, enemies will become increasingly powerful.", (object a, EventArgs b) =>
                                {
                                    Message("Do not become complacent in combat, even though you may have faced the same enemy type earlier.", (object e, EventArgs g) =>
                                    {
                                        Message("You might find that discretion really is the better part of valor - it is not wise to take unnecessary risks in the Dungeon.", (object k, EventArgs d) =>
                                        {
                                            Message("Continue into the next room.");
                                        });
                                    });
                                });
                                tutorialState++;
                            }
                            break;
                        case TutorialState.D_WaitingForTreasureRoom:
                            // The third room spans y 10–20, so Y below 20 means the player has
                            // stepped through the door at (35, 20).
                            if (player.Position.Y < 20)
                            {
                                Message("You will find a wide variety of spoils during your Adventure. It is wise to know how to use them.", (object a, EventArgs b) =>
                                {
                                    Message("Pick up items by walking over them. Remember that if your pack gets too full, you can always drop items you no longer need.");
                                });
                                
                                // Four items of different types are placed inside the third room's
                                // interior. level.UpdateItemTiles runs after all are added so the
                                // tiles show them.
                                Item item = staticItems.GetItem("iron sword");
                                item.position = new Vector2(34, 15);
                                staticItems.AddLevelItem(item);

                                item = staticItems.GetPotion("potion of increase strength");
                                item.position = new Vector2(32, 12);
                                staticItems.AddLevelItem(item);

                                item = staticItems.GetGold(10);
                                item.position = new Vector2(37, 14);
                                staticItems.AddLevelItem(item);

                                item = staticItems.GetFood();
                                item.position = new Vector2(31, 17);
                                staticItems.AddLevelItem(item);

                                level.UpdateItemTiles();

                                prevItems = staticItems.levelItems.Count;

                                tutorialState++;
                            }
                            break;
                        case TutorialState.E_PickingUpItems:
                            // Once the floor holds fewer items than were stocked, any type missing
                            // from the floor counts as picked up, and its hint appears once.
                            // prevItems is not lowered, so this scan repeats every frame after the
                            // first pickup.
                            if (staticItems.levelItems.Count < prevItems)
                            {
                                bool hasFood = false;
                                bool hasWeapon = false;
                                bool hasPotion = false;
                                bool hasGold = false;

                                foreach (Item item in staticItems.levelItems)
                                {
                                    if (item.itemType == ItemType.Food)
                                    {
                                        hasFood = true;
                                    }
                                    if (item.itemType == ItemType.Gold)
                                    {
                                        hasGold = true;
                                    }
                                    if (item.itemType == ItemType.Weapon)
                                    {
                                        hasWeapon = true;
                                    }
                                    if (item.itemType == ItemType.Potion)
                                    {
                                        hasPotion = true;
                                    }
                                }

                                if (!hasWeapon && !didweaponLeft)
                                {
                                    Message("Better weapons and armor are always useful to give you an edge in combat.", (object a, EventArgs b) =>
                                    {
                                        Message("Some items may be cursed. If you equip one of these, you will not be able to take it off.  A scroll written by a powerful wizard is rumored to be able to cure this...");
                                    });
                                    didweaponLeft = true;
                                }

                                if (!hasPotion && !didpotionLeft)
                                {
                                    Message("Potions and scrolls can have many effects. Some are beneficial and some are not, so carefully weigh your options before taking a sip.", (object a, EventArgs b) =>
                                    {
                                        Message("Every dungeon is different, so a blue potion in one dungeon can have a vastly different effect from a blue potion in another.");
                                    });
                                    didpotionLeft = true;
                                }

                                if (!hasGold && !didgoldLeft)
                                {
                                    Message("Gold is the currency of our world, and is, of course, your main reason for taking this journey. You can carry as much of it as you can find, so do not hesitate to pick it up.");
                                    didgoldLeft = true;
                                }

                                if (!hasFood && !didfoodLeft)
                                {
                                    Message("Every Adventurer needs to keep their strength up. If you do not eat, you will starve.");
                                    didfoodLeft = true;
                                }
                            }

                            if (staticItems.levelItems.Count == 0)
                            {
                                // Requires the floor to be empty and only one screen on the stack,
                                // so the inventory prompt waits until other screens have closed.
                                if (screenManager.GetScreens().Length == 1)
                                {
                                    Message("Now open up your Inventory to use, equip, and unequip items. [right shoulder button or * key] From there you can also see what you are carrying, and the stats of each item.");
                                    tutorialState++;
                                }
                            }

                            break;
                        case TutorialState.F_OpeningInventory:
                            // Records that the inventory opened. Only after that, once MenuAlpha
                            // has dropped to 0 or below, does the drop explanation begin.
                            if (player.MenuAlphaGoingUp)
                            {
                                hadMenuOpen = true;
                            }
                            else
                            {
                                if (hadMenuOpen && player.MenuAlpha <= 0)
                                {
                                    Message("One last thing about items.", (object a, EventArgs b) =>
                                    {
                                        Message("As you venture deeper into the Dungeon, you may run out of space in your pack for new spoils.", (object h, EventArgs i) =>
                                        {
                                            Message("To drop items you no longer need, open up your inventory and mark them as droppable. [Y button or / key] Each item maked as droppable will be automatically dropped as you move.", (object e, EventArgs g) =>
                                            {
                                                Message("Open up your inventory and try dropping an item.", (object k, EventArgs d) =>
                                                {
                                                    // The state moves to G_DropItems only inside the
                                                    // innermost handler, after all four messages.
                                                    tutorialState++;
                                                });
                                            });
                                        });
                                    });
                                }
                            }
                            break;
                        case TutorialState.G_DropItems:
                            if (player.ItemsDropped > 0)
                            {
                                // Reopens the tile that Initialize walled up, giving access to the
                                // corridor toward the last room.
                                level.SetTile(40, 15, TileType.Door); // Open Door

                                Message("Perfect.", (object a, EventArgs b) =>
                                {
                                    Message("Some dungeons will have very long passageways. Dashing can save vast amounts of your time, but if used recklessly can send you straight into an enemy.", (object e, EventArgs g) =>
                                    {
                                        Message("Try dashing down the next corridor. [x button / 0 key + direction of travel]", (object k, EventArgs d) =>
                                        {
                                            tutorialState++;
                                        });
                                    });
                                });
                            }
                            break;
                        case TutorialState.H_Dash:
                            if (player.DidDash)
                            {
                                Message("Good.", (object a, EventArgs b) =>
                                {
                                    Message("If you are using a regular controller, you may find it difficult to move diagonally.", (object e, EventArgs g) =>
                                    {
                                        Message("Toggle Sure-Move mode on [B button] and push the thumbstick in the direction you wish to travel. Tap or hold Accept [A button] to move.", (object k, EventArgs d) =>
                                        {
                                            // The sure-move count is zeroed before the next step
                                            // begins, so only moves made after this prompt count.
                                            player.NumSureMoves = 0;
                                            tutorialState++;
                                        });
                                    });
                                });
                            }
                            break;
                        case TutorialState.I_SureMove:
                            // More than 3 means at least four sure-moves.
                            if (player.NumSureMoves > 3)
                            {
                                Message("You should now be well enough equipped to venture into the Dungeon.", (object a, EventArgs b) =>
                                {
                                    Message("Now, go down the stairs to finish your training. [left shoulder button or + key]", (object e, EventArgs g) =>
                                    {
                                        // The down staircase at (61, 11) sits just inside the last
                                        // room's wall corner, at x 60 and y 10. It is added only
                                        // after the final prompt's handler runs.
                                        Staircase sc = new Staircase();
                                        sc.direction = StaircaseDirection.Down;
                                        sc.position = new Vector2(61, 11);
                                        level.staircases.Add(sc);
                                        level.SetTileCovered(sc.position, CoveredBy.Staircase);
                                        tutorialState++;
                                    });
                                });
                            }
                            break;
                        case TutorialState.J_GoDownStairs:
                            if (player.Tutorial_WentDownStairs)
                            {
                                Message("This completes your training.", (object a, EventArgs b) =>
                                {
                                    Message("Remember that in the Dungeon, there are no extra lives, no reset switches, and no checkpoints to abuse. You are on your own, and death is swift and permanent. The weak, unskilled, and faint of heart should turn back now.", (object e, EventArgs g) =>
                                    {
                                        Message("Now go and prove your worth, brave Adventurer!", (object k, EventArgs d) =>
                                        {
                                            if (LaunchGameAfterTutorial == false)
                                            {
                                                LoadingScreen.Load(screenManager, true, Control.ControllingPlayer, new BackgroundScreen(),
                                                                                       new MainMenuScreen());
                                            }
                                            else
                                            {
                                                LoadingScreen.Load(screenManager, true, Control.ControllingPlayer, new CharacterCreationScreen());
                                            }
                                        });
                                    });
                                });
                                // K_Finished has no case, so the script does nothing on later
                                // frames.
                                tutorialState++;
                            }
                            break;

                    }
                }

                RumbleComponent.IsInAttractMode = false;

                debugCounter.ClearCounters();
                // Times the rest of this update; the counter is closed by EndCounter at the end of
                // the branch.
                debugCounter.SetCounter("update");

                if (SaveGameComponent.RestartMe)
                {
                    SaveGameComponent.Restart(screenManager);
                }

                Millisecs += gameTime.ElapsedGameTime.Milliseconds;

                bool prevDisplayMenu = player.DisplayMenu;
                Vector2 input = Vector2.Zero;

                // Heartbeat rumble starts at a quarter of max health or less. With MaxHealth 20,
                // that means CurHealth 5 or below, and only in the Full or Heartbeat rumble modes.
                if (player.CurHealth <= player.MaxHealth * 0.25f)
                {
                    if (ColorPref.RumbleMode == RumbleMode.Full || ColorPref.RumbleMode == RumbleMode.Heartbeat)
                    {
                        RumbleComponent.UpdateHeartbeat(true);
                    }
                }

                ControlInput c = Control.Input;

                // B toggles the radial menu only while the inventory is closed. With the inventory
                // open, the same press is handled below.
                if (!player.DisplayMenu && c.buttonhit_B)
                {
                    inRadial = !inRadial;
                }

                // Right shoulder toggles the inventory. Opening it plays a sound and clears
                // messages, and either way the selection resets to the top.
                if (c.buttonhit_rightshoulder)
                {
                    player.DisplayMenu = !player.DisplayMenu;
                    if (player.DisplayMenu)
                    {
                        SoundComponent.PlaySound(GameSound.BringUpInventory);
                        messageDisplay.RemoveMessages();
                    }
                    player.CurrentMenuSelection = 0;
                }

                // With the inventory open, B closes it unless the player is in Identify mode. The
                // sound plays in both cases.
                if (c.buttonhit_B && player.DisplayMenu)
                {
                    if (!player.Identify)
                    {
                        player.DisplayMenu = false;
                    }
                    SoundComponent.PlaySound(GameSound.BringUpInventory);
                }

                if (inRadial == false)
                {
                    // Direct path. The stick velocity drives movement, and both the left-stick
                    // press and the left shoulder feed the stairs check. Item tiles are refreshed
                    // only when there is movement input.
                    input = c.Velocity;

                    player.ControllingPlayer = ControllingPlayer.Value;

                    player.Update(c.Velocity, c.buttonhit_A, c.buttonhit_X, c.buttonhit_Y, false);
                    player.UpdateStairs(c.buttonhit_leftstick);
                    player.UpdateStairs(c.buttonhit_leftshoulder);

                    player.UpdateDash(c.dir, c.buttondown_X);

                    if (input != Vector2.Zero)
                    {
                        level.UpdateItemTiles();
                    }
                }
                else
                {

                    // Radial path. The menu reads the raw pad state, and a move happens only on an
                    // A press, using the menu's direction with Y negated. The final true tells
                    // player.Update that the move came from the radial menu.
                    RadialMoveMenu.Update(GamePad.GetState(Control.ControllingPlayer));

                    if (Control.Input.buttonhit_A)
                    {
                        Vector2 radialDir = RadialMoveMenu.Direction;
                        radialDir.Y = -radialDir.Y;
                        player.UpdateDash(radialDir, Control.Input.buttondown_X);
                        player.Update(radialDir, Control.Input.buttonhit_A, Control.Input.buttonhit_X, Control.Input.buttonhit_Y, true);

                        input = radialDir;

                        if (input != Vector2.Zero)
                        {
                            level.UpdateItemTiles();
                        }
                    }
                    player.UpdateStairs(Control.Input.buttonhit_leftstick);
                    player.UpdateStairs(Control.Input.buttonhit_leftshoulder);

                    if (player.DisplayMenu)
                    {
                        // Casting truncates toward zero, so only a full deflection moves the
                        // selection. For example, a velocity of 0.7 adds 0 and 1.0 adds 1.
                        player.CurrentMenuSelection += (int)Control.Input.Velocity.Y;
                    }

                    player.UpdateMenu();
                    player.UpdateInput(Control.Input.buttonhit_A, Control.Input.buttonhit_X, Control.Input.buttonhit_Y);
                }

                AwardManager.Update(player);

                if (c.buttonhit_zoomin)
                {
                    Scale += 1;
                }

                if (c.buttonhit_zoomout)
                {
                    Scale -= 1;
                }

                if (c.buttonhit_zoomdefault)
                {
                    Scale = 4;
                }

                // Zoom is held between 2 and 7. Pressing zoom-in at 7 briefly gives 8, which is
                // clamped straight back to 7.
                if (Scale < 2)
                {
                    Scale = 2;
                }

                if (Scale > 7)
                {
                    Scale = 7;
                }


                // Reacts to any inventory open or close this frame, whether from the toggle or
                // from player.Update. Opening sorts items and adds their prompts; closing releases
                // the prompts.
                if (player.DisplayMenu != prevDisplayMenu)
                {
                    if (player.DisplayMenu)
                    {
                        player.SortMenuItems();
                        player.AddMenuPrompts();
                    }
                    else
                    {
                        screenManager.buttonComponent.ReleasePrompts();
                    }
                }

                level.Update();

                // The hit tests below compare with these on the next frame.
                for (int i = 0; i < InputState.MaxInputs; i++)
                    prevGamePadState[i] = GamePad.GetState((PlayerIndex)i);
                // Reading Value requires the gameplay screen to have a controlling player.
                controllingPlayer_LastValue = GamePad.GetState(ControllingPlayer.Value);

                debugCounter.EndCounter("update");
            }
            else
            {
                // Runs when the save failed to load. reloadedMenu makes sure the main menu is
                // queued only once, however many frames follow.
                if (!reloadedMenu)
                {
                    reloadedMenu = true;
                    LoadingScreen.Load(screenManager, true, Control.ControllingPlayer,
                                                              new BackgroundScreen(),
                                                             
                                                              new MainMenuScreen(true));
                }
            }
        }

        bool reloadedMenu = false;

        public PlayerIndex? ControllingPlayer
        {
            get
            {
                return gameplayScreen.ControllingPlayer;
            }
        }

        public void ExitScreen()
        {
            gameplayScreen.ExitScreen();
        }

        /// <summary>
        /// Returns true on a fresh press, or while the input is held and more than
        /// ThumbstickMoveDelay has passed since the last true result. With a first hit at 1000, a
        /// held stick fires again after 1500. The current state is read from index but compared
        /// with prevGamePadState[idx], so callers pass a matching pair.
        /// </summary>
        public bool ThumbstickHit(Buttons b, PlayerIndex index, int idx)
        {
            if (GamePad.GetState(index).IsButtonDown(b))
            {
                if (prevGamePadState[idx].IsButtonUp(b) || Millisecs > TimeSinceThumbstickUsed[idx] + ThumbstickMoveDelay)
                {
                    TimeSinceThumbstickUsed[idx] = Millisecs;
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Same repeat rule as ThumbstickHit, with the 150 ms d-pad delay and idx used both as the
        /// pad index and as the array slot.
        /// </summary>
        public bool DPadHit(Buttons b, int idx)
        {
            if (GamePad.GetState((PlayerIndex)idx).IsButtonDown(b))
            {
                if (prevGamePadState[idx].IsButtonUp(b) || Millisecs > TimeSinceDPadUsed[idx] + DPadMoveDelay)
                {
                    TimeSinceDPadUsed[idx] = Millisecs;
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Same repeat rule, with the 300 ms button delay.
        /// </summary>
        public bool ButtonHit(Buttons b, int idx)
        {
            if (GamePad.GetState((PlayerIndex)idx).IsButtonDown(b))
            {
                if (prevGamePadState[idx].IsButtonUp(b) || Millisecs > TimeSinceButtonHit[idx] + ButtonHitDelay)
                {
                    TimeSinceButtonHit[idx] = Millisecs;
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Detects the press edge only, with no auto-repeat. It compares against the state stored
        /// at the end of the previous Update.
        /// </summary>
        private bool ButtonHitOnce(Buttons b)
        {
            GamePadState state = GamePad.GetState(ControllingPlayer.Value);

            if (state.IsButtonDown(b) && controllingPlayer_LastValue.IsButtonUp(b))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Fade level of the radial menu. Draw moves it by 0.03 per frame toward 1 when the menu is
        /// active and toward 0 otherwise.
        /// </summary>
        float radialAlpha = 1;

        /// <summary>
        /// Deferred sorting draws in call order, so the level is at the bottom, then the radial
        /// menu, then the vignette, inventory and stats on top.
        /// </summary>
        public void Draw(GameTime gameTime)
        {
            if (doLoad)
            {
                SpriteBatch sb = screenManager.SpriteBatch;

                sb.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);

                level.Draw();

                Rectangle titleSafe = screenManager.GraphicsDevice.Viewport.TitleSafeArea;

                if (inRadial)
                {
                    radialAlpha += 0.03f;
                }
                else
                {
                    radialAlpha -= 0.03f;
                }

                RadialMoveMenu.Size = 0.2f;
                // The x position slides with the fade. At alpha 1 the menu sits at titleSafe.X +
                // 100; at 0 it sits at titleSafe.X - 100, to the left of the title-safe area.
                RadialMoveMenu.Draw(sb, new Vector2(titleSafe.X + 100 - (200 - 200 * radialAlpha), titleSafe.Center.Y), radialAlpha);

                // Clamping happens after the draw call, so the menu may be drawn with an alpha
                // just outside 0 to 1 before it is pulled back.
                if (radialAlpha > 1)
                {
                    radialAlpha = 1;
                }
                if (radialAlpha < 0)
                {
                    radialAlpha = 0;
                }

                // Attract mode draws only the level and the radial menu, without the vignette,
                // inventory or stats.
                if (!AttractMode)
                {
                    VignetteManager.Draw(gameTime);

                    player.DrawMenu(sb);
                    player.DrawStats(sb);
                }

                sb.End();
            }
        }
    }


    /// <summary>
    /// Immutable bundle of a work delegate, an optional completion callback and an id. The shorter
    /// constructors default the id to -1 and the callback to null. As a struct, a default value has
    /// a null task and an id of 0.
    /// </summary>
    public struct ThreadTask
    {
        ThreadTaskDelegate task;

        public ThreadTaskDelegate Task
        {
            get { return task; }
        }

        TaskFinishedDelegate taskFinished;
        public TaskFinishedDelegate TaskFinished
        {
            get { return taskFinished; }
        }

        int taskId;

        public int TaskId
        {
            get { return taskId; }
        }

        public ThreadTask(ThreadTaskDelegate task, TaskFinishedDelegate taskFinished, int taskId)
        {
            this.task = task;
            this.taskFinished = taskFinished;
            this.taskId = taskId;
        }

        public ThreadTask(ThreadTaskDelegate task, TaskFinishedDelegate taskFinished)
            : this(task, taskFinished, -1)
        { }

        public ThreadTask(ThreadTaskDelegate task)
            : this(task, null, -1)
        { }
    }
}
