// Stand-in for Unity's assets and Resources: TextAsset, Texture2D, Sprite, Material, Font, AudioClip loaded from
// UNITY_RESOURCES (a folder of PNGs is an atlas: one sprite per file), plus Resources.FindObjectsOfTypeAll.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    /// <summary>
    /// Assets are read from the folder named by UNITY_RESOURCES, or from Resources beside the
    /// program. Load matches a file by its name without extension. Asset picks the kind from the
    /// extension: images give Texture2D or Sprite, audio gives AudioClip, fonts give Font and
    /// anything else gives TextAsset. It caches one object per file and kind, so repeated loads
    /// return the same object. Nothing here draws or plays: textures keep only a size and materials
    /// only a property table.
    /// </summary>
    public class TextAsset : Object
    {
        private readonly byte[] data;

        internal TextAsset(byte[] bytes)
        {
            data = bytes;
        }

        public byte[] bytes
        {
            get { return data; }
        }

        // UTF-8 (a byte order mark is dropped)
        public string text
        {
            get { return new UTF8Encoding(false).GetString(data).TrimStart('\uFEFF'); }
        }

        public override string ToString()
        {
            return text;
        }
    }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        public bool LoadImage(byte[] data)
        {
            // Unlike Unity, which decodes PNG and JPG into pixels, this reads only a PNG's width
            // and height from its header. For anything else, JPG included, it returns false and
            // leaves the size as it was.
            if (data == null || data.Length < 24 || data[1] != 'P' || data[2] != 'N' || data[3] != 'G')
            {
                return false;
            }
            width = (data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19];
            height = (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23];
            return true;
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return new Sprite { texture = texture, rect = rect, pivot = pivot, name = texture != null ? texture.name : string.Empty };
        }
    }

    public class Shader : Object
    {
        /// <summary>
        /// Unity returns null for a shader it cannot find; this always returns a new shader
        /// carrying the name.
        /// </summary>
        public static Shader Find(string name)
        {
            return new Shader { name = name };
        }
    }

    public class Material : Object
    {
        private readonly Dictionary<string, object> properties = new Dictionary<string, object>();

        public Material(Shader shader)
        {
            this.shader = shader;
        }

        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            properties = new Dictionary<string, object>(source.properties);
        }

        public Shader shader { get; set; }

        private T Get<T>(string key, T fallback)
        {
            return properties.TryGetValue(key, out object v) && v is T t ? t : fallback;
        }

        public Vector2 mainTextureOffset { get { return GetTextureOffset("_MainTex"); } set { SetTextureOffset("_MainTex", value); } }

        public void SetFloat(string name, float value) { properties[name] = value; }
        public void SetTextureOffset(string name, Vector2 value) { properties[name + "_ST.offset"] = value; }
        public Vector2 GetTextureOffset(string name) { return Get(name + "_ST.offset", Vector2.zero); }

        // What `show` prints for the material: the properties set on it
        internal IEnumerable<KeyValuePair<string, object>> Properties { get { return properties; } }
    }

    public class Font : Object
    {
        public Font(string name)
        {
            this.name = name;
        }

        public int fontSize { get; set; } = 16;

        // No glyphs here: every character advances half the font size (as Text.preferredWidth estimates)
        public bool GetCharacterInfo(char ch, out CharacterInfo info, int size)
        {
            info = new CharacterInfo { index = ch, size = size, advance = (size > 0 ? size : fontSize) / 2 };
            return true;
        }
    }

    public struct CharacterInfo
    {
        public int index;
        public int size;
        public int advance;
    }

    public class AudioClip : Object
    {
        public int samples { get; private set; }
        public int channels { get; private set; }
        public int frequency { get; private set; }
        public float length { get { return frequency > 0 ? (float)samples / frequency : 0f; } }

        /// <summary>
        /// stream is ignored, and the clip holds only its sizes, no sample data.
        /// </summary>
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency };
        }
    }

    // Keeps its state; plays nothing. A clip that does not loop stops by itself after its length (game time).
    public class AudioSource : Behaviour
    {
        private bool playing;
        private double startTime;

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool mute { get; set; }
        public bool loop { get; set; }

        public bool isPlaying
        {
            get { return playing && (loop || clip == null || Time.timeValue - startTime < clip.length / Math.Max(0.01f, Math.Abs(pitch))); }
        }

        public void Play()
        {
            playing = true;
            startTime = Time.timeValue;
        }

        public void Stop()
        {
            playing = false;
        }
    }

    public class Renderer : Component
    {
        private Material materialValue;

        public Material sharedMaterial { get; set; }

        // Like Unity, the first read makes this renderer's own copy of its shared material
        public Material material
        {
            get
            {
                if (materialValue == null)
                {
                    materialValue = sharedMaterial != null ? new Material(sharedMaterial) : new Material((Shader)null);
                    sharedMaterial = materialValue;
                }
                return materialValue;
            }
            set
            {
                materialValue = value;
                sharedMaterial = value;
            }
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class Canvas : Behaviour
    {
        public bool overrideSorting { get; set; }
        public int sortingOrder { get; set; }
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
        public bool interactable { get; set; } = true;
        public bool ignoreParentGroups { get; set; }
    }

    public static class Resources
    {
        private static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();
        private static readonly string[] imageExtensions = { ".png", ".jpg", ".jpeg" };
        private static readonly string[] audioExtensions = { ".wav", ".mp3", ".ogg" };
        private static readonly string[] fontExtensions = { ".ttf", ".otf", ".fontsettings" };

        private static string Root
        {
            get
            {
                string root = Environment.GetEnvironmentVariable("UNITY_RESOURCES");
                return Path.GetFullPath(string.IsNullOrEmpty(root) ? Path.Combine(AppContext.BaseDirectory, "Resources") : root);
            }
        }

        public static T Load<T>(string path) where T : Object
        {
            return Load(path, typeof(T)) as T;
        }

        public static Object Load(string path, Type type)
        {
            string full = Path.Combine(Root, path.Replace('\\', '/'));
            string dir = Path.GetDirectoryName(full);
            string stem = Path.GetFileName(full);
            if (!Directory.Exists(dir))
            {
                return null;
            }
            foreach (string file in Directory.GetFiles(dir).OrderBy(f => f, StringComparer.Ordinal))
            {
                if (Path.GetFileNameWithoutExtension(file) == stem && !file.EndsWith(".meta"))
                {
                    Object asset = Asset(file, type);
                    if (asset != null)
                    {
                        return asset;
                    }
                }
            }
            return null;
        }

        // A folder: every asset of the type under it; a PNG path: its one sprite
        public static T[] LoadAll<T>(string path) where T : Object
        {
            return LoadAll(path, typeof(T)).Cast<T>().ToArray();
        }

        public static Object[] LoadAll(string path, Type type)
        {
            string full = Path.Combine(Root, path.Replace('\\', '/'));
            if (!Directory.Exists(full))
            {
                Object single = Load(path, type);
                return single != null ? new[] { single } : new Object[0];
            }
            return Directory.GetFiles(full, "*", SearchOption.AllDirectories).Where(f => !f.EndsWith(".meta"))
                .OrderBy(f => f, StringComparer.Ordinal).Select(f => Asset(f, type)).Where(a => a != null).ToArray();
        }

        public static T[] FindObjectsOfTypeAll<T>() where T : Object
        {
            // Unlike Unity, which also returns loaded assets and hidden objects, this returns only
            // scene objects and their components, inactive and disabled ones included.
            return Engine.FindAll(typeof(T), true).Cast<T>().ToArray();
        }

        private static Object Asset(string file, Type type)
        {
            string ext = Path.GetExtension(file).ToLowerInvariant();
            bool image = imageExtensions.Contains(ext), audio = audioExtensions.Contains(ext), font = fontExtensions.Contains(ext);
            Type kind = image ? (type == typeof(Sprite) ? typeof(Sprite) : typeof(Texture2D))
                : audio ? typeof(AudioClip) : font ? typeof(Font) : typeof(TextAsset);
            if (!type.IsAssignableFrom(kind) && !(image && type == typeof(Sprite)))
            {
                return null;
            }
            string key = file + "|" + kind.Name;
            lock (cache)
            {
                if (cache.TryGetValue(key, out Object cached))
                {
                    return cached;
                }
                string name = Path.GetFileNameWithoutExtension(file);
                Object asset;
                if (kind == typeof(Sprite))
                {
                    var texture = (Texture2D)Asset(file, typeof(Texture2D));
                    asset = Sprite.Create(texture, new Rect(0f, 0f, texture.width, texture.height), new Vector2(0.5f, 0.5f));
                }
                else if (kind == typeof(Texture2D))
                {
                    var texture = new Texture2D(0, 0);
                    texture.LoadImage(File.ReadAllBytes(file));
                    asset = texture;
                }
                else if (kind == typeof(AudioClip))
                {
                    // Unlike Unity, which reads the file, this makes every audio asset a
                    // one-second mono clip of 44100 samples at 44100 Hz, whatever the file holds.
                    asset = AudioClip.Create(name, 44100, 1, 44100, false);
                }
                else if (kind == typeof(Font))
                {
                    asset = new Font(name);
                }
                else
                {
                    asset = new TextAsset(File.ReadAllBytes(file));
                }
                asset.name = name;
                cache[key] = asset;
                return asset;
            }
        }
    }

    // The version-check server: the URL's last path segment names a file in UNITY_WWW_DIR; no file = network error
    public class WWW : CustomYieldInstruction, IDisposable
    {
        public WWW(string url)
        {
            this.url = url;
            string dir = Environment.GetEnvironmentVariable("UNITY_WWW_DIR");
            dir = string.IsNullOrEmpty(dir) ? Path.Combine(AppContext.BaseDirectory, "Server") : dir;
            string segment = url.Split('?', '#')[0].TrimEnd('/');
            string file = Path.Combine(dir, segment.Substring(segment.LastIndexOf('/') + 1));
            if (segment.Contains('/') && File.Exists(file))
            {
                bytes = File.ReadAllBytes(file);
            }
            else
            {
                bytes = new byte[0];
                error = "Cannot resolve destination host";
            }
        }

        public string url { get; private set; }
        public byte[] bytes { get; private set; }
        public string error { get; private set; }
        public string text { get { return new UTF8Encoding(false).GetString(bytes).TrimStart('\uFEFF'); } }

        /// <summary>
        /// Unlike a real request, the download is finished as soon as the object exists, so a
        /// coroutine that yields it goes on without waiting.
        /// </summary>
        public override bool keepWaiting
        {
            get { return false; }
        }

        public void Dispose()
        {
        }
    }
}
