// Stand-in for the host IDE SDK: the members of an index, in order.
using System.Collections.Generic;

namespace Artech.Genexus.Common.Parts
{
    public class IndexStructure
    {
        public List<IndexMember> Members { get; } = new List<IndexMember>();
    }
}
