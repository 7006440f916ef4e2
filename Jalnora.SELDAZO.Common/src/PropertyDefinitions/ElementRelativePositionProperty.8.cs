/*
 * Converts ElementRelativePositionEnum values to display names and back for a property of that
 * enum type. The static helper and the nested values resolver both use the three name fields, so
 * changing a name changes both the stored text and the offered choices. Any value or name that is
 * not NewRow or NewCell falls back to SameCell.
 */
using System;
using System.Collections.Generic;

using Artech.Common.Properties;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions
{
	public abstract class ElementRelativePositionProperty : Property<ElementRelativePositionEnum>
	{
		public static readonly string NewRowName = "New row";
		public static readonly string NewCellName = "New cell";
		public static readonly string SameCellName = "Same cell";

		/// <summary>
		/// Returns the stored name for a value, and "Same cell" for SameCell or any other value.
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
			public string GetNameFromValue(object value)
			{
				// Object.Equals compares the boxed enum with value, so null, an int or another
				// enum type yields "Same cell".
				if (Object.Equals(ElementRelativePositionEnum.NewRow, value))
					return NewRowName;
				else if (Object.Equals(ElementRelativePositionEnum.NewCell, value))
					return NewCellName;
				else
					return SameCellName;
			}

			public bool GetNonExclusiveValuesSupported()
			{
				// Only one of the three positions can be chosen at a time.
				return false;
			}

			public object GetValueFromName(string name)
			{
				// The match is exact and case-sensitive, so "new row" or null gives SameCell.
				if (name == NewCellName)
					return ElementRelativePositionEnum.NewCell;
				if (name == NewRowName)
					return ElementRelativePositionEnum.NewRow;
				return ElementRelativePositionEnum.SameCell;
			}

			public IEnumerable<ValuesItem> GetValues(IPropertyBag properties)
			{
				// The properties bag is ignored, and the three items always come in this order.
				yield return new ValuesItem(ElementRelativePositionEnum.NewRow, NewRowName);
				yield return new ValuesItem(ElementRelativePositionEnum.NewCell, NewCellName);
				yield return new ValuesItem(ElementRelativePositionEnum.SameCell, SameCellName);
			}
		}
	}
}
