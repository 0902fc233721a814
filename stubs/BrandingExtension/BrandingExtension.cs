// Stand-in for the optional plug-in BrandingExtension.dll. With it beside the program, the
// setbrand and power switches are accepted and a package that rebrands a device has its
// manufacturer and OEM settings sent to the device (NetworkUpdaterUI.SetBranding). The real
// plug-in's exchange with the device is its own; this stand-in sends the settings to the device's
// web service: POST https://{address}/api/updater/branding (https://{address}:8443/api/v1/system/branding
// for the 7112 family) with the settings as a JSON object, and the power options to
// POST https://{address}/api/updater/power. Credentials go as basic authentication, or as the
// bearer token of a domain user when the settings hold one.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Resources;
using System.Text;
using Newtonsoft.Json;

namespace Sv2Updater
{
    public static class BrandingExtension
    {
        /// <summary>
        /// Sends the power options of one device.
        /// </summary>
        /// <param name="password">The plain password.</param>
        /// <param name="powerOnBehavior">What the device does when power returns: 0 stay off, 1 turn on, 2 last state.</param>
        public static void SetPower(string address, string user, string password, bool wakeOnLan, bool powerButtonEnable, int powerOnBehavior)
        {
            var power = new { wakeOnLan = wakeOnLan, powerButtonEnable = powerButtonEnable, powerOnBehavior = powerOnBehavior };
            global::BrandingExtension.DeviceRequest.Post("https://" + address + "/api/updater/power", JsonConvert.SerializeObject(power), user, password, null);
        }

        /// <summary>
        /// Sends the branding settings to a device of the SV2 family.
        /// </summary>
        /// <param name="brandConfiguration">The settings; "address", "username" and "password" (plain) say where and as whom.</param>
        /// <param name="progress">Receives "serialnumber: text" reports, as the program's progress report does.</param>
        public static void SetBranding(Dictionary<string, string> brandConfiguration, ResourceManager resources, Func<int, string, int> progress)
        {
            Send("https://" + brandConfiguration["address"] + "/api/updater/branding", brandConfiguration, resources, progress);
        }

        /// <summary>
        /// Sends the branding settings to a device of the 7112 family; a domain user's settings
        /// also hold its "token".
        /// </summary>
        public static void SetBranding7112(Dictionary<string, string> brandConfiguration, ResourceManager resources, Func<int, string, int> progress)
        {
            Send("https://" + brandConfiguration["address"] + ":8443/api/v1/system/branding", brandConfiguration, resources, progress);
        }

        private static void Send(string url, Dictionary<string, string> brandConfiguration, ResourceManager resources, Func<int, string, int> progress)
        {
            Dictionary<string, string> settings = new Dictionary<string, string>(brandConfiguration);
            string token;
            settings.TryGetValue("token", out token);
            foreach (string connectionKey in new[] { "address", "serialnumber", "username", "password", "token" })
            {
                settings.Remove(connectionKey);
            }

            string serialNumber;
            brandConfiguration.TryGetValue("serialnumber", out serialNumber);
            try
            {
                global::BrandingExtension.DeviceRequest.Post(url, JsonConvert.SerializeObject(settings), brandConfiguration["username"], brandConfiguration["password"], token);
                progress(-1, serialNumber + ": " + resources.GetString("MessageConfigurationUpdated"));
            }
            catch (WebException e)
            {
                progress(-100, serialNumber + ": " + resources.GetString("ErrorDuringCommunication").Replace("%error%", ": " + e.Message));
            }
        }
    }
}

namespace BrandingExtension
{
    /// <summary>
    /// The requests to the device's web service, which uses a self-signed certificate.
    /// </summary>
    public static class DeviceRequest
    {
        /// <summary>
        /// Posts a JSON body, signed in with the bearer token when one is given, else with the
        /// user and plain password.
        /// </summary>
        /// <exception cref="WebException">The device did not accept the request.</exception>
        public static void Post(string url, string json, string user, string password, string token)
        {
            HttpWebRequest request = WebRequest.CreateHttp(url);
            request.Method = "POST";
            request.ContentType = "application/json";
            request.ServerCertificateValidationCallback = (sender, certificate, chain, errors) => true;
            request.Headers[HttpRequestHeader.Authorization] = string.IsNullOrEmpty(token)
                ? "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(user + ":" + password))
                : "Bearer " + token;

            byte[] body = Encoding.UTF8.GetBytes(json);
            request.ContentLength = body.Length;
            using (Stream stream = request.GetRequestStream())
            {
                stream.Write(body, 0, body.Length);
            }
            using (request.GetResponse())
            {
            }
        }
    }
}
