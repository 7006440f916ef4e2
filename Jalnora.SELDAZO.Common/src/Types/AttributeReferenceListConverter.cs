/*
 * Extends the base collection converter so that conversions return an AttributeReferenceList.
 */
using Artech.Architecture.Common.Objects;
using System.ComponentModel;

namespace Jalnora.SELDAZO.Common.Types
{
    public class AttributeReferenceListConverter : KBObjectReferenceCollectionConverter
    {
        public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
        {
            KBObjectReferenceCollection result;
            KBObjectReferenceCollection d = value as KBObjectReferenceCollection;
            if (d != null)
            {
                // An existing collection is rewrapped directly. Other input goes through the base
                // converter, and anything it cannot turn into a collection gives null.
                result = d;
            }
            else
            {
                result = base.ConvertFrom(context, culture, value) as KBObjectReferenceCollection;
            }

            if (result != null)
            {
                return new AttributeReferenceList(result.KBObjectReferences);
            }
            
            return null;
        }
    }
}
