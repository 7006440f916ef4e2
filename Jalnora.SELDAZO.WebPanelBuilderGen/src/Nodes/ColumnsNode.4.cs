/*
 * Defines a designer node for a set of columns that keeps its settings in the node's attribute and
 * property bags and turns them into web form markup. GetWebForm builds a plain table from
 * CellSpacing and CellPadding and lets WebFormHelper fill its single row. GetAbstractWebForm
 * branches on ContentDistribution: one branch builds a flex table, the other a responsive table
 * sized by ResponsiveSizes. In both branches, each ColumnNode child renders its own abstract form
 * inside a separate cell. ContentDistribution also decides the default Theme, and the root form's
 * generator decides whether the padding and spacing properties are shown.
 */
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using Artech.Architecture.Common.Objects;
    using Jalnora.SELDAZO.ObjectDesigner;
    using Jalnora.SELDAZO.ObjectDesigner.Generator;
    using Jalnora.SELDAZO.ObjectDesigner.Interop;
    using Jalnora.SELDAZO.ObjectDesigner.Types;
    using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
    using Jalnora.SELDAZO.ObjectDesigner.UDM;
    using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
    using Artech.Genexus.Common.Parts;
    using Artech.Genexus.Common.Helpers;
    using System.Text;
    using Artech.ExtensibilityFramework.Genexus.Services.RuleBased;
    using Artech.Genexus.Common.CustomTypes;
    using Artech.Genexus.Common.Entities;
    using Jalnora.SELDAZO.Common.PropertyDefinitions;
    using Artech.Genexus.Common.Properties;
    using Jalnora.SELDAZO.Common.Helpers;
    using PropertyDefinitions;

    [NodeDefinition("Columns", false, "LanviRa.Resources.Icons, Columns", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "ControlName", CaptionProperties = "InternalName")]
    [ControlDef("MainColumnsTable", ControlType_Enum.Container_Html, ControlVisibilityType_Enum.Auto, "{InternalName}_MainColumnsTable", true)]
    [IconDef("Columns", "LanviRa.Resources.Icons, Columns", typeof(LanviRa.Resources.Icons))]
    public class ColumnsNode : BaseDesignerNode, IWebFormGenerator, IGetRowsCells, INodeIsVisibleProperty, IAbstractWebFormGenerator, INodeGetDefaultValue
    {
        /// <summary>
        /// Stored through the shared property instance in Attributes, not the named property bag.
        /// Besides choosing the GetAbstractWebForm branch, it sets the default Theme.
        /// </summary>
        public ColumnsContentDistribution ContentDistribution
        {
            get { return ColumnsContentDistributionProperty.Instance.GetValue(this.Attributes); }
            set { ColumnsContentDistributionProperty.Instance.SetValue(this.Attributes, value); }
        }

        /// <summary>
        /// Only the proportional branch reads this, passing it to BeginResponsiveTable.
        /// </summary>
        public ResponsiveSizes ResponsiveSizes
        {
            get { return ColumnsResponsiveSizesProperty.Instance.GetValue(this.Attributes); }
            set { ColumnsResponsiveSizesProperty.Instance.SetValue(this.Attributes, value); }
        }

        /// <summary>
        /// The resolver names ContentDistribution because GetDefaultValue derives this default from
        /// it. Every generator below turns a null Theme into an empty class string.
        /// </summary>
        [BaseDesignerNodeDefaultValueResolver("ContentDistribution")]
        [NodePropertyDefinition]
        [Description("Class")]
        [BaseClassType(BaseClassTypesEnum.FlexContainerStyle)]
        [Category("Appearance")]
        public ClassType Theme
        {
            get { return GetClassType(this, "Theme"); }
            set { SetPropertyValue("Theme", value); }
        }     

        /// <summary>
        /// The visibility resolver routes to IsVisibleProperty. Only GetWebForm uses this value;
        /// the abstract branches ignore it.
        /// </summary>
        [Category("Appearance")]
        [DefaultValue((int)1)]
        [NodePropertyDefinition(NotNull = true)]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public int CellPadding
        {
            get { return GetPropertyValue<int>("CellPadding"); }
            set { SetPropertyValue("CellPadding", value); }
        }

        [DefaultValue((int)2)]
        [Category("Appearance")]
        [NodePropertyDefinition(NotNull = true)]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public int CellSpacing
        {
            get { return GetPropertyValue<int>("CellSpacing"); }
            set { SetPropertyValue("CellSpacing", value); }
        }

        /// <summary>
        /// Shows CellPadding and CellSpacing only when the root WebFormNode's generator is not the
        /// enum's default value. It assumes the root element is a WebFormNode. Any other property
        /// name throws, so a new property given a visible resolver needs its own case here.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag)
        {
            switch (propertyName)
            {
                case "CellPadding":
                case "CellSpacing":
                    return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != default(WebFormGenerators_Enum);
                default:
                    throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
            }
        }

        /// <summary>
        /// Supplies a default only for Theme. For example, Proportional gives "Table", and
        /// FlowsWithSameSize (or any other value) gives "K2BT_HorizontalFlowContainer". For every
        /// other name, value stays null and the method returns false.
        /// </summary>
        public bool GetDefaultValue(string propertyName, Jalnora.Common.Properties.IPropertyBag properties, out object value)
        {
            value = null;

            if (propertyName == "Theme")
            {
                value = (this.ContentDistribution == ColumnsContentDistribution.Proportional) ? ("Table") : ("K2BT_HorizontalFlowContainer");
            }

            return (value != null);
        }

        /// <summary>
        /// Uses the base caption while InternalName is null or empty.
        /// </summary>
        public override string InternalCaption
        {
            get
            {
                return string.IsNullOrEmpty(this.InternalName) ? base.InternalCaption : this.InternalName;
            }
        }

        public override string ImageName
        {
            get
            {
                return "Columns";
            }
        }

        /// <summary>
        /// Always returns exactly one row whose cells are the InternalNames of the ColumnNode
        /// children, in child order. Children of other types are skipped, and a node with no
        /// columns yields one empty row.
        /// </summary>
        public string[][] GetRowsCells()
        {
            string[][] result = null;
            List<string> cells;

            result = new string[1][];

            cells = new List<string>();
            foreach (ColumnNode column in this.Children.OfType<ColumnNode>()) 
                cells.Add(column.InternalName);
            
            result[0] = cells.ToArray();

            return result;
        }

        /// <summary>
        /// The table is named by InternalName rather than the MainColumnsTable control name. The
        /// helper appends into the same builder by ref, so it must run between the row's open and
        /// close tags for its output to land inside the row.
        /// </summary>
        public string GetWebForm(Jalnora.Genexus.Common.Parts.WebFormPart webFormPart)
        {       
            StringBuilder helpBuilder = new StringBuilder();

            helpBuilder.Append(WebForm.BeginTable(this.InternalName, (Theme == null) ? (string.Empty) : (Theme.ToString()), CellSpacing, CellPadding));
            helpBuilder.Append("<TR>");

            WebFormHelper.GenerateAttributesInFormSection(this, ref helpBuilder, webFormPart);
            
            helpBuilder.Append("</TR>");
            helpBuilder.Append(WebForm.EndTable());        

            return helpBuilder.ToString();     
        }

        /// <summary>
        /// Any distribution other than the two handled values throws instead of producing markup.
        /// </summary>
        public string GetAbstractWebForm(Jalnora.Genexus.Common.Parts.WebFormPart webFormPart)
        {
            ColumnsContentDistribution distribution = this.ContentDistribution;

            switch (distribution)
            {
                case ColumnsContentDistribution.FlowsWithSameSize:
                    return this.GetWebFormForFlowDistribution(webFormPart);

                case ColumnsContentDistribution.Proportional:
                    return this.GetWebFormForColumnsPercentagesDistribution(webFormPart);

                default:
                    throw new WebPanelDesignerException(string.Format("Cannot get web form for content distribution {0}", this.ContentDistribution));
            }            
        }

        /// <summary>
        /// Items are stretched, and the table's control name comes from the MainColumnsTable id.
        /// Each ColumnNode child gets one cell in a single row, in child order; an empty node gives
        /// a row with no cells.
        /// </summary>
        private string GetWebFormForFlowDistribution(Jalnora.Genexus.Common.Parts.WebFormPart webFormPart)
        {
            StringBuilder stringBuilder = new StringBuilder();

            stringBuilder.Append(WebLayoutHelper.BeginFlexTable(this.GetControlNameFromId("MainColumnsTable"), (Theme == null) ? (string.Empty) : (Theme.ToString()), Genexus.Common.Properties.FlexClassThemeStyle.AlignItems_Enum.Stretch, null));
            stringBuilder.Append(WebLayoutHelper.BeginTableRow());

            foreach (ColumnNode column in this.Children.OfType<ColumnNode>())
            {
                stringBuilder.Append(WebLayoutHelper.BeginTableCell());
                stringBuilder.Append(column.GetAbstractWebForm(webFormPart));
                stringBuilder.Append(WebLayoutHelper.EndTableCell());
            }

            stringBuilder.Append(WebLayoutHelper.EndTableRow());
            stringBuilder.Append(WebLayoutHelper.EndTable());

            return stringBuilder.ToString();                
            
        }

        /// <summary>
        /// Uses the same one-row, one-cell-per-column layout as the flow branch. Only the opening
        /// differs: a responsive table driven by ResponsiveSizes.
        /// </summary>
        private string GetWebFormForColumnsPercentagesDistribution(Jalnora.Genexus.Common.Parts.WebFormPart webFormPart) 
        {
            StringBuilder stringBuilder = new StringBuilder();

            stringBuilder.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginResponsiveTable(this.ResponsiveSizes, this.GetControlNameFromId("MainColumnsTable"), (this.Theme == null) ? (string.Empty) : (this.Theme.ToString())));
            stringBuilder.Append(WebLayoutHelper.BeginTableRow());

            foreach (ColumnNode column in this.Children.OfType<ColumnNode>())
            {
                stringBuilder.Append(WebLayoutHelper.BeginTableCell());
                stringBuilder.Append(column.GetAbstractWebForm(webFormPart));
                stringBuilder.Append(WebLayoutHelper.EndTableCell());
            }

            stringBuilder.Append(WebLayoutHelper.EndTableRow());
            stringBuilder.Append(WebLayoutHelper.EndTable());

            return (stringBuilder.ToString());
        }        

        /// <summary>
        /// Returns a fixed help page id regardless of the node's state.
        /// </summary>
        public override int GetHelpPageId()
        {
            return 19923;
        }
    }
} 
