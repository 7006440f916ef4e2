/*
 * Classifies data types for selection support and enumerated domains, and copies a type definition
 * onto a variable. The IsSelectionUnsupportedDataType overloads reduce domains, attributes,
 * references and structured items to an eDBType and test it against one shared list, while the
 * enumerated-domain checks follow DomainBasedOn links until the chain ends.
 */
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts.SDT;
using LanviRa.Utils;
using System;
using System.Threading.Tasks;

namespace Jalnora.SELDAZO.Common.Helpers
{
    public static class EDBTypeHelper
    {
        /// <summary>
        /// Indicates whether an eDBType is an Image data type
        /// </summary>
        /// <param name="dataType"></param>
        /// <returns></returns>
        public static bool IsImageDataType(eDBType dataType)
        {
            return dataType == eDBType.IMAGE;
        }

        /// <summary>
        /// Indicates whether an eDBType is a data type unsupported for Selection. See (Task 1094)
        /// </summary>
        public static bool IsSelectionUnsupportedDataType(eDBType dataType)
        {
            // Only BLOB, LONGVARCHAR and EXTERNAL_VARCHAR count as unsupported; every other type,
            // IMAGE included, is supported.
            return dataType == eDBType.BLOB || dataType == eDBType.LONGVARCHAR || 
                   dataType == eDBType.EXTERNAL_VARCHAR;
        }
        /// <summary>
        /// Indicates whether an ITypedObject is a data type unsupported for Selection. See (Task 1094)
        /// </summary>
        /// <param name="iTypedObject"></param>
        public static bool IsSelectionUnsupportedDataType(ITypedObject iTypedObject)
        {
            // A null object, or one that is neither a Domain nor an Attribute, is treated as
            // supported.
            if (iTypedObject != null)
            {
                if (iTypedObject is Domain)
                {
                    return IsSelectionUnsupportedDataType((iTypedObject as Domain).Type);
                }
                if (iTypedObject is Artech.Genexus.Common.Objects.Attribute)
                {
                    return IsSelectionUnsupportedDataType((iTypedObject as Artech.Genexus.Common.Objects.Attribute).Type);
                }
            }
            return false;
        }
        /// <summary>
        /// Indicates whether an AttributeReference is a data type unsupported for Selection. See (Task 1094)
        /// </summary>
        /// <param name="attributeReference"></param>
        /// <param name="model"></param>
        public static bool IsSelectionUnsupportedDataType(KBObjectReference attributeReference, KBModel model)
        {
            // A reference that does not resolve to an attribute yields false.
            Artech.Genexus.Common.Objects.Attribute att = attributeReference.GetKBObject(model) as Artech.Genexus.Common.Objects.Attribute;
            return att != null && IsSelectionUnsupportedDataType(att.Type);
        }
        /// <summary>
        /// Indicates whether an SDTItem is a data type unsupported for Selection. See (Task 1094)
        /// </summary>
        /// <param name="sdtItem"></param>
        public static bool IsSelectionUnsupportedDataType(SDTItem sdtItem)
        {
            // Unlike the ITypedObject overload, a null item counts as unsupported. An attribute
            // base takes priority over a domain base, which takes priority over the item's own
            // type.
            if (sdtItem == null) return true;
            if (sdtItem.AttributeBasedOn != null)
            {
                return IsSelectionUnsupportedDataType(sdtItem.AttributeBasedOn.Type);
            }
            if (sdtItem.DomainBasedOn != null)
            {
                return IsSelectionUnsupportedDataType(sdtItem.DomainBasedOn.Type);
            }
            return IsSelectionUnsupportedDataType(sdtItem.Type);
        }

        /// <summary>
        /// Applies the first available source: an attribute base, else a domain base, else the
        /// explicit type. In the explicit case a Boolean gets no length and only NUMERIC copies
        /// decimals, so a NUMERIC 10,2 definition sets Length 10 and Decimals 2 while a VARCHAR one
        /// sets only Length.
        /// </summary>
        public static void DefineVariable(Variable var, KBObjectUtils.TypeDefinition typeDefinition)
        {
            if (typeDefinition.AttributeBasedOn != null)
            {
                var.AttributeBasedOn = typeDefinition.AttributeBasedOn;
                return;
            }

            if (typeDefinition.DomainBasedOn != null)
            {
                var.DomainBasedOn = typeDefinition.DomainBasedOn;
                return;
            }

            var.Type = typeDefinition.Type;
            if (var.Type == eDBType.BOOLEAN)
                return;
            var.Length = typeDefinition.Length;
            if (var.Type == eDBType.NUMERIC)
                var.Decimals = typeDefinition.Decimals;
        }
        public static bool IsBasedOnEnumeratedDomain(KBObject kbobject)
        {
            return IsBasedOnEnumeratedDomain(kbobject, out var _);
        }

        /// <summary>
        /// A KBObject that is not an ITypedObject arrives as null and yields false with a null
        /// domain.
        /// </summary>
        public static bool IsBasedOnEnumeratedDomain(KBObject kbobject, out Domain domain)
        {
            return IsBasedOnEnumeratedDomain(kbobject as ITypedObject, out domain);
        }

        public static bool IsBasedOnEnumeratedDomain(ITypedObject type)
        {
            return IsBasedOnEnumeratedDomain(type, out var _);
        }

        /// <summary>
        /// Follows the base-domain chain to its end: an attribute based on D1, with D1 based on D2,
        /// ends at D2, and only D2's IsEnumerated decides. The out domain is the last domain in the
        /// chain even when false is returned, and null when the chain ends at an attribute without
        /// a domain.
        /// </summary>
        public static bool IsBasedOnEnumeratedDomain(ITypedObject type, out Domain domain)
        {
            ITypedObject dom;
            while ((dom = GetBasedOnDomain(type)) != null)
                type = dom;
            domain = type as Domain;
            return domain?.IsEnumerated ?? false;
        }
        
        /// <summary>
        /// Looks one level only: an attribute returns its direct base domain, possibly null, unlike
        /// the chain walk in IsBasedOnEnumeratedDomain.
        /// </summary>
        public static Domain GetDomain(KBObject kbobject)
        {

            if (kbobject is Artech.Genexus.Common.Objects.Attribute)
                return ((Artech.Genexus.Common.Objects.Attribute)kbobject).DomainBasedOn;
            if (kbobject is Domain)
                return (Domain)kbobject;
            return null;
        }

        /// <summary>
        /// Returns the next link in the base chain, or null at its end or for any other type, which
        /// is what stops the loop in IsBasedOnEnumeratedDomain.
        /// </summary>
        public static Domain GetBasedOnDomain(ITypedObject type)
        {
            if (type is Artech.Genexus.Common.Objects.Attribute att)
                return att.DomainBasedOn;
            if (type is Domain dom)
                return dom.DomainBasedOn;
            return null;
        }
        public static bool IsStringDataType(eDBType e)
        {
            return eDBTypeConstants.IsString(e);
        }

    }
}
