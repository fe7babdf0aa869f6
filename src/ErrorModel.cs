using System.ComponentModel;

/// <summary>
/// The error field of a JSON-RPC reply: empty when the call went well.
/// </summary>
public class ErrorModel
{
    [DefaultValue("")]
    public string error { get; set; }
}
