// Stand-in for the host IDE SDK: a group of query filter conditions joined by an operator.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Artech.GXplorer.Common.Parts
{
    public class QueryFilterGroup
    {
        private readonly List<QueryElement> m_filters = new List<QueryElement>();

        /// <summary>The operator joining the conditions (e.g. "id_AND").</summary>
        public string Operator { get; set; }

        public IEnumerable<QueryElement> OtherFiltersChilds => m_filters.ToList();

        public QueryElement NewFilter()
        {
            var filter = new QueryElement();
            m_filters.Add(filter);
            return filter;
        }

        public void RemoveAllFilters() => m_filters.Clear();
    }
}
