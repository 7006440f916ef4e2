// Stand-in for the host IDE SDK: the relation of a transaction level with another one (its key and inferred attributes).
using System.Collections.Generic;

namespace Artech.Genexus.Common.Parts
{
    public class TransactionLevelRelation
    {
        public IList<AttributeRelation> KeyAttributes { get; } = new List<AttributeRelation>();
        public IList<AttributeRelation> InferredAttributes { get; } = new List<AttributeRelation>();
    }
}
