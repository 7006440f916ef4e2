/*
 * Converts the three element relative positions (new row, new cell, same cell) to and from display
 * names, through a static helper and through a nested values resolver that also lists the choices.
 * Both share the name fields set in the static constructor, and any unrecognised input falls back
 * to the same-cell case.
 */
namespace Jalnora.SELDAZO.Common.PropertyDefinitions
{
	using System;
	using System.Collections.Generic;
	using Jalnora.SELDAZO.Common;
	using System.Windows.Forms.Design;
	using System.Drawing.Design;
	using Jalnora.Common.Framework.Commands;
	using Jalnora.Common.Properties;
	using LanviRa.Utils;
	using Jalnora.Common.Helpers;

	public abstract partial class ElementRelativePositionProperty : Property<ElementRelativePositionEnum>
	{
        /// <summary>
        /// Any value other than NewCell or NewRow, including an undefined numeric enum value,
        /// yields SameCellName.
        /// </summary>
        public static string GetStoredValue(ElementRelativePositionEnum elementRelativePositionEnum)
        {
                if (ElementRelativePositionEnum.NewCell == elementRelativePositionEnum)
                    return NewCellName;
                if (ElementRelativePositionEnum.NewRow == elementRelativePositionEnum)
                    return NewRowName;

            return SameCellName;
        }


		public class ElementRelativePositionValues : IValuesResolver
		{
			public string GetNameFromValue(object value)
			{
				// Equals on the boxed enum is false for null or for a value of another type, such
				// as a plain int, so those also yield SameCellName.
				if (ElementRelativePositionEnum.NewRow.Equals(value))
					return NewRowName;                
                else if (ElementRelativePositionEnum.NewCell.Equals(value))
                    return NewCellName;

				return SameCellName;
            }

			public System.Boolean GetNonExclusiveValuesSupported()
			{
				return false;
			}

			public object GetValueFromName(string name)
			{
				// The match is exact and case-sensitive; for example "new row" or null returns
				// SameCell.
				if (name == NewCellName)
					return ElementRelativePositionEnum.NewCell;
				if (name == NewRowName)
					return ElementRelativePositionEnum.NewRow;

				return ElementRelativePositionEnum.SameCell;
            }

			/// <summary>
			/// The list is fixed, in the order NewRow, NewCell, SameCell, and the property bag is
			/// not read.
			/// </summary>
			public IEnumerable<ValuesItem> GetValues(IPropertyBag properties)
			{
				yield return new ValuesItem(ElementRelativePositionEnum.NewRow, NewRowName);
				yield return new ValuesItem(ElementRelativePositionEnum.NewCell, NewCellName);
				yield return new ValuesItem(ElementRelativePositionEnum.SameCell, SameCellName);
			}
		}

		static ElementRelativePositionProperty()
		{
            NewRowName = "New row";
            SameCellName = "Same cell";
			NewCellName = "New cell";
		}
    }
}
