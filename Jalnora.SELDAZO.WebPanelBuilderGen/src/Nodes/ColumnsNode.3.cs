/*
 * Represents a designer node that lays out its ColumnNode children side by side in a single table
 * row and renders them as form markup. Its settings live in the node's attribute bag, and
 * ContentDistribution drives two behaviours: the default Theme class and which layout
 * GetAbstractWebForm emits. GetWebForm builds a classic table with fixed cell spacing and padding,
 * whose row content comes from WebFormHelper. GetAbstractWebForm builds a flex or responsive table
 * and asks each child column for its own abstract markup, one cell per column. CellPadding and
 * CellSpacing are shown only when the root web form uses the WinForm generator.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions;
using Artech.Common.Exceptions;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Properties;
using Artech.Genexus.Common.CustomTypes;
using Artech.Common.Properties;
using LanviRa.Utils;
using LanviRa.Resources;
using Jalnora.SELDAZO.Common.Helpers;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinition("Columns", false, "Columns", InternalNameVisible = true, InternalNameDescription = "ControlName", CaptionProperties = "InternalName")]
	[IconDef("Columns")]
	[ControlDef("MainColumnsTable", ControlType_Enum.Grid, ControlVisibilityType_Enum.ShowVisible, "{InternalName}", true, new string[] { "{InternalName}_MainColumnsTable" })]
	public class ColumnsNode : BaseDesignerNode, IWebFormGenerator, IGetRowsCells, INodeIsVisibleProperty, IAbstractWebFormGenerator, INodeGetDefaultValue
	{
		// Stored in Attributes through the shared property instance rather than a field, so it
		// persists with the node's other settings.
		public Jalnora.SELDAZO.Common.PropertyDefinitions.ColumnsContentDistribution ContentDistribution
		{
			get { return ColumnsContentDistributionProperty.Instance.GetValue(this.Attributes); }
			set { ColumnsContentDistributionProperty.Instance.SetValue(this.Attributes, value); }
		}
		public Jalnora.Genexus.Common.CustomTypes.ResponsiveSizes ResponsiveSizes
		{
			get { return ColumnsResponsiveSizesProperty.Instance.GetValue(this.Attributes); }
			set { ColumnsResponsiveSizesProperty.Instance.SetValue(this.Attributes, value); }
		}

		// When no value is set, GetDefaultValue answers for this property name.
		[NodePropertyDefinition]
		[Category("Appearance")]
		[Description("Class")]
		[BaseClassType(BaseClassTypesEnum.Table)]
		[BaseDesignerNodeDefaultValueResolver("ResponsiveSizes")]
		public ClassType Theme
		{
			get { return GetClassType(this, "Theme"); }
			set { this.SetPropertyValue("Theme", value); }
		}
		// IsVisibleProperty below decides whether this and CellSpacing are shown.
		[NodePropertyDefinition(NotNull = true), DefaultValue(1), BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Category("Appearance")]
		public int CellPadding
		{
			get { return GetPropertyValue<int>("CellPadding"); }
			set { this.SetPropertyValue("CellPadding", value); }
		}
		[NodePropertyDefinition(NotNull = true), DefaultValue(2), BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Category("Appearance")]
		public int CellSpacing
		{
			get { return GetPropertyValue<int>("CellSpacing"); }
			set { this.SetPropertyValue("CellSpacing", value); }
		}

		// Expects the root element to be a WebFormNode. Any property name other than the two cell
		// properties throws, so every new property that uses this visibility resolver needs its
		// own case here.
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			if (propertyName == "CellPadding" || propertyName == "CellSpacing")
			{
				return ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.UsingWinForm);
			}
			throw new WebPanelDesignerException(String.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
		}

		// Only "Theme" gets a default. For example, a ContentDistribution of 0 yields "Table", and
		// any other value yields "K2BT_HorizontalFlowContainer". Every other name leaves value
		// null and returns false.
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			value = null;
			if (propertyName == "Theme")
			{
				value = this.ContentDistribution == 0 ? "Table" : "K2BT_HorizontalFlowContainer";
			}
			return value != null;
		}

		#region Base Methods
		public override string InternalCaption
		{
			// Falls back to the base caption when InternalName is null or empty.
			get { return string.IsNullOrEmpty(this.InternalName) ? base.InternalCaption : this.InternalName; }
		}
		public override string ImageName
		{
			get { return "Columns"; }
		}

		// Always returns exactly one row with one entry per ColumnNode child, in child order.
		// Children of other types are skipped, and a node with no columns gives one empty row.
		public string[][] GetRowsCells()
		{
			string[][] cells = new string[1][];
			List<string> row = new List<string>();
			foreach (ColumnNode column in this.Children.OfType<ColumnNode>())
			{
				row.Add(column.InternalName);
			}
			cells[0] = row.ToArray();
			return cells;
		}
		// A null Theme becomes an empty class. The single row is filled by WebFormHelper from this
		// node and the part, not by looping over the child columns here.
		public string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();

			sb.Append(WebForm.BeginTable(this.InternalName, this.Theme == null ? string.Empty : this.Theme.ToString(), this.CellSpacing, this.CellPadding));
			sb.Append("<TR>");
			WebFormHelper.GenerateAttributesInFormSection(this, sb, webFormPart);
			sb.Append("</TR>");
			sb.Append(WebForm.EndTable());
			return sb.ToString();
		}

		// Any distribution other than ColumnsPercentages or Flow throws, so a new enum value needs
		// its own branch.
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			switch (this.ContentDistribution)
			{
				case Jalnora.SELDAZO.Common.PropertyDefinitions.ColumnsContentDistribution.ColumnsPercentages:
					return GetWebFormForColumnsPercentagesDistribution(webFormPart);
				case Jalnora.SELDAZO.Common.PropertyDefinitions.ColumnsContentDistribution.Flow:
					return GetWebFormForFlowDistribution(webFormPart);
				default:
					throw new WebPanelDesignerException(String.Format("Cannot get web form for content distribution {0}", this.ContentDistribution));
			}
		}

		private string GetWebFormForFlowDistribution(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();
			// The table name is derived from the "MainColumnsTable" control id declared on the
			// class, and items align to the start of the flex container.
			sb.Append(WebLayoutHelper.BeginFlexTable(GetControlNameFromId("MainColumnsTable"), this.Theme == null ? string.Empty : this.Theme.ToString(), FlexClassThemeStyle.AlignItems_Enum.Start));
			sb.Append(WebLayoutHelper.BeginTableRow());
			foreach (ColumnNode column in this.Children.OfType<ColumnNode>())
			{
				sb.Append(WebLayoutHelper.BeginTableCell());
				sb.Append(column.GetAbstractWebForm(webFormPart));
				sb.Append(WebLayoutHelper.EndTableCell());
			}
			sb.Append(WebLayoutHelper.EndTableRow());
			sb.Append(WebLayoutHelper.EndTable());

			return sb.ToString();
		}

		private string GetWebFormForColumnsPercentagesDistribution(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();
			// Differs from the flow layout only in this opening tag, which passes ResponsiveSizes
			// so that each cell's width can follow the configured sizes.
			sb.Append(WebLayoutHelper.BeginResponsiveTable(this.ResponsiveSizes, this.GetControlNameFromId("MainColumnsTable"), this.Theme == null ? string.Empty : this.Theme.ToString()));
			sb.Append(WebLayoutHelper.BeginTableRow());
			foreach (ColumnNode column in this.Children.OfType<ColumnNode>())
			{
				sb.Append(WebLayoutHelper.BeginTableCell());
				sb.Append(column.GetAbstractWebForm(webFormPart));
				sb.Append(WebLayoutHelper.EndTableCell());
			}
			sb.Append(WebLayoutHelper.EndTableRow());
			sb.Append(WebLayoutHelper.EndTable());

			return sb.ToString();
		}

		public override int GetHelpPageId()
		{
			return 19923;
		}
		#endregion
	}
}
