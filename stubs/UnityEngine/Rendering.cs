// Stand-in for what the game touches of rendering. There is no renderer: cameras, canvases,
// materials and textures keep their values and answer plainly.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Camera : Behaviour
    {
        public static Camera main
        {
            // Unity answers the first enabled Camera tagged MainCamera; here enabled is ignored,
            // and null comes back if the object found by the tag has no Camera.
            get
            {
                GameObject go = GameObject.FindGameObjectWithTag("MainCamera");
                return go != null ? go.GetComponent<Camera>() : null;
            }
        }

        public RenderTexture targetTexture { get; set; }

        public void Render() { }

        /// <summary>
        /// The screen point is ignored: the ray starts at the camera and runs along its forward,
        /// while Unity casts it through that point.
        /// </summary>
        public Ray ScreenPointToRay(Vector3 pos)
        {
            return new Ray(transform.position, transform.forward);
        }
    }

    public sealed class Canvas : Behaviour
    {
        public bool overrideSorting { get; set; }

        public int sortingOrder { get; set; }

        public Rect pixelRect { get { return new Rect(0f, 0f, Screen.width, Screen.height); } }

        public float scaleFactor { get; set; } = 1f;
    }

    public class Renderer : Component
    {
        Material m_Material;

        public Material material
        {
            get
            {
                if (m_Material == null) m_Material = new Material(Shader.Find("Standard"));
                return m_Material;
            }
            set { m_Material = value; }
        }

        public int sortingOrder { get; set; }
    }

    public sealed class SpriteRenderer : Renderer
    {
    }

    public class Material : Object
    {
        readonly Dictionary<string, float> m_Floats = new Dictionary<string, float>();
        readonly HashSet<string> m_Keywords = new HashSet<string>();

        public Material(Shader shader) { this.shader = shader; }

        public Material(Material source)
        {
            name = source.name;
            shader = source.shader;
            foreach (var pair in source.m_Floats) m_Floats[pair.Key] = pair.Value;
            m_Keywords.UnionWith(source.m_Keywords);
        }

        public Shader shader { get; set; }

        public void SetFloat(string name, float value) { m_Floats[name] = value; }

        public float GetFloat(string name)
        {
            float value;
            return m_Floats.TryGetValue(name, out value) ? value : 0f;
        }

        public void EnableKeyword(string keyword) { m_Keywords.Add(keyword); }

        public void DisableKeyword(string keyword) { m_Keywords.Remove(keyword); }

        public bool IsKeywordEnabled(string keyword) { return m_Keywords.Contains(keyword); }
    }

    public sealed class Shader : Object
    {
        Shader() { }

        public static int globalMaximumLOD { get; set; }

        /// <summary>
        /// This always gives a new Shader in this stub; Unity gives null for a name it does not
        /// know.
        /// </summary>
        public static Shader Find(string name)
        {
            return new Shader { name = name };
        }
    }

    public class RenderTexture
    {
        public RenderTexture(int width, int height, int depth) { }

        public static RenderTexture active { get; set; }
    }

    public enum TextureFormat
    {
        RGB24 = 3,
        RGBA32 = 4
    }

    public sealed class Texture2D
    {
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) { }

        public void ReadPixels(Rect source, int destX, int destY) { }

        public void Apply() { }
    }

    public sealed class Sprite
    {
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { return new Sprite(); }
    }

    public sealed class Gizmos
    {
        public static Color color { get; set; }

        public static void DrawSphere(Vector3 center, float radius) { }

        public static void DrawCube(Vector3 center, Vector3 size) { }
    }

    /// <summary>
    /// With no screen to draw on, the labels of the last OnGUI pass are kept for the host or a
    /// test to read.
    /// </summary>
    public sealed class GUILayout
    {
        static readonly List<string> s_Labels = new List<string>();

        public static IList<string> labels { get { return s_Labels.AsReadOnly(); } }

        public static void Label(string text) { s_Labels.Add(text); }

        internal static void BeginPass() { s_Labels.Clear(); }
    }

    public struct UIVertex
    {
        public Vector3 position;
        public Color32 color;
    }
}
