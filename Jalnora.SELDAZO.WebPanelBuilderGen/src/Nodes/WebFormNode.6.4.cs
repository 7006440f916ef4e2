/*
 * Builds pieces of the generated source for a web form designer node. The class attributes
 * declare, by logical name, the variables, controls and methods the node contributes, each paired
 * with the Value written into the generated object. Code here refers to those entries through
 * GetVariableName, GetControlName and GetMethodName rather than literal names. One method
 * assembles the handling text for a conditional confirmation: it picks the matching ConfirmNo
 * routine of an action or the wizard by the confirmation id, then clears the id and hides the
 * dialog. Three static methods, bound by attribute to the RefreshPage, StartPage and OpenPage
 * definitions, return fixed comment text as those subroutines' bodies.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using System.Collections;
using System.Xml.XPath;

using LanviRa.Resources;
using Artech.Common;
using Artech.Common.Helpers;
using Artech.Common.Helpers.FileSystem;
using Artech.Common.Helpers.Structure;
using Artech.Common.Classes;
using Artech.Common.Properties;
using Artech.Common.SP.Eventos;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Udm.Framework;
using Artech.Udm.Framework.References;
using Artech.Genexus.Common.Types;
using Artech.Coach.Common;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.AndroidHelper;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Core;
using Artech.Packages.Patterns.Objects;
using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Properties;
using Artech.Common.Design;

using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Packages.Patterns.Commands;
using System.Linq.Expressions;
using LanviRa.Utils;
using System.Drawing.Design;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.BasePanelBuilderGen.Nodes;
using Jalnora.SELDAZO.BasePanelBuilderGen.Modules;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.Preview.Core;


namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Each VariableDef, ControlDef and MethodDef maps a logical name to the text emitted in
    // generated code. MethodType.Subroutine entries such as OpenPage carry a quoted Value like
    // 'U_OpenPage', while event handler entries name a control or global event member, such as
    // K2BT_ConfirmDialog.OnOKClicked. A few VariableDefs, like Session, Guid and OutFile, give
    // only a name. Renaming a Value changes the generated identifier, but the logical name used by
    // the code below stays the same.
    [NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), InternalNameVisible = false, CaptionProperties= "Title")] 

    [VariableDef("StepCompleted", Visibility = VariableVisibilityType.Private, Value = "WizardStepCompleted", IsSystemVariable = true)]
    [VariableDef("PopOverSelectedUrl", Visibility = VariableVisibilityType.Private, Value = "PopOverSelectedUrl", IsSystemVariable = true)]
    [VariableDef("FoundColumn", Visibility = VariableVisibilityType.Private, Value = "FoundColumn", IsSystemVariable = true)]
    [VariableDef("PopOverControlsSDTItem", Visibility = VariableVisibilityType.Private, Value = "PopOverControlsItem", IsSystemVariable = true)]
    [VariableDef("ModalWindowOrigin", Visibility = VariableVisibilityType.Private, Value = "ModalWindowOrigin", IsSystemVariable = true)]
    [VariableDef("MultipleFilterItem", Visibility = VariableVisibilityType.Private, Value = "MultipleFilterItem_{InternalName}", IsSystemVariable = true)]
    [VariableDef("GridColumns", Visibility = VariableVisibilityType.Private, Value = "GridColumns", IsSystemVariable = true)]
    [VariableDef("ActivityLogProperties")]
    [VariableDef("CurrentColumn", Visibility = VariableVisibilityType.Private, Value = "CurrentColumn", IsSystemVariable = true)]
    [VariableDef("AttributeName", Visibility = VariableVisibilityType.Private, Value = "AttributeName", IsSystemVariable = true)]
    [VariableDef("WizardItemInCollection", Visibility = VariableVisibilityType.Private, Value = "WizardItemInCollection", IsSystemVariable = true)]
    [VariableDef("WizardItemIndex", Visibility = VariableVisibilityType.Private, Value = "WizardItemIndex", IsSystemVariable = true)]
    [VariableDef("SavedGridView", Visibility = VariableVisibilityType.Private, Value = "SavedGridView", IsSystemVariable = true)]
    [VariableDef("Session")]
    [VariableDef("ColumnTitle", Visibility = VariableVisibilityType.Private, Value = "ColumnTitle", IsSystemVariable = true)]
    [VariableDef("ActivityLogProperty")]

    [VariableDef("Guid")]
    [VariableDef("OutFile")]
    [VariableDef("K2BFilterValuesSDTItem", Visibility = VariableVisibilityType.Private, Value = "K2BFilterValuesSDTItem_{InternalName}", IsSystemVariable = true)]
    [VariableDef("WizardMainSDT", Visibility = VariableVisibilityType.Private, Value = "WizardMainSDT", IsSystemVariable = true)]

    [ControlDef("ModalWebComponent", ControlType.WebComponent, ControlVisibilityType.Private, Value = "K2BT_ModalWindowComponent", IsSystemControl = true)]
    [VariableDef("SelectedByDefault", Visibility = VariableVisibilityType.Private, Value = "GridColumnSelectedByDefault", IsSystemVariable = true)]
    [VariableDef("GridConfiguration", Visibility = VariableVisibilityType.Private, Value = "GridConfiguration", IsSystemVariable = true)]
    [VariableDef("K2BFilterValuesSDT", Visibility = VariableVisibilityType.Private, Value = "K2BFilterValuesSDT_{InternalName}", IsSystemVariable = true)]
    [VariableDef("GridColumn", Visibility = VariableVisibilityType.Private, Value = "GridColumn", IsSystemVariable = true)]
    [ControlDef("ModalWindow", ControlType.WebComponent, ControlVisibilityType.Private, Value = "K2BT_ModalWindow", IsSystemControl = true)]
    [MethodDef("TransactionConfirmedGlobalEvent", MethodType.EventHandlerGenerator, MethodVisibilityType.Private, Value = "GlobalEvents.K2BT_ModalConfirmed", IsSystemMethod = true)]
    [MethodDef("ModalCancelledGlobalEvent", MethodType.EventHandlerGenerator, MethodVisibilityType.Private, Value = "GlobalEvents.K2BT_ModalCancelled", IsSystemMethod = true)]


    [MethodDef("PopOverClearComponent", MethodType.EventHandlerGenerator, MethodVisibilityType.Private, Value = "PopOver_UC.ClearComponent", IsSystemMethod = true)]
    [MethodDef("UserWizardConfirm", MethodType.Subroutine, MethodVisibilityType.Public, Value = "'U_WizardConfirm'", IsSystemMethod = true)]
    [MethodDef("PopOverActivateComponent", MethodType.EventHandlerGenerator, MethodVisibilityType.Private, Value = "PopOver_UC.ActivateComponent", IsSystemMethod = true)]
    [MethodDef("ModalWindowCloseEvent", MethodType.EventHandlerGenerator, MethodVisibilityType.Private, Value = "K2BT_ModalWindow.OnClose", IsSystemMethod = true)]

    [VariableDef("ContextualHelpControlsList", Visibility = VariableVisibilityType.Public, Value = "ControlsList", IsSystemVariable = true)]
    [VariableDef("ContextualHelpControlsListItem", Visibility = VariableVisibilityType.Private, Value = "ControlsListItem", IsSystemVariable = true)]

    [VariableDef("ConfirmMessage", Visibility = VariableVisibilityType.Private, Value = "ConfirmMessage", IsSystemVariable = true)]
    [ControlDef("ConditionalConfirmDialog", ControlType.WebComponent, ControlVisibilityType.Private, Value = "K2BT_ConfirmDialog", IsSystemControl = true)]
    [VariableDef("ConfirmationSubId", Visibility = VariableVisibilityType.Public, Value = "ConfirmationSubId", IsSystemVariable = true)]
    [MethodDef("GlobalWizardConfirm", MethodType.EventHandlerGenerator, MethodVisibilityType.Public, Value = "GlobalEvents.K2B_WizardConfirm", IsSystemMethod = true)]
    [VariableDef("ConfirmationRequired", Visibility = VariableVisibilityType.Private, Value = "ConfirmationRequired", IsSystemVariable = true)]
    [MethodDef("OpenPage", MethodType.Subroutine, MethodVisibilityType.Public, Value = "'U_OpenPage'")]
    [VariableDef("ActivityListItem", Visibility = VariableVisibilityType.Public, Value = "ActivityListItem", IsSystemVariable = true)]
    [MethodDef("Refresh", MethodType.EventHandlerGenerator, MethodVisibilityType.Private, Value = "Refresh")]
    [VariableDef("ActivityList", Visibility = VariableVisibilityType.Public, Value = "ActivityList", IsSystemVariable = true)]
    [MethodDef("StartPage", MethodType.Subroutine, MethodVisibilityType.Public, Value = "'U_StartPage'")]
    [MethodDef("ConfirmNo", MethodType.EventHandlerGenerator, MethodVisibilityType.Public, Value = "'ConfirmNo'", IsSystemMethod = true)]
    [MethodDef("ConfirmYes", MethodType.EventHandlerGenerator, MethodVisibilityType.Public, Value = "'ConfirmYes'", IsSystemMethod = true)]
    [MethodDef("ConfirmDialogCancel", MethodType.EventHandlerGenerator, MethodVisibilityType.Public, Value = "K2BT_ConfirmDialog.OnCancelClicked", IsSystemMethod = true)]
    [MethodDef("RefreshPage", MethodType.Subroutine, MethodVisibilityType.Public, Value = "'U_RefreshPage'")]
    [MethodDef("ConfirmDialogOK", MethodType.EventHandlerGenerator, MethodVisibilityType.Public, Value = "K2BT_ConfirmDialog.OnOKClicked", IsSystemMethod = true)]
    [VariableDef("LineSeparatorControlsList", Visibility = VariableVisibilityType.Public, Value = "LineSeparatorControlsList", IsSystemVariable = true)]
    [ControlDef("PopOverWebComponent", ControlType.WebComponent, ControlVisibilityType.Private, Value = "PopOver_WC", IsSystemControl = true)]
    [MethodDef("Start", MethodType.EventHandlerGenerator, MethodVisibilityType.Private, Value = "Start")]
    [ControlDef("PopOverUserControlName", ControlType.WebComponent, ControlVisibilityType.Private, Value = "PopOver_UC", IsSystemControl = true)]
    [VariableDef("GridState", Visibility = VariableVisibilityType.Public, Value = "GridState", IsSystemVariable = true)]
    [ControlDef("PopOverSection", ControlType.WebComponent, ControlVisibilityType.Private, Value = "PopOver_Section", IsSystemControl = true)]
    [VariableDef("ModalEventProgramName", Visibility = VariableVisibilityType.Private, Value = "ModalEventProgramName", IsSystemVariable = true)]
    [VariableDef("WizardData", Visibility = VariableVisibilityType.Private, Value = "WizardData", IsSystemVariable = true)]
    [VariableDef("ModalEventReturnValues", Visibility = VariableVisibilityType.Private, Value = "ModalEventReturnValues", IsSystemVariable = true)]
    [VariableDef("ServerNowVariable", Visibility = VariableVisibilityType.Private, Value = "ServerNowVariable", IsSystemVariable = true)]
    [VariableDef("GridStateFilterValue", Visibility = VariableVisibilityType.Private, Value = "GridStateFilterValue", IsSystemVariable = true)]
    [VariableDef("ServerDateVariable", Visibility = VariableVisibilityType.Private, Value = "ServerDateVariable", IsSystemVariable = true)]
    [VariableDef("GridStateKey", Visibility = VariableVisibilityType.Private, Value = "GridStateKey", IsSystemVariable = true)]
    [ControlDef("ContextHelpUserControl", ControlType.WebComponent, ControlVisibilityType.Private, Value = "ContextHelpUserControl", IsSystemControl = true)]
    [ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType.WebComponent, ControlVisibilityType.Private, Value = "Table_LineSeparator_ContextHelp_Container", IsSystemControl = true)]
    [VariableDef("HttpRequest", Visibility = VariableVisibilityType.Private, Value = "HttpRequest", IsSystemVariable = false)]
    [ControlDef("LineSeparatorUserControl", ControlType.WebComponent, ControlVisibilityType.Private, Value = "LineSeparatorUserControl", IsSystemControl = true)]
    [VariableDef("LineSeparatorControlsListItem", Visibility = VariableVisibilityType.Private, Value = "LineSeparatorControlsListItem", IsSystemVariable = true)]
    [VariableDef("MultiRowCurrentIndex", Visibility = VariableVisibilityType.Public, Value = "MultiRowCurrentIndex", IsSystemVariable = true)]
    [VariableDef("TrnContext", Visibility = VariableVisibilityType.Private, Value = "TrnContext", IsSystemVariable = false)]
    [VariableDef("TrnContextAtt", Visibility = VariableVisibilityType.Private, Value = "TrnContextAtt", IsSystemVariable = false)]
    [VariableDef("Message", Visibility = VariableVisibilityType.Private, Value = "Message", IsSystemVariable = false)]
    [VariableDef("InCollection", Visibility = VariableVisibilityType.Public, Value = "InCollection", IsSystemVariable = true)]
    [VariableDef("Window", Visibility = VariableVisibilityType.Private, Value = "Window", IsSystemVariable = false)]
    [VariableDef("PopOverControlsSDT", Visibility = VariableVisibilityType.Private, Value = "PopOverControls", IsSystemVariable = true)]
    public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, 
        IVariablesDefinitionGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, Jalnora.SELDAZO.ObjectDesigner.Interop.ISelectWebFormGenerator, INodeIsVisibleProperty,
        ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
    {
        // Returns null when HasConditionalConfirm is false, so a caller must handle null rather
        // than an empty string. Otherwise the text always ends with the id reset and the dialog
        // hiding lines, whether or not any Case block was written.
        private string GenerateConfirmCancelEventContents()
        {
            // Allocated only inside the conditional branch below, so the null return at the end
            // never touches it.
            StringBuilder sourceCode = null;


            if (HasConditionalConfirm())
            {
                sourceCode = new StringBuilder();

                // XPath selects descendant Action elements whose Confirm attribute is exactly
                // Conditional and whose GenerateConfirmNoSubroutine is exactly True. These are
                // case-sensitive string comparisons, so a lowercase true would not match and that
                // action would get no Case branch.
                IEnumerable<ActionNode> actions = SelectElements<ActionNode>(".//Action[@Confirm = \"Conditional\" and @GenerateConfirmNoSubroutine = \"True\"]");
                // The Do Case block is written only when at least one branch will go into it,
                // which avoids a Do Case ... EndCase with no cases. With no matching actions and
                // no wizard ConfirmNo, the output is just the two closing lines.
                if (actions.Any() || this.HasWizardWithConfirmNo())
                {
                    sourceCode.AppendLine("Do Case");
                    // Each matching action adds a two-line branch in document order. For example,
                    // if GetVariableName returns V, UserSub is S and ConfirmNo is N, the lines
                    // read Case &V = !"S" and then Do N.
                    foreach (var action in actions.OfType<ActionNode>())
                    {
                        // The case key is the action's UserSub method name, so any generated code
                        // that sets ConfirmationSubId must store that same name for this branch to
                        // be chosen.
                        sourceCode.AppendLine("Case &" + this.GetVariableName("ConfirmationSubId") + " = !\"" + action.GetMethodName("UserSub") + "\"");
                        sourceCode.AppendLine("Do " + action.GetMethodName("ConfirmNo"));
                    }

                    // The wizard adds at most one branch, after all action branches. If an
                    // action's UserSub name equaled the wizard's FinishSub name, the earlier
                    // action case would be reached first.
                    if (this.HasWizardWithConfirmNo())
                    {
                        // Relies on GetWizardMainNode returning a node whenever
                        // HasWizardWithConfirmNo is true, since its method names are read with no
                        // check.
                        WizardMainNode wizMainNode = this.GetWizardMainNode();
                        // The wizard branch is keyed on the wizard main node's FinishSub method
                        // name instead of a UserSub, and it runs that node's own ConfirmNo
                        // subroutine.
                        sourceCode.AppendLine("Case &" + this.GetVariableName("ConfirmationSubId") + " = !\"" + wizMainNode.GetMethodName("FinishSub") + "\"");
                        sourceCode.AppendLine("Do " + wizMainNode.GetMethodName("ConfirmNo"));
                    }


                    // Closes the block opened before the loop. Both lines sit under the same
                    // condition, so they are written together or not at all.
                    sourceCode.AppendLine("EndCase");
                }

                // Clears the confirmation id after dispatch, so the next confirmation starts from
                // an empty id instead of one left over from this answer.
                sourceCode.AppendLine("&" + this.GetVariableName("ConfirmationSubId") + " = \"\"");
                // Hides the dialog control by its generated name, which the
                // ConditionalConfirmDialog ControlDef maps to K2BT_ConfirmDialog.
                sourceCode.AppendLine(this.GetControlName("ConditionalConfirmDialog") + ".Visible = False");

                return sourceCode.ToString();
            }

            // Reached only when HasConditionalConfirm is false; the builder stays null and no text
            // is produced.
            return null;
        }

        // The attribute binds this method to the RefreshPage MethodDef, whose generated subroutine
        // name is 'U_RefreshPage'. The method takes no node state and always returns the same
        // text.
        [BaseDesignerNodeMethodImplementerAttribute("RefreshPage")]
        public static string GenerateRefreshPageSubroutine()
        {
            // The returned string already begins with the generated language's comment marker, so
            // it becomes a subroutine body that holds only a note.
            return "// This Method Will Be Invoked on Page PostBack";
        }

        // Bound by attribute to the StartPage MethodDef, whose generated name is 'U_StartPage'. It
        // returns a constant comment line as the subroutine body.
        [BaseDesignerNodeMethodImplementerAttribute("StartPage")]
        public static string GenerateStartPageSubroutine()
        {
            // Only the text of this line is emitted. It describes when the subroutine is meant to
            // be called, but it does not make that happen.
            return "// This Method Will Be Invoked every Page Load";
        }

        // Bound by attribute to the OpenPage MethodDef, whose generated name is 'U_OpenPage'. Like
        // the other two, it is static and returns a constant comment line.
        [BaseDesignerNodeMethodImplementerAttribute("OpenPage")]
        public static string GenerateOpenPageSubroutine()
        {
            // Like the other two bodies, this is a single comment line. Code that needs real
            // behavior here has to supply a different body through the designer.
            return "// This Method Will Be Invoked on Page Load only once";
        }
    }    
}
