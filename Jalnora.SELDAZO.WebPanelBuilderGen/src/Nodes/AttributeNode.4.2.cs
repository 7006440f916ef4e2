/*
 * Models one attribute placed in a web panel design and turns it into form markup and the runtime
 * variables that markup needs. The class attributes declare the controls and variables tied to the
 * node, and the name getters read those names back through GetDesignerNodeProperty using the same
 * keys. Markup generation branches on the parent: under a GridColumnsNode the attribute becomes a
 * grid column, otherwise it is rendered as a standalone attribute with optional side texts.
 * GetVariables walks grid, aggregation and selection settings to decide which variables to emit.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Text;
using Artech.Architecture.Common.Services;
using Artech.Architecture.Common.Objects;
using Artech.Udm.Framework;
using Artech.Udm.Framework.References;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.WebForm;
using Artech.Genexus.Common.Parts.SDPanel;
using Artech.Genexus.Common.Nodes;
using Artech.Genexus.Common.Types;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Util;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.WebPanelBuilderGen.Properties;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Artech.Genexus.Common.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Documenter;
using Jalnora.SELDAZO.ObjectDesigner.Util.OutputWindow;
using Artech.Architecture.Common.Properties;
using Artech.Architecture.Common.Packaging;
using Artech.GXplorer.Common.Interfaces;
using LanviRa.Utils;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.Common.Report;
using Jalnora.SELDAZO.Common.DataAccess;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Each ControlDef and VariableDef key, such as "GridKey" or "RowSelectionVariable", is the
    // same string the name properties below pass to GetDesignerNodeProperty, so renaming a key
    // here means renaming it there too.
    [ControlDef("TableContainer", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.MaintainsCurrentVisibility, "Table_Container_{InternalName}", true)]
    [ControlDef("SelectionSummaryControl", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.MaintainsCurrentVisibility, "SelectionSummary_{InternalName}", true)]
    [ControlDef("RunTimeSelectionTextBlock", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.MaintainsCurrentVisibility, "RunTimeSelection_TextBlock_{InternalName}", true)]
    [IconDefAttribute("InvisibleAtt")]
    [ControlDef("RequiredTextBlock", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.MaintainsCurrentVisibility, "TextBlock_var_Required_{InternalName}", true)]
    [ControlDef("RightText", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.MaintainsCurrentVisibility, "{InternalName}_var_RightText", true)]
    [ControlDef("LeftText", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.MaintainsCurrentVisibility, "{InternalName}_var_LeftText", true)]
    [ControlDef("Label", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.MaintainsCurrentVisibility, "TextBlock_var_{InternalName}", true)]
    [ControlDef("ColumnsFilterSection", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.MaintainsCurrentVisibility, "{InternalName}_ColumnsFilterSection", true)]
    [ControlDef("GridSettingsContainer", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.MaintainsCurrentVisibility, "{InternalName}_GridSettingsContainer", true)]
    [ControlDef("ContextHelpImage", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.MaintainsCurrentVisibility, "{InternalName}_att_ContextHelpImage", true)]
    [VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.MaintainsCurrentVisibility, "SelectionSummary_{InternalName}", true)]
    [VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.MaintainsCurrentVisibility, "S_{InternalName}", true)]
    [NodeDefinition("Attribute", false, "Attribute", InternalNameVisible = true, InternalNameReadonly = true,
        CaptionProperties = "Attribute",
        ImageProperties = "ElementRelativePosition: Visible:Required")]
    [IconDef("NoSkipAtt")]
    [VariableDef("AggregationsCollectionVariable", VariableVisibilityType_Enum.MaintainsCurrentVisibility, "Aggregations_{InternalName}", true)]
    [VariableDef("AggregationVariable", VariableVisibilityType_Enum.MaintainsCurrentVisibility, "Aggregation_{InternalName}", true)]
    [VariableDef("GridKey", VariableVisibilityType_Enum.MaintainsCurrentVisibility, "GridKey_{InternalName}", true)]
    [VariableDef("IsVisibleVariable", VariableVisibilityType_Enum.MaintainsCurrentVisibility, "IsVisible_{InternalName}", true)]
    public partial class AttributeNode : BaseDesignerNode, IElementRelativePosition, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridAttributeNode, IGridItem, IGetAvailableConditionalColumnClasses
            , IDataItem, ICustomizableColumn, IStandardGridDataColumn, IStandardGridColumn
    {
        // The new modifier hides the base member and exposes only a getter, so code that sees the
        // node as AttributeNode cannot assign DescriptionLayout, although it still returns the
        // base value.
        new public string DescriptionLayout
        {
            get
            {
                return base.DescriptionLayout;
            }
        }

        bool IsMultirowGridData
        {
            get
            {
                // Only a MultipleSelectionNode ancestor counts, and the grid is looked up as its
                // child rather than as this node's parent. The result is true only when that grid
                // lists this node among its GridAttributes; any missing link gives false.
                MultipleSelectionNode multipleSelectionNode = BaseDesignerNode.GetParentOfType<MultipleSelectionNode>(this);
                if (multipleSelectionNode != null)
                {
                    BaseGridNode parentGrid = multipleSelectionNode.GetChildByType<BaseGridNode>();
                    if (parentGrid != null)
                        return parentGrid.GridAttributes.Contains(this);
                }

                return false;
            }
        }

        
        internal bool NeedShowGridKey
        {
            get
            {
                // Requires a BaseGridNode ancestor that lists this node as a grid attribute. Only
                // then is the decision passed to NeedsRowSelectorClickEvent with that concrete
                // grid, whereas GetVariables passes null.
                BaseGridNode parentGrid = base.GetParent<BaseGridNode>();
                if (parentGrid == null)
                    return false;

                bool shouldBeGridAttribute = parentGrid.GridAttributes.Contains(this);
                if (shouldBeGridAttribute)
                    return NeedsRowSelectorClickEvent(parentGrid);

                return false;
            }
        }

        public string GridKeyVariableName
        {
            // The value is whatever is stored under the "GridKey" VariableDef key. GetVariables
            // declares it as a bytea FormVariable, which holds the row key buffer.
            get { return (string)this.GetDesignerNodeProperty("GridKey"); }
        }

        public string AggregationVariableName
        {
            get { return (string)this.GetDesignerNodeProperty("AggregationVariable"); }
        }

        public string AggregationCollectionVariableName 
        {
            get { return (string)this.GetDesignerNodeProperty("AggregationsCollectionVariable"); }
        }

        public string AggregationRelatedAttribute
        {
            // Resolves the attribute name with this node's own knowledge base, while
            // GetEffectiveAggregateBy and the markup methods use the parent node's knowledge base.
            get { return this.Attribute[this.GetKB()]; }
        }

        public Jalnora.Genexus.Common.Objects.Attribute GetEffectiveAggregateBy()
        {
            // Gives null in three cases: aggregation is switched off, no AggregateBy reference is
            // set, or the reference does not resolve to an Attribute. GetVariables treats null as
            // a signal to try the SDT aggregation path instead.
            if (this.IncludeAggregation == IncludeAggregation_Enum.No)
                return null;

            KBObjectReference aggregateByProperty = AggregateByProperty;
            if (aggregateByProperty != null)
            {
                Jalnora.Genexus.Common.Objects.Attribute attr = aggregateByProperty.GetObject((this.GetParent() as BaseDesignerNode).GetKB()) as Jalnora.Genexus.Common.Objects.Attribute;
                if (attr != null)
                    return attr;
            }
            return null;
        }

        public string GridRowSelectionVariableName
        {
            get { return (string)this.GetDesignerNodeProperty("RowSelectionVariable"); }
        }


        public string SelectionSummaryVariableName
        {
            get { return (string)this.GetDesignerNodeProperty("SelectionSummaryVariable"); }
        }


        /// <summary>
        /// Gets properties to be used when generating the grid.
        /// </summary>
        /// <returns>The properties for the grid control</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Dictionary<string, object> GetPropertiesForGridControl()
        {
            return this.GetPropertiesForGridAttribute();
        }

        public bool GenerateRowSelectionVariable
        {
            get
            {
                // True only when the node is a grid attribute of a grid whose row selection resume
                // is optimized and the node is not a UDP attribute. The flag is passed to
                // GetRowSelectionRuntimeVariable for both row selection cases in GetVariables.
                BaseGridNode grid = base.GetParent<BaseGridNode>();
                if (grid != null && grid.GridAttributes.Contains(this) && grid.IsRowSelResumeOptimized)
                {
                    return !IsUDPAttribute();
                }
                return false;
            }
        }

        internal bool DetailedSectionFilterExistsForAttribute()
        {
            // Looks for a FiltersNode under the nearest grid and checks whether any Variable
            // element below it carries the same Attribute property as this node. Every null along
            // the chain makes the result false rather than throwing.
            FiltersNode parentFilter = base.GetParent<BaseGridNode>()?.GetChildByType<FiltersNode>();
            return parentFilter?.SelectElements<VariableNode>(".//Variable")?.Any(x => IsAttributeFromVar(x)) ?? false;
        }

        internal bool ColumnFilterExistsForAttribute()
        {
            // Same lookup as the detailed section check, but with the untyped SelectElements and
            // IsAttributeFromVar passed as a method group.
            FiltersNode parentColFilter = base.GetParent<BaseGridNode>()?.GetChildByType<FiltersNode>();
            return parentColFilter?.SelectElements(".//Variable")?.Any(IsAttributeFromVar) ?? false;
        }

        internal bool OrderExistsForAttribute()
        {
            // Matches when any SimpleOrderNode under the grid's OrdersNode has a definition whose
            // QualifiedName equals this node's Attribute. A missing grid, orders node or order
            // list gives false.
            return (base.GetParent<BaseGridNode>()?.GetChildByType<OrdersNode>()?.GetChildrenByType<SimpleOrderNode>()?.FirstOrDefault(s => s.GetDefinition().QualifiedName == this.Attribute) != null);
        }

        bool IsAttributeFromVar(BaseDesignerNode x)
        {
            // Compares the two Attribute property values as strings by value. Two nodes that both
            // lack the property are null on both sides and count as a match.
            return (string)x.GetDesignerNodeProperty(PROP_Attribute) == (string)this.GetDesignerNodeProperty(PROP_Attribute);
        }

        public bool ShouldGenerateOrderOnColumnTitle()
        {
            // Only a GridNode parent that reports IsDesignTime can offer ordering on the column
            // title. Other grid kinds, or a GridNode outside design time, always return false
            // before any order is looked up.
            GridNode grid = base.GetParent<GridNode>();
            if (grid == null || !grid.IsDesignTime())
            {
                return false;
            }
            return OrderExistsForAttribute();
        }


        public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
            // The method is an iterator, so variables are produced lazily in this order:
            // visibility, then row selection and grid key, then either the UDP complex-type
            // variables or the aggregation and selection variables, and finally the column resize
            // gatekeeper.
            if (NeedsIsVisibleVariable())
            {
                yield return WebFormHelper.GetIsVisibleRuntimeVariable(this, IsVisibleVariableName, false);
            }

            if (NeedsRowSelectorClickEvent(null))
            {
                yield return WebFormHelper.GetRowSelectionRuntimeVariable(this, GridRowSelectionVariableName, GenerateRowSelectionVariable);
                yield return new FormVariable(GridKeyVariableName, GXTypeWithMetadata.bytea, null); // Type not relevant, just storing a buffer.
            }

            // A UDP attribute whose definition type is complex ends the sequence early with yield
            // break. In that case aggregation and selection variables are never produced for it.
            if (this.IsUDPAttribute())
            {
                Jalnora.Genexus.Common.Objects.Attribute definition = this.GetDefinition() as Jalnora.Genexus.Common.Objects.Attribute;
                GXTypeWithMetadata genexusType = definition.TypeInfo.Type;
                if (genexusType != null && genexusType.IsComplexType)
                {
                    // IIF we're dealing with a UDP attribute, we can't determine the Genexus type using a definition due to a SD limitation, so we're going to 
                    // determine it using the UDP type (which we're certain exists if this is a UDP attribute).
                    string udp = (string)this.GetProperty(Jalnora.Genexus.Common.Properties.PROP_AtrUdp);
                    GXTypeWithMetadata udpDatatype = GXTypeWithMetadata.Create(udp);
                    
                    // Now we're handling the case when you reference a Business Component inside a Grid.
                    Jalnora.Genexus.Common.GXType udpType = udp.StartsWith("&") ? ComplexTypeResolver.GetType(udp) : udpDatatype.Type;
                    if (udpDatatype.IsComplexType || (udpType != null && udpType.IsComplexType))
                    {
                        // The resolved type name is preferred over the parsed datatype name, and
                        // the chosen name is lowercased with the invariant culture before being
                        // passed to GetSDPanelComplexVar.
                        yield return this.GetSDPanelComplexVar(udpType != null ? udpType.Name.ToLowerInvariant() : udpDatatype.Name.ToLowerInvariant());
                    }
                    
                    // If it's a complex type, we'll only generate an attribute-type variable if it has been explicitly set as a RowVariable 
                    // using the Attribute property (vendors only pattern "Application Specific Customizations").
                    if (WebFormHelper.IsModuleGeneratingColumnResizeHelpers(this))
                    {
                        // The gatekeeper variable is emitted here because the yield break below
                        // skips the identical emission at the end of the method.
                        yield return new FormVariable(WebFormHelper.GateKeeperVariableName, GXTypeWithMetadata.VarChar);
                    }

                    yield break;
                }
            }

            Jalnora.Genexus.Common.Objects.Attribute aggregateByDefinition = this.GetEffectiveAggregateBy();
            if (aggregateByDefinition != null)
            {
                // The aggregation type comes from the aggregate function and the type of the
                // aggregate-by attribute. A null result means no aggregation variables are emitted
                // for this node.
                GXTypeWithMetadata aggregationType = CommonGenerationHelpers.GetAggregationType(this.AggregateFunction, aggregateByDefinition.TypeInfo.Type);

                if (aggregationType != null)
                {
                    yield return new FormVariable(this.AggregationVariableName, aggregationType);
                    // The collection variable is created with a second FormVariable, carrying the
                    // same name and type as the single aggregation variable, as its third
                    // argument.
                    yield return new FormVariable(this.AggregationCollectionVariableName, GXTypeWithMetadata.Create<GXBaseCollection<SdtAttribute>>(), new FormVariable(this.AggregationVariableName, aggregationType));
                }
            }
            else //aggregation fix for SDTs attributes
            {
                // This branch runs only when no effective aggregate-by attribute exists. It then
                // needs an SDT or collection attribute with IncludeAggregation set to Yes, and a
                // non-null variable from the helper.
                if (CommonGenerationHelpers.AttributeIsSDTOrCollection(this) && this.IncludeAggregation == IncludeAggregation_Enum.Yes)
                {
                    FormVariable formVariable = CommonGenerationHelpers.GetAggregationVariable(this);
                    if (formVariable != null)
                        yield return formVariable;
                }
            }
            
            if (NeedsSelectionClickEvent)
            {
                yield return WebFormHelper.GetRowSelectionRuntimeVariable(this, GridRowSelectionVariableName, GenerateRowSelectionVariable);
            }

            if (WebFormHelper.IsModuleGeneratingColumnResizeHelpers(this))
            {
                yield return new FormVariable(WebFormHelper.GateKeeperVariableName, GXTypeWithMetadata.VarChar); 
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool NeedsIsVisibleVariable()
        {
            // Check first that the grid has runtime column selection enabled.
            GridNode grid = base.GetParent<GridNode>();

            // Both the parent GridNode and this node must allow runtime column selection. When
            // they do, the node needs an IsVisible variable if it has an inclusion condition or is
            // selected by default; otherwise it never gets one.
            if (grid != null && grid.AllowRuntimeColumnSelection && this.AllowRuntimeColumnSelection)
            {
                // Check then if the attribute is included in some runtime column selection section.
                KBObjectReference inclusionRule = this.RuntimeColumnSelectionInclusionCondition;
                return inclusionRule != null || this.DefaultRuntimeColumnSelection;
            }
            return false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool IsSelectedKey()
        {
            return this.SelectedKey;
        }

        /// <summary>
        /// Generates the Web Form for this node.
        /// </summary>
        /// <param name="webFormPart">The wep form part.</param>
        /// <returns>The Web Form as a string.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetWebForm(WebFormPart webFormPart)
        {
            // Grid columns and standalone attributes produce different markup. The grid branch
            // returns early with a single GridAttribute entry built from the grid property set.
            StringBuilder sb = new StringBuilder();
            if (base.GetParent() is GridColumnsNode)
            {
                Dictionary<string, object> properties = this.GetPropertiesForGridAttribute();
                // The ordering column class is requested only when the column title can order the
                // grid and the panel settings have EnableUIChanges turned on.
                properties["ColumnClass"] = string.Join(" ",
                    Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.GetHTMLColumnClasses(this.ShouldGenerateOrderOnColumnTitle() && this.GetParent<FormDesignerPart>().GetSettingsProperties<WebPanelDesignerSettings>().EnableUIChanges));

                // A null Theme is written as an empty string. The same substitution is used for
                // the left and right text themes and in the responsive methods.
                sb.AppendLine(WebForm.GridAttribute(this.Attribute[(this.GetParent() as BaseDesignerNode).GetKB()], this.Theme != null ? this.Theme.ToString() : string.Empty, this.Description, this.Visible, null, properties));
                return sb.ToString();
            }

            // The attribute name is resolved against the parent node's knowledge base. The parent
            // is cast to BaseDesignerNode, so GetKB is called on whatever that cast returns.
            string attributeName = this.Attribute[(this.GetParent() as BaseDesignerNode).GetKB()];

            // Properties
            Dictionary<string, object> attributeProperties = this.GetPropertiesForAttributesSectionAttribute();

            // Side texts are optional: the left text, the attribute and the right text are
            // appended in that order, and each side text is written only when its string is
            // non-empty.
            if (!string.IsNullOrEmpty(this.LeftText))
                sb.AppendLine(WebForm.GridAttribute(string.Format("{0}_att_LeftText", this.InternalName), this.LeftTextTheme != null ? this.LeftTextTheme.ToString() : string.Empty, this.LeftText));

            // Standalone attributes use the attributes-section property set rather than the grid
            // property set used above.
            sb.AppendLine(WebForm.Attribute(attributeName, this.Theme != null ? this.Theme.ToString() : string.Empty, null, attributeProperties));

            if (!string.IsNullOrEmpty(this.RightText))
                sb.AppendLine(WebForm.GridAttribute(string.Format("{0}_att_RightText", this.InternalName), this.RightTextTheme != null ? this.RightTextTheme.ToString() : string.Empty, this.RightText));

            return sb.ToString();
        }

        /// <summary>
        /// Generates responsive markup for the attribute control.
        /// </summary>
        /// <param name="webFormPart">The web form part.</param>
        /// <param name="labelPosition">Indicates the position of the label in the label cell.</param>
        /// <param name="labelWidth">Indicates the width attribute of the label in the label cell.</param>
        /// <returns>The Web Form as a string.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetAbstractWebForm(WebFormPart webFormPart, string labelPosition, string labelWidth)
        {
            // Attributes in Flex Grid for "Responsive Only" or "Responsive Webkind" in web panel are the case when the parent is Grid node.
            if (base.GetParent() is GridColumnsNode)
            {
                // Responsive generation keeps the same split as GetWebForm: a GridColumnsNode
                // parent yields flex grid column markup, and any other parent yields
                // attributes-section markup.
                return this.GetResponsiveWebFormGrid();
            }

            // Label position and width are used only on this path; the grid path ignores them.
            return this.GetResponsiveWebFormAttributesSection(labelPosition, labelWidth);
        }

        /// <summary>
        /// Generates responsive markup for the attribute control.
        /// </summary>
        /// <param name="webFormPart">The web form part.</param>
        /// <returns>The Web Form as a string.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            // Calls the main overload with null label position and width, which
            // WebFormHelper.SetLabelPositionProperty then receives unchanged.
            return this.GetAbstractWebForm(webFormPart, null, null);
        }

        /// <summary>
        /// Get responsive markup for attribute control in AttributesSection control.
        /// </summary>
        /// <param name="labelPosition">Indicates the position of the label in the label cell.</param>
        /// <param name="labelWidth">Indicates the width attribute of the label in the label cell.</param>
        /// <returns>The Web Form as a string.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetResponsiveWebFormAttributesSection(string labelPosition, string labelWidth)
        {
            // Get properties for responsive.
            Dictionary<string, object> properties = this.GetPropertiesForAttributesSectionAttribute();
            // Only set LabelPosition prop when enabled "EnableUIChanges" in Web Panel Settings.
            WebFormHelper.SetLabelPositionProperty(labelPosition, labelWidth, properties);

            // Unlike GetWebForm, the responsive attributes-section markup passes Description and
            // does not emit LeftText or RightText controls.
            return Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Attribute(this.Attribute[(this.GetParent() as BaseDesignerNode).GetKB()], this.Theme != null ? this.Theme.ToString() : string.Empty, this.Description, null, properties);
        }

        /// <summary>
        /// Get responsive markup for attribute control in Flex Grid.
        /// </summary>
        /// <returns>The Web Form as a string.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetResponsiveWebFormGrid()
        {
            Dictionary<string, object> properties = this.GetPropertiesForGridAttribute();
            // The responsive column classes combine the ordering flag with the four breakpoint
            // visibility flags. For example, ShowInExtraSmall false with the other three true
            // hides the column only at the smallest breakpoint, according to what
            // GetResponsiveColumnClasses produces for those inputs.
            properties["ColumnClass"] = string.Join(" ", 
                Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.GetResponsiveColumnClasses(this.GetParent<GridNode>(), 
                    this.ShouldGenerateOrderOnColumnTitle() && this.GetParent<FormDesignerPart>().GetSettingsProperties<WebPanelDesignerSettings>().EnableUIChanges, 
                    this.ShowInExtraSmall, 
                    this.ShowInSmall, 
                    this.ShowInMedium, 
                    this.ShowInLarge));
            // ColVisible carries the node's Visible value into the property set, since
            // SimpleGridAttribute receives null in the position where GetWebForm passes Visible.
            properties["ColVisible"] = this.Visible;

            return Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.SimpleGridAttribute(this.Attribute[(this.GetParent() as BaseDesignerNode).GetKB()], this.Theme != null ? this.Theme.ToString() : string.Empty, this.Description, null, properties);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetColumnFiltersSectionControlName()
        {
            // Returns the name stored under the "ColumnsFilterSection" ControlDef key declared on
            // the class.
            return (string)GetDesignerNodeProperty("ColumnsFilterSection");
        }
    }
}
