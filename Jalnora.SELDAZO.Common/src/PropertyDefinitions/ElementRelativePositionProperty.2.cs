/*
 * Maps ElementRelativePositionEnum values to the display names "New row", "New cell" and "Same
 * cell", and back again. The static constructor assigns the names. GetStoredValue and the nested
 * values resolver translate between enum and name, with SameCell as the fallback in both
 * directions. GetValues offers the three choices in a fixed order.
 */
using Jalnora.Common.Properties;
using LanviRa.Utils;
using System.Collections.Generic;


namespace Jalnora.SELDAZO.Common.PropertyDefinitions
{
	public abstract partial class ElementRelativePositionProperty : Property<ElementRelativePositionEnum>
	{
		static ElementRelativePositionProperty()
		{
			NewRowName = "New row";
			NewCellName = "New cell";
			SameCellName = "Same cell";
		}

		/// <summary>
		/// Any value other than NewCell or NewRow maps to SameCellName, including values not
		/// defined in the enum.
		/// </summary>
		public static string GetStoredValue(ElementRelativePositionEnum elementRelativePositionEnum)
		{
			if (elementRelativePositionEnum == ElementRelativePositionEnum.NewCell)
				return NewCellName;
			if (elementRelativePositionEnum == ElementRelativePositionEnum.NewRow)
				return NewRowName;
			return SameCellName;
		}

		public class ElementRelativePositionValues : IValuesResolver
		{

			/// <summary>
			/// Null or any non-enum object also yields SameCellName.
			/// </summary>
			public string GetNameFromValue(object value)
			{
				if (value is ElementRelativePositionEnum)
				{
					if ((ElementRelativePositionEnum)value == ElementRelativePositionEnum.NewRow)
						return ElementRelativePositionProperty.NewRowName;

					if ((ElementRelativePositionEnum)value == ElementRelativePositionEnum.NewCell)
						return ElementRelativePositionProperty.NewCellName;
				}

				return ElementRelativePositionProperty.SameCellName;
			}

			public bool GetNonExclusiveValuesSupported()
			{
				return false;
			}

			/// <summary>
			/// Names must match exactly, case included. An unknown name or null gives SameCell
			/// rather than an error.
			/// </summary>
			public object GetValueFromName(string name)
			{
				if (name == ElementRelativePositionProperty.NewCellName)
					return ElementRelativePositionEnum.NewCell;
				if (name == ElementRelativePositionProperty.NewRowName)
					return ElementRelativePositionEnum.NewRow;
				return ElementRelativePositionEnum.SameCell;
			}

			/// <summary>
			/// The list is the same for every bag: NewRow, NewCell, SameCell.
			/// </summary>
			public IEnumerable<ValuesItem> GetValues(IPropertyBag properties)
			{
				yield return new ValuesItem(ElementRelativePositionEnum.NewRow, ElementRelativePositionProperty.NewRowName);
				yield return new ValuesItem(ElementRelativePositionEnum.NewCell, ElementRelativePositionProperty.NewCellName);
				yield return new ValuesItem(ElementRelativePositionEnum.SameCell, ElementRelativePositionProperty.SameCellName);
			}
		}
	}
}
