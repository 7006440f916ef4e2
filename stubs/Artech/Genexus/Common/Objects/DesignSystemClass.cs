// Stand-in for the host IDE SDK: a design system class object.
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
    [System.Runtime.InteropServices.Guid("a7e1c0de-0000-4000-8000-00000000001e")]
    public partial class DesignSystemClass : KBObject
    {
        public DesignSystemClass(KBModel model) : base(model) { }

        public static DesignSystemClass Get(KBModel model, QualifiedName name) => model?.Objects.GetAll<DesignSystemClass>().FirstOrDefault(o => o.QualifiedName.Equals(name));

        public static DesignSystemClass Get(KBModel model, string name) => Get(model, new QualifiedName(name));

        public static DesignSystemClass Get(KBModel model, EntityKey key) => model?.Objects.Get(key) as DesignSystemClass;

        public static DesignSystemClass Get(KBModel model, int id) => model?.Objects.GetAll<DesignSystemClass>().FirstOrDefault(o => o.Id == id);

        public static DesignSystemClass Get(KBModel model, Guid objectGuid) => model?.Objects.GetAll<DesignSystemClass>().FirstOrDefault(o => o.Guid == objectGuid);

        public static IEnumerable<DesignSystemClass> GetAll(KBModel model) => model.Objects.GetAll<DesignSystemClass>();

        public static DesignSystemClass Get(KnowledgeBase kb, int id) => Get(kb.DesignModel, id);
    }
}
