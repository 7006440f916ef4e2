/*
 * Maps the three ElementRelativePositionEnum members to and from display names, through a static
 * helper and through a values resolver that supplies a property's list of choices. Both directions
 * read the same three public static name fields, so a name produced by one side is parsed back to
 * the same member by the other.
 */
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common;
using Artech.Architecture.UI.Framework;
using Artech.Common.Properties;
using Artech.Common.Framework.Commands;
using Artech.Common.Framework.Selection;
using Artech.Common.Services;
using Jalnora.SELDAZO.Common.Entities;
using Artech.Genexus.Common.Commands;
using Artech.Udm.Framework;
using LanviRa.Utils;
using System;
using System.Collections.Generic;
using Artech.Common.Helpers;
using Artech.Common.Framework.Commands.Impl;
using Artech.Genexus.Common.Helpers;
using Artech.Common.Helpers.Text.Csv;
using LanviRa.Resources;
using LanviRa.Utils.PropertiesDefinition;
using Artech.Common.Framework.Options;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts.SDT;
using Jayrock.Json;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions
{
	public abstract partial class ElementRelativePositionProperty : Property<ElementRelativePositionEnum>
	{		
		/// <summary>
		/// The resolver both emits and matches these strings, so they must stay distinct: if two
		/// were equal, GetValueFromName would return whichever it checks first, NewCell before
		/// NewRow.
		/// </summary>
		public static string NewRowName = "New row";
		public static string NewCellName = "New cell";
		public static string SameCellName = "Same cell";

		/// <summary>
		/// Any member other than NewCell or NewRow, SameCell included, falls through to
		/// SameCellName.
		/// </summary>
		public static string GetStoredValue(ElementRelativePositionEnum elementRelativePositionEnum)
		{
			if (elementRelativePositionEnum == ElementRelativePositionEnum.NewCell)
			{
				return NewCellName;
			}
			else if (elementRelativePositionEnum == ElementRelativePositionEnum.NewRow)
			{
				return NewRowName;
			}
			else
			{
				return SameCellName;
			}			
		}
		public class ElementRelativePositionValues : IValuesResolver
		{
			public string GetNameFromValue(object value)
			{
				// object.Equals only matches a boxed ElementRelativePositionEnum; null or a plain
				// integer matches neither test and yields SameCellName.
				if (object.Equals(ElementRelativePositionEnum.NewRow,value))
				{
					return ElementRelativePositionProperty.NewRowName;
				}
				else if (object.Equals(ElementRelativePositionEnum.NewCell,value))
				{
					return ElementRelativePositionProperty.NewCellName;
				}
				else
				{
					return ElementRelativePositionProperty.SameCellName;
				}				
			}

			/// <summary>
			/// Only one position can be selected at a time.
			/// </summary>
			public bool GetNonExclusiveValuesSupported()
			{
				return false;
			}

			/// <summary>
			/// String equality here is ordinal and case sensitive, so "new row", null or any
			/// unknown text maps to SameCell.
			/// </summary>
			public object GetValueFromName(string name)
			{
				if (name == ElementRelativePositionProperty.NewCellName)
				{
					return ElementRelativePositionEnum.NewCell;
				}
				else if (name == ElementRelativePositionProperty.NewRowName)
				{
					return ElementRelativePositionEnum.NewRow;
				}
				else
				{
					return ElementRelativePositionEnum.SameCell;
				}
			}

			/// <summary>
			/// Choices come out in this order, each paired with the same name GetNameFromValue
			/// returns for it.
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
