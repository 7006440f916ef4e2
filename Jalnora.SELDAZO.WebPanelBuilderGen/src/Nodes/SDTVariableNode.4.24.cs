/*
 * Describes a structured-data-type field variable on a web panel designer form and produces what
 * the generator needs for it. The class attributes declare name templates for its controls,
 * variables and methods. Parent-walking lookups find which SDT and level the variable belongs to.
 * Property dictionaries are built for its form or grid-cell rendering, and extra variable
 * definitions are returned for dynamic combo or toggle controls. Initialization code lines are
 * appended to a caller's StringBuilder, with visibility first, then context help, then dynamic
 * combo setup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Drawing;

using Artech.Common.Diagnostics;
using Artech.Common.Framework.Commands;
using Artech.Common.Helpers;
using Artech.Common.Helpers.Structure;

using Artech.Architecture.UI.Framework.Services;
using Artech.Architecture.Common.Objects;

using Artech.Genexus.Common.Parts.WebForm.Layout;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Objects;

using Artech.Genexus.Common;
using Artech.Genexus.Common.Entities;

using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers.GenerationStatics;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using LanviRa.Utils;
using LanviRa.Forms;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Each definition pairs a logical key with a name template whose {InternalName} placeholder is
    // filled from the node. Code elsewhere in this class refers to controls by key, such as
    // GetControlName("Variable") or GetControlName("ColumnsFilterSection"), not by their generated
    // names.
    [ControlDef("RightText", ControlType_Enum.STRING, ControlVisibilityType_Enum.INTERNAL, "{InternalName}_var_RightText")]
    [ControlDef("LeftText", ControlType_Enum.STRING, ControlVisibilityType_Enum.INTERNAL, "{InternalName}_var_LeftText")]
    [ControlDef("Label", ControlType_Enum.STRING, ControlVisibilityType_Enum.INTERNAL, "TextBlock_var_{InternalName}")]
    [ControlDef("Variable", ControlType_Enum.STRING, ControlVisibilityType_Enum.INTERNAL, "SDTVar_{InternalName}")]
    [ControlDef("ColumnsFilterSection", ControlType_Enum.STRING, ControlVisibilityType_Enum.INTERNAL, "{InternalName}_ColumnsFilterSection")]
    [ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.STRING, ControlVisibilityType_Enum.INTERNAL, "RunTimeSelector_TextBlock_{InternalName}")]
    [ControlDef("TableContainer", ControlType_Enum.STRING, ControlVisibilityType_Enum.INTERNAL, "Table_Container_{InternalName}")]
    [ControlDef("GridSettingsContainer", ControlType_Enum.STRING, ControlVisibilityType_Enum.INTERNAL, "{InternalName}_GridSettingsContainer")]
    [ControlDef("ContextHelpImage", ControlType_Enum.STRING, ControlVisibilityType_Enum.INTERNAL, "{InternalName}_var_ContextHelpImage")]
    [ControlDef("RequiredTextBlock", ControlType_Enum.STRING, ControlVisibilityType_Enum.INTERNAL, "TextBlock_var_Required_{InternalName}")]
    [NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "SDT:Field", InternalNameDescription = "Name")]
    [VariableDef("SELDAZODynamicComboSourceDPItem", VariableVisibilityType_Enum.INTERNAL, "{InternalName}_SourceDPItem")]
    [VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.INTERNAL, "IsVisibleSDTVar_{InternalName}")]
    [VariableDef("GridKeySDT", VariableVisibilityType_Enum.INTERNAL, "GridKey_{InternalName}")]
    [VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.INTERNAL, "S_{InternalName}")]
    [VariableDef("SELDAZODynamicComboValue", VariableVisibilityType_Enum.INTERNAL, "{InternalName}_DynamicComboValue")]
    [VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.INTERNAL, "SelectionSummary_{InternalName}")]
    [MethodDef("LanviRaDynamicComboCreateItem", MethodType_Enum.FUNCTION, MethodVisibilityType_Enum.INTERNAL, "&{InternalName}.CreateItem")]
    [VariableDef("SELDAZODynamicComboValues", VariableVisibilityType_Enum.INTERNAL, "{InternalName}_DynamicComboValues")]
    [VariableDef("SELDAZODynamicComboCategoryValue", VariableVisibilityType_Enum.INTERNAL, "{InternalName}_DynamicComboCategoryValue")]
    [MethodDef("LanviRaDynamicComboSetValues", MethodType_Enum.PROCEDURE, MethodVisibilityType_Enum.INTERNAL, "'{InternalName}_SetValues'")]
    public partial class SDTVariableNode : BaseDesignerNode, INoSkip, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridSDTVariableNode, IGridItem, IGetAvailableConditionalColumnClasses, ICustomizableColumn, IMethodsGenerator, IVariablesDefinitionGenerator
    {
        #region Abstract Public Methods Region

        // Fills a caller-owned dictionary for the non-grid rendering. The invite message and the
        // line limit are added only when the field is editable, and the line limit only when it is
        // positive. "title" is added with Add, which throws if the key is already present. The
        // date picker keys are added last by AppendDatePickerProperties.
        private void AppendAbstractSpecificProperties(Dictionary<string, object> properties)
        {
            if (!Readonly && !string.IsNullOrEmpty(InviteMessage))
                properties["inviteMessage"] = InviteMessage;

            if (!Readonly && MaxNumbersOfLines > 0)
                properties["MaxTextNumberLines"] = MaxNumbersOfLines;

            // The label is suppressed whenever there is no description, or when the helper reports
            // that the description is rendered separately. For example, an empty Description gives
            // labelPosition "None" even if no separate description is generated.
            if (string.IsNullOrEmpty(Description) || WebFormHelper.ShouldGenerateSeparateDescription(this))
                properties["labelPosition"] = "None";

            if (!string.IsNullOrEmpty(Tooltip))
			{      
                properties.Add("title", WebLayoutHelper.ParseQuotesInText(Tooltip));
			}

            if (!string.IsNullOrEmpty(AlternateText))
                properties["alt"] = WebLayoutHelper.ParseQuotesInText(AlternateText);

            AppendDatePickerProperties(properties);
        }

        // Builds the grid-cell markup. GetPropertiesForGridVariable supplies the base dictionary
        // and the SDT level, and the entries below are layered on top of it. The responsive column
        // classes come from the nearest GridNode ancestor and the four ShowIn flags, and they are
        // joined with single spaces.
        private string GetAbstractWebFormForGrid()
        {
            Dictionary<string, object> properties;
            string LevelSDT;

            GetPropertiesForGridVariable(out properties, out LevelSDT);
            properties["ColumnClass"] = string.Join(" ", WebLayoutHelper.GetResponsiveColumnClasses(this.GetParent<GridNode>(), this, false, ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge));
            properties["ColVisible"] = Visible;

            // In grid cells the key is "invitemsg" and the text has its quotes parsed, whereas the
            // non-grid path stores the raw text under "inviteMessage".
            if (!string.IsNullOrEmpty(InviteMessage) && !Readonly)
            {
                properties["invitemsg"] = WebLayoutHelper.ParseQuotesInText(InviteMessage);
            }

            if (!string.IsNullOrEmpty(Tooltip))
                properties.Add("title", WebLayoutHelper.ParseQuotesInText(Tooltip));

            if (!string.IsNullOrEmpty(AlternateText))
                properties["alt"] = WebLayoutHelper.ParseQuotesInText(AlternateText);

            AppendDatePickerProperties(properties);

            // The caption gets a required marker only for editable required fields. For example,
            // Description "Name" with Required set and Readonly clear becomes "Name *". With
            // Readonly set, it stays "Name".
            return WebLayoutHelper.SimpleGridVariable(
                GetVariableSDT(),
                LevelSDT, (Description + (!Readonly && Required ? " *" : "")),
                null,
                properties);
        }

        // Decides the date picker keys from the SDT item that FieldSpecifier selects. If that item
        // is based on a date type and DatePicker is off, only USE_DATEPICKER=false is added and
        // the method returns early. Otherwise only FLAT_DATEPICKER, carrying DisplayFlat, is
        // added. Both keys are added with Add, so calling this twice on one dictionary throws.
        private void AppendDatePickerProperties(Dictionary<string, object> properties)
        {
            SDTItem sdtItem = CommonHelpers.GetSDTItem(GetSDTFromReference(SDT), FieldSpecifier);
            if (sdtItem.BasedOn != null && this.IsDateVariable(sdtItem.BasedOn, FormDesignerPart.Model) && !this.DatePicker)
            {
                if (!IsInsideParentType<GridColumnsNode>())
                {
                    properties.Add("USE_DATEPICKER", false);
                }
                else
                {
                    properties.Add("USE_DATEPICKER", false);
                }
                // The early return keeps FLAT_DATEPICKER out of the dictionary when the picker is
                // disabled.
                return;
            }

            if (!IsInsideParentType<GridColumnsNode>())
            {
                properties.Add("FLAT_DATEPICKER", DisplayFlat);
            }
            else
            {
                properties.Add("FLAT_DATEPICKER", DisplayFlat);
            }
        }
        #endregion

        #region IWebFormVariableDefinition Members
        // Resolves the same SDT item used for the date picker check and lets WebFormHelper shape
        // the given variable after it.
        public void DefineVariableBasedOnSDTITem(Jalnora.Genexus.Common.Variable var)
        {
            SDTItem item = CommonHelpers.GetSDTItem(GetSDTFromReference(SDT), FieldSpecifier);
            WebFormHelper.DefineVariableBasedOnSDTITem(var, item);
        }
        #endregion

        #region IVariablesGenerator Members

        // Returns an empty sequence unless the node uses a dynamic combo box or toggle control
        // type. In that case the four SELDAZODynamicCombo variable keys declared on the class are
        // handed to the helper. The helper also receives the ControlInfoNode child's data source,
        // item category name and data provider, plus the domain of the field's type.
        public IEnumerable<VariableDefinition> GetVariables()
        {
            IEnumerable<VariableDefinition> varDefinition = Enumerable.Empty<VariableDefinition>();

            Domain sdtDomain;
            // Only the out domain is used here. The boolean result of the check is discarded, and
            // the domain is passed on as it comes back.
            EDBTypeHelper.IsBasedOnEnumeratedDomain(TypeInfo, out sdtDomain);

            if (HasDynamicComboboxLanviRaControlType() || HasToggleLanviRaControlType())
            {
                varDefinition = LanviRaExtendedControlsHelper.GetVariableDefinitions(Model, "SELDAZODynamicComboValue", "SELDAZODynamicComboValues",
                "SELDAZODynamicComboCategoryValue", "SELDAZODynamicComboSourceDPItem", "DomainElement", GetChildByType<ControlInfoNode>().DataSourceFrom,
                GetChildByType<ControlInfoNode>().ItemCategory.GetKBObject(Model).Name, sdtDomain, GetChildByType<ControlInfoNode>().DataProvider.GetKBObject(Model) as DataProvider);
            }

            return varDefinition;
        }
        #endregion

        #region Private Methods Section

        // True only when the nearest GridNode ancestor lets users choose columns at run time. With
        // no grid ancestor, or with selection off, it is false.
        private bool NeedsIsVisibleVariable()
        {
            GridNode gridAncestor = GetParent<GridNode>();
            if (gridAncestor != null && gridAncestor.AllowRuntimeColumnSelection)
            {
                return true;
            }

            return false;
        }

        #endregion Private Methods Section

        #region Interactive Controls Members

        #region IGridSDTVariableNode Members

        public string GetColumnFiltersSectionControlName()
        {
            return GetControlName("ColumnsFilterSection");
        }

        // Returns the nearest BaseGridNode ancestor only when that grid lists this node among its
        // GridSDTVariables. A grid ancestor that does not list it yields null, just like having no
        // grid ancestor.
        public BaseGridNode GetBaseGridNodeIfInsideGrid()
        {
            BaseGridNode gridNode = GetParent<BaseGridNode>();

            if (gridNode != null)
            {
                if (gridNode.GridSDTVariables.Contains(this))
                    return gridNode;
            }
            return null;
        }

        #endregion IGridSDTVariableNode Members

        #region IGridItem Members

        // Yields null when the reference is null, when it cannot be resolved at the node's
        // non-parametrized level, or when it resolves to something other than an SDT.
        public SDT GetSDTFromReference(KBObjectReference objref)
        {
            KBObject sdt;
            if (objref != null && objref.GetKBObject(Model, GetLevel_IgnoreParametrized()) != null)
            {
                sdt = objref.GetKBObject(Model, GetLevel_IgnoreParametrized());
            }
            else
                return null;

            if (sdt != null && sdt is SDT)
                return sdt as SDT;
            else
                return null;
        }

        // A node without a designer parent cannot name its SDT, so this throws a
        // WebPanelDesignerException that names the Field.
        public string GetVariableSDT()
        {
            BaseDesignerNode parent = GetParent<BaseDesignerNode>();
            if (parent == null)
                throw new WebPanelDesignerException(string.Format(Jalnora.SELDAZO.Resources.Exceptions.SDTVariableParentNotAssigned, Field));
            return GetVariableSDT(parent);
        }

        // Walks up from the given node to find the SDT variable name. A BaseGridNode or
        // AttributesNode answers with its GridSDT. A LayoutContentNode answers with the GridSDT of
        // its custom structure control when that control is a GridNode, and with an empty string
        // otherwise. Any other node defers to its own parent.
        public string GetVariableSDT(BaseDesignerNode baseDesignerNode)
        {
            if (baseDesignerNode is BaseGridNode)
            {
                var grid = baseDesignerNode as BaseGridNode;
                return grid.GridSDT;
            }
            else if (baseDesignerNode is AttributesNode)
            {
                var attributesNode = baseDesignerNode as AttributesNode;
                return attributesNode.GridSDT;
            }
            else if (baseDesignerNode is LayoutContentNode)
            {
                var layoutContentNode = baseDesignerNode as LayoutContentNode;
                if (layoutContentNode.CustomStructureControl != null && layoutContentNode.CustomStructureControl is GridNode)
                    return (layoutContentNode.CustomStructureControl as GridNode).GridSDT;
                else
                    return string.Empty;
            }
            else
                return GetVariableSDT(baseDesignerNode.GetParent<BaseDesignerNode>());
        }

        // Returns the SDT reference and level that govern the node, checking ancestor shapes in a
        // fixed order where the first match wins. Within a GridColumnsNode, the grid is taken as
        // the columns node's grandparent, so variable → columns → x → grid uses that grid's
        // GridSDT. AttributesNode and LayoutContentNode parents without an SDT of their own
        // restart the search from the parent. If no shape matches, the level is empty and the
        // result is null.
        internal KBObjectReference GetParentSDTAndLevel(BaseDesignerNode node, out string levelSDT)
        {
            if (node.GetParent<BaseDesignerNode>() is GridColumnsNode)
            {
                GridNode grid = node.GetParent<BaseDesignerNode>().GetParent<BaseDesignerNode>().GetParent<BaseDesignerNode>() as GridNode;
                levelSDT = grid.GridSDT;
                return grid.GetSDT() as KBObjectReference;
            }
            if (node.GetParent<BaseDesignerNode>() is AttributesNode)
            {
                AttributesNode att = node.GetParent<BaseDesignerNode>() as AttributesNode;
                if (att.GetSDT() == null)
                    return GetParentSDTAndLevel(node.GetParent<BaseDesignerNode>(), out levelSDT);
                levelSDT = att.GridSDT;
                return att.GetSDT() as KBObjectReference;
            }
            // This great-grandparent check runs before the grandparent check, so when both are
            // grids, the outer grid's SDT and level are returned.
            if (node.GetParent<BaseDesignerNode>().GetParent<BaseDesignerNode>().GetParent<BaseDesignerNode>() is BaseGridNode)
            {
                BaseGridNode grid = node.GetParent<BaseDesignerNode>().GetParent<BaseDesignerNode>().GetParent<BaseDesignerNode>() as BaseGridNode;
                levelSDT = grid.GridSDT;
                return grid.GetSDT() as KBObjectReference;
            }
            if (node.GetParent<BaseDesignerNode>().GetParent<BaseDesignerNode>() is BaseGridNode)
            {
                BaseGridNode grid = node.GetParent<BaseDesignerNode>().GetParent<BaseDesignerNode>() as BaseGridNode;
                levelSDT = grid.GridSDT;
                return grid.GetSDT() as KBObjectReference;
            }
            if (node.GetParent<BaseDesignerNode>() is LayoutContentNode)
            {
                LayoutContentNode layoutContentNode = node.GetParent<BaseDesignerNode>() as LayoutContentNode;
                if (layoutContentNode.GetSDT() != null)
                {
                    // An SDT taken from a layout content node carries no level, so levelSDT is the
                    // empty string.
                    levelSDT = string.Empty;
                    return layoutContentNode.GetSDT() as KBObjectReference;
                }
                return GetParentSDTAndLevel(node.GetParent<BaseDesignerNode>(), out levelSDT);
            }
            if (node.GetParent<BaseDesignerNode>().GetParent<BaseDesignerNode>().GetParent<BaseDesignerNode>() is FreeStyleSectionNode)
            {
                BaseGridNode grid = node.GetParent<BaseDesignerNode>().GetParent<BaseDesignerNode>().GetParent<BaseDesignerNode>() as BaseGridNode;
                levelSDT = grid.GridSDT;
                return grid.GetSDT() as KBObjectReference;
            }
            levelSDT = string.Empty;
            return null;
        }

        #endregion IGridItem Members
        #endregion Interactive Controls Members

        #region IWebFormGenerator Members

        // Load-event initialization for this node consists only of the contextual help code.
        public void AppendLoadEventInitializationCode(BaseGridNode.GridType_Enum grid_type, BaseGridNode gridNode, StringBuilder sb)
        {
            AppendContextualHelpLoadEventInitializationCode(sb);
            return;
        }

        // Help shown as SELECT always gets the user control load code. Other help types get it
        // only under the FormUserControls or HtmlFormJScript generators, and only when
        // ContextualHelpValue is not empty.
        private void AppendContextualHelpLoadEventInitializationCode(StringBuilder sb)
        {
            if (DisplayHelpType == DisplayHelpType_Enum.SELECT)
                AppendContextHelpUserControlLoadCode(sb);
            else if ((FormDesignerPart.ControlsGenerationType == WebFormGenerators_Enum.FormUserControls
                      || FormDesignerPart.ControlsGenerationType == WebFormGenerators_Enum.HtmlFormJScript))
                if (!string.IsNullOrEmpty(ContextualHelpValue))
                {
                    AppendContextHelpUserControlLoadCode(sb);
                }
        }
        #endregion IAbstractWebFormGenerator Members

        #region IWebFormGenerator Members

        // Appends the three initialization parts in a fixed order, so the visibility lines always
        // come before the context help and dynamic combo lines in the output.
        internal void AppendInitializationCode(StringBuilder sb)
        {
            AppendVisibilityInitializationCode(sb);

            AppendContextualHelpInitializationCode(sb);

            AppendDynamicComboboxLanviRaInitialization(sb);
        }

        // Appends the line that hides the control at start-up. It returns without writing when a
        // ContainerNode is set and the node sits under grid columns. Under the HtmlFormJScript
        // generator the control is always hidden regardless of Visible: inside a grid the table
        // container is hidden, and elsewhere the variable is hidden. Other generators hide the
        // variable only when Visible is false, for example writing "SDTVar_X.Visible = False" for
        // InternalName X.
        private void AppendVisibilityInitializationCode(StringBuilder sb)
        {
            if (ContainerNode != null)
            {
                if (GetParent<GridColumnsNode>() is GridColumnsNode)
                    return;
            }

            if (FormDesignerPart.ControlsGenerationType == WebFormGenerators_Enum.HtmlFormJScript)
            {
                if (IsInsideParentType<GridNode>())
                {
                    AppendCodeLine(sb, this.GetTableContainerControlName() + ".Visible = False");
                }
                else
                {
                    AppendCodeLine(sb, this.GetControlName("Variable") + ".Visible = False");
                }
            }
            else
            {
                if (Visible == false)
                    AppendCodeLine(sb, this.GetControlName("Variable") + ".Visible = False");
            }
        }

        // Context help is set up in the Load event when the node is inside grid columns or a free
        // style section.
        private bool ContextHelpIsInitializedInLoadEvent()
        {
            return IsInsideParentType<GridColumnsNode>() || IsInsideParentType<FreeStyleSectionNode>();
        }

        #endregion IWebFormGenerator Members
    }
}
