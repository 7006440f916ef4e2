/*
 * Enum property that places a form element relative to the previous one, filed under owner Form.
 * ElementRelativePositionValues maps between enum values and the names New row, New cell and Same
 * cell. GetStoredValue applies the same name mapping to a typed value.
 */
using Artech.Common.Properties;
using LanviRa.Utils;
using System.Collections.Generic;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions
{
	
	public abstract class ElementRelativePositionProperty : LanviRa.Utils.Property<ElementRelativePositionEnum>

	{
		public static readonly string NewRowName = "New row";
		public static readonly string NewCellName = "New cell";
		public static readonly string SameCellName = "Same cell";

		public ElementRelativePositionProperty() : base("ElementRelativePosition", "ElementRelativePosition") 
		{
			this.Description = "Sets the element position relative to the previous element";
			this.ValuesResolver = new ElementRelativePositionValues();
			this.Category = "owner\\Form";
		}

		public class ElementRelativePositionValues : IValuesResolver
		{
			public string GetNameFromValue(object value)
			{
				// Anything other than NewRow or NewCell, including null or a value of another
				// type, is named Same cell.
				if (value is ElementRelativePositionEnum && (ElementRelativePositionEnum)value == ElementRelativePositionEnum.NewRow)
					return NewRowName;
				else if(value is ElementRelativePositionEnum && (ElementRelativePositionEnum)value == ElementRelativePositionEnum.NewCell)
					return NewCellName;
				else
					return SameCellName;
			}

			/// <summary>
			/// Only one value can be chosen at a time; values cannot be combined.
			/// </summary>
			public bool GetNonExclusiveValuesSupported()
			{
				return false;
			}

			/// <summary>
			/// The comparison is exact and case-sensitive, so any unknown name, such as "new row",
			/// falls back to SameCell.
			/// </summary>
			public object GetValueFromName(string name)
			{
				if (name == NewCellName)
					return ElementRelativePositionEnum.NewCell;
				else if (name == NewRowName)
					return ElementRelativePositionEnum.NewRow;
				else
					return ElementRelativePositionEnum.SameCell;
			}

			/// <summary>
			/// Yields the three choices in this fixed order.
			/// </summary>
			public IEnumerable<ValuesItem> GetValues(IPropertyBag properties)
			{
				yield return new ValuesItem(ElementRelativePositionEnum.NewRow, NewRowName);
				yield return new ValuesItem(ElementRelativePositionEnum.NewCell, NewCellName);
				yield return new ValuesItem(ElementRelativePositionEnum.SameCell, SameCellName);
			}
		}

		/// <summary>
		/// Same mapping as GetNameFromValue, for callers that already hold the enum value.
		/// </summary>
		public static string GetStoredValue(ElementRelativePositionEnum elementRelativePositionEnum)
		{
			if (elementRelativePositionEnum == ElementRelativePositionEnum.NewCell)
				return NewCellName;
			else if (elementRelativePositionEnum == ElementRelativePositionEnum.NewRow)
				return NewRowName;
			else
				return SameCellName;
		}
	}
}
