/*
 * Produces the abstract web-form markup, generated variables and initialization code for a
 * designer node bound to one field of a structured data type (SDT) variable. Markup comes from one
 * of two paths: an attributes section, or a grid column. Both paths fill a property dictionary,
 * add shared tooltip, alt-text and date-picker entries, and pass it to WebLayoutHelper with the
 * SDT variable name. That name is found by walking up the node tree until an ancestor supplies it,
 * and the SDT object is resolved the same way through parent imports. Grid load and form
 * initialization code is appended to a caller-supplied StringBuilder in a fixed order.
 */
using System;
using System.Runtime.CompilerServices;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Serialization;
using System.Windows.Forms;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Services;
using Artech.Architecture.UI.Framework.Designer;
using Jalnora.SELDAZO.ObjectDesigner.Utils;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.UDM.References;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Properties;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Validation;
using Jalnora.SELDAZO.ObjectDesigner.Interop.ObjectPropertiesReferences;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Editors;
using Jalnora.SELDAZO.Common.Nodes.Properties;
using Jalnora.SELDAZO.Common.Nodes.Enums;
using Jalnora.SELDAZO.Common.Parsers.SubExpression;
using Jalnora.SELDAZO.Common.Parsers.Expression;
using Jalnora.SELDAZO.Common.Parsers.Expression.Nodes;
using Jalnora.SELDAZO.Common.Parsers.Expression.Tokens;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Interop;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Nodes;
using Artech.Genexus.Common.UDM;
using Artech.Genexus.Common.Objects.References;
using Artech.Genexus.Common.Interfaces_Exposed;
using Artech.Genexus.Common.Collections;
using LanviRa.Resources;
using LanviRa.ApplicationLogic;
using LanviRa.ApplicationLogic.Formatters;
using LanviRa.Utils.UI;
using LanviRa.Controls;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Interop;
using Jalnora.SELDAZO.WebPanelBuilderGen.Dialogs;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helper;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Properties;
using WebLayoutHelper = Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper;
using VariableDefinition = LanviRa.Utils.VariableDefinition;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Declares the node's metadata and the controls, variables and methods it owns, each named
    // from a template by substituting the node's internal name; for an internal name "Total" the
    // variable control is "SDTVar_Total" and the grid key variable is "GridKey_Total".
    [NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, InternalNameDescription = "Name", CaptionProperties = "SDT:Field")]
    [ControlDef("RequiredTextBlock", ControlType_Enum.Label, ControlVisibilityType_Enum.PrivateVariable, "TextBlock_var_Required_{InternalName}")]
    [ControlDef("Label", ControlType_Enum.Label, ControlVisibilityType_Enum.PrivateVariable, "TextBlock_var_{InternalName}")]
    [ControlDef("TableContainer", ControlType_Enum.Label, ControlVisibilityType_Enum.PrivateVariable, "Table_Container_{InternalName}")]
    [ControlDef("LeftText", ControlType_Enum.Label, ControlVisibilityType_Enum.PrivateVariable, "{InternalName}_var_LeftText")]
    [ControlDef("RightText", ControlType_Enum.Label, ControlVisibilityType_Enum.PrivateVariable, "{InternalName}_var_RightText")]
    [ControlDef("ContextHelpImage", ControlType_Enum.Label, ControlVisibilityType_Enum.PrivateVariable, "{InternalName}_var_ContextHelpImage")]
    [ControlDef("Variable", ControlType_Enum.Label, ControlVisibilityType_Enum.PrivateVariable, "SDTVar_{InternalName}")]
    [ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.Label, ControlVisibilityType_Enum.PrivateVariable, "RunTimeSelector_TextBlock_{InternalName}")]
    [ControlDef("GridSettingsContainer", ControlType_Enum.Label, ControlVisibilityType_Enum.PrivateVariable, "{InternalName}_GridSettingsContainer")]
    [ControlDef("ColumnsFilterSection", ControlType_Enum.Label, ControlVisibilityType_Enum.PrivateVariable, "{InternalName}_ColumnsFilterSection")]
    [VariableDef("GridKeySDT", VariableVisibilityType_Enum.Local, "GridKey_{InternalName}")]
    [VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.Local, "IsVisibleSDTVar_{InternalName}")]
    [VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Local, "S_{InternalName}")]
    [VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Local, "SelectionSummary_{InternalName}")]
    [VariableDef("SELDAZODynamicComboValue", VariableVisibilityType_Enum.Local, "{InternalName}_DynamicComboValue")]
    [VariableDef("SELDAZODynamicComboCategoryValue", VariableVisibilityType_Enum.Local, "{InternalName}_DynamicComboCategoryValue")]
    [VariableDef("SELDAZODynamicComboValues", VariableVisibilityType_Enum.Local, "{InternalName}_DynamicComboValues")]
    [VariableDef("SELDAZODynamicComboSourceDPItem", VariableVisibilityType_Enum.Local, "{InternalName}_SourceDPItem")]
    [MethodDef("LanviRaDynamicComboCreateItem", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "&{InternalName}.CreateItem")]
    [MethodDef("LanviRaDynamicComboSetValues", MethodType_Enum.Procedure, MethodVisibilityType_Enum.Public, "'{InternalName}_SetValues'")]
    public partial class SDTVariableNode : BaseDesignerNode, IElementRelativePosition, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridSDTVariableNode, IGridItem, IGetAvailableConditionalColumnClasses, ICustomizableColumn, IMethodsGenerator, IVariablesDefinitionGenerator, IStandardGridDataColumn, IStandardGridColumn
    {
        #region Methods

        // Builds the attributes-section markup: base properties and control name come from
        // GetPropertiesForAttributesSectionVariable, the abstract-only properties are layered on
        // top, and WebLayoutHelper.Variable renders it against the SDT variable resolved from the
        // tree.
        private string GetAbstractWebFormForAttributesSection(string labelPosition, string labelWidth)
        {
            Dictionary<string, object> variableProperties;
            string name;
            string title;
            GetPropertiesForAttributesSectionVariable(out variableProperties, out name);
            AppendAbstractSpecificProperties(variableProperties, labelPosition, labelWidth);
            // The leading space makes the required marker a second class token, so a name "X"
            // becomes "X Attribute_Required".
            if (Required)
            {
                name += " Attribute_Required";
            }
            title = Description;
            return WebLayoutHelper.Variable(GetVariableSDT(), name, title, controlInfo: null, properties: variableProperties);
        }

        // Invite message and maximum line count only matter for editable fields, so read-only
        // output leaves them out.
        private void AppendAbstractSpecificProperties(Dictionary<string, object> properties, string labelPosition, string labelWidth)
        {
            if (!Readonly && !string.IsNullOrEmpty(InviteMessage))
                properties["inviteMessage"] = this.InviteMessage;
            if (!Readonly && MaxNumbersOfLines > 0)
                properties["MaxTextNumberLines"] = MaxNumbersOfLines;
            
            WebFormHelper.SetLabelPositionProperty(labelPosition, labelWidth, properties);
            // "title" is written with Add, so the incoming dictionary must not already hold that
            // key or an ArgumentException is thrown; the indexer writes above and below simply
            // overwrite.
            if (!string.IsNullOrEmpty(Tooltip))
                properties.Add("title", WebLayoutHelper.ParseQuotesInText(Tooltip));
            if (!string.IsNullOrEmpty(AlternateText))
                properties["alt"] = WebLayoutHelper.ParseQuotesInText(AlternateText);
            AppendDatePickerProperties(properties);
        }

        // Builds one grid column's markup from the grid property set, adding responsive visibility
        // classes, column visibility, the shared tooltip, alt-text and date-picker entries, and a
        // title taken from Description.
        private string GetAbstractWebFormForGrid()
        {
            Dictionary<string, object> variableAttributes;
            string varName;
            GetPropertiesForGridVariable(out variableAttributes, out varName);

            // The value starts with a space and the classes are space-joined, so classes "a" and
            // "b" give " a b"; the node must sit under a GridNode, whose IsGrid flag is passed to
            // the helper.
            variableAttributes["ColumnClass"] = " " + string.Join(" ", WebLayoutHelper.GetResponsiveColumnClasses(this.GetParent<GridNode>().IsGrid, false,
                                                                                                                                    this.ShowInExtraSmall,
                                                                                                                                    this.ShowInSmall,
                                                                                                                                    this.ShowInMedium,
                                                                                                                                    this.ShowInLarge));
            variableAttributes["ColVisible"] = Visible;
            if (!Readonly && !string.IsNullOrEmpty(InviteMessage))
                variableAttributes["invitemsg"] = WebLayoutHelper.ParseQuotesInText(InviteMessage);

            if (!string.IsNullOrEmpty(Tooltip))
                variableAttributes.Add("title", WebLayoutHelper.ParseQuotesInText(Tooltip));
            if (!string.IsNullOrEmpty(AlternateText))
                variableAttributes["alt"] = WebLayoutHelper.ParseQuotesInText(AlternateText);
            AppendDatePickerProperties(variableAttributes);
            string colTitle;
            colTitle = Description;
            // Only editable required columns get the marker, so Description "Amount" becomes the
            // title "Amount *".
            if (!Readonly && Required)
            {
                colTitle += " *";
            }
            return WebLayoutHelper.SimpleGridVariable(GetVariableSDT(), varName, colTitle, controlInfo: null, properties: variableAttributes);
        }

        // Emits exactly one date-picker key: USE_DATEPICKER set to false when the SDT item is
        // based on a date type and DatePicker is off, otherwise FLAT_DATEPICKER carrying
        // DisplayFlat.
        private void AppendDatePickerProperties(Dictionary<string, object> properties)
        {
            // The SDT reference and FieldSpecifier must resolve to an item, because BasedOn is
            // read from it immediately.
            SDTItem sdtItem = CommonHelpers.GetSDTItem(GetSDTFromReference(SDT), this.FieldSpecifier);
            // Both keys are added with Add, so callers must not have set either one beforehand.
            if (sdtItem.BasedOn != null && IsDateVariable(sdtItem.BasedOn, this.FormDesignerPart.Model) && !DatePicker)
            {
                if (!this.IsInsideParentType<GridColumnsNode>())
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
                if (!this.IsInsideParentType<GridColumnsNode>())
                {
                    properties.Add("FLAT_DATEPICKER", DisplayFlat);
                }
                else
                {
                    properties.Add("FLAT_DATEPICKER", DisplayFlat);
                }
            }
        }

        // Looks up the SDT item through the SDT's indexer using FieldSpecifier and hands it to the
        // two-argument overload.
        public void DefineVariableBasedOnSDTITem(Variable var)
        {
            SDTItem sdtItem = (SDTItem)GetSDTFromReference(SDT)[FieldSpecifier];
            DefineVariableBasedOnSDTITem(var, sdtItem);
        }

        // Returns the helper variables needed by the dynamic combo, toggle and suggest control
        // types; any other control type gets an empty sequence.
        public IEnumerable<VariableDefinition> GetVariables()
        {
            IEnumerable<VariableDefinition> variables = Enumerable.Empty<VariableDefinition>();
            Domain domain;
            // Only the domain out value is used; it is passed through to the helper below, which
            // receives whatever the call sets it to.
            EDBTypeHelper.IsBasedOnEnumeratedDomain(this.TypeInfo, out domain);
            //Generate extended controls variables: DynamicCombobox, Toggle, Suggest
            if (HasDynamicComboboxLanviRaControlType() || HasToggleLanviRaControlType() || HasSuggestLanviRaControlType())
            {
                // Union drops duplicate definitions by default equality; the ControlInfoNode child
                // must exist and its ItemCategory must resolve, since its Name is read directly.
                variables = variables.Union(
                    LanviRaExtendedControlsHelper.GetExtendedControlValuesVariableDefinitions(
                        this.Model,
                        "SELDAZODynamicComboValue",
                        "SELDAZODynamicComboValues",
                        "SELDAZODynamicComboCategoryValue",
                        "SELDAZODynamicComboSourceDPItem",
                        "DomainElement",
                        this.GetChildByType<ControlInfoNode>().DataSourceFrom,
                        this.GetChildByType<ControlInfoNode>().ItemCategory.GetKBObject(this.Model).Name,
                        domain,
                        this.GetChildByType<ControlInfoNode>().DataProvider.GetKBObject(this.Model) as DataProvider));
            }
            return variables;
        }

        // Being an iterator, nothing below runs until the result is enumerated, and it yields
        // exactly one form variable.
        public IEnumerable<FormVariable> GetVariables(VariablesPart varParts)
        {
            VariableDefinition var;
            // An autonumbered external parameter is declared under the attribute's default data
            // name with the attribute's type; every other case takes the name found by the tree
            // walk and is typed as the node's SDT.
            if (Autonumber&&isVariableExternalParameter())
            {
                var = new VariableDefinition(Jalnora.SELDAZO.Common.Helpers.VariableHelper.GetDefaultAttDataName((Jalnora.Genexus.Common.Objects.Attribute)TypeInfo), this.TypeInfo.TypeDescriptor);

            }
            else
            {
                var = new VariableDefinition(this.GetVariableSDT(), new SDTTypeDescriptor((Genexus.Common.Objects.SDT)this.SDT.GetKBObject()));
            }

            yield return new FormVariable(VariableGenerationContext.Variables, var);
        }
        
        // Returns the row-selection setting of the nearest GridNode ancestor when
        // AllowRuntimeColumnSelection is on; otherwise the loop climbs every GridNode ancestor and
        // ends with false.
        private bool NeedsIsVisibleVariable()
        {
            GridNode node = this.GetParent<GridNode>();
            while (node != null)
            {
                if (AllowRuntimeColumnSelection)
                {
                    return Grids_Properties.GetRowSelection(node);      //// RuntimeSelector = Row Selector = NeedsIsVisibleVariable
                }
                node = node.GetParent<GridNode>();
            }
            return false;
        }

        /// <summary>
        /// Function used to return the control name for the ColumnFiltersSection
        /// </summary>
        public string GetColumnFiltersSectionControlName()
        {
            // The key matches the ColumnsFilterSection control declared on the class, looked up in
            // global scope.
            return (string)this.GetVariableRelatedValue(ControlVariableScope.Global, "ColumnsFilterSection");
        }

        /// <summary>
        /// Function used to return the nearest parent BaseGridNode.
        /// The node returned must be the one that contains current SDT Node as a BaseGridSDTVariable child.
        /// If no such node exists => return null.
        /// </summary>
        /// <returns></returns>
        public BaseGridNode GetBaseGridNodeIfInsideGrid()
        {
            BaseGridNode baseGridNode = this.GetParent<BaseGridNode>();
            // Only the nearest BaseGridNode ancestor is checked; if this node is not registered
            // among its SDT variables the result is null, even when a grid further up might hold
            // it.
            if (baseGridNode != null && baseGridNode.GridSDTVariables.Contains(this))
            {
                return baseGridNode;
            }
            return null;
        }

        // Resolves the reference through the parent import chain; a null reference or an object
        // that is not an SDT both give null.
        public Genexus.Common.Objects.SDT GetSDTFromReference(KBObjectReference objref)
        {
            if (objref != null)
            {
                KBObject kbo = WebPanelDesignerUtils.GetKBObjectFromParentImport(this, objref);
                if (kbo is Genexus.Common.Objects.SDT)
                    return (Genexus.Common.Objects.SDT)kbo;
            }

            return null;
        }

        public string GetVariableSDT()
        {
            // The generation error is formatted with Field so the message names the node that has
            // no parent.
            BaseDesignerNode parentNode = (BaseDesignerNode)this.GetParent();
            if (parentNode == null)
            {
                throw new WebPanelDesignerException(string.Format(Jalnora.SELDAZO.WebPanelBuilderGen.Properties.Resources.ErrorDuringGenerationNoParent, Field));
            }
            return GetVariableSDT(parentNode);
        }

        // Climbs the ancestors until one names the SDT variable: an attributes node with its own
        // VariableName, a layout content node inside an SDT section, or a grid whose first SDT
        // variable supplies the name.
        public string GetVariableSDT(BaseDesignerNode baseDesignerNode)
        {
            if (baseDesignerNode is AttributesNode)
            {
                AttributesNode attributesNode = baseDesignerNode as AttributesNode;
                if (!string.IsNullOrEmpty(attributesNode.VariableName))
                {
                    return attributesNode.VariableName;
                }
                else
                {
                    // An attributes node without its own variable name defers to its parent rather
                    // than ending the search.
                    return GetVariableSDT((BaseDesignerNode)attributesNode.GetParent());
                }
            }
            else if (baseDesignerNode is LayoutContentNode)
            {
                LayoutContentNode layoutContentNode = baseDesignerNode as LayoutContentNode;
                if (layoutContentNode.GetParentSectionSDTVariable() != null)
                {
                    return layoutContentNode.GetParentSectionSDTVariable();
                }
            }
            else if (baseDesignerNode is BaseGridNode)
            {
                BaseGridNode gridNode = baseDesignerNode as BaseGridNode;

                // First throws InvalidOperationException when the grid has no SDT variables, and
                // the cast requires that entry to be a BaseGridSDTVariableNode.
                return ((BaseGridSDTVariableNode)gridNode.GetBaseGridSDTVariables().First()).VariableName;
            }

            // Reached by layout content nodes outside an SDT section and by every other node type,
            // so the search continues one level up.
            return (string)GetVariableSDT((BaseDesignerNode)baseDesignerNode.GetParent());
        }

        // Finds the SDT that the node's level is bound to and reports a level name: the grid SDT's
        // object name for grid-bound levels, or the attributes node's variable name when that node
        // has its own SDT.
        internal Jalnora.Architecture.Common.Objects.KBObjectReference GetParentSDTAndLevel(BaseDesignerNode node, out string levelSDT)
        {///Level SDT necessary for webControls from sections dropped on grids
            if (node.GetParent() != null)
            {
                // A node directly in a grid's column list takes its grid's SDT; the grid is two
                // levels up.
                if (node.GetParent() is GridColumnsNode)
                {
                    //Standard grid
                    BaseGridNode gridNode = node.GetParent().GetParent() as BaseGridNode;
                    levelSDT = gridNode.SDT.GetKBObjectName();
                    return gridNode.SDT;
                }
                else if (node.GetParent() is AttributesNode)
                {
                    AttributesNode attributesNode = node.GetParent() as AttributesNode;
                    // An attributes node with its own SDT wins over any grid further up.
                    if (attributesNode.AttributesSDT != null)
                    {
                        levelSDT = attributesNode.VariableName;
                        return attributesNode.AttributesSDT;
                    }
                    // In a free-style section the grid is three levels up from the node.
                    if (node.GetParent().GetParent() is FreeStyleSectionNode)
                    {
                        //Anchor layout
                        BaseGridNode gridNode = node.GetParent().GetParent().GetParent() as BaseGridNode;
                        levelSDT = gridNode.SDT.GetKBObjectName();
                        return gridNode.SDT;
                    }
                    if (node.GetParent().GetParent() is LayoutContentNode)
                    {
                        //Layout grid
                        LayoutContentNode layoutContentNode = node.GetParent().GetParent() as LayoutContentNode;
                        // Layout content outside an SDT section stops the search with no SDT and
                        // an empty level rather than climbing further.
                        if (layoutContentNode.GetParentSectionSDT() != null)
                        {
                            BaseGridNode gridNode = node.GetParent().GetParent().GetParent() as BaseGridNode;
                            levelSDT = gridNode.SDT.GetKBObjectName();
                            return gridNode.SDT;
                        }
                        else
                        {
                            levelSDT = String.Empty;
                            return null;
                        }
                    }
                    // Attributes nodes matching none of these cases, like all other parents,
                    // continue the search one level up.
                    return GetParentSDTAndLevel((BaseDesignerNode)node.GetParent(), out levelSDT);
                }
                else
                {
                    return GetParentSDTAndLevel((BaseDesignerNode)node.GetParent(), out levelSDT);
                }
            }
            // Reached at the root: no SDT and an empty level name.
            levelSDT = String.Empty;
            return null;
        }

        // Grid load-event code for this node consists of the contextual help code only.
        public void AppendLoadEventInitializationCode(BaseGridNode.GridType_Enum grid_type, BaseGridNode gridNode, StringBuilder sb)
        {
            AppendContextualHelpLoadEventInitializationCode(sb);
        }

        private void AppendContextualHelpLoadEventInitializationCode(StringBuilder sb)
        {
            // ToString is checked as well, so a value that prints as empty produces no code.
            if (ContextualHelpValue != null && !String.IsNullOrEmpty(ContextualHelpValue.ToString()))
            {
                WebFormGenerators_Enum s_type = (this.EditorKBFile.Root as WebFormNode).GeneratorType;
                // Only the user-control generator receives load code; other generator types get
                // nothing from this method.
                if (s_type == WebFormGenerators_Enum.UserControlGenerator)
                {
                    AppendContextHelpUserControlLoadCode(sb);
                }
            }
        }

        // Appends contextual help first when a non-empty value is set, then control info, then
        // visibility initialization, in that order.
        internal void AppendInitializationCode(StringBuilder sb)
        {
            if (this.ContextualHelpValue != null && !String.IsNullOrEmpty(this.ContextualHelpValue.ToString()))
            {
                this.AppendContextualHelpInitializationCode(sb);
            }
            this.AppendControlInfoInitialization(sb);
            AppendVisibilityInitializationCode(sb);
        }

        #endregion
    }
}
