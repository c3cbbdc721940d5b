// Stand-in for UnityEngine.AudioSource (plain headless engine replacement): no sound is made; the
// source keeps its settings, and isPlaying is true from Play until the clip's length has passed in
// virtual (unscaled) time, or for as long as it loops; PlayOneShot sounds count too. Play on
// awake starts the clip when the object becomes active; deactivating stops it.
using System;

namespace UnityEngine
{
    public class AudioSource : Behaviour, IClocked
    {
        [SerializeField] AudioClip m_Clip;
        [SerializeField] float m_Volume = 1f, m_Pitch = 1f;
        [SerializeField] bool m_Loop;
        [SerializeField] bool m_PlayOnAwake = true;
        [SerializeField] float m_PanStereo;
        [NonSerialized] bool _playing, _paused;
        [NonSerialized] float _position, _delay, _oneShotLeft;
        [NonSerialized] ActivationWatch _watch;

        public AudioSource() { ComponentClock.Add(this); }

        public AudioClip clip { get { Sync(); return m_Clip; } set { Sync(); m_Clip = value; } }
        public float volume { get => m_Volume; set => m_Volume = Mathf.Clamp01(value); }
        public bool loop { get => m_Loop; set => m_Loop = value; }
        public bool playOnAwake { get => m_PlayOnAwake; set => m_PlayOnAwake = value; }
        public float panStereo { get => m_PanStereo; set => m_PanStereo = Mathf.Clamp(value, -1f, 1f); }

        /// <summary>True while the clip plays (or waits out a PlayDelayed delay), and while a one-shot sounds.</summary>
        public bool isPlaying { get { Sync(); return (_playing && !_paused) || _oneShotLeft > 0f; } }

        public void Play()
        {
            Sync();
            if (!isActiveAndEnabled) { Debug.LogWarning("Can not play a disabled audio source"); return; }
            if (m_Clip == null) return;
            _playing = true; _paused = false; _position = 0f; _delay = 0f;
        }
        public void Play(ulong delaySamples) { Play(); _delay = m_Clip == null ? 0f : (float)delaySamples / 44100f; }

        public void PlayOneShot(AudioClip clip) => PlayOneShot(clip, 1f);
        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            Sync();
            if (clip == null) return;
            if (!isActiveAndEnabled) { Debug.LogWarning("Can not play a disabled audio source"); return; }
            _oneShotLeft = Mathf.Max(_oneShotLeft, Duration(clip));
        }

        public void Stop() { Sync(); _playing = false; _paused = false; _position = 0f; _delay = 0f; _oneShotLeft = 0f; }

        float Duration(AudioClip c) => c.length / Mathf.Max(0.01f, Mathf.Abs(m_Pitch));

        void Sync()
        {
            int edge = _watch.Update(isActiveAndEnabled);
            if (edge > 0 && m_PlayOnAwake && m_Clip != null) { _playing = true; _paused = false; _position = 0f; _delay = 0f; }
            else if (edge < 0) { _playing = false; _paused = false; _position = 0f; _delay = 0f; _oneShotLeft = 0f; }
        }

        void IClocked.Tick()
        {
            Sync();
            if (!isActiveAndEnabled) return;
            float dt = Time.unscaledDeltaTime;
            if (_oneShotLeft > 0f) _oneShotLeft = Mathf.Max(0f, _oneShotLeft - dt);
            if (!_playing || _paused) return;
            if (_delay > 0f) { float used = Mathf.Min(_delay, dt); _delay -= used; dt -= used; }
            if (m_Clip == null) { _playing = false; return; }
            _position += dt * Mathf.Abs(m_Pitch);
            if (_position >= m_Clip.length - 1e-4f)
            {
                if (m_Loop) _position = m_Clip.length > 0f ? _position % m_Clip.length : 0f;
                else { _playing = false; _position = 0f; }
            }
        }
    }
}
