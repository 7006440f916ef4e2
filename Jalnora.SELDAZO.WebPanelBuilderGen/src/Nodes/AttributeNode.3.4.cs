/*
 * Builds the form markup for a designer node bound to one attribute. The output depends on where
 * the node sits: as a grid column it becomes a grid attribute with computed column classes, and
 * elsewhere it becomes a plain attribute, with optional left and right text controls around it.
 * GetWebForm produces the classic layout, and GetAbstractWebForm sends the work to the responsive
 * builders. Several lookups walk up to the enclosing grid and inspect its filters and orders
 * nodes. Those answers drive the column classes, the header script line and flags such as row
 * selection or aggregation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Report;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{

    // Each ControlDef and VariableDef pairs a key with a name pattern containing {InternalName},
    // so every generated control or variable name is specific to this node's internal name.
    [NodeDefinition("Attribute", false, "LanviRa.Resources.Icons, Attribute", typeof(Icons), InternalNameVisible = true, InternalNameReadonly = true,
        CaptionProperties = "Attribute", ImageProperties = "ElementRelativePosition: Visible:Required")]
    [ControlDef("Label", ControlType_Enum.Standard, ControlVisibilityType_Enum.AllTypes, "TextBlock_var_{InternalName}", true)]
    [ControlDef("GridSettingsContainer", ControlType_Enum.Standard, ControlVisibilityType_Enum.AllTypes, "{InternalName}_GridSettingsContainer", true)]
    [ControlDef("ColumnsFilterSection", ControlType_Enum.Standard, ControlVisibilityType_Enum.AllTypes, "{InternalName}_ColumnsFilterSection", true)]
    [ControlDef("ContextHelpImage", ControlType_Enum.Standard, ControlVisibilityType_Enum.AllTypes, "{InternalName}_att_ContextHelpImage", true)]
    [ControlDef("RunTimeSelectionTextBlock", ControlType_Enum.Standard, ControlVisibilityType_Enum.AllTypes, "RunTimeSelection_TextBlock_{InternalName}", true)]
    [ControlDef("RightText", ControlType_Enum.Standard, ControlVisibilityType_Enum.AllTypes, "{InternalName}_var_RightText", true)]
    [ControlDef("LeftText", ControlType_Enum.Standard, ControlVisibilityType_Enum.AllTypes, "{InternalName}_var_LeftText", true)]
    [ControlDef("TableContainer", ControlType_Enum.Standard, ControlVisibilityType_Enum.AllTypes, "Table_Container_{InternalName}", true)]
    [ControlDef("RequiredTextBlock", ControlType_Enum.Standard, ControlVisibilityType_Enum.AllTypes, "TextBlock_var_Required_{InternalName}", true)]
    [IconDef("NoSkipAttribute", "LanviRa.Resources.Icons, NoSkipAtt", typeof(Icons))]
    [IconDef("InvisibleAttribute", "LanviRa.Resources.Icons, InvisibleAtt", typeof(Icons))]

    [VariableDef("AggregationVariable", VariableVisibilityType_Enum.AllTypes, "Aggregation_{InternalName}", true)]
    [VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.AllTypes, "S_{InternalName}", true)]

    [VariableDef("GridKey", VariableVisibilityType_Enum.AllTypes, "GridKey_{InternalName}", true)]
    [VariableDef("IsVisibleVariable", VariableVisibilityType_Enum.AllTypes, "IsVisible_{InternalName}", true)]

    [VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.AllTypes, "SelectionSummary_{InternalName}", true)]

    public partial class AttributeNode : BaseDesignerNode, Common.IStandardGridDataColumn, IElementRelativePosition, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridAttributeNode, IGridItem, IGetAvailableConditionalColumnClasses, IGetCommands, IDataItem, ICustomizableColumn, Common.IStandardGridColumn
    {
        // Returns the classic web form markup, either a single grid attribute or an attribute with
        // its optional side texts, concatenated into one string.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetWebForm(WebFormPart webFormPart)
        {
            StringBuilder sb = new StringBuilder();

            Dictionary<string, object> propertiesForLayout;
            string formId;

            // A GridColumnsNode parent means the attribute is rendered as a grid column. Any other
            // parent renders it as an attributes-section field.
            if (Parent is GridColumnsNode)
            {
                propertiesForLayout = GetPropertiesForGridAttribute();
                // The column title only gets ordering classes when the grid has an order on this
                // attribute and the designer setting GenerateOrderOnColumnTitle is also on. If
                // either is false, the non-ordering class list is used.
                propertiesForLayout["ColumnClass"] = string.Join(" ", WebLayoutHelper.GetHTMLColumnClasses(ShouldGenerateOrderOnColumnTitle() && ((Jalnora.SELDAZO.ObjectDesigner.FormDesignerPart)GetEnvironment()).GetSettingsProperties<WebPanelDesignerSettings>().GenerateOrderOnColumnTitle));

                // The attribute name is resolved against the top-level KB object. A missing Theme
                // becomes an empty string rather than null.
                sb.Append(WebForm.GridAttribute(KBObjectUtility.GetAttributeName(Attribute, ((Jalnora.SELDAZO.ObjectDesigner.FormDesignerPart)GetEnvironment()).TopLevelKbObject), Theme?.ToString() ?? string.Empty,
                    Description, Visible, propertiesAttributes: propertiesForLayout));
            }
            else
            {
                formId = KBObjectUtility.GetAttributeName(Attribute, ((Jalnora.SELDAZO.ObjectDesigner.FormDesignerPart)GetEnvironment()).TopLevelKbObject);
                propertiesForLayout = GetPropertiesForAttributesSectionAttribute();

                // Left text is appended before the attribute and right text after it, so the
                // markup order sets their visual position. Each text gets its own
                // "{QualifiedName}_att_..." identifier.
                if (!string.IsNullOrEmpty(LeftText))
                {
                    sb.Append(WebForm.Attribute(string.Format("{0}_att_LeftText", QualifiedName), LeftTextTheme?.ToString() ?? string.Empty, LeftText));
                }

                sb.Append(WebForm.Attribute(formId, Theme?.ToString() ?? string.Empty, propertiesAttributes: propertiesForLayout));

                if (!string.IsNullOrEmpty(RightText))
                {
                    sb.Append(WebForm.Attribute(string.Format("{0}_att_RightText", QualifiedName), RightTextTheme?.ToString() ?? string.Empty, RightText));
                }
            }

            return sb.ToString();
        }


        // Responsive entry point. Grid columns ignore labelPosition and labelWidth, which only
        // reach the attributes-section path.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetAbstractWebForm(WebFormPart webFormPart, string labelPosition, string labelWidth)
        {
            if (Parent is GridColumnsNode)
            {
                return GetResponsiveWebFormGrid();
            }
            else
            {
                return GetResponsiveWebFormAttributesSection(labelPosition, labelWidth);
            }
        }

        // Delegates with null label position and width, leaving any label defaults to
        // SetLabelPositionProperty.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            return GetAbstractWebForm(webFormPart, null, null);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetResponsiveWebFormAttributesSection(string labelPosition, string labelWidth)
        {
            var attributes = GetPropertiesForAttributesSectionAttribute();
            // Merges the label position and width into the same properties dictionary that is
            // handed to the layout helper.
            WebFormHelper.SetLabelPositionProperty(labelPosition, labelWidth, attributes);
            return WebLayoutHelper.Attribute(KBObjectUtility.GetAttributeName(Attribute, ((Jalnora.SELDAZO.ObjectDesigner.FormDesignerPart)GetEnvironment()).TopLevelKbObject), Theme?.ToString() ?? string.Empty, Description, propertiesAttributes: attributes);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetResponsiveWebFormGrid()
        {
            Dictionary<string, object> propertiesForGrid = GetPropertiesForGridAttribute();

            // Responsive column classes combine the grid's line-break rule, the order-on-title
            // decision and the four ShowIn size flags, joined with single spaces.
            propertiesForGrid["ColumnClass"] = String.Join(" ", WebLayoutHelper.GetResponsiveColumnClasses(GetParent<GridNode>().LineBreak.ToString(), ShouldGenerateOrderOnColumnTitle() && ((Jalnora.SELDAZO.ObjectDesigner.FormDesignerPart)GetEnvironment()).GetSettingsProperties<WebPanelDesignerSettings>().GenerateOrderOnColumnTitle, ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge));

            // ColVisible carries the node's Visible value into the grid column properties.
            propertiesForGrid["ColVisible"] = Visible;

            return WebLayoutHelper.SimpleGridAttribute(KBObjectUtility.GetAttributeName(Attribute, ((Jalnora.SELDAZO.ObjectDesigner.FormDesignerPart)GetEnvironment()).TopLevelKbObject), Theme?.ToString() ?? string.Empty, Description, null, propertiesForGrid);
        }

        // Searches every descendant Variable element under the grid's FiltersNode for one linked
        // to this attribute and shown in the detailed section. Null-conditionals turn a missing
        // grid or filters node into null, so the result is false rather than an exception.
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal bool DetailedSectionFilterExistsForAttribute()
        {
            return (GetParent<BaseGridNode>()?.GetChildByType<FiltersNode>()?
                .SelectElements<VariableNode>(".//Variable")
                .FirstOrDefault(v => AreEquals(v.Link, Attribute) && v.DisplayIn == FilterDisplayIn_Enum.DetailedSection)) != null;
        }

        // Same search as the detailed-section check, but matches filters displayed in the column
        // itself.
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal bool ColumnFilterExistsForAttribute()
        {
            return (GetParent<BaseGridNode>()?.GetChildByType<FiltersNode>()?
                .SelectElements(".//Variable")
                .FirstOrDefault(v => AreEquals((v as VariableNode).Link, Attribute) &&
                                     (v as VariableNode).DisplayIn == FilterDisplayIn_Enum.Column)) != null;
        }

        // Only direct SimpleOrderNode children of the OrdersNode are checked, matched by
        // OrderTarget against this attribute.
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal bool OrderExistsForAttribute()
        {
            return (GetParent<BaseGridNode>()?.GetChildByType<OrdersNode>()?.GetChildrenByType<SimpleOrderNode>()
                .FirstOrDefault(s => AreEquals(s.OrderTarget, Attribute))) != null;
        }

        // Ordering on the column title is offered only inside a GridNode whose line break is not
        // WhenNewRow. Any other grid type, or no grid at all, yields false.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool ShouldGenerateOrderOnColumnTitle()
        {
            GridNode gridNode = GetParent<GridNode>();
            if (gridNode != null && gridNode.LineBreak != LineBreakRules_Enum.WhenNewRow)
            {
                return OrderExistsForAttribute();
            }

            return false;
        }

        // Contributes no variables, so callers collecting variables from all nodes get an empty
        // sequence here.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
            yield break;
        }

        public string DescriptionLayout
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return (string)GetPropertyValue("DescriptionLayout"); }
        }

        // True only when the nearest MultipleSelectionNode ancestor has a grid child whose
        // GridAttributes list contains this exact node.
        private bool IsMultirowGridData
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                MultipleSelectionNode multipleSel = GetParentOfType<MultipleSelectionNode>(this);
                if (multipleSel != null)
                {
                    BaseGridNode grid = multipleSel.GetChildByType<BaseGridNode>();
                    if (grid != null)
                    {
                        return grid.GridAttributes.Contains(this);
                    }
                }
                return false;
            }
        }

        // The grid key is only needed when this node is one of the grid's attributes and the grid
        // loads linked concepts incrementally.
        internal bool NeedShowGridKey
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                BaseGridNode grid = GetParent<BaseGridNode>();
                if (grid != null && grid.GridAttributes.Contains(this))
                {
                    return grid.IncrementalLinkedConceptsLoad;
                }

                return false;
            }
        }

        public string GridKeyVariableName
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return (string)GetControlPropertyValue("GridKey"); }
        }

        public string AggregationVariableName
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return (string)GetControlPropertyValue("AggregationVariable"); }
        }

        // Aggregation applies only to numeric attributes used as grid columns. For example, a
        // character attribute with IncludeAggregation set still returns No, as does a numeric
        // attribute outside a GridColumnsNode.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public IncludeAggregation_Enum GetEffectiveIncludeAggregation()
        {
            // A null Attribute, or one that does not resolve to an attribute object, gives a null
            // DBType, which fails the NUMERIC comparison.
            if (Parent is GridColumnsNode && (Attribute?.GetKBObject(Model) as Jalnora.Genexus.Common.Objects.Attribute)?.DBType == eDBType.NUMERIC)
            {
                return IncludeAggregation;
            }

            return IncludeAggregation_Enum.No;
        }

        public string GridRowSelectionVariableName
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return (string)GetControlPropertyValue("RowSelectionVariable"); }
        }

        public string SelectionSummaryVariableName
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return (string)GetControlPropertyValue("SelectionSummaryVariable"); }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Dictionary<string, object> GetPropertiesForGridControl()
        {
            return GetPropertiesForGridAttribute();
        }

        // A row selection variable is generated for non-key attributes that belong to a
        // row-selectable grid. Key attributes return false because they already identify the row.
        public bool GenerateRowSelectionVariable
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                BaseGridNode gridNode = GetParent<BaseGridNode>();
                if (gridNode != null && gridNode.GridAttributes.Contains(this) && gridNode is IRowSelectableWithChild)
                {
                    return !KBObjectUtility.AttributeIsKeyAttribute(Attribute, ((Jalnora.SELDAZO.ObjectDesigner.FormDesignerPart)GetEnvironment()).TopLevelKbObject);
                }
                return false;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool NeedsIsVisibleVariable()
        {
            // The IsVisible variable is considered only for a GridNode with typical filters that
            // link query members, and only when runtime column selection is allowed. The final
            // decision is left to IsNeededIsVisibleVariable.
            GridNode gridNode = GetParent<GridNode>();
            if (gridNode != null)
            {
                if (gridNode.HasTypicalFilterWithLinkingQMembers() && AllowRuntimeColumnSelection)
                {
                    return IsNeededIsVisibleVariable(gridNode);
                }
            }
            return false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool IsSelectedKey()
        {
            return SelectedKey;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetColumnFiltersSectionControlName()
        {
            return (string)GetControlPropertyValue("ColumnsFilterSection");
        }

        // Writes one script line that assigns the header class of this attribute's column, using
        // classic or responsive class lists depending on the root form's generator.
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void AppendColumnHeaderInitialization(StringBuilder sb)
        {
            string headerClassRef = KBObjectUtility.GetAttributeName(Attribute, ((Jalnora.SELDAZO.ObjectDesigner.FormDesignerPart)GetEnvironment()).TopLevelKbObject);
            List<string> classes;
            WebFormNode webFormNode = ((Jalnora.SELDAZO.ObjectDesigner.FormDesignerPart)GetEnvironment()).RootNode as WebFormNode;
            if (webFormNode.WebFormGenerator != WebFormGenerators_Enum.Responsive)
            {
                classes =
                    WebLayoutHelper.GetHTMLColumnClasses(ShouldGenerateOrderOnColumnTitle() && ((Jalnora.SELDAZO.ObjectDesigner.FormDesignerPart)GetEnvironment()).GetSettingsProperties<WebPanelDesignerSettings>().GenerateOrderOnColumnTitle);
            }
            else
            {
                // The responsive branch passes ShouldGenerateOrderOnColumnTitle() on its own,
                // without combining it with the GenerateOrderOnColumnTitle setting.
                classes =
                    WebLayoutHelper.GetResponsiveColumnClasses(GetParent<GridNode>().LineBreak.ToString(), ShouldGenerateOrderOnColumnTitle(),
                        ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);
            }
            // Each class is quoted as a bang-prefixed literal and joined with a literal space. For
            // classes A and B this produces !"A" + !" " + !"B", so the expression evaluates to "A
            // B".
            string classValues = string.Join(" + !\" \" + ", classes.Select(c => "!\"" + c + "\"").ToArray());
            // The line takes the form Name.ColumnHeaderClass = followed by the joined expression.
            sb.AppendLine(string.Concat(headerClassRef, ".ColumnHeaderClass = ", classValues));
        }
    }
}
