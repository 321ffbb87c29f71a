// Stand-in for UnityEngine.UI: the components keep their values and raise their events; there is
// no renderer, so graphics only keep what they are given.
using System.Collections.Generic;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.Rendering;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : UIBehaviour
    {
        [SerializeField]
        protected Material m_Material;
        [SerializeField]
        bool m_RaycastTarget = true;
        [SerializeField]
        Color m_Color = Color.white;

        public virtual Color color
        {
            get { return m_Color; }
            set { m_Color = value; }
        }

        public virtual Material material
        {
            // With no material set this returns null, where Unity's Graphic falls back to its
            // default material.
            get { return m_Material; }
            set { m_Material = value; }
        }

        public bool raycastTarget
        {
            get { return m_RaycastTarget; }
            set { m_RaycastTarget = value; }
        }

        public RectTransform rectTransform { get { return (RectTransform)transform; } }
    }

    public abstract class MaskableGraphic : Graphic
    {
        protected bool m_ShouldRecalculateStencil = true;
        protected Material m_MaskMaterial;
        protected int m_StencilValue;
        [SerializeField]
        bool m_Maskable = true;

        public bool maskable
        {
            get { return m_Maskable; }
            set { m_Maskable = value; m_ShouldRecalculateStencil = true; }
        }

        /// <summary>
        /// Inside masks, the material drawn tests the stencil bits of the enclosing masks.
        /// </summary>
        public virtual Material GetModifiedMaterial(Material baseMaterial)
        {
            if (m_ShouldRecalculateStencil)
            {
                Transform root = MaskUtilities.FindRootSortOverrideCanvas(transform);
                m_StencilValue = maskable ? MaskUtilities.GetStencilDepth(transform, root) : 0;
                m_ShouldRecalculateStencil = false;
            }
            if (m_StencilValue > 0)
            {
                Material maskMat = StencilMaterial.Add(baseMaterial, (1 << m_StencilValue) - 1, StencilOp.Keep,
                    CompareFunction.Equal, ColorWriteMask.All, (1 << m_StencilValue) - 1, 0);
                StencilMaterial.Remove(m_MaskMaterial);
                m_MaskMaterial = maskMat;
                return m_MaskMaterial;
            }
            return baseMaterial;
        }
    }

    public class Image : MaskableGraphic
    {
        [SerializeField]
        float m_FillAmount = 1f;

        public float fillAmount
        {
            get { return m_FillAmount; }
            set { m_FillAmount = Mathf.Clamp01(value); }
        }
    }

    public class Text : MaskableGraphic
    {
        [SerializeField]
        string m_Text = string.Empty;

        public virtual string text
        {
            get { return m_Text; }
            set { m_Text = value ?? string.Empty; }
        }
    }

    public class Button : UIBehaviour, IPointerClickHandler
    {
        public class ButtonClickedEvent : UnityEvent { }

        readonly ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick { get { return m_OnClick; } }

        public void OnPointerClick(PointerEventData eventData)
        {
            // Any pointer button clicks here and interactable is not checked; Unity's Button
            // reacts only to the left button and only while interactable.
            if (IsActive()) m_OnClick.Invoke();
        }
    }

    public class Slider : UIBehaviour
    {
        public class SliderEvent : UnityEvent<float> { }

        readonly SliderEvent m_OnValueChanged = new SliderEvent();
        [SerializeField]
        float m_Value;

        public SliderEvent onValueChanged { get { return m_OnValueChanged; } }

        public float value
        {
            get { return m_Value; }
            set
            {
                // The value is not clamped here; Unity's Slider clamps it between minValue and
                // maxValue, and rounds it when wholeNumbers is set, before comparing and raising
                // the event.
                if (m_Value == value) return;
                m_Value = value;
                m_OnValueChanged.Invoke(value);
            }
        }
    }

    public class Toggle : UIBehaviour, IPointerClickHandler
    {
        public class ToggleEvent : UnityEvent<bool> { }

        readonly ToggleEvent m_OnValueChanged = new ToggleEvent();
        [SerializeField]
        bool m_IsOn;

        public ToggleEvent onValueChanged { get { return m_OnValueChanged; } }

        public bool isOn
        {
            get { return m_IsOn; }
            set
            {
                if (m_IsOn == value) return;
                m_IsOn = value;
                m_OnValueChanged.Invoke(value);
            }
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            // Any pointer button flips the toggle here, whereas Unity's Toggle reacts only to the
            // left button and only while interactable.
            if (IsActive()) isOn = !isOn;
        }
    }

    public class Dropdown : UIBehaviour
    {
        public class DropdownEvent : UnityEvent<int> { }

        public class OptionData
        {
            public OptionData(string text) { this.text = text; }

            public string text { get; set; }
        }

        readonly DropdownEvent m_OnValueChanged = new DropdownEvent();
        readonly List<OptionData> m_Options = new List<OptionData>();
        [SerializeField]
        int m_Value;

        public List<OptionData> options { get { return m_Options; } }

        public DropdownEvent onValueChanged { get { return m_OnValueChanged; } }

        public int value
        {
            get { return m_Value; }
            set
            {
                value = Mathf.Clamp(value, 0, Mathf.Max(0, m_Options.Count - 1));
                if (m_Value == value) return;
                m_Value = value;
                m_OnValueChanged.Invoke(value);
            }
        }

        public void AddOptions(List<string> options)
        {
            foreach (string option in options) m_Options.Add(new OptionData(option));
        }
    }

    public class InputField : UIBehaviour
    {
        [SerializeField]
        string m_Text = string.Empty;

        public string text
        {
            get { return m_Text; }
            set { m_Text = value ?? string.Empty; }
        }
    }

    public class ScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        public class ScrollRectEvent : UnityEvent<Vector2> { }

        readonly ScrollRectEvent m_OnValueChanged = new ScrollRectEvent();

        public RectTransform content;
        public bool horizontal = true;
        public bool vertical = true;

        public ScrollRectEvent onValueChanged { get { return m_OnValueChanged; } }

        public void OnBeginDrag(PointerEventData eventData) { }

        /// <summary>
        /// The content follows the drag along the directions the view scrolls in, with no inertia
        /// or elasticity; the event carries the content's position.
        /// </summary>
        public void OnDrag(PointerEventData eventData)
        {
            if (content == null || !IsActive()) return;
            Vector2 delta = eventData.delta;
            if (!horizontal) delta.x = 0f;
            if (!vertical) delta.y = 0f;
            content.anchoredPosition += delta;
            // Unity's ScrollRect passes normalizedPosition, values from 0 to 1, rather than the
            // anchored position sent here.
            m_OnValueChanged.Invoke(content.anchoredPosition);
        }

        public void OnEndDrag(PointerEventData eventData) { }
    }

    [RequireComponent(typeof(RectTransform))]
    public class Mask : UIBehaviour
    {
        public RectTransform rectTransform { get { return (RectTransform)transform; } }

        /// <summary>
        /// A point counts as a hit when it falls inside the mask's rectangle.
        /// </summary>
        public virtual bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera)
        {
            if (!isActiveAndEnabled) return true;
            return RectTransformUtility.RectangleContainsScreenPoint(rectTransform, sp, eventCamera);
        }
    }

    /// <summary>
    /// This raycaster finds nothing, where Unity's GraphicRaycaster reports the graphics under a
    /// pointer on its canvas.
    /// </summary>
    public class GraphicRaycaster : UIBehaviour
    {
    }

    public abstract class BaseMeshEffect : UIBehaviour
    {
        public abstract void ModifyMesh(VertexHelper vh);
    }

    /// <summary>
    /// A mesh as a stream of vertices, three a triangle.
    /// </summary>
    public class VertexHelper
    {
        readonly List<UIVertex> m_Vertices = new List<UIVertex>();

        public void GetUIVertexStream(List<UIVertex> stream)
        {
            stream.Clear();
            stream.AddRange(m_Vertices);
        }

        public void Clear() { m_Vertices.Clear(); }

        public void AddUIVertexTriangleStream(List<UIVertex> verts) { m_Vertices.AddRange(verts); }
    }

    public static class LayoutRebuilder
    {
        /// <summary>
        /// There are no layout groups here, so there is nothing to rebuild.
        /// </summary>
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot) { }
    }

    public static class MaskUtilities
    {
        /// <summary>
        /// The topmost canvas above, or the first one that overrides sorting.
        /// </summary>
        public static Transform FindRootSortOverrideCanvas(Transform start)
        {
            Canvas found = null;
            for (Transform t = start; t != null; t = t.parent)
            {
                Canvas canvas = t.GetComponent<Canvas>();
                if (canvas == null || !canvas.isActiveAndEnabled) continue;
                found = canvas;
                if (canvas.overrideSorting) break;
            }
            return found != null ? found.transform : null;
        }

        /// <summary>
        /// How many active masks enclose the transform, up to stopAfter.
        /// </summary>
        public static int GetStencilDepth(Transform transform, Transform stopAfter)
        {
            int depth = 0;
            if (transform == stopAfter) return depth;
            for (Transform t = transform.parent; t != null; t = t.parent)
            {
                Mask mask = t.GetComponent<Mask>();
                if (mask != null && mask.IsActive()) depth++;
                if (t == stopAfter) break;
            }
            return depth;
        }
    }

    /// <summary>
    /// Shares one stencil material per base material and stencil settings, counting its users.
    /// </summary>
    public static class StencilMaterial
    {
        class Entry
        {
            public Material baseMat;
            public Material customMat;
            public int count;
            public string key;
        }

        static readonly List<Entry> s_List = new List<Entry>();

        public static Material Add(Material baseMat, int stencilID, StencilOp operation, CompareFunction compareFunction, ColorWriteMask colorWriteMask, int readMask, int writeMask)
        {
            if (baseMat == null) return null;
            string key = string.Join(",", stencilID, operation, compareFunction, colorWriteMask, readMask, writeMask);
            foreach (Entry e in s_List)
            {
                if (e.baseMat == baseMat && e.key == key)
                {
                    e.count++;
                    return e.customMat;
                }
            }
            Material custom = new Material(baseMat);
            custom.name = "Stencil Id:" + stencilID + ", Op:" + operation + ", Comp:" + compareFunction + ", WriteMask:" + writeMask + ", ReadMask:" + readMask + ", ColorMask:" + colorWriteMask + " (" + baseMat.name + ")";
            custom.SetFloat("_Stencil", stencilID);
            custom.SetFloat("_StencilOp", (float)operation);
            custom.SetFloat("_StencilComp", (float)compareFunction);
            custom.SetFloat("_StencilReadMask", readMask);
            custom.SetFloat("_StencilWriteMask", writeMask);
            custom.SetFloat("_ColorMask", (float)colorWriteMask);
            s_List.Add(new Entry { baseMat = baseMat, customMat = custom, count = 1, key = key });
            return custom;
        }

        public static void Remove(Material customMat)
        {
            if (customMat == null) return;
            Entry e = s_List.Find(x => x.customMat == customMat);
            if (e != null && --e.count == 0) s_List.Remove(e);
        }
    }
}
