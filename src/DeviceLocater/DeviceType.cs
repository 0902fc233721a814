namespace DeviceLocater
{
    /// <summary>
    /// How a device was found.
    /// </summary>
    public enum DeviceType
    {
        Unknown,
        UpnpDevice
    }
}
