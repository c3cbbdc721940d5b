// Stand-in for the part of the Unity player that advances built-in components by itself (plain
// headless engine replacement): Animator states, AudioSource playback, ParticleSystem time and
// NavMeshAgent movement advance once a frame in virtual time, and react to their object being
// activated or deactivated (play on awake, stop when deactivated).
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>A built-in component that Unity updates by itself.</summary>
    internal interface IClocked
    {
        /// <summary>Called once a frame (after Update and coroutines) while the component exists.</summary>
        void Tick();
    }

    internal static class ComponentClock
    {
        static readonly List<IClocked> _items = new List<IClocked>();

        static ComponentClock()
        {
            EngineLoop.AddUpdater(Tick);
            EngineLoop.AddResetter(() => _items.Clear());
        }

        internal static void Add(IClocked c) { if (!_items.Contains(c)) _items.Add(c); }

        static void Tick()
        {
            foreach (var c in _items.ToArray())
            {
                if (!Object.Alive((Object)c)) { _items.Remove(c); continue; }
                var go = ((Component)c).gameObject;
                if (go != null && go._isAsset) { _items.Remove(c); continue; }   // a prefab's own parts never run
                EngineLoop.Guard(c.Tick);
            }
        }
    }

    /// <summary>Tracks whether a component is active (its object active in the hierarchy, and enabled),
    /// so the component can react to the change the next time it is touched or ticked.</summary>
    internal struct ActivationWatch
    {
        bool _was;

        /// <summary>+1 when it became active since the last call, -1 when it became inactive, else 0.</summary>
        internal int Update(bool now)
        {
            int edge = now == _was ? 0 : (now ? 1 : -1);
            _was = now;
            return edge;
        }
    }
}
