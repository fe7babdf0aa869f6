namespace ru.galnenex.logic
{
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// Holds the logics by name and the active one, and carries the logics' global events to the
    /// views that joined it.
    /// </summary>
    public class LogicControllerAdvancedBase
    {
        private readonly Dictionary<string, UnityLogicAdvanced> logics = new Dictionary<string, UnityLogicAdvanced>();

        /// <summary>
        /// Every global event of the logics, for the views and components of the scene.
        /// </summary>
        public event DLogicEvent OnGlobalEvent;

        public ILogic Active { get; private set; }

        public IUnityLogic UnityActive { get { return Active as IUnityLogic; } }

        /// <summary>
        /// The name the active logic was registered under.
        /// </summary>
        public string Name { get; private set; }

        public UnityLogicAdvanced this[string name]
        {
            get { return logics[name]; }
        }

        public void Add(string name, UnityLogicAdvanced logic)
        {
            logic.ParentAdvanced = this;
            logics.Add(name, logic);
        }

        public void SetActiveLogic(string name, params object[] args)
        {
            if (Active != null)
            {
                Active.OnExit();
            }
            Active = logics[name];
            Name = name;
            Active.OnEnter(args);
        }

        /// <summary>
        /// A list of button names comes as loose strings or as one string[]: both reach the views
        /// as one string[].
        /// </summary>
        public void DoGlobalEvent(object sender, string eventName, params object[] args)
        {
            if (args == null)
            {
                args = new object[0];
            }
            else if (args.Length > 0 && !(args is string[]) && args.All(a => a is string))
            {
                args = args.Cast<string>().ToArray();
            }
            if (OnGlobalEvent != null)
            {
                OnGlobalEvent(sender, new LogicEventArgs(eventName, args));
            }
        }

        public virtual void Do(params object[] args)
        {
            if (Active != null) Active.Do(args);
        }

        public virtual void OnUpdate(params object[] args)
        {
            if (UnityActive != null) UnityActive.OnUpdate(args);
        }

        public virtual void Init()
        {
        }
    }
}
