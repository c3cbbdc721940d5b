// Stand-in for UnityEngine's AnimationCurve and Keyframe (plain headless engine replacement).
using System;
using System.Collections.Generic;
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

        public Keyframe(float time, float value)
        {
            m_Time = time;
            m_Value = value;
            m_InTangent = 0;
            m_OutTangent = 0;
        }

        public Keyframe(float time, float value, float inTangent, float outTangent)
        {
            m_Time = time;
            m_Value = value;
            m_InTangent = inTangent;
            m_OutTangent = outTangent;
        }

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

        public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }

        /// <summary>A copy of the keys; assigning sorts them by time.</summary>
        public Keyframe[] keys
        {
            get => Curve.Length == 0 ? new Keyframe[0] : (Keyframe[])Curve.Clone();
            set
            {
                var list = new List<Keyframe>(value ?? new Keyframe[0]);
                StableSortByTime(list);
                m_Curve = list.ToArray();
            }
        }

        private Keyframe[] Curve => m_Curve ?? (m_Curve = new Keyframe[0]);

        public int length => Curve.Length;

        public Keyframe this[int index] => Curve[index];

        private static void StableSortByTime(List<Keyframe> list)
        {
            // Insertion sort: stable and fine for the handful of keys a curve holds.
            for (int i = 1; i < list.Count; i++)
            {
                Keyframe k = list[i];
                int j = i - 1;
                while (j >= 0 && list[j].time > k.time)
                {
                    list[j + 1] = list[j];
                    j--;
                }
                list[j + 1] = k;
            }
        }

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

        /// <summary>Adds the key in time order; -1 (and nothing added) if a key already sits at that time.</summary>
        public int AddKey(Keyframe key)
        {
            Keyframe[] k = Curve;
            int index = 0;
            while (index < k.Length && k[index].time < key.time) index++;
            if (index < k.Length && k[index].time == key.time) return -1;
            var list = new List<Keyframe>(k);
            list.Insert(index, key);
            m_Curve = list.ToArray();
            return index;
        }

        /// <summary>Adds a key with smooth tangents (the mean slope to its neighbours).</summary>
        public int AddKey(float time, float value)
        {
            int index = AddKey(new Keyframe(time, value));
            if (index < 0) return index;
            Keyframe[] k = m_Curve;
            int n = k.Length;
            if (n < 2) return index;
            float slope;
            if (index == 0) slope = Slope(k[0], k[1]);
            else if (index == n - 1) slope = Slope(k[n - 2], k[n - 1]);
            else slope = 0.5F * Slope(k[index - 1], k[index]) + 0.5F * Slope(k[index], k[index + 1]);
            k[index].inTangent = slope;
            k[index].outTangent = slope;
            return index;
        }

        private static float Slope(Keyframe a, Keyframe b)
        {
            float dx = b.time - a.time;
            return dx == 0F ? 0F : (b.value - a.value) / dx;
        }

        /// <summary>Replaces the key at index; returns its new index after re-sorting.</summary>
        public int MoveKey(int index, Keyframe key)
        {
            RemoveKey(index);
            int newIndex = AddKey(key);
            return newIndex;
        }

        public void RemoveKey(int index)
        {
            var list = new List<Keyframe>(Curve);
            list.RemoveAt(index);
            m_Curve = list.ToArray();
        }

        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            if (timeStart == timeEnd) return new AnimationCurve(new Keyframe(timeStart, valueStart));
            float tangent = (valueEnd - valueStart) / (timeEnd - timeStart);
            return new AnimationCurve(new Keyframe(timeStart, valueStart, 0.0f, tangent),
                new Keyframe(timeEnd, valueEnd, tangent, 0.0f));
        }

        public static AnimationCurve EaseInOut(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            if (timeStart == timeEnd) return new AnimationCurve(new Keyframe(timeStart, valueStart));
            return new AnimationCurve(new Keyframe(timeStart, valueStart, 0.0f, 0.0f),
                new Keyframe(timeEnd, valueEnd, 0.0f, 0.0f));
        }

        public static AnimationCurve Constant(float timeStart, float timeEnd, float value)
            => Linear(timeStart, value, timeEnd, value);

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
