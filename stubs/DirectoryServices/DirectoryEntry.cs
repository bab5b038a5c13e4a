// Stand-in for the framework's System.DirectoryServices.DirectoryEntry under Mono: Mono's own
// takes a serverless path's first part for a host name and has no logon, so this one hands the
// LDAP work to Novell.Directory.Ldap, binding as LDAP_USER / LDAP_PASSWORD (anonymous if unset).
using System.Collections.Generic;
using Novell.Directory.Ldap;

namespace System.DirectoryServices
{
    public class DirectoryEntry
    {
        private static readonly Dictionary<string, LdapConnection> connections = new Dictionary<string, LdapConnection>(StringComparer.OrdinalIgnoreCase);

        private readonly string host;
        private string dn;
        private readonly bool isRootDse;
        private PropertyCollection properties;

        /// <summary>
        /// Takes LDAP://host/DN, LDAP://host/RootDSE, LDAP://host (the domain's default naming
        /// context) or the serverless LDAP://DN, whose host is the DN's DC= parts joined by dots.
        /// </summary>
        public DirectoryEntry(string path)
        {
            Path = path;
            string rest = path.StartsWith("LDAP://", StringComparison.OrdinalIgnoreCase) ? path.Substring(7) : path;
            int slash = rest.IndexOf('/');
            int equals = rest.IndexOf('=');

            if (equals >= 0 && (slash < 0 || equals < slash))
            {
                dn = rest;
                host = HostOfDn(rest);
            }
            else
            {
                host = slash < 0 ? rest : rest.Substring(0, slash);
                dn = slash < 0 ? "" : rest.Substring(slash + 1);
            }

            isRootDse = dn.Equals("RootDSE", StringComparison.OrdinalIgnoreCase);
        }

        public string Path { get; }

        public PropertyCollection Properties
        {
            get
            {
                if (properties == null)
                {
                    List<LdapEntry> entries = Search(host, isRootDse ? "" : Dn, LdapConnection.SCOPE_BASE, "(objectClass=*)", null, 0);
                    if (entries.Count == 0)
                    {
                        throw new InvalidOperationException("There is no such object on the server: " + Path);
                    }

                    properties = new PropertyCollection(entries[0]);
                }

                return properties;
            }
        }

        public IEnumerable<DirectoryEntry> Children
        {
            get
            {
                var children = new List<DirectoryEntry>();
                foreach (LdapEntry entry in Search(host, Dn, LdapConnection.SCOPE_ONE, "(objectClass=*)", new[] { "1.1" }, 0))
                {
                    children.Add(new DirectoryEntry("LDAP://" + host + "/" + entry.DN));
                }

                return children;
            }
        }

        internal string Host
        {
            get { return host; }
        }

        /// <summary>
        /// The entry's DN; an empty one (LDAP://host) stands for the domain's default naming context.
        /// </summary>
        internal string Dn
        {
            get
            {
                if (dn.Length == 0)
                {
                    dn = new DirectoryEntry("LDAP://" + host + "/RootDSE").Properties["defaultNamingContext"].Value.ToString();
                }

                return dn;
            }
        }

        private static string HostOfDn(string distinguishedName)
        {
            var labels = new List<string>();
            foreach (string part in distinguishedName.Split(','))
            {
                string rdn = part.Trim();
                if (rdn.StartsWith("DC=", StringComparison.OrdinalIgnoreCase))
                {
                    labels.Add(rdn.Substring(3));
                }
            }

            return string.Join(".", labels);
        }

        /// <summary>
        /// One search on the host's connection. Referrals are skipped, and reaching sizeLimit (0 = none)
        /// ends the search with the entries read so far, as on Windows.
        /// </summary>
        internal static List<LdapEntry> Search(string host, string baseDn, int scope, string filter, string[] attributes, int sizeLimit)
        {
            LdapConnection connection = ConnectionTo(host);
            LdapSearchConstraints constraints = connection.SearchConstraints;
            constraints.MaxResults = sizeLimit;
            constraints.ReferralFollowing = false;
            LdapSearchResults results = connection.Search(baseDn, scope, filter, attributes, false, constraints);

            // Samba ignores the size limit the request carries, so it is also kept here.
            var entries = new List<LdapEntry>();
            while ((sizeLimit == 0 || entries.Count < sizeLimit) && results.hasMore())
            {
                try
                {
                    entries.Add(results.next());
                }
                catch (LdapReferralException)
                {
                }
                catch (LdapException e) when (e.ResultCode == LdapException.SIZE_LIMIT_EXCEEDED)
                {
                    break;
                }
            }

            return entries;
        }

        /// <summary>
        /// The host's one connection, opened and bound as LDAP_USER on first use and kept open for
        /// the program's life.
        /// </summary>
        private static LdapConnection ConnectionTo(string host)
        {
            lock (connections)
            {
                LdapConnection connection;
                if (!connections.TryGetValue(host, out connection))
                {
                    connection = new LdapConnection();
                    connection.Connect(host, 389);
                    string user = Environment.GetEnvironmentVariable("LDAP_USER");
                    if (!string.IsNullOrEmpty(user))
                    {
                        connection.Bind(LdapConnection.Ldap_V3, user, Environment.GetEnvironmentVariable("LDAP_PASSWORD") ?? "");
                    }

                    connections.Add(host, connection);
                }

                return connection;
            }
        }
    }
}
