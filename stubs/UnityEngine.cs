// Stand-in for the Unity engine (UnityEngine and UnityEngine.UI): only the members that src/ calls,
// plus Frame, the stand-in's own call by which a host runs one frame with the player's input.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    /// <summary>
    /// The player's input for one frame, and the lines that the frame's IMGUI drew.
    /// </summary>
    public class Frame
    {
        public static Frame Current = new Frame();
        public List<KeyCode> Held = new List<KeyCode>();
        public List<KeyCode> Released = new List<KeyCode>();
        /// <summary>
        /// Words of the control that the player clicks; the first control whose text holds them.
        /// </summary>
        public string Click;
        /// <summary>
        /// Text typed into the n-th text field of the frame, counted from 1.
        /// </summary>
        public Dictionary<int, string> Typed = new Dictionary<int, string>();
        public Vector2 Drag;
        public List<string> Drawn = new List<string>();
        internal Stack<List<string>> groups = new Stack<List<string>>();
        internal int fields;
        internal bool dragged;

        /// <summary>
        /// Runs Start once for each new behaviour, then Update and OnGUI of each live behaviour,
        /// logging what they throw as the engine does. OnGUI runs twice: once for the player's
        /// input, then once more to repaint, and Drawn holds the repaint.
        /// </summary>
        public static void Run(Frame frame)
        {
            Current = frame;
            foreach (var b in Behaviours().Where(b => !b.started))
            {
                b.started = true;
                Call(b, "Start");
            }
            foreach (var b in Behaviours())
                Call(b, "Update");
            foreach (var b in Behaviours())
                Call(b, "OnGUI");
            Current = new Frame { Held = frame.Held, Drawn = frame.Drawn };
            frame.Drawn.Clear();
            foreach (var b in Behaviours())
                Call(b, "OnGUI");
        }

        private static List<MonoBehaviour> Behaviours()
        {
            return GameObject.All.SelectMany(g => g.components).OfType<MonoBehaviour>().ToList();
        }

        internal static void Call(MonoBehaviour b, string name)
        {
            try
            {
                b.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(b, null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
        }
    }

    public class Object
    {
        /// <summary>
        /// Removes a GameObject and every object parented under it.
        /// </summary>
        public static void Destroy(Object obj)
        {
            GameObject.All.RemoveAll(g => g.IsUnder(obj));
        }

        public static void DontDestroyOnLoad(Object target)
        {
        }
    }

    public class GameObject : Object
    {
        /// <summary>
        /// The live objects of the scene.
        /// </summary>
        public static List<GameObject> All = new List<GameObject>();
        internal List<Component> components = new List<Component>();
        public Transform transform;

        public GameObject(string name, params Type[] components)
        {
            All.Add(this);
            transform = (Transform)Add(typeof(RectTransform));
            foreach (var type in components)
                (Add(type) as MonoBehaviour)?.Awake();
        }

        private Component Add(Type type)
        {
            var c = (Component)Activator.CreateInstance(type);
            c.gameObject = this;
            components.Add(c);
            return c;
        }

        public T GetComponent<T>()
        {
            return components.OfType<T>().FirstOrDefault();
        }

        internal bool IsUnder(Object obj)
        {
            for (var t = transform; t != null; t = t.parent)
                if (t.gameObject == obj)
                    return true;
            return false;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject;
    }

    public class MonoBehaviour : Component
    {
        internal bool started;

        internal void Awake()
        {
            Frame.Call(this, "Awake");
        }
    }

    public class Transform : Component
    {
        public Transform parent;

        public void SetParent(Transform parent)
        {
            this.parent = parent;
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 anchorMin, anchorMax, offsetMin, offsetMax;
    }

    public class Canvas : Component
    {
        public RenderMode renderMode;
        public int sortingOrder;
    }

    public enum RenderMode { ScreenSpaceOverlay }

    public enum KeyCode
    {
        None, A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        F1, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12, LeftControl, RightControl
    }

    public static class Input
    {
        public static bool GetKey(KeyCode key)
        {
            return Frame.Current.Held.Contains(key);
        }

        public static bool GetKeyUp(KeyCode key)
        {
            return Frame.Current.Released.Contains(key);
        }
    }

    public static class Screen
    {
        public static int width { get { return 1280; } }
        public static int height { get { return 720; } }

        public static bool lockCursor
        {
            get { return Cursor.lockState == CursorLockMode.Locked; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                Cursor.lockState = value ? CursorLockMode.Locked : CursorLockMode.None;
                Cursor.visible = !value;
            }
        }
    }

    public enum CursorLockMode { None, Locked }

    public static class Cursor
    {
        public static bool visible = true;
        public static CursorLockMode lockState = CursorLockMode.None;
    }

    public static class Time
    {
        /// <summary>
        /// Each frame of the stand-in takes a sixtieth of a second.
        /// </summary>
        public static float unscaledDeltaTime { get { return 1f / 60; } }
    }

    public static class Debug
    {
        public static void LogException(Exception exception)
        {
            Console.Error.WriteLine(exception);
        }
    }

    public static class Mathf
    {
        public static int Max(int a, int b)
        {
            return Math.Max(a, b);
        }

        public static int Abs(int value)
        {
            return Math.Abs(value);
        }
    }

    public struct Vector2
    {
        public static readonly Vector2 zero = new Vector2(0, 0);
        public float x, y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }
    }

    public struct Rect
    {
        public float x, y, width, height;

        public Rect(float x, float y, float width, float height)
        {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
        }
    }

    public struct Color
    {
        public static readonly Color white = new Color(1, 1, 1);
        public float r, g, b, a;

        public Color(float r, float g, float b, float a = 1)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }
    }

    public class Texture2D
    {
        public int width, height;

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        /// <summary>
        /// The stand-in draws text, so it keeps no pixels and has no GPU to upload them to.
        /// </summary>
        public void SetPixels(Color[] colors)
        {
        }

        public void Apply()
        {
        }
    }
}

namespace UnityEngine.UI
{
    public class GraphicRaycaster : Component
    {
    }

    public class Image : Component
    {
    }
}
