// Stand-in for the host IDE SDK: a procedure object.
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
    [System.Runtime.InteropServices.Guid("a7e1c0de-0000-4000-8000-000000000012")]
    public partial class Procedure : KBObject
    {
        public Procedure(KBModel model) : base(model) { }

        public static Procedure Get(KBModel model, QualifiedName name) => model?.Objects.GetAll<Procedure>().FirstOrDefault(o => o.QualifiedName.Equals(name));

        public static Procedure Get(KBModel model, string name) => Get(model, new QualifiedName(name));

        public static Procedure Get(KBModel model, EntityKey key) => model?.Objects.Get(key) as Procedure;

        public static Procedure Get(KBModel model, int id) => model?.Objects.GetAll<Procedure>().FirstOrDefault(o => o.Id == id);

        public static Procedure Get(KBModel model, Guid objectGuid) => model?.Objects.GetAll<Procedure>().FirstOrDefault(o => o.Guid == objectGuid);

        public static IEnumerable<Procedure> GetAll(KBModel model) => model.Objects.GetAll<Procedure>();

        protected override void CreateParts()
        {
            new ProcedurePart(this);
            new RulesPart(this);
            new VariablesPart(this);
            new LayoutPart(this);
        }

        public VariablesPart Variables => Parts.Get<VariablesPart>();
        public RulesPart Rules => Parts.Get<RulesPart>();
        public ProcedurePart ProcedurePart => Parts.Get<ProcedurePart>();

        public IEnumerable<Signature> GetSignatures() => Rules.Signatures;
        public LayoutPart Layout => Parts.Get<LayoutPart>();
    }
}
