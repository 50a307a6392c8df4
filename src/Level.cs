/*
 * Builds, stores and draws one dungeon floor as a grid of Tile objects indexed [x, y]. A level
 * comes from one of several generators or, through NewLevel, from the background loader's finished
 * map or a random prefab map file. Each generator first clears the level's monsters, items and
 * staircases and rebuilds an empty grid, then paints room walls, floors, doors and passages into
 * it. Most generators end in DistributeItems, which places items, gold, food, a staircase and
 * skeleton sprites on free floor tiles; NewLevel can then add monsters and move the staircase if
 * the player cannot walk to it. Each tile's coveredBy mark and Visible flag decide what Draw
 * renders, as glyphs or sprites, around an eased camera. Initialize has to run before any level is
 * built, because generation and drawing read the Main instance and the stores it hands over.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using SpriteSheetRuntime;
using System.IO;

namespace rogue
{
    /// <summary>
    /// Draw is a plain public method called by its owner. It calls SpriteBatch.Draw without Begin
    /// or End, so it must run between the caller's Begin and End.
    /// </summary>
    public class Level : GameComponent
    {

        /// <summary>
        /// Grid size copied from Map's values when the object is built. TileIsSafe's bounds tests
        /// and the size of the tiles array use these copies.
        /// </summary>
        public int LevelXsize = Map.LevelXsize;
        public int LevelYsize = Map.LevelYsize;
        /// <summary>
        /// Depth number that scales item choice, gold count and gold value in DistributeItems.
        /// </summary>
        public int CURRENT_LEVEL = 1;

        /// <summary>
        /// Staircases of the current level. CreateStaircases adds one per DistributeItems call, and
        /// the generators clear the list first.
        /// </summary>
        public List<Staircase> staircases = new List<Staircase>();

        /// <summary>
        /// Seeded from the tick count in the constructor; generation draws from both this generator
        /// and main.random.
        /// </summary>
        Random random;
        /// <summary>
        /// Passage cells recorded by the recursive and door-to-door generators and by LoadMap; they
        /// are stamped onto the grid as Passage tiles after generation.
        /// </summary>
        public List<Passage> passages = new List<Passage>();
        /// <summary>
        /// Style indexes picked per level by GetNewWallAndFloorIndex. In colour sprite mode, Draw
        /// appends index + 1 to the floor and wall sprite names, and a PassageIndex under 4 draws
        /// passages with a floor sprite.
        /// </summary>
        private int FloorIndex;
        private int WallIndex;
        private int PassageIndex;

        /// <summary>
        /// When true, NewLevel follows loading with monsters, the staircase reachability check and
        /// a refresh of tile marks.
        /// </summary>
        public bool CheckStairs = true;

        /// <summary>
        /// Bounds for GetRoomSizePosition's Random.Next calls. The upper bounds are excluded, so
        /// rooms start at x 0..89 and y 0..59.
        /// </summary>
        private int RoomPositionX_Min;
        private int RoomPositionX_Max = 90;
        private int RoomPositionY_Min;
        private int RoomPositionY_Max = 60;



        /// <summary>
        /// Width and height each come out 4..9, since Next never returns its upper bound of 10.
        /// </summary>
        private int RoomPositionWidth_Min = 4;
        private int RoomPositionWidth_Max = 10;
        private int RoomPositionHeight_Min = 4;
        private int RoomPositionHeight_Max = 10;

        /// <summary>
        /// Rectangles of the level's rooms. GetRoomSizePosition and CreateRoomAtPassage add to it,
        /// and this list drives room lighting in SetTilesVisible, door placement and staircase
        /// relocation.
        /// </summary>
        public List<Room> rooms = new List<Room>();
        /// <summary>
        /// Doors with their room rectangle and outward direction. AddDoors fills it in
        /// NewLevelFunc, LoadMap reads it from a map file, and NewLevel can take the background
        /// loader's list.
        /// </summary>
        public List<Door> doors = new List<Door>();

        private Vector2 curOffset = Vector2.Zero;

        private ScreenManager screenManager;
        private ContentManager content;

        /// <summary>
        /// The level grid, indexed [x, y] and sized LevelXsize by LevelYsize. InitTiles replaces it
        /// with new Tile objects, so references taken before a new level still point at the old
        /// grid.
        /// </summary>
        public Tile[,] tiles;
        /// <summary>
        /// Colour and monochrome sprite sheets, loaded and recoloured once in Initialize; Draw
        /// picks one by the colour mode.
        /// </summary>
        private SpriteSheet spriteSheet_Sprites;
        private SpriteSheet spriteSheet_MonoSprites;

        /// <summary>
        /// Item and monster stores taken from Main in Initialize; every generator empties their
        /// level lists before building.
        /// </summary>
        public StaticItems staticItems;
        public StaticMonsters staticMonsters;
        /// <summary>
        /// Sprite decorations placed by GenerateSkeletons, which builds a new list each time; Draw
        /// paints them between a tile's ground and whatever covers it.
        /// </summary>
        public List<Skeleton> skeletons = new List<Skeleton>();

        /// <summary>
        /// Supplies main.random, the player, the radial menu state and the scale that Draw reads.
        /// </summary>
        private Main main;

        /// <summary>
        /// Generator object of the last NewLevel_hard level. AddPassages reads its door list, so it
        /// must be set before AddPassages runs, and SetTilesVisible lights its rooms while it is
        /// non-null.
        /// </summary>
        public map2 curMap;

        /// <summary>
        /// Number of RandomVelocity calls since NewPassageVelocity last reset it; past five,
        /// RandomVelocity returns null.
        /// </summary>
        public int numberOfRandomVelocityTries = 0;


        /// <summary>
        /// Room budget shared by every level of CreateRoomAndPassages' recursion. Each accepted
        /// passage end spends one, and a new room is made only while some budget remains, which
        /// bounds the recursion.
        /// </summary>
        public int NumberOfRooms = 0;
        /// <summary>
        /// Set only for the span of NewLevel(bool), so NewLevel skips the background loader's map
        /// and loads a prefab map.
        /// </summary>
        private bool ForceLoadPreloadedLevel = false;

        /// <summary>
        /// Camera state for Draw: offset is the pixel shift applied to every tile this frame, and
        /// prevOffset is the point the current ease starts from.
        /// </summary>
        private Vector2 offset = Vector2.Zero;
        private Vector2 prevOffset = Vector2.Zero;
        /// <summary>
        /// Handoff between CanJoinUpAhead, which sets it to the number of steps before the target
        /// it found, and MakePassage, which digs that many tiles. MakePassage must follow a true
        /// result of CanJoinUpAhead for the same door.
        /// </summary>
        private int nPassageLength = 0;

        /// <summary>
        /// Floor and wall indexes fall in 0..3 and the passage index in 0..4, since Next excludes
        /// its upper bound. PassageIndex 4 is the only value that keeps the passage sprite.
        /// </summary>
        private void GetNewWallAndFloorIndex()
        {
            FloorIndex = main.random.Next(0, 4);
            WallIndex = main.random.Next(0, 4);
            PassageIndex = main.random.Next(0, 5);
        }

        /// <summary>
        /// Only stores the screen manager and seeds the local generator. Sprite sheets and the item
        /// and monster stores arrive in Initialize, which must run before any level is built or
        /// drawn.
        /// </summary>
        public Level(Game game, ScreenManager sc) : base(game)
        {
            random = new Random(Environment.TickCount);
            screenManager = sc;
        }

        public void Initialize(ContentManager cnt, Main m)
        {
            content = cnt;
            staticItems = m.staticItems;
            staticMonsters = m.staticMonsters;
            // main must be set before any generator runs, since many steps draw numbers from
            // main.random and read main.player.
            main = m;


            // The sheets are recoloured in place below, so each level loads fresh copies through a
            // content manager of its own: the shared one would hand back the sheets an earlier
            // game (or the demo) has already processed, and the stair would invert again.
            ContentManager sheets = new ContentManager(content.ServiceProvider, content.RootDirectory);
            spriteSheet_Sprites = sheets.Load<SpriteSheet>("SpriteSheet_lowbitSprites");
            spriteSheet_MonoSprites = sheets.Load<SpriteSheet>("SpriteSheet_monoSprites");

            // Pure black and this one background colour become fully transparent. Every pixel is
            // visited, so this runs once at load and not per frame.
            AddMasksToSpriteSheet(spriteSheet_Sprites);
            // Masking runs before the monochrome pass. That pass only rewrites pixels with alpha
            // above zero, so it leaves every pixel made transparent here untouched.
            AddMasksToSpriteSheet(spriteSheet_MonoSprites);
            RemoveColorFromSpriteSheet(spriteSheet_MonoSprites);
        }

        private void AddMasksToSpriteSheet(SpriteSheet sheet)
        {
            // The sheet is read and written whole: a call per pixel is very slow off the
            // game's own thread, where the demo builds its level.
            Color[] pixels = new Color[sheet.Texture.Width * sheet.Texture.Height];
            // Pixels come back row by row, so the pixel at (x, y) sits at index y * Width + x; in
            // a 256-wide sheet, (3, 2) is index 515.
            sheet.Texture.GetData<Color>(pixels);
            for (int x = 0; x < sheet.Texture.Width; x++)
                for (int y = 0; y < sheet.Texture.Height; y++)
                {
                    // Color is a value type, so c is a copy of the array element, and the edits
                    // only take effect when it is written back below.
                    Color c = pixels[y * sheet.Texture.Width + x];


                    if (c.R == 0 && c.B == 0 && c.G == 0)
                        c.A = 0;

                    if (c.R == 71 && c.G == 108 && c.B == 108)
                        c.A = 0;

                    pixels[y * sheet.Texture.Width + x] = c;
                }
            // Writing the whole array back replaces the texture's pixel data in one upload.
            sheet.Texture.SetData<Color>(pixels);
        }

        /// <summary>
        /// Turns every visible pixel pure black or pure white by its brightest channel, with the
        /// two swapped inside the "stair" sprite's rectangle. For example, (200, 40, 40) has a
        /// brightest channel of 200, above 128, so it becomes white, or black inside the stair
        /// rectangle; (100, 120, 90) tops out at 120 and becomes black.
        /// </summary>
        private void RemoveColorFromSpriteSheet(SpriteSheet sheet)
        {
            Color[] pixels = new Color[sheet.Texture.Width * sheet.Texture.Height];
            sheet.Texture.GetData<Color>(pixels);
            for (int x = 0; x < sheet.Texture.Width; x++)
                for (int y = 0; y < sheet.Texture.Height; y++)
                {
                    bool isStair = false;
                    // Contains excludes the rectangle's right and bottom edges, so pixels at x =
                    // Right or y = Bottom are not inverted.
                    if (sheet.SourceRectangle("stair").Contains(x, y))
                    {
                        isStair = true;
                    }

                    Color c = pixels[y * sheet.Texture.Width + x];

                    // Pixels that are already transparent keep their colour, so the masked
                    // background and black stay as the mask pass left them.
                    if (c.A > 0)
                    {
                        byte b = Math.Max(Math.Max(c.R, c.G), c.B);
                        // A brightest channel of exactly 128 counts as dark.
                        if (b > 128)
                            b = 1;
                        else
                            b = 0;


                        if (isStair)
                        {
                            if (b == 1)
                                b = 0;
                            else if (b == 0)
                                b = 1;
                        }

                        // Alpha is left as it was, so partly transparent edge pixels keep their
                        // partial transparency in black or white.
                        c.R = (byte)(b * 255);
                        c.G = (byte)(b * 255);
                        c.B = (byte)(b * 255);



                        pixels[y * sheet.Texture.Width + x] = c;
                    }
                }
            sheet.Texture.SetData<Color>(pixels);
        }

        /// <summary>
        /// Draws points until one lands on the room's border but not on one of its four corners,
        /// then pairs it with the outward unit vector from ComputePassageDirection, packed as (x,
        /// y, dx, dy). Each miss recurses. A 6 by 4 room offers 7 by 5 = 35 points, of which 2*5 +
        /// 2*3 = 16 are non-corner border points, so fewer than half the draws succeed.
        /// </summary>
        private Vector4 GetRandomPassageStartPosition(Rectangle room)
        {
            // Random.Next excludes its upper bound, so X runs from room.X to room.X + Width, the
            // right side that ComputePassageDirection and the corner tests below use.
            Vector2 v = new Vector2(main.random.Next(room.X, room.X + room.Width + 1), (main.random.Next(room.Y, room.Y + room.Height + 1)));

            // A point is on the border when it lies on the first or last row or column of the
            // drawn range; interior points are drawn again.
            if (v.X == room.X || v.X == room.X + room.Width || v.Y == room.Y || v.Y == room.Y + room.Height)
            {
                if (v.X != room.X || v.Y != room.Y) //top left
                {
                    if (v.X != room.X || v.Y != room.Y + room.Height) //bottom left
                    {
                        if (v.X != room.X + room.Width || v.Y != room.Y) //top right
                        {
                            if (v.X != room.X + room.Width || v.Y != room.Y + room.Height) //bottom right
                            {
                                // Only a non-corner border point reaches here, so exactly one of
                                // ComputePassageDirection's four tests holds and the vector has
                                // length one.
                                Vector2 force = ComputePassageDirection(room, v);
                                return new Vector4(v.X, v.Y, force.X, force.Y);
                            }
                            else
                                return GetRandomPassageStartPosition(room);
                        }
                        else
                            return GetRandomPassageStartPosition(room);
                    }
                    else
                        return GetRandomPassageStartPosition(room);
                }
                else
                    return GetRandomPassageStartPosition(room);

            }
            else
                return GetRandomPassageStartPosition(room);
        }

        /// <summary>
        /// Adds -1 or +1 per axis for each side the position lies on. A side point gives one axis
        /// step, a corner would give a diagonal such as (-1, -1), and an interior point gives zero.
        /// The right and bottom sides are taken at X + Width and Y + Height.
        /// </summary>
        private Vector2 ComputePassageDirection(Rectangle alignedRoom, Vector2 position)
        {
            Vector2 direction = Vector2.Zero;

            if (position.X == alignedRoom.X)
            {
                //on the left side
                direction.X--;
            }

            if (position.X == alignedRoom.X + alignedRoom.Width)
            {
                //on the right side;
                direction.X++;
            }

            if (position.Y == alignedRoom.Y)
            {
                //on the upper;
                direction.Y--;
            }

            if (position.Y == alignedRoom.Y + alignedRoom.Height)
            {
                //on the lower;
                direction.Y++;
            }

            return direction;
        }

        /// <summary>
        /// Records the cell only; the grid is not touched until the caller stamps passages. Nothing
        /// checks for duplicates, so the same cell can be listed more than once.
        /// </summary>
        private void CreatePassage(Vector2 position)
        {
            Passage p = new Passage();
            p.position = position;
            passages.Add(p);
        }

        //returns NULL if could not get a velocity.
        private Vector2? NewPassageVelocity(Vector2 position)
        {
            // Resets the try counter, then asks RandomVelocity for one new unit step; a null from
            // it is passed on.
            numberOfRandomVelocityTries = 0;
            Vector2? NewVelocity = RandomVelocity();

            if (NewVelocity != null)
            {
                Vector2 velocity = (Vector2)NewVelocity;
                position += velocity;
                return NewVelocity;
            }

            return null;
        }


        /// <summary>
        /// Maps Next(0, 5), which gives 0..4, to the four unit steps. Because 0 is raised to 1, a
        /// step of -1 in X comes from both 0 and 1 and is picked two times in five; each of the
        /// other three steps is picked one time in five.
        /// </summary>
        private Vector2? RandomVelocity()
        {
            numberOfRandomVelocityTries++;
            if (numberOfRandomVelocityTries > 5)
            {
                return null;
            }

            Vector2 velocity = Vector2.Zero;

            int rand = main.random.Next(0, 5);

            if (rand < 1)
                rand = 1;

            if (rand > 4)
                rand = 4;

            switch (rand)
            {
                case 1:
                    velocity.X--;
                    break;

                case 2:
                    velocity.X++;
                    break;
                case 3:
                    velocity.Y--;
                    break;

                case 4:
                    velocity.Y++;
                    break;

            }

            return velocity;
        }

        /// <summary>
        /// Grows the level outward from a room. Each of 3..7 passages leaves from a random border
        /// point, runs two cells straight, then takes 2..4 legs of 1..9 cells, turning to a random
        /// step after each leg. Nine times in ten, a finished passage spends one room from
        /// NumberOfRooms and, while budget is left, ends in a new room that recurses. The shared
        /// budget is what stops the recursion, since each new room opens 3..7 more passages.
        /// </summary>
        private void CreateRoomAndPassages(Rectangle firstRoom)
        {
            int numberOfPassagesToCreate = main.random.Next(3, 8);

            for (int i = 0; i < numberOfPassagesToCreate; i++)
            {
                Vector4 v = GetRandomPassageStartPosition(firstRoom);
                Vector2 position = new Vector2(v.X, v.Y);
                Vector2 velocity = new Vector2(v.Z, v.W);

                // The first two cells and the whole first leg follow the outward direction, so the
                // first turn comes no sooner than three cells from the border.
                position += velocity;
                CreatePassage(position);

                position += velocity;
                CreatePassage(position);

                int numberOfDirection = random.Next(2, 5);
                bool breakLoop = false;

                for (int j = 0; j < numberOfDirection; j++)
                {
                    int randomLength = main.random.Next(1, 10);
                    for (int k = 0; k < randomLength; k++)
                    {
                        position += velocity;
                        CreatePassage(position);
                    }

                    // After each leg the step is replaced; any of the four directions can come up,
                    // including the one just walked or its reverse.
                    Vector2? nextVelocity = NewPassageVelocity(position);
                    if (nextVelocity != null)
                    {
                        velocity = (Vector2)nextVelocity;
                    }
                    else
                    {
                        breakLoop = true;
                        break;
                    }
                }

                if (!breakLoop)
                {
                    // rand under 9 means 0..8 out of 0..9, so nine passage ends in ten spend room
                    // budget; the tenth ends without a room.
                    int rand = main.random.Next(0, 10);
                    if (rand < 9)
                    {
                        NumberOfRooms--;
                        if (NumberOfRooms > 0)
                        {
                            // The new room is placed at the passage's last cell and becomes the
                            // origin of the next recursion level.
                            Rectangle nextRoom = CreateRoomAtPassage(position, velocity);
                            CreateRoomAndPassages(nextRoom);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Draws a width and height of 6..19. On the axis the passage moves along, it halves that
        /// size and shifts the room back by the halved amount. For example, an end at (40, 20)
        /// moving (1, 0) with a drawn width of 14 gets width 7 and a left edge at 33, while y stays
        /// 20 because the Y step is zero. Unlike GetRoomSizePosition, it accepts the rectangle as
        /// drawn; the painting pass only touches grid cells.
        /// </summary>
        private Rectangle CreateRoomAtPassage(Vector2 position, Vector2 velocity)
        {
            int width = main.random.Next(6, 20);
            int height = main.random.Next(6, 20);

            int startX = (int)position.X;
            // The assignment inside the expression halves width as well, so the room is half as
            // long on that axis and the shift equals its new width.
            if (velocity.X != 0)
                startX = startX - (width = width / 2);


            int startY = (int)position.Y;
            if (velocity.Y != 0)
                startY = startY - (height = height / 2);



            Rectangle room = new Rectangle(startX, startY, width, height);

            Room r = new Room();
            r.sizePosition = room;
            rooms.Add(r);
            return room;
        }

        /// <summary>
        /// Builds a level of rooms joined by random-walk passages. It clears the level, sets a room
        /// budget, grows everything from one placed room, stamps the recorded passage cells, then
        /// paints every room over them. The room pass runs last, so room floors and walls replace
        /// any passage cell that falls inside a room. No items, staircase or monsters are placed
        /// here.
        /// </summary>
        public void NewLevel_recursive()
        {
            staticMonsters.levelMonsters.Clear();
            staticItems.levelItems.Clear();

            staircases.Clear();


            InitTiles();
            rooms.Clear();
            doors.Clear();
            passages.Clear();

            // Next(6, 12) gives a budget of 6..11 rooms; the first room, placed below, does not
            // spend from it.
            NumberOfRooms = main.random.Next(6, 12);

            // GetRoomSizePosition both picks the first room and adds it to rooms, so the room pass
            // below paints it too.
            Rectangle r = GetRoomSizePosition();
            CreateRoomAndPassages(r);

            // Passage cells off the grid are dropped by SetTile.
            foreach (Passage p in passages)
            {
                SetTile((int)p.position.X, (int)p.position.Y, TileType.Passage);
            }



            foreach (Room r2 in rooms)
            {
                // Every tile is tested against every room, so the pass costs the number of rooms
                // times the number of grid cells.
                foreach (Tile tile in tiles)
                {
                    if (r2.sizePosition.Contains((int)tile.position.X, (int)tile.position.Y))
                    {
                        tile.tileType = TileType.Floor;
                        // Contains excludes Right and Bottom, so walls go on X and X + Width - 1;
                        // a room at x 10 of width 6 gets vertical walls at x 10 and 15. The
                        // horizontal test runs second, so corners end up HorizontalWall.
                        if (tile.position.X == r2.sizePosition.X ||
                            tile.position.X == r2.sizePosition.X + r2.sizePosition.Width - 1)
                            tile.tileType = TileType.VerticalWall;

                        if (tile.position.Y == r2.sizePosition.Y ||
                            tile.position.Y == r2.sizePosition.Y + r2.sizePosition.Height - 1)
                            tile.tileType = TileType.HorizontalWall;
                    }
                }
            }
        }

        /// <summary>
        /// Loads a prefab map by running NewLevel with ForceLoadPreloadedLevel set, then clears the
        /// flag again.
        /// </summary>
        public void NewLevel(bool ForcePreloadedLevel)
        {
            ForceLoadPreloadedLevel = true;
            NewLevel();
            ForceLoadPreloadedLevel = false;
        }

        /// <summary>
        /// Picks new tile styles, then takes the background loader's finished map when one is ready
        /// and no prefab is forced, or else loads a random prefab map; an exception in either path
        /// falls back to a prefab map. With CheckStairs set, it then adds monsters, moves the
        /// staircase when the player cannot reach it and refreshes tile marks. Any exception in
        /// that second step is swallowed, leaving the level as far as it got.
        /// </summary>
        public void NewLevel()
        {
            GetNewWallAndFloorIndex();

            try
            {

                if (ThreadedLevelLoader.IsLoaded && !ForceLoadPreloadedLevel)
                {
                    // The loader's thread is stopped before its map is read; StartThread below
                    // runs it again once IsLoaded has been cleared.
                    ThreadedLevelLoader.Kill();

                    staticMonsters.levelMonsters.Clear();
                    staticItems.levelItems.Clear();

                    staircases.Clear();


                    InitTiles();
                    rooms.Clear();
                    doors.Clear();
                    passages.Clear();

                    Tile[,] t;
                    // Tiles, rooms and doors are read together under the lock on the loader's map
                    // object. rooms and doors then refer to the loader's own list objects, and
                    // passages stays empty.
                    lock (ThreadedLevelLoader.map)
                    {
                        t = ThreadedLevelLoader.map.tiles;
                        rooms = ThreadedLevelLoader.map.rooms;
                        doors = ThreadedLevelLoader.map.doors;
                    }

                    tiles = t;

                    // Items, gold, food, staircase and skeletons are placed on the new grid;
                    // monsters come later, in the CheckStairs step.
                    DistributeItems(null);

                    // With IsLoaded cleared, the next NewLevel call loads a prefab map unless the
                    // flag has been set true again by then.
                    ThreadedLevelLoader.IsLoaded = false;
                    ThreadedLevelLoader.StartThread();
                }
                else
                {
                    LoadPrefabMap();
                }

                HaveSavedLevel = false;
            }
            catch (Exception)
            {
                LoadPrefabMap();

                HaveSavedLevel = false;
            }

            try
            {
                // AddMonsters runs before the reachability check, so that check can delete any
                // monster placed closer than 10 to the player.
                if (CheckStairs)
                {
                    AddMonsters();
                    CheckIfStaircaseIsReachable();
                    UpdateItemTiles();
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Reveals every grid cell in the rectangle, with the right and bottom edges excluded;
        /// cells outside the grid are skipped.
        /// </summary>
        private void SetRectangleOfTilesVisible(Rectangle rect)
        {
            for (int x = rect.Left; x < rect.Right; x++)
            {
                for (int y = rect.Top; y < rect.Bottom; y++)
                {
                    if (TileIsSafe(x, y))
                    {
                        tiles[x, y].Visible = true;
                    }
                }
            }


        }

        /// <summary>
        /// Bounds test on unrounded coordinates. 99.5 passes when LevelXsize is 100 and later casts
        /// down to 99, while -0.5 fails even though its cast would be 0.
        /// </summary>
        public bool TileIsSafe(float x, float y)
        {
            if (x >= 0 && x < LevelXsize &&
                y >= 0 && y < LevelYsize)
            {
                return true;
            }

            return false;
        }

        public bool TileIsSafe(int x, int y)
        {
            if (x >= 0 && x < LevelXsize &&
                y >= 0 && y < LevelYsize)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Copies position, type, visibility and cover mark from each listed tile into the grid
        /// tile at its position, which InitTiles must already have created. Tiles outside the grid
        /// are dropped, and when two entries share a position the later one wins.
        /// </summary>
        public void ToTileArray(List<Tile> tileList)
        {
            foreach (Tile til in tileList)
            {
                if (TileIsSafe(til.position.X, til.position.Y))
                {
                    tiles[(int)til.position.X, (int)til.position.Y].position = til.position;
                    tiles[(int)til.position.X, (int)til.position.Y].tileType = til.tileType;
                    tiles[(int)til.position.X, (int)til.position.Y].Visible = til.Visible;
                    tiles[(int)til.position.X, (int)til.position.Y].coveredBy = til.coveredBy;
                }
            }

        }

        /// <summary>
        /// Returns the grid's own Tile objects in the order C# walks a two-dimensional array, last
        /// index fastest: (0,0), (0,1), (0,2) and so on down column 0 before column 1.
        /// </summary>
        public List<Tile> TileArrayToList()
        {
            List<Tile> t = new List<Tile>();

            foreach (Tile til in tiles)
            {
                t.Add(til);
            }

            return t;
        }

        /// <summary>
        /// Clears the level, loads one file picked at random from the maps folder under the content
        /// root next to the executable, and distributes items on it. With no files, Next(0, 0)
        /// returns 0 and reading index 0 of the empty list throws.
        /// </summary>
        private void LoadPrefabMap()
        {
            staticMonsters.levelMonsters.Clear();
            staticItems.levelItems.Clear();
            staircases.Clear();
            InitTiles();
            rooms.Clear();
            doors.Clear();
            passages.Clear();

            // Directory.GetFiles returns names in no promised order; since the pick below is
            // random, the order does not matter.
            ICollection<string> files = Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, content.RootDirectory, "maps"));
            List<string> fileList = new List<string>();

            foreach (string s in files)
            {
                fileList.Add(s);
            }
            // Next excludes its upper bound, so any file, the last one too, can be picked.
            int randIndex = random.Next(0, fileList.Count);

            LoadMap(fileList[randIndex]);

            files = null;
            fileList = null;

            DistributeItems(null);
        }

        /// <summary>
        /// Reads a little-endian binary map. It starts with an Int32 tile count, then per tile
        /// Int32 x, Int32 y and one type byte (9 bytes). Next comes an Int32 room count with x, y,
        /// width and height per room (16 bytes each), then an Int32 passage count with x and y (8
        /// bytes each). Last is an Int32 door count; each door holds position, room rectangle and
        /// direction as eight Int32 values (32 bytes). A whole 100 by 60 grid takes 4 + 6000 * 9 =
        /// 54004 bytes before the room section.
        /// </summary>
        private void LoadMap(string filename)
        {
            int start = Environment.TickCount;

            FileStream fs = File.OpenRead(filename);
            BinaryReader r = new BinaryReader(fs);

            int tileCount = r.ReadInt32();
            List<Tile> readTiles = new List<Tile>();
            for (int i = 0; i < tileCount; i++)
            {
                Tile newTile = new Tile();
                newTile.position.X = r.ReadInt32();
                newTile.position.Y = r.ReadInt32();
                // The type byte is cast straight to TileType, so the file must use the enum's
                // numeric values.
                newTile.tileType = (TileType)r.ReadByte();
                readTiles.Add(newTile);
            }

            // ToTileArray also writes Visible and coveredBy from these newly built tiles, so every
            // listed cell takes a new Tile's values for them.
            ToTileArray(readTiles);
            readTiles = null;


            // Rooms, passages and doors are appended to the lists LoadPrefabMap has just cleared.
            int roomCount = r.ReadInt32();
            for (int i = 0; i < roomCount; i++)
            {
                Room newRoom = new Room();
                newRoom.sizePosition.X = r.ReadInt32();
                newRoom.sizePosition.Y = r.ReadInt32();
                newRoom.sizePosition.Width = r.ReadInt32();
                newRoom.sizePosition.Height = r.ReadInt32();
                rooms.Add(newRoom);
            }

            int passageCount = r.ReadInt32();
            for (int i = 0; i < passageCount; i++)
            {
                Passage newPass = new Passage();
                newPass.position.X = r.ReadInt32();
                newPass.position.Y = r.ReadInt32();
                passages.Add(newPass);
            }

            int doorCount = r.ReadInt32();
            for (int i = 0; i < doorCount; i++)
            {
                Door newDoor = new Door();
                newDoor.position.X = r.ReadInt32();
                newDoor.position.Y = r.ReadInt32();
                newDoor.room.X = r.ReadInt32();
                newDoor.room.Y = r.ReadInt32();
                newDoor.room.Width = r.ReadInt32();
                newDoor.room.Height = r.ReadInt32();

                newDoor.dir.X = r.ReadInt32();
                newDoor.dir.Y = r.ReadInt32();

                doors.Add(newDoor);
            }

            r.Close();
            fs.Close();
            fs.Dispose();

            int end = Environment.TickCount;

            // TickCount is in milliseconds, so this prints the load time in ms.
            Console.WriteLine("Time to load prefad map: " + (end - start).ToString());
        }




        /// <summary>
        /// Builds a level of 10..19 separate rooms joined by door-to-door paths. Rooms are painted
        /// first, then two or more doors are cut into each. Each door is then joined by a path
        /// search to one other door picked at random, and path cells become passages. The listed
        /// passages and finally the doors are stamped, so a door wins where a path ends on one.
        /// </summary>
        public void NewLevelFunc()
        {
            staticMonsters.levelMonsters.Clear();
            staticItems.levelItems.Clear();

            staircases.Clear();


            InitTiles();
            rooms.Clear();
            doors.Clear();
            passages.Clear();

            int RoomsToMake = random.Next(10, 20);

            for (int i = 0; i < RoomsToMake; i++)
            {
                // GetRoomSizePosition retries until the rectangle misses all earlier rooms and
                // fits the grid, and it adds the result to rooms.
                Rectangle r = GetRoomSizePosition();

                for (int wx = 0; wx < r.Width; wx++)
                {
                    for (int wy = 0; wy < r.Height; wy++)
                    {
                        int x = wx + r.X;
                        int y = wy + r.Y;


                        // Rows are tested first, so the four corners become HorizontalWall.
                        if (wy == 0 || wy == r.Height - 1)
                        {
                            SetTile(x, y, TileType.HorizontalWall);
                        }
                        else if (wx == 0 || wx == r.Width - 1)
                        {
                            SetTile(x, y, TileType.VerticalWall);
                        }
                        else
                        {
                            SetTile(x, y, TileType.Floor);
                        }
                    }
                }
            }

            // AddDoors runs only after every room is painted, because it scans the grid for wall
            // tiles.
            foreach (Room room in rooms)
            {
                AddDoors(room.sizePosition);
            }


            for (int doorIndex = 0; doorIndex < doors.Count; doorIndex++)
            {
                Door d = doors[doorIndex];
                if (d != null)
                {
                    if (!d.Connected)
                    {
                        // The loop redraws until the pick is another door. AddDoors leaves at
                        // least two doors per room, so another door always exists.
                        int rand = random.Next(0, doors.Count);
                        while (rand == doorIndex)
                        {
                            rand = random.Next(0, doors.Count);
                        }

                        // The grid is rebuilt per door because each earlier path changes which
                        // cells are open. Only Empty, Door and PassageJunction cells are walkable,
                        // so a path cannot cut through rooms or run along plain Passage cells.
                        Node[,] nodes = new Node[LevelXsize, LevelYsize];

                        for (int x = 0; x < LevelXsize; x++)
                        {
                            for (int y = 0; y < LevelYsize; y++)
                            {
                                TileType t = TileType.Empty;
                                t = GetTileFromPosition(new Vector2(x, y)).tileType;

                                bool available = false;
                                if (t == TileType.Empty || t == TileType.Door || t == TileType.PassageJunction)
                                {
                                    available = true;
                                }

                                nodes[x, y] = new Node(available, false);
                            }
                        }

                        PathFinder pf = new PathFinder(nodes);
                        // The search runs from this door to the picked door; an empty result
                        // leaves the door unjoined.
                        List<Node> path = pf.SearchPath((int)d.position.X, (int)d.position.Y, (int)doors[rand].position.X, (int)doors[rand].position.Y);

                        if (path.Count > 0)
                        {
                            foreach (Node n in path)
                            {
                                Passage p = new Passage();
                                p.position = new Vector2(n.Parent.X, n.Parent.Y);
                                passages.Add(p);
                                // NextDouble above 0.9 happens about one time in ten; those cells
                                // become PassageJunction, which later searches may cross.
                                double rand2 = random.NextDouble();
                                if (rand2 > 0.9)
                                {
                                    SetTile(n.Parent.X, n.Parent.Y,
                                        TileType.PassageJunction);
                                }
                                else
                                {
                                    SetTile(n.Parent.X, n.Parent.Y,
                                        TileType.Passage);
                                }
                            }
                        }
                    }
                }
            }

            foreach (Passage p in passages)
            {
                SetTile((int)p.position.X, (int)p.position.Y, TileType.Passage);
            }

            // Doors are stamped after passages, so a path cell that lands on a door keeps the Door
            // type.
            foreach (Door d in doors)
            {
                SetTile((int)d.position.X, (int)d.position.Y, TileType.Door);
            }

            DistributeItems(null);
        }

        private void ConnectDoor(Door d, Door d2)
        {
        }

        /// <summary>
        /// Clears the level, paints one room with walls and floor, then calls GetEdge on the grid.
        /// </summary>
        public void NewLevel_blank()
        {
            staticMonsters.levelMonsters.Clear();
            staticItems.levelItems.Clear();

            staircases.Clear();


            InitTiles();
            rooms.Clear();
            doors.Clear();
            passages.Clear();

            // The room is laid on the empty grid, so GetEdge has walls to find.
            Rectangle room = GetRoomSizePosition();
            for (int x = room.Left; x < room.Right; x++)
                for (int y = room.Top; y < room.Bottom; y++)
                    SetTile(x, y, y == room.Top || y == room.Bottom - 1 ? TileType.HorizontalWall
                        : x == room.Left || x == room.Right - 1 ? TileType.VerticalWall : TileType.Floor);
            GetEdge();

            int numberOfPasses = random.Next(1, 4);
            for (int i = 0; i < numberOfPasses; i++)
            {
                int numberOfSteps = random.Next(1, 5);
                for (int j = 0; j < numberOfSteps; j++)
                {
                }
            }
        }

        /// <summary>
        /// Picks random cells until one is a wall or passage whose neighbour in a random direction
        /// is Empty. It returns that cell with the direction pointing into the empty neighbour,
        /// recursing on each miss.
        /// </summary>
        private PosDir GetEdge()
        {
            int x = random.Next(0, LevelXsize);
            int y = random.Next(0, LevelYsize);

            if (!TileIsSafe(x, y))
                return GetEdge();


            // Next(1, 4) gives 1..3, cast straight to directions.
            directions d = (directions)random.Next(1, 4);
            Vector2 direction = Vector2.Zero;

            if (tiles[x, y].tileType == TileType.HorizontalWall ||
                tiles[x, y].tileType == TileType.VerticalWall ||
                tiles[x, y].tileType == TileType.Passage)
            {
                Vector2 thisDir = Vector2FromDirections(d);

                Vector2 checkTile = new Vector2(x, y) + thisDir;
                Tile t = GetTileFromPosition(checkTile);

                // GetTileFromPosition returns null off the grid, so a wall on the grid's edge
                // facing outward is rejected.
                if (t != null && t.tileType == TileType.Empty)
                {
                    return new PosDir()
                    {
                        dir = thisDir,
                        pos = new Vector2(x, y)
                    };
                }
                else
                {
                    return GetEdge();
                }
            }
            else
            {
                return GetEdge();
            }
        }

        /// <summary>
        /// Truncating lookup: returns the tile at the cast coordinates, or null outside the grid.
        /// </summary>
        public Tile GetTileFromPosition(Vector2 pos)
        {
            if (TileIsSafe(pos.X, pos.Y))
            {
                return tiles[(int)pos.X, (int)pos.Y];
            }

            return null;
        }


        /// <summary>
        /// North is +Y and south is -Y here, the same mapping that ConvertDirection, CanJoinUpAhead
        /// and GetDirections use; any other member gives the zero vector.
        /// </summary>
        private Vector2 Vector2FromDirections(directions d)
        {
            Vector2 v = Vector2.Zero;

            switch (d)
            {
                case directions.east:
                    v = new Vector2(1, 0);
                    break;

                case directions.north:
                    v = new Vector2(0, 1);
                    break;

                case directions.south:
                    v = new Vector2(0, -1);
                    break;

                case directions.west:
                    v = new Vector2(-1, 0);
                    break;

                default:
                    break;
            }

            return v;
        }

        /// <summary>
        /// Builds a level from map2's generated grid and refines it. Rooms of type 1 are walled,
        /// then passages are dug from the generator's doors towards what lies ahead. Rooms left
        /// with no passage beside them are erased and dropped from the generator's list, and
        /// further passage rounds follow. Each Door tile then digs a short or long passage, and
        /// passage cells just inside type-1 rooms turn into doors.
        /// </summary>
        public void NewLevel_hard()
        {
            staticMonsters.levelMonsters.Clear();
            staticItems.levelItems.Clear();

            staircases.Clear();


            InitTiles();


            map2 map = new map2(LevelXsize, LevelYsize);
            map.build();

            // curMap has to be set before AddPassages, which reads curMap's doors.
            curMap = map;

            //put floors

            for (int x = 0; x < map.gameMap.GetLength(0); x++)
            {
                for (int y = 0; y < map.gameMap.GetLength(1); y++)
                {
                    // Values other than 1, 2 and 3 leave the cell Empty.
                    int b = map.gameMap[x, y];
                    if (b == 1)
                    {
                        SetTile(x, y, TileType.Floor);
                    }
                    if (b == 2)
                    {
                        SetTile(x, y, TileType.Door);
                    }
                    if (b == 3)
                    {
                        SetTile(x, y, TileType.Passage);
                    }
                }
            }


            foreach (RoomType r in map.rooms)
            {
                if (r.Type == 1)
                {
                    // The loops run to Width and Height inclusive, so walls sit at X and X +
                    // Width, one column further right than in the Rectangle-based generators. Door
                    // cells are left as doors, and horizontal is set second, so corners become
                    // HorizontalWall.
                    for (int x = 0; x <= r.sizePosition.Width; x++)
                    {
                        for (int y = 0; y <= r.sizePosition.Height; y++)
                        {
                            if (!TileContainsDoor(x + r.sizePosition.X, y + r.sizePosition.Y))
                            {
                                if (x == 0 || x == r.sizePosition.Width)
                                    SetTile(x + r.sizePosition.X, y + r.sizePosition.Y, TileType.VerticalWall);

                                if (y == 0 || y == r.sizePosition.Height)
                                    SetTile(x + r.sizePosition.X, y + r.sizePosition.Y, TileType.HorizontalWall);
                            }
                        }
                    }
                }
            }

            AddPassages();

            for (int i = 0; i < map.rooms.Count; i++)
            {
                RoomType r = map.rooms[i];
                // The test area is the room grown by one to include its far edge, then by one more
                // on every side. A room at (10, 10) of width 5 and height 4 is checked over x
                // 9..16 and y 9..15.
                Rectangle size = r.sizePosition;
                size.Width++;
                size.Height++;
                size.Inflate(1, 1);

                int numPassages = 0;
                foreach (Tile t2 in tiles)
                {
                    if (size.Contains(new Point((int)t2.position.X, (int)t2.position.Y)) &&
                        t2.tileType == TileType.Passage)
                    {
                        numPassages++;
                    }
                }

                // Removal erases every cell in the test area, including the walls and the ring
                // around them, and i is stepped back so the room that moves into slot i is not
                // skipped.
                if (numPassages < 1)
                {
                    foreach (Tile t2 in tiles)
                    {
                        if (size.Contains(new Point((int)t2.position.X, (int)t2.position.Y)))
                        {
                            t2.tileType = TileType.Empty;
                        }
                    }
                    map.rooms.RemoveAt(i);
                    i--;
                }
            }


            // Each round sees the passages dug by the rounds before it, so doors that found
            // nothing ahead earlier can join those.
            for (int x = 0; x < 5; x++)
                AddPassages();

            foreach (Tile t in tiles)
            {
                if (t.tileType == TileType.Door)
                {
                    Vector2 Direction = Vector2.Zero;
                    // TileAround gives the unit vector from the door to a Floor neighbour, or to a
                    // Passage neighbour when there is no floor; it gives zero when neither is
                    // beside it.
                    Direction = TileAround(t.position, TileType.Floor);

                    if (Direction == Vector2.Zero)
                    {
                        Direction = TileAround(t.position, TileType.Passage);

                    }

                    // Passages run 30 cells when CanJoinUpAhead sees a door, a passage or a room
                    // wall ahead, otherwise 5. With a zero Direction, GetDirections yields north
                    // and the walk stops at once, since the first cell it checks is the door
                    // itself.
                    int length = 30;

                    if (!CanJoinUpAhead((int)t.position.X, (int)t.position.Y, GetDirections(Direction)))
                    {
                        length = 5;
                    }

                    Vector2 curPos = t.position;
                    for (int i = 0; i < length; i++)
                    {
                        curPos += Direction;

                        // The whole grid is scanned to find the one tile at curPos, so each step
                        // costs a full pass over the grid.
                        foreach (Tile t2 in tiles)
                        {
                            if (t2.position == curPos)
                            {
                                if (t2.tileType != TileType.Floor && t2.tileType != TileType.Door)
                                {
                                    t2.tileType = TileType.Passage;
                                }
                                else
                                {
                                    // A floor or door ends the passage, not only this tile scan.
                                    i = length;
                                    break;
                                }
                            }
                        }
                    }
                }
            }

            // Each Passage cell inside a type-1 room's rectangle, moved one cell right and down,
            // becomes a Door. For a room at (10, 10) of width 6 and height 4, that area is x
            // 11..16, y 11..14.
            foreach (RoomType r in map.rooms)
            {
                if (r.Type == 1)
                {
                    foreach (Tile t in tiles)
                    {
                        if (t.tileType == TileType.Passage)
                        {
                            Rectangle size = r.sizePosition;
                            size.X++;
                            size.Y++;

                            if (size.Contains(
                                new Point((int)t.position.X, (int)t.position.Y)))
                                t.tileType = TileType.Door;
                        }
                    }
                }
            }

            // The generator is handed to DistributeItems; curMap still holds it after the local is
            // cleared.
            DistributeItems(map);
            map = null;
        }

        /// <summary>
        /// Normalises first, so any length works: (3, 0) gives east. A vector that does not
        /// normalise to one of the four axis units, diagonals and zero among them, yields north.
        /// </summary>
        private directions GetDirections(Vector2 vel)
        {
            vel.Normalize();

            if (vel == new Vector2(1, 0))
            {
                return directions.east;
            }
            else if (vel == new Vector2(-1, 0))
            {
                return directions.west;
            }
            else if (vel == new Vector2(0, 1))
            {
                return directions.north;
            }
            else if (vel == new Vector2(0, -1))
            {
                return directions.south;
            }

            return directions.north;
        }

        /// <summary>
        /// Scans the whole grid in array order and returns the step from position to the first
        /// four-way neighbour of type tt. When several match, the first one met wins: left, from an
        /// earlier column, then up, then down, then right.
        /// </summary>
        private Vector2 TileAround(Vector2 position, TileType tt)
        {
            Vector2 left = position;
            left.X--;

            Vector2 right = position;
            right.X++;

            Vector2 up = position;
            up.Y--;

            Vector2 down = position;
            down.Y++;

            Vector2 Direction = Vector2.Zero;

            foreach (Tile t in tiles)
            {
                if (t.tileType == tt)
                {
                    if (t.position == left || t.position == right || t.position == up || t.position == down)
                    {
                        // These two lines give t.position - position, which points from position
                        // to the neighbour.
                        Direction = position - t.position;
                        Direction *= -1;

                        return Direction;
                    }
                }
            }

            return Vector2.Zero;
        }

        /// <summary>
        /// For each door the generator recorded, digs a passage forward when the cell in front is
        /// neither Floor nor Passage and CanJoinUpAhead finds something to reach within 100 steps.
        /// MakePassage digs the nPassageLength that CanJoinUpAhead left, so the two calls must stay
        /// paired.
        /// </summary>
        private void AddPassages()
        {
            foreach (DoorType d in curMap.doorTypes)
            {
                if (!PassageInFront(d.x, d.y, d.direction))
                {
                    if (CanJoinUpAhead(d.x, d.y, d.direction))
                    {
                        MakePassage(d.x, d.y, d.direction);
                    }
                }
            }
        }

        /// <summary>
        /// Walks nPassageLength cells from the door, turning each non-Floor, non-Door cell into
        /// Passage. Floor and Door cells are kept as they are; the break only ends the search for
        /// that step's tile, so the walk goes on to the next cell. Off-grid cells find no tile and
        /// are passed over.
        /// </summary>
        private void MakePassage(int x, int y, directions d)
        {
            int passX = 0, passY = 0;

            ConvertDirection(d, out passX, out passY);
            for (int i = 0; i < nPassageLength; i++)
            {
                x += passX;
                y += passY;

                foreach (Tile t in tiles)
                {
                    if (t.position.X == x && t.position.Y == y)
                    {
                        if (t.tileType != TileType.Floor && t.tileType != TileType.Door)
                        {
                            t.tileType = TileType.Passage;
                        }
                        else
                        {
                            break;
                        }
                    }
                }
            }


        }

        /// <summary>
        /// Integer form of Vector2FromDirections, with north as +1 in y; other members give (0, 0).
        /// </summary>
        private void ConvertDirection(directions d, out int x, out int y)
        {
            x = 0;
            y = 0;

            switch (d)
            {

                case directions.east:
                    x = 1;
                    break;

                case directions.north:
                    y = 1;
                    break;

                case directions.south:
                    y = -1;
                    break;

                case directions.west:
                    x = -1;
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Steps up to 100 cells from (x, y) in direction d. It returns true at the first Door or
        /// Passage, or at a wall cell inside a listed room that is not that room's corner, storing
        /// the steps before the hit in nPassageLength; a corner wall gives false. Empty and floor
        /// cells, walls inside no listed room, and cells off the grid are walked past. For a door
        /// at (5, 5) facing east with a passage at (9, 5), the hit comes at i = 3, so MakePassage
        /// later fills x 6, 7 and 8.
        /// </summary>
        private bool CanJoinUpAhead(int x, int y, directions d)
        {
            int passX = 0, passY = 0;

            switch (d)
            {

                case directions.east:
                    passX = 1;
                    break;

                case directions.north:
                    passY = 1;
                    break;

                case directions.south:
                    passY = -1;
                    break;

                case directions.west:
                    passX = -1;
                    break;

                default:
                    break;
            }

            for (int i = 0; i < 100; i++)
            {
                x += passX;
                y += passY;


                foreach (Tile t in tiles)
                {
                    if (t.position.X == x && t.position.Y == y)
                    {
                        if (t.tileType == TileType.Door || t.tileType == TileType.Passage)
                        {
                            nPassageLength = i;
                            return true;
                        }
                        else if (t.tileType == TileType.HorizontalWall || t.tileType == TileType.VerticalWall)
                        {
                            foreach (Room r in rooms)
                            {
                                if (r.sizePosition.Contains(new Point(x, y)))
                                {
                                    if (IsCorner(new Vector2(x, y), r.sizePosition))
                                        return false;

                                    nPassageLength = i;
                                    return true;
                                }
                            }
                        }
                        else
                        {
                            break;
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// True when the neighbour in direction d is Floor or Passage; a neighbour off the grid
        /// gives false.
        /// </summary>
        private bool PassageInFront(int x, int y, directions d)
        {
            switch (d)
            {

                case directions.east:
                    if (PassageThere(x + 1, y))
                        return true;
                    break;

                case directions.north:
                    if (PassageThere(x, y + 1))
                        return true;
                    break;

                case directions.south:
                    if (PassageThere(x, y - 1))
                        return true;
                    break;

                case directions.west:
                    if (PassageThere(x - 1, y))
                        return true;
                    break;

                default:
                    break;
            }

            return false;
        }

        /// <summary>
        /// Counts Floor as well as Passage as open ground; doors and walls do not count.
        /// </summary>
        private bool PassageThere(int x, int y)
        {
            if (TileIsSafe(x, y))
            {
                if (tiles[x, y].tileType == TileType.Floor || tiles[x, y].tileType == TileType.Passage)
                {
                    return true;
                }
                else return false;
            }
            return false;
        }

        /// <summary>
        /// Finds the tile by scanning the grid rather than indexing it; a position off the grid
        /// matches nothing and gives false.
        /// </summary>
        private bool TileContainsDoor(int x, int y)
        {
            foreach (Tile t in tiles)
            {
                if (t.position.X == x && t.position.Y == y)
                {
                    if (t.tileType == TileType.Door)
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Replaces the grid with new Empty tiles that record their own coordinates. RandomPosition
        /// and the many scans that match on t.position rely on each tile's position equalling its
        /// index.
        /// </summary>
        public void InitTiles()
        {
            this.tiles = new Tile[LevelXsize, LevelYsize];
            for (int x = 0; x < LevelXsize; x++)
            {
                for (int y = 0; y < LevelYsize; y++)
                {
                    tiles[x, y] = new Tile();
                    tiles[x, y].position = new Vector2(x, y);
                    tiles[x, y].tileType = TileType.Empty;
                }
            }
        }

        /// <summary>
        /// Marks what stands on a tile, truncating the coordinates; off-grid positions are ignored.
        /// </summary>
        public void SetTileCovered(Vector2 pos, CoveredBy what)
        {
            if (TileIsSafe(pos.X, pos.Y))
            {
                tiles[(int)pos.X, (int)pos.Y].coveredBy = what;
            }
        }

        /// <summary>
        /// Off-grid writes are dropped, which lets generators paint rooms or passages that run past
        /// the edge.
        /// </summary>
        public void SetTile(int x, int y, TileType tt)
        {
            if (TileIsSafe(x, y))
            {
                tiles[x, y].tileType = tt;
            }
        }

        /// <summary>
        /// Checks the cell one velocity step away. Only Door, Passage, Floor and PassageJunction
        /// can be entered, and off-grid cells cannot; with (4, 7) and (1, 0), the cell (5, 7) is
        /// tested.
        /// </summary>
        public bool NextTileIsPassable(Vector2 position, Vector2 velocity)
        {
            position += velocity;
            if (TileIsSafe(position.X, position.Y))
            {
                if (tiles[(int)position.X, (int)position.Y].tileType == TileType.Door
                    || tiles[(int)position.X, (int)position.Y].tileType == TileType.Passage
                    || tiles[(int)position.X, (int)position.Y].tileType == TileType.Floor
                    || tiles[(int)position.X, (int)position.Y].tileType == TileType.PassageJunction
                    )
                {
                    return true;
                }
                else return false;

            }
            else return false;
        }

        /// <summary>
        /// Reveals what the player at position can see: the whole of any room containing it, the
        /// cell itself and the eight cells around it. It also re-marks every staircase tile as
        /// covered by a staircase, overriding any other mark there.
        /// </summary>
        public void SetTilesVisible(Vector2 position)
        {
            Vector2 left = position;
            left.X--;

            Vector2 right = position;
            right.X++;

            Vector2 up = position;
            up.Y--;

            Vector2 down = position;
            down.Y++;

            // curMap is null until NewLevel_hard has run.
            if (curMap != null)
            {
                foreach (RoomType r in curMap.rooms)
                {
                    // Generator rooms 3 cells or fewer on a side are not lit whole. The others are
                    // grown by one cell in each size because their walls sit at X + Width and Y +
                    // Height, which Contains would otherwise leave out.
                    if (r.sizePosition.Width > 3 && r.sizePosition.Height > 3)
                    {
                        Rectangle size = r.sizePosition;
                        size.Width++;
                        size.Height++;
                        if (size.Contains(new Point((int)position.X, (int)position.Y)))
                        {
                            SetRectangleOfTilesVisible(size);
                        }
                    }
                }
            }


            if (rooms != null)
            {
                foreach (Room r in rooms)
                {
                    if (r.sizePosition.Contains((int)position.X, (int)position.Y))
                    {
                        SetRectangleOfTilesVisible(r.sizePosition);
                        HaveSavedLevel = false;
                    }
                }
            }


            // Staircases are re-marked on every call, so a stair mark overwritten by an item or
            // monster comes back on the next call.
            foreach (Staircase s in staircases)
            {
                SetTileCovered(s.position, CoveredBy.Staircase);
            }

            if (TileIsSafe(position.X, position.Y))
                tiles[(int)position.X, (int)position.Y].Visible = true;

            if (TileIsSafe(left.X, left.Y))
                tiles[(int)left.X, (int)left.Y].Visible = true;

            if (TileIsSafe(right.X, right.Y))
                tiles[(int)right.X, (int)right.Y].Visible = true;

            if (TileIsSafe(up.X, up.Y))
                tiles[(int)up.X, (int)up.Y].Visible = true;

            if (TileIsSafe(down.X, down.Y))
                tiles[(int)down.X, (int)down.Y].Visible = true;

            // The four diagonal cells combine one neighbour's X with another's Y: left.X with up.Y
            // is the cell up and to the left.
            if (TileIsSafe(left.X, up.Y))
                tiles[(int)left.X, (int)up.Y].Visible = true;

            if (TileIsSafe(right.X, up.Y))
                tiles[(int)right.X, (int)up.Y].Visible = true;

            if (TileIsSafe(left.X, down.Y))
                tiles[(int)left.X, (int)down.Y].Visible = true;

            if (TileIsSafe(right.X, down.Y))
                tiles[(int)right.X, (int)down.Y].Visible = true;
        }

        /// <summary>
        /// Integer form of GetTileFromPosition: the grid tile, or null outside the grid.
        /// </summary>
        public Tile GetTile(int x, int y)
        {
            if (TileIsSafe(x, y))
            {
                return tiles[x, y];
            }

            return null;
        }

        /// <summary>
        /// Draws a rectangle from the RoomPosition limits and redraws by recursion until it
        /// overlaps no room in rooms and lies wholly in the grid; it then adds the rectangle to
        /// rooms and returns it. Intersects is strict, so rooms whose rectangles only touch along
        /// an edge are allowed. A start at x 88 with width 9 reaches x 97 and is redrawn if
        /// LevelXsize is below 97.
        /// </summary>
        private Rectangle GetRoomSizePosition()
        {
            Rectangle sizePosition =
            new Rectangle(
                random.Next(RoomPositionX_Min, RoomPositionX_Max),
                random.Next(RoomPositionY_Min, RoomPositionY_Max),
                random.Next(RoomPositionWidth_Min, RoomPositionWidth_Max),
                random.Next(RoomPositionHeight_Min, RoomPositionHeight_Max));

            foreach (Room r in rooms)
            {
                if (r.sizePosition.Intersects(sizePosition))
                {
                    return GetRoomSizePosition();
                }
            }

            Rectangle levelSize = new Rectangle(0, 0, LevelXsize, LevelYsize);
            if (!levelSize.Contains(sizePosition))
            {
                return GetRoomSizePosition();
            }

            Room r2 = new Room();
            r2.sizePosition = sizePosition;
            rooms.Add(r2);

            return sizePosition;
        }

        private void AddDoors(Rectangle sizePosition)
        {
            // Each wall tile has a one in ten chance to become a door, with 2..3 doors wanted. If
            // the room has at most one door after the scan, counting those of earlier scans, the
            // wall is scanned again, so every room ends up with at least two.
            int nDoors = random.Next(2, 4);
            int nDoorsMade = doors.Count(d => d.room == sizePosition);
            // The grid is met column by column from the left, y fastest. While nDoors lasts, the
            // left wall and the left ends of the top and bottom walls are tried first.
            foreach (Tile t in tiles)
            {
                if (sizePosition.Contains((int)t.position.X, (int)t.position.Y))
                {
                    if (t.tileType == TileType.HorizontalWall
                        || t.tileType == TileType.VerticalWall)
                    {
                        if (nDoors > 0)
                        {
                            if (random.NextDouble() > 0.9f)
                            {
                                // Corners are skipped, so a door always lies on exactly one side
                                // and gets exactly one direction below.
                                if (!IsCorner(t.position, sizePosition))
                                {
                                    t.tileType = TileType.Door;
                                    nDoors--;
                                    nDoorsMade++;

                                    Door d = new Door();
                                    d.position = t.position;
                                    d.room = sizePosition;

                                    // Right - 1 and Bottom - 1 are the last column and row inside
                                    // the rectangle, where NewLevelFunc puts the walls.
                                    if (t.position.X == sizePosition.Left)
                                        d.dir = new Vector2(-1, 0);

                                    if (t.position.X == sizePosition.Right - 1)
                                        d.dir = new Vector2(1, 0);

                                    // Doors on the top edge get an upward vector and doors on the
                                    // bottom edge a downward one, out of the room like the sides.
                                    if (t.position.Y == sizePosition.Top)
                                        d.dir = new Vector2(0, -1);

                                    if (t.position.Y == sizePosition.Bottom - 1)
                                        d.dir = new Vector2(0, 1);

                                    doors.Add(d);
                                }
                            }
                        }
                    }
                }
            }

            if (nDoorsMade <= 1)
                   AddDoors(sizePosition);

        }

        /// <summary>
        /// Uses the Rectangle convention that Right and Bottom lie just outside, so the corners are
        /// (Left, Top), (Right - 1, Top), (Left, Bottom - 1) and (Right - 1, Bottom - 1). For (10,
        /// 5, 6, 4), these are (10, 5), (15, 5), (10, 8) and (15, 8).
        /// </summary>
        private bool IsCorner(Vector2 position, Rectangle size)
        {
            if (position.X == size.Left && position.Y == size.Top)
            {
                return true;
            }
            if (position.X == size.Right - 1 && position.Y == size.Top)
            {
                return true;
            }
            if (position.X == size.Left && position.Y == size.Bottom - 1)
            {
                return true;
            }
            if (position.X == size.Right - 1 && position.Y == size.Bottom - 1)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Places 10..19 random items for CURRENT_LEVEL, then gold piles and food, each on a Floor
        /// tile that holds no item yet, then a staircase and skeletons, and finally marks the
        /// covered tiles. At level 3 that is Next(10, 23), so 10..22 gold piles, each worth Next(3,
        /// 30), so 3..29.
        /// </summary>
        public void DistributeItems(map2 map)
        {
            int numberOfitems = random.Next(10, 20);

            for (int i = 0; i < numberOfitems; i++)
            {
                Item it = staticItems.GetRandomItem(CURRENT_LEVEL);
                // Each item takes a Floor tile without an item on it, so no two items placed here
                // share a tile.
                it.position = RandomPosition(TileType.Floor);

                staticItems.AddLevelItem(it);
            }

            int gold = random.Next(7 + CURRENT_LEVEL, 20 + CURRENT_LEVEL);
            for (int i = 0; i < gold; i++)
            {
                Item it = new Item();
                it.CodeTag = "GOLD";
                it.position = RandomPosition(TileType.Floor);
                it.itemType = ItemType.Gold;
                it.Modifier_Level = random.Next(CURRENT_LEVEL, 10 * CURRENT_LEVEL);
                // The floor of 1 only matters when CURRENT_LEVEL is 0 or less; at level 0, Next(0,
                // 0) returns 0 and the value is raised to 1.
                if (it.Modifier_Level < 1)
                    it.Modifier_Level = 1;


                staticItems.AddLevelItem(it);
            }

            // Next(2, 3) can only return 2, so each level gets two rations.
            int ItemCount = main.random.Next(2, 3);
            for (int i = 0; i < ItemCount; i++)
            {
                Item food = new Item();
                food.Name = "food";
                food.Description = "a ration of food";
                food.DescriptionLocked = false;
                food.CodeTag = "FOOD";

                food.position = RandomPosition(TileType.Floor);
                food.itemType = ItemType.Food;

                staticItems.AddLevelItem(food);
            }

            // Placed after the items, so the staircase's RandomPosition avoids every item tile;
            // skeletons come next so they can be kept off the staircase.
            CreateStaircases();
            GenerateSkeletons();
            UpdateItemTiles();
        }

        /// <summary>
        /// Replaces the skeleton list with 10..19 entries on Floor tiles with no item and no
        /// staircase, each with an index of 0..6. Skeletons may share a tile with each other.
        /// </summary>
        private void GenerateSkeletons()
        {
            skeletons = new List<Skeleton>();
            int amount = random.Next(10, 20);

            for (int i = 0; i < amount; i++)
            {
                Skeleton s = new Skeleton();
                s.Index = (byte)main.random.Next(0, 7);
                s.MapPosition = RandomPosition(TileType.Floor);
                // Redrawn until off the staircase; RandomPosition already keeps it off items.
                while (IsOnStaircase(s.MapPosition))
                {
                    s.MapPosition = RandomPosition(TileType.Floor);
                }

                skeletons.Add(s);
            }
        }

        private bool IsOnStaircase(Vector2 pos)
        {
            foreach (Staircase s in staircases)
            {
                if (s.position == pos)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Adds one downward staircase on a free Floor tile and marks its tile. The list is not
        /// cleared here, so repeat calls add more.
        /// </summary>
        public void CreateStaircases()
        {
            Staircase s = new Staircase();

            s.position = RandomPosition(TileType.Floor);
            s.direction = StaircaseDirection.Down;
            SetTileCovered(s.position, CoveredBy.Staircase);

            staircases.Add(s);
        }

        /// <summary>
        /// Runs a path search from the player to each staircase over Floor, Passage, Door and
        /// PassageJunction cells. If none is reachable, the first staircase moves to a random cell
        /// inside the room holding the player, or onto the player when no room holds it. Monsters
        /// closer than 10 to the player are then removed.
        /// </summary>
        public void CheckIfStaircaseIsReachable()
        {
            // The loops use Map's sizes; as long as the public size fields still hold those
            // values, GetTileFromPosition never returns null here.
            Node[,] nodes = new Node[Map.LevelXsize, Map.LevelYsize];

            for (int x = 0; x < Map.LevelXsize; x++)
                for (int y = 0; y < Map.LevelYsize; y++)
                {
                    TileType t = TileType.Empty;
                    t = GetTileFromPosition(new Vector2(x, y)).tileType;

                    bool available = false;
                    if (t == TileType.Floor || t == TileType.Passage || t == TileType.Door || t == TileType.PassageJunction)
                    {
                        available = true;
                    }

                    nodes[x, y] = new Node(available, false);
                }

            Vector2 pos = Vector2.Zero;
            bool reachable = false;
            // Every staircase is tried; reachable becomes true if any of them has a non-empty
            // path.
            foreach (Staircase s in staircases)
            {
                PathFinder pathFinder = new PathFinder(nodes);
                var path =
                    pathFinder.SearchPath((int)main.player.Position.X, (int)main.player.Position.Y, (int)s.position.X, (int)s.position.Y);

                if (path.Count > 0)
                {
                    reachable = true;
                    pos = s.position;
                }
            }


            if (!reachable)
            {
                foreach (Staircase s in staircases)
                {
                    bool contains = false;
                    SetTileCovered(s.position, CoveredBy.Nothing);

                    foreach (Room r in rooms)
                    {
                        // When several rooms hold the player, the last one wins, since the loop
                        // keeps going after a match.
                        if (r.sizePosition.Contains((int)main.player.Position.X, (int)main.player.Position.Y))
                        {
                            // The random cell skips the wall columns and rows. For Left 10 and
                            // width 8, Right is 18, so X comes from Next(11, 17), giving 11..16
                            // inside walls at 10 and 17. A room too narrow for that range uses
                            // Left + 1.
                            int l = r.sizePosition.Left + 1;
                            int ri = r.sizePosition.Right - 1;

                            int randX = r.sizePosition.Left + 1;

                            if (l < ri)
                                randX = random.Next(l, ri);

                            int up = r.sizePosition.Top + 1;
                            int down = r.sizePosition.Bottom - 1;

                            int randY = r.sizePosition.Top + 1;

                            if (up < down)
                                randY = random.Next(up, down);

                            s.position.X = randX;
                            s.position.Y = randY;
                            SetTileCovered(s.position, CoveredBy.Staircase);
                            contains = true;
                        }
                    }

                    if (contains)
                        break;

                    // No room holds the player, so the staircase goes under the player. The break
                    // ends the outer loop either way, so only the first staircase is ever moved.
                    s.position = main.player.Position;
                    SetTileCovered(s.position, CoveredBy.Staircase);
                    break;
                }
            }

            // Removal steps x back so the monster shifted into slot x is still checked.
            for (int x = 0; x < staticMonsters.levelMonsters.Count; x++)
            {
                Monster m = staticMonsters.levelMonsters[x];

                // Distance is Euclidean in cells, so a monster 6 across and 8 down is exactly 10
                // away and stays.
                if (Vector2.Distance(m.position, main.player.Position) < 10)
                {
                    staticMonsters.levelMonsters.RemoveAt(x);
                    x--;
                }
            }
        }

        /// <summary>
        /// Creates 20..39 monsters (Next(40, 80) gives 40..79, halved) on Floor or Passage tiles
        /// free of items and monsters. Their level is the player's plus one for a Next(1, 10) draw
        /// of 5..9, otherwise minus one, and at least 1. For a player at level 3 with a draw of 7,
        /// level is 4 and Defense 2. Strength is the player's MaxHealth / 4 plus -8..7, MaxHealth
        /// is the player's Strength plus -4..3 (at least 1), and experience is (8 + Next(-2, 2)) /
        /// 2, which is 3 or 4.
        /// </summary>
        public void AddMonsters()
        {
            int numMonsters = random.Next(40, 80) / 2;
            Combat_Player player = main.player.combat;


            for (int i = 0; i < numMonsters; i++)
            {
                Monster m = staticMonsters.CreateMonster();
                m.position = RandomMonsterPosition(TileType.Floor, TileType.Passage);

                Combat_Monster combat;
                combat = new Combat_Monster();

                int level = player.Level;
                int r = main.random.Next(1, 10);

                if (r > 4)
                    level++;
                else
                    level--;

                if (level < 1)
                    level = 1;

                combat.Level = level;

                combat.Strength = player.MaxHealth / 4 + random.Next(-level * 2, level * 2);
                combat.Defense = level / 2;

                combat.MaxHealth = player.Strength + random.Next(-level, level);
                if (combat.MaxHealth < 1)
                    combat.MaxHealth = 1;

                combat.Health = combat.MaxHealth;
                combat.Accuracy = random.Next(70, 100);

                combat.Experiance_Drop = (level * 2 + main.random.Next(-level / 2, level / 2)) / 2;

                m.combat = combat;
                staticMonsters.AddLevelMonster(m);
            }
        }

        /// <summary>
        /// Marks an item when another item on the same tile is not yet marked, then removes the
        /// marked ones, so of a group sharing a tile only the last in the list is kept. With A, B
        /// and C on one tile, A is marked because of B, B because of C, and C finds both marked and
        /// stays.
        /// </summary>
        private void RemoveOverlappingItems()
        {
            foreach (Item i in staticItems.levelItems)
            {
                foreach (Item i2 in staticItems.levelItems)
                {
                    if (i.position == i2.position && i != i2 && !i2.NeedToBeRemoved)
                    {
                        i.NeedToBeRemoved = true;
                    }
                }
            }

            // i steps back after each removal so the item shifted into slot i is not skipped.
            for (int i = 0; i < staticItems.levelItems.Count; i++)
            {
                if (staticItems.levelItems[i].NeedToBeRemoved)
                {
                    staticItems.levelItems.RemoveAt(i);
                    i--;
                }
            }
        }

        public bool ItemThere(Vector2 position)
        {
            foreach (Item i in main.staticItems.levelItems)
            {
                if (i.position == position)
                {
                    return true;
                }
            }
            return false;
        }

        public bool MonsterThere(Vector2 position)
        {
            foreach (Monster i in main.staticMonsters.levelMonsters)
            {
                if (i.position == position)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Rebuilds every cover mark from scratch: all are cleared, then staircases, items and
        /// visible monsters are marked again, and the player's mark is set last so it wins on its
        /// tile.
        /// </summary>
        public void ResetTileCoveredByStatus()
        {
            foreach (Tile t in tiles)
            {
                t.coveredBy = CoveredBy.Nothing;
            }

            UpdateItemTiles();
            SetTileCovered(main.player.Position, CoveredBy.Player);
        }

        /// <summary>
        /// Staircases are marked first and items only fill tiles still marked Nothing, so a
        /// staircase hides an item on its tile. Monsters visible to the player overwrite any mark,
        /// while monsters flagged RemoveMe have their tile cleared and are dropped from the list.
        /// Apart from those cleared tiles, marks are only added here, so a tile a monster has left
        /// keeps its mark until ResetTileCoveredByStatus clears the grid.
        /// </summary>
        public void UpdateItemTiles()
        {
            foreach (Staircase s in staircases)
            {
                if (TileIsSafe(s.position.X, s.position.Y))
                    tiles[(int)s.position.X, (int)s.position.Y].coveredBy = CoveredBy.Staircase;
            }

            foreach (Item i in staticItems.levelItems)
            {
                if (TileIsSafe(i.position.X, i.position.Y))
                {
                    if (tiles[(int)i.position.X, (int)i.position.Y].coveredBy == CoveredBy.Nothing)
                        tiles[(int)i.position.X, (int)i.position.Y].coveredBy = staticItems.GetItemCoveredByType(i.itemType);
                }
            }

            for (int i = 0; i < staticMonsters.levelMonsters.Count; i++)
            {
                Monster m = staticMonsters.levelMonsters[i];

                if (m != null)
                {
                    if (!m.RemoveMe)
                    {

                        if (TileIsSafe(m.position.X, m.position.Y))
                        {
                            // Only monsters the player can see mark their tile, and that mark is
                            // what Draw shows as a monster.
                            if (main.player.IsVisible(m.position))
                                tiles[(int)m.position.X, (int)m.position.Y].coveredBy = CoveredBy.Monster;
                        }
                    }
                    else
                    {
                        SetTileCovered(m.position, CoveredBy.Nothing);
                        staticMonsters.levelMonsters.RemoveAt(i);
                        // i steps back so the next monster, shifted into slot i, is still handled.
                        i--;
                    }
                }
            }
        }

        /// <summary>
        /// Draws cells until one has an allowed type, no item and no monster, recursing on each
        /// miss. The grid scan looks for the one tile whose position equals the draw, which
        /// InitTiles guarantees exists.
        /// </summary>
        public Vector2 RandomMonsterPosition(params TileType[] tilesAllowed)
        {
            Vector2 r = new Vector2(random.Next(0, LevelXsize), random.Next(0, LevelYsize));

            bool allowed = false;

            foreach (Tile t in tiles)
            {
                if (t.position == r)
                {
                    allowed = false;

                    foreach (TileType tt in tilesAllowed)
                        if (t.tileType == tt)
                            allowed = true;

                    if (allowed)
                    {
                        int itemsOnTile = 0;
                        foreach (Item i in staticItems.levelItems)
                        {
                            if (i.position == r)
                                itemsOnTile++;
                        }

                        if (itemsOnTile == 0)
                        {
                            if (!TestMonster(r))
                            {
                                return r;
                            }
                            else
                            {
                                return RandomMonsterPosition(tilesAllowed);
                            }
                        }
                        else
                        {
                            return RandomMonsterPosition(tilesAllowed);
                        }
                    }
                    else
                    {
                        return RandomMonsterPosition(tilesAllowed);
                    }
                }
            }

            return RandomMonsterPosition(tilesAllowed);
        }

        private bool TestMonster(Vector2 position)
        {
            foreach (Monster m in staticMonsters.levelMonsters)
            {
                if (m.position == position)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Like RandomMonsterPosition, but it only requires an allowed tile type with no item on
        /// it; monsters are not checked.
        /// </summary>
        public Vector2 RandomPosition(params TileType[] TileAllowed)
        {
            Vector2 r = new Vector2(random.Next(0, LevelXsize), random.Next(0, LevelYsize));

            // GetTileFromPosition cannot return null here, since both coordinates come from Next
            // bounded by the grid size.
            Tile t = GetTileFromPosition(r);
            if (t.position == r)
            {
                bool allowed = false;

                foreach (TileType tt in TileAllowed)
                    if (t.tileType == tt)
                        allowed = true;

                if (allowed)
                {
                    int itemsOnTile = 0;
                    foreach (Item i in staticItems.levelItems)
                    {
                        if (i.position == r)
                            itemsOnTile++;
                    }

                    if (itemsOnTile == 0)
                    {
                        return r;
                    }
                    else
                    {
                        return RandomPosition(TileAllowed);
                    }
                }
                else
                {
                    return RandomPosition(TileAllowed);
                }
            }

            return RandomPosition(TileAllowed);
        }

        public void Update()
        {
        }

        /// <summary>
        /// When set, Draw shows the whole level at a fixed scale centred on the grid instead of
        /// following the player.
        /// </summary>
        public bool IsInGlobalMapMode = false;
        /// <summary>
        /// Ease fraction for the camera, reset to 0 whenever the goal differs from the ease start
        /// and raised by 0.05 per Draw.
        /// </summary>
        float offsetLerp = 0;
        float prevZoom = 0;

        public int TimeSincePrint = 0;

        /// <summary>
        /// Cell and direction pair returned by GetEdge.
        /// </summary>
        private class PosDir
        {
            public Vector2 pos;
            public Vector2 dir;
        }



        /// <summary>
        /// Draws every visible tile inside the viewport as a square of tileSize pixels, shifted by
        /// a camera offset that follows the player or, in global map mode, centres the level. In
        /// ASCII mode each tile is one glyph from the font texture. In sprite mode a covered tile
        /// is drawn in layers: its ground sprite, then skeleton sprites, then the sprite of
        /// whatever covers it. An uncovered tile gets its ground sprite with skeletons on top.
        /// </summary>
        public void Draw()
        {


            // The centre of the title-safe area is the screen point the camera aims the goal cell
            // at.
            Rectangle safe = screenManager.GraphicsDevice.Viewport.TitleSafeArea;
            float scale = main.Scale;
            // Tiles are 8 pixels at scale 1; a scale of 1.5 gives 12, and anything that rounds
            // down to 0 is raised to 1.
            int tileSize = (int)(8 * scale);
            if (tileSize < 1)
                tileSize = 1;




            Vector2 goalOffset = Vector2.Zero;
            if (!IsInGlobalMapMode)
            {
                // The goal offset puts the player's cell at the safe area's centre. At tileSize
                // 12, a player at (20, 10) with the centre at (640, 360) gives (240 - 640, 120 -
                // 360) = (-400, -240).
                goalOffset = main.player.Position;
                goalOffset *= tileSize;
                goalOffset.X -= safe.Center.X;
                goalOffset.Y -= safe.Center.Y;
            }
            else
            {
                // The global map uses scale 8.25, cast to an 8-pixel tile, and centres on the
                // middle cell of the grid.
                scale = 8.25f;
                tileSize = (int)scale;
                if (tileSize < 1)
                    tileSize = 1;

                goalOffset = new Vector2(LevelXsize / 2, LevelYsize / 2);
                goalOffset *= tileSize;
                goalOffset.X -= safe.Center.X;
                goalOffset.Y -= safe.Center.Y;


            }

            // A zoom change snaps the camera straight to its goal instead of easing.
            if (scale != prevZoom)
            {
                offset = goalOffset;
                prevZoom = main.Scale;
            }

            // The goal differs from the ease start on every frame until the camera arrives, so the
            // ease restarts from the current offset each frame and moves 5% of the remaining gap:
            // a 100-pixel gap shrinks to 95, then 90.25.
            if (prevOffset != goalOffset)
            {
                offsetLerp = 0;
                prevOffset = offset;
            }

            offsetLerp += 0.05f;
            if (offsetLerp > 1)
                offsetLerp = 1;

            // With the static camera setting, the offset jumps to the goal every frame.
            if (ColorPref.CameraMoveType == CameraMoveType.Moving)
                offset = Vector2.Lerp(prevOffset, goalOffset, offsetLerp);
            else
                offset = goalOffset;

            NumLevelMonsters = staticMonsters.levelMonsters.Count;
            NumTilesCoveredByMonsters = 0;


            NumLevelMonsters = 0;
            Rectangle drawRect = new Rectangle(0, 0, tileSize, tileSize);
            // Tiles are culled by testing the tile rectangle against the viewport's four edges;
            // only tiles overlapping it go further.
            foreach (Tile t in tiles)
            {
                drawRect.X = (int)(t.position.X * tileSize - offset.X);
                drawRect.Y = (int)(t.position.Y * tileSize - offset.Y);

                if (drawRect.Right > screenManager.GraphicsDevice.Viewport.X)
                {
                    if (drawRect.Bottom > screenManager.GraphicsDevice.Viewport.Y)
                    {
                        if (drawRect.Left < screenManager.GraphicsDevice.Viewport.X + screenManager.GraphicsDevice.Viewport.Width)
                        {
                            if (drawRect.Top < screenManager.GraphicsDevice.Viewport.Y + screenManager.GraphicsDevice.Viewport.Height)
                            {
                                string str = "";
                                Color color = Color.White;
                                // Tiles never revealed are skipped entirely, whatever covers them.
                                if (t.Visible)
                                {
                                    switch (t.coveredBy)
                                    {
                                        case CoveredBy.Nothing:
                                            switch (t.tileType)
                                            {
                                                case TileType.Empty:
                                                    str = "empty";
                                                    // continue inside this switch moves on to the next
                                                    // tile of the foreach, so empty cells draw nothing.
                                                    continue;

                                                case TileType.Floor:
                                                    str = "floor";
                                                    color = Color.DarkGreen;
                                                    break;

                                                case TileType.HorizontalWall:
                                                    str = "horizontal_wall";
                                                    color = Color.Yellow;
                                                    break;

                                                case TileType.VerticalWall:
                                                    str = "vertical_wall";
                                                    color = Color.DarkOrange;
                                                    break;

                                                case TileType.Door:
                                                    str = "door";
                                                    color = Color.Yellow;
                                                    break;

                                                case TileType.Passage:
                                                    str = "passage";
                                                    break;

                                                case TileType.PassageJunction:
                                                    str = "passage";
                                                    break;

                                                default:
                                                    break;
                                            }
                                            break;

                                        case CoveredBy.Weapon:
                                            str = "weapon";
                                            color = Color.DarkRed;
                                            break;

                                        case CoveredBy.Armor:
                                            str = "armor";
                                            color = Color.DarkRed;
                                            break;

                                        case CoveredBy.Potion:
                                            str = "potion";
                                            color = Color.DarkRed;
                                            break;

                                        case CoveredBy.Ring:
                                            str = "ring";
                                            color = Color.DarkRed;
                                            break;

                                        case CoveredBy.Scroll:
                                            str = "scroll";
                                            color = Color.DarkRed;
                                            break;

                                        case CoveredBy.Gold:
                                            str = "gold";
                                            color = Color.Yellow;
                                            break;

                                        case CoveredBy.Food:
                                            str = "food";
                                            color = Color.DarkRed;
                                            break;

                                        // Monster tiles use the monster type's lower-case name as
                                        // the glyph or sprite name, tinted by health when enemy
                                        // colours are on.
                                        case CoveredBy.Monster:
                                            NumTilesCoveredByMonsters++;

                                            MonsterType mt = GetMonsterTypeOnTile(t.position);


                                            str = GetMonsterName(mt);
                                            if (ColorPref.EnemyColorMode == EnemyColorMode.On)
                                            {
                                                color = GetMonsterColor(t.position);
                                            }


                                            break;

                                        case CoveredBy.Staircase:
                                            str = "stair";
                                            color = Color.Green;
                                            break;

                                        case CoveredBy.Player:
                                            str = "player";
                                            break;

                                        default:
                                            break;
                                    }

                                    // A staircase under the player shows the player instead;
                                    // Player.POSITION is compared as an exact vector.
                                    if (str == "stair" && Player.POSITION == t.position)
                                    {
                                        str = "player";
                                        color = Color.White;

                                    }

                                    if (t.coveredBy != CoveredBy.Monster)
                                    {
                                        str = CharBindingComponent.GetTileFromString(str);
                                        CharBindingComponent.GetCharFromTile(str);
                                    }

                                    if (str != "" && t.Visible)
                                    {
                                        // Monochrome mode tints every glyph and sprite white.
                                        if (ColorPref.ColorMode == ColorMode.Monochrome)
                                            color = Color.White;

                                        float alpha = 1;

                                        // Cells the player cannot currently see are drawn at half
                                        // alpha, and a monster mark on such a cell gets alpha 0,
                                        // so nothing shows there.
                                        if (!main.player.IsVisible(t.position))
                                        {
                                            alpha = 0.5f;

                                            if (t.coveredBy == CoveredBy.Monster)
                                                alpha = 0;
                                        }

                                        Color selectionColor = Color.White;
                                        bool isSelected = false;

                                        // During radial movement, the tile one step from the
                                        // player in the chosen direction pulses. sin(TickCount *
                                        // 0.0075) + 1 runs 0..2 with a period of about 838 ms, and
                                        // the clamp to 0..0.8 keeps the lerp from reaching pure
                                        // white.
                                        if (main.InRadial && RadialMoveMenu.Direction != Vector2.Zero)
                                        {
                                            if (t.position == main.player.Position + RadialMoveMenu.DirectionNormalized)
                                            {
                                                float pulse = (float)Math.Sin(Environment.TickCount * 0.0075f) + 1f;

                                                selectionColor = Color.Lerp(Color.LightGreen, Color.White, MathHelper.Clamp(pulse, 0, 0.8f));
                                                isSelected = true;
                                            }
                                        }


                                        if (ColorPref.GraphicMode == GraphicMode.Ascii)
                                        {

                                            if (isSelected)
                                                color = selectionColor;

                                            screenManager.SpriteBatch.Draw(FontTextureGenerator.texture, drawRect,
                                                FontTextureGenerator.FromName(str), new Color(color, alpha));
                                        }
                                        else
                                        {
                                            string back = str;

                                            SpriteSheet sprites = spriteSheet_Sprites;
                                            if (ColorPref.ColorMode == ColorMode.Monochrome)
                                                sprites = spriteSheet_MonoSprites;

                                            // Here str is rebuilt from the tile type, with "stair"
                                            // for a staircase, while back keeps the cover's name
                                            // for the second draw.
                                            if (t.coveredBy != CoveredBy.Nothing)
                                            {
                                                switch (t.tileType)
                                                {
                                                    case TileType.Empty:
                                                        str = "empty";
                                                        break;

                                                    case TileType.Floor:
                                                        str = "floor";
                                                        color = Color.DarkGreen;
                                                        break;

                                                    case TileType.HorizontalWall:
                                                        str = "horizontal_wall";
                                                        color = Color.Yellow;
                                                        break;

                                                    case TileType.VerticalWall:
                                                        str = "vertical_wall";
                                                        color = Color.DarkOrange;
                                                        break;

                                                    case TileType.Door:
                                                        str = "door";
                                                        color = Color.Yellow;
                                                        break;

                                                    case TileType.Passage:
                                                        str = "passage";
                                                        break;

                                                    case TileType.PassageJunction:
                                                        str = "passage";
                                                        break;

                                                    default:
                                                        break;
                                                }

                                                if (t.coveredBy == CoveredBy.Staircase)
                                                    str = "stair";

                                                // Colour mode picks the level's style variant:
                                                // FloorIndex 2 turns "floor" into "floor3", and
                                                // PassageIndex 0..3 draws passages with
                                                // "floor1".."floor4", while 4 keeps "passage".
                                                if (ColorPref.ColorMode == ColorMode.Color)
                                                {
                                                    if (str == "floor")
                                                        str += (FloorIndex + 1).ToString();

                                                    if (str == "horizontal_wall")
                                                        str += (WallIndex + 1).ToString();

                                                    if (str == "vertical_wall")
                                                        str += (WallIndex + 1).ToString();

                                                    if (str == "passage" && PassageIndex < 4)
                                                    {
                                                        str = "floor" + (PassageIndex + 1).ToString();
                                                    }
                                                }

                                                color = Color.White;

                                                if (isSelected)
                                                    color = selectionColor;


                                                // Empty ground under a cover is not drawn, and the
                                                // player is drawn from its own texture rather than
                                                // from the sheet.
                                                if (str != "empty")
                                                {
                                                    if (str != "player")
                                                    {
                                                        screenManager.SpriteBatch.Draw(sprites.Texture,
                                                                drawRect,
                                                                sprites.SourceRectangle(str),
                                                                new Color(color, alpha));
                                                    }
                                                    else
                                                    {
                                                        screenManager.SpriteBatch.Draw(main.player.GetPlayerSprite,
                                                        drawRect,
                                                        new Color(color, alpha));
                                                    }
                                                }
                                            }

                                            color = Color.White;

                                            if (isSelected)
                                                color = selectionColor;

                                            if (t.coveredBy != CoveredBy.Nothing)
                                                foreach (Skeleton s in skeletons)
                                                {
                                                    if (s.MapPosition == t.position)
                                                    {
                                                        screenManager.SpriteBatch.Draw(sprites.Texture,
                                                                                                  drawRect,
                                                                                                  sprites.SourceRectangle(s.TextureName),
                                                                                                  new Color(color, alpha));
                                                    }
                                                }

                                            // back restores the cover's name, or the ground name
                                            // for an uncovered tile, for the top draw.
                                            str = back;

                                            if (ColorPref.ColorMode == ColorMode.Color)
                                            {
                                                if (str == "floor")
                                                    str += (FloorIndex + 1).ToString();

                                                if (str == "horizontal_wall")
                                                    str += (WallIndex + 1).ToString();

                                                if (str == "vertical_wall")
                                                    str += (WallIndex + 1).ToString();

                                                if (str == "passage" && PassageIndex < 4)
                                                {
                                                    str = "floor" + (PassageIndex + 1).ToString();
                                                }
                                            }

                                            if (str != "player")
                                            {
                                                screenManager.SpriteBatch.Draw(sprites.Texture,
                                                    drawRect,
                                                    sprites.SourceRectangle(str),
                                                    new Color(color, alpha));
                                            }
                                            else
                                            {
                                                screenManager.SpriteBatch.Draw(main.player.GetPlayerSprite,
                                                    drawRect,
                                                    new Color(color, alpha));
                                            }


                                            if (t.coveredBy == CoveredBy.Nothing)
                                                foreach (Skeleton s in skeletons)
                                                {
                                                    if (s.MapPosition == t.position)
                                                    {
                                                        screenManager.SpriteBatch.Draw(sprites.Texture,
                                                                                                  drawRect,
                                                                                                  sprites.SourceRectangle(s.TextureName),
                                                                                                  new Color(color, alpha));
                                                    }
                                                }
                                        }
                                    }
                                }

                            }
                        }
                    }
                }
            }
        }




        private bool HaveSavedLevel = false;

        int NumLevelMonsters = 0;
        /// <summary>
        /// Count of monster-covered tiles drawn in the last frame, reset near the start of Draw.
        /// </summary>
        int NumTilesCoveredByMonsters = 0;

        /// <summary>
        /// Returns the type of the first monster at position; with none there, MonsterType.B is
        /// returned as a fixed fallback.
        /// </summary>
        private MonsterType GetMonsterTypeOnTile(Vector2 position)
        {
            foreach (Monster m in staticMonsters.levelMonsters)
            {
                if (m.position == position)
                {
                    return m.monsterType;
                }
            }

            return MonsterType.B;
        }

        /// <summary>
        /// Green when HitsToDie over MaxHitsToDie is 0.6 or more, yellow from 0.3 up to 0.6, and
        /// red below 0.3, so a ratio of 0.45 gives yellow. Only the first monster on the tile
        /// counts; with none, the colour is white.
        /// </summary>
        private Color GetMonsterColor(Vector2 position)
        {
            Color color = Color.White;

            foreach (Monster m in staticMonsters.levelMonsters)
            {
                if (m.position == position)
                {
                    float perc = m.monsterStats.HitsToDie / m.monsterStats.MaxHitsToDie;

                    color = Color.Green;

                    if (perc < 0.6f)
                        color = Color.Yellow;

                    if (perc < 0.3f)
                    {
                        color = Color.Red;
                    }
                    break;
                }
            }

            return color;
        }

        /// <summary>
        /// The lower-cased enum member name serves as the glyph and sprite name in Draw.
        /// </summary>
        private string GetMonsterName(MonsterType m)
        {
            string name = "";
            name = m.ToString();
            name = name.ToLower();

            return name;
        }
    }
}
