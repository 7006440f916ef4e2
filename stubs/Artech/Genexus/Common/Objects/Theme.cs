// Stand-in for the host IDE SDK: a theme object.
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
    [System.Runtime.InteropServices.Guid("a7e1c0de-0000-4000-8000-000000000016")]
    public partial class Theme : KBObject
    {
        public Theme(KBModel model) : base(model) { }

        public static Theme Get(KBModel model, QualifiedName name) => model?.Objects.GetAll<Theme>().FirstOrDefault(o => o.QualifiedName.Equals(name));

        public static Theme Get(KBModel model, string name) => Get(model, new QualifiedName(name));

        public static Theme Get(KBModel model, EntityKey key) => model?.Objects.Get(key) as Theme;

        public static Theme Get(KBModel model, int id) => model?.Objects.GetAll<Theme>().FirstOrDefault(o => o.Id == id);

        public static Theme Get(KBModel model, Guid objectGuid) => model?.Objects.GetAll<Theme>().FirstOrDefault(o => o.Guid == objectGuid);

        public static IEnumerable<Theme> GetAll(KBModel model) => model.Objects.GetAll<Theme>();

        protected override void CreateParts()
        {
            new ThemeStylesPart(this);
            new ThemeFontsPart(this);
        }

        public ThemeStylesPart ThemeStyles => Parts.Get<ThemeStylesPart>();
        public ThemeFontsPart ThemeFonts => Parts.Get<ThemeFontsPart>();

        /// <summary>A theme's color palette is a reference property.</summary>
        protected override void ExtendObjectPropertyDefinition(PropertiesDefinition props)
        {
            if (props.Get("ColorPalette") == null)
                props.Add(new PropDefinition("ColorPalette", typeof(KBObjectReference), "Appearance", "Color palette"));
        }

        /// <summary>The color palette named by the ColorPalette property.</summary>
        public ColorPalette ColorPalette
        {
            get => GetPropertyValue("ColorPalette") is KBObjectReference r ? KBObject.Get(Model, r) as ColorPalette : null;
            set => SetPropertyValue("ColorPalette", value == null ? null : new KBObjectReference(value.Key));
        }
    }
}
