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
        public override bool IsLeafItem => true;
        public string Description { get; set; }
        public bool IsCollection { get; set; }
        public eDBType Type { get; set; } = eDBType.NUMERIC;
        public int Length { get; set; } = 4;
        public int Decimals { get; set; }
        public bool Signed { get; set; }
        public Artech.Genexus.Common.Objects.Attribute AttributeBasedOn { get; set; }
        public Domain DomainBasedOn { get; set; }
        /// <summary>The attribute or domain the item is based on (null when none).</summary>
        public BasedOnReference BasedOn => ((KBObject)AttributeBasedOn ?? DomainBasedOn) is KBObject basedOn ? new BasedOnReference(basedOn) : null;
    }
}
