// Stand-in for the host IDE SDK: a color palette object.
using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Udm.Framework;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Objects.Themes;

namespace Artech.Genexus.Common.Objects
{
    [System.Runtime.InteropServices.Guid("a7e1c0de-0000-4000-8000-00000000001b")]
    public partial class ColorPalette : KBObject
    {
        public ColorPalette(KBModel model) : base(model) { }

        public static ColorPalette Get(KBModel model, QualifiedName name) => model?.Objects.GetAll<ColorPalette>().FirstOrDefault(o => o.QualifiedName.Equals(name));

        public static ColorPalette Get(KBModel model, string name) => Get(model, new QualifiedName(name));

        public static ColorPalette Get(KBModel model, EntityKey key) => model?.Objects.Get(key) as ColorPalette;

        public static ColorPalette Get(KBModel model, int id) => model?.Objects.GetAll<ColorPalette>().FirstOrDefault(o => o.Id == id);

        public static ColorPalette Get(KBModel model, Guid objectGuid) => model?.Objects.GetAll<ColorPalette>().FirstOrDefault(o => o.Guid == objectGuid);

        public static IEnumerable<ColorPalette> GetAll(KBModel model) => model.Objects.GetAll<ColorPalette>();

        protected override void CreateParts() => new ThemeColorsPart(this);

        public ThemeColorsPart ThemeColors => Parts.Get<ThemeColorsPart>();
    }
}
