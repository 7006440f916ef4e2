// Stand-in for the host IDE SDK: a property value that declares references to entities.
using System.Collections.Generic;
using System.ComponentModel;

namespace Artech.Udm.Framework.References
{
    public interface IHasEntityReferences
    {
        IEnumerable<EntityReferenceTo> GetReferences(ITypeDescriptorContext context);
    }
}
