using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace LanviRa.Utils.UI.Controls
{
    public class CircleButton : ShapeButton
    {
        public override GraphicsPath GetPerimeterPath(float borderWidth)
        {
            Rectangle clientRect = ClientRectangle;
            int diameter = (int)(clientRect.Height - (2 * borderWidth) / 2);
            GraphicsPath path = new GraphicsPath();
            path.AddEllipse(
                clientRect.X + borderWidth,
                clientRect.Y + borderWidth,
               diameter,
               diameter);
            return path;
        }

        public override Size GetPreferredSize(Size proposedSize)
        {
            Size size = base.GetPreferredSize(proposedSize);
            int max = Math.Max(size.Width, size.Height);
            size = new Size(max, max);
            return size;
        }
    }
}
