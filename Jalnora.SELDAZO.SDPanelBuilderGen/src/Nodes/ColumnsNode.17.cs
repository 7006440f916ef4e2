/*
 * Groups child columns side by side in the panel designer. GetLayout and GetRowsCells both treat
 * every child as a cell of a single row, in Children order. GetLayout passes that row to
 * SDLayoutHelper, and GetRowsCells returns the children's InternalName values. ResponsiveSizes
 * defaults to an empty list parsed from "[]", and every property is reported visible.
 */
using System.Collections.Generic;
using System.Xml;

using LanviRa.Utils;
using LanviRa.Resources;

using Artech.Common.Helpers.Structure;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Objects.Panels;
using Artech.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.SDPanelBuilderGen.Extensions;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.Commands;
using System.ComponentModel;
using Artech.Genexus.Common.Resolvers;


namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[NodeDefinition("Columns", false, "LanviRa.Resources.Icons, Columns", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "ControlName", CaptionProperties = "InternalName")]
	[ControlDef("ColumnsControl", ControlType_Enum.DESIGN_TIME, ControlVisibilityType_Enum.HIDDEN_PROPERTY_ON_LAYOUT, "Columns_{InternalName}")]
	public class ColumnsNode : BaseDesignerNode, INodeIsVisibleProperty, ISDLayoutGenerator, INodeGetDefaultValue, IGetRowsCells
	{
		public override string InternalCaption
		{
			get
			{
				return (string.IsNullOrEmpty(InternalName)) ? base.InternalCaption :
								InternalName;
			}
		}

		[NodePropertyDefinition]
		[Category("Appearance")]
		[DefaultResolver(typeof(ControlClassDefaultResolver))]
		[DefaultValue("")]
		[BaseClassType(BaseClassTypesEnum.SDPanel)]
		public ClassType Class
		{
			get { return base.GetPropertyValue<ClassType>("Class"); }
			set { SetPropertyValue("Class", value); }
		}

		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public ResponsiveSizes ResponsiveSizes
		{
			get { return base.GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
			set { SetPropertyValue("ResponsiveSizes", value); }
		}

		/// <summary>
		/// Handles only "ResponsiveSizes"; any other name returns false with value set to null.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			if (propertyName == "ResponsiveSizes")
			{
					value = GenerateResponsiveSizesDefaultValue();
					return true;
			}
			value = null;
			return false;
		}

		/// <summary>
		/// Returns true for every property name, ignoring the bag, so no property of this node is
		/// hidden by this check.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			return true;
		}

		private ResponsiveSizes GenerateResponsiveSizesDefaultValue()
		{
				// The converter parses the text "[]" into an empty ResponsiveSizes, and each call
				// builds a fresh instance.
				return (ResponsiveSizes)new ResponsiveSizesConverter().ConvertFrom("[]");
		}

		public string GetLayout(LayoutSize s, System.Xml.XmlNode layoutRoot)
		{
			List<List<BaseDesignerNode>> rows = null;
			List<BaseDesignerNode> row = null;
			// Builds exactly one row holding every child; with three columns c1, c2 and c3, rows
			// becomes [[c1, c2, c3]].
			rows = new List<List<BaseDesignerNode>>();
			row = new List<BaseDesignerNode>();
			row.AddRange(Children);
			rows.Add(row);
			// Like the single-column layout, this needs the form root to be an SDForm for the
			// scroll height map.
			return SDLayoutHelper.GetTableForLayoutSizeFromRows(ResponsiveSizes, s, layoutRoot, GetControlNameFromId("ColumnsControl"), rows,
			null, (FormDesignerPart.RootElement as SDForm).GetGridScrollHeightMap());
		}

		public string[][] GetRowsCells()
		{
			string[][] cells = null;

			// Always one row, even with no children; then the result is a single empty row.
			cells = new string[1][];
			List<string> cellList = new List<string>();
			// The loop casts each child to ColumnNode, so any other child type throws
			// InvalidCastException. For children named A and B, the result is [["A", "B"]].
			foreach (ColumnNode child in Children)
			{
				cellList.Add(child.InternalName);
			}
			cells[0] = cellList.ToArray();
			return cells;
		}

		public override int GetHelpPageId()
		{
			return 19923;
		}
	}
}
