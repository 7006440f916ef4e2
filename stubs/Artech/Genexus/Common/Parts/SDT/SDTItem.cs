// Stand-in for the host IDE SDK: an item (leaf) of a structured data type.
using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Udm.Framework;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Common.Helpers.Structure;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Parts;

namespace Artech.Genexus.Common.Parts.SDT
{
    public class SDTItem : StructureItem, IAttributeTypedObject, ISDTStructureItem
    {
        public SDTItem(SDTStructurePart structure)
        {
            SDTStructure = structure;
        }

        public SDTStructurePart SDTStructure { get; }
        public KBModel Model => SDTStructure?.Model;
        public Artech.Genexus.Common.Objects.SDT SDT => SDTStructure?.KBObject as Artech.Genexus.Common.Objects.SDT;
        public override bool IsLeafItem => true;
        public string Description { get; set; }

        private readonly Dictionary<string, object> m_properties = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        /// <summary>A property of the item (its custom type "ATTCUSTOMTYPE", for one) as set; the type's default when not set.</summary>
        public T GetPropertyValue<T>(string name) => m_properties.TryGetValue(name, out object value) && value is T typed ? typed : default(T);

        public void SetPropertyValue(string name, object value) => m_properties[name] = value;
        public bool IsCollection { get; set; }
        public eDBType Type { get; set; } = eDBType.NUMERIC;
        public int Length { get; set; } = 4;
        public int Decimals { get; set; }
        public bool Signed { get; set; }
        public Artech.Genexus.Common.Objects.Attribute AttributeBasedOn { get; set; }
        public Domain DomainBasedOn { get; set; }

        /// <summary>The type the item finally stands for: its attribute's or domain's, when based on one, else its own.</summary>
        public eDBType BaseType => AttributeBasedOn != null ? AttributeBasedOn.BaseType : DomainBasedOn != null ? DomainBasedOn.BaseType : Type;
        /// <summary>The attribute or domain the item is based on (null when none).</summary>
        /// <summary>The attribute or domain the item is based on; setting it sets AttributeBasedOn or DomainBasedOn (a reference by key is found in the item's model).</summary>
        public BasedOnReference BasedOn
        {
            get => ((KBObject)AttributeBasedOn ?? DomainBasedOn) is KBObject basedOn ? new BasedOnReference(basedOn) : null;
            set
            {
                KBObject basedOn = value?.Object ?? (value?.Key != null ? KBObject.Get(Model, value.Key) : null);
                AttributeBasedOn = basedOn as Artech.Genexus.Common.Objects.Attribute;
                DomainBasedOn = basedOn as Domain;
            }
        }
    }
}
