using UnityEngine;

/// <summary>
/// The component that sends the game's HTTP requests to the server. UUID is this device's id,
/// which the server knows the player by.
/// </summary>
public class AfApi : MonoBehaviour
{
    public static string UUID
    {
        get { return SystemInfo.deviceUniqueIdentifier; }
    }
}
