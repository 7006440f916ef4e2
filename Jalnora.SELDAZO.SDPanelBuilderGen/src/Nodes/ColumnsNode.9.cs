/*
 * Describes a container that lays out its children as one horizontal row of columns.
 * ResponsiveSizes defaults to an empty list, is re-resolved when the parent changes, and every
 * property is reported visible. GetLayout places all children in a single row before handing it to
 * SDLayoutHelper. GetRowsCells also returns one row, but lists only the internal names of
 * ColumnNode children, so both views assume that children of other types are absent or can be
 * ignored.
 */
using System.Linq;
using System.Xml;
using System.ComponentModel;
using System.Collections.Generic;
using Artech.Common.Properties;
using LanviRa.Resources;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Resolvers;
using Artech.Genexus.Common.Parts.SDPanel;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[NodeDefinition("Columns", false, "LanviRa.Resources.Icons, Columns", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "ControlName", CaptionProperties = "InternalName")]
	[ControlDef("ColumnsControl", ControlType_Enum.Panel, ControlVisibilityType_Enum.Form, "Columns_{InternalName}", false)]
	public class ColumnsNode : BaseDesignerNode, INodeIsVisibleProperty, ISDLayoutGenerator, INodeGetDefaultValue, IGetRowsCells
	{
		public override int GetHelpPageId() { return 19923; }

		public override string InternalCaption
		{
			get
			{
				if (string.IsNullOrEmpty((string)InternalName)) return base.InternalCaption;
				else return (string)InternalName;
			}
		}


		[DefaultResolver(typeof(ControlClassDefaultResolver))]
		[BaseClassType(BaseClassTypesEnum.UserControl)]
		[NodePropertyDefinition, Category("Appearance"), DefaultValue("")]
		public ClassType Class
		{
			get { return base.GetPropertyValue<ClassType>("Class"); }
			set { SetPropertyValue("Class", value); }
		}


		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public ResponsiveSizes ResponsiveSizes
		{
			get { return base.GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
			set { SetPropertyValue("ResponsiveSizes", value); }
		}


		/// <summary>
		/// Only "ResponsiveSizes" gets a default. Any other property returns false and null so the
		/// caller looks elsewhere.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			if ("ResponsiveSizes" == propertyName)
			{
				value = GenerateResponsiveSizesDefaultValue();
				return true;
			}
			else
			{
				value = null;
				return false;
			}
		}

		/// <summary>
		/// The answer does not depend on the property name, so no property of this node is ever
		/// hidden.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			return true;
		}

		private ResponsiveSizes GenerateResponsiveSizesDefaultValue()
		{
			// Parsing "[]" gives a ResponsiveSizes with no entries, so no size-specific overrides
			// apply until the user adds one.
			return (ResponsiveSizes)new ResponsiveSizesConverter().ConvertFrom("[]");
		}

		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
			// Every child goes into one row in child order. Children of type A, B and C become the
			// single row [A, B, C], which puts the columns side by side.
			List<List<BaseDesignerNode>> rowsColumns = new List<List<BaseDesignerNode>>();
			List<BaseDesignerNode> row = new List<BaseDesignerNode>();
			row.AddRange(this.Children);
			rowsColumns.Add(row);
			return SDLayoutHelper.GetTableForLayoutSizeFromRows(ResponsiveSizes, s, layoutRoot, GetControlNameFromId("ColumnsControl"), rowsColumns, null, (FormDesignerPart.RootElement as SDForm).GetGridScrollHeightMap());
		}

		public string[][] GetRowsCells()
		{
			// The result always has exactly one row. For example, Column children named "Left" and
			// "Right" give [["Left","Right"]], and children that are not ColumnNode are skipped.
			string[][] result = new string[1][];
			List<string> columnsInRow = new List<string>();
			foreach (ColumnNode column in this.Children.OfType<ColumnNode>())
			{
				columnsInRow.Add((string)column.InternalName);
			}
			result[0] = columnsInRow.ToArray();
			return result;
		}
	}
}
