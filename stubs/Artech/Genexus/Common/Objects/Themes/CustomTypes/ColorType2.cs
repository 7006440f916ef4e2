// Stand-in for the host IDE SDK: a color value of a theme: a color, or a reference to a palette color, with its alpha.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Artech.Genexus.Common.Objects.Themes.CustomTypes
{
    public class ColorType2
    {
        public ColorType2(System.Drawing.Color color)
        {
            Color = color;
            Alpha = color.A;
        }

        public ColorType2(ColorType2 color, byte alpha)
        {
            Color = color.Color;
            PaletteId = color.PaletteId;
            Alpha = alpha;
        }

        public ColorType2(int paletteId, System.Drawing.Color color)
        {
            PaletteId = paletteId;
            Color = color;
            Alpha = color.A;
        }

        public System.Drawing.Color Color { get; set; }
        public byte Alpha { get; set; }

        /// <summary>The name of the referenced palette color, when it is one.</summary>
        public string Name { get; set; }

        /// <summary>The id of the referenced palette color (ThemeColor), 0 when none.</summary>
        public int PaletteId { get; set; }
        public bool IsPaletteColor => PaletteId != 0;

        public override string ToString() => System.Drawing.ColorTranslator.ToHtml(Color);
    }
}
