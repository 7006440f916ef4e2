/*
 * Defines the designer node for an attribute placed on a web panel. Class-level attributes declare
 * the controls, variables and icons tied to the node, and most name patterns embed the node's
 * {InternalName}. Four responsive-design flags are read and written by property name through the
 * base node's GetPropertyValue and SetPropertyValue. Validation rejects the node when it is not
 * multirow grid data and its ControlInfoNode child is an action control.
 */
using Jalnora.Common.Diagnostics;
using Jalnora.Genexus.Common.Providers;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.Common.Definitions;
using Jalnora.SELDAZO.Common.ExtensionMethods;
using Jalnora.SELDAZO.Common.Report;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Common;
using LanviRa.Resources;
using System;
using System.ComponentModel;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // The NodeDefinition marks the internal name as visible but read-only. Because the control and
    // variable patterns below include {InternalName}, they change with it.
    [NodeDefinition("Attribute", false, "LanviRa.Resources.Icons, Attribute", typeof(Icons),
        InternalNameReadonly = true, InternalNameVisible = true,
        CaptionProperties = "Attribute",
        ImageProperties = "NoSkip: Visible:Required")]
    [ControlDef("RunTimeSelectionTextBlock", ControlType_Enum.Control, ControlVisibilityType_Enum.ParentAndTable, "RunTimeSelection_TextBlock_{InternalName}", true)]
    [ControlDef("ColumnsFilterSection", ControlType_Enum.Control, ControlVisibilityType_Enum.ParentAndTable, "{InternalName}_ColumnsFilterSection", true)]
    [ControlDef("RequiredTextBlock", ControlType_Enum.Control, ControlVisibilityType_Enum.ParentAndTable, "TextBlock_var_Required_{InternalName}", true)]
    [ControlDef("TableContainer", ControlType_Enum.Control, ControlVisibilityType_Enum.ParentAndTable, "Table_Container_{InternalName}", true)]
    [ControlDef("GridSettingsContainer", ControlType_Enum.Control, ControlVisibilityType_Enum.ParentAndTable, "{InternalName}_GridSettingsContainer", true)]
    [IconDef("NoSkipAttribute", "LanviRa.Resources.Icons, NoSkipAtt", typeof(Icons))]
    [IconDef("InvisibleAttribute", "LanviRa.Resources.Icons, InvisibleAtt", typeof(Icons))]
    [ControlDef("ContextHelpImage", ControlType_Enum.Control, ControlVisibilityType_Enum.ParentAndTable, "{InternalName}_att_ContextHelpImage", true)]
    [ControlDef("RightText", ControlType_Enum.Control, ControlVisibilityType_Enum.ParentAndTable, "{InternalName}_var_RightText", true)]
    [VariableDef("AggregationVariable", VariableVisibilityType_Enum.ParentAndTable, "Aggregation_{InternalName}", true)]
    [VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.ParentAndTable, "S_{InternalName}", true)]
    [VariableDef("GridKey", VariableVisibilityType_Enum.ParentAndTable, "GridKey_{InternalName}", true)]
    [VariableDef("IsVisibleVariable", VariableVisibilityType_Enum.ParentAndTable, "IsVisible_{InternalName}", true)]
    [VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.ParentAndTable, "SelectionSummary_{InternalName}", true)]
    [ControlDef("Label", ControlType_Enum.Control, ControlVisibilityType_Enum.ParentAndTable, "TextBlock_var_{InternalName}", true)]
    [ControlDef("LeftText", ControlType_Enum.Control, ControlVisibilityType_Enum.ParentAndTable, "{InternalName}_var_LeftText", true)]
    public class AttributeNode : BaseDesignerNode, INoSkip, IWebFormGenerator,
        IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue,
        IVariablesGenerator, IGridAttributeNode, IGridItem, IGetAvailableConditionalColumnClasses,
       IGetCommands, IDataItem, ICustomizableColumn
    {
        #region Properties

        // Both resolver attributes here name OnParentChange. The smaller breakpoints instead pass
        // another property's name to their default-value resolver.
        [NodePropertyDefinition]
        [Category("Responsive Design")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        public bool ShowInExtraSmall
        { get { return GetPropertyValue<bool>("ShowInExtraSmall"); } set { this.SetPropertyValue("ShowInExtraSmall", value); } }

        // The default-value resolver argument here is ShowInMedium, not a literal value.
        [NodePropertyDefinition]
        [Category("Responsive Design")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [BaseDesignerNodeDefaultValueResolver("ShowInMedium")]
        public bool ShowInSmall
        { get { return GetPropertyValue<bool>("ShowInSmall"); } set { this.SetPropertyValue("ShowInSmall", value); } }

        // The default-value resolver argument is ShowInLarge. That property alone carries a fixed
        // DefaultValue of true.
        [NodePropertyDefinition]
        [Category("Responsive Design")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [BaseDesignerNodeDefaultValueResolver("ShowInLarge")]
        public bool ShowInMedium
        { get { return GetPropertyValue<bool>("ShowInMedium"); } set { this.SetPropertyValue("ShowInMedium", value); } }

        [NodePropertyDefinition]
        [Category("Responsive Design")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [DefaultValue(true)]
        public bool ShowInLarge
        { get { return GetPropertyValue<bool>("ShowInLarge"); } set { this.SetPropertyValue("ShowInLarge", value); } }
        #endregion Properties

        #region Overrides

        // Returns false with one error added to output, or true. An attribute that is multirow
        // grid data is accepted here without looking at its children.
        protected override bool InternalValidateData(OutputMessages output)
        {
            if (!IsMultirowGridData)
            {
                // Only the first ControlInfoNode child found by GetChildByType is checked. When no
                // such child exists, ctrl is null and validation passes.
                ControlInfoNode ctrl = GetChildByType<ControlInfoNode>();
                if (ctrl != null && ctrl.ControlType == ControlType.Action)
                {
                    // FormDesignerPosition(this) points the error at this attribute node. It
                    // returns at once, so only this single error is reported.
                    output.AddError(Properties.Resources.ActionsNotSupported, new FormDesignerPosition(this));
                    return false;
                }
            }

            return true;
        }

        #endregion
    }
}
