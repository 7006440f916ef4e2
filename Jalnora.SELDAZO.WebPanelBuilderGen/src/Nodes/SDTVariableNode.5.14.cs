/*
 * Turns the node's settings into lines of generated event code, appended to a StringBuilder: a
 * line that hides the control, and the setup of its contextual help. Which lines are written
 * depends on the parent web form's StyleForm and on where the node sits, such as in a grid's
 * columns or a free-style section. The control kind is read from a child ControlInfoNode when one
 * exists. Otherwise it comes from the ControlType property of the attribute or domain that the SDT
 * item's Specification names in the KB model. The dotted FieldSpecifier is also resolved through
 * the SDT structure into an access path.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.UDM;
using Artech.Architecture.UI.Framework.UOD;
using Artech.Common;
using Artech.Common.Properties;
using Artech.Common.Helpers.Structure;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.UIProperties;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.Packages.Editors.UI;
using Jalnora.SELDAZO.Packages.Editors.UI.Gen;
using Jalnora.SELDAZO.Packages.Editors.UI.SettingsEditors;
using Jalnora.SELDAZO.ServerGs.Nodes;
using Jalnora.SELDAZO.ServerGs.Nodes.Grids;
using Jalnora.SELDAZO.ServerGs.ObjectHandlers.Grids;
using Jalnora.SELDAZO.ServerGs.UDM.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using Jalnora.SELDAZO.WebPanelBuilderGen.CodeParser;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using LanviRa.Resources;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // The keys that GetTypeProperty is called with below, such as "Variable", "ContextHelpImage"
    // and "TableContainer", match keys declared here, whose templates carry the {InternalName}
    // placeholder.
    [ControlDef("Variable", ControlType_Enum.Table, ControlVisibilityType_Enum.Name, "SDTVar_{InternalName}", true)]
    [VariableDef("SELDAZODynamicComboSourceDPItem", VariableVisibilityType_Enum.Name, "{InternalName}_SourceDPItem", true)]
    [VariableDef("SELDAZODynamicComboCategoryValue", VariableVisibilityType_Enum.Name, "{InternalName}_DynamicComboCategoryValue", true)]
    [ControlDef("RequiredTextBlock", ControlType_Enum.Table, ControlVisibilityType_Enum.Name, "TextBlock_var_Required_{InternalName}", true)]
    [VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Name, "SelectionSummary_{InternalName}", true)]
    [ControlDef("Label", ControlType_Enum.Table, ControlVisibilityType_Enum.Name, "TextBlock_var_{InternalName}", true)]
    [ControlDef("LeftText", ControlType_Enum.Table, ControlVisibilityType_Enum.Name, "{InternalName}_var_LeftText", true)]
    [VariableDef("SELDAZODynamicComboValues", VariableVisibilityType_Enum.Name, "{InternalName}_DynamicComboValues", true)]
    [MethodDef("LanviRaDynamicComboCreateItem", MethodType_Enum.Event, MethodVisibilityType_Enum.Name, "&{InternalName}.CreateItem", true)]
    [VariableDef("GridKeySDT", VariableVisibilityType_Enum.Name, "GridKey_{InternalName}", true)]
    [MethodDef("LanviRaDynamicComboSetValues", MethodType_Enum.Method, MethodVisibilityType_Enum.Name, "'{InternalName}_SetValues'", true)]
    [VariableDef("SELDAZODynamicComboValue", VariableVisibilityType_Enum.Name, "{InternalName}_DynamicComboValue", true)]
    [VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.Name, "IsVisibleSDTVar_{InternalName}", true)]
    [VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Name, "S_{InternalName}", true)]
    [ControlDef("ContextHelpImage", ControlType_Enum.Table, ControlVisibilityType_Enum.Name, "{InternalName}_var_ContextHelpImage", true)]
    [ControlDef("GridSettingsContainer", ControlType_Enum.Table, ControlVisibilityType_Enum.Name, "{InternalName}_GridSettingsContainer", true)]
    [NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(Icons), InternalNameVisible = false, InternalNameDescription = "Name", CaptionProperties = "SDT:Field")]
    [ControlDef("RightText", ControlType_Enum.Table, ControlVisibilityType_Enum.Name, "{InternalName}_var_RightText", true)]
    [ControlDef("TableContainer", ControlType_Enum.Table, ControlVisibilityType_Enum.Name, "Table_Container_{InternalName}", true)]
    [ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.Table, ControlVisibilityType_Enum.Name, "RunTimeSelector_TextBlock_{InternalName}", true)]
    [ControlDef("ColumnsFilterSection", ControlType_Enum.Table, ControlVisibilityType_Enum.Name, "{InternalName}_ColumnsFilterSection", true)]
    public partial class SDTVariableNode : BaseDesignerNode, IElementRelativePosition, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridSDTVariableNode, IGridItem, IGetAvailableConditionalColumnClasses, ICustomizableColumn, IMethodsGenerator, IVariablesDefinitionGenerator, IStandardGridDataColumn, IStandardGridColumn
    {
        // Writes at most one line, and only for a node that is not Visible. Old-style forms hide
        // the table container, unless the node is in a free-style section. Every other style hides
        // the variable control itself.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AppendVisibilityInitializationCode(StringBuilder sb)
        {
            if (Visible)
            {
                return;
            }
            // A hidden node whose parent control is a GridColumnsNode gets no line from this
            // method at all.
            if (GetParentControlType() is GridColumnsNode)
            {
                return;
            }
            // The cast needs a WebFormNode ancestor; its StyleForm chooses which control name is
            // hidden.
            if (((WebFormNode)GetParentWithTypeKey(WebFormNode.TypeDescriptor.FullName)).StyleForm == WebFormGenerators_Enum.OldStyle)
            {
                if (IsInsideParentType<FreeStyleSectionNode>())
                {
                    sb.AppendLine((string)GetTypeProperty("Variable") + ".Visible = False");
                }
                else
                {
                    // The container name comes from GetTableContainerControlName, not from the
                    // "Variable" key.
                    sb.AppendLine(GetTableContainerControlName() + ".Visible = False");
                }
                return;
            }
            sb.AppendLine((string)GetTypeProperty("Variable") + ".Visible = False");
        }

        // AppendContextualHelpInitializationCode uses this test to skip non-old-style output for
        // nodes inside grid columns or free-style sections.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool ContextHelpIsInitializedInLoadEvent()
        {
            return IsInsideParentType<GridColumnsNode>() || IsInsideParentType<FreeStyleSectionNode>();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void AppendContextualHelpInitializationCode(StringBuilder sb)
        {
            // Nothing is written when the help value is null or empty, or when the node is hidden.
            if (string.IsNullOrEmpty(ContextualHelpValue) || Visible == false)
            {
                return;
            }

            WebFormGenerators_Enum styleForm = ((WebFormNode)GetParentWithTypeKey(WebFormNode.TypeDescriptor.FullName)).StyleForm;

            if (styleForm == WebFormGenerators_Enum.OldStyle)
            {
                // In an old-style grid column the help goes into the column title, because that
                // branch writes no separate image control.
                if (GetParentControlType() is GridColumnsNode)
                {
                    sb.AppendLine((string)GetTypeProperty("Variable") + ".TitleFormat = 3");
                    // ContextualHelpValue is pasted in as code text, not as a quoted literal. For
                    // example, a value of &Txt yields "...Udp(&Txt) + ..." in the generated Title
                    // expression, next to the description div.
                    sb.AppendLine((string)GetTypeProperty("Variable") + ".Title = '<div class=\"LanviRaSection_FloatLeft\">" + GetDescriptionValue() + "</div><div class=\"SELDAZOContextHelp\" title=\"' + LanviRaEncodeForHtmlAttribute.Udp(" + ContextualHelpValue + ") + '\"/>'");
                }
                else
                {
                    // Outside grid columns, old-style forms put the help in the tooltip of the
                    // ContextHelpImage control.
                    sb.AppendLine((string)GetTypeProperty("ContextHelpImage") + ".TooltipText = " + ContextualHelpValue);
                }
                return;
            }
            // Grid-column and free-style nodes return here for every non-old style.
            if (ContextHelpIsInitializedInLoadEvent())
            {
                return;
            }
            // Only NewStyle writes the control-list code; any other style value writes nothing.
            if (styleForm == WebFormGenerators_Enum.NewStyle)
            {
                AppendContextHelpUserControlLoadCode(sb);
            }
        }

        // Writes four or five lines that build a ControlsListItem. The first line assigns a new
        // item to the web form's shared item variable. Then come the attached control's
        // InternalName, an optional Position and the Html, and last the item is appended to the
        // web form's list. Because the item is created anew before its fields are set, each node
        // can reuse the same variable. Add has to come last so that the item already holds its
        // values.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AppendContextHelpUserControlLoadCode(StringBuilder sb)
        {
            WebFormNode webFormNode = ((WebFormNode)GetParentWithTypeKey(WebFormNode.TypeDescriptor.FullName));
            string contextualHelpControlsListItem = (string)webFormNode.GetTypeProperty("ContextualHelpControlsListItem");
            sb.AppendLine("&" + contextualHelpControlsListItem + " = new SELDAZOControlsList.ControlsListItem()");
            sb.AppendLine("&" + contextualHelpControlsListItem + ".AttachedControl = " + (string)GetTypeProperty("Variable") + ".InternalName");
            // Only dynamic control-info kinds and PopupHelpClone get the "up" position.
            if (IsDynamicControlInfo || IsControlInfo(LanviRaControlType_Enum.PopupHelpClone))
            {
                sb.AppendLine("&" + contextualHelpControlsListItem + ".Position = \"up\"");
            }
            // As in the old-style title, the help value is written as an expression, not quoted.
            sb.AppendLine("&" + contextualHelpControlsListItem + ".Html = " + ContextualHelpValue);
            sb.AppendLine("&" + (string)webFormNode.GetTypeProperty("ContextualHelpControlsList") + ".Add(&" + contextualHelpControlsListItem + ")");
        }

        // True for PopupHelpDiv and Slider controls. A DynamicCombo counts only when its input
        // type is Descriptions. Every other control type is false.
        internal bool IsDynamicControlInfo
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                if (IsControlInfo(LanviRaControlType_Enum.PopupHelpDiv) || IsControlInfo(LanviRaControlType_Enum.Slider))
                {
                    return true;
                }
                if (!IsControlInfo(LanviRaControlType_Enum.DynamicCombo))
                {
                    return false;
                }
                // A ControlInfoNode child overrides the KB settings, just as it does in
                // IsControlInfo.
                ControlInfoNode controlInfoNode = GetChildByType<ControlInfoNode>();
                if (controlInfoNode != null)
                {
                    return controlInfoNode.InputType == Jalnora.Genexus.Common.Properties.ATT.InputType_Enum.Descriptions;
                }
                // Without a child node, IsControlInfo returned true only after finding an
                // Attribute or Domain for the Specification, so this lookup reads InputType from
                // that same object.
                SDTItem sdtItem = (SDTItem)GetSDTFromReference(SDT).GetItemByForeign(FieldSpecifier);
                return ((PropertiesObject)(((WebFormNode)GetParentWithTypeKey(WebFormNode.TypeDescriptor.FullName)).KBModel.GetObject(sdtItem.Specification)))
                    .GetPropertyValue<int>("InputType") == (int)Jalnora.Genexus.Common.Properties.ATT.InputType_Enum.Descriptions;
            }
        }

        // Compares the node's control type with controlType. A ControlInfoNode child wins.
        // Otherwise the SDT item found by FieldSpecifier is resolved through its Specification in
        // the web form's KB model.
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal bool IsControlInfo(LanviRaControlType_Enum controlType)
        {
            ControlInfoNode controlInfoNode = GetChildByType<ControlInfoNode>();
            if (controlInfoNode != null)
            {
                return (controlInfoNode.ControlType == controlType);
            }
            SDTItem sdtItem = (SDTItem)GetSDTFromReference(SDT).GetItemByForeign(FieldSpecifier);
            // An item without a Specification cannot carry a control type, so the answer is false.
            if (sdtItem.Specification == null)
            {
                return false;
            }
            KBObject item = ((WebFormNode)GetParentWithTypeKey(WebFormNode.TypeDescriptor.FullName)).KBModel.GetObject(sdtItem.Specification);
            if (item == null)
            {
                return false;
            }
            // Only attributes and domains are checked; each reads its integer ControlType property
            // and compares it with the enum value.
            if (item is Jalnora.Genexus.Common.Objects.Attribute)
            {
                return (((PropertiesObject)(Jalnora.Genexus.Common.Objects.Attribute)item).GetPropertyValue<int>("ControlType") == (int)controlType);
            }
            if (item is Domain)
            {
                return (((PropertiesObject)((Domain)item)).GetPropertyValue<int>("ControlType") == (int)controlType);
            }
            // Any other kind of KB object gives false.
            return false;
        }

        // Walks the dot-separated FieldSpecifier through the SDT structure and builds an access
        // path, putting "Item(0)." before a field whose containing level is a collection. Example:
        // "Lines.Amount", with a non-collection root and a collection level Lines: step 0 appends
        // "Lines", step 1 appends ".Item(0).Amount", and the result is "Lines.Item(0).Amount".
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetFieldSpecifier()
        {
            Jalnora.Genexus.Common.Objects.SDT sdt = GetSDTFromReference(SDT);
            SDTStructurePart sdtStructurePart = sdt.Parts.Get<SDTStructurePart>();
            string[] array = FieldSpecifier.Split('.');
            StringBuilder stringBuilder = new StringBuilder();
            int lastIndex = 0;
            ISDTStructureItem iSDTStructureItem = sdtStructurePart.Structure;
            // The loop stops early once the current item is no longer a level, which means a leaf
            // field was reached before every segment was used.
            for (int i = 0; i < array.Length && iSDTStructureItem is SDTLevel; i++)
            {
                SDTLevel level = (SDTLevel)iSDTStructureItem;
                string field = array[i];
                if (i > 0)
                {
                    stringBuilder.Append(".");
                }
                if (level.IsCollection)
                {
                    stringBuilder.Append("Item(0)." + field);
                }
                else
                {
                    stringBuilder.Append(field);
                }
                IEnumerable<IStructureItem> source = from p in (IEnumerable<IStructureItem>)level.Items
                                                     where ((SDTBaseItem)p).Name == field
                                                     select p;
                // A segment with no matching item name at the current level throws, naming the
                // field and the SDT.
                if (source.Count() <= 0)
                {
                    throw new WebPanelDesignerException(string.Format(Messages.ElementInReferenceDoesNotExists, field, sdt.Name));
                }
                // If several items share the name, the first one is used.
                iSDTStructureItem = (ISDTStructureItem)source.ElementAt(0);
                lastIndex = i;
            }
            // A path that ends on a level, not on a leaf field, returns null.
            if (iSDTStructureItem is SDTLevel)
            {
                return null;
            }
            // Segments left over after a leaf also return null. For example, "Amount.X" with
            // Amount a leaf ends the loop at i = 1 with lastIndex 0, and 0 differs from 2 - 1.
            if (lastIndex != array.Length - 1)
            {
                return null;
            }
            return stringBuilder.ToString();
        }

        // Exposes the SelectedKey property through a method.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool IsSelectedKey()
        {
            return SelectedKey;
        }

        // Returns the raw help expression, the same text that the methods above paste into
        // generated code.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetContextualHelpValue()
        {
            return ContextualHelpValue;
        }
    }
}
