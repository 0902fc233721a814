using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;

using Matrox;

namespace Sv2Updater
{
    /// <summary>
    /// Automatic search (UPnP) and the steps of detection that run on threads of their own.
    /// </summary>
    public partial class NetworkUpdaterUI : Form
    {
        /// <summary>
        /// Prefix of the device types searched for; the packages give the rest (UpnpIdentifier).
        /// </summary>
        private const string UpnpDeviceTypePrefix = "urn:schemas-upnp-org:device:";

        /// <summary>
        /// A name lookup slower than this (milliseconds) makes the name server slow.
        /// </summary>
        private const int SlowDnsResponseTime = 1000;

        private readonly object upnpDeviceLocaterWindowsLocker = new object();

        /// <summary>
        /// Automatic search and the address search hand their devices over under this name; the
        /// work is DeviceLocatedEx's.
        /// </summary>
        public void DeviceLocated(DeviceLocater.Device device, bool requirePing)
        {
            DeviceLocatedEx(device, requirePing);
        }

        /// <summary>
        /// The device types of the loaded packages, which automatic search looks for.
        /// </summary>
        private List<string> GetUpnpIdentifiers()
        {
            return fileContentsList.Select(contents => contents.UpnpIdentifier).Where(identifier => !string.IsNullOrWhiteSpace(identifier)).Distinct().ToList();
        }

        /// <summary>
        /// Windows: one UpnpMonitor per device type, made on the first start after a stop.
        /// </summary>
        private void StartUpnpDetectionWindows()
        {
            lock (upnpDeviceLocaterWindowsLocker)
            {
                if (upnpDeviceLocaterWindows == null)
                {
                    upnpDeviceLocaterWindows = GetUpnpIdentifiers().Select(identifier => new UpnpMonitor(DeviceLocated, DeviceLocater.DeviceType.UpnpDevice, identifier)).ToList();
                }

                foreach (UpnpMonitor monitor in upnpDeviceLocaterWindows)
                {
                    monitor.Start();
                }
            }
        }

        /// <summary>
        /// Stops and disposes the monitors, which ends the threads that wait for the SSDP service.
        /// </summary>
        private void StopUpnpDetectionWindows()
        {
            lock (upnpDeviceLocaterWindowsLocker)
            {
                if (upnpDeviceLocaterWindows != null)
                {
                    foreach (UpnpMonitor monitor in upnpDeviceLocaterWindows)
                    {
                        monitor.Dispose();
                    }

                    upnpDeviceLocaterWindows = null;
                }
            }
        }

        /// <summary>
        /// Mono: the client searches for the device types of the packages; client_DeviceAdded gets
        /// what it finds.
        /// </summary>
        private void StartUpnpDetectionMono()
        {
            foreach (string identifier in GetUpnpIdentifiers())
            {
                upnpDeviceLocaterMono.Browse(Mono.Upnp.DeviceType.Parse(UpnpDeviceTypePrefix + identifier));
            }
        }

        /// <summary>
        /// A Mono.Upnp client searches until it is disposed, and reports each device only once, so
        /// the search is stopped by disposing of the client and a new one waits for the next start.
        /// </summary>
        private void StopUpnpDetectionMono()
        {
            Mono.Upnp.Client stoppedClient = upnpDeviceLocaterMono;
            upnpDeviceLocaterMono = new Mono.Upnp.Client();
            upnpDeviceLocaterMono.DeviceAdded += new EventHandler<Mono.Upnp.DeviceEventArgs>(client_DeviceAdded);

            stoppedClient.DeviceAdded -= new EventHandler<Mono.Upnp.DeviceEventArgs>(client_DeviceAdded);
            stoppedClient.Dispose();
        }

        /// <summary>
        /// Hands a device found by the Mono.Upnp client over to detection as UpnpMonitor.DeviceAdded
        /// does on Windows: serial number from the UDN, address from the location of its
        /// description, on a thread of its own.
        /// </summary>
        private void client_DeviceAdded(object sender, Mono.Upnp.DeviceEventArgs e)
        {
            string serialNumber = UpnpMonitor.GetSerialFromUDN(e.Device.Udn);
            if (string.IsNullOrEmpty(serialNumber))
            {
                return;
            }

            foreach (string location in e.Device.Locations)
            {
                IPAddress deviceAddress;
                if (IPAddress.TryParse(new Uri(location).Host, out deviceAddress))
                {
                    DeviceLocater.Device device = UpnpMonitor.CreateDevice(deviceAddress, serialNumber, DeviceLocater.DeviceType.UpnpDevice);
                    new Thread(() => DeviceLocated(device, false)).Start();
                    break;
                }
            }
        }

        /// <summary>
        /// Contacts over SSH a device that the updater web service did not answer: as root with the
        /// legacy instruction set (ProcessorInterleave); as an SV2 device when Legacy.dll is there,
        /// else, or when that fails, as a legacy Garvevik device. goodDevice tells whether it answered.
        /// </summary>
        private void ContactDevice(DeviceLocater.Device device, out MatroxSv2NetworkDevice networkDevice, out bool goodDevice)
        {
            networkDevice = null;
            goodDevice = false;
            try
            {
                if (legacySv2Support)
                {
                    networkDevice = new MatroxSv2NetworkDevice(device.Address, new UpdateDelegate(ProgressReport), SourceFolder, HostAddress, device.SerialNumber, Resources, root, ProcessorInterleave, extraLogging);
                    goodDevice = networkDevice.RespondsToNetworkQuery();
                }

                if (!goodDevice && legacyGarvevikSupport)
                {
                    networkDevice = new MatroxGarvevikLegacyDevice(device.Address, new UpdateDelegate(ProgressReport), SourceFolder, HostAddress, device.SerialNumber, Resources, root, ProcessorInterleave, extraLogging);
                    goodDevice = networkDevice.RespondsToNetworkQuery();
                }
            }
            catch (Exception)
            {
                goodDevice = false;
            }
        }

        /// <summary>
        /// Reads the product information of a device contacted over SSH (and locked) into its
        /// firmware; the device counts as contacted when it gave a serial number.
        /// </summary>
        private void GetProductInformation(MatroxSv2NetworkDevice networkDevice, out ProductInformation productInformation, out bool deviceContacted)
        {
            try
            {
                productInformation = networkDevice.GetProductInformation();
                networkDevice.Firmware.ProductInformation = productInformation;
                deviceContacted = !string.IsNullOrWhiteSpace(productInformation?.SerialNumber);
            }
            catch (Exception)
            {
                productInformation = null;
                deviceContacted = false;
            }
        }

        /// <summary>
        /// Selects a device that needs no update, so that the update gives it the configuration
        /// (account mode, docker image), and marks it as needing configuration.
        /// </summary>
        /// <returns>Whether the device is selected.</returns>
        private bool SelectForConfigure(DeviceProgressIndicatorControl control, bool select)
        {
            if (control == null)
            {
                return false;
            }

            control.IsSelected = select;
            if (control.IsSelected)
            {
                control.Status = DeviceProgressIndicatorControl.UpdateStatus.RequiresConfiguration;
                ProgressReport(100, control.Identifier + ColonSpace + MatroxCommon.GetResourceString("ConfigureRequired"));
            }

            return control.IsSelected;
        }

        /// <summary>
        /// Times a lookup of this computer's name (HostAddress) by the name server, as a search
        /// by name waits on such lookups; slowDNS is set when it takes longer than
        /// SlowDnsResponseTime.
        /// </summary>
        private void ProfileDnsResponse()
        {
            Stopwatch stopwatch = Stopwatch.StartNew();
            try
            {
                Dns.GetHostEntry(HostAddress);
            }
            catch (SocketException)
            {
            }

            slowDNS = stopwatch.ElapsedMilliseconds > SlowDnsResponseTime;
        }
    }
}
