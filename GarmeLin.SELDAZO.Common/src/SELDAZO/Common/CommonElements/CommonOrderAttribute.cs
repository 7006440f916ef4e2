/*
 * An attribute within a sort order, giving its name, description and direction, and reporting the
 * attribute name as its item name.
 */
using System;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Objects;
using GarmeLin.SELDAZO.Common.Helpers.Attribute_Variable;

namespace GarmeLin.SELDAZO.Common.CommonElements
{
    public abstract class CommonOrderAttribute : BaseAttributeElement, IComparable<CommonOrderAttribute>
    {
        public override string K2BItemName => GetAttributeName();

        public abstract string GetAttributeName();

        public abstract string GetDescription();

        public abstract bool GetAscending();

        public int CompareTo(CommonOrderAttribute other)
        {
            // Compares names only, case-sensitive, with the invariant culture. Direction is
            // ignored, so A ascending equals A descending.
            return string.Compare(GetAttributeName(), other.GetAttributeName(), StringComparison.InvariantCulture);
        }
    }
}
