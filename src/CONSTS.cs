/*
 * Holds static settings: a base directory on the local drive and a flag for loading content.
 */
namespace rogue
{
    public class CONSTS
    {

		public static string PCHardDriveDirectory = @"C:\DungeonAdventure\";
		public static bool LoadContentFromGameDirectory = false;


           



        public CONSTS()
        {
           
        }
    }
}
