// Stand-in for the Unity engine (UnityEngine): AudioClip and AudioSource. Not the engine; written for this
// project's scripts. No sound is made: a source only keeps its state. A playing source stops by itself
// once its clip's length has passed (Time.realtimeSinceStartup), unless it loops or the length is 0 (unknown).
using System;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        int m_samples, m_frequency = 44100;

        /// <summary>A blank clip (no sample data is kept).</summary>
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name, m_samples = Math.Max(0, lengthSamples), m_frequency = Math.Max(1, frequency) };

        public float length => (float)m_samples / m_frequency;
    }

    public class AudioSource : Behaviour
    {
        AudioClip m_clip;
        bool m_playing, m_paused;
        float m_startedAt, m_offset;   // play position = m_offset + (now - m_startedAt) while playing

        public float volume = 1f;
        public float pitch = 1f;

        static float Now => Time.realtimeSinceStartup;

        /// <summary>Changing the clip stops the source, as in the engine.</summary>
        public AudioClip clip
        {
            get => m_clip;
            set { if (!ReferenceEquals(value, m_clip)) { Stop(); m_clip = value; } }
        }

        public bool isPlaying
        {
            get
            {
                if (m_playing && m_clip != null && m_clip.length > 0f && m_offset + (Now - m_startedAt) >= m_clip.length)
                    m_playing = false;
                return m_playing;
            }
        }

        /// <summary>Starts the clip from the beginning; does nothing without a clip.</summary>
        public void Play()
        {
            if (m_clip == null) return;
            m_playing = true; m_paused = false; m_offset = 0f; m_startedAt = Now;
        }
        public void Stop() { m_playing = false; m_paused = false; m_offset = 0f; }
        public void Pause()
        {
            if (!isPlaying) return;
            m_offset += Now - m_startedAt; m_playing = false; m_paused = true;
        }
        /// <summary>Resumes a paused source; any other source is left as it is.</summary>
        public void UnPause()
        {
            if (!m_paused) return;
            m_paused = false; m_playing = true; m_startedAt = Now;
        }
    }
}
