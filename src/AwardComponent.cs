/*
 * Tracks a fixed list of unlockable awards, shows an animated pop-up when one is earned, and
 * offers a scrollable screen listing them all. The constructor builds the default list and records
 * the instance. Static LoadContent must then be given a SpriteBatch before the first Update, since
 * Update and the pop-ups read its textures. Update loads the saved list once the storage device is
 * ready, then advances every pop-up, and Draw renders them. GetAward marks a match as earned,
 * queues a pop-up through Notify and writes the whole list back as XML through Save.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.Audio;
using System.Xml.Serialization;

namespace rogue
{
    public partial class AwardComponent : DrawableGameComponent {

        /// <summary>
        /// Maps a pop-up's curvePosition, from 0 to 1, to its drawing scale.
        /// </summary>
        static Curve awardNotifierScaleCurve;
        static Texture2D awardImg_P1, awardImg_P2, awardImg_P3, awardImg_P4, awardImg_locked;
        /// <summary>
        /// Pop-ups on screen, oldest first; Notify adds them and UpdateAwardPopUps removes finished
        /// ones.
        /// </summary>
        static List<AwardPopUp> awardPopUps = new List<AwardPopUp>();
        /// <summary>
        /// Shared by every instance and by the awards screen. InitializeAwards or a loaded save
        /// replaces it outright, so a reference to the old list goes stale.
        /// </summary>
        public static List<Award> AwardList = new List<Award>();

        /// <summary>
        /// Anchor point for pop-ups, recomputed on every Update from the title-safe area.
        /// </summary>
        static Vector2 Position;
        static Rectangle safeRect;
        static SpriteFont Font;

        /// <summary>
        /// Used as the container name and, with .xml appended, as the save file name.
        /// </summary>
        public static string StorageContainerName = "Dungeon Adventure - Save Data";
        public static string StorageFileName = "Awards";
        /// <summary>
        /// Alternates with the award title inside each pop-up. UpdateAwardPopUps compares curTitle
        /// to it by value to decide which text comes next.
        /// </summary>
        private static string AwardTitle = "       Awardment Unlocked!";

        private static SoundEffect SFX_AwardUnlocked;

        private static ContentManager content;

        private bool HasLoaded = false;

        #region Constructor
        /// <summary>
        /// Stores the game's ContentManager for the static LoadContent, fills AwardList with
        /// defaults so GetAward works before any save is read, and publishes this instance for
        /// ShowAwardsScreen.
        /// </summary>
        public AwardComponent(Game game)
            : base(game)
        {
            content = game.Content;
            InitializeAwards();
            AwardComponent.awardComponent = this;
        }
        #endregion

        #region LoadContent and UnloadContent
        private static SpriteBatch spriteBatch;
        /// <summary>
        /// Must run after the constructor, which sets content, and before the first Update, which
        /// reads awardImg_P1.Height.
        /// </summary>
        public static void LoadContent(SpriteBatch sBatch)
        {
            spriteBatch = sBatch;
            awardNotifierScaleCurve = content.Load<Curve>(@"AwardComponent\awardCurve");
            awardImg_P1 = content.Load<Texture2D>(@"AwardComponent\xbar_4_p1");
            awardImg_P2 = content.Load<Texture2D>(@"AwardComponent\xbar_4_p2");
            awardImg_P3 = content.Load<Texture2D>(@"AwardComponent\xbar_4_p3");
            awardImg_P4 = content.Load<Texture2D>(@"AwardComponent\xbar_4_p4");
            awardImg_locked = content.Load<Texture2D>(@"AwardComponent\xbar_4_lock");
            SFX_AwardUnlocked = content.Load<SoundEffect>(@"AwardComponent\SFX_award_unlocked");
            Font = content.Load<SpriteFont>(@"AwardComponent\AwardFont");
        }
        #endregion

        #region Update and Draw
        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            safeRect = Game.GraphicsDevice.Viewport.TitleSafeArea;
            // X is the horizontal centre of the safe area, and Y sits one award image height above
            // its bottom; pop-ups are drawn with a centred origin, so they grow outward from this
            // point.
            Position = new Vector2(safeRect.X + safeRect.Width / 2, safeRect.Y + safeRect.Height - (awardImg_P1.Height * 1f));

            // Loads only once, and only after storage connects; if the file can't be opened,
            // HasLoaded is reset so the next frame tries again, but a damaged file is not reread.
            if (!HasLoaded && StorageComponent.GetStorageState() == StorageDeviceState.IsReady) {
                HasLoaded = true;
                try {
                    using (StorageContainer container = StorageComponent.GetStorageDevice().OpenContainer(StorageContainerName)) {
                        // Named after the container rather than StorageFileName, and matches the
                        // path Save writes.
                        string filename = Path.Combine(container.Path, StorageContainerName + ".xml");
                        if (File.Exists(filename)) {
                            using (FileStream fs = File.Open(filename, FileMode.Open)) {
                                XmlSerializer ser = new XmlSerializer(typeof(List<Award>));
                                // Replaces the default list outright, so an award defined in
                                // InitializeAwards but absent from the file is not shown.
                                AwardList = (List<Award>)ser.Deserialize(fs);
                            }
                        } else {
                            // With no save yet, the defaults are rebuilt, which discards any award
                            // earned in memory before storage became ready.
                            InitializeAwards();
                        }
                        container.Dispose();
                    }
                } catch (InvalidOperationException) {
                    // The file could not be parsed, and won't be on a later frame either.
                } catch {
                    HasLoaded = false;
                }
            }

            // Runs every frame, even while storage is not ready, so pop-ups animate independently
            // of loading.
            UpdateAwardPopUps();
        }
        
        public override void Draw(GameTime gameTime) {
            base.Draw(gameTime);
            DrawAwardPopUps();
        }
        #endregion

        /// <summary>
        /// Compares title with each stored title after line breaks become spaces and both are
        /// lowercased; for example, a stored "Hex\nMaster" matches "hex master", while title itself
        /// keeps any line breaks. Only the first match counts, and an already earned award gets no
        /// pop-up and no save. P1GT and P2GT form the earner's name through GetName, and pi picks
        /// the pop-up image.
        /// </summary>
        public static void GetAward(string title, PlayerIndex pi, string P1GT, string P2GT) {
            foreach (Award _award in AwardList) {
                if (IgnoreLineBreaks(_award.Title.ToLower()) == title.ToLower()) {
                    if (_award.HasGotten == false) {
                        _award.HasGotten = true;
                        _award.gotWhen = DateTime.Now;
                        _award.GamerWhoGotIt = GetName(P1GT, P2GT);
                        // Unhides a hidden award so the awards screen shows its real title and
                        // description.
                        _award.Hidden = false;
                        Notify(_award.Title, pi, _award.Points);
                        // Writes the whole list; when storage isn't ready, the change lives only
                        // in memory.
                        Save();
                    }
                    break;
                }
            }
        }

        /// <summary>
        /// Joins the parts split on '\n' with single spaces, so "a\nb" becomes "a b". A string with
        /// no '\n' comes back unchanged, and "" gives "". Only '\n' is handled, so "a\r\nb" becomes
        /// "a\r b".
        /// </summary>
        private static string IgnoreLineBreaks(string s) {
            string[] strs = s.Split('\n');
            string rtn = "";
            for(int i = 0; i < strs.Length; i++) {
                rtn += strs[i];
                if(i < strs.Length - 1) {
                    rtn += " ";
                }
            }
            return rtn;
        }

        /// <summary>
        /// An empty second name gives n1 alone, otherwise "n1 &amp; n2". Only "" counts as absent,
        /// so a null n2 yields n1 followed by " &amp; ".
        /// </summary>
        private static string GetName(string n1, string n2) {
            if (n2 == "") {
                return n1;
            }
            return n1 + " & " + n2;
        }

        /// <summary>
        /// Overwrites the save with the full AwardList through File.Create and does nothing when
        /// storage isn't ready. Exceptions from opening or writing are not caught here and reach
        /// GetAward's caller.
        /// </summary>
        private static void Save() {
            if (StorageComponent.GetStorageState() == StorageDeviceState.IsReady) {
                using (StorageContainer container = StorageComponent.GetStorageDevice().OpenContainer(StorageContainerName)) {
                    string filename = Path.Combine(container.Path, StorageContainerName + ".xml");
                    using (FileStream fs = File.Create(filename)) {
                        XmlSerializer ser = new XmlSerializer(typeof(List<Award>));
                        ser.Serialize(fs, AwardList);
                    }
                    container.Dispose();
                }
            }
        }

        /// <summary>
        /// Starts a pop-up at zero scale, alpha and text alpha, aimed at full size and 0.75 alpha;
        /// UpdateAwardPopUps drives it from there. The banner shows first, and Title gets the point
        /// suffix, for example "Scholarly - 10a". The sound plays immediately, once per call.
        /// </summary>
        private static void Notify(string title, PlayerIndex idx, int Points) {
            AwardPopUp _awardPopUp = new AwardPopUp();
            _awardPopUp.Alpha = 0f;
            _awardPopUp.curvePosition = 0f;
            _awardPopUp.destAlpha = 0.75f;
            _awardPopUp.scale = 0f;
            _awardPopUp.Title = title + " - " + Points.ToString() + "a";
            _awardPopUp.destCurvePosition = 1f;
            _awardPopUp.curTitle = AwardTitle;
            // The four cases cover every PlayerIndex value, so image is always set.
            switch (idx) {
                case PlayerIndex.One: _awardPopUp.image = awardImg_P1; break;
                case PlayerIndex.Two: _awardPopUp.image = awardImg_P2; break;
                case PlayerIndex.Three: _awardPopUp.image = awardImg_P3; break;
                case PlayerIndex.Four: _awardPopUp.image = awardImg_P4; break;
            }
            _awardPopUp.TextAlpha = 0f;
            _awardPopUp.TextDestAlpha = 3f;
            SFX_AwardUnlocked.Play();
            awardPopUps.Add(_awardPopUp);
        }

        #region UpdateAwardPopups
        /// <summary>
        /// Advances each pop-up one step per Update, so timing depends on frames. Alpha climbs by
        /// 0.0075 to 0.75 in 100 steps, and curvePosition by 0.01 to 1 in 100 steps. Text alpha
        /// rises by 0.02 until it passes 2, then its target drops to 0 and it falls by 0.03. Each
        /// time it goes negative, the text swaps between banner and award title and TextChanges
        /// rises.
        /// </summary>
        private void UpdateAwardPopUps() {
            foreach (AwardPopUp _awardPopUp in awardPopUps) {

                if (_awardPopUp.Alpha < _awardPopUp.destAlpha) _awardPopUp.Alpha += 0.0075f;
                if (_awardPopUp.Alpha > _awardPopUp.destAlpha) _awardPopUp.Alpha -= 0.01f;
                if (_awardPopUp.curvePosition < _awardPopUp.destCurvePosition) _awardPopUp.curvePosition += 0.01f;
                if (_awardPopUp.curvePosition > _awardPopUp.destCurvePosition) {
                    _awardPopUp.curvePosition -= 0.01f;
                    // While shrinking out, the extra 0.005 makes each step 0.015, so from 1 the
                    // position drops below 0 in about 67 steps.
                    if (_awardPopUp.destCurvePosition == 0f) {
                        _awardPopUp.curvePosition -= 0.005f;
                    }
                }
                if (_awardPopUp.curvePosition > 1f) _awardPopUp.curvePosition = 1f;
                // Dropping below zero is the only way a pop-up ends; it is flagged here and
                // removed after the loop.
                if (_awardPopUp.curvePosition < 0f) { _awardPopUp.curvePosition = 0f; _awardPopUp.KillMe = true; }

                _awardPopUp.scale = awardNotifierScaleCurve.Evaluate(_awardPopUp.curvePosition);

                if (_awardPopUp.TextAlpha < _awardPopUp.TextDestAlpha) _awardPopUp.TextAlpha += 0.02f;
                if (_awardPopUp.TextAlpha > _awardPopUp.TextDestAlpha) _awardPopUp.TextAlpha -= 0.03f;
                // The target starts at 3 but flips to 0 once the value passes 2, so the value
                // never reaches 3.
                if (_awardPopUp.TextAlpha > 2f) _awardPopUp.TextDestAlpha = 0f;

                if (_awardPopUp.TextAlpha < 0f) {
                    _awardPopUp.TextChanges++;
                    _awardPopUp.TextDestAlpha = 3f;

                    if (_awardPopUp.curTitle == AwardTitle) {
                        _awardPopUp.curTitle = _awardPopUp.Title;
                    } else {
                        _awardPopUp.curTitle = AwardTitle;
                    }
                }

                // The pop-up shows banner, title, banner, title; the fourth swap brings the banner
                // back just as shrinking begins.
                if (_awardPopUp.TextChanges > 3) {
                    _awardPopUp.destCurvePosition = 0f;
                }
            }

            // Removal happens outside the foreach because changing a List during foreach throws,
            // and i-- rechecks the index the next item slid into.
            for (int i = 0; i < awardPopUps.Count; i++) {
                if (awardPopUps[i].KillMe) {
                    awardPopUps.RemoveAt(i);
                    i--;
                }
            }
        }
        #endregion

        #region DrawAwardPopups
        /// <summary>
        /// Each pop-up gets its own Begin/End pair. Image and text share Position, scale and a
        /// centred origin, so both centre on the anchor and grow together.
        /// </summary>
        private void DrawAwardPopUps() {
            foreach (AwardPopUp _awardPopUp in awardPopUps) {
                spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);
                spriteBatch.Draw(_awardPopUp.image, new Rectangle((int)Position.X, (int)Position.Y, (int)(_awardPopUp.image.Width * _awardPopUp.scale), (int)(_awardPopUp.image.Height * _awardPopUp.scale)), null, new Color(Color.White, _awardPopUp.Alpha), 0f, new Vector2(_awardPopUp.image.Width / 2, _awardPopUp.image.Height / 2), SpriteEffects.None, 0f);
                Vector2 c = new Vector2((Font.MeasureString(_awardPopUp.curTitle).X / 2f), Font.MeasureString(_awardPopUp.curTitle).Y / 2f);
                spriteBatch.DrawString(Font, _awardPopUp.curTitle, Position, new Color(Color.White, _awardPopUp.TextAlpha), 0f, c, _awardPopUp.scale, SpriteEffects.None, 0f);
                spriteBatch.End();
            }
        }
        #endregion

        #region InitializeAwards and Create!
        /// <summary>
        /// Replaces AwardList with a fresh list of 14 unearned awards; hidden ones show as question
        /// marks on the awards screen until earned. GetAward matches against these titles, so
        /// renaming one stops callers that pass the old title.
        /// </summary>
        private void InitializeAwards() {
            AwardList = new List<Award>();
            CreateAward(5, "The Adventure Begins", "Reach the 2nd floor", false);
            CreateAward(10, "The Adventure Continues", "Reach the 5th floor", false);
            CreateAward(20, "Awesome Adventurer", "Reach the 10th floor", false);

            CreateAward(25, "Nothing's Going to Keep You Down", "Reach 1 hp, and then restore it to full", true);
            CreateAward(5, "Hex Master", "Become Cursed, and then removed the curse", false);

            CreateAward(20, "God among Men", "Reach level 20", false);
            CreateAward(10, "Scholarly", "Read 10 scrolls", false);
            CreateAward(15, "Master of Time and Space", "Teleport 10 times", true);
            CreateAward(15, "Appraising Master", "Identify 10 items", false);
            CreateAward(15, "Sleeping Beauty", "Fall asleep 10 times", false);
            CreateAward(15, "Charming", "Enhance 10 items", true);
            CreateAward(10, "Glutton", "Eat 20 rations of food", true);
            CreateAward(15, "Loss of Appetite", "Become hungry 10 times", false);
            CreateAward(30, "Eat Like a King", "Reach level 10 without becomming weak from hunger", true);

            UpdateAwardNames();
        }

        /// <summary>
        /// Appends to the current AwardList without checking for duplicates; GetAward would only
        /// ever reach the first of two equal titles.
        /// </summary>
        private void CreateAward(int points, string title, string desc, bool hidden) {
            Award _award = new Award();
            _award.Title = title;
            _award.Desc = desc;
            _award.Points = points;
            _award.Hidden = hidden;
            _award.HasGotten = false;
            AwardList.Add(_award);
        }
        #endregion

        /// <summary>
        /// Clears existing button prompts before pushing the screen, which adds its own in
        /// LoadContent. Uses the instance saved by the constructor, so an AwardComponent must exist
        /// first.
        /// </summary>
        public static void ShowAwardsScreen(ScreenManager screenManager) {
            screenManager.buttonComponent.ReleasePrompts();
            screenManager.AddScreen(new DisplayAwardsScreen(awardComponent), null);
        }

            #region DisplayAwardsScreen class
            /// <summary>
            /// Full-screen list of every award with scrolling; it fades in and out through its own
            /// ScreenAlpha.
            /// </summary>
            private class DisplayAwardsScreen : GameScreen {
                private AwardComponent awardComponent;

                private int YOffset;
                private int Height;

                private Rectangle safeRect;
                /// <summary>
                /// Environment.TickCount at construction, in milliseconds, used to ignore close
                /// buttons for the first 500 ms.
                /// </summary>
                private int TimeSinceStart;

                public DisplayAwardsScreen(AwardComponent a) {
                    awardComponent = a;
                    TimeSinceStart = Environment.TickCount;
                    TransitionOnTime = TimeSpan.FromSeconds(0.5);
                    TransitionOffTime = TimeSpan.FromSeconds(0.5);
                }

                #region LoadAndUnloadContent
                public override void LoadContent() {
                    base.LoadContent();
                    safeRect = ScreenManager.GraphicsDevice.Viewport.TitleSafeArea;
                    // Row pitch is one award image plus a 15-pixel gap.
                    Height = awardImg_P1.Height + 15;

                    ScreenManager.buttonComponent.AddPrompt("leftthumbstick", "Move", new Vector2(40, 40), ScreenManager.Font, ButtonPromptsComponent.ButtonPromptPosition.BottomRight);
                    ScreenManager.buttonComponent.AddPrompt("b", "Back", new Vector2(40, 40), ScreenManager.Font, ButtonPromptsComponent.ButtonPromptPosition.BottomRight);
                }

                public override void UnloadContent() {
                    base.UnloadContent();
                }
                #endregion

                private float ScreenAlpha;
                private float ScreenDestAlpha = 1f;

                public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen) {
                    base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

                    // Fades in at 0.02 per update, taking 50 updates to reach 1, and fades out at
                    // 0.03 per update.
                    if (ScreenAlpha < ScreenDestAlpha) ScreenAlpha += 0.02f;
                    if (ScreenAlpha > ScreenDestAlpha) ScreenAlpha -= 0.03f;

                    // From full opacity, exit comes about 32 updates after a close button is
                    // pressed.
                    if (nowExiting && ScreenAlpha < 0.05f) {
                        ExitScreen();
                    }

                    if (!nowExiting) {
                        if (Control.Input.buttonhit_Y) {
                            GetAward("Adventurer", Control.ControllingPlayer, Control.ControllingPlayer.NameFromPlayer(), "");
                        }

                        GamePadState gpState = GamePad.GetState(Control.ControllingPlayer);
                        // Up on the direction input or a stick value above 0.2 moves rows down 5
                        // pixels per update, bringing earlier rows back into view.
                        if (Control.Input.dir.Y < 0 || gpState.ThumbSticks.Left.Y > 0.2f) {
                            YOffset += 5;
                        }
                        if (Control.Input.dir.Y > 0 || gpState.ThumbSticks.Left.Y < -0.2f) {
                            YOffset -= 5;
                        }
                        if (YOffset > 0) YOffset = 0;
                        // Keeps the last five rows reachable; with 14 awards, YOffset is held
                        // between -9 * Height and 0.
                        if (YOffset < -((AwardList.Count - 5) * Height)) YOffset = -((AwardList.Count - 5) * Height);

                        if (Environment.TickCount > TimeSinceStart + 500) {
                            if (Control.Input.buttonhit_A || Control.Input.buttonhit_B || Control.Input.buttonhit_select) {
                                ScreenManager.buttonComponent.ReleasePrompts();
                                nowExiting = true;
                                ScreenDestAlpha = 0f;
                            }
                        }
                    }
                }

                private bool nowExiting = false;

                public override void Draw(GameTime gameTime) {
                    base.Draw(gameTime);
                    SpriteBatch sb = ScreenManager.SpriteBatch;
                    sb.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);

                    int row = 0;
                    // Offset of a text line from the vertical centre of the award image: half the
                    // image height minus half a line height.
                    int SYLength = (int)(awardImg_P1.Height / 2 - Font.MeasureString("ABC123").Y / 2);

                    int AwardsCompleted = 0;
                    int TotalPoints = 0;

                    foreach (Award _award in AwardList) {
                        if (_award.HasGotten) {
                            AwardsCompleted++;
                            TotalPoints += _award.Points;
                        }

                        int YPos = safeRect.Y + YOffset + (row * Height);
                        Texture2D overlayTexture = awardImg_P1;
                        // Earned rows use the player-one image, and locked rows use the lock
                        // image.
                        if (!_award.HasGotten) {
                            overlayTexture = awardImg_locked;
                        }

                        // Row images are capped at 0.8 opacity even when the screen is fully faded
                        // in.
                        sb.Draw(overlayTexture, new Vector2(safeRect.X, YPos), doColor(Color.White, 0.8f));

                        string TitleText = _award.Title + " (" + _award.Points.ToString() + "a)";
                        string BodyText = _award.Desc;
                        if (_award.Hidden) {
                            TitleText = "????";
                            BodyText = "??????";
                        }
                        string CompletedText = "";
                        if (_award.HasGotten) {
                            // gotWhen is formatted with the current culture's default DateTime
                            // pattern.
                            CompletedText = "Completed by " + _award.GamerWhoGotIt + " on " + _award.gotWhen.ToString();
                        }

                        sb.DrawString(Font, TitleText, new Vector2(safeRect.X + 100, YPos + SYLength / 2), doColor(Color.White));
                        // The description sits above YPos + 20 and the completion line below it,
                        // each offset by SYLength / 1.5; both start 30 pixels past the image.
                        sb.DrawString(Font, BodyText, new Vector2(safeRect.X + awardImg_P1.Width + 30, YPos + 20 - (SYLength / 1.5f)), doColor(Color.White));
                        sb.DrawString(Font, CompletedText, new Vector2(safeRect.X + awardImg_P1.Width + 30, YPos + 20 + (SYLength / 1.5f)), doColor(Color.White));

                        row++;
                    }

                    string UnlockedText = "Awardments Unlocked: " + AwardsCompleted.ToString() + " / " + AwardList.Count.ToString();
                    // Right-aligned in the safe area: x is its right edge minus the text width.
                    sb.DrawString(Font, UnlockedText, new Vector2(safeRect.X + (safeRect.Width / 1) - (Font.MeasureString(UnlockedText).X / 1), safeRect.Top), doColor(Color.Yellow));
                    string PointsText = "Total a: " + TotalPoints.ToString() + "a";
                    // Uses UnlockedText's width so that both summary lines start at the same x.
                    sb.DrawString(Font, PointsText, new Vector2(safeRect.X + (safeRect.Width / 1) - (Font.MeasureString(UnlockedText).X / 1), safeRect.Top + 40), doColor(Color.Yellow));
                    sb.End();
                }

                private Color doColor(Color color) {
                    return new Color(color, ScreenAlpha);
                }

                /// <summary>
                /// Opacity is the smaller of ScreenAlpha and alpha, so the fade still applies but
                /// never exceeds the cap.
                /// </summary>
                private Color doColor(Color color, float alpha) {
                    float a2 = ScreenAlpha;
                    if (a2 > alpha) a2 = alpha;
                    return new Color(color, a2);
                }
            }
            #endregion

        /// <summary>
        /// Saved and loaded through XmlSerializer, which maps each public field to an element by
        /// name; a renamed field stays at its default when an existing save is read.
        /// </summary>
        [Serializable]
        public class Award {
            public string Title;
            public string Desc;
            public bool Hidden;
            public bool HasGotten;
            public DateTime gotWhen;
            public string GamerWhoGotIt;
            public int Points;
        }

        /// <summary>
        /// Set by the constructor; ShowAwardsScreen hands it to the screen.
        /// </summary>
        public static AwardComponent awardComponent;


        /// <summary>
        /// Animation state for one notification, changed in place by UpdateAwardPopUps every frame.
        /// </summary>
        private class AwardPopUp {
            public float TextAlpha;
            public float TextDestAlpha;
            public string curTitle;
            public string Title;
            public float scale;
            public float curvePosition;
            public float destCurvePosition;
            public float Alpha;
            public float destAlpha;
            public Texture2D image;
            public int TextChanges = 0;

            /// <summary>
            /// Set once curvePosition drops below 0; the pop-up is removed in that same update.
            /// </summary>
            public bool KillMe = false;
        }

    }

}
