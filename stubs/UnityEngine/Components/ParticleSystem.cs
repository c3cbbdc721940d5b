// Stand-in for UnityEngine.ParticleSystem and its modules (plain headless engine replacement): no
// particle is simulated or drawn; the system keeps its settings and its play state, and its time
// advances in virtual time. A non-looping system plays for main.duration, then stays alive (still
// playing) while its last particles live (main.startLifetime), then stops by itself. Play on awake
// starts it when its object becomes active; deactivating stops and clears it. The modules are
// structs that write through to their system, as in Unity.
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
        [SerializeField] AnimationCurve m_CurveMin, m_CurveMax;

        public MinMaxCurve(float constant) { m_Mode = ParticleSystemCurveMode.Constant; m_ConstantMin = m_ConstantMax = constant; m_CurveMultiplier = 1f; m_CurveMin = m_CurveMax = null; }
        public MinMaxCurve(float min, float max) { m_Mode = ParticleSystemCurveMode.TwoConstants; m_ConstantMin = min; m_ConstantMax = max; m_CurveMultiplier = 1f; m_CurveMin = m_CurveMax = null; }
        public MinMaxCurve(float multiplier, AnimationCurve curve) { m_Mode = ParticleSystemCurveMode.Curve; m_ConstantMin = m_ConstantMax = 0f; m_CurveMultiplier = multiplier; m_CurveMin = null; m_CurveMax = curve; }

        public ParticleSystemCurveMode mode { get => m_Mode; set => m_Mode = value; }
        public float constant { get => m_ConstantMax; set { m_ConstantMax = value; m_ConstantMin = value; } }
        public float constantMin { get => m_ConstantMin; set => m_ConstantMin = value; }
        public float constantMax { get => m_ConstantMax; set => m_ConstantMax = value; }
        public float curveMultiplier { get => m_CurveMultiplier; set => m_CurveMultiplier = value; }
        public AnimationCurve curve { get => m_CurveMax; set => m_CurveMax = value; }
        public AnimationCurve curveMin { get => m_CurveMin; set => m_CurveMin = value; }
        public AnimationCurve curveMax { get => m_CurveMax; set => m_CurveMax = value; }

        /// <summary>The largest value the curve gives (used for how long particles live).</summary>
        internal float Max
        {
            get
            {
                switch (m_Mode)
                {
                    case ParticleSystemCurveMode.Constant: return m_ConstantMax;
                    case ParticleSystemCurveMode.TwoConstants: return Mathf.Max(m_ConstantMin, m_ConstantMax);
                    default: return m_CurveMultiplier;
                }
            }
        }

        public float Evaluate(float time) => Evaluate(time, 1f);
        public float Evaluate(float time, float lerpFactor)
        {
            switch (m_Mode)
            {
                case ParticleSystemCurveMode.Constant: return m_ConstantMax;
                case ParticleSystemCurveMode.TwoConstants: return Mathf.Lerp(m_ConstantMin, m_ConstantMax, lerpFactor);
                case ParticleSystemCurveMode.Curve: return m_CurveMax != null ? m_CurveMax.Evaluate(time) * m_CurveMultiplier : m_CurveMultiplier;
                default:
                    float a = m_CurveMin != null ? m_CurveMin.Evaluate(time) : 0f, b = m_CurveMax != null ? m_CurveMax.Evaluate(time) : 0f;
                    return Mathf.Lerp(a, b, lerpFactor) * m_CurveMultiplier;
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
        [SerializeField] MinMaxCurve m_StartDelay = 0f, m_StartLifetime = 5f, m_StartSpeed = 5f, m_StartSize = 1f;
        [SerializeField] Color m_StartColor = Color.white;
        [SerializeField] int m_MaxParticles = 1000;
        // emission module
        [SerializeField] bool m_EmissionEnabled = true;
        [SerializeField] MinMaxCurve m_RateOverTime = 10f;
        // shape module
        [SerializeField] bool m_ShapeEnabled = true;
        [SerializeField] ParticleSystemShapeType m_ShapeType = ParticleSystemShapeType.Cone;
        [SerializeField] ParticleSystemMeshShapeType m_MeshShapeType;
        [SerializeField] Sprite m_ShapeSprite;
        [SerializeField] SpriteRenderer m_ShapeSpriteRenderer;
        [SerializeField] Vector3 m_ShapePosition, m_ShapeRotation, m_ShapeScale = Vector3.one;
        [SerializeField] float m_ShapeRadius = 1f, m_ShapeAngle = 25f;

        [NonSerialized] bool _playing, _paused;
        [NonSerialized] float _time, _age;
        [NonSerialized] readonly List<(int count, float until)> _emitted = new List<(int, float)>();
        [NonSerialized] ActivationWatch _watch;

        public ParticleSystem() { ComponentClock.Add(this); }

        // ---- modules
        public MainModule main => new MainModule(this);
        public EmissionModule emission => new EmissionModule(this);
        public ShapeModule shape => new ShapeModule(this);

        public struct MainModule
        {
            readonly ParticleSystem _ps;
            internal MainModule(ParticleSystem ps) { _ps = ps; }
            public float duration { get => _ps.m_Duration; set => _ps.m_Duration = Mathf.Max(0.05f, value); }
            public bool loop { get => _ps.m_Looping; set => _ps.m_Looping = value; }
            public bool playOnAwake { get => _ps.m_PlayOnAwake; set => _ps.m_PlayOnAwake = value; }
            public float simulationSpeed { get => _ps.m_SimulationSpeed; set => _ps.m_SimulationSpeed = value; }
            public bool useUnscaledTime { get => _ps.m_UseUnscaledTime; set => _ps.m_UseUnscaledTime = value; }
            public MinMaxCurve startDelay { get => _ps.m_StartDelay; set => _ps.m_StartDelay = value; }
            public MinMaxCurve startLifetime { get => _ps.m_StartLifetime; set => _ps.m_StartLifetime = value; }
            public MinMaxCurve startSpeed { get => _ps.m_StartSpeed; set => _ps.m_StartSpeed = value; }
            public MinMaxCurve startSize { get => _ps.m_StartSize; set => _ps.m_StartSize = value; }
            public Color startColor { get => _ps.m_StartColor; set => _ps.m_StartColor = value; }
            public int maxParticles { get => _ps.m_MaxParticles; set => _ps.m_MaxParticles = value; }
        }

        public struct EmissionModule
        {
            readonly ParticleSystem _ps;
            internal EmissionModule(ParticleSystem ps) { _ps = ps; }
            public bool enabled { get => _ps.m_EmissionEnabled; set => _ps.m_EmissionEnabled = value; }
            public MinMaxCurve rateOverTime { get => _ps.m_RateOverTime; set => _ps.m_RateOverTime = value; }
        }

        public struct ShapeModule
        {
            readonly ParticleSystem _ps;
            internal ShapeModule(ParticleSystem ps) { _ps = ps; }
            public bool enabled { get => _ps.m_ShapeEnabled; set => _ps.m_ShapeEnabled = value; }
            public ParticleSystemShapeType shapeType { get => _ps.m_ShapeType; set => _ps.m_ShapeType = value; }
            public ParticleSystemMeshShapeType meshShapeType { get => _ps.m_MeshShapeType; set => _ps.m_MeshShapeType = value; }
            public Sprite sprite { get => _ps.m_ShapeSprite; set => _ps.m_ShapeSprite = value; }
            public SpriteRenderer spriteRenderer { get => _ps.m_ShapeSpriteRenderer; set => _ps.m_ShapeSpriteRenderer = value; }
            public Vector3 position { get => _ps.m_ShapePosition; set => _ps.m_ShapePosition = value; }
            public Vector3 rotation { get => _ps.m_ShapeRotation; set => _ps.m_ShapeRotation = value; }
            public Vector3 scale { get => _ps.m_ShapeScale; set => _ps.m_ShapeScale = value; }
            public float radius { get => _ps.m_ShapeRadius; set => _ps.m_ShapeRadius = value; }
            public float angle { get => _ps.m_ShapeAngle; set => _ps.m_ShapeAngle = value; }
        }

        // ---- the old (obsolete in Unity, still compiling) shortcuts onto the main module
        public bool loop { get => m_Looping; set => m_Looping = value; }
        public float playbackSpeed { get => m_SimulationSpeed; set => m_SimulationSpeed = value; }
        public bool playOnAwake { get => m_PlayOnAwake; set => m_PlayOnAwake = value; }
        public float duration => m_Duration;

        // ---- state
        public bool isPlaying { get { Sync(); return _playing && !_paused; } }
        public bool isPaused { get { Sync(); return _paused; } }
        public bool isStopped { get { Sync(); return !_playing && !_paused; } }
        /// <summary>Emitting: playing, not paused, and within the duration (or looping).</summary>
        public bool isEmitting { get { Sync(); return _playing && !_paused && (m_Looping || _age < m_Duration + m_StartDelay.Max); } }
        /// <summary>Playback position in seconds within the duration.</summary>
        public float time { get { Sync(); return _time; } set { Sync(); _time = Mathf.Clamp(value, 0f, m_Duration); _age = _time; } }
        /// <summary>Only the particles made by Emit are counted (nothing else is simulated).</summary>
        public int particleCount { get { Sync(); int n = 0; foreach (var e in _emitted) n += e.count; return Mathf.Min(n, m_MaxParticles); } }

        public bool IsAlive() => IsAlive(true);
        public bool IsAlive(bool withChildren)
        {
            Sync();
            if (_playing || _paused || particleCount > 0) return true;
            if (withChildren) foreach (var ps in Children()) if (ps.IsAlive(false)) return true;
            return false;
        }

        public void Play() => Play(true);
        public void Play(bool withChildren) { foreach (var ps in Family(withChildren)) ps.PlaySelf(); }
        public void Stop() => Stop(true, ParticleSystemStopBehavior.StopEmitting);
        public void Stop(bool withChildren) => Stop(withChildren, ParticleSystemStopBehavior.StopEmitting);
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
        public void Clear() => Clear(true);
        public void Clear(bool withChildren) { foreach (var ps in Family(withChildren)) { ps.Sync(); ps._emitted.Clear(); } }
        public void Emit(int count)
        {
            Sync();
            if (count > 0) _emitted.Add((count, _clockNow + m_StartLifetime.Max));
        }
        /// <summary>Fast-forwards by t seconds (from the start when restart), leaving the system paused, as in Unity.</summary>
        public void Simulate(float t, bool withChildren = true, bool restart = true, bool fixedTimeStep = true)
        {
            foreach (var ps in Family(withChildren))
            {
                ps.Sync();
                if (restart) { ps._time = 0f; ps._age = 0f; ps._emitted.Clear(); }
                ps._playing = true; ps._paused = false;
                ps.Advance(t);
                if (ps._playing) ps._paused = true;
            }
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

        IEnumerable<ParticleSystem> Children()
        {
            if (gameObject == null) yield break;
            foreach (var ps in gameObject.GetComponentsInChildren<ParticleSystem>(true)) if (ps != this) yield return ps;
        }

        float _clockNow => m_UseUnscaledTime ? Time.unscaledTime : Time.time;

        void Advance(float dt)
        {
            if (!_playing || _paused) return;
            dt *= m_SimulationSpeed;
            _age += dt;
            if (m_Looping) { _time = m_Duration > 0f ? (_time + dt) % m_Duration : 0f; return; }
            _time = Mathf.Min(m_Duration, _time + dt);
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
