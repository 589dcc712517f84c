// A plain stand-in for the Unity engine, not the engine itself: only the members that the scripts in src/
// call, plus Engine, the part a host program drives (scenes, live objects, the frame step, timers).
// Nothing is rendered, no physics runs and no sound is played.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        public static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        public static List<GameObject> live = new List<GameObject>();
        public static string scene;
        public static bool quit;
        public static float time;
        static readonly List<(float due, float rate, Action act)> timers = new List<(float, float, Action)>();

        public static void After(float delay, float rate, Action act) => timers.Add((time + delay, rate, act));

        public static void Load(string name)
        {
            live = new List<GameObject>();
            timers.Clear();
            scene = name;
            scenes[name]();
        }

        // One frame: Start once, then Update, for each behaviour of an active live object; then the timers due.
        public static void Step(float dt)
        {
            Time.deltaTime = dt * Time.timeScale;
            time += Time.deltaTime;
            foreach (var g in live.ToArray())
                foreach (var b in g.GetComponents<MonoBehaviour>())
                {
                    if (!g.activeSelf || !live.Contains(g)) break;
                    if (!b.started) { b.started = true; b.Call("Start"); }
                    b.Call("Update");
                }
            for (int i = 0; i < timers.Count; i++)
            {
                var t = timers[i];
                if (t.due > time) continue;
                if (t.rate > 0) timers[i] = (t.due + t.rate, t.rate, t.act);
                else timers.RemoveAt(i--);
                t.act();
            }
            Input.keysDown.Clear();
        }
    }

    public class Object
    {
        public string name;

        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
        {
            // The copy keeps the original's name, where Unity appends (Clone).
            var g = new GameObject(original.name) { tag = original.tag, activeSelf = original.activeSelf };
            g.transform.position = position;
            g.transform.rotation = rotation;
            foreach (var c in original.components)
            {
                var copy = (Component)c.MemberwiseClone();
                copy.gameObject = g;
                g.components.Add(copy);
            }
            return g;
        }

        /// <summary>
        /// Removal here is immediate and covers GameObjects only; Unity destroys at the end of the
        /// frame and also removes a component passed to it.
        /// </summary>
        public static void Destroy(Object obj) => Engine.live.Remove(obj as GameObject);
        public static void Destroy(Object obj, float t) => Engine.After(t, 0, () => Destroy(obj));
    }

    public class GameObject : Object
    {
        public string tag = "Untagged";
        public bool activeSelf = true;
        public readonly Transform transform = new Transform();
        public readonly List<Component> components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
            Engine.live.Add(this);
        }

        public GameObject gameObject => this;
        public bool CompareTag(string t) => tag == t;
        public void SetActive(bool value) => activeSelf = value;

        public T AddComponent<T>() where T : Component, new()
        {
            var c = new T { gameObject = this };
            components.Add(c);
            return c;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        public T[] GetComponents<T>() => components.OfType<T>().ToArray();

        public void SendMessage(string method, object value)
        {
            foreach (var b in GetComponents<MonoBehaviour>()) b.Call(method, value);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject;
        public Transform transform => gameObject.transform;
        public bool CompareTag(string t) => gameObject.CompareTag(t);
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T[] GetComponents<T>() => gameObject.GetComponents<T>();
    }

    public class MonoBehaviour : Component
    {
        internal bool started;

        // Unity's messages reach private methods by name.
        internal void Call(string method, params object[] args) =>
            GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(this, args);

        public void InvokeRepeating(string methodName, float time, float repeatRate) =>
            Engine.After(time, repeatRate, () => { if (Engine.live.Contains(gameObject)) Call(methodName); });
    }

    public class Collider : Component { }
    public class Camera : Component { }
    public class Renderer : Component { public Material material; }
    public class Material : Object { }
    public class AudioClip : Object { }

    public class AudioSource : Component
    {
        bool played, paused;
        public bool isPlaying => played && !paused;
        public void Play() { played = true; paused = false; }
        public void Stop() => played = paused = false;
        public void Pause() => paused = true;
        public void UnPause() => paused = false;
        public void PlayOneShot(AudioClip clip, float volumeScale) { }
    }

    public static class AudioListener { public static float volume = 1; }

    public class Transform
    {
        public Vector3 position;
        public Quaternion rotation = Quaternion.identity;
        public void Translate(float x, float y, float z) => position = position + rotation * new Vector3(x, y, z);
        public void Rotate(float x, float y, float z) => rotation = rotation * Quaternion.Euler(x, y, z);
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
    }

    public struct Quaternion
    {
        public float x, y, z, w;
        public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
        public static Quaternion identity => new Quaternion(0, 0, 0, 1);

        // Unity turns about z, then x, then y.
        public static Quaternion Euler(float x, float y, float z) => Turn(0, 1, 0, y) * Turn(1, 0, 0, x) * Turn(0, 0, 1, z);

        static Quaternion Turn(float ax, float ay, float az, float degrees)
        {
            float h = degrees * MathF.PI / 360, s = MathF.Sin(h);
            return new Quaternion(ax * s, ay * s, az * s, MathF.Cos(h));
        }

        public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion(
            a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
            a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
            a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
            a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);

        public static Vector3 operator *(Quaternion q, Vector3 v)
        {
            var p = q * new Quaternion(v.x, v.y, v.z, 0) * new Quaternion(-q.x, -q.y, -q.z, q.w);
            return new Vector3(p.x, p.y, p.z);
        }
    }

    public static class Time
    {
        public static float timeScale = 1, deltaTime;
    }

    public enum KeyCode { Space, Escape, C, E, Q, R }

    public static class Input
    {
        public static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
        public static float horizontal;
        public static Vector3 acceleration;
        public static bool GetKeyDown(KeyCode key) => keysDown.Contains(key);
        /// <summary>
        /// Any other axis name gives 0 here, where Unity throws, and the value comes back
        /// unsmoothed, unlike Unity's GetAxis.
        /// </summary>
        public static float GetAxis(string axisName) => axisName == "Horizontal" ? horizontal : 0;
    }

    public static class Random
    {
        static readonly System.Random rng = new System.Random();
        public static int Range(int min, int max) => rng.Next(min, max);
        /// <summary>
        /// The float range here never reaches max, while Unity's float Range can return max.
        /// </summary>
        public static float Range(float min, float max) => min + (float)rng.NextDouble() * (max - min);
    }

    public static class Application
    {
        public static void Quit() => Engine.quit = true;
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>
        /// The scene is built at once, before the call returns, whereas Unity finishes loading in
        /// the next frame.
        /// </summary>
        public static void LoadScene(string sceneName) => Engine.Load(sceneName);
    }
}

namespace UnityEngine.UI
{
    public class Text : Component { public string text; }
}
