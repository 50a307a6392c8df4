/*
 * Holds one hero's stats, pack, equipment and map position, and turns controller input into game
 * turns. Update runs once per frame: with the menu closed it moves, attacks or waits through Move,
 * then checks hunger, level and death; with the menu open, stick and buttons act on the selected
 * pack item. Fights build a Combat_Player from the equipment-adjusted stats, which are reduced to
 * small tiers by the StatIndex tables, and copy the health change back. AIUpdate is a separate
 * driver that plans a path on a worker thread and walks it one step per call. Initialize must run
 * before LoadContent, and both before any update; the static LoadPlayerSprites and Load must run
 * before sprites or the menu are drawn.
 */
#region Using Statements
using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;
using System.Threading;
#endregion
namespace rogue
{
    /// <summary>
    /// Most state is in public fields that other game code reads and sets directly. Two limits live
    /// in constants just below: a pack of at most 17 items, which PickupItem enforces for a non-AI
    /// player on everything but gold, and at most 2 worn rings, which AddRing enforces.
    /// </summary>
    public class Player
    {
        //--------------------------------------------------------------//
        //                            Consts                            //
        //--------------------------------------------------------------//
        const int MaxItemsCarried = 17, MaxRings = 2;
        //--------------------------------------------------------------//
        //                            Enums                             //
        //--------------------------------------------------------------//
        public struct Description
        {
            /// <summary>
            /// The four fields are copied as they stand, either from Default or from the character
            /// creation stats; none of them is checked against the loaded sprites or the enums.
            /// </summary>
            public Occupation occupation;
            public Gender gender;
            public Race race;
            /// <summary>
            /// Matched against PlayerSprite.Index. LoadPlayerSprites gives the avatar picture index
            /// -1, the "sprites\\player" texture index 0 and the numbered sprites 1 to 12. A value
            /// that matches none of them falls back to index 0 in GetPlayerSprite.
            /// </summary>
            public int IndexOfPlayerSprite;
            /// <summary>
            /// Each read builds a new value: a male human rogue. In trial mode the sprite is index
            /// 2; otherwise it is -1, the avatar picture entry.
            /// </summary>
            public static Description Default
            {
                get
                {
                    Description d;
                    d = new Description();
                    d.occupation = Occupation.rogue;
                    d.race = Race.Human;
                    d.gender = Gender.Male;
                    if (Guide.IsTrialMode)
                        d.IndexOfPlayerSprite = 2;
                    else
                        d.IndexOfPlayerSprite = -1;
                    return d;
                }
            }
            /// <summary>
            /// Maps the race to the adjective used in the menu header and in the high-score name:
            /// Elf gives "elven", Orc gives "orcish", and Human or any other value gives "human".
            /// </summary>
            public string GetRaceIsh()
            {
                string raceIsh = "";
                switch (race)
                {
                    case Race.Elf:
                        raceIsh = "elven";
                        break;
                    case Race.Orc:
                        raceIsh = "orcish";
                        break;
                    default:
                        raceIsh = "human";
                        break;

                }
                return raceIsh;
            }

            /// <summary>
            /// Builds a Description object from the character creation stats.
            /// </summary>
            /// <param name="oStats">The stats chosen before the game started</param>
            /// <returns>Player.Description object</returns>
            public static Description FromCharacterCreationStats(CharacterCreationScreen.Stats oStats)
            {
                // Used by Initialize whenever GameplayScreen.lastStats is set, so the hero created
                // on the character screen replaces the Default description.
                return new Description
                {
                    gender = oStats.gender,
                    occupation = oStats.occupation,
                    race = oStats.race,
                    IndexOfPlayerSprite = oStats.IndexOfSprite
                };
            }

        }
        //--------------------------------------------------------------//
        //                            Fields                            //
        //--------------------------------------------------------------//
        public int NumSureMoves = 0;
        /// <summary>
        /// A static copy of Position, written at the end of every Update. It is shared by all
        /// Player instances, so it holds whichever player updated last.
        /// </summary>
        public static Vector2 POSITION;
        /// <summary>
        /// Update copies the base CurHealth and MaxHealth into this object each frame. These are
        /// the raw fields, without the weapon and armor modifiers.
        /// </summary>
        public PlayerStats playerStats = new PlayerStats();
        /// <summary>
        /// The sight radius in tiles. IsVisible compares it with the straight-line distance.
        /// </summary>
        public int Visibility = 5;
        public Description description = Description.Default;
        /// <summary>
        /// Null until LoadPlayerSprites has run. The lookups below index it directly, so they need
        /// it filled first.
        /// </summary>
        public static List<PlayerSprite> PlayerSprites; 
        /// <summary>
        /// Pairs the full-color texture with the alternate texture that the lookups return whenever
        /// ColorPref.ColorMode is not Color. Index is the key that Description.IndexOfPlayerSprite
        /// is matched against.
        /// </summary>
        public class PlayerSprite
        {
            public Texture2D texture;
            public Texture2D MonochromeTexture;
            public int Index;
            public PlayerSprite(Texture2D Tex, Texture2D mTex, int idx)
            {
                texture = Tex;
                MonochromeTexture = mTex;
                Index = idx;
            }
        }
        /// <summary>
        /// Map coordinates in whole tiles, in the same units as Tile.position, Monster.position and
        /// Item.position. Moves add unit steps, and tiles and monsters are found by exact Vector2
        /// equality.
        /// </summary>
        public Vector2 Position;
        /// <summary>
        /// The Max and Cur pairs below are base values without equipment. The Get methods near the
        /// end add weapon and armor modifiers, and those sums are what combat and the HUD show.
        /// UpdateStats caps CurHealth at this base MaxHealth, not at GetMaxHealth.
        /// </summary>
        public int MaxHealth;
        public int CurHealth;
        public int MaxStrength;
        public int CurStrength;
        public int MaxDefense;
        public int CurDefense;
        public int Agility;
        public int Luck;
        /// <summary>
        /// LevelUp runs when Experience reaches ExperienceToNextLevel. The threshold doubles each
        /// time and Experience is never reset, so the thresholds run 10, 20, 40, 80 in total
        /// experience.
        /// </summary>
        public int Level;
        public int Experience;
        public int ExperienceToNextLevel;
        /// <summary>
        /// Created empty by Initialize and null before it. CurrentMenuSelection indexes this list,
        /// and SortMenuItems reorders it after most changes, so stored indices go stale after a
        /// sort.
        /// </summary>
        public List<Item> ItemsCarried;
        /// <summary>
        /// These three references are set only by Initialize. Almost every method after it goes
        /// through main or staticItems, so Initialize must come first.
        /// </summary>
        private ScreenManager screenManager;
        Main main;
        StaticItems staticItems;
        /// <summary>
        /// StatIndex.GetValue maps a raw defense total to a combat tier from 0 to 4, and the first
        /// row whose inclusive range holds the value wins. For example, 10 falls in 8 to 12 and
        /// gives 2. 13 stops at the 13 to 18 row and gives 3, while 19 to 1000 reach the last row
        /// and give 4. A value outside every row, such as a negative total, gives 0.
        /// </summary>
        private StatIndex[] DefenseIndex = new StatIndex[]
        {
            new StatIndex(0,3,0),
            new StatIndex(4,7,1),
            new StatIndex(8,12,2),
            new StatIndex(13,18,3),
            new StatIndex(13,1000,4),
        };
        /// <summary>
        /// Same table shape for strength. The starting strength of 5 lands in the 4 to 7 row, so a
        /// new hero fights at strength tier 1.
        /// </summary>
        private StatIndex[] StrengthIndex = new StatIndex[]
        {
            new StatIndex(0,3,0),
            new StatIndex(4,7,1),
            new StatIndex(8,12,2),
            new StatIndex(13,18,3),
            new StatIndex(13,1000,4),
        };
        /// <summary>
        /// Worn rings, at most two, added by AddRing. Matching everywhere is by Item.ID, not by
        /// reference.
        /// </summary>
        public List<Item> CurrentRings = new List<Item>();
        /// <summary>
        /// True while the inventory is open. Update then uses the stick's Y for the selection and
        /// takes no turn, and the A, X and Y buttons act on the selected item.
        /// </summary>
        public bool DisplayMenu;
        public int Gold;
        public bool Alive = true;
        /// <summary>
        /// Regeneration: when TotalTurns reaches TurnsToIncreaseHealth, the next threshold becomes
        /// TotalTurns plus this rate and CurHealth gains Random.Next(1, 3), so 1 or 2. With the
        /// defaults, health rises at turn 50, then at 65, 80 and so on.
        /// </summary>
        public int IncreaseHealthRate = 15;
        public int TurnsToIncreaseHealth = 50;
        private int MinHealthIncrease = 1;
        private int MaxHealthIncrease = 2;
        /// <summary>
        /// With the defaults the hero turns hungry at turn 800, weak at 1000 (800 + 200) and eats
        /// or starves at 1050 (800 + 250). Eating moves TurnsToHunger to the current turn plus 400,
        /// and the other two offsets follow it.
        /// </summary>
        public int TurnsToHunger = 800;
        public int TurnsToWeakness = 200;
        public int TurnsToDeath = 250;
        /// <summary>
        /// Null means nothing is equipped in that slot. The IsCurrent checks compare by ID, and the
        /// stat getters add the modifiers of these two items.
        /// </summary>
        public Item CurrentWeapon;
        public Item CurrentArmor;

        /// <summary>
        /// The path the AI is walking. The worker thread replaces the whole list inside a lock
        /// block, and AI_move on the game thread consumes nodes from it one step at a time.
        /// </summary>
        private List<Node> AI_currentPath = new List<Node>();
        private Vector2 AI_thread_unsafe_NewDestination = Vector2.Zero;
        /// <summary>
        /// AIUpdate's state: AI_gettingTarget is true while a worker thread plans a path, and
        /// AI_has_target is true while that path is being walked. AI_EscapeToStairs is set when no
        /// path was found and Position was moved onto the first staircase.
        /// </summary>
        private bool AI_has_target;
        private bool AI_gettingTarget;
        private bool AI_EscapeToStairs;
        /// <summary>
        /// Set by AIUpdate. Once it is true, PickupItem no longer enforces the pack limit.
        /// </summary>
        private bool IsAI;
        /// <summary>
        /// The stairs path is planned once per floor and reused while AI_HaveCalcedStairwayPath is
        /// true. AI_GoDownStaircase clears the flag so the next floor plans a new one.
        /// </summary>
        private List<Node> AI_StairwayPath;
        private bool AI_HaveCalcedStairwayPath;
        /// <summary>
        /// Turns left asleep. Each move or wait made while it is positive uses a turn without
        /// acting. When it reaches 1, Update announces waking and clears it.
        /// </summary>
        public int SleepTime;

        /// <summary>
        /// The name used in "killed by ..." when UpdateDeath finds health at zero. This file never
        /// assigns it, so it keeps the default text unless other code sets it.
        /// </summary>
        public string LastHurtyThing = "????";

        /// <summary>
        /// The static font for the menu, and the content manager kept by Load so UpdateFont can
        /// load another font when the preference changes.
        /// </summary>
        private static SpriteFont InventoryFont;

        private static ContentManager fontContent;
        /// <summary>
        /// Loaded by LoadContent. blank is a one-pixel texture stretched into every box and bar,
        /// and messageDisplay shows all the player's message lines, so nothing that posts a message
        /// may run before LoadContent.
        /// </summary>
        private SpriteFont hudFont;
        private Texture2D blank;
        private IMessageDisplay messageDisplay;

        /// <summary>
        /// Counts turns taken by moves, attacks, waits and sleep. Regeneration and hunger are
        /// measured against it.
        /// </summary>
        public int TotalTurns;
        /// <summary>
        /// While true, the A button identifies the selected item instead of using it. EquipItem
        /// clears it after one identification.
        /// </summary>
        public bool Identify;

        /// <summary>
        /// Status flags. Each warned flag is cleared while its status is off, so the message and
        /// rumble come back the next time the status turns on.
        /// </summary>
        public bool Hungry, Weak;
        public bool HaveWarnedOfHunger;
        public bool HaveWarnedOfWeak;
        /// <summary>
        /// In a tutorial, GoDownStaircase only sets Tutorial_WentDownStairs and leaves the floor
        /// unchanged.
        /// </summary>
        public bool IsTutorial;
        public bool Tutorial_WentDownStairs;
        public PlayerIndex ControllingPlayer;
        /// <summary>
        /// Cleared while a new floor is being built and set again afterwards, so a second descent
        /// cannot start during the rebuild.
        /// </summary>
        private bool canGoDownStairs = true;
        /// <summary>
        /// Index into ItemsCarried. UpdateMenu wraps it: -1 becomes the last item and one past the
        /// end becomes 0.
        /// </summary>
        public int CurrentMenuSelection;
        /// <summary>
        /// Menu fade level, clamped to 0 to 1 by UpdateMenu. The HUD health box fades out as the
        /// menu fades in.
        /// </summary>
        public float MenuAlpha;
        public bool MenuAlphaGoingUp;
        /// <summary>
        /// Items marked with Y, in marking order. UpdateItemDrops drops at most the first one per
        /// successful step, and only on a tile that holds no item.
        /// </summary>
        private List<Item> ItemsToDrop = new List<Item>();
        /// <summary>
        /// Reset to zero by DrawMenu and counted up by SpiceUp for each equipped weapon or armor it
        /// labels.
        /// </summary>
        private int NumArmorEquipped;
        private int NumWeaponEquipped;
        public bool DoDrawStats = true;
        /// <summary>
        /// Drawing cursor for DrawStat. DrawMenu sets it, and each DrawStat call moves it down 30
        /// pixels.
        /// </summary>
        private int stat_curYpos;
        private int stat_curXpos;

        //--------------------------------------------------------------//
        //                             Ctor                             //
        //--------------------------------------------------------------//
        public Player()
        {
            // A new hero starts at level 1 with 10 health, 5 strength, 1 defense and 2 agility,
            // and needs 10 experience for level 2. Items and position come later from Initialize.
            MaxHealth = 10;
            CurHealth = MaxHealth;
            MaxStrength = 5;
            CurStrength = MaxStrength;
            MaxDefense = 1;
            CurDefense = MaxDefense;
            Agility = 2;
            Luck = 0;
            Level = 1;
            Experience = 0;
            ExperienceToNextLevel = 10;
        }
        /// <summary>
        /// Builds the static sprite list: index -1 is the avatar picture, index 0 is
        /// "sprites\\player", and indices 1 to 12 are "sprites\\001" to "sprites\\012". Each entry
        /// also stores the texture returned by Invert(false) as its monochrome version. List
        /// position 1 therefore holds index 0, which the lookups use as their fallback.
        /// </summary>
        public static void LoadPlayerSprites(ContentManager content)
        {
            LoadedPlayerSprites = true;
            PlayerSprites = new List<PlayerSprite>();
            PlayerSprites.Add(new PlayerSprite(AvatarPictureTaker.AvatarPicture,AvatarPictureTaker.AvatarMonochromePicture, -1));
            for (int i = 0; i <= 12; i++)
            {
                if (i > 0)
                {
                    string s = i.ToString();
                    // Zero-pads to three digits: 7 becomes "007" and 12 becomes "012". This covers
                    // the 1 to 12 loop range.
                    string preFix = (s.Length == 1) ? "00" : "0";
                    s = preFix + s;
                    Texture2D f = content.Load<Texture2D>("sprites\\" + s);
                    Texture2D fInv = f.Invert(false);
                    PlayerSprites.Add(new PlayerSprite(f,fInv, i));
                }
                else
                {
                    Texture2D f = content.Load<Texture2D>("sprites\\player");
                    Texture2D fInv = f.Invert(false);
                    PlayerSprites.Add(new PlayerSprite(f,fInv, i));
                }
            }

        }
        /// <summary>
        /// A linear search for the entry whose Index equals the description's sprite index. It
        /// returns the color or monochrome texture by the current preference. With no match it
        /// returns list position 1, the "sprites\\player" entry, because position 0 holds the
        /// avatar picture.
        /// </summary>
        public Texture2D GetPlayerSprite {get{
            foreach (PlayerSprite f in PlayerSprites)
            {
                if (f.Index == description.IndexOfPlayerSprite)
                {
                    if (ColorPref.ColorMode == ColorMode.Color)
                    {
                        return f.texture;
                    }
                    else
                    {
                        return f.MonochromeTexture;
                    }
                }
            }
           if(ColorPref.ColorMode != ColorMode.Color)
               return PlayerSprites[1].MonochromeTexture;
           else
            return PlayerSprites[1].texture;
        }}
        /// <summary>
        /// The same lookup and fallback as GetPlayerSprite, but for any given index and without a
        /// Player instance.
        /// </summary>
        public static Texture2D GetGlobalPlayerSprite(int index)
        {
            foreach (PlayerSprite f in PlayerSprites)
            {
                if (f.Index == index)
                {
                    if (ColorPref.ColorMode == ColorMode.Color)
                    {
                        return f.texture;
                    }
                    else
                    {
                        return f.MonochromeTexture;
                    }
                }
            }
            if (ColorPref.ColorMode != ColorMode.Color)
                return PlayerSprites[1].MonochromeTexture;
            else
                return PlayerSprites[1].texture;

        }
        /// <summary>
        /// Each read builds a fresh snapshot, so changes to it reach the player only when it is
        /// assigned back, as FightMonster does. Strength and defense are the equipment-adjusted
        /// totals reduced to tiers. The starting hero has strength 5, giving tier 1, and defense 1
        /// plus the armor's modifier, which gives tier 0 for totals up to 3. Accuracy is always 80.
        /// </summary>
        public Combat_Player combat
        {
            get
            {
                Combat_Player c;
                c = new Combat_Player();
                c.Accuracy = 80;
                c.Strength = GetCurStrength();
                c.Strength = (StatIndex.GetValue(StrengthIndex, c.Strength));
                c.Defense = GetCurrentArmor();
                c.Defense = StatIndex.GetValue(DefenseIndex, c.Defense);
                c.ExpToNextLevel = this.ExperienceToNextLevel;
                c.Health = GetCurHealth();
                c.Level = Level;
                c.MaxHealth = GetMaxHealth();
                return c;
            }
            set
            {
                // Only Health is copied back. It came from GetCurHealth, so only the change is
                // added to CurHealth, which leaves out the health modifiers of the weapon and armor.
                this.CurHealth += value.Health - GetCurHealth();
            }
        }
        /// <summary>
        /// Set by LoadPlayerSprites when it starts, before the list is filled.
        /// </summary>
        public static bool LoadedPlayerSprites = false;
        /// <summary>
        /// Straight-line distance in tiles, inclusive. With the default radius of 5, an offset of
        /// (3,4) is exactly 5 and visible, while (4,4), about 5.66, is not.
        /// </summary>
        public bool IsVisible(Vector2 objectMapPosition)
        {
            if (Vector2.Distance(this.Position, objectMapPosition) > this.Visibility)
                return false;
            return true;
        }
        /// <summary>
        /// Counts the non-null entries in CurrentRings.
        /// </summary>
        public int CurrentNumRings
        {get
        {
            int i = 0;
            foreach (Item r in CurrentRings)
            {
                if (r != null)
                    i++;
            }
            return i;
        }}
        /// <summary>
        /// Refuses with a message when two rings are already worn or when a ring with the same ID
        /// is on the list. Otherwise it appends the ring and lets main.rings.EquipRing apply it.
        /// EquipItem closes the menu after calling this, whatever the outcome.
        /// </summary>
        public void AddRing(Item ring)
        {
            if (CurrentRings.Count < MaxRings)
            {
                bool notWornYet = true;
                foreach (Item r in CurrentRings)
                {
                    if(r.ID == ring.ID)
                        {
                        messageDisplay.ShowMessage("you are already wearing it");
                        notWornYet = false;
                        break;
                    }

                }
                if(notWornYet)
                { 
                CurrentRings.Add(ring);
                main.rings.EquipRing(ring);
                }
            }
            else
                messageDisplay.ShowMessage("there is no room");


        }
        /// <summary>
        /// Finds worn entries by ID and, for each one found, has main.rings.UnequipRing undo it
        /// before it is taken off the list.
        /// </summary>
        private void RemoveRing(Item ring)
        {
            for (int i = 0; i < CurrentRings.Count; i++)
            {
                if (CurrentRings[i].ID == ring.ID)
                {
                    main.rings.UnequipRing(CurrentRings[i]);
                    CurrentRings.RemoveAt(i);
                }
            }
        }
        /// <summary>
        /// Keeps the content manager for UpdateFont and loads the inventory font at once. This must
        /// run before DrawMenu, which measures and draws with that font.
        /// </summary>
        public static void Load(ContentManager content)
        {
            fontContent = content;
            Player.UpdateFont();
        }
        /// <summary>
        /// Picks the asset for the current MessageDisplayFont preference. A preference matching
        /// neither case leaves the previous font in place.
        /// </summary>
        public static void UpdateFont()
        {//sets the respective INVENTORY font based on the preference setting
            switch (ColorPref.MessageDisplayFont)
            {
                case MessageDisplayFont.Retro:
                    Player.InventoryFont = fontContent.Load<SpriteFont>("Fonts\\PlayerInventoryFont");
                    break;
                case MessageDisplayFont.Readable:
                    Player.InventoryFont = fontContent.Load<SpriteFont>("Fonts\\PlayerInventoryFont_Clear");
                    break;
            }
        }
        /// <summary>
        /// The same pair of calls that follows every change of Position: mark the player's tile as
        /// covered, then reveal the tiles around it.
        /// </summary>
        public void UpdatePlayerTileVisibility()
        {
            this.main.level.SetTileCovered(this.Position, CoveredBy.Player);
            this.main.level.SetTilesVisible(this.Position);
        }
        /// <summary>
        /// Stores the shared references, builds a fresh pack with the starting items and, if
        /// SetPosition is true, places the hero on a random free floor tile. Passing false keeps
        /// the current Position. staticItems is set before SetStartingItems because that method
        /// draws from it.
        /// </summary>
        public void Initialize(ScreenManager sc, Main m, StaticItems si, bool SetPosition)
        {
            this.main = m;
            staticItems = si;
            screenManager = sc;
            ItemsCarried = new List<Item>();
            SetStartingItems();
            if (SetPosition)
            {
                this.Position = RandomPlayerPosition();
                this.main.level.SetTileCovered(this.Position, CoveredBy.Player);
                this.main.level.SetTilesVisible(this.Position);
            }

            // Character creation stats, when present, replace whatever description the player had,
            // including Default.
            if (GameplayScreen.lastStats != null)
                description = Description.FromCharacterCreationStats(GameplayScreen.lastStats);



        }
        /// <summary>
        /// Needs the screenManager that Initialize stored. The message display comes from the
        /// game's service container, and every ShowMessage call elsewhere depends on it.
        /// </summary>
        public void LoadContent(ContentManager content)
        {
            hudFont = content.Load<SpriteFont>("Fonts\\HUDfont");
            blank = content.Load<Texture2D>("pixel");
            messageDisplay = (IMessageDisplay)screenManager.Game.Services.GetService(
                typeof(IMessageDisplay));
        }
        /// <summary>
        /// Picks a random cell in [0, LevelXsize) by [0, LevelYsize) and looks for the tile at that
        /// position. A floor tile with no monster on it is returned. A wall or an occupied cell
        /// starts a fresh pick through a recursive call, so each rejected pick adds one level of
        /// recursion. If no tile has that position, the result is Vector2.Zero.
        /// </summary>
        public Vector2 RandomPlayerPosition()
        {
            Vector2 startPosition = new Vector2(main.random.Next(0, Map.LevelXsize), main.random.Next(0, Map.LevelYsize));
            foreach (Tile t in main.level.tiles)
            {
                if (t.position == startPosition)
                    if (t.tileType == TileType.Floor)
                    {

                        foreach (Monster m in this.main.staticMonsters.levelMonsters)
                        {
                            if (m.position == startPosition)
                                return RandomPlayerPosition();
                        }
                        return startPosition;
                    }

                    else
                        return RandomPlayerPosition();
            }
            return Vector2.Zero;

        }
        /// <summary>
        /// Gives a mace as the weapon and leather armor as the armor, both taken from the item
        /// templates, plus a food ration built here. The ration's description is left unlocked so
        /// the menu shows it.
        /// </summary>
        private void SetStartingItems()
        {//basic items
            Item startMace = staticItems.GetItem("mace");
            ItemsCarried.Add(startMace);
            this.CurrentWeapon = startMace;

            Item startArmor = staticItems.GetItem("leather armor");
            ItemsCarried.Add(startArmor);
            CurrentArmor = startArmor;

            Item food = new Item();
            food.Name = "food";
            food.Description = "a ration of food";
            food.DescriptionLocked = false;
            food.CodeTag = "FOOD";
            food.itemType = ItemType.Food;
            ItemsCarried.Add(food);



        }
        //--------------------------------------------------------------//
        //                             A.I.                             //
        //--------------------------------------------------------------//
        [System.Xml.Serialization.XmlIgnore]
        public Thread AI_GetDestinationThread { get; set; }
        /// <summary>
        /// One step of a three-state machine per call. With no target and no search running, it
        /// starts a worker thread. With a search running, it waits until the worker clears the
        /// thread property, then marks the target as found. With a target, it makes one move. A
        /// newly planned path is therefore first walked on the call after the worker finishes.
        /// </summary>
        public void AIUpdate()
        {
            IsAI = true;

            if (!AI_has_target)
            {//get new target
                if (!AI_gettingTarget)
                {
                    AI_gettingTarget = true;
                    // AIDesisionThread takes an object, so this is the parameterized thread start
                    // and Start() passes it null.
                    AI_GetDestinationThread = new Thread(AIDesisionThread);
                    AI_GetDestinationThread.Start();
                }

                else if (AI_GetDestinationThread == null)
                {
                    AI_gettingTarget = false;
                    AI_has_target = true;
                }
            }
            else
            {//move to target
                AI_move();
            }
        }
        /// <summary>
        /// Runs on the worker thread. The planning call replaces AI_currentPath itself, and nulling
        /// the thread property is the signal that AIUpdate polls for completion.
        /// </summary>
        private void AIDesisionThread(object data)
        {
            Vector2 dest = AI_GetDestination_Threaded();
            AI_thread_unsafe_NewDestination = dest;
            AI_GetDestinationThread = null;
        }
        /// <summary>
        /// If the last plan found nothing, Position was already placed on the stairs, so the
        /// descent runs first. Otherwise it steps toward the nearest remaining node and discards
        /// every node equal to the new position. An empty path clears the target so the next
        /// AIUpdate plans again.
        /// </summary>
        private void AI_move()
        {
            if (AI_EscapeToStairs)
            {//had no items or monsters nearby.
                AI_GoDownStaircase();
                AI_EscapeToStairs = false;
            }
            if (AI_currentPath.Count > 0)
            {
                Vector2 Dir = AI_NextNode();
                // GetDirection returns start minus end as signs, so it points back toward the
                // player, and negating it gives the step toward the node. From (5,5) toward (6,5),
                // GetDirection gives (-1,0) and the move is (1,0).
                AI_Move(-Dir);
                for (int i = 0; i < AI_currentPath.Count; i++)
                {
                    if (AI_currentPath[i].Position == this.Position)
                    {
                        AI_currentPath.RemoveAt(i);
                        i--;
                    }
                }
            }
            else
            {
                AI_has_target = false;
            }
        }
        /// <summary>
        /// A shorter descent than GoDownStaircase: no tutorial or trial check, no new monsters and
        /// no awards. It also clears the AI target and the cached stairs path so planning starts
        /// fresh on the new floor.
        /// </summary>
        public void AI_GoDownStaircase()
        {
            if (canGoDownStairs)
            {
                foreach (Staircase s in main.level.staircases)
                {
                    if (s.position == this.Position)
                    {
                        SoundComponent.PlaySound(GameSound.GoDownStairs);
                        canGoDownStairs = false;
                        main.level.CURRENT_LEVEL++;
                        main.level.NewLevel();
                        Position = RandomPlayerPosition();
                        main.level.SetTileCovered(this.Position, CoveredBy.Player);
                        main.level.SetTilesVisible(this.Position);
                        canGoDownStairs = true;
                        AI_has_target = false;
                        AI_HaveCalcedStairwayPath = false;
                        break;
                    }
                }
            }
        }
        /// <summary>
        /// An AI version of Move. It does not check NextTileIsPassable and drops no queued items.
        /// After a turn it updates the monsters and removes those flagged RemoveMe, clearing their
        /// tiles. It also descends by itself whenever Position equals the first staircase.
        /// </summary>
        private void AI_Move(Vector2 MoveDir)
        {
            foreach (Monster m in this.main.staticMonsters.levelMonsters)
            {
                m.HasMovedThisTurn = false;
            }
           
            int turnsCounter = this.TotalTurns;
           
                if (SleepTime <= 0)
                {
                    if (!MonsterAhead(this.Position, MoveDir))
                    {
                        this.TotalTurns++;
                        main.level.SetTileCovered(this.Position, CoveredBy.Nothing);
                        this.Position += MoveDir;
                        PickupItems();
                        main.level.SetTileCovered(this.Position, CoveredBy.Player);
                        main.level.SetTilesVisible(this.Position);
                    }
                    else
                    {
                        this.TotalTurns++;
                        FightMonster(this.Position, MoveDir);
                    }
                    if (this.TotalTurns > turnsCounter)
                    {
                        this.main.staticMonsters.UpdateMonsters();
                        // Stepping i back after RemoveAt keeps the element that shifted into slot
                        // i from being skipped.
                        for (int i = 0; i < this.main.staticMonsters.levelMonsters.Count; i++)
                        {
                            if (this.main.staticMonsters.levelMonsters[i].RemoveMe)
                            {
                                this.main.level.SetTileCovered(this.main.staticMonsters.levelMonsters[i].position, CoveredBy.Nothing);
                                this.main.staticMonsters.levelMonsters.RemoveAt(i);
                                i--;
                            }
                        }
                    }
                }
                else
                {
                    this.TotalTurns++;
                    SleepTime--;
                    messageDisplay.ShowMessage("you are still asleep");
                }

                // The same regeneration rule as in Move and UpdateHunger: one gain of 1 or 2 each
                // time TotalTurns reaches the moving threshold.
                if (this.TotalTurns >= this.TurnsToIncreaseHealth)
                {
                    this.TurnsToIncreaseHealth = this.TotalTurns + this.IncreaseHealthRate;
                    this.CurHealth += main.random.Next(MinHealthIncrease, MaxHealthIncrease + 1);
                }


                if (main.level.staircases.Count > 0)
                    if (this.Position == main.level.staircases[0].position)
                        AI_GoDownStaircase();

        }
        /// <summary>
        /// Picks the path node closest to the player, up to a distance of 100, removes it from the
        /// path and returns GetDirection toward it. Because the test is &lt;=, ties go to the later
        /// node. An empty path gives Vector2.Zero.
        /// </summary>
        private Vector2 AI_NextNode()
        {
            float closestDist = 100.0f;
            Vector2 dir = Vector2.Zero;
            int index = -1;
            for (int i = 0; i < AI_currentPath.Count; i++)
            {
                float aD = Vector2.Distance(AI_currentPath[i].Position, Position);
                if (aD <= closestDist)
                {
                    closestDist = aD;
                    dir = GetDirection(Position, AI_currentPath[i].Position);
                    index = i;
                }
            }
            if (index != -1)
            {
                AI_currentPath.RemoveAt(index);
            }

            return dir;
        }
        /// <summary>
        /// Each axis gets the sign of start minus end: -1 when start is smaller, 1 when larger, 0
        /// when equal. For start (2,7) and end (4,9) the result is (-1,-1), a diagonal.
        /// </summary>
        private Vector2 GetDirection(Vector2 start, Vector2 end)
        {
            Vector2 Dir = Vector2.Zero;
            if (start.X < end.X)
                Dir.X = -1.0f;
            if (start.X > end.X)
                Dir.X = 1.0f;
            if (start.Y < end.Y)
                Dir.Y = -1.0f;
            if (start.Y > end.Y)
                Dir.Y = 1.0f;

            return Dir;
        }

        /// <summary>
        /// Priority: the nearest monster within 11 tiles, then the nearest item within 11 tiles
        /// that is not underfoot, then the first staircase. The staircase path is computed once a
        /// floor and reused.
        /// </summary>
        private Vector2 AI_GetDestination_Threaded()
        {
            // Only the fallback at the end changes Position. The value returned is the position at
            // entry, which AIDesisionThread stores.
            Vector2 originalPosition = Position;

            List<Node> newPath = new List<Node>();
            float closestDist = 11.0f;
            Monster closestMonster = null;
            foreach (Monster m in main.staticMonsters.levelMonsters)
            {
                float dst = Vector2.Distance(m.position, Position);
                // Monsters are ranked by straight-line distance, strictly under 11 tiles, and the
                // closest one is kept.
                if (dst != -1)
                {
                    if (dst < closestDist)
                    {
                        closestDist = dst;
                        closestMonster = m;
                    }
                }
            }
            // CalcPath returns a one-node path when the monster is already adjacent, so the next
            // move is an attack.
            if (closestMonster != null)
                newPath = CalcPath(Position, closestMonster.position);

            if (newPath.Count <= 0)
            {
                //no monster within sight, go find an item
                float closestDst = 11.0f;
                Item closestItem = null;
                foreach (Item i in main.staticItems.levelItems)
                {
                    // An item on the player's own tile is skipped, so the AI does not target what
                    // it stands on.
                    if (i.position != Position)
                    {
                        float dst = Vector2.Distance(Position, i.position);
                        if (dst != -1.0f)
                        {
                            if (dst < closestDst)
                            {
                                closestDst = dst;
                                closestItem = i;
                            }
                        }
                    }
                }
                if (closestItem != null)
                    newPath = CalcPath(Position, closestItem.position);
            }
            if (newPath.Count <= 0)
            {
                //no items are within reach either.  Go down stairway
                if (main.level.staircases.Count > 0)
                {
                    // The stairs path is computed once per floor and then reused. Nodes that
                    // AI_move takes from that same list stay gone when it is reused.
                    if (AI_HaveCalcedStairwayPath == false)
                    {
                        newPath = CalcPath(Position, main.level.staircases[0].position);
                        AI_StairwayPath = newPath;
                        AI_HaveCalcedStairwayPath = true;
                    }
                    else
                        newPath = AI_StairwayPath;
                }

            }
            // This step indexes staircases[0], so it needs a floor with at least one staircase.
            // The hero is placed directly on it and AI_move descends on its next call.
            if (newPath.Count <= 0)
            {//if im still not finding anything

                Position = main.level.staircases[0].position;
                AI_EscapeToStairs = true;
            }

            // The new list replaces the old one as a whole; AI_move then reads it on the game
            // thread.
            lock (AI_currentPath)
            {
                AI_currentPath = newPath;
            }
            return originalPosition;


        }
        private Vector2 AI_GetDestination()
        {
            Vector2 originalPosition = this.Position;
            if (ItemsCarried.Count < MaxItemsCarried)
            {
                //find a monster
                float closestDist = 11.0f;
                Monster closestMonster = null;
                foreach (Monster m in main.staticMonsters.levelMonsters)
                {
                    float dst = AI_AStarDist(Position, m.position);
                    if (dst != -1)
                    {
                        if (dst < closestDist)
                        {
                            closestDist = dst;
                            closestMonster = m;
                        }
                    }
                }
                if (closestMonster != null)
                    AI_currentPath = CalcPath(Position, closestMonster.position);

                if (AI_currentPath.Count == 0)
                {
                    //no monster within sight, go find an item
                    float closestDst = 11.0f;
                    Item closestItem = null;
                    foreach (Item i in main.staticItems.levelItems)
                    {
                        if (i.position != Position)
                        {
                            float dst = AI_AStarDist(Position, i.position);
                            if (dst != -1.0f)
                            {
                                if (dst < closestDst)
                                {
                                    closestDst = dst;
                                    closestItem = i;
                                }
                            }
                        }
                    }
                    if (closestItem != null)
                        AI_currentPath = CalcPath(Position, closestItem.position);

                }
                if (AI_currentPath.Count == 0)
                {
                    //no items are within reach either.  Go down stairway
                    if (main.level.staircases.Count > 0)
                        AI_currentPath = CalcPath(Position, main.level.staircases[0].position);

                    if (AI_currentPath.Count == 0)
                    {//if im still not finding anything

                        Position = main.level.staircases[0].position;
                        AI_GoDownStaircase();
                    }

                }

            }
            else
            {//items carried greater than possible.  Drop weakest and be vulnurable
                AI_drop_weakest_item();
            }
            
            

            return originalPosition;

        }
        private float AI_AStarDist(Vector2 start, Vector2 end)
        {
            PathFinder astar = new PathFinder(GetNodes());
            List<Node> path = astar.SearchPath((int)start.X, (int)start.Y, (int)end.X, (int)end.Y);
            if (path.Count > 0)
                return path.Count;
            return -1;
        }
        /// <summary>
        /// Builds a fresh walkability grid on every call: doors, passages, passage junctions and
        /// floors can be walked, and every other tile type is blocked. That costs one tile lookup
        /// per map cell each time a path is planned.
        /// </summary>
        private Node[,] GetNodes()
        {
            Node[,] nodes = new Node[Map.LevelXsize, Map.LevelYsize];
            for (int x = 0; x < Map.LevelXsize; x++)
            {
                for (int y = 0; y < Map.LevelYsize; y++)
                {
                    TileType tT = main.level.GetTileFromPosition(new Vector2(x, y)).tileType;
                    bool isWalkable = false;
                    switch (tT)
                    {
                        case TileType.Door:
                        case TileType.PassageJunction:
                        case TileType.Passage:
                        case TileType.Floor:
                            isWalkable = true;
                            break;
                    }
                    nodes[x, y] = new Node(isWalkable, false);
                }
            }

            return nodes;
        }
        /// <summary>
        /// When the target is within one tile on both axes (adjacent, diagonal or the same tile),
        /// it returns a single node whose Parent holds the target and whose Position is left at its
        /// default. Otherwise it runs PathFinder.SearchPath on a new grid; what an unreachable
        /// target returns depends on PathFinder.
        /// </summary>
        private List<Node> CalcPath(Vector2 start, Vector2 end)//A*
        {
            // For start (3,3) and end (4,2) both differences are 1, so no search is made.
            if (Math.Abs(MathHelper.Distance(start.X, end.X)) <= 1 && Math.Abs(MathHelper.Distance(start.Y, end.Y)) <= 1)
            {
                //basically, next to a target, so think about attacking the target
                Node n = new Node();
                n.Parent = new Point((int)end.X, (int)end.Y);
                List<Node> p = new List<Node>();
                p.Add(n);


                return p;
            }
            PathFinder astar = new PathFinder(GetNodes());
            List<Node> path = astar.SearchPath((int)start.X, (int)start.Y, (int)end.X, (int)end.Y);


            return path;
        }

        private void AI_drop_weakest_item()
        {

        }
        //--------------------------------------------------------------//
        //                           Controls                           //
        //--------------------------------------------------------------//
        private int TimeSinceLastDash;
        /// <summary>
        /// Stays true from the frame a dash starts until X or the stick is released. UpdateDash
        /// returns at once while it is true, so holding the button gives one dash, not one per
        /// frame.
        /// </summary>
        private bool dashing;
        public bool DidDash { get { return dashing; } }
        /// <summary>
        /// Runs in the stick's direction, one Move per step, until a monster is ahead, the next
        /// tile cannot be entered, hunger or weakness sets in, an item lies in the next tile (it
        /// steps onto it and stops), or a side passage or door not seen at the start borders the
        /// tile it just entered.
        /// </summary>
        public void UpdateDash(Vector2 thumbstickDir, bool buttonXDown)
        {
            
            if (buttonXDown && thumbstickDir != Vector2.Zero)
            {
                if (dashing)
                    return;
                dashing = true;
            }
            else
            {
                dashing = false;
            }
            if (dashing)
            {
                // Offsets from the start position of the door, passage and junction tiles within
                // distance 1, the four neighbours or the tile itself. The zero offset is always
                // included. A tile next to a later step counts as a new branch only if its offset
                // from that step matches none of these.
                List<Vector2> startOffsets = new List<Vector2>();
                startOffsets.Add(Vector2.Zero);
                foreach (Tile t in main.level.tiles)
                {
                    if ((t.tileType == TileType.Door || t.tileType == TileType.Passage || t.tileType == TileType.PassageJunction) )
                    {
                        if (Vector2.Distance(t.position, this.Position) <= 1.0f)
                        {
                            startOffsets.Add(t.position - this.Position);
                        }
                    }
                }
                // The status at the start of the dash. A step that turns either one on ends the
                // dash, so the new warning is not run past.
                bool hunger = this.Hungry;
                bool weak = this.Weak;
                // In a corridor heading east with passage tiles at (-1,0) and (1,0) from the
                // start, every later step sees the same offsets. A passage appearing at (0,1) is
                // new, so the dash stops after entering that tile.
                while (!MonsterAhead(this.Position, thumbstickDir) && main.level.NextTileIsPassable(this.Position, thumbstickDir))
                {
                    UpdateHunger();
                    if (!hunger && this.Hungry)
                        return;
                    if (!weak && this.Weak)
                        return;
                    bool HasItemInFront = false;
                    foreach (Item i in main.staticItems.levelItems)
                    {
                        if (i.position == this.Position + thumbstickDir)
                        {
                            HasItemInFront = true;
                            break;
                        }
                    }
                    // Stepping onto the item picks it up through Move and ends the dash on it.
                    if (HasItemInFront)
                    {
                        this.Move(thumbstickDir);
                        return;
                    }
                    bool HasSideBranch = false;
                    foreach (Tile t in main.level.tiles)
                    {
                        if (Vector2.Distance(t.position, this.Position + thumbstickDir) <= 1.0f)
                        {
                            if (t.tileType == TileType.Passage || t.tileType == TileType.Door)
                            {
                                bool isNewBranch = true;
                                foreach (Vector2 s in startOffsets)
                                {

                                    if (s == t.position - (this.Position + thumbstickDir))
                                        isNewBranch = false;
                                }
                                if (isNewBranch)
                                    HasSideBranch = true;
                            }
                        }
                    }
                    // The step is taken before the branch test ends the dash, so the dash stops on
                    // the tile beside the branch.
                    this.Move(thumbstickDir);
                    if (HasSideBranch)
                        return;
                }

            }
        }
        public bool IsAsleep
        { get { if (SleepTime <= 0) return false; return true; } }
        /// <summary>
        /// One player turn in a direction. A step into a wall uses no turn, so the monsters do not
        /// act. While asleep the turn passes and SleepTime drops, but the monsters are not updated
        /// in that branch. NumSureMoves counts moves made while main.InRadial is true.
        /// </summary>
        private void Move(Vector2 MoveDir)
        {
            if (main.InRadial)
                NumSureMoves++;

            foreach (Monster m in this.main.staticMonsters.levelMonsters)
            {
                m.HasMovedThisTurn = false;
            }
          
                int turnsCounter = this.TotalTurns;
                if (SleepTime <= 0)
                {
                    if (!MonsterAhead(Position, MoveDir))
                    {
                        if (main.level.NextTileIsPassable(this.Position, MoveDir))
                        {
                            // Runs before Position changes, so a queued item is left on the tile
                            // being vacated.
                            UpdateItemDrops();
                            this.TotalTurns++;
                            main.level.SetTileCovered(this.Position, CoveredBy.Nothing);
                            this.Position += MoveDir;
                            PickupItems();
                            main.level.SetTileCovered(this.Position, CoveredBy.Player);
                            main.level.SetTilesVisible(this.Position);
                        }
                    }
                    else
                    {
                        // An attack takes a turn even if the fight does nothing.
                        this.TotalTurns++;
                        FightMonster(this.Position, MoveDir);
                    }
                    // Monsters act and item tiles refresh only when the turn counter advanced in
                    // this call.
                    if (this.TotalTurns > turnsCounter)
                    {
                        this.main.staticMonsters.UpdateMonsters();
                        main.level.UpdateItemTiles();
                    }
                }
                else
                {
                    this.TotalTurns++;
                    SleepTime--;
                    messageDisplay.ShowMessage("you are still asleep");
                }
                // UpdateHunger repeats this check, but once either one fires the threshold moves
                // ahead, so only one gain happens per turn.
                if (this.TotalTurns >= this.TurnsToIncreaseHealth)
                {
                    this.TurnsToIncreaseHealth = this.TotalTurns + this.IncreaseHealthRate;
                    this.CurHealth += main.random.Next(MinHealthIncrease, MaxHealthIncrease + 1);
                }

        }

        public void UpdateStairs(bool buttonLeftStickHit)
        {
            if (buttonLeftStickHit)
                GoDownStaircase();
        }
        /// <summary>
        /// The per-frame entry point. Its order is: copy health into playerStats, reset the monster
        /// move flags, then act or navigate the menu, update the menu and buttons unless
        /// NoMenuUpdate is true, check for death, and publish POSITION. The turn-taking branch also
        /// applies hunger, caps health and checks for a level-up.
        /// </summary>
        public void Update(Vector2 MoveDir, bool buttonAhit, bool buttonXhit, bool buttonYhit, bool NoMenuUpdate)
        {
            playerStats.curhealth = this.CurHealth;
            playerStats.maxhealth = this.MaxHealth;
            foreach (Monster m in this.main.staticMonsters.levelMonsters)
            {
                m.HasMovedThisTurn = false;
            }
          
                bool isMovingSomewhere = false;
            

                if (!DisplayMenu)
                {
                    // The wake-up comes one frame early in turn terms. With SleepTime 3, two turns
                    // bring it to 1, and the next frame announces waking and sets it to 0, so only
                    // two turns are lost.
                    if (SleepTime == 1)
                    {
                        messageDisplay.ShowMessage("you woke up");
                        SleepTime = 0;
                    }
                    if (MoveDir != Vector2.Zero)
                    {
                        isMovingSomewhere = true;
                        Move(MoveDir);
                    }
                    else if (buttonAhit)
                    {
                        //wait
                        isMovingSomewhere = true;
                        // Waiting lets the monsters act and counts a turn whether or not the hero
                        // is asleep.
                        main.staticMonsters.UpdateMonsters();
                        if (SleepTime > 0)
                        {
                            SleepTime--;
                            messageDisplay.ShowMessage("you are still asleep");
                        }
                        else
                            messageDisplay.ShowMessage("you are waiting");
                        this.TotalTurns++;
                    }
                    UpdateHunger();
                    UpdateStats();
                    // SaveGameComponent.SaveCookie(false) is called after any frame in which a
                    // move or wait was made.
                    if (isMovingSomewhere)
                        SaveGameComponent.SaveCookie(false);
                }
                else
                {
                    // MoveDir.Y is truncated to an int, so only whole values such as 1 or -1 move
                    // the selection. UpdateMenu then wraps it.
                    this.CurrentMenuSelection += (int)MoveDir.Y;
                    if (MoveDir.Y != 0) SoundComponent.PlaySound(GameSound.MenuSelection);
                    
                }

                // With NoMenuUpdate the fade, the selection wrap and the menu buttons are all
                // skipped for this frame.
                if (!NoMenuUpdate)
                {
                    UpdateMenu();
                    UpdateInput(buttonAhit, buttonXhit, buttonYhit);
                }
                // Death is checked every frame, including frames spent in the menu, so health lost
                // by other means still ends the game.
                UpdateDeath();
                POSITION = this.Position;
            
        }
        /// <summary>
        /// Health regeneration, then the hunger ladder. With the defaults: at turn 800 it shows
        /// "hungry" once, at 1000 "weak" once, and from 1050 it eats the first food in the pack or
        /// the hero starves. Eating resets the ladder to start 400 turns later.
        /// </summary>
        void UpdateHunger()
        {
            if (this.TotalTurns >= this.TurnsToIncreaseHealth)
            {
                this.TurnsToIncreaseHealth = this.TotalTurns + this.IncreaseHealthRate;
                this.CurHealth += main.random.Next(MinHealthIncrease, MaxHealthIncrease + 1);
            }
                
            if (!this.Weak) HaveWarnedOfWeak = false;
            if (!this.Hungry) HaveWarnedOfHunger = false;
            // Hungry and Weak are set here while the thresholds hold and cleared only by eating.
            // UpdateDash calls this method on each step to stop on a new warning.
            if (this.TotalTurns >= this.TurnsToHunger)
            {
                if (!HaveWarnedOfHunger)
                {

                    AwardManager.NumTimesHungry++;
                    HaveWarnedOfHunger = true;
                    messageDisplay.ShowMessage("hungry");
                    // The warning rumble plays only when the rumble preference is Full or
                    // Heartbeat.
                    if (ColorPref.RumbleMode == RumbleMode.Full || ColorPref.RumbleMode == RumbleMode.Heartbeat)
                        RumbleComponent.SetVibration(Control.ControllingPlayer, 1, TimeSpan.FromSeconds(.75));
                }
                this.Hungry = true;
                if (this.TotalTurns >= this.TurnsToHunger + TurnsToWeakness)
                {
                    if (!HaveWarnedOfWeak)
                    {
                        AwardManager.NumTimesWeak++;
                        HaveWarnedOfWeak = true;
                        messageDisplay.ShowMessage("weak");
                        if (ColorPref.RumbleMode == RumbleMode.Full || ColorPref.RumbleMode == RumbleMode.Heartbeat)
                            RumbleComponent.SetVibration(Control.ControllingPlayer, 1, TimeSpan.FromSeconds(1.5));
                    }
                    this.Weak = true;
                    if (this.TotalTurns >= this.TurnsToHunger + TurnsToDeath)
                    {
                        bool AteSomething = false;
                        for (int i = 0; i < this.ItemsCarried.Count; i++)
                        {

                            if (ItemsCarried[i].itemType == ItemType.Food)
                            {//eat it as if it had been chosen from the menu
                                // The food is eaten through the menu path by pointing the
                                // selection at it. EquipItem checks Identify first, so the
                                // selection must be the food's index when it is called.
                                this.CurrentMenuSelection = i;
                                this.EquipItem();
                                AteSomething = true;
                                break;
                            }
                        }
                        // A hero with no food left dies here. The death record is filled before
                        // Death runs because Death submits the score and builds the death screen
                        // from it.
                        if (!AteSomething)
                        {
                            PlayerDeathAttributes.killedByWhat = "starvation";
                            PlayerDeathAttributes.Floor = main.level.CURRENT_LEVEL;
                            PlayerDeathAttributes.Level = this.Level;
                            PlayerDeathAttributes.description = description;
                            PlayerDeathAttributes.Gold = Gold;

                            Death("you died of starvation");
                        }
                    }
                        

                }
            }

        }
        public void UpdateInput(bool buttonAhit, bool buttonXhit, bool buttonYhit)
        {
            // An empty pack has nothing for A, X or Y to act on.
            if (this.DisplayMenu && ItemsCarried.Count > 0)
            {
                if (buttonAhit)
                    this.EquipItem();
                if (buttonXhit)
                    this.UnequipItem();
                if (buttonYhit)
                    this.DropItem();
            }

        }
        public void UpdateStats()
        {
            // The cap uses the base MaxHealth. A health modifier on a weapon or armor still shows
            // in GetCurHealth above that cap.
            if (this.CurHealth > this.MaxHealth)
                this.CurHealth = this.MaxHealth;

            // At most one level-up per call. Experience that covers two thresholds takes two
            // calls.
            if (this.Experience >= this.ExperienceToNextLevel)
                this.LevelUp();
        }
        /// <summary>
        /// The Alive check makes this fire only once. It records the floor, level, description,
        /// gold and cause, then lets Death show the default "you died".
        /// </summary>
        private void UpdateDeath()
        {
            if (CurHealth <= 0 && Alive)
            {
                PlayerDeathAttributes.Floor = main.level.CURRENT_LEVEL;
                PlayerDeathAttributes.killedByWhat = "killed by " + LastHurtyThing;

                PlayerDeathAttributes.Level = this.Level;
                PlayerDeathAttributes.description = description;
                PlayerDeathAttributes.Gold = Gold;
                Death("");
            }
        }
        /// <summary>
        /// Runs once, guarded by Alive. It shows the message, removes the saved game and submits
        /// the gold as the score under the name "player#gender race occupation". The floor is sent
        /// as "1" followed by the floor number, so floor 3 gives "13". Then it snapshots the
        /// screen, closes gameplay and opens the death screen.
        /// </summary>
        private void Death(string override_msg)
        {
            if (Alive)
            {
                Alive = false;
                string s = "";
                // An empty override_msg selects the default "you died".
                if (override_msg == string.Empty)
                    s = "you died";
                else
                    s = override_msg;
                messageDisplay.ShowMessage(s);
                SaveGameComponent.DELETEGAME();
                //Submit score
                HighscoreComponent global = HighscoreComponent.Global;
                // SetNewScore requires the out argument, and its value is not used afterwards.
                DateTime dt;
                global.SetNewScore((PlayerIndex)this.main.ControllingPlayer,(PlayerIndex)this.main.ControllingPlayer,
                    PlayerIndexExtensions.NameFromPlayer((PlayerIndex)this.main.ControllingPlayer) + "#" + description.gender + " " + description.GetRaceIsh() + " " + description.occupation,
                    Gold, "1" + main.level.CURRENT_LEVEL.ToString(), false, out dt);
                // The gameplay screen is drawn once into an off-screen target, which gives the
                // death screen a snapshot of the final frame. It is drawn before it exits: an
                // exiting gameplay screen draws nothing.
                RenderTarget2D tex = new RenderTarget2D(screenManager.GraphicsDevice, screenManager.GraphicsDevice.Viewport.Width, screenManager.GraphicsDevice.Viewport.Height, false, SurfaceFormat.Color, DepthFormat.None);
                
                screenManager.GraphicsDevice.SetRenderTarget(tex);
                foreach(GameScreen s1 in screenManager.GetScreens())
                {
                    if(s1 is GameplayScreen)
                    {
                        GameplayScreen gp = s1 as GameplayScreen;
                        gp.Draw(new GameTime());
                    }
                }
                // The render target has to be unset before it can be read as a texture.
                screenManager.GraphicsDevice.SetRenderTarget(null);
                //load death screen
                main.ExitScreen();
                // The death screen receives the render target holding the final gameplay frame.
                screenManager.AddScreen(new DeathScreen(tex), (PlayerIndex)this.main.ControllingPlayer);
            }

        }
        /// <summary>
        /// Random.Next excludes its upper bound, so health rises by 1 to 3, strength by exactly 1,
        /// defense by 1 or 2 and agility by exactly 1. Both the Max and Cur fields gain the same
        /// amount, so the hero is not healed to full.
        /// </summary>
        public void LevelUp()
        {
            SoundComponent.PlaySound(GameSound.LevelUp);
            // The doubling comes first, so the "welcome" message and the new stats go with the
            // raised threshold.
            this.ExperienceToNextLevel *= 2;
            this.Level++;
            messageDisplay.ShowMessage("welcome to level " + Level);
            int HealthUp = main.random.Next(1, 4);
            int StrengthUp = main.random.Next(1, 2);
            int ArmorUp = main.random.Next(1, 3);
            int DexUp = main.random.Next(1, 2);
            MaxHealth += HealthUp;
            CurHealth += HealthUp;
            MaxStrength += StrengthUp;
            CurStrength += StrengthUp;
            MaxDefense += ArmorUp;
            CurDefense += ArmorUp;
            Agility += DexUp;
            messageDisplay.ShowMessage("Hp +" + HealthUp);
            messageDisplay.ShowMessage("Str +" + StrengthUp);
            messageDisplay.ShowMessage("Def +" + ArmorUp);
            messageDisplay.ShowMessage("Dex +" + DexUp);


        }
        /// <summary>
        /// The descent used by the controls. The tutorial only records the attempt, and trial mode
        /// refuses from floor 2 on and shows BuyMeNagScreen. Otherwise, when the hero stands on a
        /// staircase, the floor is rebuilt, the hero is placed on a free floor tile, monsters are
        /// added and awards are granted.
        /// </summary>
        public void GoDownStaircase()
        {
            if (this.IsTutorial)
            {
                Tutorial_WentDownStairs = true;
                return;
            }
            if (canGoDownStairs)
            {
                bool OKToGoBelow = true;
                if (Guide.IsTrialMode)
                {
                    if (main.level.CURRENT_LEVEL >= 2)
                        OKToGoBelow = false;
                }
                if (OKToGoBelow)
                {
                    foreach (Staircase s in main.level.staircases)
                    {
                        if (s.position == this.Position)
                        {
                            SoundComponent.PlaySound(GameSound.GoDownStairs);
                            canGoDownStairs = false;
                            main.level.CURRENT_LEVEL++;
                            // CheckStairs is off while NewLevel builds the floor and back on
                            // before CheckIfStaircaseIsReachable runs for the new layout.
                            main.level.CheckStairs = false;
                            main.level.NewLevel();
                            main.level.CheckStairs = true;
                            Position = RandomPlayerPosition();
                            // Monsters are added after the hero is placed, so RandomPlayerPosition
                            // checks against the monster list as it stands at that moment.
                            main.level.AddMonsters();
                            main.level.CheckIfStaircaseIsReachable();
                            main.level.SetTileCovered(this.Position, CoveredBy.Player);
                            main.level.SetTilesVisible(this.Position);
                            canGoDownStairs = true;
                            main.level.UpdateItemTiles();

                            // The award checks are thresholds, not equality, so each descent past
                            // floor 1, 4 or 9 calls GetAward again for every award already
                            // reached.
                            if (main.level.CURRENT_LEVEL > 1)
                                AwardComponent.GetAward("The Adventure Begins", Control.ControllingPlayer, PlayerIndexExtensions.NameFromPlayer(Control.ControllingPlayer), "");
                            if (main.level.CURRENT_LEVEL > 4)
                                AwardComponent.GetAward("The Adventure Continues", Control.ControllingPlayer, PlayerIndexExtensions.NameFromPlayer(Control.ControllingPlayer), "");
                            if (main.level.CURRENT_LEVEL > 9)
                                AwardComponent.GetAward("Awesome Adventurer", Control.ControllingPlayer, PlayerIndexExtensions.NameFromPlayer(Control.ControllingPlayer), "");



                            break;
                        }
                    }
                }
                else
                {
                    screenManager.AddScreen(new BuyMeNagScreen(), ControllingPlayer);
                }
            }
        }
        /// <summary>
        /// One exchange of blows with the monster in the given direction. Both combat snapshots go
        /// to Stats.Fight by reference, and the player's result is assigned back so only the health
        /// change is kept. A killed monster is flagged RemoveMe and its experience is added. Player
        /// death follows unless main.AttractMode is set.
        /// </summary>
        public void FightMonster(Vector2 position, Vector2 velocity)
        {
            Monster m = GetMonsterFromPosition(position, velocity);
            if (m != null)
            {
                string s = "";
                // Taking the property into a local is needed because a property cannot be passed
                // by ref. Assigning it back afterwards applies the health change.
                Combat_Player MyCombat = this.combat;
                FightResults fr = Stats.Fight(ref MyCombat, ref m.combat);
                this.combat = MyCombat;
                int expFromWin = 0;
                if (fr.p1Hit)
                {
                    int dmgvalue = fr.p1Damage;
                    // A one-point hit is reported as 1 to 3 in the message by adding
                    // Random.Next(0, 3). Only the text changes; the damage the fight applied is
                    // untouched.
                    if (dmgvalue == 1) dmgvalue += main.random.Next(0, 3);
                    s += "you hit for " + dmgvalue + " dmg ";
                    SoundComponent.PlaySound(GameSound.HitMonster);

                }
                else
                {
                    s += "you miss ";
                    SoundComponent.PlaySound(GameSound.AttackMissed);
                }
                s += ": ";
                if (fr.p2Alive)
                {
                    if (fr.p2Hit)
                    {
                        s += "the " + m.Name.ToLower() + " hit for " + fr.p2Damage + " dmg";
                        SoundComponent.PlaySound(GameSound.TookDamage);
                        RumbleComponent.DamageRumble();
                        VignetteScreen(this);
                    }
                    else
                    {
                        s += "the " + m.Name.ToLower() + " misses";
                        SoundComponent.PlaySound(GameSound.AttackMissed);
                    }
                }
                else
                {
                    // Flagged monsters are taken off the list by the turn update code, such as the
                    // loop in AI_Move.
                    m.RemoveMe = true;
                    s += " defeated the " + m.Name.ToLower();
                    expFromWin = m.combat.Experiance_Drop;
                    this.Experience += expFromWin;


                }
                // Marks the monster as having acted, so its own update this turn does not make it
                // attack again.
                m.HasMovedThisTurn = true;
                messageDisplay.ShowMessage(s);
                if (expFromWin != 0)
                    messageDisplay.ShowMessage("XP +" + expFromWin);

                // While main.AttractMode is set, a lost fight does not end the game here.
                if (!fr.p1Alive && !main.AttractMode)
                {
                    PlayerDeathAttributes.Level = main.player.Level;
                    PlayerDeathAttributes.Floor = main.level.CURRENT_LEVEL;
                    PlayerDeathAttributes.killedByWhat = "killed by " + GetArticle(m.Name) + " " + m.Name;
                    PlayerDeathAttributes.description = description;
                    PlayerDeathAttributes.Gold = Gold;
                    SoundComponent.PlaySound(GameSound.Die);
                    Death("");
                }

            }
        }
        /// <summary>
        /// Lower health gives a longer vignette. The fraction of base health lost maps linearly
        /// from 50 to 1000 ms: full health gives 50 ms, 5 of 10 gives 525 ms, and 0 gives 1000 ms.
        /// </summary>
        public static void VignetteScreen(Player player)
        {
            float LerpValue = 1.0f - ((float)player.CurHealth / (float)player.MaxHealth);
            int time = (int)MathHelper.Lerp(50, 1000, LerpValue);
            TimeSpan ts = TimeSpan.FromMilliseconds(time);
            VignetteManager.Enable(ts);
        }
        /// <summary>
        /// Returns the first monster whose position equals the target tile exactly, or null.
        /// </summary>
        private Monster GetMonsterFromPosition(Vector2 position, Vector2 velocity)
        {
            Vector2 pos = position + velocity;
            foreach (Monster m in main.staticMonsters.levelMonsters)
            {
                if (m.position == pos)
                    return m;
            }
            return null;
        }
        /// <summary>
        /// Checks the tile's coveredBy marker rather than the monster list, so it depends on every
        /// move keeping the SetTileCovered marks current. With no tile at that position the result
        /// is false.
        /// </summary>
        private bool MonsterAhead(Vector2 position, Vector2 velocity)
        {
            {
                Vector2 pos = position;
                pos += velocity;
                foreach (Tile t in main.level.tiles)
                {
                    if (t.position == pos)
                        if (t.coveredBy == CoveredBy.Monster)
                            return true;
                        else
                            return false;

                }
            }
            return false;
        }
        /*
         * inventory methods
         */
        private void EquipItem()
        {
            // Two modes. Normally the selected item is used by type, and consumed items are
            // removed by index. In Identify mode the selected item's name is revealed everywhere
            // and Identify is cleared.
            if (!Identify)
            {
                Item i = ItemsCarried[CurrentMenuSelection];
                bool Remove_Item = false;
                switch (i.itemType)
                {
                    // Equipping only swaps the reference. The old weapon or armor stays in the
                    // pack, and SortMenuItems moves the new one to the top.
                    case ItemType.Armor:
                        CurrentArmor = i;
                        SoundComponent.PlaySound(GameSound.EquipWeaponOrArmor);
                        break;
                    case ItemType.Weapon:
                        CurrentWeapon = i;
                        SoundComponent.PlaySound(GameSound.EquipWeaponOrArmor);
                        break;
                    // Scrolls are always consumed. Every scroll but the one whose CodeTag is
                    // "S006" closes the menu.
                    case ItemType.Scroll:
                        AwardManager.NumScrollsRead++;
                        SoundComponent.PlaySound(GameSound.ReadScroll);
                        this.main.scrolls.UseScroll(i);
                        Remove_Item = true;
                        if(i.CodeTag != "S006")
                        DisplayMenu = false;
                        break;
                    // The menu closes even when AddRing refuses the ring.
                    case ItemType.Ring:
                        SoundComponent.PlaySound(GameSound.EquipRing);
                        this.AddRing(i);
                        DisplayMenu = false;
                        break;
                    case ItemType.Potion:
                        SoundComponent.PlaySound(GameSound.DrinkPotion);
                        this.main.potions.UsePotion(i);
                        Remove_Item = true;
                        DisplayMenu = false;
                        break;
                    // Eating clears both statuses and restarts the hunger ladder 400 turns from
                    // now. The message is one of four, picked by Random.Next(0, 4), where 0 keeps
                    // "yum, that tasted good".
                    case ItemType.Food:
                        SoundComponent.PlaySound(GameSound.Eat);
                        AwardManager.NumFoodEaten++;
                        this.TurnsToHunger = this.TotalTurns + (800 / 2);
                        this.Hungry = false;
                        this.Weak = false;
                        Remove_Item = true;
                        string msg = "yum, that tasted good";
                        int rand = main.random.Next(0, 4);
                        switch (rand)
                        {
                            case 1:
                                msg = "yuck, that tasted awful";
                                break;
                            case 2:
                                msg = "eww, yuck";
                                break;
                            case 3:
                                msg = "wow, that was delicious!";
                                break;
                        }
                        messageDisplay.ShowMessage(msg);
                        DisplayMenu = false;
                        break;
                }
                // Removal uses the index saved before sorting. The scroll or potion has already
                // acted through main by this point.
                if (Remove_Item)
                    this.ItemsCarried.RemoveAt(CurrentMenuSelection);
                SortMenuItems();
            }
            else
            {
                // Identification matches by Name, so every item with that name is unlocked: on the
                // floor, in the static template list and in the pack.
                Item identified = ItemsCarried[CurrentMenuSelection];
                identified.DescriptionLocked = false;
                foreach (Item i in main.staticItems.levelItems)
                {
                    if (i.Name == identified.Name)
                        i.DescriptionLocked = false;
                }
                foreach (Item i in main.staticItems.staticItems)
                {
                    if (i.Name == identified.Name)
                        i.DescriptionLocked = false;
                }
                foreach (Item i in this.ItemsCarried)
                {
                    if (i.Name == identified.Name)
                        i.DescriptionLocked = false;
                }
                messageDisplay.ShowMessage(identified.Description);
                Identify = false;
                DisplayMenu = false;

            }
        }
        private void UnequipItem()
        {
            Item i = this.ItemsCarried[CurrentMenuSelection];
            // Only a cursed item that is being worn is refused. For potions, scrolls and food the
            // switch does nothing, and the list is only re-sorted.
            if (!i.Cursed || !IsWearing(i))
            {
                switch (i.itemType)
                {
                    case ItemType.Armor:
                        if (i == CurrentArmor) CurrentArmor = null;
                        break;
                    case ItemType.Weapon:
                        if (i == CurrentWeapon) CurrentWeapon = null;
                        break;
                    case ItemType.Ring:
                        this.RemoveRing(i);
                        break;

                }
                SortMenuItems();
            }
            else
                messageDisplay.ShowMessage("you can't, it's cursed");
        }
        private void DropItem()
        {
            Item d = this.ItemsCarried[CurrentMenuSelection];
            bool CanDrop = true;
            // A cursed item in use cannot be marked. The same item unequipped can be.
            if (d.Cursed && this.IsWearing(d))
                CanDrop = false;
            if (CanDrop)
            {
                // Y toggles the mark. Marking unequips the item at once, but it stays in the pack
                // until UpdateItemDrops drops it on a later step. Unmarking takes it back off the
                // queue by ID.
                d.MarkedToDrop = !d.MarkedToDrop;
                if (d.MarkedToDrop)
                {
                    if (d == this.CurrentArmor) this.CurrentArmor = null;
                    if (d == this.CurrentWeapon) this.CurrentWeapon = null;
                    if (d.itemType == ItemType.Ring) this.RemoveRing(d);
                    ItemsToDrop.Add(d);
                }
                else
                {
                    for (int i = 0; i < ItemsToDrop.Count; i++)
                    {
                        if (ItemsToDrop[i].ID == d.ID)
                        {
                            ItemsToDrop.RemoveAt(i);
                            i--;
                            break;
                        }
                    }
                }
            }
            else
                messageDisplay.ShowMessage("you can't, it's cursed");
        }
        [System.Xml.Serialization.XmlIgnore]
        public int ItemsDropped{get;private set;}
        private void UpdateItemDrops()
        {
            // At most one item drops per call, and only onto a tile with no item on it. Later
            // queued items wait for later steps.
            if (ItemsToDrop.Count > 0 && !main.level.ItemThere(this.Position))
            {
                Item i = ItemsToDrop[0];
                messageDisplay.ShowMessage("dropped " + GetArticle(i.Name) + " " + i.Name);
                // The dropped item is placed at the current Position, which Move has not yet
                // changed, and joins the level's item list.
                i.position = Position;
                this.staticItems.levelItems.Add(i);
                i.MarkedToDrop = false;
                for (int k = 0; k < this.ItemsCarried.Count; k++)
                {
                    if (this.ItemsCarried[k].ID == i.ID)
                    {
                        this.ItemsCarried.RemoveAt(k);
                        k--;
                        break;
                    }
                }
                ItemsToDrop.RemoveAt(0);
                ItemsDropped += 1;
            }
        }
        private void PickupItems()
        {
            // Only the first item on the tile is handled per step. If it cannot be picked up, the
            // loop stops and the item stays.
            for (int i = 0; i < staticItems.levelItems.Count; i++)
            {
                Item item = staticItems.levelItems[i];
                if (item != null && item.position == this.Position)
                {
                    bool success = PickupItem(item);
                    if (!success)
                        break;
                    staticItems.levelItems.RemoveAt(i);
                    i--;
                    // After the pickup, RemoveItemsAtPosition is also called for this tile,
                    // besides removing the item from the list.
                    staticItems.RemoveItemsAtPosition(this.Position);
                    break;
                }
            }
            // Sorting runs after every step, whether or not anything was picked up.
            this.SortMenuItems();
        }
        public bool PickupItem(Item i)
        {
            //if its not gold, we have to watch to see if its already being carried.
            if (i.itemType != ItemType.Gold && !IsAI && ItemsCarried.Count >= Player.MaxItemsCarried)
            {
                // This branch runs only for a non-gold item when the pack already holds 17 and the
                // player is not AI-driven. The item stays on the floor and the hero steps over it.
                messageDisplay.ShowMessage("pack too full");
                string misseditem = "stepped over ";
                if (i.itemType == ItemType.Food)
                    misseditem += "a ration of food";
                else
                    misseditem += SpiceUp(i);
                messageDisplay.ShowMessage(misseditem);
                return false;
            }
            else
            {
                SoundComponent.PlaySound(GameSound.CollectItem);
                if (i.itemType == ItemType.Food)
                {
                    // Each carried item gets a new ID that no other carried item has, since rings,
                    // equipment and drops are matched by ID. Food and other items differ only in
                    // their message.
                    i.ID = GetRandomItemID();
                    ItemsCarried.Add(i);
                    messageDisplay.ShowMessage("a ration of food");
                }
                else if (i.itemType != ItemType.Gold)
                {
                    i.ID = GetRandomItemID();
                    ItemsCarried.Add(i);
                    messageDisplay.ShowMessage(SpiceUp(i));
                }
                else if (i.itemType == ItemType.Gold)
                {
                    // Gold goes straight into the Gold total by its Modifier_Level and never
                    // enters the pack, so it does not count toward the limit.
                    Gold += i.Modifier_Level;
                    messageDisplay.ShowMessage(i.Modifier_Level + " pieces of gold");
                    i = null;
                }
                return true;
            }
        }
        private int GetRandomItemID()
        {
            // A random value in [0, int.MaxValue). If it matches an ID already in the pack, it
            // draws again by calling itself.
            int id = main.random.Next(0, int.MaxValue);
            foreach (Item i in ItemsCarried)
            {
                if (i.ID == id)
                    return GetRandomItemID();
            }
            return id;
        }
        /*
         * Player menu
         */
        public void UpdateMenu()
        {
            // The fade moves 0.03 per frame toward open, so about 34 frames from 0 to 1, and 0.05
            // per frame toward closed, 20 frames.
            MenuAlphaGoingUp = DisplayMenu;
            if (MenuAlphaGoingUp)
                MenuAlpha += .03f;
            else
                MenuAlpha -= .05f;
            if (MenuAlpha < 0)
                MenuAlpha = 0;
            if (MenuAlpha > 1f)
                MenuAlpha = 1f;
            // Wraps the selection at both ends. With an empty pack both tests leave it at -1,
            // which is why UpdateInput checks the count before acting.
            if (this.CurrentMenuSelection < 0)
                CurrentMenuSelection = ItemsCarried.Count - 1;
            if (this.CurrentMenuSelection > ItemsCarried.Count - 1)
                CurrentMenuSelection = 0;
        }
        public void AddMenuPrompts()
        {
            // The default menu prompts, all placed at the bottom right.
            ButtonPromptsComponent.ButtonPromptPosition bpp = ButtonPromptsComponent.ButtonPromptPosition.BottomRight;
            screenManager.buttonComponent.AddPrompt("leftthumbstick", "Move          ", new Vector2(40, 40), screenManager.Font, bpp);
            screenManager.buttonComponent.AddPrompt("a", "Equip", new Vector2(40, 40), screenManager.Font, bpp);
            screenManager.buttonComponent.AddPrompt("x", "Unequip", new Vector2(40, 40), screenManager.Font, bpp);
            screenManager.buttonComponent.AddPrompt("y", "Mark as drop", new Vector2(40, 40), screenManager.Font, bpp);
        }
        private void AddIdentifyButtonPromts()
        {
            // Clears all prompts and adds them again with A labelled "Identify".
            screenManager.buttonComponent.ReleasePrompts();
            ButtonPromptsComponent.ButtonPromptPosition bpp = ButtonPromptsComponent.ButtonPromptPosition.BottomRight;
            screenManager.buttonComponent.AddPrompt("leftthumbstick", "Move          ", new Vector2(40, 40), screenManager.Font, bpp);
            screenManager.buttonComponent.AddPrompt("a", "Identify", new Vector2(40, 40), screenManager.Font, bpp);
            screenManager.buttonComponent.AddPrompt("x", "Unequip", new Vector2(40, 40), screenManager.Font, bpp);
            screenManager.buttonComponent.AddPrompt("y", "Mark as drop", new Vector2(40, 40), screenManager.Font, bpp);
        }
        public void RemoveIdentifyButtonPrompts()
        {
            // Restores the normal set. Here Y is labelled "Drop", while AddMenuPrompts labels it
            // "Mark as drop".
            screenManager.buttonComponent.ReleasePrompts();
            ButtonPromptsComponent.ButtonPromptPosition bpp = ButtonPromptsComponent.ButtonPromptPosition.BottomRight;
            screenManager.buttonComponent.AddPrompt("leftthumbstick", "Move          ", new Vector2(40, 40), screenManager.Font, bpp);
            screenManager.buttonComponent.AddPrompt("a", "Equip", new Vector2(40, 40), screenManager.Font, bpp);
            screenManager.buttonComponent.AddPrompt("x", "Unequip", new Vector2(40, 40), screenManager.Font, bpp);
            screenManager.buttonComponent.AddPrompt("y", "Drop", new Vector2(40, 40), screenManager.Font, bpp);

        }
        public void SortMenuItems()
        {
            // Gives each item a SortIndex by type: the equipped weapon -3, equipped armor -2, worn
            // rings -1, then weapons 1, armor 2, potions 3, scrolls 4, rings 5, food 6 and any
            // other type 0. The list is then sorted with itemSorter.
            foreach (Item i in ItemsCarried)
            {
                int SortIndex = 0;
                switch (i.itemType)
                {
                    case ItemType.Weapon:
                        SortIndex = 1;
                        if (CurrentWeapon != null)
                        {
                            if (this.IsCurrentWeapon(i))
                                SortIndex = -3;
                        }
                        break;
                    case ItemType.Armor:
                        SortIndex = 2;
                        if (CurrentArmor != null)
                        {
                            if (this.IsCurrentArmor(i))
                                SortIndex = -2;
                        }
                        break;
                    case ItemType.Potion:
                        SortIndex = 3;
                        break;
                    case ItemType.Scroll:
                        SortIndex = 4;
                        break;
                    case ItemType.Ring:
                        SortIndex = 5;

                        foreach (Item r in CurrentRings)
                        {
                            if (i.ID == r.ID)
                                SortIndex = -1;
                        }
                        break;
                    case ItemType.Food:
                        SortIndex = 6;
                        break;
                }
                // The index is stored on the item itself and recomputed on every call, so it
                // follows equipment changes.
                i.SortIndex = SortIndex;
            }
            ItemsCarried.Sort(new itemSorter());
        }
        /// <summary>
        /// The Identify value at the previous draw. Prompts are rebuilt only on the frame when it
        /// changes.
        /// </summary>
        bool prevIdentify;
        public void DrawMenu(SpriteBatch spriteBatch)
        {
            if (this.Identify != prevIdentify)
            {
                if (this.Identify)
                    AddIdentifyButtonPromts();
                else
                    RemoveIdentifyButtonPrompts();
            }
            prevIdentify = Identify;

            // All menu positions are relative to the gameplay screen's safe area, so the menu
            // stays inside it on any display.
            Rectangle sr = this.main.gameplayScreen.SafeRect;
            int smallXBorder = sr.Left;//on left.
            int smallYBorder = sr.Top; ;//on top.
            // Item rows start 100 pixels in from the safe area's left edge, and the background box
            // starts 40 pixels before that.
            int smallItemXPos = 100;
            // The left edge of the right-hand panels, 350 pixels in from the safe area's right
            // edge.
            int smallPanelXPos = sr.Right - 350;//on right.
            // The description panel starts 65 pixels below the safe top, and the name header box
            // sits 80 pixels above the panel.
            int smallPanelYPos = sr.Top + 65;
            int smallDescriptionWidth = 350;
            int smallDescriptionHeight = 320;

            int ItemsOnThisScreen = 0;

            // The first item is the fallback shown when the selection matches no row. An empty
            // pack has none, and no item panel is drawn.
            Item item = ItemsCarried.Count > 0 ? ItemsCarried[0] : null;

            Color BGColor = Color.DarkBlue;
            if (ColorPref.ColorMode == ColorMode.Monochrome)
            {
                BGColor = Color.Black;
            }
            Color ObColor = ColorPref.ColorMode == ColorMode.Monochrome ? Color.Black : Color.Blue;
            // The list background is 600 pixels wide. It runs from 20 above the safe top down to
            // 20 pixels plus one font line above the safe bottom.
            DrawOutlinedBox(spriteBatch, new Rectangle(smallXBorder + smallItemXPos - 40, smallYBorder - 20, 600, (sr.Bottom - smallYBorder) - 20 - Player.InventoryFont.LineSpacing), 1, 1, BGColor, ObColor, MenuAlpha);
            NumArmorEquipped = 0;
            NumWeaponEquipped = 0;
            int selectionY = 0;
            // Every item is drawn, one 30-pixel row each, with no scrolling; a full pack of 17
            // spans 510 pixels. The row equal to CurrentMenuSelection becomes the item for the
            // detail panel.
            foreach (Item i in ItemsCarried)
            {
                spriteBatch.DrawString(Player.InventoryFont, SpiceUp(i),
                     new Vector2(smallXBorder + smallItemXPos, smallYBorder + ItemsOnThisScreen * 30),
                     new Color(Color.White, MenuAlpha));
                if (ItemsOnThisScreen == this.CurrentMenuSelection)
                {
                    item = i;
                    selectionY = ItemsOnThisScreen;
                }
                ItemsOnThisScreen++;
            }

            // selectionY stays 0 when no row matches, so the marker sits on the first row, which
            // is also the fallback item.
            spriteBatch.DrawString(Player.InventoryFont, ">",
                    new Vector2(smallXBorder + smallItemXPos - 20, smallYBorder + selectionY * 30), new Color(Color.White, MenuAlpha));

            int selectedx = smallPanelXPos + 10;
            int selectedy = smallPanelYPos + 10;

            DrawOutlinedBox(spriteBatch, new Rectangle(smallPanelXPos, smallPanelYPos - 80, smallDescriptionWidth, 70), 1, 1, BGColor, ObColor, MenuAlpha);
            // Two lines: the gamer name, then "the" with the race adjective and occupation, for
            // example "the elven rogue".
            spriteBatch.DrawString(Player.InventoryFont, PlayerIndexExtensions.NameFromPlayer(Control.ControllingPlayer) + "\nthe " + description.GetRaceIsh() + " " + description.occupation,
                new Vector2(smallPanelXPos + 10, smallPanelYPos - 70),
                new Color(Color.White, MenuAlpha));

            int bX = sr.Right - 120;
            int bY = sr.Bottom - 160;
            spriteBatch.Draw(ButtonPromptsComponent.xboxButtonB, new Rectangle(bX, bY, 40, 40), new Color(Color.White, MenuAlpha));
            spriteBatch.DrawString(screenManager.Font, "Back", new Vector2(bX + 40, bY + 5), new Color(Color.White, MenuAlpha));
            // With an empty pack there is no item, so the description panel and stats are skipped.
            // The header and Back prompt are still drawn.
            if (item == null)
                return;
            DrawOutlinedBox(spriteBatch, new Rectangle(smallPanelXPos, smallPanelYPos, smallDescriptionWidth, smallDescriptionHeight), 1, 1, BGColor, ObColor, MenuAlpha);
            // A locked item shows "????" through ChopUp whatever its type.
            bool chopUpByWidth = true;
            string itemDescription = "????";
            if (!item.DescriptionLocked)
            {
                itemDescription = item.Description;
                // Unlocked armor descriptions go through ChopUpAtX, which breaks lines at 'X'.
                // Everything else, including the locked "????", goes through ChopUp.
                chopUpByWidth = item.itemType != ItemType.Armor;
            }

            if (chopUpByWidth)
                spriteBatch.DrawString(Player.InventoryFont, ChopUp(itemDescription),
                            new Vector2(selectedx, selectedy),
                            new Color(Color.White, MenuAlpha));
            else
                spriteBatch.DrawString(Player.InventoryFont, ChopUpAtX(itemDescription),
                            new Vector2(selectedx, selectedy),
                            new Color(Color.White, MenuAlpha));
            
            // The stat block appears only for identified armor and weapons, starting 95 pixels
            // below the description text.
            if (item.itemType == ItemType.Armor || item.itemType == ItemType.Weapon)
            {
                if (!item.DescriptionLocked)
                {
                    stat_curYpos = selectedy + 95;
                    stat_curXpos = selectedx;
                    DrawStat(spriteBatch, "Maximum Health", item.Modifier_MaxHealth);
                    DrawStat(spriteBatch, "Current Health", item.Modifier_CurHealth);
                    DrawStat(spriteBatch, "Maximum Strength", item.Modifier_MaxStrength);
                    DrawStat(spriteBatch, "Current Strength", item.Modifier_CurStrength);
                    DrawStat(spriteBatch, "Maximum Defense", item.Modifier_MaxDefense);
                    DrawStat(spriteBatch, "Current Defense", item.Modifier_CurDefense);
                    DrawStat(spriteBatch, "Dexterity", item.Modifier_Dexterity);
                }
            }
        }

        private string ChopUpAtX(string s)
        {
            // Every 'X' in the text becomes a line break: "AXB" becomes "A\nB".
            string[] lines = s.Split('X');
            string ret = "";
            for (int i = 0; i < lines.Length; i++)
            {
                ret += lines[i];
                if (i < lines.Length - 1)
                    ret += "\n";
            }
            return ret;
        }
        /// <summary>
        /// Wraps text into lines of about 13 characters. Once a line passes 13 characters, the next
        /// space becomes a newline. Each space is replaced by one newline character, so the length
        /// never changes and len stays valid. If the last line runs over with no space left to
        /// break at, the final block breaks before the last word.
        /// </summary>
        private string ChopUp(string s)
        {
            string newstring = s;
            int len = newstring.Length;
            int counter = 0;
            bool splitneeded = false;
            for (int x = 0; x < len; x++)
            {
                counter++;
                // The counter counts characters since the last break. For "a ration of food" it
                // passes 13 at the first 'o' of "food", and no space follows.
                if (counter > 13)
                    splitneeded = true;
                if (splitneeded)
                {
                    if (newstring[x].ToString() == " ")
                    {
                        string s1 = newstring.Substring(0, x);
                        s1 += "\n";
                        string s2 = newstring.Substring(x + 1, len - x - 1);
                        s1 += s2;
                        newstring = s1;
                        counter = 0;
                        splitneeded = false;
                    }
                }
            }
            //we made final check for any lines over.  We need to split
            if (splitneeded)
            {
                // Continuing "a ration of food": the words before the last one give "a ration of "
                // of length 12. The result is "a ration of \nfood", which keeps the trailing
                // space.
                string[] s1 = newstring.Split(' ');
                string snip = "";
                int len2 = 0;
                for (int i = 0; i < s1.Length - 1; i++)
                {
                    snip += s1[i] + " ";
                }
                len2 = snip.Length;
                string ret = newstring.Substring(0, len2);
                ret += "\n";
                string ret2 = newstring.Substring(len2, len - len2);
                ret += ret2;
                newstring = ret;

            }
            return newstring;
        }
        private string SpiceUp(Item i)
        {
            // Potions, rings and weapons get an article, scrolls are quoted as "a scroll entitled
            // '...'", and armor, food and other types get no prefix.
            string prefix = "";
            string suffix = "";
            switch (i.itemType)
            {
                case ItemType.Armor:
                    prefix = "";
                    break;
                case ItemType.Potion:
                    prefix = GetArticle(i.Name) + " ";
                    break;
                case ItemType.Ring:
                    prefix = GetArticle(i.Name) + " ";
                    break;
                case ItemType.Scroll:
                    prefix = "a scroll entitled '";
                    suffix = "'";
                    break;
                case ItemType.Weapon:
                    prefix = GetArticle(i.Name) + " ";
                    break;
            }
            string OurAdjective = "";
            // An adjective shows only once the item is identified. Cursed is tested last, so it
            // wins when both flags are set.
            if (i.Blessed && i.DescriptionLocked == false)
                OurAdjective = " blessed ";
            if (i.Cursed && i.DescriptionLocked == false)
                OurAdjective = " cursed ";
            // An adjective replaces the type's article. " blessed " starts with a space, so
            // GetArticle gives "a", and a blessed mace reads "a blessed mace".
            if (OurAdjective.Length > 0)
            {
                prefix = GetArticle(OurAdjective);
                prefix += OurAdjective;
            }

            // Besides labelling, this counts equipped items into the counters DrawMenu resets, so
            // each call during a draw adds to them.
            if (IsCurrentArmor(i))
            {
                NumArmorEquipped++;
                suffix += " (equipped)";
            }

            if (IsCurrentWeapon(i))
            {
                NumWeaponEquipped++;
                suffix += " (equipped)";

            }
            // "(D)" marks an item queued for dropping.
            if (i.MarkedToDrop)
            {
                suffix += " (D)";
            }
            if (IsCurrentRing(i))
            {
                suffix += " (equipped)";
            }
            // An enchanted item's prefix is replaced outright, so article, adjective and scroll
            // wording are all dropped. An enchanted scroll keeps only its closing quote in the
            // suffix.
            if (i.Enchanted)
            {
                prefix = "an enchanted ";
            }
            return prefix + i.Name + suffix;
        }
        public static string GetArticle(string name)
        {
            // Looks only at the first character, case-insensitively: a, e, i, o or u gives "an",
            // anything else "a". "elixir" gives "an" and "Mace" gives "a"; " blessed " starts with
            // a space and gives "a".
            if (name[0].ToString().ToLower() == "a")
                return "an";
            else if (name[0].ToString().ToLower() == "e")
                return "an";
            else if (name[0].ToString().ToLower() == "i")
                return "an";
            else if (name[0].ToString().ToLower() == "o")
                return "an";
            else if (name[0].ToString().ToLower() == "u")
                return "an";
            else
                return "a";
        }
        /// <summary>
        /// True when an item with the same ID is the equipped weapon. Copies of the weapon with
        /// different IDs do not count.
        /// </summary>
        public bool IsCurrentWeapon(Item i)
        {
            if (CurrentWeapon != null)
            {
                if(i.ID == CurrentWeapon.ID)
                    return true;
            }
            return false;
        }
        /// <summary>
        /// True when any carried item has the same ID.
        /// </summary>
        public bool IsCarried(Item i)
        {
            foreach (Item ii in ItemsCarried)
            {
                if(ii.ID == i.ID)
                    return true;
            }
            return false;

        }
        /// <summary>
        /// The same ID test against the equipped armor.
        /// </summary>
        public bool IsCurrentArmor(Item i)
        {
            if (CurrentArmor != null)
            {
                if(i.ID == CurrentArmor.ID)
                    return true;
            }
            return false;
        }
        /// <summary>
        /// True when any worn ring has the same ID.
        /// </summary>
        public bool IsCurrentRing(Item i)
        {

            foreach (Item r in CurrentRings)
            {
                if(i.ID == r.ID)
                    return true;
            }
            return false;
        }
        /// <summary>
        /// Worn means the equipped weapon, the equipped armor or a worn ring. This is the test that
        /// locks cursed items in UnequipItem and DropItem.
        /// </summary>
        public bool IsWearing(Item i)
        {
            if (IsCurrentWeapon(i))
                return true;
            if (IsCurrentArmor(i))
                return true;
            if (IsCurrentRing(i))
                return true;
            return false;
        }
        /// <summary>
        /// Draws one label and value row with a black shadow offset by one pixel. The value sits
        /// 280 pixels to the right, and the cursor then moves down one 30-pixel row.
        /// </summary>
        private void DrawStat(SpriteBatch spriteBatch, string st, int mod)
        {
            spriteBatch.DrawString(InventoryFont, st,
              new Vector2(stat_curXpos + 1, stat_curYpos + 1),
              new Color(Color.Black, MenuAlpha));
            spriteBatch.DrawString(InventoryFont, st,
                new Vector2(stat_curXpos, stat_curYpos),
                new Color(Color.White, MenuAlpha));


            // Positive values get an explicit "+"; negative values already carry "-" from
            // ToString, and zero shows "0". So 3 shows "+3" and -2 shows "-2".
            string statModifier = GetPlusMinus(mod) + mod.ToString();
            spriteBatch.DrawString(InventoryFont, statModifier,
            new Vector2(stat_curXpos + 280 + 1, stat_curYpos + 1),
            new Color(Color.Black, MenuAlpha));
            spriteBatch.DrawString(InventoryFont, statModifier,
            new Vector2(stat_curXpos + 280, stat_curYpos),
            new Color(Color.White, MenuAlpha));
            stat_curYpos += 30;
        }
        private string GetPlusMinus(int num)
        {
            if (num < 0) return "";
            if (num > 0) return "+";
            return "";

        }
        /// <summary>
        /// Two HUD lines along the bottom of the safe area: floor, gold, experience and hunger on
        /// the upper line, then the health bar with health, strength, armor and dexterity below.
        /// The numbers are the equipment-adjusted values from the Get methods.
        /// </summary>
        public void DrawStats(SpriteBatch spriteBatch)
        {


            // With DoDrawStats false, nothing is drawn, including the backing strip.
            if (!DoDrawStats) return;
            Rectangle sr = this.main.gameplayScreen.SafeRect;
            Color ourHudColor = Color.Yellow;
            // One line height is measured with the text "ABC123" and subtracted from the safe
            // bottom to get the lower line's top.
            int playerStat_leftplacevert = (int)(sr.Bottom - hudFont.MeasureString("ABC123").Y);
            int playerStat_leftplacehor = sr.Left;
            int playerStat_botleftvert = (int)(sr.Bottom - hudFont.MeasureString("ABC123").Y * 2);
            // A 75% black strip covers the full 1280-pixel width from just above the upper line
            // down to 720 pixels.
            spriteBatch.Draw(this.blank, new Rectangle(0, playerStat_botleftvert - 5, 1280, 720 - (playerStat_botleftvert - 10)), new Color(Color.Black, .75f));

            if (ColorPref.ColorMode == ColorMode.Monochrome)
                ourHudColor = Color.White;
            int floorstatx = playerStat_leftplacehor + 250;
            int expx = floorstatx + 300;
            int hungerx = expx + 320;
            int healthx = playerStat_leftplacehor;
            int strengthx = healthx + 250;
            int armorx = strengthx + 230;
            int dexterityx = armorx + 190;
            // The upper line is drawn one LineSpacing above the lower line; the add below restores
            // the value for the lower line.
            playerStat_leftplacevert -= hudFont.LineSpacing;
            spriteBatch.DrawString(hudFont, "Floor: " + this.main.level.CURRENT_LEVEL.ToString(), new Vector2(playerStat_leftplacehor, playerStat_leftplacevert), ourHudColor);
            spriteBatch.DrawString(hudFont, "Gold: " + this.Gold.ToString(), new Vector2(floorstatx, playerStat_leftplacevert), ourHudColor);
            // Shows level, experience and next threshold separated by slashes, for example "Exp:
            // 2/15/20".
            spriteBatch.DrawString(hudFont, "Exp: " + this.Level.ToString() + "/" + Experience.ToString() + "/" + ExperienceToNextLevel.ToString(), new Vector2(expx, playerStat_leftplacevert), ourHudColor);
            spriteBatch.DrawString(hudFont, GetHungerStatus(), new Vector2(hungerx, playerStat_leftplacevert), ourHudColor);
            playerStat_leftplacevert += hudFont.LineSpacing;

            // The bar is drawn only in color mode. In monochrome only the text shows health.
            if (ColorPref.ColorMode != ColorMode.Monochrome)
            {
                DrawHealthBar(spriteBatch);
            }
            spriteBatch.DrawString(hudFont, "Hp: " + this.GetCurHealth() + "(" + this.GetMaxHealth() + ")", new Vector2(healthx, playerStat_leftplacevert), ourHudColor);
            spriteBatch.DrawString(hudFont, "Str: " + this.GetCurStrength() + "(" + this.GetMaxStrength() + ")", new Vector2(strengthx, playerStat_leftplacevert), ourHudColor);
            spriteBatch.DrawString(hudFont, "Arm: " + this.GetCurrentArmor(), new Vector2(armorx, playerStat_leftplacevert), ourHudColor);
            spriteBatch.DrawString(hudFont, "Dex: " + this.GetDexterity(), new Vector2(dexterityx, playerStat_leftplacevert), ourHudColor);
        }
        /// <summary>
        /// A 220-pixel box at the bottom left of the safe area, filled in proportion to base
        /// CurHealth over MaxHealth. The outline and background fade out as MenuAlpha rises.
        /// </summary>
        private void DrawHealthBar(SpriteBatch spriteBatch)
        {
            Rectangle sr = this.main.gameplayScreen.SafeRect;
            Rectangle healthRect = new Rectangle(sr.Left, this.main.gameplayScreen.SafeRect.Bottom - this.hudFont.LineSpacing, 220, this.hudFont.LineSpacing);
            // The gameplay screen's own outlined-box helper draws this, with outline size 2 and
            // shadow size 3.
            this.main.gameplayScreen.DrawOutlinedBox(spriteBatch, this.blank, healthRect, 2, 3, new Color(Color.Black, (1.0f - this.MenuAlpha)), new Color(Color.Yellow, (1.0f - this.MenuAlpha)));
            healthRect.Inflate(-2, -2);
            Color HealthBarColor = Color.White;
            // 3 of 10 gives 0.3, which is red. 6 of 10 gives 0.6, orange-red. 7 of 10 gives 0.7,
            // green.
            float HealthValue = (float)this.CurHealth / (float)this.MaxHealth;
            if (HealthValue < .31f) HealthBarColor = Color.Red;
            else if (HealthValue < .61f) HealthBarColor = Color.OrangeRed;
            else HealthBarColor = Color.Green;

            // After the two-pixel inset the inner width is 216, so half health fills 108 pixels.
            healthRect.Width = (int)(healthRect.Width * HealthValue);
            spriteBatch.Draw(this.blank, healthRect, HealthBarColor);
        }
        /// <summary>
        /// Returns an empty string when neither status is set. Weak is tested last, so it wins when
        /// both are set.
        /// </summary>
        private string GetHungerStatus()
        {
            string s = string.Empty;
            if (Hungry)
                s = "hungry";
            if (Weak)
                s = "weak";
            return s;
        }
        //Methods to return info about the player's current stats inlcuding its equipment
        public int GetCurHealth()
        {
            // Each getter from here on adds the equipped weapon's and armor's modifiers for one
            // stat to its base field, skipping an empty slot. For example, CurHealth 8 with an
            // armor Modifier_CurHealth of 2 gives 10. Only these two slots count here.
            int c = CurHealth;
            if (CurrentWeapon != null)
            {
                c += CurrentWeapon.Modifier_CurHealth;
            }
            if (CurrentArmor != null)
            {
                c += CurrentArmor.Modifier_CurHealth;
            }
            return c;
        }
        public int GetMaxHealth()
        {
            int c = MaxHealth;
            if (CurrentWeapon != null)
            {
                c += CurrentWeapon.Modifier_MaxHealth;
            }
            if (CurrentArmor != null)
            {
                c += CurrentArmor.Modifier_MaxHealth;
            }
            return c;
        }
        public int GetCurStrength()
        {
            int c = CurStrength;
            if (CurrentWeapon != null)
            {
                c += CurrentWeapon.Modifier_CurStrength;
            }
            if (CurrentArmor != null)
            {
                c += CurrentArmor.Modifier_CurStrength;
            }
            return c;

        }
        public int GetMaxStrength()
        {
            int c = MaxStrength;
            if (CurrentWeapon != null)
            {
                c += CurrentWeapon.Modifier_MaxStrength;
            }
            if (CurrentArmor != null)
            {
                c += CurrentArmor.Modifier_MaxStrength;
            }
            return c;
        }
        public int GetCurrentArmor()
        {
            // The armor total feeds DefenseIndex in combat and shows as "Arm" on the HUD. Starting
            // defense is 1, plus the leather armor's modifier.
            int c = CurDefense;
            if (CurrentArmor != null)
            {
                c += CurrentArmor.Modifier_CurDefense;
            }
            if (CurrentWeapon != null)
            {
                c += CurrentWeapon.Modifier_CurDefense;
            }
            return c;
        }
        public int GetMaxArmor()
        {
            int c = MaxDefense;
            if (CurrentArmor != null)
            {
                c += CurrentArmor.Modifier_MaxDefense;
            }
            if (CurrentWeapon != null)
            {
                c += CurrentWeapon.Modifier_MaxDefense;
            }
            return c;

        }
        public int GetDexterity()
        {
            int c = Agility;
            if (CurrentArmor != null)
            {
                c += CurrentArmor.Modifier_Dexterity;
            }
            if (CurrentWeapon != null)
            {
                c += CurrentWeapon.Modifier_Dexterity;
            }
            return c;
        }
        /// <summary>
        /// Draws a shadow box offset by ShadowSize with alpha capped at 0.3, then the background
        /// and four outline strips, both with alpha capped at 0.85. The outline strips lie inside
        /// the rectangle, so they take up OutlineSize pixels of its area.
        /// </summary>
        public void DrawOutlinedBox(SpriteBatch spriteBatch, Rectangle rectangle, int OutlineSize, int ShadowSize, Color BackgroundColor, Color OutlineColor, float alpha)
        {
            BackgroundColor = new Color(BackgroundColor, MathHelper.Min(0.85f, alpha));
            OutlineColor = new Color(OutlineColor, MathHelper.Min(0.85f, alpha));
            spriteBatch.Draw(this.blank, new Rectangle(rectangle.X + ShadowSize, rectangle.Y + ShadowSize, rectangle.Width, rectangle.Height), new Color(Color.Black, MathHelper.Min(0.3f, alpha)));
            spriteBatch.Draw(this.blank, rectangle, BackgroundColor);

            spriteBatch.Draw(this.blank, new Rectangle(rectangle.X, rectangle.Y, OutlineSize, rectangle.Height), OutlineColor);
            spriteBatch.Draw(this.blank, new Rectangle(rectangle.X + rectangle.Width - OutlineSize, rectangle.Y, OutlineSize, rectangle.Height), OutlineColor);
            spriteBatch.Draw(this.blank, new Rectangle(rectangle.X, rectangle.Y, rectangle.Width, OutlineSize), OutlineColor);
            spriteBatch.Draw(this.blank, new Rectangle(rectangle.X, rectangle.Y + rectangle.Height - OutlineSize, rectangle.Width, OutlineSize), OutlineColor);
        }


        /// <summary>
        /// One row of a tier table: an inclusive Min to Max range and the tier, ClampValue, it maps
        /// to.
        /// </summary>
        private struct StatIndex
        {
            public int Min;
            public int Max;
            public int ClampValue;
            public StatIndex(int min, int max, int value)
            {
                this.Min = min;
                this.Max = max;
                this.ClampValue = value;
            }
            /// <summary>
            /// Scans the rows in order and returns the ClampValue of the first row whose inclusive
            /// range contains the value, or 0 when none does. With the tables above, 15 falls in 13
            /// to 18 and gives 3.
            /// </summary>
            public static int GetValue(StatIndex[] index, int value)
            {
                int retValue = 0;
                for (int i = 0; i < index.Length; i++)
                {
                    if (value >= index[i].Min && value <= index[i].Max)
                    {
                        retValue = index[i].ClampValue;
                        break;
                    }
                }
                return retValue;
            }

        }

    }
}
