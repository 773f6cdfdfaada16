// Stand-in for the Unity engine: the frame loop, time, random numbers, input, saved preferences,
// the application and the screen. Loop and Input.SetAxis are the stand-in's own: they let a host
// (the example, the tests) begin a scene, play frames and set the mouse axes as Unity would;
// Random.InitState, as in Unity, lets a test replay the same random numbers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Loop
    {
        internal static readonly List<GameObject> rootList = new List<GameObject>();
        static readonly List<Routine> routines = new List<Routine>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        static int frame;

        record Routine(MonoBehaviour owner, IEnumerator body, int frame);

        /// <summary>The objects at the root of the scene, inactive ones included.</summary>
        public static IReadOnlyList<GameObject> roots => rootList;

        /// <summary>Begins an empty scene; the saved preferences stay.</summary>
        public static void NewScene()
        {
            rootList.Clear();
            routines.Clear();
            Camera.main = null;
            Application.hasQuit = false;
        }

        /// <summary>Plays the given seconds in frames of Time.deltaTime, or until Application.Quit.</summary>
        public static void Play(float seconds)
        {
            for (var n = (int)Math.Round(seconds / Time.deltaTime); n > 0 && !Application.hasQuit; n--)
            {
                frame++;
                var behaviours = rootList.SelectMany(Active).SelectMany(item => item.components.OfType<MonoBehaviour>()).ToList();
                foreach (var behaviour in behaviours.Where(b => !b.started && Live(b)))
                {
                    behaviour.started = true;
                    Call(behaviour, "Start");
                }
                foreach (var behaviour in behaviours.Where(b => b.started && Live(b)))
                    Call(behaviour, "Update");
                foreach (var routine in routines.Where(r => r.frame <= frame).ToList())
                    if (routines.Remove(routine) && Live(routine.owner))
                        Step(routine.owner, routine.body);
            }
        }

        static IEnumerable<GameObject> Active(GameObject item)
        {
            return item.activeSelf ? item.transform.children.SelectMany(child => Active(child.gameObject)).Prepend(item) : Enumerable.Empty<GameObject>();
        }

        static bool Live(MonoBehaviour behaviour)
        {
            return behaviour.enabled && behaviour.gameObject.activeInHierarchy && behaviour.gameObject.components.Contains(behaviour);
        }

        /// <summary>Calls the method of that name, without parameters, declared by the most derived class.</summary>
        internal static object Call(object target, string name)
        {
            var key = (target.GetType(), name);
            if (!methods.TryGetValue(key, out var method))
            {
                for (var type = key.Item1; method == null && type != null; type = type.BaseType)
                    method = type.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                methods[key] = method;
            }
            return method?.Invoke(target, BindingFlags.DoNotWrapExceptions, null, null, null);
        }

        internal static void StartCoroutine(MonoBehaviour owner, string methodName)
        {
            Step(owner, (IEnumerator)Call(owner, methodName));
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            routines.RemoveAll(routine => routine.owner == owner);
        }

        /// <summary>Runs the coroutine to its next yield and schedules the frame it goes on in.</summary>
        static void Step(MonoBehaviour owner, IEnumerator body)
        {
            if (!body.MoveNext()) return;
            var frames = body.Current is WaitForSeconds wait ? (int)Math.Ceiling(wait.seconds / Time.deltaTime - 1e-3) : 1;
            routines.Add(new Routine(owner, body, frame + Math.Max(frames, 1)));
        }
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public static class Time
    {
        public static float deltaTime => 1f / 60;
    }

    public static class Random
    {
        static System.Random random = new System.Random();

        /// <summary>Starts the numbers again from the seed, so that the same calls give the same ones.</summary>
        public static void InitState(int seed)
        {
            random = new System.Random(seed);
        }

        /// <summary>An int from min up to, not including, max.</summary>
        public static int Range(int min, int max) => random.Next(min, max);
        public static float value => (float)random.NextDouble();
    }

    public static class Input
    {
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();

        public static float GetAxis(string axisName) => axes.GetValueOrDefault(axisName);

        public static void SetAxis(string axisName, float value)
        {
            axes[axisName] = value;
        }
    }

    /// <summary>Keys live in memory; Save writes them to a file beside the program, read at the next start.</summary>
    public static class PlayerPrefs
    {
        static readonly string file = Path.Combine(AppContext.BaseDirectory, "PlayerPrefs.txt");
        static readonly Dictionary<string, int> keys = File.Exists(file)
            ? File.ReadAllLines(file).Select(line => line.Split('=')).ToDictionary(pair => pair[0], pair => int.Parse(pair[1]))
            : new Dictionary<string, int>();

        public static int GetInt(string key) => GetInt(key, 0);
        public static int GetInt(string key, int defaultValue) => keys.GetValueOrDefault(key, defaultValue);
        public static bool HasKey(string key) => keys.ContainsKey(key);

        public static void SetInt(string key, int value)
        {
            keys[key] = value;
        }

        public static void DeleteAll()
        {
            keys.Clear();
        }

        public static void Save()
        {
            File.WriteAllLines(file, keys.Select(pair => $"{pair.Key}={pair.Value}"));
        }
    }

    public static class Application
    {
        /// <summary>Set by Quit; the host's loop ends on it.</summary>
        public static bool hasQuit { get; internal set; }

        public static void OpenURL(string url)
        {
            Console.WriteLine($"OpenURL: {url}");
        }

        public static void Quit()
        {
            hasQuit = true;
        }
    }

    public static class Screen
    {
        public static int width => 1080;
        public static int height => 1920;
    }
}
