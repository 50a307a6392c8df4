using System.Collections.Generic;

namespace rogue
{
    /// <summary>
    /// for the rings system i dont have the items read from file
    /// because, essentially, there is one item, but the 'descriptions' 
    /// of these rings are rendering the read-in items useless.
    /// so, i will make the rings just-in-time on the level, 
    /// and assign them different levels
    /// one to two of these should be spawned each floor lvl
    /// </summary>
    public partial class Rings
    {
        Main main;

        /// <summary>
        /// The used flags are only cleared at construction, so one Rings instance never repeats a
        /// name.
        /// </summary>
        bool[] Ring_name_used = new bool[7];
        string[] Ring_name = new string[7];

        public Rings(Main m)
        {
            main = m;
            InitRingNames();
        }       

        #region Rings
        /// <summary>
        /// Same retry as the potion names. Each ring name is handed out once, and the recursion
        /// never returns if more rings are named than there are names to draw.
        /// </summary>
        string GetRingName()
        {
            int i = main.random.Next( 0, Ring_name.Length);
            if (Ring_name_used[i])
            {
                return GetRingName();
            }
            else
            {
                Ring_name_used[i] = true;
                return Ring_name[i];
            }
        }

        void InitRingNames()
        {
            Ring_name[0] = "wooden ring";
            Ring_name_used[0] = false;
            Ring_name[1] = "gold ring";
            Ring_name_used[1] = false;
            Ring_name[2] = "diamond ring";
            Ring_name_used[2] = false;
            Ring_name[3] = "opal ring";
            Ring_name_used[3] = false;
            Ring_name[4] = "jade ring";
            Ring_name_used[4] = false;
            Ring_name[5] = "clay ring";
            Ring_name_used[5] = false;
            Ring_name[6] = "sapphire ring";
            Ring_name_used[6] = false;
        } 
        #endregion
    }
}
