namespace ru.galnenex.logic
{
    using System.Collections;
    using System.Linq;
    using ru.galnenex.narde;
    using UnityEngine;

    /// <summary>
    /// The scene's entry: it makes the game's controller, joins the scene's views and components to
    /// it, starts it and runs it every frame. It also keeps the logics' timers (on_wait_pause).
    /// </summary>
    public class GameMainLogic : MonoBehaviour
    {
        public NardiController Controller { get; private set; }

        void Start()
        {
            Controller = new NardiController(this, name);
            Controller.OnGlobalEvent += HandleOnGlobalEvent;
            foreach (UIComponent view in FindObjectsOfType<UIComponent>())
                view.Join(Controller);
            foreach (AssignerBase assigner in FindObjectsOfType<AssignerBase>())
                assigner.Join(Controller);
            foreach (IGameComponent component in FindObjectsOfType<MonoBehaviour>().OfType<IGameComponent>())
            {
                if (((MonoBehaviour)component).GetComponent<AssignerBase>() == null)
                    component.OnResult += HandleOnResult;
            }
            Controller.Init();
        }

        void Update()
        {
            Controller.OnUpdate(Time.deltaTime);
        }

        /// <summary>
        /// A result of a component that has no assigner of its own goes to the active logic.
        /// </summary>
        private void HandleOnResult(object sender, LogicEventArgs args)
        {
            Controller.Do(args.EventName, args.Args);
        }

        private void HandleOnGlobalEvent(object sender, LogicEventArgs args)
        {
            if (args.EventName == "on_wait_pause")
                StartCoroutine(WaitPause((float)args.Args[0], (string)args.Args[1]));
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
