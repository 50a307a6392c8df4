using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace rogue{
    
    [Serializable]
    public class Map
    {
        // i feel like this should be small as possible while
        // Still be visually pleasing
        // for map menu screen
        public static int LevelXsize = 100, LevelYsize = 70;

        /// <summary>
        /// Sized from the static dimensions when the map is built. InitTiles reallocates, so size
        /// changes take effect on the next Init.
        /// </summary>
        public Tile[,] tiles = new Tile[LevelXsize, LevelYsize];

        public List<Door> doors = new List<Door>();

        public List<Passage> passages = new List<Passage>();
        public List<Room> rooms = new List<Room>();

        public int RoomPositionX_Min;
        /// <summary>
        /// The largest room is 10 wide and 10 high, so a room placed at 90,60 reaches 100,70, the
        /// map edge.
        /// </summary>
        public int RoomPositionX_Max = 90;
        public int RoomPositionY_Min;
        public int RoomPositionY_Max = 60;

        public int RoomPositionWidth_Min = 4;
        public int RoomPositionWidth_Max = 10;
        public int RoomPositionHeight_Min = 4;
        public int RoomPositionHeight_Max = 10;

        public Random random = new Random();

        public Map() {}

        public void Init()
        {
            InitTiles();
            rooms.Clear();
            doors.Clear();
        }

        void InitTiles()
        {
            tiles = new Tile[LevelXsize, LevelYsize];

            // Every tile starts Empty and stores its own grid coordinates.
            for (var i = 0; i < LevelXsize; i++)
            {
                for (var j = 0; j < LevelYsize; j++)
                {
                    tiles[i, j] = new Tile();
                    tiles[i, j].position = new Vector2(i, j);
                    tiles[i, j].tileType = TileType.Empty;
                }
            }
        }

        /// <summary>
        /// Fractions truncate, so (3.7, 2.2) gives tile (3, 2). A position outside the map returns
        /// null.
        /// </summary>
        public Tile GetTileFromPosition(Vector2 pos)
        {
            if (TileIsSafe(pos.X, pos.Y))
                return tiles[(int)pos.X, (int)pos.Y];
            return null;
        }
        public void SetTile(int x, int y, TileType tt)
        {
            if (TileIsSafe(x,y))
                tiles[x, y].tileType = tt;
        }

        public bool TileIsSafe(float x, float y)
        {
            return (x >= 0 && x < LevelXsize) 
                && (y >= 0 && y < LevelYsize);
        }

        public bool TileIsSafe(int x, int y)
        {
            return (x >= 0 && x < LevelXsize)
                && (y >= 0 && y < LevelYsize);
        }

        /// <summary>
        /// Places at most 2 or 3 doors on a room's wall tiles, with a 10% chance per tile, skipping
        /// corners. A room's walls are drawn up to Right - 1 and Bottom - 1, so the scan stops
        /// there.
        /// </summary>
        public void AddDoors(Rectangle sizePosition)
        {
            int maxDoorAddition = random.Next(2, 4);
            int didBuild = 0;// will recurse if it doesnt build
            bool canBuild = false;
            for (int x = sizePosition.Left; x < sizePosition.Right; x++)
            {
                for (int y = sizePosition.Top; y < sizePosition.Bottom; y++)
                {
                    if (TileIsSafe(x, y))
                    {
                        var tile = tiles[x, y];

                        if (tile.tileType == TileType.HorizontalWall 
                            || tile.tileType == TileType.VerticalWall)
                        {
                            if (maxDoorAddition > 0 
                                && !IsCorner(tile.position, sizePosition))
                            {
                                //how far is this door from other doors?
                                var doorToDoorDistance = 100f;
                                foreach (var d in doors)
                                {
                                    var distance = Vector2.Distance(d.position, new Vector2(x, y));
                                    if (distance < doorToDoorDistance)
                                        doorToDoorDistance = distance;
                                }

                                // A door must be more than 2 tiles from every door already on the
                                // map, in any room.
                                if (doorToDoorDistance > 2)
                                    canBuild = true;
                                if (doorToDoorDistance > 2 && random.NextDouble() > 0.9f)
                                {
                                    tile.tileType = TileType.Door;
                                    maxDoorAddition--;
                                    didBuild++;

                                    //add to door list
                                    var d = new Door();
                                    d.position = tile.position;
                                    d.room = sizePosition;
                                    // Corners are excluded, so only one of these four edges can
                                    // match.
                                    if (tile.position.X == sizePosition.Left)
                                        d.dir = new Vector2(-1, 0);
                                    if (tile.position.X == sizePosition.Right - 1)
                                        d.dir = new Vector2(1, 0);
                                    if (tile.position.Y == sizePosition.Top)
                                        d.dir = new Vector2(0, -1);
                                    if (tile.position.Y == sizePosition.Bottom - 1)
                                        d.dir = new Vector2(0, 1);
                                    doors.Add(d);
                                }
                            }
                        }

                    }
                }
            }

            // Retries the whole scan until at least one door is placed, as long as some wall tile
            // could take one.
            if (didBuild < 1 && canBuild)
            {
                AddDoors(sizePosition);
            }
        }

        /// <summary>
        /// A corner is any of the four combinations of the room's outer tiles: Left or Right - 1,
        /// and Top or Bottom - 1.
        /// </summary>
        bool IsCorner(Vector2 position, Rectangle size)
        {
            // there is a chance that these are the same rand number example (10, 10);(10, 10);
            // however, it doesnt hurt to have the extra checks

                 if (position.X == size.Left    && position.Y == size.Top)
                return true;
            else if (position.X == size.Right - 1 && position.Y == size.Top)
                return true;
            else if (position.X == size.Left    && position.Y == size.Bottom - 1)
                return true;
            else if (position.X == size.Right - 1 && position.Y == size.Bottom - 1)
                return true;
            return false;
        }
    }
}
