/*
 * Defines a designer node for a structured-data-type field variable, whose class attributes
 * register the controls, variables and events it can generate, each under a logical key with a
 * name template built around {InternalName}. GetGeneratedVariables produces form variables tagged
 * with those same keys, so each one lines up with its declared name. IsVisibleValue and the two
 * explicit interface members decide visibility and defaults for the node's designer properties.
 * The cached _needsLabel flag is read by GetDefaultValue, which falls back to needsLabel while the
 * flag is unset.
 */
using System;
using System.Collections.Generic;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Artech.Udm.Framework;
using LanviRa.Utils;
using LanviRa.Resources;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Architecture.Common.Helpers;
using Artech.Architecture.Common.Location;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.WebPanelBuilderGen.Settings;
using Artech.Architecture.Common.Objects;
using Artech.Common.Helpers.Structure;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.CodeParseHelper;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // The first argument of each definition is the key the code refers to, for example
    // GetGeneratedVariables yields "IsVisibleSDTVariable", which matches the VariableDef below
    // whose template is IsVisibleSDTVar_{InternalName}.
    [ControlDef("RightText", ControlType_Enum.Literal, ControlVisibilityType_Enum.Private, "{InternalName}_var_RightText",
        true)]
    [ControlDef("LeftText", ControlType_Enum.Literal, ControlVisibilityType_Enum.Private, "{InternalName}_var_LeftText", true)]
    [ControlDef("Label", ControlType_Enum.Literal, ControlVisibilityType_Enum.Private, "TextBlock_var_{InternalName}", true)]
    [ControlDef("Variable", ControlType_Enum.Literal, ControlVisibilityType_Enum.Private, "SDTVar_{InternalName}", true)]
    [ControlDef("ColumnsFilterSection", ControlType_Enum.Literal, ControlVisibilityType_Enum.Private, "{InternalName}_ColumnsFilterSection", true)]
    [ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.Literal, ControlVisibilityType_Enum.Private, "RunTimeSelector_TextBlock_{InternalName}", true)]
    [ControlDef("TableContainer", ControlType_Enum.Literal, ControlVisibilityType_Enum.Private, "Table_Container_{InternalName}", true)]
    [ControlDef("GridSettingsContainer", ControlType_Enum.Literal, ControlVisibilityType_Enum.Private, "{InternalName}_GridSettingsContainer", true)]
    [ControlDef("ContextHelpImage", ControlType_Enum.Literal, ControlVisibilityType_Enum.Private, "{InternalName}_var_ContextHelpImage", true)]
    [ControlDef("RequiredTextBlock", ControlType_Enum.Literal, ControlVisibilityType_Enum.Private, "TextBlock_var_Required_{InternalName}", true)]
    [NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(Icons),
        InternalNameVisible = false,
        InternalNameDescription = "Name",
        CaptionProperties = "SDT:Field")]
    [VariableDefAttribute("K2BDynamicComboSourceDPItem", VariableVisibilityType_Enum.Public, "{InternalName}_SourceDPItem", true)]
    [VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.Public, "IsVisibleSDTVar_{InternalName}", true)]
    [VariableDef("GridKeySDT", VariableVisibilityType_Enum.Public, "GridKey_{InternalName}", true)]
    [VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Public, "S_{InternalName}", true)]
    [VariableDef("K2BDynamicComboValue", VariableVisibilityType_Enum.Public, "{InternalName}_DynamicComboValue", true)]
    [VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Public, "SelectionSummary_{InternalName}", true)]
    [MethodDef("LanviRaDynamicComboCreateItem", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "&{InternalName}.CreateItem", true)]
    [VariableDef("K2BDynamicComboValues", VariableVisibilityType_Enum.Public, "{InternalName}_DynamicComboValues", true)]
    [VariableDef("K2BDynamicComboCategoryValue", VariableVisibilityType_Enum.Public, "{InternalName}_DynamicComboCategoryValue", true)]
    [MethodDef("LanviRaDynamicComboSetValues", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'{InternalName}_SetValues'", true)]
    public partial class SDTVariableNode : BaseDesignerNode, INoSkip, IWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridSDTVariableNode, IGetAvailableConditionalColumnClasses, ICustomizableColumn, IMethodsGenerator, IVariablesDefinitionGenerator
    {
        // Lazy iterator that yields between zero and four variables in a fixed order: visibility
        // flag, grid key, row selection, selection summary. Nothing runs until the caller
        // enumerates, so the conditions are evaluated at enumeration time.
        public IEnumerable<FormVariable> GetGeneratedVariables(VariablesPart varParts)
        {
            // Null when the node has no grid ancestor; the selection-summary check below depends
            // on that null test.
            BaseGridNode nodeGrid = GetParent<BaseGridNode>();

            //It is not generatedvariable.
            if (Visible && this.NeedsIsVisibleVariable())
            {
                Variable varCrumbsDataProvider = new Variable(varParts);
                // Boolean because this variable only carries a shown or hidden flag, unlike the
                // three below, which take their definition from the SDT item.
                varCrumbsDataProvider.Type = eDBType.Boolean;
                yield return new FormVariable(varCrumbsDataProvider, "IsVisibleSDTVariable");
            }

            //It is not generatedvariable
            if (SelectedKey && NeedShowGridKey)
            {
                Variable varCrumbsGridKey = new Variable(varParts);
                // The grid key, row selection and summary variables all go through
                // DefineVariableBasedOnSDTITem, so they share one item-based definition.
                DefineVariableBasedOnSDTITem(varCrumbsGridKey);
                yield return new FormVariable(varCrumbsGridKey, "GridKeySDT");
            }

            //It is not generatedvariable
            if (GenerateRowSelectionVariable)
            {
                Variable variable = new Variable(varParts);
                DefineVariableBasedOnSDTITem(variable);
                yield return new FormVariable(variable, "RowSelectionVariable");
            }

            // Short-circuit keeps ShowSelectionSummary from being called on a null grid.
            if (nodeGrid != null && nodeGrid.ShowSelectionSummary(this))
            {
                Variable var = new Variable(varParts);
                DefineVariableBasedOnSDTITem(var);
                yield return new FormVariable(var, "SelectionSummaryVariable");
            }
        }

        // ControlInfoNode children are always allowed; PopOverNode children are allowed only when
        // the node is read-only.
        public IEnumerable<Type> GetAllowedChildTypes()
        {
            yield return typeof(ControlInfoNode);
            if (Readonly)
                yield return typeof(PopOverNode);
        }

        // Tri-state result: null when the node's own Visible property is set, otherwise true or
        // false from HideRule and the SDT field's Visible property.
        public virtual Nullable<bool> IsVisibleValue
        {
            get
            {
                bool? isVisible;
                if (GetPropertyValue<bool>(Properties.SDTVariable.Visible.Name))
                    isVisible = null;
                else
                {
                    // An empty or null HideRule is treated the same as a rule that evaluates to
                    // null.
                    object val = !string.IsNullOrEmpty(HideRule) ? new InputParser(this, HideRule).Evaluate() : null;
                    // Trace: val null or false returns the SDT field's Visible value; val true
                    // returns true; any non-bool result, such as a string, returns false.
                    isVisible = val == null || val is bool ? ((val == null || !(bool)val) ? this.Variable.ReadPropertyValue<bool>(Properties.SDT.Visible.Name) : true) : false;
                }
                return isVisible;
            }
        }
        
        // Null when no ControlInfoNode child has a combo.
        protected ControlInfoNode LanviRaDynamicComboControl
        {
            get { return FindFirstChild<ControlInfoNode>(nd => nd.HasCombo); }
        }

        // Null means not cached, so GetDefaultValue falls back to needsLabel.
        bool? _needsLabel = null;
        // Tells the property editor whether to show a property; any name other than the two
        // handled cases is hidden.
        bool INodeIsVisibleProperty.IsVisible(string propertyName, string ruleExpression)
        {
            switch (propertyName)
            {
                case "HideRule":
                    Node baseItem = base.BaseItem;
                    // A base item of the same node type hides HideRule, whatever the SDT field's
                    // visibility is.
                    if (baseItem != null && baseItem.Type == base.Type)
                    {
                        return false;
                    }
                    // HideRule is offered only when the SDT field itself is not visible.
                    return !this.Variable.ReadPropertyValue<bool>("Visible");

                case "AutoGridRefresh":
                    return this.ParentCustomNode is PopOverNode;
            }

            return false;
        }

        // storedValue is the saved setting, with null meaning nothing was stored; each case either
        // keeps it or supplies a computed default.
        object INodeGetDefaultValue.GetDefaultValue(string propertyName, object storedValue)
        {
            bool wasStored = (storedValue != null);
            // Despite its name, this holds whether a label is needed and only drives the Layout
            // default.
            bool isVisible = _needsLabel.HasValue ? _needsLabel.Value == true : this.needsLabel;

            switch (propertyName)
            {
                case Properties.SDTVariable.HideRule.Name:
                case Properties.SDTVariable.GenerateIsVisibleSDTVariable.Name:
                case Properties.SDTVariable.GenerateIsReadOnlySDTVariable.Name:
                    {
                        return null;
                    }
                case Properties.SDTVariable.ShowCheckbox.Name:
                    // Being inside a row selector forces false even when true was stored.
                    if (InRowSelector)
                        return false;
                    // A stored false falls through, so with column-selection events it still
                    // becomes true; without them the result is null.
                    if (wasStored && (bool)storedValue == true)
                        return storedValue;
                    if (EventsWorkWithColumnSelection())
                        return true;
                    else
                        return null;

                case Properties.SDTVariable.Layout.Name:
                    // In this mode LabelAfter is the default whether or not a label is needed.
                    if (PatternHelper.WorkWithPopoverInsideActionSheet)
                        return wasStored ? storedValue : LayoutEnum.LabelAfter.ToString();
                    else
                        return wasStored
                                    ? storedValue
                                    : isVisible ? LayoutEnum.LabelAfter.ToString() : LayoutEnum.NoLabel.ToString();

                case Properties.SDTVariable.ShowGridKey.Name:
                    // Only a stored true yields true; a missing or false value yields false.
                    return (wasStored && (bool)storedValue == true);
                case Properties.SDTVariable.AutoGridRefresh.Name:
                    // With nothing stored, the default is on only when the parent is a
                    // PopOverNode, which is the same condition that makes the property visible.
                    return wasStored ? storedValue : this.ParentCustomNode is PopOverNode;

                case Properties.SDTVariable.ShowAsBadge.Name:
                case Properties.SDTVariable.ShowLabel.Name:

                    // Returned as stored, so these have no computed default.
                    return storedValue;

                case Properties.SDTVariable.LeftThemeClass.Name:
                    // Evaluated on every call from the helper's class expression, ignoring any
                    // stored value; the right-side case works the same way.
                    return new InputParser(this, CommonHelpers.GetLeftTextClasses(this)).Evaluate();

                case Properties.SDTVariable.RightThemeClass.Name:
                    return new InputParser(this, CommonHelpers.GetRightTextClasses(this)).Evaluate();

                case Properties.SDTVariable.Precision.Name:
                    return null;

                default:
                    return null;
            }
        }
    }
}
