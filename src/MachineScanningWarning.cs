/*
 * Shows a fixed warning, whose text is set in InitializeComponent rather than by the caller, in a
 * dialog owned by the main window and closed by its single OK button.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace WeakPasswords
{
    /// <summary>
    /// Warns that the scan reaches every computer counted on the main window.
    /// </summary>
    public class MachineScanningWarning : Form
    {
        private System.ComponentModel.IContainer components = null;
        private Button OkButton;
        private Label messageLabel;

        public MachineScanningWarning(MainWindow mainWindow)
        {
            InitializeComponent();
            // As an owned form, the warning stays above the main window and is minimized and
            // closed along with it.
            Owner = mainWindow;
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
            this.OkButton.FlatAppearance.BorderSize = 0;
            this.OkButton.FlatStyle = FlatStyle.Flat;
            this.OkButton.Font = new Font("Segoe UI Semibold", 10.5F, FontStyle.Bold);
            this.OkButton.ForeColor = Color.White;
            this.OkButton.Location = new Point(268, 116);
            this.OkButton.Name = "OkButton";
            this.OkButton.Size = new Size(82, 37);
            this.OkButton.TabIndex = 0;
            this.OkButton.Text = "OK";
            this.OkButton.UseVisualStyleBackColor = false;
            this.OkButton.Click += new EventHandler(this.OkButton_Click);
            // 
            // messageLabel
            // 
            this.messageLabel.Font = new Font("Segoe UI Semibold", 12F, FontStyle.Bold);
            this.messageLabel.Location = new Point(12, 9);
            this.messageLabel.Name = "messageLabel";
            this.messageLabel.Size = new Size(351, 78);
            this.messageLabel.TabIndex = 1;
            this.messageLabel.Text = "The scan reaches every computer counted. Make sure you are allowed to scan them before you go on.";
            // 
            // MachineScanningWarning
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = Color.White;
            this.ClientSize = new Size(382, 164);
            this.Controls.Add(this.messageLabel);
            this.Controls.Add(this.OkButton);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "MachineScanningWarning";
            this.Text = "Warning";
            this.ResumeLayout(false);
        }
    }
}
