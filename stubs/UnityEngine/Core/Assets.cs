// Stand-in for Unity's assets (UnityEngine): Resources (reads Engine.ResourcesPath), TextAsset, AudioClip, Sprite, Texture2D, Material, ScriptableObject.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));

        public static ScriptableObject CreateInstance(Type type)
        {
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            Engine.Send(so, "Awake");
            Engine.Send(so, "OnEnable");
            return so;
        }
    }

    public class TextAsset : Object
    {
        readonly string content;
        public TextAsset(string text) { content = text ?? ""; }
        internal TextAsset(string name, string text) { objectName = name; content = text; }
        public string text => content;
        public override string ToString() => content;
    }

    /// <summary>Holds a clip's name and length (seconds).</summary>
    public sealed class AudioClip : Object
    {
        public float length { get; internal set; }
    }

    /// <summary>A blank picture of a size.</summary>
    public class Texture2D : Object
    {
        public int width { get; }
        public int height { get; }
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
    }

    /// <summary>Holds a picture's name.</summary>
    public sealed class Sprite : Object
    {
        /// <summary>
        /// Ignores the texture, rect and pivot and gives an empty Sprite, whereas Unity builds the
        /// sprite from that area of the texture.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite();
    }

    /// <summary>Holds a material's name and color.</summary>
    public class Material : Object
    {
        public Color color = Color.white;
    }

    /// <summary>Only named by a `using static` in the game.</summary>
    public sealed class GraphicsBuffer { }

    /// <summary>Loads files under Engine.ResourcesPath by path without extension: text files as TextAsset, audio files as AudioClip.</summary>
    public static class Resources
    {
        static readonly string[] TextExt = { ".txt", ".csv", ".json", ".yarn", ".xml", ".bytes", ".html", ".htm", ".yaml" };
        static readonly string[] AudioExt = { ".wav", ".ogg", ".mp3" };
        static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();

        internal static void ClearCache() { cache.Clear(); }

        public static T Load<T>(string path) where T : Object
        {
            var full = Path.Combine(Engine.ResourcesPath, path);
            var dir = Path.GetDirectoryName(full);
            if (!Directory.Exists(dir)) return null;
            var file = Directory.GetFiles(dir).OrderBy(f => f, StringComparer.Ordinal)
                .FirstOrDefault(f => Path.GetFileNameWithoutExtension(f) == Path.GetFileName(full) && LoadFile(f) is T);
            return file == null ? null : (T)LoadFile(file);
        }

        public static T[] LoadAll<T>(string path) where T : Object => LoadAll(path, typeof(T)).Cast<T>().ToArray();

        /// <summary>Every asset of the type in the folder and its subfolders.</summary>
        public static Object[] LoadAll(string path, Type systemTypeInstance)
        {
            var dir = Path.Combine(Engine.ResourcesPath, path);
            if (!Directory.Exists(dir)) return new Object[0];
            return Directory.GetFiles(dir, "*", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal)
                .Select(LoadFile).Where(systemTypeInstance.IsInstanceOfType).ToArray();
        }

        /// <summary>
        /// Unloads nothing, and the load cache keeps every asset, whereas Unity frees assets that
        /// nothing refers to any more.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() => new AsyncOperation { isDone = true };

        static Object LoadFile(string file)
        {
            var key = Path.GetFullPath(file);
            if (cache.TryGetValue(key, out var o)) return o;
            var ext = Path.GetExtension(file).ToLowerInvariant();
            var name = Path.GetFileNameWithoutExtension(file);
            // Only text and audio extensions load; any other file, images included, is cached as
            // null, where Unity would load a texture or sprite. OGG and MP3 clips get length 0
            // rather than their real duration as in Unity.
            if (TextExt.Contains(ext)) o = new TextAsset(name, File.ReadAllText(file));
            else if (AudioExt.Contains(ext)) o = new AudioClip { name = name, length = ext == ".wav" ? WavLength(file) : 0f };
            return cache[key] = o;
        }

        /// <summary>Seconds of sound from a WAV header (fmt and data chunks).</summary>
        static float WavLength(string file)
        {
            try
            {
                using var r = new BinaryReader(File.OpenRead(file));
                r.ReadBytes(12);
                int channels = 0, rate = 0, bits = 0;
                while (r.BaseStream.Position + 8 <= r.BaseStream.Length)
                {
                    var id = Encoding.ASCII.GetString(r.ReadBytes(4));
                    int size = r.ReadInt32();
                    long next = r.BaseStream.Position + size + (size & 1);
                    if (id == "fmt ") { r.ReadInt16(); channels = r.ReadInt16(); rate = r.ReadInt32(); r.ReadInt32(); r.ReadInt16(); bits = r.ReadInt16(); }
                    else if (id == "data" && channels > 0 && rate > 0 && bits > 0) return (float)size / (rate * channels * (bits / 8));
                    r.BaseStream.Position = next;
                }
            }
            catch (IOException) { }
            return 0f;
        }
    }
}
