/*
 * Maps the three ElementRelativePositionEnum values to and from their display names, both through
 * a static helper and through a nested values resolver that also lists the choices. The static
 * constructor sets the three name fields that every method here reads.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Artech.Common.Properties;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions
{
	public abstract partial class ElementRelativePositionProperty : Property<ElementRelativePositionEnum>
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static string GetStoredValue(ElementRelativePositionEnum elementRelativePositionEnum)
		{
			// Any value other than NewRow or NewCell falls through to "Same cell", including
			// values outside the enum.
			if (elementRelativePositionEnum == ElementRelativePositionEnum.NewRow)
			{
				return NewRowName;
			}
			else if (elementRelativePositionEnum == ElementRelativePositionEnum.NewCell)
			{
				return NewCellName;
			}
			else
			{
				return SameCellName;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		static ElementRelativePositionProperty()
		{
			NewRowName = "New row";
			NewCellName = "New cell";
			SameCellName = "Same cell";
		}

		public class ElementRelativePositionValues : IValuesResolver
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			public string GetNameFromValue(object value) => object.Equals(value, ElementRelativePositionEnum.NewRow) ? NewRowName : object.Equals(value, ElementRelativePositionEnum.NewCell) ? NewCellName : SameCellName;

			[MethodImpl(MethodImplOptions.NoInlining)]
			public bool GetNonExclusiveValuesSupported() => false;

			[MethodImpl(MethodImplOptions.NoInlining)]
			public object GetValueFromName(string name) => name == NewCellName ? ElementRelativePositionEnum.NewCell : name == NewRowName ? ElementRelativePositionEnum.NewRow : ElementRelativePositionEnum.SameCell;

			[MethodImpl(MethodImplOptions.NoInlining)]
			public IEnumerable<ValuesItem> GetValues(IPropertyBag properties)
			{
				// Items are listed in the order new row, new cell, same cell.
				yield return new ValuesItem(ElementRelativePositionEnum.NewRow, NewRowName);
				yield return new ValuesItem(ElementRelativePositionEnum.NewCell, NewCellName);
				yield return new ValuesItem(ElementRelativePositionEnum.SameCell, SameCellName);
			}
		}
	}
}
