using System.Reflection;
using ru.galnenex.logic;
using UnityEngine;

/// <summary>
/// Joins a scene component to the logics: the logics' global events come to HandleOnGlobalEvent,
/// the results of the IGameComponent on the same object to HandleOnResult (of the object's first
/// assigner), and Do calls a method of that component.
/// </summary>
public class AssignerBase : MonoBehaviour
{
    private IGameComponent component;

    public LogicControllerAdvancedBase Controller { get; private set; }

    /// <summary>
    /// Joins the assigner to the controller, once; the scene's entry does it, and one made later
    /// joins itself.
    /// </summary>
    public void Join(LogicControllerAdvancedBase controller)
    {
        if (Controller != null)
            return;
        Controller = controller;
        controller.OnGlobalEvent += HandleOnGlobalEvent;
        // The component's results go to the first assigner on its object only.
        component = GetComponent<IGameComponent>();
        if (component != null && GetComponent<AssignerBase>() == this)
            component.OnResult += HandleOnResult;
    }

    void Awake()
    {
        GameMainLogic.Join(gameObject);
    }

    void Start()
    {
        _Start();
    }

    public virtual void _Start()
    {
    }

    protected virtual void HandleOnGlobalEvent(object sender, LogicEventArgs args)
    {
    }

    /// <summary>
    /// A result goes to the active logic under the name the logics handle, with its arguments.
    /// </summary>
    protected virtual void HandleOnResult(object sender, LogicEventArgs args)
    {
        SendActiveLogic(GameMainLogic.ResultName(args.EventName), args.Args);
    }

    protected void SendActiveLogic(params object[] args)
    {
        if (Controller != null)
            Controller.Do(args);
    }

    protected void SendEvent(LogicEventArgs args)
    {
        DoGlobalEvent(this, args);
    }

    protected void DoGlobalEvent(object sender, LogicEventArgs args)
    {
        if (Controller != null)
            Controller.DoGlobalEvent(sender, args.EventName, args.Args);
    }

    /// <summary>
    /// Calls the named method of the paired component with the arguments as its parameters.
    /// </summary>
    protected void Do(string method, params object[] args)
    {
        if (component == null)
            return;
        MethodInfo m = component.GetType().GetMethod(method, new[] { typeof(object[]) });
        if (m != null)
            m.Invoke(component, new object[] { args });
    }
}
