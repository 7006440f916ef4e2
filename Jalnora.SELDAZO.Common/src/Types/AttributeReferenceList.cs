/*
 * A KBObjectReferenceCollection of attribute references with its own converter.
 * ReferencedAttributes exposes the base list, and Empty is one shared instance.
 */
using Artech.Architecture.Common.Objects;
using System.Collections.Generic;
using System.ComponentModel;

namespace Jalnora.SELDAZO.Common.Types
{
    [TypeConverter(typeof(AttributeReferenceListConverter))]
    public class AttributeReferenceList : KBObjectReferenceCollection
    {
        public AttributeReferenceList() : base(new List<KBObjectReference>()) { }

        public AttributeReferenceList(IList<KBObjectReference> list) : base(list) { }

        public static readonly AttributeReferenceList Empty = new AttributeReferenceList();
        
        public IList<KBObjectReference> ReferencedAttributes => base.KBObjectReferences;
    }
}
