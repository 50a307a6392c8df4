#region Using Statements
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;
#endregion

namespace rogue
{
    /// <summary>
    /// Keeps the high score table, best first, and stores it in its own storage container. The
    /// table is read from storage when storage first becomes ready and whenever Reload is called;
    /// every change is written back at once while storage is ready, or as soon as it becomes
    /// ready. The screens may call in from a pool thread while the game thread runs Update, so
    /// every member takes the same lock.
    /// </summary>
    public class HighscoreComponent : GameComponent
    {
        #region Fields

        /// <summary>
        /// Shown before trace messages, here and in Highscore. There is no network session in this
        /// port, so scores never leave this machine and the component is always a local host.
        /// </summary>
        public const string HostType = "Local";

        /// <summary>
        /// The file inside the container: one score per line, in Highscore.Encode form.
        /// </summary>
        private const string FileName = "Highscores.txt";

        /// <summary>
        /// The component the game created; null until then.
        /// </summary>
        public static HighscoreComponent Global { get; private set; }

        private readonly object sync = new object();
        private readonly string containerName;

        /// <summary>
        /// All scores, kept sorted best first (Highscore.CompareTo).
        /// </summary>
        private readonly List<Highscore> scores = new List<Highscore>();

        /// <summary>
        /// The stored table still has to be read. Nothing is written before that, so the file is
        /// never overwritten with an incomplete table.
        /// </summary>
        private bool loadPending = true;

        /// <summary>
        /// The table holds changes the file does not have yet.
        /// </summary>
        private bool dirty = false;

        /// <summary>
        /// The last read or write failed. Update then stops retrying on its own until storage
        /// becomes ready again or a caller asks (Reload, SetNewScore, RemoveDuplicates).
        /// </summary>
        private bool storageFailed = false;

        /// <summary>
        /// Storage state seen by the last Update, to notice when it becomes ready.
        /// </summary>
        private bool storageWasReady = false;

        #endregion

        #region Initialization

        /// <summary>
        /// Creates the component and makes it the Global one.
        /// </summary>
        /// <param name="game">The game.</param>
        /// <param name="session">A network session to share scores in. The network stand-in has
        /// none, so this is null and is not kept.</param>
        /// <param name="containerName">The storage container that holds the scores.</param>
        public HighscoreComponent(Game game, NetworkSession session, string containerName)
            : base(game)
        {
            if (string.IsNullOrEmpty(containerName))
                throw new ArgumentNullException("containerName");
            this.containerName = containerName;
            Global = this;
        }

        #endregion

        #region Update

        /// <summary>
        /// Reads the stored table when storage becomes ready (merging in any score set before
        /// that), then writes pending changes.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            lock (sync)
            {
                bool ready = StorageComponent.GetStorageState() == StorageDeviceState.IsReady;
                if (ready && !storageWasReady)
                {
                    // A device was (re)selected: read what it holds.
                    loadPending = true;
                    storageFailed = false;
                }
                storageWasReady = ready;

                if (!storageFailed)
                    SyncWithStorage();
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Reads the stored scores again, now if storage is ready, else once it becomes ready.
        /// Scores already in memory are kept; copies that match a stored score are dropped.
        /// </summary>
        public static void Reload()
        {
            HighscoreComponent component = Global;
            if (component == null)
                return;

            lock (component.sync)
            {
                component.loadPending = true;
                component.storageFailed = false;
                component.SyncWithStorage();
            }
        }

        /// <summary>
        /// The gamertag of the profile signed in on that controller, or "* Not Signed In *".
        /// </summary>
        public static string NameFromPlayer(PlayerIndex player)
        {
            return PlayerIndexExtensions.NameFromPlayer(player);
        }

        /// <summary>
        /// Fills into from index 0 with the scores whose message starts with filter, best first,
        /// and sets the remaining slots to null. The message's first character is the game mode
        /// ("1" for single player), so "1" gives the single-player scores; a null or empty filter
        /// gives all. Stops when into is full.
        /// </summary>
        /// <returns>The number of scores written.</returns>
        public int GetHighscores(Highscore[] into, string filter)
        {
            return FillHighscores(into, null, filter);
        }

        /// <summary>
        /// As GetHighscores(into, filter), but only the scores of the profile signed in on that
        /// controller: those whose gamer name (the text before the first '#') is its gamertag.
        /// </summary>
        /// <returns>The number of scores written.</returns>
        public int GetHighscores(Highscore[] into, PlayerIndex player, string filter)
        {
            return FillHighscores(into, NameFromPlayer(player), filter);
        }

        /// <summary>
        /// Drops every score that repeats an earlier one in all stored fields (time, gamer, score
        /// and message), and stores the result.
        /// </summary>
        public void RemoveDuplicates()
        {
            lock (sync)
            {
                if (RemoveDuplicateScores() > 0)
                {
                    dirty = true;
                }
                storageFailed = false;
                SyncWithStorage();
            }
        }

        /// <summary>
        /// Adds a local score, stamped with the current time, and stores the table.
        /// </summary>
        /// <param name="sender">The local player whose profile would send the score to a network
        /// session.</param>
        /// <param name="gamerIndex">The player the score belongs to; when gamer is empty, that
        /// profile's name is used.</param>
        /// <param name="gamer">The gamer text shown with the score (Player uses
        /// "name#description").</param>
        /// <param name="score">The score; higher is better.</param>
        /// <param name="message">The mode digit followed by the floor, e.g. "17".</param>
        /// <param name="share">Also send the score to the other machines of the network session.
        /// There is no session in this port, so the score stays local either way.</param>
        /// <param name="when">The time stamped on the new score, to find it again in the
        /// table.</param>
        public void SetNewScore(PlayerIndex sender, PlayerIndex gamerIndex, string gamer, long score,
            string message, bool share, out DateTime when)
        {
            if (string.IsNullOrEmpty(gamer))
                gamer = NameFromPlayer(gamerIndex);

            when = DateTime.Now;

            Highscore h = new Highscore();
            h.When = when;
            // ';' separates the stored fields and each line is one score, so neither may appear
            // in the text.
            h.Gamer = CleanField(gamer);
            h.Score = score;
            h.Message = CleanField(message);
            h.IsLocal = true;

            lock (sync)
            {
                InsertSorted(h);
                dirty = true;
                storageFailed = false;
                SyncWithStorage();
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Shared by both GetHighscores forms; a null gamerName matches every gamer.
        /// </summary>
        private int FillHighscores(Highscore[] into, string gamerName, string filter)
        {
            if (into == null)
                throw new ArgumentNullException("into");

            int count = 0;
            lock (sync)
            {
                foreach (Highscore h in scores)
                {
                    if (count >= into.Length)
                        break;
                    if (!string.IsNullOrEmpty(filter) &&
                        (h.Message == null || !h.Message.StartsWith(filter, StringComparison.Ordinal)))
                        continue;
                    if (gamerName != null && GamerName(h.Gamer) != gamerName)
                        continue;
                    into[count] = h;
                    count++;
                }
            }
            Array.Clear(into, count, into.Length - count);
            return count;
        }

        /// <summary>
        /// The gamer name part of a score's gamer text: everything before the first '#'.
        /// </summary>
        private static string GamerName(string gamer)
        {
            if (gamer == null)
                return string.Empty;
            int hash = gamer.IndexOf('#');
            return hash < 0 ? gamer : gamer.Substring(0, hash);
        }

        private static string CleanField(string s)
        {
            if (s == null)
                return string.Empty;
            return s.Replace(';', ',').Replace('\r', ' ').Replace('\n', ' ');
        }

        /// <summary>
        /// Inserts after every score that is at least as good, keeping the list best first.
        /// </summary>
        private void InsertSorted(Highscore h)
        {
            int i = 0;
            while (i < scores.Count && scores[i].CompareTo(h) <= 0)
                i++;
            scores.Insert(i, h);
        }

        /// <summary>
        /// Removes repeats, keeping the first of each; returns how many were removed. Every score
        /// is checked against all kept ones, not only its neighbour: CompareTo orders names by
        /// culture, so two different names can compare equal and separate a pair of repeats.
        /// </summary>
        private int RemoveDuplicateScores()
        {
            HashSet<string> seen = new HashSet<string>(StringComparer.Ordinal);
            int before = scores.Count;
            scores.RemoveAll(h => !seen.Add(Key(h)));
            return before - scores.Count;
        }

        /// <summary>
        /// The stored fields of a score, as one string: the same for two scores exactly when all
        /// four fields are equal (fields cannot hold ';').
        /// </summary>
        private static string Key(Highscore h)
        {
            return h.When.Ticks.ToString() + ";" + h.Gamer + ";" + h.Score.ToString() + ";" + h.Message;
        }

        /// <summary>
        /// Reads the file if a read is pending, then writes the table if it changed. Does nothing
        /// unless storage is ready and there is something to do. The caller holds the lock.
        /// </summary>
        private void SyncWithStorage()
        {
            if (!loadPending && !dirty)
                return;
            if (StorageComponent.GetStorageState() != StorageDeviceState.IsReady)
                return;

            StorageDevice device = StorageComponent.GetStorageDevice();
            if (device == null)
                return;

            try
            {
                using (StorageContainer container = device.OpenContainer(containerName))
                {
                    string filename = Path.Combine(container.Path, FileName);

                    if (loadPending)
                    {
                        Load(filename);
                        loadPending = false;
                    }

                    if (dirty)
                    {
                        Save(filename);
                        dirty = false;
                    }
                }
            }
            catch (Exception x)
            {
                // The table stays in memory; a failed read also blocks writing, so an unreadable
                // file is not replaced.
                storageFailed = true;
                Trace.WriteLine(string.Format("{0}: {1}", HostType, x.Message));
            }
        }

        /// <summary>
        /// Merges the stored scores with those in memory. Lines Decode rejects are skipped. If
        /// memory held scores the file lacks, the table is marked for writing.
        /// </summary>
        private void Load(string filename)
        {
            List<Highscore> loaded = new List<Highscore>();
            if (File.Exists(filename))
            {
                foreach (string line in File.ReadAllLines(filename))
                {
                    if (line.Length == 0)
                        continue;
                    Highscore h = new Highscore();
                    if (h.Decode(line))
                    {
                        // Every stored score was set on this machine.
                        h.IsLocal = true;
                        loaded.Add(h);
                    }
                }
            }

            HashSet<string> stored = new HashSet<string>(StringComparer.Ordinal);
            foreach (Highscore h in loaded)
                stored.Add(Key(h));
            foreach (Highscore h in scores)
            {
                if (!stored.Contains(Key(h)))
                {
                    loaded.Add(h);
                    dirty = true;
                }
            }

            loaded.Sort();
            scores.Clear();
            scores.AddRange(loaded);
        }

        /// <summary>
        /// Writes the whole table, best first, to a temporary file that then replaces the old one,
        /// so a failed write leaves the old file whole.
        /// </summary>
        private void Save(string filename)
        {
            string[] lines = new string[scores.Count];
            for (int i = 0; i < scores.Count; i++)
                lines[i] = scores[i].Encode();

            string temp = filename + ".tmp";
            File.WriteAllLines(temp, lines);
            File.Move(temp, filename, true);
        }

        #endregion
    }
}
