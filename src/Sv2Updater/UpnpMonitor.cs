/*
 * Finds network devices over UPnP by running two asynchronous searches, one for IPv4 and one for
 * IPv6, for the device type built from the given identifier. The constructor makes sure the
 * Windows SSDP service runs, trying to start it and waiting up to ten seconds; if it does not run,
 * a background thread polls it each second and builds the finders once it does. Start and Stop
 * share startStopSyncLock with that thread, and a Start that comes before the finders exist is
 * remembered in isStartRequested and carried out when they are built. Each found device has its
 * serial taken from its UDN and its address from its description URL, and is passed to the
 * callback on a new thread.
 */
using System;
using System.Collections.Generic;
using System.ServiceProcess;
using System.Threading;
using UPNPLib;
using Matrox;

namespace Sv2Updater
{
    internal class UpnpMonitor : IDisposable, UPNPLib.IUPnPDeviceFinderCallback
    {
        private static readonly log4net.ILog Log = log4net.LogManager.GetLogger(typeof(UpnpMonitor));
        private const string SsdpServiceName = "SSDPSRV";

        /// <summary>
        /// Set by Dispose so the watcher thread's one-second wait returns true and its loop ends.
        /// </summary>
        private ManualResetEvent exitSsdpWatchWaitHandle = new ManualResetEvent(false);

        private UPnPDeviceFinder upnpDeviceFinderIPv4;
        private UPnPDeviceFinder upnpDeviceFinderIPv6;
        private object startStopSyncLock = new object();
        /// <summary>
        /// Records a Start made before the finders exist; the watcher thread reads it after
        /// building them, and Stop clears it.
        /// </summary>
        private bool isStartRequested;
        private Thread ssdpWatchThread;
        /// <summary>
        /// Search handles from CreateAsyncFind; zero means no search is running for that family.
        /// </summary>
        private int finderSearchIDIPv4;
        private int finderSearchIDIPv6;
        private OnUpnpDeviceFound deviceFoundDelegate;
        private DeviceLocater.DeviceType deviceType;
        /// <summary>
        /// One lock object per serial number, created on first use and never removed.
        /// </summary>
        private readonly Dictionary<string, object> deviceLocksByUdn = new Dictionary<string, object>();
        private string upnpIdentifier;

        public UpnpMonitor(OnUpnpDeviceFound deviceFoundDelegate, DeviceLocater.DeviceType deviceType, string identifier)
        {
            this.upnpIdentifier = identifier;
            this.deviceType = deviceType;
            this.deviceFoundDelegate = deviceFoundDelegate;

            bool isSsdpServiceRunning = false;

            using (ServiceController sc = new ServiceController(SsdpServiceName))
            {
                // Starting is tried only when the service is neither running nor starting; a
                // failure to start is swallowed and the wait below decides the result.
                if (sc.Status != ServiceControllerStatus.Running &&
                    sc.Status != ServiceControllerStatus.StartPending)
                {
                    try
                    {
                        sc.Start();
                    }
                    catch (Exception)
                    {
                        // You don't have enought permission to start the service
                    }
                }

                try
                {
                    // Throws the ServiceProcess TimeoutException if the service is not running
                    // after ten seconds, which leaves isSsdpServiceRunning false and leads to the
                    // watcher thread.
                    sc.WaitForStatus(ServiceControllerStatus.Running, TimeSpan.FromSeconds(10));
                    isSsdpServiceRunning = true;
                }
                catch (System.ServiceProcess.TimeoutException)
                {
                    Log.Warn(
                        @"SSDP service is not running and an attempt to start it didn't succeed after 10 seconds. Device discovery impossible until the SSDP service has started.");
                }
            }

            if (isSsdpServiceRunning)
            {
                try
                {
                    // If creating a finder fails, the error is logged and both fields may stay
                    // null. Start then only records the request, and nothing ever fulfils it.
                    this.upnpDeviceFinderIPv4 = (UPNPLib.UPnPDeviceFinder)Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("E2085F28-FEB7-404A-B8E7-E659BDEAAA02")));
                    var addressFamilyControl = this.upnpDeviceFinderIPv4 as IUPnPAddressFamilyControl;
                    if (addressFamilyControl != null)
                    {
                        addressFamilyControl.SetAddressFamily(0x01); // UPNP_ADDRESSFAMILY_IPV4
                    }

                    this.upnpDeviceFinderIPv6 = (UPNPLib.UPnPDeviceFinder)Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("E2085F28-FEB7-404A-B8E7-E659BDEAAA02")));
                    var addressFamilyControlIPv6 = this.upnpDeviceFinderIPv6 as IUPnPAddressFamilyControl;
                    if (addressFamilyControlIPv6 != null)
                    {
                        addressFamilyControlIPv6.SetAddressFamily(0x02); // UPNP_ADDRESSFAMILY_IPV6
                    }
                }
                catch (Exception e)
                {
                    Log.Error("The UPnP device finders could not be made. Device discovery impossible.", e);
                }
            }
            else
            {
                // Try to watch for the SSDP in a background thread in case it starts
                this.ssdpWatchThread = new Thread(this.WatchSsdpServiceForStart);
                this.ssdpWatchThread.Start();
            }
        }

        private UpnpMonitor()
        {
        }

        public delegate void OnUpnpDeviceFound(DeviceLocater.Device newInfo, bool requirePing);

        public void Dispose()
        {
            this.Dispose(true);
        }

        /// <summary>
        /// A running IPv4 search is taken to mean the monitor is started; with both finders built
        /// the searches begin at once, otherwise the request is stored for the watcher thread.
        /// </summary>
        public void Start()
        {
            lock (this.startStopSyncLock)
            {
                // If monitor is already started, do nothing
                if (finderSearchIDIPv4 != 0)
                {
                    return;
                }

                if (this.upnpDeviceFinderIPv4 != null && this.upnpDeviceFinderIPv6 != null)
                {
                    this.InternalStart();
                }
                else
                {
                    this.isStartRequested = true;
                }
            }
        }

        /// <summary>
        /// Stops the device finder
        /// </summary>
        public void Stop()
        {
            lock (this.startStopSyncLock)
            {
                // If monitor is already stopped, do nothing
                if (this.upnpDeviceFinderIPv4 != null && finderSearchIDIPv4 != 0)
                {
                    this.upnpDeviceFinderIPv4.CancelAsyncFind(finderSearchIDIPv4);
                    finderSearchIDIPv4 = 0;
                }
                else
                {
                    isStartRequested = false;
                }

                if (this.upnpDeviceFinderIPv6 != null && finderSearchIDIPv6 != 0)
                {
                    this.upnpDeviceFinderIPv6.CancelAsyncFind(finderSearchIDIPv6);
                    finderSearchIDIPv6 = 0;
                }
                else
                {
                    isStartRequested = false;
                }
            }
        }

        /// <summary>
        /// Finder callback for each device reported by either search; the same device seen over
        /// IPv4 and IPv6 is handled one report at a time through its serial's lock, and each report
        /// leads to its own callback call.
        /// </summary>
        public void DeviceAdded(int searchID, UPnPDevice upnpDevice)
        {
            DeviceLocater.Device deviceInformation;

            string deviceSerialNumber = GetSerialFromUDN(upnpDevice.UniqueDeviceName);

            lock (this.GetLockObject(deviceSerialNumber))
            {
                string modelName = upnpDevice.ModelName;

                if (string.IsNullOrEmpty(deviceSerialNumber))
                {
                    Log.ErrorFormat("Unable to add Device with UDN '{0}' to the store - unable to extract serial number!", upnpDevice.UniqueDeviceName);
                    return;
                }

                IUPnPDeviceDocumentAccess documentAccessor = upnpDevice as IUPnPDeviceDocumentAccess;
                if (documentAccessor != null)
                {
                    string deviceUrlAsString = documentAccessor.GetDocumentURL();

                    if (!string.IsNullOrEmpty(deviceUrlAsString))
                    {
                        System.Net.IPAddress deviceAddress;
                        // Only a URL host that parses as an IP address is accepted; a host name is
                        // logged and dropped.
                        if (System.Net.IPAddress.TryParse(new Uri(deviceUrlAsString).Host, out deviceAddress))
                        {
                            Log.InfoFormat("[Discovery] Device found via UPnP: SN<{0}> at {1}.", deviceSerialNumber, deviceAddress);

                            deviceInformation = CreateDevice(deviceAddress, deviceSerialNumber, deviceType);
                            // The callback runs on a new thread, so this finder callback returns
                            // without waiting; requirePing is passed as false.
                            Thread t = new Thread(delegate () { deviceFoundDelegate.Invoke(deviceInformation, false); });
                            t.Start();
                        }
                        else
                        {
                            Log.WarnFormat("[Discovery] Device IP address failed to parse: {0} for SN<{1}>", deviceUrlAsString, deviceSerialNumber);
                        }
                    }
                    else
                    {
                        Log.WarnFormat("[Discovery] Must have a local interface to connect to the device SN<{0}>! It cannot be null!", deviceSerialNumber);
                    }
                }
            }
        }

        /// <summary>
        /// The device found at deviceAddress as detection takes it: an IPv6 address in brackets,
        /// and a token source of its own to cancel its detection.
        /// </summary>
        internal static DeviceLocater.Device CreateDevice(System.Net.IPAddress deviceAddress, string deviceSerialNumber, DeviceLocater.DeviceType deviceType)
        {
            DeviceLocater.Device deviceInformation = new DeviceLocater.Device();
            string deviceAddressAsString = string.Empty;
            // Any address family other than IPv4 or IPv6 leaves Location unset and Address an
            // empty string.
            switch (deviceAddress.AddressFamily)
            {
                case System.Net.Sockets.AddressFamily.InterNetwork:
                    deviceInformation.Location = DeviceLocater.Location.Network_IPv4;
                    deviceAddressAsString = deviceAddress.ToString();
                    break;
                case System.Net.Sockets.AddressFamily.InterNetworkV6:
                    deviceInformation.Location = DeviceLocater.Location.Network_IPv6;
                    // Replacing the whole text with itself in brackets wraps it, e.g. fe80::1
                    // becomes [fe80::1].
                    deviceAddressAsString = deviceAddress.ToString().Replace(deviceAddress.ToString(), "[" + deviceAddress.ToString() + "]");
                    break;
            }
            deviceInformation.SerialNumber = deviceSerialNumber;
            deviceInformation.Address = deviceAddressAsString;
            deviceInformation.Type = deviceType;
            deviceInformation.cancelTokenSource = new System.Threading.CancellationTokenSource();
            return deviceInformation;
        }

        public void DeviceRemoved(int searchID, string uniqueDeviceName)
        {
        }

        /// <summary>
        /// Strips a leading uuid: prefix in any letter case, e.g. uuid:ABC123 gives ABC123; any
        /// other value, including null or empty, is returned unchanged.
        /// </summary>
        internal static string GetSerialFromUDN(string uniqueDeviceName)
        {
            if (!string.IsNullOrEmpty(uniqueDeviceName) && uniqueDeviceName.StartsWith("uuid:", StringComparison.OrdinalIgnoreCase))
            {
                return uniqueDeviceName.Remove(0, "uuid:".Length);
            }

            return uniqueDeviceName;
        }

        /// <summary>
        /// Polls the service each second; a signalled exit handle makes WaitOne return true, which
        /// ends the loop without building finders.
        /// </summary>
        private void WatchSsdpServiceForStart()
        {
            bool isSsdpServiceRunning = false;

            using (ServiceController sc = new ServiceController(SsdpServiceName))
            {
                while (!isSsdpServiceRunning)
                {
                    sc.Refresh();

                    if (sc.Status == ServiceControllerStatus.Running)
                    {
                        // Built under startStopSyncLock so a concurrent Start or Stop sees either
                        // no finders or both, and a pending start is acted on exactly once here.
                        lock (this.startStopSyncLock)
                        {
                            this.upnpDeviceFinderIPv4 = (UPNPLib.UPnPDeviceFinder)Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("E2085F28-FEB7-404A-B8E7-E659BDEAAA02")));
                            var addressFamilyControl = this.upnpDeviceFinderIPv4 as IUPnPAddressFamilyControl;
                            if (addressFamilyControl != null)
                            {
                                addressFamilyControl.SetAddressFamily(0x01); // UPNP_ADDRESSFAMILY_IPV4
                            }

                            this.upnpDeviceFinderIPv6 = (UPNPLib.UPnPDeviceFinder)Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("E2085F28-FEB7-404A-B8E7-E659BDEAAA02")));
                            var addressFamilyControlIPv6 = this.upnpDeviceFinderIPv6 as IUPnPAddressFamilyControl;
                            if (addressFamilyControlIPv6 != null)
                            {
                                addressFamilyControlIPv6.SetAddressFamily(0x02); // UPNP_ADDRESSFAMILY_IPV6
                            }

                            if (this.isStartRequested)
                            {
                                this.InternalStart();
                            }
                        }

                        isSsdpServiceRunning = true;
                    }
                    else
                    {
                        isSsdpServiceRunning = this.exitSsdpWatchWaitHandle.WaitOne(TimeSpan.FromSeconds(1));
                    }
                }
            }
        }

        /// <summary>
        /// Callers hold startStopSyncLock and both finders must exist; both searches use the same
        /// device type string, flags 0 and this object as the callback.
        /// </summary>
        private void InternalStart()
        {
            finderSearchIDIPv4 = this.upnpDeviceFinderIPv4.CreateAsyncFind("urn:schemas-upnp-org:device:" + upnpIdentifier, 0, this);
            upnpDeviceFinderIPv4.StartAsyncFind(finderSearchIDIPv4);

            finderSearchIDIPv6 = this.upnpDeviceFinderIPv6.CreateAsyncFind("urn:schemas-upnp-org:device:" + upnpIdentifier, 0, this);
            upnpDeviceFinderIPv6.StartAsyncFind(finderSearchIDIPv6);
        }

        public void SearchComplete(int searchID)
        {
        }

        /// <summary>
        /// Stops searches first, then signals the watcher and waits up to two seconds for it to end
        /// before the wait handle is disposed.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.Stop();

                if (this.ssdpWatchThread != null)
                {
                    this.exitSsdpWatchWaitHandle.Set();
                    this.ssdpWatchThread.Join(TimeSpan.FromSeconds(2));
                    this.ssdpWatchThread = null;
                }

                if (this.exitSsdpWatchWaitHandle != null)
                {
                    this.exitSsdpWatchWaitHandle.Dispose();
                }
            }
        }

        /// <summary>
        /// Lookups run under the dictionary's SyncRoot, so two threads asking for the same serial
        /// always get the same lock object.
        /// </summary>
        private object GetLockObject(string udn)
        {
            object lockObject;

            lock (((System.Collections.ICollection)this.deviceLocksByUdn).SyncRoot)
            {
                if (!this.deviceLocksByUdn.TryGetValue(udn, out lockObject))
                {
                    lockObject = new object();
                    this.deviceLocksByUdn.Add(udn, lockObject);
                }
            }

            return lockObject;
        }
    }
}
