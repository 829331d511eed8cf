// Stand-in for Unity's engine: time, input, screen, camera, rendering, sound, resources, saved preferences, scenes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Time
    {
        /// <summary>The host's frame step times the current timeScale.</summary>
        public static float deltaTime => frameTime * timeScale;
        public static float timeScale { get; set; } = 1;
        internal static float frameTime;
        /// <summary>Scaled seconds since the start, for invokes and coroutines.</summary>
        internal static double now;
        internal static void Reset()
        {
            frameTime = 0;
            timeScale = 1;
            now = 0;
        }
    }

    public struct Touch
    {
        public Vector2 position;
    }

    /// <summary>The host's pointer: a press or release takes effect in the next frame.</summary>
    public static class Input
    {
        static bool held, down, up, pendingDown, pendingUp;
        static Vector2 pointer, pendingPointer;

        /// <summary>
        /// The button number is ignored in this stub, so every button reports the one pointer;
        /// Unity tracks each mouse button separately.
        /// </summary>
        public static bool GetMouseButtonDown(int button) => down;
        public static bool GetMouseButton(int button) => held;
        public static bool GetMouseButtonUp(int button) => up;
        public static Vector3 mousePosition => pointer;
        /// <summary>
        /// Any index returns the pointer in this stub, even with nothing pressed; Unity keeps a
        /// separate touch for each finger.
        /// </summary>
        public static Touch GetTouch(int index) => new Touch { position = pointer };

        internal static void Feed(bool? press, Vector2? position)
        {
            pendingPointer = position ?? pendingPointer;
            pendingDown |= press == true;
            pendingUp |= press == false;
        }
        internal static void BeginFrame()
        {
            pointer = pendingPointer;
            down = pendingDown && !held;
            up = pendingUp && (held || down);
            held = (held || down) && !pendingUp;
            pendingDown = pendingUp = false;
            if (down && UnityEngine.EventSystems.EventSystem.current)
            {
                UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(null);
            }
        }
        internal static void Reset()
        {
            held = down = up = pendingDown = pendingUp = false;
            pointer = pendingPointer = Vector2.zero;
        }
    }

    public static class Screen
    {
        public static int width { get; set; } = 1280;
        public static int height { get; set; } = 720;
    }

    public enum RuntimePlatform
    {
        WindowsPlayer,
        Android,
        IPhonePlayer
    }

    public static class Application
    {
        public static RuntimePlatform platform { get; set; } = RuntimePlatform.WindowsPlayer;
        public static string productName { get; set; } = "";
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine("log: " + message);
        /// <summary>
        /// Draws nothing in this stub; Unity draws the line in the Scene view.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end)
        {
        }
    }

    public static class Handheld
    {
        public static void Vibrate() => Console.WriteLine("device vibrates");
    }

    public class Camera : Behaviour
    {
        public float orthographicSize = 5;

        /// <summary>The enabled camera tagged MainCamera.</summary>
        public static Camera main => FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled && c.tag == "MainCamera");

        float UnitsPerPixel => 2 * orthographicSize / Screen.height;

        /// <summary>
        /// The camera's rotation is ignored in this stub; Unity's conversion follows the camera's
        /// rotation as well as its position.
        /// </summary>
        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            Vector3 c = transform.position;
            return new Vector3(c.x + (p.x - Screen.width / 2f) * UnitsPerPixel, c.y + (p.y - Screen.height / 2f) * UnitsPerPixel, c.z + p.z);
        }
        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            Vector3 c = transform.position;
            return new Vector3(Screen.width / 2f + (p.x - c.x) / UnitsPerPixel, Screen.height / 2f + (p.y - c.y) / UnitsPerPixel, p.z - c.z);
        }
    }

    public class Sprite : Object
    {
    }

    public class SpriteRenderer : Behaviour
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class RuntimeAnimatorController : Object
    {
    }

    public class Animator : Behaviour
    {
        public RuntimeAnimatorController runtimeAnimatorController;
        /// <summary>The last trigger set.</summary>
        internal string trigger;
        /// <summary>
        /// Only the name is stored in this stub; Unity's Animator uses the trigger to drive
        /// transitions in its state machine.
        /// </summary>
        public void SetTrigger(string name) => trigger = name;
    }

    public class AudioClip : Object
    {
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool isPlaying { get; private set; }
        public void Play()
        {
            isPlaying = true;
            Console.WriteLine("sound: " + clip?.name);
        }
        public void Pause() => isPlaying = false;
    }

    public static class Resources
    {
        public static T Load<T>(string path) where T : Object => EngineLoop.Resources(path).OfType<T>().FirstOrDefault();
        public static T[] LoadAll<T>(string path) where T : Object => EngineLoop.Resources(path).OfType<T>().ToArray();
    }

    /// <summary>Kept in a plain text file: PLAYER_PREFS, else prefs.txt in the working directory.</summary>
    public static class PlayerPrefs
    {
        static string loadedPath;
        static Dictionary<string, string> values;

        static Dictionary<string, string> Values()
        {
            string path = Environment.GetEnvironmentVariable("PLAYER_PREFS") ?? "prefs.txt";
            if (path != loadedPath)
            {
                loadedPath = path;
                values = File.Exists(path)
                    ? File.ReadAllLines(path).Select(l => l.Split('\t', 2)).Where(p => p.Length == 2).ToDictionary(p => p[0], p => p[1])
                    : new Dictionary<string, string>();
            }
            return values;
        }
        internal static void Reset() => loadedPath = null;

        /// <summary>
        /// Each set rewrites the whole file in this stub; Unity keeps changes in memory until
        /// PlayerPrefs.Save or quitting.
        /// </summary>
        static void Set(string key, string value)
        {
            Values()[key] = value;
            File.WriteAllLines(loadedPath, values.Select(p => p.Key + "\t" + p.Value));
        }

        public static int GetInt(string key) => Values().TryGetValue(key, out string v) && int.TryParse(v, out int i) ? i : 0;
        public static void SetInt(string key, int value) => Set(key, value.ToString());
        public static string GetString(string key) => Values().TryGetValue(key, out string v) ? v : "";
        public static void SetString(string key, string value) => Set(key, value);
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>Loads at the end of the frame.</summary>
        public static void LoadScene(int sceneBuildIndex) => EngineLoop.pendingScene = sceneBuildIndex;
    }
}
