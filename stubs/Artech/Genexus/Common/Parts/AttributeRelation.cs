// Stand-in for the host IDE SDK: how a transaction attribute relates to another table (foreign key or inference).
namespace Artech.Genexus.Common.Parts
{
    public class AttributeRelation
    {
        public TableRelation TableRelation { get; set; }
    }
}
