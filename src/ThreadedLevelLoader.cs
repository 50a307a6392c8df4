/*
 * Generates a random dungeon level on a background ManagedThread and publishes it through the
 * static map and IsLoaded fields. StartThread queues CreateLevel, which places 10 to 19
 * non-overlapping walled rooms and has the Map add doors. It then digs corridors between doors of
 * different rooms with a PathFinder over a shared Node grid that only lets searches cross empty,
 * door and junction cells. Each dug cell becomes a Passage or, about 40% of the time, a
 * PassageJunction, and only junction cells stay walkable for later searches, so new corridors join
 * old ones only at junctions. Doors left with at most one linked neighbour get retries and then a
 * short stub corridor. KillEmptyRooms strips rooms no other room can be reached from, and
 * PrintLevel dumps a map to a text file.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.IO;

namespace rogue
{
    public class ThreadedLevelLoader
    {
        /// <summary>
        /// Pairs an index into mappage.rooms with how many other rooms a path search reached from
        /// it; KillEmptyRooms deletes the indexes whose count is zero.
        /// </summary>
        private class ConnectedRoom
        {
            public int IndexOfRoom { get; private set; }
            public int NumConnections { get; private set; }

            public ConnectedRoom(int IndexOfRoom, int numConnections)
            {
                this.IndexOfRoom = IndexOfRoom;
                this.NumConnections = numConnections;
            }
        }

        /// <summary>
        /// Finished level, assigned at the end of CreateLevel; it stays null until then.
        /// </summary>
        public static Map map = null;
        /// <summary>
        /// Set to true by CreateLevel only after map has been assigned; StartThread does not reset
        /// it, so it stays true while a later level is being built.
        /// </summary>
        public static bool IsLoaded = false;
        /// <summary>
        /// The four cardinal offsets. Their order matters: GetNumberOfConnectionsFromDoor reports
        /// the last matching direction in this order, and TouchesKillGrid checks these before the
        /// diagonals.
        /// </summary>
        private static List<Vector2> CardinalDirections = new List<Vector2>(new Vector2[]
            {
                new Vector2(0f,1f), 
                new Vector2(1f,0), 
                new Vector2(0f,-1f), 
                new Vector2(-1f, 0)
            });

        /// <summary>
        /// The four diagonal offsets. CreateLevel uses them to pick a direction for a door with no
        /// cardinal link, and TouchesKillGrid adds them to the cardinal checks to cover all eight
        /// neighbours.
        /// </summary>
        private static List<Vector2> OctoDirections = new List<Vector2>(new Vector2[]
            {
                new Vector2(1f, 1f),
                new Vector2(1f, -1f),
                new Vector2(-1f, -1f),
                new Vector2(-1f, 1f),
            });

        /// <summary>
        /// Counter for PrintLevel's file names; it is incremented before each write, so every dump
        /// goes to a new numbered file starting at 1.
        /// </summary>
        private static int NumLevelFiles = 0;

        public static void Init()
        {
            // Only creates the worker; no task is queued until StartThread, which builds its own
            // ManagedThread and replaces this one.
            thread = new ManagedThread(5);
        }

        public static void Kill()
        {
            // Acts on whichever thread Init or StartThread created last; thread is null before
            // either has run.
            thread.KillImmediately();
        }

        public static void StartThread()
        {
            Console.WriteLine("starting...");
            thread = new ManagedThread(5);
            // CreateLevel runs as the thread's task and sets map and IsLoaded when it finishes.
            thread.AddTask(new ThreadTask(CreateLevel));
        }

        static void FinishedLoading()
        {
            IsLoaded = true;
        }

        /// <summary>
        /// Position and colour pair passed to PrintLevel as optional highlights.
        /// </summary>
        private struct TileHighlight
        {
            public Vector2 position;
            public Color color;

            public TileHighlight(Vector2 pos, Color col)
            {
                position = pos;
                color = col;
            }
        }

        private static ManagedThread thread;
        /// <summary>
        /// Runs in a fixed order: rooms, doors, Node grid, corridor digging, door repair,
        /// connection retries, stub corridors, a final door repair, then publishing. The Node grid
        /// is built from tiles after doors exist and before any corridor is dug, so doors are
        /// walkable goals and rooms are obstacles.
        /// </summary>
        static void CreateLevel()
        {
            Map mappage = new Map();
            mappage.Init();

            //build the rooms
            int numRooms = mappage.random.Next(10, 20);
            // Random.Next's upper bound is exclusive, so 10 to 19 rooms are made.
            // GetRoomSizePosition already adds each room to mappage.rooms; this loop only paints
            // its tiles.
            for (int i = 0; i < numRooms; i++)
            {
                Rectangle sizePosition = GetRoomSizePosition(mappage);
                for (int x = 0; x < sizePosition.Width; x++)
                {
                    for (int y = 0; y < sizePosition.Height; y++)
                    {
                        int tileX = x + sizePosition.X;
                        int tileY = y + sizePosition.Y;
                        // Rows are tested first, so the four corners become HorizontalWall. A 5x4
                        // room gets horizontal walls on rows 0 and 3, vertical walls at columns 0
                        // and 4 on rows 1 and 2, and a 3x2 floor.
                        if (y == 0 || y == sizePosition.Height - 1)
                        {
                            mappage.SetTile(tileX, tileY, TileType.HorizontalWall);
                        }
                        else if (x == 0 || x == sizePosition.Width - 1)
                        {
                            mappage.SetTile(tileX, tileY, TileType.VerticalWall);
                        }
                        else
                        {
                            mappage.SetTile(tileX, tileY, TileType.Floor);
                        }
                    }
                }
            }

            foreach (Room r in mappage.rooms)
            {
                // Must run after every room is painted; the doors it adds to mappage.doors are
                // what all later passes iterate.
                mappage.AddDoors(r.sizePosition);
            }

            //pathfinding grid for digging passages
            Node[,] n = new Node[Map.LevelXsize, Map.LevelYsize];
            // Floor, wall and Passage cells are blocked, so corridors are dug through empty space
            // and may only cross existing corridors at junction cells.
            for (int nx = 0; nx < Map.LevelXsize; nx++)
            {
                for (int ny = 0; ny < Map.LevelYsize; ny++)
                {
                    TileType t = mappage.GetTileFromPosition(new Vector2(nx, ny)).tileType;
                    bool passable = false;
                    switch (t)
                    {
                        case TileType.Empty:
                        case TileType.Door:
                        case TileType.PassageJunction:
                            passable = true;
                            break;
                    }

                    n[nx, ny] = new Node(passable, false);
                }
            }

            for (int i = 0; i < mappage.doors.Count; i++)
            {
                Door d = mappage.doors[i];
                // Called twice per door, so each door tries to start two corridors toward randomly
                // chosen doors in other rooms; the two targets may be the same door.
                AddPassageToDoor(ref mappage, ref n, d);
                AddPassageToDoor(ref mappage, ref n, d);
            }

            // Rewrites every door cell to Door after digging, so door cells read as Door for the
            // neighbour counts below whatever the digging wrote.
            foreach (Door d in mappage.doors)
            {
                mappage.SetTile((int)d.position.X, (int)d.position.Y, TileType.Door);
            }

            // Tile types that count as a link when looking at a door's neighbours; unlike the
            // digging grid this includes Floor and plain Passage.
            List<TileType> connectable = new List<TileType>();
            connectable.Add(TileType.Door);
            connectable.Add(TileType.Floor);
            connectable.Add(TileType.Passage);
            connectable.Add(TileType.PassageJunction);

            foreach (Door d in mappage.doors)
            {
                int tries = 0;
                int numConnections;
                Vector2 doorDirection;
                GetNumberOfConnectionsFromDoor(mappage, connectable, d, out numConnections, out doorDirection);
                // At most four extra corridors are tried: the break fires once tries reaches 4, or
                // as soon as the door has two or more linked neighbours.
                while (numConnections <= 1)
                {
                    AddPassageToDoor(ref mappage, ref n, d);
                    GetNumberOfConnectionsFromDoor(mappage, connectable, d, out numConnections, out doorDirection);
                    tries++;
                    if (tries > 3 || numConnections > 1)
                    {
                        break;
                    }
                }

                // A door still at 0 or 1 links gets a stub corridor instead.
                if (numConnections <= 1)
                {
                    if (numConnections == 0)
                    {
                        // With no cardinal link, the last diagonal that touches a connectable tile
                        // becomes doorDirection; if none does, doorDirection stays Vector2.Zero.
                        foreach (Vector2 direction in OctoDirections)
                        {
                            Vector2 positionToCheck = d.position + direction;
                            Tile tl = mappage.GetTileFromPosition(positionToCheck);
                            if (tl != null && connectable.Contains(tl.tileType))
                            {
                                doorDirection = direction;
                            }
                        }
                    }

                    //extend a short passage away from the door
                    int length = mappage.random.Next(1, 4);
                    // The stub runs opposite doorDirection, away from the known link. A door at
                    // (10,5) whose only link is at (10,6) gets cells (10,4), (10,3) and so on, for
                    // a length of 1 to 3. With a zero direction every step lands on the door cell
                    // itself.
                    for (int j = 0; j < length; j++)
                    {
                        Vector2 passagePosition = d.position + -doorDirection * (j + 1);
                        // Stops at the first cell that has a tile and is not Empty, so a stub
                        // never overwrites rooms or corridors; a null tile is not a stop
                        // condition.
                        if (mappage.GetTileFromPosition(passagePosition) != null && mappage.GetTileFromPosition(passagePosition).tileType != TileType.Empty)
                        {
                            break;
                        }

                        Passage p = new Passage();
                        p.position = new Vector2(passagePosition.X, passagePosition.Y);
                        mappage.passages.Add(p);
                        mappage.SetTile((int)p.position.X, (int)p.position.Y, TileType.Passage);
                    }
                }
            }

            // Second door repair, after the retry and stub passes have written more tiles.
            foreach (Door d in mappage.doors)
            {
                mappage.SetTile((int)d.position.X, (int)d.position.Y, TileType.Door);
            }

            // map is assigned before IsLoaded becomes true, so code waiting on the flag finds the
            // level already in map.
            map = mappage;
            IsLoaded = true;
            Console.WriteLine("finished!");
        }


        /// <summary>
        /// Counts the door's four cardinal neighbours whose type is in tts. DoorDirection is the
        /// last matching offset in CardinalDirections order, or Vector2.Zero when the count is 0;
        /// links at (0,1) and (-1,0) give a count of 2 and direction (-1,0).
        /// </summary>
        private static void GetNumberOfConnectionsFromDoor(Map mappage, List<TileType> tts, Door d, out int numConnections, out Vector2 DoorDirection)
        {
            //find how many passages going out from this door
            numConnections = 0;
            DoorDirection = Vector2.Zero;
            foreach (Vector2 direction in CardinalDirections)
            {
                Vector2 positionToCheck = d.position + direction;
                Tile tl = mappage.GetTileFromPosition(positionToCheck);

                // A null tile is never counted.
                if (tl != null && tts.Contains(tl.tileType))
                {
                    numConnections++;
                    DoorDirection = direction;
                }
            }
        }
        /// <summary>
        /// True when a single room rectangle contains both door positions; the rectangle spans the
        /// room's wall cells as well as its floor.
        /// </summary>
        private static bool DoorsAreInSameRoom(Map mappage, Door d1, Door d2)
        {
            foreach (rogue.Room r in mappage.rooms)
            {
                if (r.sizePosition.Contains((int)d1.position.X, (int)d1.position.Y) && r.sizePosition.Contains((int)d2.position.X, (int)d2.position.Y))
                {
                    return true;
                }
            }

            return false;
        }

        private static void AddPassageToDoor(ref Map mappage, ref Node[,] n, Door d)
        {
            if (d != null)
            {
                // Picks a random target door index; the loop below rerolls until the target sits
                // at a different position and in a different room.
                int randomDoorFinal = mappage.random.Next(0, mappage.doors.Count);

                //don't add a passage into itself
                while (mappage.doors[randomDoorFinal].position == d.position || DoorsAreInSameRoom(mappage, d, mappage.doors[randomDoorFinal]))
                {
                    randomDoorFinal = mappage.random.Next(0, mappage.doors.Count);
                }

                // A new PathFinder is made each call over the shared grid n, so walkability
                // changes from earlier corridors carry over.
                PathFinder pf = new PathFinder(n);

                List<Node> path = pf.SearchPath((int)d.position.X, (int)d.position.Y, (int)mappage.doors[randomDoorFinal].position.X, (int)mappage.doors[randomDoorFinal].position.Y);

                //try path
                if (path.Count > 0)
                {
                    foreach (Node node in path)
                    {
                        Passage p = new Passage();
                        // Each path node's Parent coordinates become the passage cell.
                        p.position = new Vector2(node.Parent.X, node.Parent.Y);
                        double jchance = mappage.random.NextDouble();

                        bool junction = false;
                        // NextDouble is in [0,1), so about 40% of cells become junctions.
                        if (jchance > 0.6)
                        {
                            #region Junction
                            mappage.SetTile(node.Parent.X, node.Parent.Y, TileType.PassageJunction);
                            junction = true;
                            #endregion
                        }
                        else
                        {
                            mappage.SetTile(node.Parent.X, node.Parent.Y, TileType.Passage);
                        }

                        // Only junction cells stay walkable, in both the node and the shared grid,
                        // so later searches can cross or join this corridor only at junctions and
                        // plain Passage cells block them.
                        node.IsWalkable = junction;
                        n[(int)node.Position.X, (int)node.Position.Y].IsWalkable = junction;
                        p.IsJunction = junction;
                        mappage.passages.Add(p);
                    }
                    // Set only when a path was found and dug.
                    d.Connected = true;
                }
                else
                {
                    //search for closest junctions to possibly connect
                    Vector2 closestpos = Vector2.Zero;
                    // Nearest junction by straight-line distance. Starting at 1000 and
                    // Vector2.Zero means that with no junction passage within 1000 units the
                    // fallback search targets cell (0,0).
                    float closest = 1000f;
                    foreach (Passage p in mappage.passages)
                    {
                        if (p.IsJunction)
                        {
                            float distance = Vector2.Distance(p.position, d.position);
                            if (distance < closest)
                            {
                                closest = distance;
                                closestpos = p.position;
                            }
                        }
                    }

                    // Same PathFinder and grid as the first try, with a different goal.
                    path = pf.SearchPath((int)d.position.X, (int)d.position.Y, (int)closestpos.X, (int)closestpos.Y);

                    //try path
                    if (path.Count > 0)
                    {
                        // Same digging as above: about 40% junctions, and only junctions left
                        // walkable.
                        foreach (Node node in path)
                        {
                            Passage p = new Passage();
                            p.position = new Vector2(node.Parent.X, node.Parent.Y);
                            double jchance = mappage.random.NextDouble();

                            bool junction = false;
                            if (jchance > 0.6)
                            {
                                #region Junction
                                mappage.SetTile(node.Parent.X, node.Parent.Y, TileType.PassageJunction);
                                junction = true;
                                #endregion
                            }
                            else
                            {
                                mappage.SetTile(node.Parent.X, node.Parent.Y, TileType.Passage);
                            }
                            node.IsWalkable = junction;
                            n[(int)node.Position.X, (int)node.Position.Y].IsWalkable = junction;

                            p.IsJunction = junction;
                            mappage.passages.Add(p);
                        }
                        d.Connected = true;
                    }
                }
            }
        }
        /// <summary>
        /// Deletes rooms from which no other room can be reached, then clears the doors on them and
        /// the corridors leading off them, and logs the time taken in milliseconds from
        /// Environment.TickCount.
        /// </summary>
        private static void KillEmptyRooms(Map mappage)
        {
            int t1 = Environment.TickCount;

            List<ConnectedRoom> crlist = new List<ConnectedRoom>();
            Node[,] n = new Node[Map.LevelXsize, Map.LevelYsize];
            //check if rooms are connected or not
            /*
                         * get # of connections from room
                         * if # of connections < 1, it's empty, remove it from list
                         */
            #region Check if rooms are connected
            for (int nx = 0; nx < Map.LevelXsize; nx++)
            {
                for (int ny = 0; ny < Map.LevelYsize; ny++)
                {
                    TileType t = mappage.GetTileFromPosition(new Vector2(nx, ny)).tileType;
                    bool passable = false;
                    // Unlike the digging grid, Floor and both passage kinds are walkable here, so
                    // a search can go from a room's centre through its door and along corridors;
                    // walls block it.
                    switch (t)
                    {
                        case TileType.Floor:
                        case TileType.Passage:
                        case TileType.Door:
                        case TileType.PassageJunction:
                            passable = true;
                            break;
                    }

                    n[nx, ny] = new Node(passable, false);
                    // Each node's Parent starts as its own cell coordinates.
                    n[nx, ny].Parent = new Microsoft.Xna.Framework.Point(nx, ny);
                }
            }
            // One PathFinder is reused for every room pair.
            PathFinder pf = new PathFinder(n);

            for (int i = 0; i < mappage.rooms.Count; i++)
            {
                Room r = mappage.rooms[i];

                int connections = 0;
                foreach (Room r2 in mappage.rooms)
                {
                    // Rooms never overlap, so an equal rectangle can only be the room itself.
                    if (r2.sizePosition != r.sizePosition)
                    {
                        //check paths
                        List<Node> path = pf.SearchPath(r.sizePosition.Center.X, r.sizePosition.Center.Y, r2.sizePosition.Center.X, r2.sizePosition.Center.Y);
                        // Paths run centre to centre, at X + Width/2 and Y + Height/2; for a 5x4
                        // room at (2,3) the centre is (4,5), a floor cell. Any non-empty path
                        // counts as one connection.
                        if (path.Count > 0)
                        {
                            connections += 1;
                        }
                    }
                }

                crlist.Add(new ConnectedRoom(i, connections));
            }


            List<int> toDelete = new List<int>();
            foreach (ConnectedRoom cr in crlist)
            {
                // Only rooms that reach no other room at all are removed; two rooms linked only to
                // each other both survive.
                if (cr.NumConnections == 0)
                {
                    toDelete.Add(cr.IndexOfRoom);
                }
            }
            #endregion

            //setup the kill grid
            bool[,] KillGrid = new bool[Map.LevelXsize, Map.LevelYsize];
            #region Kill Empty Rooms
            // Marks and empties every cell of each dead room, walls included.
            for (int d = 0; d < toDelete.Count; d++)
            {
                Room r = mappage.rooms[toDelete[d]];
                // XNA Right and Bottom are X+Width and Y+Height, one past the room's last column
                // and row. A room at X=5 with Width=4 clears columns 5 to 8.
                for (int j1 = r.sizePosition.Left; j1 < r.sizePosition.Right; j1++)
                {
                    for (int k1 = r.sizePosition.Top; k1 < r.sizePosition.Bottom; k1++)
                    {
                        KillGrid[j1, k1] = true;
                        mappage.SetTile(j1, k1, TileType.Empty);
                    }
                }
            }

            // toDelete holds indexes into the list as it was before any deletion, so they are used
            // for the tile pass above before the list changes here.
            ListOperations.RemoveIndexes(mappage.rooms, toDelete);

            //remove empty passages and doors
            for (int d = 0; d < mappage.doors.Count; d++)
            {
                Door doorToCheck = mappage.doors[d];
                // A door lying on a dead room's wall is inside the kill grid; d-- re-checks the
                // same index after RemoveAt shifts the next door down.
                if (InKillGrid(ref KillGrid, doorToCheck.position))
                {
                    SetKillGrid(ref KillGrid, doorToCheck.position);
                    mappage.SetTile((int)doorToCheck.position.X, (int)doorToCheck.position.Y, TileType.Empty);
                    mappage.doors.RemoveAt(d);
                    d--;
                }
            }

            for (int p = 0; p < mappage.passages.Count; p++)
            {
                Passage Pass = mappage.passages[p];

                // A passage is removed when any of its eight neighbours is marked, and marking it
                // lets passages later in the list that touch it go too. The pass runs once
                // forward, so passages earlier in the list are not revisited.
                if (TouchesKillGrid(ref KillGrid,Pass.position))
                {
                    SetKillGrid(ref KillGrid, Pass.position);
                    mappage.SetTile((int)Pass.position.X, (int)Pass.position.Y, TileType.Empty);
                    mappage.passages.RemoveAt(p);
                    p--;
                }
            }
            #endregion

            int t2 = Environment.TickCount;

            Console.WriteLine("Empty Room Kill time: " + ((t2 - t1)).ToString());
        }

        /// <summary>
        /// Marks one cell, ignoring positions outside the level.
        /// </summary>
        private static void SetKillGrid(ref bool[,] KillGrid, Vector2 position)
        {
            int newPosX = (int)position.X;
            int newPosY = (int)position.Y;

            if (newPosX >= 0 &&
                newPosY >= 0 &&
                newPosX < Map.LevelXsize &&
                newPosY < Map.LevelYsize)
            {
                KillGrid[newPosX, newPosY] = true;
            }
        }

        /// <summary>
        /// Checks all eight neighbours but not the cell itself.
        /// </summary>
        private static bool TouchesKillGrid(ref bool[,] KillGrid, Vector2 position)
        {
            foreach (Vector2 direction in CardinalDirections)
            {
                Vector2 posToCheck = position + direction;
                if (InKillGrid(ref KillGrid, posToCheck))
                {
                    return true;
                }
            }

            foreach (Vector2 direction in OctoDirections)
            {
                Vector2 posToCheck = position + direction;
                if (InKillGrid(ref KillGrid, posToCheck))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// The bounds tests short-circuit before the array read, so out-of-range positions read as
        /// unmarked and edge cells need no special case in TouchesKillGrid.
        /// </summary>
        private static bool InKillGrid(ref bool[,] KillGrid, Vector2 position)
        {
            int newPosX = (int)position.X;
            int newPosY = (int)position.Y;

            if (newPosX >= 0 &&
                newPosY >= 0 &&
                newPosX < Map.LevelXsize &&
                newPosY < Map.LevelYsize &&
                KillGrid[newPosX, newPosY])
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Writes the map as text, one character per tile and one line per row of Y, into a new
        /// numbered file on each call.
        /// </summary>
        private static void PrintLevel(Map map, params TileHighlight[] highlights)
        {
            NumLevelFiles++;
            //clear file

            FileStream stream = File.Create("C:\\da_debug_level" + NumLevelFiles.ToString() + ".txt");
            StreamWriter sr = new StreamWriter(stream);

            for (int ye = 0; ye < Map.LevelYsize; ye++)
            {
                for (int xe = 0; xe < Map.LevelXsize; xe++)
                {
                    Tile t = map.GetTileFromPosition(new Vector2(xe, ye));
                    // X marks any tile type not listed below; both passage kinds print as #.
                    string ch = "X";
                    switch (t.tileType)
                    {
                        case TileType.Door:
                            ch = "+";
                            break;
                        case TileType.Empty:
                            ch = "O";
                            break;
                        case TileType.Floor:
                            ch = ".";
                            break;
                        case TileType.HorizontalWall:
                            ch = "-";
                            break;
                        case TileType.Passage:
                            ch = "#";
                            break;
                        case TileType.PassageJunction:
                            ch = "#";
                            break;
                        case TileType.VerticalWall:
                            ch = "|";
                            break;
                    }

                    Color c = Color.White;
                    if (highlights != null)
                    {

                        foreach (TileHighlight th in highlights)
                        {
                            if (th.position.X == xe)
                            {
                                float y = th.position.Y;
                            }
                        }
                    }

                    sr.Write(ch);
                }
                sr.Write(sr.NewLine);
            }

            sr.Dispose();
            sr.Close();
            stream.Dispose();
            stream.Close();
        }

        /// <summary>
        /// Rolls a random rectangle and, if it overlaps an existing room or pokes outside the
        /// level, tries again by recursion. Accepted rooms are added to mp.rooms here, and later
        /// overlap checks compare against that list.
        /// </summary>
        private static Rectangle GetRoomSizePosition(Map mp)
        {
            Rectangle sizeposition;

            // Each Random.Next upper bound is exclusive.
            sizeposition = new Rectangle(mp.random.Next(mp.RoomPositionX_Min, mp.RoomPositionX_Max), mp.random.Next(mp.RoomPositionY_Min, mp.RoomPositionY_Max), mp.random.Next(mp.RoomPositionWidth_Min, mp.RoomPositionWidth_Max), mp.random.Next(mp.RoomPositionHeight_Min, mp.RoomPositionHeight_Max));
            foreach (rogue.Room r in mp.rooms)
            {
                // Intersects needs a true overlap, so rectangles that only touch edge to edge
                // pass; a room at X=5 with Width 4 and one at X=9 may sit side by side.
                if (r.sizePosition.Intersects(sizeposition))
                {
                    return GetRoomSizePosition(mp);
                }
            }

            Rectangle MapRect = new Rectangle(0, 0, Map.LevelXsize, Map.LevelYsize);
            // Contains(Rectangle) accepts a room whose Right equals LevelXsize, since its last
            // column is then LevelXsize-1, inside the grid.
            if (!MapRect.Contains(sizeposition))
                return GetRoomSizePosition(mp);

            Room r2 = new Room();
            r2.sizePosition = sizeposition;

            mp.rooms.Add(r2);
            return sizeposition;
        }
    }
}
