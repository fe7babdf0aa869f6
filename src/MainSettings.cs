using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Where the game's servers are and the state of the connection to them. The servers here are
/// the stand-in server on this machine (stubs/Server).
/// </summary>
public static class MainSettings
{
    public static string HOST = "127.0.0.1";
    public static int PVP_PORT = 5055;
    public static string HOST_HTTP = "127.0.0.1";
    public static int HTTP_PORT = 9010;

    /// <summary>
    /// The realtime server's address as "host:port", and the names of its master and game parts.
    /// </summary>
    public static string MasterServer = HOST + ":" + PVP_PORT;
    public static string GameServer = string.Empty;
    public static string MASTER = "Master";
    public static string GAME = "Game";

    public static string IP = string.Empty;
    public static string BundleVersion = "1.0";

    /// <summary>
    /// How long a request may take, in milliseconds.
    /// </summary>
    public static int SendTimeout = 10000;

    public static bool InGame;
    public static State MPState = State.Idle;
    public static Queue<string> inCommands = new Queue<string>();

    public static GoogleAnalyticsV4 GA = new GoogleAnalyticsV4();

    /// <summary>
    /// Fits the board's height to the screen: a narrower screen needs a larger view.
    /// </summary>
    public static void AdjustCamera()
    {
        if (Camera.main != null && Screen.width > 0)
            Camera.main.orthographicSize = Mathf.Max(5f, 5f * 16f / 9f * Screen.height / Screen.width / 2f);
    }
}
