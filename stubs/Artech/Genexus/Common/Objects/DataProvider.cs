// Stand-in for the host IDE SDK: a data provider object.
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
    [System.Runtime.InteropServices.Guid("a7e1c0de-0000-4000-8000-000000000018")]
    public partial class DataProvider : KBObject
    {
        public DataProvider(KBModel model) : base(model) { }

        public static DataProvider Get(KBModel model, QualifiedName name) => model?.Objects.GetAll<DataProvider>().FirstOrDefault(o => o.QualifiedName.Equals(name));

        public static DataProvider Get(KBModel model, string name) => Get(model, new QualifiedName(name));

        public static DataProvider Get(KBModel model, EntityKey key) => model?.Objects.Get(key) as DataProvider;

        public static DataProvider Get(KBModel model, int id) => model?.Objects.GetAll<DataProvider>().FirstOrDefault(o => o.Id == id);

        public static DataProvider Get(KBModel model, Guid objectGuid) => model?.Objects.GetAll<DataProvider>().FirstOrDefault(o => o.Guid == objectGuid);

        public static IEnumerable<DataProvider> GetAll(KBModel model) => model.Objects.GetAll<DataProvider>();

        protected override void CreateParts()
        {
            new ProcedurePart(this);
            new RulesPart(this);
            new VariablesPart(this);
        }

        public VariablesPart Variables => Parts.Get<VariablesPart>();
        public RulesPart Rules => Parts.Get<RulesPart>();
        public IEnumerable<Signature> GetSignatures() => Rules.Signatures;
    }
}
