/*
 * Generates lines of source code into a StringBuilder for a designer node bound to one field of an
 * SDT variable. It writes the hide statements and contextual-help setup for that field, and the
 * output depends on the generator that the root WebFormNode reports. It decides the field's
 * control type from a ControlInfoNode child when there is one; otherwise it reads the attribute or
 * domain referenced by the SDT field. It can also build the field's access path through the SDT
 * structure, adding Item(0) at each collection level.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Helpers;
using Artech.Common.Helpers.Structure;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Entities;
using Artech.Genexus.Common.Properties;
using Artech.Genexus.Common.Types;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.Common.Functions;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Generator.Util;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Common;
using Jalnora.SELDAZO.WebPanelBuilderGen.Extensions;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The first argument of each ControlDef is the key passed to GetControlName in this part, such
	// as "Variable" and "ContextHelpImage". Every name pattern contains {InternalName}, so names
	// depend on the node's InternalName.
	[NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, InternalNameDescription = "Name", CaptionProperties = "SDT:Field", ImageProperties = "ElementRelativePosition:Visible:Required")]
	[ControlDef("Variable", ControlType_Enum.Component, ControlVisibilityType_Enum.Conditional, "SDTVar_{InternalName}", true)]
	[ControlDef("Label", ControlType_Enum.Component, ControlVisibilityType_Enum.Conditional, "TextBlock_var_{InternalName}", true)]
	[ControlDef("ContextHelpImage", ControlType_Enum.Component, ControlVisibilityType_Enum.Conditional, "{InternalName}_var_ContextHelpImage", true)]
	[ControlDef("RequiredTextBlock", ControlType_Enum.Component, ControlVisibilityType_Enum.Conditional, "TextBlock_var_Required_{InternalName}", true)]
	[ControlDef("LeftText", ControlType_Enum.Component, ControlVisibilityType_Enum.Conditional, "{InternalName}_var_LeftText", true)]
	[ControlDef("RightText", ControlType_Enum.Component, ControlVisibilityType_Enum.Conditional, "{InternalName}_var_RightText", true)]
	[ControlDef("TableContainer", ControlType_Enum.Component, ControlVisibilityType_Enum.Conditional, "Table_Container_{InternalName}", true)]
	[ControlDef("GridSettingsContainer", ControlType_Enum.Component, ControlVisibilityType_Enum.Conditional, "{InternalName}_GridSettingsContainer", true)]
	[ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.Component, ControlVisibilityType_Enum.Conditional, "RunTimeSelector_TextBlock_{InternalName}", true)]
	[ControlDef("ColumnsFilterSection", ControlType_Enum.Component, ControlVisibilityType_Enum.Conditional, "{InternalName}_ColumnsFilterSection", true)]
    [VariableDef("MatchCount", VariableVisibilityType_Enum.Conditional, "{InternalName}_MatchCount", true)]
    [VariableDef("Iterator", VariableVisibilityType_Enum.Conditional, "{InternalName}_Iterator", true)]
    [VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Conditional, "S_{InternalName}", true)]
    [VariableDef("GridKeySDT", VariableVisibilityType_Enum.Conditional, "GridKey_{InternalName}", true)]
    [VariableDef("K2BDynamicComboValues", VariableVisibilityType_Enum.Conditional, "{InternalName}_DynamicComboValues", true)]
    [VariableDef("K2BDynamicComboValue", VariableVisibilityType_Enum.Conditional, "{InternalName}_DynamicComboValue", true)]
    [VariableDef("K2BDynamicComboCategoryValue", VariableVisibilityType_Enum.Conditional, "{InternalName}_DynamicComboCategoryValue", true)]
    [VariableDef("K2BDynamicComboSourceDPItem", VariableVisibilityType_Enum.Conditional, "{InternalName}_SourceDPItem", true)]
    [VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.Conditional, "IsVisibleSDTVar_{InternalName}", true)]
    [VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Conditional, "SelectionSummary_{InternalName}", true)]
    [MethodDef("LanviRaDynamicComboCreateItem", MethodType_Enum.Event, MethodVisibilityType_Enum.Conditional, "&{InternalName}.CreateItem", true)]
    [MethodDef("LanviRaDynamicComboSetValues", MethodType_Enum.Procedure, MethodVisibilityType_Enum.Conditional, "'{InternalName}_SetValues'", true)]
    [IconDef("SDT", "LanviRa.Resources.Icons, SDT", typeof(LanviRa.Resources.Icons))]
    [IconDef("SDTItemRequired", "LanviRa.Resources.Icons, SDTItemRequired", typeof(LanviRa.Resources.Icons))]
    [IconDef("SDTItemSameRow", "LanviRa.Resources.Icons, SDTItemSameRow", typeof(LanviRa.Resources.Icons))]
    [IconDef("SDTItemSameRowRequired", "LanviRa.Resources.Icons, SDTItemSameRowRequired", typeof(LanviRa.Resources.Icons))]
    [IconDef("InvisibleSDTItem", "LanviRa.Resources.Icons, InvisibleSDTItem", typeof(LanviRa.Resources.Icons))]

	public partial class SDTVariableNode : BaseDesignerNode, IElementRelativePosition, IWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridSDTVariableNode, IGetAvailableConditionalColumnClasses, ICustomizableColumn, IMethodsGenerator, IVariablesDefinitionGenerator
	{
        // Emits the same control-list code as the PureBootstrap4 branch of
        // AppendContextualHelpInitializationCode, but does not check Visible or where the node
        // sits in the tree.
        private void AppendContextualHelpLoadEventInitializationCode(StringBuilder sb)
        {
            if (!String.IsNullOrEmpty(ContextualHelpValue) &&
               (GetRootWebFormNode() as WebFormNode).GetGenerator() == WebFormGenerators_Enum.PureBootstrap4)
            {
                AppendContextHelpUserControlLoadCode(sb);
            }
        }

        // Statements are appended in this order, so in the generated code the hide statement comes
        // before the help and control-info statements.
        internal void AppendInitializationCode(StringBuilder sb)
        {
            AppendVisibilityInitializationCode(sb);
            AppendContextualHelpInitializationCode(sb);
            AppendControlInfoInitialization(sb);
        }

        private void AppendVisibilityInitializationCode(StringBuilder sb)
        {
            // Visible nodes need no statement. The parent test only looks at the direct parent,
            // whereas ContextHelpIsInitializedInLoadEvent checks with IsInsideParentType.
            if (Visible || Parent is GridColumnsNode)
            {
                return;
            }

            WebFormNode generator = GetRootWebFormNode() as WebFormNode;
            // Under Bootstrap3, a node inside roles hides only its variable control, while any
            // other node hides its whole table container. All other generators hide the variable
            // control.
            if (generator.GetGenerator() == WebFormGenerators_Enum.Bootstrap3)
            {
                if (this.IsSDTVariableInsideRoles())
                {
                    sb.AppendLine(GetControlName("Variable") + ".Visible = False");
                }
                else
                {
                    sb.AppendLine(GetTableContainerControlName() + ".Visible = False");
                }
            }
            else
            {
                sb.AppendLine(GetControlName("Variable") + ".Visible = False");
            }
        }

        // For nodes where this returns true, the PureBootstrap4 branch below emits nothing. Help
        // for those nodes is only produced through
        // AppendContextualHelpLoadEventInitializationCode.
        private bool ContextHelpIsInitializedInLoadEvent()
        {
            return this.IsInsideParentType<GridColumnsNode>() || this.IsInsideParentType<FreeStyleSectionNode>();
        }

        internal void AppendContextualHelpInitializationCode(StringBuilder sb)
        {
            // ContextualHelpValue is concatenated into the generated code without quoting, so it
            // has to be a valid expression in the generated language. Invisible nodes get no help
            // code here.
            if (!String.IsNullOrEmpty(ContextualHelpValue) && this.Visible)
            {
                WebFormGenerators_Enum generator = (GetRootWebFormNode() as WebFormNode).GetGenerator();
                if (generator == WebFormGenerators_Enum.Bootstrap3)
                {
                    // For a direct grid column child, the help goes into the column title as HTML
                    // with TitleFormat 3. With description "Amount" and help &Help, the title
                    // becomes '<div class="LanviRaSection_FloatLeft">Amount</div><div
                    // class="K2BContextHelp" title="' + LanviRaEncodeForHtmlAttribute.Udp(&Help) +
                    // '"/>'. The description is literal text inside the quotes, while the help
                    // expression is encoded when the generated code runs.
                    if(this.Parent is GridColumnsNode) 
                    {
                        sb.AppendLine(GetControlName("Variable") + ".TitleFormat = 3");
                        sb.AppendLine(GetControlName("Variable") + ".Title = '<div class=\"LanviRaSection_FloatLeft\">" + GetDescriptionValue() + "</div><div class=\"K2BContextHelp\" title=\"' + LanviRaEncodeForHtmlAttribute.Udp(" + ContextualHelpValue + ") + '\"/>'");
                    }
                    else
                    {
                        sb.AppendLine(GetControlName("ContextHelpImage") + ".TooltipText = " + ContextualHelpValue);
                    }
                }
                else
                {
                    // Generators other than Bootstrap3 and PureBootstrap4 get no contextual-help
                    // code from this method.
                    if (!ContextHelpIsInitializedInLoadEvent() && generator == WebFormGenerators_Enum.PureBootstrap4)
                    {
                        AppendContextHelpUserControlLoadCode(sb);
                    }
                }
            }
        }

        // The item variable name comes from the root node, so every node that emits this code
        // shares it. Each block first assigns a new instance and then adds it to the root's
        // ContextualHelpControlsList, one item per call.
        private void AppendContextHelpUserControlLoadCode(StringBuilder sb)
        {
            WebFormNode rootNode = GetRootWebFormNode() as WebFormNode;
            
            string contextualHelpControlsListItem = rootNode.GetVariableName("ContextualHelpControlsListItem");

            sb.AppendLine("&" + contextualHelpControlsListItem + " = new K2BControlsList.ControlsListItem()");
            sb.AppendLine("&" + contextualHelpControlsListItem + ".AttachedControl = " + GetControlName("Variable") + ".InternalName");

            // Dynamic and literal control types add Position "up"; every other type omits the
            // assignment.
            if (IsDynamicControlInfo || IsControlInfo(LanviRaControlType_Enum.Literal))
            {
                sb.AppendLine("&" + contextualHelpControlsListItem + ".Position = \"up\"");
            }

            sb.AppendLine("&" + contextualHelpControlsListItem + ".Html = " + ContextualHelpValue);
            
            sb.AppendLine("&" + rootNode.GetVariableName("ContextualHelpControlsList") + ".Add(&" + contextualHelpControlsListItem + ")");
        }

        // True for the DynamicCombo and Attribute control types. K2BWebAddress is true only when
        // its input type is Descriptions. All other types are false.
        internal bool IsDynamicControlInfo
        {
            get
            {
                if (IsControlInfo(LanviRaControlType_Enum.DynamicCombo) || IsControlInfo(LanviRaControlType_Enum.Attribute))
                {
                    return true;
                }
                else if (IsControlInfo(LanviRaControlType_Enum.K2BWebAddress))
                {
                    // Without a ControlInfoNode child, the input type comes from the KB object
                    // referenced by the SDT field's attribute, compared as an int.
                    ControlInfoNode controlInfo = base.GetChildByType<ControlInfoNode>();
                    if (controlInfo == null)
                    { 
                        SDTItem vSDTField = (SDTItem)GetSDTFromReference(SDT).GetItemByFieldSpecifier(FieldSpecifier);
                        KBObject vAttribute = this.KBModel.Objects.Get(vSDTField.Attribute.Key);
                        return vAttribute.GetPropertyValue<int>("InputType") == (int)ATT.InputType_Enum.Descriptions;
                    }
                    return controlInfo.GetInputTypeValue() == ATT.InputType_Enum.Descriptions;
                }
                else
                {
                    return false;
                }
            }
        }

        // A ControlInfoNode child takes precedence. Otherwise the "ControlType" property of the
        // SDT field's Attribute or Domain object is compared with controlType. The result is false
        // when the field has no attribute, the object is not found, or it is neither type.
        internal bool IsControlInfo(LanviRaControlType_Enum controlType)
        {
            ControlInfoNode controlInfo = base.GetChildByType<ControlInfoNode>();
            if (controlInfo == null)
            {
                SDTItem vSDTField = (SDTItem)GetSDTFromReference(SDT).GetItemByFieldSpecifier(FieldSpecifier);

                if (vSDTField.Attribute != null)
                {
                    KBObject vAttributeObject = this.KBModel.Objects.Get(vSDTField.Attribute.Key);
                    if (vAttributeObject != null)
                    {
                        if (vAttributeObject is Jalnora.Genexus.Common.Objects.Attribute)
                            return (vAttributeObject as Jalnora.Genexus.Common.Objects.Attribute).GetPropertyValue<int>("ControlType") == (int)controlType;
                        else if (vAttributeObject is Jalnora.Genexus.Common.Objects.Domain)
                            return (vAttributeObject as Jalnora.Genexus.Common.Objects.Domain).GetPropertyValue<int>("ControlType") == (int)controlType;
                    }
                }

                return false;
            }
            return controlInfo.GetK2BControlType() == controlType;
        }

        // Walks the dot-separated FieldSpecifier through the SDT structure, starting at its root.
        // Take a non-collection root with a collection level Lines holding item Amount, and
        // "Lines.Amount". At i=0 the root gives "Lines". At i=1 the collection level Lines appends
        // ".Item(0).Amount" and reaches that item, with levelCount=1. The result is
        // "Lines.Item(0).Amount".
        private string GetFieldSpecifier()
        {
            string[] levels = FieldSpecifier.Split('.');
            Jalnora.Genexus.Common.Objects.SDT sdt = GetSDTFromReference(SDT);

            Jalnora.Genexus.Common.Parts.SDTStructurePart parts = sdt.Parts.Get<Jalnora.Genexus.Common.Parts.SDTStructurePart>();

            IStructureItem item = parts.Root;

            StringBuilder strBuilder = new StringBuilder();
            int levelCount = 0;
            for (int i = 0; i < levels.Length; i++)
            {
                // A leaf item reached before the path ends stops the walk. levelCount then stays
                // below the last index, so the check after the loop returns null.
                if (!(item is SDTLevel))
                {
                    break;
                }
                SDTLevel level = item as SDTLevel;
                string fieldName = levels[i];

                if (i > 0)
                {
                    strBuilder.Append(".");
                }
                // Item(0) is added when the container being searched is a collection. A collection
                // root therefore prefixes "Item(0)." to the first name.
                if (level.IsCollection())
                {
                    strBuilder.Append("Item(0)." + fieldName);
                }
                else
                {
                    strBuilder.Append(fieldName);
                }
                // Both sub-levels and items match by exact name. If several match, the first one
                // in Items is used.
                IEnumerable<IStructureItem> query = level.Items.Where(aItem => (aItem is SDTLevel && (aItem as SDTLevel).Name == fieldName) || (aItem is SDTItem && (aItem as SDTItem).Name == fieldName));

                if (query.Count() > 0)
                {
                    item = query.ElementAt(0);
                    levelCount = i;

                    continue;
                }
                else
                {
                    // A segment with no match throws, naming the segment and the SDT, rather than
                    // returning null.
                    throw new WebPanelDesignerException(String.Format(Resources.INVALID_SDT_ERROR, fieldName, sdt.Name));
                }
            }
            // A path that ends on a level rather than a field yields null.
            if (item is SDTLevel)
            {
                return null;
            }
            // levelCount only reaches levels.Length - 1 when every segment matched. For example,
            // "Amount.Extra", where Amount is an item, breaks at i=1 with levelCount 0, so the
            // result is null.
            if (levelCount != levels.Length - 1)
            {
                return null;
            }

            return strBuilder.ToString();
        }

        #region [Implementation of IGridSDTVariableNode interface]
        // These members expose SelectedKey, ContextualHelpValue and the "Variable" control name to
        // callers that use the IGridSDTVariableNode interface.
        public bool IsSelectedKey() { return SelectedKey; }
        public string GetContextualHelpValue() { return ContextualHelpValue; }
        public string ControlName { get { return GetControlName("Variable"); } } 
        #endregion
  	}
}
