// Stand-in for the host IDE SDK: a theme class object.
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
    [System.Runtime.InteropServices.Guid("a7e1c0de-0000-4000-8000-000000000025")]
    public partial class ThemeClass : KBObject
    {
        public ThemeClass(KBModel model) : base(model) { }

        public static ThemeClass Get(KBModel model, QualifiedName name) => model?.Objects.GetAll<ThemeClass>().FirstOrDefault(o => o.QualifiedName.Equals(name));

        public static ThemeClass Get(KBModel model, string name) => Get(model, new QualifiedName(name));

        public static ThemeClass Get(KBModel model, EntityKey key) => model?.Objects.Get(key) as ThemeClass;

        public static ThemeClass Get(KBModel model, int id) => model?.Objects.GetAll<ThemeClass>().FirstOrDefault(o => o.Id == id);

        public static ThemeClass Get(KBModel model, Guid objectGuid) => model?.Objects.GetAll<ThemeClass>().FirstOrDefault(o => o.Guid == objectGuid);

        public static IEnumerable<ThemeClass> GetAll(KBModel model) => model.Objects.GetAll<ThemeClass>();

        /// <summary>A new theme class of a theme type, for a style kind, with its name.</summary>
        public static ThemeClass Create(KBModel model, string themeType, string internalType, string name)
        {
            var c = new ThemeClass(model) { Name = name };
            c.SetPropertyValue("ThemeType", themeType);
            c.SetPropertyValue("InternalType", internalType);
            return c;
        }
    }
}
