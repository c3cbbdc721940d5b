// Stand-in for UnityEngine.AI.NavMeshAgent (plain headless engine replacement): there is no
// navigation mesh; the path to a destination is the straight line, and the agent moves its own
// transform along it at `speed` units a second each frame in virtual time, until it is within
// stoppingDistance. Rotation is left alone.
using System;

namespace UnityEngine.AI
{
    public class NavMeshAgent : Behaviour, IClocked
    {
        [SerializeField] float m_Speed = 3.5f, m_StoppingDistance;
        [NonSerialized] bool _hasPath, _stopped;
        [NonSerialized] Vector3 _destination;
        [NonSerialized] ActivationWatch _watch;

        public NavMeshAgent() { ComponentClock.Add(this); }

        public bool isStopped
        {
            get { Sync(); return _stopped; }
            set { Sync(); _stopped = value; }
        }

        /// <summary>Straight-line distance left to the destination; 0 without a path.</summary>
        public float remainingDistance { get { Sync(); return _hasPath ? Vector3.Distance(Position, _destination) : 0f; } }

        /// <summary>Always false: the straight path is there as soon as the destination is set.</summary>
        public bool pathPending => false;

        public bool SetDestination(Vector3 target)
        {
            Sync();
            if (!isActiveAndEnabled) { Debug.LogError("\"SetDestination\" can only be called on an active agent that has been placed on a NavMesh."); return false; }
            _destination = target;
            _hasPath = true;
            return true;
        }

        public void Resume() => isStopped = false;

        Vector3 Position => transform != null ? transform.position : Vector3.zero;

        void Sync()
        {
            if (_watch.Update(isActiveAndEnabled) < 0) _hasPath = false;
        }

        void IClocked.Tick()
        {
            Sync();
            if (!isActiveAndEnabled || !_hasPath || _stopped) return;
            Vector3 pos = Position, to = _destination - pos;
            float dist = to.magnitude;
            if (dist <= Mathf.Max(m_StoppingDistance, 1e-4f)) return;
            float step = Mathf.Min(m_Speed * Time.deltaTime, dist - Mathf.Min(m_StoppingDistance, dist));
            var dir = to / dist;
            if (transform != null) transform.position = pos + dir * step;
        }
    }
}
