/*
 * Defines a designer node that lays out its child columns side by side in a single row. GetLayout
 * and GetRowsCells both walk Children in order: the first builds one row of nodes for
 * SDLayoutHelper, and the second builds one row of the children's InternalName values. Class and
 * ResponsiveSizes are kept in the node's property bag, and ResponsiveSizes defaults to a value
 * parsed from "[]".
 */
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Resolvers;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Xml;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.Genexus.Common.CustomTypes;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	/// <summary>
	/// Columns
	/// </summary>
	[NodeDefinition("Columns", false, "LanviRa.Resources.Icons, Columns", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "ControlName", CaptionProperties = "InternalName")]
	[ControlDef("ColumnsControl", ControlType_Enum.Layout, ControlVisibilityType_Enum.VisibleInExecution, "Columns_{InternalName}", false)]
	public class ColumnsNode : BaseDesignerNode, INodeIsVisibleProperty, ISDLayoutGenerator, INodeGetDefaultValue, IGetRowsCells
	{
		public override string InternalCaption
		{
			// As in ColumnNode, a null or empty InternalName shows the base caption instead.
			get { return string.IsNullOrEmpty(this.InternalName) ? base.InternalCaption : this.InternalName; }
		}

		/// <summary>
		/// Html class
		/// </summary>
		[NodePropertyDefinition]
		[BaseClassType(BaseClassTypesEnum.SDPanelRowGeneral)]
		[DefaultValue("")]
		[DefaultResolver(typeof(ControlClassDefaultResolver))]
		[Category("Appearance")]
		public ClassType Class
		{
			get { return base.GetPropertyValue<ClassType>("Class"); }
			set { this.SetPropertyValue("Class", value); }
		}

		/// <summary>
		/// ResponsiveSizes
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public ResponsiveSizes ResponsiveSizes
		{
			get { return base.GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
			set { this.SetPropertyValue("ResponsiveSizes", value); }
		}

		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			if (propertyName == "ResponsiveSizes")
			{
				// A new instance is built on every call, so separate nodes never share one default
				// object.
				value = this.GenerateResponsiveSizesDefaultValue();
				return true;
			}
			value = null;
			return false;
		}

		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			// Every property is reported as visible, whatever its name or the bag's contents.
			return true;
		}

		private ResponsiveSizes GenerateResponsiveSizesDefaultValue()
		{
			// The as cast gives null instead of throwing if the converter returns some other type.
			return new ResponsiveSizesConverter().ConvertFrom("[]") as ResponsiveSizes;
		}

		#region ISDLayoutGenerator Members

		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
			List<List<BaseDesignerNode>> rows;

				rows = new List<List<BaseDesignerNode>>();

				List<BaseDesignerNode> row = new List<BaseDesignerNode>();            
				
				// All children go into one row in their current order; with no children the layout
				// gets a single empty row.
				row.AddRange(Children);
				
				rows.Add(row);

			// The control name is built from "ColumnsControl", which matches the ControlDef id and
			// not the node name "Columns".
			return SDLayoutHelper.GetTableForLayoutSizeFromRows(this.ResponsiveSizes, s, layoutRoot, this.GetControlNameFromId("ColumnsControl"), rows, null);
		}
		#endregion

		#region IGetRowsCells Members

		public string[][] GetRowsCells()
		{
			string[][] iCells = null;
			
				List<string> partialSubRow = new List<string>();
				
				iCells = new string[1][];

				// The foreach casts each child to ColumnNode, so a child of any other type throws
				// InvalidCastException.
				foreach (ColumnNode pDesignerNode in Children)
				{
					partialSubRow.Add(pDesignerNode.InternalName);
				}
				
				// The result always has exactly one row; for example, children with InternalName A
				// and B give [["A","B"]].
				iCells[0] = partialSubRow.ToArray();

			return iCells;
		}
		#endregion

		#region Help
		public override int GetHelpPageId()
		{
			return 19923;
		}

		#endregion
	}
}
