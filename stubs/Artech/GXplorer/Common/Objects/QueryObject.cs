// Stand-in for the host IDE SDK: a query object (GXplorer) with its structure part.
using System;
using Artech.Architecture.Common.Objects;
using Artech.GXplorer.Common.Parts;

namespace Artech.GXplorer.Common.Objects
{
    [System.Runtime.InteropServices.Guid("a7e1c0de-0000-4000-8000-000000000030")]
    public class QueryObject : KBObject
    {
        public QueryObject(KBModel model) : base(model) { }

        protected override void CreateParts()
        {
            new QueryStructurePart(this);
        }

        public QueryStructurePart QueryStructurePart => Parts.Get<QueryStructurePart>();
    }
}
