/*
 * Recolours a UI graphic with a vertical gradient: the mesh is expanded to a triangle stream, each
 * vertex colour is lerped from topColor to bottomColor by its height between the highest and
 * lowest vertex, then the stream replaces the mesh.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// UGUI渐变效果，适用于Text组件(可能也包含InputField文本部分).
/// </summary>
/// <remarks>
/// 选择颜色时要注意：所有颜色与添加此组件时Text组件的原有颜色相乘，
/// 所以添加此组件前请将Text组件的颜色属性调成白色，以免受到影响.
/// </remarks>
[AddComponentMenu("UI/Effect/Gradient")]
public class Gradient : BaseMeshEffect
{
    [SerializeField]
    Color32 topColor = Color.black;
    [SerializeField]
    Color32 bottomColor = Color.black;

    public override void ModifyMesh(VertexHelper vh)
    {
        if (!IsActive())
            return;

        List<UIVertex> vertexList = new List<UIVertex>();
        vh.GetUIVertexStream(vertexList);

        int count = vertexList.Count;
        ApplyGradient(vertexList, 0, count);
        // The mesh must be cleared first, or the recoloured triangles would be added on top of the
        // originals.
        vh.Clear();
        vh.AddUIVertexTriangleStream(vertexList);
    }

    void ApplyGradient(List<UIVertex> vertexList, int start, int end)
    {
        float topY = end > 0 ? vertexList[0].position.y : 0, bottomY = topY;

        print(end);
        for (int i = 0; i < end; i++)
        {
            float y;
            var vertex = vertexList[i];
            y = vertex.position.y;

            if (y > topY)
                topY = y;
            else if (y < bottomY)
                bottomY = y;
        }

        // Negative for any mesh with height; divided into the also non-positive (y - topY), it
        // yields 0 at the top and 1 at the bottom, e.g. top 50, bottom -50, vertex 0 gives -50 /
        // -100 = 0.5.
        float uiElementHeight = bottomY - topY;
        for (int i = 0; i < end; i++)
        {
            var vertex = vertexList[i];
            vertex.color = Color32.Lerp(topColor, bottomColor, (vertex.position.y - topY) / uiElementHeight);
            vertexList[i] = vertex;
        }
    }
}
