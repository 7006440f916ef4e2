/*
 * Defines a reference collection that is used as a property value, plus a converter for it. The
 * converter reuses the base collection conversion and rewraps its result, so the property keeps
 * its AttributeReferenceList type.
 */
using System.Collections.Generic;
using System.ComponentModel;
using Artech.Architecture.Common.Objects;
using Artech.Udm.Framework;
using Artech.Common.Helpers.Structure;
using System.Collections;

namespace Jalnora.SELDAZO.ObjectDesigner.Types
{
    [TypeConverter(typeof(AttributeReferenceListConverter))]
    public class AttributeReferenceList : KBObjectReferenceCollection
    {
        public IList<KBObjectReference> ReferencedAttributes
        {
            get { return this.KBObjectReferences; }
        }

        /// <summary>
        /// Starts with a new, empty list of its own.
        /// </summary>
        public AttributeReferenceList()
            : base(new List<KBObjectReference>())
        {

        }

        public AttributeReferenceList(IList<KBObjectReference> list)
            : base(list)
        {

        }
    }

    public class AttributeReferenceListConverter : KBObjectReferenceCollectionConverter
    {
        public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
        {
            // If the base conversion yields anything other than a KBObjectReferenceCollection,
            // including null, this converter returns null.
            KBObjectReferenceCollection col = base.ConvertFrom(context, culture, value) as KBObjectReferenceCollection;

            if (col != null)
            {
                return new AttributeReferenceList(col.KBObjectReferences);
            }

            return null;
        }

    }
    
}
