using UnityEngine;

/// <summary>
/// One group of the game-selection carousel; SelectGameScroll places its transforms in the
/// visible slots.
/// </summary>
public class SmoothMovement : MonoBehaviour
{
    public Transform transforms;
}
