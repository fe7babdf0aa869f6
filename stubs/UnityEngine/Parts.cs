// Stand-in for part of Unity's UnityEngine (not the engine): blank art (Sprite, Texture2D), silent
// audio, renderers, colliders, camera, canvas, WWW, the Android bridge (there is no Android here:
// it answers default) and Social.localUser, which signs in from a local profile file (GC_PROFILE, else
// stubs/GameCenterProfile.json; ProfileFile below) or fails.
using System;
using System.IO;
using System.Text;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
    public class Sprite : Object
    {
        public Texture2D texture;

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return new Sprite { texture = texture, name = texture != null ? texture.name : "" };
        }
    }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
        public FilterMode filterMode = FilterMode.Bilinear;
    }

    /// <summary>A blank image that knows its size and keeps the bytes it was given.</summary>
    public class Texture2D : Texture
    {
        byte[] data;

        public Texture2D(int width, int height) { this.width = width; this.height = height; }

        /// <summary>A tiny JPEG-framed file holding only the size (read back by LoadImage).</summary>
        public byte[] EncodeToJPG()
        {
            byte[] note = Encoding.ASCII.GetBytes("stub " + width + " " + height);
            var ms = new MemoryStream();
            ms.Write(new byte[] { 0xFF, 0xD8, 0xFF, 0xFE, (byte)((note.Length + 2) >> 8), (byte)(note.Length + 2) }, 0, 6);
            ms.Write(note, 0, note.Length);
            ms.Write(new byte[] { 0xFF, 0xD9 }, 0, 2);
            return ms.ToArray();
        }

        /// <summary>Keeps the bytes; takes the size from a PNG header, a JPEG frame or EncodeToJPG's note.</summary>
        public bool LoadImage(byte[] bytes)
        {
            if (bytes == null || bytes.Length == 0) return false;
            data = bytes;
            if (bytes.Length > 24 && bytes[0] == 0x89 && bytes[1] == (byte)'P')
            {
                width = (bytes[16] << 24) | (bytes[17] << 16) | (bytes[18] << 8) | bytes[19];
                height = (bytes[20] << 24) | (bytes[21] << 16) | (bytes[22] << 8) | bytes[23];
            }
            else if (bytes.Length > 4 && bytes[0] == 0xFF && bytes[1] == 0xD8)
            {
                int i = 2;
                while (i + 4 <= bytes.Length && bytes[i] == 0xFF)
                {
                    int marker = bytes[i + 1], len = (bytes[i + 2] << 8) | bytes[i + 3];
                    if (marker == 0xFE)
                    {
                        string[] p = Encoding.ASCII.GetString(bytes, i + 4, Math.Min(len - 2, bytes.Length - i - 4)).Split(' ');
                        int w, h;
                        if (p.Length == 3 && p[0] == "stub" && int.TryParse(p[1], out w) && int.TryParse(p[2], out h)) { width = w; height = h; }
                    }
                    else if (marker >= 0xC0 && marker <= 0xC3 && i + 9 <= bytes.Length)
                    {
                        height = (bytes[i + 5] << 8) | bytes[i + 6];
                        width = (bytes[i + 7] << 8) | bytes[i + 8];
                        break;
                    }
                    i += 2 + len;
                }
            }
            return true;
        }
    }

    public class AudioClip : Object { }

    /// <summary>Silent: nothing ever plays.</summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool isPlaying { get { return false; } }
        public void Play() { }
        public void Stop() { }
        public void PlayOneShot(AudioClip clip) { }
    }

    public class AudioListener : Behaviour
    {
        public static float volume = 1f;
    }

    /// <summary>Holds no clips: Play does nothing and answers false.</summary>
    public class Animation : Behaviour
    {
        public bool Play(string animation) { return false; }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = new Color(1f, 1f, 1f, 1f);
    }

    public class MeshRenderer : Renderer { }

    [RequireComponent(typeof(MeshRenderer))]
    public class TextMesh : Component
    {
        public string text = "";
        public Color color = new Color(1f, 1f, 1f, 1f);
        public int fontSize;
    }

    /// <summary>Hit only by the host's Input.Click on its object.</summary>
    public class Collider : Component
    {
        public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = new RaycastHit();
            if (Input.Target != gameObject || maxDistance < Physics.HitDistance) return false;
            hitInfo.collider = this;
            hitInfo.distance = Physics.HitDistance;
            return true;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 size = Vector3.one;
    }

    public class Collider2D : Behaviour { }

    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;

        /// <summary>The first camera on an active root object, or one made on demand.</summary>
        public static Camera main
        {
            get
            {
                foreach (Transform t in Engine.rootTransforms)
                {
                    Camera c = t.go.activeSelf ? t.go.GetComponent<Camera>() : null;
                    if (c != null) return c;
                }
                return new GameObject("Main Camera").AddComponent<Camera>();
            }
        }

        public Ray ScreenPointToRay(Vector3 position) { return new Ray(new Vector3(position.x, position.y, -Physics.HitDistance), Vector3.forward); }
    }

    public class Canvas : Behaviour
    {
        public static void ForceUpdateCanvases() { }
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
        public bool interactable = true;
        public bool blocksRaycasts = true;
        public bool ignoreParentGroups;
    }

    /// <summary>Downloads nothing.</summary>
    public class WWW
    {
        public WWW(string url) { this.url = url; }
        public string url { get; private set; }
        public string error { get; set; }
        public Texture2D texture { get; set; }
        public int bytesDownloaded { get; set; }
    }

    /// <summary>There is no Android here: every call answers default.</summary>
    public class AndroidJavaObject : IDisposable
    {
        public AndroidJavaObject(string className, params object[] args) { }
        public T Call<T>(string methodName, params object[] args) { return default(T); }
        public T CallStatic<T>(string methodName, params object[] args) { return default(T); }
        public T GetStatic<T>(string fieldName) { return default(T); }
        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }

    public static class Social
    {
        static readonly LocalUser user = new LocalUser();
        public static ILocalUser localUser { get { return user; } }

        /// <summary>Signs in from the Game Center profile file ({"id":..,"userName":..}), or fails.</summary>
        class LocalUser : ILocalUser
        {
            public string id { get; private set; }
            public string userName { get; private set; }
            public Texture2D image { get { return null; } }
            public bool authenticated { get; private set; }

            public void Authenticate(Action<bool> callback)
            {
                System.Text.Json.Nodes.JsonObject me = ProfileFile.Read("GC_PROFILE", "GameCenterProfile.json");
                authenticated = me != null && me["id"] != null;
                id = authenticated ? me["id"].ToString() : null;
                userName = authenticated ? (string)me["userName"] : null;
                if (callback != null) callback(authenticated);
            }
        }
    }

    /// <summary>
    /// The local profile file of a sign-in stand-in (Game Center, VK, Facebook): the file that the
    /// environment variable names, else stubs/NAME in the working folder or one above it (or above the
    /// program's folder). Null when there is none or it is not a JSON object.
    /// </summary>
    internal static class ProfileFile
    {
        public static System.Text.Json.Nodes.JsonObject Read(string variable, string name)
        {
            string path = Environment.GetEnvironmentVariable(variable);
            if (string.IsNullOrEmpty(path))
                path = Find(Directory.GetCurrentDirectory(), name) ?? Find(AppContext.BaseDirectory, name);
            if (path == null || !File.Exists(path)) return null;
            try { return System.Text.Json.Nodes.JsonNode.Parse(File.ReadAllText(path)) as System.Text.Json.Nodes.JsonObject; }
            catch (Exception e) { Debug.LogException(e); return null; }
        }

        static string Find(string dir, string name)
        {
            for (var d = new DirectoryInfo(dir); d != null; d = d.Parent)
            {
                string p = Path.Combine(d.FullName, "stubs", name);
                if (File.Exists(p)) return p;
            }
            return null;
        }
    }
}

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        string id { get; }
        string userName { get; }
        Texture2D image { get; }
        bool authenticated { get; }
        void Authenticate(Action<bool> callback);
    }
}

namespace UnityEngine.SceneManagement
{
    /// <summary>The game imports this namespace but uses nothing in it.</summary>
    internal static class SceneManagementPlaceholder { }
}
