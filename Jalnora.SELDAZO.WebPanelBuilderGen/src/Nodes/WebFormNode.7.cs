/*
 * Produces the text of generated events for a web form designer node: Refresh-time initialization,
 * reset of conditional-confirmation state, and the bodies run when a confirmation is accepted or
 * cancelled. Refresh initialization concatenates what every descendant Action and Actions element
 * implementing IInitialize returns. The confirm handlers come in pairs, one answering for the
 * SelectMainTable generator and one for the Default generator, so for any node at most one of each
 * pair returns text and the other returns null. The accept body is a Do Case block that routes on
 * the confirmation sub id to the matching conditional action, and to the wizard finish sub when a
 * wizard with confirmation is present.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.XPath;

using Jalnora.Architecture.Common;
using Jalnora.Architecture.Common.Interfaces;
using Jalnora.Architecture.Common.Categories;
using Jalnora.Architecture.Common.Collections;
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Architecture.Common.Properties;
using Jalnora.Architecture.Common.Services;
using Jalnora.Architecture.Language.Common;
using Jalnora.Architecture.Language.Common.Properties;

using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Collections;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Objects;

using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Properties;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.Common.Helpers.SelectAssoc;
using Jalnora.SELDAZO.Common.Interfaces.Designers;
using Jalnora.SELDAZO.Common.Validation;

using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Compliance;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.DefaultValues;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.ModuleManage;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.WorkWith;

using LanviRa.Resources;
using LanviRa.Utils;

using Jalnora.Common;
using Jalnora.Common.Properties;
using Jalnora.Common.Helpers;

using Jalnora.SELDAZO.Common.Helpers.MasterPages;

using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.Common.Helpers.Writers;
using LanviRa.ListDependencies;
using Jalnora.SELDAZO.Common.Helpers.Builder;
using Jalnora.SELDAZO.Common.Helpers.Providers;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The MethodDef, ControlDef and VariableDef attributes declare the events, controls and
	// variables this node can emit, each with a generated name. The first MethodDef argument is
	// the key that a BaseDesignerNodeMethodImplementer attribute below uses to bind a generating
	// method, for example "ConfirmYes" to GenerateConfirmYesEvent. Some variable names carry an
	// {InternalName} placeholder.
	[NodeDefinition("WebForm", false, "WebPanel", InternalNameVisible = false, CaptionProperties = "Title")]
    [MethodDef("PopOverActivateComponent", MethodType_Enum.Method, MethodVisibilityType_Enum.Protected, "PopOver_UC.ActivateComponent", true)]
    [MethodDef("PopOverClearComponent", MethodType_Enum.Method, MethodVisibilityType_Enum.Protected, "PopOver_UC.ClearComponent", true)]
    [MethodDef("ConfirmDialogCancel", MethodType_Enum.Method, MethodVisibilityType_Enum.Private, "K2BT_ConfirmDialog.OnCancelClicked", true)]
    [MethodDef("ConfirmNo", MethodType_Enum.Method, MethodVisibilityType_Enum.Private, "'ConfirmNo'", true)]
    [MethodDef("RefreshPage", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'U_RefreshPage'", false)]
    [MethodDef("ConfirmDialogOK", MethodType_Enum.Method, MethodVisibilityType_Enum.Private, "K2BT_ConfirmDialog.OnOKClicked", true)]
    [MethodDef("GlobalWizardConfirm", MethodType_Enum.Method, MethodVisibilityType_Enum.Private, "GlobalEvents.SELDAZO_WizardConfirm", true)]
    [MethodDef("UserWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'U_WizardConfirm'", true)]
    [MethodDef("ConfirmYes", MethodType_Enum.Method, MethodVisibilityType_Enum.Private, "'ConfirmYes'", true)]
    [MethodDef("StartPage", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'U_StartPage'", false)]
    [MethodDef("OpenPage", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'U_OpenPage'", false)]
    [MethodDef("Refresh", MethodType_Enum.Method, MethodVisibilityType_Enum.Protected, "Refresh", false)]
    [MethodDef("Start", MethodType_Enum.Method, MethodVisibilityType_Enum.Protected, "Start", false)]
    [MethodDef("ModalWindowCloseEvent", MethodType_Enum.Method, MethodVisibilityType_Enum.Protected, "K2BT_ModalWindow.OnClose", true)]
    [MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.Method, MethodVisibilityType_Enum.Protected, "GlobalEvents.K2BT_ModalConfirmed", true)]
    [MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.Method, MethodVisibilityType_Enum.Protected, "GlobalEvents.K2BT_ModalCancelled", true)]

    [ControlDef("PopOverWebComponent", ControlType_Enum.Designer, ControlVisibilityType_Enum.Protected, "PopOver_WC", true)]
    [ControlDef("PopOverUserControlName", ControlType_Enum.Designer, ControlVisibilityType_Enum.Protected, "PopOver_UC", true)]
    [ControlDef("ModalWindow", ControlType_Enum.Designer, ControlVisibilityType_Enum.Protected, "K2BT_ModalWindow", true)]
    [ControlDef("ModalWebComponent", ControlType_Enum.Designer, ControlVisibilityType_Enum.Protected, "K2BT_ModalWindowComponent", true)]
    [ControlDef("LineSeparatorUserControl", ControlType_Enum.Designer, ControlVisibilityType_Enum.Protected, "LineSeparatorUserControl", true)]
    [ControlDef("ConditionalConfirmDialog", ControlType_Enum.Designer, ControlVisibilityType_Enum.Protected, "K2BT_ConfirmDialog", true)]
    [ControlDef("ContextHelpUserControl", ControlType_Enum.Designer, ControlVisibilityType_Enum.Protected, "ContextHelpUserControl", true)]
    [ControlDef("PopOverSection", ControlType_Enum.Designer, ControlVisibilityType_Enum.Protected, "PopOver_Section", true)]
    [ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Designer, ControlVisibilityType_Enum.Protected, "Table_LineSeparator_ContextHelp_Container", true)]
    [VariableDef("TrnContext", VariableVisibilityType_Enum.Protected, "TrnContext", false)]
    [VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Protected, "TrnContextAtt", false)]
    [VariableDef("Guid")]
    [VariableDef("ActivityList", VariableVisibilityType_Enum.Public, "ActivityList", true)]
    [VariableDef("ActivityListItem", VariableVisibilityType_Enum.Public, "ActivityListItem", true)]
    [VariableDef("Message", VariableVisibilityType_Enum.Protected, "Message", false)]
    [VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Public, "ConfirmationSubId", true)]
    [VariableDef("GridState", VariableVisibilityType_Enum.Public, "GridState", true)]
    [VariableDef("GridStateKey", VariableVisibilityType_Enum.Protected, "GridStateKey", true)]
    [VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Public, "ControlsList", true)]
    [VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Protected, "ControlsListItem", true)]
    [VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Protected, "ConfirmMessage", true)]
    [VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Public, "MultiRowCurrentIndex", true)]
    [VariableDef("Window", VariableVisibilityType_Enum.Protected, "Window", false)]
    [VariableDef("AttributeName", VariableVisibilityType_Enum.Protected, "AttributeName", true)]
    [VariableDef("InCollection", VariableVisibilityType_Enum.Public, "InCollection", true)]
    [VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Protected, "PopOverControls", true)]
    [VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Protected, "PopOverControlsItem", true)]
    [VariableDef("HttpRequest")]
    [VariableDef("OutFile")]
    [VariableDef("Session")]
    [VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Protected, "GridStateFilterValue", true)]
    [VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Protected, "WizardItemIndex", true)]
    [VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Protected, "WizardItemInCollection", true)]
    [VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.Protected, "ModalEventReturnValues", true)]
    [VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.Protected, "ModalEventProgramName", true)]
    [VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.Protected, "ModalWindowOrigin", true)]
    [VariableDef("GridConfiguration", VariableVisibilityType_Enum.Protected, "GridConfiguration", true)]
    [VariableDef("CurrentColumn", VariableVisibilityType_Enum.Protected, "CurrentColumn", true)]
    [VariableDef("GridColumns", VariableVisibilityType_Enum.Protected, "GridColumns", true)]
    [VariableDef("FoundColumn", VariableVisibilityType_Enum.Protected, "FoundColumn", true)]
    [VariableDef("GridColumn", VariableVisibilityType_Enum.Protected, "GridColumn", true)]
    [VariableDef("ColumnTitle", VariableVisibilityType_Enum.Protected, "ColumnTitle", true)]
    [VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Protected, "GridColumnSelectedByDefault", true)]
    [VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Protected, "ConfirmationRequired", true)]
    [VariableDef("ActivityLogProperty")]
    [VariableDef("ActivityLogProperties")]
    [VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Protected, "ServerNowVariable", true)]
    [VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Protected, "ServerDateVariable", true)]
    [VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Protected, "PopOverSelectedUrl", true)]
    [VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Public, "LineSeparatorControlsList", true)]
    [VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Protected, "LineSeparatorControlsListItem", true)]
    [VariableDef("WizardData", VariableVisibilityType_Enum.Protected, "WizardData", true)]
    [VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Protected, "WizardMainSDT", true)]
    [VariableDef("StepCompleted", VariableVisibilityType_Enum.Protected, "WizardStepCompleted", true)]
    [VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.Protected, "SELDAZOFilterValuesSDT_{InternalName}", true)]
    [VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.Protected, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
    [VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Protected, "MultipleFilterItem_{InternalName}", true)]
    [VariableDef("SavedGridView", VariableVisibilityType_Enum.Protected, "SavedGridView", true)]
	public partial class WebFormNode : BaseDesignerRootNode, IWebFormGenerator, IRulesGenerator, ISelectWebFormGenerator, INodeGetDefaultValue,
		IVariablesGenerator, IVariablesDefinitionGenerator, IMethodsGenerator, IDynamicVariablesGenerator, ILanviRaPreview, INodeIsVisibleProperty, IAbstractWebFormGenerator, 
        Common.Helpers.PopOver.IPopOverGenerator, IHTMLFormProcessor, Jalnora.SELDAZO.Common.IForm
	{
        #region Initialize Generated Code

        // Runs two passes over the node's descendants, ".//Action" first and then ".//Actions",
        // and appends each element's Refresh initialization text to sb. Every Action result
        // therefore comes before every Actions result in the output. An element whose type does
        // not implement IInitialize is not enumerated, and an empty selection appends nothing.
        protected void CodeInitializeStandAloneActionsRefresh(StringBuilder sb)
        {
            IEnumerator<IInitialize> enumer = base.SelectElements<IInitialize>(".//Action").GetEnumerator();

            // The using block disposes the first enumerator after the loop. The variable is then
            // reassigned for the second pass, which has its own using block.
            using (enumer)
            {
                while (enumer.MoveNext())
                {
                    IInitialize action = enumer.Current;
                    // Each action receives an empty first argument and Event_Type.Refresh, and its
                    // returned string is appended without any separator.
                    sb.Append(action.Initialize("", Event_Type.Refresh));
                }
            }
            // Second pass, over descendants named Actions. Their output follows everything
            // appended for Action elements.
            enumer = base.SelectElements<IInitialize>(".//Actions").GetEnumerator();
            using (enumer)
            {
                while (enumer.MoveNext())
                {
                    IInitialize action = enumer.Current;
                    sb.Append(action.Initialize("", Event_Type.Refresh));
                }
            }
        }

      

        // Emits nothing unless the node has a conditional confirm. In that case it writes a line
        // setting the ConfirmationRequired variable to False, so each refresh starts with no
        // confirmation pending.
        protected void InitializeConditionalConfirm(StringBuilder sb)
        {
            if (HasConditionalConfirm())
            {
                sb.pr("&" + this.ConfirmationRequired + " = False");
                // Under the Default generator only the flag is reset. Under every other generator
                // the ConfirmationSubId variable's Visible is also set to False.
                if (this.WebFormGenerator != WebFormGenerators_Enum.Default)
                    sb.pr("&" + this.ConfirmationSubId + ".Visible = False");
            }
        }
        #endregion
        #region commun code
        // Bound to the 'ConfirmYes' user event. It returns the shared accept body only for the
        // SelectMainTable generator and returns null for any other generator.
        [BaseDesignerNodeMethodImplementer("ConfirmYes")]
        public string GenerateConfirmYesEvent()
		{
            if (this.WebFormGenerator == WebFormGenerators_Enum.SelectMainTable)
				return GenerateConfirmOKEventContents();
			return null;
		}

        // Bound to K2BT_ConfirmDialog.OnOKClicked. It returns the same accept body, but only for
        // the Default generator. This pairing with GenerateConfirmYesEvent means the body is
        // emitted under at most one of the two event names.
        [BaseDesignerNodeMethodImplementer("ConfirmDialogOK")]
        public string GenerateConfirmDialogOKEvent()
		{
            if (this.WebFormGenerator == WebFormGenerators_Enum.Default)
				return GenerateConfirmOKEventContents();
			return null;
		}

        // Builds the accept handler: hide the confirm dialog, then a Do Case with one Case for
        // each conditional action and an optional wizard Case. It returns null when there is
        // neither a conditional action nor a wizard with confirmation, so no empty Do Case is ever
        // emitted.
        private string GenerateConfirmOKEventContents()
        {
            // The XPath matches descendant Action elements whose Confirm attribute is exactly
            // "Conditional". Actions with any other Confirm value get no Case here.
            IEnumerable<ActionNode> genericAction = SelectElements<ActionNode>(".//Action[@Confirm = \"Conditional\"]");

            if (!genericAction.Any() && !this.HasWizardWithConfirm())
                return null;

            StringBuilder sb = new StringBuilder();
            // The dialog is hidden before dispatching, so it is closed whichever branch runs.
            sb.pr(this.ConditionalConfirmDialog + ".Visible = False");
            sb.pr("Do Case");

            // Iterates manually and disposes the enumerator in the finally block, so disposal
            // happens even if a snippet generator throws partway through.
            var enumerator = genericAction.OfType<ActionNode>().GetEnumerator();
            try
            {
                while (enumerator.MoveNext())
                {
                    ActionNode node = enumerator.Current;

                    // Each Case compares the ConfirmationSubId variable with the action's UserSub
                    // as a literal. For example, a UserSub of "DeleteRow" yields `Case
                    // &<ConfirmationSubId> = !"DeleteRow"`. If two actions share a UserSub, the
                    // emitted Do Case contains duplicate Case lines.
                    sb.pr("Case &" + this.ConfirmationSubId + " = !\"" + node.GetPropertyValueString("UserSub") + "\"");

                    // An action with SetRowPosition calls the sub named in its SetRowPosition
                    // property and does not get the global snippet or a call to its UserSub.
                    if (node.SetRowPosition)
                    {
                        sb.pr ("Do " + node.GetPropertyValueString ("SetRowPosition"));
                    }
                    else
                    {
                        // A blank line separates the Case from the snippet.
                        // GenerateGlobalSnippetPartToEditor receives sb directly, so whatever it
                        // writes lands between the Case line and the Do call. It is given the
                        // first child named Actions, the action's global-event settings and the
                        // node's UsesExternalGlobalEvent flag.
                        sb.AppendLine();
                        node.GenerateGlobalSnippetPartToEditor(
                            this.SelectElement<ActionNode>("Actions"),
                            node.GlobalDoEvent,
                            node.UserSub,
                            node.SetRowPosition,
                            node.WizardCondition,
                            this.UsesExternalGlobalEvent
                            ,sb
                        );
                        // After the snippet, the generated code calls the action's own UserSub.
                        sb.pr("Do " + node.GetPropertyValueString("UserSub"));
                    }
                }
            }
            finally
            {
                if (enumerator != null)
                    enumerator.Dispose ();
            }

            // The wizard Case is appended after all action Cases. It compares the sub id with the
            // wizard main node's FinishSub and then calls that sub. If there are no conditional
            // actions, this is the only Case in the block.
            if (this.HasWizardWithConfirm())
            {
                sb.pr("Case &" + this.ConfirmationSubId + " = !\"" + GetWizardMainNode().GetPropertyValueString("FinishSub") + "\"");
                sb.pr("Do " + GetWizardMainNode().GetPropertyValueString("FinishSub"));
            }

            // Closes the Do Case opened above. The returned string ends with the EndCase line.
            sb.pr("EndCase");
            return sb.ToString();
        }

        // Bound to the 'ConfirmNo' user event. It returns the cancel body only for the
        // SelectMainTable generator and null otherwise, mirroring GenerateConfirmYesEvent.
        [BaseDesignerNodeMethodImplementer("ConfirmNo")]
		public string GenerateConfirmNoEvent()
		{
            if (this.WebFormGenerator == WebFormGenerators_Enum.SelectMainTable)
				return GenerateConfirmCancelEventContents();
			return null;
		}

        // Bound to K2BT_ConfirmDialog.OnCancelClicked. It returns the cancel body only for the
        // Default generator, so across the two cancel implementers the body is emitted at most
        // once.
        [BaseDesignerNodeMethodImplementer("ConfirmDialogCancel")]
        public string GenerateConfirmDialogCancelEvent()
		{
            if (this.WebFormGenerator == WebFormGenerators_Enum.Default)
				return GenerateConfirmCancelEventContents();
			return null;
		}

        #endregion
    }
}
