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
            Properties = new Artech.Genexus.Common.Parts.Structure.TransactionAttributeProperties(this);
        }

        public StructurePart Structure { get; }
        public Artech.Genexus.Common.Objects.Attribute Attribute { get; }

        public static explicit operator Artech.Genexus.Common.Objects.Attribute(TransactionAttribute attribute) => attribute?.Attribute;
        public override string Name { get => Attribute?.Name; set { } }
        public override bool IsLeafItem => true;
        public bool IsKey { get; set; }

        /// <summary>Foreign key: the attribute is the key of another transaction.</summary>
        public bool IsForeignKey { get; set; }

        /// <summary>Local: neither inferred nor a foreign key.</summary>
        public bool IsLocal => !IsInferred && !IsForeignKey;
        public bool IsNullable { get; set; }
        public bool IsInferred { get; set; }
        public bool IsDescriptionAttribute { get; set; }
        /// <summary>Whether the attribute is the one that shows the level as an image.</summary>
        public bool IsImageAttribute { get; set; }
        /// <summary>For a foreign key: the relation to the table it points to.</summary>
        public AttributeRelation ForeignKeyTo { get; set; }
        /// <summary>For an inferred attribute: the relation to the table it is inferred from.</summary>
        public AttributeRelation InferredIn { get; set; }
        /// <summary>The attribute as stored in the level's table (null for an inferred one).</summary>
        public TableAttribute TableAttribute => IsInferred || Attribute == null ? null : new TableAttribute(Attribute);
        public Artech.Genexus.Common.Parts.Structure.TransactionAttributeProperties Properties { get; }
        /// <summary>The key of the attribute.</summary>
        public EntityKey Key => Attribute?.Key;
        public static implicit operator EntityKey(TransactionAttribute attribute) => attribute?.Key;
        /// <summary>The transaction whose structure holds the attribute.</summary>
        public Transaction Transaction => Structure?.KBObject as Transaction;
        public string GetTitle(AttributeTitle title) => title == AttributeTitle.Column ? Attribute?.ColumnTitle : Attribute?.Title;
        /// <summary>The model of the transaction whose structure holds the attribute.</summary>
        public KBModel Model => Structure?.Model;
    }
}
