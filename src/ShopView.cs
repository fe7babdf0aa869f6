using UnityEngine;

/// <summary>
/// The shop screen in the "Shop" prefab. Hiding turns off its canvas but keeps the object
/// active, so NardiMain can still find it with GetComponentInChildren to show it again.
/// </summary>
[RequireComponent(typeof(Canvas))]
public class ShopView : MonoBehaviour
{
    public void Show()
    {
        GetComponent<Canvas>().enabled = true;
    }

    public void Hide()
    {
        GetComponent<Canvas>().enabled = false;
    }
}
