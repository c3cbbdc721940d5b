// Stand-in for UnityEngine.ParticleSystem and its shape module (plain headless engine replacement): no
// particle is simulated or drawn; the system keeps its settings and its play state, and its time
// advances in virtual time. A non-looping system plays for its duration, then stays alive (still
// playing) while its last particles live (its start lifetime), then stops by itself. Play on awake
// starts it when its object becomes active; deactivating stops and clears it. The module is a
// struct that writes through to its system, as in Unity.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ParticleSystemStopBehavior { StopEmittingAndClear = 0, StopEmitting = 1 }
    public enum ParticleSystemShapeType { Sphere = 0, Hemisphere = 2, Cone = 4, Box = 5, Mesh = 6, ConeVolume = 8, Circle = 10, SingleSidedEdge = 12, MeshRenderer = 13, SkinnedMeshRenderer = 14, BoxShell = 15, BoxEdge = 16, Donut = 17, Rectangle = 18, Sprite = 19, SpriteRenderer = 20 }
    public enum ParticleSystemMeshShapeType { Vertex = 0, Edge = 1, Triangle = 2, Sprite = 3 }
    public enum ParticleSystemCurveMode { Constant = 0, Curve = 1, TwoCurves = 2, TwoConstants = 3 }

    /// <summary>A constant or a range (curves are kept as their constant bounds).</summary>
    [Serializable]
    public struct MinMaxCurve
    {
        [SerializeField] ParticleSystemCurveMode m_Mode;
        [SerializeField] float m_ConstantMin, m_ConstantMax, m_CurveMultiplier;

        public MinMaxCurve(float constant) { m_Mode = ParticleSystemCurveMode.Constant; m_ConstantMin = m_ConstantMax = constant; m_CurveMultiplier = 1f; }

        /// <summary>The largest value the curve gives (used for how long particles live).</summary>
        internal float Max
        {
            get
            {
                switch (m_Mode)
                {
                    case ParticleSystemCurveMode.Constant: return m_ConstantMax;
                    case ParticleSystemCurveMode.TwoConstants: return Mathf.Max(m_ConstantMin, m_ConstantMax);
                    // In Curve and TwoCurves modes this stub stores no curve, so it takes the
                    // curve multiplier as the largest value, whereas Unity evaluates the curve
                    // scaled by that multiplier.
                    default: return m_CurveMultiplier;
                }
            }
        }

        public static implicit operator MinMaxCurve(float constant) => new MinMaxCurve(constant);
    }

    public class ParticleSystem : Component, IClocked
    {
        // main module
        [SerializeField] float m_Duration = 5f;
        [SerializeField] bool m_Looping = true;
        [SerializeField] bool m_PlayOnAwake = true;
        [SerializeField] float m_SimulationSpeed = 1f;
        [SerializeField] bool m_UseUnscaledTime;
        [SerializeField] MinMaxCurve m_StartDelay = 0f, m_StartLifetime = 5f;
        // shape module
        [SerializeField] bool m_ShapeEnabled = true;
        [SerializeField] ParticleSystemShapeType m_ShapeType = ParticleSystemShapeType.Cone;
        [SerializeField] ParticleSystemMeshShapeType m_MeshShapeType;
        [SerializeField] Sprite m_ShapeSprite;
        [SerializeField] Vector3 m_ShapePosition, m_ShapeScale = Vector3.one;

        [NonSerialized] bool _playing, _paused;
        [NonSerialized] float _time, _age;
        [NonSerialized] readonly List<(int count, float until)> _emitted = new List<(int, float)>();
        [NonSerialized] ActivationWatch _watch;

        public ParticleSystem() { ComponentClock.Add(this); }

        // ---- modules
        public ShapeModule shape => new ShapeModule(this);

        public struct ShapeModule
        {
            readonly ParticleSystem _ps;
            internal ShapeModule(ParticleSystem ps) { _ps = ps; }
            public bool enabled { get => _ps.m_ShapeEnabled; set => _ps.m_ShapeEnabled = value; }
            public ParticleSystemShapeType shapeType { get => _ps.m_ShapeType; set => _ps.m_ShapeType = value; }
            public ParticleSystemMeshShapeType meshShapeType { get => _ps.m_MeshShapeType; set => _ps.m_MeshShapeType = value; }
            public Sprite sprite { get => _ps.m_ShapeSprite; set => _ps.m_ShapeSprite = value; }
            public Vector3 position { get => _ps.m_ShapePosition; set => _ps.m_ShapePosition = value; }
            public Vector3 scale { get => _ps.m_ShapeScale; set => _ps.m_ShapeScale = value; }
        }

        // ---- the old (obsolete in Unity, still compiling) shortcuts onto the main module
        public bool loop { get => m_Looping; set => m_Looping = value; }
        public float playbackSpeed { get => m_SimulationSpeed; set => m_SimulationSpeed = value; }

        // ---- state
        public bool isPlaying { get { Sync(); return _playing && !_paused; } }

        public void Play() => Play(true);
        public void Play(bool withChildren) { foreach (var ps in Family(withChildren)) ps.PlaySelf(); }
        public void Stop() => Stop(true, ParticleSystemStopBehavior.StopEmitting);
        public void Stop(bool withChildren, ParticleSystemStopBehavior stopBehavior)
        {
            foreach (var ps in Family(withChildren))
            {
                ps.Sync();
                ps._playing = false; ps._paused = false; ps._time = 0f; ps._age = 0f;
                if (stopBehavior == ParticleSystemStopBehavior.StopEmittingAndClear) ps._emitted.Clear();
            }
        }
        public void Pause() => Pause(true);
        public void Pause(bool withChildren) { foreach (var ps in Family(withChildren)) { ps.Sync(); if (ps._playing) ps._paused = true; } }
        public void Emit(int count)
        {
            Sync();
            if (count > 0) _emitted.Add((count, _clockNow + m_StartLifetime.Max));
        }

        void PlaySelf()
        {
            Sync();
            if (gameObject == null || !gameObject.activeInHierarchy) return;
            if (_paused) { _paused = false; return; }
            if (_playing) return;
            _playing = true; _time = 0f; _age = 0f;
        }

        IEnumerable<ParticleSystem> Family(bool withChildren)
        {
            if (!withChildren || gameObject == null) return new[] { this };
            return gameObject.GetComponentsInChildren<ParticleSystem>(true);
        }

        float _clockNow => m_UseUnscaledTime ? Time.unscaledTime : Time.time;

        void Advance(float dt)
        {
            if (!_playing || _paused) return;
            dt *= m_SimulationSpeed;
            _age += dt;
            if (m_Looping) { _time = m_Duration > 0f ? (_time + dt) % m_Duration : 0f; return; }
            _time = Mathf.Min(m_Duration, _time + dt);
            // A non-looping system here stops after the start delay, duration and longest start
            // lifetime have all passed, however many particles were emitted. In Unity it stays
            // playing until its last live particle dies.
            if (_age >= m_StartDelay.Max + m_Duration + m_StartLifetime.Max - 1e-4f) { _playing = false; _time = 0f; _age = 0f; }
        }

        void Sync()
        {
            int edge = _watch.Update(gameObject != null && Alive(this) && gameObject.activeInHierarchy);
            if (edge > 0 && m_PlayOnAwake) { _playing = true; _paused = false; _time = 0f; _age = 0f; }
            else if (edge < 0) { _playing = false; _paused = false; _time = 0f; _age = 0f; _emitted.Clear(); }
        }

        void IClocked.Tick()
        {
            Sync();
            if (gameObject == null || !gameObject.activeInHierarchy) return;
            Advance(m_UseUnscaledTime ? Time.unscaledDeltaTime : Time.deltaTime);
            float now = _clockNow;
            _emitted.RemoveAll(e => e.until <= now);
        }
    }
}
