using System;

public class AfJsonRpcException : Exception
{
    /// <summary>
    /// Never assigned by the constructor, so JsonData stays null.
    /// </summary>
    private string data;

    public AfJsonRpcException(string message) : base(message)
    {
    }

    public string JsonData { get { return data; } }
}
