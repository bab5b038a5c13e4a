/*
 * Shows a message in a fixed-size dialog centered on its parent, with one button that closes it.
 * That button is the accept button and carries DialogResult.OK, so Enter or a click both end a
 * modal showing with OK.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace WeakPasswords
{
    /// <summary>
    /// Shows an error. A recoverable error is dismissed with OK; after one that is not, the
    /// caller closes the program, and the button says so.
    /// </summary>
    public class ErrorBox : Form
    {
        private System.ComponentModel.IContainer components = null;
        private Button OkButton;
        private Label messageLabel;

        /// <summary>
        /// A message alone is taken as recoverable, so the button reads OK.
        /// </summary>
        public ErrorBox(string message) : this(message, true)
        {
        }

        public ErrorBox(string message, bool recoverable)
        {
            InitializeComponent();
            messageLabel.Text = message;
            OkButton.Text = recoverable ? "OK" : "Close";
        }

        private void OkButton_Click(object sender, EventArgs e)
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
            this.OkButton = new Button();
            this.messageLabel = new Label();
            this.SuspendLayout();
            // 
            // OkButton
            // 
            this.OkButton.Anchor = AnchorStyles.Right;
            this.OkButton.BackColor = Color.FromArgb(44, 52, 62);
            this.OkButton.Cursor = Cursors.Hand;
            this.OkButton.DialogResult = DialogResult.OK;
            this.OkButton.FlatAppearance.BorderSize = 0;
            this.OkButton.FlatStyle = FlatStyle.Flat;
            this.OkButton.Font = new Font("Segoe UI Semibold", 10.5F, FontStyle.Bold);
            this.OkButton.ForeColor = Color.White;
            this.OkButton.Location = new Point(290, 136);
            this.OkButton.Name = "OkButton";
            this.OkButton.Size = new Size(82, 37);
            this.OkButton.TabIndex = 0;
            this.OkButton.UseVisualStyleBackColor = false;
            this.OkButton.Click += new EventHandler(this.OkButton_Click);
            // 
            // messageLabel
            // 
            this.messageLabel.Font = new Font("Segoe UI", 10.5F);
            this.messageLabel.Location = new Point(12, 12);
            this.messageLabel.Name = "messageLabel";
            this.messageLabel.Size = new Size(360, 115);
            this.messageLabel.TabIndex = 1;
            // 
            // ErrorBox
            // 
            this.AcceptButton = this.OkButton;
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = Color.White;
            this.ClientSize = new Size(384, 185);
            this.Controls.Add(this.messageLabel);
            this.Controls.Add(this.OkButton);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ErrorBox";
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Error";
            this.ResumeLayout(false);
        }
    }
}
