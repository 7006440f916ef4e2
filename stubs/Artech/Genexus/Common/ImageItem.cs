// Stand-in for the host IDE SDK: one picture of an image object, for a theme, language and density.
using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Genexus.Common.CustomTypes;

namespace Artech.Genexus.Common
{
    public class ImageItem
    {
        public ImageItem(Artech.Architecture.Common.Objects.KBModel model)
        {
            Model = model;
        }

        public Artech.Architecture.Common.Objects.KBModel Model { get; }
        public Artech.Genexus.Common.Objects.SingleImage Image { get; set; }
        public Artech.Architecture.Common.Objects.KBObjectReference ThemeReference { get; set; }

        /// <summary>The options text of the picture ("name:value,…").</summary>
        public string Options
        {
            get => Artech.Genexus.Common.Properties.SINGLEIMAGE.GetOptions(Image);
            set => Artech.Genexus.Common.Properties.SINGLEIMAGE.SetOptions(Image, value);
        }

        public ImageItem Clone() => new ImageItem(Model) { Image = Image?.Clone(), ThemeReference = ThemeReference, LanguageReference = LanguageReference, Density = Density };
        public LanguageReference LanguageReference { get; set; }
        public string Density { get; set; }
    }
}
