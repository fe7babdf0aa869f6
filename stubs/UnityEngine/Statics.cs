// Stand-in for part of Unity's UnityEngine (not the engine): Time, Input, Screen, SystemInfo,
// Resources and the raycasts. Input is fed by the host: Input.Click(go) makes the next frame a
// mouse press and release "on" that object, which the raycasts then hit. There is no keyboard.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime;
        public static float time;
    }

    public static class Input
    {
        static GameObject pendingClick, click;

        public static Vector3 mousePosition { get; private set; }

        public static bool GetKeyDown(KeyCode key) { return false; }
        public static bool GetKeyUp(KeyCode key) { return false; }
        public static bool GetMouseButtonDown(int button) { return button == 0 && click != null; }
        public static bool GetMouseButtonUp(int button) { return button == 0 && click != null; }

        /// <summary>The next frame has mouse down and up on this object; the raycasts hit its collider.</summary>
        public static void Click(GameObject go)
        {
            pendingClick = go;
            mousePosition = new Vector3(Screen.width / 2f, Screen.height / 2f, 0f);
        }

        /// <summary>The object clicked this frame, while it is alive and active.</summary>
        internal static GameObject Target { get { return click != null && click.activeInHierarchy ? click : null; } }

        internal static void BeginFrame()
        {
            click = pendingClick;
            pendingClick = null;
        }

        internal static void EndFrame() { click = null; }

        internal static void Reset()
        {
            pendingClick = click = null;
        }
    }

    public static class Screen
    {
        public static int width = 1280;
        public static int height = 720;
        public static int sleepTimeout;

        /// <summary>
        /// The "screen": the texts (Text, TextMesh, InputField) and buttons of the active objects,
        /// depth-first, indented under the object that printed above them. [Button X] can be
        /// clicked, [Button X (disabled)] not; [SpriteBtn X] is an object with a collider.
        /// </summary>
        public static string Print() { return Engine.Print(); }
    }

    public static class SystemInfo
    {
        public static string deviceUniqueIdentifier { get { return Environment.GetEnvironmentVariable("UNITY_DEVICE_ID") ?? "editor-device"; } }
        public static string deviceModel { get { return "PC"; } }
        public static string deviceName { get { return Environment.MachineName; } }
    }

    public static class Resources
    {
        internal static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();

        /// <summary>A prefab of the scene list, or null.</summary>
        public static Object Load(string path)
        {
            GameObject g;
            return prefabs.TryGetValue(path, out g) && g ? g : null;
        }

        public static Object Load(string path, Type systemTypeInstance)
        {
            Object o = Load(path);
            return o != null && systemTypeInstance.IsInstanceOfType(o) ? o : null;
        }

        public static void UnloadUnusedAssets() { }
    }

    /// <summary>A click target is hit at this distance; nothing else is ever hit.</summary>
    public static class Physics
    {
        internal const float HitDistance = 10f;

        public static bool Raycast(Ray ray, float maxDistance)
        {
            RaycastHit hit;
            return Raycast(ray, out hit, maxDistance);
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = new RaycastHit();
            GameObject g = Input.Target;
            Collider c = g != null ? g.GetComponent<Collider>() : null;
            if (c == null || maxDistance < HitDistance) return false;
            hitInfo.collider = c;
            hitInfo.distance = HitDistance;
            return true;
        }
    }

    public static class Physics2D
    {
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance)
        {
            GameObject g = Input.Target;
            return new RaycastHit2D { collider = g != null ? g.GetComponent<Collider2D>() : null };
        }
    }
}
