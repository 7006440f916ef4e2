/*
 * Converts colors to hex text: one method rewrites a CSS rgb() or rgba() string as #RRGGBB, with
 * an alpha byte added when alpha is not 1, and the other renders a theme color as an HTML hex
 * code, with alpha added when it is not opaque and some greys shortened. The two methods share no
 * state.
 */
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects.Themes;
using Artech.Genexus.Common.Objects.Themes.CustomTypes;
using System;
using System.Drawing;

namespace LanviRa.Utils.ColorHandling
{
    public static class Helpers
    {
        public static string RgbToHex(this string value)
        {
            // Input that does not match the pattern is returned unchanged.
            var match = System.Text.RegularExpressions.Regex.Match(value, @"rgba?\(\s*(\d+)\s*,\s*(\d+)\s*,\s*(\d+)\s*(?:,\s*(\d+(?:.\d+)?))?\s*\)", System.Text.RegularExpressions.RegexOptions.CultureInvariant | System.Text.RegularExpressions.RegexOptions.IgnoreCase);
            if (match.Success)
            {
                int red = int.Parse(match.Groups[1].Value);
                int green = int.Parse(match.Groups[2].Value);
                int blue = int.Parse(match.Groups[3].Value);

                double alpha = 1d;
                if (!string.IsNullOrWhiteSpace(match.Groups[4].Value))
                    alpha = double.Parse(match.Groups[4].Value, System.Globalization.CultureInfo.InvariantCulture);

                value = string.Format("#{0:X2}{1:X2}{2:X2}", red, green, blue);
                // Alpha is scaled and truncated, so rgba(255,0,0,0.5) becomes #FF00007F (0.5 × 255
                // = 127.5, cut to 127); alpha 1 or no alpha keeps six digits.
                if (Math.Abs(alpha - 1d) >= 1e-7)
                    value += string.Format("{0:X2}", (int)(alpha * 255d));
            }

            return value;
        }

        public static string ToHtml(ColorType2 color)
        {
            System.Drawing.Color c;

            // A set color name wins over the stored color value.
            if (color.Name != null)
                c = System.Drawing.Color.FromName(color.Name);
            else
                c = color.Color;

            // Alpha comes last, so red with A=0x80 gives #FF000080.
            if (c.A != 255)
                return "#" + c.R.ToString("X2") + c.G.ToString("X2") + c.B.ToString("X2") + c.A.ToString("X2");

            // Grey shades whose high and low nibbles match collapse to the 3-digit form, so
            // R=G=B=0x88 gives #888; other greys keep the 6-digit form.
            if (c.R == c.G && c.R == c.B && (c.R >> 4) == (c.R & 0xF))
            {
                var hex = ((byte)(c.R >> 4)).ToString("X1");
                return $"#{hex}{hex}{hex}";
            }

            return "#" + c.R.ToString("X2") + c.G.ToString("X2") + c.B.ToString("X2");
        }
    }
}
