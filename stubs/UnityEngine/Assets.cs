// Stand-in for Unity's assets and their loading: Texture2D (size read from PNG/JPEG headers,
// EncodeToPNG writes a real PNG), Sprite, AudioClip (length from WAV headers), TextAsset,
// Resources (registered prefabs and the files under Resources/) and WWW over file:// URLs.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;

namespace UnityEngine
{
    public enum TextureWrapMode
    {
        Repeat,
        Clamp
    }

    public enum FilterMode
    {
        Point,
        Bilinear,
        Trilinear
    }

    public enum SpriteMeshType
    {
        FullRect,
        Tight
    }

    public enum TextureFormat
    {
        RGB24 = 3,
        RGBA32 = 4
    }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
        public TextureWrapMode wrapMode { get; set; }
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
    }

    public sealed class Texture2D : Texture
    {
        byte[] m_pixels;

        /// <summary>
        /// format and mipChain are ignored and every pixel is stored as four bytes, whereas Unity
        /// keeps the texture in the format it is given.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat format = TextureFormat.RGBA32, bool mipChain = true)
        {
            this.width = width;
            this.height = height;
            m_pixels = new byte[width * height * 4];
        }

        /// <summary>Reads the screen into the texture; the stand-in renders nothing, so it is black.</summary>
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps = true)
        {
            // source, destX and destY are ignored, so every pixel becomes opaque black, while
            // Unity copies the given screen rectangle to that offset.
            for (int i = 0; i < m_pixels.Length; i += 4)
            {
                m_pixels[i] = m_pixels[i + 1] = m_pixels[i + 2] = 0;
                m_pixels[i + 3] = 255;
            }
        }

        /// <summary>
        /// Does nothing, where Unity uploads the pixels to the GPU.
        /// </summary>
        public void Apply()
        {
        }

        /// <summary>Encodes the pixels as an 8-bit RGBA PNG file.</summary>
        public byte[] EncodeToPNG()
        {
            MemoryStream raw = new MemoryStream();
            using (ZLibStream z = new ZLibStream(raw, CompressionLevel.Fastest, true))
            {
                for (int y = height - 1; y >= 0; y--)
                {
                    z.WriteByte(0);
                    z.Write(m_pixels, y * width * 4, width * 4);
                }
            }
            MemoryStream png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
            byte[] header = new byte[13];
            WriteBigEndian(header, 0, width);
            WriteBigEndian(header, 4, height);
            header[8] = 8;
            header[9] = 6;
            WriteChunk(png, "IHDR", header);
            WriteChunk(png, "IDAT", raw.ToArray());
            WriteChunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        static void WriteBigEndian(byte[] b, int at, int v)
        {
            b[at] = (byte)(v >> 24);
            b[at + 1] = (byte)(v >> 16);
            b[at + 2] = (byte)(v >> 8);
            b[at + 3] = (byte)v;
        }

        static void WriteChunk(Stream s, string type, byte[] data)
        {
            byte[] b = new byte[4];
            WriteBigEndian(b, 0, data.Length);
            s.Write(b);
            byte[] typed = System.Text.Encoding.ASCII.GetBytes(type).Concat(data).ToArray();
            s.Write(typed);
            uint crc = 0xFFFFFFFF;
            foreach (byte x in typed)
            {
                crc ^= x;
                for (int k = 0; k < 8; k++)
                    crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
            }
            WriteBigEndian(b, 0, (int)~crc);
            s.Write(b);
        }

        /// <summary>A texture sized from a PNG or JPEG file's header; 8x8 when it is neither.</summary>
        internal static Texture2D FromImage(byte[] data)
        {
            int w = 8, h = 8;
            if (data != null && data.Length > 24 && data[0] == 137 && data[1] == 80)
            {
                w = data[16] << 24 | data[17] << 16 | data[18] << 8 | data[19];
                h = data[20] << 24 | data[21] << 16 | data[22] << 8 | data[23];
            }
            else if (data != null && data.Length > 4 && data[0] == 0xFF && data[1] == 0xD8)
            {
                for (int i = 2; i + 9 < data.Length;)
                {
                    int marker = data[i + 1];
                    int len = data[i + 2] << 8 | data[i + 3];
                    if (marker >= 0xC0 && marker <= 0xC2)
                    {
                        h = data[i + 5] << 8 | data[i + 6];
                        w = data[i + 7] << 8 | data[i + 8];
                        break;
                    }
                    i += 2 + len;
                }
            }
            return new Texture2D(w, h);
        }
    }

    public sealed class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Rect textureRect => rect;
        public bool packed => false;

        /// <summary>
        /// pivot, pixelsPerUnit, extrude and meshType are ignored, and the sprite keeps only its
        /// texture, rect and name.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f, uint extrude = 0, SpriteMeshType meshType = SpriteMeshType.Tight)
        {
            return new Sprite { texture = texture, rect = rect, name = texture != null ? texture.name : "" };
        }
    }

    public sealed class AudioClip : Object
    {
        public float length { get; internal set; }

        /// <summary>A clip whose length comes from a WAV file's header.</summary>
        internal static AudioClip FromWav(string name, byte[] data)
        {
            float length = 0;
            if (data.Length >= 44)
            {
                int byteRate = BitConverter.ToInt32(data, 28);
                if (byteRate > 0)
                    length = (data.Length - 44) / (float)byteRate;
            }
            return new AudioClip { name = name, length = length };
        }
    }

    public sealed class TextAsset : Object
    {
        public string text { get; internal set; }
    }

    /// <summary>Serves registered prefabs and the files in the Resources folder next to the binaries.</summary>
    public static class Resources
    {
        static string Root => Path.Combine(AppContext.BaseDirectory, "Resources");

        public static T Load<T>(string path) where T : Object
        {
            return Load(path, typeof(T)) as T;
        }

        static Object Load(string path, Type type)
        {
            GameObject prefab = Host.LoadPrefab(path);
            if (prefab != null)
                return type == typeof(GameObject) ? prefab : prefab.GetComponent(type);
            string dir = Path.GetDirectoryName(Path.Combine(Root, path));
            string file = Directory.Exists(dir) ? Directory.GetFiles(dir, Path.GetFileName(path) + ".*").FirstOrDefault() : null;
            return file == null ? null : FromFile(file, type);
        }

        static Object FromFile(string file, Type type)
        {
            string name = Path.GetFileNameWithoutExtension(file);
            byte[] data = File.ReadAllBytes(file);
            if (type == typeof(AudioClip))
                return AudioClip.FromWav(name, data);
            if (type == typeof(TextAsset))
                return new TextAsset { name = name, text = System.Text.Encoding.UTF8.GetString(data) };
            if (type != typeof(Texture2D) && type != typeof(Sprite))
                return null;
            Texture2D tex = Texture2D.FromImage(data);
            tex.name = name;
            return type == typeof(Texture2D) ? tex : Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));
        }

        /// <summary>
        /// Loads at once and returns a request that is already done, whereas Unity can finish the
        /// load on later frames.
        /// </summary>
        public static ResourceRequest LoadAsync<T>(string path) where T : Object
        {
            return new ResourceRequest { asset = Load<T>(path), isDone = true };
        }

        /// <summary>Every asset of the type in the folder (or the single file) at the path.</summary>
        public static T[] LoadAll<T>(string path) where T : Object
        {
            string dir = Path.Combine(Root, path);
            IEnumerable<string> files = Directory.Exists(dir) ? Directory.GetFiles(dir).OrderBy(f => f, StringComparer.Ordinal) : Enumerable.Empty<string>();
            List<T> list = files.Select(f => FromFile(f, typeof(T)) as T).Where(a => a != null).ToList();
            T single = Load<T>(path);
            if (list.Count == 0 && single != null)
                list.Add(single);
            return list.ToArray();
        }

        /// <summary>
        /// Unloads nothing and reports itself done at once.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets()
        {
            return new AsyncOperation { isDone = true };
        }
    }

    /// <summary>Reads file:// URLs; any other address fails, as there is no network.</summary>
    public class WWW : CustomYieldInstruction, IDisposable
    {
        readonly byte[] m_bytes;

        /// <summary>
        /// Reads the whole file in the constructor, so the request is done at once, while Unity
        /// downloads over later frames.
        /// </summary>
        public WWW(string url)
        {
            if (!url.StartsWith("file://"))
                error = "Cannot connect to destination host";
            else
            {
                string path = Uri.UnescapeDataString(url.Substring("file://".Length));
                if (File.Exists(path))
                    m_bytes = File.ReadAllBytes(path);
                else
                    error = "Couldn't open file " + path;
            }
        }

        public string error { get; }

        public bool isDone => true;

        public override bool keepWaiting => !isDone;

        /// <summary>
        /// Only the image size is read and the pixels stay zero, rather than the decoded image that
        /// Unity returns.
        /// </summary>
        public Texture2D texture => Texture2D.FromImage(m_bytes);

        public Texture2D textureNonReadable => Texture2D.FromImage(m_bytes);

        public void Dispose()
        {
        }
    }
}
