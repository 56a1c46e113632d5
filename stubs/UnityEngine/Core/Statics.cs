// Stand-in for Unity's static services: Time (advanced by the player loop), Debug (to the console), Application,
// Screen (its resolution and mode kept in PlayerPrefs, as Unity's player keeps them), QualitySettings and Cursor as
// plain values, Input (fed by the host's typed commands), PlayerPrefs (kept in one file under
// Application.persistentDataPath) and Resources.Load (from the repo's Resources/ folder).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        internal static int frameCount { get; private set; }

        internal static void Advance(float dt)
        {
            deltaTime = dt;
            time += dt;
            frameCount++;
        }

        internal static void Reset()
        {
            time = deltaTime = 0f;
            frameCount = 0;
        }
    }

    public static class Debug
    {
        /// <summary>Where the log goes; the console's error stream by default, so that it stays apart from the screen.</summary>
        public static TextWriter Output = Console.Error;

        public static void Log(object message)
        {
            Output.WriteLine(message);
        }

        public static void Log(object message, Object context)
        {
            Log(message);
        }

        public static void LogWarning(object message)
        {
            Output.WriteLine("Warning: " + message);
        }

        public static void LogWarning(object message, Object context)
        {
            LogWarning(message);
        }

        public static void LogError(object message)
        {
            Output.WriteLine("Error: " + message);
        }

        public static void LogError(object message, Object context)
        {
            LogError(message);
        }

        public static void LogException(Exception exception)
        {
            Output.WriteLine("Exception: " + exception);
        }
    }

    public static class Application
    {
        public static string version
        {
            // A fixed string in this stub; Unity returns the version set in the project's player
            // settings.
            get { return "1.0.0"; }
        }

        public static bool isPlaying
        {
            get { return true; }
        }

        public static int targetFrameRate { get; set; } = -1;

        /// <summary>The folder named by LORRORA_DATA_PATH, else ~/.local/share/LorroRa.</summary>
        public static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("LORRORA_DATA_PATH");
                if (string.IsNullOrEmpty(path))
                {
                    path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".local", "share", "LorroRa");
                }
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static void Quit()
        {
            Engine.QuitRequested = true;
        }

        public static void OpenURL(string url)
        {
            // This stub only prints the link to standard output; Unity hands the link to the
            // system's default handler, such as a browser.
            Console.WriteLine("[open " + url + "]");
        }
    }

    public enum FullScreenMode
    {
        ExclusiveFullScreen,
        FullScreenWindow,
        MaximizedWindow,
        Windowed
    }

    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
        public int refreshRate { get; set; }

        public override string ToString()
        {
            return width + " x " + height + " @ " + refreshRate + "Hz";
        }
    }

    public static class Screen
    {
        // kept in the player's preferences, under the keys Unity's player uses, so they last across launches as in Unity
        public static int width
        {
            get { return PlayerPrefs.GetInt("Screenmanager Resolution Width", 1920); }
            private set { PlayerPrefs.SetInt("Screenmanager Resolution Width", value); }
        }

        public static int height
        {
            get { return PlayerPrefs.GetInt("Screenmanager Resolution Height", 1080); }
            private set { PlayerPrefs.SetInt("Screenmanager Resolution Height", value); }
        }

        public static FullScreenMode fullScreenMode
        {
            get { return (FullScreenMode)PlayerPrefs.GetInt("Screenmanager Fullscreen mode", (int)FullScreenMode.FullScreenWindow); }
            set { PlayerPrefs.SetInt("Screenmanager Fullscreen mode", (int)value); }
        }

        public static Resolution[] resolutions
        {
            get
            {
                // Two fixed modes in this stub, whatever the display; Unity lists the modes that
                // the connected monitor supports.
                return new[]
                {
                    new Resolution { width = 1280, height = 720, refreshRate = 60 },
                    new Resolution { width = 1920, height = 1080, refreshRate = 60 }
                };
            }
        }

        public static void SetResolution(int width, int height, FullScreenMode fullscreenMode)
        {
            Screen.width = width;
            Screen.height = height;
            fullScreenMode = fullscreenMode;
        }

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            SetResolution(width, height, fullscreen ? FullScreenMode.FullScreenWindow : FullScreenMode.Windowed);
        }
    }

    public static class QualitySettings
    {
        public static int vSyncCount { get; set; } = 1;
        public static int qualityLevel { get; private set; }

        public static void SetQualityLevel(int index)
        {
            qualityLevel = index;
        }

        public static void SetQualityLevel(int index, bool applyExpensiveChanges)
        {
            qualityLevel = index;
        }
    }

    public enum CursorLockMode
    {
        None,
        Locked,
        Confined
    }

    public enum CursorMode
    {
        Auto,
        ForceSoftware
    }

    public static class Cursor
    {
        public static bool visible { get; set; } = true;
        public static CursorLockMode lockState { get; set; }

        /// <summary>
        /// Does nothing in this stub; Unity replaces the cursor image with the texture, with the
        /// hotspot as its click point.
        /// </summary>
        public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode cursorMode)
        {
        }
    }

    public enum KeyCode
    {
        None = 0,
        Backspace = 8,
        Tab = 9,
        Return = 13,
        Escape = 27,
        Space = 32,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        KeypadEnter = 271,
        UpArrow = 273,
        DownArrow = 274,
        RightArrow = 275,
        LeftArrow = 276,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        LeftControl = 306,
        Mouse0 = 323, Mouse1, Mouse2,
        Joystick1Button0 = 350,
        Joystick1Button1 = 351
    }

    public static class Input
    {
        private static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> keysHeld = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> keysUp = new HashSet<KeyCode>();
        private static readonly HashSet<string> buttonsDown = new HashSet<string>();
        private static readonly HashSet<string> buttonsHeld = new HashSet<string>();
        private static readonly HashSet<string> buttonsUp = new HashSet<string>();
        private static readonly HashSet<KeyCode> keysKept = new HashSet<KeyCode>();
        private static readonly HashSet<string> buttonsKept = new HashSet<string>();
        private static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        private static string[] joysticks = new string[0];

        public static Vector3 mousePosition { get; set; }

        public static bool touchSupported
        {
            get { return false; }
        }

        public static bool anyKey
        {
            get { return keysHeld.Count > 0 || buttonsHeld.Count > 0; }
        }

        // Unity's default Input Manager: the keys that also drive these buttons and axes.
        private static readonly Dictionary<string, KeyCode> buttonKeys = new Dictionary<string, KeyCode>
        {
            { "Cancel", KeyCode.Escape }, { "Submit", KeyCode.Return }
        };
        /// <summary>
        /// Unity's default Input Manager also drives Horizontal with the A and D keys and Vertical
        /// with S and W; this stub reads only the arrow keys.
        /// </summary>
        private static readonly Dictionary<string, KeyCode[]> axisKeys = new Dictionary<string, KeyCode[]>
        {
            { "Horizontal", new[] { KeyCode.LeftArrow, KeyCode.RightArrow } }, { "Vertical", new[] { KeyCode.DownArrow, KeyCode.UpArrow } }
        };

        private static bool ByKey(string buttonName, HashSet<KeyCode> keys)
        {
            return buttonKeys.TryGetValue(buttonName, out KeyCode key) && keys.Contains(key);
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return keysDown.Contains(key);
        }

        public static bool GetKey(KeyCode key)
        {
            return keysHeld.Contains(key);
        }

        public static bool GetButtonDown(string buttonName)
        {
            return buttonsDown.Contains(buttonName) || ByKey(buttonName, keysDown);
        }

        public static bool GetButton(string buttonName)
        {
            // A name that is neither pressed nor mapped gives false here; Unity throws an
            // ArgumentException for a button that is not set up in the Input Manager.
            return buttonsHeld.Contains(buttonName) || ByKey(buttonName, keysHeld);
        }

        public static bool GetButtonUp(string buttonName)
        {
            return buttonsUp.Contains(buttonName) || ByKey(buttonName, keysUp);
        }

        public static float GetAxis(string axisName)
        {
            if (axes.TryGetValue(axisName, out float v))
            {
                return v;
            }
            // Held keys give -1, 0 or 1 at once, as Unity's GetAxisRaw would; Unity's GetAxis
            // eases keyboard input toward those values by the axis's sensitivity and gravity. An
            // unknown axis gives 0 here, where Unity throws an ArgumentException.
            return axisKeys.TryGetValue(axisName, out KeyCode[] keys) ? (keysHeld.Contains(keys[1]) ? 1f : 0f) - (keysHeld.Contains(keys[0]) ? 1f : 0f) : 0f;
        }

        public static bool GetMouseButtonDown(int button)
        {
            return keysDown.Contains(KeyCode.Mouse0 + button);
        }

        public static bool GetMouseButton(int button)
        {
            return keysHeld.Contains(KeyCode.Mouse0 + button);
        }

        public static bool GetMouseButtonUp(int button)
        {
            return keysUp.Contains(KeyCode.Mouse0 + button);
        }

        public static string[] GetJoystickNames()
        {
            return joysticks;
        }

        /// <summary>Host input: the key is down (and held) during the next frame, and up in the frame after.</summary>
        public static void PressKey(KeyCode key)
        {
            keysDown.Add(key);
            keysHeld.Add(key);
        }

        /// <summary>Host input: a virtual button of the Input Manager (Cancel, JoystickA...) pressed for the next frame.</summary>
        public static void PressButton(string buttonName)
        {
            buttonsDown.Add(buttonName);
            buttonsHeld.Add(buttonName);
        }

        /// <summary>Host input: a key (a KeyCode name) or else a button pressed next frame and held until released.</summary>
        public static void Hold(string name)
        {
            if (Enum.TryParse(name, true, out KeyCode key))
            {
                keysKept.Add(key);
                PressKey(key);
            }
            else
            {
                buttonsKept.Add(name);
                PressButton(name);
            }
        }

        /// <summary>Host input: a held key or button let go; it is up during the next frame.</summary>
        public static void Release(string name)
        {
            if (!Enum.TryParse(name, true, out KeyCode key))
            {
                buttonsKept.Remove(name);
                if (buttonsHeld.Remove(name))
                {
                    buttonsUp.Add(name);
                }
            }
            else if (keysKept.Remove(key) && keysHeld.Remove(key))
            {
                keysUp.Add(key);
            }
        }

        /// <summary>Host input: an axis value held for the next frame.</summary>
        public static void SetAxis(string axisName, float value)
        {
            axes[axisName] = value;
        }

        /// <summary>Host input: the names of the plugged joysticks.</summary>
        public static void SetJoystickNames(params string[] names)
        {
            joysticks = names;
        }

        internal static void EndFrame()
        {
            keysUp.Clear();
            keysUp.UnionWith(keysHeld.Except(keysKept));
            keysDown.Clear();
            keysHeld.IntersectWith(keysKept);
            buttonsUp.Clear();
            buttonsUp.UnionWith(buttonsHeld.Except(buttonsKept));
            buttonsDown.Clear();
            buttonsHeld.IntersectWith(buttonsKept);
            axes.Clear();
        }

        internal static void Reset()
        {
            keysKept.Clear();
            buttonsKept.Clear();
            EndFrame();
        }
    }

    public static class PlayerPrefs
    {
        private static Dictionary<string, object> values;
        private static string loadedFrom;

        /// <summary>
        /// Preferences live in one JSON file in this stub; Unity keeps them in the registry, a
        /// plist or a prefs file, depending on the platform.
        /// </summary>
        private static string FilePath
        {
            get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); }
        }

        private static Dictionary<string, object> Values
        {
            get
            {
                if (values == null || loadedFrom != FilePath)
                {
                    loadedFrom = FilePath;
                    values = new Dictionary<string, object>();
                    if (File.Exists(loadedFrom))
                    {
                        var stored = Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(loadedFrom));
                        foreach (var kv in stored)
                        {
                            values[kv.Key] = kv.Value is long l ? (object)(int)l : kv.Value is double d ? (object)(float)d : kv.Value;
                        }
                    }
                }
                return values;
            }
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            return Values.TryGetValue(key, out object v) && v is int i ? i : defaultValue;
        }

        public static string GetString(string key, string defaultValue = "")
        {
            return Values.TryGetValue(key, out object v) && v is string s ? s : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            // Each change is written to disk at once in this stub; Unity keeps changes in memory
            // until Save is called or the application quits.
            Values[key] = value;
            Save();
        }

        public static void SetString(string key, string value)
        {
            Values[key] = value;
            Save();
        }

        public static void DeleteKey(string key)
        {
            Values.Remove(key);
            Save();
        }

        public static void DeleteAll()
        {
            Values.Clear();
            Save();
        }

        public static void Save()
        {
            File.WriteAllText(FilePath, Newtonsoft.Json.JsonConvert.SerializeObject(Values));
        }
    }

    public static class Resources
    {
        private static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

        internal static void Forget()
        {
            loaded.Clear();
            JsonUtility.assetPaths.Clear();
        }

        /// <summary>The repo's Resources/ folder: LORRORA_RESOURCES, else the nearest Resources/ above the program.</summary>
        public static string Root
        {
            get
            {
                string env = Environment.GetEnvironmentVariable("LORRORA_RESOURCES");
                if (!string.IsNullOrEmpty(env))
                {
                    return env;
                }
                for (DirectoryInfo dir = new DirectoryInfo(AppContext.BaseDirectory); dir != null; dir = dir.Parent)
                {
                    string candidate = Path.Combine(dir.FullName, "Resources");
                    if (Directory.Exists(candidate) && File.Exists(Path.Combine(dir.FullName, "LorroRa.sln")))
                    {
                        return candidate;
                    }
                }
                return Path.Combine(AppContext.BaseDirectory, "Resources");
            }
        }

        public static T Load<T>(string path) where T : Object
        {
            return (T)Load(path, typeof(T));
        }

        public static Object Load(string path, Type systemTypeInstance)
        {
            string key = systemTypeInstance.Name + ":" + path;
            if (loaded.TryGetValue(key, out Object cached) && cached)
            {
                return cached;
            }
            string file = Directory.Exists(Path.GetDirectoryName(Path.Combine(Root, path)))
                ? Directory.GetFiles(Path.GetDirectoryName(Path.Combine(Root, path)), Path.GetFileName(path) + ".*").OrderBy(f => f).FirstOrDefault()
                : null;
            if (file == null)
            {
                return null;
            }
            Object asset;
            if (typeof(Sprite).IsAssignableFrom(systemTypeInstance))
            {
                // Sprites and clips are empty objects here, and the file's contents are never
                // read; Unity loads the image or audio data.
                asset = new Sprite();
            }
            else if (typeof(AudioClip).IsAssignableFrom(systemTypeInstance))
            {
                asset = new AudioClip();
            }
            else if (typeof(TextAsset).IsAssignableFrom(systemTypeInstance))
            {
                asset = new TextAsset(File.ReadAllText(file));
            }
            else if (typeof(ScriptableObject).IsAssignableFrom(systemTypeInstance))
            {
                asset = JsonUtility.LoadAsset(File.ReadAllText(file), systemTypeInstance);
            }
            else
            {
                // Any other type, such as a GameObject prefab or a Texture2D, gives null here even
                // when the file exists; Unity loads such assets.
                return null;
            }
            asset.name = Path.GetFileName(path);
            loaded[key] = asset;
            JsonUtility.assetPaths[asset] = path;
            return asset;
        }
    }
}
