// Stand-in for the host IDE SDK: a color of a color palette; its id is the ThemeColor object id.
using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Udm.Framework;
using Artech.Common.Properties;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Objects.Themes.CustomTypes;

namespace Artech.Genexus.Common.Objects.Themes
{
    public class PaletteColor
    {
        public PaletteColor(int id, string name, ColorType2 color)
        {
            Id = id;
            Name = name;
            Color = color;
        }

        public int Id { get; set; }
        public string Name { get; set; }
        public ColorType2 Color { get; set; }
        public Artech.Common.Mode Mode { get; set; }
    }
}
