/*
 * Maps the three ElementRelativePositionEnum values to the names "New row", "New cell" and "Same
 * cell", and maps those names back to values. The nested values resolver and GetStoredValue both
 * read static name fields that the static constructor sets. Every mapping falls back to SameCell.
 * Any name that matches neither of the other two names becomes SameCell, and any value other than
 * NewRow or NewCell becomes "Same cell".
 */
using LanviRa.Utils;
using Artech.Common.Properties;
using System.Collections.Generic;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions
{
    public abstract partial class ElementRelativePositionProperty:Property<ElementRelativePositionEnum>
    {
        public static readonly string NewCellName;
        public static readonly string SameCellName;
        public static readonly string NewRowName;

        public class ElementRelativePositionValues : IValuesResolver
        {
            public string GetNameFromValue(object value)
            {
                // object.Equals compares the boxed enum, so a value of another type, such as the
                // integer 0, matches neither case and yields SameCellName.
                return object.Equals(value, ElementRelativePositionEnum.NewRow) ? NewRowName :
                       object.Equals(value, ElementRelativePositionEnum.NewCell) ? NewCellName : SameCellName;
            }

            public bool GetNonExclusiveValuesSupported()
            {
                // Only one of the listed values can be selected at a time.
                return false;
            }

            public object GetValueFromName(string name)
            {
                // The comparison is exact: "new cell" or an empty name resolves to SameCell.
                return name == NewCellName ? ElementRelativePositionEnum.NewCell :
                       name == NewRowName ? ElementRelativePositionEnum.NewRow : ElementRelativePositionEnum.SameCell;
            }

            public IEnumerable<ValuesItem> GetValues(IPropertyBag properties)
            {
                // Values are offered in this order: NewRow, NewCell, SameCell.
                yield return new ValuesItem(ElementRelativePositionEnum.NewRow, NewRowName);
                yield return new ValuesItem(ElementRelativePositionEnum.NewCell, NewCellName);
                yield return new ValuesItem(ElementRelativePositionEnum.SameCell, SameCellName);
            }
        }

        public static string GetStoredValue(ElementRelativePositionEnum elementRelativePositionEnum)
        {
            switch (elementRelativePositionEnum)
            {
                case ElementRelativePositionEnum.NewCell:
                    return NewCellName;
                case ElementRelativePositionEnum.NewRow:
                    return NewRowName;
                default:
                    return SameCellName;
            }
        }

        static ElementRelativePositionProperty()
        {
            NewCellName = "New cell";
            SameCellName = "Same cell";
            NewRowName = "New row";
        }
    }
}
