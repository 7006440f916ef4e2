// Stand-in for the host IDE SDK: how a transaction attribute relates to another table (foreign key or inference).
namespace Artech.Genexus.Common.Parts
{
    public class AttributeRelation
    {
        public TableRelation TableRelation { get; set; }
        /// <summary>The transaction level on the other side of the relation.</summary>
        public TransactionLevel RelatedLevel { get; set; }
        /// <summary>The transaction on the other side of the relation.</summary>
        public Artech.Genexus.Common.Objects.Transaction RelatedTransaction { get; set; }
        /// <summary>The attribute on the other side of the relation.</summary>
        public Artech.Genexus.Common.Objects.Attribute Related { get; set; }
        /// <summary>The attribute on this side of the relation.</summary>
        public Artech.Genexus.Common.Objects.Attribute Base { get; set; }
    }
}
