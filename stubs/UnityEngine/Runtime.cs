// Stand-in for the Unity engine's runtime services (Time, Input, Touch, Debug, PlayerPrefs, WWW,
// Canvas, Application, coroutines): only the members the game, the example and the new classes call.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text.Json;

namespace UnityEngine
{
    public static class Time
    {
        /// <summary>
        /// Frames are a fixed fiftieth of a second of game time.
        /// </summary>
        public static float deltaTime
        {
            get { return 0.02f; }
        }

        public static int frameCount { get; internal set; }
    }

    public enum TouchPhase
    {
        Began,
        Moved,
        Stationary,
        Ended,
        Canceled
    }

    public struct Touch
    {
        public Vector2 position;
        public TouchPhase phase;
    }

    public static class Input
    {
        internal static readonly List<Touch> touches = new List<Touch>();

        public static int touchCount
        {
            get { return touches.Count; }
        }

        public static Touch GetTouch(int index)
        {
            return touches[index];
        }
    }

    /// <summary>
    /// The console: messages go to standard error, so standard output keeps the player's screen.
    /// </summary>
    public static class Debug
    {
        public static void Log(object message)
        {
            Console.Error.WriteLine(message);
        }

        public static void LogError(object message)
        {
            Console.Error.WriteLine("Error: " + message);
        }

        public static void LogException(Exception exception)
        {
            Console.Error.WriteLine("Exception: " + exception);
        }
    }

    /// <summary>
    /// Values are kept in a file, written on each change, so a restart keeps them.
    /// </summary>
    public static class PlayerPrefs
    {
        static string file = "playerprefs.json";
        static Dictionary<string, string> values;

        /// <summary>
        /// The file the values are kept in: a setting.
        /// </summary>
        public static string path
        {
            get { return file; }
            set
            {
                file = value;
                values = null;
            }
        }

        public static string GetString(string key)
        {
            return GetString(key, string.Empty);
        }

        public static string GetString(string key, string defaultValue)
        {
            Load();
            return values.TryGetValue(key, out var value) ? value : defaultValue;
        }

        public static void SetString(string key, string value)
        {
            Load();
            values[key] = value;
            File.WriteAllText(file, JsonSerializer.Serialize(values));
        }

        static void Load()
        {
            if (values == null)
            {
                values = File.Exists(file) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(file)) : new Dictionary<string, string>();
            }
        }
    }

    /// <summary>
    /// A real HTTP GET. The request completes when the object is made, so a coroutine that yields
    /// it resumes on the next frame with text or error set.
    /// </summary>
    public class WWW
    {
        static readonly HttpClient client = new HttpClient();

        public WWW(string url)
        {
            try
            {
                using var response = client.Send(new HttpRequestMessage(HttpMethod.Get, url));
                using var reader = new StreamReader(response.Content.ReadAsStream());
                text = reader.ReadToEnd();
                if (!response.IsSuccessStatusCode)
                {
                    error = (int)response.StatusCode + " " + response.ReasonPhrase;
                }
            }
            catch (Exception e)
            {
                error = e.Message;
            }
        }

        public string text { get; } = string.Empty;

        public string error { get; }

        public static string EscapeURL(string s)
        {
            return WebUtility.UrlEncode(s);
        }
    }

    /// <summary>
    /// Runs an IEnumerator one step a frame, after Update, while its owner is active.
    /// </summary>
    public sealed class Coroutine
    {
        static readonly List<Coroutine> running = new List<Coroutine>();

        readonly MonoBehaviour owner;
        readonly IEnumerator routine;
        int frame;

        Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            this.routine = routine;
        }

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            var coroutine = new Coroutine(owner, routine);
            if (coroutine.Step())
            {
                running.Add(coroutine);
            }
            return coroutine;
        }

        bool Step()
        {
            frame = Time.frameCount;
            try
            {
                return routine.MoveNext();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                return false;
            }
        }

        internal static void StepAll()
        {
            foreach (var coroutine in running.ToArray())
            {
                if (coroutine.frame == Time.frameCount)
                {
                    continue;
                }

                if (!coroutine.owner.gameObject.activeInHierarchy || !coroutine.Step())
                {
                    running.Remove(coroutine);
                }
            }
        }
    }

    public class Canvas : Behaviour
    {
        public static void ForceUpdateCanvases()
        {
        }
    }

    public static class Application
    {
        /// <summary>
        /// There is no browser: the address is printed.
        /// </summary>
        public static void OpenURL(string url)
        {
            Console.WriteLine("Open URL: " + url);
        }
    }
}

namespace UnityEngine.Advertisements
{
    /// <summary>
    /// Stand-in for the ad service: showing an ad prints that it was shown.
    /// </summary>
    public static class Advertisement
    {
        public static void Show()
        {
            Console.WriteLine("Ad shown");
        }
    }
}
