/*
 * Builds the generated source text for a web form's confirm-cancel event and three page
 * subroutines, and uses class attributes to declare the variables, controls and methods the form
 * contributes. The cancel-event body comes from the node tree. It finds descendant Action nodes
 * marked for a conditional confirm with a ConfirmNo subroutine, checks whether the form's wizard
 * has a ConfirmNo, and emits one Case branch for each match. HasConditionalConfirm,
 * HasWizardWithConfirmNo and GetWizardMainNode live elsewhere in the partial class, and their
 * results decide which branches appear. The page subroutine generators are static and read no node
 * state.
 */
using System;
using Artech.Genexus.Common;
using Artech.Udm.Framework;
using Artech.Architecture.Common.Properties;
using LanviRa.ModelProxy;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.FormDesigner;
using Jalnora.SELDAZO.ObjectDesigner;
using System.Collections;
using Artech.Architecture.Common.Collections;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using System.Diagnostics;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.ObjectDesigner.Interop.Generator;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using Artech.Genexus.Common.Objects.Visual;
using Jalnora.SELDAZO.ObjectDesigner.Dialogs;
using Artech.Architecture.UI.Framework.Services;
using LanviRa;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Types;
using Artech.Common.Framework.Commands;
using Artech.Architecture.UI.Framework;
using Jalnora.SELDAZO.ObjectDesigner.Generator.XGenerator;
using Artech.Architecture.Common.Services.Patterns;
using Artech.Architecture.Common.Services;
using LanviRa.Utils;
using Artech.Architecture.Common.Helpers;
using Artech.Udm.Framework.References;
using LanviRa.Resources;
using Artech.Common.Diagnostics;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Each VariableDef, ControlDef and MethodDef pairs a key with a kind or visibility and a
    // generated name. Names such as SELDAZOFilterValuesSDT_{InternalName} carry a placeholder in
    // braces. Keys here match the strings used by the generators below: ConfirmationSubId,
    // ConditionalConfirmDialog, RefreshPage, StartPage and OpenPage.
    [VariableDef("InCollection", VariableVisibilityType.Complete, "InCollection", true)]
    [VariableDef("Window", VariableVisibilityType.Public, "Window", false)]
    [VariableDef("Message", VariableVisibilityType.Public, "Message", false)]
    [VariableDef("TrnContext", VariableVisibilityType.Public, "TrnContext", false)]
    [VariableDef("TrnContextAtt", VariableVisibilityType.Public, "TrnContextAtt", false)]
    [VariableDef("Session")]
    [VariableDef("PopOverControlsSDT", VariableVisibilityType.Public, "PopOverControls", true)]
    [VariableDef("ActivityLogProperties")]
    [VariableDef("ActivityLogProperty")]
    [VariableDef("ContextualHelpControlsList", VariableVisibilityType.Complete, "ControlsList", true)]
    [VariableDef("ContextualHelpControlsListItem", VariableVisibilityType.Public, "ControlsListItem", true)]
    [VariableDef("LineSeparatorControlsList", VariableVisibilityType.Complete, "LineSeparatorControlsList", true)]
    [VariableDef("LineSeparatorControlsListItem", VariableVisibilityType.Public, "LineSeparatorControlsListItem", true)]
    [VariableDef("MultiRowCurrentIndex", VariableVisibilityType.Complete, "MultiRowCurrentIndex", true)]
    [VariableDef("HttpRequest", VariableVisibilityType.Public, "HttpRequest", false)]
    [VariableDef("GridStateKey", VariableVisibilityType.Public, "GridStateKey", true)]
    [VariableDef("Guid")]
    [VariableDef("PopOverSelectedUrl", VariableVisibilityType.Public, "PopOverSelectedUrl", true)]
    [VariableDef("GridStateFilterValue", VariableVisibilityType.Public, "GridStateFilterValue", true)]
    [VariableDef("GridState", VariableVisibilityType.Complete, "GridState", true)]
    [VariableDef("ActivityList", VariableVisibilityType.Complete, "ActivityList", true)]
    [VariableDef("ActivityListItem", VariableVisibilityType.Complete, "ActivityListItem", true)]
    [VariableDef("ServerDateVariable", VariableVisibilityType.Public, "ServerDateVariable", true)]
    [VariableDef("ServerNowVariable", VariableVisibilityType.Public, "ServerNowVariable", true)]
    [VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType.Public, "SELDAZOFilterValuesSDT_{InternalName}", true)]
    [VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType.Public, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
    [VariableDef("MultipleFilterItem", VariableVisibilityType.Public, "MultipleFilterItem_{InternalName}", true)]
    [VariableDef("WizardData", VariableVisibilityType.Public, "WizardData", true)]
    [VariableDef("PopOverControlsSDTItem", VariableVisibilityType.Public, "PopOverControlsItem", true)]
    [VariableDef("FoundColumn", VariableVisibilityType.Public, "FoundColumn", true)]
    [VariableDef("AttributeName", VariableVisibilityType.Public, "AttributeName", true)]
    [VariableDef("GridColumns", VariableVisibilityType.Public, "GridColumns", true)]
    [VariableDef("GridColumn", VariableVisibilityType.Public, "GridColumn", true)]
    [VariableDef("CurrentColumn", VariableVisibilityType.Public, "CurrentColumn", true)]
    [VariableDef("ColumnTitle", VariableVisibilityType.Public, "ColumnTitle", true)]
    [VariableDef("SelectedByDefault", VariableVisibilityType.Public, "GridColumnSelectedByDefault", true)]
    [VariableDef("GridConfiguration", VariableVisibilityType.Public, "GridConfiguration", true)]
    [VariableDef("SavedGridView", VariableVisibilityType.Public, "SavedGridView", true)]
    [VariableDef("WizardItemInCollection", VariableVisibilityType.Public, "WizardItemInCollection", true)]
    [VariableDef("WizardItemIndex", VariableVisibilityType.Public, "WizardItemIndex", true)]
    [VariableDef("WizardMainSDT", VariableVisibilityType.Public, "WizardMainSDT", true)]
    [VariableDef("StepCompleted", VariableVisibilityType.Public, "WizardStepCompleted", true)]
    [VariableDef("ModalWindowOrigin", VariableVisibilityType.Public, "ModalWindowOrigin", true)]
    [VariableDef("ModalEventProgramName", VariableVisibilityType.Public, "ModalEventProgramName", true)]
    [VariableDef("ModalEventReturnValues", VariableVisibilityType.Public, "ModalEventReturnValues", true)]
    [VariableDef("ConfirmMessage", VariableVisibilityType.Public, "ConfirmMessage", true)]
    [VariableDef("OutFile")]
    [VariableDef("ConfirmationRequired", VariableVisibilityType.Public, "ConfirmationRequired", true)]
    [VariableDef("ConfirmationSubId", VariableVisibilityType.Complete, "ConfirmationSubId", true)]
    [ControlDef("ModalWebComponent", ControlType.Web, ControlVisibilityType.Generic, "K2BT_ModalWindowComponent", true)]
    [ControlDef("ModalWindow", ControlType.Web, ControlVisibilityType.Generic, "K2BT_ModalWindow", true)]
    [ControlDef("PopOverWebComponent", ControlType.Web, ControlVisibilityType.Generic, "PopOver_WC", true)]
    [ControlDef("ConditionalConfirmDialog", ControlType.Web, ControlVisibilityType.Generic, "K2BT_ConfirmDialog", true)]
    [ControlDef("PopOverSection", ControlType.Web, ControlVisibilityType.Generic, "PopOver_Section", true)]
    [ControlDef("PopOverUserControlName", ControlType.Web, ControlVisibilityType.Generic, "PopOver_UC", true)]
    [ControlDef("ContextHelpUserControl", ControlType.Web, ControlVisibilityType.Generic, "ContextHelpUserControl", true)]
    [ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType.Web, ControlVisibilityType.Generic, "Table_LineSeparator_ContextHelp_Container", true)]
    [ControlDef("LineSeparatorUserControl", ControlType.Web, ControlVisibilityType.Generic, "LineSeparatorUserControl", true)]
    [MethodDef("TransactionConfirmedGlobalEvent", MethodType.Event, MethodVisibilityType.Generic, "GlobalEvents.K2BT_ModalConfirmed", true)]
    [MethodDef("ModalCancelledGlobalEvent", MethodType.Event, MethodVisibilityType.Generic, "GlobalEvents.K2BT_ModalCancelled", true)]
    [MethodDef("PopOverClearComponent", MethodType.Event, MethodVisibilityType.Generic, "PopOver_UC.ClearComponent", true)]
    [MethodDef("UserWizardConfirm", MethodType.Subroutine, MethodVisibilityType.Public, "'U_WizardConfirm'", true)]
    [MethodDef("PopOverActivateComponent", MethodType.Event, MethodVisibilityType.Generic, "PopOver_UC.ActivateComponent", true)]
    [MethodDef("ModalWindowCloseEvent", MethodType.Event, MethodVisibilityType.Generic, "K2BT_ModalWindow.OnClose", true)]
    [MethodDef("GlobalWizardConfirm", MethodType.Event, MethodVisibilityType.Complete, "GlobalEvents.SELDAZO_WizardConfirm", true)]
    [MethodDef("OpenPage", MethodType.Subroutine, MethodVisibilityType.Public, "'U_OpenPage'", false)]
    [MethodDef("Refresh", MethodType.Event, MethodVisibilityType.Generic, "Refresh", false)]
    [MethodDef("StartPage", MethodType.Subroutine, MethodVisibilityType.Public, "'U_StartPage'", false)]
    [MethodDef("ConfirmNo", MethodType.Event, MethodVisibilityType.Complete, "'ConfirmNo'", true)]
    [MethodDef("ConfirmYes", MethodType.Event, MethodVisibilityType.Complete, "'ConfirmYes'", true)]
    [MethodDef("ConfirmDialogCancel", MethodType.Event, MethodVisibilityType.Complete, "K2BT_ConfirmDialog.OnCancelClicked", true)]
    [MethodDef("RefreshPage", MethodType.Subroutine, MethodVisibilityType.Public, "'U_RefreshPage'", false)]
    [MethodDef("ConfirmDialogOK", MethodType.Event, MethodVisibilityType.Complete, "K2BT_ConfirmDialog.OnOKClicked", true)]
    [MethodDef("Start", MethodType.Event, MethodVisibilityType.Generic, "Start", false)]
    [NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "Title")]
    public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, ISelectWebFormGenerator, IRulesGenerator, IVariablesDefinitionGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
    {
        #region Code generation methods
        #region ConfirmCancel Event
        // Produces the event body line by line through AddLine. It returns null rather than text
        // when the form has no conditional confirm. Otherwise it emits a dispatch on the pending
        // confirmation sub id, followed by a reset of that id and hiding of the dialog.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GenerateConfirmCancelEventContents()
        {
            // Only forms with a conditional confirm get a body. Every later step assumes this
            // check passed.
            if (!HasConditionalConfirm())
                return null;

            StringBuilder eventContentBuilder = new StringBuilder();
            // The leading .// searches every descendant of this node, not only direct children.
            // Both attribute tests must hold, and they compare the literal strings "Conditional"
            // and "True".
            IEnumerable<ActionNode> conditionalConfirmActions = SelectElements<ActionNode>(".//Action[@Confirm = \"Conditional\" and @GenerateConfirmNoSubroutine = \"True\"]");
            // The Do Case block appears only when at least one action qualifies or the wizard has
            // a ConfirmNo. If neither applies, the block is skipped, but the reset and hide lines
            // below are still emitted. So the result is never empty once the precondition passed.
            if (conditionalConfirmActions.Any() || HasWizardWithConfirmNo())
            {
                AddLine(eventContentBuilder, "Do Case");
                // Actions are written in the order SelectElements yields them, one Case per
                // action. Two actions with the same UserSub would produce two Case branches with
                // the same test.
                foreach (ActionNode element in conditionalConfirmActions.OfType<ActionNode>())
                {
                    // Worked example: if ConfirmationSubId reads "ConfirmationSubId" and an action
                    // has UserSub "U_Delete" and ConfirmNo "'ConfirmNo_Delete'", the emitted lines
                    // are Case &ConfirmationSubId = !"U_Delete" and Do 'ConfirmNo_Delete'. The !
                    // is written literally before the quoted sub name.
                    AddLine(eventContentBuilder, "Case &" + GetAttributeValue("ConfirmationSubId") + " = !\"" + element.GetAttributeValue("UserSub") + "\"");
                    AddLine(eventContentBuilder, "Do " + element.GetAttributeValue("ConfirmNo"));
                }
                // The wizard branch always comes after every action branch. It compares against
                // the wizard main node's FinishSub instead of an action's UserSub.
                if (HasWizardWithConfirmNo())
                {
                    // This branch is reached only when HasWizardWithConfirmNo returned true. The
                    // code then reads FinishSub and ConfirmNo from the node GetWizardMainNode
                    // returns.
                    WizardMainNode wizardMainNode = GetWizardMainNode();
                    AddLine(eventContentBuilder, "Case &" + GetAttributeValue("ConfirmationSubId") + " = !\"" + wizardMainNode.GetAttributeValue("FinishSub") + "\"");
                    AddLine(eventContentBuilder, "Do " + wizardMainNode.GetAttributeValue("ConfirmNo"));
                }
                // EndCase closes the block opened above. It sits inside the same if, so the
                // generated Do Case and EndCase always come as a pair.
                AddLine(eventContentBuilder, "EndCase");
            }
            // This runs after the dispatch whichever Case matched, and also when there was no Case
            // block at all. The generated body therefore always ends with the pending sub id set
            // to the empty string.
            AddLine(eventContentBuilder, "&" + GetAttributeValue("ConfirmationSubId") + " = \"\"");
            // The dialog reference uses the generated name for the ConditionalConfirmDialog key
            // declared in a ControlDef above, rather than a hard-coded control name.
            AddLine(eventContentBuilder, GetVariableName("ConditionalConfirmDialog") + ".Visible = False");
            // The result is every line added above, joined in order into one string.
            return eventContentBuilder.ToString();
        }
        #endregion ConfirmCancel Event

        #region GeneratePageEvents

        // The implementer attribute's string matches the RefreshPage MethodDef key declared on the
        // class, whose generated subroutine name is 'U_RefreshPage'. The method is static and
        // reads no instance state.
        [BaseDesignerNodeMethodImplementer("RefreshPage")]
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GenerateRefreshPageSubroutine()
        {
            // The returned text is a single line starting with //, so the generated subroutine
            // holds only this comment until its body is filled in.
            return "// This Method Will Be Invoked on Page PostBack";
        }

        // The string matches the StartPage MethodDef key, whose generated subroutine name is
        // 'U_StartPage'. Like the other two generators, it returns constant text.
        [BaseDesignerNodeMethodImplementer("StartPage")]
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GenerateStartPageSubroutine()
        {
            // The constant text is a one-line comment, so the generated StartPage subroutine
            // starts with no statements.
            return "// This Method Will Be Invoked every Page Load";
        }

        // The string matches the OpenPage MethodDef key, whose generated subroutine name is
        // 'U_OpenPage'. This is the last of the three static page-subroutine generators.
        [BaseDesignerNodeMethodImplementer("OpenPage")]
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GenerateOpenPageSubroutine()
        {
            // The constant text is a one-line comment, so the generated OpenPage subroutine starts
            // with no statements.
            return "// This Method Will Be Invoked on Page Load only once";
        }
        #endregion //GeneratePageEvents
        #endregion //Code generation methods
    }
}
