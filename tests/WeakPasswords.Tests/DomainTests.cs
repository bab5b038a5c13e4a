/*
 * Exercises the domain tree form and the directory counting helpers against a live directory. Tree
 * tests first set the static TreeViewUtils.CurrentDomain, because a new ADTreeForm takes its
 * domain from it, and then build the form on the UI thread. Private handlers and helpers are
 * reached by reflection through Private. The shared static domain is one reason these tests sit in
 * the Ui collection, since xUnit never runs tests of one collection in parallel.
 */
using System;
using System.Collections.Generic;
using System.DirectoryServices;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace WeakPasswords.Tests
{
    /// <summary>
    /// Runs on the stand-in domain CORP.TEST that stubs/samba-dc.sh seeds.
    /// </summary>
    [Collection("Ui")]
    public class DomainTests
    {
        private const string DomainRoot = "LDAP://corp.test/DC=corp,DC=test";
        private const string Workstations = "LDAP://corp.test/OU=Workstations,DC=corp,DC=test";

        private static ADTreeForm openTree(string domain)
        {
            TreeViewUtils.CurrentDomain = domain;
            // The form is built through UiThread.Run so its controls belong to that thread, and
            // the later reads of Nodes and the Dispose go through the same thread.
            return UiThread.Run(() => new ADTreeForm());
        }

        [Fact]
        public void TheTreeShowsEachSiteWithItsDCsAllCheckedAndUncheckingASiteDropsItsDCs()
        {
            ADTreeForm tree = openTree("corp.test");
            int selected = 0, calculated = 0;
            // The handlers are attached after the form is built, so the counts checked at the end
            // come only from the single handler call below: each event fires once for one
            // unchecked site.
            tree.DCS_Selected += () => selected++;
            tree.DCS_Calculated += () => calculated++;

            UiThread.Run(() =>
            {
                TreeNode domainNode = tree.ADTreeView.Nodes.Cast<TreeNode>().Single();
                Assert.Equal("corp.test", domainNode.Text);
                Dictionary<string, TreeNode> sites = domainNode.Nodes.Cast<TreeNode>().ToDictionary(site => site.Text);
                // The names are sorted before comparing because the test does not fix the order of
                // sites in the tree.
                Assert.Equal(new[] { "Branch", "Default-First-Site-Name" }, sites.Keys.OrderBy(name => name));
                Assert.Equal("DC2", sites["Branch"].Nodes.Cast<TreeNode>().Single().Text);
                Assert.Equal("DC1", sites["Default-First-Site-Name"].Nodes.Cast<TreeNode>().Single().Text);
                // A freshly read tree starts fully checked: the domain node, every site and each
                // site's DC.
                Assert.True(domainNode.Checked && sites.Values.All(site => site.Checked && site.Nodes[0].Checked));
                // Host names are lowercased before comparing, so the case the directory returns
                // them in does not matter.
                Assert.Equal(new[] { "dc1.corp.test", "dc2.corp.test" }, tree.CheckedDCs.Select(dc => dc.ToLower()).OrderBy(dc => dc));
                Assert.Equal(2, DomainUtils.numberOfDomainControllers);

                // As the user's click does: the check changes, then the handler follows it.
                sites["Branch"].Checked = false;
                // Private.Call invokes the private handler with the sender and ByMouse event args
                // that a click would produce.
                Private.Call(tree, "ADTreeView_AfterCheck", tree.ADTreeView, new TreeViewEventArgs(sites["Branch"], TreeViewAction.ByMouse));

                // Unchecking a site unchecks its DC too, and CheckedDCs then drops dc2 and keeps
                // only dc1.
                Assert.False(sites["Branch"].Nodes[0].Checked);
                Assert.Equal(new[] { "dc1.corp.test" }, tree.CheckedDCs.Select(dc => dc.ToLower()));
                tree.Dispose();
            });
            Assert.Equal(1, selected);
            Assert.Equal(1, calculated);
        }

        [Fact]
        public void ADomainThatCannotBeReadLeavesAnEmptyTree()
        {
            // A reserved .invalid name never resolves, so reading the domain fails and the tree
            // stays empty while still recording the requested domain.
            ADTreeForm tree = openTree("nosuch.invalid");

            Assert.Equal("nosuch.invalid", tree.CurrentDomain);
            Assert.Empty(tree.CheckedDCs);
            // Nodes is read through the UI thread like every other control access.
            Assert.Equal(0, UiThread.Run(() => tree.ADTreeView.Nodes.Count));
            UiThread.Run(() => tree.Dispose());
        }

        /// <summary>
        /// Computer objects also carry the user class in Active Directory, so seven holds only if
        /// those accounts are left out of the count.
        /// </summary>
        [Fact]
        public void UsersAreCountedWithoutComputerAccounts()
        {
            // Administrator, Guest, krbtgt, dns-DC1 and the seeded alice, bob and carol.
            Assert.Equal(7, DomainUtils.GetNumberOfUsers(new DirectoryEntry(DomainRoot)));
        }

        [Fact]
        public void OnlyComputersActiveInTheLast30DaysAreCountedInTheGivenScope()
        {
            // Both active computers found by the subtree search are direct children of
            // Workstations, so a one-level search from the root finds none.
            Assert.Equal(2, DomainUtils.GetNumberOfComputers(new DirectoryEntry(DomainRoot), SearchScope.Subtree));
            Assert.Equal(0, DomainUtils.GetNumberOfComputers(new DirectoryEntry(DomainRoot), SearchScope.OneLevel));
            Assert.Equal(2, DomainUtils.GetNumberOfComputers(new DirectoryEntry(Workstations), SearchScope.OneLevel));
        }

        [Fact]
        public void CheckedPathsAreCountedOneLevelDeepEachTimeTheyAreGiven()
        {
            // Each path is searched one level deep and counted as often as it is given:
            // Workstations 2 + Workstations 2 + root 0 = 4.
            Assert.Equal(4, TreeViewUtils.numberOfComputersInGivenDirectoryEntries(new List<string> { Workstations, Workstations, DomainRoot }));
        }

        [Theory]
        [InlineData("CN=DC1,OU=Domain Controllers,DC=corp,DC=test", "DC=corp,DC=test", true)]
        [InlineData("cn=DC1,ou=Domain Controllers,dc=CORP,dc=TEST", "DC=corp,DC=test", true)]
        [InlineData("CN=DC9,OU=Domain Controllers,DC=child,DC=corp,DC=test", "DC=corp,DC=test", false)]
        [InlineData("CN=DC9,OU=Domain Controllers,DC=other,DC=test", "DC=corp,DC=test", false)]
        public void ADCBelongsToTheDomainWhoseNamingContextEndsItsReference(string serverReference, string namingContext, bool belongs)
        {
            // Row three shows that a child domain's DC does not belong even though its reference
            // ends in the naming context, so the whole run of DC components must match; row two
            // shows the comparison ignores case.
            Assert.Equal(belongs, (bool)Private.Call(typeof(TreeViewUtils), "IsDcBelongsToDomain", serverReference, namingContext));
        }

        [Fact]
        public void AReferenceWithoutDomainComponentsThrows()
        {
            // A reference with no DC component makes the helper throw instead of returning false.
            Assert.Throws<ArgumentOutOfRangeException>(() => Private.Call(typeof(TreeViewUtils), "IsDcBelongsToDomain", "CN=DC1,O=Elsewhere", "DC=corp,DC=test"));
        }
    }
}
