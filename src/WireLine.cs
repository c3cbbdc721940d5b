/*
 * Draws a straight wire as a stretched UI rect between two WirePoints. InitLine reads its id and
 * point ids from a level string. UpdateLine re-centres, rotates and resizes the rect from the
 * points' anchored positions and stores the ends for WirePoint.TryHighlight.
 */
using System.Collections.Generic;
using UnityEngine;

public class WireLine : MonoBehaviour
{
    public GameObject AGameObject;
    public RectTransform ATransform;
    [HideInInspector]
    public List<int> Points = new List<int>();
    [HideInInspector]
    public int Id;
    [HideInInspector]
    public Vector2 StartPos;
    [HideInInspector]
    public Vector2 EndPos;

    public virtual void InitLine(string lineData)
    {
        // Format is the id, a colon, then space-separated point ids: "3:1 4" gives Id 3 and Points
        // [1, 4]; int.Parse throws on any non-numeric piece.
        var datas = lineData.Split(':');
        Id = int.Parse(datas[0]);
        datas = datas[1].Split(' ');
        Points.Clear();
        for (int i = 0; i < datas.Length; ++i)
        {
            Points.Add(int.Parse(datas[i]));
        }
        this.name = "line_" + Id.ToString();
        this.ATransform.SetAsLastSibling();
    }

    private bool IsNeedUpdate(int dragPointId)
    {
        // A negative drag id asks for a full refresh; otherwise only lines touching the dragged
        // point are redrawn.
        if (dragPointId < 0)
        {
            return true;
        }

        for (int i = 0; i < Points.Count; ++i)
        {
            if (Points[i] == dragPointId)
            {
                return true;
            }
        }

        return false;
    }

    public bool UpdateLine(Dictionary<int, WirePoint> points, int dragPointId)
    {
        if (!IsNeedUpdate(dragPointId))
        {
            return false;
        }

        // Only the first two point ids are used, and an id missing from the dictionary throws
        // KeyNotFoundException.
        var pointA = points[Points[0]];
        var pointB = points[Points[1]];
        var position = Vector3.zero;

        EndPos = pointB.ATransform.anchoredPosition;
        StartPos = pointA.ATransform.anchoredPosition;

        // The rect is centred on the midpoint and rotated about it: ends (0,0) and (30,40) give
        // centre (15,20), length 50 and an angle of about 53.13°.
        position.x = (StartPos.x + EndPos.x) / 2;
        position.y = (StartPos.y + EndPos.y) / 2;

        ATransform.anchoredPosition = position;

        float length = Vector2.Distance(StartPos, EndPos);
        float angle = Mathf.Rad2Deg * Mathf.Atan2(EndPos.y - StartPos.y, EndPos.x - StartPos.x);

        ATransform.eulerAngles = new Vector3(0.0f, 0.0f, angle);
        ATransform.sizeDelta = new Vector2(length, ATransform.sizeDelta.y);

        return true;
    }
}
