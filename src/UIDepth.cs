/*
 * Applies a fixed sorting order. In UI mode it makes sure there is a Canvas with override sorting,
 * and on Start adds a GraphicRaycaster so the added canvas still receives pointer events.
 * Otherwise it writes the order to every Renderer below, including inactive ones. Start applies it
 * once.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIDepth : MonoBehaviour
{
    public int order;
    public bool isUI = true;
    void Start()
    {
        if (isUI)
        {
            Canvas m_Canvas = GetComponent<Canvas>();

            if (m_Canvas == null)
                m_Canvas = this.gameObject.AddComponent<Canvas>();

            if (this.GetComponent<GraphicRaycaster>() == null)
                this.gameObject.AddComponent<GraphicRaycaster>();

            m_Canvas.overrideSorting = true;
            m_Canvas.sortingOrder = order;
        }
        else
        {
            var render_list = this.GetComponentsInChildren<Renderer>(true);
            foreach (var render in render_list)
            {
                render.sortingOrder = order;
            }
        }
    }
    /// <summary>
    /// Call this after changing order or isUI. It repeats Start without adding a GraphicRaycaster,
    /// and renderers created later are not updated.
    /// </summary>
    public void UpdateOrder()
    {
        if (isUI)
        {
            Canvas m_Canvas = GetComponent<Canvas>();
            if (m_Canvas == null)
                m_Canvas = this.gameObject.AddComponent<Canvas>();

            m_Canvas.overrideSorting = true;
            m_Canvas.sortingOrder = order;
        }
        else
        {
            var render_list = this.GetComponentsInChildren<Renderer>(true);
            foreach (var render in render_list)
            {
                render.sortingOrder = order;
            }
        }
    }
}
