/*
 * Returns, as a sequence, the EntityKey values of objects related to a node.
 */
using System.Collections.Generic;
using Artech.Udm.Framework;

namespace Jalnora.SELDAZO.ObjectDesigner.Interop
{
    public interface INodeWithRelatedObjects
    {
        IEnumerable<EntityKey> GetRelatedObjects();
    }
}
