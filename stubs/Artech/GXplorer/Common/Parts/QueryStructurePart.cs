// Stand-in for the host IDE SDK: the structure of a query: its parameters and filter conditions.
using System;
using System.Collections.Generic;
using Artech.Architecture.Common.Objects;

namespace Artech.GXplorer.Common.Parts
{
    [System.Runtime.InteropServices.Guid("a7e1c0de-0000-4000-9000-000000000030")]
    public class QueryStructurePart : KBObjectPart
    {
        public QueryStructurePart(KBObject obj) : base(obj)
        {
            Filter = new QueryFilterGroup();
        }

        public List<QueryParameter> Parameters { get; } = new List<QueryParameter>();
        public QueryFilterGroup Filter { get; }
        public bool RemoveDuplicates { get; set; }
    }
}
