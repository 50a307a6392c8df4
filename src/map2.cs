using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace rogue
{
    /// <summary>
    /// The older level generator used by Level.NewLevel_hard. build() fills gameMap with
    /// 1 for floor, 2 for door and 3 for passage, and lists the rooms (Type 1, bounds inclusive
    /// of the walls) and each door with the direction it leads.
    /// </summary>
    public class map2
    {
        public int[,] gameMap;
        public List<RoomType> rooms = new List<RoomType>();
        public List<DoorType> doorTypes = new List<DoorType>();

        Random random = new Random();

        public map2(int width, int height)
        {
            gameMap = new int[width, height];
        }

        public void build()
        {
            int width = gameMap.GetLength(0);
            int height = gameMap.GetLength(1);

            for (int tries = 0; tries < 200 && rooms.Count < 12; tries++)
            {
                Rectangle r = new Rectangle(random.Next(1, width - 12), random.Next(1, height - 10),
                                            random.Next(4, 11), random.Next(4, 9));
                Rectangle spaced = r;
                spaced.Inflate(3, 3);
                if (rooms.Exists(o => o.sizePosition.Intersects(spaced)))
                    continue;

                rooms.Add(new RoomType() { sizePosition = r, Type = 1 });
                for (int x = r.X + 1; x < r.Right; x++)
                    for (int y = r.Y + 1; y < r.Bottom; y++)
                        gameMap[x, y] = 1;

                AddDoor(r.X + random.Next(1, r.Width), r.Y, directions.north);
                AddDoor(r.X + random.Next(1, r.Width), r.Bottom, directions.south);
                AddDoor(r.X, r.Y + random.Next(1, r.Height), directions.west);
                AddDoor(r.Right, r.Y + random.Next(1, r.Height), directions.east);
            }
        }

        void AddDoor(int x, int y, directions d)
        {
            gameMap[x, y] = 2;
            doorTypes.Add(new DoorType() { x = x, y = y, direction = d });
        }
    }
}
