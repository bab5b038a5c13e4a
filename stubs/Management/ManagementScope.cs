// Stand-ins for the framework's ConnectionOptions, ManagementScope and ObjectQuery, used off
// Windows. They only carry the machine name and the query text to the stand-in
// ManagementObjectSearcher.
namespace System.Management
{
    public class ConnectionOptions
    {
    }

    public class ManagementScope
    {
        // The machine of a path like \\dc1.corp.test\root\CIMV2; "." for a path without one.
        internal string MachineName { get; }

        public ManagementScope(string path, ConnectionOptions options)
        {
            MachineName = path.StartsWith("\\\\") ? path.Substring(2).Split('\\')[0] : ".";
        }
    }

    public class ObjectQuery
    {
        public string QueryString { get; }

        public ObjectQuery(string query)
        {
            QueryString = query;
        }
    }
}
