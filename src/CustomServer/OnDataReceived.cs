namespace CustomServer
{
    /// <summary>
    /// An answer of the realtime server, or one the client makes up itself.
    /// </summary>
    public delegate void OnDataReceived(PhotonDataStructure data);
}
