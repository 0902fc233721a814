using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using Matrox;
using Xunit;

namespace Sv2Updater.Tests
{
    /// <summary>
    /// The main window. Its jobs run in the program itself, started from its command line in a
    /// folder of its own with two signed packages, against stand-in devices on 127.0.6.x; what it
    /// did is read from its exit code, its per-device log files and the devices.
    /// </summary>
    public class MainWindowTests : IClassFixture<MainWindowTests.ProgramCopy>
    {
        internal const string EncoderPackage = @"<?xml version=""1.0"" encoding=""utf-8""?>
<UpdatePackageContents>
  <Version>1.00.00.002</Version>
  <DevicePath>/dev/mmcblk0</DevicePath>
  <PasswordProtected>Full</PasswordProtected>
  <Manufacturer>Vendor</Manufacturer>
  <UpnpIdentifier>Sv2UpnpDevice:1</UpnpIdentifier>
  <ProductIdentifierList><string>07043548:2017</string></ProductIdentifierList>
  <ExcludedPcbRevisionList><string>07043548-02</string></ExcludedPcbRevisionList>
  <ModelList><string>2017::Encoder</string></ModelList>
  <Components>
    <Component>
      <Name>FIRMWARE</Name>
      <FriendlyName>Firmware</FriendlyName>
      <UpdateFileName>firmware.bin</UpdateFileName>
      <VersionList><string>1.00.00.002</string></VersionList>
      <ComponentImportance>Primary</ComponentImportance>
    </Component>
  </Components>
</UpdatePackageContents>";

        private const string DecoderPackage = @"<?xml version=""1.0"" encoding=""utf-8""?>
<UpdatePackageContents>
  <Version>2.00.00.001</Version>
  <DevicePath>/dev/mmcblk0</DevicePath>
  <PasswordProtected>Full</PasswordProtected>
  <ProductIdentifierList><string>07043600-00</string></ProductIdentifierList>
  <ModelList><string>2100::Decoder</string></ModelList>
  <Components>
    <Component>
      <Name>FIRMWARE</Name>
      <UpdateFileName>decoder.bin</UpdateFileName>
      <VersionList><string>2.00.00.001</string></VersionList>
      <ComponentImportance>Primary</ComponentImportance>
    </Component>
  </Components>
</UpdatePackageContents>";

        /// <summary>
        /// A copy of the program with the packages, signed by a key whose certificate lies beside it,
        /// and the stand-in devices.
        /// </summary>
        public class ProgramCopy : IDisposable
        {
            public readonly string Folder = Path.Combine(Path.GetTempPath(), "MainWindowTests-" + Guid.NewGuid().ToString("N")) + Path.DirectorySeparatorChar;

            public readonly DeviceStandIn StandIn;

            public ProgramCopy()
                : this(
                    Device("127.0.6.2", "07043548-01", "2017", "Vendor"),
                    Device("127.0.6.3", "07043548-01", "2017", "Vendor"),
                    Device("127.0.6.4", "07043548-02", "2017", "Vendor"),
                    Device("127.0.6.5", "07043548-01", "2018", "Vendor"),
                    Device("127.0.6.6", "07043600", "2100", "Vendor"),
                    Device("127.0.6.7", "07043548-01", "2017", "Other"))
            {
            }

            /// <summary>
            /// A copy with the stand-in devices given.
            /// </summary>
            protected ProgramCopy(params DeviceStandIn.Device[] devices)
            {
                StandIn = DeviceStandIn.Start(devices);
                Directory.CreateDirectory(Folder);
                // The plug-ins change what the program does; the certificate is the tests' own.
                string[] leftOut = { "Legacy.dll", "DevMode.dll", "BrandingExtension.dll", MatroxCommon.GetResourceString("PackageSigningCertificate") };
                foreach (string file in Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory).Where(file => !leftOut.Contains(Path.GetFileName(file))))
                {
                    File.Copy(file, Folder + Path.GetFileName(file));
                }

                Packages.WriteCertificate(Folder);
                Packages.WriteSigned(Folder + "encoder.contents.xml", EncoderPackage);
                Packages.WriteSigned(Folder + "decoder.contents.xml", DecoderPackage);
                File.WriteAllBytes(Folder + "firmware.bin", new byte[100000]);
                File.WriteAllBytes(Folder + "decoder.bin", new byte[1000]);
            }

            /// <summary>
            /// Runs the program with these switches until it ends (or is stopped after the time given),
            /// inside the network namespace given, if any.
            /// </summary>
            /// <returns>Its exit code; null when it had to be stopped.</returns>
            public int? Run(string switches, int seconds, Func<bool> done = null, string networkNamespace = null)
            {
                using (Process process = Start(switches, networkNamespace))
                {
                    DateTime limit = DateTime.Now.AddSeconds(seconds);
                    while (!process.WaitForExit(500))
                    {
                        if (DateTime.Now > limit || (done != null && done()))
                        {
                            process.Kill();
                            process.WaitForExit();
                            return null;
                        }
                    }

                    return process.ExitCode;
                }
            }

            /// <summary>
            /// Starts the program with these switches, inside the network namespace given, if any.
            /// </summary>
            public Process Start(string switches, string networkNamespace = null)
            {
                bool windows = Path.DirectorySeparatorChar == '\\';
                ProcessStartInfo startInfo = new ProcessStartInfo(windows ? Folder + "Sv2Updater.exe" : "mono", (windows ? string.Empty : "\"" + Folder + "Sv2Updater.exe\" ") + switches)
                {
                    UseShellExecute = false,
                    WorkingDirectory = Folder,
                };
                if (networkNamespace != null)
                {
                    startInfo.Arguments = "netns exec " + networkNamespace + " " + startInfo.FileName + " " + startInfo.Arguments;
                    startInfo.FileName = "ip";
                }

                return Process.Start(startInfo);
            }

            /// <summary>
            /// The lines that the program logged for a device (its serial number.log).
            /// </summary>
            public string Log(string serialNumber)
            {
                string file = Folder + serialNumber + ".log";
                return File.Exists(file) ? File.ReadAllText(file) : string.Empty;
            }

            /// <summary>
            /// Writes one more package contents file into the folder, signed like the others.
            /// </summary>
            public void AddPackage(string fileName, string contents)
            {
                Packages.WriteSigned(Folder + fileName, contents);
            }

            public void Dispose()
            {
                StandIn.Dispose();
                Directory.Delete(Folder, true);
            }

            internal static DeviceStandIn.Device Device(string address, string pcbNumber, string subsysId, string manufacturer)
            {
                return new DeviceStandIn.Device
                {
                    Address = address,
                    Serial = "SN" + address.Replace("127.0.", string.Empty).Replace(".", string.Empty),
                    ProductName = "Product",
                    PcbNumber = pcbNumber,
                    SubsysId = subsysId,
                    Manufacturer = manufacturer,
                    Versions = new Dictionary<string, string> { ["FIRMWARE"] = "1.00.00.001" },
                    Users = new Dictionary<string, string> { ["admin"] = "admin" },
                    StepSeconds = 1,
                };
            }
        }

        private readonly ProgramCopy program;

        public MainWindowTests(ProgramCopy program)
        {
            this.program = program;
        }

        /// <summary>
        /// Run silent (hidden window): the switch that makes Mono raise the window's Load again.
        /// </summary>
        [Fact]
        public void SearchByAddressListsTheSignedInDeviceUnderItsModelAndEnds()
        {
            int? exitCode = program.Run("-add=127.0.6.2 -ap=admin:admin -search -silent", 120);

            Assert.Equal(0, exitCode);
            string log = program.Log("SN62");
            Assert.Contains(MatroxCommon.GetResourceString("DeviceDetected").Replace("%address%", "127.0.6.2"), log);
            Assert.Contains(MatroxCommon.GetResourceString("DeviceIdentifiedAs") + "Encoder", log);
        }

        /// <summary>
        /// Automatic search (add=upnp) finds over SSDP the devices of the packages' UPnP type and
        /// detects them, then ends the search-only run with 0; it runs, with its device, in a network
        /// namespace of its own.
        /// </summary>
        [Fact]
        public void AutomaticSearchFindsTheDeviceOfThePackagesUpnpTypeAndDetectsIt()
        {
            string space = "sv2tests-" + Process.GetCurrentProcess().Id;
            string identified = MatroxCommon.GetResourceString("DeviceIdentifiedAs") + "Encoder";
            Ip("netns add " + space);
            try
            {
                Ip("netns exec " + space + " ip link set lo up");
                Ip("netns exec " + space + " ip link set lo multicast on");
                Ip("netns exec " + space + " ip route add 239.0.0.0/8 dev lo");
                using (DeviceStandIn.StartIn(space, ProgramCopy.Device("127.0.6.8", "07043548-01", "2017", "Vendor")))
                {
                    Assert.Equal(0, program.Run("-add=upnp -ap=admin:admin -search", 90, null, space));
                }
            }
            finally
            {
                Ip("netns delete " + space);
            }

            Assert.Contains(MatroxCommon.GetResourceString("DeviceDetected").Replace("%address%", "127.0.6.8"), program.Log("SN68"));
            Assert.Contains(identified, program.Log("SN68"));
        }

        /// <summary>
        /// Run again, the device now up to date gets nothing; a device not signed in (wrong
        /// password, the remaining unknown units skipped) makes the run fail.
        /// </summary>
        [Fact]
        public void UpdateFromTheCommandLineSendsThePackageWithoutAClickAndEndsWithZero()
        {
            string complete = MatroxCommon.GetResourceString("UpdateCompleteTime").Split('%')[0];
            int? exitCode = program.Run("-add=127.0.6.3 -ap=admin:admin -g", 400);

            Assert.Equal(0, exitCode);
            Assert.Contains(WebUpdaterClient.GetDeviceInfo("127.0.6.3", "/api/updater/info"), pair => pair.Name.ToUpperInvariant() == "FIRMWARE" && pair.Value == "1.00.00.002");
            Assert.Contains(complete, program.Log("SN63"));

            Assert.Equal(0, program.Run("-add=127.0.6.3 -ap=admin:admin -g", 120));
            Assert.Single(Regex.Matches(program.Log("SN63"), Regex.Escape(complete)));
            Assert.Equal(1, program.Run("-add=127.0.6.3 -ap=admin:wrong -su -g", 120));
        }

        /// <summary>
        /// In account mode, the update gives every device the configuration of the options (here
        /// the pan switches): the device updated after its package, the one up to date alone.
        /// </summary>
        [Fact]
        public void AnAccountModeUpdateGivesEachDeviceTheConfiguration()
        {
            program.AddPackage("account.contents.xml", EncoderPackage.Replace(">Full<", ">Control<").Replace("07043548:2017", "07043700:2200").Replace("2017::Encoder", "2200::Recorder"));
            DeviceStandIn.Device[] devices = { ProgramCopy.Device("127.0.6.9", "07043700-00", "2200", "Vendor"), ProgramCopy.Device("127.0.6.10", "07043700-00", "2200", "Vendor") };
            devices[1].Versions["FIRMWARE"] = "1.00.00.002";
            foreach (DeviceStandIn.Device device in devices)
            {
                device.ProductName = "Recorder";
                device.Recorder = true;
                device.Users[NetworkUpdaterUI.TalmevelUser] = "recorder";
            }

            try
            {
                using (DeviceStandIn.Start(devices))
                {
                    Assert.Equal(0, program.Run("-add=127.0.6.9 -add=127.0.6.10 -ap=" + NetworkUpdaterUI.TalmevelUser + ":recorder -panuri=https://key-6@site.example/ -g", 400));

                    foreach (DeviceStandIn.Device device in devices)
                    {
                        new WebUpdaterClient(device.Address, NetworkUpdaterUI.TalmevelUser, MatroxCommon.GetSecureString("recorder"), string.Empty).GetTalmevelConfiguration(out MelvaDex.Configure.TalmevelConfiguration configuration);
                        Assert.Equal("site.example", configuration.TalmevelUri.Host);
                    }
                    Assert.Contains(MatroxCommon.GetResourceString("UpdateCompleteTime").Split('%')[0], program.Log("SN69"));
                    Assert.DoesNotContain(MatroxCommon.GetResourceString("FileTransferCompleteSeconds").Split('%')[0], program.Log("SN610"));
                }
            }
            finally
            {
                File.Delete(program.Folder + "account.contents.xml");
            }
        }

        /// <summary>
        /// A package that requires the licence agreement ends the program at its start while the
        /// agreement is not accepted (here it cannot be: no EULA.rtf lies beside the program to
        /// show); once EULA_ACCEPTED.txt records the acceptance, the program runs.
        /// </summary>
        [Fact]
        public void APackageThatRequiresTheEulaEndsTheProgramUntilItIsAccepted()
        {
            program.AddPackage("eula.contents.xml", EncoderPackage.Replace("</PasswordProtected>", "</PasswordProtected><RequiresEula>true</RequiresEula>"));
            string accepted = program.Folder + "EULA_ACCEPTED.txt";
            try
            {
                Assert.Equal(0, program.Run(string.Empty, 60));
                Assert.False(File.Exists(accepted));
                File.WriteAllText(accepted, "YES");
                Assert.Null(program.Run(string.Empty, 10));
            }
            finally
            {
                File.Delete(program.Folder + "eula.contents.xml");
                File.Delete(accepted);
            }
        }

        /// <summary>
        /// With Legacy.dll beside the program, a package whose signature does not check is taken
        /// (without it, a message tells of the rejected package and the program waits): the program
        /// goes on to its switches, where a branding switch without its extension ends it with 17.
        /// </summary>
        [Fact]
        public void TheLegacyPlugInMakesAnUnsignedPackageAcceptable()
        {
            File.WriteAllText(program.Folder + "unsigned.contents.xml", EncoderPackage);
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Legacy.dll"), program.Folder + "Legacy.dll");
            try
            {
                Assert.Equal(17, program.Run("-g -setbrand", 60));
            }
            finally
            {
                File.Delete(program.Folder + "unsigned.contents.xml");
                File.Delete(program.Folder + "Legacy.dll");
            }
        }

        [Fact]
        public void ABrandingSwitchWithoutTheBrandingExtensionEndsTheProgramWith17()
        {
            Assert.Equal(17, program.Run("-g -setbrand", 60));
        }

        /// <summary>
        /// The package goes by PCB number prefix and subsystem ID, less its excluded PCB revisions
        /// and other manufacturers; a PCB number without revision counts as revision 00.
        /// </summary>
        [Fact]
        public void DetectionMatchesEachDeviceToThePackageOfItsPcbNumberAndSubsystem()
        {
            string unsupported = MatroxCommon.GetResourceString("ErrorUnsupported");
            string[] rejected = { "SN64", "SN65", "SN67" };
            string decoder = MatroxCommon.GetResourceString("DeviceIdentifiedAs") + "Decoder";

            program.Run("-add=127.0.6.4 -add=127.0.6.5 -add=127.0.6.6 -add=127.0.6.7 -ap=admin:admin -search", 120,
                () => rejected.All(serial => program.Log(serial).Contains(unsupported)) && program.Log("SN66").Contains(decoder));

            Assert.All(rejected, serial => Assert.Contains(unsupported, program.Log(serial)));
            Assert.Contains(decoder, program.Log("SN66"));
            Assert.DoesNotContain(unsupported, program.Log("SN66"));
        }

        /// <summary>
        /// A package whose signature does not check is rejected, while the window is made (before
        /// its progress tracker exists), with the error on which the program ends with 18.
        /// </summary>
        [Fact]
        public void AnUnsignedPackageIsRejectedAsCorrupted()
        {
            NetworkUpdaterUI window = Internals.Window();
            string folder = Path.Combine(Path.GetTempPath(), "MainWindowTests-" + Guid.NewGuid().ToString("N")) + Path.DirectorySeparatorChar;
            Directory.CreateDirectory(folder);
            File.WriteAllText(folder + "unsigned.contents.xml", EncoderPackage);
            Internals.SetField(window, "componentReader", new MatroxSv2FirmwareComponents());
            window.SourceFolder = folder;

            try
            {
                Exception rejected = Assert.ThrowsAny<Exception>(() => Internals.Call(window, "ReadContentsFiles"));
                Assert.Contains("Corrupted xml file rejected", rejected.Message);
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }

        /// <summary>
        /// A report "key: text" goes to key.log, with the time the text starts with in brackets, if
        /// any; the missing-device log shows in the window as WARNING; EMPTY writes a blank line.
        /// </summary>
        [Fact]
        public void ProgressReportLogsToTheKeysFileWithTheDevicesTime()
        {
            NetworkUpdaterUI window = Internals.Window();
            ListBox log = new ListBox();
            IntPtr handle = log.Handle;
            Internals.SetField(window, "listBoxLog", log);
            Internals.SetField(window, "progressTracker", new ProgressTracker(new ProgressBar(), new FlowLayoutPanel(), null, window));
            string key = "MainWindowTests-" + Guid.NewGuid().ToString("N");
            string missingDeviceLog = MatroxCommon.GetResourceString("DeviceNotDetected");

            try
            {
                Internals.Call(window, "ProgressReport", -1, key + ": [2020-01-02 3:04:05] ok");
                Internals.Call(window, "ProgressReport", 40, key + ": EMPTY");
                Internals.Call(window, "ProgressReport", -1, "missing_device.log: " + missingDeviceLog);
                Application.DoEvents();

                Assert.Equal(new[] { new DateTime(2020, 1, 2, 3, 4, 5) + ":  ok", string.Empty }, File.ReadAllLines(key + ".log"));
                Assert.EndsWith(": " + missingDeviceLog, File.ReadAllLines("missing_device.log").Last());
                Assert.Equal(new[] { key + ":  ok", string.Empty, "WARNING: " + missingDeviceLog }, log.Items.Cast<string>().ToArray());
            }
            finally
            {
                File.Delete(key + ".log");
                File.Delete("missing_device.log");
            }
        }

        /// <summary>
        /// Sorting by name groups the rows by model in order of first appearance; by serial number
        /// and address it sorts them as text; by update need it puts those requiring an update
        /// first, then those updating, then the unauthorized ones.
        /// </summary>
        [Fact]
        public void SortingOrdersTheDeviceList()
        {
            ProgressTracker tracker = Tracker(out FlowLayoutPanel list);
            AddRow(tracker, "SN2", "Decoder", "127.0.0.9", DeviceProgressIndicatorControl.UpdateStatus.RequiresUpdate);
            AddRow(tracker, "SN1", "Encoder", "127.0.0.10", DeviceProgressIndicatorControl.UpdateStatus.UpToDate);
            AddRow(tracker, "SN3", "Decoder", "127.0.0.2", DeviceProgressIndicatorControl.UpdateStatus.Unauthorized);
            Func<string[]> order = () => Identifiers(list);

            tracker.SortItems(ProgressTracker.SortByCriteria.Name);
            Assert.Equal(new[] { "SN2", "SN3", "SN1" }, order());
            tracker.SortItems(ProgressTracker.SortByCriteria.SerialNumber);
            Assert.Equal(new[] { "SN1", "SN2", "SN3" }, order());
            tracker.SortItems(ProgressTracker.SortByCriteria.Address);
            Assert.Equal(new[] { "SN1", "SN3", "SN2" }, order());
            tracker.SortItems(ProgressTracker.SortByCriteria.RequiresUpdate);
            Assert.Equal(new[] { "SN2", "SN3", "SN1" }, order());
        }

        [Fact]
        public void SortingByAddressKeepsEveryDeviceWhenTwoShareAnAddress()
        {
            ProgressTracker tracker = Tracker(out FlowLayoutPanel list);
            AddRow(tracker, "SN2", "Decoder", "Unknown", DeviceProgressIndicatorControl.UpdateStatus.UpToDate);
            AddRow(tracker, "SN1", "Encoder", "127.0.0.10", DeviceProgressIndicatorControl.UpdateStatus.UpToDate);
            AddRow(tracker, "SN3", "Decoder", "Unknown", DeviceProgressIndicatorControl.UpdateStatus.UpToDate);

            tracker.SortItems(ProgressTracker.SortByCriteria.Address);

            Assert.Equal(new[] { "SN1", "SN2", "SN3" }, Identifiers(list));
        }

        /// <summary>
        /// The window's thread, here waiting for the list's lock as it does to sort the list, runs
        /// no messages meanwhile; a worker adding and clearing rows must not hold the lock until it
        /// does.
        /// </summary>
        [Fact]
        public void TheWindowGetsTheDeviceListWhileAWorkerAddsAndClearsRows()
        {
            ProgressTracker tracker = Tracker(out FlowLayoutPanel list);
            ReaderWriterLockSlim listLock = (ReaderWriterLockSlim)typeof(ProgressTracker).GetField("deviceProgressIndicatorControlListLocker", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            Thread worker = new Thread(() =>
            {
                AddRow(tracker, "SN1", "Encoder", "127.0.0.10", DeviceProgressIndicatorControl.UpdateStatus.UpToDate);
                tracker.Clear();
                AddRow(tracker, "SN2", "Decoder", "127.0.0.9", DeviceProgressIndicatorControl.UpdateStatus.UpToDate);
            }) { IsBackground = true };

            worker.Start();
            try
            {
                worker.Join(1000);
                Assert.True(listLock.TryEnterWriteLock(TimeSpan.FromSeconds(5)));
                listLock.ExitWriteLock();
            }
            finally
            {
                while (!worker.Join(50))
                {
                    Application.DoEvents();
                }
            }

            Application.DoEvents();
            Assert.Equal(new[] { "SN2" }, Identifiers(list));
        }

        /// <summary>
        /// A tracker of a device list whose window handle exists, as the window's does.
        /// </summary>
        private static ProgressTracker Tracker(out FlowLayoutPanel list)
        {
            list = new FlowLayoutPanel();
            IntPtr handle = list.Handle;
            return new ProgressTracker(new ProgressBar(), list, null, null);
        }

        /// <summary>
        /// The serial numbers of the list's rows, in their order.
        /// </summary>
        private static string[] Identifiers(FlowLayoutPanel list)
        {
            return list.Controls.Cast<DeviceProgressIndicatorControl>().Select(row => row.Identifier).ToArray();
        }

        private static void AddRow(ProgressTracker tracker, string serialNumber, string model, string address, DeviceProgressIndicatorControl.UpdateStatus status)
        {
            MatroxSv2NetworkDevice device = new MatroxSv2NetworkDevice(address, null, string.Empty, string.Empty, serialNumber, null, string.Empty, string.Empty);
            tracker.AddItem(serialNumber, model + "-" + serialNumber, device, new DeviceLocater.Device { Address = address, SerialNumber = serialNumber });
            tracker.SetName(serialNumber, model);
            tracker.SetAddress(serialNumber, address);
            tracker.SetStatus(serialNumber, status);
        }

        internal static void Ip(string arguments)
        {
            using (Process ip = Process.Start(new ProcessStartInfo("ip", arguments) { UseShellExecute = false }))
            {
                ip.WaitForExit();
            }
        }
    }
}
