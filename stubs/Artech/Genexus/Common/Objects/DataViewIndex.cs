// Stand-in for the host IDE SDK: a data view index object.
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
    [System.Runtime.InteropServices.Guid("a7e1c0de-0000-4000-8000-000000000022")]
    public partial class DataViewIndex : KBObject
    {
        public DataViewIndex(KBModel model) : base(model) { }

        public static DataViewIndex Get(KBModel model, QualifiedName name) => model?.Objects.GetAll<DataViewIndex>().FirstOrDefault(o => o.QualifiedName.Equals(name));

        public static DataViewIndex Get(KBModel model, string name) => Get(model, new QualifiedName(name));

        public static DataViewIndex Get(KBModel model, EntityKey key) => model?.Objects.Get(key) as DataViewIndex;

        public static DataViewIndex Get(KBModel model, int id) => model?.Objects.GetAll<DataViewIndex>().FirstOrDefault(o => o.Id == id);

        public static DataViewIndex Get(KBModel model, Guid objectGuid) => model?.Objects.GetAll<DataViewIndex>().FirstOrDefault(o => o.Guid == objectGuid);

        public static IEnumerable<DataViewIndex> GetAll(KBModel model) => model.Objects.GetAll<DataViewIndex>();
    }
}
