// Stand-in for the host IDE SDK: a structured data type object.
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
    [System.Runtime.InteropServices.Guid("a7e1c0de-0000-4000-8000-000000000015")]
    public partial class SDT : KBObject
    {
        public SDT(KBModel model) : base(model) { }

        public static SDT Get(KBModel model, QualifiedName name) => model?.Objects.GetAll<SDT>().FirstOrDefault(o => o.QualifiedName.Equals(name));

        public static SDT Get(KBModel model, string name) => Get(model, new QualifiedName(name));

        public static SDT Get(KBModel model, EntityKey key) => model?.Objects.Get(key) as SDT;

        public static SDT Get(KBModel model, int id) => model?.Objects.GetAll<SDT>().FirstOrDefault(o => o.Id == id);

        public static SDT Get(KBModel model, Guid objectGuid) => model?.Objects.GetAll<SDT>().FirstOrDefault(o => o.Guid == objectGuid);

        public static IEnumerable<SDT> GetAll(KBModel model) => model.Objects.GetAll<SDT>();

        protected override void CreateParts() => new SDTStructurePart(this);

        public SDTStructurePart SDTStructure => Parts.Get<SDTStructurePart>();
    }
}
