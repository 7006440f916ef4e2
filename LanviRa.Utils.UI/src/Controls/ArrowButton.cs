using System.Drawing;
using System.Drawing.Drawing2D;

namespace LanviRa.Utils.UI.Controls
{
    public class ArrowButton : ShapeButton
    {
        public override GraphicsPath GetPerimeterPath(float borderWidth)
        {
            int reducedMargin = (int)(borderWidth * 2);
            Rectangle clientRect = ClientRectangle;
            int arrowHeight = (clientRect.Height - reducedMargin) / 2;
            int x, y;
            int realWidth;
            int realHeight;

            x = (int)(clientRect.X + borderWidth);
            y = (int)(clientRect.Y + borderWidth);
            realWidth = clientRect.Width - reducedMargin;
            realHeight = clientRect.Height - reducedMargin;

            GraphicsPath path = new GraphicsPath();
            if (!IsLeftToRight)
            {
                // Right arrow
                Point[] points =
                {
                    new Point(x, y),
                    new Point(x + realWidth - arrowHeight, y),
                    new Point(x + realWidth, y + arrowHeight),
                    new Point(x + realWidth - arrowHeight, y + realHeight),
                    new Point(x, y + realHeight),
                    new Point(x, y)
                };
                path.AddLines(points);
            }
            else
            {
                // Left arrow
                Point[] points =
                {
                    new Point(x, y + arrowHeight),
                    new Point(x + arrowHeight, y),
                    new Point(x + realWidth, y),
                    new Point(x + realWidth, y + realHeight),
                    new Point(x + arrowHeight, y + realHeight),
                    new Point(x, y + arrowHeight)
                };
                path.AddLines(points);
            }
            return path;
        }
    }
}
