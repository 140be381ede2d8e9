// Stand-in for the Unity engine: Rendering. Nothing is drawn: cameras project points, and meshes, renderers, materials, textures and effects keep their data.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Buffers.Binary;
using System.Text;
namespace UnityEngine
{
    public class Texture : Object
    {
        public int width { get;
            internal set; }
        public int height { get;
            internal set; }
        public FilterMode filterMode { get; set; }
    }
    public enum FilterMode
    {
        Point, Bilinear, Trilinear
    }
    public enum TextureFormat
    {
        RGB24 = 3, RGBA32 = 4
    }
    public sealed class Texture2D : Texture
    {
        // Pixels row by row from the bottom row up, as Unity numbers them.
        Color[] pixels;
        TextureFormat format;
        public Texture2D(int w, int h) : this(w, h, TextureFormat.RGBA32, true) { }
        /// <summary>
        /// The mip flag is ignored. This stub keeps one pixel level, while Unity builds a mipmap
        /// chain when the flag is true, so GetRawTextureData below returns only the base level.
        /// </summary>
        public Texture2D(int w, int h, TextureFormat f, bool mip)
        {
            format = f;
            width = w;
            height = h;
            pixels = new Color[w * h];
        }
        /// <summary>
        /// A write outside the texture is dropped in this stub, while Unity wraps or clamps the
        /// coordinate by the texture's wrap mode. GetPixel below always clamps, while Unity's
        /// default Repeat mode wraps.
        /// </summary>
        public void SetPixel(int x, int y, Color c)
        {
            if (x >= 0 && y >= 0 && x < width && y < height)
                pixels[y * width + x] = c;
        }
        public Color GetPixel(int x, int y) => pixels[Math.Clamp(y, 0, height - 1) * width + Math.Clamp(x, 0, width - 1)];
        /// <summary>
        /// Empty because the pixels already live in the array that GetPixel, GetRawTextureData and
        /// EncodeToPNG read. In Unity, Apply uploads the changes to the GPU.
        /// </summary>
        public void Apply()
        {
        }
        // Reads from a blank screen: the area read turns opaque black.
        public void ReadPixels(Rect r, int x, int y)
        {
            for (int j = 0; j < (int)r.height; j++)
                for (int i = 0; i < (int)r.width; i++)
                    SetPixel(x + i, y + j, new Color(0, 0, 0, 1));
        }
        public byte[] GetRawTextureData()
        {
            int n = format == TextureFormat.RGB24 ? 3 : 4;
            var data = new byte[pixels.Length * n];
            for (int i = 0; i < pixels.Length; i++)
            {
                Color c = pixels[i];
                data[i * n] = ImageConversion.Byte(c.r);
                data[i * n + 1] = ImageConversion.Byte(c.g);
                data[i * n + 2] = ImageConversion.Byte(c.b);
                if (n == 4)
                    data[i * n + 3] = ImageConversion.Byte(c.a);
            }
            return data;
        }
        internal Color[] Pixels => pixels;
    }
    public static class ImageConversion
    {
        public static byte[] EncodeToPNG(this Texture2D t) => Png(t.width, t.height, t.Pixels);
        internal static byte Byte(float v) => (byte)Math.Round(Math.Clamp(v, 0f, 1f) * 255);
        // A plain PNG encoder: 8-bit RGBA, no filtering, one zlib-compressed IDAT chunk.
        internal static byte[] Png(int w, int h, Color[] pixels)
        {
            var raw = new MemoryStream();
            for (int y = h - 1; y >= 0; y--)
            {
                raw.WriteByte(0);
                for (int x = 0; x < w; x++)
                {
                    Color c = pixels[y * w + x];
                    raw.WriteByte(Byte(c.r));
                    raw.WriteByte(Byte(c.g));
                    raw.WriteByte(Byte(c.b));
                    raw.WriteByte(Byte(c.a));
                }
            }
            var packed = new MemoryStream();
            using (var z = new ZLibStream(packed, CompressionLevel.Fastest, true))
                raw.WriteTo(z);
            var png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
            var header = new byte[13];
            BinaryPrimitives.WriteInt32BigEndian(header, w);
            BinaryPrimitives.WriteInt32BigEndian(header.AsSpan(4), h);
            header[8] = 8;
            header[9] = 6;
            Chunk(png, "IHDR", header);
            Chunk(png, "IDAT", packed.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }
        static void Chunk(Stream s, string type, byte[] body)
        {
            var typed = new byte[4 + body.Length];
            Encoding.ASCII.GetBytes(type).CopyTo(typed, 0);
            body.CopyTo(typed, 4);
            var number = new byte[4];
            BinaryPrimitives.WriteInt32BigEndian(number, body.Length);
            s.Write(number);
            s.Write(typed);
            uint crc = 0xFFFFFFFF;
            foreach (byte b in typed)
            {
                crc ^= b;
                for (int k = 0; k < 8; k++)
                    crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
            }
            BinaryPrimitives.WriteUInt32BigEndian(number, ~crc);
            s.Write(number);
        }
    }
    public sealed class RenderTexture : Texture
    {
        /// <summary>
        /// The depth argument is ignored, since nothing is ever rendered into this texture.
        /// </summary>
        public RenderTexture(int w, int h, int depth)
        {
            width = w;
            height = h;
        }
        public static RenderTexture active { get; set; }
    }
    public sealed class Sprite : Object
    {
        Vector2 normalizedPivot;
        public Texture2D texture { get;
            private set; }
        public Rect rect { get;
            private set; }
        public static Sprite Create(Texture2D t, Rect r, Vector2 pivot) => new Sprite { texture = t, rect = r, normalizedPivot = pivot };
        // In world units at Unity's default 100 pixels per unit, around the pivot.
        public Bounds bounds => new Bounds(new Vector3((0.5f - normalizedPivot.x) * rect.width, (0.5f - normalizedPivot.y) * rect.height, 0) / 100f, new Vector3(rect.width, rect.height, 0) / 100f);
    }
    public class Shader : Object
    {
        /// <summary>
        /// Always gives a new shader with the given name, while Unity returns null for a shader it
        /// cannot find.
        /// </summary>
        public static Shader Find(string n) => new Shader { name = n };
    }
    public class Material : Object
    {
        internal Renderer owner; // the renderer this copy was made for by Renderer.material(s)
        Dictionary<string, Color> colors = new();
        Dictionary<string, float> floats = new();
        Dictionary<string, Texture> textures = new();
        Dictionary<string, Vector2> textureScales = new(), textureOffsets = new();
        HashSet<string> keywords = new();
        // A new material has its shader's colours: the Standard shader's also has an emission colour (black).
        public Material(Shader s)
        {
            shader = s;
            name = s != null ? s.name : "";
            colors["_Color"] = Color.white;
            if (name == "Standard")
                colors["_EmissionColor"] = Color.black;
        }
        public Material(Material m)
        {
            shader = m.shader;
            name = m.name;
            renderQueue = m.renderQueue;
            colors = new(m.colors);
            floats = new(m.floats);
            textures = new(m.textures);
            textureScales = new(m.textureScales);
            textureOffsets = new(m.textureOffsets);
            keywords = new(m.keywords);
        }
        public Shader shader { get; }
        public int renderQueue { get; set; } = 2000;
        public Color color
        {
            get => GetColor("_Color");
            set => SetColor("_Color", value);
        }
        public Texture mainTexture
        {
            get => textures.GetValueOrDefault("_MainTex");
            set => textures["_MainTex"] = value;
        }
        public Vector2 mainTextureScale
        {
            get => textureScales.TryGetValue("_MainTex", out var v) ? v : Vector2.one;
            set => SetTextureScale("_MainTex", value);
        }
        /// <summary>
        /// True only for properties that were set on this material or by its constructor, while
        /// Unity answers from the properties its shader declares.
        /// </summary>
        public bool HasProperty(string n) => colors.ContainsKey(n) || floats.ContainsKey(n) || textures.ContainsKey(n);
        public void SetColor(string n, Color c) => colors[n] = c;
        public Color GetColor(string n) => colors.GetValueOrDefault(n);
        public void SetFloat(string n, float v) => floats[n] = v;
        public float GetFloat(string n) => floats.GetValueOrDefault(n);
        public void SetTextureScale(string n, Vector2 v) => textureScales[n] = v;
        public void SetTextureOffset(string n, Vector2 v) => textureOffsets[n] = v;
        public void EnableKeyword(string k) => keywords.Add(k);
        public void DisableKeyword(string k) => keywords.Remove(k);
        public bool IsKeywordEnabled(string k) => keywords.Contains(k);
    }
    public sealed class Font : Object
    {
    }
    public sealed class AudioClip : Object
    {
    }
    public sealed class Mesh : Object
    {
        Vector3[] mVertices = new Vector3[0];
        int[] mTriangles = new int[0];
        Vector2[] mUv = new Vector2[0];
        // As in Unity, arrays are copied in and out: changing a returned array changes nothing until it is assigned back.
        static T[] Copy<T>(T[] a) => a == null ? new T[0] : (T[])a.Clone();
        public Vector3[] vertices
        {
            get => Copy(mVertices);
            set => mVertices = Copy(value);
        }
        public int[] triangles
        {
            get => Copy(mTriangles);
            set
            {
                mTriangles = Copy(value);
                RecalculateBounds();
            }
        }
        public Vector2[] uv
        {
            get => Copy(mUv);
            set => mUv = Copy(value);
        }
        public Bounds bounds { get; set; }
        public void RecalculateBounds()
        {
            var b = new Bounds(mVertices.Length > 0 ? mVertices[0] : Vector3.zero, Vector3.zero);
            foreach (Vector3 v in mVertices)
                b.Encapsulate(v);
            bounds = b;
        }
        // Nothing reads normals here (nothing is lit), so none are kept.
        public void RecalculateNormals()
        {
        }
    }
    public sealed class MeshFilter : Component
    {
        public Mesh sharedMesh { get; set; }
    }
    public class Renderer : Component
    {
        Material[] shared = new Material[0];
        public bool enabled { get; set; } = true;
        public int sortingOrder { get; set; }
        public Material sharedMaterial
        {
            get => shared.Length > 0 ? shared[0] : null;
            set
            {
                var m = shared.Length > 0 ? (Material[])shared.Clone() : new Material[1];
                m[0] = value;
                shared = m;
            }
        }
        public Material[] sharedMaterials
        {
            get => (Material[])shared.Clone();
            set => shared = (Material[])value.Clone();
        }
        // Unity's rule: reading material(s) gives this renderer its own copies of its shared materials, made once.
        public Material[] materials
        {
            get
            {
                shared = Array.ConvertAll(shared, m => m == null || m.owner == this ? m : new Material(m) { name = m.name + " (Instance)", owner = this });
                return (Material[])shared.Clone();
            }
        }
        public Material material
        {
            get
            {
                var m = materials;
                return m.Length > 0 ? m[0] : null;
            }
            set => sharedMaterial = value;
        }
        // World bounds: the mesh (or sprite, or line) bounds carried through the transform.
        public Bounds bounds => WorldBounds();
        internal virtual Bounds WorldBounds()
        {
            var f = GetComponent<MeshFilter>();
            return ToWorld(f != null && f.sharedMesh != null ? f.sharedMesh.bounds : new Bounds());
        }
        internal Bounds ToWorld(Bounds b)
        {
            var w = new Bounds(transform.TransformPoint(b.center), Vector3.zero);
            Vector3 e = b.extents;
            for (int i = 0; i < 8; i++)
                w.Encapsulate(transform.TransformPoint(b.center + new Vector3((i & 1) == 0 ? -e.x : e.x, (i & 2) == 0 ? -e.y : e.y, (i & 4) == 0 ? -e.z : e.z)));
            return w;
        }
    }
    public sealed class MeshRenderer : Renderer
    {
    }
    public sealed class ParticleSystemRenderer : Renderer
    {
    }
    public sealed class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        internal override Bounds WorldBounds() => ToWorld(sprite != null ? sprite.bounds : new Bounds());
    }
    public sealed class LineRenderer : Renderer
    {
        Vector3[] positions = new Vector3[0]; // world positions
        public int positionCount
        {
            get => positions.Length;
            set
            {
                var p = positions;
                Array.Resize(ref p, value);
                positions = p;
            }
        }
        public void SetPositions(Vector3[] p)
        {
            var n = (Vector3[])positions.Clone();
            Array.Copy(p, n, Math.Min(p.Length, n.Length));
            positions = n;
        }
        public float widthMultiplier { get; set; } = 1;
        public Color startColor { get; set; } = Color.white;
        public Color endColor { get; set; } = Color.white;
        public Gradient colorGradient { get; set; }
        internal override Bounds WorldBounds()
        {
            if (positions.Length == 0)
                return ToWorld(new Bounds());
            var b = new Bounds(positions[0], Vector3.zero);
            foreach (Vector3 p in positions)
                b.Encapsulate(p);
            return b;
        }
    }
    public sealed class Projector : Behaviour
    {
        public float orthographicSize { get; set; }
    }
    public sealed class ParticleSystem : Component
    {
        Vector3 shapePosition, shapeScale = Vector3.one;
        MinMaxCurve startSpeed = 5;
        public bool isPlaying { get;
            private set; }
        public bool isStopped => !isPlaying;
        /// <summary>
        /// Play and Stop only flip the flag, so no particles are emitted. isStopped is simply the
        /// flag's opposite, because this stub has no paused state.
        /// </summary>
        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
        // Like Unity's modules, a module is a handle: setting its values changes the system.
        public MainModule main => new MainModule { system = this };
        public ShapeModule shape => new ShapeModule { system = this };
        public struct MainModule
        {
            internal ParticleSystem system;
            public MinMaxCurve startSpeed
            {
                get => system.startSpeed;
                set => system.startSpeed = value;
            }
        }
        public struct MinMaxCurve
        {
            public float constant;
            public static implicit operator MinMaxCurve(float c) => new MinMaxCurve { constant = c };
        }
        public struct ShapeModule
        {
            internal ParticleSystem system;
            public Vector3 position
            {
                get => system.shapePosition;
                set => system.shapePosition = value;
            }
            public Vector3 scale
            {
                get => system.shapeScale;
                set => system.shapeScale = value;
            }
        }
    }
    public sealed class Animator : Behaviour
    {
        // No state machine runs, so a trigger changes nothing.
        public void SetTrigger(string n)
        {
        }
    }
    public sealed class Animation : Behaviour
    {
        public bool isPlaying { get;
            private set; }
        /// <summary>
        /// Always true, while Unity returns false when there is no default clip to play.
        /// </summary>
        public bool Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
    }
    public sealed class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public float pitch { get; set; } = 1;
        public bool playOnAwake { get; set; } = true;
        public bool isPlaying { get;
            private set; }
        /// <summary>
        /// No sound is made, and isPlaying stays true until Stop is called, while Unity clears it
        /// when a non-looping clip ends.
        /// </summary>
        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
    }
    public sealed class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1;
    }
    public sealed class Camera : Behaviour
    {
        // FindObjectsOfType gives the enabled cameras: the first one whose GameObject is tagged "MainCamera", else the first enabled camera.
        public static Camera main
        {
            get
            {
                Camera first = null;
                foreach (Camera c in FindObjectsOfType<Camera>())
                {
                    if (c.CompareTag("MainCamera"))
                        return c;
                    if (first == null)
                        first = c;
                }
                return first;
            }
        }
        public float fieldOfView { get; set; } = 60;
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000;
        public int cullingMask { get; set; } = -1;
        public RenderTexture targetTexture { get; set; }
        public int pixelWidth => targetTexture != null ? targetTexture.width : Screen.width;
        public int pixelHeight => targetTexture != null ? targetTexture.height : Screen.height;
        public float aspect => (float)pixelWidth / pixelHeight;
        // View space here: x right, y up, z forward along the camera transform (Unity's worldToCameraMatrix flips this z). Scale is ignored.
        Vector3 ToView(Vector3 world) => Quaternion.Inverse(transform.rotation) * (world - transform.position);
        float HalfHeight(float depth) => orthographic ? orthographicSize : depth * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
        // Viewport points run from (0,0) bottom left to (1,1) top right; z is the depth in world units in front of the camera.
        public Vector3 WorldToViewportPoint(Vector3 p)
        {
            Vector3 v = ToView(p);
            float h = HalfHeight(v.z);
            return new Vector3(0.5f + v.x / (2 * h * aspect), 0.5f + v.y / (2 * h), v.z);
        }
        public Vector3 ViewportToWorldPoint(Vector3 p)
        {
            float h = HalfHeight(p.z);
            return transform.position + transform.rotation * new Vector3((p.x - 0.5f) * 2 * h * aspect, (p.y - 0.5f) * 2 * h, p.z);
        }
        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            Vector3 v = WorldToViewportPoint(p);
            return new Vector3(v.x * pixelWidth, v.y * pixelHeight, v.z);
        }
        public Vector3 ScreenToWorldPoint(Vector3 p) => ViewportToWorldPoint(new Vector3(p.x / pixelWidth, p.y / pixelHeight, p.z));
        // From the near plane: along the view direction for an orthographic camera, away from the camera position for a perspective one.
        public Ray ScreenPointToRay(Vector3 p)
        {
            Vector3 o = ScreenToWorldPoint(new Vector3(p.x, p.y, nearClipPlane));
            return new Ray(o, orthographic ? transform.forward : o - transform.position);
        }
        public void Render()
        {
        } // nothing is drawn
    }
    public sealed class Canvas : Behaviour
    {
    }
    // OnGUI draws nothing: GUI calls are accepted and styles keep their values; the labels of the last OnGUI pass are kept for the host to print.
    public class GUIStyle
    {
        public GUIStyle()
        {
        }
        public GUIStyle(GUIStyle o)
        {
            alignment = o.alignment;
            font = o.font;
            fontSize = o.fontSize;
            normal.textColor = o.normal.textColor;
        }
        public TextAnchor alignment { get; set; }
        public Font font { get; set; }
        public int fontSize { get; set; }
        public GUIStyleState normal { get; } = new GUIStyleState();
    }
    public class GUIStyleState
    {
        public Color textColor { get; set; }
    }
    public sealed class GUISkin : Object
    {
        public GUIStyle window { get; } = new GUIStyle();
        public GUIStyle label { get; } = new GUIStyle();
    }
    public class GUI
    {
        static GUISkin mSkin;
        public static GUISkin skin => mSkin ??= new GUISkin();
        public static readonly List<string> labels = new List<string>();
        public static void Label(Rect r, string t, GUIStyle s) => labels.Add(t);
        public static void BeginGroup(Rect r, GUIStyle s)
        {
        }
        public static void EndGroup()
        {
        }
        public static Color color { get; set; } = Color.white;
        public static void DrawTexture(Rect r, Texture t)
        {
        }
    }
    public enum TextAnchor
    {
        UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight
    }
    public enum ShadowQuality
    {
        Disable, HardOnly, All
    }
    public enum ShadowResolution
    {
        Low, Medium, High, VeryHigh
    }
    public enum ShadowProjection
    {
        CloseFit, StableFit
    }
    public sealed class QualitySettings
    {
        static int level = 5;
        public static ShadowQuality shadows { get; set; }
        public static ShadowResolution shadowResolution { get; set; }
        public static ShadowProjection shadowProjection { get; set; }
        public static float shadowDistance { get; set; }
        public static int shadowCascades { get; set; }
        public static int antiAliasing { get; set; }
        /// <summary>
        /// A fixed list of six names, while in Unity the names come from the project's quality
        /// settings.
        /// </summary>
        public static string[] names => new[] { "Very Low", "Low", "Medium", "High", "Very High", "Ultra" };
        public static int GetQualityLevel() => level;
        public static void SetQualityLevel(int l) => level = Math.Clamp(l, 0, names.Length - 1);
    }
    public enum FogMode
    {
        Linear = 1, Exponential, ExponentialSquared
    }
    public sealed class RenderSettings : Object
    {
        public static Color ambientSkyColor { get; set; }
        public static Color ambientEquatorColor { get; set; }
        public static Color ambientGroundColor { get; set; }
        public static float ambientIntensity { get; set; }
        public static UnityEngine.Rendering.AmbientMode ambientMode { get; set; }
        public static Material skybox { get; set; }
        public static float reflectionIntensity { get; set; }
        public static int reflectionBounces { get; set; }
        public static int defaultReflectionResolution { get; set; }
        public static UnityEngine.Rendering.DefaultReflectionMode defaultReflectionMode { get; set; }
        public static bool fog { get; set; }
        public static FogMode fogMode { get; set; }
        public static Color fogColor { get; set; }
        public static float fogDensity { get; set; }
        public static float fogStartDistance { get; set; }
        public static float fogEndDistance { get; set; }
    }
    public static class ScreenCapture
    {
        // Writes a blank (opaque black) PNG of the screen size times superSize; a relative path is taken from the working folder.
        public static void CaptureScreenshot(string path, int superSize)
        {
            // Writes the file at once, while Unity takes the capture at the end of the current
            // frame.
            int s = Math.Max(1, superSize), w = Screen.width * s, h = Screen.height * s;
            var blank = new Color[w * h];
            Array.Fill(blank, new Color(0, 0, 0, 1));
            File.WriteAllBytes(Path.GetFullPath(path), ImageConversion.Png(w, h, blank));
        }
    }
    public sealed class StaticBatchingUtility
    {
        public static void Combine(GameObject root)
        {
        }
    } // batching only speeds up drawing
}
