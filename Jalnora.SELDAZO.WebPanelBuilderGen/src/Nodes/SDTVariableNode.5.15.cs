/*
 * Writes generated GeneXus-style source lines into a StringBuilder for an SDT variable node on a
 * web form. It hides the control when the node is not visible, and it wires contextual help in one
 * of three ways: as a tooltip, as the HTML title of a grid column, or as an item added to a
 * controls list. The kind of control (radio, combo, multiple check, image) comes from a child
 * ControlInfoNode when one exists, and otherwise from the SDT item's source attribute or domain in
 * the knowledge base. GetFieldSpecifier walks the SDT structure along the node's dotted field
 * path. The generator type that selects each branch is read from the topmost WebFormNode ancestor.
 */
using Jalnora.Architecture.Common.Collections;
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Helpers.Structure;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Collections;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Parts.SDT;
using Jalnora.Genexus.Common.Parts.WebForm;
using Jalnora.Genexus.Common.Properties;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeGeneration;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using LanviRa.Resources;
using System;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using System.Linq;
using System.Text;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Each name pattern embeds {InternalName}, so the control, variable and method names declared
    // here differ for each node instance, such as SDTVar_{InternalName} and
    // GridKey_{InternalName}.
    [NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(Icons),
       InternalNameVisible = false, 
       InternalNameDescription = "Name", 
       CaptionProperties = "SDT:Field")]
    [ControlDef("Variable", ControlType_Enum.WebControl, ControlVisibilityType_Enum.AlwaysUseDefaultConstructor, "SDTVar_{InternalName}", true)]
    [VariableDef("SELDAZODynamicComboSourceDPItem", VariableVisibilityType_Enum.Private, "{InternalName}_SourceDPItem", true)]
    [VariableDef("SELDAZODynamicComboCategoryValue", VariableVisibilityType_Enum.Private, "{InternalName}_DynamicComboCategoryValue", true)]
    [ControlDef("LeftText", ControlType_Enum.WebControl, ControlVisibilityType_Enum.AlwaysUseDefaultConstructor, "{InternalName}_var_LeftText", true)]
    [VariableDef("SELDAZODynamicComboValues", VariableVisibilityType_Enum.Private, "{InternalName}_DynamicComboValues", true)]
    [MethodDef("LanviRaDynamicComboCreateItem", MethodType_Enum.Load, MethodVisibilityType_Enum.Private, "&{InternalName}.CreateItem", true)]
    [VariableDef("GridKeySDT", VariableVisibilityType_Enum.Private, "GridKey_{InternalName}", true)]
    [MethodDef("LanviRaDynamicComboSetValues", MethodType_Enum.Variables, MethodVisibilityType_Enum.Private, "'{InternalName}_SetValues'", true)]
    [VariableDef("SELDAZODynamicComboValue", VariableVisibilityType_Enum.Private, "{InternalName}_DynamicComboValue", true)]
    [VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.Private, "IsVisibleSDTVar_{InternalName}", true)]
    [VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Private, "S_{InternalName}", true)]
    [ControlDef("TableContainer", ControlType_Enum.WebControl, ControlVisibilityType_Enum.AlwaysUseDefaultConstructor, "Table_Container_{InternalName}", true)]
    [ControlDef("Label", ControlType_Enum.WebControl, ControlVisibilityType_Enum.AlwaysUseDefaultConstructor, "TextBlock_var_{InternalName}", true)]
    [ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.WebControl, ControlVisibilityType_Enum.AlwaysUseDefaultConstructor, "RunTimeSelector_TextBlock_{InternalName}", true)]
    [ControlDef("RequiredTextBlock", ControlType_Enum.WebControl, ControlVisibilityType_Enum.AlwaysUseDefaultConstructor, "TextBlock_var_Required_{InternalName}", true)]
    [VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Private, "SelectionSummary_{InternalName}", true)]
    [ControlDef("ColumnsFilterSection", ControlType_Enum.WebControl, ControlVisibilityType_Enum.AlwaysUseDefaultConstructor, "{InternalName}_ColumnsFilterSection", true)]
    [ControlDef("GridSettingsContainer", ControlType_Enum.WebControl, ControlVisibilityType_Enum.AlwaysUseDefaultConstructor, "{InternalName}_GridSettingsContainer", true)]
    [ControlDef("RightText", ControlType_Enum.WebControl, ControlVisibilityType_Enum.AlwaysUseDefaultConstructor, "{InternalName}_var_RightText", true)]
    [ControlDef("ContextHelpImage", ControlType_Enum.WebControl, ControlVisibilityType_Enum.AlwaysUseDefaultConstructor, "{InternalName}_var_ContextHelpImage", true)]
    public partial class SDTVariableNode : BaseDesignerNode, IElementRelativePosition,
        IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, IVariablesGenerator, INodeGetDefaultValue, IGridSDTVariableNode,
        IGridItem, IGetAvailableConditionalColumnClasses, ICustomizableColumn, IMethodsGenerator, IVariablesDefinitionGenerator,
        IStandardGridDataColumn, IStandardGridColumn
    {
        // Emits at most one hide statement, and only for an invisible node whose direct parent is
        // not a GridColumnsNode. The GeneXus generator hides the variable itself under
        // individual-table generation and otherwise hides the table container control. Every other
        // generator hides the variable.
        private void AppendVisibilityInitializationCode(StringBuilder sb)
        {
            if (this.Visible)
                return;
            if (this.ParentNode is GridColumnsNode)
                return;

            // Needs a WebFormNode ancestor, because the generator type is read straight off the
            // cast result.
            WebFormGenerators_Enum wfGeneratorType = ((WebFormNode)this.GetTopParentByType(typeof(WebFormNode))).WebFormGenerator;
            if (wfGeneratorType == WebFormGenerators_Enum.GeneXus)
            {
                if (this.IsIndividualTableGeneration())
                {
                    sb.AppendLine(this.Variable + ".Visible = False");
                }
                else
                {
                    sb.AppendLine(this.GetTableContainerControlName() + ".Visible = False");
                }
            }
            else
            {
                sb.AppendLine(this.Variable + ".Visible = False");
            }
        }

        // True for nodes nested at any depth inside grid columns or free-style sections. The
        // transactional branch of AppendContextualHelpInitializationCode uses it to keep such
        // nodes out of the controls-list path.
        private bool ContextHelpIsInitializedInLoadEvent()
        {
            return this.IsInsideParentType<GridColumnsNode>() || this.IsInsideParentType<FreeStyleSectionNode>();
        }

        // Emits nothing when there is no help value or the node is hidden. GeneXus output depends
        // on the direct parent: a grid column child gets a formatted HTML title, and any other
        // node gets a tooltip on its help image. Transactional output adds a controls-list item,
        // and any other generator emits nothing.
        internal void AppendContextualHelpInitializationCode(StringBuilder sb)
        {
            if (string.IsNullOrEmpty(this.ContextualHelpValue))
                return;

            if (!this.Visible)
                return;

            WebFormNode webform = this.GetTopParentByType(typeof(WebFormNode)) as WebFormNode;
            WebFormGenerators_Enum webFormGeneratorType = webform.WebFormGenerator;

            if (webFormGeneratorType == WebFormGenerators_Enum.GeneXus)
            {
                if (ParentNode is GridColumnsNode)
                {
                    sb.AppendLine(this.Variable + ".TitleFormat = 3");
                    // The help value is spliced in as a generated expression, not as literal text.
                    // The single quotes close the generated string so that the encoder call runs
                    // at runtime. For example, a help value of &Help produces title="' +
                    // LanviRaEncodeForHtmlAttribute.Udp(&Help) + '"/>'.
                    sb.AppendLine(this.Variable + ".Title = '<div class=\"LanviRaSection_FloatLeft\">" + this.GetDescriptionValue() +
                            "</div><div class=\"SELDAZOContextHelp\" title=\"' + LanviRaEncodeForHtmlAttribute.Udp(" + this.ContextualHelpValue + ") + '\"/>'");
                    return;
                }

                // This branch tests only the direct parent, whereas
                // ContextHelpIsInitializedInLoadEvent looks at every ancestor.
                sb.AppendLine(this.ContextHelpImage + ".TooltipText = " + this.ContextualHelpValue);
                return;
            }

            if (!this.ContextHelpIsInitializedInLoadEvent() && webFormGeneratorType == WebFormGenerators_Enum.Transactional)
            {
                this.AppendContextHelpUserControlLoadCode(sb);
            }
        }

        // Fills the item variable named by the web form's ContextualHelpControlsListItem property
        // and attaches it through the control's InternalName. It then appends the item to the list
        // named by ContextualHelpControlsList. The variable is re-assigned with new before it is
        // filled, so each node adds its own item even though all nodes share one variable.
        private void AppendContextHelpUserControlLoadCode(StringBuilder sb)
        {
            WebFormNode webformNode = this.GetTopParentByType(typeof(WebFormNode)) as WebFormNode;
            var varToUse = (string)webformNode.GetProperty("ContextualHelpControlsListItem");
            sb.AppendLine("&" + varToUse + " = new SELDAZOControlsList.ControlsListItem()");
            sb.AppendLine("&" + varToUse + ".AttachedControl = " + this.Variable + ".InternalName");
            // Radio, multiple-check and description-combo controls, and image controls, get their
            // help positioned "up"; all other controls leave Position unset.
            if (this.IsDynamicControlInfo || this.IsControlInfo(LanviRaControlType_Enum.Image))
            {
                sb.AppendLine("&" + varToUse + ".Position = \"up\"");
            }
            sb.AppendLine("&" + varToUse + ".Html = " + this.ContextualHelpValue);

            sb.AppendLine("&" + (string)webformNode.GetProperty("ContextualHelpControlsList") + ".Add(&" + varToUse + ")");
        }

        // Radio and multiple-check controls always count as dynamic. A combo counts as dynamic
        // only when its input type is Descriptions, and a child ControlInfoNode takes precedence
        // over the InputType property of the source attribute.
        internal bool IsDynamicControlInfo
        {
            get
            {
                if (this.IsControlInfo(LanviRaControlType_Enum.Radio) || this.IsControlInfo(LanviRaControlType_Enum.MultipleCheck))
                    return true;

                if (!this.IsControlInfo(LanviRaControlType_Enum.Combo))
                    return false;

                var cile = GetChildByType<ControlInfoNode>();

                if (cile != null)
                {
                    return cile.InputType == ATT.InputType_Enum.Descriptions;
                }

                SDTItem sdtItem = this.GetSDTFromReference(SDT).GetItemOrDefault(FieldSpecifier);
                KBObject attType = this.KB.DesignModel.Objects.Get(sdtItem.SourceAttribute.ObjectGuid);
                return ((PropertiesObject)attType).GetPropertyValue<int>("InputType") == (int)ATT.InputType_Enum.Descriptions;
            }
        }

        // A child ControlInfoNode decides when present. Otherwise the SDT item's source attribute
        // decides, and only when it resolves to an Attribute or a Domain, by comparing its
        // ControlType property with the enum's integer value. A missing source attribute or any
        // other object type yields false.
        internal bool IsControlInfo(LanviRaControlType_Enum controlType)
        {
            ControlInfoNode cile = this.GetChildByType<ControlInfoNode>();
            if (cile != null)
            {
                return cile.SELDAZOControlType == controlType;
            }

            SDTItem sdtItem = this.GetSDTFromReference(SDT).GetItemOrDefault(FieldSpecifier);
            if (sdtItem.SourceAttribute != null)
            {
                KBObject att = this.KB.DesignModel.Objects.Get(sdtItem.SourceAttribute.ObjectGuid);
                if (att is Jalnora.Genexus.Common.Objects.Attribute)
                {
                    return ((PropertiesObject)att).GetPropertyValue<int>("ControlType") == (int)controlType;
                }
                else
                {
                    if (att is Jalnora.Genexus.Common.Objects.Domain)
                        return ((PropertiesObject)att).GetPropertyValue<int>("ControlType") == (int)controlType;
                }
            }
            return false;
        }

        // Turns the dotted FieldSpecifier into a runtime access path and inserts Item(0) after
        // each collection level. For example, "Orders.Amount", where the root is a non-collection
        // level and Orders is a collection level, gives "Orders.Item(0).Amount".
        private string GetFieldSpecifier()
        {
            var sdtNode = this.GetSDTFromReference(this.SDT);

            var sdtPart = sdtNode.Parts.Get<SDTStructurePart>();
            string[] fieldNameParts = this.FieldSpecifier.Split('.');
            StringBuilder fieldSpecifer = new StringBuilder();
            int lastParsedIndex = 0;
            var levelItem = (ISDTStructureItem)sdtPart.Structure;

            for (int i = 0; i < fieldNameParts.Length; i++)
            {
                // A leaf item reached before the path ends stops the loop. lastParsedIndex then
                // stays short of the last part, and the method returns null.
                var level = levelItem as SDTLevel;
                if (level == null)
                    break;

                var field = fieldNameParts[i];

                if (i > 0)
                    fieldSpecifer.Append(".");

                if (level.IsCollection)
                    fieldSpecifer.Append("Item(0)." + field);
                else
                    fieldSpecifer.Append(field);

                // When several items share a name, the first one in structure order is followed.
                var items = level.Items.Where(item => item.Name == field);
                if (items.Count() > 0)
                {
                    levelItem = (ISDTStructureItem)items.ElementAt(0);
                    lastParsedIndex = i;
                    continue;
                }
                // A name with no match at the current level throws, with the field and the SDT
                // name in the message. An empty FieldSpecifier splits to one empty part and lands
                // here as well when the root is a level.
                throw new WebPanelDesignerException(String.Format(Constants.ParseError_SDTGridCantParseFieldSpecifier, field, sdtNode.Name));
            }

            // A path that ends on a level rather than a leaf field yields null, so only leaf
            // fields produce a specifier.
            if (levelItem is SDTLevel)
                return null;

            if (lastParsedIndex != fieldNameParts.Length - 1)
                return null;

            return fieldSpecifer.ToString();
        }

        // Interface-facing accessors that return the stored SelectedKey and ContextualHelpValue
        // properties unchanged.
        public bool IsSelectedKey()
        {
            return this.SelectedKey;
        }

        public string GetContextualHelpValue()
        {
            return this.ContextualHelpValue;
        }
    }
}
