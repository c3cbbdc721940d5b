/*
 * Tints a UI element by height. ModifyMesh reads the vertex stream and ModifyVertices blends each
 * vertex colour from bottomColor to topColor by where it sits between the lowest and highest
 * vertex. The mesh is then rebuilt from the list as triangles.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[AddComponentMenu("UI/Effects/Gradient")]
public class Gradient : BaseMeshEffect
{
    [SerializeField] private Color32 topColor = Color.white;
    [SerializeField] private Color32 bottomColor = Color.black;

    public override void ModifyMesh(VertexHelper vh)
    {
        if (!this.IsActive())
        {
            return;
        }

        var vertexList = new List<UIVertex>();
        vh.GetUIVertexStream(vertexList);

        ModifyVertices(vertexList);

        vh.Clear();
        vh.AddUIVertexTriangleStream(vertexList);
    }

    public void ModifyVertices(List<UIVertex> vertexList)
    {
        if (!this.IsActive() || vertexList.Count == 0)
        {
            return;
        }

        int count = vertexList.Count;
        // Both bounds start at the first vertex, so the else-if can skip the bottom check once a
        // vertex has raised the top.
        float bottomY = vertexList[0].position.y;
        float topY = vertexList[0].position.y;
        for (int i = 1; i < count; i++)
        {
            float y = vertexList[i].position.y;
            if (y > topY)
            {
                topY = y;
            }
            else if (y < bottomY)
            {
                bottomY = y;
            }
        }
        float uiElementHeight = topY - bottomY;

        for (int i = 0; i < count; i++)
        {
            UIVertex uiVertex = vertexList[i];
            // For example, with bottomY 0 and topY 100, a vertex at y 25 gets a colour a quarter
            // of the way from bottomColor to topColor.
            uiVertex.color = Color32.Lerp(bottomColor, topColor, (uiVertex.position.y - bottomY) / uiElementHeight);
            vertexList[i] = uiVertex;
        }
    }
}
