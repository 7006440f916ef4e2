// Stand-in for the host IDE SDK: a level or item of a structured data type.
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
    public interface ISDTStructureItem : IStructureItem
    {
        SDTStructurePart SDTStructure { get; }

        /// <summary>The structured data type that holds the level or item.</summary>
        Artech.Genexus.Common.Objects.SDT SDT { get; }
    }
}
