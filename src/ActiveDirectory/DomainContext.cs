using System.DirectoryServices;

namespace Preempt.ActiveDirectory
{
    /// <summary>
    /// A domain by its DNS name, with the naming context its objects live under.
    /// </summary>
    public class DomainContext
    {
        public string DomainName { get; }

        public string DefaultNamingContext { get; }

        public DomainContext(string domainName)
        {
            DomainName = domainName;
            DirectoryEntry rootDSE = new DirectoryEntry(string.Format("LDAP://{0}/RootDSE", domainName));
            DefaultNamingContext = rootDSE.Properties["defaultNamingContext"].Value.ToString();
        }

        public string GetLdapPath(string distinguishedName)
        {
            return string.Format("LDAP://{0}/{1}", DomainName, distinguishedName);
        }
    }
}
