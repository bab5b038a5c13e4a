/*
 * Paints a one-pixel border in ForeColor around the native combo box and a vertical divider before
 * its drop-down button, after the base control handles each paint message.
 */
using System.Drawing;
using System.Windows.Forms;

namespace WeakPasswords.Controls
{
    public class FlatComboBox : ComboBox
    {
        private const int WM_PAINT = 0xF;
        private int buttonWidth = SystemInformation.HorizontalScrollBarArrowWidth;

        protected override void WndProc(ref Message m)
        {
            // The base paint must run first; otherwise the native rendering would draw over the
            // border.
            base.WndProc(ref m);

            if (m.Msg == WM_PAINT)
            {
                using (var graphics = Graphics.FromHwnd(Handle))
                {
                    using (var pen = new Pen(ForeColor))
                    {
                        graphics.DrawRectangle(pen, 0, 0, Width - 1, Height - 1);
                        // The divider sits at x = Width - buttonWidth, for example 100 - 17 = 83
                        // when the arrow width is 17.
                        graphics.DrawLine(pen, Width - buttonWidth, 0, Width - buttonWidth, Height);
                    }
                }
            }
        }
    }
}
