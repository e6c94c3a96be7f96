// Stand-in for the Unity player's services: Application, Screen, Time, Input, PlayerPrefs,
// Resources, Debug, async operations and coroutine yields.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public enum RuntimePlatform { OSXPlayer, IPhonePlayer, LinuxPlayer }

    public static class Application
    {
        /// <summary>The environment variable that names the data folder.</summary>
        public const string DataPathVariable = "GAME_DATA_PATH";

        public static int targetFrameRate { get; set; }
        public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;
        public static int loadedLevel { get; internal set; }

        public static string persistentDataPath
        {
            get
            {
                var path = Environment.GetEnvironmentVariable(DataPathVariable);
                if (string.IsNullOrEmpty(path))
                {
                    path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "WordPuzzle");
                }
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static AsyncOperation LoadLevelAdditiveAsync(string levelName) => Engine.LoadSceneAsync(levelName);
    }

    public static class Screen
    {
        /// <summary>
        /// The screen size is fixed here at 1080 by 1920 and never follows a window or device,
        /// whereas Unity reports the real display.
        /// </summary>
        public static int width => 1080;
        public static int height => 1920;
    }

    public static class Time
    {
        /// <summary>
        /// Every frame is reported as one sixtieth of a second, whereas Unity measures the real
        /// time since the last frame.
        /// </summary>
        public static float deltaTime => 1f / 60f;
        public static float time { get; internal set; }
    }

    /// <summary>The pointer device, set by the host each frame.</summary>
    public static class Input
    {
        internal static bool pressed;
        public static Vector3 mousePosition { get; internal set; }
        /// <summary>
        /// Only button 0 can ever read as pressed here, while Unity reports the right and middle
        /// buttons too.
        /// </summary>
        public static bool GetMouseButton(int button) => button == 0 && pressed;
    }

    public static class PlayerPrefs
    {
        internal static Dictionary<string, int> values;

        static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt");

        static Dictionary<string, int> Values
        {
            get
            {
                if (values == null)
                {
                    values = File.Exists(FilePath)
                        ? File.ReadAllLines(FilePath).Select(l => l.Split('=')).ToDictionary(p => p[0], p => int.Parse(p[1]))
                        : new Dictionary<string, int>();
                }
                return values;
            }
        }

        public static int GetInt(string key, int defaultValue = 0) => Values.TryGetValue(key, out var v) ? v : defaultValue;
        public static void SetInt(string key, int value) => Values[key] = value;
        public static void Save() => File.WriteAllLines(FilePath, Values.Select(p => p.Key + "=" + p.Value));
    }

    public class TextAsset : Object
    {
        public string text { get; }
        public TextAsset(string text) { this.text = text; }
        public override string ToString() => text;
    }

    public class AsyncOperation
    {
        internal int doneFrame;
        internal Action complete;
        public bool isDone { get; internal set; }
    }

    public class ResourceRequest : AsyncOperation
    {
        public Object asset { get; internal set; }
    }

    /// <summary>Reads src/Resources/&lt;name&gt;.json, which the build copies beside the program.</summary>
    public static class Resources
    {
        public static ResourceRequest LoadAsync(string path)
        {
            var request = new ResourceRequest();
            return Engine.Schedule(request, 1, () =>
                request.asset = new TextAsset(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Resources", path + ".json"))) { name = path });
        }
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class Coroutine
    {
        internal bool done;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogException(Exception exception) => Console.WriteLine("Exception: " + exception);
    }
}
