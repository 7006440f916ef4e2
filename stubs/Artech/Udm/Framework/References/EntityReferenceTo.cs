// Stand-in for the host IDE SDK: a reference from a property value to an entity.
namespace Artech.Udm.Framework.References
{
    public class EntityReferenceTo
    {
        public EntityReferenceTo(EntityKey to, int linkType, ReferenceType type)
        {
            To = to;
            LinkType = linkType;
            ReferenceType = type;
        }

        public EntityKey To { get; }
        public int LinkType { get; }
        public ReferenceType ReferenceType { get; }
    }
}
