/*
 * Implements the directory contract over LDAP. Authenticate resolves the user's domain through
 * DNS, then opens an SSL connection and binds it with the given credentials, keeping the
 * connection in a field. IsGroup, GetGroupMembers and GetUserGroups all query through that stored
 * connection. Until a bind attempt has created it, they return null, nothing or an empty set.
 * Server certificates are accepted only when a certificate chain can be built for them, and
 * Dispose releases the connection and detaches the certificate callback.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.DirectoryServices.Protocols;
using System.Linq;
using System.Net.Sockets;
using System.Net;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;
using System.Text.RegularExpressions;
using Utilities.Internal.Shared;
using log4net;
using AppCommon;

namespace AppWindows
{
    public class ADHelper : IDisposable, IADHelper
    {
        private static readonly log4net.ILog Log = log4net.LogManager.GetLogger(typeof(ADHelper));

        /// <summary>
        /// LDAP result codes checked after a failed bind. They only change what gets logged, since
        /// every LdapException still ends in a false result.
        /// </summary>
        private const int InvalidCredentials = 49;
        private const int SSLHandshakeFailed = 113;
        private const int CertificateAuthorityNotTrusted = 91;
        private const int CertificateVerificationFailed = unchecked((int)0x80131501);
        private const int LdapServerUnavailable = 81;
        /// <summary>
        /// LDAPS port. Each connection opened here uses it with SSL switched on.
        /// </summary>
        private const int SecuredDomainPort = 636;

        /// <summary>
        /// Connection from the latest bind attempt. It is replaced and disposed on each new
        /// attempt, and every query method shares it.
        /// </summary>
        private LdapConnection ldapConnection;

        public bool Authenticate(string userName, string password)
        {
            Log.Info($"[USERS] Trying to authenticate user {userName}");
            var bindSucceeded = false;

            // The below code temporarily provides corporate with the ability to continue authenticating any domain user on a network that can currently be
            // pass-through authenticated for workstation and server use.
            var stopwatch = new Stopwatch();
            if (ADUtils.IsDomainUser(userName))
            {
                var domainName = ADUtils.DomainNameFragment(userName);
                try
                {
                    Log.Info($"[USERS] Starting querying DNS for \"{domainName}\"");
                    stopwatch.Restart();

                    // Try DNS resolution, which we will parse to find the host name
                    var entry = Dns.GetHostEntry(domainName);
                    // The host name reported by DNS replaces the domain name. It only decides
                    // whether a bind is attempted; the bind's server comes from the user name's
                    // domain part.
                    domainName = entry?.HostName;
                    stopwatch.Stop();
                    Log.Info($"[USERS] Ended querying DNS for \"{domainName}\" in {stopwatch.Elapsed.TotalMilliseconds:N3}ms.");

                    if (!String.IsNullOrEmpty(domainName))
                    {
                        Log.Info($"[USERS] Starting initializing LDAP connection for \"{userName}\"");
                        stopwatch.Restart();
                        // Exceptions that InitializeLdapConnection rethrows pass through here.
                        // Only SocketException and ArgumentException are caught below.
                        var initializedSucceeded = InitializeLdapConnection(userName, password, domainName);
                        stopwatch.Stop();
                        if (initializedSucceeded)
                        {
                            bindSucceeded = true;
                        }
                        else
                        {
                            Log.Error($"[USERS] Unable to connect to {domainName} with the passed-in credentials.");
                        }
                        Log.Info($"[USERS] Ended initializing LDAP connection for \"{userName}\" in {stopwatch.Elapsed.TotalMilliseconds:N3}ms.");
                    }
                    else
                    {
                        Log.Error($"[USERS] Unable to find a domain controller for the domain {domainName}");
                    }
                }
                catch (Exception ex) when (ex is SocketException || ex is ArgumentException)
                {
                    // Resolution failures are logged and rethrown, so callers see the exception
                    // rather than a false result.
                    Log.Error($"[USERS] Unable to resolve host {domainName}");
                    throw;
                }
            }

            return bindSucceeded;
        }

        /// <summary>
        /// Determines whether the current name is an AD group.
        /// </summary>
        /// <param name="groupName">Name of the group.</param>
        /// <param name="count">The number of users in the group.</param>
        /// <returns>The full distinguished name of the group, if it's a valid AD group, <c>null</c> otherwise.</returns>
        public string IsGroup(string groupName, out int count)
        {
            // count stays zero on every path that does not find a group.
            count = 0;

            if (!ADUtils.IsDomainUser(groupName))
            {
                return null;
            }

            // The search base is the domain as dc= components. The filter matches a group with at
            // least one member and the escaped account name. For "dept\Admins" the base is
            // "dc=dept" and the name part is sAMAccountName=Admins.
            var searchRequest = new SearchRequest(ADUtils.ToDistinguishedName(ADUtils.DomainNameFragment(groupName)), $"(&(objectClass=Group)(member=*)(sAMAccountName={ADUtils.EscapeLdapSearchFilter(ADUtils.UserNameFragment(groupName))}))", SearchScope.Subtree, new string[] { });
            var searchResponse = ldapConnection?.SendRequest(searchRequest) as SearchResponse;

            // Without a bound connection there is no response, and no group. Only the first
            // entry is used.
            if (searchResponse == null)
            {
                return null;
            }

            foreach (SearchResultEntry entry in searchResponse?.Entries)
            {
                var members = entry?.Attributes["member"]?.GetValues(typeof(string)) as string[];
                // Counts member DNs whose first value, after its three-character attribute prefix,
                // lacks "S-1". "CN=Alice,OU=Staff,DC=dept" counts; "CN=S-1-x,OU=Other,DC=dept"
                // does not. With no member attribute, count is 0.
                count = members?.Where(x => x.Substring(3, x.IndexOf(',') - 3)?.Contains("S-1") == false).Count() ?? 0;
                return entry?.DistinguishedName;
            }

            return null;
        }

        /// <summary>
        /// Runs lazily as an iterator. The search is sent on first enumeration, through whichever
        /// connection is current at that time, and a DN without DC= yields nothing.
        /// </summary>
        public IEnumerable<DomainUser> GetGroupMembers(string dn)
        {
            // The search base starts at the first "DC=" found in the DN, compared
            // case-insensitively.
            if (dn.ToUpperInvariant().Contains("DC="))
            {
                // The search base is the DN from its first DC= onward. The filter returns users
                // and groups whose memberOf equals the escaped group DN, so only direct members
                // are listed. For "CN=Admins,OU=Groups,DC=dept,DC=corp" the search runs under
                // "DC=dept,DC=corp".
                var searchRequest = new SearchRequest(dn.Substring(dn.ToUpperInvariant().IndexOf("DC=")), $"(&(|(objectClass=user)(objectClass=group))(memberof={ADUtils.EscapeLdapSearchFilter(dn)}))", SearchScope.Subtree, new string[] { "displayName", "sAMAccountName", "distinguishedName" });
                var searchResponse = ldapConnection?.SendRequest(searchRequest) as SearchResponse;
                if (searchResponse == null)
                {
                    yield break;
                }

                foreach (SearchResultEntry entry in searchResponse?.Entries)
                {
                    // displayName falls back to sAMAccountName. An entry with neither is skipped
                    // by the check below.
                    var displayName = (entry?.Attributes["displayName"]?.GetValues(typeof(string)))?[0] as string ?? (entry?.Attributes["sAMAccountName"]?.GetValues(typeof(string)))?[0] as string;
                    var logonName = $"{entry?.Attributes["sAMAccountName"]?.GetValues(typeof(string))?[0] as string}@{ADUtils.ToFQDNName(entry?.Attributes["distinguishedName"]?.GetValues(typeof(string))?[0] as string)}";

                    if (!string.IsNullOrEmpty(displayName))
                    {
                        var user = new DomainUser { DisplayName = displayName, LogonName = logonName };
                        yield return user;
                    }
                }
            }
        }

        public void Dispose()
        {
            // The certificate callback is attached only when SSL is on, so it is detached only in
            // that case. The field still refers to the disposed connection afterwards.
            if (ldapConnection?.SessionOptions.SecureSocketLayer == true)
            {
                ldapConnection.SessionOptions.VerifyServerCertificate -= SSLHandler;
            }

            ldapConnection?.Dispose();
        }

        /// <summary>
        /// Returns each group the account belongs to as "name@domain", built from the user's
        /// memberOf values, with duplicates collapsed by the set. IADHelper does not declare this
        /// method.
        /// </summary>
        public HashSet<string> GetUserGroups(string userDomainName)
        {
            var domainName = ADUtils.DomainNameFragment(userDomainName);
            var samAccountName = ADUtils.UserNameFragment(userDomainName);

            // Searches the whole domain for the account name and requests only memberOf. Only the
            // first returned entry is read.
            var searchRequest = new SearchRequest(ADUtils.ToDistinguishedName(domainName), $"(sAMAccountName={ADUtils.EscapeLdapSearchFilter(samAccountName)})", SearchScope.Subtree, new string[] { "memberOf" });
            var searchResponse = ldapConnection?.SendRequest(searchRequest) as SearchResponse;

            var list = searchResponse?.Entries?[0]?.Attributes["memberOf"]?.GetValues(typeof(string));
            var groups = new HashSet<string>();

            if (list != null)
            {
                foreach (var name in list)
                {
                    groups.Add(GetExactName(name as string));
                }
            }

            return groups;
        }

        private static string GetExactName(string distinguishedName)
        {
            // The match is anchored and case-sensitive. A DN that starts with lowercase "cn=" or
            // any other attribute gives null.
            var nameMatch = Regex.Match(distinguishedName, @"^CN=([^,]*)");
            if (!nameMatch.Success || nameMatch.Groups.Count < 2)
            {
                return null;
            }

            return nameMatch.Groups[1].Value + "@" + ADUtils.ToFQDNName(distinguishedName);
        }

        /// <summary>
        /// Opens a new SSL connection with Negotiate authentication and binds it with the given
        /// credentials. It returns true only when Bind succeeds. LDAP and authentication failures
        /// give false, and any other exception is logged and rethrown. The new connection is stored
        /// whichever way the bind ends.
        /// </summary>
        private bool InitializeLdapConnection(string userName, string password, string domainAddress)
        {
            Log.Info($"[USERS] Trying to initialize LDAP connection for user={userName}");
            bool bindSucceeded = false;

            if (string.IsNullOrWhiteSpace(domainAddress))
            {
                Log.Info("[USERS] Domain address is null or empty.");
                // Returning here leaves the existing connection untouched.
                return false;
            }

            // The server is the domain part of the user name on the LDAPS port; domainAddress is
            // used only by the blank check above.
            var directoryIdentifier = new LdapDirectoryIdentifier(ADUtils.DomainNameFragment(userName), SecuredDomainPort);

            // Disposing first keeps only one connection held. The old connection is gone even if
            // the new bind fails.
            ldapConnection?.Dispose();
            ldapConnection = new LdapConnection(directoryIdentifier)
            {
                AuthType = AuthType.Negotiate
            };

            ldapConnection.SessionOptions.SecureSocketLayer = true;
            // Certificate validation is handed to SSLHandler, which runs during Bind.
            ldapConnection.SessionOptions.VerifyServerCertificate += SSLHandler;

            try
            {
                var credential = new NetworkCredential(userName, password);
                ldapConnection.Credential = credential;

                Log.Info($"[USERS] Trying to bind the LDAP connection for user={userName}");
                // Bind performs the TLS handshake and authentication, and it throws on failure
                // instead of returning a status.
                ldapConnection.Bind();
                Log.Info($"[USERS] Success binding the LDAP connection for user={userName}");
                return true;
            }
            catch (Exception e)
            {
                // All three LdapException branches return false and differ only in logging. The
                // handshake, untrusted-authority and server-unavailable codes are logged without
                // the exception.
                var ex = e as LdapException;

                if (ex != null)
                {
                    if (ex.ErrorCode == InvalidCredentials)
                    {
                        Log.Warn($"[USERS] (LDAP Error Code={ex.ErrorCode})", e);
                        bindSucceeded = false;
                    }
                    else if (ex.ErrorCode == SSLHandshakeFailed || ex.ErrorCode == CertificateAuthorityNotTrusted || ex.ErrorCode == LdapServerUnavailable)
                    {
                        Log.Warn($"[USERS] (LDAP Error Code={ex.ErrorCode}) Failure binding the LDAP connection for user={userName}.");
                        bindSucceeded = false;
                    }
                    else
                    {
                        Log.Warn($"[USERS] (LDAP Error Code={ex.ErrorCode})", e);
                        bindSucceeded = false;
                    }
                }
                else
                {
                    var authenticationException = e as AuthenticationException;
                    // An AuthenticationException is treated like a rejected bind and gives false.
                    if (authenticationException != null)
                    {
                        Log.Warn($"[USERS] (AuthenticationException Error Code={authenticationException.HResult}) user={userName}", e);
                        bindSucceeded = false;
                    }
                    else
                    {
                        Log.Error($"[USERS] user={userName}", e);
                        // Other exceptions propagate to Authenticate, which logs and rethrows only
                        // SocketException and ArgumentException.
                        throw;
                    }
                }
            }

            return bindSucceeded;
        }

        /// <summary>
        /// Validates the certificate presented by the LDAP server during LdapConnection.Bind().
        /// </summary>
        /// <param name="connection"></param>
        /// <param name="certificate"></param>
        private bool SSLHandler(LdapConnection connection, X509Certificate certificate)
        {
            bool accept = false;

            // A null certificate leaves accept false, so the server is rejected.
            var rawBytes = certificate?.GetRawCertData();
            if (rawBytes != null)
            {
                // The raw data is re-wrapped as X509Certificate2 because X509Chain.Build takes
                // that type.
                using (var x509Cert = new X509Certificate2(rawBytes))
                using (var chain = new X509Chain())
                {
                    // The certificate is accepted only when a chain builds under the default
                    // X509Chain policy, which includes revocation checking. The connection
                    // argument is not consulted.
                    accept = chain.Build(x509Cert);
                }
            }

            return accept;
        }
    }
}
