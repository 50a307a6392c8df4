/*
 * Displays a scrollable ten-row high score table that fades in and out and rotates its last column
 * between date, name and class. Each constructor fills a fixed-size array from HighscoreComponent
 * and counts its non-null prefix. When the storage device is ready, Update queues
 * LoadInitialScores on the thread pool about a second after construction. That worker reloads,
 * deduplicates and filters the scores, then raises the volatile FinishedLoading flag, which gates
 * button handling and row drawing. UpdateAlpha runs every frame, drives both fades and closes the
 * screen.
 */
#region Using Statements
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.Audio;
using System.Threading;
#endregion

namespace rogue
{
	/// <summary>
	/// Shows the high score list, loading the stored scores in the background.
	/// </summary>
	class HighScoreScreen : GameScreen
	{
		#region Fields
		/// <summary>
		/// Capacity of every score array the screen allocates; entries are packed from index 0 and
		/// the first null marks the end of the list.
		/// </summary>
		private const int ScoreList_Limit = 1000000;

		Texture2D blank;

        /// <summary>
        /// Count of entries before the first null in toShow, recounted every frame in Update once
        /// loading finishes, and the upper bound for yOffSet.
        /// </summary>
        private int NumberOfScores;

        /// <summary>
        /// Four animated arrows stored as Left, Right, Up, Down; Update resets one to its
        /// StartPosition when the matching direction is pushed.
        /// </summary>
        private Arrow[] arrows;
        private Texture2D arrowLR, arrowUD;

		/// <summary>
		/// Scores currently listed, in the order HighscoreComponent returned them or after
		/// SortScores_Local compacted them.
		/// </summary>
		private Highscore[] toShow;

        /// <summary>
        /// Zero-based index of the first visible row; Update clamps it to 0 through
        /// NumberOfScores-1.
        /// </summary>
        private int yOffSet;
        private PlayerIndex playerIndex;
        private int TimeSinceDPadDown, TimeSinceDPadUp, TimeSinceThumbStickDown, TimeSinceThumbStickUp, TimeSinceThumbStickLeft, TimeSinceThumbStickRight,
                    TimeSinceDPadLeft, TimeSinceDPadRight;
        private int TimeSinceStart;

        private GamePadState[] prevGamePadState = new GamePadState[4];

        private int ThumbStickMoveDelay = 200;
        private int DPadMoveDelay = 100;
        private float ThumbstickSensitivity = .3f;

        private float ThumbstickSensitivityLR = .5f;
        private int ThumbStickMoveLRDelay = 250;
        private int DPadMoveLRDelay = 100;

        /// <summary>
        /// Chooses between the "Local Scores" and "Global Scores" headings in Draw.
        /// </summary>
        private bool ScoreTypeIsLocal = true;

        /// <summary>
        /// When set by the third constructor, Draw recolors the local entry whose gamer matches
        /// whoDoneIt's name and whose time equals lastScoreTime.
        /// </summary>
        private bool highlightLastScore;
        private DateTime lastScoreTime;
        private PlayerIndex whoDoneIt;

        private bool ShowAll = false;

        /// <summary>
        /// FromGame makes UpdateAlpha push a background screen and the main menu when this screen
        /// closes.
        /// </summary>
        private bool FromGame = false, FromNetGame = false;
        private NetworkSession networkSession = null;

        /// <summary>
        /// Filter passed to GetHighscores; Draw labels "1" as Single Player and any other value as
        /// Multiplayer.
        /// </summary>
        private string curFILTER = "1";

        private Texture2D xboxButtonA, xboxButtonB, xboxButtonX, xboxButtonY, xboxDPad, xboxLeftThumbstick;

        private SpriteFont scoreFont;

        /// <summary>
        /// Names collected by ChangeScoreList_Single; it is never cleared in this class, so names
        /// persist between calls.
        /// </summary>
        private List<GamerName> GamerNameList = new List<GamerName>();

        #region async loading

        TimeSpan TimeSinceLoadingStarted = TimeSpan.Zero;
        bool StorageDeviceAvailable = true;
        bool StartedInitialLoad = false;
        /// <summary>
        /// Written by the thread-pool worker and read each frame on the game thread, hence
        /// volatile.
        /// </summary>
        volatile bool FinishedLoading = false;

        #endregion

        /// <summary>
        /// Best score among local entries, or -1 when none was found; it goes into the Brag
        /// message.
        /// </summary>
        long PlayersHighestScore;

        FilterMode curFilterMode = FilterMode.LocalSingle;

        /// <summary>
        /// AutoCycle switches the last column after two seconds at full brightness; Manual switches
        /// it only when the right shoulder is pressed.
        /// </summary>
        NameCycleState cycleState = NameCycleState.AutoCycle;
        /// <summary>
        /// TextAlpha fades the rotating last column, GoingUp gives its direction, and DestAlpha is
        /// the target for the whole-screen Alpha.
        /// </summary>
        float TextAlpha = 0f;
        bool GoingUp = true;
        float DestAlpha = 1f;

        /// <summary>
        /// Which value the last column shows; advanced in declaration order each time TextAlpha
        /// falls to zero.
        /// </summary>
        NameState nameState = NameState.a_Date;
        float Alpha;
        /// <summary>
        /// Exiting and ExitStartTime open the two-second exit window checked in UpdateAlpha.
        /// </summary>
        bool Exiting = false;
        int ExitStartTime = 0;

        /// <summary>
        /// Millisecs value when TextAlpha first reached 1; the flag records it only once per
        /// fade-in.
        /// </summary>
        int timeSinceFinishedStateSwitch;
        bool settimeSinceFinishedStateSwitch = false;

        #endregion

		#region Initialization

		/// <summary>
		/// Opens the screen with the single-player scores. Transition times are zero, so visible
		/// fades come from UpdateAlpha instead. Example: if indices 0 to 24 are filled and 25 is
		/// null, the counting loop stops at i = 25 and NumberOfScores becomes 25.
		/// </summary>
		public HighScoreScreen(PlayerIndex player, bool fromGame)
		{
			TransitionOnTime = TimeSpan.FromSeconds(0.0);
			TransitionOffTime = TimeSpan.FromSeconds(0);
            playerIndex = player;
            FromGame = fromGame;

			toShow = new Highscore[ScoreList_Limit];
            HighscoreComponent.Global.GetHighscores(toShow, curFILTER);
            
            TimeSinceStart = Environment.TickCount;

            ShowAll = true;

            // If every slot is filled, the loop finds no null and NumberOfScores keeps its default
            // of 0.
            for (int i = 0; i < toShow.Length; i++)
            {
                if(toShow[i] == null)
                {
                    NumberOfScores = i;
                    break;
                }
            }
		}

        /// <summary>
        /// Same setup as the first constructor, additionally keeping the network session and
        /// setting FromNetGame.
        /// </summary>
        public HighScoreScreen(PlayerIndex player, bool fromGame, NetworkSession session)
        {
            TransitionOnTime = TimeSpan.FromSeconds(0.0);
            TransitionOffTime = TimeSpan.FromSeconds(0);

                networkSession = session;
                FromNetGame = true;

            playerIndex = player;
            FromGame = fromGame;

            toShow = new Highscore[ScoreList_Limit];
            HighscoreComponent.Global.GetHighscores(toShow, curFILTER);

            TimeSinceStart = Environment.TickCount;

            ShowAll = true;

            for (int i = 0; i < toShow.Length; i++)
            {
                if (toShow[i] == null)
                {
                    NumberOfScores = i;
                    break;
                }
            }
        }

        /// <summary>
        /// Opens the list with one result marked for highlighting. FromGame stays false, so closing
        /// this screen adds no menu screens.
        /// </summary>
        public HighScoreScreen(PlayerIndex player, DateTime when, PlayerIndex who)
        {
            TransitionOnTime = TimeSpan.FromSeconds(0.0);
            TransitionOffTime = TimeSpan.FromSeconds(0);
            playerIndex = player;
            ShowAll = false;

            toShow = new Highscore[ScoreList_Limit];
            HighscoreComponent.Global.GetHighscores(toShow, curFILTER);
            
            TimeSinceStart = Environment.TickCount;
            highlightLastScore = true;
            lastScoreTime = when;
            whoDoneIt = who;

            for (int i = 0; i < toShow.Length; i++)
            {
                if (toShow[i] == null)
                {
                    NumberOfScores = i;
                    break;
                }
            }
        }

        /// <summary>
        /// Keeps the first entry for each gamer name, in order, and rewrites toShow with only those
        /// entries packed from index 0. Example: gamers A, B, A, C become A, B, C followed by
        /// nulls. Because GamerNameList carries over between calls, a second call drops every gamer
        /// already recorded.
        /// </summary>
        private void ChangeScoreList_Single()
        {
            List<Highscore> temp = new List<Highscore>();

            for (int i = 0; i < toShow.Length; i++)
            {
                if(toShow[i] != null && NotInGamerNameList(toShow[i].Gamer))
                {
                    GamerName GN = new GamerName(toShow[i].Gamer);
                    GamerNameList.Add(GN);

                    temp.Add(toShow[i]);
                }
            }

            // Clearing every slot first makes the tail past temp.Count read null, which ends the
            // list for the counting loops and Draw.
            for (int i = 0; i < toShow.Length; i++)
                toShow[i] = null;

            for (int i = 0; i < temp.Count; i++)
                toShow[i] = temp[i];

            temp = null;
            ShowAll = false;
        }

        /// <summary>
        /// Reloads scores for playerIndex only, under the current filter, into a new array.
        /// </summary>
        private void ChangeScoreList_All()
        {
            // A fresh array keeps entries from the previous filter from lingering past the new
            // list's end; NumberOfScores catches up on the next Update.
            toShow = null;
            toShow = new Highscore[ScoreList_Limit];

            HighscoreComponent.Global.GetHighscores(toShow, playerIndex, curFILTER);

            ShowAll = true;
        }

        /// <summary>
        /// Stores the filter before reloading so that ChangeScoreList_All applies it.
        /// </summary>
        private void ChangeScoreList_PlayerMode(string filter)
        {
            curFILTER = filter;

            ChangeScoreList_All();
        }

        /// <summary>
        /// Linear search by exact string equality; returns true when the list is empty.
        /// </summary>
        private bool NotInGamerNameList(string gamer)
        {
            foreach(GamerName g in GamerNameList)
            {
                if (g.Name == gamer)
                {
                    return false;
                }
            }
            return true;
        }

		/// <summary>
		/// Prompts left by earlier screens are released first so only this screen's prompts show.
		/// The method then loads textures, builds the arrow animations and decides whether
		/// background loading will run.
		/// </summary>
		public override void LoadContent()
		{
            base.LoadContent();
            ScreenManager.buttonComponent.ReleasePrompts();

            SoundComponent.StartMusic(GameMusic.Menu);

			blank = Content.Load<Texture2D>("blank");

            xboxButtonA = ButtonPromptsComponent.xboxButtonA;
            xboxButtonB = ButtonPromptsComponent.xboxButtonB;
            xboxButtonX = ButtonPromptsComponent.xboxButtonX;
            xboxButtonY = ButtonPromptsComponent.xboxButtonY;
            xboxDPad = ButtonPromptsComponent.xboxDPad;
            xboxLeftThumbstick = ButtonPromptsComponent.xboxLeftThumbstick;

            arrowLR = Content.Load<Texture2D>("arrow3");
            arrowUD = Content.Load<Texture2D>("arrow2");

            scoreFont = ScreenManager.Font;

            // Each arrow rests at EndPosition; after a move it is reset to StartPosition and
            // UpdateArrows slides it back one unit per frame. Example for Left: with saferect.X
            // 64, the start X is 74 and the end X is 104, so the slide lasts 30 frames.
            Rectangle saferect = SafeRect;

            arrows = new Arrow[4];
            
            int ArrowOffX = -10;

            arrows[0] = new Arrow();
            arrows[0].dir = Direction.Left;
            arrows[0].position = new Vector2(saferect.X + 50 + ArrowOffX, saferect.Height / 2);
            arrows[0].StartPosition = new Vector2(saferect.X + 20 + ArrowOffX, saferect.Height / 2);
            arrows[0].EndPosition = new Vector2(saferect.X + 50 + ArrowOffX, saferect.Height / 2);

            // The right arrow is anchored 100 units left of saferect.Width and then shifted right
            // by 150; it starts at r.X + 200 and slides left to r.X + 170.
            Rectangle r = saferect;
            r.X = saferect.Width;
            r.X -= 100;

            ArrowOffX = 150;

            arrows[1] = new Arrow();
            arrows[1].dir = Direction.Right;
            arrows[1].position = new Vector2(r.X + 20 + ArrowOffX, saferect.Height / 2);
            arrows[1].StartPosition = new Vector2(r.X + 50 + ArrowOffX, saferect.Height / 2);
            arrows[1].EndPosition = new Vector2(r.X + 20 + ArrowOffX, saferect.Height / 2);

            // This local hides the yOffSet field, so these offsets only place the Up and Down
            // arrows and leave the scroll position at 0.
            int yOffSet = 15;

            arrows[2] = new Arrow();
            arrows[2].dir = Direction.Up;
            arrows[2].position = new Vector2(saferect.Width / 2 + saferect.X - 11, saferect.Y + 70 + yOffSet);
            arrows[2].StartPosition = new Vector2(saferect.Width / 2 + saferect.X - 11, saferect.Y + 50 + yOffSet);
            arrows[2].EndPosition = new Vector2(saferect.Width / 2 + saferect.X - 11, saferect.Y + 70 + yOffSet);

            // The Down arrow ends at Height + 70 and starts 20 units lower at Height + 90, so it
            // slides upward.
            yOffSet = 140;

            arrows[3] = new Arrow();
            arrows[3].dir = Direction.Down;
            arrows[3].position = new Vector2(saferect.Width / 2 - 11 + saferect.X, saferect.Height - 70 + yOffSet);
            arrows[3].StartPosition = new Vector2(saferect.Width / 2 - 11 + saferect.X, saferect.Height - 50 + yOffSet);
            arrows[3].EndPosition = new Vector2(saferect.Width / 2 - 11 + saferect.X, saferect.Height - 70 + yOffSet);

            ScreenManager.buttonComponent.AddPrompt("lb", "Auto Cycle", new Vector2(80, 40), ScreenManager.Font, ButtonPromptsComponent.ButtonPromptPosition.TopLeft);
            ScreenManager.buttonComponent.AddPrompt("leftthumbstick", "Move", new Vector2(40, 40), ScreenManager.Font, ButtonPromptsComponent.ButtonPromptPosition.TopLeft);
            ScreenManager.buttonComponent.AddPrompt("a", "Continue", new Vector2(40, 40), ScreenManager.Font, ButtonPromptsComponent.ButtonPromptPosition.TopLeft);

            ScreenManager.buttonComponent.AddPrompt("rb", "Manual Cycle", new Vector2(80, 40), ScreenManager.Font, ButtonPromptsComponent.ButtonPromptPosition.TopRight);
            ScreenManager.buttonComponent.AddPrompt("x", "Toggle Score Type", new Vector2(40, 40), ScreenManager.Font, ButtonPromptsComponent.ButtonPromptPosition.TopRight);
            ScreenManager.buttonComponent.AddPrompt("y", "Brag", new Vector2(40, 40), ScreenManager.Font, ButtonPromptsComponent.ButtonPromptPosition.TopRight);

            //Need a storage device!
            if(StorageComponent.GetStorageState() != StorageDeviceState.IsReady)
            {
                StorageDeviceAvailable = false;
            }
             
            // Without a ready device no worker is ever queued and FinishedLoading is set at once,
            // so the constructor's list is shown together with the storage message.
            if (StorageDeviceAvailable)
                StartedInitialLoad = false;
            else
                FinishedLoading = true;

            // Resetting elapsed time stops the time spent loading content from counting as one
            // long frame.
            ScreenManager.Game.ResetElapsedTime();
		}

        /// <summary>
        /// Runs on a thread-pool thread: reload from storage, run one update pass, remove
        /// duplicates, refill toShow, keep local entries, compute the best score. Exceptions are
        /// swallowed, and FinishedLoading is set after the try, so a failed load still ends the
        /// loading message.
        /// </summary>
        private void LoadInitialScores(object data)
        {
            try
            {
                //Load the scores
                HighscoreComponent.Reload();

                HighscoreComponent.Global.Update(new GameTime());

                //Try to remove any duplicate entries
                curFILTER = "1";
                ScoreTypeIsLocal = true;

                HighscoreComponent.Global.RemoveDuplicates();

                // The refill reuses the existing array; SortScores_Local then swaps in a new array
                // holding only the local entries.
                HighscoreComponent.Global.GetHighscores(toShow, curFILTER);
                SortScores_Local();
                GetPlayersHighScore();
            }
            catch
            {
            }

            FinishedLoading = true;
        }

        /// <summary>
        /// Scans the whole array and skips nulls instead of stopping at the first one. Because hi
        /// starts at -1, the result is -1 when no local entry exists. Example: local scores 120 and
        /// 340 give 340.
        /// </summary>
        private void GetPlayersHighScore()
        {
            long hi = -1;
            foreach (Highscore h in toShow)
            {
                if (h != null && h.IsLocal && h.Score > hi)
                    hi = h.Score;
            }
            PlayersHighestScore = hi;
        }

		public override void UnloadContent()
		{
		}
        #endregion

		#region Update and Draw

        /// <summary>
        /// Moves each arrow one unit per call toward its EndPosition and stops there; the case
        /// comments give the step direction.
        /// </summary>
        private void UpdateArrows()
        {
            foreach (Arrow a in arrows)
            {
                if (a != null)
                {
                    switch (a.dir)
                    {
                        case Direction.Left: //(+1,0)
                            if (a.position.X < a.EndPosition.X)
                                a.position.X += 1;
                            break;
                        case Direction.Right: //(-1,0)
                            if (a.position.X > a.EndPosition.X)
                                a.position.X -= 1;
                            break;
                        case Direction.Up: //(0,+1)
                            if (a.position.Y < a.EndPosition.Y)
                                a.position.Y += 1;
                            break;
                        case Direction.Down: //(0,-1)
                            if (a.position.Y > a.EndPosition.Y)
                                a.position.Y -= 1;
                            break;
                    }
                }
            }
        }

        private enum Direction
        {
            Left,
            Right,
            Up,
            Down
        }

        private class Arrow
        {
            public Direction dir;
            public Vector2 position;
            public Vector2 EndPosition;
            public Vector2 StartPosition;
        }

        /// <summary>
        /// arrowLR serves the left and right arrows and arrowUD the up and down ones, each drawn at
        /// native size. Left flips its texture horizontally and Down flips its texture vertically.
        /// All arrows fade with the screen Alpha.
        /// </summary>
        private void DrawArrows(SpriteBatch spriteBatch)
        {
            Texture2D t;
            Rectangle r;
            foreach (Arrow a in arrows)
            {
                if (a != null)
                {
                    t = arrowLR;

                    if (a.dir == Direction.Up || a.dir == Direction.Down)
                        t = arrowUD;
                    r = new Rectangle((int)a.position.X, (int)a.position.Y, t.Width, t.Height);
                    switch (a.dir)
                    {
                        case Direction.Left:
                            spriteBatch.Draw(t, r, null, GetColor(Color.White), 0, Vector2.Zero, SpriteEffects.FlipHorizontally, 0);
                            break;
                        case Direction.Right:
                            spriteBatch.Draw(t, r, null, GetColor(Color.White), 0, Vector2.Zero, SpriteEffects.None, 0);
                            break;
                        case Direction.Up:
                            spriteBatch.Draw(t, r, null, GetColor(Color.White), 0, Vector2.Zero, SpriteEffects.None, 0);
                            break;
                        case Direction.Down:
                            spriteBatch.Draw(t, r, null, GetColor(Color.White), 0, Vector2.Zero, SpriteEffects.FlipVertically, 0);
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Copies toShow, then rebuilds it at the same length with only non-null IsLocal entries
        /// packed from index 0 in their original order. Example: [L1, G1, L2, null] becomes [L1,
        /// L2, null, null]. The copy is needed because toShow is replaced before the filtering
        /// runs.
        /// </summary>
        private void SortScores_Local()
        {

            Highscore[] temp = new Highscore[toShow.Length];
            toShow.CopyTo(temp, 0);

            toShow = null;
            toShow = new Highscore[temp.Length];

            int t = 0;
            for (int i = 0; i < temp.Length; i++)
            {
                if (temp[i] != null && temp[i].IsLocal)
                {
                    toShow[t] = temp[i];
                    t++;
                }
            }
        }

        /// <summary>
        /// Before loading finishes, only the load trigger and the fades run; after that, buttons,
        /// scrolling and exit handling take effect.
        /// </summary>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

#region async storage loading
            if (StorageDeviceAvailable)
            {
                // Waits until Millisecs is at least one second past TimeSinceStart;
                // StartedInitialLoad ensures only one worker is ever queued.
                if (!StartedInitialLoad && Millisecs >= TimeSinceStart + 1000)
                {
                    ThreadPool.QueueUserWorkItem(new WaitCallback(LoadInitialScores));
                    StartedInitialLoad = true;
                }
            }
#endregion

            // Fades update on every frame, including while loading, so the screen fades in behind
            // the loading text.
            UpdateAlpha();

            if (FinishedLoading)
            {
                // Setting GoingUp false fades the last column out and advances it once. In Manual
                // mode the column then stays at full brightness until the next press.
                if (Control.Input.buttonhit_rightshoulder)
                {
                    cycleState = NameCycleState.Manual;
                    GoingUp = false;
                }
                if (Control.Input.buttonhit_leftshoulder)
                {
                    cycleState = NameCycleState.AutoCycle;
                }
                if (Control.Input.buttonhit_Y)
                {
                    TellAFriend.BeginPrompt(Control.ControllingPlayer, "Try and beat my high score of " + PlayersHighestScore.ToString() + " on Dungeon Adventure! It's available on the Indie Games channel (Game Marketplace -> Indie Games).");
                }

                // Recounted every frame because the X button or the worker can replace toShow.
                for (int i = 0; i < toShow.Length; i++)
                {
                    if (toShow[i] == null)
                    {
                        NumberOfScores = i;
                        break;
                    }
                }

                UpdateArrows();


                // X steps curFilterMode and wraps after AllSingle, so it alternates between
                // LocalSingle and AllSingle. Both use filter "1", and LocalSingle also keeps only
                // local entries. yOffSet is not reset here, but the clamp below keeps it in range.
                if (Control.Input.buttonhit_X)
                {
                    SoundComponent.PlaySound(GameSound.MenuSelection);
                    curFilterMode++;

                    if (curFilterMode > FilterMode.AllSingle)
                        curFilterMode = FilterMode.LocalSingle;

                    toShow = null;
                    toShow = new Highscore[ScoreList_Limit];

                    switch (curFilterMode)
                    {
                        case FilterMode.LocalSingle:
                            curFILTER = "1";
                            ScoreTypeIsLocal = true;
                            HighscoreComponent.Global.GetHighscores(toShow, curFILTER);
                            SortScores_Local();
                            break;
                        case FilterMode.AllSingle:
                            curFILTER = "1";
                            ScoreTypeIsLocal = false;
                            HighscoreComponent.Global.GetHighscores(toShow, curFILTER);
                            break;
                    }
                }

                    // On each frame that Control.Input.Velocity is nonzero on an axis, the list
                    // scrolls one row vertically or ten rows horizontally. The matching arrow is
                    // reset so it replays its slide, and a sound plays. Out-of-range results are
                    // corrected by the clamp at the end.
                    int currentTime = Environment.TickCount;
                    if (Control.Input.Velocity.Y < 0)
                    {
                        TimeSinceThumbStickUp = currentTime;
                        yOffSet--;
                        arrows[2].position = arrows[2].StartPosition;
                        SoundComponent.PlaySound(GameSound.MenuMove);
                    }
                    if (Control.Input.Velocity.Y > 0)
                    {
                        TimeSinceThumbStickDown = currentTime;
                        yOffSet++;
                        arrows[3].position = arrows[3].StartPosition;
                        SoundComponent.PlaySound(GameSound.MenuMove);
                    }

                    if (Control.Input.Velocity.X > 0)
                    {
                        TimeSinceThumbStickRight = currentTime;
                        yOffSet += 10;
                        arrows[1].position = arrows[1].StartPosition;
                        SoundComponent.PlaySound(GameSound.MenuSelectionAlt1);
                    }
                    if (Control.Input.Velocity.X < 0)
                    {
                        TimeSinceThumbStickLeft = currentTime;
                        yOffSet -= 10;
                        arrows[0].position = arrows[0].StartPosition;
                        SoundComponent.PlaySound(GameSound.MenuSelectionAlt1);
                    }

                if (Environment.TickCount > TimeSinceStart + 500) //Need the delay so we don't forward to another screen too quickly.
                {
                    // Any of these buttons starts the exit: DestAlpha 0 fades the screen out, and
                    // ExitStartTime caps the exit at two seconds in UpdateAlpha.
                    if (Control.Input.buttonhit_A || Control.Input.buttonhit_B || Control.Input.buttonhit_start || Control.Input.buttonhit_select)
                    {
                        ScreenManager.buttonComponent.ReleasePrompts();
                        DestAlpha = 0;
                        Exiting = true;
                        ExitStartTime = Millisecs;
                    }
                }

                // Order matters: with no scores the upper clamp runs last and leaves yOffSet at
                // -1, and Draw then shows "(0-0/0)". With 25 scores, yOffSet is capped at 24.
                if (yOffSet < 0)
                    yOffSet = 0;
                if (yOffSet > NumberOfScores-1)
                    yOffSet = NumberOfScores-1;

            }
        }

        /// <summary>
        /// Input is read from Control.Input in Update, so this override only rejects a null state.
        /// </summary>
        public override void HandleInput(InputState input)
        {
            if (input == null)
                throw new ArgumentNullException("input");
        }

		#endregion

        /// <summary>
        /// Moves the screen Alpha toward DestAlpha by 0.02 up or 0.04 down, about 50 frames to fade
        /// in and 25 to fade out. Alpha starts at 0 and is raised to 0.02 before the exit test, so
        /// the screen does not close on its first frame.
        /// </summary>
        private void UpdateAlpha()
        {
            if (Alpha < DestAlpha) Alpha += .02f;
            if (Alpha > DestAlpha) Alpha -= .04f;

            // Closes when the fade-out reaches zero or two seconds after the exit began, whichever
            // comes first.
            if ((Alpha <= 0) || (Exiting && Millisecs >= ExitStartTime + 2000))
            {
                ExitScreen();
                if (FromGame)
                {
                    ScreenManager.AddScreen(new BackgroundScreen(), null);
                    ScreenManager.AddScreen(new MainMenuScreen(), null);
                }
            }

            // The column fade moves 0.05 per frame, so 0 to 1 takes 20 frames.
            if (GoingUp) TextAlpha += .05f;
            else TextAlpha -= .05f;

            if (TextAlpha > 1)
            {
                TextAlpha = 1;

                if (!settimeSinceFinishedStateSwitch)
                {
                    timeSinceFinishedStateSwitch = Millisecs;
                    settimeSinceFinishedStateSwitch = true;
                }
            }

            if (TextAlpha < 0) TextAlpha = 0;

            // In AutoCycle, once TextAlpha has been held at 1 for more than 2000 ms, the fade-out
            // starts. When it reaches 0, nameState advances (a_Date, b_Name, c_Class, then back to
            // a_Date) and the column fades back in.
            if (GoingUp)
            {
                if (cycleState == NameCycleState.AutoCycle && settimeSinceFinishedStateSwitch && Millisecs > timeSinceFinishedStateSwitch + 2000)
                {
                    settimeSinceFinishedStateSwitch = false;
                    GoingUp = false;
                }
            }
            else if (TextAlpha <= 0f) //<= makes sure we don't overload as it counts back down
            {
                TextAlpha = 0f;

                nameState++;

                if (nameState > NameState.c_Class)
                    nameState = NameState.a_Date;

                GoingUp = true;
            }
        }

        /// <summary>
        /// Takes the smaller of TextAlpha and Alpha so the rotating column never outshines the rest
        /// during a screen fade. Example: TextAlpha 1 and Alpha 0.3 give 0.3.
        /// </summary>
        private Color GetColor_Alpha(Color c)
        {
            float alpha = TextAlpha;

            if (TextAlpha > Alpha)
                alpha = Alpha;

            return new Color(c, alpha);
        }

        /// <summary>
        /// Applies the screen-wide Alpha; the NonPremultiplied blend set in Draw treats it as
        /// straight transparency.
        /// </summary>
        private Color GetColor(Color c)
        {
            return new Color(c, Alpha);
        }

		public override void Draw(GameTime gameTime)
		{
            Rectangle saferect = SafeRect;

			SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
			// NonPremultiplied is needed because every color here keeps full RGB and carries its
			// fade only in the alpha component.
			spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);

            DrawArrows(spriteBatch);

            string scoreTypeText = "";
            if (ScoreTypeIsLocal)
                scoreTypeText = "Local Scores";
            else
                scoreTypeText = "Global Scores";

            // Headings are centered at the safe area's middle minus half their measured width.
            spriteBatch.DrawString(ScreenManager.Font, scoreTypeText, new Vector2(saferect.Width / 2 + saferect.X - (ScreenManager.Font.MeasureString(scoreTypeText).X / 2), saferect.Y + 40), GetColor(Color.White));

            string playModeText = "";

            if (curFILTER == "1")
                playModeText = "Single Player";
            else
                playModeText = "Multiplayer";

            spriteBatch.DrawString(ScreenManager.Font, playModeText, new Vector2(saferect.Width / 2 + saferect.X - (ScreenManager.Font.MeasureString(playModeText).X / 2), saferect.Y), GetColor(Color.White));


            if (FinishedLoading)
            {
                int currentIn = 0;
                int currentDisp = 0;
                // yPlace is the base for all rows; DrawScore adds one line height per visible row
                // number, so the first row sits one line below the range text.
                int yPlace = saferect.Y + 100;
                // Shows the first visible row, the last visible row and the total. Example: 25
                // scores with yOffSet 5 give "(6-15/25)", and yOffSet 20 gives "(21-25/25)".
                string disp_range = "(" + (NumberOfScores < 1 ? 0 : yOffSet + 1).ToString() + "-" + ((yOffSet + 10 < NumberOfScores) ? yOffSet + 10 : NumberOfScores).ToString() + "/" + NumberOfScores.ToString() + ")";
                
                    spriteBatch.DrawString(ScreenManager.Font, disp_range, new Vector2((saferect.X + (saferect.Width / 2)) - (ScreenManager.Font.MeasureString(disp_range).X / 2), saferect.Y + 100), GetColor(Color.White));
                
                if (toShow != null)
                {
                    // Walks the packed entries until the first null. currentIn counts positions
                    // from 1, and currentDisp numbers the visible rows 1 to 10 for vertical
                    // placement.
                    for (int i = 0; i < toShow.Length; i++)
                    {
                        if (toShow[i] == null)
                            break;

                        currentIn++;

                        // currentIn is 1-based, so this draws rows yOffSet+1 through yOffSet+10,
                        // the ten rows disp_range reports.
                        if (currentIn > yOffSet && currentIn < yOffSet + 11)
                        {
                            Highscore h = toShow[i];
                            if (h != null)
                            {
                                currentDisp++;
                                // Each row is drawn twice: a black copy shifted one unit right and
                                // down, then the colored copy on top, giving a drop shadow.
                                DrawScore(spriteBatch, currentIn, h.Gamer, h.Score, h.When, yPlace + 1, currentDisp, saferect, h.Message, false, true);
                                DrawScore(spriteBatch, currentIn, h.Gamer, h.Score, h.When, yPlace, currentDisp, saferect, h.Message, false, false);
                                // The matching entry is redrawn in SkyBlue over its normal row;
                                // its shadow pass stays black because DrawScore lets the shadow
                                // color override the highlight.
                                if (highlightLastScore && h.IsLocal && h.Gamer == HighscoreComponent.NameFromPlayer(whoDoneIt) && h.When == lastScoreTime)
                                {
                                    DrawScore(spriteBatch, currentIn, h.Gamer, h.Score, h.When, yPlace + 1, currentDisp, saferect, h.Message, true, true);
                                    DrawScore(spriteBatch, currentIn, h.Gamer, h.Score, h.When, yPlace, currentDisp, saferect, h.Message, true, false);
                                }
                            }
                        }
                    }
                }
            }

            if (!FinishedLoading)
            {
                // This timer advances only here, by each frame's elapsed game time.
                TimeSinceLoadingStarted += gameTime.ElapsedGameTime;

                string LoadString = "";
                // Dot count is the truncated value of (seconds × 5) mod 5, cycling through 0 to 4
                // dots each second. Example: at 1.5 s, 7.5 mod 5 = 2.5, giving 2 dots.
                for (int i = 0; i < (int)((TimeSinceLoadingStarted.TotalSeconds * 5) % 5); i++)
                {
                    LoadString += ".";
                }

                string r2 = "Loading Global Scoreboard" + LoadString;
                spriteBatch.DrawString(ScreenManager.Font, r2, new Vector2(SafeRect.Center.X - (ScreenManager.Font.MeasureString(r2).X / 2), SafeRect.Top + 150), new Color(Color.White, Alpha));
            }
            else if (!StorageDeviceAvailable)
            {
                // Reached only when loading finished without a storage device, because LoadContent
                // set FinishedLoading directly in that case.
                string r2 = "Please connect a storage device";
                string r3 = "to use the Global Scoreboard!";
                
                spriteBatch.DrawString(ScreenManager.Font, r2, new Vector2(SafeRect.Center.X - (ScreenManager.Font.MeasureString(r2).X / 2), saferect.Top + 150), new Color(Color.White, Alpha));
                spriteBatch.DrawString(ScreenManager.Font, r3, new Vector2(SafeRect.Center.X - (ScreenManager.Font.MeasureString(r3).X / 2), saferect.Top + 190), new Color(Color.White, Alpha));
            }

			spriteBatch.End();

			// If the game is transitioning on or off, fade it out to black.
			if (TransitionPosition > 0)
				ScreenManager.FadeBackBufferToBlack(255 - TransitionAlpha );
		}

        /// <summary>
        /// Draws one row's four columns at X offsets 10, 80, 270 and 510 past a safe area shifted
        /// 80 units right; Rectangle is a struct passed by value, so the caller's copy is
        /// unchanged. The row's y is StartY plus bar times the height of "ABC01". shadow forces
        /// black and adds one unit to x; highlight alone gives SkyBlue.
        /// </summary>
        private void DrawScore(SpriteBatch spriteBatch, int num, string gamertag, long score, DateTime when, int StartY, int bar, Rectangle saferect, string msg, bool highlight, bool shadow)
        {
            saferect.X += 80; //start it over a little

            int offset = 0;

            Color c = Color.White;

            if (highlight)
                c = Color.SkyBlue;

            if (shadow)
            {
                c = Color.Black;
                offset = 1;
            }

            spriteBatch.DrawString(scoreFont, num.ToString() + ".  ", new Vector2(saferect.X + 10 + offset, StartY + ScreenManager.Font.MeasureString("ABC01").Y * bar), GetColor(c));
            // Drops the first character of msg and shows the rest as the floor; msg must have at
            // least one character or Substring throws.
            spriteBatch.DrawString(scoreFont, "Floor " + msg.Substring(1, msg.Length - 1) + ".", new Vector2(saferect.X + 80 + offset, StartY + ScreenManager.Font.MeasureString("ABC01").Y * bar), GetColor(c));
            spriteBatch.DrawString(scoreFont, "Gold " + score.ToString() + ".", new Vector2(saferect.X + 270 + offset, StartY + ScreenManager.Font.MeasureString("ABC01").Y * bar), GetColor(c));

            string third = "";

            // gamertag is read as name#class: b_Name takes the text before the first '#', and
            // c_Class takes the text after it. Without a '#', IndexOf returns -1, so the name case
            // throws and the class case shows the whole tag.
            switch (nameState)
            {
                case NameState.a_Date: //Date/Time
                    third = when.ToString();
                    break;
                case NameState.b_Name: //Name
                    third = gamertag.Substring(0, gamertag.IndexOf('#'));
                    break;
                case NameState.c_Class: //Class
                    third = gamertag.Substring(gamertag.IndexOf('#') + 1, gamertag.Length - (gamertag.IndexOf('#') + 1));
                    break;
            }

            // Only this column uses GetColor_Alpha, so only it fades during the column cycle.
            spriteBatch.DrawString(scoreFont, third, new Vector2(saferect.X + 510 + offset, StartY + ScreenManager.Font.MeasureString("ABC01").Y * bar), GetColor_Alpha(c)); //Date/Time
        }

        private void DrawHeaders(SpriteBatch spriteBatch)
        {
        }

        /// <summary>
        /// Declaration order is the order the X button cycles through; Update wraps after
        /// AllSingle.
        /// </summary>
        private enum FilterMode
        {
            LocalSingle,
            AllSingle
        }

        /// <summary>
        /// Declaration order is the rotation order of the last column; UpdateAlpha wraps after
        /// c_Class.
        /// </summary>
        private enum NameState
        {
            a_Date,
            b_Name,
            c_Class
        }

        private enum NameCycleState
        {
            AutoCycle,
            Manual
        }

        /// <summary>
        /// Holds one gamer name in GamerNameList; NotInGamerNameList compares entries by Name.
        /// </summary>
        private class GamerName
        {
            public string Name;
            public GamerName(string name)
            {
                Name = name;
            }
        }

	}
}
