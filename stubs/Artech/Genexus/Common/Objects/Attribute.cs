// Stand-in for the host IDE SDK: an attribute object.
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
    [System.Runtime.InteropServices.Guid("a7e1c0de-0000-4000-8000-000000000013")]
    public partial class Attribute : KBObject, ITypedObject, IDomainTypedObject, INamedObject
    {
        public Attribute(KBModel model) : base(model) { }

        public static Attribute Get(KBModel model, QualifiedName name) => model?.Objects.GetAll<Attribute>().FirstOrDefault(o => o.QualifiedName.Equals(name));

        public static Attribute Get(KBModel model, string name) => Get(model, new QualifiedName(name));

        public static Attribute Get(KBModel model, EntityKey key) => model?.Objects.Get(key) as Attribute;

        public static Attribute Get(KBModel model, int id) => model?.Objects.GetAll<Attribute>().FirstOrDefault(o => o.Id == id);

        public static Attribute Get(KBModel model, Guid objectGuid) => model?.Objects.GetAll<Attribute>().FirstOrDefault(o => o.Guid == objectGuid);

        public static IEnumerable<Attribute> GetAll(KBModel model) => model.Objects.GetAll<Attribute>();

        KBModel ITypedObject.Model => Model;
        public eDBType Type { get => GetPropertyValue<eDBType>("ATTTYPE"); set => SetPropertyValue("ATTTYPE", value); }
        public int Length { get => GetPropertyValue<int>("Length"); set => SetPropertyValue("Length", value); }
        public int Decimals { get => GetPropertyValue<int>("Decimals"); set => SetPropertyValue("Decimals", value); }
        public bool Signed { get => GetPropertyValue<bool>("Signed"); set => SetPropertyValue("Signed", value); }
        public bool IsCollection { get => GetPropertyValue<bool>("IsCollection"); set => SetPropertyValue("IsCollection", value); }

        public Domain DomainBasedOn { get => Domain.Get(Model, GetPropertyValue<EntityKey>("idBasedOn")); set => SetPropertyValue("idBasedOn", value?.Key); }

        /// <summary>The type the attribute finally stands for: its domain's, when it has one, else its own.</summary>
        public eDBType BaseType => DomainBasedOn != null ? DomainBasedOn.BaseType : Type;
        public string Formula { get => GetPropertyValue<string>("Formula"); set => SetPropertyValue("Formula", value); }
        /// <summary>The attribute this one is a subtype of (null when none).</summary>
        public Attribute SuperType { get => Get(Model, GetPropertyValue<EntityKey>("idSuperType")); set => SetPropertyValue("idSuperType", value?.Key); }
        public string Title { get => GetPropertyValue<string>("Title") ?? Description; set => SetPropertyValue("Title", value); }
        public string ColumnTitle { get => GetPropertyValue<string>("ColumnTitle") ?? Title; set => SetPropertyValue("ColumnTitle", value); }
        /// <summary>Whether some table (a transaction structure) holds the attribute.</summary>
        public bool IsReferencedByTable() => Model.Objects.GetAll<Transaction>().Any(t => t.Structure.Root.GetAllItems<TransactionAttribute>().Any(a => a.Attribute == this));

        public AttributeClass Class { get => GetPropertyValue<AttributeClass>("AttributeClass"); set => SetPropertyValue("AttributeClass", value); }

        /// <summary>Whether the attribute is a subtype, directly or through other subtypes, of the given one.</summary>
        public bool IsSubtypeOf(Attribute attribute)
        {
            var seen = new HashSet<Attribute>();
            for (Attribute super = SuperType; super != null && seen.Add(super); super = super.SuperType)
                if (super == attribute)
                    return true;
            return false;
        }

        public string ContextualTitleProperty { get => GetPropertyValue<string>("ContextualTitleProperty") ?? Title; set => SetPropertyValue("ContextualTitleProperty", value); }
    }
}
