namespace ru.galnenex.logic
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using ru.galnenex.narde;
    using UnityEngine;

    /// <summary>
    /// The scene's entry: it makes the game's controller, joins the scene's views and components to
    /// it, starts it and runs it every frame. It also keeps the logics' timers (on_wait_pause).
    /// What the inspector joined in the scene (the names of the components' results, and the
    /// components' methods that answer global events) is read from EventMap.txt.
    /// </summary>
    public class GameMainLogic : MonoBehaviour
    {
        private static GameMainLogic current;
        private static Dictionary<string, string> results;
        private static Dictionary<string, List<string>> calls;
        private readonly List<MonoBehaviour> components = new List<MonoBehaviour>();

        public NardiController Controller { get; private set; }

        void Start()
        {
            current = this;
            Controller = new NardiController(this, name);
            Controller.OnGlobalEvent += HandleOnGlobalEvent;
            JoinAll(FindObjectsOfType<MonoBehaviour>(true));
            Controller.Init();
        }

        /// <summary>
        /// Joins the views and components of an object made after the start (a screen's prefab, a
        /// list's item), its inactive ones too, to the running game.
        /// </summary>
        public static void Join(GameObject root)
        {
            if (current != null && current.Controller != null)
                current.JoinAll(root.GetComponentsInChildren<MonoBehaviour>(true));
        }

        private void JoinAll(IEnumerable<MonoBehaviour> all)
        {
            foreach (MonoBehaviour c in all)
            {
                if (c is UIComponent)
                    ((UIComponent)c).Join(Controller);
                else if (c is AssignerBase)
                    ((AssignerBase)c).Join(Controller);
                if (c is IGameComponent && !components.Contains(c))
                {
                    if (c.GetComponent<AssignerBase>() == null)
                        ((IGameComponent)c).OnResult += HandleOnResult;
                    components.Add(c);
                }
            }
        }

        void Update()
        {
            Controller.OnUpdate(Time.deltaTime);
        }

        /// <summary>
        /// The name under which the logics handle a component's result: the map's, or its own.
        /// </summary>
        public static string ResultName(string eventName)
        {
            Load();
            string name;
            return results.TryGetValue(eventName, out name) ? name : eventName;
        }

        private static void Load()
        {
            if (results != null)
                return;
            results = new Dictionary<string, string>();
            calls = new Dictionary<string, List<string>>();
            using (Stream s = typeof(GameMainLogic).Assembly.GetManifestResourceStream("EventMap.txt"))
            using (StreamReader reader = new StreamReader(s))
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    string[] parts = line.Split(new[] { ' ', '=' }, StringSplitOptions.RemoveEmptyEntries);
                    if (parts.Length < 3 || line.TrimStart().StartsWith("#"))
                        continue;
                    if (parts[0] == "result")
                        results[parts[1]] = parts[2];
                    else if (parts[0] == "call")
                    {
                        if (!calls.ContainsKey(parts[1]))
                            calls[parts[1]] = new List<string>();
                        calls[parts[1]].Add(parts.Length > 3 ? parts[2] + " " + parts[3] : parts[2]);
                    }
                }
            }
        }

        /// <summary>
        /// A result of a component that has no assigner of its own goes to the active logic; one
        /// with an assigner goes through it.
        /// </summary>
        private void HandleOnResult(object sender, LogicEventArgs args)
        {
            Controller.Do(ResultName(args.EventName), args.Args);
        }

        private void HandleOnGlobalEvent(object sender, LogicEventArgs args)
        {
            if (args.EventName == "on_wait_pause")
                StartCoroutine(WaitPause(Convert.ToSingle(args.Args[0]), (string)args.Args[1]));
            Load();
            List<string> methods;
            if (!calls.TryGetValue(args.EventName, out methods))
                return;
            foreach (string call in methods)
            {
                string[] typeAndMethod = call.Split(' ')[0].Split('.');
                object arguments = call.EndsWith(" wrapped") ? new object[] { args.Args } : args.Args;
                foreach (MonoBehaviour c in components.Where(c => c && c.GetType().Name == typeAndMethod[0]).ToArray())
                {
                    MethodInfo m = c.GetType().GetMethod(typeAndMethod[1], new[] { typeof(object[]) });
                    if (m != null)
                        m.Invoke(c, new object[] { arguments });
                    else
                        c.GetType().GetMethod(typeAndMethod[1], Type.EmptyTypes).Invoke(c, null);
                }
            }
        }

        /// <summary>
        /// Ends the wait in the logic that is active then.
        /// </summary>
        private IEnumerator WaitPause(float seconds, string endName)
        {
            yield return new WaitForSeconds(seconds);
            Controller.Do(endName);
        }
    }
}
