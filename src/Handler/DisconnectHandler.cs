namespace Norremex.Handler
{
    /// <summary>
    /// Called when the device asks to end the connection.
    /// </summary>
    public delegate void DisconnectHandler();
}
