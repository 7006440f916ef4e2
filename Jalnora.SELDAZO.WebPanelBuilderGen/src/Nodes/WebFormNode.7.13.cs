/*
 * Generates fragments of web form source text for a designer node: Start and Refresh
 * initialization code for the actions below it, the body of the confirm OK events, and the reset
 * lines for a conditional confirmation. The void methods write into a StringBuilder owned by the
 * caller through Append, so the order of calls sets the order of the generated lines. The two
 * string methods return the shared confirm body only when the node's WebFormGenerator matches the
 * kind they serve, and null otherwise. The attributes on the class name the events, subroutines,
 * form controls and variables involved, each with the name it takes in generated code.
 */
using System;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Runtime.CompilerServices;
using System.Text;
using System.Windows.Forms;
using Jalnora.Architecture.Common.Collections;
using Jalnora.Architecture.Common.Diagnostics;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Services;
using Jalnora.Common.Helpers;
using Jalnora.Common.Helpers.Structures;
using Jalnora.Common.Util.Raptor.Wrappers.Defaults;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Enumeration;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.Common.Helpers.Theme.Base;
using Jalnora.SELDAZO.Common.Response;
using Jalnora.SELDAZO.Common.Rules;
using Jalnora.SELDAZO.Common.Structures;
using Jalnora.SELDAZO.Common.Structures.FilterStructure;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Kb;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Properties;
using Jalnora.SELDAZO.ObjectDesigner.UI;
using Jalnora.SELDAZO.ObjectDesigner.UI.UserInterfaces;
using Jalnora.SELDAZO.ObjectDesigner.Updater;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.Objects;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutResources;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutResources.Filter;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutResources.Grid;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutResources.ListView;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutResources.MultipleRow;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutResources.PopOver;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutResources.SectionRow;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Controls;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Controls.Automatic;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Controls.Manual;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Controls.Simple;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Resources;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Validations;
using Jalnora.K2BT.WebPanelBuilderGen.SmartDevices;
using LanviRa.Resources;
using KnowledgeBaseObjectModel.Common.Structures;
using LanviRa.Utils;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.UserControls;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Each MethodDef pairs a logical name with a method kind, a visibility and the name used in
    // generated code, such as a quoted subroutine name or a control.event pair. ConfirmYes and
    // ConfirmDialogOK are the same logical names given to BaseDesignerNodeMethodImplementer on the
    // two confirm methods below. Some VariableDef generated names, such as
    // MultipleFilterItem_{InternalName}, contain a placeholder in braces.
    [MethodDef("GlobalWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "GlobalEvents.SELDAZO_WizardConfirm", true)]
    [MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "GlobalEvents.K2BT_ModalCancelled", true)]
    [MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "GlobalEvents.K2BT_ModalConfirmed", true)]
    [MethodDef("PopOverActivateComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "PopOver_UC.ActivateComponent", true)]
    [MethodDef("UserWizardConfirm", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_WizardConfirm'", true)]
    [MethodDef("PopOverClearComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "PopOver_UC.ClearComponent", true)]
    [MethodDef("ConfirmYes", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "'ConfirmYes'", true)]
    [MethodDef("RefreshPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_RefreshPage'", false)]
    [MethodDef("ConfirmDialogOK", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "K2BT_ConfirmDialog.OnOKClicked", true)]
    [MethodDef("OpenPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_OpenPage'", false)]
    [MethodDef("StartPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_StartPage'", false)]
    [MethodDef("ConfirmDialogCancel", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "K2BT_ConfirmDialog.OnCancelClicked", true)]
    [MethodDef("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "Refresh", false)]
    [MethodDef("ConfirmNo", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "'ConfirmNo'", true)]
    [MethodDef("Start", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "Start", false)]
    [MethodDef("ModalWindowCloseEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "K2BT_ModalWindow.OnClose", true)]
    [NodeDefinition("WebForm",false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons), InternalNameVisible=false, CaptionProperties="Title")]
    [ControlDef("PopOverSection", ControlType_Enum.FormTag, ControlVisibilityType_Enum.Visible, "PopOver_Section", true)]
    [ControlDef("PopOverUserControlName", ControlType_Enum.FormTag, ControlVisibilityType_Enum.Visible, "PopOver_UC", true)]
    [ControlDef("PopOverWebComponent", ControlType_Enum.FormTag, ControlVisibilityType_Enum.Visible, "PopOver_WC", true)]
    [ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.FormTag, ControlVisibilityType_Enum.Visible, "Table_LineSeparator_ContextHelp_Container", true)]
    [ControlDef("ConditionalConfirmDialog", ControlType_Enum.FormTag, ControlVisibilityType_Enum.Visible, "K2BT_ConfirmDialog", true)]
    [ControlDef("LineSeparatorUserControl", ControlType_Enum.FormTag, ControlVisibilityType_Enum.Visible, "LineSeparatorUserControl", true)]
    [ControlDef("ContextHelpUserControl", ControlType_Enum.FormTag, ControlVisibilityType_Enum.Visible, "ContextHelpUserControl", true)]
    [ControlDef("ModalWindow", ControlType_Enum.FormTag, ControlVisibilityType_Enum.Visible, "K2BT_ModalWindow", true)]
    [ControlDef("ModalWebComponent", ControlType_Enum.FormTag, ControlVisibilityType_Enum.Visible, "K2BT_ModalWindowComponent", true)]
    [VariableDef("ServerNowVariable", VariableVisibilityType_Enum.ServerDesignTime, "ServerNowVariable")]
    [VariableDef("WizardData", VariableVisibilityType_Enum.ServerDesignTime, "WizardData")]
    [VariableDef("ServerDateVariable", VariableVisibilityType_Enum.ServerDesignTime, "ServerDateVariable")]
    [VariableDef("GridState", VariableVisibilityType_Enum.Local, "GridState")]
    [VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.ServerDesignTime, "GridStateFilterValue")]
    [VariableDef("StepCompleted", VariableVisibilityType_Enum.ServerDesignTime, "WizardStepCompleted")]
    [VariableDef("SavedGridView", VariableVisibilityType_Enum.ServerDesignTime, "SavedGridView")]
    [VariableDef("ActivityLogProperties")]
    [VariableDef("ConfirmMessage", VariableVisibilityType_Enum.ServerDesignTime, "ConfirmMessage")]
    [VariableDef("WizardItemIndex", VariableVisibilityType_Enum.ServerDesignTime, "WizardItemIndex")]
    [VariableDef("WizardMainSDT", VariableVisibilityType_Enum.ServerDesignTime, "WizardMainSDT")]
    [VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.ServerDesignTime, "WizardItemInCollection")]
    [VariableDef("GridStateKey", VariableVisibilityType_Enum.ServerDesignTime, "GridStateKey")]
    [VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.ServerDesignTime, "LineSeparatorControlsListItem")]
    [VariableDef("HttpRequest", VariableVisibilityType_Enum.ServerDesignTime, "HttpRequest", false)]
    [VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Local, "LineSeparatorControlsList")]
    [VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Local, "ControlsList")]
    [VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.ServerDesignTime, "ControlsListItem")]
    [VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Local, "MultiRowCurrentIndex")]
    [VariableDef("TrnContext", VariableVisibilityType_Enum.ServerDesignTime, "TrnContext", false)]
    [VariableDef("TrnContextAtt", VariableVisibilityType_Enum.ServerDesignTime, "TrnContextAtt", false)]
    [VariableDef("Message", VariableVisibilityType_Enum.ServerDesignTime, "Message", false)]
    [VariableDef("InCollection", VariableVisibilityType_Enum.Local, "InCollection")]
    [VariableDef("Window", VariableVisibilityType_Enum.ServerDesignTime, "Window", false)]
    [VariableDef("ActivityLogProperty")]
    [VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.ServerDesignTime, "ConfirmationRequired")]
    [VariableDef("ActivityListItem", VariableVisibilityType_Enum.Local, "ActivityListItem")]
    [VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Local, "ConfirmationSubId")]
    [VariableDef("SelectedByDefault", VariableVisibilityType_Enum.ServerDesignTime, "GridColumnSelectedByDefault")]
    [VariableDef("GridColumn", VariableVisibilityType_Enum.ServerDesignTime, "GridColumn")]
    [VariableDef("ActivityList", VariableVisibilityType_Enum.Local, "ActivityList")]
    [VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.ServerDesignTime, "ModalWindowOrigin")]
    [VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.ServerDesignTime, "ModalEventReturnValues")]
    [VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.ServerDesignTime, "ModalEventProgramName")]
    [VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.ServerDesignTime, "MultipleFilterItem_{InternalName}")]
    [VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.ServerDesignTime, "SELDAZOFilterValuesSDT_{InternalName}")]
    [VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.ServerDesignTime, "SELDAZOFilterValuesSDTItem_{InternalName}")]
    [VariableDef("ColumnTitle", VariableVisibilityType_Enum.ServerDesignTime, "ColumnTitle")]
    [VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.ServerDesignTime, "PopOverControls")]
    [VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.ServerDesignTime, "PopOverControlsItem")]
    [VariableDef("Session")]
    [VariableDef("Guid")]
    [VariableDef("OutFile")]
    [VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.ServerDesignTime, "PopOverSelectedUrl")]
    [VariableDef("CurrentColumn", VariableVisibilityType_Enum.ServerDesignTime, "CurrentColumn")]
    [VariableDef("AttributeName", VariableVisibilityType_Enum.ServerDesignTime, "AttributeName")]
    [VariableDef("GridConfiguration", VariableVisibilityType_Enum.ServerDesignTime, "GridConfiguration")]
    [VariableDef("FoundColumn", VariableVisibilityType_Enum.ServerDesignTime, "FoundColumn")]
    [VariableDef("GridColumns", VariableVisibilityType_Enum.ServerDesignTime, "GridColumns")]
    public partial class WebFormNode : BaseDesignerRootNode,
                               IVariablesGenerator,
                               IMethodsGenerator,
                               IWebFormGenerator,
                               IRulesGenerator,
                               IVariablesDefinitionGenerator,
                               IGetCommands,
                               INodeGetDefaultValue,
                               IAbstractWebFormGenerator,
                               ISelectWebFormGenerator,
                               INodeIsVisibleProperty,
                               ILanviRaPreview,
                               IHTMLFormProcessor,
                               IDynamicVariablesGenerator,
                               IPopOverGenerator,
                               IForm
    {
        // Writes Start event initialization for every action group, single action and action
        // collection under this node. Each kind is queried separately, so all group code comes
        // first, then Action code, then Actions code, whatever their order in the tree. Every
        // element gets the same arguments: an empty string, Event_Type.Start and null.
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void AppendStandaloneActionStartEventInitializationCode(StringBuilder sb)
        {
            // In XPath notation the leading .// matches elements at any depth below this node, not
            // only direct children. If nothing matches, the loop does not run and nothing is
            // appended.
            foreach (ActionGroupNode actionGroupNode in SelectElements(".//ActionGroup"))
            {
                // The foreach casts each element to ActionGroupNode. An element that is not one
                // would throw InvalidCastException and end generation partway, leaving sb with
                // only part of the output.
                Append(sb, actionGroupNode.Initialize("", Event_Type.Start, null));
            }
            // Only the IInitialize interface is needed for single actions. Each matched element
            // must implement it, or the foreach cast throws.
            foreach (IInitialize initialize in SelectElements(".//Action"))
            {
                Append(sb, initialize.Initialize("", Event_Type.Start, null));
            }
            // Action collections come third, so their Start code follows the code for all groups
            // and single actions.
            foreach (IInitialize initialize2 in SelectElements(".//Actions"))
            {
                Append(sb, initialize2.Initialize("", Event_Type.Start, null));
            }
        }

        // Supplies the body of the ConfirmYes event. It applies only when the form's generator is
        // Confirm; for example, a form set to ConfirmDialog gets null here and gets its body from
        // GenerateConfirmDialogOKEvent instead. Both paths call GenerateConfirmOKEventContents, so
        // the two confirm styles emit identical OK logic.
        [BaseDesignerNodeMethodImplementer("ConfirmYes")]
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GenerateConfirmYesEvent()
        {
            // Only the plain Confirm generator uses the ConfirmYes event name.
            if (WebFormGenerator == WebFormGenerators_Enum.Confirm)
            {
                return this.GenerateConfirmOKEventContents();
            }
            // For any other generator kind this method produces no event body.
            return null;
        }
        // The ConfirmDialog counterpart of GenerateConfirmYesEvent. It is tied to the
        // K2BT_ConfirmDialog.OnOKClicked event through the ConfirmDialogOK definition.
        [BaseDesignerNodeMethodImplementer("ConfirmDialogOK")]
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GenerateConfirmDialogOKEvent()
        {
            // Since one form has a single WebFormGenerator value, at most one of the two confirm
            // methods returns content for it.
            if (WebFormGenerator == WebFormGenerators_Enum.ConfirmDialog)
            {
                return this.GenerateConfirmOKEventContents();
            }
            return null;
        }

        // Refresh counterpart of the Start initializer. It covers Action and Actions elements but,
        // unlike the Start version, does not query ActionGroup elements, so groups get no Refresh
        // initialization from this method. Each element is called with Event_Type.Refresh.
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void CodeInitializeStandAloneActionsRefresh(StringBuilder sb)
        {
            // The same descendant query as the Start version. Elements found here must implement
            // IInitialize or the cast throws.
            foreach (IInitialize initialize in this.SelectElements(".//Action"))
            {
                Append(sb, initialize.Initialize("", Event_Type.Refresh, null));
            }
            // Collections are handled after single actions, so their Refresh lines follow in the
            // output.
            foreach (IInitialize initialize2 in this.SelectElements(".//Actions"))
            {
                Append(sb, initialize2.Initialize("", Event_Type.Refresh, null));
            }
        }

        // Emits the lines that clear a conditional confirmation. The variable names come from the
        // node's property values, so the output depends on what those properties hold. For
        // example, if ConfirmationRequired yields Req and ConfirmationSubId yields Sub, a Confirm
        // form gets "&Req = False" followed by "&Sub.Visible = False". A ConfirmDialog form gets
        // only the first line.
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void InitializeConditionalConfirm(StringBuilder sb)
        {
            // When the node has no conditional confirm, nothing is appended and sb is left
            // unchanged.
            if (this.HasConditionalConfirm())
            {
                // The property value is joined with the & prefix with no check. An empty or null
                // value would produce a bare "& = False" line.
                Append(sb, "&" + base.GetPropertyValue("ConfirmationRequired") + " = False");
                // The visibility line is left out only for ConfirmDialog. Every other generator
                // kind, including Confirm, hides the element named by ConfirmationSubId.
                if (WebFormGenerator != WebFormGenerators_Enum.ConfirmDialog)
                {
                    // Uses the same & prefix and property lookup as the line above, adding a
                    // .Visible member set to False.
                    Append(sb, "&" + base.GetPropertyValue("ConfirmationSubId") + ".Visible = False");
                }
            }
        }
    }
}
