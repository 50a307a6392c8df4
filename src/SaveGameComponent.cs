/*
 * Saves, loads and deletes one game per controlling player in a storage container, with every file
 * name starting with that player's prefix. Most pieces of state go through XmlSerializer, one file
 * each, and the serializer type comes from the object's runtime type. The map layout uses a binary
 * format whose field order SaveLevel and LoadLevel must keep identical. Initialize must set main
 * before any other call, and every entry point does nothing, or returns false, unless the storage
 * device is ready. Errors on single XML files are mostly swallowed, while map errors and
 * unreadable lists reach the caller.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Storage;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using Microsoft.Xna.Framework.Input;

namespace rogue
{
    public class SaveGameComponent
    {
        // when true, we will load the
        // saved game on start
        public static bool LoadGameOnStart = false;

        /// <summary>
        /// Game instance that every save and load reads and writes through; it is null until
        /// Initialize runs.
        /// </summary>
        public static Main main;
        public static bool SaveGameUpToDate = true;
        public static bool RestartMe = false;

        public static void Initialize(Main m)
        {
            main = m;
        }

        public static void SaveCookie(bool upToDate)
        {
        }

        /// <summary>
        /// Reads a single boolean from up2date.dat; a missing file makes File.OpenRead throw to the
        /// caller.
        /// </summary>
        static bool LoadCookie(StorageContainer storageContainer)
        {
            string path = Path.Combine(storageContainer.Path, FileNamePrefix + "up2date.dat");
            FileStream file = File.OpenRead(path);
            BinaryReader read = new BinaryReader(file);
            bool b = read.ReadBoolean();
            read.Close();
            file.Close();
            file.Dispose();
            return b;
        }

        /// <summary>
        /// Writes each piece in turn; SaveData swallows its own errors but SaveLevel passes them
        /// on, so a map that fails to write stops the save before items.xml and turns.xml are
        /// written.
        /// </summary>
        public static void SAVEGAME()
        {
            if (StorageComponent.GetStorageState() != StorageDeviceState.IsReady)
            {
                return;
            }

            StorageDevice storageDevice = StorageComponent.GetStorageDevice();
            using (StorageContainer container = storageDevice.OpenContainer("Dungeon Adventure - Save Data"))
            {
                SaveData(main.player, FileNamePrefix + "player.xml", container);
                SaveData(main.staticMonsters.levelMonsters, FileNamePrefix + "monster.xml", container);
                SaveData(main.player.ItemsCarried, FileNamePrefix + "carried_items.xml", container);
                // A null value, such as an empty equipment slot, still leaves an empty file,
                // because File.Open creates it before GetType throws and the error is swallowed.
                SaveData(main.player.CurrentWeapon, FileNamePrefix + "equipped_weapon.xml", container);
                SaveData(main.player.CurrentArmor, FileNamePrefix + "equipped_armor.xml", container);
                SaveData(main.player.CurrentRings, FileNamePrefix + "equipped_rings.xml", container);
                SaveData(main.level.CURRENT_LEVEL, FileNamePrefix + "current_level.xml", container);
                SaveData(main.level.skeletons, FileNamePrefix + "skeletons.xml", container);
                SaveLevel(container);

                SaveData(main.staticItems.levelItems, FileNamePrefix + "items.xml", container);
                SaveData(main.player.TotalTurns, FileNamePrefix + "turns.xml", container);
                SaveCookie(true);
                container.Dispose();
            }
        }

        /// <summary>
        /// Wraps the level's door, passage, room and tile collections in a Map; the Map holds the
        /// same collections, not copies.
        /// </summary>
        static Map CreateMap()
        {
            return new Map()
            {
                doors = main.level.doors,
                passages = main.level.passages,
                rooms = main.level.rooms,
                tiles = main.level.tiles
            };
        }

        /// <summary>
        /// Binary layout: the door count, then for each door a bool, two sbytes, two ints for
        /// position and four for the room (27 bytes each); the passage count and two ints each; the
        /// room count and four ints each; the staircase count, then a byte and two ints each; then
        /// every tile as three bytes. Positions are cast to int, so fractions are dropped.
        /// </summary>
        static void SaveLevel(StorageContainer sc)
        {
            try
            {
                string path = Path.Combine(sc.Path, FileNamePrefix + "map.dat");
                // FileMode.Create truncates any earlier map.dat, so no old bytes trail the new
                // data.
                using (FileStream file = File.Open(path, FileMode.Create))
                {
                    BinaryWriter writer = new BinaryWriter(file);

                    int DoorCount = main.level.doors.Count;
                    writer.Write(DoorCount);
                    foreach (Door d in main.level.doors)
                    {
                        writer.Write(d.Connected);
                        // Each direction component is a signed byte, so a direction of -1 is kept.
                        writer.Write((sbyte)d.dir.X);
                        writer.Write((sbyte)d.dir.Y);
                        writer.Write((int)d.position.X);
                        writer.Write((int)d.position.Y);
                        writer.Write(d.room.X); writer.Write(d.room.Y); writer.Write(d.room.Width); writer.Write(d.room.Height);
                    }

                    int PassageCount = main.level.passages.Count;
                    writer.Write(PassageCount);
                    foreach (Passage p in main.level.passages)
                    {
                        writer.Write((int)p.position.X);
                        writer.Write((int)p.position.Y);
                    }

                    int roomCount = main.level.rooms.Count;
                    writer.Write(roomCount);
                    foreach (Room r in main.level.rooms)
                    {
                        writer.Write(r.sizePosition.X);
                        writer.Write(r.sizePosition.Y);
                        writer.Write(r.sizePosition.Width);
                        writer.Write(r.sizePosition.Height);
                    }

                    int staircaseCount = main.level.staircases.Count;
                    writer.Write(staircaseCount);
                    foreach (Staircase s in main.level.staircases)
                    {
                        writer.Write((byte)s.direction);
                        writer.Write((int)s.position.X);
                        writer.Write((int)s.position.Y);
                    }

                    // Tiles go column by column, x outer and y inner, with no size header; an 80
                    // by 25 grid gives 2000 tiles and 6000 bytes. LoadLevel reads with the same
                    // loops, so the level size at load must equal the size at save or every later
                    // byte is misread.
                    for (int i = 0; i < main.level.LevelXsize; ++i)
                    {
                        for (int j = 0; j < main.level.LevelYsize; ++j)
                        {
                            Tile t = main.level.GetTile(i, j);
                            writer.Write((byte)t.coveredBy);
                            writer.Write((byte)t.tileType);
                            writer.Write(t.Visible);
                        }
                    }
                    writer.Close();
                    file.Close();
                }
            }
            // A map that can't be written fails the save, so the player is told to try again.
            catch { throw; }
        }
        /// <summary>
        /// Replaces the door, passage, room and staircase lists of the level built at start. If the
        /// file is short or missing, the exception is passed on and the load fails.
        /// </summary>
        static void LoadLevel(StorageContainer sc)
        {
            try
            {

                string path = Path.Combine(sc.Path, FileNamePrefix + "map.dat");
                using (FileStream file = File.Open(path, FileMode.Open))
                {
                    BinaryReader read = new BinaryReader(file);
                    // The lists are cleared before reading, so a file that ends early leaves the
                    // level partly filled when the exception propagates.
                    main.level.doors.Clear();
                    main.level.passages.Clear();
                    main.level.rooms.Clear();
                    main.level.staircases.Clear();

                    int DoorCount = read.ReadInt32();
                    for (int i = 0; i < DoorCount; ++i)
                    {
                        Door d = new Door();
                        d.Connected = read.ReadBoolean();
                        d.dir = new Vector2(read.ReadSByte(), read.ReadSByte());
                        d.position = new Vector2(read.ReadInt32(), read.ReadInt32());
                        d.room = new Rectangle(read.ReadInt32(), read.ReadInt32(), read.ReadInt32(), read.ReadInt32());
                        main.level.doors.Add(d);
                    }

                    int PassageCount = read.ReadInt32();
                    for (int i = 0; i < PassageCount; ++i)
                    {
                        Passage p = new Passage();
                        p.position = new Vector2(read.ReadInt32(), read.ReadInt32());
                        main.level.passages.Add(p);
                    }

                    int roomCount = read.ReadInt32();
                    for (int i = 0; i < roomCount; ++i)
                    {
                        Room r = new Room();
                        r.sizePosition = new Rectangle(read.ReadInt32(), read.ReadInt32(), read.ReadInt32(), read.ReadInt32());
                        main.level.rooms.Add(r);
                    }

                    int staircaseCount = read.ReadInt32();
                    for (int i = 0; i < staircaseCount; ++i)
                    {
                        Staircase s = new Staircase();
                        s.direction = (StaircaseDirection)read.ReadByte();
                        s.position = new Vector2(read.ReadInt32(), read.ReadInt32());
                        main.level.SetTileCovered(s.position, CoveredBy.Staircase);
                        main.level.staircases.Add(s);
                    }

                    // The tile count comes from the current level size, not from the file, and
                    // each tile goes into the existing tiles array, so that array must already be
                    // at least LevelXsize by LevelYsize.
                    for (int i = 0; i < main.level.LevelXsize; ++i)
                    {
                        for (int j = 0; j < main.level.LevelYsize; ++j)
                        {
                            Tile t = new Tile();
                            t.position = new Vector2(i, j);
                            t.coveredBy = (CoveredBy)read.ReadByte();
                            t.tileType = (TileType)read.ReadByte();
                            t.Visible = read.ReadBoolean();
                            main.level.tiles[i, j] = t;
                        }
                    }
                    read.Close();
                    file.Close();
                }
            }
            catch { throw; }
        }


        /// <summary>
        /// The serializer type comes from the object's runtime type, so a List&lt;Monster&gt; is
        /// written as that list type. Any failure is swallowed, which can leave an empty or partial
        /// file after FileMode.Create has truncated it.
        /// </summary>
        static void SaveData(object o, string name, StorageContainer storageContainer)
        {
            try
            {
                string path = Path.Combine(storageContainer.Path, name);
                using (var file = File.Open(path, FileMode.Create))
                {
                    Type t = o.GetType();
                    XmlSerializer xs = new XmlSerializer(t);
                    xs.Serialize(file, o);
                    file.Close();
                }
            }
            catch { }
        }

        public static void LOADGAME()
        {
            if (StorageComponent.GetStorageState() != StorageDeviceState.IsReady)
            {
                return;
            }

            StorageDevice storageDevice = StorageComponent.GetStorageDevice();

            // ReadObject returns null when a single object can't be read, as for an empty equipment
            // slot. The casts to int below then throw NullReferenceException; a list that can't be
            // read throws in ReadObject. Either fails the load.
            using (StorageContainer container = storageDevice.OpenContainer("Dungeon Adventure - Save Data"))
            {
                // first load the player
                main.player = (Player)ReadObject(main.player, FileNamePrefix + "player.xml", container);
                // The loaded player is re-initialized before its item and equipment fields are
                // replaced by the reads below.
                main.player.Initialize(main.screenManager, main, main.staticItems, false);
                // now load the monsters from a file
                main.staticMonsters.levelMonsters = (List<Monster>)ReadObject(main.staticMonsters.levelMonsters, FileNamePrefix + "monster.xml", container);
                // now the level
                LoadLevel(container);
                // now the items the player is carrying
                main.player.ItemsCarried = (List<Item>)ReadObject(main.player.ItemsCarried, FileNamePrefix + "carried_items.xml", container);
                // weapon
                main.player.CurrentWeapon = (Item)ReadObject(main.player.CurrentWeapon, FileNamePrefix + "equipped_weapon.xml", container);
                // armor
                main.player.CurrentArmor = (Item)ReadObject(main.player.CurrentArmor, FileNamePrefix + "equipped_armor.xml", container);
                // rings
                main.player.CurrentRings = (List<Item>)ReadObject(main.player.CurrentRings, FileNamePrefix + "equipped_rings.xml", container);
                // current level
                main.level.CURRENT_LEVEL = (int)ReadObject(main.level.CURRENT_LEVEL, FileNamePrefix + "current_level.xml", container);

                main.level.skeletons = (List<Skeleton>)ReadObject(main.level.skeletons, FileNamePrefix + "skeletons.xml", container);

                // The turn count is boxed as an int, so an Int32 serializer reads it back.
                main.player.TotalTurns = (int)ReadObject(main.player.TotalTurns, FileNamePrefix + "turns.xml", container);

                main.staticItems.levelItems = (List<Item>)ReadObject(main.staticItems.levelItems, FileNamePrefix + "items.xml", container);


                // Runs last, once every piece has been read into the level and the lists.
                main.level.ResetTileCoveredByStatus();
                container.Dispose();
            }
        }

        /// <summary>
        /// Clears the flag, deletes every save file, then loads the main menu over a plain
        /// BackgroundScreen with a message that the save is corrupted.
        /// </summary>
        public static void Restart(ScreenManager sm)
        {
            RestartMe = false;
            DELETEGAME();
            LoadingScreen.Load(sm, false, null,
                          new BackgroundScreen(),
                          new MainMenuScreen(),
                          new MessageBoxScreen("The saved game data is corrupted", "continue", "")
                          );
        }

        /// <summary>
        /// Deserializes a Map from map.xml and swaps its four collections into the level. If
        /// reading throws, nothing is assigned, because the assignments only follow a successful
        /// Deserialize, and the error is swallowed.
        /// </summary>
        static void ReadMap(StorageContainer storageContainer)
        {
            try
            {
                string path = Path.Combine(storageContainer.Path, FileNamePrefix + "map.xml");
                using (var file = File.Open(path, FileMode.Open))
                {
                    XmlSerializer xs = new XmlSerializer(typeof(Map));
                    Map m = (Map)xs.Deserialize(file);
                    main.level.doors = m.doors;
                    main.level.passages = m.passages;
                    main.level.rooms = m.rooms;
                    main.level.tiles = m.tiles;
                    m = null;
                    file.Close();
                }
            }
            catch { }
        }


        static void ReadData(object o, string name, StorageContainer storageContainer)
        {
            try
            {
                string path = Path.Combine(storageContainer.Path, name);
                using (var file = File.Open(path, FileMode.Open))
                {
                    Type t = o.GetType();
                    XmlSerializer xs = new XmlSerializer(t);
                    o = xs.Deserialize(file);
                    file.Close();
                }
            }
            catch { }
        }

        /// <summary>
        /// The current value only supplies the type for the serializer and is left unchanged; a new
        /// object read from the file is returned. A null current value makes o.GetType() throw, so
        /// a non-list read returns null. Example: for a current level of 3, the boxed int selects
        /// an Int32 serializer and the saved number is returned.
        /// </summary>
        static object ReadObject(object o, string name, StorageContainer storageContainer)
        {
            object obj = null;
            try
            {
                string path = Path.Combine(storageContainer.Path, name);
                using (FileStream file = File.Open(path, FileMode.Open))
                {
                    Type t = o.GetType();
                    XmlSerializer xs = new XmlSerializer(t);
                    obj = xs.Deserialize(file);
                    file.Close();
                }
            }
            catch
            {
                // A list is never null in play, so one that can't be read fails the load.
                if (o is System.Collections.IList) throw;
            }
            return obj;
        }

        public static void DELETEGAME()
        {
            try
            {
                // If storage is not ready, nothing is deleted and IsSaveThere keeps its value.
                if (StorageComponent.GetStorageState() != StorageDeviceState.IsReady)
                    return;

                StorageDevice storageDevice = StorageComponent.GetStorageDevice();
                using (StorageContainer container = storageDevice.OpenContainer("Dungeon Adventure - Save Data"))
                {
                    // Every file SAVEGAME writes is removed.
                    DeleteData(FileNamePrefix + "player.xml", container);
                    DeleteData(FileNamePrefix + "monster.xml", container);
                    DeleteData(FileNamePrefix + "carried_items.xml", container);
                    DeleteData(FileNamePrefix + "equipped_weapon.xml", container);
                    DeleteData(FileNamePrefix + "equipped_armor.xml", container);
                    DeleteData(FileNamePrefix + "equipped_rings.xml", container);
                    DeleteData(FileNamePrefix + "current_level.xml", container);
                    DeleteData(FileNamePrefix + "skeletons.xml", container);
                    DeleteData(FileNamePrefix + "map.dat", container);
                    DeleteData(FileNamePrefix + "items.xml", container);
                    DeleteData(FileNamePrefix + "turns.xml", container);
                    DeleteData(FileNamePrefix + "cookie.dat", container);
                    // Death deletes the save too, so the main menu must stop offering Continue.
                    MainMenuScreen.IsSaveThere = false;
                }
            }
            catch { }
        }

        /// <summary>
        /// Computed on every access from the controlling player, so each player gets a separate set
        /// of file names in the shared container.
        /// </summary>
        static string FileNamePrefix
        {
            get
            {
                return Control.ControllingPlayer.NameFromPlayer();
            }
        }

        /// <summary>
        /// File.Delete does nothing for a missing file, and any other error is swallowed, so one
        /// failed deletion never stops the rest of DELETEGAME's deletions.
        /// </summary>
        static void DeleteData(string name, StorageContainer storageContainer)
        {
            try
            {
                string path = Path.Combine(storageContainer.Path, name);
                File.Delete(path);
            }
            catch
            { }
        }


        /// <summary>
        /// Only player.xml is checked, so true does not mean the other files exist. Storage that is
        /// not ready, or any error, gives false.
        /// </summary>
        public static bool SaveGameExists()
        {
            try
            {
                if (StorageComponent.GetStorageState() != StorageDeviceState.IsReady)
                {
                    return false;
                }

                StorageDevice storageDevice = StorageComponent.GetStorageDevice();
                using (StorageContainer container = storageDevice.OpenContainer("Dungeon Adventure - Save Data"))
                {
                    string path = Path.Combine(container.Path, FileNamePrefix + "player.xml");
                    if (File.Exists(path))
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
            }
            catch { }
            return false;
        }

    }
}
