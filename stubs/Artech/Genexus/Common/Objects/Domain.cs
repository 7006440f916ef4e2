// Stand-in for the host IDE SDK: a domain object.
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
    [System.Runtime.InteropServices.Guid("a7e1c0de-0000-4000-8000-000000000014")]
    public partial class Domain : KBObject, ITypedObject, INamedObject
    {
        public Domain(KBModel model) : base(model) { }

        public static Domain Get(KBModel model, QualifiedName name) => model?.Objects.GetAll<Domain>().FirstOrDefault(o => o.QualifiedName.Equals(name));

        public static Domain Get(KBModel model, string name) => Get(model, new QualifiedName(name));

        public static Domain Get(KBModel model, EntityKey key) => model?.Objects.Get(key) as Domain;

        public static Domain Get(KBModel model, int id) => model?.Objects.GetAll<Domain>().FirstOrDefault(o => o.Id == id);

        public static Domain Get(KBModel model, Guid objectGuid) => model?.Objects.GetAll<Domain>().FirstOrDefault(o => o.Guid == objectGuid);

        public static IEnumerable<Domain> GetAll(KBModel model) => model.Objects.GetAll<Domain>();

        KBModel ITypedObject.Model => Model;
        public eDBType Type { get => GetPropertyValue<eDBType>("ATTTYPE"); set => SetPropertyValue("ATTTYPE", value); }
        public int Length { get => GetPropertyValue<int>("Length"); set => SetPropertyValue("Length", value); }
        public int Decimals { get => GetPropertyValue<int>("Decimals"); set => SetPropertyValue("Decimals", value); }
        public bool Signed { get => GetPropertyValue<bool>("Signed"); set => SetPropertyValue("Signed", value); }
        public bool IsCollection { get => GetPropertyValue<bool>("IsCollection"); set => SetPropertyValue("IsCollection", value); }
        public Domain DomainBasedOn { get => Domain.Get(Model, GetPropertyValue<EntityKey>("idBasedOn")); set => SetPropertyValue("idBasedOn", value?.Key); }

        /// <summary>The type the domain finally stands for: its base domain's, when it has one, else its own.</summary>
        public eDBType BaseType => DomainBasedOn != null && DomainBasedOn != this ? DomainBasedOn.BaseType : Type;
        /// <summary>Whether the domain lists enumerated values.</summary>
        public bool IsEnumerated => Artech.Genexus.Common.Properties.ATT.GetEnumValues(this)?.Values.Count > 0;
    }
}
