// Stand-in for the host IDE SDK: an attribute in a transaction structure.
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

namespace Artech.Genexus.Common.Parts
{
    public class TransactionAttribute : StructureItem
    {
        public TransactionAttribute(StructurePart structure, Artech.Genexus.Common.Objects.Attribute attribute)
        {
            Structure = structure;
            Attribute = attribute;
        }

        public StructurePart Structure { get; }
        public Artech.Genexus.Common.Objects.Attribute Attribute { get; }
        public override string Name { get => Attribute?.Name; set { } }
        public override bool IsLeafItem => true;
        public bool IsKey { get; set; }

        /// <summary>Foreign key: the attribute is the key of another transaction.</summary>
        public bool IsForeignKey { get; set; }

        /// <summary>Local: neither inferred nor a foreign key.</summary>
        public bool IsLocal => !IsInferred && !IsForeignKey;
        public bool IsNullable { get; set; }
        public bool IsInferred { get; set; }
        public PropertiesObject Properties { get; } = new PropertiesObject();
    }
}
