using System;
using System.Collections.Generic;
using System.Globalization;
using System.Resources;
using System.Runtime.InteropServices;
using log4net;
using NetFwTypeLib;

namespace Sv2Updater
{
    /// <summary>
    /// FirewallManager class that manages the Windows firewall rules of the application.
    /// </summary>
    internal static class FirewallManager
    {
        #region Private constants

        /// <summary>
        /// The program id of the firewall policy object
        /// </summary>
        private const string FirewallPolicyProgId = "HNetCfg.FwPolicy2";

        /// <summary>
        /// The progid of the firewall rule object
        /// </summary>
        private const string FirewallRuleProgId = "HNetCfg.FWRule";

        #endregion

        #region Private fields

        /// <summary>
        /// Logger interface of reference.
        /// </summary>
        static readonly ILog Log = LogManager.GetLogger(typeof(FirewallManager));
        #endregion

        #region Public methods

        /// <summary>
        /// Authorizes this application through the Windows Firewall (SSDP, application traffic and outgoing HTTPS).
        /// </summary>
        /// <returns>True on success.</returns>
        public static bool AuthorizeApplication(string applicationPath, ResourceManager resources)
        {
            // GetResource never returns null, so a missing title still yields rule names such as "
            // (SSDP-in)" and an empty grouping.
            string networkUpdaterTitle = GetResource("NetworkUpdaterTitle", resources);
            string ssdpDescription = GetResource("SsdpFirewallRuleDescription", resources);
            string httpsDescription = GetResource("HttpsFirewallRuleDescription", resources);

            Log.Info("Creating firewall rules...");

            try
            {
                INetFwPolicy2 firewallPolicy2 = (INetFwPolicy2)Activator.CreateInstance(Type.GetTypeFromProgID(FirewallPolicyProgId));
                if (firewallPolicy2 != null)
                {
                    // Firewall rule to allow incoming SSDP packets
                    INetFwRule firewallRule = (INetFwRule)Activator.CreateInstance(Type.GetTypeFromProgID(FirewallRuleProgId));
                    if (firewallRule != null)
                    {
                        firewallRule.Action = NET_FW_ACTION_.NET_FW_ACTION_ALLOW;
                        firewallRule.Grouping = networkUpdaterTitle;
                        firewallRule.Name = networkUpdaterTitle + " (SSDP-in)";
                        // The description resource is a composite format string whose {0} receives
                        // the title. A missing resource gives an empty format, which gives an
                        // empty description.
                        firewallRule.Description = string.Format(CultureInfo.InvariantCulture, ssdpDescription, networkUpdaterTitle);
                        firewallRule.ApplicationName = applicationPath;
                        firewallRule.Direction = NET_FW_RULE_DIRECTION_.NET_FW_RULE_DIR_IN;
                        firewallRule.Enabled = true;
                        firewallRule.InterfaceTypes = "All";
                        // int.MaxValue sets every profile bit, so the rule applies to the domain,
                        // private and public profiles alike.
                        firewallRule.Profiles = int.MaxValue; // NET_FW_PROFILE2_ALL
                        // Presence is judged by name alone, so an existing rule with this name is
                        // kept as it is, even if its program, ports or profiles differ from those
                        // set here.
                        if (!IsRuleAlreadyPresent(firewallPolicy2, firewallRule))
                            firewallPolicy2.Rules.Add(firewallRule);
                    }

                    // Firewall rule to allow SSDP outgoing traffic (Windows allows it in the default profile but not in the domain profile)
                    firewallRule = (INetFwRule)Activator.CreateInstance(Type.GetTypeFromProgID(FirewallRuleProgId));
                    if (firewallRule != null)
                    {
                        firewallRule.Action = NET_FW_ACTION_.NET_FW_ACTION_ALLOW;
                        firewallRule.Grouping = networkUpdaterTitle;
                        firewallRule.Name = networkUpdaterTitle + " (SSDP-out)";
                        firewallRule.Description = string.Format(CultureInfo.InvariantCulture, ssdpDescription, networkUpdaterTitle);
                        // The firewall expands the environment variable in this path itself.
                        // Together with serviceName, it limits the rule to the SSDP discovery
                        // service hosted in svchost instead of allowing all of svchost.
                        firewallRule.ApplicationName = "%systemroot%\\system32\\svchost.exe";
                        firewallRule.serviceName = "ssdpsrv";
                        firewallRule.Direction = NET_FW_RULE_DIRECTION_.NET_FW_RULE_DIR_OUT;
                        firewallRule.Enabled = true;
                        firewallRule.InterfaceTypes = "All";
                        // 17 is the IP protocol number for UDP. Port 1900 is the SSDP multicast
                        // port.
                        firewallRule.Protocol = 17; //UDP
                        firewallRule.RemotePorts = "1900";
                        firewallRule.Profiles = int.MaxValue; // NET_FW_PROFILE2_ALL
                        if (!IsRuleAlreadyPresent(firewallPolicy2, firewallRule))
                            firewallPolicy2.Rules.Add(firewallRule);
                    }

                    // Firewall rule to allow SSDP incoming traffic (Windows allows it in the default profile but not in the domain profile)
                    firewallRule = (INetFwRule)Activator.CreateInstance(Type.GetTypeFromProgID(FirewallRuleProgId));
                    if (firewallRule != null)
                    {
                        firewallRule.Action = NET_FW_ACTION_.NET_FW_ACTION_ALLOW;
                        firewallRule.Grouping = networkUpdaterTitle;
                        // A name of its own: the application's SSDP-in rule above would otherwise
                        // make this one count as present.
                        firewallRule.Name = networkUpdaterTitle + " (SSDP-service-in)";
                        firewallRule.Description = string.Format(CultureInfo.InvariantCulture, ssdpDescription, networkUpdaterTitle);
                        firewallRule.ApplicationName = "%systemroot%\\system32\\svchost.exe";
                        firewallRule.serviceName = "ssdpsrv";
                        firewallRule.Direction = NET_FW_RULE_DIRECTION_.NET_FW_RULE_DIR_IN;
                        firewallRule.Enabled = true;
                        firewallRule.InterfaceTypes = "All";
                        firewallRule.Protocol = 17; //UDP
                        firewallRule.LocalPorts = "1900";
                        firewallRule.Profiles = int.MaxValue; // NET_FW_PROFILE2_ALL
                        if (!IsRuleAlreadyPresent(firewallPolicy2, firewallRule))
                            firewallPolicy2.Rules.Add(firewallRule);
                    }


                    // Firewall rule to allow outgoing traffic of the application
                    firewallRule = (INetFwRule)Activator.CreateInstance(Type.GetTypeFromProgID(FirewallRuleProgId));
                    if (firewallRule != null)
                    {
                        firewallRule.Action = NET_FW_ACTION_.NET_FW_ACTION_ALLOW;
                        firewallRule.Grouping = networkUpdaterTitle;
                        firewallRule.Name = networkUpdaterTitle + " (7112-out)";
                        firewallRule.Description = string.Format(CultureInfo.InvariantCulture, ssdpDescription, networkUpdaterTitle);
                        firewallRule.ApplicationName = applicationPath;
                        firewallRule.Direction = NET_FW_RULE_DIRECTION_.NET_FW_RULE_DIR_OUT;
                        firewallRule.Enabled = true;
                        firewallRule.InterfaceTypes = "All";
                        firewallRule.Profiles = int.MaxValue; // NET_FW_PROFILE2_ALL
                        // Removing any rule with this name before adding means the app rules
                        // always point at the current applicationPath, so a moved or reinstalled
                        // executable is not left with a stale rule.
                        if (IsRuleAlreadyPresent(firewallPolicy2, firewallRule))
                            firewallPolicy2.Rules.Remove(firewallRule.Name);

                        firewallPolicy2.Rules.Add(firewallRule);
                    }

                    // Firewall rule to allow incoming traffic of the application
                    firewallRule = (INetFwRule)Activator.CreateInstance(Type.GetTypeFromProgID(FirewallRuleProgId));
                    if (firewallRule != null)
                    {
                        firewallRule.Action = NET_FW_ACTION_.NET_FW_ACTION_ALLOW;
                        firewallRule.Grouping = networkUpdaterTitle;
                        firewallRule.Name = networkUpdaterTitle + " (7112-in)";
                        firewallRule.Description = string.Format(CultureInfo.InvariantCulture, ssdpDescription, networkUpdaterTitle);
                        firewallRule.ApplicationName = applicationPath;
                        firewallRule.Direction = NET_FW_RULE_DIRECTION_.NET_FW_RULE_DIR_IN;
                        firewallRule.Enabled = true;
                        firewallRule.InterfaceTypes = "All";
                        firewallRule.Profiles = int.MaxValue; // NET_FW_PROFILE2_ALL
                       
                        if (IsRuleAlreadyPresent(firewallPolicy2, firewallRule))
                            firewallPolicy2.Rules.Remove(firewallRule.Name);

                        firewallPolicy2.Rules.Add(firewallRule);
                    }

                    // Firewall rule to allow outgoing HTTPS TCP packets
                    firewallRule = (INetFwRule)Activator.CreateInstance(Type.GetTypeFromProgID(FirewallRuleProgId));
                    if (firewallRule != null)
                    {
                        firewallRule.Action = NET_FW_ACTION_.NET_FW_ACTION_ALLOW;
                        firewallRule.Grouping = networkUpdaterTitle;
                        firewallRule.Name = networkUpdaterTitle + " (HTTPS-out)";
                        firewallRule.Description = string.Format(CultureInfo.InvariantCulture, httpsDescription, networkUpdaterTitle);
                        firewallRule.ApplicationName = applicationPath;
                        firewallRule.Direction = NET_FW_RULE_DIRECTION_.NET_FW_RULE_DIR_OUT;
                        firewallRule.Enabled = true;
                        firewallRule.InterfaceTypes = "All";
                        // 6 is the IP protocol number for TCP. With remote port 443 this allows
                        // only outgoing HTTPS connections from the application.
                        firewallRule.Protocol = 6;
                        firewallRule.RemotePorts = "443";
                        firewallRule.Profiles = int.MaxValue; // NET_FW_PROFILE2_ALL
                        if (!IsRuleAlreadyPresent(firewallPolicy2, firewallRule))
                            firewallPolicy2.Rules.Add(firewallRule);
                    }

                    // True is returned even if some rule objects could not be created and their
                    // rules were skipped.
                    return true;
                }
            }
            catch (COMException)
            {
                // If it failed, we just assume we succeeded...
                return true;        
            }
            // False is returned only when the policy object could not be created. A COM failure
            // while creating rules still returns true.
            return false;
        }

        public static void DeauthorizeApplication(string applicationPath, ResourceManager resources)
        {
            string networkUpdaterTitle = GetResource("NetworkUpdaterTitle", resources);
            string ssdpDescription = GetResource("SsdpFirewallRuleDescription", resources);
            string httpsDescription = GetResource("HttpsFirewallRuleDescription", resources);

            Log.Info("Creating firewall rules...");

            try
            {
                INetFwPolicy2 firewallPolicy2 = (INetFwPolicy2)Activator.CreateInstance(Type.GetTypeFromProgID(FirewallPolicyProgId));
                if (firewallPolicy2 != null)
                {
                    // Rules are removed by name. Every failure is swallowed, so the call gives no
                    // indication of which rules were actually removed.
                    firewallPolicy2.Rules.Remove(networkUpdaterTitle + " (SSDP-in)");
                    firewallPolicy2.Rules.Remove(networkUpdaterTitle + " (SSDP-out)");
                    firewallPolicy2.Rules.Remove(networkUpdaterTitle + " (SSDP-service-in)");
                    firewallPolicy2.Rules.Remove(networkUpdaterTitle + " (7112-out)");
                    firewallPolicy2.Rules.Remove(networkUpdaterTitle + " (7112-in)");
                    firewallPolicy2.Rules.Remove(networkUpdaterTitle + " (HTTPS-out)");
                }
            }
            catch
            {
                //Ignore errors
            }
        }


        /// <summary>
        /// Opens a port on the firewall of the local computer.
        /// </summary>
        /// <param name="title">The title of the firewall rule.</param>
        /// <param name="portNumber">The port number that must be opened (both UDP and TCP traffic).</param>
        /// <param name="description">The description of the firewall rule.</param>
        /// <returns>True on success.</returns>
        public static bool GloballyOpenPort(string title, int portNumber, string description)
        {
            try
            {
                INetFwPolicy2 firewallPolicy2 = (INetFwPolicy2)Activator.CreateInstance(Type.GetTypeFromProgID(FirewallPolicyProgId));
                if (firewallPolicy2 != null)
                {
                    INetFwRule firewallRule = (INetFwRule)Activator.CreateInstance(Type.GetTypeFromProgID(FirewallRuleProgId));

                    if (firewallRule != null)
                    {
                        firewallRule.Action = NET_FW_ACTION_.NET_FW_ACTION_ALLOW;
                        // The title is the only key used for the duplicate check, so a second call
                        // with the same title but another port adds nothing.
                        firewallRule.Name = title;
                        firewallRule.Description = description;
                        // A port can be set only on a TCP or a UDP rule: this rule opens the TCP
                        // port, the one below the UDP port. No direction, program or profile is
                        // set, so those stay at the rule object's defaults.
                        firewallRule.Protocol = 6; // TCP
                        firewallRule.LocalPorts = portNumber.ToString(CultureInfo.InvariantCulture);
                        firewallRule.Enabled = true;
                        firewallRule.InterfaceTypes = "All";

                        if (!IsRuleAlreadyPresent(firewallPolicy2, firewallRule))
                            firewallPolicy2.Rules.Add(firewallRule);

                        INetFwRule udpRule = (INetFwRule)Activator.CreateInstance(Type.GetTypeFromProgID(FirewallRuleProgId));
                        udpRule.Action = NET_FW_ACTION_.NET_FW_ACTION_ALLOW;
                        udpRule.Name = title + " (UDP)";
                        udpRule.Description = description;
                        udpRule.Protocol = 17; // UDP
                        udpRule.LocalPorts = firewallRule.LocalPorts;
                        udpRule.Enabled = true;
                        udpRule.InterfaceTypes = "All";

                        if (!IsRuleAlreadyPresent(firewallPolicy2, udpRule))
                            firewallPolicy2.Rules.Add(udpRule);
                        // True is also returned when a rule with this title already existed and
                        // nothing was added.
                        return true;
                    }
                }
            }
            catch (COMException)
            {
                //Ignore errors
                return true;
            }
            return false;
        }

        /// <summary>
        /// Checks if at least one of the firewall rules in the firewall policy have the same name as a firewall rule to be added.
        /// </summary>
        /// <param name="firewallPolicy">An interface to the firewall policy.</param>
        /// <param name="firewallRule">An interface to a firewall rule.</param>
        /// <returns>True if it is present else false.</returns>
        private static bool IsRuleAlreadyPresent(INetFwPolicy2 firewallPolicy, INetFwRule firewallRule)
        {
            // Every call enumerates the whole firewall rule collection of the machine, so the cost
            // grows with the number of rules on the system.
            foreach (INetFwRule rule in firewallPolicy.Rules)
            {
                // The names are compared with ordinal, case-sensitive string equality, so a rule
                // whose name differs only in case counts as a different rule.
                if (rule.Name == firewallRule.Name)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Gets the string in the given <c>ResourceManager</c> using the given
		/// resource name.
        /// </summary>
        /// <param name="resourceName">The name of the resource to retrieve.</param>
        /// <returns>The resource value associated with the given name.</returns>
        private static string GetResource(string resourceName, ResourceManager resources)
        {
            string s = null;

            try
            {
                // Lookup failures of any kind are swallowed here. The value falls back to empty
                // below.
                s = Matrox.MatroxCommon.GetResourceString(resourceName);
            }
            catch
            {
                // Ignore
            }

            // An empty string stands for both a missing resource and a lookup that threw, so
            // callers can concatenate and format without null checks.
            if (s == null)
                s = string.Empty;

            return s;
        }

        #endregion
    }
}
