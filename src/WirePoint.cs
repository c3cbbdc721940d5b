/*
 * A puzzle point placed at its start position, named aim_ or point_ by type, with a highlight
 * marker. TryHighlight lights the point when it lies within 10 units of a WireLine's segment,
 * using the ends that the line's last UpdateLine stored.
 */
using UnityEngine;

public class WirePoint : MonoBehaviour
{
    private const float HIGHLIGHT_DISTANCE = 10.0f;
    public GameObject AGameObject;
    public RectTransform ATransform;
    public GameObject HighlightObject;
    [HideInInspector]
    public bool IsHighlighted;
    [HideInInspector]
    public EWirePointType PointType;

    [HideInInspector]
    public int Id;
    private float _correctX;
    private float _correctY;

    public void InitPoint(WirePointData pointData, int i)
    {
        Id = pointData.Id;
        _correctX = pointData.X;
        _correctY = pointData.Y;
        PointType = pointData.PointType;
        ATransform.anchoredPosition = new Vector3(pointData.StartX, pointData.StartY, 0.0f);
        this.ATransform.SetAsLastSibling();
        UnHighlight();
        if (PointType == EWirePointType.Aim)
        {
            AGameObject.name = "aim_" + Id.ToString();
        }
        else
        {
            AGameObject.name = "point_" + Id.ToString();
        }
    }

    public bool IsMovable()
    {
        return PointType == EWirePointType.Movable;
    }

    public void Highlight()
    {
        IsHighlighted = true;
        if (HighlightObject)
        {
            HighlightObject.SetActive(true);
        }
    }

    public void UnHighlight()
    {
        IsHighlighted = false;
        if (HighlightObject)
        {
            HighlightObject.SetActive(false);
        }
    }

    /// <summary>
    /// Each call overwrites the highlight left by any earlier call, so a caller learns about each
    /// line only from the return value.
    /// </summary>
    public bool TryHighlight(WireLine line)
    {
        var x1 = line.StartPos.x;
        var y1 = line.StartPos.y;
        var x2 = line.EndPos.x;
        var y2 = line.EndPos.y;
        var thisPos = this.ATransform.anchoredPosition;
        var x0 = thisPos.x;
        var y0 = thisPos.y;
        bool isHighlight = true;

        // Coefficients of the line A·x + B·y + C = 0 through both ends; the next test divides by
        // the normal's length to get the point's distance, and a zero-length line makes that NaN,
        // which fails the > test.
        var A = y1 - y2;
        var B = x2 - x1;
        var C = x1 * y2 - x2 * y1;

        if (Mathf.Abs(A * x0 + B * y0 + C) / Mathf.Sqrt(A * A + B * B) > HIGHLIGHT_DISTANCE)
        {
            isHighlight = false;
        }
        else
        {
            float distanceFromStart = Vector2.Distance(this.ATransform.anchoredPosition, line.StartPos);
            float distanceFromEnd = Vector2.Distance(this.ATransform.anchoredPosition, line.EndPos);
            float distanceLine = Vector2.Distance(line.StartPos, line.EndPos);

            // By the law of cosines this holds when the angle at the far end is 90° or more,
            // meaning the point lies past that end: for ends (0,0) and (100,0), point (110,5) is
            // only 5 units from the line yet is rejected, while (50,5) passes.
            if (distanceFromStart >= Vector2.Distance(new Vector2(distanceFromEnd, distanceLine), new Vector2(0, 0)))
            {
                isHighlight = false;
            }
            else if (distanceFromEnd >= Vector2.Distance(new Vector2(distanceFromStart, distanceLine), new Vector2(0, 0)))
            {
                isHighlight = false;
            }
        }

        if (isHighlight)
        {
            Highlight();
            return true;
        }

        UnHighlight();
        return false;
    }
}
