using System;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;
using Matrox;
using MelvaDex.Net.MatroxRESTAPI.Types;
using Newtonsoft.Json;
using ServiceStack;

namespace Sv2Updater.talmevel
{
    /// <summary>
    /// Client of a recorder's REST API: each request type of MelvaDex.Net.MatroxRESTAPI.Types is
    /// sent over HTTPS to the route and verb of its [Route] attribute (a GET carries the request's
    /// properties in the query, other verbs as a JSON body), with basic authentication, and the JSON
    /// answer is read into the response type. Failures are thrown.
    /// </summary>
    public class DeviceHttpClient
    {
        private readonly string userName;
        private readonly string password;

        /// <param name="user">User name.</param>
        /// <param name="password">Password, in plain text.</param>
        public DeviceHttpClient(string user, string password)
        {
            this.userName = user;
            this.password = password;
        }

        public StatusResponse GetStatus(IPAddress address)
        {
            return Send(address, new StatusRequest());
        }

        public DeviceInformationResponse GetDeviceInfo(IPAddress address)
        {
            return Send(address, new DeviceInformationRequest());
        }

        public SessionResponse GetSessions(IPAddress address)
        {
            return Send(address, new SessionRequest());
        }

        /// <summary>
        /// The whole upload journal (every entry after entry 0).
        /// </summary>
        public UploadJournalResponse GetUploadJournal(IPAddress address)
        {
            return Send(address, new UploadJournalRequest());
        }

        public InputsResponse GetInputs(IPAddress address)
        {
            return Send(address, new InputsRequest());
        }

        public OutputsResponse GetOutputs(IPAddress address)
        {
            return Send(address, new OutputsRequest());
        }

        public ProxyStreamsResponse GetProxyStreams(IPAddress address)
        {
            return Send(address, new ProxyStreamsRequest());
        }

        private TResponse Send<TResponse>(IPAddress address, IReturn<TResponse> request)
        {
            RouteAttribute route = request.GetType().GetCustomAttribute<RouteAttribute>();
            string verb = route.Verbs.Split(',')[0].Trim();
            string url = "https://" + MatroxSv2NetworkDevice.FixIPv6Address(address.ToString()) + route.Path;
            byte[] body = null;

            if (verb == "GET")
            {
                string query = string.Join("&", request.GetType().GetProperties()
                    .Where(p => p.GetValue(request) != null)
                    .Select(p => p.Name + "=" + Uri.EscapeDataString(Convert.ToString(p.GetValue(request), System.Globalization.CultureInfo.InvariantCulture))));
                url += query.Length > 0 ? "?" + query : string.Empty;
            }
            else
            {
                body = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(request, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore }));
            }

            string authorization = "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(userName + ":" + password));
            string answer = WebUpdaterClient.Exchange(verb, url, authorization, body, "application/json", null).Text;
            return JsonConvert.DeserializeObject<TResponse>(answer);
        }
    }
}
