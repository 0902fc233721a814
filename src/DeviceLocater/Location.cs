namespace DeviceLocater
{
    /// <summary>
    /// The address family under which a device was found.
    /// </summary>
    public enum Location
    {
        Network_IPv4,
        Network_IPv6
    }
}
