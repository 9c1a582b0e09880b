// Stand-in for the Unity engine's Resources (assets the host registers, else blank placeholders),
// PlayerPrefs (kept in a text file), Application, RuntimePlatform, Screen and Debug.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();

        // A registered GameObject becomes an asset: out of the scene, no lifecycle, not raycast.
        public static void Register(string path, Object asset)
        {
            assets[path] = asset;
            GameObject go = asset as GameObject;
            if ((object)go != null && !go.asset)
            {
                go.asset = true;
                List<Behaviour> list = new List<Behaviour>();
                go.Behaviours(list);
                Engine.Activate(list);
            }
        }

        // The registered asset, or a blank texture named after the path.
        public static Object Load(string path) => Load(path, typeof(Object));

        public static T Load<T>(string path) where T : Object
        {
            return (T)Load(path, typeof(T));
        }

        static Object Load(string path, Type type)
        {
            Object found;
            if (assets.TryGetValue(path, out found) && found && type.IsInstanceOfType(found))
            {
                return found;
            }
            // Unity's Resources.Load returns null when nothing is found at the path; this stub
            // creates, stores and returns a blank object instead.
            Object blank;
            if (type.IsAssignableFrom(typeof(Texture2D)))
            {
                blank = new Texture2D(1, 1);
            }
            else if (type == typeof(GameObject))
            {
                blank = new GameObject(path) { asset = true };
            }
            else
            {
                blank = (Object)Activator.CreateInstance(type, true);
            }
            blank.name = path;
            assets[path] = blank;
            return blank;
        }

        internal static void Clear() => assets.Clear();
    }

    // Typed values, one "key<TAB>type+value" line each (backslash escapes), written on every change.
    public static class PlayerPrefs
    {
        static string filePath = "PlayerPrefs.txt";
        static Dictionary<string, string> values;

        public static string FilePath
        {
            get { return filePath; }
            set
            {
                filePath = value;
                values = null;
            }
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            string v = Get(key, 'i');
            return v == null ? defaultValue : int.Parse(v, CultureInfo.InvariantCulture);
        }

        public static void SetInt(string key, int value) => Set(key, "i" + value.ToString(CultureInfo.InvariantCulture));

        public static float GetFloat(string key, float defaultValue = 0f)
        {
            string v = Get(key, 'f');
            return v == null ? defaultValue : float.Parse(v, CultureInfo.InvariantCulture);
        }

        public static void SetFloat(string key, float value) => Set(key, "f" + value.ToString("R", CultureInfo.InvariantCulture));

        public static string GetString(string key, string defaultValue = "") => Get(key, 's') ?? defaultValue;

        public static void SetString(string key, string value) => Set(key, "s" + value);

        public static void Save()
        {
            StringBuilder text = new StringBuilder();
            foreach (KeyValuePair<string, string> pair in Values)
            {
                text.Append(Escape(pair.Key)).Append('\t').Append(Escape(pair.Value)).Append('\n');
            }
            File.WriteAllText(filePath, text.ToString());
        }

        static Dictionary<string, string> Values
        {
            get
            {
                if (values == null)
                {
                    values = new Dictionary<string, string>();
                    if (File.Exists(filePath))
                    {
                        foreach (string line in File.ReadAllLines(filePath))
                        {
                            int tab = line.IndexOf('\t');
                            if (tab > 0)
                            {
                                values[Unescape(line.Substring(0, tab))] = Unescape(line.Substring(tab + 1));
                            }
                        }
                    }
                }
                return values;
            }
        }

        static string Get(string key, char type)
        {
            string v;
            return Values.TryGetValue(key, out v) && v.Length > 0 && v[0] == type ? v.Substring(1) : null;
        }

        static void Set(string key, string typedValue)
        {
            Values[key] = typedValue;
            // Writes the file on every set, unlike Unity, which writes PlayerPrefs to disk on Save
            // or when the application quits.
            Save();
        }

        static string Escape(string s) => s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");

        static string Unescape(string s)
        {
            StringBuilder text = new StringBuilder();
            for (int i = 0; i < s.Length; i++)
            {
                char c = s[i];
                if (c == '\\' && i + 1 < s.Length)
                {
                    c = s[++i];
                    c = c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c;
                }
                text.Append(c);
            }
            return text.ToString();
        }
    }

    public static class Application
    {
        public static bool isQuitting;

        /// <summary>
        /// Settable with an Android default, unlike Unity, where platform is read-only and reports
        /// the running platform.
        /// </summary>
        public static RuntimePlatform platform { get; set; } = RuntimePlatform.Android;

        /// <summary>
        /// Only sets the flag, unlike Unity, where Quit closes a built player.
        /// </summary>
        public static void Quit()
        {
            isQuitting = true;
        }

        // No browser: the address goes to the debug log.
        public static void OpenURL(string url) => Debug.Log("OpenURL: " + url);
    }

    public enum RuntimePlatform
    {
        OSXEditor = 0,
        WindowsPlayer = 2,
        OSXWebPlayer = 3,
        WindowsEditor = 7,
        IPhonePlayer = 8,
        Android = 11,
        FlashPlayer = 15
    }

    public static class Screen
    {
        /// <summary>
        /// Width and height are settable fixed values here, unlike Unity, where they are read-only
        /// and report the actual screen.
        /// </summary>
        public static int width { get; set; } = 720;

        public static int height { get; set; } = 1280;
    }

    public static class Debug
    {
        // Where the log lines go; Console.Out by default.
        public static Action<string> Logger = line => Console.Out.WriteLine(line);

        public static void Log(object message) => Logger(message == null ? "Null" : message.ToString());

        /// <summary>
        /// Draws nothing, unlike Unity, which draws the line in the Scene view.
        /// </summary>
        public static void DrawRay(Vector3 start, Vector3 dir, Color color)
        {
        }
    }
}
