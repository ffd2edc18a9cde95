namespace Norremex.Communication
{
    /// <summary>
    /// The command byte of a frame; a reply carries its request's command.
    /// </summary>
    public enum Command : byte
    {
        AskBootState = 0x01,
        Reset = 0x02,
        AskVersion = 0x03,
        AskSettings = 0x10,
        AskParameters = 0x11,
        UpdateSetting = 0x12,
        UpdateParameter = 0x13,
        AskRadios = 0x20,
        SetPassword = 0x30,
        SetBinarySize = 0x40,
        AskPacketSize = 0x41,
        SendBinary = 0x42,
        /// <summary>
        /// Sent by the device, unasked, when it ends the connection.
        /// </summary>
        Disconnect = 0x7F
    }

    public enum BootState : byte
    {
        BootLoader = 0,
        Application = 1,
        /// <summary>
        /// The device did not answer.
        /// </summary>
        Unknown = 0xFF
    }
}
