/*
 * Models a container node that lays out its children side by side as a single row. Its
 * ResponsiveSizes defaults to an empty list parsed from "[]". GetLayout wraps all children into
 * one row and lets SDLayoutHelper build the table under the "ColumnsControl" control name, which
 * matches the ControlDef name. GetRowsCells reports that same single row as the children's
 * InternalName values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using LanviRa.Resources;
using Artech.Architecture.Common.Services;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Code.Sections;
using Jalnora.SELDAZO.ObjectDesigner.Code;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using System.ComponentModel;
using Artech.Genexus.Common.Resolvers;
using Artech.Genexus.Common.CustomTypes;
using Artech.Common.Properties;
using System.Xml;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[NodeDefinition("Columns", false, "LanviRa.Resources.Icons, Columns", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "ControlName", CaptionProperties = "InternalName")]
	[ControlDef("ColumnsControl", ControlType_Enum.HTMLText, ControlVisibilityType_Enum.Visible, "Columns_{InternalName}", false)]
	public class ColumnsNode : BaseDesignerNode, INodeIsVisibleProperty, ISDLayoutGenerator, INodeGetDefaultValue, IGetRowsCells
	{
		public override String InternalCaption
		{
			get
			{
				if (String.IsNullOrEmpty(InternalName))
					return base.InternalCaption;
				else
					return InternalName;
			}
		}

		[NodePropertyDefinition]
		[BaseClassType(BaseClassTypesEnum.PanelControl)]
		[DefaultValue("")]
		[DefaultResolver(typeof(ControlClassDefaultResolver))]
		[Category("Appearance")]
		public ClassType Class
		{
			get { return GetPropertyValue<ClassType>("Class"); }
			set { SetPropertyValue("Class", value); }
		}

		/// <summary>
		/// Defines the behavior of Responsive Sizes
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public ResponsiveSizes ResponsiveSizes
		{
			get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
			set { SetPropertyValue("ResponsiveSizes", value); }
		}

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
		/// Every property name is reported visible, including ResponsiveSizes despite its
		/// visibility resolver.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			return true;
		}

		/// <summary>
		/// Parsing "[]" through the type converter yields an empty ResponsiveSizes, so a new
		/// container starts with no size-specific settings.
		/// </summary>
		ResponsiveSizes GenerateResponsiveSizesDefaultValue()
		{
			return (ResponsiveSizes)new ResponsiveSizesConverter().ConvertFrom("[]");
		}

		/// <summary>
		/// The helper expects a list of rows. Here the outer list holds exactly one row containing
		/// every child in order, so the children become one row of side-by-side cells.
		/// </summary>
		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
			List<List<BaseDesignerNode>> columns = new List<List<BaseDesignerNode>>();
			List<BaseDesignerNode> rowOfColumns = new List<BaseDesignerNode>();
			rowOfColumns.AddRange(this.Children);
			columns.Add(rowOfColumns);

			return SDLayoutHelper.GetTableForLayoutSizeFromRows(ResponsiveSizes, s, layoutRoot, GetControlNameFromId("ColumnsControl"), columns, null);
		}

		/// <summary>
		/// Returns a jagged array with exactly one row, for example children A, B and C give
		/// [["A","B","C"]], and no children give [[]]. The foreach casts each child to ColumnNode,
		/// so a child of any other type throws InvalidCastException.
		/// </summary>
		public string[][] GetRowsCells()
		{
			string[][] names = null;
			List<string> cellNames = null;
			names = new string[1][];

			cellNames = new List<string>();

			foreach (ColumnNode column in Children)
			{
				cellNames.Add(column.InternalName);
			}
			names[0] = cellNames.ToArray();
			return names;
		}

		public override int GetHelpPageId()
		{
			return 19923;
		}
	}
}
