// Stand-in for the host IDE SDK: a data view object.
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
    [System.Runtime.InteropServices.Guid("a7e1c0de-0000-4000-8000-000000000021")]
    public partial class DataView : KBObject
    {
        public DataView(KBModel model) : base(model) { }

        public static DataView Get(KBModel model, QualifiedName name) => model?.Objects.GetAll<DataView>().FirstOrDefault(o => o.QualifiedName.Equals(name));

        public static DataView Get(KBModel model, string name) => Get(model, new QualifiedName(name));

        public static DataView Get(KBModel model, EntityKey key) => model?.Objects.Get(key) as DataView;

        public static DataView Get(KBModel model, int id) => model?.Objects.GetAll<DataView>().FirstOrDefault(o => o.Id == id);

        public static DataView Get(KBModel model, Guid objectGuid) => model?.Objects.GetAll<DataView>().FirstOrDefault(o => o.Guid == objectGuid);

        public static IEnumerable<DataView> GetAll(KBModel model) => model.Objects.GetAll<DataView>();
    }
}
