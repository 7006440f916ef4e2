/*
 * Shows a blank, fixed-size label as a divider, drawing a solid border in one color on every
 * paint.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace Jalnora.SELDAZO.Packages.Common.UI
{
    public class HorizontalLine : Label
    {
        Color m_lineColor = SystemColors.InactiveBorder;
        public Color LineColor
        {
            set
            {
                m_lineColor = value;
                // Fills the whole area with the color as well, not only the painted border.
                BackColor = value;
            }
            get
            {
                return m_lineColor;
            }
        }

        public HorizontalLine()
        {
            Text = String.Empty;
            // Keeps the set size rather than sizing to the empty text.
            AutoSize = false;
            Paint += new PaintEventHandler(HorizontalLine_Paint);
        }

        void HorizontalLine_Paint(object sender, PaintEventArgs e)
        {
            // Until LineColor is set, BackColor stays at its default, so only this border shows
            // the line color.
            ControlPaint.DrawBorder(e.Graphics, DisplayRectangle, LineColor, ButtonBorderStyle.Solid);
        }
    }
}
