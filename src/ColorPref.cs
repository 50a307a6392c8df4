/*
 * Saves and loads the game's display, sound, rumble and tutorial preferences as one binary file,
 * color.dat, in the storage container. Save writes every static field as a single byte in a fixed
 * order, and Load reads the bytes back in that same order before assigning any field. Both methods
 * do nothing when the storage device is not ready, and both swallow every exception. After a
 * successful load, the player and message display fonts are refreshed from the new values.
 */
#region Using Statement

using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Storage;
using System.IO;
#endregion
namespace rogue
{
    #region States
    /// <summary>
    /// Each enum is written as its numeric value in one byte, so reordering members would change
    /// what existing saved bytes mean.
    /// </summary>
    internal enum ColorMode { Color, Monochrome };
    internal enum EnemyColorMode { On, Off };
    internal enum CameraMoveType { Moving, Locked};
    internal enum MusicMode {On, Off };
    internal enum SoundFXMode { On, Off };
    internal enum GraphicMode { Graphic, Ascii };
    internal enum RumbleMode { Full, Heartbeat, Damage, None }
    internal enum TutorialState { Uncompleted, Completed }
    internal enum UseAvatarPicture { Yes, No }
    #endregion
    internal class ColorPref
    {
        #region Fields
        /// <summary>
        /// These defaults stay in effect when no file exists, storage is not ready, or reading the
        /// file fails.
        /// </summary>
        public static ColorMode ColorMode = ColorMode.Color;
        public static EnemyColorMode EnemyColorMode = EnemyColorMode.On;
        public static CameraMoveType CameraMoveType = CameraMoveType.Moving;
        public static MusicMode MusicMode = MusicMode.On;
        public static SoundFXMode SoundFXMode = SoundFXMode.On;
        public static GraphicMode GraphicMode = GraphicMode.Graphic;
        /// <summary>
        /// BinaryWriter stores this bool as one byte, so every setting takes exactly one byte in
        /// the file.
        /// </summary>
        public static bool ShownOptionsPlugMenu = false;
        public static RumbleMode RumbleMode = RumbleMode.Full;
        public static TutorialState TutorialState = TutorialState.Uncompleted;
        public static UseAvatarPicture UseAvatarPicture = UseAvatarPicture.Yes;
        public static Vignette Vignette = Vignette.On;
        public static MessageDisplayFont MessageDisplayFont = MessageDisplayFont.Readable;
        #endregion
        public static void Save()
        {
            // Any storage or I/O exception is caught and ignored, so a failed save gives no error.
            try
            {
                if (StorageComponent.GetStorageState() == StorageDeviceState.IsReady)
                {
                    // Determine the full path to the color.dat file.
                    using (StorageContainer container = StorageComponent.GetStorageDevice().OpenContainer("Dungeon Adventure - Save Data"))
                    {
                        // FileMode.Create replaces an existing color.dat, so each save rewrites
                        // the whole file.
                        string path = Path.Combine(container.Path, "color.dat");

                        using FileStream stream = System.IO.File.Open(path, FileMode.Create);
                        // The 12 bytes must match Load's read order, which differs from the field
                        // order above: Vignette and MessageDisplayFont come before
                        // UseAvatarPicture.
                        BinaryWriter bwr = new BinaryWriter(stream);

                        // Write the binary file
                        bwr.Write((byte)ColorMode);
                        bwr.Write((byte)EnemyColorMode);
                        bwr.Write((byte)CameraMoveType);
                        bwr.Write((byte)MusicMode);
                        bwr.Write((byte)SoundFXMode);
                        bwr.Write((byte)GraphicMode);
                        bwr.Write(ShownOptionsPlugMenu);
                        bwr.Write((byte)RumbleMode);
                        bwr.Write((byte)TutorialState);
                        bwr.Write((byte)Vignette);
                        bwr.Write((byte)MessageDisplayFont);
                        // Written last, because Load reads this byte only when a twelfth byte
                        // exists.
                        bwr.Write((byte)UseAvatarPicture);

                        // Closing the writer flushes its buffered bytes before the stream is
                        // closed.
                        bwr.Close();

                        stream.Close();
                        stream.Dispose();
                    }
                }
            }
            catch
            {
            }
        }
        public static void Load()
        {
            try
            {
                if (StorageComponent.GetStorageState() == StorageDeviceState.IsReady)
                {
                    // Determine the full path to the color.dat file.
                    using (StorageContainer container = StorageComponent.GetStorageDevice().OpenContainer("Dungeon Adventure - Save Data"))
                    {
                        string path = Path.Combine(container.Path, "color.dat");

                        // If there is no file, every field keeps its current value.
                        if (System.IO.File.Exists(path) == true)
                        {
                            using FileStream stream = System.IO.File.Open(path, FileMode.Open);
                            BinaryReader brr = new BinaryReader(stream);

                            // All values go into locals first, so a file too short for these reads
                            // throws here and the catch leaves every field unchanged.
                            byte _ColorMode = brr.ReadByte();
                            byte _EnemyColorMode = brr.ReadByte();
                            byte _CameraMoveType = brr.ReadByte();
                            byte _MusicMode = brr.ReadByte();
                            byte _SoundFXMode = brr.ReadByte();
                            byte _GraphicMode = brr.ReadByte();
                            bool _ShownOptionsPlugMenu = brr.ReadBoolean();
                            byte _RumbleMode = brr.ReadByte();
                            byte _TutorialState = brr.ReadByte();
                            byte _Vignette = brr.ReadByte();
                            byte _MessageDisplayFont = brr.ReadByte();
                            // Files saved before this preference was stored end here and keep it.
                            byte _UseAvatarPicture = stream.Position < stream.Length ? brr.ReadByte() : (byte)UseAvatarPicture;

                            ColorMode = (ColorMode)_ColorMode;
                            EnemyColorMode = (EnemyColorMode)_EnemyColorMode;
                            CameraMoveType = (CameraMoveType)_CameraMoveType;
                            MusicMode = (MusicMode)_MusicMode;
                            SoundFXMode = (SoundFXMode)_SoundFXMode;
                            GraphicMode = (GraphicMode)_GraphicMode;
                            ShownOptionsPlugMenu = _ShownOptionsPlugMenu;
                            RumbleMode = (RumbleMode)_RumbleMode;
                            TutorialState = (TutorialState)_TutorialState;
                            Vignette = (Vignette)_Vignette;
                            MessageDisplayFont = (MessageDisplayFont)_MessageDisplayFont;
                            UseAvatarPicture = (UseAvatarPicture)_UseAvatarPicture;

                            brr.Close();

                            stream.Close();
                            stream.Dispose();

                            // Both font refreshes run only after the fields are assigned, so they
                            // see the loaded values.
                            Player.UpdateFont();
                            MessageDisplayComponent.UpdateFont();
                        }
                    }
                }
            }
            catch
            {
            }
        }
    }
}
