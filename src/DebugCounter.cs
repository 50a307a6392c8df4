/*
 * Measures named time spans in milliseconds with Environment.TickCount and draws the results as a
 * column of text. SetCounter starts a span, EndCounter with the same title stops it, and
 * DispCounters shows every recorded title with its total. ClearCounters empties the list.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace rogue
{
    public class DebugCounter
    {
        private List<Timer> Timers;
        /// <summary>
        /// When false, setting, ending and drawing do nothing, but ClearCounters still empties the
        /// list.
        /// </summary>
        public bool ENABLED = true;
        private SpriteFont Font;

        public DebugCounter(SpriteFont font)
        {
            this.Timers = new List<Timer>();
            this.Font = font;
        }

        public void SetCounter(string title)
        {
            if (ENABLED)
            {
                // A new timer is added on every call, even when that title already exists.
                Timer timer = new Timer();
                timer.Title = title;
                timer.StartTime = Environment.TickCount;
                Timers.Add(timer);
            }
        }

        public void EndCounter(string title)
        {
            if (ENABLED)
            {
                // Only the first timer with a matching title is ended, so with duplicate titles
                // the later ones keep a total of zero.
                foreach (Timer t in Timers)
                {
                    if (t.Title == title)
                    {
                        t.EndTime = Environment.TickCount;
                        t.TotalTime = t.EndTime - t.StartTime;
                        break;
                    }
                }
            }
        }

        public void DispCounters(SpriteBatch sb)
        {
            if (ENABLED)
            {
                for (int i = 0; i < Timers.Count; i++)
                {
                    // Rows start at (400, 200) and step down 30 pixels, so the third timer is
                    // drawn at y = 260.
                    sb.DrawString(Font,
                        Timers[i].Title + ": " + Timers[i].TotalTime.ToString(),
                        new Vector2(400, 200 + (i * 30)),
                        Color.White);
                }
            }
        }

        public void ClearCounters()
        {
            this.Timers.Clear();
        }

        private class Timer
        {
            public int StartTime;
            public int EndTime;
            public int TotalTime;
            public string Title;
        }
    }
}
