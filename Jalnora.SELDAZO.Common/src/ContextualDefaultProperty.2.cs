/*
 * Decides when the contextual-default property is editable and shown for a transaction attribute.
 * Both checks fetch the attribute from the owner of the property bag. The property is hidden, or
 * stays read-only, when no attribute is there or it is inferred. It is also read-only when the
 * attribute's type is outside ValidDataTypes or it has a formula.
 */
using System;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.Structure;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Common
{
    public partial class ContextualDefaultProperty : Property<bool>
    {
        private class MyResolvers : IReadOnlyResolver, IResolver, IVisibleResolver
        {
            public bool IsReadOnly(IPropertyBag properties)
            {
                // A null result here covers both an owner that is not a
                // TransactionAttributeProperties and an owner with no attribute.
                TransactionAttribute transactionAttribute = (PropertyBag.Owner(properties) as TransactionAttributeProperties)?.Attribute;
                if (transactionAttribute == null || transactionAttribute.Attribute == (KBObject)null)
                {
                    return true;
                }
                if (transactionAttribute.IsInferred)
                {
                    return true;
                }
                // FindIndex returns -1 when no entry of ValidDataTypes equals the attribute's
                // type, so unsupported types stay read-only.
                if (Array.FindIndex(ValidDataTypes, new Predicate<eDBType>(HasAttributeType)) == -1)
                {
                    return true;
                }
                return transactionAttribute.Attribute.Formula != null;

                // This local function captures transactionAttribute, which has already been
                // checked for null above, so it can read its Type directly.
                bool HasAttributeType(eDBType type)
                {
                    return type == transactionAttribute.Attribute.Type;
                }
            }

            public bool IsVisible(IPropertyBag properties)
            {
                TransactionAttribute transactionAttribute = (PropertyBag.Owner(properties) as TransactionAttributeProperties)?.Attribute;
                if (transactionAttribute == null)
                {
                    return false;
                }
                return !transactionAttribute.IsInferred;
            }

            public string[] GetDependencies()
            {
                // An empty list, not null, means no other property changes these results.
                return EmptyStringArray;
            }
        }
    }
}
