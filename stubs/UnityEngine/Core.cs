// Plain stand-in for the game engine (not available here): values, input, settings storage,
// screen, audio, ping and logging, each keeping what is set.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x, y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z = 0)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
    }

    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a = 1)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public static Color green => new Color(0, 1, 0);
        public static Color red => new Color(1, 0, 0);
        public static Color white => new Color(1, 1, 1);
    }

    public class Sprite : Object
    {
    }

    public class CanvasGroup : MonoBehaviour
    {
        public bool blocksRaycasts { get; set; } = true;
    }

    public static class Mathf
    {
        public static float Log10(float f) => MathF.Log10(f);
    }

    public static class Random
    {
        /// <summary>
        /// An int from min up to, but not including, max.
        /// </summary>
        public static int Range(int min, int max) => System.Random.Shared.Next(min, max);
    }

    public enum KeyCode
    {
        None,
        Escape
    }

    public static class Input
    {
        private static readonly HashSet<KeyCode> s_pressed = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> s_down = new HashSet<KeyCode>();

        public static Vector3 mousePosition { get; set; }

        /// <summary>
        /// True during the frame after the key was pressed.
        /// </summary>
        public static bool GetKeyDown(KeyCode key) => s_down.Contains(key);

        public static void PressKey(KeyCode key) => s_pressed.Add(key);

        internal static void BeginFrame()
        {
            s_down.UnionWith(s_pressed);
            s_pressed.Clear();
        }

        internal static void EndFrame() => s_down.Clear();
    }

    public static class Debug
    {
        public static void Log(object message) => Console.Error.WriteLine(message);

        public static void LogError(object message) => Console.Error.WriteLine(message);
    }

    public static class Application
    {
        public static void Quit() => Engine.QuitRequested = true;
    }

    public static class GUIUtility
    {
        public static string systemCopyBuffer { get; set; } = "";
    }

    /// <summary>
    /// Kept in a JSON file; the environment variable BANG_PLAYER_PREFS may name another file, so
    /// that several clients on one machine keep their own settings.
    /// </summary>
    public static class PlayerPrefs
    {
        private static Dictionary<string, JsonElement> s_values;

        private static string FilePath =>
            Environment.GetEnvironmentVariable("BANG_PLAYER_PREFS") is { Length: > 0 } path
                ? path
                : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Bang", "PlayerPrefs.json");

        private static Dictionary<string, JsonElement> Values => s_values ??= File.Exists(FilePath)
            ? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(FilePath))
            : new Dictionary<string, JsonElement>();

        public static float GetFloat(string key, float defaultValue = 0) => Values.TryGetValue(key, out var v) ? v.GetSingle() : defaultValue;

        public static int GetInt(string key, int defaultValue = 0) => Values.TryGetValue(key, out var v) ? v.GetInt32() : defaultValue;

        public static string GetString(string key, string defaultValue = "") => Values.TryGetValue(key, out var v) ? v.GetString() : defaultValue;

        public static void SetFloat(string key, float value) => Set(key, value);

        public static void SetInt(string key, int value) => Set(key, value);

        public static void SetString(string key, string value) => Set(key, value);

        public static void DeleteKey(string key)
        {
            Values.Remove(key);
            Save();
        }

        public static void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(FilePath)));
            File.WriteAllText(FilePath, JsonSerializer.Serialize(Values));
        }

        /// <summary>
        /// Every change is written at once, as the engine writes them when the program ends.
        /// </summary>
        private static void Set<T>(string key, T value)
        {
            Values[key] = JsonSerializer.SerializeToElement(value);
            Save();
        }
    }

    public struct Resolution
    {
        public int width;
        public int height;
        public int refreshRate;
    }

    public static class Screen
    {
        public static Resolution[] resolutions { get; } =
        {
            new Resolution { width = 1280, height = 720, refreshRate = 60 },
            new Resolution { width = 1920, height = 1080, refreshRate = 60 }
        };

        public static Resolution currentResolution { get; private set; } = resolutions[1];

        public static bool fullScreen { get; set; }

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            currentResolution = new Resolution { width = width, height = height, refreshRate = currentResolution.refreshRate };
            fullScreen = fullscreen;
        }
    }

    public class Display
    {
        public static Display main { get; } = new Display();
        public int systemWidth => Screen.resolutions[^1].width;
        public int systemHeight => Screen.resolutions[^1].height;
    }

    /// <summary>
    /// A blank sound: only its length.
    /// </summary>
    public class AudioClip : Object
    {
        public float length { get; set; }
    }

    /// <summary>
    /// Plays a clip for the clip's length.
    /// </summary>
    public class AudioSource : Behaviour
    {
        private double _endsAt;

        public AudioClip clip { get; set; }
        public bool isPlaying => Engine.Clock.Elapsed.TotalSeconds < _endsAt;

        public void Play() => _endsAt = Engine.Clock.Elapsed.TotalSeconds + (clip == null ? 0 : clip.length);
    }

    /// <summary>
    /// Hands its work to System.Net.NetworkInformation.Ping.
    /// </summary>
    public sealed class Ping
    {
        private readonly System.Threading.Tasks.Task<System.Net.NetworkInformation.PingReply> _reply;

        public Ping(string address)
        {
            // Run as a task, so that an address that the Ping refuses at once (an empty one) ends as
            // no answer, as an unreachable one does.
            _reply = System.Threading.Tasks.Task.Run(() => new System.Net.NetworkInformation.Ping().SendPingAsync(address, 1000));
        }

        public bool isDone => _reply.IsCompleted;

        /// <summary>
        /// The round trip in milliseconds, or -1 when there was no answer.
        /// </summary>
        public int time => _reply.IsCompletedSuccessfully && _reply.Result.Status == System.Net.NetworkInformation.IPStatus.Success
            ? (int)_reply.Result.RoundtripTime
            : -1;
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        private readonly Dictionary<string, float> _values = new Dictionary<string, float>();

        public bool SetFloat(string name, float value)
        {
            _values[name] = value;
            return true;
        }

        public bool GetFloat(string name, out float value) => _values.TryGetValue(name, out value);
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        private static string s_pending;

        /// <summary>
        /// Builds the named scene's objects; set by the program that stands in for the player.
        /// </summary>
        public static Action<string> SceneBuilder { get; set; }

        public static string ActiveScene { get; private set; }

        /// <summary>
        /// Takes effect at the next frame: the current scene ends, but for what is kept, and the
        /// named one is built.
        /// </summary>
        public static void LoadScene(string sceneName) => s_pending = sceneName;

        internal static void LoadPendingScene()
        {
            if (s_pending == null)
                return;
            string sceneName = s_pending;
            s_pending = null;
            foreach (var root in Engine.Roots.ToArray())
                if (!Engine.Kept.Contains(root))
                    Object.Destroy(root);
            ActiveScene = sceneName;
            Engine.BeginLoading();
            SceneBuilder(sceneName);
            Engine.EndLoading();
        }
    }
}
