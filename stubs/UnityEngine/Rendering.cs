// Stand-in for Unity's rendering data: Shader, Material, Mesh, MeshFilter, Renderer, GL (which
// records the frame's lines), Camera, AudioListener and the built-in primitives. No pixels.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Shader : Object
    {
        // Unity's built-in shaders that this stand-in knows, with their colour properties.
        static readonly Dictionary<string, string[]> s_BuiltIn = new Dictionary<string, string[]>
        {
            ["Standard"] = new[] { "_Color" }, ["Hidden/Internal-Colored"] = new[] { "_Color" }, ["Sprites/Default"] = new[] { "_Color" },
        };
        static readonly Dictionary<string, Shader> s_Loaded = new Dictionary<string, Shader>();
        internal string[] m_Properties;

        public static Shader Find(string name)
        {
            // Any name outside these three gives null here, even where Unity would find a shader
            // that is included in the build.
            if (!s_BuiltIn.TryGetValue(name, out string[] props)) return null;
            if (!s_Loaded.TryGetValue(name, out Shader s) || s == null) s_Loaded[name] = s = new Shader { name = name, m_Properties = props };
            return s;
        }
    }

    public class Material : Object
    {
        Dictionary<string, Color> m_Colors = new Dictionary<string, Color>();
        public Shader shader { get; set; }
        public Material(Shader shader) { this.shader = shader; name = shader != null ? shader.name : ""; }
        public Material(Material source) { shader = source.shader; name = source.name; m_Colors = new Dictionary<string, Color>(source.m_Colors); }

        public bool HasProperty(string name) => shader != null && shader.m_Properties.Contains(name);
        public void SetColor(string name, Color value) => m_Colors[name] = value;
        public Color GetColor(string name) => m_Colors.TryGetValue(name, out Color c) ? c : Color.white;
        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
        /// <summary>
        /// The pass index is ignored and nothing is bound, while Unity activates that shader pass
        /// for the GL drawing that follows.
        /// </summary>
        public bool SetPass(int pass) => shader != null;

        static Material s_Default;
        internal static Material Default => s_Default != null ? s_Default : (s_Default = new Material(Shader.Find("Standard")) { name = "Default-Material" });
    }

    public class Mesh : Object
    {
        Vector3[] m_Vertices = new Vector3[0];
        int[] m_Triangles = new int[0];
        public Bounds bounds { get; set; }
        public Vector3[] vertices { get => (Vector3[])m_Vertices.Clone(); set { m_Vertices = (Vector3[])value.Clone(); RecalculateBounds(); } }
        public void SetVertices(List<Vector3> inVertices) => vertices = inVertices.ToArray();
        /// <summary>
        /// The submesh index is ignored and all triangles go into one array, unlike Unity, which
        /// keeps them per submesh.
        /// </summary>
        public void SetTriangles(List<int> inTriangles, int submesh) => m_Triangles = inTriangles.ToArray();
        public void RecalculateBounds()
        {
            if (m_Vertices.Length == 0) { bounds = new Bounds(); return; }
            var b = new Bounds(m_Vertices[0], Vector3.zero); foreach (var v in m_Vertices) b.Encapsulate(v); bounds = b;
        }
        // Normals serve only shading, which this stand-in doesn't do.
        public void RecalculateNormals() { }
        internal override Object Copy(Transform parent) { var m = new Mesh { m_Vertices = vertices, m_Triangles = (int[])m_Triangles.Clone(), bounds = bounds }; return m; }
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh { get; set; }
    }

    public class Renderer : Component
    {
        Material m_Shared; bool m_Instanced;
        public bool enabled { get; set; } = true;
        public Material sharedMaterial { get => m_Shared; set { m_Shared = value; m_Instanced = false; } }
        // Reading material gives this renderer its own copy, as Unity does.
        public Material material
        {
            get { if (!m_Instanced && m_Shared != null) { m_Shared = new Material(m_Shared) { name = m_Shared.name + " (Instance)" }; m_Instanced = true; } return m_Shared; }
            set { m_Shared = value; m_Instanced = true; }
        }
        public Bounds bounds
        {
            get
            {
                var mf = GetComponent<MeshFilter>();
                return mf != null && mf.sharedMesh != null ? Physics.WorldBounds(transform, mf.sharedMesh.bounds) : new Bounds(transform.position, Vector3.zero);
            }
        }
    }

    public class MeshRenderer : Renderer { }

    public static class GL
    {
        public const int LINES = 1;
        static int s_Mode; static readonly List<Vector3> s_Vertices = new List<Vector3>();
        public static void Begin(int mode) { s_Mode = mode; s_Vertices.Clear(); }
        /// <summary>
        /// The colour is dropped, so the recorded lines carry none, while Unity's GL.Color sets the
        /// colour of the vertices that follow.
        /// </summary>
        public static void Color(Color c) { }
        public static void Vertex(Vector3 v) => s_Vertices.Add(v);
        public static void End()
        {
            if (s_Mode == LINES) for (int i = 0; i + 1 < s_Vertices.Count; i += 2) EngineHost.Lines.Add((s_Vertices[i], s_Vertices[i + 1]));
            s_Vertices.Clear();
        }
    }

    public enum CameraClearFlags { Skybox = 1, SolidColor = 2, Depth = 3, Nothing = 4 }

    public class Camera : Behaviour
    {
        public float fieldOfView { get; set; } = 60f;
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public float depth { get; set; }
        public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
        public Color backgroundColor { get; set; } = new Color(0.19f, 0.3f, 0.47f, 0f);
        public int cullingMask { get; set; } = -1;
        public float aspect => Screen.height > 0 ? (float)Screen.width / Screen.height : 1f;

        public static Camera[] allCameras => FindObjectsByType<Camera>(FindObjectsSortMode.None).Where(c => c.enabled).ToArray();
        public static Camera main => allCameras.FirstOrDefault(c => c.tag == "MainCamera");

        // Screen point in pixels, y up from the bottom.
        public Ray ScreenPointToRay(Vector3 p)
        {
            float nx = Screen.width > 0 ? 2f * p.x / Screen.width - 1f : 0f, ny = Screen.height > 0 ? 2f * p.y / Screen.height - 1f : 0f;
            // Both kinds of ray start in the camera's own plane here, while Unity starts them on
            // the near clip plane, so hit distances measured from the origin come out longer by
            // that gap.
            Transform t = transform;
            if (orthographic) return new Ray(t.position + t.right * (nx * orthographicSize * aspect) + t.up * (ny * orthographicSize), t.forward);
            float h = (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            return new Ray(t.position, t.rotation * new Vector3(nx * h * aspect, ny * h, 1f));
        }
    }

    public class AudioListener : Behaviour
    {
        public static bool pause { get; set; }
    }

    // Unity's primitives: one shared mesh per type, the default material and Unity's collider.
    static class Primitives
    {
        static readonly Dictionary<PrimitiveType, Mesh> s_Meshes = new Dictionary<PrimitiveType, Mesh>();

        internal static GameObject Create(PrimitiveType type)
        {
            var go = new GameObject(type.ToString());
            go.AddComponent<MeshFilter>().sharedMesh = SharedMesh(type);
            go.AddComponent<MeshRenderer>().sharedMaterial = Material.Default;
            switch (type)
            {
                case PrimitiveType.Cube: go.AddComponent<BoxCollider>(); break;
                case PrimitiveType.Sphere: go.AddComponent<SphereCollider>(); break;
                case PrimitiveType.Capsule: case PrimitiveType.Cylinder: go.AddComponent<CapsuleCollider>(); break;
                default: go.AddComponent<MeshCollider>().sharedMesh = SharedMesh(type); break;
            }
            return go;
        }

        static Mesh SharedMesh(PrimitiveType type)
        {
            if (s_Meshes.TryGetValue(type, out Mesh m) && m != null) return m;
            var v = new List<Vector3>();
            switch (type)
            {
                case PrimitiveType.Cube: for (int i = 0; i < 8; i++) v.Add(new Vector3((i & 1) - 0.5f, ((i >> 1) & 1) - 0.5f, ((i >> 2) & 1) - 0.5f)); break;
                case PrimitiveType.Plane: Quad(v, 10f); break;
                // The quad is built flat in the XZ plane like the plane, unlike Unity's quad,
                // which stands in the XY plane, so its bounds here are thin in y rather than in z.
                case PrimitiveType.Quad: Quad(v, 1f); break;
                // Round shapes as rings of 16 points: (height of the ring, its radius).
                case PrimitiveType.Cylinder: Rings(v, (-1f, 0.5f), (1f, 0.5f)); break;
                case PrimitiveType.Capsule: Rings(v, (-1f, 0f), (-0.5f, 0.5f), (0.5f, 0.5f), (1f, 0f)); break;
                default: Rings(v, (-0.5f, 0f), (-0.35f, 0.35f), (0f, 0.5f), (0.35f, 0.35f), (0.5f, 0f)); break;
            }
            m = new Mesh { name = type.ToString() }; m.SetVertices(v);
            return s_Meshes[type] = m;
        }
        static void Quad(List<Vector3> v, float size) { foreach (var (x, z) in new[] { (-1, -1), (1, -1), (1, 1), (-1, 1) }) v.Add(new Vector3(x * size / 2, 0, z * size / 2)); }
        static void Rings(List<Vector3> v, params (float y, float r)[] rings)
        {
            foreach (var (y, r) in rings) for (int i = 0; i < 16; i++) v.Add(new Vector3(Mathf.Cos(i * Mathf.PI / 8) * r, y, Mathf.Sin(i * Mathf.PI / 8) * r));
        }
    }
}
