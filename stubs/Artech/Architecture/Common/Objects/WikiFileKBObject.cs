// Stand-in for the host IDE SDK: a wiki file object.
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
using Artech.Genexus.Common.Objects;

namespace Artech.Architecture.Common.Objects
{
    [System.Runtime.InteropServices.Guid("a7e1c0de-0000-4000-8000-000000000027")]
    public partial class WikiFileKBObject : KBObject
    {
        public WikiFileKBObject(KBModel model) : base(model) { }

        public static WikiFileKBObject Get(KBModel model, QualifiedName name) => model?.Objects.GetAll<WikiFileKBObject>().FirstOrDefault(o => o.QualifiedName.Equals(name));

        public static WikiFileKBObject Get(KBModel model, string name) => Get(model, new QualifiedName(name));

        public static WikiFileKBObject Get(KBModel model, EntityKey key) => model?.Objects.Get(key) as WikiFileKBObject;

        public static WikiFileKBObject Get(KBModel model, int id) => model?.Objects.GetAll<WikiFileKBObject>().FirstOrDefault(o => o.Id == id);

        public static WikiFileKBObject Get(KBModel model, Guid objectGuid) => model?.Objects.GetAll<WikiFileKBObject>().FirstOrDefault(o => o.Guid == objectGuid);

        public static IEnumerable<WikiFileKBObject> GetAll(KBModel model) => model.Objects.GetAll<WikiFileKBObject>();
    }
}
