/*
 * Part of a designer node that stands for one field of an SDT variable in a generated web panel.
 * It builds the property dictionaries for the abstract web form, both for a free-standing field
 * and for a grid column, and the date-picker flags are shared by both paths. It finds the SDT
 * variable name and the SDT reference with level by walking up through the grid, attributes and
 * layout ancestors. It also declares extra variables for extended control types and appends
 * initialization code to a shared StringBuilder.
 */
using Jalnora.Architecture.Common.Objects;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Properties;
using LanviRa.Utils;
using LanviRa.Resources;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // The control, variable and method definitions below are keyed by their first argument, and
    // their names are templates built on the {InternalName} placeholder; lookups such as
    // GetControlName("ColumnsFilterSection") depend on these keys.
    [NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(Icons), InternalNameVisible = false, InternalNameDescription = "Name", CaptionProperties = "SDT:Field")]
    [ControlDef("RequiredTextBlock", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Optional, "TextBlock_var_Required_{InternalName}", true)]
    [ControlDef("Label", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Optional, "TextBlock_var_{InternalName}", true)]
    [ControlDef("LeftText", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Optional, "{InternalName}_var_LeftText", true)]
    [ControlDef("RightText", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Optional, "{InternalName}_var_RightText", true)]
    [ControlDef("ContextHelpImage", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Optional, "{InternalName}_var_ContextHelpImage", true)]
    [ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Optional, "RunTimeSelector_TextBlock_{InternalName}", true)]
    [ControlDef("Variable", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Optional, "SDTVar_{InternalName}", true)]
    [ControlDef("GridSettingsContainer", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Optional, "{InternalName}_GridSettingsContainer", true)]
    [ControlDef("ColumnsFilterSection", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Optional, "{InternalName}_ColumnsFilterSection", true)]
    [ControlDef("TableContainer", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Optional, "Table_Container_{InternalName}", true)]
    [VariableDef("SELDAZODynamicComboValue", VariableVisibilityType_Enum.Optional, "{InternalName}_DynamicComboValue", true)]
    [VariableDef("SELDAZODynamicComboValues", VariableVisibilityType_Enum.Optional, "{InternalName}_DynamicComboValues", true)]
    [VariableDef("SELDAZODynamicComboCategoryValue", VariableVisibilityType_Enum.Optional, "{InternalName}_DynamicComboCategoryValue", true)]
    [VariableDef("SELDAZODynamicComboSourceDPItem", VariableVisibilityType_Enum.Optional, "{InternalName}_SourceDPItem", true)]
    [VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.Optional, "IsVisibleSDTVar_{InternalName}", true)]
    [VariableDef("GridKeySDT", VariableVisibilityType_Enum.Optional, "GridKey_{InternalName}", true)]
    [VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Optional, "S_{InternalName}", true)]
    [VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Optional, "SelectionSummary_{InternalName}", true)]
    [MethodDef("LanviRaDynamicComboCreateItem", MethodType_Enum.Initialize, MethodVisibilityType_Enum.Optional, "&{InternalName}.CreateItem", true)]
    [MethodDef("LanviRaDynamicComboSetValues", MethodType_Enum.LoadControlValues, MethodVisibilityType_Enum.Optional, "'{InternalName}_SetValues'", true)]
    public partial class SDTVariableNode : BaseDesignerNode, IElementRelativePosition, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridSDTVariableNode, IGridItem, IGetAvailableConditionalColumnClasses, ICustomizableColumn, IMethodsGenerator, IVariablesDefinitionGenerator, IStandardGridDataColumn, IStandardGridColumn
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AppendAbstractSpecificProperties(Dictionary<string, object> properties, string labelPosition, string labelWidth)
        {
            // Invite message and line limit are only emitted for editable fields; a
            // MaxNumbersOfLines of zero or less writes no key.
            if (!this.Readonly && !string.IsNullOrEmpty(this.InviteMessage))
            {
                properties["inviteMessage"] = this.InviteMessage;
            }
            if (!this.Readonly && this.MaxNumbersOfLines > 0)
            {
                properties["MaxTextNumberLines"] = this.MaxNumbersOfLines;
            }
            WebFormHelper.SetLabelPositionProperty(labelPosition, labelWidth, properties);
            if (!string.IsNullOrEmpty(this.Tooltip))
            {
                // Add throws if "title" is already in the dictionary, while "alt" below uses the
                // indexer and overwrites.
                properties.Add("title", WebLayoutHelper.ParseQuotesInText(this.Tooltip));
            }
            if (!string.IsNullOrEmpty(this.AlternateText))
            {
                properties["alt"] = WebLayoutHelper.ParseQuotesInText(this.AlternateText);
            }
            // Date-picker flags come last so they see the same dictionary the label and text
            // properties were written into.
            this.AppendDatePickerProperties(properties);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetAbstractWebFormForGrid()
        {
            string variableType_String = default(string);
            // The helper fills both the starting dictionary and the variable type string passed to
            // SimpleGridVariable.
            this.GetPropertiesForGridVariable(out Dictionary<string, object> dictionary, out variableType_String);
            // The leading space keeps the responsive classes apart from whatever the generator
            // places before ColumnClass; the classes come from the enclosing GridNode and the four
            // show-in-size flags.
            dictionary["ColumnClass"] = " " + string.Concat(WebLayoutHelper.GetResponsiveColumnClasses(this.GetParent<GridNode>(), this, false, this.ShowInExtraSmall, this.ShowInSmall, this.ShowInMedium, this.ShowInLarge));
            dictionary["ColVisible"] = this.Visible;
            if (!this.Readonly && !string.IsNullOrEmpty(this.InviteMessage))
            {
                // Grid columns run texts through Parameterize, whereas the form path uses
                // ParseQuotesInText.
                dictionary["invitemsg"] = this.InviteMessage.Parameterize();
            }
            if (!string.IsNullOrEmpty(this.Tooltip))
            {
                dictionary.Add("title", this.Tooltip.Parameterize());
            }
            if (!string.IsNullOrEmpty(base.AlternateText))
            {
                dictionary["alt"] = base.AlternateText.Parameterize();
            }
            this.AppendDatePickerProperties(dictionary);
            // The column caption gets " *" only when the field is editable and required, so
            // Description "Amount" with Required true and Readonly false gives "Amount *", and a
            // read-only required field stays "Amount".
            return WebLayoutHelper.SimpleGridVariable(this.GetVariableSDT(), variableType_String, $"{base.Description}{(!this.Readonly && this.Required ? " *" : "")}", null, dictionary);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AppendDatePickerProperties(Dictionary<string, object> properties)
        {
            // The SDT item is resolved from the SDT reference plus FieldSpecifier; its BasedOn
            // decides whether the field counts as a date.
            SDTItem sDTItem = CommonHelpers.GetSDTItem(this.GetSDTFromReference(this.SDT), this.FieldSpecifier);
            // Date-based items with DatePicker turned off get USE_DATEPICKER false; every other
            // case, including non-date items, gets FLAT_DATEPICKER set from DisplayFlat.
            if (sDTItem.BasedOn != null && base.IsDateVariable(sDTItem.BasedOn, base.FormDesignerPart.Model) && !this.DatePicker)
            {
                if (!base.IsInsideParentType<GridColumnsNode>())
                {
                    // Both the in-grid and out-of-grid branches write the same key; Add throws if
                    // the caller already put that key in the dictionary.
                    properties.Add("USE_DATEPICKER", false);
                    return;
                }
                properties.Add("USE_DATEPICKER", false);
            }
            else
            {
                if (!base.IsInsideParentType<GridColumnsNode>())
                {
                    properties.Add("FLAT_DATEPICKER", this.DisplayFlat);
                    return;
                }
                properties.Add("FLAT_DATEPICKER", this.DisplayFlat);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DefineVariableBasedOnSDTITem(Variable var)
        {
            // The item is cast straight to SDTItem, so GetItem must return an SDTItem for the
            // FieldSpecifier.
            SDTItem sDTItem = (SDTItem)this.GetSDTFromReference(this.SDT).GetItem(this.FieldSpecifier);
            var.InitializeSDTItemProperties(sDTItem);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public IEnumerable<VariableDefinition> GetVariables()
        {
            // Starts empty so a node with none of the three extended control types yields no extra
            // variables.
            IEnumerable<VariableDefinition> result = Enumerable.Empty<VariableDefinition>();
            // Only the out domain is used here; it is handed to the helper below.
            EDBTypeHelper.IsBasedOnEnumeratedDomain(this.TypeInfo, out Domain domain);
            if (this.HasDynamicComboboxLanviRaControlType() || this.HasToggleLanviRaControlType() || this.HasSuggestLanviRaControlType())
            {
                // Union drops duplicates under the definitions' equality; the data source,
                // category name and data provider all come from the node's ControlInfoNode child.
                result = result.Union(LanviRaExtendedControlsHelper.GetExtendedControlValuesVariableDefinitions(base.Model, "SELDAZODynamicComboValue", "SELDAZODynamicComboValues", "SELDAZODynamicComboCategoryValue", "SELDAZODynamicComboSourceDPItem", "DomainElement", base.GetChildByType<ControlInfoNode>().DataSourceFrom, base.GetChildByType<ControlInfoNode>().ItemCategory.GetKBObject(base.Model).Name, domain, base.GetChildByType<ControlInfoNode>().DataProvider.GetKBObject(base.Model) as DataProvider));
            }
            return result;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool NeedsIsVisibleVariable()
        {
            GridNode gridNode = base.GetParent<GridNode>();
            // A separate visibility variable is needed only when both the grid and this column
            // allow runtime column selection, and then the grid's UseIsVisibleVariables flag
            // decides.
            if (gridNode != null && gridNode.AllowRuntimeColumnSelection && this.AllowRuntimeColumnSelection)
            {
                return gridNode.UseIsVisibleVariables;
            }
            return false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetColumnFiltersSectionControlName()
        {
            return this.GetControlName("ColumnsFilterSection");
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public BaseGridNode GetBaseGridNodeIfInsideGrid()
        {
            BaseGridNode baseGridNode = base.GetParent<BaseGridNode>();
            // Having a grid ancestor is not enough: the grid must list this node in
            // GridSDTVariables, otherwise null is returned.
            if (baseGridNode != null && baseGridNode.GridSDTVariables.Contains(this))
            {
                return baseGridNode;
            }
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public SDT GetSDTFromReference(KBObjectReference objref)
        {
            KBObject source;
            // Returns null for a null reference and also when the referenced object is not an SDT.
            return ((source = ((null != objref) ? objref.GetKBObject(base.FormDesignerPart.Model) : null)) is SDT ? source : null) as SDT;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetVariableSDT()
        {
            // A direct cast, so a parent of another type throws InvalidCastException before the
            // null check is reached.
            BaseDesignerNode baseDesignerNode = (BaseDesignerNode)this.ParentNode;
            if (baseDesignerNode == null)
            {
                throw new WebPanelDesignerException(string.Format(Messages.ERR_CannotFindReferenceToParentWebFormSDTVariable, this.Field));
            }
            return this.GetVariableSDT(baseDesignerNode);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetVariableSDT(BaseDesignerNode baseDesignerNode)
        {
            // Walks up the tree until an ancestor supplies the SDT variable name: an SDT grid, an
            // attributes node without a level, or a layout content node bound to an SDT.
            if (baseDesignerNode is BaseGridNode)
            {
                BaseGridNode baseGridNode = baseDesignerNode as BaseGridNode;
                if (baseGridNode.IsSDTGrid)
                {
                    return baseGridNode.SDTVariableName;
                }
                // A grid not based on an SDT defers to its own parent, so a column in a plain grid
                // inside an SDT layout gets the layout's variable name.
                return this.GetVariableSDT((BaseDesignerNode)baseGridNode.ParentNode);
            }
            if (baseDesignerNode is AttributesNode)
            {
                AttributesNode attributesNode = baseDesignerNode as AttributesNode;
                // An attributes node with a LevelSDT is a nested level, so the name comes from
                // further up rather than from this node.
                if (string.IsNullOrEmpty(attributesNode.LevelSDT))
                {
                    return attributesNode.SDTVariableName;
                }
                return this.GetVariableSDT((BaseDesignerNode)baseDesignerNode.ParentNode);
            }
            if (baseDesignerNode is LayoutContentNode)
            {
                LayoutContentNode layoutContentNode = baseDesignerNode as LayoutContentNode;
                if (layoutContentNode.SDT != null)
                {
                    return layoutContentNode.SDTVariableName;
                }
            }
            // Layout content without an SDT, and any other node type, falls through to the generic
            // parent walk.
            BaseDesignerNode parentDesignerNode = baseDesignerNode?.ParentNode as BaseDesignerNode;
            if (parentDesignerNode != null)
            {
                return this.GetVariableSDT(parentDesignerNode);
            }
            // Empty when no ancestor binds an SDT; callers then build the control path on an
            // empty variable name.
            return string.Empty;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal KBObjectReference GetParentSDTAndLevel(BaseDesignerNode node, out string levelSDT)
        {
            // The top of the tree has no SDT, so the result is null with an empty level.
            if (node.Parent == null)
            {
                levelSDT = string.Empty;
                return null;
            }
            // A column's Parent is the columns node, whose Parent is the grid holding the SDT and
            // level.
            if (node.Parent is GridColumnsNode)
            {
                BaseGridNode gridNode = node.Parent.Parent as BaseGridNode;
                levelSDT = gridNode.LevelSDT;
                return gridNode.SDT;
            }
            if (node.Parent is AttributesNode)
            {
                AttributesNode attributesNode = node.Parent as AttributesNode;
                if (attributesNode.SDT != null)
                {
                    levelSDT = attributesNode.LevelSDT;
                    return attributesNode.SDT;
                }
                // An attributes node without its own SDT takes the SDT from the grid above a
                // free-style section, or from a layout content node.
                if (node.Parent.Parent is FreeStyleSectionNode)
                {
                    BaseGridNode freeStyleGridNode = node.Parent.Parent.Parent as BaseGridNode;
                    levelSDT = freeStyleGridNode.LevelSDT;
                    return freeStyleGridNode.SDT;
                }
                if (node.Parent.Parent is LayoutContentNode)
                {
                    LayoutContentNode layoutContentNode = node.Parent.Parent as LayoutContentNode;
                    // A layout content node with its own SDT is at the root level, so the level is
                    // empty.
                    if (layoutContentNode.SDT != null)
                    {
                        levelSDT = string.Empty;
                        return layoutContentNode.SDT;
                    }
                    // Otherwise the layout content sits in a grid and inherits that grid's SDT and
                    // level.
                    BaseGridNode layoutGridNode = node.Parent.Parent.Parent as BaseGridNode;
                    levelSDT = layoutGridNode.LevelSDT;
                    return layoutGridNode.SDT;
                }
                // Other attributes node placements keep climbing from the attributes node.
                return this.GetParentSDTAndLevel((BaseDesignerNode)node.Parent, out levelSDT);
            }
            return this.GetParentSDTAndLevel((BaseDesignerNode)node.Parent, out levelSDT);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AppendLoadEventInitializationCode(BaseGridNode.GridType_Enum grid_type, BaseGridNode gridNode, StringBuilder sb)
        {
            // The grid type and grid node arguments are not used; only contextual help load code
            // is emitted.
            this.AppendContextualHelpLoadEventInitializationCode(sb);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AppendContextualHelpLoadEventInitializationCode(StringBuilder sb)
        {
            if (!string.IsNullOrEmpty(this.ContextualHelpValue))
            {
                // Load code is added only when a contextual help value exists and the root web
                // form uses the v2 generator.
                if ((base.FormDesignerPart.RootNode as WebFormNode).Version == WebFormGenerators_Enum.v2)
                {
                    this.AppendContextHelpUserControlLoadCode(sb);
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void AppendInitializationCode(StringBuilder sb)
        {
            // Visibility, contextual help and control info code are appended to the same builder
            // in this order, which is the order they appear in the generated output.
            this.AppendVisibilityInitializationCode(sb);
            this.AppendContextualHelpInitializationCode(sb);
            this.AppendControlInfoInitialization(sb);
        }
    }
}
