/*
 * Builds the designer output for one field of a structured data type (SDT) variable. The field is
 * rendered either as a grid column, when its direct parent is a GridColumnsNode, or as a labeled
 * field otherwise. In both cases a property dictionary is filled by several helper steps before
 * WebLayoutHelper renders it. The node also yields variable definitions for dynamic combo, toggle
 * and suggest controls, and form variables for removable columns and runtime column visibility.
 * The SDT variable name, and the SDT reference with its level, are found by walking up the parent
 * chain, recursing through grids, attribute sections and layout content nodes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Drawing.Design;

using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Properties;
using Artech.Genexus.Common.Entities;
using Artech.Genexus.Common.Parts.Layout;
using Artech.Genexus.Common.Layout;
using Artech.Architecture.Common.Entities;
using Artech.Genexus;
using Artech.Udm.Framework;
using Artech.Architecture.Common.Collections;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.CodeParts;
using Artech.Genexus.Common.Entities.Variables;
using Artech.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers;
using Artech.Genexus.Common.Types;
using Artech.Common.Helpers.Structure;
using Jalnora.SELDAZO.ObjectDesigner.UDMHelpers;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
using Artech.Genexus.Common.Parts.WebForm;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.Common.ControlInfoHelpers;
using LanviRa.Resources;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using LanviRa.Utils;


namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Each VariableDef, ControlDef and MethodDef pairs a key with a name template containing
    // {InternalName}. GetVariables passes keys such as SELDAZODynamicComboValue, MatchCount and
    // Iterator to the extended-controls helper by name, and GetColumnFiltersSectionControlName
    // looks up ColumnsFilterSection, so renaming a key here breaks those lookups.
    [VariableDef("GridKeySDT", VariableVisibilityType_Enum.Hidden, "GridKey_{InternalName}", true)]
    [NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(Icons),
                     InternalNameVisible = false,
                     InternalNameDescription = "Name",
                     CaptionProperties = "SDT:Field",
                     ImageProperties = "ElementRelativePosition:Visible:Required")]
    [IconDef("SDTItemRequired", "LanviRa.Resources.Icons, SDTItemRequired", typeof(Icons))]
    [ControlDef("ContextHelpImage", ControlType_Enum.Label, ControlVisibilityType_Enum.Hidden, "{InternalName}_var_ContextHelpImage", true)]
    [VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.Hidden, "IsVisibleSDTVar_{InternalName}", true)]
    [MethodDef("LanviRaDynamicComboSetValues", MethodType_Enum.PrivateMethod, MethodVisibilityType_Enum.Hidden, "'{InternalName}_SetValues'", true)]
    [MethodDef("LanviRaDynamicComboCreateItem", MethodType_Enum.EventHandler, MethodVisibilityType_Enum.Hidden, "&{InternalName}.CreateItem", true)]
    [ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.Label, ControlVisibilityType_Enum.Hidden, "RunTimeSelector_TextBlock_{InternalName}", true)]
    [ControlDef("TableContainer", ControlType_Enum.Label, ControlVisibilityType_Enum.Hidden, "Table_Container_{InternalName}", true)]
    [ControlDef("GridSettingsContainer", ControlType_Enum.Label, ControlVisibilityType_Enum.Hidden, "{InternalName}_GridSettingsContainer", true)]
    [ControlDef("ColumnsFilterSection", ControlType_Enum.Label, ControlVisibilityType_Enum.Hidden, "{InternalName}_ColumnsFilterSection", true)]
    [IconDef("InvisibleSDTItem", "LanviRa.Resources.Icons, InvisibleSDTItem", typeof(Icons))]
    [IconDef("SDTItemSameRowRequired", "LanviRa.Resources.Icons, SDTItemSameRowRequired", typeof(Icons))]
    [ControlDef("RequiredTextBlock", ControlType_Enum.Label, ControlVisibilityType_Enum.Hidden, "TextBlock_var_Required_{InternalName}", true)]
    [IconDef("SDTItemSameRow", "LanviRa.Resources.Icons, SDTItemSameRow", typeof(Icons))]
    [VariableDef("SELDAZODynamicComboValues", VariableVisibilityType_Enum.Hidden, "{InternalName}_DynamicComboValues", true)]
    [VariableDef("SELDAZODynamicComboCategoryValue", VariableVisibilityType_Enum.Hidden, "{InternalName}_DynamicComboCategoryValue", true)]
    [VariableDef("SELDAZODynamicComboValue", VariableVisibilityType_Enum.Hidden, "{InternalName}_DynamicComboValue", true)]
    [VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Hidden, "S_{InternalName}", true)]
    [VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Hidden, "SelectionSummary_{InternalName}", true)]
    [VariableDef("SELDAZODynamicComboSourceDPItem", VariableVisibilityType_Enum.Hidden, "{InternalName}_SourceDPItem", true)]
    [ControlDef("Label", ControlType_Enum.Label, ControlVisibilityType_Enum.Hidden, "TextBlock_var_{InternalName}", true)]
    [IconDef("SDT", "LanviRa.Resources.Icons, SDT", typeof(Icons))]
    [ControlDef("LeftText", ControlType_Enum.Label, ControlVisibilityType_Enum.Hidden, "{InternalName}_var_LeftText", true)]
    [VariableDef("Iterator", VariableVisibilityType_Enum.Hidden, "{InternalName}_Iterator", true)]
    [VariableDef("MatchCount", VariableVisibilityType_Enum.Hidden, "{InternalName}_MatchCount", true)]
    [ControlDef("RightText", ControlType_Enum.Label, ControlVisibilityType_Enum.Hidden, "{InternalName}_var_RightText", true)]
    [ControlDef("Variable", ControlType_Enum.Label, ControlVisibilityType_Enum.Hidden, "SDTVar_{InternalName}", true)]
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
                                           Jalnora.SELDAZO.Common.CommonGenerationHelpers.ICustomizableColumn,
                                           IMethodsGenerator,
                                           IVariablesDefinitionGenerator,
                                           Jalnora.SELDAZO.Common.IStandardGridDataColumn, 
                                           Jalnora.SELDAZO.Common.IStandardGridColumn
    {
        public string GetAbstractWebForm(WebFormPart webFormPart, string labelPosition, string labelWidth)
        {
            // Only the direct parent is tested. A field that sits deeper inside a grid, or has no
            // parent at all, takes the attributes-section path.
            var grid = GetParent();
            if (grid is GridColumnsNode)
            {
                return GetAbstractWebFormForGrid();
            }

            return GetAbstractWebFormForAttributesSection(labelPosition, labelWidth);
        }

        // Passes null label position and width on to SetLabelPositionProperty unchanged.
        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            return GetAbstractWebForm(webFormPart, null, null);
        }

        // Collects the base properties and CSS description from the helper, adds the required
        // marker, then layers the label, tooltip, alternate-text and date-picker settings before
        // rendering with Description as the caption.
        private string GetAbstractWebFormForAttributesSection(string labelPosition, string labelWidth)
        {
            Dictionary<string, object> dictionary;
            string fieldDescription;
            string caption;
            GetPropertiesForAttributesSectionVariable(out dictionary, out fieldDescription);

            if (Required)
            {
                // The token starts with a space so it stays a separate class from whatever text
                // the helper produced in fieldDescription.
                fieldDescription += " Attribute_Required";
            }

            caption = Description;

            // Must run after the base properties are collected, because it adds "title",
            // "USE_DATEPICKER" and "FLAT_DATEPICKER" with Dictionary.Add, which throws
            // ArgumentException if the helper already set any of those keys.
            AppendAbstractSpecificProperties(dictionary, labelPosition, labelWidth);

            // An empty string comes back when no recognized ancestor supplies an SDT name. A
            // missing parent throws instead.
            var variableSDT = GetVariableSDT();

            return WebLayoutHelper.Variable(variableSDT, fieldDescription, caption, null, dictionary);
        }

        // The invite message and line limit apply only to editable fields. A MaxNumbersOfLines of
        // zero or less adds nothing. Indexer writes overwrite existing entries, while "title" uses
        // Add and so requires the key to be absent.
        private void AppendAbstractSpecificProperties(Dictionary<string, object> properties, string labelPosition, string labelWidth)
        {
            if (!Readonly)
            {
                if (!string.IsNullOrEmpty(InviteMessage))
                {
                    properties["inviteMessage"] = InviteMessage;
                }
                if (MaxNumbersOfLines > 0)
                {
                    properties["MaxTextNumberLines"] = MaxNumbersOfLines;
                }
            }

            WebFormHelper.SetLabelPositionProperty(labelPosition, labelWidth, properties);

            // Quotes in the tooltip and alternate text go through ParseQuotesInText so they can
            // sit inside the generated markup.
            if (!string.IsNullOrEmpty(Tooltip))
            {
                properties.Add("title", Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.ParseQuotesInText(Tooltip));
            }
            if (!string.IsNullOrEmpty(AlternateText))
            {
                properties["alt"] = Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.ParseQuotesInText(AlternateText);
            }

            AppendDatePickerProperties(properties);
        }


        // Grid column rendering: the same tooltip, alternate-text and date-picker steps as the
        // section path, plus responsive column classes, column visibility and a header built from
        // Description.
        private string GetAbstractWebFormForGrid()
        {
            Dictionary<string, object> dictionary;
            string fieldDescription;
            GetPropertiesForGridVariable(out dictionary, out fieldDescription);

            // The value always starts with a space. If the helper returns classes A and B, the
            // value is " A B"; if it returns none, the value is a single space.
            dictionary["ColumnClass"] = " " + String.Join(" ", WebLayoutHelper.GetResponsiveColumnClasses(this.GetParent<GridNode>(), false, ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge));

            dictionary["ColVisible"] = Visible;
            // The asterisk is shown only for editable required columns. For example, Description
            // "Amount" with Required true and Readonly false gives "Amount *", while the same
            // column with Readonly true gives "Amount".
            string fieldDesc = string.Format("{0}{1}", Description, !Readonly && Required ? " *" : "");

            if (!Readonly)
            {
                if (!string.IsNullOrEmpty(InviteMessage))
                {
                    // The grid path uses the key "invitemsg" and quote-parses the text. The
                    // section path writes "inviteMessage" and passes the raw text.
                    dictionary["invitemsg"] = WebLayoutHelper.ParseQuotesInText(InviteMessage);
                }
            }

            if (!string.IsNullOrEmpty(Tooltip))
            {
                dictionary.Add("title", WebLayoutHelper.ParseQuotesInText(Tooltip));
            }

            if (!string.IsNullOrEmpty(AlternateText))
            {
                dictionary["alt"] = WebLayoutHelper.ParseQuotesInText(AlternateText);
            }

            AppendDatePickerProperties(dictionary);

            var variableSDT = GetVariableSDT();
            return WebLayoutHelper.SimpleGridVariable(variableSDT, fieldDescription, fieldDesc, null, dictionary);
        }

        // Resolves the SDT item named by FieldSpecifier. A date-based item with DatePicker
        // switched off gets USE_DATEPICKER false and returns early, so FLAT_DATEPICKER is added
        // only in every other case, carrying DisplayFlat.
        private void AppendDatePickerProperties(Dictionary<string, object> properties)
        {
            SDTItem fieldSpecifier = CommonHelpers.GetSDTItem(GetSDTFromReference(SDT), FieldSpecifier);

            // BasedOn is checked for null first because IsDateVariable inspects it, and items with
            // no BasedOn fall through to the FLAT_DATEPICKER case.
            if (fieldSpecifier.BasedOn != null && IsDateVariable(fieldSpecifier.BasedOn, FormDesignerPart.Model) && !DatePicker)
            {
                if (!IsInsideParentType<GridColumnsNode>())
                {
                    properties.Add("USE_DATEPICKER", false);
                }
                else
                {
                    properties.Add("USE_DATEPICKER", false);
                }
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

        // Copies the definition of the SDT level named by FieldSpecifier into var. The cast
        // requires the found level to be an SDTItem; any other level type raises
        // InvalidCastException.
        public void DefineVariableBasedOnSDTITem(Variable var)
        {
            SDTItem fieldSpecifier = (SDTItem)GetSDTFromReference(SDT).Levels.Find(FieldSpecifier);
            var.Assign(fieldSpecifier);
        }

        // Starts from an empty sequence and adds definitions only for dynamic combobox, toggle or
        // suggest controls. Every other control type yields an empty result. Union drops
        // definitions that compare equal.
        public IEnumerable<VariableDefinition> GetVariables()
        {
            var variables = Enumerable.Empty<VariableDefinition>();
            Jalnora.Genexus.Common.Objects.Domain enumeratedDomain;            

            // Only the out parameter matters here: enumeratedDomain stays null unless the type is
            // based on an enumerated domain, and it is passed to the helper below.
            EDBTypeHelper.IsBasedOnEnumeratedDomain(TypeInfo, out enumeratedDomain);

            if (HasDynamicComboboxLanviRaControlType() || HasToggleLanviRaControlType() || HasSuggestLanviRaControlType())
            {
                // The control info child must exist here; a missing or unresolved item category
                // passes a null name, and the data provider is read without a null check.
                variables = variables.Union(LanviRaExtendedControlsHelper.GetExtendedControlValuesVariableDefinitions(
                                                Model,
                                                GetChildByType<ControlInfoNode>(),
                                                "SELDAZODynamicComboValue",
                                                "SELDAZODynamicComboValues",
                                                "SELDAZODynamicComboCategoryValue",
                                                "SELDAZODynamicComboSourceDPItem",
                                                "DomainElement",                                                
                                                GetChildByType<ControlInfoNode>().DataSourceFrom,
                                                GetChildByType<ControlInfoNode>().ItemCategory?.GetKBObject(Model)?.Name,
                                                enumeratedDomain,
                                                GetChildByType<ControlInfoNode>().DataProvider.GetKBObject(Model) as DataProvider,
                                                "MatchCount",
                                                "Iterator"));            
            }

            return variables;
        }

        // False when there is no ControlInfoNode child. Otherwise true only for a "GetAll" source
        // whose item category and data provider both resolve to knowledge base objects in Model.
        private bool ShouldGenerateMatchCountVariable()
        {
            var controlInfoNode = GetChildByType<ControlInfoNode>();
            if (controlInfoNode == null)
            {
                return false;
            }
            return controlInfoNode.DataSourceFrom == "GetAll"
                && controlInfoNode.ItemCategory != null
                && controlInfoNode.ItemCategory.GetKBObject(Model) != null
                && controlInfoNode.DataProvider != null
                && controlInfoNode.DataProvider.GetKBObject(Model) != null;
        }

        // Like ShouldGenerateMatchCountVariable but without the item category test. A "GetAll"
        // source with a resolvable data provider and no category therefore qualifies for Iterator
        // but not for MatchCount.
        private bool ShouldGenerateIteratorVariable()
        {
            var controlInfoNode = GetChildByType<ControlInfoNode>();
            if (controlInfoNode == null)
            {
                return false;
            }
            return controlInfoNode.DataSourceFrom == "GetAll"
                && controlInfoNode.DataProvider != null
                && controlInfoNode.DataProvider.GetKBObject(Model) != null;
        }

        // An iterator, so nothing runs until the result is enumerated. Inside a grid columns node
        // it may yield a removed-column variable and a column visibility variable. Elsewhere it
        // may yield only the SDT-variable visibility flag.
        public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
            GridNode parentGrid;
            if (IsInsideParentType<GridColumnsNode>())
            {
                parentGrid = GetParent<GridNode>();
                if (parentGrid.RemovableColumn == RemovableColumnType.Remove)
                {
                    // Field "Price" asks GetAllowedVariableName for a name based on
                    // "RemovedColumn_Price". The variable takes the node's Type, Length and
                    // Decimals.
                    yield return new FormVariable(GetAllowedVariableName("RemovedColumn_{0}", Field), Type.ToString(), Length, 0, Decimals);
                }

                // parentGrid.Static is tested again although NeedsIsVisibleVariable already
                // requires it. VariablesSELDAZO.IncludeVariable must also accept this node for the
                // model.
                if (parentGrid.Static && NeedsIsVisibleVariable() && VariablesSELDAZO.IncludeVariable(this, varPart.Model))
                {
                    yield return new FormVariable(GetAllowedVariableName("IsVisible_{0}", Field), ESimpleDataTypes.Boolean);
                }
            }
            else if (NeedsIsVisibleVariable()  && VariablesSELDAZO.IncludeVariable(this, varPart.Model))
            {
                yield return new FormVariable(GetAllowedVariableName("IsVisibleSDTVar_{0}", Field), ESimpleDataTypes.Boolean);
            }            
        }

        // All four must hold: an enclosing GridNode exists, it is static, this column allows
        // runtime selection, and the grid's ColumnVisibleFormula is Yes.
        private bool NeedsIsVisibleVariable()
        {
            GridNode parentGrid = GetParent<GridNode>();

            return parentGrid != null
                && parentGrid.Static
                && AllowRuntimeColumnSelection
                && parentGrid.ColumnVisibleFormula == ColumnVisibleFormulaType.Yes;
        }

        public string GetColumnFiltersSectionControlName()
        {
            // Resolves the control name registered under the ColumnsFilterSection key declared on
            // the class.
            return GetControlNamesByControlType("ColumnsFilterSection");
        }

        // Being nested under a BaseGridNode is not enough: null is returned unless that grid lists
        // this node in GridSDTVariables.
        public BaseGridNode GetBaseGridNodeIfInsideGrid()
        {
            var baseGrid = GetParent<BaseGridNode>();
            if (baseGrid != null && baseGrid.GridSDTVariables.Contains(this))
            {
                return baseGrid;
            }
            return null;
        }

        // A null reference gives null. The reference is resolved in the form designer's model, and
        // any object that is not an SDT also gives null through the as-cast.
        public SDT GetSDTFromReference(KBObjectReference objref)
        {
            if (objref == null)
            {
                return null;
            }

            KBObject sdtWFP = objref.GetKBObject(FormDesignerPart.Model);

            return sdtWFP as SDT;
        }

        public string GetVariableSDT()
        {
            BaseDesignerNode node = GetParent();
            if (node == null)
            {
                // The error message is read from resources and formatted with Field, so the
                // failing field is named.
                throw new WebPanelDesignerException(string.Format(ResourceAccessor.GetString("WPG_ErrorParentSDTNode"), Field));
            }
            return GetVariableSDT(node);           
        }

        // Recursive lookup by node type. A grid whose SDTNameForGrid is a hierarchical setting
        // defers to its own parent. An attributes node with a level name defers to its parent;
        // without one it returns SDTNameForAttribute. A layout node returns its name only when
        // SDTForLayout is set. A null node or any other type yields an empty string.
        public string GetVariableSDT(BaseDesignerNode baseDesignerNode)
        {
            if (baseDesignerNode is BaseGridNode)
            {
                BaseGridNode grid = baseDesignerNode as BaseGridNode;

                if ((CommonHelpers.IsHierarchicalSetting(grid.SDTNameForGrid)))
                {
                    // If the grid has no parent, the recursive call gets null, matches no branch
                    // and returns string.Empty.
                    return GetVariableSDT(grid.GetParent());
                }
                
                return (grid.SDTNameForGrid);                
            }
            else if(baseDesignerNode is AttributesNode)
            {
                AttributesNode attributes = baseDesignerNode as AttributesNode;

                if (string.IsNullOrEmpty(attributes.SDTNameForLevel))
                {
                    return attributes.SDTNameForAttribute;
                }
                else
                {
                    return GetVariableSDT(baseDesignerNode.GetParent());
                }
            }
            else if (baseDesignerNode is LayoutContentNode)
            {
                LayoutContentNode layout = baseDesignerNode as LayoutContentNode;

                if (layout.SDTForLayout != null)
                {
                    return layout.SDTNameForLayout;
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Returns the KBObjectReference of the SDT whose control this SDTVariable is in and the level name.
        /// </summary>
        internal KBObjectReference GetParentSDTAndLevel(BaseDesignerNode node, out string levelSDT)
        {
            // Starts from the node's parent, not the node itself. Reaching the root returns a null
            // reference with an empty level name.
            var parent = node.GetParent();

            if (parent == null)
            {
                levelSDT = string.Empty;
                return null;
            }

            // A column's grid is the columns node's parent, and both the SDT and its level come
            // from that grid.
            if (parent is GridColumnsNode)
            {
                BaseGridNode childBaseGrid = parent.GetParent() as BaseGridNode;
                levelSDT = childBaseGrid.SDTLevelNameForGrid;
                return childBaseGrid.SDTForGrid;
            }

            // An attributes node's own SDT takes precedence. Without one, the SDT comes from the
            // grid above an enclosing free-style section, or from an enclosing layout content
            // node. The layout node uses its own SDT with an empty level when it has one, and
            // otherwise the grid above it.
            if (parent is AttributesNode)
            {
                AttributesNode parentAttributes = parent as AttributesNode;

                if (parentAttributes.SDTForAttribute != null)
                {
                    levelSDT = parentAttributes.SDTNameForLevel;
                    return parentAttributes.SDTForAttribute;
                }

                if (parent.GetParent() is FreeStyleSectionNode)
                {
                    BaseGridNode parentBaseGrid = parent.GetParent().GetParent() as BaseGridNode;
                    levelSDT = parentBaseGrid.SDTLevelNameForGrid;
                    return parentBaseGrid.SDTForGrid;
                }

                if (parent.GetParent() is LayoutContentNode)
                {
                    LayoutContentNode parentLayoutContent = parent.GetParent() as LayoutContentNode;

                    if (parentLayoutContent.SDTForLayout == null)
                    {
                        BaseGridNode layoutBaseGrid = parent.GetParent().GetParent() as BaseGridNode;
                        levelSDT = layoutBaseGrid.SDTLevelNameForGrid;
                        return layoutBaseGrid.SDTForGrid;
                    }

                    levelSDT = string.Empty;
                    return parentLayoutContent.SDTForLayout;
                }
            }

            // Any other parent, and an attributes node matching none of the cases above, moves the
            // search one level up with the same out parameter.
            return GetParentSDTAndLevel(parent, out levelSDT);
        }

        // Appends only the contextual help initialization code to sb.
        public void AppendLoadEventInitializationCode(BaseGridNode.GridType_Enum grid_type, BaseGridNode gridNode, StringBuilder sb)
        {
            AppendContextualHelpLoadEventInitializationCode(sb);
        }
    }    
}
