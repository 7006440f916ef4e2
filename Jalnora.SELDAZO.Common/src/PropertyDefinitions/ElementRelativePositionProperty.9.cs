/*
 * Converts ElementRelativePositionEnum values to and from their display names, which the static
 * constructor assigns, and gives a property editor the three choices through a nested values
 * resolver. SameCell is the fallback in both directions: any enum value other than NewRow or
 * NewCell gets SameCellName, and any unmatched name gets SameCell.
 */
using Artech.Common.Properties;
using LanviRa.Utils;
using System.Collections.Generic;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions
{
	public abstract partial class ElementRelativePositionProperty : Property<ElementRelativePositionEnum>
	{
		#region Static members

		/// <summary>
		/// Values other than NewCell and NewRow, including undefined casts, fall through to
		/// SameCellName.
		/// </summary>
		public static string GetStoredValue(ElementRelativePositionEnum elementRelativePositionEnum)
		{
			if (elementRelativePositionEnum == ElementRelativePositionEnum.NewCell)
			{
				return NewCellName;
			}
			if (elementRelativePositionEnum == ElementRelativePositionEnum.NewRow)
			{
				return NewRowName;
			}
			return SameCellName;
		}

		/// <summary>
		/// The static constructor runs before any static member is first used, so lookups never see
		/// unassigned names.
		/// </summary>
		static ElementRelativePositionProperty()
		{
			SameCellName = "Same cell";
			NewRowName = "New row";
			NewCellName = "New cell";
		}

		#endregion

		#region Values

		public class ElementRelativePositionValues : IValuesResolver
		{
			#region IValuesResolver Members

			public string GetNameFromValue(object value)
			{
				// object.Equals compares both type and value, so a boxed int or null gets
				// SameCellName.
				if (object.Equals(ElementRelativePositionEnum.NewRow, value))
				{
					return NewRowName;
				}
				else if (object.Equals(ElementRelativePositionEnum.NewCell, value))
				{
					return NewCellName;
				}
				return SameCellName;
			}

			/// <summary>
			/// Only one position may be chosen at a time.
			/// </summary>
			public bool GetNonExclusiveValuesSupported()
			{
				return false;
			}

			public object GetValueFromName(string name)
			{
				// The string comparison is case-sensitive, so "new row" yields SameCell.
				if (name == NewCellName)
					return ElementRelativePositionEnum.NewCell;
				if (name == NewRowName)
					return ElementRelativePositionEnum.NewRow;
				return ElementRelativePositionEnum.SameCell;
			}

			public IEnumerable<ValuesItem> GetValues(IPropertyBag properties)
			{
				// This order, not declaration order, is the order the choices are listed in.
				yield return new ValuesItem(ElementRelativePositionEnum.NewRow, NewRowName);
				yield return new ValuesItem(ElementRelativePositionEnum.NewCell, NewCellName);
				yield return new ValuesItem(ElementRelativePositionEnum.SameCell, SameCellName);
			}

			#endregion
		}

		#endregion
	}
}
