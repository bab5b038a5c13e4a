using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;

namespace WeakPasswords
{
    /// <summary>
    /// The sites and domain controllers of TreeViewUtils.CurrentDomain, to check the DCs to scan.
    /// A domain that cannot be read leaves the tree empty; the failure is logged.
    /// </summary>
    public class ADTreeForm : Form
    {
        public delegate void DCSelectedEventHandler();

        /// <summary>
        /// Raised when a check changes, before the checked DCs are counted again.
        /// </summary>
        public event DCSelectedEventHandler DCS_Selected;

        /// <summary>
        /// Raised when CheckedDCs holds the new count.
        /// </summary>
        public event DCSelectedEventHandler DCS_Calculated;

        private System.ComponentModel.IContainer components = null;
        public TreeView ADTreeView;
        private Button CloseButton;

        public string CurrentDomain { get; private set; }

        /// <summary>
        /// The host names of the checked DC nodes, which carry them as tags.
        /// </summary>
        public List<string> CheckedDCs { get; private set; }

        public ADTreeForm()
        {
            InitializeComponent();
            CurrentDomain = TreeViewUtils.CurrentDomain;
            try
            {
                TreeViewUtils.initADTree(ADTreeView);
            }
            catch (Exception e)
            {
                Logger.WriteLine("Failed to initialize AD tree for domain {0}: {1}", CurrentDomain, e);
            }
            calculateCheckedDCs();
        }

        private void calculateCheckedDCs()
        {
            List<TreeNode> checkedNodes = new List<TreeNode>();
            foreach (TreeNode root in ADTreeView.Nodes)
            {
                TreeViewUtils.getCheckedNodes(root, checkedNodes);
            }
            CheckedDCs = checkedNodes.Where(node => node.Tag != null).Select(node => node.Tag.ToString()).ToList();
        }

        private void ADTreeView_AfterCheck(object sender, TreeViewEventArgs e)
        {
            // Checks made by checkSiteChildren come back here with an unknown action; only the
            // user's own check is handed on, once the whole branch follows it.
            if (e.Action == TreeViewAction.Unknown)
            {
                return;
            }
            DCS_Selected?.Invoke();
            TreeViewUtils.checkSiteChildren(e.Node, e.Node.Checked);
            calculateCheckedDCs();
            DCS_Calculated?.Invoke();
        }

        private void Close_Click(object sender, EventArgs e)
        {
            Close();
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
            this.ADTreeView = new TreeView();
            this.CloseButton = new Button();
            this.SuspendLayout();
            // 
            // ADTreeView
            // 
            this.ADTreeView.CheckBoxes = true;
            this.ADTreeView.Font = new Font("Segoe UI", 10.5F);
            this.ADTreeView.Location = new Point(12, 12);
            this.ADTreeView.Name = "ADTreeView";
            this.ADTreeView.Size = new Size(360, 340);
            this.ADTreeView.TabIndex = 0;
            this.ADTreeView.AfterCheck += new TreeViewEventHandler(this.ADTreeView_AfterCheck);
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
            // ADTreeForm
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = Color.White;
            this.ClientSize = new Size(384, 411);
            this.Controls.Add(this.ADTreeView);
            this.Controls.Add(this.CloseButton);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ADTreeForm";
            this.Text = "Domain Controllers";
            this.ResumeLayout(false);
        }
    }
}
