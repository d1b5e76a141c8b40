// Stand-in for Unity's platform services (Input, Application, PlayerPrefs, Resources) and its
// Android bridge: not Unity. The stand-in is the Android player the game is built for; the bridge
// prints each call instead of reaching Java.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public enum KeyCode { None, Escape }

    /// <summary>The host sets the pointer and keys for one frame at a time.</summary>
    public static class Input
    {
        static bool _down, _held, _up;
        internal static KeyCode keyUp;

        public static Vector3 mousePosition { get; private set; }

        internal static void Set(Vector3 position, bool down, bool held, bool up)
        {
            mousePosition = position;
            _down = down;
            _held = held;
            _up = up;
        }

        public static bool GetMouseButtonDown(int button) { return button == 0 && _down; }
        public static bool GetMouseButton(int button) { return button == 0 && _held; }
        public static bool GetMouseButtonUp(int button) { return button == 0 && _up; }
        public static bool GetKeyUp(KeyCode key) { return key != KeyCode.None && keyUp == key; }
    }

    public enum RuntimePlatform { WindowsEditor, OSXEditor, Android, IPhonePlayer }

    public static class Application
    {
        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
        public static string loadedLevelName { get; internal set; } = string.Empty;

        /// <summary>The scene loads at the end of the frame.</summary>
        public static void LoadLevel(string name) { Player.pendingLevel = name; }

        public static void OpenURL(string url) { Console.WriteLine("[url] " + url); }
    }

    /// <summary>Kept in playerprefs.txt in the working folder: read at first use, written at each change.</summary>
    public static class PlayerPrefs
    {
        const string FileName = "playerprefs.txt";
        static Dictionary<string, int> _values;

        static Dictionary<string, int> Values
        {
            get
            {
                if (_values != null) return _values;
                _values = new Dictionary<string, int>();
                if (File.Exists(FileName))
                    foreach (string line in File.ReadAllLines(FileName))
                    {
                        int at = line.LastIndexOf('=');
                        if (at > 0 && int.TryParse(line.Substring(at + 1), out int value)) _values[line.Substring(0, at)] = value;
                    }
                return _values;
            }
        }

        internal static void Forget() { _values = null; }

        public static int GetInt(string key, int defaultValue = 0)
        {
            return Values.TryGetValue(key, out int value) ? value : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            Values[key] = value;
            Save();
        }

        public static void DeleteAll()
        {
            Values.Clear();
            Save();
        }

        static void Save() { File.WriteAllLines(FileName, _values.Select(p => p.Key + "=" + p.Value)); }
    }

    /// <summary>The art and sounds are missing: a blank placeholder of the type, named after the path.</summary>
    public static class Resources
    {
        public static Object Load(string path, Type type)
        {
            Object o = (Object)Activator.CreateInstance(type, true);
            o.name = path;
            return o;
        }
    }

    public delegate void AndroidJavaRunnable();

    /// <summary>Each call prints [android] class.method(arguments); a runnable runs at once, as the UI thread would.</summary>
    public class AndroidJavaObject
    {
        readonly string _name;

        public AndroidJavaObject(string className) { _name = className; }

        public void Call(string methodName, params object[] args) { Print(methodName, args); }

        public T GetStatic<T>(string fieldName)
        {
            Console.WriteLine("[android] " + _name + "." + fieldName);
            if (typeof(T) == typeof(AndroidJavaObject)) return (T)(object)new AndroidJavaObject(_name + "." + fieldName);
            return default(T);
        }

        public void CallStatic(string methodName, params object[] args) { Print(methodName, args); }

        /// <summary>A value asked for is the type's default.</summary>
        public T CallStatic<T>(string methodName, params object[] args)
        {
            Print(methodName, args);
            return default(T);
        }

        void Print(string methodName, object[] args)
        {
            Console.WriteLine("[android] " + _name + "." + methodName + "(" + string.Join(", ", args.Select(Format)) + ")");
            foreach (object arg in args)
                if (arg is AndroidJavaRunnable) ((AndroidJavaRunnable)arg)();
        }

        static string Format(object arg)
        {
            if (arg == null) return "null";
            if (arg is string) return "\"" + arg + "\"";
            if (arg is bool) return (bool)arg ? "true" : "false";
            if (arg is AndroidJavaObject) return ((AndroidJavaObject)arg)._name;
            if (arg is AndroidJavaRunnable) return "runnable";
            return arg.ToString();
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}
