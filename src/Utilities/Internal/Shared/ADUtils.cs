using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Utilities.Internal.Shared
{
    internal static class ADUtils
    {
        static public bool IsDomainUser(string name)
        {
            // A name qualifies when splitting on '@', or on '\', gives exactly two non-empty
            // parts. "bob@corp" and "corp\bob" qualify; "bob@" and "a@b@c" do not, and null gives
            // false.
            return name?.Split(new char[] { '@' }, StringSplitOptions.RemoveEmptyEntries).Length==2 ||
                   name?.Split(new char[] { '\\' }, StringSplitOptions.RemoveEmptyEntries).Length==2;
        }

        static public string UserNameFragment(string name)
        {
            // '@' is checked first, so "corp\bob@dept" gives "corp\bob". A name with neither
            // separator gives an empty string.
            if (name?.Contains("@") == true)
            {
                return name.Split(new string[] { "@" }, StringSplitOptions.None)[0];
            }
            else if (name?.Contains("\\") == true)
            {
                return name.Split(new string[] { "\\" }, StringSplitOptions.None)[1];
            }
            return String.Empty;
        }

        static public string DomainNameFragment(string name)
        {
            if (name?.Contains("@") == true)
            {
                return name.Split(new string[] { "@" }, StringSplitOptions.None)[1];
            }
            else if (name?.Contains("\\") == true)
            {
                return name.Split(new string[] { "\\" }, StringSplitOptions.None)[0];
            }
            return String.Empty;
        }

        static public string ToDownLevelLogonName(string name)
        {
            var domain= DomainNameFragment(name);
            if (!string.IsNullOrEmpty(domain))
            {
                var dotTokens = domain.Split(new string[] { "." }, StringSplitOptions.RemoveEmptyEntries);

                if (dotTokens.Length > 1)
                {
                    domain = dotTokens[0];
                }

                return domain + "\\" + UserNameFragment(name);
            }

            return domain;
        }

        static public string ToDistinguishedName(string name)
        {
            // Each dot-separated label becomes a dc= component, and the result is lower-cased, so
            // "Dept.Corp" gives "dc=dept,dc=corp". name must be non-null, and empty labels are
            // kept, so "a..b" gives "dc=a,dc=,dc=b".
            var nameParts = new List<String>(name.Split(new string[] { "." }, StringSplitOptions.None));
            nameParts = nameParts.Select(x => "dc=" + x).ToList();

            return String.Join(",", nameParts).ToLowerInvariant();
        }

        static public string ToFQDNName(string name)
        {
            if (name?.ToLowerInvariant().Contains("dc=") == true)
            {
                // Takes everything from the first dc=, in any case, and drops three characters
                // from each comma-separated part. "CN=Bob,OU=Staff,DC=Dept,DC=Corp" gives
                // "dept.corp", and a name without dc= gives an empty string.
                var domainComponents = new List<string>(name.Substring(name.ToLowerInvariant().IndexOf("dc=")).Split(','));
                domainComponents = domainComponents.Select(x => x.Substring(3)).ToList();

                return string.Join(".", domainComponents).ToLowerInvariant();
            }

            return String.Empty;
        }

        // Based on format described here: https://msdn.microsoft.com/en-us/library/aa746475(v=vs.85).aspx
        static public string EscapeLdapSearchFilter(string searchFilter)
        {
            var escapedSearchFilter = new StringBuilder();
            // Each special character becomes a backslash followed by its two-digit hex code, so
            // "a*b" becomes "a\2ab" and cannot act as a wildcard. Backslashes in the input are
            // escaped the same way, so they stay literal in the filter.
            foreach (var currChar in searchFilter.ToCharArray())
            {
                switch (currChar)
                {
                    case '\\':
                        escapedSearchFilter.Append(@"\5c");
                        break;
                    case '*':
                        escapedSearchFilter.Append(@"\2a");
                        break;
                    case '(':
                        escapedSearchFilter.Append(@"\28");
                        break;
                    case ')':
                        escapedSearchFilter.Append(@"\29");
                        break;
                    case '\0':
                        escapedSearchFilter.Append(@"\00");
                        break;
                    case '/':
                        escapedSearchFilter.Append(@"\2f");
                        break;
                    default:
                        escapedSearchFilter.Append(currChar);
                        break;
                }
            }

            return escapedSearchFilter.ToString();
        }
    }
}
