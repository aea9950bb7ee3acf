// Stands in for Unity (not Unity): time, input, logging, the device, stored settings and levels.
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime => 0.02f;
    }

    public enum KeyCode
    {
        Mouse0 = 323
    }

    public static class Input
    {
        internal static bool _held;
        internal static int _pressFrame;
        internal static float _x;

        public static Vector3 mousePosition => new Vector3(_x, 0, 0);

        public static bool GetKey(KeyCode key)
        {
            return key == KeyCode.Mouse0 && _held;
        }

        /// <summary>
        /// True only in the frame of the press.
        /// </summary>
        public static bool GetKeyDown(KeyCode key)
        {
            return GetKey(key) && Host.Frames == _pressFrame;
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            System.Console.WriteLine(message);
        }

        // No renderer: a ray is drawn nowhere.
        public static void DrawRay(Vector3 start, Vector3 dir, Color color)
        {
        }
    }

    public static class Handheld
    {
        // No device: nothing vibrates.
        public static void Vibrate()
        {
        }
    }

    public class WaitForSeconds
    {
        internal readonly float _seconds;

        public WaitForSeconds(float seconds)
        {
            _seconds = seconds;
        }
    }

    /// <summary>
    /// Kept in PlayerPrefs.txt in the working folder, a "key TAB value" line each, so that the next
    /// start sees what this one stored.
    /// </summary>
    public static class PlayerPrefs
    {
        const string FilePath = "PlayerPrefs.txt";

        static Dictionary<string, string> Read()
        {
            var prefs = new Dictionary<string, string>();
            if (File.Exists(FilePath))
            {
                foreach (var line in File.ReadAllLines(FilePath))
                {
                    int tab = line.IndexOf('\t');
                    prefs[line.Substring(0, tab)] = line.Substring(tab + 1);
                }
            }
            return prefs;
        }

        static void Write(string key, string value)
        {
            var prefs = Read();
            prefs[key] = value;
            File.WriteAllLines(FilePath, prefs.Select(pair => pair.Key + "\t" + pair.Value));
        }

        public static int GetInt(string key)
        {
            return int.TryParse(GetString(key), out int value) ? value : 0;
        }

        public static string GetString(string key)
        {
            return Read().TryGetValue(key, out var value) ? value : "";
        }

        public static void SetInt(string key, int value)
        {
            Write(key, value.ToString());
        }

        public static void SetString(string key, string value)
        {
            Write(key, value);
        }
    }

    public static class Application
    {
        // The one scene that the host loads.
        public static int loadedLevel => 0;

        public static void LoadLevel(int index)
        {
            Host.Reload();
        }
    }
}
