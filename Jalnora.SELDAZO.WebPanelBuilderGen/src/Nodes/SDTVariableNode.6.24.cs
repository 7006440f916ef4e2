/*
 * Emits the contextual-help setup statements for a variable bound to a field of a structured data
 * type, and works out that field's control kind and access path.
 * AppendContextualHelpInitializationCode chooses how to emit the help from the enclosing
 * WebFormNode's generator. It can write a grid column title, an image tooltip, or hand off to
 * AppendContextHelpUserControlLoadCode. The control kind comes first from a ControlInfoNode child
 * and otherwise from the attribute or domain the SDT item is based on. Shared inputs are
 * ContextualHelpValue, SDT, FieldSpecifier and the form's global variables.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Architecture.Common.Services;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Architecture.UI.Controls;
using Jalnora.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Architecture.Common.Properties;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Architecture.Common.Helpers;
using Jalnora.Architecture.Common;
using Jalnora.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.Common.Helpers.Cache;
using Jalnora.Architecture.UI.Framework.Helpers;
using LanviRa.Resources;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using LanviRa.Utils.UI;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Each declaration pairs a logical name with a name pattern containing {InternalName}. The
    // logical names passed to GetVariableWithName below, such as "Variable" and
    // "ContextHelpImage", match ControlDef names declared here.
    [NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, InternalNameDescription = "Name", CaptionProperties = "SDT:Field")]
    [ControlDef("RightText", ControlType_Enum.ExtendedControl, ControlVisibilityType_Enum.UDM, "{InternalName}_var_RightText", true)]
    [ControlDef("ContextHelpImage", ControlType_Enum.ExtendedControl, ControlVisibilityType_Enum.UDM, "{InternalName}_var_ContextHelpImage", true)]
    [ControlDef("Variable", ControlType_Enum.ExtendedControl, ControlVisibilityType_Enum.UDM, "SDTVar_{InternalName}", true)]
    [ControlDef("LeftText", ControlType_Enum.ExtendedControl, ControlVisibilityType_Enum.UDM, "{InternalName}_var_LeftText", true)]
    [ControlDef("Label", ControlType_Enum.ExtendedControl, ControlVisibilityType_Enum.UDM, "TextBlock_var_{InternalName}", true)]
    [VariableDef("SELDAZODynamicComboCategoryValue", VariableVisibilityType_Enum.UDM, "{InternalName}_DynamicComboCategoryValue", true)]
    [VariableDef("SELDAZODynamicComboSourceDPItem", VariableVisibilityType_Enum.UDM, "{InternalName}_SourceDPItem", true)]
    [VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.UDM, "IsVisibleSDTVar_{InternalName}", true)]
    [VariableDef("GridKeySDT", VariableVisibilityType_Enum.UDM, "GridKey_{InternalName}", true)]
    [VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.UDM, "SelectionSummary_{InternalName}", true)]
    [VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.UDM, "S_{InternalName}", true)]
    [MethodDef("LanviRaDynamicComboCreateItem", MethodType_Enum.Event, MethodVisibilityType_Enum.UDM, "&{InternalName}.CreateItem", true)]
    [VariableDef("SELDAZODynamicComboValue", VariableVisibilityType_Enum.UDM, "{InternalName}_DynamicComboValue", true)]
    [MethodDef("LanviRaDynamicComboSetValues", MethodType_Enum.Method, MethodVisibilityType_Enum.UDM, "'{InternalName}_SetValues'", true)]
    [ControlDef("RequiredTextBlock", ControlType_Enum.ExtendedControl, ControlVisibilityType_Enum.UDM, "TextBlock_var_Required_{InternalName}", true)]
    [ControlDef("GridSettingsContainer", ControlType_Enum.ExtendedControl, ControlVisibilityType_Enum.UDM, "{InternalName}_GridSettingsContainer", true)]
    [VariableDef("SELDAZODynamicComboValues", VariableVisibilityType_Enum.UDM, "{InternalName}_DynamicComboValues", true)]
    [ControlDef("TableContainer", ControlType_Enum.ExtendedControl, ControlVisibilityType_Enum.UDM, "Table_Container_{InternalName}", true)]
    [ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.ExtendedControl, ControlVisibilityType_Enum.UDM, "RunTimeSelector_TextBlock_{InternalName}", true)]
    [ControlDef("ColumnsFilterSection", ControlType_Enum.ExtendedControl, ControlVisibilityType_Enum.UDM, "{InternalName}_ColumnsFilterSection", true)]
    public partial class SDTVariableNode : BaseDesignerNode, INoSkip, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridSDTVariableNode, IGridItem, IGetAvailableConditionalColumnClasses, ICustomizableColumn, IMethodsGenerator, IVariablesDefinitionGenerator
    {
        // Appends the help initialization commands to sb. The statements emitted depend on the
        // WebFormGenerator value of the nearest WebFormNode ancestor.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal void AppendContextualHelpInitializationCode(StringBuilder sb)
        {
            // An empty or null help value emits nothing, and so does a node that is not visible.
            if (String.IsNullOrEmpty(this.ContextualHelpValue))
                return;

            if (!this.Visible)
                return;

            WebFormGenerators_Enum webFormGenerator = this.GetParentByType<WebFormNode>().WebFormGenerator;
            // The default generator value sets the help directly on controls, with no
            // controls-list item.
            if (webFormGenerator == default(WebFormGenerators_Enum))
            {
                // Inside a grid column the help goes into the column title as HTML.
                // ContextualHelpValue is spliced in as expression text, so it is HTML-encoded by
                // the emitted Udp call when that code runs, not here.
                if (this.Parent is GridColumnsNode)
                {
                    sb.AppendStartCommand(this.GetVariableWithName("Variable") + ".TitleFormat = 3");
                    sb.AppendStartCommand(this.GetVariableWithName("Variable") + ".Title = '<div class=\"LanviRaSection_FloatLeft\">" + this.GetDescriptionValue() + "</div><div class=\"SELDAZOContextHelp\" title=\"' + LanviRaEncodeForHtmlAttribute.Udp(" + this.ContextualHelpValue + ") + '\"/>'");
                }
                else
                {
                    // Outside a grid, the help becomes the tooltip of this node's ContextHelpImage
                    // control.
                    sb.AppendStartCommand((this.GetVariableWithName("ContextHelpImage")) + ".TooltipText = " + this.ContextualHelpValue);
                }
            }
            else if (!this.ContextHelpIsInitializedInLoadEvent() && webFormGenerator == WebFormGenerators_Enum.ASCXUserControl)
            {
                // This path runs only for the user-control generator, and only when the help is
                // not already set up in the load event. Any other generator value emits nothing.
                this.AppendContextHelpUserControlLoadCode(sb);
            }
        }

        // Emits statements that build a controls-list item for this variable and add it to the
        // form's contextual-help list.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void AppendContextHelpUserControlLoadCode(StringBuilder sb)
        {
            WebFormNode webFormNode = this.GetParentByType<WebFormNode>();
            // The item variable's name comes from the form's global variables. Every node
            // therefore emits statements against the same item variable, and each call reassigns
            // it with a fresh instance before use.
            string controlListItemName = (string)webFormNode.GetGlobalVariableValue("ContextualHelpControlsListItem");

            sb.AppendStartCommand("&" + controlListItemName + " = new SELDAZOControlsList.ControlsListItem()");

            sb.AppendStartCommand("&" + controlListItemName + ".AttachedControl = " + this.GetVariableWithName("Variable") + ".InternalName");

            // Dynamic controls and Edit controls get Position "up". Other control types keep
            // whatever default the item has.
            if (IsDynamicControlInfo
                || IsControlInfo(LanviRaControlType_Enum.Edit))
            {
                sb.AppendStartCommand("&" + controlListItemName + ".Position = \"up\"");
            }

            sb.AppendStartCommand("&" + controlListItemName + ".Html = " + this.ContextualHelpValue);

            // A list item in the variable must be added after setting the properties above to avoid problems such as missing description for radio and checkbox.
            sb.AppendStartCommand("&" + webFormNode.GetGlobalVariableValue("ContextualHelpControlsList") + ".Add(&" + controlListItemName + ")");

        }

        // True for DynamicComboBox and DynamicListBox. A ComboBox counts only when its input type
        // is Descriptions, and any other control type gives false.
        internal bool IsDynamicControlInfo
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                if (this.IsControlInfo(LanviRaControlType_Enum.DynamicComboBox))
                    return true;

                if (this.IsControlInfo(LanviRaControlType_Enum.DynamicListBox))
                    return true;

                if (!this.IsControlInfo(LanviRaControlType_Enum.ComboBox))
                    return false;

                // A ControlInfoNode child overrides the attribute settings, matching the
                // precedence used in IsControlInfo.
                ControlInfoNode controlInfoNode = this.GetChildByType<ControlInfoNode>();
                if (controlInfoNode != null)
                    return controlInfoNode.InputType == Jalnora.Genexus.Common.Properties.ATT.InputType_Enum.Descriptions;

                // This line is reached only when no ControlInfoNode exists and
                // IsControlInfo(ComboBox) returned true. That result required the item's BasedOn
                // and its object to resolve, so the same lookup is repeated here.
                SDTItem item = (SDTItem)this.GetSDTFromReference(this.SDT).GetItem(this.FieldSpecifier);
                PropertiesObject basedOnProps = this.KBModel.DesignModel.Objects.Get(item.BasedOn.ObjKey);
                // Get attribute property: InputType
                return basedOnProps.GetPropertyValue<int>("InputType") == (int)Jalnora.Genexus.Common.Properties.ATT.InputType_Enum.Descriptions;
            }
        }

        // Compares the effective control type with controlType. The type comes from the
        // ControlInfoNode child if present, otherwise from the ControlType property of the
        // attribute or domain the SDT item is based on.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal bool IsControlInfo(LanviRaControlType_Enum controlType)
        {
            ControlInfoNode controlInfoNode = this.GetChildByType<ControlInfoNode>();
            if (controlInfoNode != null)
                return controlInfoNode.ControlType == controlType;

            SDTItem item = (SDTItem)this.GetSDTFromReference(this.SDT).GetItem(this.FieldSpecifier);

            // An item with no BasedOn, or whose object is not found in the model, is treated as
            // not matching.
            if (item.BasedOn == null)
                return false;

            KBObject obj = this.KBModel.DesignModel.Objects.Get(item.BasedOn.ObjKey);
            if (obj == null)
                return false;

            // Both Attribute and Domain store ControlType as an int, compared with the enum's int
            // value. Any other object kind returns false.
            Jalnora.Genexus.Common.Objects.Attribute att = obj as Jalnora.Genexus.Common.Objects.Attribute;
            if (att != null)
            {
                int propertyControlType = att.GetPropertyValue<int>("ControlType");
                return (propertyControlType == (int)controlType);
            }

            Domain attDomain = obj as Domain;
            if (attDomain != null)
            {
                int propertyControlType = attDomain.GetPropertyValue<int>("ControlType");
                return (propertyControlType == (int)controlType);
            }
            return false;
        }

        // Walks the dot-separated FieldSpecifier down the SDT structure and builds an access path,
        // inserting "Item(0)." wherever the current level is a collection. For example,
        // "Customer.Phones.Number", with a non-collection root and Phones a collection, gives
        // "Customer.Phones.Item(0).Number". The result is null when the path ends on a level
        // rather than an item.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private string GetFieldSpecifier()
        {
            SDT sdt = this.GetSDTFromReference(SDT);
            SDTStructurePart structure = sdt.Parts.Get<SDTStructurePart>();

            string[] levels = this.FieldSpecifier.Split('.');
            StringBuilder sb = new StringBuilder();
            int j = 0;
            ISDTStructureItem level = structure.Root;

            for (int i = 0; i < levels.Length; i++)
            {
                // A segment remains but the previous segment resolved to an item, not a level. The
                // loop stops with j still at the previous index, so the method returns null.
                if (!(level is SDTLevel))
                    break;

                SDTLevel parentLevel = level as SDTLevel;
                String field = levels[i];
                if (i > 0)
                    sb.Append(".");
                // The collection check applies to the parent level, so the prefix goes before the
                // child name. For example, a collection root with field "Name" gives
                // "Item(0).Name".
                if (parentLevel.IsCollection)
                    sb.Append("Item(0)." + field);
                else
                    sb.Append(field);

                IEnumerable<Jalnora.Common.Helpers.Structure.IStructureItem> children = parentLevel.Items.Where(t =>
                    {
                        SDTItem sdtItem = t as SDTItem;
                        if (sdtItem != null)
                            return sdtItem.Name == field;

                        SDTLevel sdtLevelItem = t as SDTLevel;
                        if (sdtLevelItem != null)
                            return sdtLevelItem.Name == field;

                        return false;
                    });

                // An unknown segment name throws a designer exception that names the field and the
                // SDT. When names are duplicated, ElementAt(0) takes the first match.
                if (children.Count() <= 0)
                    throw new WebPanelDesignerException(MsgGetter.GetValue("SDTVariable_FieldError", field, sdt.Name));

                level = (ISDTStructureItem)children.ElementAt(0);

                j = i;
            }

            // A path that ends on a level names a group, not a field, so no specifier is produced.
            if (level is SDTLevel)
                return null;

            // j equals the last index only when every segment was resolved without an early break.
            if (j == (levels.Length - 1))
                return sb.ToString();

            return null;

        }

        // Exposes SelectedKey through the method form used by callers of the node's interfaces.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool IsSelectedKey()
        {
            return this.SelectedKey;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string GetContextualHelpValue()
        {
            return ContextualHelpValue;
        }
    }

}
