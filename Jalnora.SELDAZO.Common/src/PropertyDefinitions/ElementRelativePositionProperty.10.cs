/*
 * Translates the three ElementRelativePositionEnum values to display names and back. The static
 * constructor fills the three name fields that GetStoredValue and the nested resolver read. In
 * both directions, anything that is not NewCell or NewRow falls back to Same cell. For example,
 * the name "Whatever" resolves to SameCell.
 */
using Jalnora.Common.Properties;
using LanviRa.Utils;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions
{
	public abstract partial class ElementRelativePositionProperty : Property<ElementRelativePositionEnum> 
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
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

		[MethodImpl(MethodImplOptions.NoInlining)]
		static ElementRelativePositionProperty()
		{
			// A static constructor runs before any static member is first used, so these names are
			// set before GetStoredValue or the resolver reads them.
			SameCellName = "Same cell";
			NewRowName = "New row";
			NewCellName = "New cell";
		}

		public class ElementRelativePositionValues : IValuesResolver
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			public string GetNameFromValue(object value) 
			{
				// Enum.Equals matches only a boxed value of this enum type, so a plain int, a null
				// or another type falls through to SameCellName.
				if (ElementRelativePositionEnum.NewRow.Equals(value))
				{
					return NewRowName;
				}
				if (ElementRelativePositionEnum.NewCell.Equals(value))
				{
					return NewCellName;
				}				
				else
				{
					return SameCellName;
				}
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			public bool GetNonExclusiveValuesSupported()
			{
				return false;
			}
			
			[MethodImpl(MethodImplOptions.NoInlining)]
			public object GetValueFromName(string name) 
			{
				// String == is ordinal and case-sensitive, so "new cell" or a null name resolves
				// to SameCell.
				if (name == NewCellName)
				{
					return ElementRelativePositionEnum.NewCell;
				}
				else if (name == NewRowName)
				{
					return ElementRelativePositionEnum.NewRow;
				}				
				else
				{
					return ElementRelativePositionEnum.SameCell;
				}
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			public IEnumerable<ValuesItem> GetValues(IPropertyBag properties) 
			{
				// Yields lazily in a fixed order: NewRow, NewCell, SameCell. The bag is ignored,
				// so the list never varies.
				yield return new ValuesItem(ElementRelativePositionEnum.NewRow, NewRowName);
				yield return new ValuesItem(ElementRelativePositionEnum.NewCell, NewCellName);
				yield return new ValuesItem(ElementRelativePositionEnum.SameCell, SameCellName);
			}
		}
	}
}
