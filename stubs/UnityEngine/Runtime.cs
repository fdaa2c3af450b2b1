// Stand-in for the Unity engine's run-time services (Time, Input, Screen, Application, Debug,
// Resources, JsonUtility, yield instructions, Camera, Physics, sprites and sound): only what the
// game's scripts call, with no device behind them. Not Unity itself.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Serialization.Metadata;

namespace UnityEngine {

    public static class Time {
        public static float deltaTime;
        public static float time;
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended }

    public struct Touch {
        public TouchPhase phase;
        public Vector2 position;
    }

    /// <summary>The touches are what the host set for the current frame.</summary>
    public static class Input {
        public static Touch[] touches = new Touch[0];
        public static int touchCount { get { return touches.Length; } }
        public static Touch GetTouch(int index) { return touches[index]; }
    }

    public static class Screen {
        /// <summary>
        /// A fixed portrait size, where Unity gives the device's screen size.
        /// </summary>
        public static int width = 1080;
        public static int height = 1920;
    }

    public static class Application {
        public static int targetFrameRate = -1;
        /// <summary>The folder in the setting GAME_SAVE_DIR, else "save" under the working folder.</summary>
        public static string persistentDataPath {
            get {
                string dir = Environment.GetEnvironmentVariable("GAME_SAVE_DIR");
                if (string.IsNullOrEmpty(dir)) dir = Path.Combine(Directory.GetCurrentDirectory(), "save");
                Directory.CreateDirectory(dir);
                return dir;
            }
        }
    }

    public static class Debug {
        /// <summary>Each line with its level, as the console shows it; the host and tests may listen.</summary>
        public static event Action<string, string> logged;
        static void Write(string level, object msg) {
            Console.WriteLine(level + ": " + msg);
            logged?.Invoke(level, msg?.ToString());
        }
        public static void Log(object msg) { Write("Log", msg); }
        public static void LogWarning(object msg) { Write("Warning", msg); }
        public static void LogError(object msg) { Write("Error", msg); }
        public static void LogException(Exception e) { Write("Exception", e); }
    }

    public class TextAsset : Object {
        public string text;
    }
    public class Sprite : Object { }
    public class AudioClip : Object { }

    /// <summary>Reads the game's Resources folder, copied beside the build's output.</summary>
    public static class Resources {
        public static string root = Path.Combine(AppContext.BaseDirectory, "Resources");

        /// <summary>
        /// Only text, sprite and sound files load, each as a new object on every call, and sprites
        /// and clips carry no data. Any other type, such as a prefab, gives null, unlike Unity,
        /// which loads prefabs and returns the same asset on each load.
        /// </summary>
        public static T Load<T>(string path) where T : Object {
            string dir = Path.GetDirectoryName(Path.Combine(root, path));
            string file = Path.GetFileName(path);
            if (!Directory.Exists(dir)) return null;
            foreach (var f in Directory.GetFiles(dir)) {
                if (Path.GetFileNameWithoutExtension(f) != file) continue;
                Object o;
                if (typeof(T) == typeof(TextAsset)) o = new TextAsset { text = File.ReadAllText(f, System.Text.Encoding.UTF8) };
                else if (typeof(T) == typeof(Sprite)) o = new Sprite();
                else if (typeof(T) == typeof(AudioClip)) o = new AudioClip();
                else return null;
                o.name = file;
                return (T)o;
            }
            return null;
        }
    }

    /// <summary>The public and [SerializeField] instance fields of [Serializable] classes, through System.Text.Json.</summary>
    public static class JsonUtility {
        static readonly JsonSerializerOptions options = new JsonSerializerOptions {
            IncludeFields = true,
            Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping,
            NumberHandling = System.Text.Json.Serialization.JsonNumberHandling.AllowNamedFloatingPointLiterals,
            TypeInfoResolver = new DefaultJsonTypeInfoResolver { Modifiers = { Fields } },
        };

        /// <summary>
        /// Private fields with [SerializeField] are neither written nor read, since the resolver
        /// offers only public fields, unlike Unity's JsonUtility.
        /// </summary>
        static void Fields(JsonTypeInfo info) {
            if (info.Kind != JsonTypeInfoKind.Object) return;
            for (int i = info.Properties.Count - 1; i >= 0; i--) {
                var f = info.Properties[i].AttributeProvider as FieldInfo;
                if (f == null || f.IsNotSerialized || !Serializable(f.FieldType)) info.Properties.RemoveAt(i);
            }
        }

        static bool Serializable(Type t) {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string)) return true;
            if (t.IsArray) return Serializable(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(t.GetGenericArguments()[0]);
            return !typeof(Object).IsAssignableFrom(t) && t.IsDefined(typeof(SerializableAttribute), false);
        }

        public static string ToJson(object obj) { return JsonSerializer.Serialize(obj, obj.GetType(), options); }
        public static T FromJson<T>(string json) { return JsonSerializer.Deserialize<T>(json, options); }
    }

    public class WaitForSeconds {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }
    public class WaitForEndOfFrame { }

    public struct Ray {
        public Vector3 origin, direction;
        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction; }
    }
    public class Collider : Component { }
    public struct RaycastHit {
        public Collider collider;
    }

    /// <summary>A ray along z hits the nearest active object whose Collider, a unit box around its position, it passes.</summary>
    public static class Physics {
        public static bool Raycast(Ray ray, out RaycastHit hit) {
            hit = new RaycastHit();
            foreach (var root in Engine.AllRoots())
                foreach (var c in root.GetComponentsInChildren<Collider>()) {
                    var d = c.transform.position - ray.origin;
                    if (c.gameObject.activeInHierarchy && Math.Abs(d.x) <= 0.5f && Math.Abs(d.y) <= 0.5f && d.z >= 0
                        && (hit.collider == null || c.transform.position.z < hit.collider.transform.position.z)) hit.collider = c;
                }
            return hit.collider != null;
        }
    }

    public class Camera : Behaviour {
        /// <summary>The first active camera of the loaded scenes.</summary>
        public static Camera main {
            // Any active camera counts, enabled or not and whatever its tag, where Unity's
            // Camera.main is the first enabled camera tagged MainCamera.
            get {
                foreach (var root in Engine.AllRoots()) {
                    var cams = root.GetComponentsInChildren<Camera>();
                    foreach (var c in cams) if (c.gameObject.activeInHierarchy) return c;
                }
                return null;
            }
        }
        public Ray ScreenPointToRay(Vector3 p) {
            return new Ray(transform.position + new Vector3((p.x - Screen.width / 2f) / 100, (p.y - Screen.height / 2f) / 100, p.z), new Vector3(0, 0, 1));
        }
        public Vector3 WorldToScreenPoint(Vector3 p) {
            var d = p - transform.position;
            return new Vector3(Screen.width / 2f + d.x * 100, Screen.height / 2f + d.y * 100, d.z);
        }
    }

    public class Renderer : Component { }
    public class SpriteRenderer : Renderer {
        public Sprite sprite;
        public Color color = Color.white;
    }

    /// <summary>No audio device: playing only marks the source as playing.</summary>
    public class AudioSource : Behaviour {
        public AudioClip clip;
        public float volume = 1;
        public bool loop, playOnAwake = true;
        bool playing;
        /// <summary>
        /// isPlaying stays true until Stop, even for a clip that is not looping, and playOnAwake
        /// never starts playback, unlike Unity.
        /// </summary>
        public bool isPlaying { get { return playing && clip != null; } }
        public void Play() { playing = true; }
        public void Stop() { playing = false; }
        /// <summary>
        /// Empty here, while Unity plays the clip from a temporary object at that point.
        /// </summary>
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position) { }
    }
}
