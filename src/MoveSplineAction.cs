/*
 * Moves an object's local position from one point to another along a spline of
 * GameData.XMLSplineData. The spline's first point is laid on the start and its last point on the
 * end (turned and scaled to fit), and the object travels along it at an even speed for the given
 * time. A spline of fewer than two points, or one that ends where it starts, gives a straight line.
 */
using System.Collections.Generic;
using UnityEngine;

public class MoveSplineAction : ZAction
{
    private GameObject _object;
    private List<Vector3> _points;
    private List<float> _lengths;
    private float _time;
    private float _duration;

    public MoveSplineAction(GameObject obj, List<Vector3> spline, Vector3 from, Vector3 to, float time)
    {
        _object = obj;
        _duration = time;
        _time = 0f;
        _points = FitSpline(spline, from, to);
        _lengths = new List<float>();
        float length = 0f;
        _lengths.Add(0f);
        for (int i = 1; i < _points.Count; i++)
        {
            length += Vector3.Distance(_points[i - 1], _points[i]);
            _lengths.Add(length);
        }
    }

    private static List<Vector3> FitSpline(List<Vector3> spline, Vector3 from, Vector3 to)
    {
        List<Vector3> points = new List<Vector3>();
        Vector2 chord = spline != null && spline.Count > 1 ? (Vector2)(spline[spline.Count - 1] - spline[0]) : Vector2.zero;
        Vector2 target = (Vector2)(to - from);
        if (chord.sqrMagnitude < 0.000001f)
        {
            points.Add(from);
            points.Add(to);
            return points;
        }
        float scale = target.magnitude / chord.magnitude;
        float angle = Mathf.Atan2(target.y, target.x) - Mathf.Atan2(chord.y, chord.x);
        float cos = Mathf.Cos(angle);
        float sin = Mathf.Sin(angle);
        for (int i = 0; i < spline.Count; i++)
        {
            float t = i / (float)(spline.Count - 1);
            Vector2 rel = (Vector2)(spline[i] - spline[0]);
            Vector2 turned = new Vector2(rel.x * cos - rel.y * sin, rel.x * sin + rel.y * cos) * scale;
            points.Add(new Vector3(from.x + turned.x, from.y + turned.y, Mathf.Lerp(from.z, to.z, t)));
        }
        points[points.Count - 1] = to;
        return points;
    }

    private Vector3 Evaluate(float k)
    {
        float total = _lengths[_lengths.Count - 1];
        if (total <= 0f)
        {
            return _points[_points.Count - 1];
        }
        float d = k * total;
        for (int i = 1; i < _points.Count; i++)
        {
            if (d <= _lengths[i] || i == _points.Count - 1)
            {
                float segment = _lengths[i] - _lengths[i - 1];
                float a = segment > 0f ? (d - _lengths[i - 1]) / segment : 1f;
                return Vector3.Lerp(_points[i - 1], _points[i], a);
            }
        }
        return _points[_points.Count - 1];
    }

    public override void Update(float dt)
    {
        if (_object == null)
        {
            SetComplete();
            return;
        }
        _time += dt;
        float k = _duration > 0f ? Mathf.Clamp01(_time / _duration) : 1f;
        _object.transform.localPosition = Evaluate(k);
        if (k >= 1f)
        {
            SetComplete();
        }
    }
}
