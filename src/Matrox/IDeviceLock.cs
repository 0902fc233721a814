namespace Matrox
{
    /// <summary>
    /// A class that implements this interface can be used as an endtity considered locked from other entities. 
    /// For instance, it can be used to lock access to a device between multiple connections.
    /// </summary>
    public interface IDeviceLock
    {
        /// <summary>
        /// Gets a value indicating whether this instance is locked.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is locked; otherwise, <c>false</c>.
        /// </value>
        bool IsLocked { get; }

        /// <summary>
        /// Gets the lock address. For instance an IP address or a MC address.
        /// </summary>
        /// <value>
        /// The lock address.
        /// </value>
        string LockAddress { get; }

        /// <summary>
        /// Determines whether the specified address is locked by the same address.
        /// </summary>
        /// <param name="address">The address.</param>
        /// <returns>
        ///   <c>true</c> if the specified address is locked; otherwise, <c>false</c>.
        /// </returns>
        bool IsAvailbleToMe(string address);

        /// <summary>
        /// Locks the specified address.
        /// </summary>
        /// <param name="address">Typically an IP address or a MAC address</param>
        /// <returns></returns>
        bool Lock(string address, bool allowLockTakeOver = false);

        /// <summary>
        /// Unlocks this instance.
        /// </summary>
        void Unlock();
    }
}
