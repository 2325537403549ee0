/*
 * Plays the game's XACT audio through one global instance. LoadContent opens the engine, sound
 * bank, wave banks and volume categories. Start begins the fluid-movement loop, the optional music
 * and the scene's sound instances, and Pause, Resume and Stop act on those same cues. Physics code
 * sets FluidSpeed and calls the one-shot kill and splash methods. Update passes the speed to the
 * looping cue and advances the engine each frame.
 */
#region Using Statements
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;

using Microsoft.Xna.Framework.Storage;
#endregion
using Puddle.Physics;
using Puddle.SceneSystem;

namespace Puddle.SoundSystem
{
    public class SoundManager : DrawableGameComponent
    {
        #region Variables

        /// <summary>
        /// Instance stays null until the constructor runs; constructing a second manager throws.
        /// </summary>
        private static SoundManager instance;

        private AudioEngine audioEngine;
        private SoundBank soundBank;

        private ICollection<WaveBank> waveBanks = new List<WaveBank>();

        private AudioCategory defaultCategory;
        private AudioCategory musicCategory;

        private ICollection<SoundInstance> soundInstances = new List<SoundInstance>();

        private Cue fluidMovement;
        private Cue musicMain;

        private float fluidSpeed;

        #endregion

        #region Properties

        public static SoundManager Instance { get { return instance; } }

        public float FluidSpeed
        {
            get { return fluidSpeed; }
            set { fluidSpeed = value; }
        }

        public float DefaultVolume
        {
            // Both volume setters work only after LoadContent has fetched the categories.
            set { defaultCategory.SetVolume(value); }
        }

        public float MusicVolume
        {
            set { musicCategory.SetVolume(value); }
        }

        #endregion

        public SoundManager(Game Game)
            : base(Game)
        {
            if (instance != null)
                throw new ApplicationException("SoundManager can only have one instance");

            instance = this;
        }

        protected override void LoadContent()
        {
            audioEngine = new AudioEngine("Content/Sounds/Settings.xgs");
            soundBank = new SoundBank(audioEngine, "Content/Sounds/Sounds.xsb");
            waveBanks.Add(new WaveBank(audioEngine, "Content/Sounds/Fluids.xwb"));
            waveBanks.Add(new WaveBank(audioEngine, "Content/Sounds/Menu.xwb"));
            waveBanks.Add(new WaveBank(audioEngine, "Content/Sounds/Music.xwb"));
            waveBanks.Add(new WaveBank(audioEngine, "Content/Sounds/Kills.xwb"));

            defaultCategory = audioEngine.GetCategory("Default");
            musicCategory = audioEngine.GetCategory("Music");
        }

        /// <summary>
        /// Starts sound for the current scene
        /// </summary>
        /// <param name="Scene"></param>
        public void Start(Scene Scene)
        {
            fluidMovement = soundBank.GetCue("FluidMovement");
            fluidMovement.Play();
            PlayCue("LevelStart");
            // Passes the current level number to the engine as a global variable that cues can
            // read.
            audioEngine.SetGlobalVariable("Level", ((PuddleGame)Game).LevelNumber);

            // Reset so that Pause, Resume and Stop skip music in scenes without a music cue.
            musicMain = null;
            if (!String.IsNullOrEmpty(Scene.MusicCueName))
            {
                musicMain = soundBank.GetCue(Scene.MusicCueName);
                musicMain.Play();
            }

            soundInstances.Clear();
            foreach (SoundInstance si in Scene.Sounds)
            {
                // Sounds with no cue name are skipped and never tracked.
                if (String.IsNullOrEmpty(si.CueName))
                    continue;

                si.Scene = Scene;

                si.Cue = soundBank.GetCue(si.CueName);
                // Each instance is updated once before its cue plays, and again every frame in
                // this manager's Update.
                si.Update();
                si.Cue.Play();
                soundInstances.Add(si);
            }
        }

        /// <summary>
        /// Resume, Pause and Stop use fluidMovement without a null check, so Start must have run
        /// first.
        /// </summary>
        public void Resume()
        {
            if (musicMain != null)
                musicMain.Resume();
            fluidMovement.Resume();
            foreach (SoundInstance si in soundInstances)
                si.Cue.Resume();
        }

        public void Pause()
        {
            if (musicMain != null)
                musicMain.Pause();
            fluidMovement.Pause();
            foreach (SoundInstance si in soundInstances)
                si.Cue.Pause();
        }

        public void Stop()
        {
            fluidMovement.Stop(AudioStopOptions.AsAuthored);
            if (musicMain != null)
                musicMain.Stop(AudioStopOptions.AsAuthored);
            foreach (SoundInstance si in soundInstances)
                si.Cue.Stop(AudioStopOptions.AsAuthored);
        }

        /// <summary>
        /// Plays a cue by its name
        /// </summary>
        /// <param name="CueName"></param>
        public void PlayCue(string CueName)
        {
            soundBank.PlayCue(CueName);
        }


        public void PlayKill(KillingType KillingType)
        {
            // Unknown plays nothing; any other value plays the cue named "Kill" followed by the
            // enum member's name.
            if (KillingType == KillingType.Unknown)
                return;

            soundBank.PlayCue("Kill" + KillingType.ToString());
        }

        public void PlayProgress(float Progress)
        {
            // Fetches a new cue on every call and sets its Progress variable before playing it.
            Cue cue = soundBank.GetCue("VictoryProgress");
            cue.SetVariable("Progress", Progress);
            cue.Play();
        }

        public void PlaySplash()
        {
            Cue cue = soundBank.GetCue("FluidCollision");
            cue.SetVariable("FluidSpeed", FluidSpeed);
            cue.Play();
        }

        public override void Update(GameTime GameTime)
        {
            // The null check covers updates that run before Start has created the cue.
            if (fluidMovement != null)
                fluidMovement.SetVariable("FluidSpeed", fluidSpeed);

            foreach (SoundInstance si in soundInstances)
                si.Update();

            // The engine is advanced every frame, after the cue variables above are set.
            audioEngine.Update();

            base.Update(GameTime);
        }
    }
}
