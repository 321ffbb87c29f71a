// Stand-in for the engine's audio: there is no sound device.
namespace UnityEngine.Audio
{
    public class AudioMixerGroup : Object
    {
    }
}

namespace UnityEngine
{
    public sealed class AudioSource : Behaviour
    {
        bool m_Playing;

        public bool isPlaying { get { return m_Playing; } }

        public bool mute { get; set; }

        public bool loop { get; set; }

        public AudioClip clip { get; set; }

        public Audio.AudioMixerGroup outputAudioMixerGroup { get; set; }

        public void Play() { m_Playing = true; }

        public void Stop() { m_Playing = false; }
    }
}
