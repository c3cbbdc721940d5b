// Stand-in for the LightningBolt art effect (a component on the lightning "Bolt" prefab that draws one
// jagged bolt between two points and fades it out): plain headless replacement. It keeps the bolt's
// points and fade, so GetPoint and IsComplete answer as the effect would; nothing is drawn.
using UnityEngine;

public class LightningBolt : MonoBehaviour
{
    private const float FADE_STEP = 0.05f;

    private Vector2[] _points = new Vector2[0];
    private Color _color;
    private float _thickness;
    private float _alpha;
    private bool _active;

    public bool IsComplete
    {
        get { return !_active || _alpha <= 0f; }
    }

    /// <summary>
    /// Prepares a bolt of at most maxSegments segments.
    /// </summary>
    public void Initialize(int maxSegments)
    {
        _points = new Vector2[Mathf.Max(1, maxSegments) + 1];
        _active = false;
        _alpha = 0f;
    }

    /// <summary>
    /// Lays the bolt from one point to the other, jagged sideways at its inner points, fully opaque.
    /// </summary>
    public void ActivateBolt(Vector2 from, Vector2 to, Color color, float thickness)
    {
        if (_points.Length < 2)
            Initialize(1);
        _color = color;
        _thickness = thickness;
        Vector2 dir = to - from;
        Vector2 side = new Vector2(-dir.y, dir.x).normalized;
        int last = _points.Length - 1;
        for (int i = 0; i <= last; i++)
        {
            float t = (float)i / last;
            float jag = (i == 0 || i == last) ? 0f : Random.Range(-0.15f, 0.15f) * dir.magnitude / last;
            _points[i] = from + dir * t + side * jag;
        }
        _alpha = 1f;
        _active = true;
    }

    /// <summary>
    /// The point at fraction t (0 = start, 1 = end) along the bolt's segments.
    /// </summary>
    public Vector2 GetPoint(float t)
    {
        int last = _points.Length - 1;
        if (last <= 0)
            return _points.Length == 1 ? _points[0] : Vector2.zero;
        float pos = Mathf.Clamp01(t) * last;
        int i = Mathf.Min((int)pos, last - 1);
        return Vector2.Lerp(_points[i], _points[i + 1], pos - i);
    }

    /// <summary>
    /// One animation step: the bolt fades a little.
    /// </summary>
    public void UpdateBolt()
    {
        if (_active)
            _alpha = Mathf.Max(0f, _alpha - FADE_STEP);
    }

    public void Draw()
    {
    }
}
