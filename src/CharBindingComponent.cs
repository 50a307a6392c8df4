/*
 * Keeps a list of tile-name pairs, filled from an XML file in the storage container or, if that
 * fails, from the fourteen names Init sets. Init must run before Load, because the default list
 * copies the name array as it stands then. Save writes the current list back to the same file.
 * GetTileFromString maps a tile name to its selected replacement name. GetCharFromTile maps a tile
 * name to the single character drawn for it.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework.Storage;
using System.Xml.Serialization;
using System.IO;

namespace rogue
{
    public class CharBindingComponent
    {
        /// <summary>
        /// Fills the fourteen slots of name, indices 0 to 13, which LoadDefault copies; if Load
        /// runs first, each default entry gets null names.
        /// </summary>
        public static void Init()
        {
            name[0] = "floor";
            name[1] = "horizontal_wall";
            name[2] = "vertical_wall";
            name[3] = "door";
            name[4] = "passage";
            name[5] = "player";
            name[6] = "weapon";
            name[7] = "armor";
            name[8] = "potion";
            name[9] = "ring";
            name[10] = "scroll";
            name[11] = "gold";
            name[12] = "food";
            name[13] = "stair";
        }

        public static void Load()
        {
            // If deserialization throws after the list was cleared, this fallback refills it, so a
            // failed user load never leaves CharBindings empty.
            if (LoadUserSucessful() == false)
            {
                LoadDefault();
            }
        }

        /// <summary>
        /// Returns true only when storage is ready, the file exists and it deserializes. A missing
        /// file, a storage state other than IsReady, or any exception all return false.
        /// </summary>
        private static bool LoadUserSucessful()
        {
            try
            {
                if (StorageComponent.GetStorageState() == StorageDeviceState.IsReady)
                {
                    using (StorageContainer container = StorageComponent.GetStorageDevice().OpenContainer("Dungeon Adventure - Save Data"))
                    {
                        string filename = Path.Combine(container.Path, "charbindings.xml");
                        
                        if (File.Exists(filename))
                        {
                            using (FileStream fs = File.Open(filename, FileMode.Open))
                            {
                                CharBindings.Clear();

                                XmlSerializer xr = new XmlSerializer(typeof(List<CharBind>));
                                // Assignment replaces the list object, so code holding the old
                                // reference keeps the old list; the file may hold any number of
                                // entries, not only fourteen.
                                CharBindings = (List<CharBind>)xr.Deserialize(fs);

                                fs.Close();
                                container.Dispose();

                                return true;
                            }
                        }
                        else
                        {
                            container.Dispose();

                            return false;
                        }
                    }
                }
                else
                {
                    return false;
                }
            }
            catch
            {
                return false;
            }
        }

        public static void Save()
        {
            try
            {
                if (StorageComponent.GetStorageState() == StorageDeviceState.IsReady)
                {
                    using (StorageContainer container = StorageComponent.GetStorageDevice().OpenContainer("Dungeon Adventure - Save Data"))
                    {
                        string filename = Path.Combine(container.Path, "charbindings.xml");

                        // FileMode.Create overwrites any earlier file from its start; every error
                        // in Save is swallowed, so callers get no sign that it failed.
                        using (FileStream fs = File.Open(filename, FileMode.Create))
                        {
                            XmlSerializer xw = new XmlSerializer(typeof(List<CharBind>));
                            xw.Serialize(fs, CharBindings);
                            fs.Close();
                        }

                        container.Dispose();
                    }
                }
            }
            catch
            {
            }
        }

        private static void LoadDefault()
        {
            CharBindings.Clear();
            CharBind cb;

            // One entry per name with both sides equal, so GetTileFromString("door") returns
            // "door" until a loaded file holds a different selected name.
            foreach (string bindName in name)
            {
                cb = new CharBind();
                cb.RealCharBind = bindName;
                cb.SelectedCharBind = bindName;
                CharBindings.Add(cb);
            }
        }

        /// <summary>
        /// Linear search where the first match wins if names repeat; a name with no match returns
        /// an empty string, which GetCharFromTile also maps to an empty string.
        /// </summary>
        public static string GetTileFromString(string s)
        {
            for (int i = 0; i < CharBindings.Count; i++)
            {
                if (CharBindings[i].RealCharBind == s)
                {
                    return CharBindings[i].SelectedCharBind;
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Any name without a case, such as "empty" or "", returns an empty string; for example
        /// "stair" returns "&lt;" and "gold" returns "*".
        /// </summary>
        public static string GetCharFromTile(string s)
        {
            string returnString = "";

            switch (s)
            {
                case "empty": returnString = ""; break;

                case "floor": returnString = "."; break;
                case "horizontal_wall": returnString = "-"; break;
                case "vertical_wall": returnString = "|"; break;

                case "door": returnString = "+"; break;
                case "passage": returnString = "#"; break;

                case "player": returnString = "@"; break;

                case "weapon": returnString = ")"; break;
                case "armor": returnString = "]"; break;
                case "potion": returnString = "!"; break;
                case "ring": returnString = "="; break;
                case "scroll": returnString = "?"; break;
                case "gold": returnString = "*"; break;
                case "food": returnString = ":"; break;

                case "stair": returnString = "<"; break;
            }

            return returnString;
            
        }

        /// <summary>
        /// Shared static state that Load, LoadDefault, Save and the lookups all read or replace.
        /// </summary>
        public static List<CharBind> CharBindings = new List<CharBind>();

        /// <summary>
        /// Sized to match the fourteen indices Init assigns.
        /// </summary>
        public static string[] name = new string[14];

    }

    public class CharBind
    {
        /// <summary>
        /// The fixed tile name that GetTileFromString matches against.
        /// </summary>
        public string RealCharBind;
        /// <summary>
        /// The name GetTileFromString returns for a match.
        /// </summary>
        public string SelectedCharBind;
    }
}
