/*
 * Describes a designer node that lays out its ColumnNode children side by side in a single table
 * row, and generates the web form markup for that layout. GetWebForm builds a classic table that
 * uses CellSpacing and CellPadding, and WebFormHelper fills its one row. GetAbstractWebForm
 * switches on ContentDistribution: it builds either a responsive table sized by ResponsiveSizes or
 * a flex table, and wraps each child column's own abstract markup in a cell. GetDefaultValue
 * derives the Theme default from ContentDistribution, and IsVisibleProperty shows the padding and
 * spacing properties according to the root form's generator.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.UI;
using Artech.Common.Properties;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.Common.Generators;
using Jalnora.SELDAZO.Common.Generators.WebPanel;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Properties;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinition("Columns", false, "LanviRa.Resources.Icons, Columns", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "ControlName", CaptionProperties = "InternalName")]
	[ControlDef("MainColumnsTable", ControlType_Enum.HtmlTable, ControlVisibilityType_Enum.Auto, "{InternalName}_MainColumnsTable", true)]
	[IconDef("Columns", "LanviRa.Resources.Icons, Columns", typeof(LanviRa.Resources.Icons))]
	public class ColumnsNode : BaseDesignerNode, IWebFormGenerator, IGetRowsCells, INodeIsVisibleProperty, IAbstractWebFormGenerator, INodeGetDefaultValue
	{
		#region Property definitions
		/// <summary>
		/// Stored in Attributes through the property singleton, this value picks the abstract
		/// generation path and also drives the default of Theme.
		/// </summary>
		public Jalnora.SELDAZO.Common.PropertyDefinitions.ColumnsContentDistribution ContentDistribution
		{
			get { return ColumnsContentDistributionProperty.Instance.GetValue(Attributes); }
			set { ColumnsContentDistributionProperty.Instance.SetValue(Attributes, value); }
		}

		/// <summary>
		/// Only the percentages distribution path reads this value, when it begins the responsive
		/// table.
		/// </summary>
		public ResponsiveSizes ResponsiveSizes
		{
			get { return ColumnsResponsiveSizesProperty.Instance.GetValue(Attributes); }
			set { ColumnsResponsiveSizesProperty.Instance.SetValue(Attributes, value); }
		}
        #endregion
		#region Properties
		/// <summary>
		/// Theme's default is recomputed when ContentDistribution changes, through GetDefaultValue
		/// below.
		/// </summary>
		[BaseDesignerNodeDefaultValueResolver("ContentDistribution")]
		[NodePropertyDefinition]
		[Description("Class")]
		[Jalnora.SELDAZO.ObjectDesigner.Types.Options.BaseClassType(BaseClassTypesEnum.WebObjectsStyles)]
		[Category("Appearance")]
		public ClassType Theme
		{
			get { return GetClassType(this, "Theme"); }
			set { SetPropertyValue("Theme", value); }
		}


		/// <summary>
		/// Only the classic table in GetWebForm reads this value, and IsVisibleProperty decides
		/// whether it is shown.
		/// </summary>
		[Category("Appearance")]
		[DefaultValue(1)]
		[NodePropertyDefinition(NotNull = true)]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public int CellPadding
		{
			get { return GetPropertyValue<int>("CellPadding"); }
			set { SetPropertyValue("CellPadding", value); }
		}

		[DefaultValue(2)]
		[Category("Appearance")]
		[NodePropertyDefinition(NotNull = true)]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public int CellSpacing
		{
			get { return GetPropertyValue<int>("CellSpacing"); }
			set { SetPropertyValue("CellSpacing", value); }
		}
		#endregion
		#region IsVisibleProperty
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			// Only these two names have a visibility rule here, so any other property name that
			// reaches this resolver raises an error naming the property and the node path.
			if (propertyName == "CellPadding" || propertyName == "CellSpacing")
			{
				// Padding and spacing are shown only when the root web form uses the standard
				// generator. The cast assumes the root element is a WebFormNode.
				WebFormNode webFormNode = FormDesignerPart.RootElement as WebFormNode;
				return webFormNode.WebFormGenerator == WebFormGenerators_Enum.StandardGenerator;
			}
			throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, Path));
		}
		#endregion
		#region IGetDefaultValue

		/// <summary>
		/// Returns true only for "Theme", and the result follows the current ContentDistribution.
		/// PercentagesDistribution gives "Table", and any other distribution, FlowDistribution
		/// included, gives "K2BT_HorizontalFlowContainer". Every other property name leaves value
		/// null, so the method returns false.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			value = null;
			if (propertyName == "Theme")
			{
				value = (ContentDistribution == ColumnsContentDistribution.PercentagesDistribution) ? "Table" : "K2BT_HorizontalFlowContainer";
			}
			return value != null;
		}

		#endregion
		#region Overridden properties

		public override string InternalCaption
		{
			// Falls back to the base caption when InternalName is null or empty.
			get { return (!string.IsNullOrEmpty(InternalName) ? InternalName : base.InternalCaption); }
		}

        public override string ImageName 
        {
            get { return "Columns"; }
        }

		#endregion
		#region IGetRowsCells
		/// <summary>
		/// Always returns exactly one row, whose cells are the internal names of the ColumnNode
		/// children in child order; children of any other type are skipped. For example, columns A,
		/// B and C give [["A","B","C"]], and no columns give one empty row.
		/// </summary>
		public string[][] GetRowsCells()
		{
			string[][] rowsCells = new string[1][];
			List<string> cells = new List<string>();
			foreach (ColumnNode column in this.Children.OfType<ColumnNode>())
			{
				cells.Add(column.InternalName);
			}
			rowsCells[0] = cells.ToArray();
			return rowsCells;
		}
		#endregion
		#region IWebFormGenerator

		public string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder wfBuilder = new StringBuilder();
			// A null Theme is passed as an empty class string, and the same rule holds in both
			// abstract paths.
			wfBuilder.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginTable(InternalName, (Theme != null) ? Theme.ToString() : String.Empty, CellSpacing, CellPadding));
			wfBuilder.Append("<TR>");
			// The helper writes the row's cells into this same builder, which is passed by ref, so
			// they land between the opening and closing TR.
			WebFormHelper.GenerateAttributesInFormSection(this, ref wfBuilder, webFormPart);

			wfBuilder.Append("</TR>");
			wfBuilder.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndTable());
			return wfBuilder.ToString();
		}
        #endregion

		#region IAbstractWebFormGenerator
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			ColumnsContentDistribution contentDistribution = this.ContentDistribution;
			// Any distribution value other than the two handled below ends in an exception that
			// names the value.
			switch (contentDistribution)
			{
				case ColumnsContentDistribution.PercentagesDistribution:
					return GetWebFormForColumnsPercentagesDistribution(webFormPart);
				case ColumnsContentDistribution.FlowDistribution:
					return GetWebFormForFlowDistribution(webFormPart);
				default:
					throw new WebPanelDesignerException(String.Format("Cannot get web form for content distribution {0}", ContentDistribution));
			}
		}

		private string GetWebFormForFlowDistribution(WebFormPart webFormPart)
		{
			StringBuilder wfBuilder = new StringBuilder();
			// The table's control name comes from the "MainColumnsTable" control id declared on
			// the class, and items use normal alignment.
			wfBuilder.Append(WebLayoutHelper.BeginFlexTable(this.GetControlNameFromId("MainColumnsTable"), (Theme != null) ? Theme.ToString() : String.Empty, FlexClassThemeStyle.AlignItems_Enum.Normal, null));
			wfBuilder.Append(WebLayoutHelper.BeginTableRow());
			foreach (ColumnNode column in Children.OfType<ColumnNode>())
			{
				wfBuilder.Append(WebLayoutHelper.BeginTableCell());
				// Each column generates its own nested markup, so the output for the whole subtree
				// is built recursively.
				wfBuilder.Append(column.GetAbstractWebForm(webFormPart));
				wfBuilder.Append(WebLayoutHelper.EndTableCell());
			}
			wfBuilder.Append(WebLayoutHelper.EndTableRow());
			wfBuilder.Append(WebLayoutHelper.EndTable());
			return wfBuilder.ToString();
		}

		private string GetWebFormForColumnsPercentagesDistribution(WebFormPart webFormPart)
		{
			StringBuilder wfBuilder = new StringBuilder();
			// This path uses the same row and cell structure as the flow path; only the opening
			// responsive table differs, sized by ResponsiveSizes.
			wfBuilder.Append(WebLayoutHelper.BeginResponsiveTable(ResponsiveSizes, this.GetControlNameFromId("MainColumnsTable"), (Theme != null) ? Theme.ToString() : String.Empty));
			wfBuilder.Append(WebLayoutHelper.BeginTableRow());
			foreach (ColumnNode column in Children.OfType<ColumnNode>())
			{
				wfBuilder.Append(WebLayoutHelper.BeginTableCell());
				wfBuilder.Append(column.GetAbstractWebForm(webFormPart));
				wfBuilder.Append(WebLayoutHelper.EndTableCell());
			}
			wfBuilder.Append(WebLayoutHelper.EndTableRow());
			wfBuilder.Append(WebLayoutHelper.EndTable());
			return wfBuilder.ToString();
		}

		#endregion
		#region Help

		public override int GetHelpPageId()
		{
			// A fixed help page id for every Columns node.
			return 19923;
		}

		#endregion
	}
}
