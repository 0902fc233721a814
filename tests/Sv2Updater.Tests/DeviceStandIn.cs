using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace Sv2Updater.Tests
{
    /// <summary>
    /// Starts the device stand-in (stubs/device) for a test: the devices given, each on its own
    /// loopback address, answer once Start returns; Dispose stops them. Use addresses no other test
    /// class uses at the same time (for example 127.0.N.x, N chosen per test class).
    /// </summary>
    public sealed class DeviceStandIn : IDisposable
    {
        /// <summary>
        /// One device. Unset members take the stand-in's defaults (family "updater", updater
        /// service version 15, hardware version 1, operational mode "LAN", device path
        /// "/dev/mmcblk0", UPnP identifier "Sv2UpnpDevice:1", ...).
        /// </summary>
        public class Device
        {
            public string Address { get; set; }
            /// <summary>Address of a second interface, for two-port devices.</summary>
            public string SecondAddress { get; set; }
            /// <summary>The second interface is listed but answers nothing, as a port without its cable.</summary>
            public bool? SecondPortUnplugged { get; set; }
            public string Serial { get; set; }
            /// <summary>"updater" (updater service on 443) or "7112" (routes on 8443 only).</summary>
            public string Family { get; set; }
            public string ProductName { get; set; }
            public string PcbNumber { get; set; }
            public string SubsysId { get; set; }
            public int? HardwareVersion { get; set; }
            public string Manufacturer { get; set; }
            public string ModelDescription { get; set; }
            /// <summary>Friendly name; default "ProductName-Serial".</summary>
            public string Name { get; set; }
            /// <summary>Component versions by component name.</summary>
            public Dictionary<string, string> Versions { get; set; }
            /// <summary>Plain passwords by user name (a reset gives these back).</summary>
            public Dictionary<string, string> Users { get; set; }
            /// <summary>Plain passwords of the domain users that get a token (7112 family).</summary>
            public Dictionary<string, string> DomainUsers { get; set; }
            /// <summary>Serves the recorder REST API.</summary>
            public bool? Recorder { get; set; }
            public string UpnpIdentifier { get; set; }
            public int? ServiceVersion { get; set; }
            public string OperationalMode { get; set; }
            public bool? Bonding { get; set; }
            public string DevicePath { get; set; }
            public int? CertificateDays { get; set; }
            public double? RebootSeconds { get; set; }
            /// <summary>Seconds per step of an update (copy quarters, components).</summary>
            public double? StepSeconds { get; set; }
            /// <summary>Recorder sessions: objects with Id, Title, MediaFiles (FileName, Size).</summary>
            public List<object> Sessions { get; set; }
            /// <summary>Scheduled recordings: objects with Id, Name, StartTime, EndTime, IsBroadcast.</summary>
            public List<object> Recordings { get; set; }
            /// <summary>Recorder temperature in °C.</summary>
            public double? Temperature { get; set; }
        }

        private readonly Process process;

        private DeviceStandIn(Process process)
        {
            this.process = process;
        }

        /// <summary>
        /// Starts the devices and waits until the stand-in says they are ready.
        /// </summary>
        public static DeviceStandIn Start(params Device[] devices)
        {
            return StartIn(null, devices);
        }

        /// <summary>
        /// Starts the devices inside a network namespace (ip netns exec), where automatic search may
        /// multicast, or on this machine's loopback when networkNamespace is null, and waits until
        /// the stand-in says they are ready.
        /// </summary>
        public static DeviceStandIn StartIn(string networkNamespace, params Device[] devices)
        {
            string settings = JsonConvert.SerializeObject(new { devices = devices }, new JsonSerializerSettings
            {
                NullValueHandling = NullValueHandling.Ignore,
                ContractResolver = new CamelCasePropertyNamesContractResolver(),
            });
            string arguments = "\"" + FindStandIn() + "\" - --parent " + Process.GetCurrentProcess().Id;
            ProcessStartInfo startInfo = new ProcessStartInfo(networkNamespace == null ? "dotnet" : "ip", networkNamespace == null ? arguments : "netns exec " + networkNamespace + " dotnet " + arguments)
            {
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            };
            Process process = Process.Start(startInfo);
            process.StandardInput.Write(settings);
            process.StandardInput.Close();
            DeviceStandIn standIn = new DeviceStandIn(process);

            if (process.StandardOutput.ReadLine() == "ready")
            {
                return standIn;
            }

            throw standIn.Failure("The device stand-in did not start" + (networkNamespace == null ? string.Empty : " in " + networkNamespace));
        }

        /// <summary>
        /// Stops a stand-in that did not start, and gives the error that says why, with what the
        /// stand-in wrote to its error output (read before the process is disposed).
        /// </summary>
        private InvalidOperationException Failure(string message)
        {
            if (!process.HasExited)
            {
                process.Kill();
            }

            string error = process.StandardError.ReadToEnd();
            Dispose();
            return new InvalidOperationException(message + ": " + error);
        }

        public void Dispose()
        {
            try
            {
                if (!process.HasExited)
                {
                    process.Kill();
                    process.WaitForExit(5000);
                }
            }
            catch (InvalidOperationException)
            {
            }

            process.Dispose();
        }

        /// <summary>
        /// Device.dll in stubs/device's own output, which the test project's reference builds.
        /// </summary>
        private static string FindStandIn()
        {
            for (DirectoryInfo folder = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory); folder != null; folder = folder.Parent)
            {
                string output = Path.Combine(folder.FullName, "stubs", "device", "bin");
                if (Directory.Exists(output))
                {
                    string found = Directory.GetFiles(output, "Device.dll", SearchOption.AllDirectories).OrderByDescending(File.GetLastWriteTimeUtc).FirstOrDefault();
                    if (found != null)
                    {
                        return found;
                    }
                }
            }

            throw new FileNotFoundException("Device.dll of stubs/device was not built.");
        }
    }
}
