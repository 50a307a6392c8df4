/*
 * Plays sound effects and background music and follows the sound and music settings in ColorPref.
 * Load must run before anything else: it builds the audio engine and banks, maps each GameMusic
 * value to a cue name, and registers clips under GameSound keys, with several clips for some keys.
 * PlaySound picks one registered clip at random, and StartMusic keeps a single static cue playing.
 * Update pumps the audio engine every frame. When the music mode changes, Update stops the cue or
 * restarts the menu or game track, as IsInGame says.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using System;
using System.Collections.Generic;

namespace rogue
{
    class SoundComponent : GameComponent
    {
        /// <summary>
        /// Several entries may share one GameSound, and PlaySound chooses among them.
        /// </summary>
        private static List<GameSoundContainer> soundEffects;
        private static Dictionary<GameMusic, string> musicCues;
        private static AudioEngine engine;
        private static SoundBank soundBank;
        private static WaveBank waveBank;
        /// <summary>
        /// The single music cue held at a time; StartMusic replaces and disposes it.
        /// </summary>
        private static Cue cue;
        private static SoundComponent soundComponent;
        /// <summary>
        /// Mode seen on the previous Update; it starts at the enum's default value, so the first
        /// Update reacts if the setting differs from that.
        /// </summary>
        private MusicMode prevMusicMode;

        public SoundComponent(Game g)
            : base(g)
        {
            SoundComponent.soundComponent = this;
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            // Needed each frame for XACT cues to advance; it requires Load to have created the
            // engine.
            engine.Update();

            if (prevMusicMode != ColorPref.MusicMode)
            {
                if (ColorPref.MusicMode == MusicMode.Off)
                {
                    if (cue != null && cue.IsPlaying)
                    {
                        // AsAuthored lets the cue end as designed in the sound bank, unlike the
                        // Immediate stop used when switching tracks.
                        cue.Stop(AudioStopOptions.AsAuthored);
                    }
                }
                else
                {
                    // Music was switched back on: start the track for where the player is.
                    if (IsInGame)
                        StartMusic(GameMusic.Game);
                    else
                        StartMusic(GameMusic.Menu);
                }
            }

            prevMusicMode = ColorPref.MusicMode;
        }

        /// <summary>
        /// Read by Update to choose the Game or Menu track when the music mode changes.
        /// </summary>
        public static bool IsInGame = false;

        public static void Load(ContentManager content)
        {
            soundEffects = new List<GameSoundContainer>();
            musicCues = new Dictionary<GameMusic, string>();

            // These constructors open the XACT files by path directly rather than through the
            // ContentManager.
            engine = new AudioEngine(@"Content\Audio\Music.xgs");
            soundBank = new SoundBank(engine, @"Content\Audio\Sound Bank.xsb");
            waveBank = new WaveBank(engine, @"Content\Audio\Wave Bank.xwb");

            musicCues.Add(GameMusic.Menu, "Menu");
            musicCues.Add(GameMusic.Game, "Game");

            // Registering one GameSound more than once, as with the seven attack clips, makes
            // PlaySound choose one of them at random on each call.
            soundEffects.Add(new GameSoundContainer(GameSound.HitMonster,               content.Load<SoundEffect>(@"Audio\attack1")));
            soundEffects.Add(new GameSoundContainer(GameSound.HitMonster,               content.Load<SoundEffect>(@"Audio\attack2")));
            soundEffects.Add(new GameSoundContainer(GameSound.HitMonster,               content.Load<SoundEffect>(@"Audio\attack3")));
            soundEffects.Add(new GameSoundContainer(GameSound.HitMonster,               content.Load<SoundEffect>(@"Audio\attack4")));
            soundEffects.Add(new GameSoundContainer(GameSound.HitMonster,               content.Load<SoundEffect>(@"Audio\attack5")));
            soundEffects.Add(new GameSoundContainer(GameSound.HitMonster,               content.Load<SoundEffect>(@"Audio\attack6")));
            soundEffects.Add(new GameSoundContainer(GameSound.HitMonster,               content.Load<SoundEffect>(@"Audio\attack7")));
            soundEffects.Add(new GameSoundContainer(GameSound.Die,                      content.Load<SoundEffect>(@"Audio\death")));
            soundEffects.Add(new GameSoundContainer(GameSound.EquipWeaponOrArmor,       content.Load<SoundEffect>(@"Audio\equip_weapon_armor")));
            soundEffects.Add(new GameSoundContainer(GameSound.TookDamage,               content.Load<SoundEffect>(@"Audio\hurt1")));
            soundEffects.Add(new GameSoundContainer(GameSound.TookDamage,               content.Load<SoundEffect>(@"Audio\hurt2")));
            soundEffects.Add(new GameSoundContainer(GameSound.TookDamage,               content.Load<SoundEffect>(@"Audio\hurt3")));
            soundEffects.Add(new GameSoundContainer(GameSound.BringUpInventory,         content.Load<SoundEffect>(@"Audio\inventory")));
            soundEffects.Add(new GameSoundContainer(GameSound.MenuMove,                 content.Load<SoundEffect>(@"Audio\menu_move")));
            soundEffects.Add(new GameSoundContainer(GameSound.MenuSelection,            content.Load<SoundEffect>(@"Audio\menu_select")));
            soundEffects.Add(new GameSoundContainer(GameSound.CollectItem,              content.Load<SoundEffect>(@"Audio\pickup")));
            soundEffects.Add(new GameSoundContainer(GameSound.DrinkPotion,              content.Load<SoundEffect>(@"Audio\potion")));
            soundEffects.Add(new GameSoundContainer(GameSound.EquipRing,                content.Load<SoundEffect>(@"Audio\ring")));
            soundEffects.Add(new GameSoundContainer(GameSound.ReadScroll,               content.Load<SoundEffect>(@"Audio\scroll")));
            soundEffects.Add(new GameSoundContainer(GameSound.GoDownStairs,             content.Load<SoundEffect>(@"Audio\stairs")));
            soundEffects.Add(new GameSoundContainer(GameSound.AttackMissed,             content.Load<SoundEffect>(@"Audio\miss2")));
            soundEffects.Add(new GameSoundContainer(GameSound.AttackMissed,             content.Load<SoundEffect>(@"Audio\miss3")));
            soundEffects.Add(new GameSoundContainer(GameSound.AttackMissed,             content.Load<SoundEffect>(@"Audio\miss4")));
            soundEffects.Add(new GameSoundContainer(GameSound.LevelUp,                  content.Load<SoundEffect>(@"Audio\levelup")));
            soundEffects.Add(new GameSoundContainer(GameSound.MenuSelectionAlt1,        content.Load<SoundEffect>(@"Audio\menu_select_alt1")));
            soundEffects.Add(new GameSoundContainer(GameSound.TextPrint,                content.Load<SoundEffect>(@"Audio\text_print")));
            soundEffects.Add(new GameSoundContainer(GameSound.Eat,                      content.Load<SoundEffect>(@"Audio\eat")));
        }

        private class GameSoundContainer
        {
            public GameSound sound;
            public SoundEffect effect;
            
            public GameSoundContainer(GameSound snd, SoundEffect se)
            {
                this.sound = snd;
                this.effect = se;
            }
        }

        #region Static methods

        static Random rand = new Random();

        public static void PlaySound(GameSound sound)
        {
            // Any mode other than On silences effects.
            if (ColorPref.SoundFXMode != SoundFXMode.On)
                return;

            List<SoundEffect> matchingEffects = new List<SoundEffect>();

            foreach (GameSoundContainer effect in soundEffects)
            {
                if (effect.sound == sound)
                {
                    matchingEffects.Add(effect.effect);
                }
            }

            // Default volume; menu move and menu selection play louder at .75, while
            // MenuSelectionAlt1 stays at .3.
            float volume = .3f;

            if (sound == GameSound.MenuMove || sound == GameSound.MenuSelection)
                volume = .75f;

            // Random.Next excludes its upper bound, so with 3 matches numEffect is 0, 1 or 2; with
            // no match the list is empty and indexing it throws, so each sound passed here needs
            // at least one clip added in Load.
            int numEffect = rand.Next(0, matchingEffects.Count);
            // Pitch and pan of 0 play the clip unchanged and centered.
            matchingEffects[numEffect].Play(volume, 0f, 0f);
        }

        public static void StartMusic(GameMusic musicToPlay)
        {
            // Music plays only in mode On.
            if (ColorPref.MusicMode != MusicMode.On)
                return;

            Cue cueToPlay;
            // A linear search of the map; a GameMusic value with no entry plays nothing.
            foreach (var mc in musicCues)
            {
                if (mc.Key == musicToPlay)
                {
                    // GetCue returns a new cue on each call, so a fresh cue that goes unused has
                    // to be disposed below.
                    cueToPlay = soundBank.GetCue(mc.Value);
                    
                    if (cue != null)
                    {
                        // A different track, such as Menu to Game: stop the old cue at once,
                        // dispose it and switch.
                        if (cueToPlay.Name != cue.Name)
                        {
                            cue.Stop(AudioStopOptions.Immediate);
                            cue.Dispose();
                            cue = cueToPlay;
                            cue.Play();
                        }
                        // The same track that is no longer playing, because it ended or Update
                        // stopped it, is replaced by the fresh cue.
                        if (!cue.IsPlaying)
                        {
                            if (cue != cueToPlay)
                                cue.Dispose();
                            cue = cueToPlay;
                            cue.Play();
                        }
                        // The same track still playing leaves the fresh cue unused.
                        if (cue != cueToPlay)
                            cueToPlay.Dispose();
                    }
                    else
                    {
                        // No cue yet, as on the first call.
                        cue = cueToPlay;
                        cue.Play();
                    }

                    break;
                }
            }
        }

        #endregion
    }
}
