// Stand-in for the host IDE SDK: the relation of a transaction level with another one (its key and inferred attributes).
using System.Collections.Generic;

namespace Artech.Genexus.Common.Parts
{
    public class TransactionLevelRelation
    {
        public TransactionLevelRelation() { }

        /// <summary>A subordination: the related level holds the base level's key attributes.</summary>
        public TransactionLevelRelation(Artech.Genexus.Common.Objects.Transaction baseTransaction, TransactionLevel baseLevel, Artech.Genexus.Common.Objects.Transaction relatedTransaction, TransactionLevel relatedLevel, IList<Artech.Genexus.Common.Objects.Attribute> relatedAttributes)
        {
            BaseTransaction = baseTransaction;
            BaseLevel = baseLevel;
            RelatedTransaction = relatedTransaction;
            RelatedLevel = relatedLevel;
            m_relatedAttributes = relatedAttributes;
            foreach (Artech.Genexus.Common.Objects.Attribute attribute in relatedAttributes)
                KeyAttributes.Add(new AttributeRelation { Base = attribute, Related = attribute, RelatedLevel = relatedLevel, RelatedTransaction = relatedTransaction });
        }

        private readonly IList<Artech.Genexus.Common.Objects.Attribute> m_relatedAttributes = new List<Artech.Genexus.Common.Objects.Attribute>();
        public Artech.Genexus.Common.Objects.Transaction BaseTransaction { get; }
        public TransactionLevel BaseLevel { get; }
        public Artech.Genexus.Common.Objects.Transaction RelatedTransaction { get; }
        public TransactionLevel RelatedLevel { get; }
        /// <summary>Whether the attribute is one of those the two levels are related by.</summary>
        public bool ContainsRelatedAttribute(Artech.Genexus.Common.Objects.Attribute attribute) => m_relatedAttributes.Contains(attribute);
        public IList<AttributeRelation> KeyAttributes { get; } = new List<AttributeRelation>();
        public IList<AttributeRelation> InferredAttributes { get; } = new List<AttributeRelation>();
    }
}
