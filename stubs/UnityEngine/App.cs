// Stand-in for the Unity engine's Application (persistentDataPath, identifier, platform,
// OpenURL, which the phone's OS would open: printed and kept for the host), PlayerPrefs (kept in
// a file in persistentDataPath) and Debug. Not the engine itself.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public enum RuntimePlatform { Android, IPhonePlayer }

    public static class Application
    {
        internal static string persistentDataPathField = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".config", "unity3d", "DefaultCompany", "BubbleShooter");
        public static string persistentDataPath
        {
            get { Directory.CreateDirectory(persistentDataPathField); return persistentDataPathField; }
        }
        /// <summary>
        /// Both identifier and platform are fixed values in this stub, whereas in Unity they come
        /// from the build's settings and the device the player runs on.
        /// </summary>
        public static string identifier = "com.DefaultCompany.BubbleShooter";
        public static RuntimePlatform platform = RuntimePlatform.Android;

        public static void OpenURL(string url)
        {
            Debug.Log("the OS opens " + url);
            EngineHost.OpenedUrls.Add(url);
        }
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, int> ints;
        static string FilePath => Path.Combine(Application.persistentDataPath, "playerprefs.txt");

        internal static void Reload() { ints = null; }
        static Dictionary<string, int> Ints => ints ??= File.Exists(FilePath)
            ? File.ReadAllLines(FilePath).Select(l => l.Split('=')).ToDictionary(p => p[0], p => int.Parse(p[1]))
            : new Dictionary<string, int>();

        public static int GetInt(string key, int defaultValue = 0) => Ints.TryGetValue(key, out int v) ? v : defaultValue;
        public static void SetInt(string key, int value) { Ints[key] = value; }
        public static bool HasKey(string key) => Ints.ContainsKey(key);
        public static void Save() { File.WriteAllLines(FilePath, Ints.Select(p => p.Key + "=" + p.Value)); }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.Error.WriteLine(message); }
        public static void LogError(object message) { Console.Error.WriteLine("error: " + message); }
    }
}
