// Stand-in for the Unity engine (UnityEngine): Application, PlayerPrefs, scenes, Debug, Resources, LayerMask.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public enum SystemLanguage { English = 10, Russian = 30 }

    /// <summary>App state; persistentDataPath is a real folder the host may point elsewhere.</summary>
    public static class Application
    {
        static string dataPath = Path.Combine(Path.GetTempPath(), "unity-standin-data");
        /// <summary>The host may set it (the folder is created); loaded prefs are dropped so they are read from there.</summary>
        public static string persistentDataPath
        {
            get { Directory.CreateDirectory(dataPath); return dataPath; }
            // Unity's persistentDataPath has no setter. Clearing the loaded prefs here makes the
            // next PlayerPrefs call read PlayerPrefs.txt from the new folder.
            set { dataPath = value; Directory.CreateDirectory(value); PlayerPrefs.Unload(); }
        }
        public static int targetFrameRate { get; set; } = -1;
        public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;
        /// <summary>
        /// This only logs the address, while Unity opens it with the system's browser or handler.
        /// </summary>
        public static void OpenURL(string url) => Debug.Log("Application.OpenURL: " + url);
        /// <summary>
        /// This only logs, and the program keeps running, while a Unity player would close.
        /// </summary>
        public static void Quit() => Debug.Log("Application.Quit");
        public static int loadedLevel => SceneManager.GetActiveScene().buildIndex;
        public static void LoadLevel(int index) => SceneManager.LoadScene(index);
        internal static void Clear() { targetFrameRate = -1; systemLanguage = SystemLanguage.English; }
    }

    /// <summary>Saved values in memory; Save() writes persistentDataPath/PlayerPrefs.txt, read back at first use.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, object> loaded;
        static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt");
        static Dictionary<string, object> Values
        {
            get
            {
                if (loaded != null) return loaded;
                loaded = new Dictionary<string, object>();
                if (File.Exists(FilePath))
                    foreach (var line in File.ReadAllLines(FilePath))
                    {
                        var p = line.Split('\t');
                        if (p.Length != 3) continue;
                        if (p[0] == "i") loaded[p[1]] = int.Parse(p[2], CultureInfo.InvariantCulture);
                        else loaded[p[1]] = float.Parse(p[2], CultureInfo.InvariantCulture);
                    }
                return loaded;
            }
        }
        internal static void Unload() => loaded = null;

        public static int GetInt(string key, int defaultValue = 0) => Values.TryGetValue(key, out var v) && v is int i ? i : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0f) => Values.TryGetValue(key, out var v) && v is float f ? f : defaultValue;
        public static void SetInt(string key, int value) => Values[key] = value;
        public static void SetFloat(string key, float value) => Values[key] = value;
        public static bool HasKey(string key) => Values.ContainsKey(key);
        public static void DeleteKey(string key) => Values.Remove(key);
        public static void Save()
        {
            var lines = new List<string>();
            foreach (var kv in Values)
                lines.Add(kv.Value is int i ? "i\t" + kv.Key + "\t" + i.ToString(CultureInfo.InvariantCulture)
                    : "f\t" + kv.Key + "\t" + ((float)kv.Value).ToString("R", CultureInfo.InvariantCulture));
            File.WriteAllLines(FilePath, lines);
        }
    }

    /// <summary>Writes to the console and to EngineHost.Log.</summary>
    public static class Debug
    {
        static void Write(string kind, object message)
        {
            // Warnings, errors and exceptions are told apart only by this text prefix. Unity keeps
            // a log type with each message instead of adding words to it.
            var s = kind + (message == null ? "Null" : message.ToString());
            EngineHost.Log.Add(s);
            Console.WriteLine(s);
        }
        public static void Log(object message) => Write("", message);
        public static void LogWarning(object message) => Write("Warning: ", message);
        public static void LogError(object message) => Write("Error: ", message);
        public static void LogException(Exception exception) => Write("Exception: ", exception);
    }

    public static class Resources
    {
        /// <summary>
        /// Nothing is unloaded and the operation is finished at once, while Unity completes it over
        /// later frames.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() => new AsyncOperation { isDone = true };
    }

    /// <summary>A layer bit mask; layer names come from a fixed table.</summary>
    public struct LayerMask
    {
        static readonly string[] layers = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "Player", "OnlyPlayerCollision" };
        public int value;
        public static implicit operator int(LayerMask m) => m.value;
        public static implicit operator LayerMask(int v) => new LayerMask { value = v };
        public static int NameToLayer(string layerName) => string.IsNullOrEmpty(layerName) ? -1 : Array.IndexOf(layers, layerName);
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
        public int buildIndex { get; internal set; }
    }

    /// <summary>No scene files: a load (at the end of the frame) destroys the scene's objects and calls EngineHost.SceneBuilder(name).</summary>
    public static class SceneManager
    {
        static string active = "", next;
        static readonly List<AsyncOperation> ops = new List<AsyncOperation>();

        public static Scene GetActiveScene() => new Scene { name = active, buildIndex = Array.IndexOf(EngineHost.Scenes, active) };
        public static void LoadScene(string sceneName) => next = sceneName;
        /// <summary>
        /// An index outside EngineHost.Scenes becomes a scene named by the number, so index 7
        /// passes "7" to SceneBuilder. Unity logs an error for such an index and loads nothing.
        /// </summary>
        public static void LoadScene(int sceneBuildIndex) => next = NameOf(sceneBuildIndex);
        public static AsyncOperation LoadSceneAsync(string sceneName) { LoadScene(sceneName); var op = new AsyncOperation(); ops.Add(op); return op; }
        static string NameOf(int i) => i >= 0 && i < EngineHost.Scenes.Length ? EngineHost.Scenes[i] : i.ToString();

        internal static void LoadPending()
        {
            if (next == null) return;
            var n = next;
            next = null;
            foreach (var g in World.objects.ToArray()) if (!g.asset && g.transform.par is null) World.DestroyNow(g);
            active = n;
            EngineHost.SceneBuilder?.Invoke(n);
            foreach (var op in ops) op.isDone = true;
            ops.Clear();
        }
        internal static void Clear() { active = ""; next = null; ops.Clear(); }
    }
}
