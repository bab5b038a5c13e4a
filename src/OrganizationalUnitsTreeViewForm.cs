/*
 * Shows a domain's organizational units as a checkable tree, built from one subtree LDAP search,
 * with the domain at the root and each node tagged with its LDAP path. The constructor fills the
 * tree, and getCheckedNodes walks it to collect the paths of checked nodes. A check made by the
 * user cascades to the node's children. The OK button closes the dialog and has the main window
 * count the computers again on a pool thread.
 */
using System;
using System.Collections.Generic;
using System.DirectoryServices;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Drawing;
using Preempt.ActiveDirectory;

namespace WeakPasswords
{
    /// <summary>
    /// The organizational units of a domain under its root node; each node's tag is its LDAP
    /// path. Closing it counts the computers of the checked units again on the main window.
    /// </summary>
    public class OrganizationalUnitsTreeViewForm : Form
    {
        private readonly MainWindow mainWindow;

        private System.ComponentModel.IContainer components = null;
        public TreeView OUsTreeView;
        private Button CloseButton;

        public OrganizationalUnitsTreeViewForm(DomainContext domainContext, MainWindow mainWindow)
        {
            InitializeComponent();
            this.mainWindow = mainWindow;

            // The root stands for the whole domain: its tag is the path of the default naming
            // context, which is also the search base below and the first key in nodesByDN.
            TreeNode rootNode = OUsTreeView.Nodes.Add(domainContext.DomainName);
            rootNode.Tag = domainContext.GetLdapPath(domainContext.DefaultNamingContext);

            DirectorySearcher directorySearcher = new DirectorySearcher(new DirectoryEntry(rootNode.Tag.ToString()))
            {
                Filter = "(objectClass=organizationalUnit)",
                SearchScope = SearchScope.Subtree
            };
            // Parents have shorter names than their children, so each unit finds its parent's
            // node already in the tree.
            Dictionary<string, TreeNode> nodesByDN = new Dictionary<string, TreeNode>(StringComparer.OrdinalIgnoreCase) { { domainContext.DefaultNamingContext, rootNode } };
            IEnumerable<PropertyCollection> organizationalUnits = directorySearcher.FindAll().Cast<SearchResult>().Select(result => result.GetDirectoryEntry().Properties);
            foreach (PropertyCollection properties in organizationalUnits.OrderBy(properties => properties["distinguishedName"].Value.ToString().Length))
            {
                string distinguishedName = properties["distinguishedName"].Value.ToString();
                // Dropping the first RDN gives the parent's DN, so
                // OU=Sales,OU=East,DC=corp,DC=local becomes OU=East,DC=corp,DC=local.
                string parentDN = distinguishedName.Substring(distinguishedName.IndexOf(',') + 1);
                // A parent that has no node, such as a CN= container, puts the unit directly under
                // the root.
                TreeNode parentNode = nodesByDN.ContainsKey(parentDN) ? nodesByDN[parentDN] : rootNode;
                TreeNode node = parentNode.Nodes.Add(properties["name"].Value.ToString());
                node.Tag = domainContext.GetLdapPath(distinguishedName);
                nodesByDN[distinguishedName] = node;
            }
        }

        /// <summary>
        /// Adds the LDAP path of the node, when checked, and of each checked node below it.
        /// </summary>
        public void getCheckedNodes(TreeNode node, List<string> checkedPaths)
        {
            if (node.Checked)
            {
                checkedPaths.Add(node.Tag.ToString());
            }
            foreach (TreeNode childNode in node.Nodes)
            {
                getCheckedNodes(childNode, checkedPaths);
            }
        }

        public void expand()
        {
            OUsTreeView.ExpandAll();
        }

        private void OUsTreeView_AfterCheck(object sender, TreeViewEventArgs e)
        {
            // Only checks made with the mouse or keyboard are passed on to the children; checks
            // set from code raise AfterCheck with Action Unknown and stop here.
            if (e.Action != TreeViewAction.Unknown)
            {
                TreeViewUtils.checkAllChildren(e.Node, e.Node.Checked);
            }
        }

        private void Close_Click(object sender, EventArgs e)
        {
            // The dialog closes first, and the recount runs on a pool thread, so the dialog does
            // not wait for it; the three main-window calls run in this order on that thread.
            Close();
            Task.Run(() =>
            {
                mainWindow.handleCalculatingNumberOfComputersToScanUI();
                mainWindow.getNumberOfTotalComputersInCheckedNodes(new List<string>());
                mainWindow.showNumberOfComputers();
            });
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.OUsTreeView = new TreeView();
            this.CloseButton = new Button();
            this.SuspendLayout();
            // 
            // OUsTreeView
            // 
            this.OUsTreeView.CheckBoxes = true;
            this.OUsTreeView.Font = new Font("Segoe UI", 10.5F);
            this.OUsTreeView.Location = new Point(12, 12);
            this.OUsTreeView.Name = "OUsTreeView";
            this.OUsTreeView.Size = new Size(360, 340);
            this.OUsTreeView.TabIndex = 0;
            this.OUsTreeView.AfterCheck += new TreeViewEventHandler(this.OUsTreeView_AfterCheck);
            // 
            // CloseButton
            // 
            this.CloseButton.Anchor = AnchorStyles.Right;
            this.CloseButton.BackColor = Color.FromArgb(44, 52, 62);
            this.CloseButton.Cursor = Cursors.Hand;
            this.CloseButton.FlatAppearance.BorderSize = 0;
            this.CloseButton.FlatStyle = FlatStyle.Flat;
            this.CloseButton.Font = new Font("Segoe UI Semibold", 10.5F, FontStyle.Bold);
            this.CloseButton.ForeColor = Color.White;
            this.CloseButton.Location = new Point(290, 362);
            this.CloseButton.Name = "CloseButton";
            this.CloseButton.Size = new Size(82, 37);
            this.CloseButton.TabIndex = 1;
            this.CloseButton.Text = "OK";
            this.CloseButton.UseVisualStyleBackColor = false;
            this.CloseButton.Click += new EventHandler(this.Close_Click);
            // 
            // OrganizationalUnitsTreeViewForm
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = Color.White;
            this.ClientSize = new Size(384, 411);
            this.Controls.Add(this.OUsTreeView);
            this.Controls.Add(this.CloseButton);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "OrganizationalUnitsTreeViewForm";
            this.Text = "Organizational Units";
            this.ResumeLayout(false);
        }
    }
}
