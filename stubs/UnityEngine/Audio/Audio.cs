// Stand-in for the engine's audio: there is no sound device, so sources only keep time.
namespace UnityEngine.Audio
{
    public class AudioMixerGroup : Object
    {
    }
}

namespace UnityEngine
{
    /// <summary>
    /// Plays nothing: it counts as playing from Play until Stop, or until its clip's length has
    /// passed when it does not loop.
    /// </summary>
    public sealed class AudioSource : Behaviour
    {
        [SerializeField]
        AudioClip m_Clip;
        [SerializeField]
        bool m_Loop;
        [SerializeField]
        bool m_Mute;
        bool m_Playing;
        float m_PlayTime;

        public bool isPlaying
        {
            get { return m_Playing && m_Clip != null && (m_Loop || Time.time - m_PlayTime < m_Clip.length); }
        }

        public bool mute { get { return m_Mute; } set { m_Mute = value; } }

        public bool loop { get { return m_Loop; } set { m_Loop = value; } }

        public AudioClip clip { get { return m_Clip; } set { m_Clip = value; } }

        public Audio.AudioMixerGroup outputAudioMixerGroup { get; set; }

        public void Play()
        {
            m_Playing = true;
            m_PlayTime = Time.time;
        }

        public void Stop() { m_Playing = false; }
    }
}
