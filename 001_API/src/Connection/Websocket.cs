namespace LocalBackend.Connection
{
    /// <summary>
    /// Declares no members, so code using it gets only the type.
    /// </summary>
    public class Websocket
    {
    }
}
