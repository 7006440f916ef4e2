using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace LanviRa.Utils.UI.Controls
{
    public class RoundedCornersButton : ShapeButton
    {
        private int m_cornerRadius = defaultCornerRadius;
        private static int defaultCornerRadius = 25;

        public int CornerRadius
        {
            get { return m_cornerRadius; }
            set
            {
                if (m_cornerRadius != value)
                {
                    m_cornerRadius = value;
                    Invalidate();
                }
            }
        }

        public override GraphicsPath GetPerimeterPath(float borderWidth)
        {
            int diameter;
            float halfDiameter;
            float borderMid;

            diameter = (int)(Math.Min(CornerRadius, Math.Min(ClientRectangle.Width, ClientRectangle.Height)) - borderWidth);
            diameter = Math.Max(diameter, 1);
            halfDiameter = diameter / 2f;
            borderMid = borderWidth / 2;

            GraphicsPath path = new GraphicsPath();
            Rectangle clientRect = ClientRectangle;
            path.AddArc(
                clientRect.X + borderMid, clientRect.Y + borderMid,
                diameter, diameter,
                180, 90);
            clientRect = ClientRectangle;
            path.AddArc(
                clientRect.X + clientRect.Width - diameter - borderMid,
                clientRect.Y + borderMid,
                diameter, diameter,
                270, 90);
            clientRect = ClientRectangle;
            path.AddArc(
                clientRect.X + clientRect.Width - borderMid - diameter,
                clientRect.Y + clientRect.Height - borderMid - diameter,
                diameter, diameter,
                0, 90);
            clientRect = ClientRectangle;
            path.AddArc(
                clientRect.X + borderMid,
                clientRect.Y - borderMid + clientRect.Height - diameter,
                diameter, diameter,
                90, 90);
            clientRect = ClientRectangle;
            path.AddLine(
                clientRect.X + borderMid,
                clientRect.Y + clientRect.Height - halfDiameter - borderMid,
                clientRect.X + borderMid,
                clientRect.Y + halfDiameter + borderMid);
            return path;
        }
    }
}
