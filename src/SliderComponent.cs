using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// On/off slider of the settings. OnValueChanged is wired in the inspector to the settings
/// switch; it fires when the value changes, and also on the first SetOn, which the switch takes
/// as the end of its setup (Inited). Toggle is the user's click on its button.
/// </summary>
[RequireComponent(typeof(Button))]
public class SliderComponent : MonoBehaviour
{
    public UnityEvent OnValueChanged = new UnityEvent();

    public bool Inited { get; set; }

    private bool isOn;
    private bool wasSet;

    public void SetOn(bool on)
    {
        if (wasSet && isOn == on)
            return;

        wasSet = true;
        isOn = on;
        OnValueChanged.Invoke();
    }

    public void Toggle()
    {
        SetOn(!isOn);
    }
}
