/*
 * Models a designer node that lays out its ColumnNode children side by side in one row. The
 * classic GetWebForm emits a table with a single TR, using CellSpacing and CellPadding, and fills
 * it through WebFormHelper. GetAbstractWebForm picks a layout from ContentDistribution:
 * Percentages builds a responsive table from ResponsiveSizes, and Flow builds a flex table aligned
 * to Start. Both layouts wrap each column's own GetAbstractWebForm output in a cell.
 * ContentDistribution also decides the default Theme class, and the root generator decides whether
 * the cell spacing properties are shown.
 */
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions;
using LanviRa.Resources;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using ColumnsContentDistributionProperty = Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions.ColumnsContentDistributionProperty;
using ColumnsResponsiveSizesProperty = Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions.ColumnsResponsiveSizesProperty;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Only ColumnNode children are allowed. The ControlDef attribute declares the MainColumnsTable
    // control, which both abstract layouts resolve by its constant through GetControlNameFromId.
    [NodeDefinition("Columns", false, "Columns", InternalNameVisible = true, InternalNameDescription = "ControlName", CaptionProperties = "InternalName")]
	#region Icon
	[IconDef("Columns")]
	#endregion
	#region Valid children
	[ChildDefinition(typeof(ColumnNode), true, false)]
	#endregion
	#region Controls definition
    [ControlDef(ControlsInternalId.MainColumnsTable, ControlType_Enum.Normal, ControlVisibilityType_Enum.Editable, "{InternalName}", true, new String[] { "{InternalName}_MainColumnsTable" })]
	#endregion
	public class ColumnsNode : BaseDesignerNode, IWebFormGenerator, IGetRowsCells, INodeIsVisibleProperty, IAbstractWebFormGenerator, INodeGetDefaultValue
	{
		public ColumnsNode(BaseDesignerNode parent, ObjectDesigner.FormDesignerPart formDesignerPart) : base(parent, formDesignerPart)
		{
		}

		#region Properties

        // This value and ResponsiveSizes are stored through shared property-definition instances
        // over Attributes, unlike the other properties, which use GetPropertyValue.
        [NodePropertyDefinition(Definition = typeof(ColumnsContentDistributionProperty))]
        public ColumnsContentDistribution ContentDistribution
        {
            get { return ColumnsContentDistributionProperty.Instance.GetValue(Attributes); }
            set { ColumnsContentDistributionProperty.Instance.SetValue(Attributes, value); }
        }

        [NodePropertyDefinition(Definition = typeof(ColumnsResponsiveSizesProperty))]
        public Artech.Genexus.Common.CustomTypes.ResponsiveSizes ResponsiveSizes
        {
            get { return ColumnsResponsiveSizesProperty.Instance.GetValue(Attributes); }
            set { ColumnsResponsiveSizesProperty.Instance.SetValue(Attributes, value); }
        }

        // The default resolver is keyed to ContentDistribution, so changing the distribution
        // re-resolves this default through GetDefaultValue when no explicit Theme is set.
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver(nameof(ContentDistribution))]
        [BaseClassType(BaseClassTypesEnum.WebPanel | BaseClassTypesEnum.Block)]
        [Category("Appearance")]
        [System.ComponentModel.Description("Class")]
        public ClassType Theme
        {
            get { return GetClassType(this, "Theme"); }
            set { SetPropertyValue("Theme", value); }
        }

        // NotNull with a default of 1. CellPadding and CellSpacing reach the markup only through
        // BeginTable in the classic GetWebForm.
        [NodePropertyDefinition(NotNull = true)]
        [BaseDesignerNodeVisibleResolver(BaseDesignerNode.DependencyProperties.OnParentChange)]
        [DefaultValue(1)]
        [Category("Appearance")]
        public int CellPadding
        {
            get { return GetPropertyValue<int>(nameof(CellPadding)); }
            set { SetPropertyValue(nameof(CellPadding), value); }
        }
        [NodePropertyDefinition(NotNull = true)]
        [BaseDesignerNodeVisibleResolver(BaseDesignerNode.DependencyProperties.OnParentChange)]
        [DefaultValue(2)]
        [Category("Appearance")]
        public int CellSpacing
        {
            get { return GetPropertyValue<int>(nameof(CellSpacing)); }
            set { SetPropertyValue(nameof(CellSpacing), value); }
        }

		// Property names other than CellPadding and CellSpacing throw, so any new property that
		// carries the visible-resolver attribute needs its own case.
		public bool IsVisibleProperty(string propertyName, Artech.Common.Properties.IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case nameof(CellPadding):
				case nameof(CellSpacing):
					// Cell padding and spacing apply only to the classic table markup, so they are
					// hidden when the root form uses the Responsive generator.
					return ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.Responsive);
				default:
					throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
			}
		}
		// Unlike ColumnNode, an unknown property name does not throw here; it returns false with a
		// null value. Percentages gives "Table", and every other distribution, such as Flow, gives
		// "K2BT_HorizontalFlowContainer".
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			value = null;
			if (propertyName == nameof(Theme))
			{
				value = ContentDistribution == ColumnsContentDistribution.Percentages ? "Table" : "K2BT_HorizontalFlowContainer";
			}
			return value != null;
		}
		#endregion

		public override string InternalCaption
		{
			get
			{
                return string.IsNullOrEmpty(InternalName) ? base.InternalCaption : InternalName;
			}
		}
		public override string ImageName
		{ 
			get 
			{ 
				return "Columns";
			}
		} 

		// Always returns exactly one row, with one cell per ColumnNode child in child order. For
		// example, children A and B give [["A","B"]], and no children give one empty row.
		public string[][] GetRowsCells()
		{
			string[][] rowsCells = new string[1][];
            List<String> row = new List<string>();
            foreach (ColumnNode column in this.Children.OfType<ColumnNode>())
            {
                row.Add(column.InternalName);
            }
            rowsCells[0] = row.ToArray();
			return rowsCells;
		}
        // A null Theme becomes an empty class string; the TR is written here, and the children's
        // content goes inside it.
        public string GetWebForm(Artech.Genexus.Common.Parts.WebFormPart webFormPart)
		{
            StringBuilder sb = new StringBuilder();
			sb.Append(Artech.Genexus.Common.Helpers.WebForm.BeginTable(this.InternalName, (Theme != null ? Theme.ToString() : string.Empty), this.CellSpacing, this.CellPadding));
            sb.Append("<TR>");
			WebFormHelper.GenerateAttributesInFormSection(this, sb, webFormPart);
            sb.Append("</TR>");
			sb.Append(Artech.Genexus.Common.Helpers.WebForm.EndTable());
			return sb.ToString();
        }

		// Only Percentages and Flow are handled; any other value throws, and the message includes
		// that value.
		public string GetAbstractWebForm(Artech.Genexus.Common.Parts.WebFormPart webFormPart)
		{
            switch (ContentDistribution)
            {
                case ColumnsContentDistribution.Percentages:
                    return GetWebFormForColumnsPercentagesDistribution(webFormPart);
					
                case ColumnsContentDistribution.Flow:
                    return GetWebFormForFlowDistribution(webFormPart);

                default:
                    throw new WebPanelDesignerException(string.Format("Cannot get web form for content distribution {0}", ContentDistribution));
            }
		}

		// Opens a flex table whose items align to Start, then puts each column's abstract markup
		// in its own cell within a single row.
		private string GetWebFormForFlowDistribution(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();
			sb.Append(WebLayoutHelper.BeginFlexTable(GetControlNameFromId(ControlsInternalId.MainColumnsTable), 
                                                     (Theme != null ? Theme.ToString() : string.Empty), 
													 Artech.Genexus.Common.Properties.FlexClassThemeStyle.AlignItems_Enum.Start,
                                                     null));
			sb.Append(WebLayoutHelper.BeginTableRow());

			foreach (ColumnNode columnNode in Children.OfType<ColumnNode>())
			{
				sb.Append(WebLayoutHelper.BeginTableCell());
				sb.Append(columnNode.GetAbstractWebForm(webFormPart));
				sb.Append(WebLayoutHelper.EndTableCell());
			}			
			sb.Append(WebLayoutHelper.EndTableRow());
			sb.Append(WebLayoutHelper.EndTable());

			return sb.ToString();
		}



		// Follows the same cell loop as the Flow layout and differs only in the opening table,
		// which is sized by ResponsiveSizes.
		private string GetWebFormForColumnsPercentagesDistribution(WebFormPart webFormPart)
		{
            StringBuilder sb = new StringBuilder();
            sb.Append(WebLayoutHelper.BeginResponsiveTable(ResponsiveSizes,
                                                           GetControlNameFromId(ControlsInternalId.MainColumnsTable),
                                                           (Theme != null ? Theme.ToString() : string.Empty)
                                                          ));
            sb.Append(WebLayoutHelper.BeginTableRow());

            foreach (ColumnNode columnNode in Children.OfType<ColumnNode>())
            {                
                sb.Append(WebLayoutHelper.BeginTableCell());
                sb.Append(columnNode.GetAbstractWebForm(webFormPart));
                sb.Append(WebLayoutHelper.EndTableCell());
            }
            sb.Append(WebLayoutHelper.EndTableRow());
            sb.Append(WebLayoutHelper.EndTable());

            return sb.ToString();
		}

        #region WebSymbols Id
        // The constant must equal the id in the class's ControlDef attribute so that
        // GetControlNameFromId can resolve the table name.
        internal static class ControlsInternalId
		{
            public const string MainColumnsTable = "MainColumnsTable";
		}
        #endregion
        public override int GetHelpPageId()
        {
            return 19923;
        }
    }
}
