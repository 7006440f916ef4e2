/*
 * Defines a designer node that binds a control to one field of a structured data type (SDT)
 * variable. It produces the node's web-form text, its variable definitions and its initialization
 * code. The class attributes declare name patterns, each embedding {InternalName}, for the
 * controls, variables and methods the node owns. To resolve which SDT level the variable belongs
 * to, the code walks up the parent chain through grids, attribute groups, free-style sections and
 * layout content. Initialization code is written as text lines into a StringBuilder the caller
 * passes in.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Jalnora.Architecture.Common.Collections;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.UI.Framework.Objects;
using Jalnora.Common.Helpers.Structure;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Entities;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Parts.Layout;
using Jalnora.Genexus.Common.Parts.SDT;
using Jalnora.Genexus.Common.Parts.SDT.Entities;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Builders;
using LanviRa.FormControls;
using LanviRa.Utils;
using Jalnora.Common.Helpers.Guid;
using Jalnora.Genexus.Common.Nodes;
using Jalnora.SELDAZO.Common.Enums;
using Jalnora.SELDAZO.Common.Helpers.Reference;
using Jalnora.SELDAZO.ObjectDesigner.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using static Jalnora.SELDAZO.ObjectDesigner.Interop.WebFormGenerators_Enum;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner.Interop.IGenHandlers;
using Jalnora.SELDAZO.Common.Helpers.PublicAPICommonRepresentationHelpers;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Registers the node kind "SDTVariable" with the SDT icon; its caption comes from the
    // SDT:Field property and the internal name is hidden in the designer.
    [NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(Icons)
                            , InternalNameVisible = false
                            , InternalNameDescription = "Name"
                            , CaptionProperties = "SDT:Field")]

    [VariableDefAttribute("SELDAZODynamicComboValues", VariableVisibilityType_Enum.Write, "{InternalName}_DynamicComboValues", true)]
    [MethodDef("LanviRaDynamicComboCreateItem", MethodType_Enum.FunctionCall, MethodVisibilityType_Enum.Write, "&{InternalName}.CreateItem", true) ]
    [VariableDef("SELDAZODynamicComboValue", VariableVisibilityType_Enum.Write, "{InternalName}_DynamicComboValue", true)]
    [VariableDef("SELDAZODynamicComboCategoryValue", VariableVisibilityType_Enum.Write, "{InternalName}_DynamicComboCategoryValue", true)]
    [VariableDef("SELDAZODynamicComboSourceDPItem", VariableVisibilityType_Enum.Write, "{InternalName}_SourceDPItem", true)]
    [MethodDef("LanviRaDynamicComboSetValues", MethodType_Enum.EventCall, MethodVisibilityType_Enum.Write, "'{InternalName}_SetValues'", true)]

    [ControlDef("RightText", ControlType_Enum.Attribute, ControlVisibilityType_Enum.Write, "{InternalName}_var_RightText", true)]
    [ControlDef("LeftText", ControlType_Enum.Attribute, ControlVisibilityType_Enum.Write, "{InternalName}_var_LeftText", true)]
    [ControlDef("Variable", ControlType_Enum.Attribute, ControlVisibilityType_Enum.Write, "SDTVar_{InternalName}", true)]
    [ControlDef("TableContainer", ControlType_Enum.Attribute, ControlVisibilityType_Enum.Write, "Table_Container_{InternalName}", true)]
    [ControlDef("ContextHelpImage", ControlType_Enum.Attribute, ControlVisibilityType_Enum.Write, "{InternalName}_var_ContextHelpImage", true)]
    [ControlDef("Label", ControlType_Enum.Attribute, ControlVisibilityType_Enum.Write, "TextBlock_var_{InternalName}", true)]
    [ControlDef("RequiredTextBlock", ControlType_Enum.Attribute, ControlVisibilityType_Enum.Write, "TextBlock_var_Required_{InternalName}", true)]
    [ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.Attribute, ControlVisibilityType_Enum.Write, "RunTimeSelector_TextBlock_{InternalName}", true)]
    [ControlDef("GridSettingsContainer", ControlType_Enum.Attribute, ControlVisibilityType_Enum.Write, "{InternalName}_GridSettingsContainer", true)]
    [ControlDef("ColumnsFilterSection", ControlType_Enum.Attribute, ControlVisibilityType_Enum.Write, "{InternalName}_ColumnsFilterSection", true)]
    [VariableDefAttribute("IsVisibleSDTVariable", VariableVisibilityType_Enum.Write, "IsVisibleSDTVar_{InternalName}", true)]
    [VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Write, "S_{InternalName}", true)]    
    [VariableDef("GridKeySDT", VariableVisibilityType_Enum.Write, "GridKey_{InternalName}", true)]
    [VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Write, "SelectionSummary_{InternalName}", true)]
    public partial class SDTVariableNode : BaseDesignerNode, INoSkip, IWebFormGenerator, IAbstractWebFormGenerator, IGridSDTVariableNode
                                , IGridItem
                                , IVariablesGenerator
                                , INodeIsVisibleProperty
                                , INodeGetDefaultValue
                                , IGetAvailableConditionalColumnClasses
                                , ICustomizableColumn
                                , IMethodsGenerator
                                , IVariablesDefinitionGenerator

    {
        /// <summary>
        /// Builds the column markup used when the node sits in a grid. GetPropertiesForGridVariable
        /// supplies the base dictionary and data type, grid-specific keys are overlaid, and the SDT
        /// level comes from GetVariableSDT. The caption gets " *" only for editable required
        /// fields: Description "Amount", not Readonly, Required gives "Amount *"; Readonly or not
        /// Required gives "Amount".
        /// </summary>
        string GetAbstractWebFormForGrid()
        {
            Dictionary<string, object> properties;
            string dataType;
            GetPropertiesForGridVariable(out properties, out dataType);

            // The classes come from the enclosing GridNode's default layout and the four ShowIn*
            // size flags, with a single leading space prepended.
            properties["ColumnClass"] = " " + WebLayoutHelper.GetResponsiveColumnClasses(GetParent<GridNode>().GetDefaultGridLayout(), false,
                                            ShowInExtraSmall,
                                            ShowInSmall,
                                            ShowInMedium,
                                            ShowInLarge);

            properties["ColVisible"] = Visible;

            // Readonly columns never receive invitemsg, even when an invite message is set.
            if (!Readonly && !string.IsNullOrEmpty(InviteMessage))
                properties["invitemsg"] = InviteMessage;

            // Unlike the indexer assignments around it, Add throws ArgumentException if the base
            // dictionary already holds a "title" key.
            if (!string.IsNullOrEmpty(Tooltip))
                properties.Add("title", Tooltip);

            if (!string.IsNullOrEmpty(AlternateText))
                properties["alt"] = AlternateText;

            // Date-picker keys are added last, after all other overlays.
            AppendDatePickerProperties(properties);

            return WebLayoutHelper.SimpleGridVariable(GetVariableSDT(), dataType, Description + (Readonly || !Required ? "" : " *"), null, properties);
        }


        /// <summary>
        /// Resolves the SDT item for FieldSpecifier. If that item is date-based and DatePicker is
        /// off, only USE_DATEPICKER = false is added and the method returns, so FLAT_DATEPICKER is
        /// skipped. Every other case adds FLAT_DATEPICKER = DisplayFlat. Both keys go in with Add,
        /// so a key that is already present throws.
        /// </summary>
        void AppendDatePickerProperties(Dictionary<string, object> properties)
        {
            SDTItem sdtItem = CommonHelpers.GetSDTItem(GetSDTFromReference(SDT), FieldSpecifier);
            // An item with no BasedOn skips the date test and goes straight to the FLAT_DATEPICKER
            // step.
            if (sdtItem.BasedOn != null)
            {
                if (IsDateVariable(sdtItem.BasedOn, ((KBObjectPart)FormDesignerPart).Model) && !DatePicker)
                {
                    if (!IsInsideParentType<GridColumnsNode>())
                        properties.Add("USE_DATEPICKER", false);
                    else
                        properties.Add("USE_DATEPICKER", false);
                    return;
                }
            }
            if (!IsInsideParentType<GridColumnsNode>())
                properties.Add("FLAT_DATEPICKER", DisplayFlat);
            else
                properties.Add("FLAT_DATEPICKER", DisplayFlat);
        }

        #region IVariables Members
        /// <summary>
        /// The item returned for FieldSpecifier is cast to SDTItem; a non-null item of another type
        /// throws InvalidCastException before the helper runs.
        /// </summary>
        public void DefineVariableBasedOnSDTITem(Variable var)
        {
            SDTItem sdtItem = (SDTItem)GetSDTFromReference(SDT).GetItem(FieldSpecifier);
            VariableHelper.DefineVariableBasedOnSDTITem(var, sdtItem);
        }

        #endregion

        /// <summary>
        /// Returns an empty sequence unless the control type is the dynamic combobox or the toggle.
        /// In those cases the helper receives the four dynamic-combo VariableDef keys,
        /// "DomainElement", and the data source, category name and data provider read from the
        /// ControlInfoNode child.
        /// </summary>
        public IEnumerable<VariableDefinition> GetVariables()
        {
            IEnumerable<VariableDefinition> variableDefinitionList = Enumerable.Empty<VariableDefinition>();
            Domain domain;
            // The boolean result is discarded; only the domain written to the out parameter is
            // passed on.
            Jalnora.SELDAZO.Common.Helpers.EDBTypeHelper.IsBasedOnEnumeratedDomain(this.TypeInfo, out domain);

            if (HasDynamicComboboxLanviRaControlType() || HasToggleLanviRaControlType())
                variableDefinitionList = LanviRaExtendedControlsHelper.GetVariableDefinitions(
                    Model,
                    "SELDAZODynamicComboValue",
                    "SELDAZODynamicComboValues",
                    "SELDAZODynamicComboCategoryValue",
                    "SELDAZODynamicComboSourceDPItem",
                    "DomainElement",
                    GetChildByType<ControlInfoNode>().DataSourceFrom,
                    GetChildByType<ControlInfoNode>().ItemCategory.GetKBObject(Model).Name,
                    domain,
                     GetChildByType<ControlInfoNode>().DataProvider.GetKBObject(Model) as DataProvider);

            return variableDefinitionList;
        }

        #region IVariables Members

        /// <summary>
        /// Iterator with only yield break, so callers always get an empty sequence.
        /// </summary>
        public IEnumerable<FormVariable> GetVariables(VariablesPart varParts)
        {
            yield break;
        }

        #endregion

        #region INodeIsVisibleProperty Members

        /// <summary>
        /// Starts at the enclosing GridNode and climbs its ancestors looking for a GridColumnsNode;
        /// finding one returns false. With no GridNode ancestor the loop is skipped. In either
        /// remaining case the answer is AllowRuntimeColumnSelection.
        /// </summary>
        private bool NeedsIsVisibleVariable()
        {            
            Node parent = GetParent<GridNode>();
            while (parent != null && !(parent is GridColumnsNode)) parent = parent.Parent;
            if (parent != null) return false;
            
            // Allways have a variable if in a generated column selection grid.
            if(this.AllowRuntimeColumnSelection)
                return true;

            return false;
        }

        #endregion

        #region IGridSDTVariableNode Members
        /// <summary>
        /// Resolves this node's ColumnsFilterSection control name from its ControlDef pattern.
        /// </summary>
        public string GetColumnFiltersSectionControlName()
        {
            return GetControlDefName("ColumnsFilterSection");
        }
        #endregion

        #region IGridItem Members
        /// <summary>
        /// Returns the nearest BaseGridNode ancestor only when that grid lists this node in
        /// GridSDTVariables; a node nested under a grid but not registered there gets null.
        /// </summary>
        public BaseGridNode GetBaseGridNodeIfInsideGrid()
        {           
            BaseGridNode result = GetParent<BaseGridNode>();
            if (result != null && result.GridSDTVariables.Contains(this))
            {
                return result;
            }
            return null;
        }
        #endregion

        /// <summary>
        /// Yields null for a null reference, an object that does not resolve, or a resolved object
        /// that is not an SDT.
        /// </summary>
        public SDT GetSDTFromReference(KBObjectReference objref)
        {                       
            if (objref != null)
            {
                KBObject obj = objref.GetKBObject(Model);
                if (obj != null && obj is SDT)
                    return (SDT)obj;
            }
            return null;         
        }


        /// <summary>
        /// Recursively finds the SDT reference and level name for a node, and always assigns
        /// levelSDT. A GridColumnsNode parent uses the grid above it. An AttributesNode parent uses
        /// its own SDT if set, otherwise the grid above a FreeStyleSectionNode, or the SDT of a
        /// LayoutContentNode (with an empty level) or the grid above that. Example: node →
        /// AttributesNode without SDT → FreeStyleSectionNode → grid returns the grid's level
        /// reference.
        /// </summary>
        internal KBObjectReference GetParentSDTAndLevel(BaseDesignerNode node, out string levelSDT)
        {
            BaseGridNode gridNode;
            AttributesNode attrNode;
            BaseGridNode parentGridNode;
            LayoutContentNode layoutContentNode;
            BaseGridNode grand_parentGridNode;

            if (node != null && node.Parent != null)
            {
                if (node.Parent is GridColumnsNode)
                {
                    gridNode = node.Parent.Parent as BaseGridNode;
                    levelSDT = gridNode.GetLevelSDT();
                    return gridNode.GetLevelSDTReference();
                }
                if (node.Parent is AttributesNode)
                {
                    attrNode = node.Parent as AttributesNode;
                    if (attrNode.SDT != null)
                    {
                        levelSDT = attrNode.GetLevelSDT();
                        return attrNode.SDT;
                    }
                    if (node.Parent.Parent is FreeStyleSectionNode)
                    {
                        parentGridNode = node.Parent.Parent.Parent as BaseGridNode;
                        levelSDT = parentGridNode.GetLevelSDT();
                        return parentGridNode.GetLevelSDTReference();
                    }
                    if (node.Parent.Parent is LayoutContentNode)
                    {
                        layoutContentNode = node.Parent.Parent as LayoutContentNode;
                        if (layoutContentNode.GetSDT() != null)
                        {
                            levelSDT = string.Empty;
                            return layoutContentNode.GetSDT();
                        }
                        grand_parentGridNode = node.Parent.Parent.Parent as BaseGridNode;
                        levelSDT = grand_parentGridNode.GetLevelSDT();
                        return grand_parentGridNode.GetLevelSDTReference();
                    }
                }
                // Also reached for an AttributesNode without its own SDT whose parent is neither a
                // free-style section nor layout content; the search resumes one level higher.
                return GetParentSDTAndLevel((BaseDesignerNode)node.Parent, out levelSDT);
            }
            // Reaching the root without a match gives a null reference and an empty level.
            levelSDT = string.Empty;
            return null;
        }

        #region IWebPanelGenerator Members
        /// <summary>
        /// True when any ancestor is a GridNode specifically; other BaseGridNode kinds do not count
        /// here.
        /// </summary>
        bool IsInsideGrid()
        {
            Node tempNode = this.Parent;
            while (tempNode != null)
            {
                if (tempNode is GridNode)
                    return true;
                tempNode = tempNode.Parent;
            }
            return false;
        }
        #endregion

        #region IVariablesDefinitionGenerator Members

        /// <summary>
        /// Requires an enclosing free-style designer node; without one it throws
        /// WebPanelDesignerException with a localized message naming Field.
        /// </summary>
        public string GetVariableSDT()
        {
            BaseDesignerNode node = (BaseDesignerNode)GetFreeStyleParentDesignerNode(this);
            if (node == null)
                throw new WebPanelDesignerException(string.Format(MsgGetText("Control {0} is out of grid and out of layout FreeStyle section"), Field));
            return GetVariableSDT(node);
        }

        /// <summary>
        /// Picks the SDT level by node kind. A grid gives its level SDT, and a LayoutContentNode
        /// gives its SDT when set. An AttributesNode gives its own level if non-empty, otherwise
        /// the search recurses into its free-style parent. Anything else, a LayoutContentNode
        /// without SDT, or null yields String.Empty.
        /// </summary>
        public string GetVariableSDT(BaseDesignerNode baseDesignerNode)
        {
            BaseGridNode gridNode;
            AttributesNode attributesNode;
            LayoutContentNode layoutContentNode;

            if (baseDesignerNode != null)
            {
                if (baseDesignerNode is BaseGridNode && ((gridNode = (baseDesignerNode as BaseGridNode)) != null))
                {
                    return gridNode.GetLevelSDT();
                }
                if (baseDesignerNode is LayoutContentNode)
                {
                    layoutContentNode = (baseDesignerNode as LayoutContentNode);
                    if (layoutContentNode.SDT != null)
                    {
                        return layoutContentNode.SDT;
                    }
                }
                if (baseDesignerNode is AttributesNode && ((attributesNode = (baseDesignerNode as AttributesNode)) != null))
                {
                    if (!string.IsNullOrEmpty(attributesNode.GetLevelSDT()))
                    {
                        return attributesNode.GetLevelSDT();
                    }
                    return GetVariableSDT((BaseDesignerNode)GetFreeStyleParentDesignerNode(attributesNode));
                }
            }
            return String.Empty;
        }

        #endregion

        /// <summary>
        /// Grid type and grid node are not consulted; the load event only gets contextual-help
        /// code.
        /// </summary>
        public void AppendLoadEventInitializationCode(BaseGridNode.GridType_Enum grid_type, BaseGridNode gridNode, StringBuilder sb)
        {
            AppendContextualHelpLoadEventInitializationCode(sb);
        }


        /// <summary>
        /// Emits load-event help code only when a help value exists and the generator's web form
        /// type is HTML_wrapper.
        /// </summary>
        void AppendContextualHelpLoadEventInitializationCode(StringBuilder sb)
        {
            if (!string.IsNullOrEmpty(ContextualHelpValue) &&
                GetWebFormType(GetGeneratorNode(this.TypeDescriptor) as WebFormNode) == WebFormGenerators_Enum.HTML_wrapper)
            {
                AppendContextHelpUserControlLoadCode(sb);
            }
        }

        #region Private Methods
        /// <summary>
        /// Appends three blocks to the same builder in order: visibility, then contextual help,
        /// then dynamic combobox setup.
        /// </summary>
        internal void AppendInitializationCode(StringBuilder sb)
        {
            AppendVisibilityInitializationCode(sb);
            AppendContextualHelpInitializationCode(sb);
            AppendDynamicComboboxLanviRaInitialization(sb);
        }

        /// <summary>
        /// Emits a hide statement only for an invisible node whose direct parent is not a
        /// GridColumnsNode. In web-component-at-placeholder forms outside any GridNode, the whole
        /// table container is hidden; otherwise only the variable control is hidden, as
        /// "&lt;control name&gt;.Visible = False".
        /// </summary>
        private void AppendVisibilityInitializationCode(StringBuilder sb)
        {
            if (!Visible && !(this.Parent is GridColumnsNode))
            {
                if (GetWebFormType(GetGeneratorNode(this.TypeDescriptor) as WebFormNode) == WebFormGenerators_Enum.HTML_web_component_at_placeholder_position &&
                    !IsInsideGrid())
                {
                    sb.AppendLine(GetTableContainerControlName() + ".Visible = False");
                }
                else
                {
                    sb.AppendLine(this.GetControlDefName("Variable") + ".Visible = False");                
                }                
            }
        }

        #endregion

        /// <summary>
        /// True when the node lies anywhere below a GridColumnsNode or a FreeStyleSectionNode.
        /// </summary>
        private bool ContextHelpIsInitializedInLoadEvent()
        {
            return IsInsideParentType<GridColumnsNode>() || IsInsideParentType<FreeStyleSectionNode>();
        }
    }
}
