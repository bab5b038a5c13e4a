/*
 * A check box drawn as a switch: a pill-shaped track, blue when checked and light gray otherwise,
 * with a white knob at the right or left end.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace WeakPasswords.Controls
{
    public class ToggleButton : CheckBox
    {
        public ToggleButton()
        {
            // With these styles, OnPaint does all the drawing, so no native check-box glyph
            // appears.
            SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint, true);

            Padding = new Padding(6);

            Width = 60;
            Height = 35;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            OnPaintBackground(e);

            e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;

            using (var gp = new GraphicsPath())
            {
                var margin = 6;

                var innerRoundRectHeight = Height - (margin*2);

                // Two half-circle arcs of diameter Height - 12 are joined by CloseFigure into the
                // track. At the default 60x35 the diameter is 23, with the left arc at x 6 and the
                // right arc at x 31.
                gp.AddArc(margin, margin, innerRoundRectHeight, innerRoundRectHeight, 90, 180);
                gp.AddArc(Width - innerRoundRectHeight - margin, margin, innerRoundRectHeight, innerRoundRectHeight,
                    270, 180);
                gp.CloseFigure();
                using (var trackBrush = new SolidBrush(Checked ? Color.FromArgb(25, 118, 210) : Color.LightGray))
                {
                    e.Graphics.FillPath(trackBrush, gp);
                }

                var outerRoundRectHeight = Height - 16;
                // The knob has diameter Height - 16 (19 at the default size) and an 8-pixel inset.
                // When checked it sits at x 60 - 19 - 8 = 33; unchecked, at x 8.
                var loc = Checked
                    ? new Rectangle(Width - outerRoundRectHeight - 16/2, 16/2, outerRoundRectHeight,
                        outerRoundRectHeight)
                    : new Rectangle(16/2, 16/2, outerRoundRectHeight, outerRoundRectHeight);
                e.Graphics.FillEllipse(Brushes.White, loc);
            }
        }
    }
}
