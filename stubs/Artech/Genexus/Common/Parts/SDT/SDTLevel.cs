// Stand-in for the host IDE SDK: a level of a structured data type.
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
    public class SDTLevel : StructureItem, ISDTStructureItem
    {
        public SDTLevel(SDTStructurePart structure)
        {
            SDTStructure = structure;
        }

        public SDTStructurePart SDTStructure { get; }
        public Artech.Genexus.Common.Objects.SDT SDT => SDTStructure?.KBObject as Artech.Genexus.Common.Objects.SDT;
        /// <summary>The level's name; the root level's, when none is given, is its SDT's.</summary>
        public override string Name { get => base.Name ?? (Parent == null ? SDT?.Name : null); set => base.Name = value; }
        public override bool IsLeafItem => false;
        public bool IsCollection { get; set; }
        public string CollectionItemName { get; set; }

        public void AddLevel(SDTLevel level) => AddItem(level);

        /// <summary>The item or level of that name directly in this level.</summary>
        public IStructureItem GetItem(string name) => Items.FirstOrDefault(i => string.Equals((i as StructureItem)?.Name, name, StringComparison.OrdinalIgnoreCase));
    }
}
