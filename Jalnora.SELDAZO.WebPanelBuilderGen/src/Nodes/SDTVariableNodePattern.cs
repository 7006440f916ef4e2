/*
 * Builds the designer node for a variable bound to one field of a structured data type (SDT). Its
 * attributes declare the controls, variables and methods the node owns, each named by a pattern
 * that contains the node's internal name. It produces the abstract web-form markup for the field,
 * choosing the shape by where the node sits (an attributes section or a grid). It adds the value
 * variables for extended combo, toggle or suggest controls. Several methods walk up the parent
 * chain of designer nodes to find the owning grid, the SDT variable name or the SDT reference and
 * level the field belongs to.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Drawing.Design;
using System.Linq;

using Artech.Common.Properties;
using Artech.Udm.Framework;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Services;
using Artech.Architecture.UI.Framework.Packages;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common;

using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using LanviRa.Utils;

using PropertyDescriptor = Jalnora.SELDAZO.Common.Description.PropertyDescriptor;
using Jalnora.SELDAZO.Common.CodeParseHelper;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Each control, variable and method definition below names its generated element with a
    // pattern containing the {InternalName} placeholder, so every element name is tied to this
    // node's internal name.
    [NodeDefinitionAttribute("SDTVariable", false, typeof(LanviRa.Resources.Icons), InternalNameVisible = false, InternalNameDescription = "Name", CaptionProperties = "SDT:Field", ImageProperties = "ElementRelativePosition:Visible:Required")]
    //Icons
    [IconDefAttribute("SDT", typeof(LanviRa.Resources.Icons))]
    [IconDefAttribute("SDTItemRequired", typeof(LanviRa.Resources.Icons))]
    [IconDefAttribute("SDTItemSameRow", typeof(LanviRa.Resources.Icons))]
    [IconDefAttribute("SDTItemSameRowRequired", typeof(LanviRa.Resources.Icons))]
    [IconDefAttribute("InvisibleSDTItem", typeof(LanviRa.Resources.Icons))]

    //ControlDefs
    [ControlDefAttribute("ContextHelpImage", ControlType_Enum.ControlOrVariable, "{InternalName}_var_ContextHelpImage", ControlVisibilityType_Enum.InternalView)]
    [ControlDefAttribute("Label", ControlType_Enum.ControlOrVariable, "TextBlock_var_{InternalName}", ControlVisibilityType_Enum.InternalView)]
    [ControlDefAttribute("LeftText", ControlType_Enum.ControlOrVariable, "{InternalName}_var_LeftText", ControlVisibilityType_Enum.InternalView)]
    [ControlDefAttribute("Variable", ControlType_Enum.ControlOrVariable, "SDTVar_{InternalName}", ControlVisibilityType_Enum.InternalView)]
    [ControlDefAttribute("RequiredTextBlock", ControlType_Enum.ControlOrVariable, "TextBlock_var_Required_{InternalName}", ControlVisibilityType_Enum.InternalView)]
    [ControlDefAttribute("RightText", ControlType_Enum.ControlOrVariable, "{InternalName}_var_RightText", ControlVisibilityType_Enum.InternalView)]
    [ControlDefAttribute("RunTimeSelectorTextBlock", ControlType_Enum.ControlOrVariable, "RunTimeSelector_TextBlock_{InternalName}", ControlVisibilityType_Enum.InternalView)]
    
    //VariableDefs
    [VariableDefAttribute("SELDAZODynamicComboValue", "{InternalName}_DynamicComboValue", VariableVisibilityType_Enum.Variable)]
    [VariableDefAttribute("SELDAZODynamicComboValues", "{InternalName}_DynamicComboValues", VariableVisibilityType_Enum.Variable)]
    [VariableDefAttribute("SELDAZODynamicComboCategoryValue", "{InternalName}_DynamicComboCategoryValue", VariableVisibilityType_Enum.Variable)]
    [VariableDefAttribute("SELDAZODynamicComboSourceDPItem", "{InternalName}_SourceDPItem", VariableVisibilityType_Enum.Variable)]
    [VariableDefAttribute("GridKeySDT", "GridKey_{InternalName}", VariableVisibilityType_Enum.Variable)]
    [VariableDefAttribute("RowSelectionVariable", "S_{InternalName}", VariableVisibilityType_Enum.Variable)]
    [VariableDefAttribute("SelectionSummaryVariable", "SelectionSummary_{InternalName}", VariableVisibilityType_Enum.Variable)]
    [VariableDefAttribute("MatchCount", "{InternalName}_MatchCount", VariableVisibilityType_Enum.Variable)]
    [VariableDefAttribute("Iterator", "{InternalName}_Iterator", VariableVisibilityType_Enum.Variable)]
    [VariableDefAttribute("IsVisibleSDTVariable", "IsVisibleSDTVar_{InternalName}", VariableVisibilityType_Enum.Variable)]
    [MethodDefAttribute("LanviRaDynamicComboCreateItem", Common.CodeParseHelper.MethodType_Enum.Method, 
        Common.CodeParseHelper.MethodVisibilityType_Enum.Variable, "&{InternalName}.CreateItem")]
    [MethodDefAttribute("LanviRaDynamicComboSetValues", Common.CodeParseHelper.MethodType_Enum.Event,
        Common.CodeParseHelper.MethodVisibilityType_Enum.Variable, "'{InternalName}_SetValues'")]

    //ControlDefs
    [ControlDefAttribute("ColumnsFilterSection", ControlType_Enum.ControlOrVariable, "{InternalName}_ColumnsFilterSection", ControlVisibilityType_Enum.InternalView)]
    [ControlDefAttribute("GridSettingsContainer", ControlType_Enum.ControlOrVariable, "{InternalName}_GridSettingsContainer", ControlVisibilityType_Enum.InternalView)]
    [ControlDefAttribute("TableContainer", ControlType_Enum.ControlOrVariable, "Table_Container_{InternalName}", ControlVisibilityType_Enum.InternalView)]
    public partial class SDTVariableNode : BaseDesignerNode, IElementRelativePosition, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridSDTVariableNode, IGridItem, IGetAvailableConditionalColumnClasses, ICustomizableColumn, IMethodsGenerator, IVariablesDefinitionGenerator, IStandardGridDataColumn, IStandardGridColumn
    {
        #region IAbstractWebFormGenerator Members
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "This scenario is not applicable as this method is always called by SELDAZO object designer. Since is a known scenario is not neccesary make this validation")]
        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            // Delegates to the three-argument overload, passing null for both extra arguments.
            return GetAbstractWebForm(webFormPart, null, null);
        }

        // Builds the markup for the field when it is shown in an attributes section rather than a
        // grid column, using the label position and width given by the caller.
        private string GetAbstractWebFormForAttributesSection(string labelPosition, string labelWidth)
        {
            Dictionary<string, object> properties;
            string abstractCaption;
            string abstractDescription;

            // Starts from the base properties and caption for an attributes-section variable; the
            // steps below only add to them.
            GetPropertiesForAttributesSectionVariable(out properties, out abstractCaption);
            AppendAbstractSpecificProperties(properties, labelPosition, labelWidth);

            // In this section the required marker goes on the caption whatever the Readonly
            // setting, unlike the grid version, which marks only editable fields.
            if (Required)
                abstractCaption += " Attribute_Required";

            abstractDescription = Description;

            // The variable name passed in is the one resolved by walking up to the parent node
            // that supplies the SDT.
            return WebLayoutHelper.Variable(GetVariableSDT(), abstractCaption, abstractDescription, null, properties);
        }

        // Adds the properties that only apply outside a grid: invite text and line limit for
        // editable fields, label placement, tooltip, alternate text and date picker options.
        private void AppendAbstractSpecificProperties(Dictionary<string, object> properties, string labelPosition, string labelWidth)
        {
            // The invite message and the maximum number of lines are written only when the field
            // is editable, because a read-only field takes no input.
            if (!Readonly && !string.IsNullOrEmpty(InviteMessage))
                properties["inviteMessage"] = InviteMessage;

            if (!Readonly && MaxNumbersOfLines > 0)
                properties["MaxTextNumberLines"] = MaxNumbersOfLines;

            WebFormHelper.SetLabelPositionProperty(labelPosition, labelWidth, properties);

            // Uses Add, so the dictionary must not already hold a "title" key or an
            // ArgumentException is thrown; the quotes in the text are processed first.
            if (!string.IsNullOrEmpty(Tooltip))
                properties.Add("title", WebLayoutHelper.ParseQuotesInText(Tooltip));

            if (!string.IsNullOrEmpty(AlternateText))
                properties["alt"] = WebLayoutHelper.ParseQuotesInText(AlternateText);

            this.AppendDatePickerProperties(properties);
        }

        // Builds the markup for the field as a grid column, putting the required marker on the
        // description instead of the caption.
        private string GetAbstractWebFormForGrid()
        {
            string space = "";
            string abstractCaption;
            Dictionary<string, object> properties;

            // Only editable required fields get the marker: Description "Amount" with Required set
            // and Readonly clear gives "Amount *", while a read-only field keeps "Amount".
            if (!Readonly && Required)
                space = " *";

            GetPropertiesForGridVariable(out properties, out abstractCaption);
            string description = string.Format("{0}{1}", Description, space);

            GridNode parentGrid = base.GetParent<GridNode>();
            // The column class is computed from the parent grid and the four screen-size flags,
            // and a single space is put in front of it.
            properties["ColumnClass"] = " " + WebLayoutHelper.GetResponsiveColumnClasses(parentGrid, this,
                                            ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);

            // Column visibility is stored as a property, so a hidden column is still written to
            // the markup.
            properties["ColVisible"] = Visible;

            if (!Readonly)
            {
                if (!string.IsNullOrWhiteSpace(InviteMessage))
                    properties["invitemsg"] = InviteMessage;
            }

            // Unlike the attributes-section version, tooltip and alternate text are stored here
            // without quote processing.
            if (!string.IsNullOrEmpty(Tooltip))
                properties.Add("title", Tooltip);

            if (!string.IsNullOrEmpty(AlternateText))
                properties["alt"] = AlternateText;

            this.AppendDatePickerProperties(properties);

            return Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.SimpleGridVariable(GetVariableSDT(), abstractCaption, description, null, properties);
        }

        // Picks the date-related property from the SDT item the node points at: a date field with
        // DatePicker turned off gets USE_DATEPICKER set to false, and every other field gets
        // FLAT_DATEPICKER set from DisplayFlat.
        private void AppendDatePickerProperties(Dictionary<string, object> properties)
        {
            // Resolves the item through the node's SDT reference and FieldSpecifier.
            SDTItem item = CommonHelpers.GetSDTItem(GetSDTFromReference(SDT), FieldSpecifier);

            // The date check runs only when the item has a BasedOn value.
            if (item.BasedOn != null && IsDateVariable(item.BasedOn, FormDesignerPart.Model) && !DatePicker)
            {
                if (!base.IsInsideParentType<GridColumnsNode>())
                    properties.Add("USE_DATEPICKER", false);
                else
                    properties.Add("USE_DATEPICKER", false);
            }
            else
            {
                if (!base.IsInsideParentType<GridColumnsNode>())
                    properties.Add("FLAT_DATEPICKER", DisplayFlat);
                else
                    properties.Add("FLAT_DATEPICKER", DisplayFlat);
            }
        }

        #endregion

        #region IGridSDTVariableNode Members

        // Defines the given variable from the SDT item this node is bound to, looked up through
        // FieldSpecifier.
        public void DefineVariableBasedOnSDTITem(Artech.Genexus.Common.Variable var)
        {
            var sdt = GetSDTFromReference(SDT);
            // The hierarchy item is cast to SDTItem, so a specifier that resolves to something
            // that is not an SDTItem throws InvalidCastException.
            var item = (SDTItem) sdt.GetHierarchyItemFromSpecifier(this.FieldSpecifier); 
            base.DefineVariableBasedOnSDTITem(var, item);
        }
        #endregion

        #region IMethodsGenerator Members

        // Returns the variable definitions the node needs for extended controls, or an empty
        // sequence when no dynamic combo, toggle or suggest control type is set.
        public IEnumerable<VariableDefinition> GetVariables()
        {
            var variables = Enumerable.Empty<VariableDefinition>();

            Artech.Genexus.Common.Objects.Domain boundDomain;
            // Only the domain from the out argument is used; the boolean result of the check is
            // ignored.
            EDBTypeHelper.IsBasedOnEnumeratedDomain(this.TypeInfo, out boundDomain);

            if (HasDynamicComboboxLanviRaControlType() || HasToggleLanviRaControlType() ||
                HasSuggestLanviRaControlType())
            {
                // Union with the empty starting sequence gives the helper's definitions with
                // duplicates removed. The data source, item category name, bound domain and data
                // provider all come from the ControlInfoNode child, and the string arguments are
                // the definition names declared in the attributes above.
                variables = variables.Union(LanviRaExtendedControlsHelper.GetExtendedControlValuesVariableDefinitions(
                    this.Model,
                    base.GetChildByType<ControlInfoNode>(),
                    "SELDAZODynamicComboValue",
                    "SELDAZODynamicComboValues",
                    "SELDAZODynamicComboCategoryValue",
                    "SELDAZODynamicComboSourceDPItem",
                    "DomainElement",
                    base.GetChildByType<ControlInfoNode>().DataSourceFrom,
                    ((Artech.Udm.Framework.Entity)base.GetChildByType<ControlInfoNode>().ItemCategory.GetKBObject(base.Model)).Name,
                    boundDomain,
                    base.GetChildByType<ControlInfoNode>().DataProvider.GetKBObject(base.Model) as DataProvider,
                    "MatchCount",
                    "Iterator"));
            }

            return variables;
        }

        // True only when a ControlInfoNode child exists and its data comes from a data provider.
        private bool ShouldGenerateMatchCountVariable()
        {
            var node = this.GetChildByType<ControlInfoNode>();
            if (node == null)
                return false;

            return (node.DataSourceFrom == Artech.Genexus.Common.Objects.GenexusMetadataDataSources.DataProvider);
        }

        // True only when a ControlInfoNode child exists and its data comes from an expression.
        private bool ShouldGenerateIteratorVariable()
        {
            var node = this.GetChildByType<ControlInfoNode>();
            if (node == null)
                return false;

            return (node.DataSourceFrom == Artech.Genexus.Common.Objects.GenexusMetadataDataSources.Expression);
        }

        #endregion

        #region IVariablesGenerator Members

        public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
            

            yield break;
        }

        #endregion

        #region IGetAvailableConditionalColumnClasses Members
        // All four conditions must hold: the node has a parent grid, that grid generates
        // conditions, runtime column selection is allowed for this column, and the grid's
        // AreStaticColumnsD check passes.
        private bool NeedsIsVisibleVariable()
        {
            var gridNode = base.GetParent<GridNode>();
            return gridNode != null &&
                   gridNode.ShouldGenerateCondition() &&
                   this.AllowRuntimeColumnSelection &&
                   gridNode.AreStaticColumnsD();
        }

        #endregion


        #region ICustomizableColumn Members


        public string GetColumnFiltersSectionControlName()
        {
            return WebPanelNodeFactory.CONTROL_COLUMN_FILTERS_SECTION_NAME;
        }

        // Returns the nearest BaseGridNode ancestor only if that grid lists this node among its
        // GridSDTVariables; a node that merely sits under a grid gets null.
        public BaseGridNode GetBaseGridNodeIfInsideGrid()
        {
            BaseGridNode grid = base.GetParent<BaseGridNode>();
            if (grid != null)
            {
                if (grid.GridSDTVariables.Contains(this))
                {
                    return grid;
                }
            }

            return null;
        }

        #endregion

        #region IGetBasedOnSDT Members

        // Returns the SDT the reference points at, and null both for a null reference and for a
        // reference to an object that is not an SDT.
        public SDT GetSDTFromReference(KBObjectReference objref)
        {
            if (objref != null)
            {
                KBObject kb = KBObject.Get(this.Model, objref);
                if (kb != null && kb is SDT)
                    return (SDT)kb;
            }
            return null;
        }
        #endregion

        // Resolves the SDT variable name starting at the direct parent, and throws a designer
        // exception naming the field when there is none.
        public string GetVariableSDT()
        {
            BaseDesignerNode parentNode = GetParent<BaseDesignerNode>();
            if (parentNode == null)
                throw new WebPanelDesignerException(WebPanelDesignerMessages.ParentSDTNotFound(Field));

            return this.GetVariableSDT(parentNode);
        }
        // Walks upward to find the node that supplies the SDT variable name. A grid holding
        // SDTFromPrimaryKeyNode children supplies its own name; any other grid hands the search to
        // its parent. An attributes node or layout content node supplies a level name only when
        // one is set. Every other case returns an empty string.
        public string GetVariableSDT(BaseDesignerNode baseDesignerNode)
        {
            if (baseDesignerNode is BaseGridNode)
            {
                BaseGridNode gridNode = baseDesignerNode as BaseGridNode;

                // For example, a grid with no SDTFromPrimaryKeyNode children inside a layout
                // content node whose variable group has an SDT returns that group's level name.
                if (gridNode.GetCollection<SDTFromPrimaryKeyNode>().Count > 0)
                    return gridNode.GetVariableSDT();
                else
                    return GetVariableSDT(gridNode.GetParent<BaseDesignerNode>());
            }
            else if (baseDesignerNode is AttributesNode)
            {
                AttributesNode attributesNode = baseDesignerNode as AttributesNode;

                // An attributes node with an empty level name stops the search here and gives an
                // empty string; it does not continue to the parent.
                if (!string.IsNullOrEmpty(attributesNode.SDT_LevelName))
                    return attributesNode.SDT_LevelName;
            }
            else if (baseDesignerNode is LayoutContentNode)
            {
                LayoutContentNode layoutContentNode = baseDesignerNode as LayoutContentNode;

                if (layoutContentNode.LayoutContainer.VariableGroup.SDT != null)
                    return layoutContentNode.LayoutContainer.VariableGroup.SDT_LevelName;
            }

            return string.Empty;
        }

        // Finds the SDT reference and level name that govern the given node by looking at its
        // parent and grandparent, and returns null with an empty level once the chain has no more
        // parents.
        internal KBObjectReference GetParentSDTAndLevel(BaseDesignerNode node, out string levelSDT)
        {
            BaseDesignerNode parentNode = node.GetParent<BaseDesignerNode>();

            if (parentNode == null)
            {
                levelSDT = string.Empty;
                return null;
            }

            // A node under a grid's columns node takes the SDT and level of the grid above that
            // columns node.
            if (parentNode is GridColumnsNode)
            {
                BaseGridNode gridNode = parentNode.GetParent<BaseDesignerNode>() as BaseGridNode;

                levelSDT = gridNode.LevelName;
                return (KBObjectReference)gridNode.SDT;
            }
            else if (parentNode is AttributesNode)
            {
                AttributesNode attributesNode = parentNode as AttributesNode;

                // An attributes node with its own SDT wins over any enclosing grid or layout.
                if (attributesNode.SDT != null)
                {
                    levelSDT = attributesNode.SDT_LevelName;
                    return attributesNode.SDT;
                }

                BaseDesignerNode grandParentNode = parentNode.GetParent<BaseDesignerNode>();

                // An attributes node with no SDT inside a free-style section takes the SDT and
                // level of the grid above the section.
                if (grandParentNode is FreeStyleSectionNode)
                {
                    BaseGridNode gridNode_Parent = grandParentNode.GetParent<BaseDesignerNode>() as BaseGridNode;

                    levelSDT = gridNode_Parent.LevelName;
                    return (KBObjectReference)gridNode_Parent.SDT;
                }
                else if (grandParentNode is LayoutContentNode)
                {
                    LayoutContentNode layoutContentNode = grandParentNode as LayoutContentNode;

                    // A layout container variable group with an SDT supplies the reference but no
                    // level name; otherwise the grid above the layout content node supplies both.
                    if (layoutContentNode.LayoutContainer.VariableGroup.SDT != null)
                    {
                        levelSDT = string.Empty;
                        return layoutContentNode.LayoutContainer.VariableGroup.SDT;
                    }

                    BaseGridNode gridNode_Layout = grandParentNode.GetParent<BaseDesignerNode>() as BaseGridNode;

                    levelSDT = gridNode_Layout.LevelName;
                    return (KBObjectReference)gridNode_Layout.SDT;
                }

                // No case matched, so the search repeats one level up, treating the parent as the
                // node; for example, a field under an attributes node inside some other container
                // is resolved against that container's parent.
                return GetParentSDTAndLevel(node.GetParent<BaseDesignerNode>(), out levelSDT);
            }

            // For any other kind of parent, the search also moves one level up and repeats.
            return GetParentSDTAndLevel(node.GetParent<BaseDesignerNode>(), out levelSDT);
        }
    }
}
