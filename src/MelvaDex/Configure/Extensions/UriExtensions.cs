using System;

namespace MelvaDex.Configure.Extensions
{
    /// <summary>
    /// Builds URIs that carry credentials as user info, and reads them back.
    /// </summary>
    public static class UriExtensions
    {
        /// <summary>
        /// A URI with no user name: the password alone is kept in the user info, read back as Item2.
        /// </summary>
        public static Uri Create(string scheme, string host, string port, string password)
        {
            return Create(scheme, host, port, null, password);
        }

        /// <summary>
        /// Throws when the host or the port is not valid, which callers use as validation.
        /// </summary>
        public static Uri Create(string scheme, string host, string port, string userName, string password)
        {
            string userInfo = string.Empty;
            if (!string.IsNullOrEmpty(userName) || !string.IsNullOrEmpty(password))
            {
                userInfo = Uri.EscapeDataString(userName ?? string.Empty) + ":" + Uri.EscapeDataString(password ?? string.Empty) + "@";
            }

            string portPart = string.IsNullOrEmpty(port) ? string.Empty : ":" + int.Parse(port);
            return new Uri(scheme + "://" + userInfo + host + portPart + "/");
        }

        /// <summary>
        /// The user name (Item1) and password (Item2) of the user info, unescaped; empty when absent.
        /// </summary>
        public static Tuple<string, string> GetUserInfos(this Uri uri)
        {
            string[] parts = uri.UserInfo.Split(new[] { ':' }, 2);
            return Tuple.Create(Uri.UnescapeDataString(parts[0]), parts.Length > 1 ? Uri.UnescapeDataString(parts[1]) : string.Empty);
        }
    }
}
