// Stand-in for UnityEngine: textures (real pixel arrays, PNG load/save), sprites, materials, meshes, renderers, text meshes and audio; nothing is drawn or played.
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace UnityEngine
{
    /// <summary>
    /// Textures keep real pixel arrays that PNG bytes are decoded into and encoded from, sprites
    /// and renderers compute bounds from them and the transform, and materials hold named colours
    /// and textures in dictionaries; unlike Unity, nothing reaches a GPU or speaker, so upload and
    /// playback calls do nothing.
    /// </summary>
    public enum TextureFormat { RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }
    public enum RenderTextureFormat { ARGB32 = 0 }
    public enum FilterMode { Point, Bilinear, Trilinear }
    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
    public enum TextAlignment { Left, Center, Right }
    public enum SpriteDrawMode { Simple, Sliced, Tiled }
    public enum CameraClearFlags { Skybox = 1, SolidColor = 2, Depth = 3, Nothing = 4 }

    public class Texture : Object
    {
        protected int w;
        protected int h;

        protected Texture() { }

        public int width => w;
        public int height => h;
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
    }

    public class Texture2D : Texture
    {
        private Color[] pixels;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }

        /// <summary>
        /// textureFormat and mipChain are ignored, so every texture keeps full RGBA colours; in
        /// Unity an RGB24 texture has no alpha channel and reads back alpha 1.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            Reinitialize(width, height);
        }

        public bool Reinitialize(int width, int height)
        {
            w = width;
            h = height;
            pixels = new Color[w * h];
            return true;
        }

        public Color GetPixel(int x, int y)
        {
            if (w == 0 || h == 0) return default;
            return pixels[((y % h + h) % h) * w + (x % w + w) % w];
        }

        public void SetPixel(int x, int y, Color color)
        {
            if (x >= 0 && y >= 0 && x < w && y < h) pixels[y * w + x] = color;
        }

        public Color[] GetPixels() => (Color[])pixels.Clone();

        public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
        {
            var result = new Color[blockWidth * blockHeight];
            for (int j = 0; j < blockHeight; j++)
                for (int i = 0; i < blockWidth; i++)
                    result[j * blockWidth + i] = GetPixel(x + i, y + j);
            return result;
        }

        public void SetPixels(Color[] colors) => Array.Copy(colors, pixels, Math.Min(colors.Length, pixels.Length));

        public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors)
        {
            for (int j = 0; j < blockHeight; j++)
                for (int i = 0; i < blockWidth; i++)
                    SetPixel(x + i, y + j, colors[j * blockWidth + i]);
        }

        public Color32[] GetPixels32() => Array.ConvertAll(pixels, c => (Color32)c);

        public void SetPixels32(Color32[] colors) => SetPixels(Array.ConvertAll(colors, c => (Color)c));

        /// <summary>
        /// Nothing is uploaded, and makeNoLongerReadable is ignored, so pixels stay readable; in
        /// Unity passing true makes later pixel reads fail.
        /// </summary>
        public void Apply(bool updateMipmaps = true, bool makeNoLongerReadable = false) { }
        /// <summary>Nothing is drawn into the active render texture, so there is nothing to read: the pixels stay as they are.</summary>
        public void ReadPixels(Rect source, int destX, int destY) { }

        /// <summary>
        /// Pixels are left as they are, whereas Unity's Compress converts the texture to a lossy
        /// compressed format.
        /// </summary>
        public void Compress(bool highQuality) { }

        /// <summary>
        /// Only 8-bit RGB or RGBA non-interlaced PNG decodes here, whereas Unity also loads JPG and
        /// other PNG kinds; markNonReadable is ignored.
        /// </summary>
        public bool LoadImage(byte[] data, bool markNonReadable = false)
        {
            Color32[] decoded;
            int dw, dh;
            try { decoded = DecodePng(data, out dw, out dh); }
            catch (Exception) { return false; }
            if (decoded == null) return false;
            Reinitialize(dw, dh);
            SetPixels32(decoded);
            return true;
        }

        public byte[] EncodeToPNG()
        {
            var idat = new MemoryStream();
            using (var z = new ZLibStream(idat, CompressionLevel.Optimal, true))
            {
                var line = new byte[1 + w * 4];
                for (int row = 0; row < h; row++)
                {
                    for (int x = 0; x < w; x++)
                    {
                        Color32 c = pixels[(h - 1 - row) * w + x];
                        line[1 + x * 4] = c.r;
                        line[2 + x * 4] = c.g;
                        line[3 + x * 4] = c.b;
                        line[4 + x * 4] = c.a;
                    }
                    z.Write(line);
                }
            }
            var header = new byte[13];
            BinaryPrimitives.WriteInt32BigEndian(header, w);
            BinaryPrimitives.WriteInt32BigEndian(header.AsSpan(4), h);
            header[8] = 8;
            header[9] = 6;
            var png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
            WriteChunk(png, "IHDR", header);
            WriteChunk(png, "IDAT", idat.ToArray());
            WriteChunk(png, "IEND", Array.Empty<byte>());
            return png.ToArray();
        }

        private static void WriteChunk(Stream s, string type, byte[] data)
        {
            var body = new byte[4 + data.Length];
            Encoding.ASCII.GetBytes(type, 0, 4, body, 0);
            data.CopyTo(body, 4);
            var n = new byte[4];
            BinaryPrimitives.WriteInt32BigEndian(n, data.Length);
            s.Write(n);
            s.Write(body);
            uint crc = 0xFFFFFFFF;
            foreach (byte b in body)
            {
                crc ^= b;
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
            }
            BinaryPrimitives.WriteUInt32BigEndian(n, ~crc);
            s.Write(n);
        }

        // 8-bit RGB or RGBA, non-interlaced; null for anything else.
        private static Color32[] DecodePng(byte[] d, out int width, out int height)
        {
            width = height = 0;
            if (d == null || d.Length < 8 || d[0] != 137 || d[1] != 'P' || d[2] != 'N' || d[3] != 'G') return null;
            int bitDepth = 0, colorType = 0, interlace = 0;
            var idat = new MemoryStream();
            for (int p = 8; p + 8 <= d.Length;)
            {
                int len = BinaryPrimitives.ReadInt32BigEndian(d.AsSpan(p));
                string type = Encoding.ASCII.GetString(d, p + 4, 4);
                if (type == "IHDR")
                {
                    width = BinaryPrimitives.ReadInt32BigEndian(d.AsSpan(p + 8));
                    height = BinaryPrimitives.ReadInt32BigEndian(d.AsSpan(p + 12));
                    bitDepth = d[p + 16];
                    colorType = d[p + 17];
                    interlace = d[p + 20];
                }
                else if (type == "IDAT") idat.Write(d, p + 8, len);
                else if (type == "IEND") break;
                p += 12 + len;
            }
            if (width <= 0 || height <= 0 || bitDepth != 8 || interlace != 0 || (colorType != 2 && colorType != 6)) return null;
            int bpp = colorType == 6 ? 4 : 3, stride = width * bpp;
            var raw = new byte[(stride + 1) * height];
            idat.Position = 0;
            using (var z = new ZLibStream(idat, CompressionMode.Decompress)) z.ReadExactly(raw);
            var result = new Color32[width * height];
            byte[] prev = new byte[stride], cur = new byte[stride];
            for (int row = 0; row < height; row++)
            {
                int filter = raw[row * (stride + 1)];
                Array.Copy(raw, row * (stride + 1) + 1, cur, 0, stride);
                for (int i = 0; i < stride; i++)
                {
                    int a = i >= bpp ? cur[i - bpp] : 0, b = prev[i], c = i >= bpp ? prev[i - bpp] : 0;
                    int pa = Math.Abs(b - c), pb = Math.Abs(a - c), pc = Math.Abs(a + b - 2 * c);
                    int pred = filter switch
                    {
                        1 => a,
                        2 => b,
                        3 => (a + b) / 2,
                        4 => pa <= pb && pa <= pc ? a : pb <= pc ? b : c,
                        _ => 0,
                    };
                    cur[i] = (byte)(cur[i] + pred);
                }
                int y = height - 1 - row;
                for (int x = 0; x < width; x++)
                {
                    int o = x * bpp;
                    result[y * width + x] = new Color32(cur[o], cur[o + 1], cur[o + 2], bpp == 4 ? cur[o + 3] : (byte)255);
                }
                (prev, cur) = (cur, prev);
            }
            return result;
        }
    }

    public class RenderTexture : Texture
    {
        public static RenderTexture active { get; set; }

        public int antiAliasing { get; set; } = 1;
        public bool useMipMap { get; set; }

        /// <summary>
        /// depth and format are ignored and the texture holds no pixels, since nothing is rendered
        /// into it.
        /// </summary>
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
        {
            w = width;
            h = height;
        }
    }

    public class Sprite : Object
    {
        internal Vector2 pivotNormalized;

        internal Sprite() { }

        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public float pixelsPerUnit { get; private set; }
        public Vector2 pivot => new Vector2(pivotNormalized.x * rect.width, pivotNormalized.y * rect.height);

        public Bounds bounds => new Bounds(
            new Vector3((0.5f - pivotNormalized.x) * rect.width / pixelsPerUnit, (0.5f - pivotNormalized.y) * rect.height / pixelsPerUnit),
            new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit));

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f)
        {
            return new Sprite { texture = texture, rect = rect, pivotNormalized = pivot, pixelsPerUnit = pixelsPerUnit };
        }
    }

    public class Shader : Object
    {
        internal Shader() { }

        /// <summary>
        /// Any name yields a new shader, whereas Unity's Shader.Find returns null for a shader it
        /// cannot find.
        /// </summary>
        public static Shader Find(string name) => new Shader { name = name };
    }

    public class Material : Object
    {
        private readonly Dictionary<string, Color> colors;
        private readonly Dictionary<string, Texture> textures;
        private readonly Dictionary<string, Vector2> offsets;
        private readonly Dictionary<string, Vector2> scales;

        public Shader shader { get; set; }

        public Material(Shader shader)
        {
            this.shader = shader;
            colors = new Dictionary<string, Color>();
            textures = new Dictionary<string, Texture>();
            offsets = new Dictionary<string, Vector2>();
            scales = new Dictionary<string, Vector2>();
        }

        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            colors = new Dictionary<string, Color>(source.colors);
            textures = new Dictionary<string, Texture>(source.textures);
            offsets = new Dictionary<string, Vector2>(source.offsets);
            scales = new Dictionary<string, Vector2>(source.scales);
        }

        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
        public Texture mainTexture { get => GetTexture("_MainTex"); set => SetTexture("_MainTex", value); }

        public void SetColor(string name, Color value) => colors[name] = value;
        public Color GetColor(string name) => colors.TryGetValue(name, out Color c) ? c : Color.white;
        public void SetTexture(string name, Texture value) => textures[name] = value;
        public Texture GetTexture(string name) => textures.TryGetValue(name, out Texture t) ? t : null;
        public void SetTextureOffset(string name, Vector2 value) => offsets[name] = value;
        public void SetTextureScale(string name, Vector2 value) => scales[name] = value;
    }

    public class Mesh : Object
    {
        public Vector3[] vertices { get; set; } = new Vector3[0];
        public Vector2[] uv { get; set; } = new Vector2[0];
        /// <summary>
        /// Assigning triangles leaves bounds as they are until RecalculateBounds runs, whereas in
        /// Unity assigning triangles recalculates the bounds.
        /// </summary>
        public int[] triangles { get; set; } = new int[0];
        public Bounds bounds { get; set; }

        public void Clear()
        {
            vertices = new Vector3[0];
            uv = new Vector2[0];
            triangles = new int[0];
        }

        public void RecalculateBounds()
        {
            if (vertices.Length == 0) { bounds = default; return; }
            Vector3 lo = vertices[0], hi = vertices[0];
            foreach (Vector3 v in vertices)
            {
                lo = new Vector3(Math.Min(lo.x, v.x), Math.Min(lo.y, v.y), Math.Min(lo.z, v.z));
                hi = new Vector3(Math.Max(hi.x, v.x), Math.Max(hi.y, v.y), Math.Max(hi.z, v.z));
            }
            bounds = new Bounds((lo + hi) * 0.5f, hi - lo);
        }
    }

    public class Font : Object
    {
        public Material material { get; set; }
    }

    public class AudioClip : Object
    {
        internal AudioClip() { }

        public float length { get; internal set; }
    }

    public class MeshFilter : Component
    {
        public Mesh mesh { get; set; }
        /// <summary>
        /// mesh and sharedMesh are one object here; in Unity reading mesh gives the filter its own
        /// copy, so edits no longer reach other users of the shared mesh.
        /// </summary>
        public Mesh sharedMesh { get => mesh; set => mesh = value; }
    }

    public class Renderer : Component
    {
        private Material shared;
        private object instanceOwner;
        // Readonly fields are not copied by Instantiate, so a clone makes its own instance.
        private readonly object self = new object();

        public bool enabled { get; set; } = true;
        public int sortingOrder { get; set; }
        public string sortingLayerName { get; set; } = "Default";

        // Renderers in the game's scenes and prefabs all carry a material; the views do not list it.
        public Material sharedMaterial
        {
            get => shared ??= new Material(Shader.Find("Sprites/Default"));
            set { shared = value; instanceOwner = null; }
        }

        // As in the engine, the first read gives this renderer its own copy.
        public Material material
        {
            get
            {
                if (instanceOwner != self)
                {
                    shared = new Material(sharedMaterial);
                    instanceOwner = self;
                }
                return shared;
            }
            set => sharedMaterial = value;
        }

        public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);
    }

    public class MeshRenderer : Renderer
    {
        /// <summary>
        /// Rotation is ignored: the mesh bounds are scaled and moved but not turned, whereas
        /// Unity's world bounds enclose the rotated mesh.
        /// </summary>
        public override Bounds bounds
        {
            get
            {
                Mesh mesh = GetComponent<MeshFilter>()?.mesh;
                if (mesh == null) return base.bounds;
                Vector3 s = transform.lossyScale;
                Bounds b = mesh.bounds;
                return new Bounds(transform.position + Vector3.Scale(b.center, s), Abs(Vector3.Scale(b.size, s)));
            }
        }

        internal static Vector3 Abs(Vector3 v) => new Vector3(Math.Abs(v.x), Math.Abs(v.y), Math.Abs(v.z));
    }

    public class SpriteRenderer : Renderer
    {
        private Sprite current;

        public Color color { get; set; } = Color.white;
        public SpriteDrawMode drawMode { get; set; }
        public Vector2 size { get; set; }

        public Sprite sprite
        {
            get => current;
            set
            {
                current = value;
                if (value != null && drawMode == SpriteDrawMode.Simple) size = value.bounds.size;
            }
        }

        /// <summary>
        /// Rotation is ignored here too, unlike Unity's world bounds.
        /// </summary>
        public override Bounds bounds
        {
            get
            {
                if (current == null) return base.bounds;
                Vector2 pivot = current.pivotNormalized;
                Vector3 local = drawMode == SpriteDrawMode.Simple ? current.bounds.size : (Vector3)size;
                Vector3 s = transform.lossyScale;
                Vector3 center = new Vector3((0.5f - pivot.x) * local.x, (0.5f - pivot.y) * local.y);
                return new Bounds(transform.position + Vector3.Scale(center, s), MeshRenderer.Abs(Vector3.Scale(local, s)));
            }
        }
    }

    public class TextMesh : Component
    {
        public string text { get; set; } = "";
        public Font font { get; set; }
        public int fontSize { get; set; }
        public float characterSize { get; set; } = 1f;
        public float lineSpacing { get; set; } = 1f;
        public TextAnchor anchor { get; set; }
        public TextAlignment alignment { get; set; }
        public Color color { get; set; } = Color.white;
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public int priority { get; set; } = 128;
        public float spatialBlend { get; set; }
        /// <summary>
        /// Always false, even after Play, because nothing plays; in Unity it is true while a clip
        /// plays.
        /// </summary>
        public bool isPlaying => false;

        public void Play() { }
        public void Stop() { }
        public void Pause() { }
        public void PlayOneShot(AudioClip clip, float volumeScale = 1f) { }
    }
}
