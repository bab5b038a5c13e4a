/*
 * Shows the license agreement as HTML in a browser control, above a Close button in a fixed
 * dialog.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using WeakPasswords.Html;

namespace WeakPasswords
{
    /// <summary>
    /// The license agreement, for reading again after it was accepted.
    /// </summary>
    public class EulaForm : Form
    {
        private System.ComponentModel.IContainer components = null;
        private WebBrowser eulaWebBrowser;
        private Button CloseButton;

        public EulaForm()
        {
            InitializeComponent();
            // Sized to the browser's height less MainWindow.ScrollHeightPadding, which here is 440
            // minus that padding. This must follow InitializeComponent, which creates and sizes
            // the browser.
            eulaWebBrowser.DocumentText = new EulaHtmlContent(eulaWebBrowser.Height - MainWindow.ScrollHeightPadding).ToString();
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
            this.eulaWebBrowser = new WebBrowser();
            this.CloseButton = new Button();
            this.SuspendLayout();
            // 
            // eulaWebBrowser
            // 
            this.eulaWebBrowser.Location = new Point(0, 0);
            this.eulaWebBrowser.Name = "eulaWebBrowser";
            this.eulaWebBrowser.Size = new Size(700, 440);
            this.eulaWebBrowser.TabIndex = 0;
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
            this.CloseButton.Location = new Point(606, 450);
            this.CloseButton.Name = "CloseButton";
            this.CloseButton.Size = new Size(82, 37);
            this.CloseButton.TabIndex = 1;
            this.CloseButton.Text = "Close";
            this.CloseButton.UseVisualStyleBackColor = false;
            this.CloseButton.Click += new EventHandler(this.Close_Click);
            // 
            // EulaForm
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = Color.White;
            this.ClientSize = new Size(700, 497);
            this.Controls.Add(this.eulaWebBrowser);
            this.Controls.Add(this.CloseButton);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "EulaForm";
            this.Text = "License Agreement";
            this.ResumeLayout(false);
        }
    }
}
