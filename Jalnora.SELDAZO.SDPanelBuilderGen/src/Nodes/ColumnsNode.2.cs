/*
 * Builds the layout for a designer node whose children sit side by side as the cells of a single
 * row. GetLayout puts all children into one list and passes it to the layout helper between the
 * begin and end table markup. The helper also gets the ResponsiveSizes property, the requested
 * layout size and the root form's grid scroll height map. GetRowsCells gives the same one-row
 * structure as the internal names of ColumnNode children. GetDefaultValue supplies an empty
 * ResponsiveSizes.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.Linq;
using System.Text;
using System.Xml;

using Artech.Architecture.BL.Framework;
using Artech.Architecture.Common.Design.Nodes.PropertyDescriptors.TypeConverters;
using Artech.Common.Framework.Properties;
using Artech.Common.Helpers;
using Artech.Common.Properties;

using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Nodes.ColumnsCustomControls;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Resolvers;
using Artech.Genexus.Common.Types;

using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.UDM;

using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[ControlDef("ColumnsControl", ControlType_Enum.JQGRID, ControlVisibilityType_Enum.GWC_AND_NATIVE, "Columns_{InternalName}", false)]
	[NodeDefinition("Columns", false, "Columns", InternalNameDescription = "ControlName", InternalNameVisible = true, CaptionProperties="InternalName")]
	public class ColumnsNode : Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode, INodeIsVisibleProperty, ISDLayoutGenerator, INodeGetDefaultValue, IGetRowsCells
	{
		public override string InternalCaption
		{
			// Falls back to the base caption when InternalName is null or empty.
			get { return !string.IsNullOrEmpty(this.InternalName) ? InternalName : base.InternalCaption; }
		}
		[BaseClassType(BaseClassTypesEnum.Panel)]
		[Category("Appearance")]
		[DefaultResolver(typeof(ControlClassDefaultResolver))]
		[NodePropertyDefinition]
		[DefaultValue("")]
		public ClassType Class
		{
			get { return GetPropertyValue<ClassType>("Class"); }
			set { SetPropertyValue("Class", value); }
		}
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[NodePropertyDefinition]
		public ResponsiveSizes ResponsiveSizes
		{
			get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
			set { SetPropertyValue("ResponsiveSizes", value); }
		}
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				// Only ResponsiveSizes gets a computed default; any other name returns false with
				// a null value.
				case "ResponsiveSizes":
					value = GenerateResponsiveSizesDefaultValue();
					return true;
				default:
					break;
			}
			value = null;
			return false;
		}
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			// Every property is shown, so the visible resolver on ResponsiveSizes never hides it.
			return true;
		}
		private ResponsiveSizes GenerateResponsiveSizesDefaultValue()
		{
			// Parsing "[]" through the converter yields an empty ResponsiveSizes rather than null.
			return (ResponsiveSizes)new ResponsiveSizesConverter().ConvertFrom("[]");
		}
		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
			List<List<BaseDesignerNode>> columns;
			List<BaseDesignerNode> currentColumn;

			columns= new List<List<BaseDesignerNode>>();
			currentColumn = new List<BaseDesignerNode>();

			// All children go in, not only ColumnNode ones, so the helper receives a list holding
			// exactly one inner list.
			currentColumn.AddRange(this.Children);
			columns.Add(currentColumn);
			StringBuilder sb = new StringBuilder();

			sb.Append(SDLayoutHelper.BeginTable(GetControlNameFromId("ColumnsControl"), Class));

			sb.Append(SDLayoutHelper.GetTableContentForLayoutSizeFromRows(ResponsiveSizes, s, layoutRoot, (string)GetControlNameFromId("ColumnsControl"), columns,null,(FormDesignerPart.RootElement as SDForm).GetGridScrollHeightMap()));
			
			sb.Append(SDLayoutHelper.EndTable());
			return sb.ToString();
		}
		/// <summary>
		/// Creates the Rows-Cells content: a single row holding the column children in order
		/// </summary>
		public string[][] GetRowsCells()
		{
			string[][] cells;
			List<string> rowcellsInOrder = new List<string>();

			cells = new string[1][];
			
			// Non-ColumnNode children are skipped here. With no ColumnNode children, cells[0]
			// becomes an empty array but the result still has one row.
			foreach (ColumnNode columnNode in this.Children.OfType<ColumnNode>())
			{
				rowcellsInOrder.Add(columnNode.InternalName);
			}
			cells[0] = rowcellsInOrder.ToArray();
			return cells;
		}

		public override int GetHelpPageId()
		{
			return 19923;
		}

	}
}
