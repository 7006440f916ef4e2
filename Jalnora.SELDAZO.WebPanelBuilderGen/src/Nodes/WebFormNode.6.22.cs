/*
 * Part of the web form designer node that writes event source text for the form it builds. One
 * method writes initialization lines for every Action and Actions node for the Refresh event.
 * Another resets the conditional confirmation variables. Four event implementers are bound by
 * attribute to the ConfirmYes, ConfirmDialogOK, ConfirmNo and ConfirmDialogCancel method
 * definitions. The WebFormGenerator value picks which of these produce a body: the GeneXus2 value
 * drives the ConfirmYes/ConfirmNo pair and the GeneXus3 value drives the dialog OK/Cancel pair.
 * For any other value, none of the four produce a body. Both OK-side implementers share one body
 * builder, and both cancel-side implementers share another.
 */
using Artech.Architecture.Common;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Events;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Properties;
using Artech.Architecture.Common.Services;
using Artech.Architecture.Language.Services;
using Artech.Common.Diagnostics;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Collections;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Objects.Actions;
using Artech.Genexus.Common.Objects.DataProviderActions;
using Artech.Genexus.Common.Objects.Types;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Manager;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.Enums;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.NodeDesignerParts;
using Artech.Udm.Framework;
using LanviRa.Resources;
using LanviRa.Utils;
using LanviRa.Utils.Manager;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Windows.Forms;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Variables

    [VariableDef("OutFile")]
    [VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.Private, "ModalEventReturnValues", true)]
    [VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.Private, "ModalEventProgramName", true)]
    [VariableDef("ActivityListItem", VariableVisibilityType_Enum.Public, "ActivityListItem")]
    [VariableDef("ActivityList", VariableVisibilityType_Enum.Public, "ActivityList")]
    [VariableDef("Message", VariableVisibilityType_Enum.Private, "Message", false)]
    [VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Private, "ConfirmMessage")]
    [VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Private, "ConfirmationRequired")]
    [VariableDef("WizardData", VariableVisibilityType_Enum.Private, "WizardData")]
    [VariableDef("InCollection", VariableVisibilityType_Enum.Public, "InCollection")]
    [VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Private, "WizardMainSDT")]
    [VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Private, "WizardItemInCollection")]
    [VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Private, "WizardItemIndex")]
    [VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Public, "MultiRowCurrentIndex")]
    [VariableDef("StepCompleted", VariableVisibilityType_Enum.Private, "WizardStepCompleted")]
    [VariableDef("Session")]
    [VariableDef("ActivityLogProperties")]
    [VariableDef("ActivityLogProperty")]
    [VariableDef("Guid")]
    [VariableDef("TrnContext", VariableVisibilityType_Enum.Private, "TrnContext", false)]
    [VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Private, "TrnContextAtt", false)]
    [VariableDef("GridState", VariableVisibilityType_Enum.Public, "GridState", true)]
    [VariableDef("GridStateKey", VariableVisibilityType_Enum.Private, "GridStateKey")]
    [VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Private, "GridStateFilterValue")]
    [VariableDef("GridColumns", VariableVisibilityType_Enum.Private, "GridColumns", true)]
    [VariableDef("CurrentColumn", VariableVisibilityType_Enum.Private, "CurrentColumn", true)]
    [VariableDef("SavedGridView", VariableVisibilityType_Enum.Private, "SavedGridView", true)]
    [VariableDef("GridConfiguration", VariableVisibilityType_Enum.Private, "GridConfiguration", true)]
    [VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.Private, "SELDAZOFilterValuesSDT_{InternalName}")]
    [VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.Private, "SELDAZOFilterValuesSDTItem_{InternalName}")]
    [VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Private, "MultipleFilterItem_{InternalName}")]
    [VariableDef("ColumnTitle", VariableVisibilityType_Enum.Private, "ColumnTitle", true)]
    [VariableDef("AttributeName", VariableVisibilityType_Enum.Private, "AttributeName", true)]
    [VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Private, "GridColumnSelectedByDefault", true)]
    [VariableDef("GridColumn", VariableVisibilityType_Enum.Private, "GridColumn", true)]
    [VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Public, "ConfirmationSubId")]
    [VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Private, "ServerDateVariable")]
    [VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Private, "ServerNowVariable")]
    [VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Private, "PopOverControls")]
    [VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Private, "PopOverControlsItem")]
    [VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Private, "PopOverSelectedUrl")]
    [VariableDef("Window", VariableVisibilityType_Enum.Private, "Window", false)]
    [VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.Private, "ModalWindowOrigin")]
    [VariableDef("FoundColumn", VariableVisibilityType_Enum.Private, "FoundColumn")]
    [VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Private, "ControlsListItem")]
    [VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Public, "ControlsList")]
    [VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Private, "LineSeparatorControlsListItem")]
    [VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Public, "LineSeparatorControlsList")]
    [VariableDef("HttpRequest", VariableVisibilityType_Enum.Private, "HttpRequest", false)]
    //Composition
    [ControlDef("PopOverSection", ControlType_Enum.GxUnknownType, ControlVisibilityType_Enum.NotApplicable, "PopOver_Section")]
    [ControlDef("PopOverWebComponent", ControlType_Enum.GxUnknownType, ControlVisibilityType_Enum.NotApplicable, "PopOver_WC")]
    [ControlDef("PopOverUserControlName", ControlType_Enum.GxUnknownType, ControlVisibilityType_Enum.NotApplicable, "PopOver_UC")]
    [ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.GxUnknownType, ControlVisibilityType_Enum.NotApplicable, "Table_LineSeparator_ContextHelp_Container")]
    [ControlDef("ContextHelpUserControl", ControlType_Enum.GxUnknownType, ControlVisibilityType_Enum.NotApplicable, "ContextHelpUserControl")]
    [ControlDef("LineSeparatorUserControl", ControlType_Enum.GxUnknownType, ControlVisibilityType_Enum.NotApplicable, "LineSeparatorUserControl")]
    [ControlDef("ConditionalConfirmDialog", ControlType_Enum.GxUnknownType, ControlVisibilityType_Enum.NotApplicable, "K2BT_ConfirmDialog")]
    [ControlDef("ModalWebComponent", ControlType_Enum.GxUnknownType, ControlVisibilityType_Enum.NotApplicable, "K2BT_ModalWindowComponent")]
    [ControlDef("ModalWindow", ControlType_Enum.GxUnknownType, ControlVisibilityType_Enum.NotApplicable, "K2BT_ModalWindow")]
    //Global Events
    [MethodDef("GlobalWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "GlobalEvents.SELDAZO_WizardConfirm")]
    [MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.NotApplicable, "GlobalEvents.K2BT_ModalConfirmed")]
    [MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.NotApplicable, "GlobalEvents.K2BT_ModalCancelled")]
    [MethodDef("PopOverClearComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.NotApplicable, "PopOver_UC.ClearComponent")]
    [MethodDef("PopOverActivateComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.NotApplicable, "PopOver_UC.ActivateComponent")]

    //Form Events
    [MethodDef("UserWizardConfirm", MethodType_Enum.UDP, MethodVisibilityType_Enum.Public, "'U_WizardConfirm'")]
    [MethodDef("ConfirmYes", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'ConfirmYes'")]
    [MethodDef("ConfirmDialogOK", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "K2BT_ConfirmDialog.OnOKClicked")]
    [MethodDef("ConfirmDialogCancel", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "K2BT_ConfirmDialog.OnCancelClicked")]
    [MethodDef("ConfirmNo", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'ConfirmNo'")]
    [MethodDef("RefreshPage", MethodType_Enum.UDP, MethodVisibilityType_Enum.Public, "'U_RefreshPage'", false)]
    [MethodDef("ModalWindowCloseEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.NotApplicable, "K2BT_ModalWindow.OnClose")]
    //User methods
    [MethodDef("OpenPage", MethodType_Enum.UDP, MethodVisibilityType_Enum.Public, "'U_OpenPage'", false)]
    [MethodDef("StartPage", MethodType_Enum.UDP, MethodVisibilityType_Enum.Public, "'U_StartPage'", false)]
    //Core
    [MethodDef("Start", MethodType_Enum.Event, MethodVisibilityType_Enum.NotApplicable, "Start", false)]
    [MethodDef("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.NotApplicable, "Refresh", false)]

    [NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Title")]
    public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator,
        IVariablesDefinitionGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator,
        ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
    {
        #region Initialize
        // Appends one initialization line per action node to sb, with an empty first argument and
        // Event_Type.Refresh. Every match is cast to IInitialize by the foreach, so a matched node
        // that does not implement it throws InvalidCastException instead of being skipped.
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void CodeInitializeStandAloneActionsRefresh(StringBuilder sb)
        {
            // The XPath ".//Action" matches only elements named exactly Action, so the plural
            // Actions containers need their own pass below. All Action lines are written before
            // all Actions lines, each group in the order SelectElements returns. AppendLine is
            // called even when Initialize returns null or empty, so such a node still adds an
            // empty line.
            foreach (IInitialize currentNode in SelectElements(".//Action"))
                sb.AppendLine(currentNode.Initialize("", Event_Type.Refresh));
            // Same as above for Actions nodes. An empty selection in either loop simply appends
            // nothing.
            foreach (IInitialize currentNode in SelectElements(".//Actions"))
                sb.AppendLine(currentNode.Initialize("", Event_Type.Refresh));
        }

        #endregion//Initialize

        #region InitializeConditionalConfirm
        // Writes the reset lines for the conditional confirmation state into sb. It writes nothing
        // when the form has no conditional confirmation, so the ConfirmationRequired and
        // ConfirmationSubId members are referenced only when they are needed.
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void InitializeConditionalConfirm(StringBuilder sb)
        {
            if (HasConditionalConfirm())
            {
                // The generated line sets the ConfirmationRequired variable to False, so each run
                // of the generated code starts with no confirmation pending. The leading ampersand
                // is the variable prefix of the generated language.
                sb.AppendLine("&" + MemberName("ConfirmationRequired") + " = False");
                // The generator choice decides whether the sub-id control is hidden. Under the
                // GeneXus3 value only the flag reset is written. Under every other value,
                // including GeneXus2, the ConfirmationSubId variable is also made invisible.
                if (WebFormGenerator != WebFormGenerators_Enum.GeneXus3)
                {
                    sb.AppendLine("&" + MemberName("ConfirmationSubId") + ".Visible = False");
                }
            }
        }
        #endregion

        #region GenerateConfirmEvent
        // Body for the ConfirmYes event. It is generated only for the GeneXus2 generator value and
        // returns null for any other value, so this node contributes no body then. It pairs with
        // GenerateConfirmDialogOKEvent: under GeneXus2 this one produces text and that one returns
        // null.
        [MethodImpl(MethodImplOptions.NoInlining)]
        [BaseDesignerNodeMethodImplementer("ConfirmYes")]
        public string GenerateConfirmYesEvent()
        {
            // Any generator value other than GeneXus2 takes this null branch, including values
            // other than GeneXus3.
            if (WebFormGenerator != WebFormGenerators_Enum.GeneXus2)
            {
                return (null);
            }
            else
            {
                return (GenerateConfirmOKEventContents());
            }
        }

        // Body for the ConfirmDialog OK click, generated only under the GeneXus3 value. It reuses
        // the same contents builder as ConfirmYes, so both generator styles get an identical
        // dispatch body.
        [MethodImpl(MethodImplOptions.NoInlining)]
        [BaseDesignerNodeMethodImplementer("ConfirmDialogOK")]
        public string GenerateConfirmDialogOKEvent()
        {
            if (WebFormGenerator != WebFormGenerators_Enum.GeneXus3)
            {
                return (null);
            }
            else
            {
                return (GenerateConfirmOKEventContents());
            }
        }
        // Builds a Do Case block that dispatches on ConfirmationSubId to the action whose
        // confirmation was accepted. It first hides the confirm dialog control. It returns null
        // when no action needs conditional confirmation, so no empty Case block is ever emitted.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GenerateConfirmOKEventContents()
        {
            // Selects every descendant Action whose Confirm attribute equals "Conditional".
            // Actions with any other Confirm value are not part of the dispatch.
            IEnumerable<BaseDesignerNode> confirmationNodes = this.SelectElements(".//Action[@Confirm = \"Conditional\"]");
            if (confirmationNodes.Any())
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendLine(MemberName("ConditionalConfirmDialog") + ".Visible = False");
                sb.AppendLine("Do Case");
                // The foreach casts each matched node to ActionNode, so a matched element of
                // another node type would throw InvalidCastException.
                foreach (ActionNode currentNode in confirmationNodes)
                {
                    // One Case per action compares the sub id with a string literal of that
                    // action's UserSub member name. For example, if MemberName("UserSub") returned
                    // U_Delete, the line would read Case &ConfirmationSubId = !"U_Delete". The
                    // same name must be the value stored into ConfirmationSubId when the
                    // confirmation was raised, or no Case matches.
                    sb.AppendLine("Case &" + MemberName("ConfirmationSubId") + " = !\"" + currentNode.MemberName("UserSub") + "\"");
                    // A grid action only gets a call to its SetRowPosition sub here. The refresh
                    // call and the UserSub call written in the other branch are not emitted for
                    // grid actions.
                    if (currentNode.IsGridAction)
                    {
                        sb.AppendLine("Do " + currentNode.MemberName("SetRowPosition"));
                    }
                    else
                    {
                        // An empty line is written before whatever CallRefreshOnAction appends.
                        // That call receives this same sb, together with the action's dialog,
                        // refresh and modal window settings and DefaultModalWindow. Any text it
                        // writes therefore lands between the Case line and the Do line, ahead of
                        // the user sub call.
                        sb.AppendLine();
                        CallRefreshOnAction(currentNode.Name, currentNode.CustomDialogStyle, currentNode.NegateCustomDialog, currentNode.ConditionalRefresh, currentNode.ModalWindowId, DefaultModalWindow, sb);
                        sb.AppendLine("Do " + currentNode.MemberName("UserSub"));
                    }
                }
                // Closes the Do Case block. Since no Otherwise branch is written, an unmatched sub
                // id runs no branch after the dialog has been hidden.
                sb.AppendLine("EndCase");
                return (sb.ToString());
            }
            else
            {
                // There are no conditionally confirmed actions, so no handler body is produced.
                return (null);
            }
        }
        // Body for the ConfirmNo event, generated only under the GeneXus2 value and null
        // otherwise. It is the cancel-side counterpart of GenerateConfirmYesEvent.
        [MethodImpl(MethodImplOptions.NoInlining)]
        [BaseDesignerNodeMethodImplementer("ConfirmNo")]
        public string GenerateConfirmNoEvent()
        {
            if (WebFormGenerator != WebFormGenerators_Enum.GeneXus2)
            {
                return (null);
            }
            else
            {
                return (GenerateConfirmCancelEventContents());
            }
        }

        // Body for the ConfirmDialog Cancel click, generated only under the GeneXus3 value. It
        // shares GenerateConfirmCancelEventContents with ConfirmNo, so each generator style gets
        // one cancel handler built by the same method.
        [MethodImpl(MethodImplOptions.NoInlining)]
        [BaseDesignerNodeMethodImplementer("ConfirmDialogCancel")]
        public string GenerateConfirmDialogCancelEvent()
        {
            if (WebFormGenerator != WebFormGenerators_Enum.GeneXus3)
            {
                return (null);
            }
            else
            {
                return (GenerateConfirmCancelEventContents());
            }
        }
        #endregion

    }
}
