// Stand-in for Unity's AudioClip and AudioSource (engine stand-in, not the real engine): the speaker is a console line.
namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        public float length { get; private set; }

        AudioClip() { }

        /// <summary>A silent clip of lengthSamples / frequency seconds.</summary>
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name, length = frequency > 0 ? (float)lengthSamples / frequency : 0 };
    }

    /// <summary>Playing lasts the clip's length in game time (or until Stop when looping). Play at a volume above 0
    /// prints "[audio] clip name".</summary>
    public sealed class AudioSource : Behaviour
    {
        float vol = 1;
        bool playing;
        double playEnd;

        public AudioClip clip { get; set; }
        public float volume { get => vol; set => vol = Mathf.Clamp01(value); }
        public float pitch { get; set; } = 1;
        public bool loop { get; set; }

        public bool isPlaying => playing && isActiveAndEnabled && (loop || Engine.time < playEnd);

        public void Play()
        {
            if (clip is null || !isActiveAndEnabled) return;
            playing = true;
            playEnd = Engine.time + clip.length;
            if (vol > 0) System.Console.Out.WriteLine("[audio] " + clip.name);
        }

        public void Stop() { playing = false; }
    }
}
