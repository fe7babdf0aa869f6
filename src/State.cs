/// <summary>
/// The state of the connection to the realtime server and of the search for a game.
/// </summary>
public enum State
{
    Idle,
    Connecting,
    Connected,
    Searching,
    Playing,
    Disconnected
}
