using System.Threading;

namespace DeviceLocater
{
    /// <summary>
    /// A device found on the network, by UPnP or from a typed address, as it is handed to
    /// detection (NetworkUpdaterUI.DeviceLocated). Detection replaces the serial number and the
    /// name with the device's own once it has contacted it.
    /// </summary>
    public class Device
    {
        /// <summary>
        /// IP address (an IPv6 one in brackets) or name.
        /// </summary>
        public string Address { get; set; }

        /// <summary>
        /// The serial number; the typed address until the device gives its own.
        /// </summary>
        public string SerialNumber { get; set; }

        /// <summary>
        /// True for a typed address, which detection contacts even when the search is stopped.
        /// </summary>
        public bool ContactedByIpAddress { get; set; }

        /// <summary>
        /// The name the device gives itself (its product identifier when it gives none).
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// The serial number the device gives once it is contacted.
        /// </summary>
        public string UniqueIdentifier { get; set; }

        /// <summary>
        /// Cancels the detection of this device.
        /// </summary>
        public CancellationTokenSource cancelTokenSource;

        /// <summary>
        /// The address family the device was found under.
        /// </summary>
        public Location Location { get; set; }

        /// <summary>
        /// How the device was found.
        /// </summary>
        public DeviceType Type { get; set; }

        /// <summary>
        /// Set while the device is detected again at the user's request (the Retry button of its
        /// row), so that detection contacts it although it is already listed.
        /// </summary>
        public bool RedoDetection { get; internal set; }
    }
}
