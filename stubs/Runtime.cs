// Stand-in for Unity's runtime services (UnityEngine): logging, camera, screen and mouse, 2D
// physics queries, sprites, resources, JSON, saved preferences, sound and particles. Nothing is
// drawn or heard; the host can print what starts playing.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message) => Engine.Log(message?.ToString());

        public static void LogWarning(object message) => Engine.Log("Warning: " + message);

        /// <summary>
        /// The context is dropped, while Unity uses it to point at the object in the editor.
        /// </summary>
        public static void LogWarning(object message, Object context) => LogWarning(message);

        /// <summary>Nothing is drawn.</summary>
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
    }

    public static class Screen
    {
        /// <summary>
        /// A fixed size, unlike Unity, where it follows the window.
        /// </summary>
        public static int width => 1920;
        public static int height => 1080;
    }

    public static class Input
    {
        internal static bool down, held, up;

        public static Vector3 mousePosition { get; internal set; }

        /// <summary>
        /// Only the left button is ever reported, while Unity also reports buttons 1 and 2.
        /// </summary>
        public static bool GetMouseButton(int button) => button == 0 && held;

        public static bool GetMouseButtonDown(int button) => button == 0 && down;

        public static bool GetMouseButtonUp(int button) => button == 0 && up;
    }

    /// <summary>An orthographic camera; the first enabled one in the scene is the main camera.</summary>
    public class Camera : Behaviour
    {
        public float orthographicSize = 5;

        /// <summary>
        /// No tag is checked, unlike Unity, which takes an enabled camera tagged MainCamera.
        /// </summary>
        public static Camera main => Engine.All<Camera>().FirstOrDefault(c => c.enabled && c.gameObject.activeInHierarchy);

        public float aspect => Screen.width / (float)Screen.height;

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            var origin = transform.position;
            return new Vector3(
                origin.x + (position.x / Screen.width - .5f) * 2 * orthographicSize * aspect,
                origin.y + (position.y / Screen.height - .5f) * 2 * orthographicSize,
                origin.z + position.z);
        }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }
    }

    public static class Physics2D
    {
        /// <summary>With a zero direction: a hit for each active collider that holds the point.</summary>
        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction)
            => Engine.All<Collider2D>().Where(c => c.Running && c.Contains(origin)).Select(c => new RaycastHit2D { collider = c }).ToArray();
    }

    public abstract class Collider2D : Behaviour
    {
        internal abstract bool Contains(Vector2 point);
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 offset;
        public Vector2 size = Vector2.one;

        /// <summary>
        /// The transform's scale and rotation are not applied, unlike Unity.
        /// </summary>
        internal override bool Contains(Vector2 point)
        {
            var min = (Vector2)transform.position + offset - size * .5f;
            return point.x >= min.x && point.x < min.x + size.x && point.y >= min.y && point.y < min.y + size.y;
        }
    }

    public class PolygonCollider2D : Collider2D
    {
        private Vector2[] points = new Vector2[0];

        /// <summary>
        /// The index is ignored, so a collider holds a single path, unlike Unity, where each index
        /// sets its own path.
        /// </summary>
        public void SetPath(int index, Vector2[] points) => this.points = points;

        internal override bool Contains(Vector2 point)
        {
            var p = point - (Vector2)transform.position;
            bool inside = false;
            for (int i = 0, j = points.Length - 1; i < points.Length; j = i++)
            {
                var (a, b) = (points[i], points[j]);
                if ((a.y > p.y) != (b.y > p.y) && p.x < (b.x - a.x) * (p.y - a.y) / (b.y - a.y) + a.x) inside = !inside;
            }
            return inside;
        }
    }

    public class Rigidbody2D : Component
    {
        public Vector2 position
        {
            get => transform.position;
            set => transform.position = new Vector3(value.x, value.y, transform.position.z);
        }

        /// <summary>
        /// The body moves at once, unlike Unity, which moves it during the next physics step.
        /// </summary>
        public void MovePosition(Vector2 position) => this.position = position;
    }

    public class Sprite : Object
    {
    }

    public class SpriteRenderer : Component
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
        public bool flipX { get; set; }
        public bool flipY { get; set; }
    }

    public class ParticleSystem : Component
    {
        public float duration = 1;
        private float startTime;

        private void Awake() => startTime = Time.time;

        /// <summary>It plays from its creation for its duration.</summary>
        public bool isPlaying => Time.time < startTime + duration;
    }

    public static class Resources
    {
        /// <summary>The folder that holds the sprites, one PNG file each.</summary>
        internal static readonly string Folder = Path.Combine(AppContext.BaseDirectory, "Resources");

        private static readonly Dictionary<string, Sprite> sprites = new Dictionary<string, Sprite>();

        public static T Load<T>(string path) where T : Object
        {
            path = path.Replace('\\', '/');
            if (Engine.resources.TryGetValue(path, out var asset)) return asset as T;
            return File.Exists(Path.Combine(Folder, path + ".png")) ? LoadSprite(path) as T : null;
        }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            var folder = Path.Combine(Folder, path.Replace('\\', '/'));
            if (!Directory.Exists(folder)) return new T[0];
            return Directory.GetFiles(folder, "*.png", SearchOption.AllDirectories)
                .Select(f => Path.GetRelativePath(Folder, f).Replace('\\', '/'))
                .OrderBy(f => f, StringComparer.Ordinal)
                .Select(f => LoadSprite(f.Substring(0, f.Length - 4)) as T)
                .Where(s => s != null)
                .ToArray();
        }

        private static Sprite LoadSprite(string path)
        {
            if (!sprites.TryGetValue(path, out var sprite))
            {
                sprites[path] = sprite = new Sprite { name = Path.GetFileName(path) };
            }
            return sprite;
        }
    }

    public static class JsonUtility
    {
        /// <summary>Fills the public and [SerializeField] fields named in the JSON, nested classes, arrays and lists included.</summary>
        public static void FromJsonOverwrite(string json, object objectToOverwrite)
            => Fill(objectToOverwrite, JsonDocument.Parse(json).RootElement);

        private static void Fill(object target, JsonElement json)
        {
            foreach (var property in json.EnumerateObject())
            {
                var field = Engine.Field(target.GetType(), property.Name);
                if (field.IsPublic || field.IsDefined(typeof(SerializeField)))
                {
                    field.SetValue(target, Read(property.Value, field.FieldType, field.GetValue(target)));
                }
            }
        }

        private static object Read(JsonElement json, Type type, object existing)
        {
            if (type.IsEnum) return Enum.Parse(type, json.ToString());
            if (type == typeof(string)) return json.GetString();
            if (type.IsPrimitive) return Convert.ChangeType(json.ToString(), type, CultureInfo.InvariantCulture);
            var items = json.ValueKind == JsonValueKind.Array ? json.EnumerateArray().ToList() : null;
            if (type.IsArray)
            {
                var array = Array.CreateInstance(type.GetElementType(), items.Count);
                for (int i = 0; i < items.Count; i++) array.SetValue(Read(items[i], type.GetElementType(), null), i);
                return array;
            }
            if (items != null)
            {
                var list = (IList)Activator.CreateInstance(type);
                foreach (var item in items) list.Add(Read(item, type.GetGenericArguments()[0], null));
                return list;
            }
            var value = existing ?? Activator.CreateInstance(type, true);
            Fill(value, json);
            return value;
        }
    }

    /// <summary>Saved floats, kept in a small file so that a run reads what an earlier one saved.</summary>
    public static class PlayerPrefs
    {
        internal static Dictionary<string, float> values;

        public static string FilePath { get; } = Path.Combine(AppContext.BaseDirectory, "playerprefs.txt");

        public static float GetFloat(string key, float defaultValue) => Values.TryGetValue(key, out var value) ? value : defaultValue;

        public static void SetFloat(string key, float value)
        {
            Values[key] = value;
            // Every set writes the file, unlike Unity, which writes saved values on
            // PlayerPrefs.Save or when the application quits.
            File.WriteAllLines(FilePath, values.Select(p => p.Key + "=" + p.Value.ToString("R", CultureInfo.InvariantCulture)));
        }

        private static Dictionary<string, float> Values
        {
            get
            {
                if (values == null)
                {
                    values = File.Exists(FilePath)
                        ? File.ReadAllLines(FilePath).Select(l => l.Split('=')).ToDictionary(p => p[0], p => float.Parse(p[1], CultureInfo.InvariantCulture))
                        : new Dictionary<string, float>();
                }
                return values;
            }
        }
    }

    public static class Application
    {
        public static void Quit() => Engine.Quit();
    }

    public class AudioClip : Object
    {
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public bool loop { get; set; }
        public bool playOnAwake { get; set; }
        public bool isPlaying { get; private set; }

        public void Play()
        {
            // isPlaying stays true until Stop, even after the point where a clip that does not
            // loop would have ended in Unity.
            isPlaying = true;
            Engine.SoundStarted?.Invoke(clip);
        }

        public void Stop() => isPlaying = false;

        public void PlayOneShot(AudioClip clip) => Engine.SoundStarted?.Invoke(clip);
    }

    public enum RuntimeInitializeLoadType
    {
        BeforeSceneLoad,
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class RuntimeInitializeOnLoadMethodAttribute : Attribute
    {
        public RuntimeInitializeOnLoadMethodAttribute(RuntimeInitializeLoadType loadType) => this.loadType = loadType;

        public RuntimeInitializeLoadType loadType { get; }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute
    {
    }

    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header) { }
    }

    public class SpaceAttribute : Attribute
    {
    }

    public class RangeAttribute : Attribute
    {
        public RangeAttribute(float min, float max) { }
    }

    public class CreateAssetMenuAttribute : Attribute
    {
        public string fileName { get; set; }
        public string menuName { get; set; }
    }
}
