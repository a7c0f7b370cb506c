// Stand-in for UnityEngine.Resources and its asset types: reads the Resources folder copied beside the
// game. A TextAsset is a file's text (any extension), a GameObject is a view file (<path>.prefab),
// Sprite/Texture2D/AudioClip/Material are blank placeholders named after the path, a ScriptableObject
// or PhysicsMaterial2D is an asset file (<path>.asset, JSON field values). Nothing behind a
// path gives null, as in Unity.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

        static string[] Files(string path)
        {
            string full = Path.Combine(Player.ResourcesPath, path);
            string dir = Path.GetDirectoryName(full), name = Path.GetFileName(full);
            if (!Directory.Exists(dir)) return new string[0];
            return Directory.GetFiles(dir).Where(f => Path.GetFileNameWithoutExtension(f) == name || Path.GetFileName(f) == name)
                .OrderBy(f => f.EndsWith(".prefab") ? 1 : 0).ToArray();
        }

        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
        public static Object Load(string path) { return Load(path, typeof(Object)); }

        public static Object Load(string path, Type type)
        {
            string[] files = Files(path);
            if (files.Length == 0) return null;
            string view = files.FirstOrDefault(f => f.EndsWith(".prefab"));
            if (type == typeof(GameObject) || (type == typeof(Object) && view != null) || typeof(Component).IsAssignableFrom(type))
            {
                if (view == null) return null;
                string key = "view:" + path;
                Object asset;
                if (!loaded.TryGetValue(key, out asset) || asset == null) loaded[key] = asset = Views.Load(view);
                return type == typeof(GameObject) || type == typeof(Object) ? asset : ((GameObject)asset).GetComponent(type);
            }
            string name = Path.GetFileName(path);
            if (typeof(ScriptableObject).IsAssignableFrom(type) || type == typeof(PhysicsMaterial2D))
            {
                // an asset file (<path>.asset, JSON): the field values the inspector holds
                string file = files.FirstOrDefault(f => f.EndsWith(".asset"));
                if (file == null) return null;
                Object asset;
                if (!loaded.TryGetValue("asset:" + path, out asset))
                {
                    Object made = type == typeof(PhysicsMaterial2D) ? new PhysicsMaterial2D() : (Object)ScriptableObject.CreateInstance(type);
                    made.name = name;
                    using (var doc = System.Text.Json.JsonDocument.Parse(File.ReadAllText(file)))
                        foreach (var p in doc.RootElement.EnumerateObject()) Views.SetMember(made, p.Name, p.Value, null);
                    loaded["asset:" + path] = asset = made;
                }
                return asset;
            }
            if (type == typeof(TextAsset) || type == typeof(Object)) return new TextAsset(File.ReadAllBytes(files[0])) { name = name };
            // A new placeholder on every call, never cached, whereas Unity hands back the same
            // asset object for the same path.
            if (type == typeof(Sprite)) return new Sprite { name = name, texture = new Texture2D(4, 4) { name = name } };
            if (type == typeof(Texture2D) || type == typeof(Texture)) return new Texture2D(4, 4) { name = name };
            if (type == typeof(AudioClip)) return new AudioClip { name = name };
            if (type == typeof(AnimationClip)) return new AnimationClip { name = name };
            if (type == typeof(Material)) return new Material { name = name, mainTexture = new Texture2D(4, 4) { name = name } };
            return null;
        }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            string dir = Path.Combine(Player.ResourcesPath, path);
            IEnumerable<string> names = Directory.Exists(dir)
                ? Directory.GetFiles(dir).Select(f => path + "/" + Path.GetFileNameWithoutExtension(f)).Distinct()
                : new[] { path };
            return names.Select(n => Load<T>(n)).Where(a => a != null).ToArray();
        }

        /// <summary>
        /// Unloads nothing and is already done; Unity frees unreferenced assets over later frames.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation(); }
    }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get { return true; } }
        public float progress { get { return 1f; } }
    }

    public class TextAsset : Object
    {
        readonly byte[] data;
        public TextAsset(byte[] data) { this.data = data; }
        public TextAsset(string text) { data = System.Text.Encoding.UTF8.GetBytes(text); }
        public string text { get { return System.Text.Encoding.UTF8.GetString(data); } }
        public byte[] bytes { get { return data; } }
    }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }

    public enum TextureFormat { Alpha8, ARGB32, RGB24, RGBA32 }

    /// <summary>A texture holds real pixels (blank unless set: there is no renderer).</summary>
    public class Texture2D : Texture
    {
        Color32[] pixels;
        public Texture2D(int width, int height) { Resize(width, height); }
        public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height) { }
        public bool Resize(int w, int h) { width = w; height = h; pixels = new Color32[w * h]; return true; }
        public Color GetPixel(int x, int y) { return pixels[Mathf.Clamp(y, 0, height - 1) * width + Mathf.Clamp(x, 0, width - 1)]; }
        public void SetPixel(int x, int y, Color c) { if (x >= 0 && y >= 0 && x < width && y < height) pixels[y * width + x] = c; }
        public Color[] GetPixels() { return pixels.Select(p => (Color)p).ToArray(); }
        public void SetPixels(Color[] colors) { for (int i = 0; i < pixels.Length && i < colors.Length; i++) pixels[i] = colors[i]; }
        public Color32[] GetPixels32() { return (Color32[])pixels.Clone(); }
        public void SetPixels32(Color32[] colors) { Array.Copy(colors, pixels, Math.Min(colors.Length, pixels.Length)); }
        public void ReadPixels(Rect source, int destX, int destY) { }
        public void Apply() { }

        /// <summary>Writes a real PNG (8-bit RGBA) of the pixels.</summary>
        public byte[] EncodeToPNG()
        {
            var raw = new MemoryStream();
            for (int y = height - 1; y >= 0; y--)
            {
                raw.WriteByte(0);
                for (int x = 0; x < width; x++) { Color32 p = pixels[y * width + x]; raw.Write(new[] { p.r, p.g, p.b, p.a }, 0, 4); }
            }
            var z = new MemoryStream();
            using (var zs = new ZLibStream(z, CompressionLevel.Optimal, true)) raw.WriteTo(zs);
            var png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
            var header = new MemoryStream();
            WriteInt(header, width); WriteInt(header, height);
            header.Write(new byte[] { 8, 6, 0, 0, 0 }, 0, 5);
            Chunk(png, "IHDR", header.ToArray());
            Chunk(png, "IDAT", z.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        /// <summary>Takes the size of a PNG; the pixels stay blank.</summary>
        public bool LoadImage(byte[] data)
        {
            // JPEG data gives false here, while Unity decodes both PNG and JPEG.
            if (data == null || data.Length < 24 || data[1] != 'P') return false;
            Resize(ReadInt(data, 16), ReadInt(data, 20));
            return true;
        }

        static int ReadInt(byte[] b, int i) { return (b[i] << 24) | (b[i + 1] << 16) | (b[i + 2] << 8) | b[i + 3]; }
        static void WriteInt(Stream s, int v) { s.Write(new[] { (byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v }, 0, 4); }
        static void Chunk(Stream s, string type, byte[] data)
        {
            byte[] t = System.Text.Encoding.ASCII.GetBytes(type);
            WriteInt(s, data.Length);
            s.Write(t, 0, 4); s.Write(data, 0, data.Length);
            uint crc = 0xffffffff;
            foreach (byte b in t.Concat(data))
            {
                crc ^= b;
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xedb88320 ^ (crc >> 1) : crc >> 1;
            }
            WriteInt(s, (int)~crc);
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; set; }
        public Rect rect { get { return new Rect(0, 0, texture == null ? 0 : texture.width, texture == null ? 0 : texture.height); } }
        /// <summary>
        /// The rect and pivot are ignored, so rect always covers the whole texture, unlike Unity.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { return new Sprite { texture = texture, name = texture == null ? "" : texture.name }; }
    }

    public class AudioClip : Object
    {
        /// <summary>
        /// Always one second, not the clip's real length as in Unity.
        /// </summary>
        public float length { get { return 1f; } }
    }

    public class Material : Object
    {
        readonly System.Collections.Generic.Dictionary<string, Vector2> textureScales = new System.Collections.Generic.Dictionary<string, Vector2>();
        public Color color { get; set; } = Color.white;
        public Texture mainTexture { get; set; }
        public int renderQueue { get; set; } = 2000;
        public void SetTextureScale(string name, Vector2 scale) { textureScales[name] = scale; }
        public Vector2 GetTextureScale(string name) { Vector2 scale; return textureScales.TryGetValue(name, out scale) ? scale : Vector2.one; }
        public Material() { }
        /// <summary>
        /// Copies only name, colour and main texture; Unity's copy also keeps render queue and
        /// texture scales.
        /// </summary>
        public Material(Material source) { name = source.name; color = source.color; mainTexture = source.mainTexture; }
    }
}
