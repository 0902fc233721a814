using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using MelvaDex.Configure;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Sv2Updater;
using Utilities.Device;

namespace Matrox
{
    /// <summary>
    /// Client of a device's updater web service: HTTPS on port 443 (the 7112 family's routes on
    /// 8443), JSON bodies, basic authentication with the user and password it was given (the
    /// password in its protected form, revealed only to build a request). The device's
    /// self-signed certificate is accepted; whether it is CA-signed and when it expires are kept.
    /// </summary>
    public class WebUpdaterClient
    {
        /// <summary>
        /// The result of a request. Success is 0.
        /// </summary>
        public enum Status
        {
            Success = 0,
            RequiresUpdate,
            FailedUpdate,
            Locked,
            Unauthorized,
            Failed
        }

        /// <summary>
        /// What was learned of a device at an address: its updater service version and its
        /// certificate. ClearList forgets it.
        /// </summary>
        private class DeviceRecord
        {
            public VersionInformation? ServiceVersion;
            public DateTime CertificateExpirationDate;
            public bool CertificateSigned;
        }

        private const int ChunkSize = 1024 * 1024;
        private const int RequestTimeout = 15000;
        private static readonly Dictionary<string, DeviceRecord> deviceList = new Dictionary<string, DeviceRecord>();

        private string userName;
        private string password;
        private readonly string sourceFolder;
        private readonly bool versionChecking;
        private readonly bool excludeICT2100;
        private readonly bool skipVerifyFileOnUpload;
        private readonly string connectionGroup;
        private Status? deviceStatus;

        /// <summary>
        /// A client for the device at address.
        /// </summary>
        /// <param name="address">Device address (IPv4, IPv6 or name).</param>
        /// <param name="user">User name.</param>
        /// <param name="password">Password, in its protected form (MatroxCommon.GetSecureString).</param>
        /// <param name="sourceFolder">Folder of the firmware package that DeviceStatus and StartUpdateProcess use.</param>
        /// <param name="versionChecking">DeviceStatus compares the package's versions with the device's.</param>
        /// <param name="excludeICT2100">The version check leaves out the ICT2100 components.</param>
        /// <param name="useSharedClient">Requests share their connections with the other clients; otherwise this client keeps its own.</param>
        /// <param name="skipVerifyFileOnUpload">SendFileHttpsChunks does not compare the device's MD5 of the file with the local one.</param>
        public WebUpdaterClient(string address, string user, string password, string sourceFolder, bool versionChecking = false, bool excludeICT2100 = false,
            bool useSharedClient = false, bool skipVerifyFileOnUpload = false)
        {
            Address = address;
            this.userName = user;
            this.password = password;
            this.sourceFolder = sourceFolder;
            this.versionChecking = versionChecking;
            this.excludeICT2100 = excludeICT2100;
            this.skipVerifyFileOnUpload = skipVerifyFileOnUpload;
            this.connectionGroup = useSharedClient ? null : Guid.NewGuid().ToString();
        }

        /// <summary>
        /// The device's address; a device that moved is followed by setting it.
        /// </summary>
        public string Address { get; set; }

        /// <summary>
        /// The updater service version of the device.
        /// </summary>
        public VersionInformation WebServiceVersion
        {
            get { return GetUpdaterServiceVersion(Address); }
        }

        /// <summary>
        /// The expiry of the device's certificate.
        /// </summary>
        public DateTime CertificateExpirationDate
        {
            get { return GetCertificateRecord().CertificateExpirationDate; }
        }

        /// <summary>
        /// True when the device's certificate is signed by a trusted authority (not self-signed).
        /// </summary>
        public bool CertificateSigned
        {
            get { return GetCertificateRecord().CertificateSigned; }
        }

        /// <summary>
        /// With version checking, whether the package of the source folder is already on the
        /// device (Success) or not (RequiresUpdate); after StartUpdateProcess, FailedUpdate once the
        /// device reports the update failed.
        /// </summary>
        public Status DeviceStatus
        {
            get
            {
                if (deviceStatus == null && versionChecking)
                {
                    deviceStatus = CheckVersions();
                }

                return deviceStatus ?? Status.Success;
            }
        }

        #region Static members
        /// <summary>
        /// True for an IPv4 address in dotted form or an IPv6 address (bracketed or not); false
        /// for a name.
        /// </summary>
        public static bool IsIpAddress(string address)
        {
            IPAddress ipAddress;
            string trimmed = (address ?? string.Empty).Trim('[', ']');
            return IPAddress.TryParse(trimmed, out ipAddress) &&
                (ipAddress.AddressFamily == AddressFamily.InterNetworkV6 || trimmed.Split('.').Length == 4);
        }

        /// <summary>
        /// Resolves a name with the system resolver; an IPv4 address is preferred. Returns an empty
        /// string when the name does not resolve.
        /// </summary>
        public static string GetIpAddressFromDnsAddress(string dnsAddress)
        {
            try
            {
                IPAddress[] addresses = Dns.GetHostAddresses(dnsAddress);
                IPAddress address = addresses.FirstOrDefault(a => a.AddressFamily == AddressFamily.InterNetwork) ?? addresses.FirstOrDefault();
                return address == null ? string.Empty : address.ToString();
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// An address as it is when it is one, else the address the name resolves to (the name
        /// itself when it does not resolve).
        /// </summary>
        public static string GetIPAddressFromUnknownAddress(string address)
        {
            if (IsIpAddress(address))
            {
                return address.Trim('[', ']');
            }

            string resolved = GetIpAddressFromDnsAddress(address);
            return string.IsNullOrEmpty(resolved) ? address : resolved;
        }

        /// <summary>
        /// Puts the host of a URL in brackets when it is a bare IPv6 address (with the zone's '%'
        /// written "%25" when encodeScope is set), and adds the port when one is given and the URL
        /// has none. For example "https://fe80::1/api" gives "https://[fe80::1]/api".
        /// </summary>
        public static string FixIPv6Address(string url, bool encodeScope, string port)
        {
            Match match = Regex.Match(url ?? string.Empty, @"^(?<scheme>[a-zA-Z]+://)(?<host>[^/]*)(?<rest>.*)$");
            if (!match.Success)
            {
                return url;
            }

            string host = match.Groups["host"].Value;
            IPAddress address;
            if (!host.StartsWith("[") && host.Contains(":") && IPAddress.TryParse(host, out address) && address.AddressFamily == AddressFamily.InterNetworkV6)
            {
                host = "[" + (encodeScope ? host.Replace("%", "%25") : host) + "]";
            }

            if (!string.IsNullOrEmpty(port) && !Regex.IsMatch(host, @"(^[^:]*|\])(:\d+)$"))
            {
                host = host + ":" + port;
            }

            return match.Groups["scheme"].Value + host + match.Groups["rest"].Value;
        }

        /// <summary>
        /// Forgets what is known of every device (updater service versions and certificates).
        /// </summary>
        public static void ClearList()
        {
            lock (deviceList)
            {
                deviceList.Clear();
            }
        }

        /// <summary>
        /// The version of the updater service of the device at address; CurrentVersion is -1 when
        /// no updater service answers.
        /// </summary>
        public static VersionInformation GetUpdaterServiceVersion(string address)
        {
            DeviceRecord record = GetRecord(address);
            if (record.ServiceVersion != null)
            {
                return record.ServiceVersion.Value;
            }

            VersionInformation version = new VersionInformation { CurrentVersion = -1, MinimumSupportedVersion = -1 };
            try
            {
                JObject answer = JObject.Parse(Exchange("GET", BuildUrl(address, "/api/updater/version", null), null, null, null, null).Text);
                version.CurrentVersion = (int)answer["currentVersion"];
                version.MinimumSupportedVersion = (int)answer["minimumSupportedVersion"];
                record.ServiceVersion = version;
            }
            catch (Exception)
            {
            }

            return version;
        }

        /// <summary>
        /// The name the device gives itself, or productIdentifier when it gives none.
        /// </summary>
        public static string GetFriendlyName(string address, string productIdentifier)
        {
            try
            {
                NameValuePair name = GetDeviceInfo(address, "/api/updater/info").FirstOrDefault(p => p.Name == "FRIENDLYNAME");
                if (name != null && !string.IsNullOrWhiteSpace(name.Value))
                {
                    return name.Value;
                }
            }
            catch (Exception)
            {
            }

            return productIdentifier;
        }

        /// <summary>
        /// The device's network interfaces, or null when the device does not answer.
        /// </summary>
        public static List<DeviceNetworkInterface> GetNetworkInterfaces(string address)
        {
            try
            {
                JArray services = JArray.Parse(Exchange("GET", BuildUrl(address, "/api/updater/network/interfaces", null), null, null, null, null).Text);
                return services.OfType<JObject>().Select(service => new DeviceNetworkInterface(
                    service["Ethernet"]?.ToObject<Dictionary<string, string>>(),
                    service["IPv4"]?.ToObject<Dictionary<string, string>>(),
                    service["IPv4.Configuration"]?.ToObject<Dictionary<string, string>>(),
                    service["Nameservers"]?.ToObject<List<string>>() ?? new List<string>())).ToList();
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// The information a device gives at path (for example "/api/updater/info" or
        /// ":8443/api/v1/device/info"), one pair per value of the JSON answer (values of nested
        /// objects included). A domain user signs in with its token, others with the user and
        /// password (protected form); without a user the request goes unauthenticated. An empty
        /// list when the device cannot be reached by an unauthenticated read (the waits for a
        /// restarting device poll so); an HTTP error answer (such as 401), or no answer to a
        /// signed-in request (which the sign-in checks read as an error, not a wrong password), is
        /// thrown as a WebException.
        /// </summary>
        public static List<NameValuePair> GetDeviceInfo(string address, string path, string user = null, string password = null, bool isDomain = false, string token = null, string port = null)
        {
            List<NameValuePair> pairs = new List<NameValuePair>();
            try
            {
                string authorization = isDomain ? "Bearer " + token : BasicAuthorization(user, password);
                Response response = Exchange("GET", BuildUrl(address, path, port), authorization, null, null, null);
                AddPairs(pairs, JToken.Parse(response.Text));
            }
            catch (WebException e) when (e.Response == null && user == null)
            {
            }

            return pairs;
        }
        #endregion

        #region Device operations
        /// <summary>
        /// Takes the device's update lock for this host.
        /// </summary>
        public Status Lock()
        {
            return LockRequest("/api/updater/lock");
        }

        /// <summary>
        /// Gives back the update lock this host holds.
        /// </summary>
        public Status Unlock()
        {
            return LockRequest("/api/updater/unlock");
        }

        /// <summary>
        /// Asks the device to receive files (over HTTPS, or FTP when useHttps is false).
        /// </summary>
        public bool StartTransfer(bool useHttps)
        {
            return Post("/api/updater/transfer", new { https = useHttps }) == Status.Success;
        }

        /// <summary>
        /// Sends a file to the device's update folder in chunks (a ".prq" file is stored without
        /// that extension). bytesTransferred counts the bytes the device accepted.
        /// </summary>
        public bool SendFileHttpsChunks(string file, out long bytesTransferred)
        {
            bytesTransferred = 0;
            string remoteName = GetRemoteName(file);
            try
            {
                using (FileStream stream = File.OpenRead(file))
                {
                    byte[] buffer = new byte[ChunkSize];
                    do
                    {
                        int count = stream.Read(buffer, 0, buffer.Length);
                        byte[] chunk = new byte[count];
                        Array.Copy(buffer, chunk, count);
                        Request("POST", "/api/updater/files?name=" + Uri.EscapeDataString(remoteName) + "&offset=" + bytesTransferred, chunk, "application/octet-stream");
                        bytesTransferred += count;
                    }
                    while (stream.Position < stream.Length);
                }
            }
            catch (Exception)
            {
                return false;
            }

            return skipVerifyFileOnUpload || GetFileMd5(remoteName) == ComputeMd5(file);
        }

        /// <summary>
        /// The MD5 (lower case) of a file of the device's update folder; empty when it is not
        /// there or the device does not answer.
        /// </summary>
        public string GetFileMd5(string remoteName)
        {
            return (string)Get("/api/updater/files/md5?name=" + Uri.EscapeDataString(remoteName))?["md5"] ?? string.Empty;
        }

        /// <summary>
        /// How much of a file the running update has copied so far.
        /// </summary>
        public long GetFileSize(string file)
        {
            return (long?)Get("/api/updater/files/size?name=" + Uri.EscapeDataString(GetRemoteName(file)))?["size"] ?? 0;
        }

        /// <summary>
        /// Starts the update from the files sent; flags are UpdateParameters.
        /// </summary>
        public bool StartUpdate(int flags)
        {
            return Post("/api/updater/update", new { flags = flags }) == Status.Success;
        }

        /// <summary>
        /// True while the device runs an update. A finished update that failed sets DeviceStatus to
        /// FailedUpdate.
        /// </summary>
        public bool IsUpdateRunning()
        {
            JObject answer = Get("/api/updater/update");
            if (answer == null)
            {
                return false;
            }

            if ((string)answer["result"] == "Failed")
            {
                deviceStatus = Status.FailedUpdate;
            }

            return (bool)answer["running"];
        }

        /// <summary>
        /// The lines of the update log, or with full set, the device's whole log.
        /// </summary>
        public List<string> GetLog(bool full)
        {
            JObject answer = Get("/api/updater/log?full=" + (full ? "true" : "false"));
            return answer == null ? new List<string>() : answer["lines"].ToObject<List<string>>();
        }

        /// <summary>
        /// Reboots the device, into maintenance mode when maintenanceMode is set. Refused while an
        /// update runs.
        /// </summary>
        public bool Reboot(bool maintenanceMode)
        {
            return Post("/api/updater/reboot", new { maintenance = maintenanceMode, force = false }) == Status.Success;
        }

        /// <summary>
        /// Reboots the device even while an update runs.
        /// </summary>
        public bool ForceReboot()
        {
            return Post("/api/updater/reboot", new { maintenance = false, force = true }) == Status.Success;
        }

        /// <summary>
        /// Reboots the device into maintenance mode.
        /// </summary>
        public bool RebootIntoMaintenanceMode()
        {
            return Reboot(true);
        }

        /// <summary>
        /// The partition the device booted from (for example "/dev/mmcblk0p3"); empty when the
        /// device does not answer.
        /// </summary>
        public string GetBootPath()
        {
            return (string)Get("/api/updater/bootpath")?["bootPath"] ?? string.Empty;
        }

        /// <summary>
        /// Resets the device's configuration (its credentials included) to the factory settings;
        /// the device reboots.
        /// </summary>
        public Status Reset()
        {
            return Post("/api/updater/reset", new { });
        }

        /// <summary>
        /// From now on, signs in with the default credentials (those a reset gives back).
        /// </summary>
        public void UseDefaultAdmin()
        {
            this.userName = Authenticator.DefaultCredentials.Name;
            this.password = Authenticator.DefaultCredentials.Value;
        }

        /// <summary>
        /// True when the device bonds its network ports into one interface.
        /// </summary>
        public bool IsNetworkBondingEnabled()
        {
            return (bool?)Get("/api/updater/network/mode")?["bonding"] ?? false;
        }

        /// <summary>
        /// The device's operational mode (for example "LAN", "WAN" or "VPN"); empty when the device
        /// does not answer.
        /// </summary>
        public string GetOperationalMode()
        {
            return (string)Get("/api/updater/network/mode")?["operationalMode"] ?? string.Empty;
        }

        /// <summary>
        /// The recorder configuration the device holds; null when it holds none.
        /// </summary>
        public Status GetTalmevelConfiguration(out TalmevelConfiguration configuration)
        {
            configuration = null;
            try
            {
                configuration = TalmevelConfiguration.Deserialize(Request("GET", "/api/updater/talmevel/configuration", null, null).Text);
                return Status.Success;
            }
            catch (Exception e)
            {
                return ToStatus(e);
            }
        }

        /// <summary>
        /// Gives the device the recorder configuration that GetTalmevelConfiguration reads.
        /// </summary>
        public Status SetTalmevelConfiguration(TalmevelConfiguration configuration)
        {
            return Send("POST", "/api/updater/talmevel/configuration", Encoding.UTF8.GetBytes(configuration.Serialize()));
        }

        /// <summary>
        /// True while the recorder is recording.
        /// </summary>
        public bool GetTalmevelState()
        {
            return (bool?)Get("/api/updater/talmevel/state")?["recording"] ?? false;
        }

        /// <summary>
        /// Lets an interface take its IPv4 address from DHCP.
        /// </summary>
        public bool SetNetworkIPv4Dhcp(string networkInterface)
        {
            return Post("/api/updater/network/ipv4", new { @interface = networkInterface, method = "dhcp" }) == Status.Success;
        }

        /// <summary>
        /// Gives an interface a static IPv4 address; dns holds the name servers separated by spaces.
        /// </summary>
        public bool SetNetworkIPv4Static(string networkInterface, string address, string mask, string gateway, string dns)
        {
            return Post("/api/updater/network/ipv4", new { @interface = networkInterface, method = "manual", address = address, netmask = mask, gateway = gateway, nameservers = dns }) == Status.Success;
        }

        /// <summary>
        /// Saves the device's debug logs into folder; on success the second value is the name of
        /// the file written there, otherwise the error.
        /// </summary>
        public Task<Tuple<Status, string>> GetDebugLogsAsync(string folder)
        {
            return Task.Run(() =>
            {
                try
                {
                    Response response = Request("GET", "/api/updater/logs", null, null);
                    string fileName = Path.GetFileName(Regex.Match(response.ContentDisposition ?? string.Empty, "filename=\"?([^\";]+)").Groups[1].Value);
                    if (string.IsNullOrWhiteSpace(fileName))
                    {
                        fileName = "logs.zip";
                    }

                    File.WriteAllBytes(Path.Combine(folder, fileName), response.Body);
                    return Tuple.Create(Status.Success, fileName);
                }
                catch (Exception e)
                {
                    return Tuple.Create(ToStatus(e), e.Message);
                }
            });
        }

        /// <summary>
        /// Deletes the device's debug logs.
        /// </summary>
        public Task<Status> DeleteDebugLogsAsync()
        {
            return Task.Run(() => Send("DELETE", "/api/updater/logs", null));
        }

        /// <summary>
        /// Erases the recorder's SSD (its recorded sessions).
        /// </summary>
        public Status FormatSsdDrive()
        {
            return Post("/api/updater/ssd/format", new { });
        }

        /// <summary>
        /// Sends a request file to the device (such as a request to enable remote debugging).
        /// </summary>
        public Status SendRequest(string file)
        {
            try
            {
                Request("POST", "/api/updater/request", File.ReadAllBytes(file), "application/octet-stream");
                return Status.Success;
            }
            catch (Exception e)
            {
                return ToStatus(e);
            }
        }

        /// <summary>
        /// Updates the device with the package of the source folder: takes the lock, sends the
        /// package's files (all component files when includeAllComponentFiles is set) that the
        /// device does not already hold, and starts the update. DeviceStatus then follows it.
        /// </summary>
        public bool StartUpdateProcess(int flags, bool includeAllComponentFiles, bool useHttps)
        {
            bool started = false;
            MatroxSv2FirmwareComponents.UpdatePackageContents package = FindPackage(GetDeviceInfo(Address, "/api/updater/info"));

            if (package != null && useHttps && Lock() == Status.Success && StartTransfer(true))
            {
                long totalSize;
                started = true;
                foreach (string entry in MatroxSv2FirmwareComponents.GetRequiredFilesList(package, sourceFolder, includeAllComponentFiles, out totalSize))
                {
                    foreach (string file in entry.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).Select(f => Path.Combine(sourceFolder, f)))
                    {
                        long bytesTransferred;
                        if (GetFileMd5(GetRemoteName(file)) != ComputeMd5(file) && !SendFileHttpsChunks(file, out bytesTransferred))
                        {
                            started = false;
                        }
                    }
                }

                started = started && StartUpdate(flags);
            }

            deviceStatus = started ? Status.Success : Status.FailedUpdate;
            return started;
        }
        #endregion

        #region Helpers
        /// <summary>
        /// Compares each component of the package meant for this device with the version the
        /// device reports.
        /// </summary>
        private Status CheckVersions()
        {
            List<NameValuePair> versions = GetDeviceInfo(Address, "/api/updater/info");
            MatroxSv2FirmwareComponents.UpdatePackageContents package = FindPackage(versions);
            if (package == null || versions.Count == 0)
            {
                return Status.Failed;
            }

            foreach (MatroxSv2FirmwareComponents.FirmwareComponent component in package.FirmwareComponentList)
            {
                if ((excludeICT2100 && component.Name.ToUpper().Contains("ICT2100")) || component.ComponentImportance == MatroxSv2FirmwareComponents.Importance.Optional)
                {
                    continue;
                }

                NameValuePair version = versions.FirstOrDefault(p => string.Equals(p.Name, component.Name, StringComparison.OrdinalIgnoreCase));
                if (!MatroxSv2FirmwareComponents.ComponentVersionMatch(component, version == null ? string.Empty : version.Value))
                {
                    return Status.RequiresUpdate;
                }
            }

            return Status.Success;
        }

        private List<MatroxSv2FirmwareComponents.UpdatePackageContents> ReadPackages()
        {
            List<MatroxSv2FirmwareComponents.UpdatePackageContents> packages = new MatroxSv2FirmwareComponents().ReadContentsFile(sourceFolder);
            foreach (MatroxSv2FirmwareComponents.UpdatePackageContents package in packages)
            {
                if (package.FileLock != null)
                {
                    package.FileLock.Close();
                }
            }

            return packages;
        }

        /// <summary>
        /// The package of the source folder for the device whose info is given: one of its product
        /// identifiers ("pcb" or "pcb:subsysid") matches the device's PCB number (and subsystem ID).
        /// </summary>
        private MatroxSv2FirmwareComponents.UpdatePackageContents FindPackage(List<NameValuePair> info)
        {
            ProductInformation product = new ProductInformation
            {
                PcbNumber = info.Where(p => p.Name == "PCBNUMBER").Select(p => p.Value).FirstOrDefault(),
                SubsysID = info.Where(p => p.Name == "SUBSYSID").Select(p => p.Value).FirstOrDefault() ?? string.Empty
            };
            return ReadPackages().FirstOrDefault(package => package.ProductIdentifierList.Any(identifier => MatroxSv2FirmwareComponents.ProductMatches(identifier, product)));
        }

        private Status LockRequest(string path)
        {
            try
            {
                string hostAddress = Dns.GetHostName();
                string answer = Request("POST", path, Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(new { hostAddress = hostAddress })), "application/json").Text;
                return answer.Contains("LockedByOtherUpdater") || answer.Contains("UpdateInProgress") ? Status.Locked : Status.Success;
            }
            catch (Exception e)
            {
                return ToStatus(e);
            }
        }

        private JObject Get(string path)
        {
            try
            {
                return JObject.Parse(Request("GET", path, null, null).Text);
            }
            catch (Exception)
            {
                return null;
            }
        }

        private Status Post(string path, object body)
        {
            return Send("POST", path, Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(body)));
        }

        private Status Send(string method, string path, byte[] body)
        {
            try
            {
                Request(method, path, body, body == null ? null : "application/json");
                return Status.Success;
            }
            catch (Exception e)
            {
                return ToStatus(e);
            }
        }

        private Response Request(string method, string path, byte[] body, string contentType)
        {
            return Exchange(method, BuildUrl(Address, path, null), BasicAuthorization(userName, password), body, contentType, connectionGroup);
        }

        private static Status ToStatus(Exception e)
        {
            HttpWebResponse response = (e as WebException)?.Response as HttpWebResponse;
            return response != null && response.StatusCode == HttpStatusCode.Unauthorized ? Status.Unauthorized : Status.Failed;
        }

        private DeviceRecord GetCertificateRecord()
        {
            DeviceRecord record = GetRecord(Address);
            if (record.CertificateExpirationDate == default(DateTime))
            {
                try
                {
                    Exchange("GET", BuildUrl(Address, "/api/updater/version", null), null, null, null, Guid.NewGuid().ToString());
                }
                catch (Exception)
                {
                }
            }

            return record;
        }

        private static DeviceRecord GetRecord(string address)
        {
            string key = (address ?? string.Empty).Trim('[', ']');
            lock (deviceList)
            {
                DeviceRecord record;
                if (!deviceList.TryGetValue(key, out record))
                {
                    record = new DeviceRecord();
                    deviceList[key] = record;
                }

                return record;
            }
        }

        /// <summary>
        /// The HTTPS URL of path on the device at address; port is added unless path starts with one.
        /// </summary>
        private static string BuildUrl(string address, string path, string port)
        {
            return FixIPv6Address("https://" + address, true, path.StartsWith(":") ? null : port) + path;
        }

        private static string BasicAuthorization(string user, string protectedPassword)
        {
            if (user == null)
            {
                return null;
            }

            string plain = string.IsNullOrEmpty(protectedPassword) ? string.Empty : MatroxCommon.GetString(protectedPassword);
            return "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(user + ":" + plain));
        }

        private static string GetRemoteName(string file)
        {
            string name = Path.GetFileName(file);
            return name.EndsWith(".prq") ? name.Substring(0, name.Length - 4) : name;
        }

        private static string ComputeMd5(string file)
        {
            long size;
            string md5;
            MatroxSv2FirmwareComponents.GetFileInfo(file, true, out size, out md5);
            return md5;
        }

        private static void AddPairs(List<NameValuePair> pairs, JToken token)
        {
            foreach (JProperty property in token.Children<JProperty>())
            {
                if (property.Value is JObject)
                {
                    AddPairs(pairs, property.Value);
                }
                else
                {
                    string value = property.Value.Type == JTokenType.String ? (string)property.Value :
                        property.Value.Type == JTokenType.Null ? string.Empty : property.Value.ToString(Formatting.None);
                    pairs.Add(new NameValuePair(property.Name, value));
                }
            }
        }

        /// <summary>
        /// An answer of the device.
        /// </summary>
        internal class Response
        {
            public byte[] Body;
            public string ContentDisposition;

            public string Text
            {
                get { return Encoding.UTF8.GetString(Body); }
            }
        }

        /// <summary>
        /// Sends one HTTPS request and reads the answer. The certificate is accepted and recorded
        /// for the host. An HTTP error answer or no answer is thrown as a WebException.
        /// </summary>
        internal static Response Exchange(string method, string url, string authorization, byte[] body, string contentType, string connectionGroup)
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            request.Method = method;
            request.Proxy = null;
            request.Timeout = RequestTimeout;
            request.ReadWriteTimeout = RequestTimeout;
            request.Accept = "application/json";
            request.ConnectionGroupName = connectionGroup;
            string host = new Uri(url).Host;
            request.ServerCertificateValidationCallback = (sender, certificate, chain, errors) =>
            {
                DeviceRecord record = GetRecord(host);
                record.CertificateExpirationDate = new X509Certificate2(certificate).NotAfter;
                record.CertificateSigned = errors == SslPolicyErrors.None;
                return true;
            };

            if (authorization != null)
            {
                request.Headers[HttpRequestHeader.Authorization] = authorization;
            }

            if (body != null)
            {
                request.ContentType = contentType;
                request.ContentLength = body.Length;
                using (Stream stream = request.GetRequestStream())
                {
                    stream.Write(body, 0, body.Length);
                }
            }

            using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
            using (Stream stream = response.GetResponseStream())
            using (MemoryStream buffer = new MemoryStream())
            {
                stream.CopyTo(buffer);
                return new Response { Body = buffer.ToArray(), ContentDisposition = response.Headers["Content-Disposition"] };
            }
        }
        #endregion
    }
}
