// Stand-in for UnityEngine's AnimationCurve and Keyframe (plain headless engine replacement).
using System;
using Newtonsoft.Json;

namespace UnityEngine
{
    /// <summary>One key of an AnimationCurve: a value at a time, with the slopes on each side.</summary>
    [Serializable]
    [JsonObject(MemberSerialization.Fields)]
    public struct Keyframe
    {
        [SerializeField] private float m_Time;
        [SerializeField] private float m_Value;
        [SerializeField] private float m_InTangent;
        [SerializeField] private float m_OutTangent;

        public float time { get => m_Time; set => m_Time = value; }
        public float value { get => m_Value; set => m_Value = value; }
        public float inTangent { get => m_InTangent; set => m_InTangent = value; }
        public float outTangent { get => m_OutTangent; set => m_OutTangent = value; }
    }

    /// <summary>
    /// Keys sorted by time, evaluated by cubic Hermite interpolation of the keys' values and tangents
    /// (an infinite tangent makes the segment a step). Outside the keys the end values hold, as with
    /// Unity's default ClampForever wrap. No keys evaluate to 0.
    /// </summary>
    [Serializable]
    [JsonObject(MemberSerialization.Fields)]
    public class AnimationCurve : IEquatable<AnimationCurve>
    {
        [SerializeField] private Keyframe[] m_Curve = new Keyframe[0];

        public AnimationCurve() { }

        private Keyframe[] Curve => m_Curve ?? (m_Curve = new Keyframe[0]);

        public float Evaluate(float time)
        {
            Keyframe[] k = Curve;
            int n = k.Length;
            if (n == 0) return 0F;
            if (n == 1 || time <= k[0].time) return k[0].value;
            if (time >= k[n - 1].time) return k[n - 1].value;

            // Last key whose time is <= time.
            int lo = 0, hi = n - 1;
            while (hi - lo > 1)
            {
                int mid = (lo + hi) >> 1;
                if (k[mid].time <= time) lo = mid;
                else hi = mid;
            }
            return EvaluateSegment(k[lo], k[lo + 1], time);
        }

        private static float EvaluateSegment(Keyframe k0, Keyframe k1, float time)
        {
            float dt = k1.time - k0.time;
            if (dt <= 0F) return k0.value;
            if (float.IsInfinity(k0.outTangent) || float.IsInfinity(k1.inTangent)) return k0.value;

            float t = (time - k0.time) / dt;
            float m0 = k0.outTangent * dt;
            float m1 = k1.inTangent * dt;
            float t2 = t * t;
            float t3 = t2 * t;
            float a = 2F * t3 - 3F * t2 + 1F;
            float b = t3 - 2F * t2 + t;
            float c = t3 - t2;
            float d = -2F * t3 + 3F * t2;
            return a * k0.value + b * m0 + c * m1 + d * k1.value;
        }

        public override bool Equals(object o) => o is AnimationCurve other && Equals(other);

        public bool Equals(AnimationCurve other)
        {
            if (ReferenceEquals(other, null)) return false;
            if (ReferenceEquals(this, other)) return true;
            Keyframe[] a = Curve, b = other.Curve;
            if (a.Length != b.Length) return false;
            for (int i = 0; i < a.Length; i++)
            {
                if (a[i].time != b[i].time || a[i].value != b[i].value
                    || a[i].inTangent != b[i].inTangent || a[i].outTangent != b[i].outTangent) return false;
            }
            return true;
        }

        public override int GetHashCode()
        {
            int h = 17;
            foreach (Keyframe k in Curve) h = h * 31 + k.time.GetHashCode() ^ k.value.GetHashCode();
            return h;
        }
    }
}
