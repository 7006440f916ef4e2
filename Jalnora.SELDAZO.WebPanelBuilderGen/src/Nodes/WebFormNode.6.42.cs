/*
 * Builds, as one string, the source of the generated Start event for a WebForm node.
 * GenerateStartEvent follows one of two sequences, chosen by whether the node's parent is itself a
 * WebFormNode. A top-level form puts the OpenPage call, grid setup and activity-log setup inside
 * an If that tests for an HTTP Get, then calls StartPage. A nested form appends wizard, grid,
 * confirm, separator, attribute-section and pop-over code with no such guard. Both paths start
 * with any Start code from the layout object's Events part and end with the dynamic layout
 * standard code. Every helper writes into the same StringBuilder, so the order of the calls is the
 * order of the emitted statements.
 */
using System;
using System.CodeDom;
using System.Linq;
using System.Diagnostics.CodeAnalysis;
using System.Resources;
using System.Text;
using System.Runtime.CompilerServices;

#region Using directives
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.UI.Dialogs;
using Jalnora.SELDAZO.ObjectDesigner.UI.NodeControls;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;

using Artech.Common.Framework.Commands;
using Artech.Common.Properties;
using Artech.Udm.Framework;
using Artech.Common.Helpers;
using Artech.Common.Helpers.Activity;
using Artech.Common.Controls;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Services;
using Artech.Architecture.Common.Categories;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Language.Services;
using Artech.Architecture.Language.Parser;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.UI.Framework.Services;
using Artech.Architecture.UI.Framework.Plugins;
using Artech.Architecture.Common.FindAndReplace;
using Artech.Architecture.Common.Locations;
using Artech.Architecture.Common.Packages;

using Artech.Architecture.UI.Framework.Providers;
using Artech.Architecture.Common.Objects.Attributes;
using Artech.Architecture.Language.Intellisense;
using Artech.Architecture.Language.Visitor.Messages;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.ObjectDesigner.Generator.NodeComponents;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.Common;
using Artech.Genexus.Common.Parts.WebForm;
using Artech.Packages.Patterns.Common.Manager;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Objects.SDT;
#endregion


namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// Generator class that generates SELDAZO code for WebForm nodes.
	/// </summary>
	[NodeDefinition("WebForm",false,"LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons), InternalNameVisible=false, CaptionProperties="Title")]
    [VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Private,"MultipleFilterItem_{InternalName}", true)]
	[VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.Private,"SELDAZOFilterValuesSDT_{InternalName}", true)]
	[VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.Private,"SELDAZOFilterValuesSDTItem_{InternalName}", true)]
	[MethodDef("PopOverClearComponent", MethodType_Enum.Standard, MethodVisibilityType_Enum.Protected, "PopOver_UC.ClearComponent", true)]
	[MethodDef("PopOverActivateComponent", MethodType_Enum.Standard, MethodVisibilityType_Enum.Protected, "PopOver_UC.ActivateComponent", true)]
	[MethodDef("OpenPage", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'U_OpenPage'", false)]
	[ControlDef("ContextHelpUserControl", ControlType_Enum.WebUserControl, ControlVisibilityType_Enum.WebUserControl, "ContextHelpUserControl", true)]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.WebUserControl, ControlVisibilityType_Enum.WebUserControl, "LineSeparatorUserControl", true)]
	[MethodDef("UserWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'U_WizardConfirm'", true)]
	[MethodDef("RefreshPage", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'U_RefreshPage'", false)]
	[MethodDef("StartPage", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'U_StartPage'", false)]
	[MethodDef("ConfirmNo", MethodType_Enum.Standard, MethodVisibilityType_Enum.Public, "'ConfirmNo'", true)]
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.Standard, MethodVisibilityType_Enum.Public, "GlobalEvents.SELDAZO_WizardConfirm", true)]
	[MethodDef("ConfirmYes", MethodType_Enum.Standard, MethodVisibilityType_Enum.Public, "'ConfirmYes'", true)]
	[MethodDef("Start", MethodType_Enum.Standard, MethodVisibilityType_Enum.Protected, "Start", false)]
	[MethodDef("Refresh", MethodType_Enum.Standard, MethodVisibilityType_Enum.Protected, "Refresh", false)]
	[ControlDef("PopOverSection", ControlType_Enum.WebUserControl, ControlVisibilityType_Enum.WebUserControl, "PopOver_Section", true)]
	[ControlDef("PopOverWebComponent", ControlType_Enum.WebUserControl, ControlVisibilityType_Enum.WebUserControl, "PopOver_WC", true)]
	[ControlDef("PopOverUserControlName", ControlType_Enum.WebUserControl, ControlVisibilityType_Enum.WebUserControl, "PopOver_UC", true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.WebUserControl, ControlVisibilityType_Enum.WebUserControl, "Table_LineSeparator_ContextHelp_Container", true)]
	[ControlDef("ButtonConfirmNo", ControlType_Enum.WebUserControl, ControlVisibilityType_Enum.WebUserControl, "I_ButtonConfirmNo", true)]
	[ControlDef("ButtonConfirmYes", ControlType_Enum.WebUserControl, ControlVisibilityType_Enum.WebUserControl, "I_ButtonConfirmYes", true)]
	[ControlDef("Section_CondConf_Dialog", ControlType_Enum.WebUserControl, ControlVisibilityType_Enum.WebUserControl, "Section_CondConf_Dialog", true)]
	[ControlDef("Confirm_Hidden_ActionsTable", ControlType_Enum.WebUserControl, ControlVisibilityType_Enum.WebUserControl, "Confirm_Hidden_ActionsTable", true)]
	[ControlDef("Section_CondConf_DialogInner", ControlType_Enum.WebUserControl, ControlVisibilityType_Enum.WebUserControl, "Section_CondConf_Dialog_Inner", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.Private, "GridColumn", true)]
	[VariableDef("Message", VariableVisibilityType_Enum.Private, "Message", false)]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.Private, "TrnContext", false)]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Public, "MultiRowCurrentIndex", true)]
	[VariableDef("InCollection", VariableVisibilityType_Enum.Public, "InCollection", true)]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Private, "TrnContextAtt", false)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Private, "GridStateFilterValue", true)]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Private, "ServerDateVariable", true)]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.Private, "GridStateKey", true)]
	[VariableDef("GridState", VariableVisibilityType_Enum.Public, "GridState", true)]
	[VariableDef("HttpRequest", VariableVisibilityType_Enum.Private, "HttpRequest", false)]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Private, "ConfirmationRequired", true)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Public, "ConfirmationSubId", true)]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.Public, "ActivityList", true)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.Public, "ActivityListItem", true)]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Private, "ConfirmMessage", true)]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Public, "LineSeparatorControlsList", true)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Private, "LineSeparatorControlsListItem", true)]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Public, "ControlsList", true)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Private, "ControlsListItem", true)]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Private, "ServerNowVariable", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.Private, "GridColumns", true)]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.Private, "CurrentColumn", true)]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.Private, "FoundColumn", true)]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Private, "PopOverControlsItem", true)]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Private, "PopOverSelectedUrl", true)]
	[ControlDef("TableConditionalConfirm", ControlType_Enum.WebUserControl, ControlVisibilityType_Enum.WebUserControl, "TableConditionalConfirm", true)]
	[VariableDef("Window", VariableVisibilityType_Enum.Private, "Window", false)]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Private, "GridColumnSelectedByDefault", true)]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.Private, "AttributeName", true)]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.Private, "ColumnTitle", true)]
    [VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Private, "WizardItemInCollection", true)]
    [VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Private, "WizardItemIndex", true)]
    [VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Private, "WizardMainSDT", true)]
    [VariableDef("WizardData", VariableVisibilityType_Enum.Private, "WizardData", true)]
    [VariableDef("StepCompleted", VariableVisibilityType_Enum.Private, "WizardStepCompleted", true)]
	[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Private, "PopOverControls", true)]
	[VariableDef("ActivityLogProperty")]
	[VariableDef("ActivityLogProperties")]
	public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, LayoutNodes.IHTMLFormProcessor, IDynamicVariablesGenerator, Jalnora.SELDAZO.Common.Helpers.PopOver.IPopOverGenerator, IForm
    {
        // The attribute carries the id "Start", the same id as the MethodDef("Start", ...)
        // declared on the class.
        [BaseDesignerNodeMethodImplementer("Start"), MethodImpl(MethodImplOptions.NoInlining)]
        public string GenerateStartEvent()
        {
            StringBuilder sb;
            // This single check decides which of the two branches below runs. If GetParent returns
            // null, the is test is false, so a node with no parent is treated as top-level.
            bool isNested = GetParent() is WebFormNode;
            sb = new StringBuilder();
            // Layout code is appended before either branch, so any Start code taken from the
            // layout appears ahead of all generated statements. When the layout has no matching
            // Start method, nothing is written here.
            AppendEventCodeFromLayout(sb, "Start");

            if (!isNested)
            {
                // These initialization helpers run before the Get test is opened, so their
                // generated statements sit outside the If and do not depend on the request method.
                InitializeConditionalConfirm(sb);
                CodeGridsInitialization(sb);
                CodeAttributesInitialization(sb);
                AppendMultipleSelectionInitializationCode(sb);
                CodeVariablesInitialization(sb);
                AppendStandaloneActionStartEventInitializationCode(sb);
                // Opens a generated If on the Method of the HttpRequest variable, whose name comes
                // from this node's "HttpRequest" id property. The matching EndIf is appended
                // further down, so everything appended in between lands inside this If. The
                // leading \r\n starts the If on a new line.
                sb.Append(String.Format("\r\nIf &{0}.Method = SELDAZOHttpMethod.Get", this.GetNodeIdPropertyValue("HttpRequest")));
                // Opens the security block. AppendEndObjectSecurityCode closes it after the
                // activity-log code, so the two calls must stay paired around the OpenPage call,
                // grid and activity-log code.
                AppendStartObjectSecurityCode(sb);
                // The OpenPage call is tab-indented inside the Get branch. Its name is resolved
                // through GetNodeValidMethodName, not written literally.
                sb.Append(String.Format("\r\n\tDo {0}", GetNodeValidMethodName("OpenPage")));

                // Emits one initialization block per grid, in the order SelectGrids returns them.
                // A form with no grids adds nothing here.
                foreach (BaseGridNode grid in this.SelectGrids())
                {
                    AppendGridInitializationCode(grid, sb);
                }

                // Activity-log setup for the components comes after the grids and still inside the
                // Get branch. GetEndOfPart is passed through along with the activity-log settings.
                AppendComponentsInitializationActivityLog(ActivityLogClass, ActivityLogValue, ActivityLogDefaultItems, ActivityLogItems, GetEndOfPart(), sb);
                AppendEndObjectSecurityCode(sb);
                // Closes the If opened by the HttpRequest method test.
                sb.Append("\r\nEndIf");
                // StartPage is called after EndIf, so the generated code calls it whatever the
                // request method is. Only the top-level branch emits this call.
                sb.AppendFormat("\r\nDo {0}", GetNodeValidMethodName("StartPage"));
            }
            else
            {
                // The nested branch has no HttpRequest guard: the security block opens right away
                // and wraps everything up to AppendEndObjectSecurityCode below.
                AppendStartObjectSecurityCode(sb);
                AppendInitializeGridRowsPerPageCode(sb);
                // Wizard main and step start code come before OpenPage, so wizard state is set up
                // by the time the page opens.
                AppendWizardMainStartCode(sb);
                AppendWizardStepStartCode(sb);

                // The wizard SDT load is emitted only when IsInsideWizard is true; otherwise the
                // wizard SDT is not loaded here.
                if (IsInsideWizard())
                    AppendWizardSDTLoad(sb);

                // Here OpenPage is called with no request-method test, after the rows-per-page and
                // wizard code.
                sb.Append("Do " + GetNodeValidMethodName("OpenPage"));
                AppendStartEventGridInitializationCode(sb);
                AppendStandaloneActionStartEventInitializationCode(sb);
                // AppendLine adds a line break so that the Visible=False statement that may follow
                // starts on its own line.
                sb.AppendLine();
                // When a conditional confirm exists, a nested form hides its
                // TableConditionalConfirm control at start. The top-level branch calls
                // InitializeConditionalConfirm instead.
                if (HasConditionalConfirm())
                {
                    sb.Append(this.GetNodeControlName("TableConditionalConfirm") + ".Visible=False");
                }
                AppendLineSeparatorUserControlStartCode(sb);
                AppendAttributesSectionsInitializationCode(sb);

                // Both conditions must hold. Because && short-circuits, LayoutHasConditionActions
                // is not evaluated when BelongsToLayout is false.
                if (BelongsToLayout() && LayoutHasConditionActions())
                    AppendPopOverControlsCode(sb);

                // The same activity-log setup as the top-level branch, placed here just before the
                // security block is closed.
                AppendComponentsInitializationActivityLog(ActivityLogClass, ActivityLogValue, ActivityLogDefaultItems, ActivityLogItems, GetEndOfPart(), sb);
                AppendEndObjectSecurityCode(sb);
            }

            // Appended for both branches, after any EndIf or security end, so the dynamic layout
            // code comes last in the generated event.
            AppendDynamicLayoutStandardCode(sb, "Start");

            return sb.ToString();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AppendPopOverControlsCode(StringBuilder sb)
        {
            // Delegates to the shared pop-over helper, passing this node as the form and false as
            // the third argument.
            Jalnora.SELDAZO.Common.Helpers.PopOver.PopOverUtils.AppendPopOverControlsNoCondition(sb, this, false);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AppendAttributesSectionsInitializationCode(StringBuilder sb)
        {
            // Finds elements with the "//Attributes" path and calls the node-taking overload once
            // for each, in the order returned. foreach casts each result to AttributesNode.
            foreach (AttributesNode attrGrp in SelectElements("//Attributes"))
            {
                AppendAttributesSectionsInitializationCode(attrGrp, sb);
            }
            
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AppendEventCodeFromLayout(StringBuilder sb, string methodId)
        {
            // Stays null unless a Start-style method with a matching id is found in the layout's
            // Events part.
            MethodCode methodCode = null;
            WebPanel layout;
            string layoutSource;
            
            // The layout object is cast to WebPanel, and the Events part is read only when the
            // LanviRa_LayoutTypeHasEventsCode property is true.
            if (((PropertiesObject)(layout = (WebPanel)GetLayoutObject())).GetPropertyValue<bool>("LanviRa_LayoutTypeHasEventsCode"))
            {
                // Reads the whole text of the layout's Events part so it can be searched for the
                // requested event.
                layoutSource = (layout.Parts.Get<EventsPart>()).GetContent();
                // Events text that is empty or only whitespace ends the method with nothing
                // appended.
                if (String.IsNullOrEmpty(layoutSource.Trim()))
                    return;

                // Parses the Events text into fragments and takes the first MethodCode whose
                // MethodId equals methodId, ignoring case. For example, "start" in the layout
                // matches methodId "Start". The as cast leaves null when no fragment matches.
                methodCode = CodeFragment.GetParsedEventLines(layoutSource)
                    .FirstOrDefault(code => code is MethodCode && String.Compare(((MethodCode)code).MethodId, methodId, StringComparison.OrdinalIgnoreCase) == 0) as MethodCode;

                // The unconditional part of the layout method is appended before its grid-related
                // part, and that order carries into the generated event.
                if (methodCode != null)
                {
                    AppendUnconditionalEventCodeFromLayout(sb, methodCode);
                    AppendGridRelatedEventCodeFromLayout(sb, methodCode);
                }
            }
        }
    }
}
