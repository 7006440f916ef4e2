/*
 * Defines part of a designer node for an attribute placed on a web panel, together with the
 * controls, variables and icons it declares through name patterns that embed an {InternalName}
 * token. Each property reads and writes its value through GetPropertyValue and SetPropertyValue,
 * keyed by a string that matches the property's own name. Resolver attributes on a property name
 * another property or key that governs when it is shown or where its default comes from.
 * InternalValidateData runs the node's checks in a fixed order and reports problems to a shared
 * OutputMessages list.
 */
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ControlProperties;
using Jalnora.SELDAZO.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Rules.Transformations;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.WebPanelBuilderGen.BlockData;
using System;
using System.ComponentModel;
using LanviRa.Resources;
using Jalnora.Genexus.Common.Resolvers;
using Jalnora.Common.Diagnostics;
using Jalnora.Common.Helpers.Validators;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.SELDAZO.WebPanelBuilderGen.VariablesDataProviders;
using Jalnora.Common.Helpers;
using Jalnora.SELDAZO.Common.Report;
using Jalnora.SELDAZO.Common.Interop;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Each ControlDef pairs a key with a name pattern. The token's position varies by entry:
    // "Label" puts {InternalName} at the end, while "GridSettingsContainer" puts it at the start.
    // Changing a pattern therefore changes the generated name only for that one control.
    [ControlDef("Label", ControlType_Enum.DESIGNER_CONTROL, ControlVisibilityType_Enum.ALWAYS, "TextBlock_var_{InternalName}", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("GridSettingsContainer", ControlType_Enum.DESIGNER_CONTROL, ControlVisibilityType_Enum.ALWAYS, "{InternalName}_GridSettingsContainer", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("ColumnsFilterSection", ControlType_Enum.DESIGNER_CONTROL, ControlVisibilityType_Enum.ALWAYS, "{InternalName}_ColumnsFilterSection", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("ContextHelpImage", ControlType_Enum.DESIGNER_CONTROL, ControlVisibilityType_Enum.ALWAYS, "{InternalName}_att_ContextHelpImage", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("RunTimeSelectionTextBlock", ControlType_Enum.DESIGNER_CONTROL, ControlVisibilityType_Enum.ALWAYS, "RunTimeSelection_TextBlock_{InternalName}", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("RightText", ControlType_Enum.DESIGNER_CONTROL, ControlVisibilityType_Enum.ALWAYS, "{InternalName}_var_RightText", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("LeftText", ControlType_Enum.DESIGNER_CONTROL, ControlVisibilityType_Enum.ALWAYS, "{InternalName}_var_LeftText", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("TableContainer", ControlType_Enum.DESIGNER_CONTROL, ControlVisibilityType_Enum.ALWAYS, "Table_Container_{InternalName}", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("RequiredTextBlock", ControlType_Enum.DESIGNER_CONTROL, ControlVisibilityType_Enum.ALWAYS, "TextBlock_var_Required_{InternalName}", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("AggregationVariable", VariableVisibilityType_Enum.GENERATABLE, "Aggregation_{InternalName}", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.GENERATABLE, "S_{InternalName}", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("GridKey", VariableVisibilityType_Enum.GENERATABLE, "GridKey_{InternalName}", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("IsVisibleVariable", VariableVisibilityType_Enum.GENERATABLE, "IsVisible_{InternalName}", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.GENERATABLE, "SelectionSummary_{InternalName}", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Interop.NodeDefinition("Attribute", false, "LanviRa.Resources.Icons, Attribute", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameReadonly = true, CaptionProperties = "Attribute", ImageProperties = "ElementRelativePosition: Visible:Required")]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.IconDef("NoSkipAttribute", "LanviRa.Resources.Icons, NoSkipAtt", typeof(LanviRa.Resources.Icons))]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.IconDef("InvisibleAttribute", "LanviRa.Resources.Icons, InvisibleAtt", typeof(LanviRa.Resources.Icons))]
    public partial class AttributeNode : BaseDesignerNode,
        IElementRelativePosition,
        IWebFormGenerator,
        IAbstractWebFormGenerator,
        INodeIsVisibleProperty,
        INodeGetDefaultValue,
        IVariablesGenerator,
        IGridAttributeNode,
        IGridItem,
        IGetAvailableConditionalColumnClasses,
        IGetCommands,
        IDataItem,
        ICustomizableColumn,
        IStandardGridDataColumn,
        IStandardGridColumn
    {
        #region Properties

        // Whether this property is visible is resolved from the "RightText" key, and its default
        // is resolved from "OnParentChange".
        [Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeVisibleResolverAttribute("RightText")]
        [Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeDefaultValueResolverAttribute("OnParentChange")]
        [Jalnora.SELDAZO.ObjectDesigner.Types.Options.BaseClassTypeAttribute(BaseClassTypesEnum.TextBlock)]
        [NodePropertyDefinition, Category("Appearance"), Description("Right Text Class")]
        public ClassType RightTextTheme
        {
            // When nothing is stored, the getter returns a new ClassType with an empty name.
            // Callers therefore always receive an object and never null.
            get { return GetPropertyValue<ClassType>("RightTextTheme") ?? new ClassType(Model, ""); }
            set { this.SetPropertyValue("RightTextTheme", value); }
        }
        // The default for AutoResize is resolved from the "Attribute" key.
        [Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeDefaultValueResolverAttribute("Attribute")]
        [NodePropertyDefinition, Category("Appearance")]
        public bool AutoResize
        {
            get { return GetPropertyValue<bool>("AutoResize"); }
            set { this.SetPropertyValue("AutoResize", value); }
        }
        // Visibility follows AutoResize, and the default comes from "BasedOn". Stored text is
        // checked by MeasureValidResolver rather than by any parsing in this getter or setter.
        [Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeVisibleResolverAttribute("AutoResize")]
        [NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver)), Category("Appearance")]
        [Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeDefaultValueResolverAttribute("BasedOn")]
        public string Width
        {
            get { return GetPropertyValue<string>("Width"); }
            set { this.SetPropertyValue("Width", value); }
        }

        // Height uses the same resolvers and validator as Width, so changes to one of the pair
        // should normally be mirrored in the other.
        [Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeVisibleResolverAttribute("AutoResize")]
        [NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver)), Category("Appearance")]
        [Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeDefaultValueResolverAttribute("BasedOn")]
        public string Height
        {
            get { return GetPropertyValue<string>("Height"); }
            set { this.SetPropertyValue("Height", value); }
        }
        // ExtraSmall takes its default from "OnParentChange" and does not take part in the size
        // chain used by the other three breakpoints.
        [Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeVisibleResolverAttribute("OnParentChange")]
        [Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeDefaultValueResolverAttribute("OnParentChange")]
        [NodePropertyDefinition, Category("Responsive Design")]
        public bool ShowInExtraSmall
        {
            get { return GetPropertyValue<bool>("ShowInExtraSmall"); }
            set { this.SetPropertyValue("ShowInExtraSmall", value); }
        }
        // The defaults form a chain: Small defaults from ShowInMedium, Medium defaults from
        // ShowInLarge, and Large carries DefaultValue(true). For example, if no Show flag is set,
        // the chain resolves Small from Medium, Medium from Large, and Large to true. Breaking a
        // link changes the inherited value of every smaller size.
        [Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeVisibleResolverAttribute("OnParentChange")]
        [Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeDefaultValueResolverAttribute("ShowInMedium")]
        [NodePropertyDefinition, Category("Responsive Design")]
        public bool ShowInSmall
        {
            get { return GetPropertyValue<bool>("ShowInSmall"); }
            set { this.SetPropertyValue("ShowInSmall", value); }
        }
        [Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeVisibleResolverAttribute("OnParentChange")]
        [Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeDefaultValueResolverAttribute("ShowInLarge")]
        [NodePropertyDefinition, Category("Responsive Design")]
        public bool ShowInMedium { get { return GetPropertyValue<bool>("ShowInMedium"); } set { this.SetPropertyValue("ShowInMedium", value); } }

        // ShowInLarge is the end of the default chain. It is the only Show property with a fixed
        // DefaultValue.
        [Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeVisibleResolverAttribute("OnParentChange")]
        [DefaultValue(true)]
        [NodePropertyDefinition, Category("Responsive Design")]
        public bool ShowInLarge { get { return GetPropertyValue<bool>("ShowInLarge"); } set { this.SetPropertyValue("ShowInLarge", value); } }
        #endregion

        // Returns false on the first blocking problem and true otherwise. Each problem is also
        // recorded in output with a FormDesignerPosition that points at this node.
        protected override bool InternalValidateData(Jalnora.Common.Diagnostics.OutputMessages output)
        {
            // This runs before any early return, so its checks happen even when a later check
            // rejects the node. The call's own outcome is not used in the value this method
            // returns.
            this.CheckNoSkipAndAutoSkip(output);

            // Multirow grid data is rejected at once. The control checks below are then skipped,
            // so only one error from this method is added.
            if (this.IsMultirowGridData)
            {
                output.Add(new OutputError(MultirowGridDataError, MessageLevel.Error, new FormDesignerPosition(this)));
                return false;
            }

            ControlInfoNode noSkipControl = this.GetChildByType<ControlInfoNode>();
            // If the node has no ControlInfoNode child, the condition is false and no control
            // error is raised.
            bool jumpCondition = noSkipControl != null && noSkipControl.ControlType == ControlTypes.NoSkip;
            if (!jumpCondition)
            {
                // This second lookup is reached only when the NoSkip test did not match. The
                // result is that either a NoSkip or a Radio control type sets the condition.
                ControlInfoNode radioControl = this.GetChildByType<ControlInfoNode>();
                jumpCondition = radioControl != null && radioControl.ControlType == ControlTypes.Radio;
            }

            // Both the NoSkip and the Radio case report the same NoSkipControlError at Error
            // level.
            if (jumpCondition)
            {
                output.Add(new OutputError(NoSkipControlError, MessageLevel.Error, new FormDesignerPosition(this)));
                return false;
            }

            // Reached only when neither the multirow check nor the control-type check fired.
            return true;
        }
    }


}
