/*
 * Holds one highscore and converts it to and from a semicolon-separated string and a network
 * packet. Each conversion returns false on failure, after tracing the exception message prefixed
 * with HighscoreComponent.HostType. CompareTo orders entries by score from highest to lowest, then
 * by time with later entries first, then by gamer name in descending order, so a sorted list
 * starts with the best score.
 */
using System;
using Microsoft.Xna.Framework.Net;

namespace rogue
{
    /// <summary>
    /// A single highscore.
    /// </summary>
    public class Highscore : IComparable<Highscore>
    {
        public DateTime When;
        public string Gamer;
        public long Score;
        public string Message;
        /// <summary>
        /// Neither Encode nor Write includes this field, so it is lost when a score is stored as a
        /// string or sent over the network.
        /// </summary>
        public bool IsLocal = false;

        /// <summary>
        /// Encode to a string
        /// </summary>
        /// <returns></returns>
        public string Encode()
        {
            // Fields come out in the order ticks, gamer, score, message. Decode needs exactly four
            // parts, so the round trip holds only when Gamer and Message contain no ';'.
            return String.Format("{0};{1};{2};{3}",
                When.Ticks, Gamer, Score, Message);
        }

        /// <summary>
        /// Decode from a string
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public bool Decode(string str)
        {
            try
            {
                if (str == null)
                {
                    return false;
                }
                string[] split = str.Split(';');
                if (split.Length != 4)
                {
                    return false;
                }
                // A non-numeric part makes long.Parse throw, and the catch turns that into false.
                // Fields assigned before the failing parse keep their new values.
                When = new DateTime(long.Parse(split[0]));
                Gamer = split[1];
                Score = long.Parse(split[2]);
                Message = split[3];
                return true;
            }
            catch (Exception x)
            {
                System.Diagnostics.Trace.WriteLine(string.Format("{0}: {1}",
                    HighscoreComponent.HostType, x.Message));
                return false;
            }
        }

        /// <summary>
        /// Write to network
        /// </summary>
        /// <param name="wr"></param>
        /// <returns></returns>
        public bool Write(PacketWriter wr)
        {
            try
            {
                // Truncates Gamer and Message to 32 characters on this object itself, not just in
                // the packet.
                if (Gamer.Length > 32)
                {
                    Gamer = Gamer.Substring(0, 32);
                }
                if (Message.Length > 32)
                {
                    Message = Message.Substring(0, 32);
                }
                // Read must take the values in this same order and with the same types: Int64,
                // string, Int64, string.
                wr.Write(When.Ticks);
                wr.Write(Gamer);
                wr.Write(Score);
                wr.Write(Message);
            }
            catch (Exception x)
            {
                System.Diagnostics.Trace.WriteLine(string.Format("{0}: {1}",
                    HighscoreComponent.HostType, x.Message));
                return false;
            }
            return true;
        }

        /// <summary>
        /// Read from network
        /// </summary>
        /// <param name="rd"></param>
        /// <returns></returns>
        public bool Read(PacketReader rd)
        {
            try
            {
                When = new DateTime(rd.ReadInt64());
                Gamer = rd.ReadString();
                Score = rd.ReadInt64();
                Message = rd.ReadString();
            }
            catch (Exception x)
            {
                System.Diagnostics.Trace.WriteLine(string.Format("{0}: {1}",
                    HighscoreComponent.HostType, x.Message));
                return false;
            }
            return true;
        }

        /// <summary>
        /// Compare for being "greater than"
        /// </summary>
        /// <param name="other"></param>
        /// <returns></returns>
        public int CompareTo(Highscore other)
        {
            // A null other sorts after this entry. Example: this.Score 300 against other.Score 500
            // returns 1, which places the 500 entry first.
            if (other == null)
            {
                return -1;
            }
            if (other.Score > this.Score)
            {
                return 1;
            }
            if (other.Score < this.Score)
            {
                return -1;
            }
            if (other.When > this.When)
            {
                return 1;
            }
            if (other.When < this.When)
            {
                return -1;
            }
            return other.Gamer.CompareTo(this.Gamer);
        }
    }
}
