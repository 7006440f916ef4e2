/*
 * Produces web-form markup for an attribute on a designer panel. Whether the parent is a
 * GridColumnsNode decides between grid-column output and attributes-section output. Both the
 * fixed-layout and the responsive ("abstract") paths start from shared property dictionaries. They
 * then add column classes that depend on whether the enclosing grid's OrdersNode holds an order on
 * this node's Attribute. Filter and order lookups climb to the nearest grid ancestor and search
 * its FiltersNode or OrdersNode for an entry matching the same attribute. The remaining members
 * expose generated variable names, decide which runtime variables are needed, and write a
 * column-header class assignment line.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Commands;

using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts;
using Attribute = Artech.Genexus.Common.Objects.Attribute;
using LanviRa.Resources;

using Artech.Genexus.Common.Helpers;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Helpers;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.Common.Helpers;
using System.ComponentModel;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // The first argument of each ControlDef and VariableDef is the key that GetControlName and
    // GetVariableName receive below, for example "ColumnsFilterSection" and "GridKey". The
    // template beside it holds an {InternalName} placeholder.
    [ControlDef("GridSettingsContainer", ControlType_Enum.OuterControl, ControlVisibilityType_Enum.RuntimeVisible, "{InternalName}_GridSettingsContainer", true)]
    [ControlDef("ColumnsFilterSection", ControlType_Enum.OuterControl, ControlVisibilityType_Enum.RuntimeVisible, "{InternalName}_ColumnsFilterSection", true)]
    [ControlDef("Label", ControlType_Enum.OuterControl, ControlVisibilityType_Enum.RuntimeVisible, "TextBlock_var_{InternalName}", true)]
    [ControlDef("TableContainer", ControlType_Enum.OuterControl, ControlVisibilityType_Enum.RuntimeVisible, @"Table_Container_{InternalName}", true)]
    [ControlDef("LeftText", ControlType_Enum.OuterControl, ControlVisibilityType_Enum.RuntimeVisible, @"{InternalName}_var_LeftText", true)]
    [ControlDef("RightText", ControlType_Enum.OuterControl, ControlVisibilityType_Enum.RuntimeVisible, @"{InternalName}_var_RightText", true)]
    [ControlDef("ContextHelpImage", ControlType_Enum.OuterControl, ControlVisibilityType_Enum.RuntimeVisible, @"{InternalName}_att_ContextHelpImage", true)]
    [ControlDef("RequiredTextBlock", ControlType_Enum.OuterControl, ControlVisibilityType_Enum.RuntimeVisible, @"TextBlock_var_Required_{InternalName}", true)]
    [ControlDef("RunTimeSelectionTextBlock", ControlType_Enum.OuterControl, ControlVisibilityType_Enum.RuntimeVisible, "RunTimeSelection_TextBlock_{InternalName}", true)]

    [VariableDef("IsVisibleVariable", VariableVisibilityType_Enum.RuntimeVisible, "IsVisible_{InternalName}", true)]
    [VariableDef("GridKey", VariableVisibilityType_Enum.RuntimeVisible, "GridKey_{InternalName}", true)]
    [VariableDef("AggregationVariable", VariableVisibilityType_Enum.RuntimeVisible, "Aggregation_{InternalName}", true)]
    [VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.RuntimeVisible, "SelectionSummary_{InternalName}", true)]
    [VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.RuntimeVisible, "S_{InternalName}", true)]

    [NodeDefinition("Attribute", false, "LanviRa.Resources.Icons, Attribute", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, CaptionProperties = "Attribute", ImageProperties = "ElementRelativePosition: Visible:Required", InternalNameReadonly = true)]

    [IconDef("NoSkipAttribute", "LanviRa.Resources.Icons, NoSkipAtt", typeof(LanviRa.Resources.Icons))]
    [IconDef("InvisibleAttribute", "LanviRa.Resources.Icons, InvisibleAtt", typeof(LanviRa.Resources.Icons))]
    public partial class AttributeNode : BaseDesignerNode, IElementRelativePosition, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue,
        IVariablesGenerator, IGridAttributeNode, IGridItem, IGetAvailableConditionalColumnClasses, IGetCommands, Jalnora.SELDAZO.Common.Report.IDataItem, ICustomizableColumn, IStandardGridDataColumn, IStandardGridColumn
    {
        #region WebFormBuilderGen Interfaces
        // Output is built by appending, so order matters: in the section branch the left text
        // comes first, then the attribute control, and the right text is appended last in both
        // branches.
        public string GetWebForm(WebFormPart webFormPart)
        {
            StringBuilder web = new StringBuilder();

            string attInternalName = GridAttribute;

            if (this.Parent is GridColumnsNode)
            {
                Dictionary<string, object> properties = this.GetPropertiesForGridAttribute();
                // This overwrites any ColumnClass already set by GetPropertiesForGridAttribute.
                // The order flag is true only when the grid has an order on this attribute and
                // IsOrderedByColumnTitle is also set.
                properties["ColumnClass"] = String.Join(" ", WebLayoutHelper.GetHTMLColumnClasses(this.ShouldGenerateOrderOnColumnTitle() && IsOrderedByColumnTitle));

                // A null Theme is passed as an empty string so that the markup helper always
                // receives a string.
                web.Append(WebForm.GridAttribute(attInternalName, Theme == null ? string.Empty : Theme.ToString(), this.Description, visible: this.Visible, properties: properties));
            }
            else
            {
                Dictionary<string, object> properties = this.GetPropertiesForAttributesSectionAttribute();

                // A LeftText whose ToString is empty is treated like a missing one, so no empty
                // text control is emitted.
                if (LeftText != null && !string.IsNullOrEmpty(LeftText.ToString()))
                {
                    // The companion control's name is derived from GridAttribute. For an attribute
                    // named CustomerName the name would be CustomerName_att_LeftText.
                    string leftTextInternalName = String.Format("{0}_att_LeftText", GridAttribute);
                    web.Append(WebForm.GridAttribute(leftTextInternalName, LeftTextTheme == null ? string.Empty : LeftTextTheme.ToString(), LeftText));
                }

                web.Append(WebForm.Attribute(attInternalName, Theme == null ? string.Empty : Theme.ToString(), properties: properties));
            }

            // The right text sits outside the if/else, so grid columns can carry a right text as
            // well.
            if (RightText != null && !string.IsNullOrEmpty(RightText.ToString()))
            {
                string rightTextInternalName = String.Format("{0}_att_RightText", GridAttribute);
                web.Append(WebForm.GridAttribute(rightTextInternalName, RightTextTheme == null ? string.Empty : RightTextTheme.ToString(), RightText));
            }

            return web.ToString();
        }
        #endregion

        #region Abstract WebFormBuilderGen Interfaces

        // Passing null for label position and width leaves SetLabelPositionProperty with nothing
        // explicit to apply.
        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            return this.GetAbstractWebForm(webFormPart, null, null);
        }

        // Uses the same parent test as GetWebForm, so both generators agree on whether the node is
        // a grid column.
        public string GetAbstractWebForm(WebFormPart webFormPart, string labelPosition, string labelWidth)
        {
            if (this.Parent is GridColumnsNode)
                return this.GetResponsiveWebFormGrid();
            else
                return this.GetResponsiveWebFormAttributesSection(labelPosition, labelWidth);
        }

        private string GetResponsiveWebFormAttributesSection(string labelPosition, string labelWidth)
        {
            Dictionary<string, object> properties = this.GetPropertiesForAttributesSectionAttribute();
            // Label settings are written into the same dictionary before rendering, so they travel
            // with the other attribute properties.
            WebFormHelper.SetLabelPositionProperty(labelPosition, labelWidth, properties);
            return WebLayoutHelper.Attribute(this.GridAttribute, this.Theme == null ? string.Empty : this.Theme.ToString(), this.Description, properties: properties);
        }

        private string GetResponsiveWebFormGrid()
        {
            Dictionary<string, object> properties = this.GetPropertiesForGridAttribute();
            // Unlike the fixed-layout path, visibility here is passed as a ColVisible property
            // rather than as a separate argument.
            properties["ColVisible"] = this.Visible;
            // The classes combine the grid's own classes for this column, the order-on-title flag
            // and the four screen-size visibility flags.
            properties["ColumnClass"] = String.Join(" ", WebLayoutHelper.GetResponsiveColumnClasses(this.GetParent<GridNode>().GetColumnClassesAsHTML(this), this.ShouldGenerateOrderOnColumnTitle() && IsOrderedByColumnTitle,
                                                                                                 this.ShowInExtraSmall, this.ShowInSmall, this.ShowInMedium, this.ShowInLarge));
            return WebLayoutHelper.SimpleGridAttribute(this.GridAttribute, this.Theme == null ? string.Empty : this.Theme.ToString(), this.Description, properties: properties);
        }

        #endregion
        #region filters
        // Returns true only when the nearest BaseGridNode has a FiltersNode containing, at any
        // depth, a Variable whose data item is this attribute and whose display location is
        // DetailedSection. A missing grid or filters node yields false.
        internal bool DetailedSectionFilterExistsForAttribute()
        {
            BaseGridNode gridNode = GetParent<BaseGridNode>();
            FiltersNode filtersNode = gridNode == null ? null : gridNode.GetChildByType<FiltersNode>();
            BaseDesignerNode detailedSectionFilterForCurrentAttribute =
                filtersNode == null ? null : filtersNode.
                                                   SelectElements(".//Variable").
                                                   FirstOrDefault(v => (v as VariableNode).DataItem.IsAttribute(this.Attribute) &&
                                                                       (v as VariableNode).FilterDisplayIn == FilterDisplayIn_Enum.DetailedSection);

            return detailedSectionFilterForCurrentAttribute != null;
        }
        // Same search as DetailedSectionFilterExistsForAttribute, except that it matches filters
        // shown in the Column location instead.
        internal bool ColumnFilterExistsForAttribute()
        {
            BaseGridNode gridNode = GetParent<BaseGridNode>();
            FiltersNode filtersNode = gridNode == null ? null : gridNode.GetChildByType<FiltersNode>();
            BaseDesignerNode detailedSectionFilterForCurrentAttribute =
                filtersNode == null ? null : filtersNode.
                                                   SelectElements(".//Variable").
                                                   FirstOrDefault(v => (v as VariableNode).DataItem.IsAttribute(this.Attribute) &&
                                                                       (v as VariableNode).FilterDisplayIn == FilterDisplayIn_Enum.Column);

            return detailedSectionFilterForCurrentAttribute != null;
        }
        #endregion
        #region order
        // Looks only at direct SimpleOrderNode children of the grid's OrdersNode. The first one
        // whose Attribute matches is enough to return true.
        internal bool OrderExistsForAttribute()
        {
            BaseGridNode gridNode = GetParent<BaseGridNode>();
            OrdersNode ordersNode = gridNode == null ? null : gridNode.GetChildByType<OrdersNode>();
            SimpleOrderNode orderForCurrentAttribute = ordersNode == null ? null : ordersNode.GetChildrenByType<SimpleOrderNode>().FirstOrDefault(s => s.Attribute.IsAttribute(this.Attribute));
            return orderForCurrentAttribute != null;
        }

        // Only a GridNode that is the parent or the grandparent counts. An attribute nested
        // deeper, or one under a non-GridNode grid, never gets order-on-title classes.
        private bool ShouldGenerateOrderOnColumnTitle()
        {
            var gridNode = this.Parent as GridNode;
            if(gridNode != null)
                return OrderExistsForAttribute();
            if (this.Parent.Parent is GridNode)
                return OrderExistsForAttribute();

            return false;
        }
        #endregion
        // Yields a single int variable, named after the attribute, when Controlled is set, and
        // nothing otherwise.
        public IEnumerable<FormVariable> GetVariables(VariablesPart varParts)
        {

            if(this.Controlled)
                yield return new FormVariable(this.GridAttribute, "int");
        }


        #region Properties
        public String DescriptionLayout
        {
            get
            {
                return WebForm.GetGridVariable(Attribute);
            }
        }

        // True only when a MultipleSelectionNode ancestor has a direct BaseGridNode child whose
        // GridAttributes include this very node. Reference membership is what Contains tests here.
        private bool IsMultirowGridData
        {
            get
            {
                var parent = Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode.GetParentOfType<MultipleSelectionNode>(this);
                if (parent != null)
                {
                    var gridNode = parent.GetChildByType<BaseGridNode>();
                    if (gridNode != null)
                        return gridNode.GridAttributes.Contains(this);
                }
                return false;
            }
        }
        // Requires both that the nearest grid lists this node in GridAttributes and that
        // SelectedKey is set. Without a grid ancestor it is false.
        internal bool NeedShowGridKey
        {
            get
            {
                BaseGridNode gridNode = GetParent<BaseGridNode>();
                if (gridNode != null)
                {
                    bool containsGridkey = gridNode.GridAttributes.Contains(this);
                    return gridNode != null && containsGridkey && IsSelectedKey();
                }
                return false;
            }
        }

        public string GridKeyVariableName
        {
            get { return this.GetVariableName("GridKey"); }
        }

        public string AggregationVariableName
        {
            get { return this.GetVariableName("AggregationVariable"); }
        }

        // A numeric attribute in a grid column returns the configured IncludeAggregation. A
        // character attribute in a grid column, or any attribute outside GridColumnsNode, returns
        // Never even if IncludeAggregation is set.
        public IncludeAggregation_Enum GetEffectiveIncludeAggregation()
        {
            var attrRef = this.Attribute;
            // An attribute reference that is null or does not resolve in the model counts as
            // non-numeric.
            var att = attrRef == null ? null : attrRef.GetKBObject(this.Model) as Jalnora.Genexus.Common.Objects.Attribute;
            var notNumericBaseType = att == null || att.Type != eDBType.NUMERIC;

            if (!(this.Parent is GridColumnsNode) || notNumericBaseType)
            {
                return IncludeAggregation_Enum.Never;
            }
            else
            {
                return this.IncludeAggregation;
            }
        }

        public string GridRowSelectionVariableName
        {
            get { return this.GetVariableName("RowSelectionVariable"); }
        }

        public string SelectionSummaryVariableName
        {
            get { return this.GetVariableName("SelectionSummaryVariable"); }
        }

        // Returns the grid-attribute properties unchanged.
        public Dictionary<string, object> GetPropertiesForGridControl()
        {
            Dictionary<string, object> properties = this.GetPropertiesForGridAttribute();

            return properties;
        }

        // True when the nearest grid lists this node among its GridAttributes and the attribute is
        // numeric, judged through the standard version of the object.
        public bool GenerateRowSelectionVariable
        {
            get
            {
                var gridNode = GetParent<BaseGridNode>();
                return gridNode != null && gridNode.GridAttributes.Contains(this) && this.Attribute.IsNumeric(this.GetInStandardVersion());
            }
        }

        // True only when three conditions all hold: the nearest GridNode lists this node in
        // Attributes, runtime column selection is allowed, and the grid's reference type is
        // GridColumn. This is the condition under which the IsVisible variable declared above
        // applies.
        private bool NeedsIsVisibleVariable()
        {
            var parent = this.GetParent<GridNode>();
            if (parent != null)
            {
                if (parent.Attributes.Contains(this))
                    if (AllowRuntimeColumnSelection && (parent as IElementRelativePosition).ReferenceType == ReferenceType_Enum.GridColumn)
                        return true;
            }
            return false;
        }
        #endregion Properties

        #region Methods

        public bool IsSelectedKey() { return this.SelectedKey; }

        public string GetColumnFiltersSectionControlName()
        {
            return this.GetControlName("ColumnsFilterSection");
        }

        // Writes one assignment line whose right side concatenates quoted class names. The class
        // list comes from the responsive or the fixed-layout helper, depending on the root web
        // form's generator type.
        internal void AppendColumnHeaderInitialization(StringBuilder sb)
        {
            string attInternalName = this.GridAttribute;
            List<String> list;
            var webFormNode = (this.Part.RootNode as WebFormNode);
            if (webFormNode.GetWebFormGenType() == WebFormGenerators_Enum.Responsive)
                list = WebLayoutHelper.GetResponsiveColumnClasses(this.GetParent<GridNode>().GetColumnClassesAsHTML(this), ShouldGenerateOrderOnColumnTitle(),
                                                                  this.ShowInExtraSmall, this.ShowInSmall, this.ShowInMedium, this.ShowInLarge);
            else
                list = WebLayoutHelper.GetHTMLColumnClasses(ShouldGenerateOrderOnColumnTitle() && IsOrderedByColumnTitle);
            // Each class is quoted and the pieces are joined with + !" " +. For classes A and B
            // the emitted line is Att.ColumnHeaderClass = "A" + !" " + "B", and an empty list
            // leaves the right side empty.
            String classes = String.Join(" + !\" \" + ", list.Select(g => String.Format("\"{0}\"", g)).ToArray());
            sb.AppendLine(attInternalName + ".ColumnHeaderClass = " + classes);
        }
        #endregion

    }


}
