using System;
using System.DirectoryServices;

namespace WeakPasswords
{
    static class DomainUtils
    {
        /// <summary>
        /// Counted by TreeViewUtils.initADTree while it adds the domain's DCs.
        /// </summary>
        public static int numberOfDomainControllers;

        public static int GetNumberOfUsers(DirectoryEntry directoryEntry)
        {
            DirectorySearcher directorySearcher = new DirectorySearcher(directoryEntry)
            {
                Filter = "(&(objectCategory=person)(objectClass=user))"
            };
            return directorySearcher.FindAll().Count;
        }

        /// <summary>
        /// Counts the computers active in the last 30 days, by lastLogonTimestamp, up to
        /// COMPUTERS_COUNT_WARNING_THRESHOLD.
        /// </summary>
        public static int GetNumberOfComputers(DirectoryEntry directoryEntry, SearchScope searchScope)
        {
            long filterADDate = DateTime.Now.AddDays(-30D).ToFileTime();
            DirectorySearcher directorySearcher = new DirectorySearcher(directoryEntry)
            {
                Filter = String.Format("(&(objectClass=computer)(lastlogontimestamp>={0}))", filterADDate),
                SearchScope = searchScope,
                SizeLimit = MainWindow.COMPUTERS_COUNT_WARNING_THRESHOLD
            };
            return directorySearcher.FindAll().Count;
        }
    }
}
