/*
 * Defines the designer node for one column in the panel builder. Its ResponsiveSizes property gets
 * its default through GetDefaultValue, which calls SDLayoutHelper. Layout generation and the
 * embedded-content grid both hand this node to SDLayoutHelper. GetCommands offers six commands
 * that add grids or attributes to the column.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Xml;
using Artech.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.SDPanelBuilderGen.Commands;
using Jalnora.SELDAZO.SDPanelBuilderGen.Generator;
using Artech.Genexus.Common;
using LanviRa.Resources;
using Jalnora.SELDAZO.SDPanelBuilderGen.TypeConverter;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Genexus.Common.CustomTypes;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[NodeDefinition("Column", false, "LanviRa.Resources.Icons, Column", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "ControlName", CaptionProperties = "InternalName")]
	[ControlDef("Column", ControlType_Enum.NONE, ControlVisibilityType_Enum.NONE_IN_DERIVED, "Column_{InternalName}")]
	public class ColumnNode : BaseDesignerNode, ISDLayoutGenerator, INodeGetDefaultValue, IGetRowsCells, IGetCommands
	{
		/// <summary>
		/// Shows the control name when one is set, and falls back to the base caption when
		/// InternalName is null or empty.
		/// </summary>
		public override string InternalCaption
		{
			get
			{
				return string.IsNullOrEmpty((string)InternalName) ? base.InternalCaption : (string)InternalName;
			}
		}

		#region Properties

		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
		public Jalnora.Genexus.Common.CustomTypes.ResponsiveSizes ResponsiveSizes
		{
			get { return GetPropertyValue<Jalnora.Genexus.Common.CustomTypes.ResponsiveSizes>("ResponsiveSizes"); }
			set { SetPropertyValue("ResponsiveSizes", value); }
		}
		#endregion

		#region Implementations
		/// <summary>
		/// Only ResponsiveSizes gets a computed default here: the helper works it out from this
		/// node and the method returns true. Any other property name sets value to null and returns
		/// false.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				case "ResponsiveSizes":
					value = SDLayoutHelper.GetDefaultResponsiveSizesValueForAttributesSection(this); break;
				default:
					value = null;
					return false;
			}
			return true;
		}
		/// <summary>
		/// The commands are yielded lazily, so each enumeration creates new instances. The order is
		/// grid from transaction, from data provider and from SDT, then attributes from
		/// transaction, from SDT and from data provider.
		/// </summary>
		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{
			yield return new CommandAddGridFromTransaction();
			yield return new CommandAddGridFromDataProvider();
			yield return new CommandAddGridFromSDT();
			yield return new CommandAddAttributesFromTransaction();
			yield return new CommandAddAttributesFromSDT();
			yield return new CommandAddAttributesFromDataProvider();
		}
		/// <summary>
		/// Builds the layout for size s from the current ResponsiveSizes, passing this node itself
		/// and a control name resolved from the Column control id.
		/// </summary>
		public string GetLayout(LayoutSize s, System.Xml.XmlNode layoutRoot)
		{
			return SDLayoutHelper.GetTableForLayoutSizeForNoSkipSection(ResponsiveSizes, s, layoutRoot, this, GetControlNameFromId("Column"));
		}

		/// <summary>
		/// Method used for building the property grid "Embedded content" cells with the columns and rows from child nodes
		/// </summary>
		/// <returns>Array widh all rows of cells. Each cell is defined as a string</returns>
		public string[][] GetRowsCells()
		{
			return SDLayoutHelper.GetRowsCells(this);
		}

		#endregion

		public override int GetHelpPageId()
		{
			return 19990;
		}

	}
}
