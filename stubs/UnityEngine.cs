// Stand-in for the Unity engine: only the members that the game's scripts and the example call.
// The lifecycle runs as the engine runs it; there is no renderer, camera or sound device.
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using StbImageWriteSharp;

namespace UnityEngine
{
    public class Object
    {
        public string name;

        /// <summary>
        /// Checks only for null, unlike Unity, where a destroyed object also converts to false.
        /// </summary>
        public static implicit operator bool(Object obj) { return obj is not null; }

        public static GameObject Instantiate(GameObject original)
        {
            GameObject copy = new GameObject(original.name);
            copy.SetActive(false);
            foreach (Component component in original.components)
                copy.Add((Component)component.MemberwiseClone());
            copy.SetActive(original.activeSelf);
            return copy;
        }

        /// <summary>
        /// Does nothing here, unlike Unity, which destroys the object, so "destroyed" objects still
        /// turn up in FindObjectsOfType.
        /// </summary>
        public static void Destroy(Object obj) { }

        public static T[] FindObjectsOfType<T>() where T : class
        {
            // Gives at most one component per active object, in creation order, so Last() is the
            // newest; Unity returns every active instance.
            return GameObject.all.Where(obj => obj.activeSelf).Select(obj => obj.GetComponent<T>()).Where(found => found != null).ToArray();
        }
    }

    public class Transform
    {
        public Transform parent;
    }

    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    public class GameObject : Object
    {
        internal static readonly List<GameObject> all = new List<GameObject>();
        internal readonly List<Component> components = new List<Component>();

        public Transform transform = new Transform();
        public bool activeSelf { get; private set; } = true;

        public GameObject(string name)
        {
            this.name = name;
            all.Add(this);
        }

        public T AddComponent<T>() where T : Component, new()
        {
            return (T)Add(new T());
        }

        internal Component Add(Component component)
        {
            component.gameObject = this;
            component.awoken = false;
            components.Add(component);
            if (activeSelf)
                component.Wake();
            return component;
        }

        public T GetComponent<T>() where T : class
        {
            return components.OfType<T>().FirstOrDefault();
        }

        public void SetActive(bool value)
        {
            if (activeSelf == value)
                return;
            activeSelf = value;
            foreach (Component component in components.ToList()) {
                if (value && activeSelf)
                    component.Wake();
                else if (!value && component.awoken && (component as Behaviour)?.enabled != false)
                    component.Call("OnDisable", null);
            }
        }

        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            bool received = false;
            foreach (Component component in components.ToList())
                received |= component.Call(methodName, value);
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }
    }

    public class Component : Object
    {
        internal bool awoken;

        public GameObject gameObject { get; internal set; }

        public T GetComponent<T>() where T : class { return gameObject.GetComponent<T>(); }

        public void SendMessage(string methodName, object value) { gameObject.SendMessage(methodName, value); }

        internal void Wake()
        {
            if (awoken)
                return;
            awoken = true;
            Call("Awake", null);
            // Start runs at once on activation here, unlike Unity, which runs it just before the
            // object's first Update; OnEnable is never called.
            if (gameObject.activeSelf && (this as Behaviour)?.enabled != false)
                Call("Start", null);
        }

        internal bool Call(string methodName, object value)
        {
            MethodInfo method = GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (method == null)
                return false;
            object[] args = method.GetParameters().Length == 0 ? null : new[] { value };
            method.Invoke(this, BindingFlags.DoNotWrapExceptions, null, args, null);
            return true;
        }
    }

    public class Behaviour : Component
    {
        bool isEnabled = true;

        public bool enabled
        {
            get { return isEnabled; }
            set
            {
                if (isEnabled && !value && awoken && gameObject.activeSelf)
                    Call("OnDisable", null);
                isEnabled = value;
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        // Runs the routine through at once; a realtime wait really waits.
        public void StartCoroutine(IEnumerator routine)
        {
            while (routine.MoveNext())
                if (routine.Current is WaitForSecondsRealtime wait)
                    System.Threading.Thread.Sleep((int)(wait.waitTime * 1000));
        }
    }

    public class WaitForEndOfFrame { }

    public class WaitForSecondsRealtime
    {
        public float waitTime;

        public WaitForSecondsRealtime(float time) { waitTime = time; }
    }

    public class HeaderAttribute : System.Attribute
    {
        public HeaderAttribute(string header) { }
    }

    public static class Debug
    {
        public static void Log(object message) { System.Console.WriteLine(message); }

        public static void LogError(object message) { System.Console.WriteLine("Error: " + message); }
    }

    public static class PlayerPrefs
    {
        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "playerprefs.txt"); } }

        static Dictionary<string, int> Read()
        {
            if (!File.Exists(FilePath))
                return new Dictionary<string, int>();
            return File.ReadAllLines(FilePath).Select(line => line.Split('=')).ToDictionary(pair => pair[0], pair => int.Parse(pair[1]));
        }

        public static int GetInt(string key, int defaultValue)
        {
            return Read().TryGetValue(key, out int value) ? value : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            Dictionary<string, int> prefs = Read();
            prefs[key] = value;
            File.WriteAllLines(FilePath, prefs.Select(pair => pair.Key + "=" + pair.Value));
        }

        public static void DeleteAll() { File.Delete(FilePath); }
    }

    public enum RuntimePlatform { LinuxPlayer, IPhonePlayer }

    public static class Application
    {
        static string dataPath = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData), "LabGame");

        public static string persistentDataPath
        {
            get { Directory.CreateDirectory(dataPath); return dataPath; }
            // Unity's persistentDataPath is read-only; this setter lets the tests point prefs at a
            // temporary folder.
            set { dataPath = value; }
        }

        /// <summary>
        /// Always LinuxPlayer here, whatever the real platform is.
        /// </summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
    }

    public static class Screen
    {
        public const int width = 320;
        public const int height = 240;
        public static int sleepTimeout;
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
    }

    public static class Time
    {
        public static float timeScale = 1;
    }

    public class AndroidJavaClass { }

    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        public float spatialBlend;

        public void PlayOneShot(AudioClip clip) { System.Console.WriteLine("Sound: " + clip.name); }
    }

    public enum TextureFormat { RGB24 }

    public struct Rect
    {
        public Rect(float x, float y, float width, float height) { }
    }

    public class Texture : Object { }

    public class Texture2D : Texture
    {
        readonly int width;
        readonly int height;
        readonly byte[] pixels;

        public Texture2D(int width, int height, TextureFormat format, bool mipChain)
        {
            this.width = width;
            this.height = height;
            pixels = new byte[width * height * 3];
        }

        /// <summary>
        /// ReadPixels and Apply do nothing here, unlike Unity, so EncodeToPNG writes the buffer
        /// just as the constructor allocated it.
        /// </summary>
        public void ReadPixels(Rect source, int destX, int destY) { }

        public void Apply() { }

        public byte[] EncodeToPNG()
        {
            using MemoryStream stream = new MemoryStream();
            new ImageWriter().WritePng(pixels, width, height, ColorComponents.RedGreenBlue, stream);
            return stream.ToArray();
        }
    }

    public class WebCamTexture : Texture
    {
        public bool isPlaying { get; private set; }

        public void Play() { isPlaying = true; }

        public void Stop() { isPlaying = false; }
    }
}
