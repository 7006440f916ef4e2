/*
 * Measures text widths in pixels with TextRenderer, mainly to size a NumericUpDown so its largest
 * value fits.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace LanviRa.Utils
{
    public static class Fonts
    {
        public static int AverageSize(Font font)
        {
            // If the alphabet measures 156 pixels, the average letter width is 6; the division
            // drops any remainder.
            return MeasureString("abcdefghijklmnopqrstuvwxyz", font) / 26;
        }
        public static int MeasureString(string value, Font font)
        {
            return TextRenderer.MeasureText(value, font).Width;
        }
        public static int GetWidth(NumericUpDown ctl)
        {
            // For Maximum 1000 with 2 decimal places it measures "9999.99", then adds room for the
            // spin buttons.
            return MeasureString((Helpers.Strings.Repeat("9", ctl.Maximum.ToString().Length) + (ctl.DecimalPlaces > 0 ? "." + Helpers.Strings.Repeat("9", ctl.DecimalPlaces) : String.Empty)), ctl.Font) + SystemInformation.VerticalScrollBarWidth;

        }
    }
}
