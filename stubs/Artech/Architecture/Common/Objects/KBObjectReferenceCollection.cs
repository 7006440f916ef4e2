// Stand-in for the host IDE SDK: a list of object references held by a property.
using System.Collections.Generic;

namespace Artech.Architecture.Common.Objects
{
    public class KBObjectReferenceCollection : List<KBObjectReference>
    {
        public KBObjectReferenceCollection() { }

        public KBObjectReferenceCollection(IEnumerable<KBObjectReference> items) : base(items) { }

        public IList<KBObjectReference> KBObjectReferences => this;
    }
}
