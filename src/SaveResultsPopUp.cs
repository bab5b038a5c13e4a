using System;
using System.Windows.Forms;
using System.Drawing;
using System.Runtime.InteropServices;

namespace WeakPasswords
{
    public class SaveResultsPopUp : Form
    {
        /// <summary>
        /// Non-client left-button-down and hit-test caption codes; together they make Windows treat
        /// a click as a title-bar drag.
        /// </summary>
        public const int WM_NCLBUTTONDOWN = 0xA1;
        public const int HT_CAPTION = 0x2;

        private System.ComponentModel.IContainer components = null;
        private Button CloseButton;
        private Button SaveResultsButton;
        private Label messageLabel;

        [DllImport("user32.dll")]
        public static extern int SendMessage(IntPtr hWnd,
                         int Msg, int wParam, int lParam);
        [DllImportAttribute("user32.dll")]
        public static extern bool ReleaseCapture();


        protected override CreateParams CreateParams
        {
            get
            {
                CreateParams createParams = base.CreateParams;
                createParams.ClassStyle = createParams.ClassStyle | 0x00020000; // CS_DROPSHADOW
                return createParams;
            }
        }

        /// <summary>
        /// Releasing mouse capture first lets the window manager take over the drag started by the
        /// sent message.
        /// </summary>
        private void SaveResultsPopUp_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                ReleaseCapture();
                SendMessage(Handle, WM_NCLBUTTONDOWN, HT_CAPTION, 0);
            }
        }

        public SaveResultsPopUp()
        {
            InitializeComponent();
        }

        private void SaveResultsButton_Click(object sender, EventArgs e)
        {
            saveResultsClicked = true;
            Close();
        }

        private void Close_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void SaveResultsPopUp_Paint(object sender, PaintEventArgs e)
        {
            e.Graphics.DrawRectangle(new Pen(Color.Black, 2), this.DisplayRectangle);
        }

        /// <summary>
        /// Defaults to false; only SaveResultsButton_Click sets it.
        /// </summary>
        public bool saveResultsClicked
        {
            get;
            set;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Lays out the label and the two right-anchored buttons and wires the click, mouse-down
        /// and paint handlers; the form has no border style.
        /// </summary>
        private void InitializeComponent()
        {
            this.CloseButton = new Button();
            this.SaveResultsButton = new Button();
            this.messageLabel = new Label();
            this.SuspendLayout();
            // 
            // CloseButton
            // 
            this.CloseButton.Anchor = AnchorStyles.Right;
            this.CloseButton.BackColor = Color.White;
            this.CloseButton.Cursor = Cursors.Hand;
            this.CloseButton.FlatAppearance.BorderSize = 0;
            this.CloseButton.FlatStyle = FlatStyle.Flat;
            this.CloseButton.Font = new Font("Segoe UI Semibold", 10.5F, FontStyle.Bold);
            this.CloseButton.ForeColor = Color.FromArgb(44, 52, 62);
            this.CloseButton.Location = new Point(145, 116);
            this.CloseButton.Name = "CloseButton";
            this.CloseButton.Size = new Size(82, 37);
            this.CloseButton.TabIndex = 40;
            this.CloseButton.Text = "I am done";
            this.CloseButton.UseVisualStyleBackColor = false;
            this.CloseButton.Click += new EventHandler(this.Close_Click);
            // 
            // SaveResultsButton
            // 
            this.SaveResultsButton.Anchor = AnchorStyles.Right;
            this.SaveResultsButton.BackColor = Color.FromArgb(44, 52, 62);
            this.SaveResultsButton.Cursor = Cursors.Hand;
            this.SaveResultsButton.FlatAppearance.BorderSize = 0;
            this.SaveResultsButton.FlatStyle = FlatStyle.Flat;
            this.SaveResultsButton.Font = new Font("Segoe UI Semibold", 10.5F, FontStyle.Bold);
            this.SaveResultsButton.ForeColor = Color.White;
            this.SaveResultsButton.Location = new Point(240, 116);
            this.SaveResultsButton.Name = "SaveResultsButton";
            this.SaveResultsButton.Size = new Size(110, 37);
            this.SaveResultsButton.TabIndex = 39;
            this.SaveResultsButton.Text = "Save Results";
            this.SaveResultsButton.UseVisualStyleBackColor = false;
            this.SaveResultsButton.Click += new EventHandler(this.SaveResultsButton_Click);
            // 
            // messageLabel
            // 
            this.messageLabel.Font = new Font("Segoe UI Semibold", 12F, FontStyle.Bold);
            this.messageLabel.Location = new Point(12, 9);
            this.messageLabel.Name = "messageLabel";
            this.messageLabel.Size = new Size(351, 78);
            this.messageLabel.TabIndex = 41;
            this.messageLabel.Text = "To avoid losing the results, make sure to download them before closing the application.";
            this.messageLabel.MouseDown += new MouseEventHandler(this.SaveResultsPopUp_MouseDown);
            // 
            // SaveResultsPopUp
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = Color.White;
            this.ClientSize = new Size(382, 164);
            this.Controls.Add(this.messageLabel);
            this.Controls.Add(this.CloseButton);
            this.Controls.Add(this.SaveResultsButton);
            this.FormBorderStyle = FormBorderStyle.None;
            this.Name = "SaveResultsPopUp";
            this.Text = "SaveResultsPopUp";
            this.MouseDown += new MouseEventHandler(this.SaveResultsPopUp_MouseDown);
            this.Paint += new PaintEventHandler(this.SaveResultsPopUp_Paint);
            this.ResumeLayout(false);
        }
    }
}
