using Microsoft.Xna.Framework.Audio;

namespace JetOut
{
    /// <summary>
    /// Creates the audio engine, wave bank and sound bank from the files under Content\Audio. The
    /// sound bank holds the cues "engine_1" and "engine_2".
    /// </summary>
    public class Sound
    {
        private static AudioEngine audioEngine;
        private static WaveBank waveBank;
        private static SoundBank soundBank;

        public Sound()
        {
            audioEngine = new AudioEngine("Content\\Audio\\JetOut.xgs");
            waveBank = new WaveBank(audioEngine, "Content\\Audio\\JetOut.xwb");
            soundBank = new SoundBank(audioEngine, "Content\\Audio\\JetOut.xsb");
        }

        public static AudioEngine AudioEngine
        {
            get { return audioEngine; }
        }

        public static SoundBank SoundBank
        {
            get { return soundBank; }
        }
    }
}
