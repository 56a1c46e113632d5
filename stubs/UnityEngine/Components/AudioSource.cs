// Stand-in for Unity's AudioSource: clip, volume, pitch and mute are kept; Play marks it playing until Stop (there is
// no audio output, so a clip never ends by itself; the host is told of each clip that starts, to print it).
namespace UnityEngine
{
    public sealed class AudioSource : Behaviour
    {
        [SerializeField] private AudioClip m_Clip;
        [SerializeField] private float m_Volume = 1f;
        [SerializeField] private float m_Pitch = 1f;
        [SerializeField] private bool m_Mute;
        [System.NonSerialized] private bool playing;

        /// <summary>Called as a source starts playing its clip, in place of the audio output.</summary>
        public static System.Action<AudioSource> Started;

        public AudioClip clip
        {
            get { return m_Clip; }
            set { m_Clip = value; }
        }

        public float volume
        {
            get { return m_Volume; }
            set { m_Volume = Mathf.Clamp01(value); }
        }

        public float pitch
        {
            get { return m_Pitch; }
            set { m_Pitch = value; }
        }

        public bool mute
        {
            get { return m_Mute; }
            set { m_Mute = value; }
        }

        public bool isPlaying
        {
            get { return playing && isActiveAndEnabled; }
        }

        public void Play()
        {
            if (isActiveAndEnabled && m_Clip != null)
            {
                playing = true;
                Started?.Invoke(this);
            }
        }

        public void Stop()
        {
            playing = false;
        }
    }
}
