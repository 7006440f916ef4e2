// Stand-in for the host IDE SDK: the structure of a subtype group (its members).
using System.Collections.Generic;

namespace Artech.Genexus.Common.Parts
{
    public class GroupStructurePart
    {
        public List<GroupMember> Members { get; } = new List<GroupMember>();
    }
}
