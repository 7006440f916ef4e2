/*
 * Produces the abstract web form markup for a variable bound to an SDT field, either as a field in
 * an attributes section or as a grid column. Both layouts build a dictionary of tag properties,
 * add the date picker settings, and pass it to WebLayoutHelper together with the SDT variable name
 * found by walking up the designer tree. Related lookups resolve the SDT object, the SDT reference
 * and level, and the grid that owns this node. When the control type is dynamic combo, toggle or
 * suggest, the node also declares extra variable definitions plus a match count variable and an
 * iterator variable.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Diagnostics;
using Artech.Architecture.Common.Entities;
using Artech.Architecture.Common.Helpers;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Architecture.UI.Framework.Font;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Framework;
using Artech.Common.Helpers;
using Artech.Common.Helpers.Forms;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Objects.StructuredDataTypes;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Types;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.Common.ControlInfoHelpers;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.UserControls;
using Jalnora.SELDAZO.WebPanelBuilderGen.Xml;
using Artech.Packages.K2BWebPanelDesignerCommon.Model;
using LanviRa.Resources;
using LanviRa.Utils;
using Microsoft.Win32;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Each ControlDef, VariableDef and MethodDef attribute pairs a base name with an internal-name
    // template containing {InternalName}. Code in this class refers to these entries by base name:
    // "ColumnsFilterSection" in GetColumnFiltersSectionControlName, and "K2BDynamicComboValue",
    // "MatchCount", "Iterator" and the other combo names in GetVariables.
    [ControlDef(
    "ContextHelpImage",
    ControlType_Enum.Tag,
    controlVisibilityType_Enum: ControlVisibilityType_Enum.NotVisible,
    controlInternalName: "{InternalName}_var_ContextHelpImage",
    shouldBeNormalized: true)]
    [ControlDef(
        "RequiredTextBlock",
        ControlType_Enum.Tag,
        controlVisibilityType_Enum: ControlVisibilityType_Enum.NotVisible,
        controlInternalName: "TextBlock_var_Required_{InternalName}",
        shouldBeNormalized: true)]
    [ControlDef(
    "LeftText",
    ControlType_Enum.Tag,
    controlVisibilityType_Enum: ControlVisibilityType_Enum.NotVisible,
    controlInternalName: "{InternalName}_var_LeftText",
    shouldBeNormalized: true)]
    [ControlDef(
    "RightText",
    ControlType_Enum.Tag,
    controlVisibilityType_Enum: ControlVisibilityType_Enum.NotVisible,
    controlInternalName: "{InternalName}_var_RightText",
    shouldBeNormalized: true)]
    [ControlDef(
    "TableContainer",
    ControlType_Enum.Tag,
    controlVisibilityType_Enum: ControlVisibilityType_Enum.NotVisible,
    controlInternalName: "Table_Container_{InternalName}",
    shouldBeNormalized: true)]
    [ControlDef(
    "GridSettingsContainer",
    ControlType_Enum.Tag,
    controlVisibilityType_Enum: ControlVisibilityType_Enum.NotVisible,
    controlInternalName: "{InternalName}_GridSettingsContainer",
    shouldBeNormalized: true)]
    [NodeDefinition(
        "SDTVariable", false,
        "LanviRa.Resources.Icons, SDT",
        typeof(Icons),
        InternalNameVisible = false,
        InternalNameDescription = "Name",
        CaptionProperties = "SDT:Field",
        ImageProperties = "ElementRelativePosition:Visible:Required")]
    [ControlDef(
    "RunTimeSelectorTextBlock",
    ControlType_Enum.Tag,
    controlVisibilityType_Enum: ControlVisibilityType_Enum.NotVisible,
    controlInternalName: "RunTimeSelector_TextBlock_{InternalName}",
    shouldBeNormalized: true)]
    [ControlDef(
    "ColumnsFilterSection",
    ControlType_Enum.Tag,
    controlVisibilityType_Enum: ControlVisibilityType_Enum.NotVisible,
    controlInternalName: "{InternalName}_ColumnsFilterSection",
    shouldBeNormalized: true)]
    [ControlDef(
    "Label",
    ControlType_Enum.Tag,
    controlVisibilityType_Enum: ControlVisibilityType_Enum.NotVisible,
    controlInternalName: "TextBlock_var_{InternalName}",
    shouldBeNormalized: true)]
    [IconDef("SDTItemSameRowRequired", "LanviRa.Resources.Icons, SDTItemSameRowRequired", typeof(Icons))]
    [VariableDef("IsVisibleSDTVariable",
    VariableVisibilityType_Enum.NotVisible,
    controlInternalName: "IsVisibleSDTVar_{InternalName}",
    shouldBeNormalized: true)]
    [IconDef("InvisibleSDTItem", "LanviRa.Resources.Icons, InvisibleSDTItem", typeof(Icons))]
    [IconDef("SDT", "LanviRa.Resources.Icons, SDT", typeof(Icons))]
    [IconDef("SDTItemSameRow", "LanviRa.Resources.Icons, SDTItemSameRow", typeof(Icons))]
    [VariableDef("GridKeySDT", VariableVisibilityType_Enum.NotVisible, controlInternalName: "GridKey_{InternalName}", shouldBeNormalized: true)]
    [MethodDef(
        "LanviRaDynamicComboSetValues",
        MethodType_Enum.SubRoutine,
        MethodVisibilityType_Enum.NotVisible,
        methodInternalName: "'{InternalName}_SetValues'",
        shouldBeNormalized: true)]
    [MethodDef(
        "LanviRaDynamicComboCreateItem",
        MethodType_Enum.FunctionCall,
        MethodVisibilityType_Enum.NotVisible,
        methodInternalName: "&{InternalName}.CreateItem",
        shouldBeNormalized: true)]
    [IconDef("SDTItemRequired", "LanviRa.Resources.Icons, SDTItemRequired", typeof(Icons))]
    [VariableDef(
                "K2BDynamicComboCategoryValue",
                VariableVisibilityType_Enum.NotVisible,
                controlInternalName: "{InternalName}_DynamicComboCategoryValue",
                shouldBeNormalized: true)]
    [ControlDef(
    "Variable",
    ControlType_Enum.Tag,
    controlVisibilityType_Enum: ControlVisibilityType_Enum.NotVisible,
    controlInternalName: "SDTVar_{InternalName}",
    shouldBeNormalized: true)]
    [VariableDef("K2BDynamicComboSourceDPItem",
                VariableVisibilityType_Enum.NotVisible,
                controlInternalName: "{InternalName}_SourceDPItem",
                shouldBeNormalized: true)
    ]
    [VariableDef("MatchCount",
                VariableVisibilityType_Enum.NotVisible,
                controlInternalName: "{InternalName}_MatchCount",
                shouldBeNormalized: true)
    ]
    [VariableDef("Iterator",
            VariableVisibilityType_Enum.NotVisible,
            controlInternalName: "{InternalName}_Iterator",
            shouldBeNormalized: true)
    ]
    [VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.NotVisible,
        controlInternalName: "S_{InternalName}",
        shouldBeNormalized: true)
    ]
    [VariableDef("K2BDynamicComboValues",
        VariableVisibilityType_Enum.NotVisible,
        controlInternalName: "{InternalName}_DynamicComboValues",
        shouldBeNormalized: true)
    ]
    [VariableDef("K2BDynamicComboValue",
    VariableVisibilityType_Enum.NotVisible,
    controlInternalName: "{InternalName}_DynamicComboValue",
    shouldBeNormalized: true)
    ]
    [VariableDef("SelectionSummaryVariable",
    VariableVisibilityType_Enum.NotVisible,
    controlInternalName: "SelectionSummary_{InternalName}",
    shouldBeNormalized: true)
    ]
    public  partial class SDTVariableNode : BaseDesignerNode,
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
        // Builds the attributes-section markup from the base property set and label, then adds the
        // abstract-layout extras. The required marker is added to the label even when the node is
        // read-only, whereas the grid form only marks editable required columns.
        private string GetAbstractWebFormForAttributesSection(string labelPosition, string labelWidth)
        {
            Dictionary<string, object> tagPropertiesInAttributesSection;
            string label;
            string title;

            // Both out values are filled here; later steps only add keys to this dictionary or
            // extend this label.
            GetPropertiesForAttributesSectionVariable(out tagPropertiesInAttributesSection, out label);
            AppendAbstractSpecificProperties(tagPropertiesInAttributesSection, labelPosition, labelWidth);

            // Appends a CSS-style suffix rather than replacing the label, so a label of
            // "Attribute" becomes "Attribute Attribute_Required".
            if (Required)
            {
               label = label + " Attribute_Required";
            }
            title = this.Description;

            return WebLayoutHelper.Variable(GetVariableSDT(), label, title, null, tagPropertiesInAttributesSection);
        }

		// Adds the settings that apply only to the abstract layout. Indexer assignments overwrite
		// any existing key. "title" is added with Add, so the dictionary must not already hold
		// that key or Dictionary throws ArgumentException.
		private void AppendAbstractSpecificProperties(Dictionary<string, object> properties, string labelPosition, string labelWidth)
		{
            // Invite messages only make sense on editable fields, so read-only nodes never get the
            // key. Unlike the grid form, this value is passed without quote parsing.
            if (!Readonly && !String.IsNullOrEmpty(InviteMessage))
                properties["inviteMessage"] = this.InviteMessage;

            // Zero or a negative count leaves the key absent, so only a positive line limit
            // reaches the markup.
            if (!Readonly && MaxNumbersOfLines > 0)
                properties["MaxTextNumberLines"] = this.MaxNumbersOfLines;

            // The label position and width from the caller are written into the same dictionary,
            // so they sit beside the node's own properties.
            WebFormHelper.SetLabelPositionProperty(labelPosition, labelWidth, properties);

            // ParseQuotesInText is applied to tooltip and alternate text so that quotes in user
            // text do not break the generated attribute.
            if (!String.IsNullOrEmpty(this.Tooltip))
                properties.Add("title", Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.ParseQuotesInText(this.Tooltip));

            if (!String.IsNullOrEmpty(this.AlternateText))
                properties["alt"] = Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.ParseQuotesInText(this.AlternateText);

            // Runs last so the date picker keys are added after all other properties. The keys it
            // adds with Add must not already be present.
            AppendDatePickerProperties(properties);
        }

        // Grid-column counterpart of the attributes-section form. It sets column visibility and
        // responsive classes instead of label position and line limits. It also writes the invite
        // message under "invitemsg" with quote parsing rather than under "inviteMessage".
        private string GetAbstractWebFormForGrid()
        {
            Dictionary<string, object> tagPropertiesInGrid;
            string label;

            GetPropertiesForGridVariable(out tagPropertiesInGrid, out label);

            tagPropertiesInGrid["ColVisible"] = this.Visible;
            // The leading space keeps the responsive classes apart from any class text they are
            // joined to. The parent GridNode and the four ShowIn flags decide which size classes
            // are produced.
            tagPropertiesInGrid["ColumnClass"] = " " + WebLayoutHelper.GetResponsiveColumnClasses((GetParent<GridNode>()), this, false, this.ShowInExtraSmall, this.ShowInSmall, this.ShowInMedium, this.ShowInLarge);

            if (!Readonly && !String.IsNullOrEmpty(InviteMessage))
                tagPropertiesInGrid["invitemsg"] = Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.ParseQuotesInText(this.InviteMessage);

            if (!String.IsNullOrEmpty(Tooltip))
                tagPropertiesInGrid.Add("title", Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.ParseQuotesInText(this.Tooltip));

            if (!String.IsNullOrEmpty(AlternateText))
                tagPropertiesInGrid["alt"] = Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.ParseQuotesInText(this.AlternateText);

            AppendDatePickerProperties(tagPropertiesInGrid);

            // The title is the description, followed by a space and
            // Constants.RequiredAttributeString only when the column is both editable and
            // required. Example: Description "Amount", Required true, Readonly false gives "Amount
            // " plus that constant; the same node marked Readonly gives just "Amount".
            return WebLayoutHelper.SimpleGridVariable(GetVariableSDT(), label, String.Format("{0}{1}", Description, !Readonly && Required ? " " + Constants.RequiredAttributeString : ""), null, tagPropertiesInGrid);
        }

        // Looks up the SDT item named by FieldSpecifier. If the item is based on a date and
        // DatePicker is off, the picker is disabled with USE_DATEPICKER = false. In every other
        // case FLAT_DATEPICKER carries DisplayFlat. The item is read without a null check, so the
        // lookup must succeed. Both keys are added with Add, so this must run once per dictionary.
        private void AppendDatePickerProperties(Dictionary<string, object> properties)
        {
            SDTItem sdtItem = CommonHelpers.GetSDTItem(GetSDTFromReference(SDT), FieldSpecifier);
            if (sdtItem.BasedOn != null && CommonHelpers.IsDateVariable(sdtItem.BasedOn, FormDesignerPart.Model) && !DatePicker)
            {
                if (!IsInsideParentType<GridColumnsNode>())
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
                // The grid-column and non-grid branches write the same key and value, so where the
                // node sits does not change the result.
                if (!IsInsideParentType<GridColumnsNode>())
                {
                    properties.Add("FLAT_DATEPICKER", this.DisplayFlat);
                }
                else
                {
                    properties.Add("FLAT_DATEPICKER", this.DisplayFlat);
                }
            }
        }

        // Resolves the member at the full path in FieldSpecifier and casts it directly to SDTItem.
        // A path that names something other than an item throws InvalidCastException before the
        // variable is defined from its domain.
        public void DefineVariableBasedOnSDTITem(Variable var)
        {
            SDTItem sdtItem = (SDTItem)GetSDTFromReference(SDT).GetMemberFromFullPath(FieldSpecifier);
            CommonVariableHelpers.DefineVariableBasedOnDomainForQuestions(var, sdtItem);
        }

        // Starts from an empty sequence and, only for dynamic combo, toggle or suggest control
        // types, unions in the helper's definitions. Union drops duplicates, and any other control
        // type returns the empty sequence. The base names passed in match the VariableDef
        // attributes on this class. The ControlInfoNode child is dereferenced directly, so it must
        // exist whenever one of these control types is set.
        public IEnumerable<VariableDefinition> GetVariables()
        {
            IEnumerable<VariableDefinition> variableDefinitions = Enumerable.Empty<VariableDefinition>();

            Domain domain;
            // The boolean result is ignored; only the out domain is used, and it is forwarded to
            // the helper as the enumerated domain.
            EDBTypeHelper.IsBasedOnEnumeratedDomain(this.TypeInfo, out domain);
            if (this.HasDynamicComboboxLanviRaControlType() || this.HasToggleLanviRaControlType() || this.HasSuggestLanviRaControlType())
            {
                variableDefinitions = variableDefinitions.Union(LanviRaExtendedControlsHelper.GetExtendedControlValuesVariableDefinitions(
                    Model,
                    GetChildByType<ControlInfoNode>(),
                    "K2BDynamicComboValue",
                    "K2BDynamicComboValues",
                    "K2BDynamicComboCategoryValue",
                    "K2BDynamicComboSourceDPItem",
                    "DomainElement",
                    this.GetChildByType<ControlInfoNode>().DataSourceFrom,
                    GetChildByType<ControlInfoNode>().ItemCategory.GetKBObject(Model).Name,
                    domain,
                    GetChildByType<ControlInfoNode>().DataProvider.GetKBObject(Model) as Jalnora.Genexus.Common.Objects.DataProvider,
                    "MatchCount",
                    "Iterator"));
            }

            return variableDefinitions;
        }

        // Returns false when no ControlInfoNode child exists; otherwise the child decides.
        private bool ShouldGenerateMatchCountVariable()
        {
            ControlInfoNode controlInfoNode = GetChildByType<ControlInfoNode>();
            if (controlInfoNode == null)
                return false;

            return controlInfoNode.GetShouldGenerateMatchCountVariable();
        }

        // Same pattern as the match count check: with no ControlInfoNode child the answer is
        // false.
        private bool ShouldGenerateIteratorVariable()
        {
            ControlInfoNode controlInfoNode = GetChildByType<ControlInfoNode>();
            if (controlInfoNode == null)
                return false;

            return controlInfoNode.GetShouldGenerateIteratorVariable();
        }

        // Iterator method, so nothing runs until the result is enumerated. For the three extended
        // control types it yields exactly two numeric variables: a long-integer match count
        // (length 8, no decimals) and an integer iterator (length 4, no decimals). Each name is
        // its prefix followed by InternalName, so a node named "Country" gets the match count
        // prefix plus "Country". Other control types yield nothing.
        public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
            if (HasDynamicComboboxLanviRaControlType() || HasToggleLanviRaControlType() || HasSuggestLanviRaControlType())
            {
                var matchCountVar = new FormVariable()
                {
                    Name = string.Format("{0}{1}", K2BControlNodes.DynamicComboboxMatchCountVariableNamePrefix, InternalName),
                    VariableType = new Jalnora.Genexus.Common.Types.TypeDescriptor(Architecture.Common.Properties.BaseType.LongInteger),
                    TypeName = "Numeric",
                    Length = 8,
                    Decimals = 0
                };

                yield return matchCountVar;

                var iteratorVar = new FormVariable()
                {
                    Name = string.Format("{0}{1}", K2BControlNodes.DynamicComboboxIteratorVariableNamePrefix, InternalName),
                    VariableType = new Jalnora.Genexus.Common.Types.TypeDescriptor(Architecture.Common.Properties.BaseType.Integer),
                    TypeName = "Numeric",
                    Length = 4,
                    Decimals = 0
                };

                yield return iteratorVar;
            }
        }

        // An IsVisible variable is needed only when the node is inside a GridNode, runtime column
        // selection is allowed, and the grid is a dynamic form; any other combination returns
        // false.
        private bool NeedsIsVisibleVariable()
        {
            GridNode gridNode = GetParent<GridNode>();
            if (gridNode == null)
            {
                return false;
            }

            if (AllowRuntimeColumnSelection)
            {
                return ControlInfoHelper.IsDynamicForm(gridNode);
            }

            return false;
        }

        // Looks up the child control registered under the "ColumnsFilterSection" base name from
        // the ControlDef attributes.
        public string GetColumnFiltersSectionControlName()
        {
            return FindFirstChildByBaseName("ColumnsFilterSection");
        }

        // Only the nearest BaseGridNode is checked. If that grid does not list this node in
        // GridSDTVariables, the result is null even when an outer grid might own it.
        public BaseGridNode GetBaseGridNodeIfInsideGrid()
        {
            BaseGridNode currentParent = GetParent<BaseGridNode>();
            if (currentParent != null && currentParent.GridSDTVariables.Contains(this))
            {
                return currentParent;
            }

            return null;
        }

        // Returns null when the reference is null, when it resolves to nothing in this model, or
        // when it resolves to an object that is not an SDT.
        public SDT GetSDTFromReference(KBObjectReference objref)
        {
            KBObject objFormGroup = null;

            if (objref != null)
            {
                objFormGroup = objref.GetKBObject(this.Model);
                if ((objFormGroup != null) && (objFormGroup is SDT))
                {
                    return (Jalnora.Genexus.Common.Objects.SDT)objFormGroup;
                }
            }

            return null;
        }
    
        // Search form layouts have no BaseDesignerNode layout part, so an exception naming the
        // field is thrown there. Otherwise resolution starts at the nearest designer parent and
        // falls back to the layout root when there is none.
        public string GetVariableSDT()
        {
            BaseDesignerNode baseDesignerNode = FormDesignerPart.LayoutPart as BaseDesignerNode;
            if (baseDesignerNode == null)
            {
                throw new WebPanelDesignerException("SDT (" + Field + ") cannot be defined in Search Form Layout");
            }
            else
            {
                return GetVariableSDT(GetParent<BaseDesignerNode>() ?? baseDesignerNode);
            }
        }


        // Resolution order: a grid node gives its GridVariableName. Inside a grid, the grid's name
        // is used if that grid owns this node; otherwise the search restarts above the grid. An
        // attributes node gives its SDTName, or the search moves upward when that name is empty.
        // Because the grid check comes first, an enclosing grid takes precedence over an
        // attributes node's SDTName.
        public string GetVariableSDT(BaseDesignerNode baseDesignerNode)
        {
            BaseGridNode baseGridNode;
            AttributesNode attributesNode;

            baseGridNode = baseDesignerNode as BaseGridNode;
            if (baseGridNode != null)
            {
                return baseGridNode.GridVariableName;
            }
            else
            {
                if (baseDesignerNode.GetParent<BaseGridNode>() != null)
                {
                    BaseGridNode parent = baseDesignerNode.GetParent<BaseGridNode>();
                    if (parent.GridSDTVariables.Contains(this))
                    {
                        return parent.GridVariableName;
                    }
                    else
                    {
                        // Starting again from the grid's parent lets an outer grid or an
                        // attributes section supply the name when the nearest grid does not own
                        // this node.
                        return GetVariableSDT(parent.GetParent<BaseDesignerNode>());
                    }
                }
            }

            attributesNode = baseDesignerNode as AttributesNode;
            if (attributesNode != null)
            {
                if (!String.IsNullOrEmpty(attributesNode.SDTName))
                {
                    return attributesNode.SDTName;
                }
                else
                {
                    return GetVariableSDT(baseDesignerNode.GetParent<BaseDesignerNode>());
                }
            }

            // Reached when the node is neither a grid, nor inside a grid, nor an attributes node.
            return string.Empty;
        }

        /// <summary>
        /// Returns the reference to the nearest parent SDT, and the SDT level if the node is inside a grid
        /// </summary>
        internal KBObjectReference GetParentSDTAndLevel(BaseDesignerNode node, out string levelSDT)
        {
            // The root has no enclosing SDT, so the level is empty and the reference is null.
            if (node.Parent == null)
            {
                levelSDT = string.Empty;
                return null;
            }
            else
            {
                if (node.Parent is GridColumnsNode)
                {
                    // A GridColumnsNode is expected to sit directly under its BaseGridNode, and
                    // the cast result is used without a check.
                    BaseGridNode grid = node.Parent.Parent as BaseGridNode;
                    levelSDT = grid.Level;
                    return grid.SDT;
                }
                else if (node.Parent is AttributesNode)
                {
                    AttributesNode attributesNode = node.Parent as AttributesNode;
                    // The level is set to the attributes node's SDTName even when its own SDT is
                    // returned. Later branches overwrite it, including the recursive call through
                    // its out parameter.
                    levelSDT = attributesNode.SDTName;
                    if (attributesNode.SDT != null)
                    {
                        return attributesNode.SDT;
                    }
                    else if (node.Parent.Parent is FreeStyleSectionNode)
                    {
                        BaseGridNode grid = node.Parent.Parent.Parent as BaseGridNode;
                        levelSDT = grid.Level;
                        return grid.SDT;
                    }
                    else if (node.Parent.Parent is LayoutContentNode)
                    {
                        LayoutContentNode layoutContentNode = node.Parent.Parent as LayoutContentNode;
                        // A layout content node with its own SDT reference wins with an empty
                        // level; only without one does the enclosing grid supply SDT and level.
                        if (layoutContentNode.SDTReference != null)
                        {
                            levelSDT = string.Empty;
                            return layoutContentNode.SDTReference;
                        }
                        BaseGridNode grid = node.Parent.Parent.Parent as BaseGridNode;
                        levelSDT = grid.Level;
                        return grid.SDT;
                    }
                    else
                    {
                        // None of the known containers matched, so the search continues one level
                        // up, and the recursive result replaces levelSDT.
                        return GetParentSDTAndLevel((BaseDesignerNode)node.Parent, out levelSDT);
                    }
                }
                else
                {
                    // Any other parent is skipped over and the search continues one level up.
                    return GetParentSDTAndLevel((BaseDesignerNode)node.Parent, out levelSDT);
                }
            }
        }

        // Appends the contextual help load-event initialization to sb; nothing grid-specific is
        // written here.
        public void AppendLoadEventInitializationCode(BaseGridNode.GridType_Enum grid_type, BaseGridNode gridNode, StringBuilder sb)
        {
            AppendContextualHelpLoadEventInitializationCode(sb);
        }
    }
}
