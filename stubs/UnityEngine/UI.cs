// Stand-in for Unity's UnityEngine.UI and UnityEngine.Events (not the engine): the uGUI components
// hold their state and raise their events (persistent calls first); nothing is drawn (Screen.Print
// lists them instead).
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    /// <summary>
    /// The persistent calls are the ones set in the inspector (here: by the scene list). They run
    /// first, survive RemoveAllListeners and are copied by Instantiate; the listeners are not.
    /// </summary>
    public abstract class UnityEventBase
    {
        [NonSerialized] internal readonly List<PersistentCall> persistent = new List<PersistentCall>();

        internal void InvokePersistent(params object[] dynamic) { foreach (PersistentCall p in persistent.ToArray()) p.Invoke(dynamic); }
    }

    /// <summary>
    /// A method (any access level) of a target object, with fixed arguments, or (args null) with the
    /// event's own ("dynamic"); skipped once the target is destroyed.
    /// </summary>
    internal sealed class PersistentCall
    {
        internal Object target;
        internal MethodInfo method;
        internal object[] args;

        internal void Invoke(object[] dynamic)
        {
            if (!target) return;
            try { method.Invoke(target, args ?? dynamic); }
            catch (TargetInvocationException e) { ExceptionDispatchInfo.Capture(e.InnerException ?? e).Throw(); }
        }
    }

    public class UnityEvent : UnityEventBase
    {
        readonly List<UnityAction> calls = new List<UnityAction>();

        public void AddListener(UnityAction call) { calls.Add(call); }
        public void RemoveListener(UnityAction call) { calls.Remove(call); }
        public void RemoveAllListeners() { calls.Clear(); }

        public void Invoke()
        {
            UnityAction[] now = calls.ToArray();
            InvokePersistent();
            foreach (UnityAction a in now) a();
        }
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        readonly List<UnityAction<T0>> calls = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call) { calls.Add(call); }
        public void RemoveListener(UnityAction<T0> call) { calls.Remove(call); }
        public void RemoveAllListeners() { calls.Clear(); }

        public void Invoke(T0 arg0)
        {
            UnityAction<T0>[] now = calls.ToArray();
            InvokePersistent(arg0);
            foreach (UnityAction<T0> a in now) a(arg0);
        }
    }
}

namespace UnityEngine.UI
{
    using UnityEngine.Events;

    public class Graphic : MonoBehaviour
    {
        public Color color = new Color(1f, 1f, 1f, 1f);
        public RectTransform rectTransform { get { return (RectTransform)transform; } }
    }

    public class MaskableGraphic : Graphic { }

    public class Text : MaskableGraphic
    {
        string value = "";
        public string text { get { return value; } set { this.value = value ?? ""; } }
    }

    public class Image : MaskableGraphic
    {
        public Sprite sprite;
        public float fillAmount = 1f;
    }

    public class RawImage : MaskableGraphic
    {
        public Texture texture;
    }

    public class Selectable : MonoBehaviour
    {
        public bool interactable = true;
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent { }

        [NonSerialized] ButtonClickedEvent clicked = new ButtonClickedEvent();
        public ButtonClickedEvent onClick { get { return clicked; } set { clicked = value; } }
    }

    /// <summary>Setting text fires onValueChanged (onValueChange is the old name of the same event).</summary>
    public class InputField : Selectable
    {
        public class OnChangeEvent : UnityEvent<string> { }

        string value = "";
        [NonSerialized] OnChangeEvent changed = new OnChangeEvent();

        public OnChangeEvent onValueChanged { get { return changed; } set { changed = value; } }
        public OnChangeEvent onValueChange { get { return changed; } set { changed = value; } }

        public string text
        {
            get { return value; }
            set
            {
                string v = value ?? "";
                if (v == this.value) return;
                this.value = v;
                changed.Invoke(v);
            }
        }
    }

    public class ScrollRect : MonoBehaviour
    {
        public enum MovementType { Unrestricted, Elastic, Clamped }

        public bool horizontal = true;
        public float horizontalNormalizedPosition;
        public MovementType movementType = MovementType.Elastic;
    }
}
