// Stand-in for UnityEngine.Animator (plain headless engine replacement):
// nothing is animated; the animator keeps its parameters and its current state, whose
// normalizedTime advances in virtual time (each state lasts 1 s). No controller graph runs: states
// change only through Play.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Keeps parameters and a current state whose normalized time grows by speed times delta time
    /// on each clock tick, so every state lasts one second, and Sync runs Rebind on first
    /// activation. Unlike Unity, no controller graph or clips run: states change only through Play,
    /// Play ignores its layer argument, and AnimatePhysics advances on the ordinary tick rather
    /// than in the physics step.
    /// </summary>
    public enum AnimatorUpdateMode { Normal = 0, AnimatePhysics = 1, UnscaledTime = 2 }

    public class Animator : Behaviour, IClocked
    {
        [SerializeField] RuntimeAnimatorController m_Controller = new RuntimeAnimatorController { name = "Controller" };
        [SerializeField] float m_Speed = 1f;
        /// <summary>The state the animator starts in (and returns to on Rebind); "" is no state.</summary>
        [SerializeField] string m_DefaultState = "";
        [NonSerialized] readonly Dictionary<string, object> _params = new Dictionary<string, object>();
        [NonSerialized] string _state;
        [NonSerialized] float _stateTime;
        [NonSerialized] bool _initialized;
        [NonSerialized] ActivationWatch _watch;

        public Animator() { ComponentClock.Add(this); }

        public RuntimeAnimatorController runtimeAnimatorController { get => m_Controller; set => m_Controller = value; }
        public bool keepAnimatorControllerStateOnDisable { get; set; }
        public AnimatorUpdateMode updateMode { get; set; }

        public static int StringToHash(string name)
        {
            uint crc = 0xFFFFFFFFu;
            foreach (byte b in System.Text.Encoding.UTF8.GetBytes(name ?? ""))
            {
                crc ^= b;
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320u : crc >> 1;
            }
            return unchecked((int)~crc);
        }

        // ---- parameters (stored by name; hashes map back to the names already used)
        [NonSerialized] readonly Dictionary<int, string> _hashNames = new Dictionary<int, string>();
        string Key(string name) { Sync(); _hashNames[StringToHash(name)] = name; return name; }
        string Key(int id) { Sync(); return _hashNames.TryGetValue(id, out var n) ? n : "#" + id; }

        public void SetInteger(string name, int value) => _params[Key(name)] = value;

        // ---- states
        public void Play(string stateName) => Play(stateName, -1, float.NegativeInfinity);
        public void Play(string stateName, int layer) => Play(stateName, layer, float.NegativeInfinity);
        public void Play(string stateName, int layer, float normalizedTime)
        {
            Sync();
            if (!isActiveAndEnabled) { Debug.LogWarning("Animator is not playing an AnimatorController"); return; }
            string name = stateName ?? "";
            int dot = name.LastIndexOf('.');
            if (dot >= 0) name = name.Substring(dot + 1);
            bool same = name == _state;
            _state = name;
            if (!float.IsNegativeInfinity(normalizedTime)) _stateTime = normalizedTime;
            else if (!same) _stateTime = 0f;
        }
        public void Play(int stateNameHash, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            Sync();
            Play(_hashNames.TryGetValue(stateNameHash, out var n) ? n : "#" + stateNameHash, layer, normalizedTime);
        }

        /// <summary>Back to the start: parameters cleared, the default state from its beginning.</summary>
        public void Rebind()
        {
            _params.Clear();
            _state = string.IsNullOrEmpty(m_DefaultState) ? null : m_DefaultState;
            _stateTime = 0f;
        }
        public void Update(float deltaTime) { Sync(); Advance(deltaTime); }

        void Advance(float dt) { if (_state != null) _stateTime += dt * m_Speed; }

        bool Sync()
        {
            bool now = isActiveAndEnabled;
            int edge = _watch.Update(now);
            if (edge > 0 && !_initialized) { _initialized = true; Rebind(); }
            else if (edge < 0 && !keepAnimatorControllerStateOnDisable) { _initialized = false; }
            return true;
        }

        void IClocked.Tick()
        {
            Sync();
            if (!isActiveAndEnabled) return;
            Advance(updateMode == AnimatorUpdateMode.UnscaledTime ? Time.unscaledDeltaTime : Time.deltaTime);
        }
    }
}
