/*
 * Builds and queries a check-box TreeView of the current domain's Active Directory sites and their
 * domain controllers. initADTree reads RootDSE for CurrentDomain and adds one node per site. It
 * fills each site with the server objects beneath it whose serverReference lies in the domain's
 * naming context, drops sites left empty, and checks everything. Along the way it resets and
 * increments DomainUtils.numberOfDomainControllers. The other helpers walk the tree to test,
 * collect or set check states, or count computers under given LDAP paths. CurrentDomain must be
 * set before initADTree runs.
 */
using System;
using System.Collections.Generic;
using System.DirectoryServices;
using System.Windows.Forms;

namespace WeakPasswords
{
    static class TreeViewUtils
    {
        /// <summary>
        /// Static and shared by all callers. It serves both as the server part of the RootDSE path
        /// and as the text of the root tree node.
        /// </summary>
        public static string CurrentDomain { get; set; }

        /// <summary>
        /// Adds up DomainUtils.GetNumberOfComputers for each given LDAP path, passing a one-level
        /// scope. An empty list gives 0.
        /// </summary>
        public static int numberOfComputersInGivenDirectoryEntries(List<string> checkedDirectoryEntries)
        {
            int retVal = 0;

            foreach (string checkedAdSite in checkedDirectoryEntries)
            {
                DirectoryEntry adSiteEntry = new DirectoryEntry(checkedAdSite);
                retVal += DomainUtils.GetNumberOfComputers(adSiteEntry, SearchScope.OneLevel);
            }

            return retVal;
        }

        /// <summary>
        /// Depth-first search that returns true at the first checked node, including root itself.
        /// </summary>
        public static bool isAnyCheckBoxChecked(TreeNode root)
        {
            if (root.Checked)
                return true;

            foreach (TreeNode node in root.Nodes)
            {
                if (isAnyCheckBoxChecked(node))
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Appends checked descendants in pre-order, excluding root. The list is not cleared first,
        /// so repeated calls with the same list accumulate duplicates.
        /// </summary>
        public static void getCheckedNodes(TreeNode root, List<TreeNode> checkedNodes)
        {
            foreach (TreeNode node in root.Nodes)
            {
                if (node.Checked)
                    checkedNodes.Add(node);

                getCheckedNodes(node, checkedNodes);
            }
        }

        /// <summary>
        /// Gives every descendant the given state. Setting Checked on each node raises the tree's
        /// BeforeCheck and AfterCheck events for that node.
        /// </summary>
        public static void checkAllChildren(TreeNode node, Boolean @checked)
        {
            foreach (TreeNode childNode in node.Nodes)
            {
                childNode.Checked = @checked;

                if (childNode.Nodes.Count > 0)
                {
                    // If the current node has child nodes, call the checkAllChildren method recursively.
                    checkAllChildren(childNode, @checked);
                }
            }
        }

        /// <summary>
        /// Same walk as checkAllChildren; initADTree uses it to check every site and DC under the
        /// root.
        /// </summary>
        public static void checkSiteChildren(TreeNode node, Boolean @checked)
        {
            foreach (TreeNode childNode in node.Nodes)
            {
                childNode.Checked = @checked;

                if (childNode.Nodes.Count > 0)
                {
                    // If the current node has child nodes, call the checkSiteChildren method recursively.
                    checkSiteChildren(childNode, @checked);
                }
            }
        }

        public static void initADTree(TreeView adTreeView)
        {
            // Reset here and incremented once per accepted DC in initSubADTree, so after the call
            // it equals the number of DC nodes this run added. The tree is not cleared, so each
            // call adds another domain root node.
            DomainUtils.numberOfDomainControllers = 0;

            Logger.WriteLine("About to retrieve rootDSE for {0}", CurrentDomain);
            DirectoryEntry rootDSE = new DirectoryEntry(String.Format("LDAP://{0}/RootDSE", CurrentDomain));

            // If the attribute is missing, Value is null and ToString throws. LDAP failures here
            // also propagate to the caller.
            string defaultNamingContext = rootDSE.Properties["defaultNamingContext"].Value.ToString();
            Logger.WriteLine("rootDSE defaultNamingContext: {0}", defaultNamingContext);

            string configurationNamingContext = rootDSE.Properties["configurationNamingContext"].Value.ToString();
            // Sites live under the configuration partition, for example
            // CN=Sites,CN=Configuration,DC=example,DC=com.
            string sitesPath = String.Format("CN=Sites,{0}", configurationNamingContext);
            Logger.WriteLine("rootDSE sitesPath: {0}", sitesPath);

            TreeNode domainRootNode = adTreeView.Nodes.Add(CurrentDomain);

            DirectoryEntry adSites = new DirectoryEntry("LDAP://" + sitesPath);

            // Only children with exactly one name value get a node. Non-site containers under
            // CN=Sites, such as the subnets container, also pass this test, but they yield no DCs
            // and are removed below.
            foreach (DirectoryEntry adSite in adSites.Children)
                if (adSite.Properties.Contains("name") && adSite.Properties["name"].Count == 1)
                {
                    string siteName = adSite.Properties["name"].Value.ToString();

                    Logger.WriteLine("Processing AD site: {0}", siteName);
                    TreeNode siteTreeNode = domainRootNode.Nodes.Add(siteName);

                    initSubADTree(adSite.Path, siteTreeNode, defaultNamingContext);
                    Logger.WriteLine("Processed AD site: {0}. Found {1} DCs", siteName, siteTreeNode.Nodes.Count);

                    // Sites with no accepted DC are removed, so the tree shows only sites that
                    // have selectable DCs.
                    if (siteTreeNode.Nodes.Count == 0)
                    {
                        siteTreeNode.Remove();
                        continue;
                    }
                }

            // The root and every remaining site and DC start checked, so the whole domain is
            // selected by default.
            domainRootNode.Checked = true;
            checkSiteChildren(domainRootNode, true);
        }

        /// <summary>
        /// Runs a subtree search for server objects under one site. Each accepted server becomes a
        /// child node whose Text is its name and whose Tag is its DNS host name.
        /// </summary>
        private static void initSubADTree(string adSiteLdapPath, TreeNode siteTreeNode, string defaultNamingContext)
        {
            if (String.IsNullOrEmpty(adSiteLdapPath))
                return;

            DirectoryEntry ads = new DirectoryEntry(adSiteLdapPath);

            DirectorySearcher dsSearcher = new DirectorySearcher(ads);
            dsSearcher.SearchScope = SearchScope.Subtree;
            dsSearcher.PropertiesToLoad.Add("dNSHostName");
            dsSearcher.PropertiesToLoad.Add("name");
            dsSearcher.PropertiesToLoad.Add("serverReference");
            dsSearcher.Filter = "(objectClass=server)";

            Logger.WriteLine("Querying for DC servers");
            foreach (SearchResult computerResult in dsSearcher.FindAll())
            {
                // Reads properties from the full DirectoryEntry rather than the search result, so
                // distinguishedName is available even though it isn't in PropertiesToLoad.
                PropertyCollection properties = computerResult.GetDirectoryEntry().Properties;

                // Fallback label, used only in the log lines.
                string dcCN = "Unknown DC";

                if (properties.Contains("distinguishedName") && properties["distinguishedName"].Count == 1)
                {
                    dcCN = properties["distinguishedName"].Value.ToString();
                }

                Logger.WriteLine("Validating DC {0}", dcCN);

                // Servers that lack serverReference, name or dNSHostName, or have more than one
                // value for any of them, are skipped without a further log line.
                if (properties.Contains("serverReference") && properties.Contains("name") &&
                    properties.Contains("dNSHostName") && properties["serverReference"].Count == 1 &&
                    properties["name"].Count == 1 && properties["dNSHostName"].Count == 1)
                {
                    Logger.WriteLine("DC {0} is valid.", dcCN);
                    string dcServerReference = properties["serverReference"].Value.ToString();

                    Logger.WriteLine("Checking if server reference {0} belongs to domain with naming context: {1}",
                        dcServerReference, defaultNamingContext);
                    // Sites are forest-wide, so one site can hold DCs of several domains. The
                    // domain check on serverReference keeps only this domain's DCs.
                    if (IsDcBelongsToDomain(dcServerReference, defaultNamingContext))
                    {
                        siteTreeNode.Nodes.Add(properties["name"].Value.ToString()).Tag = properties["dNSHostName"].Value.ToString();
                        DomainUtils.numberOfDomainControllers++;
                    }

                    Logger.WriteLine("Finished processing DC: {0}", dcCN);
                }
            }
        }

        #region DomainUtils

        /// <summary>
        /// Compares the reference from its first "dc=" onward with the naming context, ignoring
        /// case. For example, CN=DC1,OU=Domain Controllers,DC=corp,DC=example,DC=com yields
        /// DC=corp,DC=example,DC=com, which matches that naming context but not DC=example,DC=com.
        /// A reference without "dc=" makes IndexOf return -1, and Substring then throws.
        /// </summary>
        private static bool IsDcBelongsToDomain(string dcServerReference, string defaultNamingContext)
        {
            bool retVal = dcServerReference.Substring(dcServerReference.ToLower().IndexOf("dc=")).ToLower().Equals(
                defaultNamingContext.ToLower());

            Logger.WriteLine("DC {0} belonging to domain: {1}", dcServerReference, retVal);
            return retVal;
        }

        #endregion DomainUtils
    }
}
