// Stand-in for Unity's player loop (not the engine): the scene's root objects, the MonoBehaviour
// messages sent by reflection, coroutines, Invoke, deferred Destroy, Instantiate's deep copy, and
// the host's side: Engine.Frame, Engine.Reset, Engine.Pause, Engine.Click and the text "screen".
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine.UI;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<Transform> rootTransforms = new List<Transform>();
        internal static readonly List<Transform> templateRoots = new List<Transform>();
        static readonly List<MonoBehaviour> all = new List<MonoBehaviour>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<KeyValuePair<float, KeyValuePair<MonoBehaviour, string>>> invokes = new List<KeyValuePair<float, KeyValuePair<MonoBehaviour, string>>>();
        static readonly List<KeyValuePair<float, Object>> destroys = new List<KeyValuePair<float, Object>>();
        static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
        internal static int loading;
        internal static int frameCount;

        /// <summary>Set by Application.Quit.</summary>
        public static bool QuitRequested;

        // ---------------------------------------------------------------- host side

        /// <summary>
        /// One frame: pending Starts, Updates, coroutines, Invokes, end-of-frame coroutines, then the
        /// deferred Destroys.
        /// </summary>
        public static void Frame(float deltaTime)
        {
            frameCount++;
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            Input.BeginFrame();

            for (int pass = 0; pass < 10; pass++)
            {
                bool any = false;
                foreach (MonoBehaviour mb in all.ToArray())
                    if (mb.awoken && !mb.started && !mb.destroyed && mb.enabled && mb.go.activeInHierarchy)
                    {
                        any = true;
                        mb.started = true;
                        IEnumerator e = Send(mb, "Start") as IEnumerator;
                        if (e != null) StartCoroutine(mb, e, null);
                    }
                if (!any) break;
            }

            // Only Update goes out in this loop; Unity also sends FixedUpdate and LateUpdate every
            // frame, and this stub sends neither.
            foreach (MonoBehaviour mb in all.ToArray())
                if (mb.started && !mb.destroyed && mb.enabled && mb.go.activeInHierarchy) Send(mb, "Update");

            foreach (Coroutine co in coroutines.ToArray())
            {
                if (co.done || co.waitEndOfFrame || co.yieldedFrame >= frameCount) continue;
                if (co.owner.destroyed) { co.done = true; continue; }
                if (co.waitFor != null)
                {
                    if (!co.waitFor.done) continue;
                    co.waitFor = null;
                }
                else if (co.resumeAt >= 0f)
                {
                    if (Time.time < co.resumeAt) continue;
                    co.resumeAt = -1f;
                }
                Step(co);
            }

            var due = invokes.Where(i => i.Key <= Time.time).ToList();
            invokes.RemoveAll(i => i.Key <= Time.time);
            foreach (var i in due) if (!i.Value.Key.destroyed) Send(i.Value.Key, i.Value.Value);

            foreach (Coroutine co in coroutines.ToArray())
                if (co.waitEndOfFrame && !co.done)
                {
                    co.waitEndOfFrame = false;
                    if (co.owner.destroyed) co.done = true;
                    else Step(co);
                }

            for (int pass = 0; pass < 10; pass++)
            {
                var now = destroys.Where(d => d.Key <= Time.time).ToList();
                if (now.Count == 0) break;
                destroys.RemoveAll(d => d.Key <= Time.time);
                foreach (var d in now) DestroyNow(d.Value);
            }

            Input.EndFrame();
            all.RemoveAll(mb => mb.destroyed);
            coroutines.RemoveAll(co => co.done);
        }

        /// <summary>Drops the whole scene, the prefabs, all pending work and what PlayerPrefs holds in memory (a fresh start in one process).</summary>
        public static void Reset()
        {
            foreach (Transform t in rootTransforms.Concat(templateRoots).ToArray()) MarkDestroyed(t.go);
            rootTransforms.Clear();
            templateRoots.Clear();
            all.Clear();
            coroutines.Clear();
            invokes.Clear();
            destroys.Clear();
            Resources.prefabs.Clear();
            Input.Reset();
            Time.time = 0f;
            Time.deltaTime = 0f;
            frameCount = 0;
            loading = 0;
            QuitRequested = false;
            PlayerPrefs.Forget();
        }

        /// <summary>Sends OnApplicationPause(paused) to the active behaviours.</summary>
        public static void Pause(bool paused)
        {
            foreach (MonoBehaviour mb in all.ToArray())
                if (mb.awoken && !mb.destroyed && mb.go.activeInHierarchy) Send(mb, "OnApplicationPause", paused);
        }

        /// <summary>The n-th (from 1, in the screen's order) active object of this name that a click can
        /// reach (a Button or a collider), or null.</summary>
        public static GameObject FindClickable(string name, int n = 1)
        {
            foreach (GameObject g in Visible())
            {
                if (g.name != name) continue;
                Button b = g.GetComponent<Button>();
                if (b != null && b.enabled && Interactable(b) && --n == 0) return g;
                if (b == null && HasCollider(g) && --n == 0) return g;
            }
            return null;
        }

        /// <summary>A Button gets onClick.Invoke(); a collider gets a mouse click next frame. False when nothing matches.</summary>
        public static bool Click(string name, int n = 1)
        {
            GameObject g = FindClickable(name, n);
            if (g == null) return false;
            Button b = g.GetComponent<Button>();
            if (b != null)
            {
                try { b.onClick.Invoke(); }
                catch (Exception e) { Debug.LogException(e); }
            }
            else Input.Click(g);
            return true;
        }

        /// <summary>Types text into the visible InputField of this name (fires its onValueChanged).</summary>
        public static bool Type(string name, string text)
        {
            foreach (GameObject g in Visible())
            {
                InputField f = g.GetComponent<InputField>();
                if (g.name != name || f == null || !f.enabled) continue;
                try { f.text = text; }
                catch (Exception e) { Debug.LogException(e); }
                return true;
            }
            return false;
        }

        internal static string Print()
        {
            var sb = new StringBuilder();
            foreach (Transform t in rootTransforms.ToArray()) PrintObject(t.go, 0, sb);
            return sb.ToString();
        }

        static void PrintObject(GameObject g, int depth, StringBuilder sb)
        {
            if (!g.activeSelf || Hidden(g)) return;
            var items = new List<string>();
            Button button = g.GetComponent<Button>();
            foreach (Component c in g.components)
            {
                if (c is Button && button.enabled)
                    items.Add("[Button " + g.name + (Interactable(button) ? "" : " (disabled)") + "]");
                else if (c is Text && ((Text)c).enabled && !string.IsNullOrEmpty(((Text)c).text))
                    items.Add(Quote(((Text)c).text) + Tint(((Text)c).color));
                else if (c is TextMesh && !string.IsNullOrEmpty(((TextMesh)c).text) && g.GetComponents<Renderer>().All(r => r.enabled))
                    items.Add(Quote(((TextMesh)c).text));
                else if (c is InputField && ((InputField)c).enabled)
                    items.Add("[Input " + g.name + ": " + Quote(((InputField)c).text) + "]");
            }
            if (button == null && HasCollider(g)) items.Insert(0, "[SpriteBtn " + g.name + "]");
            if (items.Count > 0) sb.Append(' ', depth * 2).Append(string.Join(" ", items)).Append('\n');
            foreach (Transform child in g.transform.children.ToArray()) PrintObject(child.go, items.Count > 0 ? depth + 1 : depth, sb);
        }

        /// <summary>A text's colour, where it is not plain white, as " #rrggbb".</summary>
        static string Tint(Color c)
        {
            if (c.r >= 1f && c.g >= 1f && c.b >= 1f) return "";
            return string.Format(" #{0:x2}{1:x2}{2:x2}", (int)Math.Round(c.r * 255), (int)Math.Round(c.g * 255), (int)Math.Round(c.b * 255));
        }

        static string Quote(string s) { return "\"" + (s ?? "").Replace("\r", "").Replace("\n", " | ") + "\""; }

        /// <summary>A disabled Canvas or a fully transparent CanvasGroup hides the object and its children.</summary>
        static bool Hidden(GameObject g)
        {
            Canvas canvas = g.GetComponent<Canvas>();
            CanvasGroup group = g.GetComponent<CanvasGroup>();
            return (canvas != null && !canvas.enabled) || (group != null && group.enabled && group.alpha <= 0f);
        }

        /// <summary>The active, not hidden objects, depth-first in sibling order.</summary>
        static IEnumerable<GameObject> Visible()
        {
            var stack = new Stack<Transform>(rootTransforms.AsEnumerable().Reverse());
            while (stack.Count > 0)
            {
                GameObject g = stack.Pop().go;
                if (!g.activeSelf || g.destroyed || Hidden(g)) continue;
                yield return g;
                for (int i = g.transform.children.Count - 1; i >= 0; i--) stack.Push(g.transform.children[i]);
            }
        }

        static bool HasCollider(GameObject g) { return g.GetComponent<Collider>() != null || g.GetComponent<Collider2D>() != null; }

        /// <summary>interactable, and the CanvasGroups above let it be clicked.</summary>
        static bool Interactable(Button b)
        {
            if (!b.interactable) return false;
            for (Transform t = b.transform; t != null; t = t.parentT)
            {
                CanvasGroup group = t.go.GetComponent<CanvasGroup>();
                if (group == null || !group.enabled) continue;
                if (!group.interactable || !group.blocksRaycasts) return false;
                if (group.ignoreParentGroups) break;
            }
            return true;
        }

        // ---------------------------------------------------------------- scene and messages

        /// <summary>Components (or GameObjects) of active (or all) scene objects, depth-first.</summary>
        internal static IEnumerable<T> SceneObjects<T>(bool includeInactive = false) where T : Object
        {
            var stack = new Stack<Transform>(rootTransforms.AsEnumerable().Reverse());
            while (stack.Count > 0)
            {
                GameObject g = stack.Pop().go;
                if ((!g.activeSelf && !includeInactive) || g.destroyed) continue;
                if (g is T) yield return (T)(object)g;
                foreach (Component c in g.components.ToArray()) if (c is T && !c.destroyed) yield return (T)(object)c;
                for (int i = g.transform.children.Count - 1; i >= 0; i--) stack.Push(g.transform.children[i]);
            }
        }

        internal static void Added(Component c)
        {
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb == null) return;
            all.Add(mb);
            Wake(c.go, false);
        }

        internal static void ActivationChanged(GameObject g, bool was)
        {
            bool now = g.activeInHierarchy;
            if (!was && now) Wake(g, true);
            else if (was && !now) Sleep(g);
        }

        /// <summary>Awake (once) and OnEnable for the behaviours of an active object (and its children).</summary>
        internal static void Wake(GameObject g, bool children)
        {
            if (loading > 0 || !g.activeInHierarchy) return;
            foreach (MonoBehaviour mb in g.components.OfType<MonoBehaviour>().ToArray())
            {
                if (mb.destroyed) continue;
                if (!mb.awoken)
                {
                    mb.awoken = true;
                    Send(mb, "Awake");
                }
                if (mb.enabled && !mb.enabledSent && !mb.destroyed && g.activeInHierarchy)
                {
                    mb.enabledSent = true;
                    Send(mb, "OnEnable");
                }
            }
            if (children)
                foreach (Transform t in g.transform.children.ToArray())
                    if (t.go.activeSelf) Wake(t.go, true);
        }

        /// <summary>The object went inactive: its coroutines stop, as in Unity.</summary>
        static void Sleep(GameObject g)
        {
            // No OnDisable is sent when an object goes inactive here. Unity calls OnDisable on
            // each enabled behaviour of the object and of its children that were active.
            foreach (MonoBehaviour mb in g.components.OfType<MonoBehaviour>())
            {
                mb.enabledSent = false;
                foreach (Coroutine co in coroutines) if (co.owner == mb) co.done = true;
            }
            foreach (Transform t in g.transform.children.ToArray()) Sleep(t.go);
        }

        /// <summary>The message method declared on the type or a base below MonoBehaviour, any access level.</summary>
        internal static MethodInfo Find(Type type, string name, int argc)
        {
            string key = type.AssemblyQualifiedName + ":" + name + ":" + argc;
            MethodInfo m;
            lock (methods)
            {
                if (methods.TryGetValue(key, out m)) return m;
                for (Type t = type; m == null && t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
                    m = t.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                        .FirstOrDefault(x => x.Name == name && !x.IsGenericMethodDefinition && x.GetParameters().Length == argc);
                methods[key] = m;
                return m;
            }
        }

        /// <summary>Calls the message if the behaviour has it; an exception is logged and the loop goes on.</summary>
        internal static object Send(MonoBehaviour mb, string message, params object[] args)
        {
            MethodInfo m = Find(mb.GetType(), message, args.Length);
            if (m == null) return null;
            try { return m.Invoke(mb, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
            catch (Exception e) { Debug.LogException(e); }
            return null;
        }

        // ---------------------------------------------------------------- coroutines, Invoke, Destroy

        internal static Coroutine StartCoroutine(MonoBehaviour mb, IEnumerator routine, string name)
        {
            if (routine == null) { Debug.LogError("StartCoroutine: routine is null"); return null; }
            if (mb.destroyed || !mb.go.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + mb.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine { owner = mb, methodName = name };
            co.stack.Push(routine);
            coroutines.Add(co);
            Step(co);
            return co;
        }

        /// <summary>Runs the coroutine up to its next yield; a yielded IEnumerator runs nested at once.</summary>
        static void Step(Coroutine co)
        {
            while (!co.done)
            {
                IEnumerator top = co.stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); co.done = true; return; }
                if (!moved)
                {
                    co.stack.Pop();
                    if (co.stack.Count == 0) co.done = true;
                    continue;
                }
                object y = top.Current;
                co.yieldedFrame = frameCount;
                if (y is IEnumerator) { co.stack.Push((IEnumerator)y); continue; }
                if (y is WaitForSeconds) co.resumeAt = Time.time + ((WaitForSeconds)y).seconds;
                else if (y is WaitForEndOfFrame) co.waitEndOfFrame = true;
                else if (y is Coroutine && !((Coroutine)y).done) co.waitFor = (Coroutine)y;
                return;
            }
        }

        internal static void StopCoroutines(MonoBehaviour mb, string name)
        {
            foreach (Coroutine co in coroutines) if (co.owner == mb && co.methodName == name) co.done = true;
        }

        internal static void QueueInvoke(MonoBehaviour mb, string name, float time)
        {
            invokes.Add(new KeyValuePair<float, KeyValuePair<MonoBehaviour, string>>(Time.time + time, new KeyValuePair<MonoBehaviour, string>(mb, name)));
        }

        internal static void QueueDestroy(Object obj, float t)
        {
            if (ReferenceEquals(obj, null) || obj.destroyed) return;
            destroys.Add(new KeyValuePair<float, Object>(Time.time + t, obj));
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            GameObject g = obj as GameObject;
            Component c = obj as Component;
            if (g != null)
            {
                // Only OnDestroy reaches the destroyed tree here. Unity first sends OnDisable to
                // the behaviours that were enabled and active, then OnDestroy.
                SendOnDestroy(g);
                g.transform.Siblings().Remove(g.transform);
                MarkDestroyed(g);
            }
            else if (c is Transform) Debug.LogError("Can't destroy Transform component of '" + c.name + "'.");
            else if (c != null)
            {
                MonoBehaviour mb = c as MonoBehaviour;
                // A destroyed behaviour gets OnDestroy alone in this stub. Unity sends OnDisable
                // before it when the behaviour was enabled and its object active.
                if (mb != null && mb.awoken) Send(mb, "OnDestroy");
                c.destroyed = true;
                c.go.components.Remove(c);
            }
            else obj.destroyed = true;
        }

        static void SendOnDestroy(GameObject g)
        {
            foreach (MonoBehaviour mb in g.components.OfType<MonoBehaviour>().ToArray())
                if (mb.awoken && !mb.destroyed) Send(mb, "OnDestroy");
            foreach (Transform t in g.transform.children.ToArray()) SendOnDestroy(t.go);
        }

        static void MarkDestroyed(GameObject g)
        {
            g.destroyed = true;
            foreach (Component c in g.components) c.destroyed = true;
            foreach (Transform t in g.transform.children) MarkDestroyed(t.go);
        }

        // ---------------------------------------------------------------- Instantiate

        internal static Object Clone(Object original, KeyValuePair<Vector3, Quaternion>? at)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject src = original as GameObject ?? (original as Component)?.go;
            if (src == null)
            {
                // An object that is neither a GameObject nor a Component is copied shallowly here,
                // so its lists, arrays and plain class fields stay shared with the original.
                // Unity's Instantiate copies the serialized data instead.
                Object copy = (Object)typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(original, null);
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var map = new Dictionary<Object, Object>();
            GameObject root;
            loading++;
            try
            {
                root = CopyTree(src, null, map);
                foreach (var kv in map.ToArray())
                    if (kv.Key is Component) CopyFields(kv.Key, kv.Value, map, 0);
                root.name = src.name + "(Clone)";
                root.transform.position = at.HasValue ? at.Value.Key : src.transform.position;
                if (at.HasValue) root.transform.rotation = at.Value.Value;
            }
            finally { loading--; }
            Wake(root, true);
            return map[original];
        }

        static GameObject CopyTree(GameObject src, Transform parent, Dictionary<Object, Object> map)
        {
            var g = new GameObject(src.name);
            g.self = src.activeSelf;
            if (parent != null) g.transform.SetParent(parent, false);
            map[src] = g;
            map[src.transform] = g.transform;
            foreach (Component c in src.components)
            {
                if (c is Transform || c.destroyed) continue;
                Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.go = g;
                g.components.Add(copy);
                if (copy is MonoBehaviour) all.Add((MonoBehaviour)copy);
                map[c] = copy;
            }
            foreach (Transform t in src.transform.children.ToArray()) CopyTree(t.go, g.transform, map);
            return g;
        }

        /// <summary>
        /// Copies what Unity serializes: the engine components' own state, and the game's public (or
        /// [SerializeField]) fields of serializable types. References into the copied tree are remapped.
        /// </summary>
        static void CopyFields(object from, object to, Dictionary<Object, Object> map, int depth)
        {
            for (Type t = from.GetType(); t != null && t != typeof(Component) && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    if (f.IsLiteral) continue;
                    object v = f.GetValue(from);
                    if (v is Events.UnityEventBase) { CopyCalls((Events.UnityEventBase)v, f, to, map); continue; }
                    if (Engine.NonSerialized(f)) continue;
                    bool engine = f.DeclaringType.Assembly == typeof(Object).Assembly;
                    if (engine)
                    {
                        if (v is Delegate) continue;
                        f.SetValue(to, CopyValue(v, map, depth, true));
                    }
                    else if (Serialized(f))
                        f.SetValue(to, CopyValue(v, map, depth, false));
                }
        }

        /// <summary>
        /// An event of the copy keeps its own (runtime) listeners and gets the original's persistent
        /// calls, their targets remapped into the copy, as Unity does.
        /// </summary>
        static void CopyCalls(Events.UnityEventBase from, FieldInfo f, object to, Dictionary<Object, Object> map)
        {
            var ev = f.GetValue(to) as Events.UnityEventBase;
            if (ev == null) f.SetValue(to, ev = (Events.UnityEventBase)Activator.CreateInstance(from.GetType(), true));
            foreach (Events.PersistentCall p in from.persistent)
                ev.persistent.Add(new Events.PersistentCall { target = (Object)CopyValue(p.target, map, 0, true), method = p.method, args = p.args });
        }

        /// <summary>[NonSerialized] (the NotSerialized field flag, 0x80).</summary>
        internal static bool NonSerialized(FieldInfo f) { return ((int)f.Attributes & 0x80) != 0; }

        internal static bool Serialized(FieldInfo f)
        {
            if (f.IsInitOnly || Engine.NonSerialized(f)) return false;
            bool marked = f.GetCustomAttributes(true).Any(a => a.GetType().Name == "SerializeField");
            return (f.IsPublic || marked) && SerializableType(f.FieldType);
        }

        internal static bool SerializableType(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray) return t.GetArrayRank() == 1 && SerializableType(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return SerializableType(t.GetGenericArguments()[0]);
            if (t.Assembly == typeof(object).Assembly || t.IsGenericType || typeof(Delegate).IsAssignableFrom(t) || t.IsInterface || t.IsAbstract) return false;
            return t.Assembly == typeof(Object).Assembly ? t.IsValueType : t.IsDefined(typeof(SerializableAttribute), false);
        }

        static object CopyValue(object v, Dictionary<Object, Object> map, int depth, bool engine)
        {
            if (v == null) return null;
            Object o = v as Object;
            if (!ReferenceEquals(o, null)) { Object m; return map.TryGetValue(o, out m) ? m : o; }
            Type t = v.GetType();
            if (t.IsArray)
            {
                var a = (Array)v;
                var copy = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) copy.SetValue(CopyValue(a.GetValue(i), map, depth, engine), i);
                return copy;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(t);
                foreach (object x in (IList)v) list.Add(CopyValue(x, map, depth, engine));
                return list;
            }
            if (t.IsValueType || t == typeof(string) || engine || depth > 7) return v;
            object obj = Activator.CreateInstance(t, true);
            for (Type b = t; b != null && b != typeof(object); b = b.BaseType)
                foreach (FieldInfo f in b.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                    if (Serialized(f)) f.SetValue(obj, CopyValue(f.GetValue(v), map, depth + 1, false));
            return obj;
        }
    }
}
