// Stand-in for Unity's scene and prefab loading (not the engine). Reads a plain scene list:
//   # comment                        (blank lines too are ignored)
//   object NAME: TypeA, TypeB        a root object of the scene with those components, in that order
//   object NAME (hidden): Types      the same, inactive: no Awake/OnEnable/Start until SetActive(true)
//   prefab NAME: TypeA, TypeB        a prefab for Resources.Load("NAME"); Instantiate copies it
//   child PATH/NAME: Types           a new object NAME under PATH, filled like a root ("(hidden)" too)
//   link PATH.Field = TARGET, ...    a public field set to objects: GameObject, Transform, a component
//                                    type (the target's first such), or a List<X>/X[] of one per target
//   set PATH.Field = VALUE           a public field or settable property: bool, int, float, enum name,
//                                    or string (the rest of the line, trimmed); null for an unset
//                                    reference; a number N for a Sprite[]: N blank sprites
//   buttons PATH: A, B               each NAME: the first descendant of PATH so named holding a Button,
//                                    else a new child with one; added to a `buttons` field (List<Button>
//                                    or Button[]) at PATH, and its onClick calls OnBtnClick("NAME") of
//                                    the first component at PATH having it
//   buttons PATH (unwired): A, B     the same without the onClick call
//   on PATH.Event = TARGETPATH.Method  the UnityEvent field/property Event calls the parameterless Method,
//                                    or Method(VALUE) with that one fixed argument, or (an event with an
//                                    argument, such as onValueChanged) Method(the event's argument)
// A PATH is a root or prefab NAME, then /child/grandchild names; Field, Event and Method belong to the
// first component on that object having them. Roots and prefabs are built and filled first (see Load),
// then the other lines run in file order. The onClick and `on` calls are persistent calls of the
// event: Instantiate copies them with the targets remapped to the copy. A bad line: FormatException.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine.Events;
using UnityEngine.UI;

namespace UnityEngine
{
    public static class SceneLoader
    {
        const BindingFlags Members = BindingFlags.Public | BindingFlags.Instance;

        /// <summary>
        /// Builds the list. For every component built, each null public field of a Unity component
        /// type gets a new child named after the field holding that component (GameObject: the child;
        /// Transform: its transform); a field of one of the game's own component types points at the
        /// first such component on its own object, else on the listed roots (a prefab's own first), else at a new child with
        /// a new one. Public arrays and lists come empty, strings "", art fields a blank asset named
        /// after the field. A `link` drops the child the filling made for that field, unless a line
        /// named it. Awake/OnEnable go to the active scene objects once all is built; prefabs get none.
        /// </summary>
        public static void Load(string text, Assembly gameAssembly) { new Build(gameAssembly).Run(text); }

        sealed class Build
        {
            readonly Assembly game;
            readonly List<KeyValuePair<GameObject, bool>> roots = new List<KeyValuePair<GameObject, bool>>();
            readonly HashSet<GameObject> made = new HashSet<GameObject>(), used = new HashSet<GameObject>();

            public Build(Assembly game) { this.game = game; }

            public void Run(string text)
            {
                var later = new List<KeyValuePair<int, string>>();
                var hidden = new List<GameObject>();
                Engine.loading++;
                try
                {
                    int lineNo = 0;
                    foreach (string raw in text.Split('\n'))
                    {
                        lineNo++;
                        string line = raw.Trim();
                        if (line.Length == 0 || line.StartsWith("#")) continue;
                        int sp = line.IndexOf(' ');
                        string kind = sp > 0 ? line.Substring(0, sp) : line;
                        if (kind == "object" || kind == "prefab")
                            At(lineNo, () =>
                            {
                                string types, head = Split(line.Substring(sp + 1), ':', out types);
                                bool hide = Flag(ref head, "(hidden)");
                                var g = new GameObject(head);
                                if (kind == "prefab")
                                {
                                    Engine.rootTransforms.Remove(g.transform);
                                    g.isTemplate = true;
                                    Engine.templateRoots.Add(g.transform);
                                    Resources.prefabs[g.name] = g;
                                }
                                AddTypes(g, types);
                                roots.Add(new KeyValuePair<GameObject, bool>(g, kind == "prefab"));
                                if (hide) hidden.Add(g);
                            });
                        else if (new[] { "child", "link", "set", "buttons", "on" }.Contains(kind))
                            later.Add(new KeyValuePair<int, string>(lineNo, line));
                        else
                            throw new FormatException("scene line " + lineNo + ": expected object, prefab, child, link, set, buttons or on");
                    }
                    foreach (var r in roots)
                        foreach (Component c in r.Key.components.ToArray())
                            Fill(c, r.Value ? r.Key : null, new List<Component>());
                    foreach (GameObject g in hidden) g.SetActive(false);
                    foreach (var l in later) At(l.Key, () => Apply(l.Value));
                }
                finally { Engine.loading--; }
                foreach (var r in roots) if (!r.Value && r.Key) Engine.Wake(r.Key, true);
            }

            static void At(int lineNo, Action a)
            {
                try { a(); }
                catch (Exception e) { throw new FormatException("scene line " + lineNo + ": " + e.Message, e); }
            }

            /// <summary>The part before sep (trimmed); rest gets what follows it.</summary>
            static string Split(string s, char sep, out string rest)
            {
                int i = s.IndexOf(sep);
                if (i < 0) throw new FormatException("'" + sep + "' expected");
                rest = s.Substring(i + 1).Trim();
                return s.Substring(0, i).Trim();
            }

            static bool Flag(ref string head, string flag)
            {
                if (!head.EndsWith(flag)) return false;
                head = head.Substring(0, head.Length - flag.Length).Trim();
                return true;
            }

            void AddTypes(GameObject g, string types)
            {
                foreach (string typeName in types.Split(',').Select(s => s.Trim()).Where(s => s.Length > 0))
                {
                    Type t = FindType(typeName, game);
                    if (t == null || !typeof(Component).IsAssignableFrom(t) || t.IsAbstract)
                        throw new FormatException("no component type " + typeName);
                    // Transform is always there; a type already added through [RequireComponent] is not added twice.
                    if (!g.components.Any(x => x.GetType() == t)) g.AddComponent(t);
                }
            }

            void Apply(string line)
            {
                int sp = line.IndexOf(' ');
                string kind = line.Substring(0, sp), rest = line.Substring(sp + 1).Trim(), name, value;
                if (kind == "child")
                {
                    string head = Split(rest, ':', out value);
                    bool hide = Flag(ref head, "(hidden)");
                    int slash = head.LastIndexOf('/');
                    if (slash < 0) throw new FormatException("expected 'child PATH/NAME: Types'");
                    GameObject parent = Resolve(head.Substring(0, slash)), g = new GameObject(head.Substring(slash + 1).Trim());
                    g.transform.SetParent(parent.transform, false);
                    used.Add(g);
                    AddTypes(g, value);
                    foreach (Component c in g.components.ToArray())
                        Fill(c, parent.Root().isTemplate ? parent.Root() : null, new List<Component>());
                    if (hide) g.SetActive(false);
                }
                else if (kind == "link")
                {
                    GameObject g = Member(rest, out name, out value);
                    Component c = g.components.FirstOrDefault(x => x.GetType().GetField(name, Members) != null);
                    if (c == null) throw new FormatException("no public field " + name + " on " + g.name);
                    FieldInfo f = c.GetType().GetField(name, Members);
                    Type t = f.FieldType, e = t.IsArray ? t.GetElementType()
                        : t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) ? t.GetGenericArguments()[0] : null;
                    GameObject[] targets = value.Split(',').Select(s => Resolve(s.Trim())).ToArray();
                    object v;
                    if (e != null)
                    {
                        Array a = Array.CreateInstance(e, targets.Length);
                        for (int i = 0; i < a.Length; i++) a.SetValue(Ref(e, targets[i]), i);
                        v = t.IsArray ? a : Activator.CreateInstance(t, a);
                    }
                    else if (targets.Length != 1) throw new FormatException(name + " takes one target");
                    else v = Ref(t, targets[0]);
                    object old = f.GetValue(c);
                    GameObject og = old as GameObject ?? (old is Component ? ((Component)old).gameObject : null);
                    f.SetValue(c, v);
                    if (og != null && made.Contains(og) && !used.Contains(og)) Engine.DestroyNow(og);
                }
                else if (kind == "set")
                {
                    GameObject g = Member(rest, out name, out value);
                    foreach (Component c in g.components)
                    {
                        FieldInfo f = c.GetType().GetField(name, Members);
                        if (f != null && (f.IsInitOnly || f.IsLiteral)) f = null;
                        PropertyInfo p = f != null ? null : c.GetType().GetProperties(Members)
                            .FirstOrDefault(x => x.Name == name && x.GetSetMethod() != null && x.GetIndexParameters().Length == 0);
                        if (f != null) f.SetValue(c, Value(f.FieldType, value));
                        else if (p != null) p.SetValue(c, Value(p.PropertyType, value));
                        else continue;
                        return;
                    }
                    throw new FormatException("no public field or property " + name + " on " + g.name);
                }
                else if (kind == "buttons")
                {
                    string head = Split(rest, ':', out value);
                    bool unwired = Flag(ref head, "(unwired)");
                    GameObject g = Resolve(head);
                    Component owner = null;
                    MethodInfo m = null;
                    foreach (Component c in g.components)
                        if (!unwired && owner == null && (m = Engine.Find(c.GetType(), "OnBtnClick", 1)) != null && m.GetParameters()[0].ParameterType == typeof(string))
                            owner = c;
                    if (!unwired && owner == null) throw new FormatException("no OnBtnClick(string) on " + g.name);
                    Component holder = g.components.FirstOrDefault(c => c.GetType().GetField("buttons", Members) is FieldInfo f
                        && (f.FieldType == typeof(Button[]) || f.FieldType == typeof(List<Button>)));
                    FieldInfo list = holder == null ? null : holder.GetType().GetField("buttons", Members);
                    foreach (string n in value.Split(',').Select(s => s.Trim()).Where(s => s.Length > 0))
                    {
                        Button b = FindButton(g.transform, n) ?? Child(g.transform, n).AddComponent<Button>();
                        Use(b.gameObject);
                        if (holder != null && list.FieldType.IsArray)
                            list.SetValue(holder, ((Button[])list.GetValue(holder) ?? new Button[0]).Concat(new[] { b }).ToArray());
                        else if (holder != null)
                        {
                            if (list.GetValue(holder) == null) list.SetValue(holder, new List<Button>());
                            ((List<Button>)list.GetValue(holder)).Add(b);
                        }
                        if (owner != null) b.onClick.persistent.Add(new PersistentCall { target = owner, method = m, args = new object[] { n } });
                    }
                }
                else // on
                {
                    GameObject g = Member(rest, out name, out value);
                    // An argument in brackets is the call's fixed argument, as the inspector sets one.
                    int open = value.IndexOf('(');
                    string arg = open < 0 ? null : value.Substring(open + 1).TrimEnd().TrimEnd(')');
                    if (open >= 0) value = value.Substring(0, open);
                    int dot = value.LastIndexOf('.');
                    if (dot < 0) throw new FormatException("expected TARGETPATH.Method");
                    GameObject tg = Resolve(value.Substring(0, dot));
                    string method = value.Substring(dot + 1).Trim();
                    UnityEventBase ev = null;
                    foreach (Component c in g.components) if (ev == null) ev = Event(c, name);
                    if (ev == null) throw new FormatException("no UnityEvent " + name + " on " + g.name);
                    MethodInfo m = null;
                    Component target = tg.components.FirstOrDefault(c => (m = Engine.Find(c.GetType(), method, arg == null ? 0 : 1)) != null);
                    // No fixed argument and no parameterless method: the event's own argument is passed.
                    bool dynamic = target == null && arg == null && !(ev is UnityEvent);
                    if (dynamic) target = tg.components.FirstOrDefault(c => (m = Engine.Find(c.GetType(), method, 1)) != null);
                    if (target == null) throw new FormatException("no method " + method + "() on " + tg.name);
                    object[] args = dynamic ? null : arg == null ? new object[0] : new[] { Value(m.GetParameters()[0].ParameterType, arg) };
                    ev.persistent.Add(new PersistentCall { target = target, method = m, args = args });
                }
            }

            /// <summary>"PATH.Member = VALUE": the object at PATH.</summary>
            GameObject Member(string rest, out string name, out string value)
            {
                string left = Split(rest, '=', out value);
                int dot = left.LastIndexOf('.');
                if (dot < 0) throw new FormatException("expected PATH.Member = VALUE");
                name = left.Substring(dot + 1).Trim();
                return Resolve(left.Substring(0, dot));
            }

            GameObject Resolve(string path)
            {
                string[] parts = path.Split('/').Select(s => s.Trim()).ToArray();
                GameObject g = roots.Select(r => r.Key).Concat(Engine.rootTransforms.Concat(Engine.templateRoots).Select(t => t.go))
                    .FirstOrDefault(x => x.name == parts[0] && !x.destroyed);
                for (int i = 1; g != null && i < parts.Length; i++)
                    g = g.transform.children.Select(t => t.go).FirstOrDefault(x => x.name == parts[i]);
                if (g == null) throw new FormatException("no object " + path);
                Use(g);
                return g;
            }

            void Use(GameObject g) { for (Transform t = g.transform; t != null; t = t.parentT) used.Add(t.go); }

            static Button FindButton(Transform t, string name)
            {
                foreach (Transform c in t.children)
                {
                    Button b = (c.go.name == name ? c.go.GetComponent<Button>() : null) ?? FindButton(c, name);
                    if (b != null) return b;
                }
                return null;
            }

            static object Ref(Type t, GameObject g)
            {
                if (t == typeof(GameObject)) return g;
                Component c = typeof(Component).IsAssignableFrom(t) ? g.components.FirstOrDefault(t.IsInstanceOfType) : null;
                if (c == null) throw new FormatException(g.name + " has no " + t.Name);
                return c;
            }

            static object Value(Type t, string s)
            {
                if (s == "null" && !t.IsValueType) return null;
                // A number of art pieces: that many blank ones, named by their index.
                if (t == typeof(Sprite[])) return Enumerable.Range(0, int.Parse(s)).Select(i => (Sprite)Asset(new Sprite(), i.ToString())).ToArray();
                if (t == typeof(string)) return s;
                if (t == typeof(bool)) return bool.Parse(s);
                if (t == typeof(int)) return int.Parse(s, CultureInfo.InvariantCulture);
                if (t == typeof(float)) return float.Parse(s, CultureInfo.InvariantCulture);
                if (t.IsEnum) return Enum.Parse(t, s);
                throw new FormatException("can't set a " + t.Name);
            }

            /// <summary>The UnityEvent in the public field or property of this name (a null field gets a new one).</summary>
            static UnityEventBase Event(Component c, string name)
            {
                FieldInfo f = c.GetType().GetField(name, Members);
                PropertyInfo p = f != null ? null : c.GetType().GetProperties(Members).FirstOrDefault(x => x.Name == name && x.GetIndexParameters().Length == 0);
                Type t = f != null ? f.FieldType : p != null ? p.PropertyType : null;
                if (t == null || !typeof(UnityEventBase).IsAssignableFrom(t)) return null;
                var ev = (UnityEventBase)(f != null ? f.GetValue(c) : p.GetValue(c));
                if (ev == null && !t.IsAbstract && (f != null || p.GetSetMethod() != null))
                {
                    ev = (UnityEventBase)Activator.CreateInstance(t, true);
                    if (f != null) f.SetValue(c, ev); else p.SetValue(c, ev);
                }
                return ev;
            }

            void Fill(Component c, GameObject prefab, List<Component> chain)
            {
                if (c is Transform || c.GetType().Assembly != game) return;
                chain.Add(c);
                foreach (FieldInfo f in c.GetType().GetFields(Members))
                {
                    if (f.IsInitOnly || Engine.NonSerialized(f) || f.GetValue(c) != null) continue;
                    Type t = f.FieldType;
                    if (t == typeof(string)) f.SetValue(c, "");
                    else if (t.IsArray && t.GetArrayRank() == 1 && Engine.SerializableType(t)) f.SetValue(c, Array.CreateInstance(t.GetElementType(), 0));
                    else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) && Engine.SerializableType(t)) f.SetValue(c, Activator.CreateInstance(t));
                    else if (t == typeof(GameObject)) f.SetValue(c, Made(c, f.Name));
                    else if (t == typeof(Transform) || t == typeof(RectTransform)) f.SetValue(c, Made(c, f.Name).transform);
                    else if (t == typeof(Sprite) || t == typeof(AudioClip)) f.SetValue(c, Asset((Object)Activator.CreateInstance(t), f.Name));
                    else if (t == typeof(Texture2D) || t == typeof(Texture)) f.SetValue(c, Asset(new Texture2D(1, 1), f.Name));
                    else if (typeof(Component).IsAssignableFrom(t) && !t.IsAbstract && t.Assembly == typeof(Object).Assembly)
                        f.SetValue(c, Made(c, f.Name).AddComponent(t));
                    else if (typeof(Component).IsAssignableFrom(t) && !t.IsAbstract && t.Assembly == game)
                    {
                        Component found = c.gameObject.components.FirstOrDefault(t.IsInstanceOfType) ?? FindOnRoots(t, prefab) ?? chain.FirstOrDefault(x => t.IsInstanceOfType(x));
                        if (found == null)
                        {
                            found = Made(c, f.Name).AddComponent(t);
                            Fill(found, prefab, chain);
                        }
                        f.SetValue(c, found);
                    }
                }
                chain.Remove(c);
            }

            GameObject Made(Component owner, string name)
            {
                GameObject g = Child(owner.transform, name);
                made.Add(g);
                return g;
            }

            Component FindOnRoots(Type t, GameObject prefab)
            {
                IEnumerable<GameObject> where = roots.Where(r => !r.Value).Select(r => r.Key);
                if (prefab != null) where = new[] { prefab }.Concat(where);
                foreach (GameObject g in where)
                    foreach (Component c in g.components)
                        if (t.IsInstanceOfType(c)) return c;
                return null;
            }
        }

        static Type FindType(string name, Assembly game)
        {
            Type t = game.GetType(name);
            if (t != null) return t;
            t = game.GetTypes().FirstOrDefault(x => x.Name == name);
            if (t != null) return t;
            Assembly unity = typeof(Object).Assembly;
            return unity.GetType("UnityEngine." + name) ?? unity.GetType("UnityEngine.UI." + name);
        }

        static Object Asset(Object o, string name)
        {
            o.name = name;
            return o;
        }

        static GameObject Child(Transform parent, string name)
        {
            var g = new GameObject(name);
            g.transform.SetParent(parent, false);
            return g;
        }
    }
}
