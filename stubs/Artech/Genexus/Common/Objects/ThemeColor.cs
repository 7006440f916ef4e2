// Stand-in for the host IDE SDK: a theme color object.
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
    [System.Runtime.InteropServices.Guid("a7e1c0de-0000-4000-8000-000000000026")]
    public partial class ThemeColor : KBObject
    {
        public ThemeColor(KBModel model) : base(model) { }

        public static ThemeColor Get(KBModel model, QualifiedName name) => model?.Objects.GetAll<ThemeColor>().FirstOrDefault(o => o.QualifiedName.Equals(name));

        public static ThemeColor Get(KBModel model, string name) => Get(model, new QualifiedName(name));

        public static ThemeColor Get(KBModel model, EntityKey key) => model?.Objects.Get(key) as ThemeColor;

        public static ThemeColor Get(KBModel model, int id) => model?.Objects.GetAll<ThemeColor>().FirstOrDefault(o => o.Id == id);

        public static ThemeColor Get(KBModel model, Guid objectGuid) => model?.Objects.GetAll<ThemeColor>().FirstOrDefault(o => o.Guid == objectGuid);

        public static IEnumerable<ThemeColor> GetAll(KBModel model) => model.Objects.GetAll<ThemeColor>();
    }
}
