/*
 * Supplies the SDTVariableNode code that types a form variable from an SDT field and emits
 * generated-code text for that variable. The SDT type is found by walking up the ParentNode chain
 * from this node to grid, attribute and layout nodes. GetVariables turns that type into the node's
 * form variable, plus a grid key variable when the node belongs to a grid. The Append methods
 * write visibility and contextual-help statements into a caller's StringBuilder, branching on the
 * WebFormGenerator of the root WebFormNode. Help for nodes inside grid columns or free-style
 * sections is routed through the load-event path rather than the initialization path.
 */
#region Using directives

using System;
using System.Collections.Generic;
using System.Text;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Framework.Commands;
using Jalnora.Common.Helpers.Controls;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Attributes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.ColumnFilters;
using LanviRa.Utils;
using Jalnora.SELDAZO.WebPanelBuilderGen.Utilities.DefaultValues;
using Jalnora.SELDAZO.WebPanelBuilderGen.Utilities.GridConditionalColumns;

#endregion

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // The first argument of each ControlDef and VariableDef is a key; the keys Variable,
    // ContextHelpImage and ColumnsFilterSection are the ones this code passes to GetControlName,
    // and each pattern embeds the node's InternalName.
    [NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, InternalNameDescription = "Name", CaptionProperties = "SDT:Field")]
    [ControlDef("RequiredTextBlock", ControlType_Enum.User, ControlVisibilityType_Enum.Simple, "TextBlock_var_Required_{InternalName}", true)]
    [ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.User, ControlVisibilityType_Enum.Simple, "RunTimeSelector_TextBlock_{InternalName}", true)]
    [ControlDef("TableContainer", ControlType_Enum.User, ControlVisibilityType_Enum.Simple, "Table_Container_{InternalName}", true)]
    [ControlDef("Label", ControlType_Enum.User, ControlVisibilityType_Enum.Simple, "TextBlock_var_{InternalName}", true)]
    [ControlDef("Variable", ControlType_Enum.User, ControlVisibilityType_Enum.Simple, "SDTVar_{InternalName}", true)]
    [ControlDef("LeftText", ControlType_Enum.User, ControlVisibilityType_Enum.Simple, "{InternalName}_var_LeftText", true)]
    [ControlDef("ContextHelpImage", ControlType_Enum.User, ControlVisibilityType_Enum.Simple, "{InternalName}_var_ContextHelpImage", true)]
    [ControlDef("RightText", ControlType_Enum.User, ControlVisibilityType_Enum.Simple, "{InternalName}_var_RightText", true)]
    [VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Simple, "S_{InternalName}", true)]
    [VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.Simple, "IsVisibleSDTVar_{InternalName}", true)]
    [ControlDef("GridSettingsContainer", ControlType_Enum.User, ControlVisibilityType_Enum.Simple, "{InternalName}_GridSettingsContainer", true)]
    [VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Simple, "SelectionSummary_{InternalName}", true)]
    [ControlDef("ColumnsFilterSection", ControlType_Enum.User, ControlVisibilityType_Enum.Simple, "{InternalName}_ColumnsFilterSection", true)]
    [VariableDef("GridKeySDT", VariableVisibilityType_Enum.Simple, "GridKey_{InternalName}", true)]
    public partial class SDTVariableNode : BaseDesignerNode, 
                                   INoSkip,
                                   IWebFormGenerator,
                                   IAbstractWebFormGenerator,
                                   INodeIsVisibleProperty,
                                   INodeGetDefaultValue,
                                   IVariablesGenerator,
                                   IGridSDTVariableNode,
                                   IGridItem,
                                   IGetAvailableConditionalColumnClasses,
                                   Jalnora.SELDAZO.Common.CommonGenerationHelpers.ICustomizableColumn
    {

        private void AppendDatePickerProperties(Dictionary<string, object> properties)
        {
            // The item is found from the referenced SDT and the FieldSpecifier path, so its
            // BasedOn reflects the field's declared base.
            SDTItem sdtItem = CommonHelpers.GetSDTItem(GetSDTFromReference(SDT), FieldSpecifier);
            // The picker is turned off only when the field is based on a date variable and
            // DatePicker is false; otherwise only the flat display setting is passed on.
            if (sdtItem.BasedOn != null && IsDateVariable(sdtItem.BasedOn, ((Jalnora.Architecture.Common.Objects.KBObjectPart)base.FormDesignerPart).Model) && !DatePicker)
            {
                //Var DatePicker is set to False because currently AttributeName of var has no way to make a reference to SDT.
                if (!base.IsInsideParentType<GridColumnsNode>())
                {
                    properties.Add("USE_DATEPICKER", false);
                }
                else
                {
                    properties.Add("USE_DATEPICKER", false);
                }
            }
            else
            {
                if (!base.IsInsideParentType<GridColumnsNode>())
                    properties.Add("FLAT_DATEPICKER", DisplayFlat);
                else
                    properties.Add("FLAT_DATEPICKER", DisplayFlat);
            }
        }

        // Copies the SDT item's FullName into AttributeOrSdt, so the given variable takes the
        // field's type instead of a separate declaration.
        public void DefineVariableBasedOnSDTITem(Variable var)
        {
            var sdtItem = (SDTItem)CommonHelpers.GetSDTItem(GetSDTFromReference(this.SDT), this.FieldSpecifier);
            var.AttributeOrSdt = sdtItem.FullName;
        }

        // This is an iterator, so nothing runs until enumeration, and a GetVariableSDT exception
        // surfaces then. The first variable is always yielded and carries GetSelectionSummarySDT.
        public IEnumerable<FormVariable> GetVariables(Jalnora.Genexus.Common.Parts.VariablesPart varParts)
        {
            yield return new FormVariable(this, varParts, this.GetVariableSDT(), null, null, GetSelectionSummarySDT);

            // A second variable is only produced when the enclosing grid lists this node in
            // GridSDTVariables.
            var gridNode = this.GetBaseGridNodeIfInsideGrid();
            if (gridNode != null)
            {
                // FullKey types the key variable from the SDT above the grid and passes
                // GridLevels; CurrentLevelKey reuses the node's own SDT type. Any other mode
                // yields nothing more. Both cases add the resource-defined key suffix to the name.
                switch (gridNode.GridKeySDTMode)
                {
                    case GridKeySDTModeOptions.FullKey:
                        yield return new FormVariable(this, varParts, GetParentSDTAndLevel((BaseDesignerNode)gridNode.ParentNode, out string level), gridNode.GridLevels, null, variableSuffixLiteral: this.ResourceStrings.GetString("Property_GridKeyVariableSuffix"));
                        break;
                    case GridKeySDTModeOptions.CurrentLevelKey:
                        yield return new FormVariable(this, varParts, this.GetVariableSDT(), null, null, variableSuffixLiteral: this.ResourceStrings.GetString("Property_GridKeyVariableSuffix"));
                        break;
                }
            }
        }

        // True only when an enclosing GridNode exists, is Visible, and reports
        // NeedConditionalCellProperty; a hidden grid or no grid gives false.
        private bool NeedsIsVisibleVariable()
        {
            if (GetParent<GridNode>() is GridNode gridNode && gridNode.Visible)
            {
                return gridNode.NeedConditionalCellProperty;
            }

            return false;
        }

        public string GetColumnFiltersSectionControlName()
        {
            return GetControlName("ColumnsFilterSection");
        }

        // Being nested under a grid is not enough: a grid that does not list this node in
        // GridSDTVariables gives null, which keeps GetVariables from adding a key variable.
        public BaseGridNode GetBaseGridNodeIfInsideGrid()
        {
            var baseGridNode = GetParent<BaseGridNode>();
            if (baseGridNode is object && baseGridNode.GridSDTVariables.Contains(this))
            {
                return baseGridNode;
            }

            return null;
        }

        #region GetVariableSDT

        // Resolves the reference against the model of the form designer part; a null reference or
        // an object that is not an SDT both give null.
        public Jalnora.Genexus.Common.Objects.SDT GetSDTFromReference(KBObjectReference objref)
        {
            if (objref != null)
            {
                KBObject kBObject = (KBObject)(objref.GetObject(((Jalnora.Architecture.Common.Objects.KBObjectPart)base.FormDesignerPart).Model));
                if (kBObject is Jalnora.Genexus.Common.Objects.SDT)
                {
                    return (Jalnora.Genexus.Common.Objects.SDT)kBObject;
                }
            }
            return null;
        }

        // Needs a BaseDesignerNode parent; a missing parent or one of another type raises
        // WebPanelDesignerException naming the Field.
        public string GetVariableSDT()
        {
            var parent = this.ParentNode as BaseDesignerNode;
            if (parent == null)
            {
                throw new Jalnora.SELDAZO.WebPanelBuilderGen.Exception.WebPanelDesignerException(_resourceStrings.GetString("Error_SDTVariableParentNull", this.Field));
            }

            return GetVariableSDT(parent);
        }

        // Resolves upward: a grid that supports VariableSDT answers directly, and other grids
        // defer to their parent. An AttributesNode with no SDTTypeFilter answers with
        // SimpleAttributeDataType, while a filtered one defers to its parent. A LayoutContentNode
        // answers only when it has an SDT. Every other node, including a layout without an SDT,
        // ends the search with an empty string. Example: Attributes with a filter, inside a grid
        // supporting VariableSDT, returns that grid's VariableSDT.
        public string GetVariableSDT(BaseDesignerNode baseDesignerNode)
        {
            switch (baseDesignerNode)
            {
                case BaseGridNode baseGridNode:
                    if (baseGridNode.NodeSupportsVariableSDT)
                    {
                        return baseGridNode.VariableSDT;
                    }
                    else
                    {
                        return this.GetVariableSDT((BaseDesignerNode)baseGridNode.ParentNode);
                    }
                case AttributesNode attributes:
                    if (string.IsNullOrEmpty(attributes.SDTTypeFilter))
                    {
                        return attributes.SimpleAttributeDataType;
                    }
                    return this.GetVariableSDT((BaseDesignerNode)baseDesignerNode.ParentNode);
                case LayoutContentNode layoutContentNode:
                    if (layoutContentNode.GetSDT() != null)
                    {
                        return layoutContentNode.SDTVariable;
                    }
                    break;
            }

            return string.Empty;
        }

        // Returns the SDT reference and its level (the SDTTypeFilter) for the nearest ancestor
        // that carries an SDT. Reaching the root gives null and an empty level.
        internal KBObjectReference GetParentSDTAndLevel(BaseDesignerNode node, out string levelSDT)
        {
            if (node.ParentNode == null)
            {
                levelSDT = String.Empty;
                return null;
            }

            // A GridColumnsNode parent is expected to sit directly under a BaseGridNode, which
            // supplies both values.
            if (node.ParentNode is GridColumnsNode)
            {
                var parentGriDNode = node.ParentNode.ParentNode as BaseGridNode;
                levelSDT = parentGriDNode.SDTTypeFilter;
                return parentGriDNode.SDT;
            }

            // An AttributesNode with its own SDT wins. Without one, the answer comes from the
            // structure two levels up, or the search continues upward.
            if (node.ParentNode is AttributesNode)
            {
                var attributesNode = node.ParentNode as AttributesNode;
                if (attributesNode.SDT != null)
                {
                    levelSDT = attributesNode.SDTTypeFilter;
                    return attributesNode.SDT;
                }

                if (node.ParentNode.ParentNode is FreeStyleSectionNode)
                {
                    var parentParentGridNode = node.ParentNode.ParentNode.ParentNode as BaseGridNode;
                    levelSDT = parentParentGridNode.SDTTypeFilter;
                    return parentParentGridNode.SDT;
                }

                // A layout without its own SDT defers to the grid above it; a layout with an SDT
                // returns that SDT with an empty level.
                if (node.ParentNode.ParentNode is LayoutContentNode)
                {
                    var parentLayoutContentNode = node.ParentNode.ParentNode as LayoutContentNode;
                    if (parentLayoutContentNode.GetSDT() == null)
                    {
                        var layoutGridNode = node.ParentNode.ParentNode.ParentNode as BaseGridNode;
                        levelSDT = layoutGridNode.SDTTypeFilter;
                        return layoutGridNode.SDT;
                    }
                    levelSDT = String.Empty;
                    return parentLayoutContentNode.GetSDT();
                }

                return GetParentSDTAndLevel((BaseDesignerNode)node.ParentNode, out levelSDT);
            }

            return GetParentSDTAndLevel((BaseDesignerNode)node.ParentNode, out levelSDT);
        }

        #endregion //GetVariableSDT

        #region Generation

        // Load-event initialization for this node consists only of contextual help.
        public void AppendLoadEventInitializationCode(BaseGridNode.GridType_Enum grid_type, BaseGridNode gridNode, StringBuilder sb)
        {
            AppendContextualHelpLoadEventInitializationCode(sb);
        }

        private void AppendContextualHelpLoadEventInitializationCode(StringBuilder sb)
        {
            // Emits code only when help text is present and the form uses the LiteV2 generator;
            // this is the path for nodes that ContextHelpIsInitializedInLoadEvent sends here.
            if (!string.IsNullOrEmpty(ContextualHelpValue))
            {
                if ((base.FormDesignerPart.RootNode as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.LiteV2)
                {
                    AppendContextHelpUserControlLoadCode(sb);
                }
            }
        }

        // Visibility code is written before help code.
        internal void AppendInitializationCode(StringBuilder sb)
        {
            AppendVisibilityInitializationCode(sb);
            AppendContextualHelpInitializationCode(sb);
        }

        private void AppendVisibilityInitializationCode(StringBuilder sb)
        {
            // Visible nodes and nodes placed directly in grid columns get no hiding statement.
            if (Visible || this.ParentNode is GridColumnsNode)
            {
                return;
            }

            // For Desktop, a grid needing conditional cell properties hides only the variable
            // control; otherwise the whole table container is hidden. Other generators always hide
            // the variable control.
            if ((base.FormDesignerPart.RootNode as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Desktop)
            {
                if (NeedsIsVisibleVariable())
                {
                    sb.AppendLine(this.GetControlName("Variable") + ".Visible = False");
                }
                else
                {
                    sb.AppendLine(this.GetTableContainerControlName() + ".Visible = False");
                }
            }
            else
            {
                sb.AppendLine(this.GetControlName("Variable") + ".Visible = False");
            }
        }

        // Inside grid columns or a free-style section, help is written from the load event rather
        // than from initialization.
        private bool ContextHelpIsInitializedInLoadEvent()
        {
            return base.IsInsideParentType<GridColumnsNode>() || base.IsInsideParentType<FreeStyleSectionNode>();
        }

        internal void AppendContextualHelpInitializationCode(StringBuilder sb)
        {
            // Hidden nodes and nodes without help text get no help code.
            if (string.IsNullOrEmpty(ContextualHelpValue) || !Visible)
            {
                return;
            }

            WebFormGenerators_Enum webFormGenerator = (base.FormDesignerPart.RootNode as WebFormNode).WebFormGenerator;

            // Desktop is handled fully here and returns before the load-event check, so Desktop
            // grid columns still get their help from initialization.
            if (webFormGenerator == WebFormGenerators_Enum.Desktop)
            {
                if (this.ParentNode is GridColumnsNode)
                {
                    // ContextualHelpValue is inserted as an expression of the generated code, not
                    // as a quoted literal. In a grid column it is HTML-encoded into the column
                    // title next to the description.
                    sb.AppendLine(GetControlName("Variable") + ".TitleFormat = 3");
                    sb.AppendLine(GetControlName("Variable") + ".Title = '<div class=\"LanviRaSection_FloatLeft\">" + GetDescriptionValue() + "</div><div class=\"SELDAZOContextHelp\" title=\"' + LanviRaEncodeForHtmlAttribute.Udp(" + ContextualHelpValue + ") + '\"/>'");
                }
                else
                {
                    sb.AppendLine(this.GetControlName("ContextHelpImage") + ".TooltipText = " + ContextualHelpValue);
                }
                return;
            }

            // LiteV2 nodes in grid columns or free-style sections stop here, because
            // AppendLoadEventInitializationCode emits their help. Generators other than Desktop
            // and LiteV2 get no help code.
            if (ContextHelpIsInitializedInLoadEvent()) return;

            if (webFormGenerator == WebFormGenerators_Enum.LiteV2)
            {
                AppendContextHelpUserControlLoadCode(sb);
            }
        }

        private void AppendContextHelpUserControlLoadCode(StringBuilder sb)
        {
            // The item and list variable names come from the root WebFormNode, so every node
            // shares one item variable and one list. The item is re-created before each use, so
            // each node adds its own entry.
            var webFormNode = base.FormDesignerPart.RootNode as WebFormNode;

            var contextHelpControlListItem = webFormNode.GetVariableName("ContextualHelpControlsListItem");

            sb.AppendLine("&" + contextHelpControlListItem + " = new SELDAZOControlsList.ControlsListItem()");
            sb.AppendLine("&" + contextHelpControlListItem + ".AttachedControl = " + this.GetControlName("Variable") + ".InternalName");
            // The item is placed above the control only for dynamic control info or a Simple
            // control type; otherwise no Position is written.
            if (IsDynamicControlInfo || IsControlInfo(LanviRaControlType_Enum.Simple))
            {
                sb.AppendLine("&" + contextHelpControlListItem + ".Position = \"up\"");
            }
            sb.AppendLine("&" + contextHelpControlListItem + ".Html = " + ContextualHelpValue);
            sb.AppendLine("&" + webFormNode.GetVariableName("ContextualHelpControlsList") + ".Add(&" + contextHelpControlListItem + ")");
        }

        #endregion
    }
}
