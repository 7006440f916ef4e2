/*
 * Emits lines of generated code into caller-supplied StringBuilders for a node bound to one field
 * of an SDT. The node's control type comes from a child ControlInfoNode when one exists; otherwise
 * it is looked up from the source type of the SDT item in the KB model. That control type decides
 * whether the generated contextual-help item gets an "up" position. The visibility and help
 * emitters choose their output from the generator kind and the node's parent. GetFieldSpecifier
 * turns the dotted field path into an access expression, with "Item(0)" added for collection
 * levels.
 */
using System;
using System.Linq;
using System.Text;
using Jalnora.Architecture.Common.Entities;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Services;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Common.Helpers;
using Jalnora.Common.Helpers.Types;
using Jalnora.Common.Properties;
using Jalnora.Common.Services;
using Jalnora.Genexus.Common.Entities;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Parts.SDT;
using Jalnora.Genexus.Common.Properties;
using Jalnora.Genexus.Common.Properties.ATT;
using Jalnora.Udm.Framework;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.DataPanel.Part;
using Jalnora.SELDAZO.DataPanel.CommonGeneration;
using Jalnora.SELDAZO.Common;
using LanviRa.Utils;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.DataPanel.Nodes;
using SDTAttribute = Jalnora.Genexus.Common.Objects.Attribute;
using Jalnora.SELDAZO.ObjectDesigner.Extensibility;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers.ColumnDesign;
using Jalnora.SELDAZO.WebForms.Generator.Nodes;
using Jalnora.SELDAZO.WebForms.Generator;
using Jalnora.Architecture.Common.Collections;
using Jalnora.SELDAZO.WebForms.Generator.Generation;
using Jalnora.SELDAZO.Common.Events;
using Jalnora.SELDAZO.WebPanelBuilderGen.Extensions;
using Jalnora.SELDAZO.WebPanelBuilderGen.Generation;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // GetControlName("ContextHelpImage") below uses one of the control names declared in these
    // attributes; each pattern is built on {InternalName}.
    [ControlDef("Variable", ControlType_Enum.Reference, ControlVisibilityType_Enum.Property, "SDTVar_{InternalName}", true)]
    [VariableDef("SELDAZODynamicComboSourceDPItem", VariableVisibilityType_Enum.VariableOnly, "{InternalName}_SourceDPItem", true)]
    [VariableDef("SELDAZODynamicComboCategoryValue", VariableVisibilityType_Enum.VariableOnly, "{InternalName}_DynamicComboCategoryValue", true)]
    [ControlDef("RequiredTextBlock", ControlType_Enum.Reference, ControlVisibilityType_Enum.Property, "TextBlock_var_Required_{InternalName}", true)]
    [VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.VariableOnly, "SelectionSummary_{InternalName}", true)]
    [ControlDef("Label", ControlType_Enum.Reference, ControlVisibilityType_Enum.Property, "TextBlock_var_{InternalName}", true)]
    [ControlDef("LeftText", ControlType_Enum.Reference, ControlVisibilityType_Enum.Property, "{InternalName}_var_LeftText", true)]
    [VariableDef("SELDAZODynamicComboValues", VariableVisibilityType_Enum.VariableOnly, "{InternalName}_DynamicComboValues", true)]
    [MethodDef("LanviRaDynamicComboCreateItem", MethodType_Enum.AddCommand, MethodVisibilityType_Enum.CodeOnly, "&{InternalName}.CreateItem", true)]
    [VariableDef("GridKeySDT", VariableVisibilityType_Enum.VariableOnly, "GridKey_{InternalName}", true)]
    [MethodDef("LanviRaDynamicComboSetValues", MethodType_Enum.Event, MethodVisibilityType_Enum.CodeOnly, "'{InternalName}_SetValues'", true)]
    [VariableDef("SELDAZODynamicComboValue", VariableVisibilityType_Enum.VariableOnly, "{InternalName}_DynamicComboValue", true)]
    [VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.VariableOnly, "IsVisibleSDTVar_{InternalName}", true)]
    [VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.VariableOnly, "S_{InternalName}", true)]
    [ControlDef("ContextHelpImage", ControlType_Enum.Reference, ControlVisibilityType_Enum.Property, "{InternalName}_var_ContextHelpImage", true)]
    [ControlDef("GridSettingsContainer", ControlType_Enum.Reference, ControlVisibilityType_Enum.Property, "{InternalName}_GridSettingsContainer", true)]
    [NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(Icons), InternalNameVisible = false,
        InternalNameDescription = "Name", CaptionProperties = "SDT:Field")]
    [ControlDef("RightText", ControlType_Enum.Reference, ControlVisibilityType_Enum.Property, "{InternalName}_var_RightText", true)]
    [ControlDef("TableContainer", ControlType_Enum.Reference, ControlVisibilityType_Enum.Property, "Table_Container_{InternalName}", true)]
    [ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.Reference, ControlVisibilityType_Enum.Property, "RunTimeSelector_TextBlock_{InternalName}", true)]
    [ControlDef("ColumnsFilterSection", ControlType_Enum.Reference, ControlVisibilityType_Enum.Property, "{InternalName}_ColumnsFilterSection", true)]
    public partial class SDTVariableNode : BaseDesignerNode, IElementRelativePosition,
                                     IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty,
                                     INodeGetDefaultValue, IVariablesGenerator, IGridSDTVariableNode,
                                     IGridItem, IGetAvailableConditionalColumnClasses,
                                     ICustomizableColumn, IMethodsGenerator, IVariablesDefinitionGenerator,
                                     IStandardGridDataColumn, IStandardGridColumn
    {
        void AppendVisibilityInitializationCode(StringBuilder sb)
        {
            if (this.Visible)
                return;

            // Only the direct parent is checked here, so a node nested deeper under a grid column
            // still gets a line.
            if (this.Parent is GridColumnsNode)
                return;

            switch (GetWebFormGenerator())
            {
                case WebFormGenerators_Enum.WebPanel:
                    string column = IsAutogeneratedInGrid() ? GetControlVariableName() : GetTableContainerControlName();

                    sb.AppendLine(column + ".Visible = False");
                    break;

                default:
                    sb.AppendLine(GetControlVariableName() + ".Visible = False");
                    break;
            }
        }

        // True when any ancestor is a grid-columns or free-style section node, not just the direct
        // parent. The WorkWithPlus branch below uses it to skip emitting help code.
        bool ContextHelpIsInitializedInLoadEvent()
        {
            return base.IsInsideParentType<GridColumnsNode>()
                   || base.IsInsideParentType<FreeStyleSectionNode>();
        }

        // ContextualHelpValue is appended unquoted, so it must already be a valid expression in
        // the generated code. No line is written when it is empty or the node is hidden.
        // Generators other than WebPanel and WorkWithPlus also get no line.
        internal void AppendContextualHelpInitializationCode(StringBuilder sb)
        {
            if (String.IsNullOrEmpty(this.ContextualHelpValue))
                return;

            if (!Visible)
                return;

            switch (GetWebFormGenerator())
            {
                case WebFormGenerators_Enum.WebPanel:
                    // A direct grid-column child shows its help in the column title. The title is
                    // a generated string literal that concatenates the description with the
                    // encoded help value. Any other node puts the help value on its
                    // ContextHelpImage control's tooltip.
                    if (this.Parent is GridColumnsNode)
                    {
                        sb.AppendLine(this.GetControlVariableName() + ".TitleFormat = " + "3");
                        sb.AppendLine(this.GetControlVariableName() + ".Title = '<div class=\"LanviRaSection_FloatLeft\">" + this.GetDescriptionValue() + "</div>" + "<div class=\"SELDAZOContextHelp\" title=\"' + LanviRaEncodeForHtmlAttribute.Udp(" + this.ContextualHelpValue + ") + '\"/>'");
                    }
                    else
                    {
                        sb.AppendLine(this.GetControlName("ContextHelpImage") + ".TooltipText = " + this.ContextualHelpValue);
                    }
                    break;

                // Nested grid or free-style nodes get no help code from here.
                case WebFormGenerators_Enum.WorkWithPlus:
                    if (ContextHelpIsInitializedInLoadEvent())
                        break;

                    AppendContextHelpUserControlLoadCode(sb);
                    break;
            }
        }

        // Assumes an enclosing WebFormNode whose dictionary holds both variable names used here.
        // The steps must run in order: create the item, attach the control's InternalName,
        // optionally set Position, set Html, then add it to the list. Adding before the fields are
        // set would put an incomplete item in the list.
        void AppendContextHelpUserControlLoadCode(StringBuilder sb)
        {
            WebFormNode webform = this.FindFirstParent<WebFormNode>();

            string contextualHelpItem = (string)webform.GetDictionaryInformation("ContextualHelpControlsListItem");

            sb.AppendLine("&" + contextualHelpItem + " = new SELDAZOControlsList.ControlsListItem()");
            sb.AppendLine("&" + contextualHelpItem + ".AttachedControl = " + this.GetControlVariableName() + ".InternalName");

            // Dynamic controls and edit controls get the "up" position; every other control type
            // leaves Position unset.
            if (IsDynamicControlInfo || IsControlInfo(LanviRaControlType_Enum.Edit))
            {
                sb.AppendLine("&" + contextualHelpItem + ".Position = \"up\"");
            }

            sb.AppendLine("&" + contextualHelpItem + ".Html = " + ContextualHelpValue);

            sb.AppendLine("&" + webform.GetDictionaryInformation("ContextualHelpControlsList") + ".Add(&" +  contextualHelpItem +  ")");
        }

        // True for DynamicCombo and DynamicListBox. A plain Combo counts as dynamic only when its
        // InputType is Descriptions. That InputType comes from the child ControlInfoNode if
        // present, else from the KB object named by the SDT item's source type. Any other control
        // type returns false.
        internal bool IsDynamicControlInfo
        {
            get
            {
                if (IsControlInfo(LanviRaControlType_Enum.DynamicCombo) || IsControlInfo(LanviRaControlType_Enum.DynamicListBox))
                    return true;

                if (!IsControlInfo(LanviRaControlType_Enum.Combo))
                    return false;

                ControlInfoNode controlInfoNodeForDynamicControl = GetChildByType<ControlInfoNode>();
                if (controlInfoNodeForDynamicControl == null)
                {
                    // This fallback re-resolves the SDT item because no ControlInfoNode overrides
                    // the source type's properties.
                    SDTItem sdtItem = (SDTItem)GetSDTFromReference(this.SDT).Get(this.FieldSpecifier);
                    KBObject obj = this.KBModel.Get(sdtItem.SourceType);
                    return ((PropertiesObject)obj).GetPropertyValue<int>("InputType") == (int)InputType_Enum.Descriptions;
                }

                return controlInfoNodeForDynamicControl.InputType == InputType_Enum.Descriptions;
            }
        }

        // A child ControlInfoNode decides alone, even when the SDT source type says otherwise.
        // Without one, a Domain or Attribute source type supplies its "ControlType" property. A
        // missing source type, an unresolved one, or any other object kind gives false.
        internal bool IsControlInfo(LanviRaControlType_Enum controlType)
        {
            ControlInfoNode controlInfoNode = null;

            if ((controlInfoNode = base.GetChildByType<ControlInfoNode>()) != null)
                return controlInfoNode.ControlType == controlType;

            KBObject sourceType;
            SDTItem sdtItem = (SDTItem)GetSDTFromReference(this.SDT).Get(this.FieldSpecifier);
            if (sdtItem.SourceType != null && (sourceType = this.KBModel.Get(sdtItem.SourceType)) != null)
            {
                if (sourceType is Domain)
                    return ((PropertiesObject)sourceType as Domain).GetPropertyValue<int>("ControlType") == (int)controlType;

                if (sourceType is SDTAttribute)
                    return ((PropertiesObject)sourceType as SDTAttribute).GetPropertyValue<int>("ControlType") == (int)controlType;
            }
            return false;
        }

        // Splits FieldSpecifier on dots and walks the SDT structure from its root level, matching
        // each segment case-insensitively and taking the first match. An unknown segment throws
        // WebPanelDesignerException. The output keeps the specifier's own casing, not the item
        // names. Example: "Customer.Name", where the root is not a collection and Customer is a
        // collection level, yields "Customer.Item(0).Name".
        string GetFieldSpecifier()
        {
            SDT sdt = this.GetSDTFromReference(this.SDT);
            SDTStructurePart structurePart = sdt.Parts.Get<SDTStructurePart>();
            string[] parts = FieldSpecifier.Split(new char[] { '.' });
            StringBuilder sb = new StringBuilder();
            int lastIndex = 0;
            ISDTStructureItem currentEntity = structurePart.SDTLevel;

            // The loop stops early once the current item is not a level, that is, when a leaf is
            // reached before the path ends. lastIndex records the last segment consumed.
            for (int i = 0; i < parts.Length && currentEntity is SDTLevel; i++)
            {
                var level = currentEntity as SDTLevel;
                var field = parts[i];
                if (i > 0)
                {
                    sb.Append(".");
                }

                // The collection flag of the level being searched decides the prefix, so
                // "Item(0)." goes before the child's name rather than after the collection's own
                // name.
                if (level.IsCollection)
                {
                    sb.Append("Item(0)." + field);
                }
                else
                {
                    sb.Append(field);
                }

                var ss = level.Items.Where(x => x.Name.Equals(field, StringComparison.OrdinalIgnoreCase));
                if (ss.Count() <= 0)
                {
                    throw new WebPanelDesignerException(string.Format(Messages.SDTItemNotFound, field, sdt.Name));
                }

                currentEntity = ss.ElementAt(0) as ISDTStructureItem;
                lastIndex = i;
            }

            // A path ending on a level rather than a leaf gives null.
            if (currentEntity is SDTLevel)
                return null;

            // A leaf is accepted only if every segment was consumed. For "Name.X" with Name a
            // leaf, the loop ends with lastIndex 0, not 1, so the result is null.
            if (lastIndex == parts.Length - 1)
                return sb.ToString();

            return null;
        }

        // Exposes the SelectedKey property through a method.
        public bool IsSelectedKey()
        {
            return this.SelectedKey;
        }

        // Returns the raw help expression, unencoded, as used by the emitters above.
        public string GetContextualHelpValue()
        {
            return this.ContextualHelpValue;
        }
    }
}
