// Stand-in for the Unity engine's Resources: files under the game's Resources folders load as
// TextAsset; prefabs come from the host's table; missing art is a blank placeholder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine.Hosting;

namespace UnityEngine
{
    public static class Resources
    {
        private static readonly Dictionary<string, GameObject> PrefabCache = new Dictionary<string, GameObject>();

        /// <summary>Folders searched for resource files; the host adds the game's Resources folders.</summary>
        public static readonly List<string> Folders = new List<string> { Path.Combine(AppContext.BaseDirectory, "Resources") };

        internal static void ClearCache() => PrefabCache.Clear();

        private static string FindFile(string path)
        {
            foreach (var folder in Folders)
            {
                var full = Path.Combine(folder, path);
                var directory = Path.GetDirectoryName(full);
                if (directory == null || !Directory.Exists(directory)) continue;
                var file = Directory.GetFiles(directory, Path.GetFileName(full) + ".*").FirstOrDefault(f => !f.EndsWith(".meta"));
                if (file != null) return file;
            }
            return null;
        }

        public static Object Load(string path) => Load(path, typeof(Object));

        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;

        public static Object Load(string path, Type systemTypeInstance)
        {
            var file = FindFile(path);
            var name = path.Split('/').Last();
            if (file != null && (systemTypeInstance == typeof(Object) || systemTypeInstance == typeof(TextAsset)))
                return new TextAsset(File.ReadAllBytes(file)) { name = name };
            if (systemTypeInstance == typeof(Object) || systemTypeInstance == typeof(GameObject))
                return LoadPrefab(path);
            if (typeof(Component).IsAssignableFrom(systemTypeInstance))
                return LoadPrefab(path).GetComponent(systemTypeInstance);
            if (systemTypeInstance == typeof(TextAsset) || systemTypeInstance.IsAbstract) return null;
            var placeholder = (Object)Activator.CreateInstance(systemTypeInstance, true);
            placeholder.name = name;
            return placeholder;
        }

        private static GameObject LoadPrefab(string path)
        {
            if (!PrefabCache.TryGetValue(path, out var prefab) || prefab == null)
                PrefabCache[path] = prefab = Prefabs.BuildPrefab(path);
            return prefab;
        }

        /// <summary>No art files exist here: a sheet of art holds blank placeholders, as many as a list of art gets.</summary>
        public static T[] LoadAll<T>(string path) where T : Object
        {
            if (typeof(T) == typeof(TextAsset))
            {
                var one = Load<T>(path);
                return one == null ? new T[0] : new[] { one };
            }
            return Enumerable.Range(0, Hosting.Prefabs.ArtCount).Select(i => Load<T>(path + "_" + i)).Where(a => a != null).ToArray();
        }

        public static ResourceRequest LoadAsync<T>(string path) where T : Object
        {
            var request = new ResourceRequest { asset = Load<T>(path) };
            request.Complete();
            return request;
        }

        public static AsyncOperation UnloadUnusedAssets()
        {
            var operation = new AsyncOperation();
            operation.Complete();
            return operation;
        }
    }

    public class ResourceRequest : AsyncOperation
    {
        public Object asset { get; internal set; }
    }

    /// <summary>Text or bytes of a resource file.</summary>
    public class TextAsset : Object
    {
        private readonly byte[] _bytes;

        public TextAsset() : this(new byte[0]) { }

        public TextAsset(string text) : this(System.Text.Encoding.UTF8.GetBytes(text)) { }

        internal TextAsset(byte[] bytes)
        {
            _bytes = bytes;
        }

        public byte[] bytes => _bytes;

        public string text => new StreamReader(new MemoryStream(_bytes), System.Text.Encoding.UTF8, true).ReadToEnd();
    }

    /// <summary>Blank art placeholders: nothing is drawn.</summary>
    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }

    public class Texture2D : Texture
    {
        public Texture2D() { }

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        /// <summary>Copies screen pixels into the texture: nothing is drawn here, so it stays blank.</summary>
        public void ReadPixels(Rect source, int destX, int destY) { }

        /// <summary>Uploads the pixels to the graphics card: there is none, nothing to do.</summary>
        public void Apply() { }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; internal set; }
        public Rect rect { get; internal set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
            => new Sprite { texture = texture, rect = rect, name = texture != null ? texture.name : string.Empty };
    }

    public class Renderer : Component
    {
        public int sortingOrder { get; set; }
        public bool enabled { get; set; } = true;
        public Material material { get; set; } = new Material();
    }

    public class Camera : Behaviour
    {
        /// <summary>The first enabled camera tagged MainCamera, or the first camera.</summary>
        public static Camera main
            => Object.FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled && c.tag == "MainCamera")
               ?? Object.FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled);

        public float depth { get; set; }

        /// <summary>An orthographic view without offset: world and screen points coincide.</summary>
        public Vector3 WorldToScreenPoint(Vector3 position) => position;

        public Vector3 ScreenToWorldPoint(Vector3 position) => position;
    }
}
