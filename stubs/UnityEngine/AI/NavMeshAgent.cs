// Stand-in for UnityEngine.AI.NavMeshAgent (plain headless engine replacement): there is no
// navigation mesh; the path to a destination is the straight line, and the agent moves its own
// transform along it at `speed` units a second each frame in virtual time, until it is within
// stoppingDistance. Rotation is left alone.
using System;

namespace UnityEngine.AI
{
    public enum ObstacleAvoidanceType { NoObstacleAvoidance = 0, LowQualityObstacleAvoidance = 1, MedQualityObstacleAvoidance = 2, GoodQualityObstacleAvoidance = 3, HighQualityObstacleAvoidance = 4 }

    public class NavMeshAgent : Behaviour, IClocked
    {
        [SerializeField] float m_Speed = 3.5f, m_AngularSpeed = 120f, m_Acceleration = 8f, m_StoppingDistance;
        [SerializeField] float m_Radius = 0.5f, m_Height = 2f, m_BaseOffset;
        [SerializeField] bool m_AutoBraking = true, m_UpdatePosition = true, m_UpdateRotation = true, m_UpdateUpAxis = true;
        [SerializeField] int m_AvoidancePriority = 50, m_AreaMask = -1, m_AgentTypeID;
        [SerializeField] ObstacleAvoidanceType m_ObstacleAvoidanceType = ObstacleAvoidanceType.HighQualityObstacleAvoidance;
        [NonSerialized] bool _hasPath, _stopped;
        [NonSerialized] Vector3 _destination, _velocity, _nextPosition;
        [NonSerialized] bool _nextSet;
        [NonSerialized] ActivationWatch _watch;

        public NavMeshAgent() { ComponentClock.Add(this); }

        public float speed { get => m_Speed; set => m_Speed = value; }
        public float angularSpeed { get => m_AngularSpeed; set => m_AngularSpeed = value; }
        public float acceleration { get => m_Acceleration; set => m_Acceleration = value; }
        public float stoppingDistance { get => m_StoppingDistance; set => m_StoppingDistance = value; }
        public float radius { get => m_Radius; set => m_Radius = value; }
        public float height { get => m_Height; set => m_Height = value; }
        public float baseOffset { get => m_BaseOffset; set => m_BaseOffset = value; }
        public bool autoBraking { get => m_AutoBraking; set => m_AutoBraking = value; }
        public bool updatePosition { get => m_UpdatePosition; set => m_UpdatePosition = value; }
        public bool updateRotation { get => m_UpdateRotation; set => m_UpdateRotation = value; }
        public bool updateUpAxis { get => m_UpdateUpAxis; set => m_UpdateUpAxis = value; }
        public int avoidancePriority { get => m_AvoidancePriority; set => m_AvoidancePriority = value; }
        public int areaMask { get => m_AreaMask; set => m_AreaMask = value; }
        public int agentTypeID { get => m_AgentTypeID; set => m_AgentTypeID = value; }
        public ObstacleAvoidanceType obstacleAvoidanceType { get => m_ObstacleAvoidanceType; set => m_ObstacleAvoidanceType = value; }

        /// <summary>Every enabled agent on an active object stands on the (imaginary, endless) navigation mesh.</summary>
        public bool isOnNavMesh { get { Sync(); return isActiveAndEnabled; } }
        public bool isOnOffMeshLink => false;
        public bool pathPending => false;
        public bool hasPath { get { Sync(); return _hasPath; } }
        public bool isPathStale => false;
        public Vector3 velocity { get { Sync(); return _velocity; } set { Sync(); _velocity = value; } }
        public Vector3 desiredVelocity => velocity;
        public Vector3 steeringTarget { get { Sync(); return _hasPath ? _destination : Position; } }
        public Vector3 nextPosition { get => _nextSet ? _nextPosition : Position; set { _nextPosition = value; _nextSet = true; if (m_UpdatePosition && transform != null) transform.position = value; } }

        public bool isStopped
        {
            get { Sync(); return _stopped; }
            set { Sync(); _stopped = value; if (value) _velocity = Vector3.zero; }
        }

        /// <summary>Where the agent is going; the agent's position when it has no path.</summary>
        public Vector3 destination { get { Sync(); return _hasPath ? _destination : Position; } set => SetDestination(value); }

        /// <summary>Straight-line distance left to the destination; 0 without a path.</summary>
        public float remainingDistance { get { Sync(); return _hasPath ? Vector3.Distance(Position, _destination) : 0f; } }

        public bool SetDestination(Vector3 target)
        {
            Sync();
            if (!isActiveAndEnabled) { Debug.LogError("\"SetDestination\" can only be called on an active agent that has been placed on a NavMesh."); return false; }
            _destination = target;
            _hasPath = true;
            return true;
        }

        public void ResetPath() { Sync(); _hasPath = false; _velocity = Vector3.zero; }
        public bool Warp(Vector3 newPosition)
        {
            Sync();
            if (transform != null) transform.position = newPosition;
            _hasPath = false; _velocity = Vector3.zero; _nextSet = false;
            return true;
        }
        public void Move(Vector3 offset) { if (transform != null) transform.position += offset; }
        public void Stop() => isStopped = true;
        public void Resume() => isStopped = false;

        Vector3 Position => transform != null ? transform.position : Vector3.zero;

        void Sync()
        {
            if (_watch.Update(isActiveAndEnabled) < 0) { _hasPath = false; _velocity = Vector3.zero; }
        }

        void IClocked.Tick()
        {
            Sync();
            if (!isActiveAndEnabled || !_hasPath || _stopped) { _velocity = Vector3.zero; return; }
            Vector3 pos = Position, to = _destination - pos;
            float dist = to.magnitude;
            if (dist <= Mathf.Max(m_StoppingDistance, 1e-4f)) { _velocity = Vector3.zero; return; }
            float step = Mathf.Min(m_Speed * Time.deltaTime, dist - Mathf.Min(m_StoppingDistance, dist));
            var dir = to / dist;
            _velocity = Time.deltaTime > 0f ? dir * m_Speed : Vector3.zero;
            _nextPosition = pos + dir * step; _nextSet = false;
            if (m_UpdatePosition && transform != null) transform.position = pos + dir * step;
        }
    }
}
