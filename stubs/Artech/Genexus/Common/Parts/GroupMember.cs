// Stand-in for the host IDE SDK: a member of a subtype group (the subtype attribute and the attribute it is a subtype of).
using Artech.Genexus.Common.Objects;

namespace Artech.Genexus.Common.Parts
{
    public class GroupMember
    {
        public Attribute Subtype { get; set; }
        public Attribute Supertype { get; set; }
    }
}
