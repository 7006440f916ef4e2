/*
 * Adds a first-column rule to the shared auto-resize property. Subclasses supply the first
 * column's auto-resize value, and the setting is forced to false when that value is not below the
 * length of the element's based-on type.
 */
using Artech.Common.Properties;
using Artech.Genexus.Common;
using GarmeLin.SELDAZO.Common.Helpers;
using Artech.Packages.Patterns.Objects;

namespace GarmeLin.SELDAZO.Common.PropertyDefinitions
{ 
    public abstract class AutoResizeProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.AutoResizeProperty
    {
        public abstract int GetFirstColumnAutoresizeValue(IPropertyBag properties);

        public override bool ForceValueToFalse(IPropertyBag properties)
        {
            // For example, a first-column value of 20 against a length of 10 forces false, while 5
            // against 10 does not. Columns after the first are never forced.
            return IsFirstColumn(properties) && !(GetFirstColumnAutoresizeValue(properties) < DataTypeLength(properties));
        }

        private int DataTypeLength(IPropertyBag properties)
        {
            // Anything that is not a typed object, including a missing one, counts as length 0, so
            // any non-negative first-column value forces false.
            if (!(GetSizeableHelper().GetBasedOnKBObject(properties) is ITypedObject))
            {
                return 0;
            }
            else
            {
                return (GetSizeableHelper().GetBasedOnKBObject(properties) as ITypedObject).Length;
            }
        }

        public  bool IsFirstColumn(IPropertyBag properties)
        {
                // Compares the element with its parent's first child, so only the leading column
                // counts.
                return ResolversHelper.GetPatternElement(properties).Parent.Children[0] == ResolversHelper.GetPatternElement(properties);
        }
    }
}
