// Stand-in for UnityEngine's AudioSource (a MonoBehaviour here so the stand-in loop ticks it; playing advances `time` each frame; no sound).
namespace UnityEngine
{
    public class AudioSource : MonoBehaviour
    {
        [SerializeField] AudioClip m_clip;
        [SerializeField] float m_volume = 1f, m_pitch = 1f;
        [SerializeField] bool m_loop, m_mute, m_playOnAwake = true;
        float pos;
        bool playing, paused;

        public AudioClip clip { get => m_clip; set { if (value == m_clip) return; m_clip = value; Stop(); } }
        public float volume { get => m_volume; set => m_volume = Mathf.Clamp01(value); }
        public float pitch { get => m_pitch; set => m_pitch = Mathf.Clamp(value, -3f, 3f); }
        public bool loop { get => m_loop; set => m_loop = value; }
        public bool mute { get => m_mute; set => m_mute = value; }
        public bool playOnAwake { get => m_playOnAwake; set => m_playOnAwake = value; }
        public bool isPlaying => playing && !paused;
        public float time { get => pos; set => pos = m_clip == null ? 0f : Mathf.Clamp(value, 0f, m_clip.length); }
        public int timeSamples
        {
            get => m_clip == null ? 0 : (int)(pos * m_clip.frequency);
            set => time = m_clip == null ? 0f : (float)value / m_clip.frequency;
        }

        // Play restarts a playing source, resumes a paused one, and starts a stopped one at `time`.
        public void Play()
        {
            if (m_clip == null || !isActiveAndEnabled) return;
            if (playing && !paused) pos = 0f;
            playing = true; paused = false;
        }
        public void Pause() { if (playing) paused = true; }
        public void Stop() { playing = paused = false; pos = 0f; }

        void OnEnable() { if (m_playOnAwake && m_clip != null) Play(); }
        void OnDisable() => Stop();

        // Audio runs in real time (Time.timeScale does not slow it), sped up by pitch.
        void Update()
        {
            if (!isPlaying) return;
            if (m_clip == null) { Stop(); return; }
            float len = m_clip.length;
            pos += Time.unscaledDeltaTime * m_pitch;
            if (pos < len && pos >= 0f) return;
            if (m_loop && len > 0f) { pos %= len; if (pos < 0f) pos += len; }
            else Stop();
        }
    }
}
