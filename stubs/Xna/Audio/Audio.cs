// Stand-in for the XNA Framework 1.0 API (see README): XACT audio objects that check their files and keep cue state. No sound is made.
using System;
using System.IO;
using Microsoft.Xna.Framework.Content;

namespace Microsoft.Xna.Framework.Audio
{
    public enum AudioStopOptions
    {
        AsAuthored,
        Immediate
    }

    public class AudioEngine : IDisposable
    {
        public AudioEngine(string settingsFile)
        {
            AudioFile.Check(settingsFile);
        }

        /// <summary>
        /// Empty in this stub; XNA's AudioEngine.Update does the engine's periodic work.
        /// </summary>
        public void Update()
        {
        }

        public void Dispose()
        {
        }
    }

    public class WaveBank : IDisposable
    {
        public WaveBank(AudioEngine audioEngine, string nonStreamingWaveBankFilename)
        {
            AudioFile.Check(nonStreamingWaveBankFilename);
        }

        public void Dispose()
        {
        }
    }

    public class SoundBank : IDisposable
    {
        public SoundBank(AudioEngine audioEngine, string filename)
        {
            AudioFile.Check(filename);
        }

        public Cue GetCue(string name)
        {
            return new Cue(name);
        }

        public void Dispose()
        {
        }
    }

    /// <summary>
    /// IsPlaying holds from Play until Stop (also while paused); IsPaused holds from Pause until
    /// Resume; IsStopped holds after Stop.
    /// </summary>
    public class Cue
    {
        private string name;
        private bool isPlaying;
        private bool isPaused;
        private bool isStopped;

        internal Cue(string name)
        {
            this.name = name;
        }

        public string Name
        {
            get { return name; }
        }

        public bool IsPlaying
        {
            get { return isPlaying; }
        }

        public bool IsPaused
        {
            get { return isPaused; }
        }

        public bool IsStopped
        {
            get { return isStopped; }
        }

        /// <summary>
        /// A cue can be played again here, which resets its state; XNA throws when a cue that has
        /// already been played is played again.
        /// </summary>
        public void Play()
        {
            isPlaying = true;
            isPaused = false;
            isStopped = false;
        }

        public void Pause()
        {
            if (isPlaying)
            {
                isPaused = true;
            }
        }

        public void Resume()
        {
            isPaused = false;
        }

        /// <summary>
        /// The options are ignored and the cue stops at once; in XNA, AsAuthored lets the cue
        /// finish as authored before it counts as stopped.
        /// </summary>
        public void Stop(AudioStopOptions options)
        {
            isPlaying = false;
            isPaused = false;
            isStopped = true;
        }
    }

    internal static class AudioFile
    {
        public static void Check(string file)
        {
            string path = TitlePath.Resolve(file);
            if (!File.Exists(path))
            {
                throw new FileNotFoundException("Audio file not found: " + path, path);
            }
        }
    }
}
