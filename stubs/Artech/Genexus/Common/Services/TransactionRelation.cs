// Stand-in for the host IDE SDK: a relation between two transactions.
using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Udm.Framework;
using Artech.Common.Properties;
using Artech.Genexus.Common;

namespace Artech.Genexus.Common.Services
{
    public class TransactionRelation
    {
        public TransactionRelation(EntityKey fromTransaction, EntityKey toTransaction, RelationCardinality kind)
        {
            FromTransaction = fromTransaction;
            ToTransaction = toTransaction;
            RelationKind = kind;
        }

        public EntityKey FromTransaction { get; }
        public EntityKey ToTransaction { get; }
        public RelationCardinality RelationKind { get; }
    }
}
