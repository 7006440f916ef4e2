/*
 * Builds the generated output for one attribute node in a form designer tree, where the node sits
 * either as a grid column (its parent is a GridColumnsNode) or as a field in an attributes
 * section. GetWebForm produces classic markup and GetAbstractWebForm produces responsive markup,
 * and both branch on that parent check. The filter and order lookups inspect sibling FiltersNode
 * and OrdersNode children of the enclosing grid, which decides whether a column title gets
 * ordering classes. GetVariables and the name properties resolve variables declared by the
 * VariableDef attributes through their keys, such as "GridKey", and
 * AppendColumnHeaderInitialization writes a ColumnHeaderClass assignment line into a
 * StringBuilder.
 */
using System;
using System.Linq;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Properties;
using Artech.Genexus.Common.Types;
using Jalnora.SELDAZO.GridOperations.UI;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using System.Collections.Generic;
using System.Text;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Layouts;
using Jalnora.SELDAZO.WebPanelBuilderGen.Common.Response;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.ConditionalValues;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Helpers;
using RefreshMode_Enum = Jalnora.SELDAZO.GridOperations.UI.RefreshMode_Enum;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Attribute = Artech.Genexus.Common.Objects.Attribute;
using Jalnora.SELDAZO.TabsUtilities.UI;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.Common.Report;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Nodes.Properties;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Each ControlDef pairs a key with a control name pattern built from InternalName, and the
    // keys are what lookups such as GetColumnFiltersSectionControlName pass, so renaming a key
    // here breaks that lookup.
    [ControlDef("Label", ControlType_Enum.Standard, ControlVisibilityType_Enum.Visible, "TextBlock_var_{InternalName}", true)]
    [ControlDef("GridSettingsContainer", ControlType_Enum.Standard, ControlVisibilityType_Enum.Visible, "{InternalName}_GridSettingsContainer", true)]
    [ControlDef("ColumnsFilterSection", ControlType_Enum.Standard, ControlVisibilityType_Enum.Visible, "{InternalName}_ColumnsFilterSection", true)]
    [ControlDef("ContextHelpImage", ControlType_Enum.Standard, ControlVisibilityType_Enum.Visible, "{InternalName}_att_ContextHelpImage", true)]
    [ControlDef("RunTimeSelectionTextBlock", ControlType_Enum.Standard, ControlVisibilityType_Enum.Visible, "RunTimeSelection_TextBlock_{InternalName}", true)]
    [ControlDef("RightText", ControlType_Enum.Standard, ControlVisibilityType_Enum.Visible, "{InternalName}_var_RightText", true)]
    [ControlDef("LeftText", ControlType_Enum.Standard, ControlVisibilityType_Enum.Visible, "{InternalName}_var_LeftText", true)]
    [ControlDef("TableContainer", ControlType_Enum.Standard, ControlVisibilityType_Enum.Visible, "Table_Container_{InternalName}", true)]
    [ControlDef("RequiredTextBlock", ControlType_Enum.Standard, ControlVisibilityType_Enum.Visible, "TextBlock_var_Required_{InternalName}", true)]
    [VariableDef("AggregationVariable", VariableVisibilityType_Enum.Visible, "Aggregation_{InternalName}", true)]
    [VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Visible, "S_{InternalName}", true)]
    [VariableDef("GridKey", VariableVisibilityType_Enum.Visible, "GridKey_{InternalName}", true)]
    [VariableDef("IsVisibleVariable", VariableVisibilityType_Enum.Visible, "IsVisible_{InternalName}", true)]
    [VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Visible, "SelectionSummary_{InternalName}", true)]

    [NodeDefinition("Attribute", false, "LanviRa.Resources.Icons, Attribute", typeof(LanviRa.Resources.Icons),
        InternalNameVisible = true,
        InternalNameReadonly = true,
        CaptionProperties = "Attribute",
        ImageProperties = "ElementRelativePosition: Visible:Required")]
    [IconDef("NoSkipAttribute", "LanviRa.Resources.Icons, NoSkipAtt", typeof(LanviRa.Resources.Icons))]
    [IconDef("InvisibleAttribute", "LanviRa.Resources.Icons, InvisibleAtt", typeof(LanviRa.Resources.Icons))]
    public partial class AttributeNode : BaseDesignerNode,
        IElementRelativePosition,
        IWebFormGenerator,
        IAbstractWebFormGenerator,
        INodeIsVisibleProperty,
        INodeGetDefaultValue,
        IVariablesGenerator,
        IGridAttributeNode,
        IGridItem,
        IGetAvailableConditionalColumnClasses,
        IGetCommands,
        IDataItem,
        ICustomizableColumn,
        IStandardGridDataColumn,
        IStandardGridColumn
    {
        // Produces the classic markup for the attribute, and a grid column yields only the grid
        // attribute element with its computed column classes.
        public string GetWebForm(WebFormPart webFormPart)
        {
            StringBuilder sb = new StringBuilder();
            Dictionary<string, object> propertiesValue;
            string columnFormattedName;

            // This branch returns early, so LeftText and RightText are never emitted for a grid
            // column, only for an attributes section field.
            if (GetParent() is GridColumnsNode)
            {
                propertiesValue = GetPropertiesForGridAttribute();
                // ColumnClass replaces any value GetPropertiesForGridAttribute set, and ordering
                // classes are requested only when the column can be sorted and the designer
                // setting UseColumnOrderingColumnTitleHyperlink is also on.
                propertiesValue["ColumnClass"] = string.Join(" ", WebLayoutHelper.GetHTMLColumnClasses(ShouldGenerateOrderOnColumnTitle() && GetParent<FormDesignerPart>().GetSettingsProperties<WebPanelDesignerSettings>().UseColumnOrderingColumnTitleHyperlink));
                sb.Append(WebForm.GridAttribute(
                    name: Attribute.Get(GetParent<FormDesignerPart>()),
                    theme: (Theme != null ? Theme.ToString() : string.Empty),
                    description: Description,
                    visible: Visible,
                    properties: propertiesValue));
                return sb.ToString();
            }

            // The attribute name is resolved against the containing FormDesignerPart before any
            // markup is appended, because both the attribute element and the side texts depend on
            // the node's context.
            columnFormattedName = Attribute.Get(GetParent<FormDesignerPart>());
            propertiesValue = GetPropertiesForAttributesSectionAttribute();

            // The left text is appended first so that it precedes the attribute in the output, and
            // an empty or null LeftText emits nothing.
            if (!string.IsNullOrEmpty(LeftText))
            {
                sb.Append(WebForm.ControlVar(
                    name: String.Format("{0}_att_LeftText", InternalName),
                    theme: (LeftTextTheme != null ? LeftTextTheme.ToString() : string.Empty),
                    text: LeftText));
            }

            #region Attribute Node

            // A null Theme becomes an empty string, so the attribute element always receives a
            // theme argument.
            sb.Append(WebForm.Attribute(
                name: columnFormattedName,
                theme: (Theme != null ? Theme.ToString() : string.Empty),
                properties: propertiesValue));

            #endregion

            // Appended after the attribute so that the right text follows it, and it is skipped
            // when RightText is null or empty.
            if (!string.IsNullOrEmpty(RightText))
                sb.Append(WebForm.ControlVar(
                    name: string.Format("{0}_att_RightText", InternalName),
                    theme: (RightTextTheme != null ? RightTextTheme.ToString() : string.Empty),
                    text: RightText));

            return sb.ToString();
        }

        // Chooses the responsive markup by parent, and labelPosition and labelWidth only reach the
        // attributes section branch because grid columns have no per field label.
        public string GetAbstractWebForm(WebFormPart webFormPart, string labelPosition, string labelWidth)
        {
            if (GetParent() is GridColumnsNode)
            {
                return GetResponsiveWebFormGrid();
            }
            else
            {
                return GetResponsiveWebFormAttributesSection(labelPosition, labelWidth);
            }
        }

        // Passing null for both label arguments lets SetLabelPositionProperty receive no explicit
        // label settings.
        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            return GetAbstractWebForm(webFormPart, null, null);
        }

        /// <summary>
        /// Returns the WebForm associated to the attribute (only the attribute and not the whole table/grid)
        /// </summary>
        /// <returns></returns>
        private string GetResponsiveWebFormAttributesSection(string labelPosition, string labelWidth)
        {
            Dictionary<string, object> properties = GetPropertiesForAttributesSectionAttribute();

            // The label settings are written into the same dictionary that is then handed to
            // WebLayoutHelper.Attribute, so this call must come before building the markup.
            WebFormHelper.SetLabelPositionProperty(labelPosition, labelWidth, properties);
            return WebLayoutHelper.Attribute(
                name: Attribute.Get(GetParent<FormDesignerPart>()),
                theme: Theme != null ? Theme.ToString() : string.Empty,
                description: Description,
                properties: properties);
        }

        private string GetResponsiveWebFormGrid()
        {
            Dictionary<string, object> properties;
            properties = GetPropertiesForGridAttribute();
            // Responsive classes also depend on the enclosing GridNode and the four ShowIn flags,
            // which control in which screen size classes the column appears.
            properties["ColumnClass"] = string.Join(" ",
                WebLayoutHelper.GetResponsiveColumnClasses(
                    GetParent<GridNode>(),
                    this,
                    ShouldGenerateOrderOnColumnTitle() && GetParent<FormDesignerPart>().GetSettingsProperties<WebPanelDesignerSettings>().UseColumnOrderingColumnTitleHyperlink,
                    ShowInExtraSmall,
                    ShowInSmall,
                    ShowInMedium,
                    ShowInLarge));

            // In responsive output visibility travels as the ColVisible property, whereas the
            // classic path passes Visible as a separate argument.
            properties["ColVisible"] = Visible;

            return WebLayoutHelper.SimpleGridAttribute(
                name: Attribute.Get(GetParent<FormDesignerPart>()),
                theme: Theme != null ? Theme.ToString() : string.Empty,
                description: Description,
                properties: properties);
        }

        /// <summary>
        /// Indicate if DetailedSectionFilter exists for attribute.
        /// </summary>
        /// <returns>True if DetailedSectionFilter exists that represent attribute,false otherwise</returns>
        internal bool DetailedSectionFilterExistsForAttribute()
        {
            // Without an enclosing grid or a filters child there can be no filter, so both missing
            // cases return false rather than throwing.
            BaseGridNode grid = this.GetParent<BaseGridNode>();
            if (grid == null) return false;

            FiltersNode filters = grid.GetChildByType<FiltersNode>();
            if (filters == null) return false;

            // The ".//Variable" selection looks at variables at any depth below the filters node,
            // and the match is case insensitive, so an attribute "CustomerId" matches a filter
            // variable whose derived attribute name is "customerid", but only if that filter is
            // shown in the detailed section.
            VariableNode filterVariable =
                filters.SelectElements<VariableNode>(".//Variable").FirstOrDefault(
                    v =>
                        String.Equals(v.GetAttributeNameFromFilterVariableName(), Attribute, StringComparison.OrdinalIgnoreCase) &&
                        v.FilterDisplayIn == FilterDisplayIn_Enum.DetailedSection);

            return filterVariable != null;

        }

        /// <summary>
        /// Indicate if Filter exists for attribute.
        /// </summary>
        /// <returns>True if Filter exists that represent attribute,false otherwise</returns>
        internal bool ColumnFilterExistsForAttribute()
        {
            // Same walk as the detailed section check, but it matches filters shown in the columns
            // filter section.
            BaseGridNode grid = this.GetParent<BaseGridNode>();
            if (grid == null) return false;

            FiltersNode filters = grid.GetChildByType<FiltersNode>();
            if (filters == null) return false;

            // Elements come back untyped here and are cast to VariableNode inside the predicate,
            // so a non VariableNode element gives a null reference in that predicate.
            Object filterVariable =
                filters.SelectElements(".//Variable").FirstOrDefault(
                    v =>
                        String.Equals((v as VariableNode).GetAttributeNameFromFilterVariableName(), Attribute, StringComparison.OrdinalIgnoreCase) &&
                        (v as VariableNode).FilterDisplayIn == FilterDisplayIn_Enum.ColumnsFilterSection);

            return filterVariable != null;

        }

        /// <summary>
        /// Indicates if an Order exists for this attribute
        /// </summary>
        /// <returns>true if an Order exists for the attribute, false otherwise</returns>
        internal bool OrderExistsForAttribute()
        {
            // Ordering exists only when the grid has an OrdersNode child holding a SimpleOrderNode
            // whose Attribute equals this node's Attribute, ignoring case.
            BaseGridNode grid = this.GetParent<BaseGridNode>();
            if (grid == null) return false;

            var orders = grid.GetChildByType<OrdersNode>();
            if (orders == null) return false;

            // Only direct SimpleOrderNode children are searched, not nested order nodes.
            SimpleOrderNode simpleOrder = orders.GetChildrenByType<SimpleOrderNode>().FirstOrDefault(s => String.Equals(s.Attribute, Attribute, StringComparison.OrdinalIgnoreCase));
            return simpleOrder != null;

        }

        // Title ordering needs a GridNode with AllowColumnSorting plus a matching simple order, so
        // a BaseGridNode that is not a GridNode always gives false.
        private bool ShouldGenerateOrderOnColumnTitle()
        {
            var gridNode = this.GetParent<GridNode>();

            if (gridNode != null && gridNode.AllowColumnSorting)
            {
                return OrderExistsForAttribute();
            }
            return false;
        }

        #region IVariablesGenerator Members

        // Yields the form variables this node needs, in a fixed order: data item variables first,
        // then aggregation, grid key, row selection and selection summary.
        public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
            // The data item variable is yielded whenever it is configured.
            // The IsVisible variable is added only if a visible variable is configured and its child node is found.
            if (DataItemVariable != null)
            {
                yield return this.GetFormVariable(DataItemVariable, null, true);
                // The visible variable is looked up only when DataItemVariable is set, and a
                // configured name with no matching child yields nothing.
                SpecialVariableNode isVisibleVariable = VisibleVariable != null ? this.GetChild<SpecialVariableNode>(VisibleVariable) : null;
                if (isVisibleVariable != null)
                {
                    // The variable should not be local so that it can be used in a response
                    yield return isVisibleVariable.GetFormVariable(@local: false, readonlyVar: false);
                }
            }
            // DataItemVariables is handled independently of DataItemVariable, so a node can yield
            // both the single variable and the list.
            if (DataItemVariables != null)
            {
                foreach (var dataItemVariable in DataItemVariables)
                {
                    yield return this.GetFormVariable(dataItemVariable, null, true);
                }
            }

            // Both an aggregation variable name and a formula are required, and the variable
            // itself is read from the child SpecialVariableNode with that name.
            if (!String.IsNullOrEmpty(AggregationVariableName) && !String.IsNullOrEmpty(AggregationFormula ))
            { 
                SpecialVariableNode aggregationVar = this.GetChild<SpecialVariableNode>(AggregationVariableName);
                yield return aggregationVar.GetFormVariable();
            }

            // Each of these names is non-empty only when GetExistingVariableName finds the
            // declared variable, which keeps the child lookup tied to the VariableDef keys above.
            if (!String.IsNullOrEmpty(GridKeyVariableName))
            {
                SpecialVariableNode gridKeyVariable = GetChild<SpecialVariableNode>(GridKeyVariableName);
                yield return gridKeyVariable.GetFormVariable();
            }
            
            if (!String.IsNullOrEmpty(GridRowSelectionVariableName))
            {
                SpecialVariableNode rowSelectionVariable = GetChild<SpecialVariableNode>(GridRowSelectionVariableName);
                yield return rowSelectionVariable.GetFormVariable();
            }

            if (!String.IsNullOrEmpty(SelectionSummaryVariableName))
            {
                SpecialVariableNode selectionSummaryVariable = GetChild<SpecialVariableNode>(SelectionSummaryVariableName);
                yield return selectionSummaryVariable.GetFormVariable();
            }
        }
        #endregion

        #region IGridAttributeNode Members

        // The explicit cast means a stored description value that is not a string throws
        // InvalidCastException instead of returning null.
        public string DescriptionLayout
        {
            get
            {
                return (string) DescriptionNode.GetValue();
            }
        }

        // True only when the nearest MultipleSelectionNode has a grid child whose GridAttributes
        // includes this node, and any missing link in that chain gives false through the null
        // conditional operators.
        private bool IsMultirowGridData
        {
            get
            {
                MultipleSelectionNode multipleSelectionNode = GetParentOfType<MultipleSelectionNode>(this);
                BaseGridNode gridRootParent = multipleSelectionNode?.GetChildByType<BaseGridNode>();
                return gridRootParent?.GridAttributes.Contains(this) ?? false;
            }
        }

        // The grid key is shown only for attributes that are direct grid attributes of a grid that
        // also shows its actions column.
        internal bool NeedShowGridKey
        {
            get
            {
                var gridNode = GetParent<BaseGridNode>();

                if (gridNode == null)
                {
                    return false;
                }
                return gridNode.GridAttributes.Contains(this) && gridNode.ShowActionsColumn;
            }
        }

        // The string passed here must match the VariableDef key "GridKey", and the same rule holds
        // for the aggregation, row selection and selection summary properties.
        public string GridKeyVariableName
        {
            get
            {
                return GetExistingVariableName("GridKey");
            }
        }

        public string AggregationVariableName
        {
            get
            {
                return GetExistingVariableName("AggregationVariable");
            }
        }

        // Aggregation applies only to grid columns whose resolved attribute is numeric, so a
        // character attribute with IncludeAggregation set still yields DoNotInclude, as does an
        // attribute that cannot be resolved.
        public IncludeAggregation_Enum GetEffectiveIncludeAggregation()
        {
            if (!(GetParent() is GridColumnsNode) || !(Attribute?.GetObject(GetParent<FormDesignerPart>()) is Jalnora.Genexus.Common.Objects.Attribute att) || att.Type != eDBType.NUMERIC)
            {
                return IncludeAggregation_Enum.DoNotInclude;
            }
            return IncludeAggregation;
        }

        public string GridRowSelectionVariableName
        {
            get
            {
                return GetExistingVariableName("RowSelectionVariable");
            }
        }

        public string SelectionSummaryVariableName
        {
            get
            {
                return GetExistingVariableName("SelectionSummaryVariable");
            }
        }

        // Grid controls reuse the same property dictionary as grid attributes.
        public Dictionary<string, object> GetPropertiesForGridControl()
        {
            return GetPropertiesForGridAttribute();
        }

        // A row selection variable is considered only for a multirow grid that lists this node
        // among its grid attributes, and the final decision is delegated to
        // GridAttributeHandlerHelper.
        public bool GenerateRowSelectionVariable
        {
            get
            {
                BaseGridNode grid = GetParent<BaseGridNode>();
                if (grid != null && grid.IsMultirow() && grid.GridAttributes.Contains(this))
                {
                    return new GridAttributeHandlerHelper().CalculateGenerateRowSelectionVariable(grid);
                }
                return false;
            }
        }

        // An IsVisible variable is needed only when this column allows runtime column selection
        // and the enclosing GridNode itself needs runtime selection columns.
        private bool NeedsIsVisibleVariable()
        {
            GridNode gridNode = GetParent<GridNode>();
            if (gridNode != null && AllowRuntimeColumnSelection)
            { 
                return gridNode.NeedsRunTimeSelectionColumns();
            }
            return false;
        }

        public bool IsSelectedKey()
        {
            return SelectedKey;
        }

        // The key must match the ColumnsFilterSection ControlDef declared on the class.
        public string GetColumnFiltersSectionControlName()
        {
            return GetExistingControlName("ColumnsFilterSection");
        }

        // Writes one generated code line that assigns the column header classes to the resolved
        // attribute name.
        internal void AppendColumnHeaderInitialization(StringBuilder sb)
        {
            var attribute = Attribute.Get(GetParent<FormDesignerPart>());
            List<string> columnClasses;
            // Non responsive forms combine the order check with the designer setting, while the
            // responsive branch passes the order check alone together with the ShowIn flags.
            if ((GetParent<FormDesignerPart>().RootNode as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.Responsive)
            {
                columnClasses = WebLayoutHelper.GetHTMLColumnClasses(ShouldGenerateOrderOnColumnTitle() && GetParent<FormDesignerPart>().GetSettingsProperties<WebPanelDesignerSettings>().UseColumnOrderingColumnTitleHyperlink);
            }
            else
            {
                columnClasses = WebLayoutHelper.GetResponsiveColumnClasses(
                    GetParent<GridNode>(),
                    this,
                    ShouldGenerateOrderOnColumnTitle(),
                    ShowInExtraSmall,
                    ShowInSmall,
                    ShowInMedium,
                    ShowInLarge);
            }
            // Each class is wrapped in quotes and the quoted parts are joined, so classes A and B
            // produce the line Attr.ColumnHeaderClass = "A" + !" " + "B", and a single class
            // produces just "A".
            var headerClass = columnClasses.Select(x => $"\"{x}\"").ToArray();
            var replacement = string.Join(" + !\" \" + ", headerClass);

            sb.AppendLine($"{attribute}.ColumnHeaderClass = {replacement}");
        }
        #endregion
    }
}
