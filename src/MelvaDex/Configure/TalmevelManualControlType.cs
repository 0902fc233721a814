namespace MelvaDex.Configure
{
    /// <summary>
    /// How the recorder is controlled by hand: its own buttons, its buttons locked, or commands
    /// on its serial port.
    /// </summary>
    public enum TalmevelManualControlType
    {
        DeviceButtons,
        LockDeviceButtons,
        Rs232
    }
}
