/*
 * Builds the abstract web-form markup for a node bound to a field of a structured data type (SDT)
 * variable, in either an attributes section or a grid column. The markup builders gather a
 * property dictionary, add editability, label, tooltip and date-picker entries, and pass it to
 * WebLayoutHelper with the SDT variable name. That name is found by walking up the parent nodes.
 * GetParentSDTAndLevel walks up the parent nodes in the same way to return the owning object
 * reference and its level name. The node also supplies variable definitions for its extended
 * control types, finds the grid it belongs to, and writes its Load event initialization code.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Text;
using System.Linq;

using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Common;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Common.Helpers;
using Jalnora.SELDAZO.Common;
using Artech.Genexus.Common.Objects;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Properties;
using Artech.Udm.Framework.References;
using LanviRa.Utils;
using Jalnora.SELDAZO.Common.Helpers;
using LanviRaResources = LanviRa.Resources;
using Jalnora.SELDAZO.WebPanelBuilderGen.Extensions;
using Artech.Genexus.Common.Helpers;
using Jalnora.SELDAZO.Common.Properties;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Artech.Architecture.Common.Descriptors;
using GridBuilder = Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.GridNode.GridBuilder;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.Common.ControlInfoHelpers;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.ObjectDesigner.Generator;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // The attributes declare the node's icons and the controls, variables and methods it can
    // generate, each named from an InternalName template; for InternalName "Customer" the
    // templates give the control "SDTVar_Customer" and the variable "GridKey_Customer".
    [IconDef("SDT", "LanviRa.Resources.Icons, SDT", typeof(LanviRaResources.Icons))]
    [NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(LanviRaResources.Icons), InternalNameVisible = false, InternalNameDescription = "Name", ImageProperties = "ElementRelativePosition:Visible:Required", CaptionProperties = "SDT:Field")]
    [IconDef("SDTItemRequired", "LanviRa.Resources.Icons, SDTItemRequired", typeof(LanviRaResources.Icons))]
    [IconDef("InvisibleSDTItem", "LanviRa.Resources.Icons, InvisibleSDTItem", typeof(LanviRaResources.Icons))]
    [IconDef("SDTItemSameRowRequired", "LanviRa.Resources.Icons, SDTItemSameRowRequired", typeof(LanviRaResources.Icons))]
    [IconDef("SDTItemSameRow", "LanviRa.Resources.Icons, SDTItemSameRow", typeof(LanviRaResources.Icons))]
    [ControlDef("LeftText", ControlType_Enum.Label, ControlVisibilityType_Enum.Design, "{InternalName}_var_LeftText")]
    [ControlDef("RightText", ControlType_Enum.Label, ControlVisibilityType_Enum.Design, "{InternalName}_var_RightText")]
    [ControlDef("Label", ControlType_Enum.Label, ControlVisibilityType_Enum.Design, "TextBlock_var_{InternalName}")]
    [ControlDef("RequiredTextBlock", ControlType_Enum.Label, ControlVisibilityType_Enum.Design, "TextBlock_var_Required_{InternalName}")]
    [ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.Label, ControlVisibilityType_Enum.Design, "RunTimeSelector_TextBlock_{InternalName}")]
    [ControlDef("ContextHelpImage", ControlType_Enum.Label, ControlVisibilityType_Enum.Design, "{InternalName}_var_ContextHelpImage")]
    [ControlDef("Variable", ControlType_Enum.Label, ControlVisibilityType_Enum.Design, "SDTVar_{InternalName}")]
    [ControlDef("GridSettingsContainer", ControlType_Enum.Label, ControlVisibilityType_Enum.Design, "{InternalName}_GridSettingsContainer")]
    [ControlDef("TableContainer", ControlType_Enum.Label, ControlVisibilityType_Enum.Design, "Table_Container_{InternalName}")]
    [ControlDef("ColumnsFilterSection", ControlType_Enum.Label, ControlVisibilityType_Enum.Design, "{InternalName}_ColumnsFilterSection")]

    [VariableDef("Iterator", VariableVisibilityType_Enum.Local, "{InternalName}_Iterator")]
    [VariableDef("MatchCount", VariableVisibilityType_Enum.Local, "{InternalName}_MatchCount")]

    [VariableDef("GridKeySDT", VariableVisibilityType_Enum.Local, "GridKey_{InternalName}")]
    [VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Local, "S_{InternalName}")]
    [VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Local, "SelectionSummary_{InternalName}")]
    [VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.Local, "IsVisibleSDTVar_{InternalName}")]

    [VariableDef("K2BDynamicComboValues", VariableVisibilityType_Enum.Local, "{InternalName}_DynamicComboValues")]
    [VariableDef("K2BDynamicComboCategoryValue", VariableVisibilityType_Enum.Local, "{InternalName}_DynamicComboCategoryValue")]
    [VariableDef("K2BDynamicComboValue", VariableVisibilityType_Enum.Local, "{InternalName}_DynamicComboValue")]
    [VariableDef("K2BDynamicComboSourceDPItem", VariableVisibilityType_Enum.Local, "{InternalName}_SourceDPItem")]

    [MethodDef("LanviRaDynamicComboCreateItem", MethodType_Enum.SubReturnsString, MethodVisibilityType_Enum.WebPanel, "&{InternalName}.CreateItem")]
    [MethodDef("LanviRaDynamicComboSetValues", MethodType_Enum.Sub, MethodVisibilityType_Enum.WebPanel, "'{InternalName}_SetValues'")]
    public partial class SDTVariableNode : BaseDesignerNode, IElementRelativePosition, IWebFormGenerator, IAbstractWebFormGenerator, IGridSDTVariableNode, IGridItem, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGetAvailableConditionalColumnClasses, IMethodsGenerator, IVariablesDefinitionGenerator, IStandardGridColumn, IStandardGridDataColumn, ICustomizableColumn
    {
        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            // Passes null for both trailing arguments of the three-argument overload, so callers
            // with no label position or width share the same generation path.
            return GetAbstractWebForm(webFormPart, null, null);
        }

        // Builds the markup for the variable when it sits in an attributes section: base
        // properties and class come from GetPropertiesForAttributesSectionVariable, then
        // editability, label, tooltip and date-picker entries are added.
        private string GetAbstractWebFormForAttributesSection(string labelPosition, string labelWidth)
        {
            Dictionary<string, object> properties;
            string variable;
            GetPropertiesForAttributesSectionVariable(out properties, out variable);
            AppendAbstractSpecificProperties(properties, labelPosition, labelWidth);
            // Only the class string changes for required fields; for example, a class "Attribute"
            // with Required true becomes "Attribute Attribute_Required".
            variable = (Required == false) ? variable : variable + " Attribute_Required";
            string description = Description;

            // GetVariableSDT throws WebPanelDesignerException when the parent is not a
            // BaseDesignerNode, so this builder needs a designer parent.
            return WebLayoutHelper.Variable(GetVariableSDT(), variable, description, null, properties);
        }

        // Invite message and maximum line count are added only when the variable is editable, and
        // the line count only when it is above zero, so 0 or a negative value leaves the key out.
        private void AppendAbstractSpecificProperties(Dictionary<string, object> properties, string labelPosition, string labelWidth)
        {
            if (!Readonly && !string.IsNullOrEmpty(InviteMessage))
            {
                properties["inviteMessage"] = InviteMessage;
            }

            if (!Readonly && this.MaxNumbersOfLines > 0)
            {
                properties["MaxTextNumberLines"] = this.MaxNumbersOfLines;
            }


            WebFormHelper.SetLabelPositionProperty(labelPosition, labelWidth, properties);

            // The properties dictionary must not already hold a "title" key here: Add throws
            // ArgumentException on a duplicate key, while the indexer used for the other keys
            // overwrites.
            if (!String.IsNullOrEmpty(Tooltip))
                properties.Add("title", WebLayoutHelper.ParseQuotesInText(Tooltip));

            if (!string.IsNullOrEmpty(AlternateText))
                properties["alt"] = WebLayoutHelper.ParseQuotesInText(this.AlternateText);

            AppendDatePickerProperties(properties);
        }

        // Builds the markup for the variable as a grid column; the column class starts with a
        // space and comes from the grid's responsive rules and the four ShowIn size flags.
        private string GetAbstractWebFormForGrid()
        {
            Dictionary<string, object> properties;
            string variable;
            GetPropertiesForGridVariable(out properties, out variable);

            properties["ColumnClass"] = " " + WebLayoutHelper.GetResponsiveColumnClasses(GetParent<GridNode>(), this, false, ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge).LeftAndTrim();

            properties["ColVisible"] = this.Visible;

            // The grid form uses the "invitemsg" key and ToGXControlsString, where the
            // attributes-section form uses "inviteMessage" and ParseQuotesInText.
            if (!Readonly && !String.IsNullOrEmpty(InviteMessage))
                properties["invitemsg"] = InviteMessage.ToGXControlsString();

            if (!String.IsNullOrEmpty(Tooltip))
                properties.Add("title", Tooltip.ToGXControlsString());

            if (!String.IsNullOrEmpty(AlternateText))
                properties["alt"] = this.AlternateText.ToGXControlsString();

            AppendDatePickerProperties(properties);

            // The caption gets " *" only when the field is both editable and required: Description
            // "Amount" with Required true gives "Amount *", and the same field read-only gives
            // "Amount".
            return WebLayoutHelper.SimpleGridVariable(GetVariableSDT(), variable, string.Format("{0}{1}", Description, !Readonly && Required ? " *" : ""), null, properties);
        }

        // Looks up the SDT item named by FieldSpecifier. A date-based item with DatePicker off
        // gets USE_DATEPICKER false; every other item gets FLAT_DATEPICKER set to DisplayFlat.
        private void AppendDatePickerProperties(Dictionary<string, object> properties)
        {
            // sdtItem is dereferenced without a null check, so FieldSpecifier must name an
            // existing item of the referenced SDT.
            SDTItem sdtItem = CommonHelpers.GetSDTItem(GetSDTFromReference(SDT), FieldSpecifier);

            if (sdtItem.BasedOn != null &&
                IsDateVariable(sdtItem.BasedOn, FormDesignerPart.Model) &&
                !this.DatePicker)
            {
                if (IsInsideParentType<GridColumnsNode>())
                    properties.Add("USE_DATEPICKER", false);
                else
                    properties.Add("USE_DATEPICKER", false);
            }
            else
            {
                if (IsInsideParentType<GridColumnsNode>())
                    properties.Add("FLAT_DATEPICKER", this.DisplayFlat);
                else
                    properties.Add("FLAT_DATEPICKER", this.DisplayFlat);
            }
        }

        #region IVariablesGeneratorInerface

        // Resolves the item at FieldSpecifier's absolute path and copies its type definition onto
        // var; the cast throws InvalidCastException if that path resolves to something other than
        // an SDTItem.
        public void DefineVariableBasedOnSDTITem(Variable var)
        {
            SDTItem sdtItem = (SDTItem)GetSDTFromReference(this.SDT).GetAbsolutePath(this.FieldSpecifier);
            CommonHelpers.DefineVariableBasedOnSDTItem(var, sdtItem);
        }

        #endregion
        #region IVariablesDefinitionGenerator memebers
        // Returns an empty sequence unless the control is a dynamic combo, toggle or suggest. In
        // those cases it asks the helper for definitions built from the child ControlInfoNode's
        // data source, item category, data provider and the enumerated domain, if any.
        public IEnumerable<VariableDefinition> GetVariables()
        {
            IEnumerable<VariableDefinition> gennerationVariables = Enumerable.Empty<VariableDefinition>();
            Domain dom;
            // Only the out parameter is used here; dom carries the enumerated domain, if any, into
            // the helper call below.
            Jalnora.SELDAZO.Common.Helpers.EDBTypeHelper.IsBasedOnEnumeratedDomain(this.TypeInfo, out dom);

            if (HasDynamicComboboxLanviRaControlType() || HasToggleLanviRaControlType() || HasSuggestLanviRaControlType())
            {
                // The string arguments are the keys declared in the VariableDef attributes above,
                // so the generated definitions match the class's declared variable names. Item
                // category and data provider are resolved only when they are KBObjectReference
                // values; otherwise null is passed.
                gennerationVariables = gennerationVariables.Union(LanviRaExtendedControlsHelper.GetExtendedControlValuesVariableDefinitions(Model, 
                                                                GetChildByType<ControlInfoNode>(), 
                                                                "K2BDynamicComboValue", 
                                                                "K2BDynamicComboValues", 
                                                                "K2BDynamicComboCategoryValue", 
                                                                "K2BDynamicComboSourceDPItem", 
                                                                "DomainElement",
                                                                this.GetChildByType<ControlInfoNode>().DataSourceFrom,
                                                                ((GetChildByType<ControlInfoNode>().ItemCategory as KBObjectReference) == null ? null : ((Entity)((GetChildByType<ControlInfoNode>().ItemCategory as KBObjectReference).GetKBObject(Model))).Name),
                                                                dom,
                                                                ((GetChildByType<ControlInfoNode>().DataProvider as KBObjectReference) == null ? null : ((GetChildByType<ControlInfoNode>().DataProvider as KBObjectReference).GetKBObject(Model) as DataProvider)), 
                                                                "MatchCount",
                                                                "Iterator"));
            }
            return gennerationVariables;
        }

        // A node without a ControlInfoNode child never needs the match-count variable; otherwise
        // it is needed only for the single-matching-record result type.
        private bool ShouldGenerateMatchCountVariable()
        {
            ControlInfoNode controlInfoNode = GetChildByType<ControlInfoNode>();
            if (controlInfoNode == null)
                return false;

            return controlInfoNode.ResultType == ControlInfoNode.ActionResultType_Enum.ReturnOneMatchingRecord;
        }

        // Mirrors the match-count check, but is true only for the multiple-matching-records result
        // type.
        private bool ShouldGenerateIteratorVariable()
        {
            ControlInfoNode controlInfoNode = GetChildByType<ControlInfoNode>();
            if (controlInfoNode == null)
                return false;

            return controlInfoNode.ResultType == ControlInfoNode.ActionResultType_Enum.ReturnMultipleMatchingRecords;
        }

        // True only inside a free-style section that disallows runtime column selection, within a
        // grid, where the columns node holding this variable has a parent selector variable. The
        // search stops at the first columns node whose SDTVariableNode child is this node.
        private bool NeedsIsVisibleVariable()
        {
            GridNode gridNode = null;

            if (GetParent<FreeStyleSectionNode>() != null && GetParent<FreeStyleSectionNode>().AllowRuntimeColumnSelection == false)
            {
                gridNode = GetParent<GridNode>();
                if (gridNode != null)
                {
                    foreach (GridColumnsNode gridColumnsNode in gridNode.GetChildNodes<GridColumnsNode>())
                    {
                        if (gridColumnsNode.GetChildNodeByType<SDTVariableNode>() == this)
                            return gridColumnsNode.GetParentSelectorVariable() != "";
                    }
                }
            }

            return false;
        }

        #endregion

        #region IGridSDTVariableNode members

        public string GetColumnFiltersSectionControlName()
        {
            // Returns the name of the "ColumnsFilterSection" control declared on the class for
            // this node.
            return GetFieldControlName(this, "ColumnsFilterSection");
        }

        // Returns the enclosing grid only when the parent or grandparent is named "ColumnsGrid"
        // and the grid lists this node among its GridSDTVariables; any other placement gives null.
        public BaseGridNode GetBaseGridNodeIfInsideGrid()
        {
            BaseGridNode gridNode = null;
            if (Parent.InternalName.Equals("ColumnsGrid"))
                gridNode = GetParent<BaseGridNode>();
            else if (Parent.Parent != null && Parent.Parent.InternalName.Equals("ColumnsGrid"))
                gridNode = GetParent<BaseGridNode>();
            if (gridNode != null && gridNode.GridSDTVariables.Contains(this))
                return gridNode;
            return null;
        }

        #endregion

        // A null reference yields null. Otherwise it first looks the key up directly, and if that
        // object is not an SDT, it resolves the reference through the model context and looks the
        // resolved key up again.
        public Jalnora.Genexus.Common.Objects.SDT GetSDTFromReference(Jalnora.Architecture.Common.Objects.KBObjectReference objref)
        {
            if (objref == null)
                return null;

            Jalnora.Architecture.Common.Objects.KBObject o = GetRootNode().Model.Get(objref.Key);
            if (o is Jalnora.Genexus.Common.Objects.SDT)
            {
                return (Jalnora.Genexus.Common.Objects.SDT)o;
            }
            // A null result from this lookup casts to null, while a non-SDT object here throws
            // InvalidCastException.
            return (Jalnora.Genexus.Common.Objects.SDT)GetRootNode().Model.Get(objref.GetReference(GetRootNode().ModelContext).Key);
        }

        public string GetVariableSDT()
        {
            BaseDesignerNode node = Parent as BaseDesignerNode;
            // The error message is formatted with Field so the failing node can be identified.
            if (node == null)
                throw new WebPanelDesignerException(string.Format(Resources.SDTVariableParentNodeNotFound, Field));

            return GetVariableSDT(node);
        }

        // Walks up the tree for the SDT variable name. A grid's ForceLevelSDT or an attributes
        // node's LevelSDT wins when set, and otherwise the walk moves to the parent. A layout node
        // with ControlInfo returns its ItemCategory.
        public string GetVariableSDT(BaseDesignerNode baseDesignerNode)
        {
            BaseGridNode baseGridnode = baseDesignerNode as BaseGridNode;

            if (baseGridnode != null)
            {
                if (!(string.IsNullOrEmpty(baseGridnode.ForceLevelSDT)))
                {
                    return baseGridnode.ForceLevelSDT;
                }

                return GetVariableSDT(baseDesignerNode.Parent as BaseDesignerNode);
            }
            else if (baseDesignerNode is AttributesNode)
            {
                AttributesNode attr = baseDesignerNode as AttributesNode;
                if (!string.IsNullOrEmpty(attr.LevelSDT))
                    return attr.LevelSDT;
                else
                    return GetVariableSDT(baseDesignerNode.Parent as BaseDesignerNode);
            }
            else if (baseDesignerNode is LayoutContentNode)
            {
                LayoutContentNode parentControl = baseDesignerNode as LayoutContentNode;
                if (parentControl.ControlInfo != null)
                {
                    return parentControl.ControlInfo.ItemCategory;
                }
            }

            // Any other node, a layout node without ControlInfo, or a null parent from the walk
            // ends here; none of the type tests match null, so the walk stops with the empty
            // string.
            return string.Empty;
        }

        // Returns the link of the ancestor that supplies the SDT and sets levelSDT to that
        // ancestor's level name. The tests run in a fixed order, so a grid grandparent is chosen
        // before an attributes parent or a grid parent.
        internal KBObjectReference GetParentSDTAndLevel(BaseDesignerNode node, out string levelSDT)
        {
            AttributesNode attributesNode;
            BaseGridNode baseGridParentFirstLevel;
            BaseGridNode baseGridParentOtherLevel;
            LayoutContentNode layoutContentNode;
            if (node.Parent.Parent is BaseGridNode)
            {
                baseGridParentOtherLevel = node.Parent.Parent as BaseGridNode;
                levelSDT = baseGridParentOtherLevel.ForceLevelSDT;
                return baseGridParentOtherLevel.Link;
            }
            else if (node.Parent is AttributesNode)
            {
                attributesNode = node.Parent as AttributesNode;
                levelSDT = attributesNode.LevelSDT;
                return attributesNode.Link;
            }
            else if (node.Parent is BaseGridNode)
            {
                BaseGridNode parent = node.Parent as BaseGridNode;
                levelSDT = parent.ForceLevelSDT;
                return parent.Link;
            }
            else if (node.Parent is FreeStyleSectionNode)
            {
                baseGridParentOtherLevel = node.Parent.Parent as BaseGridNode;
                // An empty forced level yields a null link and an empty level, so callers get no
                // SDT reference from this grid.
                if (string.IsNullOrEmpty(baseGridParentOtherLevel.ForceLevelSDT))
                {
                    levelSDT = string.Empty;
                    return null;
                }
                else
                {
                    levelSDT = baseGridParentOtherLevel.ForceLevelSDT;
                    return baseGridParentOtherLevel.Link;
                }
            }
            else if (node.Parent.Parent is LayoutContentNode)
            {
                layoutContentNode = node.Parent.Parent as LayoutContentNode;
                if (layoutContentNode.ControlInfo != null)
                {
                    levelSDT = string.Empty;
                    return layoutContentNode.Link;
                }
                else if (layoutContentNode.FormControlDefinition != null && layoutContentNode.FormControlDefinition.Properties["ItemCategory"] != null &&
                    layoutContentNode.FormControlDefinition.Properties["ItemCategory"].Value != null)
                {
                    levelSDT = layoutContentNode.FormControlDefinition.Properties["ItemCategory"].Value.ToString();
                    return layoutContentNode.Link;
                }
            }
            else if (node.Parent.Parent.Parent is BaseGridNode)
            {
                baseGridParentFirstLevel = node.Parent.Parent.Parent as BaseGridNode;
                if (string.IsNullOrEmpty(baseGridParentFirstLevel.ForceLevelSDT))
                {
                    levelSDT = string.Empty;
                    return null;
                }
                else
                {
                    levelSDT = baseGridParentFirstLevel.ForceLevelSDT;
                    return baseGridParentFirstLevel.Link;
                }

            }
            // When no case matched, the search restarts from the grandparent, two levels up. Each
            // test dereferences Parent and Parent.Parent, so the chain must stay non-null until a
            // case matches.
            return GetParentSDTAndLevel(node.Parent.Parent as BaseDesignerNode, out levelSDT);

        }

        #region IMethodsGenerator Memebers
        // Writes only the contextual-help initialization for this node into sb.
        public void AppendLoadEventInitializationCode(BaseGridNode.GridType_Enum grid_type, BaseGridNode gridNode, StringBuilder sb)
        {
            AppendContextualHelpLoadEventInitializationCode(sb);
        }

        #endregion
    }
}
