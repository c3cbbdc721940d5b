// Stand-in for UnityEngine.Animator and AnimatorStateInfo (plain headless engine replacement):
// nothing is animated; the animator keeps its parameters and its current state, whose
// normalizedTime advances in virtual time (each state lasts 1 s unless the host says otherwise
// with Animator.SetStateLength). No controller graph runs: states change only through Play.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum AnimatorUpdateMode { Normal = 0, AnimatePhysics = 1, UnscaledTime = 2 }
    public enum AnimatorCullingMode { AlwaysAnimate = 0, CullUpdateTransforms = 1, CullCompletely = 2 }

    public struct AnimatorStateInfo
    {
        internal string _name;
        internal float _normalizedTime, _length, _speed;
        internal bool _loop;

        public bool IsName(string name) => _name != null && (name == _name || name.EndsWith("." + _name) && name.Length > _name.Length);
        public bool IsTag(string tag) => false;
        public float normalizedTime => _normalizedTime;
        public float length => _length;
        public float speed => _speed;
        public float speedMultiplier => 1f;
        public bool loop => _loop;
        public int shortNameHash => Animator.StringToHash(_name ?? "");
        public int nameHash => Animator.StringToHash("Base Layer." + (_name ?? ""));
        public int fullPathHash => nameHash;
        public int tagHash => 0;
    }

    public class Animator : Behaviour, IClocked
    {
        static readonly Dictionary<string, float> _stateLengths = new Dictionary<string, float>();
        static readonly Dictionary<string, bool> _stateLoops = new Dictionary<string, bool>();

        static Animator() => EngineLoop.AddResetter(() => { _stateLengths.Clear(); _stateLoops.Clear(); });

        /// <summary>Host-facing: how long a state named <paramref name="stateName"/> lasts (default 1 s),
        /// and whether AnimatorStateInfo.loop reports it as looping (default false). As in Unity,
        /// normalizedTime keeps growing past 1 either way.</summary>
        public static void SetStateLength(string stateName, float seconds, bool loop = false)
        {
            _stateLengths[stateName] = seconds;
            _stateLoops[stateName] = loop;
        }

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
        public float speed { get => m_Speed; set => m_Speed = value; }
        public bool applyRootMotion { get; set; }
        public bool keepAnimatorControllerStateOnDisable { get; set; }
        public AnimatorUpdateMode updateMode { get; set; }
        public AnimatorCullingMode cullingMode { get; set; }
        public bool isInitialized => Sync() && _initialized;
        public int layerCount => 1;
        public bool hasBoundPlayables => m_Controller != null;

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
        T Get<T>(string key) => _params.TryGetValue(key, out var v) && v is T t ? t : default(T);

        public void SetBool(string name, bool value) => _params[Key(name)] = value;
        public void SetBool(int id, bool value) => _params[Key(id)] = value;
        public bool GetBool(string name) => Get<bool>(Key(name));
        public bool GetBool(int id) => Get<bool>(Key(id));
        public void SetInteger(string name, int value) => _params[Key(name)] = value;
        public void SetInteger(int id, int value) => _params[Key(id)] = value;
        public int GetInteger(string name) => Get<int>(Key(name));
        public int GetInteger(int id) => Get<int>(Key(id));
        public void SetFloat(string name, float value) => _params[Key(name)] = value;
        public void SetFloat(int id, float value) => _params[Key(id)] = value;
        public void SetFloat(string name, float value, float dampTime, float deltaTime) => SetFloat(name, value);
        public float GetFloat(string name) => Get<float>(Key(name));
        public float GetFloat(int id) => Get<float>(Key(id));
        /// <summary>A trigger stays set until ResetTrigger (no transition consumes it here).</summary>
        public void SetTrigger(string name) => _params[Key(name)] = true;
        public void SetTrigger(int id) => _params[Key(id)] = true;
        public void ResetTrigger(string name) => _params[Key(name)] = false;
        public void ResetTrigger(int id) => _params[Key(id)] = false;
        /// <summary>Not Unity API: whether a trigger is currently set (for tests and the host).</summary>
        public bool IsTriggerSet(string name) => Get<bool>(Key(name));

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
            if (!float.IsNegativeInfinity(normalizedTime)) _stateTime = normalizedTime * Length(name);
            else if (!same) _stateTime = 0f;
        }
        public void Play(int stateNameHash, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            Sync();
            Play(_hashNames.TryGetValue(stateNameHash, out var n) ? n : "#" + stateNameHash, layer, normalizedTime);
        }
        public void PlayInFixedTime(string stateName, int layer = -1, float fixedTime = 0f) { Play(stateName, layer, 0f); _stateTime = fixedTime; }
        public void CrossFade(string stateName, float normalizedTransitionDuration, int layer = -1, float normalizedTimeOffset = float.NegativeInfinity) => Play(stateName, layer, normalizedTimeOffset);
        public void CrossFadeInFixedTime(string stateName, float fixedTransitionDuration, int layer = -1, float fixedTimeOffset = 0f) => PlayInFixedTime(stateName, layer, fixedTimeOffset);

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            Sync();
            if (_state == null) return default(AnimatorStateInfo);
            float len = Length(_state);
            float n = len > 0 ? _stateTime / len : 1f;
            return new AnimatorStateInfo { _name = _state, _length = len, _speed = 1f, _loop = Loops(_state), _normalizedTime = n };
        }
        public AnimatorStateInfo GetNextAnimatorStateInfo(int layerIndex) => default(AnimatorStateInfo);
        public bool IsInTransition(int layerIndex) => false;
        public int GetLayerIndex(string layerName) => layerName == "Base Layer" ? 0 : -1;
        public float GetLayerWeight(int layerIndex) => layerIndex == 0 ? 1f : 0f;
        public void SetLayerWeight(int layerIndex, float weight) { }
        public bool HasState(int layerIndex, int stateID) => true;

        /// <summary>Back to the start: parameters cleared, the default state from its beginning.</summary>
        public void Rebind()
        {
            _params.Clear();
            _state = string.IsNullOrEmpty(m_DefaultState) ? null : m_DefaultState;
            _stateTime = 0f;
        }
        public void Update(float deltaTime) { Sync(); Advance(deltaTime); }
        public void StopPlayback() { }
        public void StartPlayback() { }

        /// <summary>Not Unity API: the current state's name (null before any Play), for tests and the host.</summary>
        public string CurrentStateName { get { Sync(); return _state; } }

        static float Length(string state) => state != null && _stateLengths.TryGetValue(state, out var l) ? l : 1f;
        static bool Loops(string state) => state != null && _stateLoops.TryGetValue(state, out var l) && l;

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
