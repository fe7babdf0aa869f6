namespace ru.galnenex.logic
{
    /// <summary>
    /// The base of every logic. Do passes what it gets on by the prefix of its name: btn_ to Btn,
    /// response_ to Response, and end_ (or any other name) to End. A lone name is given an empty
    /// second place, which the handlers read first.
    /// </summary>
    public class UnityLogicAdvanced : ILogic, IUnityLogic
    {
        public LogicControllerAdvancedBase ParentAdvanced { get; set; }

        public virtual void OnEnter(params object[] args)
        {
        }

        public virtual void OnExit(params object[] args)
        {
        }

        public virtual void OnUpdate(params object[] args)
        {
        }

        public virtual void Btn(params object[] args)
        {
        }

        public virtual void End(params object[] args)
        {
        }

        public virtual void Response(params object[] args)
        {
        }

        public virtual void Do(params object[] args)
        {
            if (args == null || args.Length == 0 || !(args[0] is string))
            {
                return;
            }
            if (args.Length == 1)
            {
                args = new object[] { args[0], null };
            }
            string name = (string)args[0];
            if (name.StartsWith("btn_"))
            {
                Btn(args);
            }
            else if (name.StartsWith("response_"))
            {
                Response(args);
            }
            else
            {
                End(args);
            }
        }

        protected void DoGlobalEvent(string eventName, params object[] args)
        {
            ParentAdvanced.DoGlobalEvent(this, eventName, args);
        }

        protected void SetActiveLogic(string name, params object[] args)
        {
            ParentAdvanced.SetActiveLogic(name, args);
        }
    }
}
