// Stand-in for Unity's Camera, sprites, textures, BoxCollider2D and Resources (engine stand-in, not the real engine).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    /// <summary>An orthographic camera: it sees orthographicSize world units above and below its position, within the
    /// viewport rect (0..1 of the screen).</summary>
    public sealed class Camera : Behaviour
    {
        public bool orthographic { get; set; } = true;
        public float orthographicSize { get; set; } = 5;
        public Rect rect { get; set; } = new Rect(0, 0, 1, 1);

        /// <summary>The first active, enabled camera tagged "MainCamera".</summary>
        public static Camera main => Engine.components.OfType<Camera>().FirstOrDefault(c => c.isActiveAndEnabled && c.tag == "MainCamera");

        Rect pixelRect => new Rect(rect.x * Screen.width, rect.y * Screen.height, rect.width * Screen.width, rect.height * Screen.height);

        /// <summary>Screen pixels to world; z is the distance in front of the camera.</summary>
        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            Rect r = pixelRect;
            float halfW = orthographicSize * r.width / r.height;
            var local = new Vector3(((p.x - r.x) / r.width * 2 - 1) * halfW, ((p.y - r.y) / r.height * 2 - 1) * orthographicSize, p.z);
            return transform.position + transform.rotation * local;
        }

        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            Rect r = pixelRect;
            float halfW = orthographicSize * r.width / r.height;
            Vector3 local = Quaternion.Inverse(transform.rotation) * (p - transform.position);
            return new Vector3(r.x + (local.x / halfW + 1) / 2 * r.width, r.y + (local.y / orthographicSize + 1) / 2 * r.height, local.z);
        }
    }

    public sealed class SpriteRenderer : Component
    {
        public Sprite sprite { get; set; }
        public bool enabled { get; set; } = true;
        public int sortingOrder { get; set; }
        public string sortingLayerName { get; set; } = "Default";
    }

    public sealed class Texture2D : Object
    {
        public int width { get; }
        public int height { get; }
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
    }

    public sealed class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }

        Sprite() { }

        /// <summary>A sprite of a part of texture; pivot is relative (0.5, 0.5 is the centre).</summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) =>
            new Sprite { texture = texture, rect = rect, pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height) };
    }

    public sealed class TextAsset : Object
    {
        public string text { get; }
        public TextAsset(string text) { this.text = text; }
    }

    /// <summary>Its bounds: the box (size scaled by the transform, turned by its rotation) as a world box around the
    /// position; flat in z.</summary>
    public sealed class BoxCollider2D : Behaviour
    {
        public Vector2 size { get; set; } = Vector2.one;
        public Vector2 offset { get; set; }

        public Bounds bounds
        {
            get
            {
                Vector3 s = transform.lossyScale, p = transform.position;
                Quaternion q = transform.rotation;
                float minX = float.MaxValue, minY = float.MaxValue, maxX = float.MinValue, maxY = float.MinValue;
                foreach (var (cx, cy) in new[] { (-1, -1), (-1, 1), (1, -1), (1, 1) })
                {
                    var corner = new Vector3((offset.x + cx * size.x / 2) * s.x, (offset.y + cy * size.y / 2) * s.y, 0);
                    Vector3 w = q * corner;
                    minX = Math.Min(minX, w.x); maxX = Math.Max(maxX, w.x);
                    minY = Math.Min(minY, w.y); maxY = Math.Max(maxY, w.y);
                }
                return new Bounds(new Vector3(p.x + (minX + maxX) / 2, p.y + (minY + maxY) / 2, p.z), new Vector3(maxX - minX, maxY - minY, 0));
            }
        }
    }

    /// <summary>Assets under Host.resourcesPath: PNG files as sprites or textures (size from the PNG header), .txt files as
    /// text. Paths have no extension; a missing file gives null.</summary>
    public static class Resources
    {
        static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();

        public static T Load<T>(string path) where T : Object
        {
            string file = Path.Combine(Host.resourcesPath, path);
            if (typeof(T) == typeof(TextAsset))
                return (T)(Object)cached(file + ".txt", f => new TextAsset(File.ReadAllText(f)) { name = Path.GetFileName(path) });
            if (typeof(T) == typeof(Texture2D))
                return (T)(Object)cached(file + ".png#texture", f => readPng(f, path));
            if (typeof(T) == typeof(Sprite))
                return (T)(Object)cached(file + ".png", f =>
                {
                    Texture2D tex = Load<Texture2D>(path);
                    Sprite s = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));
                    s.name = tex.name;
                    return s;
                });
            return null;
        }

        static Object cached(string key, Func<string, Object> make)
        {
            lock (cache)
            {
                if (cache.TryGetValue(key, out Object o)) return o;
                string file = key.Split('#')[0];
                if (!File.Exists(file)) return null;
                return cache[key] = make(file);
            }
        }

        static Texture2D readPng(string file, string path)
        {
            var header = new byte[24];
            using (FileStream f = File.OpenRead(file)) f.ReadExactly(header, 0, Math.Min(24, (int)f.Length));
            int be(int i) => header[i] << 24 | header[i + 1] << 16 | header[i + 2] << 8 | header[i + 3];
            bool png = header[1] == 'P' && header[2] == 'N' && header[3] == 'G';
            return new Texture2D(png ? be(16) : 0, png ? be(20) : 0) { name = Path.GetFileName(path) };
        }

        /// <summary>Every asset of that kind directly in the folder, in name order; none gives an empty array.</summary>
        public static T[] LoadAll<T>(string folder) where T : Object
        {
            string dir = Path.Combine(Host.resourcesPath, folder);
            if (!Directory.Exists(dir)) return new T[0];
            return Directory.GetFiles(dir).Select(Path.GetFileNameWithoutExtension).Distinct().OrderBy(n => n, StringComparer.Ordinal)
                .Select(n => Load<T>(folder.TrimEnd('/') + "/" + n)).Where(a => !(a is null)).ToArray();
        }

        /// <summary>Every in-scene object or component of that type, inactive ones too (not prefabs).</summary>
        public static Object[] FindObjectsOfTypeAll(Type type)
        {
            IEnumerable<Object> all = Engine.objects.Cast<Object>().Concat(Engine.components);
            return all.Where(o => type.IsInstanceOfType(o) && !o.destroyed && (o as GameObject ?? ((Component)o).gameObject).inScene).ToArray();
        }
    }
}
