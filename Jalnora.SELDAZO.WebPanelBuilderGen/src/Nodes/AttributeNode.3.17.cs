/*
 * Represents one attribute placed in a web panel designer tree, usually as a grid column, and
 * produces what generation needs from it. GetResponsiveWebFormGrid builds the cell markup.
 * AppendColumnHeaderInitialization and AppendConditionalCellClassCode append generated source
 * lines that assign column classes. The private check ShouldGenerateOrderOnColumnTitle feeds the
 * order flag into all three class computations. Other members walk up to the parent grid, its
 * filters and orders, or an enclosing multiple selection node to decide which controls and layout
 * variables this column needs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.ComponentModel;

using Artech.Architecture.Common;
using Artech.Architecture.Common.Description;
using Artech.Architecture.Common.Properties;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common;
using Artech.Architecture.Common.Services;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Properties;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Artech.Genexus.Common;
using LanviRa.Resources;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    #region serialization
    // Each first argument is the key that GetControlName and GetVariableName below pass in; the
    // name patterns carry an {InternalName} placeholder.
    [ControlDef("RequiredTextBlock", ControlType_Enum.TextBox, ControlVisibilityType_Enum.Layout, "TextBlock_var_Required_{InternalName}", isDataBindable: true)]
    [ControlDef("RightText", ControlType_Enum.TextBox, ControlVisibilityType_Enum.Layout, "{InternalName}_var_RightText", isDataBindable: true)]
    [ControlDef("LeftText", ControlType_Enum.TextBox, ControlVisibilityType_Enum.Layout, "{InternalName}_var_LeftText", isDataBindable: true)]
    [ControlDef("RunTimeSelectionTextBlock", ControlType_Enum.TextBox, ControlVisibilityType_Enum.Layout, "RunTimeSelection_TextBlock_{InternalName}", isDataBindable: true)]
    [ControlDef("Label", ControlType_Enum.TextBox, ControlVisibilityType_Enum.Layout, "TextBlock_var_{InternalName}", isDataBindable: true)]
    [ControlDef("ContextHelpImage", ControlType_Enum.TextBox, ControlVisibilityType_Enum.Layout, "{InternalName}_att_ContextHelpImage", isDataBindable: true)]
    [ControlDef("ColumnsFilterSection", ControlType_Enum.TextBox, ControlVisibilityType_Enum.Layout, "{InternalName}_ColumnsFilterSection", isDataBindable: true)]
    [ControlDef("TableContainer", ControlType_Enum.TextBox, ControlVisibilityType_Enum.Layout, "Table_Container_{InternalName}", isDataBindable: true)]
    [ControlDef("GridSettingsContainer", ControlType_Enum.TextBox, ControlVisibilityType_Enum.Layout, "{InternalName}_GridSettingsContainer", isDataBindable: true)]
    [VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Layout, "SelectionSummary_{InternalName}", true)]
    [VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Layout, "S_{InternalName}", true)]
    [VariableDef("GridKey", VariableVisibilityType_Enum.Layout, "GridKey_{InternalName}", true)]
    [VariableDef("IsVisibleVariable", VariableVisibilityType_Enum.Layout, "IsVisible_{InternalName}", true)]
    [VariableDef("AggregationVariable", VariableVisibilityType_Enum.Layout, "Aggregation_{InternalName}", true)]
    [IconDef("InvisibleAttribute", "LanviRa.Resources.Icons, InvisibleAtt", typeof(Icons))]
    [IconDef("NoSkipAttribute", "LanviRa.Resources.Icons, NoSkipAtt", typeof(Icons))]
    [NodeDefinition("Attribute", false,
    "LanviRa.Resources.Icons, Attribute",
    typeof(Icons),
    InternalNameVisible = true,
    InternalNameReadonly = true,
    CaptionProperties = "Attribute",
    ImageProperties = "ElementRelativePosition: Visible:Required")]
    #endregion
    public partial class AttributeNode : BaseDesignerNode, IElementRelativePosition, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridAttributeNode, IGridItem, IGetAvailableConditionalColumnClasses, Jalnora.SELDAZO.ObjectDesigner.Commands.IGetCommands, Jalnora.SELDAZO.Common.Report.IDataItem, Jalnora.SELDAZO.Common.CommonGenerationHelpers.ICustomizableColumn, IStandardGridDataColumn, IStandardGridColumn
    {
        // Takes the base grid attribute properties and overwrites ColumnClass and ColVisible
        // before building the cell, so these two values always win over the base ones.
        private string GetResponsiveWebFormGrid()
        {
            Dictionary<string, object> cellCustomProperties = base.GetPropertiesForGridAttribute();
            // The responsive classes are joined with single spaces, so two classes A and B become
            // "A B". A GridNode parent is required here, because the result of
            // GetParent<GridNode>() is dereferenced without a check.
            cellCustomProperties["ColumnClass"] = string.Join(" ", Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.GetResponsiveColumnClasses(this.GetParent<GridNode>().GetWebFormNodeDesigned(this), this.ShouldGenerateOrderOnColumnTitle() && ((FormDesignerPart)this.CastObject<FormDesignerPart>()).GetSettingsProperties<WebPanelDesignerSettings>().WFInAdaptTranslations, this.ShowInExtraSmall, this.ShowInSmall, this.ShowInMedium, this.ShowInLarge).ToArray());
            cellCustomProperties["ColVisible"] = this.Visible;

            // A null Theme is passed on as an empty string.
            return Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.SimpleGridAttribute(this.Attribute.GetInternalName<AttributeNode>(base.CastObject()), (this.Theme != null) ? this.Theme.ToString() : string.Empty, this.Description, null, cellCustomProperties);
        }

        // Searches every Variable element under the grid's FiltersNode, not only its direct
        // children. If there is no grid or no FiltersNode, the null-conditional chain yields null,
        // and the method returns false.
        internal bool DetailedSectionFilterExistsForAttribute()
        {
            BaseGridNode grid = this.GetParent<BaseGridNode>();
            FiltersNode filters = grid?.GetChildByType<FiltersNode>();
            // A VariableNode whose FilterDisplayIn is null is treated as a detailed-section
            // filter, so filters with no display setting count here.
            return filters?.SelectElements(".//Variable").FirstOrDefault(v =>
            (v as VariableNode)?.Variable == this.Attribute && ((v as VariableNode)?.FilterDisplayIn ?? FilterDisplayIn_Enum.DetailedSection) == FilterDisplayIn_Enum.DetailedSection) != null;
        }

        // Unlike the detailed-section check, a null FilterDisplayIn never matches here; the filter
        // must be set to Column explicitly.
        internal bool ColumnFilterExistsForAttribute()
        {
            BaseGridNode grid = this.GetParent<BaseGridNode>();
            FiltersNode filters = grid?.GetChildByType<FiltersNode>();
            return filters?.SelectElements(".//Variable").FirstOrDefault(v =>
            (v as VariableNode)?.Variable == this.Attribute && (v as VariableNode)?.FilterDisplayIn == FilterDisplayIn_Enum.Column) != null;
        }

        // Returns true when a SimpleOrderNode under the grid's OrdersNode orders by this
        // attribute. It is false when there is no grid or no OrdersNode.
        internal bool OrderExistsForAttribute()
        {
            BaseGridNode grid = this.GetParent<BaseGridNode>();
            OrdersNode orders = grid?.GetChildByType<OrdersNode>();
            return orders?.GetChildrenByType<SimpleOrderNode>().FirstOrDefault(s => s.OrderByAttribute == this.Attribute) != null;
        }

        // True only for a grid whose designed web form node is WCG6_MobileV11WebFormNode and which
        // has an order on this attribute; any other designed node gives false.
        private bool ShouldGenerateOrderOnColumnTitle()
        {
            GridNode gridNode = this.GetParent<GridNode>();
            return gridNode != null &&
                gridNode.WebFormNodeDesigned is WCG6_MobileV11WebFormNode &&
                this.OrderExistsForAttribute();
        }

        public string DescriptionLayout => this.GetDescriptionLayout();

        // Looks through the enclosing MultipleSelectionNode to its grid, not through the immediate
        // parent, and checks that this node is one of that grid's attributes.
        private bool IsMultirowGridData
        {
            get
            {
                MultipleSelectionNode mulSelNode = BaseDesignerNode.GetParentOfType<MultipleSelectionNode>(this);
                if (mulSelNode != null)
                {
                    BaseGridNode baseGridNode = mulSelNode.GetChildByType<BaseGridNode>();
                    if (baseGridNode != null)
                    {
                        return baseGridNode.GridAttributes.Contains(this);
                    }
                }
                return false;
            }
        }

        // Both conditions must hold: this node is a column of its own parent grid, and it is also
        // a column of the grid inside an enclosing multiple selection node.
        internal bool NeedShowGridKey
        {
            get
            {
                BaseGridNode gridNode = GetParent<BaseGridNode>();
                if (gridNode != null && gridNode.GridAttributes.Contains(this))
                    return IsMultirowGridData;

                return false;
            }
        }
        // These names come from the VariableDef keys declared on the class.
        public string GridKeyVariableName => GetVariableName("GridKey");
        public string AggregationVariableName => GetVariableName("AggregationVariable");
        // A configured aggregation applies only when the attribute resolves in the KB to a numeric
        // Attribute and the parent found is a GridColumnsNode. For example, a character attribute
        // gives NotApply whatever IncludeAggregation holds.
        public IncludeAggregation_Enum GetEffectiveIncludeAggregation()
        {
            Jalnora.Genexus.Common.Objects.Attribute att = this.Attribute?.GetObject(this.GetKB()) as Jalnora.Genexus.Common.Objects.Attribute;
            if (att == null || att.TypeDescriptor.KBType != eDBType.NUMERIC || !(this.GetParent<NodeBase>() is GridColumnsNode))
                return IncludeAggregation_Enum.NotApply;

            return this.IncludeAggregation;
        }
        public string GridRowSelectionVariableName => GetVariableName("RowSelectionVariable");
        public string SelectionSummaryVariableName => GetVariableName("SelectionSummaryVariable");

        public Dictionary<string, object> GetPropertiesForGridControl()
        {
            return base.GetPropertiesForGridAttribute();
        }

        // Requires all of these: the node is a grid column, the grid allows runtime column
        // selection, and the attribute resolves to a KB Attribute that is not Boolean.
        public bool GenerateRowSelectionVariable
        {
            get
            {
                BaseGridNode gridNode = GetParent<BaseGridNode>();
                if (gridNode != null && gridNode.GridAttributes.Contains(this) 
                    && gridNode.AllowRuntimeColumnSelection && 
                    this.Attribute.GetObject(this.GetKB()) is Jalnora.Genexus.Common.Objects.Attribute att && 
                    att.TypeDescriptor.KBType != eDBType.BOOLEAN)
                    return true;
                return false;
            }
        }

        // Uses this node's own AllowRuntimeColumnSelection, not the grid's flag, and also needs
        // the grid to require a column selection toolbar.
        private bool NeedsIsVisibleVariable()
        {
            GridNode gridNode = this.GetParent<GridNode>();
            if (gridNode != null && this.AllowRuntimeColumnSelection && gridNode.NeedsColumnSelectionToolbar())
            {
                return true;
            }
            return false;
        }

        public bool IsSelectedKey()
        {
            return this.SelectedKey;
        }

        public string GetColumnFiltersSectionControlName()
        {
            return GetControlName("ColumnsFilterSection");
        }

        // Appends exactly one line that assigns ColumnHeaderClass on the column named by the
        // attribute's internal name.
        internal void AppendColumnHeaderInitialization(StringBuilder sb)
        {
            string columnHeaderControlName = this.Attribute.GetInternalName<AttributeNode>(base.CastObject());

            // A non-default WebFormGenerator selects the HTML class set, which uses only the order
            // flag. The default value selects the responsive set, which also uses the four ShowIn
            // size flags.
            List<string> columnClasses = this.GetParent<WebPanelNode>().WebFormGenerator != default(WebFormGenerators_Enum) ?
                    Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.GetHTMLColumnClasses(this.ShouldGenerateOrderOnColumnTitle() && ((FormDesignerPart)this.CastObject<FormDesignerPart>()).GetSettingsProperties<WebPanelDesignerSettings>().WFInAdaptTranslations) :
                    Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.GetResponsiveColumnClasses(this.GetParent<GridNode>().GetWebFormNodeDesigned(this), this.ShouldGenerateOrderOnColumnTitle() && ((FormDesignerPart)this.CastObject<FormDesignerPart>()).GetSettingsProperties<WebPanelDesignerSettings>().WFInAdaptTranslations, this.ShowInExtraSmall, this.ShowInSmall, this.ShowInMedium, this.ShowInLarge);

            // Each class becomes a text constant, and the constants are joined with + !" " + so
            // the generated code concatenates them at runtime with a space between. For classes X
            // and Y the right side is X' + !" " + Y', where X' and Y' are the AsTextConstant
            // outputs.
            string columnClass = string.Join(" + !\" \" + ", columnClasses.Select(str => str.AsTextConstant()).ToArray());

            sb.AppendLine($"{columnHeaderControlName}.ColumnHeaderClass = {columnClass}");
        }

        // Emits code that assigns ColumnClass for this column. With conditional classes it emits a
        // Do Case block; otherwise it emits a single assignment. rowClass is added only in the
        // Otherwise branch or in the plain assignment.
        public void AppendConditionalCellClassCode(StringBuilder sb, string rowClass)
        {
            string columnControlName = this.Attribute.GetInternalName<AttributeNode>(base.CastObject());
            // Class selection follows the same generator rule as AppendColumnHeaderInitialization.
            List<string> columnClasses = this.GetParent<WebPanelNode>().WebFormGenerator != default(WebFormGenerators_Enum) ?
                    Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.GetHTMLColumnClasses(this.ShouldGenerateOrderOnColumnTitle() && ((FormDesignerPart)this.CastObject<FormDesignerPart>()).GetSettingsProperties<WebPanelDesignerSettings>().WFInAdaptTranslations) :
                    Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.GetResponsiveColumnClasses(this.GetParent<GridNode>().GetWebFormNodeDesigned(this), this.ShouldGenerateOrderOnColumnTitle() && ((FormDesignerPart)this.CastObject<FormDesignerPart>()).GetSettingsProperties<WebPanelDesignerSettings>().WFInAdaptTranslations, this.ShowInExtraSmall, this.ShowInSmall, this.ShowInMedium, this.ShowInLarge);

            // A null ConditionalCellClasses and an empty condition list both fall through to the
            // plain assignment.
            if (this.ConditionalCellClasses != null && !this.ConditionalCellClasses.ConditionalClasses.IsEmpty())
            {
                // Joined before rowClass is appended, so the Case branches use the base classes
                // plus the entry's StyleClass and leave rowClass out.
                string columnClass = string.Join(" + !\" \" + ", columnClasses.Select(str => str.AsTextConstant()).ToArray());

                sb.AppendLine($"Do Case");

                // Each entry adds a Case line and an assignment line. With two entries the block
                // has seven lines: Do Case, two Case and assignment pairs, Otherwise with its
                // assignment, and EndCase.
                foreach (var entry in this.ConditionalCellClasses.ConditionalClasses)
                {
                    sb.AppendLine($"Case {entry.ExpressionWithBrackets}");
                    sb.AppendLine($"{columnControlName}.ColumnClass = {columnClass} + !\" \" + StyleClass:{entry.StyleClass}");
                }
                sb.AppendLine($"Otherwise");

                // rowClass is appended to the list itself, so it reaches only the Otherwise
                // assignment that is built after this point.
                if (!string.IsNullOrEmpty(rowClass))
                    columnClasses.Add(rowClass);

                string columnClass1 = string.Join(" + !\" \" + ", columnClasses.Select(str => str.AsTextConstant()).ToArray());
                sb.AppendLine($"{columnControlName}.ColumnClass = {columnClass1}");

                sb.AppendLine($"EndCase");
                // Returning here keeps the plain assignment below from being emitted after the
                // EndCase.
                return;
            }

            // A null or empty rowClass leaves the column classes unchanged.
            if (!string.IsNullOrEmpty(rowClass))
                columnClasses.Add(rowClass);

            string combinedColumnClass = string.Join(" + !\" \" + ", columnClasses.Select(str => str.AsTextConstant()).ToArray());
            sb.AppendLine($"{columnControlName}.ColumnClass = {combinedColumnClass}");
        }
    }
}
