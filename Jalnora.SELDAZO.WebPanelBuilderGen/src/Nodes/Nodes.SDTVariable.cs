/*
 * Builds pieces of generated web-panel source for a node that shows one field of a structured-type
 * variable, appending text lines to a caller's StringBuilder. Visibility and contextual-help setup
 * pick their target (the variable control, its table container, an HTML title, a tooltip or a
 * controls-list item) from the form's layout engine and from whether the node sits under a grid
 * columns node. Control-kind checks first use a child ControlInfoNode and otherwise read the
 * ControlType or InputType property of the attribute or domain behind the referenced field.
 * GetFieldSpecifier walks the dotted field path through the structure levels and inserts Item(0)
 * at collection levels.
 */
#region

using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Helpers;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Exceptions;
using Artech.Common.Helpers;
using Artech.Common.Helpers.Structure;
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Parts.WebForm;
using LanviRa.Resources;
using LanviRa.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
#endregion

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Each ControlDef, VariableDef and MethodDef pairs a logical name with a name template holding
    // {InternalName}; this file looks up logical names such as Variable, ContextHelpImage and
    // ContextualHelp-related controls through fixCtr.
    [NodeDefinition(
      "SDTVariable",
      false,
      "LanviRa.Resources.Icons, SDT",
      typeof(Icons),
      InternalNameVisible = false,
      InternalNameDescription = "Name",
      CaptionProperties = "SDT:Field")]
    [ControlDef("Variable", ControlType_Enum.None, ControlVisibilityType_Enum.PropertyLinked, "SDTVar_{InternalName}", true)]
    [ControlDef("RightText", ControlType_Enum.None, ControlVisibilityType_Enum.PropertyLinked, "{InternalName}_var_RightText", true)]
    [ControlDef("LeftText", ControlType_Enum.None, ControlVisibilityType_Enum.PropertyLinked, "{InternalName}_var_LeftText", true)]
    [ControlDef("Label", ControlType_Enum.None, ControlVisibilityType_Enum.PropertyLinked, "TextBlock_var_{InternalName}", true)]
    [ControlDef("RequiredTextBlock", ControlType_Enum.None, ControlVisibilityType_Enum.PropertyLinked, "TextBlock_var_Required_{InternalName}", true)]
    [ControlDef("ContextHelpImage", ControlType_Enum.None, ControlVisibilityType_Enum.PropertyLinked, "{InternalName}_var_ContextHelpImage", true)]
    [ControlDef("TableContainer", ControlType_Enum.None, ControlVisibilityType_Enum.PropertyLinked, "Table_Container_{InternalName}", true)]
    [ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.None, ControlVisibilityType_Enum.PropertyLinked, "RunTimeSelector_TextBlock_{InternalName}", true)]
    [ControlDef("ColumnsFilterSection", ControlType_Enum.None, ControlVisibilityType_Enum.PropertyLinked, "{InternalName}_ColumnsFilterSection", true)]
    [ControlDef("GridSettingsContainer", ControlType_Enum.None, ControlVisibilityType_Enum.PropertyLinked, "{InternalName}_GridSettingsContainer", true)]
    [VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.PropertyLinked, "S_{InternalName}", true)]
    [VariableDef("K2BDynamicComboSourceDPItem", VariableVisibilityType_Enum.PropertyLinked, "{InternalName}_SourceDPItem", true)]
    [VariableDef("K2BDynamicComboCategoryValue", VariableVisibilityType_Enum.PropertyLinked, "{InternalName}_DynamicComboCategoryValue", true)]
    [VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.PropertyLinked, "SelectionSummary_{InternalName}", true)]
    [VariableDef("K2BDynamicComboValues", VariableVisibilityType_Enum.PropertyLinked, "{InternalName}_DynamicComboValues", true)]
    [VariableDef("GridKeySDT", VariableVisibilityType_Enum.PropertyLinked, "GridKey_{InternalName}", true)]
    [VariableDef("K2BDynamicComboValue", VariableVisibilityType_Enum.PropertyLinked, "{InternalName}_DynamicComboValue", true)]
    [VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.PropertyLinked, "IsVisibleSDTVar_{InternalName}", true)]
    [MethodDef("LanviRaDynamicComboCreateItem", MethodType_Enum.Method, MethodVisibilityType_Enum.PropertyLinked, "&{InternalName}.CreateItem", true)]
    [MethodDef("LanviRaDynamicComboSetValues", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.PropertyLinked, "'{InternalName}_SetValues'", true)]
    public partial class SDTVariableNode : BaseDesignerNode,
        IElementRelativePosition,
        IWebFormGenerator,
        IAbstractWebFormGenerator,
        INodeIsVisibleProperty,
        INodeGetDefaultValue,
        IVariablesGenerator,
        IGridSDTVariableNode,
        IGridItem,
        IGetAvailableConditionalColumnClasses,
        ICustomizableColumn,
        IMethodsGenerator,
        IVariablesDefinitionGenerator,
        IStandardGridDataColumn,
        IStandardGridColumn
    {
        // Emits at most one line, and only for a node whose Visible flag is false.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AppendVisibilityInitializationCode(StringBuilder sb)
        {
            if (this.Visible)
                return;

            // Nodes placed directly under a grid columns node get no visibility line from this
            // method.
            if (Parent is GridColumnsNode)
                return;

            // With LayoutDefinition and ShouldGenerateGridColumn false, the emitted line is the
            // table container name followed by ".Visible = False"; when it is true, the variable
            // control is hidden instead.
            if (WebFormNode.LayoutEngineUsedBySettingsContainer(NodeIndependientFunctions.GetFormNode(this) as WebFormNode) == WebFormGenerators_Enum.LayoutDefinition)
            {
                if (this.ShouldGenerateGridColumn())
                    sb.AppendLine(this.fixCtr("Variable") + ".Visible = False");
                else
                    sb.AppendLine(this.GetTableContainerControlName() + ".Visible = False");
                return;
            }

            // Every other layout engine hides the variable control itself.
            sb.AppendLine(this.fixCtr("Variable") + ".Visible = False");
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool ContextHelpIsInitializedInLoadEvent()
        {
            return this.IsInsideParentType<GridColumnsNode>() || this.IsInsideParentType<FreeStyleSectionNode>();
        }

        // ContextualHelpValue is spliced into the generated code as an expression, not wrapped in
        // quotes, so it must already be valid source text there.
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void AppendContextualHelpInitializationCode(StringBuilder sb)
        {
            // An empty help value or a hidden node produces no output under any layout engine.
            if (string.IsNullOrEmpty(ContextualHelpValue) || !Visible)
                return;

            var WebFormNodeLayoutEngineUsed = WebFormNode.LayoutEngineUsedBySettingsContainer(NodeIndependientFunctions.GetFormNode(this) as WebFormNode);
            if (WebFormNodeLayoutEngineUsed == WebFormGenerators_Enum.LayoutDefinition)
            {
                // Inside grid columns there is no separate help image, so the help is folded into
                // the column title as HTML.
                if (Parent is GridColumnsNode)
                {
                    sb.AppendLine(this.fixCtr("Variable") + ".TitleFormat = 3");
                    // The description sits in a float-left div and the help text goes,
                    // HTML-attribute encoded at run time, into the title attribute of a second
                    // div.
                    sb.AppendLine(this.fixCtr("Variable") + ".Title = '<div class=\"LanviRaSection_FloatLeft\">" + GetDescriptionValue() + "</div><div class=\"K2BContextHelp\" title=\"' + LanviRaEncodeForHtmlAttribute.Udp(" + ContextualHelpValue + ") + '\"/>'");
                }
                else
                {
                    sb.AppendLine(this.fixCtr("ContextHelpImage") + ".TooltipText = " + ContextualHelpValue);
                }
                return;
            }

            // For layout engines other than LayoutDefinition, nodes inside grid columns or
            // free-style sections return here without output.
            if (ContextHelpIsInitializedInLoadEvent())
                return;

            // Only the BootstrapGrid engine gets controls-list code; any other engine ends with
            // nothing appended.
            if (WebFormNodeLayoutEngineUsed == WebFormGenerators_Enum.BootstrapGrid)
                AppendContextHelpUserControlLoadCode(sb);
        }

        // Reads two variable names from the form node's ContextualHelpControlsListItem and
        // ContextualHelpControlsList properties. It then emits lines in a fixed order: create the
        // item, set its attached control, optional position and HTML, then add it to the list last
        // so the added item is fully set.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AppendContextHelpUserControlLoadCode(StringBuilder sb)
        {
            WebFormNode formNode = NodeIndependientFunctions.GetFormNode(this) as WebFormNode;
            string propertyValue = (string)formNode.GetPropertyValue("ContextualHelpControlsListItem");
            sb.AppendLine("&" + propertyValue + " = new K2BControlsList.ControlsListItem()");
            sb.AppendLine("&" + propertyValue + ".AttachedControl = " + this.fixCtr("Variable") + ".InternalName");
            // Dynamic combos and list boxes and radio controls get Position "up"; other controls
            // keep the item's default position.
            if (this.IsDynamicControlInfo || this.IsControlInfo(LanviRaControlType_Enum.Radio))
                sb.AppendLine("&" + propertyValue + ".Position = \"up\"");
            sb.AppendLine("&" + propertyValue + ".Html = " + this.ContextualHelpValue);
            sb.AppendLine("&" + (string)formNode.GetPropertyValue("ContextualHelpControlsList") + ".Add(&" + propertyValue + ")");
        }

        // True for dynamic combo or list boxes. A plain ComboBox counts as dynamic when its input
        // type is Descriptions, read from the child ControlInfoNode if present, else from the
        // field attribute's InputType property compared with 1.
        internal bool IsDynamicControlInfo
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                if (this.IsControlInfo(LanviRaControlType_Enum.DynamicComboBox) || this.IsControlInfo(LanviRaControlType_Enum.DynamicListBox))
                    return true;

                if (!this.IsControlInfo(LanviRaControlType_Enum.ComboBox))
                    return false;

                ControlInfoNode childByType = this.GetChildByType<ControlInfoNode>();
                if (childByType != null)
                    return childByType.InputType == global::Artech.Genexus.Common.Properties.ATT.InputType_Enum.Descriptions;

                // This fallback indexes the structure by FieldSpecifier and reads the item's
                // Attribute directly.
                SDTItem sdtItem = (SDTItem)this.GetSDTFromReference(this.SDT)[this.FieldSpecifier];
                return ((PropertiesObject)this.KB.DesignModel.Objects.Get(sdtItem.Attribute.Guid)).GetPropertyValue<int>("InputType") == 1;
            }
        }

        // A child ControlInfoNode overrides the knowledge-base definition; without one, the
        // field's attribute is loaded and its ControlType property is compared with the enum's
        // integer value.
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal bool IsControlInfo(LanviRaControlType_Enum controlType)
        {
            ControlInfoNode childByType = this.GetChildByType<ControlInfoNode>();
            if (childByType != null)
                return childByType.ControlType == controlType;

            SDTItem sdtItem = (SDTItem)this.GetSDTFromReference(this.SDT)[this.FieldSpecifier];
            // Fields without an attribute, attributes not found in the model, and objects that are
            // neither Attribute nor Domain all yield false.
            if (sdtItem.Attribute == null)
                return false;

            KBObject kbObject = this.KB.DesignModel.Objects.Get(sdtItem.Attribute.Guid);
            if (kbObject == null)
                return false;

            if (kbObject is Artech.Genexus.Common.Objects.Attribute)
                return ((PropertiesObject)(kbObject as Artech.Genexus.Common.Objects.Attribute)).GetPropertyValue<int>("ControlType") == (int)controlType;

            if (kbObject is Domain)
                return ((PropertiesObject)(kbObject as Domain)).GetPropertyValue<int>("ControlType") == (int)controlType;

            return false;
        }

        // Turns FieldSpecifier into an access path for generated code. Example: with a
        // non-collection root and "Lines.Amount" where Lines is a collection level, step 0 appends
        // "Lines", step 1 appends ".Item(0).Amount", and the result is "Lines.Item(0).Amount".
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetFieldSpecifier()
        {
            Artech.Genexus.Common.Objects.SDT sdt = this.GetSDTFromReference(this.SDT);
            SDTStructurePart part = sdt.Parts.Get<SDTStructurePart>();
            string[] collection = this.FieldSpecifier.Split(new char[] { '.' });
            StringBuilder stringBuilder = new StringBuilder();
            int lastIndex = 0;
            ISDTStructureItem sdtStructureItem = (ISDTStructureItem)part.Root;

            // The walk stops early once the current item is a leaf rather than a level.
            for (int index = 0; index < collection.Length && sdtStructureItem is SDTLevel; index++)
            {
                SDTLevel sdtLevel = sdtStructureItem as SDTLevel;
                string field = collection[index];
                if (index > 0)
                    stringBuilder.Append(".");
                // Item(0) is added when the level that contains the segment is a collection, so a
                // collection root makes the path start with "Item(0).".
                if (sdtLevel.IsCollection)
                    stringBuilder.Append("Item(0)." + field);
                else
                    stringBuilder.Append(field);

                // When several items share the name, the first match is taken.
                IEnumerable<IStructureItem> source = ((StructureItem<SDTLevelEntity>)sdtLevel).Items.Where(item => item.Name == field);
                // A segment with no matching item throws rather than returning null.
                if (source.Count() <= 0)
                    throw new WebPanelDesignerException(this.getMessages().SDTGridError(field, sdt.Name));

                sdtStructureItem = (ISDTStructureItem)source.ElementAt(0);
                lastIndex = index;
            }

            // A path ending on a level names a sub-structure, not a value, so null is returned.
            if (sdtStructureItem is SDTLevel)
                return null;

            // A leaf reached before the last segment, such as "Amount.X" with Amount a leaf,
            // leaves lastIndex at 0 of 1 and returns null.
            if (lastIndex == collection.Length - 1)
                return stringBuilder.ToString();

            return null;
        }

        // Exposes the SelectedKey property through a method.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool IsSelectedKey()
        {
            return this.SelectedKey;
        }

        // Returns the raw help expression with no encoding applied.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetContextualHelpValue()
        {
            return this.ContextualHelpValue;
        }
    }
}
