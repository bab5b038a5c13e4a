// Stand-in for the framework's System.DirectoryServices.DirectorySearcher, SearchResult,
// SearchResultCollection and SearchScope under Mono, searching through Novell.Directory.Ldap.
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using Novell.Directory.Ldap;

namespace System.DirectoryServices
{
    public enum SearchScope
    {
        Base,
        OneLevel,
        Subtree
    }

    public class DirectorySearcher
    {
        public DirectorySearcher(DirectoryEntry searchRoot)
        {
            SearchRoot = searchRoot;
        }

        public DirectoryEntry SearchRoot { get; set; }

        public string Filter { get; set; } = "(objectClass=*)";

        /// <summary>
        /// At most this many results (0 = no limit); reaching it is not an error.
        /// </summary>
        public int SizeLimit { get; set; }

        public SearchScope SearchScope { get; set; } = SearchScope.Subtree;

        public StringCollection PropertiesToLoad { get; } = new StringCollection();

        public SearchResultCollection FindAll()
        {
            string[] attributes = null;
            if (PropertiesToLoad.Count > 0)
            {
                attributes = new string[PropertiesToLoad.Count];
                PropertiesToLoad.CopyTo(attributes, 0);
            }

            int scope = SearchScope == SearchScope.Base ? LdapConnection.SCOPE_BASE
                : SearchScope == SearchScope.OneLevel ? LdapConnection.SCOPE_ONE
                : LdapConnection.SCOPE_SUB;

            var results = new List<SearchResult>();
            foreach (LdapEntry entry in DirectoryEntry.Search(SearchRoot.Host, SearchRoot.Dn, scope, Filter, attributes, SizeLimit))
            {
                // Each result keeps only the object's path, and the attributes the search
                // returned, PropertiesToLoad included, are dropped, unlike the framework's
                // SearchResult, which holds them in its Properties.
                results.Add(new SearchResult("LDAP://" + SearchRoot.Host + "/" + entry.DN));
            }

            return new SearchResultCollection(results);
        }
    }

    public class SearchResult
    {
        internal SearchResult(string path)
        {
            Path = path;
        }

        public string Path { get; }

        /// <summary>
        /// A new entry for this result's object, which reads all of its attributes itself.
        /// </summary>
        public DirectoryEntry GetDirectoryEntry()
        {
            return new DirectoryEntry(Path);
        }
    }

    public class SearchResultCollection : IEnumerable
    {
        private readonly List<SearchResult> results;

        internal SearchResultCollection(List<SearchResult> results)
        {
            this.results = results;
        }

        public int Count
        {
            get { return results.Count; }
        }

        public IEnumerator GetEnumerator()
        {
            return results.GetEnumerator();
        }
    }
}
