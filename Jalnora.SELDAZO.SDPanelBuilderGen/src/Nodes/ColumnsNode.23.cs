/*
 * Defines the designer node that groups ColumnNode children into a single row of columns. Its
 * ResponsiveSizes property defaults to a value parsed from "[]", and every property is reported as
 * visible. GetLayout passes all children to SDLayoutHelper as one row. GetRowsCells reports that
 * same single row, as the children's internal names, for the embedded-content grid.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Xml;
using Artech.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.TypeConverter;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Artech.Genexus.Common;
using LanviRa.Resources;
using Artech.Genexus.Common.Resolvers;
using Artech.Genexus.Common.CustomTypes;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.Generator;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	#region DEFINITION

	[NodeDefinition("Columns", false, "LanviRa.Resources.Icons, Columns", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "ControlName", CaptionProperties = "InternalName")]
	[ControlDef("ColumnsControl", ControlType_Enum.NONE, ControlVisibilityType_Enum.NONE_IN_DERIVED, "Columns_{InternalName}")]
	#endregion
	public class ColumnsNode : BaseDesignerNode, INodeIsVisibleProperty, ISDLayoutGenerator, INodeGetDefaultValue, IGetRowsCells
	{
		public override string InternalCaption
		{
			get
			{
				return string.IsNullOrEmpty((string)InternalName) ? base.InternalCaption : (string)InternalName;
			}
		}

		#region PROPERTIES

		[NodePropertyDefinition]
		[Category("Appearance")]
		[DefaultValue("")]
		[Jalnora.SELDAZO.ObjectDesigner.Types.Options.BaseClassType(BaseClassTypesEnum.PanelSimple)]
		[DefaultResolver(typeof(ControlClassDefaultResolver))]
		public Jalnora.SELDAZO.ObjectDesigner.Types.ClassType Class
		{
			get { return GetPropertyValue<Jalnora.SELDAZO.ObjectDesigner.Types.ClassType>("Class"); }
			set { SetPropertyValue("Class", value); }
		}
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public Jalnora.Genexus.Common.CustomTypes.ResponsiveSizes ResponsiveSizes
		{
			get { return GetPropertyValue<Jalnora.Genexus.Common.CustomTypes.ResponsiveSizes>("ResponsiveSizes"); }
			set { SetPropertyValue("ResponsiveSizes", value); }
		}
		#endregion

		/// <summary>
		/// Only ResponsiveSizes has a computed default; any other name sets value to null and
		/// returns false.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				case "ResponsiveSizes":
					value = GenerateResponsiveSizesDefaultValue(); break;
				default:
					value = null;
					return false;
			}
			return true;
		}

		/// <summary>
		/// Returns true for every property name, so this node hides none of its properties.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			return true;
		}

		private Jalnora.Genexus.Common.CustomTypes.ResponsiveSizes GenerateResponsiveSizesDefaultValue()
		{
			// A new converter parses the literal "[]" on each call, and the result is cast back to
			// ResponsiveSizes.
			return (Jalnora.Genexus.Common.CustomTypes.ResponsiveSizes)new ResponsiveSizesConverter().ConvertFrom("[]");
		}

		public string GetLayout(LayoutSize s, System.Xml.XmlNode layoutRoot)
		{
			// The helper takes a list of rows, and here exactly one row is built with every child
			// in order. With three columns c1, c2 and c3, RowsNode is [[c1, c2, c3]].
			List<List<BaseDesignerNode>> RowsNode = new List<List<BaseDesignerNode>>();

			List<BaseDesignerNode> Row = new List<BaseDesignerNode>();
			Row.AddRange(Children);
			RowsNode.Add(Row);

			// Unlike ColumnNode, this node passes explicit rows rather than itself, with the
			// control name resolved from the ColumnsControl id.
			return (SDLayoutHelper.GetTableForLayoutSizeFromRows(ResponsiveSizes, s, layoutRoot,  GetControlNameFromId("ColumnsControl"), RowsNode));
		}

		/// <summary>
		/// Method used for building the property grid "Embedded content" cells with the columns and rows from child nodes
		/// </summary>
		/// <returns>Array widh all rows of cells. Each cell is defined as a string</returns>
		public string[][] GetRowsCells()
		{
			string[][] RowsCells = null;

			// The result always has exactly one row. With children named A and B it is [["A",
			// "B"]], and with no children it is a single empty row.
			RowsCells = new string[1][];
			List<string> Cells = new List<string>();
			// Each child is cast to ColumnNode, so every child must be a column node, or the loop
			// throws InvalidCastException.
			foreach (ColumnNode cn in Children)
			{
				Cells.Add(cn.InternalName);
			}
			RowsCells[0] = Cells.ToArray();
            return RowsCells;
		}

		public override int GetHelpPageId()
		{
			return 19923;
		}
	}
}
