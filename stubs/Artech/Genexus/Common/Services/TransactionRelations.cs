// Stand-in for the host IDE SDK: the relations between transactions of a model.
using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Udm.Framework;
using Artech.Common.Properties;

namespace Artech.Genexus.Common.Services
{
    public class TransactionRelations
    {
        private readonly List<KeyValuePair<KBModel, TransactionRelation>> m_relations = new List<KeyValuePair<KBModel, TransactionRelation>>();

        public void Add(KBModel model, TransactionRelation relation) => m_relations.Add(new KeyValuePair<KBModel, TransactionRelation>(model, relation));

        public IEnumerable<TransactionRelation> GetRelations(KBModel model, EntityKey transaction) =>
            m_relations.Where(r => r.Key == model && (r.Value.FromTransaction == transaction || r.Value.ToTransaction == transaction)).Select(r => r.Value).ToList();
    }
}
