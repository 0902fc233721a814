using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Threading;
using Matrox;
using MelvaDex.Net.MatroxRESTAPI.Types;
using Sv2Updater.talmevel;
using Xunit;

namespace Sv2Updater.Tests
{
    /// <summary>
    /// The device clients (WebUpdaterClient, talmevel.DeviceHttpClient) against stand-in devices on
    /// 127.0.4.x.
    /// </summary>
    public class WebClientTests : IClassFixture<WebClientTests.Devices>
    {
        private const string Encoder = "127.0.4.2";
        private const string Recorder = "127.0.4.3";
        private const string Transmitter = "127.0.4.4";

        /// <summary>
        /// An encoder (updater service), a recorder and a 7112-family transmitter.
        /// </summary>
        public sealed class Devices : IDisposable
        {
            public readonly DeviceStandIn StandIn = DeviceStandIn.Start(
                new DeviceStandIn.Device { Address = Encoder, Serial = "ENC0042", ProductName = "Encoder", PcbNumber = "07043548-01", SubsysId = "2017", Manufacturer = "Vendor", Versions = new Dictionary<string, string> { ["FIRMWARE"] = "1.0.0" }, Users = new Dictionary<string, string> { ["admin"] = "encoder" }, StepSeconds = 0.1, RebootSeconds = 0.5, CertificateDays = 30 },
                new DeviceStandIn.Device { Address = Recorder, Serial = "REC0043", ProductName = "Recorder", PcbNumber = "07043600-00", Recorder = true, Users = new Dictionary<string, string> { ["mvxrrAdmin"] = "recorder" },
                    Sessions = new List<object> { new { Id = "s1", Title = "Lecture", MediaFiles = new[] { new { FileName = "a.mp4", Size = 1000 }, new { FileName = "b.mp4", Size = 500 } } } } },
                new DeviceStandIn.Device { Address = Transmitter, Serial = "TX0044", Family = "7112", ProductName = "Transmitter", PcbNumber = "07112000-00", Users = new Dictionary<string, string> { ["admin"] = "123456" } });

            public void Dispose()
            {
                StandIn.Dispose();
            }
        }

        private static WebUpdaterClient Client(string password)
        {
            return new WebUpdaterClient(Encoder, "admin", MatroxCommon.GetSecureString(password), Path.GetTempPath());
        }

        /// <summary>
        /// Another updater (host) takes or gives back the encoder's lock.
        /// </summary>
        private static void LockAs(string host, string path = "/api/updater/lock")
        {
            global::BrandingExtension.DeviceRequest.Post("https://" + Encoder + path, "{\"hostAddress\":\"" + host + "\"}", "admin", "encoder", null);
        }

        [Fact]
        public void The7112FamilyHasNoUpdaterServiceAndTheSelfSignedCertificateIsRecordedWithItsExpiry()
        {
            Assert.Equal(-1, WebUpdaterClient.GetUpdaterServiceVersion(Transmitter).CurrentVersion);
            Assert.False(Client("encoder").CertificateSigned);
            Assert.InRange(Client("encoder").CertificateExpirationDate, DateTime.Now.AddDays(29), DateTime.Now.AddDays(31));
        }

        [Fact]
        public void WrongPasswordIsRefused()
        {
            WebException refused = Assert.Throws<WebException>(() => WebUpdaterClient.GetDeviceInfo(Transmitter, ":8443/api/v1/system/user", "admin", MatroxCommon.GetSecureString("654321"), false, null, "8443"));

            Assert.Contains("(401)", refused.Message);
            Assert.Equal(WebUpdaterClient.Status.Unauthorized, Client("wrong").Lock());
            Assert.Empty(WebUpdaterClient.GetDeviceInfo("127.0.4.99", "/api/updater/info"));
        }

        [Fact]
        public void ALockHeldByAnotherHostIsReportedAsLocked()
        {
            WebUpdaterClient client = Client("encoder");
            // An update keeps its host's lock; the device starts free of it.
            client.Unlock();
            LockAs("other-host");
            try
            {
                Assert.Equal(WebUpdaterClient.Status.Locked, client.Lock());
            }
            finally
            {
                LockAs("other-host", "/api/updater/unlock");
            }
        }

        [Fact]
        public void FileIsSentInChunksAndItsMd5Matches()
        {
            WebUpdaterClient client = Client("encoder");
            string file = Path.Combine(Path.GetTempPath(), "webclienttests-" + Guid.NewGuid() + ".prq");
            byte[] data = new byte[2500000];
            new Random(4).NextBytes(data);
            File.WriteAllBytes(file, data);
            try
            {
                // An update keeps its host's lock; the device starts free of it.
                client.Unlock();
                Assert.False(client.StartTransfer(true));
                Assert.Equal(WebUpdaterClient.Status.Success, client.Lock());
                Assert.True(client.StartTransfer(true));

                long bytes;
                Assert.True(client.SendFileHttpsChunks(file, out bytes));

                Assert.Equal(data.Length, bytes);
                using (MD5 md5 = MD5.Create())
                {
                    Assert.Equal(BitConverter.ToString(md5.ComputeHash(data)).Replace("-", string.Empty).ToLower(), client.GetFileMd5(Path.GetFileNameWithoutExtension(file)));
                }
                Assert.Equal(string.Empty, client.GetFileMd5("missing.bin"));
            }
            finally
            {
                client.Unlock();
                File.Delete(file);
            }
        }

        [Fact]
        public void PackageOfTheFolderIsCheckedSentAndUpdatedThenTheVersionMatches()
        {
            string folder = Path.Combine(Path.GetTempPath(), "webclienttests-" + Guid.NewGuid()) + Path.DirectorySeparatorChar;
            Directory.CreateDirectory(folder);
            File.WriteAllText(folder + "firmware.bin", "new firmware");
            File.WriteAllText(folder + "encoder.contents.xml",
                "<UpdatePackageContents><Version>2.0.0</Version><ProductIdentifierList><string>07043548:2017</string></ProductIdentifierList><Components>" +
                "<Component><Name>FIRMWARE</Name><FriendlyName>Firmware</FriendlyName><UpdateFileName>firmware.bin</UpdateFileName>" +
                "<VersionList><string>2.0.0</string></VersionList><ComponentImportance>Primary</ComponentImportance></Component></Components></UpdatePackageContents>");
            try
            {
                WebUpdaterClient client = new WebUpdaterClient(Encoder, "admin", MatroxCommon.GetSecureString("encoder"), folder, true, false);
                Assert.Equal(WebUpdaterClient.Status.RequiresUpdate, client.DeviceStatus);

                Assert.True(client.StartUpdateProcess((int)UpdateParameters.SuppressFinalReboot, false, true));
                DateTime limit = DateTime.Now.AddSeconds(30);
                while (client.IsUpdateRunning() && DateTime.Now < limit)
                {
                    Thread.Sleep(200);
                }

                Assert.Equal(WebUpdaterClient.Status.Success, client.DeviceStatus);
                Assert.Contains(client.GetLog(false), line => line.StartsWith("Firmware took ") && line.Contains("seconds to complete (100%)"));
                Assert.Equal(WebUpdaterClient.Status.Success, new WebUpdaterClient(Encoder, "admin", MatroxCommon.GetSecureString("encoder"), folder, true, false).DeviceStatus);
                Assert.Equal("/dev/mmcblk0p3", client.GetBootPath());
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void DeviceHttpClientReadsStatusAndSessions()
        {
            DeviceHttpClient client = new DeviceHttpClient("mvxrrAdmin", "recorder");

            StatusResponse status = client.GetStatus(IPAddress.Parse(Recorder));
            SessionResponse sessions = client.GetSessions(IPAddress.Parse(Recorder));

            Assert.Equal(StatusResponse.WebConnectionStatus.NotConfigured, status.Status.WebConnectionStatus);
            Assert.Equal(StatusResponse.CurrentRecordingState.Previewing, status.Status.CurrentRecordingState);
            Assert.Empty(status.Recordings);
            SessionResponse.SessionData session = Assert.Single(sessions.Sessions);
            Assert.Equal("Lecture", session.Title);
            Assert.Equal(1500, session.TotalSize);
            Assert.Throws<WebException>(() => new DeviceHttpClient("mvxrrAdmin", string.Empty).GetSessions(IPAddress.Parse(Recorder)));
        }
    }
}
