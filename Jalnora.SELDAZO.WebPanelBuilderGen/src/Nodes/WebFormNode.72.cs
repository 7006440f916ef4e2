/*
 * Supplies the designer's per-property defaults and visibility for this web form node, picking
 * behavior by property name. GetDefaultValue and IsVisibleProperty each switch on the same kind of
 * name string, and both throw WebPanelDesignerException for names they do not handle, so callers
 * may only ask about names listed here. The two methods share two decisions. The activity log
 * value, read from the node's KBObject, controls whether the activity log item properties are
 * shown. The web form generator decides which layout object property applies: the WebFormGenerator
 * default depends on whether a multiple-row grid is enabled, and that generator value in turn
 * makes exactly one of LayoutObject and ResponsiveLayoutObject visible.
 */
using System;
using System.Xml.Serialization;

using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Parts.UserControl;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Description;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Properties;

using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Descriptors;
using Jalnora.SELDAZO.ObjectDesigner.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Helpers.Entities;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Tools;

using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.WebPanel;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Entities;
using Artech.Genexus.Common.Expressions;
using Artech.Genexus.Common.References;

using Artech.Genexus.Common.Collections;

using Jalnora.SELDAZO.ObjectDesigner.Entities;
using Jalnora.SELDAZO.ObjectDesigner.UDM.FormLayout;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.FormLayout;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Artech.Genexus.Common.Core;
using Artech.Genexus.Common.Core.Conditions;
using Artech.Architecture.Common.Collections;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Descriptors;
using Artech.Common.Event;

using LanviRa.Resources;

using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.ObjectDesigner.RestServices;
using Jalnora.SELDAZO.Common.Properties.ConnectProject;
using Jalnora.SELDAZO.ObjectDesigner.Tools.Code;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.Helpers;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers.Activity;

using Artech.Common.Controls.PropertyGrid;
using System.ComponentModel.Design;
using System.Windows.Forms;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Actions;
using LanviRa.Utils;
using Artech.Common.Helpers;
using Jalnora.SELDAZO.Common.Properties.RunEngines;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Each definition attribute maps a logical name used by this node to the name it gets in the
    // web panel, together with its kind (event or subroutine, control, variable) and visibility.
    // Some generated names contain an {InternalName} token rather than a fixed name. Two
    // VariableDef entries at the top pass only the name.
    [Jalnora.SELDAZO.ObjectDesigner.Interop.NodeDefinitionAttribute("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons),
        InternalNameVisible = false,
        CaptionProperties = "Title"
        )]
    [VariableDef("ActivityLogProperties")]
    [VariableDef("ActivityLogProperty")]

    [MethodDefAttribute("PopOverClearComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "PopOver_UC.ClearComponent", true)]
    [MethodDefAttribute("ConfirmYes", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'ConfirmYes'", true)]
    [ControlDef("Section_CondConf_DialogInner", ControlType_Enum.Default, ControlVisibilityType_Enum.Public, "Section_CondConf_Dialog_Inner", true)]
    [MethodDefAttribute("GlobalWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "GlobalEvents.K2B_WizardConfirm", true)]
    [MethodDefAttribute("StartPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_StartPage'", false)]
    [MethodDefAttribute("RefreshPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_RefreshPage'", false)]
    [MethodDefAttribute("UserWizardConfirm", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_WizardConfirm'", true)]
    [ControlDef("TableConditionalConfirm", ControlType_Enum.Default, ControlVisibilityType_Enum.Public, "TableConditionalConfirm", true)]
    [MethodDefAttribute("PopOverActivateComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "PopOver_UC.ActivateComponent", true)]
    [ControlDef("Confirm_Hidden_ActionsTable", ControlType_Enum.Default, ControlVisibilityType_Enum.Public, "Confirm_Hidden_ActionsTable", true)]
    [ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Default, ControlVisibilityType_Enum.Public, "Table_LineSeparator_ContextHelp_Container", true)]
    [ControlDef("PopOverSection", ControlType_Enum.Default, ControlVisibilityType_Enum.Public, "PopOver_Section", true)]
    [ControlDef("PopOverWebComponent", ControlType_Enum.Default, ControlVisibilityType_Enum.Public, "PopOver_WC", true)]
    [MethodDefAttribute("ConfirmNo", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'ConfirmNo'", true)]
    [ControlDef("LineSeparatorUserControl", ControlType_Enum.Default, ControlVisibilityType_Enum.Public, "LineSeparatorUserControl", true)]
    [ControlDef("ContextHelpUserControl", ControlType_Enum.Default, ControlVisibilityType_Enum.Public, "ContextHelpUserControl", true)]
    [ControlDef("ButtonConfirmYes", ControlType_Enum.Default, ControlVisibilityType_Enum.Public, "I_ButtonConfirmYes", true)]
    [ControlDef("ButtonConfirmNo", ControlType_Enum.Default, ControlVisibilityType_Enum.Public, "I_ButtonConfirmNo", true)]
    [ControlDef("Section_CondConf_Dialog", ControlType_Enum.Default, ControlVisibilityType_Enum.Public, "Section_CondConf_Dialog", true)]
    [VariableDef("K2BFilterValuesSDT", VariableVisibilityType_Enum.Private, "K2BFilterValuesSDT_{InternalName}", true)]
    [VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Private, "GridColumnSelectedByDefault", true)]
    [VariableDef("AttributeName", VariableVisibilityType_Enum.Private, "AttributeName", true)]
    [VariableDef("ColumnTitle", VariableVisibilityType_Enum.Private, "ColumnTitle", true)]
    [VariableDef("K2BFilterValuesSDTItem", VariableVisibilityType_Enum.Private, "K2BFilterValuesSDTItem_{InternalName}", true)]
    [MethodDef("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "Refresh", false)]
    [MethodDef("OpenPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_OpenPage'", false)]
    [MethodDef("Start", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "Start", false)]
    [VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Private, "MultipleFilterItem_{InternalName}", true)]
    [VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Private, "ConfirmationRequired", true)]

    [VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Private, "WizardItemIndex", true)]
    [VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Private, "WizardMainSDT", true)]
    [VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Private, "WizardItemInCollection", true)]

    [VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Private, "PopOverControls", true)]
    [VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Private, "PopOverControlsItem", true)]
    [VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Private, "PopOverSelectedUrl", true)]
    [ControlDef("PopOverUserControlName", ControlType_Enum.Default, ControlVisibilityType_Enum.Public, "PopOver_UC", true)]

    [VariableDef("GridColumns", VariableVisibilityType_Enum.Private, "GridColumns", true)]
    [VariableDef("CurrentColumn", VariableVisibilityType_Enum.Private, "CurrentColumn", true)]
    [VariableDef("FoundColumn", VariableVisibilityType_Enum.Private, "FoundColumn", true)]

    [VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Private, "TrnContextAtt", false)]
    [VariableDef("GridStateKey", VariableVisibilityType_Enum.Private, "GridStateKey", true)]
    [VariableDef("TrnContext", VariableVisibilityType_Enum.Private, "TrnContext", false)]
    [VariableDef("Window", VariableVisibilityType_Enum.Private, "Window", false)]
    [VariableDef("Message", VariableVisibilityType_Enum.Private, "Message", false)]
    [VariableDef("GridState", VariableVisibilityType_Enum.Public, "GridState", true)]
    [VariableDef("WizardData", VariableVisibilityType_Enum.Private, "WizardData", true)]
    [VariableDef("StepCompleted", VariableVisibilityType_Enum.Private, "WizardStepCompleted", true)]
    [VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Private, "ServerNowVariable", true)]
    [VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Private, "GridStateFilterValue", true)]
    [VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Private, "ServerDateVariable", true)]
    [VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Private, "ConfirmMessage", true)]
    [VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Public, "ControlsList", true)]
    [VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Private, "ControlsListItem", true)]

    [VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Public, "ConfirmationSubId", true)]

    [VariableDef("ActivityList", VariableVisibilityType_Enum.Public, "ActivityList", true)]
    [VariableDef("ActivityListItem", VariableVisibilityType_Enum.Public, "ActivityListItem", true)]
    [VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Public, "LineSeparatorControlsList", true)]
    [VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Private, "LineSeparatorControlsListItem", true)]
    [VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Public, "MultiRowCurrentIndex", true)]
    [VariableDef("InCollection", VariableVisibilityType_Enum.Public, "InCollection", true)]
    [VariableDef("HttpRequest", VariableVisibilityType_Enum.Private, "HttpRequest", false)]
    [VariableDef("GridColumn", VariableVisibilityType_Enum.Private, "GridColumn", true)]
    public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
    {
        #region INodeGetDefaultValue Members

        // NoInlining stops the JIT from inlining this method, so it always runs as its own call
        // frame.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool GetDefaultValue(string propertyName, Jalnora.Common.Properties.IPropertyBag properties, out object value)
        {
            // Returns true for every handled name and stores the default in value; any other name
            // reaches the default branch and throws, so this method never returns false.
            switch (propertyName)
            {
                // Defaults to true when the web panel declares no parameter signature, and to
                // false when it has at least one.
                case "IncludeInMenu":

                    // The node's KBObject is expected to be a WebPanel here, because the as cast
                    // yields null for any other type.
                    Jalnora.Genexus.Common.Objects.WebPanel currentWebPanel = this._Node.KBObject as Jalnora.Genexus.Common.Objects.WebPanel;

                    // The short-circuit order keeps Signatures and Count from being read on a
                    // missing part. Example: Rules present with 0 signatures gives true; 2
                    // signatures gives false.
                    value = currentWebPanel.Rules == null ||
                        currentWebPanel.Rules.Signatures == null ||
                        currentWebPanel.Rules.Signatures.Count == 0;

                    return true;

                case "TransactionName":
                    // The transaction name defaults to the EntityName value held in the same
                    // property bag, so it follows whatever EntityName currently holds.
                    value = properties.GetPropertyValue<string>("EntityName");
                    return true;

                case "WebFormGenerator":
                    // Ties the generator default to the grid setting. When a multiple-row grid is
                    // enabled the result is Default, otherwise Classic.
                    bool isMultipleRowGridEnabled = DefaultWebPanelPatternCreationUseCase.IsMultipleRowGridEnabled(_Node);
                    // This choice feeds IsVisibleProperty: Default shows ResponsiveLayoutObject
                    // and hides LayoutObject, and Classic does the opposite.
                    value = isMultipleRowGridEnabled ? Jalnora.SELDAZO.ObjectDesigner.Interop.WebFormGenerators_Enum.Default : Jalnora.SELDAZO.ObjectDesigner.Interop.WebFormGenerators_Enum.Classic;
                    return true;

                case "LayoutObject":
                    // The node must be a FormDesignerPart; a direct cast is used, so any other
                    // node type throws InvalidCastException. The name comes from the node's
                    // WebPanelDesignerSettings.
                    value = SaveFormGeneratorParametersProcessor.GetLayoutObjectName(((FormDesignerPart)_Node).GetSettingsProperties<WebPanelDesignerSettings>());
                    return true;

                case "ResponsiveLayoutObject":
                    // Uses the same settings source and cast rule as LayoutObject, but derives the
                    // responsive layout object's name.
                    value = SaveFormGeneratorParametersProcessor.GetResponsiveLayoutObjectName(((FormDesignerPart)_Node).GetSettingsProperties<WebPanelDesignerSettings>());
                    return true;

                case "ActivityLogValue":
                    // The value is read from the KB object itself rather than from the supplied
                    // property bag.
                    value = HandleActivityLog.ActivityLogValue.GetValue(this._Node.KBObject);
                    return true;

                case "ActivityLogDefaultItems":
                    // Always a fixed default, whatever the node's state.
                    value = LanviRa.Utils.ActivityLogDefaultItems.SearchAndSetView;
                    return true;

                default:
                    // Reached for any name not matched above. The message includes the requested
                    // name and this node's ToString text.
                    throw new WebPanelDesignerException(string.Format(ArtechTools.ObjectDesigner.Local.Messages.GENERIC_getPropertyValueKeyNotImplemented, propertyName, this.ToString()));
            }
        }

        #endregion

        #region INodeIsVisibleProperty Members

        // NoInlining keeps this method out of inlining by the JIT, as with GetDefaultValue.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool IsVisibleProperty(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag)
        {
            // Matched names return directly from their case; an unmatched name falls out of the
            // switch to the throw below.
            switch (propertyName)
            {
                case "ActivityLogValue":
                    // Unlike the cases below, this reads the activity log value through the
                    // property bag passed in, and shows the property only when HasValue reports a
                    // value there.
                    return HandleActivityLog.ActivityLogValue.HasValue(HandleActivityLog.ActivityLogValue.GetValue(propertyBag));

                case "ActivityLogItems":
                case "ActivityLogDefaultItems":
                    // Both item properties are shown only when the KB object's activity log value
                    // equals Include; any other value hides them.
                    return HandleActivityLog.ActivityLogValue.GetValue(this._Node.KBObject) == HandleActivityLog.ActivityLogValue.Include;

                case "LayoutObject":
                    // Visible for every generator except Default, so a Classic generator shows
                    // this property.
                    return GetWebFormGenerator(this._Node) != WebFormGenerators_Enum.Default;

                case "ResponsiveLayoutObject":
                    // The exact complement of LayoutObject: for any generator value, exactly one
                    // of the two layout properties is visible.
                    return GetWebFormGenerator(this._Node) == WebFormGenerators_Enum.Default;

                case "WizardMainPanel":
                    // Shown only when this node has a WizardMainPanel; a null panel hides the
                    // property.
                    return this.WizardMainPanel != null;
            }

            // Unknown names throw instead of returning false, so a property is never hidden
            // silently just because this method does not recognize it.
            throw new Jalnora.SELDAZO.WebPanelBuilderGen.Exception.WebPanelDesignerException(string.Format(Jalnora.SELDAZO.ObjectDesigner.RestServices.Messages.PROPERTY_getPropertyValueKeyNotImplemented, propertyName, this.ToString()));
        }

        #endregion
    }
}
