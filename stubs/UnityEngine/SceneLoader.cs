// Stand-in for Unity's scene and prefab loading (not the engine). Reads a plain scene list:
//   # comment                      (blank lines too are ignored)
//   object NAME: TypeA, TypeB      a root object of the scene with those components, in that order
//   prefab NAME: TypeA, TypeB      a prefab for Resources.Load("NAME"); Instantiate copies it
// and fills the public fields the way the inspector would have (see Load).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class SceneLoader
    {
        /// <summary>
        /// Builds the list. For every component built, each null public field of a Unity component
        /// type gets a new child named after the field holding that component (GameObject: the child;
        /// Transform: its transform); a field of one of the game's own component types points at the
        /// first such component on the listed roots (a prefab's own first), else at a new child with
        /// a new one. Public arrays and lists come empty, strings "", art fields a blank asset named
        /// after the field. Awake/OnEnable go to the scene objects once all is built; prefabs get none.
        /// </summary>
        public static void Load(string text, Assembly gameAssembly)
        {
            var roots = new List<KeyValuePair<GameObject, bool>>();
            Engine.loading++;
            try
            {
                int lineNo = 0;
                foreach (string raw in text.Split('\n'))
                {
                    lineNo++;
                    string line = raw.Trim();
                    if (line.Length == 0 || line.StartsWith("#")) continue;
                    int sp = line.IndexOf(' '), colon = line.IndexOf(':');
                    string kind = sp > 0 ? line.Substring(0, sp) : line;
                    if ((kind != "object" && kind != "prefab") || colon < sp)
                        throw new FormatException("scene line " + lineNo + ": expected 'object NAME: Types' or 'prefab NAME: Types'");
                    var g = new GameObject(line.Substring(sp + 1, colon - sp - 1).Trim());
                    if (kind == "prefab")
                    {
                        Engine.rootTransforms.Remove(g.transform);
                        g.isTemplate = true;
                        Engine.templateRoots.Add(g.transform);
                        Resources.prefabs[g.name] = g;
                    }
                    foreach (string typeName in line.Substring(colon + 1).Split(',').Select(s => s.Trim()).Where(s => s.Length > 0))
                    {
                        Type t = FindType(typeName, gameAssembly);
                        if (t == null || !typeof(Component).IsAssignableFrom(t) || t.IsAbstract)
                            throw new FormatException("scene line " + lineNo + ": no component type " + typeName);
                        // Transform is always there; a type already added through [RequireComponent] is not added twice.
                        if (!g.components.Any(x => x.GetType() == t)) g.AddComponent(t);
                    }
                    roots.Add(new KeyValuePair<GameObject, bool>(g, kind == "prefab"));
                }
                foreach (var r in roots)
                    foreach (Component c in r.Key.components.ToArray())
                        Fill(c, r.Value ? r.Key : null, roots, gameAssembly, new List<Component>());
            }
            finally { Engine.loading--; }
            foreach (var r in roots) if (!r.Value && r.Key) Engine.Wake(r.Key, true);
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

        static void Fill(Component c, GameObject prefab, List<KeyValuePair<GameObject, bool>> roots, Assembly game, List<Component> chain)
        {
            if (c is Transform || c.GetType().Assembly != game) return;
            chain.Add(c);
            foreach (FieldInfo f in c.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                if (f.IsInitOnly || Engine.NonSerialized(f) || f.GetValue(c) != null) continue;
                Type t = f.FieldType;
                if (t == typeof(string)) f.SetValue(c, "");
                else if (t.IsArray && t.GetArrayRank() == 1 && Engine.SerializableType(t)) f.SetValue(c, Array.CreateInstance(t.GetElementType(), 0));
                else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) && Engine.SerializableType(t)) f.SetValue(c, Activator.CreateInstance(t));
                else if (t == typeof(GameObject)) f.SetValue(c, Child(c, f.Name));
                else if (t == typeof(Transform) || t == typeof(RectTransform)) f.SetValue(c, Child(c, f.Name).transform);
                else if (t == typeof(Sprite) || t == typeof(AudioClip)) f.SetValue(c, Asset((Object)Activator.CreateInstance(t), f.Name));
                else if (t == typeof(Texture2D) || t == typeof(Texture)) f.SetValue(c, Asset(new Texture2D(1, 1), f.Name));
                else if (typeof(Component).IsAssignableFrom(t) && !t.IsAbstract && t.Assembly == typeof(Object).Assembly)
                    f.SetValue(c, Child(c, f.Name).AddComponent(t));
                else if (typeof(Component).IsAssignableFrom(t) && !t.IsAbstract && t.Assembly == game)
                {
                    Component found = FindOnRoots(t, prefab, roots) ?? chain.FirstOrDefault(x => t.IsInstanceOfType(x));
                    if (found == null)
                    {
                        found = Child(c, f.Name).AddComponent(t);
                        Fill(found, prefab, roots, game, chain);
                    }
                    f.SetValue(c, found);
                }
            }
            chain.Remove(c);
        }

        static Object Asset(Object o, string name)
        {
            o.name = name;
            return o;
        }

        static GameObject Child(Component owner, string name)
        {
            var g = new GameObject(name);
            g.transform.SetParent(owner.transform, false);
            return g;
        }

        static Component FindOnRoots(Type t, GameObject prefab, List<KeyValuePair<GameObject, bool>> roots)
        {
            IEnumerable<GameObject> where = roots.Where(r => !r.Value).Select(r => r.Key);
            if (prefab != null) where = new[] { prefab }.Concat(where);
            foreach (GameObject g in where)
                foreach (Component c in g.components)
                    if (t.IsInstanceOfType(c)) return c;
            return null;
        }
    }
}
