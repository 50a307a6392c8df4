/*
 * Tests the dungeon code in the shared "game" collection, all through one GameHarness. The path
 * tests build Node grids by hand and call PathFinder directly. The loader tests draw a room on a
 * bare Map with DrawRoom and check what Map.AddDoors places, or read the map the background loader
 * builds. The generator tests get a separate Level from SpareLevel. They run its setup and its
 * private methods, reached by reflection, inside game.Do, and check the results outside it.
 */
using System;
using System.Linq;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Xunit;

namespace rogue.Tests
{
    /// <summary>
    /// How dungeon floors are laid out: the level generators, the background loader's map, its
    /// doors, and the path search they and the player use.
    /// </summary>
    [Collection("game")]
    public class DungeonTests
    {
        /// <summary>
        /// Shared with every other class in the "game" collection, so one running game serves them
        /// all.
        /// </summary>
        readonly GameHarness game;

        public DungeonTests(GameHarness harness)
        {
            game = harness;
        }

        #region Paths

        [Fact]
        public void ASecondSearchOnTheSameGridEndsItsPathAtItsOwnStart()
        {
            Node[,] nodes = Grid(5, 1);
            PathFinder finder = new PathFinder(nodes);
            // The path counts four cells for four steps, so the start cell is not part of it.
            Assert.Equal(4, finder.SearchPath(0, 0, 4, 0).Count);
            // The second search reuses the same nodes. The first node of its path must have the
            // new start (2,0) as parent, and not the cell the first search stepped in from.
            Assert.Equal(new[] { new Point(2, 0), new Point(3, 0) }, finder.SearchPath(2, 0, 4, 0).Select(n => n.Parent));
        }

        [Fact]
        public void APathGoesRoundAWallCornerRatherThanCuttingIt()
        {
            // The only open cells next to the goal (0,1) are (0,2) and (1,2). A diagonal step from
            // (1,2) would pass the corner of the wall at (1,1).
            Node[,] nodes = Grid(4, 4, new Point(0, 0), new Point(1, 0), new Point(1, 1), new Point(3, 2));
            var path = new PathFinder(nodes).SearchPath(3, 0, 0, 1);
            Assert.Equal(new object[] { 6, 60 }, new object[] { path.Count, path.Last().GScore });
        }

        #endregion

        #region Background loader

        [Fact]
        public void LoaderDoorsFaceOutOfTheirRoomAndNeverSitOnACorner()
        {
            Rectangle room = new Rectangle(10, 10, 6, 5);
            // Each round draws a fresh map, so doors from earlier rounds are not counted again.
            for (int i = 0; i < 30; i++)
            {
                Map map = LoaderRoom(room);
                map.AddDoors(room);
                Assert.All(map.doors, d =>
                {
                    Assert.False(IsCorner(room, d.position), "door on the corner " + d.position);
                    // A door's position plus its dir must land outside the room.
                    Assert.False(room.Contains(d.position + d.dir), "door at " + d.position + " faces " + d.dir);
                });
            }
        }

        [Fact]
        public void ALoaderRoomWithNoWallFreeForADoorGetsNoMoreDoors()
        {
            Rectangle room = new Rectangle(10, 10, 4, 4);
            Map map = LoaderRoom(room);
            // One door on each side of the 4×4 room. Each side has just two non-corner cells, and
            // each side's other cell sits right next to its door, e.g. (12,10) beside (11,10).
            foreach (Vector2 p in new[] { new Vector2(11, 10), new Vector2(10, 12), new Vector2(13, 11), new Vector2(12, 13) })
            {
                map.SetTile((int)p.X, (int)p.Y, TileType.Door);
                map.doors.Add(new Door { position = p, room = room });
            }
            map.AddDoors(room);
            Assert.Equal(4, map.doors.Count);
        }

        [Fact]
        public void OnlySomeLoaderPassageCellsAreJunctions()
        {
            // Waits up to 120 for the loader thread to publish a map.
            game.WaitFor(() => ThreadedLevelLoader.map != null, "a level from the background loader", 120);
            var passages = ThreadedLevelLoader.map.passages;
            // Integer division caps the count, e.g. 25 passages allow at most 15 junctions.
            Assert.InRange(passages.Count(p => p.IsJunction), 1, passages.Count * 6 / 10);
        }

        #endregion

        #region Level generators

        [Fact]
        public void AStoredMapLoadedAgainBringsOnlyItsOwnPassages()
        {
            Level level = SpareLevel();
            // Both loads run on the game thread. The second must give the same count as the first,
            // not the first's passages plus its own.
            int count = game.Do(() => { level.NewLevel(true); return level.passages.Count; });
            Assert.Equal(count, game.Do(() => { level.NewLevel(true); return level.passages.Count; }));
        }

        [Fact]
        public void GeneratedDoorsFaceOutOfTheirRoomAndNeverSitOnACorner()
        {
            Level level = SpareLevel();
            Rectangle room = new Rectangle(10, 10, 6, 5);
            for (int i = 0; i < 30; i++)
            {
                game.Do(() =>
                {
                    // InitTiles and doors.Clear reset the level, so each round starts with no
                    // tiles or doors from the last one.
                    level.InitTiles();
                    level.doors.Clear();
                    DrawRoom(room, level.SetTile);
                    AddDoors.Invoke(level, new object[] { room });
                });
                Assert.All(level.doors, d =>
                {
                    Assert.False(IsCorner(room, d.position), "door on the corner " + d.position);
                    Assert.False(room.Contains(d.position + d.dir), "door at " + d.position + " faces " + d.dir);
                });
            }
        }

        [Fact]
        public void ASmallRoomWhoseEarlierScansMadeOneDoorEachIsNotScannedForever()
        {
            Level level = SpareLevel();
            Rectangle room = new Rectangle(10, 10, 4, 4);
            game.Do(() =>
            {
                level.InitTiles();
                DrawRoom(room, level.SetTile);
                // Seven of the eight non-corner wall cells already hold doors. Only (12,13) is
                // left free.
                foreach (Vector2 p in new[] { new Vector2(11, 10), new Vector2(12, 10), new Vector2(10, 11), new Vector2(10, 12), new Vector2(13, 11), new Vector2(13, 12), new Vector2(11, 13) })
                {
                    level.SetTile((int)p.X, (int)p.Y, TileType.Door);
                    level.doors.Add(new Door { position = p, room = room });
                }
                AddDoors.Invoke(level, new object[] { room });
            });
            // The call has to come back at all, and it may add at most one door, on the one free
            // cell.
            Assert.InRange(level.doors.Count, 7, 8);
        }

        [Fact]
        public void ABlankLevelIsLaidOutWithItsRoom()
        {
            Level level = SpareLevel();
            game.Do(() => level.NewLevel_blank());
            Rectangle room = Assert.Single(level.rooms).sizePosition;
            // The cell just right of the room's top-left corner must be drawn as horizontal wall.
            Assert.Equal(TileType.HorizontalWall, level.GetTile(room.X + 1, room.Y).tileType);
        }

        [Fact]
        public void PassagesLeaveTheirRoomFromAPointOnItsEdgeOutward()
        {
            Level level = SpareLevel();
            // The method is private, so it is fetched by reflection.
            MethodInfo start = typeof(Level).GetMethod("GetRandomPassageStartPosition", BindingFlags.NonPublic | BindingFlags.Instance);
            Rectangle room = new Rectangle(10, 10, 6, 5);
            // Each Vector4 holds a start cell in X and Y and a step direction in Z and W.
            var sides = game.Do(() => Enumerable.Range(0, 200).Select(i => (Vector4)start.Invoke(level, new object[] { room })).ToList());
            Assert.All(sides, v => Assert.True(
                (v.X == room.Left || v.X == room.Right || v.Y == room.Top || v.Y == room.Bottom) && !room.Contains(new Vector2(v.X + v.Z, v.Y + v.W)),
                "start " + v));
            // Two hundred draws must between them use all four directions.
            Assert.Equal(4, sides.Select(v => new Vector2(v.Z, v.W)).Distinct().Count());

            for (int i = 0; i < 10; i++)
            {
                game.Do(() => level.NewLevel_recursive());
                Rectangle first = level.rooms[0].sizePosition;
                // After a recursive layout, the first two passages must lie outside the first
                // room.
                Assert.False(first.Contains(level.passages[0].position) || first.Contains(level.passages[1].position), "passage into the room");
            }
        }

        #endregion

        #region Helpers

        static Node[,] Grid(int width, int height, params Point[] walls)
        {
            Node[,] nodes = new Node[width, height];
            for (int x = 0; x < width; x++)
                for (int y = 0; y < height; y++)
                    nodes[x, y] = new Node(!walls.Contains(new Point(x, y)), false);
            return nodes;
        }

        /// <summary>
        /// Looked up once and shared by the generator tests, since AddDoors is a private instance
        /// method.
        /// </summary>
        static readonly MethodInfo AddDoors = typeof(Level).GetMethod("AddDoors", BindingFlags.NonPublic | BindingFlags.Instance);

        /// <summary>
        /// Draws a room's walls and floor as the generators do, the walls up to Right - 1 and
        /// Bottom - 1.
        /// </summary>
        static void DrawRoom(Rectangle room, Action<int, int, TileType> setTile)
        {
            for (int x = room.Left; x < room.Right; x++)
                for (int y = room.Top; y < room.Bottom; y++)
                    setTile(x, y, y == room.Top || y == room.Bottom - 1 ? TileType.HorizontalWall
                        : x == room.Left || x == room.Right - 1 ? TileType.VerticalWall : TileType.Floor);
        }

        /// <summary>
        /// An empty map with one room drawn as the background loader draws it.
        /// </summary>
        static Map LoaderRoom(Rectangle room)
        {
            Map map = new Map();
            map.Init();
            DrawRoom(room, map.SetTile);
            return map;
        }

        static bool IsCorner(Rectangle room, Vector2 p)
        {
            // Uses Right - 1 and Bottom - 1, matching the last wall cells DrawRoom paints.
            return (p.X == room.Left || p.X == room.Right - 1) && (p.Y == room.Top || p.Y == room.Bottom - 1);
        }

        /// <summary>
        /// A level of its own on the demo's game, so the demo's level is left as it is.
        /// </summary>
        Level SpareLevel()
        {
            // Goes back to the main menu, then waits until the attract demo has a GameplayScreen
            // that has finished loading and has a Main.
            game.ResetToMainMenu();
            game.WaitFor(() => game.Screens.GetScreens().OfType<GameplayScreen>().Any(g => g.FinishedLoading && g.main != null), "the attract demo");
            return game.Do(() =>
            {
                Main main = game.Screens.GetScreens().OfType<GameplayScreen>().First(g => g.main != null).main;
                Level level = new Level(game.Game, game.Screens);
                // The new Level gets the demo Main's ContentManager, read from its private content
                // field. The demo's own level is not changed.
                level.Initialize((ContentManager)typeof(Main).GetField("content", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(main), main);
                return level;
            });
        }

        #endregion
    }
}
