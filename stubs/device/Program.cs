// Device stand-in: plays one or more of the networked video devices that the updater talks to,
// since the hardware is not at hand. Each device lives on its own loopback address (127.0.0.2,
// 127.0.0.3, ...) with its serial number, model identifiers, firmware versions and credentials
// given by a small JSON settings file (see devices.json; "-" reads it from standard input).
// It serves over HTTPS, with a self-signed certificate made at start, the routes that the
// program's clients call: the updater service under /api/updater/ and the recorder REST API under
// /api/recorder/v1 on port 443, the 7112-family routes under /api/v1/ on port 8443, and a UPnP
// device description over HTTP on port 80. It answers SSDP M-SEARCH on 239.255.255.250:1900 on
// the loopback interface. Every answer is computed from the settings and the state the requests
// leave behind (files received, lock, versions, update log, network settings, logs, recorder
// sessions...).
//
// Usage: dotnet Device.dll SETTINGS.json|- [--parent PID]   ("-" reads the settings from standard
// input). It prints "ready" once every device listens, and runs until Ctrl+C, SIGTERM or the end
// of the process given with --parent.
using System.IO.Compression;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Xml.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;

namespace DeviceStandIn
{
    /// <summary>
    /// The settings file: the devices to play.
    /// </summary>
    public class Settings
    {
        public List<DeviceSettings> Devices { get; set; } = new List<DeviceSettings>();
    }

    /// <summary>
    /// One device as the settings file gives it. Family "updater" is the web-updatable family (its
    /// updater service tells its version and info on port 443); family "7112" identifies itself on
    /// port 8443 only (no version or info route on 443).
    /// </summary>
    public class DeviceSettings
    {
        public string Address { get; set; }
        public string SecondAddress { get; set; }
        /// <summary>The second interface is listed but answers nothing, as a port without its cable.</summary>
        public bool SecondPortUnplugged { get; set; }
        public string Serial { get; set; }
        public string Family { get; set; } = "updater";
        public string ProductName { get; set; }
        public string PcbNumber { get; set; }
        public string SubsysId { get; set; }
        public int HardwareVersion { get; set; } = 1;
        public string Manufacturer { get; set; }
        public string ModelDescription { get; set; }
        public string Name { get; set; }
        public Dictionary<string, string> Versions { get; set; } = new Dictionary<string, string>();
        public Dictionary<string, string> Users { get; set; } = new Dictionary<string, string>();
        public Dictionary<string, string> DomainUsers { get; set; } = new Dictionary<string, string>();
        public bool Recorder { get; set; }
        public string UpnpIdentifier { get; set; } = "Sv2UpnpDevice:1";
        public int ServiceVersion { get; set; } = 15;
        public string OperationalMode { get; set; } = "LAN";
        public bool Bonding { get; set; }
        public string DevicePath { get; set; } = "/dev/mmcblk0";
        public int CertificateDays { get; set; } = 365;
        public double RebootSeconds { get; set; } = 2;
        public double StepSeconds { get; set; } = 0.5;
        public long SsdCapacity { get; set; } = 512L * 1024 * 1024 * 1024;
        public List<JsonObject> Sessions { get; set; } = new List<JsonObject>();
        public int MinimumSupportedVersion { get; set; }
        /// <summary>Users with administrator rights; when left out, every user.</summary>
        public List<string> Admins { get; set; }
        public string RecordingState { get; set; } = "Previewing";
        public string CurrentUploadStatus { get; set; } = "Idle";
        public double Temperature { get; set; } = 40;
        /// <summary>Scheduled recordings (Id, Name, StartTime, EndTime, IsBroadcast).</summary>
        public List<JsonObject> Recordings { get; set; } = new List<JsonObject>();
        /// <summary>
        /// Upload journal entries (SessionId, Title, TotalSize, UploadStartTime, UploadEndTime,
        /// UploadSpeed, HasSucceeded, UploadType), numbered from 1 in their order.
        /// </summary>
        public List<JsonObject> UploadJournal { get; set; } = new List<JsonObject>();
        /// <summary>
        /// The recorder's inputs and outputs, as its inputs and outputs answers give them; by default
        /// a 1080p60 signal with audio on HDMI1, nothing on HDMI2, a microphone plugged in, and the
        /// preview on the display port.
        /// </summary>
        public JsonObject Inputs { get; set; } = JsonNode.Parse("""
            {"HDMIs": [
                {"Name": "HDMI1", "IsActive": true, "IsPassThroughActive": true, "IsAudio": true, "Resolution": {"Width": 1920, "Height": 1080, "Fps_num": 60000, "Fps_denom": 1000},
                 "CurrentQualityLadders": [{"VideoBitRate": 6000000, "AudioBitRate": 128000, "Resolution": {"Width": 1920, "Height": 1080, "Fps_num": 30000, "Fps_denom": 1000}}]},
                {"Name": "HDMI2", "IsActive": false, "IsPassThroughActive": false, "IsAudio": false, "Resolution": {"Width": 0, "Height": 0, "Fps_num": 0, "Fps_denom": 1}, "CurrentQualityLadders": []}],
             "AnalogAudios": [{"Name": "LineIn1", "IsConnected": false}, {"Name": "LineIn2", "IsConnected": false}, {"Name": "Mic", "IsConnected": true}],
             "PrimaryVideo": "HDMI1", "PrimaryAudio": "HDMI1"}
            """).AsObject();
        public JsonObject Outputs { get; set; } = JsonNode.Parse("""
            {"DisplayPort": {"IsActive": true, "PreviewMode": "Preview", "Resolution": {"Width": 1920, "Height": 1080, "Fps_num": 60000, "Fps_denom": 1000}}, "Headphone": {"IsConnected": false}}
            """).AsObject();
    }

    public static class Program
    {
        private static readonly List<Device> devices = new List<Device>();

        public static async Task<int> Main(string[] args)
        {
            if (args.Length != 1 && !(args.Length == 3 && args[1] == "--parent"))
            {
                Console.Error.WriteLine("usage: Device SETTINGS.json|- [--parent PID]");
                return 2;
            }

            string text = args[0] == "-" ? Console.In.ReadToEnd() : File.ReadAllText(args[0]);
            Settings settings = JsonSerializer.Deserialize<Settings>(text, Device.Json);
            foreach (DeviceSettings deviceSettings in settings.Devices)
            {
                Device device = new Device(deviceSettings);
                devices.Add(device);
                await device.StartAsync();
            }

            Thread ssdp = new Thread(AnswerSearches) { IsBackground = true };
            ssdp.Start();
            Console.WriteLine("ready");

            // Runs until Ctrl+C or SIGTERM, or until the process given with --parent has ended.
            TaskCompletionSource stop = new TaskCompletionSource();
            using PosixSignalRegistration interrupt = PosixSignalRegistration.Create(PosixSignal.SIGINT, c => { c.Cancel = true; stop.TrySetResult(); });
            using PosixSignalRegistration terminate = PosixSignalRegistration.Create(PosixSignal.SIGTERM, c => { c.Cancel = true; stop.TrySetResult(); });
            if (args.Length == 3)
            {
                System.Diagnostics.Process parent = System.Diagnostics.Process.GetProcessById(int.Parse(args[2]));
                _ = Task.Run(async () => { while (!parent.HasExited) { await Task.Delay(500); } stop.TrySetResult(); });
            }
            await stop.Task;
            foreach (Device device in devices)
            {
                await device.StopAsync();
            }
            return 0;
        }

        /// <summary>
        /// Answers SSDP M-SEARCH requests received on the loopback interface, for each running
        /// device whose type or ssdp:all is searched for.
        /// </summary>
        private static void AnswerSearches()
        {
            UdpClient udp = new UdpClient();
            try
            {
                udp.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
                udp.Client.Bind(new IPEndPoint(IPAddress.Any, 1900));
                udp.JoinMulticastGroup(IPAddress.Parse("239.255.255.250"), IPAddress.Loopback);
            }
            catch (SocketException e)
            {
                Console.Error.WriteLine("No SSDP answers: " + e.Message);
                return;
            }

            while (true)
            {
                IPEndPoint from = new IPEndPoint(IPAddress.Any, 0);
                string request;
                try
                {
                    request = Encoding.ASCII.GetString(udp.Receive(ref from));
                }
                catch (SocketException)
                {
                    continue;
                }
                if (!request.StartsWith("M-SEARCH", StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }

                string target = request.Split("\r\n").Where(l => l.StartsWith("ST:", StringComparison.OrdinalIgnoreCase))
                    .Select(l => l.Substring(3).Trim()).FirstOrDefault() ?? string.Empty;
                foreach (Device device in devices.ToArray())
                {
                    foreach (string answer in device.SearchAnswers(target))
                    {
                        byte[] data = Encoding.ASCII.GetBytes(answer);
                        try
                        {
                            udp.Send(data, data.Length, from);
                        }
                        catch (SocketException)
                        {
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// A component of a firmware package, as read from a package contents file the device was
    /// sent.
    /// </summary>
    public class PackageComponent
    {
        public string Name;
        public string FriendlyName;
        public string Version;
        public string FileName;
        public string Md5;
        public bool Optional;
    }

    /// <summary>
    /// One device: its state and the answers computed from it.
    /// </summary>
    public class Device
    {
        public static readonly JsonSerializerOptions Json = new JsonSerializerOptions
        {
            PropertyNameCaseInsensitive = true,
            ReadCommentHandling = JsonCommentHandling.Skip,
            AllowTrailingCommas = true,
        };

        private const string UpdaterLogPath = "/rw/logs/LocalUpdater.log";

        private readonly DeviceSettings settings;
        private readonly object gate = new object();
        private WebApplication host;
        private X509Certificate2 certificate;

        private readonly Dictionary<string, string> factoryUsers;
        private readonly Dictionary<string, MemoryStream> files = new Dictionary<string, MemoryStream>();
        private readonly Dictionary<string, long> copied = new Dictionary<string, long>();
        private readonly Dictionary<string, string> tokens = new Dictionary<string, string>();
        private readonly Dictionary<string, string> branding = new Dictionary<string, string>();
        private readonly List<string> updateLog = new List<string>();
        private readonly List<string> systemLog = new List<string>();
        private readonly List<NetworkSettings> interfaces = new List<NetworkSettings>();
        private readonly List<JsonObject> sessions;
        private string lockOwner;
        private string lockRemote;
        private bool transferOpen;
        private bool updateRunning;
        private string updateResult = "None";
        private bool maintenanceMode;
        private bool running;
        private string talmevelConfiguration;
        private string remoteDebuggingRequest;
        private JsonObject power;

        /// <summary>
        /// One network interface, in the terms the device reports them.
        /// </summary>
        private class NetworkSettings
        {
            public string Interface;
            public string Mac;
            public string Method = "dhcp";
            public string Address;
            public string Netmask = "255.0.0.0";
            public string Gateway = string.Empty;
            public List<string> Nameservers = new List<string>();
        }

        public Device(DeviceSettings settings)
        {
            this.settings = settings;
            factoryUsers = new Dictionary<string, string>(settings.Users);
            sessions = settings.Sessions.Select(s => (JsonObject)s.DeepClone()).ToList();
            string[] addresses = { settings.Address, settings.SecondAddress };
            for (int index = 0; index < addresses.Length; index++)
            {
                if (!string.IsNullOrWhiteSpace(addresses[index]))
                {
                    byte[] serialHash = MD5.HashData(Encoding.UTF8.GetBytes(settings.Serial ?? string.Empty));
                    interfaces.Add(new NetworkSettings
                    {
                        Interface = "eth" + index,
                        Mac = string.Format("00:20:fc:{0:x2}:{1:x2}:{2:x2}", serialHash[0], serialHash[1], (serialHash[2] + index) & 0xff),
                        Address = addresses[index],
                    });
                }
            }
        }

        private string Address => interfaces[0].Address;

        private string Urn => "urn:schemas-upnp-org:device:" + Branded("upnpidentifier", settings.UpnpIdentifier);

        private string Name => settings.Name ?? settings.ProductName + "-" + settings.Serial;

        /// <summary>
        /// Starts listening on the device's addresses: HTTPS on 443 and 8443, HTTP on 80.
        /// </summary>
        public async Task StartAsync()
        {
            if (certificate == null)
            {
                using RSA key = RSA.Create(2048);
                CertificateRequest request = new CertificateRequest("CN=" + Address, key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
                SubjectAlternativeNameBuilder names = new SubjectAlternativeNameBuilder();
                interfaces.ForEach(i => names.AddIpAddress(IPAddress.Parse(i.Address)));
                request.CertificateExtensions.Add(names.Build());
                certificate = request.CreateSelfSigned(DateTimeOffset.Now.AddDays(-1), DateTimeOffset.Now.AddDays(settings.CertificateDays));
            }

            WebApplicationBuilder builder = WebApplication.CreateSlimBuilder();
            builder.Logging.ClearProviders();
            builder.WebHost.ConfigureKestrel(kestrel =>
            {
                foreach (NetworkSettings networkInterface in interfaces.Where(i => !(settings.SecondPortUnplugged && i.Interface == "eth1")))
                {
                    IPAddress ip = IPAddress.Parse(networkInterface.Address);
                    kestrel.Listen(ip, 443, o => o.UseHttps(certificate));
                    kestrel.Listen(ip, 8443, o => o.UseHttps(certificate));
                    kestrel.Listen(ip, 80);
                }
            });
            host = builder.Build();
            host.Run(Handle);
            await host.StartAsync();
            running = true;
        }

        public async Task StopAsync()
        {
            running = false;
            if (host != null)
            {
                await host.StopAsync(TimeSpan.FromSeconds(1));
                await host.DisposeAsync();
                host = null;
            }
        }

        /// <summary>
        /// The SSDP answer for a search target: one for the device's type (the target that the
        /// program's searches send) or ssdp:all, none for any other.
        /// </summary>
        public IEnumerable<string> SearchAnswers(string target)
        {
            if (running && (target == "ssdp:all" || string.Equals(target, Urn, StringComparison.OrdinalIgnoreCase)))
            {
                yield return "HTTP/1.1 200 OK\r\nCACHE-CONTROL: max-age=1800\r\nEXT:\r\n" +
                    "LOCATION: http://" + Address + ":80/description.xml\r\n" +
                    "SERVER: Linux/5 UPnP/1.0 DeviceStandIn/1.0\r\n" +
                    "ST: " + Urn + "\r\nUSN: uuid:" + settings.Serial + "::" + Urn + "\r\n\r\n";
            }
        }

        /// <summary>
        /// Routes one request by port, verb and path.
        /// </summary>
        private async Task Handle(HttpContext context)
        {
            HttpRequest request = context.Request;
            string path = request.Path.Value ?? string.Empty;
            string remote = context.Connection.RemoteIpAddress?.ToString();
            int port = context.Connection.LocalPort;
            byte[] body;
            using (MemoryStream buffer = new MemoryStream())
            {
                await request.Body.CopyToAsync(buffer);
                body = buffer.ToArray();
            }

            lock (gate)
            {
                systemLog.Add($"{DateTime.Now:s} {remote} {request.Method} {port} {path}{request.QueryString}");
            }

            Reply reply;
            try
            {
                if (port == 80)
                {
                    reply = path == "/description.xml" ? Reply.Xml(Description()) : Reply.Status(404);
                }
                else if (port == 8443 && settings.Family == "7112")
                {
                    reply = Handle7112(request, path, body);
                }
                else if (port == 443 && (path.StartsWith("/api/updater/") || path == "/api/users/user/access") && !(settings.Family == "7112" && (path == "/api/updater/version" || path == "/api/updater/info")))
                {
                    reply = HandleUpdater(request, path, body, remote);
                }
                else if (port == 443 && settings.Recorder && path.StartsWith("/api/recorder/v1/"))
                {
                    reply = HandleRecorder(request, path);
                }
                else
                {
                    reply = Reply.Status(404);
                }
            }
            catch (Exception e) when (e is JsonException || e is FormatException || e is InvalidOperationException || e is NullReferenceException || e is KeyNotFoundException)
            {
                reply = Reply.Status(400, e.Message);
            }

            context.Response.StatusCode = reply.Code;
            if (reply.Code == 401)
            {
                context.Response.Headers["WWW-Authenticate"] = "Basic realm=\"device\"";
            }
            if (reply.FileName != null)
            {
                context.Response.Headers["Content-Disposition"] = "attachment; filename=\"" + reply.FileName + "\"";
            }
            context.Response.ContentType = reply.ContentType;
            context.Response.ContentLength = reply.Body.Length;
            await context.Response.Body.WriteAsync(reply.Body);
            if (reply.After != null)
            {
                _ = Task.Run(async () => { await Task.Delay(300); await reply.After(); });
            }
        }

        /// <summary>
        /// The user a request authenticates as (basic authentication against the device's users,
        /// or a bearer token from the LDAP login route), or null.
        /// </summary>
        private string Authenticate(HttpRequest request)
        {
            string header = request.Headers.Authorization.ToString();
            lock (gate)
            {
                if (header.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase))
                {
                    return tokens.TryGetValue(header.Substring(7).Trim(), out string tokenUser) ? tokenUser : null;
                }
                if (header.StartsWith("Basic ", StringComparison.OrdinalIgnoreCase))
                {
                    string pair = Encoding.UTF8.GetString(Convert.FromBase64String(header.Substring(6).Trim()));
                    int colon = pair.IndexOf(':');
                    string user = colon < 0 ? pair : pair.Substring(0, colon);
                    string password = colon < 0 ? string.Empty : pair.Substring(colon + 1);
                    if (settings.Users.TryGetValue(user, out string expected) && expected == password)
                    {
                        return user;
                    }
                }
            }
            return null;
        }

        private static JsonObject Body(byte[] body)
        {
            return body.Length == 0 ? new JsonObject() : JsonNode.Parse(body).AsObject();
        }

        /// <summary>
        /// The 7112-family routes on port 8443.
        /// </summary>
        private Reply Handle7112(HttpRequest request, string path, byte[] body)
        {
            if (path == "/api/v1/system/ldap/login")
            {
                JsonObject login = Body(body);
                string user = (string)login["user"];
                if (user == null || !settings.DomainUsers.TryGetValue(user, out string password) || password != (string)login["password"])
                {
                    return Reply.Status(401);
                }
                string token = Convert.ToHexString(RandomNumberGenerator.GetBytes(16)).ToLowerInvariant();
                lock (gate)
                {
                    tokens[token] = user;
                }
                return Reply.Json(new JsonObject { ["user"] = user, ["token"] = token });
            }

            string authenticated = Authenticate(request);
            if (authenticated == null)
            {
                return Reply.Status(401);
            }

            lock (gate)
            {
                switch (request.Method + " " + path)
                {
                    case "GET /api/v1/device/info":
                        JsonObject info = new JsonObject
                        {
                            ["serialNumber"] = settings.Serial,
                            ["productName"] = settings.ProductName,
                            ["pcbNumber"] = settings.PcbNumber,
                            ["subsysId"] = settings.SubsysId,
                            ["hardwareVersion"] = settings.HardwareVersion.ToString(),
                            ["vendor"] = Branded("manufacturer", settings.Manufacturer),
                            ["modelDescription"] = settings.ModelDescription,
                            ["deviceName"] = Name,
                        };
                        foreach (KeyValuePair<string, string> item in branding.Concat(settings.Versions))
                        {
                            info[item.Key] = item.Value;
                        }
                        return Reply.Json(Values(info));
                    case "GET /api/v1/system/user":
                        return Reply.Json(new JsonObject { ["user"] = authenticated });
                    case "POST /api/v1/system/branding":
                        return SetBranding(body);
                    default:
                        return Reply.Status(404);
                }
            }
        }

        private string Branded(string key, string value)
        {
            return branding.TryGetValue(key, out string brandedValue) ? brandedValue : value;
        }

        private Reply SetBranding(byte[] body)
        {
            foreach (KeyValuePair<string, JsonNode> item in Body(body))
            {
                branding[item.Key.ToLowerInvariant()] = item.Value?.ToString();
            }
            return Reply.Success();
        }

        /// <summary>
        /// An info answer, without empty values.
        /// </summary>
        private static JsonObject Values(JsonObject info)
        {
            foreach (string key in info.Where(p => p.Value == null).Select(p => p.Key).ToList())
            {
                info[key] = string.Empty;
            }
            return info;
        }

        /// <summary>
        /// The updater service routes on port 443.
        /// </summary>
        private Reply HandleUpdater(HttpRequest request, string path, byte[] body, string remote)
        {
            string route = request.Method + " " + path;
            switch (route)
            {
                case "GET /api/updater/version":
                    return Reply.Json(new JsonObject { ["currentVersion"] = settings.ServiceVersion, ["minimumSupportedVersion"] = settings.MinimumSupportedVersion });
                case "GET /api/updater/info":
                    lock (gate)
                    {
                        return Reply.Json(Values(Info()));
                    }
                case "GET /api/updater/network/interfaces":
                    lock (gate)
                    {
                        return Reply.Json(new JsonArray(interfaces.Select(Interface).ToArray()));
                    }
            }

            string user = Authenticate(request);
            if (user == null)
            {
                return Reply.Status(401);
            }

            string name = request.Query["name"];
            lock (gate)
            {
                switch (route)
                {
                    case "GET /api/users/user/access":
                        return Reply.Json(new JsonObject { ["UserName"] = user, ["IsAdmin"] = settings.Admins?.Contains(user) ?? true, ["IsDefaultAdmin"] = factoryUsers.TryGetValue(user, out string factoryPassword) && factoryPassword == settings.Users[user] });
                    case "POST /api/updater/lock":
                        string host = (string)Body(body)["hostAddress"];
                        if (updateRunning)
                        {
                            return Reply.Json(new JsonObject { ["status"] = "UpdateInProgress" });
                        }
                        if (lockOwner != null && lockOwner != host)
                        {
                            return Reply.Json(new JsonObject { ["status"] = "LockedByOtherUpdater", ["owner"] = lockOwner });
                        }
                        lockOwner = host;
                        lockRemote = remote;
                        return Reply.Success();
                    case "POST /api/updater/unlock":
                        if (lockOwner != null && lockOwner != (string)Body(body)["hostAddress"])
                        {
                            return Reply.Json(new JsonObject { ["status"] = "LockedByOtherUpdater", ["owner"] = lockOwner });
                        }
                        lockOwner = null;
                        lockRemote = null;
                        return Reply.Success();
                    case "POST /api/updater/transfer":
                        if (lockRemote != remote || updateRunning)
                        {
                            return Reply.Status(409, "The device is not locked by this host, or an update is running.");
                        }
                        transferOpen = true;
                        return Reply.Json(new JsonObject { ["status"] = "Success", ["https"] = (bool?)Body(body)["https"] ?? true });
                    case "POST /api/updater/files":
                        return ReceiveFile(name, long.Parse(request.Query["offset"].ToString() is string o && o.Length > 0 ? o : "0"), body, remote);
                    case "GET /api/updater/files/md5":
                        return Reply.Json(new JsonObject { ["name"] = name, ["md5"] = files.TryGetValue(name ?? string.Empty, out MemoryStream file) ? Convert.ToHexString(MD5.HashData(file.ToArray())).ToLowerInvariant() : string.Empty });
                    case "GET /api/updater/files/size":
                        return Reply.Json(new JsonObject { ["name"] = name, ["size"] = copied.TryGetValue(name ?? string.Empty, out long size) ? size : 0 });
                    case "POST /api/updater/update":
                        return StartUpdate((int?)Body(body)["flags"] ?? 0, remote);
                    case "GET /api/updater/update":
                        return Reply.Json(new JsonObject { ["running"] = updateRunning, ["result"] = updateResult });
                    case "GET /api/updater/log":
                        IEnumerable<string> lines = request.Query["full"] == "true" ? systemLog.Concat(updateLog) : updateLog;
                        return Reply.Json(new JsonObject { ["lines"] = new JsonArray(lines.Select(l => (JsonNode)l).ToArray()) });
                    case "POST /api/updater/reboot":
                        JsonObject reboot = Body(body);
                        if (updateRunning && !((bool?)reboot["force"] ?? false))
                        {
                            return Reply.Status(409, "An update is running.");
                        }
                        return Reboot((bool?)reboot["maintenance"] ?? false);
                    case "GET /api/updater/bootpath":
                        return Reply.Json(new JsonObject { ["bootPath"] = settings.DevicePath + (maintenanceMode ? "p2" : "p3") });
                    case "POST /api/updater/reset":
                        ResetConfiguration();
                        return Reboot(false);
                    case "GET /api/updater/network/mode":
                        return Reply.Json(new JsonObject { ["bonding"] = settings.Bonding, ["operationalMode"] = settings.OperationalMode });
                    case "POST /api/updater/network/ipv4":
                        return SetNetwork(Body(body));
                    case "GET /api/updater/talmevel/configuration":
                        return talmevelConfiguration == null ? Reply.Status(404) : Reply.Json(JsonNode.Parse(talmevelConfiguration));
                    case "POST /api/updater/talmevel/configuration":
                        talmevelConfiguration = Body(body).ToJsonString();
                        return Reply.Success();
                    case "GET /api/updater/talmevel/state":
                        return Reply.Json(new JsonObject { ["recording"] = settings.RecordingState == "Recording" });
                    case "GET /api/updater/logs":
                        return DebugLogs();
                    case "DELETE /api/updater/logs":
                        systemLog.Clear();
                        updateLog.Clear();
                        return Reply.Success();
                    case "POST /api/updater/ssd/format":
                        if (!settings.Recorder)
                        {
                            return Reply.Status(404);
                        }
                        sessions.Clear();
                        return Reply.Success();
                    case "POST /api/updater/request":
                        if (body.Length == 0)
                        {
                            return Reply.Status(400, "Empty request.");
                        }
                        remoteDebuggingRequest = Convert.ToHexString(MD5.HashData(body)).ToLowerInvariant();
                        return Reply.Json(new JsonObject { ["status"] = "Success", ["request"] = remoteDebuggingRequest });
                    case "POST /api/updater/branding":
                        return SetBranding(body);
                    case "POST /api/updater/power":
                        power = Body(body);
                        return Reply.Success();
                    default:
                        return Reply.Status(404);
                }
            }
        }

        /// <summary>
        /// The info answer: identity, branding, power options and one entry per component version,
        /// names in capitals.
        /// </summary>
        private JsonObject Info()
        {
            JsonObject info = new JsonObject
            {
                ["SERIALNUMBER"] = settings.Serial,
                ["PRODUCTNAME"] = settings.ProductName,
                ["PCBNUMBER"] = settings.PcbNumber,
                ["SUBSYSID"] = settings.SubsysId,
                ["HWREV"] = settings.HardwareVersion.ToString(),
                ["MANUFACTURER"] = settings.Manufacturer,
                ["MODELDESCRIPTION"] = settings.ModelDescription,
                ["FRIENDLYNAME"] = Name,
            };
            foreach (KeyValuePair<string, string> item in branding)
            {
                info[item.Key.ToUpperInvariant()] = item.Value;
            }
            foreach (KeyValuePair<string, JsonNode> item in power ?? new JsonObject())
            {
                info[item.Key.ToUpperInvariant()] = item.Value?.ToString();
            }
            foreach (KeyValuePair<string, string> version in settings.Versions)
            {
                info[version.Key.ToUpperInvariant()] = version.Value;
            }
            return info;
        }

        private static JsonNode Interface(NetworkSettings settings)
        {
            JsonObject ipv4 = new JsonObject { ["Method"] = settings.Method, ["Address"] = settings.Address, ["Netmask"] = settings.Netmask, ["Gateway"] = settings.Gateway };
            return new JsonObject
            {
                ["Ethernet"] = new JsonObject { ["Interface"] = settings.Interface, ["Address"] = settings.Mac },
                ["IPv4"] = ipv4,
                ["IPv4.Configuration"] = ipv4.DeepClone(),
                ["Nameservers"] = new JsonArray(settings.Nameservers.Select(n => (JsonNode)n).ToArray()),
            };
        }

        private Reply ReceiveFile(string name, long offset, byte[] body, string remote)
        {
            if (!transferOpen || lockRemote != remote)
            {
                return Reply.Status(409, "No transfer was started by this host.");
            }
            if (string.IsNullOrWhiteSpace(name) || name.Contains('/') || name.Contains(".."))
            {
                return Reply.Status(400, "Bad file name.");
            }
            if (!files.TryGetValue(name, out MemoryStream file) || offset == 0)
            {
                files[name] = file = new MemoryStream();
            }
            if (offset != file.Length)
            {
                return Reply.Status(409, "The offset does not follow the bytes received.");
            }
            file.Write(body);
            return Reply.Json(new JsonObject { ["name"] = name, ["size"] = file.Length });
        }

        /// <summary>
        /// Reads the components meant for this device (by their product identifiers) from the
        /// package contents files among the files received (the program's *.contents.xml or *.prq: an
        /// UpdatePackageContents element whose Components list each component with its Name,
        /// FriendlyName, VersionList, UpdateFileName, UpdateFileMD5 and ComponentImportance).
        /// </summary>
        private List<PackageComponent> ReadPackage()
        {
            List<PackageComponent> components = new List<PackageComponent>();
            foreach (KeyValuePair<string, MemoryStream> file in files.Where(f => Encoding.UTF8.GetString(f.Value.GetBuffer(), 0, (int)Math.Min(f.Value.Length, 64)).TrimStart('\uFEFF', ' ', '\r', '\n').StartsWith("<")))
            {
                XDocument document;
                try
                {
                    document = XDocument.Load(new MemoryStream(file.Value.ToArray()));
                }
                catch (System.Xml.XmlException)
                {
                    continue;
                }
                IEnumerable<XElement> list = document.Root?.Name.LocalName == "UpdatePackageContents" ? document.Root.Elements().Where(e => e.Name.LocalName == "Components").Elements() : Enumerable.Empty<XElement>();
                foreach (XElement element in list)
                {
                    List<string> targets = Strings(element, "ProductIdentifierList");
                    bool targeted = targets.Count == 0 || targets.Any(t => (settings.PcbNumber ?? string.Empty).StartsWith(t.Split(':')[0]) && (!t.Contains(':') || string.Equals(t.Split(':')[1], settings.SubsysId, StringComparison.OrdinalIgnoreCase)));
                    string componentName = Field(element, "Name");
                    string version = Strings(element, "VersionList").FirstOrDefault();
                    if (targeted && !string.IsNullOrEmpty(componentName) && version != null && !components.Any(c => c.Name == componentName))
                    {
                        components.Add(new PackageComponent
                        {
                            Name = componentName,
                            FriendlyName = string.IsNullOrEmpty(Field(element, "FriendlyName")) ? componentName : Field(element, "FriendlyName"),
                            Version = version,
                            FileName = string.IsNullOrWhiteSpace(Field(element, "UpdateFileName")) ? null : Field(element, "UpdateFileName"),
                            Md5 = Field(element, "UpdateFileMD5"),
                            Optional = Field(element, "ComponentImportance") == "Optional",
                        });
                    }
                }
            }
            return components;
        }

        private static List<string> Strings(XElement element, string name)
        {
            return element.Elements().Where(e => e.Name.LocalName == name).Elements().Select(e => e.Value).ToList();
        }

        private static string Field(XElement element, string name)
        {
            return element.Elements().FirstOrDefault(e => e.Name.LocalName == name)?.Value;
        }

        /// <summary>
        /// Starts the local update: the received files are copied, then each component whose version
        /// differs from the package's is updated from its file (checked against the package MD5),
        /// writing the update log as it goes. The host keeps its lock through the update and the
        /// restart that ends it, so that a pre-requisite package can be followed by the main one.
        /// </summary>
        private Reply StartUpdate(int flags, string remote)
        {
            if (lockRemote != remote || updateRunning)
            {
                return Reply.Status(409, "The device is not locked by this host, or an update is running.");
            }
            List<PackageComponent> package = ReadPackage();
            if (package.Count == 0)
            {
                return Reply.Status(409, "No package contents file was received.");
            }

            updateRunning = true;
            updateResult = "None";
            updateLog.Clear();
            copied.Clear();
            transferOpen = false;
            Dictionary<string, byte[]> received = files.ToDictionary(f => f.Key, f => f.Value.ToArray());
            _ = Task.Run(() => RunUpdate(flags, package, received));
            return Reply.Success();
        }

        private void RunUpdate(int flags, List<PackageComponent> package, Dictionary<string, byte[]> received)
        {
            TimeSpan step = TimeSpan.FromSeconds(settings.StepSeconds);
            void Log(string line)
            {
                lock (gate)
                {
                    updateLog.Add(line);
                }
            }

            Log("LocalUpdater started");
            Log("Device identified as: " + Name);
            Log("Serial number: " + settings.Serial);
            Log("Current firmware package version is " + (settings.Versions.Values.FirstOrDefault() ?? "unknown"));

            // The received files are copied to the update folder a quarter at a time.
            for (int quarter = 1; quarter <= 4; quarter++)
            {
                Thread.Sleep(step);
                lock (gate)
                {
                    foreach (KeyValuePair<string, byte[]> file in received)
                    {
                        copied[file.Key] = file.Value.Length * quarter / 4;
                    }
                }
            }

            bool failed = false;
            List<PackageComponent> toUpdate = package.Where(c => (flags & 1) != 0 || !(settings.Versions.TryGetValue(c.Name, out string v) && v == c.Version)).ToList();
            if ((flags & 1024) != 0)
            {
                toUpdate.Clear();
            }
            for (int index = 0; index < toUpdate.Count; index++)
            {
                PackageComponent component = toUpdate[index];
                int percent = 20 + 80 * index / toUpdate.Count;
                Log($"Updating {component.FriendlyName} ({percent}%)");
                DateTime start = DateTime.Now;
                Thread.Sleep(step);
                string fileName = component.FileName == null ? null : Path.GetFileName(component.FileName.Split(' ')[0]);
                if (fileName != null && fileName.EndsWith(".prq"))
                {
                    fileName = fileName.Substring(0, fileName.Length - 4);
                }
                byte[] data = null;
                if (fileName != null && !received.TryGetValue(fileName, out data))
                {
                    Log($"ERROR: Updating {component.FriendlyName}: {fileName}: No such file or directory");
                    Log($"{component.FriendlyName} update failed.");
                    failed |= !component.Optional;
                }
                else if (data != null && !string.IsNullOrWhiteSpace(component.Md5) && !string.Equals(Convert.ToHexString(MD5.HashData(data)), component.Md5, StringComparison.OrdinalIgnoreCase))
                {
                    Log($"ERROR: Updating {component.FriendlyName}: md5sum does not match");
                    Log($"{component.FriendlyName} update failed.");
                    failed |= !component.Optional;
                }
                else
                {
                    lock (gate)
                    {
                        settings.Versions[component.Name] = component.Version;
                    }
                    int seconds = (int)Math.Ceiling((DateTime.Now - start).TotalSeconds);
                    Log($"{component.FriendlyName} took {seconds} seconds to complete ({20 + 80 * (index + 1) / toUpdate.Count}%)");
                }
            }

            Log(failed ? "Update failed." : "Update complete (100%)");
            lock (gate)
            {
                if ((flags & 16) != 0)
                {
                    ResetConfiguration();
                }
                updateResult = failed ? "Failed" : "Success";
                updateRunning = false;
                files.Clear();
            }
            if ((flags & 2048) == 0)
            {
                _ = RebootAsync(false);
            }
        }

        private void ResetConfiguration()
        {
            settings.Users = new Dictionary<string, string>(factoryUsers);
            talmevelConfiguration = null;
            tokens.Clear();
            foreach (NetworkSettings networkInterface in interfaces)
            {
                networkInterface.Method = "dhcp";
                networkInterface.Gateway = string.Empty;
                networkInterface.Nameservers.Clear();
            }
        }

        private Reply Reboot(bool maintenance)
        {
            return Reply.Success(() => RebootAsync(maintenance));
        }

        /// <summary>
        /// The device goes off the network for its reboot time; what was in /tmp (files received,
        /// an open transfer) is gone when it comes back.
        /// </summary>
        private async Task RebootAsync(bool maintenance)
        {
            await StopAsync();
            lock (gate)
            {
                files.Clear();
                copied.Clear();
                transferOpen = false;
                maintenanceMode = maintenance;
                systemLog.Add($"{DateTime.Now:s} reboot{(maintenance ? " into maintenance mode" : string.Empty)}");
            }
            await Task.Delay(TimeSpan.FromSeconds(settings.RebootSeconds));
            await StartAsync();
        }

        /// <summary>
        /// Applies an IPv4 change. A static address moves the device there (it must be a local
        /// address for the device to be reached again), and the new settings show with the new
        /// address once the device answers there; DHCP keeps the lease it has.
        /// </summary>
        private Reply SetNetwork(JsonObject change)
        {
            NetworkSettings networkInterface = interfaces.FirstOrDefault(i => i.Interface == (string)change["interface"]);
            if (networkInterface == null)
            {
                return Reply.Status(404, "No such interface.");
            }
            if ((string)change["method"] == "dhcp")
            {
                networkInterface.Method = "dhcp";
                networkInterface.Gateway = string.Empty;
                return Reply.Success();
            }

            string[] servers = ((string)change["nameservers"] ?? string.Empty).Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (!IPAddress.TryParse((string)change["address"], out IPAddress address) || address.AddressFamily != AddressFamily.InterNetwork ||
                !IPAddress.TryParse((string)change["netmask"], out IPAddress netmask) ||
                (!string.IsNullOrEmpty((string)change["gateway"]) && !IPAddress.TryParse((string)change["gateway"], out _)) ||
                servers.Any(s => !IPAddress.TryParse(s, out _)) ||
                interfaces.Any(i => i != networkInterface && i.Address == address.ToString()))
            {
                return Reply.Status(400, "Invalid IPv4 settings.");
            }

            bool move = networkInterface.Address != address.ToString();
            Action apply = () =>
            {
                networkInterface.Method = "manual";
                networkInterface.Address = address.ToString();
                networkInterface.Netmask = netmask.ToString();
                networkInterface.Gateway = (string)change["gateway"] ?? string.Empty;
                networkInterface.Nameservers = servers.ToList();
            };
            if (!move)
            {
                apply();
            }
            return Reply.Json(new JsonObject { ["status"] = "Success" }, !move ? null : async () =>
            {
                await StopAsync();
                lock (gate)
                {
                    apply();
                    certificate = null;
                }
                await StartAsync();
            });
        }

        /// <summary>
        /// The debug logs as a zip archive: the system log (requests and reboots) and the update log.
        /// </summary>
        private Reply DebugLogs()
        {
            using MemoryStream archive = new MemoryStream();
            using (ZipArchive zip = new ZipArchive(archive, ZipArchiveMode.Create, true))
            {
                foreach ((string entryName, List<string> lines) in new[] { ("system.log", systemLog), (Path.GetFileName(UpdaterLogPath), updateLog) })
                {
                    using StreamWriter writer = new StreamWriter(zip.CreateEntry(entryName).Open());
                    lines.ForEach(writer.WriteLine);
                }
            }
            return new Reply { Body = archive.ToArray(), ContentType = "application/zip", FileName = $"logs-{settings.Serial}-{DateTime.Now:yyyyMMdd-HHmmss}.zip" };
        }

        /// <summary>
        /// The recorder REST routes (request types of MelvaDex.Net.MatroxRESTAPI.Types).
        /// </summary>
        private Reply HandleRecorder(HttpRequest request, string path)
        {
            if (Authenticate(request) == null)
            {
                return Reply.Status(401);
            }

            lock (gate)
            {
                JsonObject configuration = talmevelConfiguration == null ? null : JsonNode.Parse(talmevelConfiguration).AsObject();
                switch (request.Method + " " + path.Substring("/api/recorder/v1".Length))
                {
                    case "GET /information":
                        return Reply.Json(new JsonObject { ["DeviceName"] = Name, ["FirmwareVersion"] = settings.Versions.Values.FirstOrDefault(), ["HardwareVersion"] = settings.PcbNumber, ["DeviceSerialNumber"] = settings.Serial });
                    case "GET /status":
                        return Reply.Json(Status(configuration));
                    case "GET /ssd/sessions":
                        return Reply.Json(new JsonObject { ["Sessions"] = new JsonArray(sessions.Select(Session).ToArray()) });
                    case "GET /uploadjournal":
                        int last = int.TryParse(request.Query["LastJournalEntryNumber"], out int number) ? number : 0;
                        return Reply.Json(new JsonObject
                        {
                            ["UploadJournalEntries"] = new JsonArray(settings.UploadJournal.Skip(last).Select((e, index) =>
                            {
                                JsonObject entry = (JsonObject)e.DeepClone();
                                entry["EntryNumber"] = last + index + 1;
                                return (JsonNode)entry;
                            }).ToArray()),
                            ["LastJournalEntryNumber"] = settings.UploadJournal.Count,
                        });
                    case "GET /inputs":
                        return Reply.Json(settings.Inputs);
                    case "GET /outputs":
                        return Reply.Json(settings.Outputs);
                    case "GET /proxystreams":
                        JsonObject options = configuration?["ProxyStreamOptions"] as JsonObject;
                        JsonArray uris = new JsonArray();
                        if (options != null)
                        {
                            int rtspPort = (int?)options["RTSPPort"] ?? 554;
                            uris.Add(new JsonObject { ["IsPrimary"] = true, ["Uri"] = $"rtsp://{Address}:{rtspPort}/primary" });
                            uris.Add(new JsonObject { ["IsPrimary"] = false, ["Uri"] = $"rtsp://{Address}:{rtspPort}/secondary" });
                        }
                        return Reply.Json(new JsonObject { ["RtspStreams"] = new JsonObject { ["Uris"] = uris } });
                    default:
                        return Reply.Status(404);
                }
            }
        }

        private JsonObject Status(JsonObject configuration)
        {
            long used = sessions.Sum(s => SessionSize(s));
            JsonObject lastEntry = settings.UploadJournal.LastOrDefault();
            return new JsonObject
            {
                ["PublicId"] = settings.Serial,
                ["CurrentTime"] = DateTime.Now,
                ["Status"] = new JsonObject
                {
                    ["WebConnectionStatus"] = configuration == null ? "NotConfigured" : "Connected",
                    ["NTPStatus"] = configuration == null ? "TimeNotSynchronized" : "TimeSynchronized",
                    ["CurrentUploadStatus"] = settings.CurrentUploadStatus,
                    ["LastUploadStatus"] = lastEntry == null ? "None" : (bool?)lastEntry["HasSucceeded"] == true ? "Succeeded" : "Failed",
                    ["CurrentRecordingState"] = settings.RecordingState,
                    ["SSDUsage"] = used * 100 / settings.SsdCapacity,
                    ["Temperature"] = settings.Temperature,
                },
                ["Recordings"] = new JsonArray(settings.Recordings.Select(r => r.DeepClone()).ToArray()),
            };
        }

        private static long SessionSize(JsonObject session)
        {
            return (session["MediaFiles"] as JsonArray ?? new JsonArray()).Sum(f => (long?)f["Size"] ?? 0);
        }

        private static JsonNode Session(JsonObject session)
        {
            JsonObject data = (JsonObject)session.DeepClone();
            data["TotalSize"] = SessionSize(session);
            data["MediaFiles"] ??= new JsonArray();
            data["NbOfUnsuccessfulUploads"] ??= 0;
            data["IsBeingUploaded"] ??= false;
            return data;
        }

        private string Description()
        {
            XNamespace ns = "urn:schemas-upnp-org:device-1-0";
            return new XDocument(new XElement(ns + "root",
                new XElement(ns + "specVersion", new XElement(ns + "major", 1), new XElement(ns + "minor", 0)),
                new XElement(ns + "URLBase", "http://" + Address + ":80/"),
                new XElement(ns + "device",
                    new XElement(ns + "deviceType", Urn),
                    new XElement(ns + "friendlyName", Name),
                    new XElement(ns + "manufacturer", Branded("manufacturer", settings.Manufacturer) ?? string.Empty),
                    new XElement(ns + "modelDescription", Branded("modeldescription", settings.ModelDescription) ?? string.Empty),
                    new XElement(ns + "modelName", settings.ProductName ?? string.Empty),
                    new XElement(ns + "modelNumber", settings.PcbNumber ?? string.Empty),
                    new XElement(ns + "serialNumber", settings.Serial),
                    new XElement(ns + "UDN", "uuid:" + settings.Serial),
                    new XElement(ns + "presentationURL", "https://" + Address + "/")))).ToString();
        }
    }

    /// <summary>
    /// An answer: status, body, and what the device does once it is sent (reboot, move).
    /// </summary>
    public class Reply
    {
        public int Code = 200;
        public byte[] Body = Array.Empty<byte>();
        public string ContentType = "application/json";
        public string FileName;
        public Func<Task> After;

        public static Reply Status(int code, string message = null)
        {
            return new Reply { Code = code, Body = Encoding.UTF8.GetBytes(new JsonObject { ["error"] = message ?? ((HttpStatusCode)code).ToString() }.ToJsonString()) };
        }

        public static Reply Json(JsonNode value, Func<Task> after = null)
        {
            return new Reply { Body = Encoding.UTF8.GetBytes(value.ToJsonString()), After = after };
        }

        public static Reply Success(Func<Task> after = null)
        {
            return Json(new JsonObject { ["status"] = "Success" }, after);
        }

        public static Reply Xml(string value)
        {
            return new Reply { Body = Encoding.UTF8.GetBytes(value), ContentType = "text/xml" };
        }
    }
}
