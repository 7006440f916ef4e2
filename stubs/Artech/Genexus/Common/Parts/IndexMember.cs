// Stand-in for the host IDE SDK: a member (attribute) of an index.
namespace Artech.Genexus.Common.Parts
{
    public class IndexMember
    {
        public Artech.Genexus.Common.Objects.Attribute Attribute { get; set; }

        public Artech.Udm.Framework.EntityKey AttributeKey => Attribute?.Key;

        public IndexOrder Order { get; set; }

        public string Name => Attribute?.Name;
    }
}
