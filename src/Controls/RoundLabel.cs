/*
 * A label that fills an anti-aliased ellipse in RoundBackColor over its normal rendering, then
 * draws its text on top, shifted right by Diminisher pixels.
 */
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace WeakPasswords.Controls
{
    internal class RoundLabel : Label
    {
        public RoundLabel()
        {
            DoubleBuffered = true;
            CornerRadius = 15;
            Diminisher = 1;
        }

        [Browsable(true)]
        public int CornerRadius { get; set; }

        [Browsable(true)]
        public int Diminisher { get; set; }

        [Browsable(true)]
        public Color RoundBackColor { get; set; }

        protected override void OnPaint(PaintEventArgs e)
        {
            // The base paint draws the label text first, and the ellipse fill then covers it. That
            // is why the text is drawn again at the end.
            base.OnPaint(e);

            using (var gp = GetEllipse(ClientRectangle))
            {
                e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
                using (var sColor = new SolidBrush(RoundBackColor))
                {
                    e.Graphics.FillPath(sColor, gp);
                }

                using (var pen = new Pen(RoundBackColor, 1))
                {
                    e.Graphics.DrawPath(pen, gp);
                }

                TextRenderer.DrawText(e.Graphics, Text, Font,
                    new Rectangle(Diminisher, 0, ClientRectangle.Width, ClientRectangle.Height), ForeColor);
            }
        }

        private GraphicsPath GetEllipse(Rectangle rectangle)
        {
            var path = new GraphicsPath();
            // The ellipse is inset by Diminisher on every side. With Width 100, Height 30 and
            // Diminisher 1, its bounds are (1, 1, 98, 28).
            path.AddEllipse(Diminisher, Diminisher, Width - Diminisher*2, Height - Diminisher*2);
            path.CloseAllFigures();
            return path;
        }
    }
}
