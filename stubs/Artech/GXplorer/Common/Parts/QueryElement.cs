// Stand-in for the host IDE SDK: an element of a query structure (a filter condition).
using System;

namespace Artech.GXplorer.Common.Parts
{
    public class QueryElement
    {
        public string Expression { get; set; }
    }
}
