/*
 * Builds the source text of a web form's generated Start event by appending code fragments, in a
 * fixed order, to one StringBuilder. GenerateStartEvent first copies any Start code found in the
 * layout object's events part. It then takes one of two paths. A main form gets security, grid,
 * wizard, conditional-confirm, line-separator, attributes-section, pop-over and activity-log code.
 * Any other form gets initialization code, an HTTP GET guarded block that opens the page, and then
 * a call to the StartPage method. Both paths end with the dynamic layout standard code for
 * "Start".
 */
using System;
using System.Text;
using System.Xml.XPath;

using Jalnora.Architecture.Common.Helpers;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common;
using Jalnora.Common.Helpers;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Parts.AttributesProperties;
using Jalnora.Genexus.Common.Parts.SDT;
using Jalnora.Udm.Framework;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each ControlDef, VariableDef and MethodDef attribute pairs a key, such as "OpenPage", with a
	// generated name string, such as "'U_OpenPage'"; the methods below refer to these entries by
	// their keys.
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(global::LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "Title")]
	[ControlDef("PopOverUserControlName", ControlType_Enum.SINGLE_LINE, ControlVisibilityType_Enum.OBJECTPROPERTY, "PopOver_UC", true)]
	[ControlDef("PopOverSection", ControlType_Enum.SINGLE_LINE, ControlVisibilityType_Enum.OBJECTPROPERTY, "PopOver_Section", true)]
	[ControlDef("PopOverWebComponent", ControlType_Enum.SINGLE_LINE, ControlVisibilityType_Enum.OBJECTPROPERTY, "PopOver_WC", true)]
	[ControlDef("TableConditionalConfirm", ControlType_Enum.SINGLE_LINE, ControlVisibilityType_Enum.OBJECTPROPERTY, "TableConditionalConfirm", true)]
	[ControlDef("ButtonConfirmYes", ControlType_Enum.SINGLE_LINE, ControlVisibilityType_Enum.OBJECTPROPERTY, "I_ButtonConfirmYes", true)]
	[ControlDef("ButtonConfirmNo", ControlType_Enum.SINGLE_LINE, ControlVisibilityType_Enum.OBJECTPROPERTY, "I_ButtonConfirmNo", true)]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.SINGLE_LINE, ControlVisibilityType_Enum.OBJECTPROPERTY, "LineSeparatorUserControl", true)]
	[ControlDef("ContextHelpUserControl", ControlType_Enum.SINGLE_LINE, ControlVisibilityType_Enum.OBJECTPROPERTY, "ContextHelpUserControl", true)]
	[ControlDef("Section_CondConf_Dialog", ControlType_Enum.SINGLE_LINE, ControlVisibilityType_Enum.OBJECTPROPERTY, "Section_CondConf_Dialog", true)]
	[ControlDef("Section_CondConf_DialogInner", ControlType_Enum.SINGLE_LINE, ControlVisibilityType_Enum.OBJECTPROPERTY, "Section_CondConf_Dialog_Inner", true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.SINGLE_LINE, ControlVisibilityType_Enum.OBJECTPROPERTY, "Table_LineSeparator_ContextHelp_Container", true)]
	[ControlDef("Confirm_Hidden_ActionsTable", ControlType_Enum.SINGLE_LINE, ControlVisibilityType_Enum.OBJECTPROPERTY, "Confirm_Hidden_ActionsTable", true)]
	[VariableDef("HttpRequest", VariableVisibilityType_Enum.RESERVED, "HttpRequest")]
	[VariableDef("Window", VariableVisibilityType_Enum.RESERVED, "Window")]
	[VariableDef("Message", VariableVisibilityType_Enum.RESERVED, "Message")]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.RESERVED, "TrnContext")]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.RESERVED, "TrnContextAtt")]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.RESERVED, "GridStateKey", true)]
	[VariableDef("GridState", VariableVisibilityType_Enum.VISIBLE, "GridState", true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.RESERVED, "WizardData", true)]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.RESERVED, "WizardStepCompleted", true)]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.RESERVED, "ConfirmMessage", true)]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.RESERVED, "ServerNowVariable", true)]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.RESERVED, "ServerDateVariable", true)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.RESERVED, "GridStateFilterValue", true)]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.VISIBLE, "ControlsList", true)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.RESERVED, "ControlsListItem", true)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.VISIBLE, "ConfirmationSubId", true)]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.VISIBLE, "ActivityList", true)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.VISIBLE, "ActivityListItem", true)]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.VISIBLE, "MultiRowCurrentIndex", true)]
	[VariableDef("InCollection", VariableVisibilityType_Enum.VISIBLE, "InCollection", true)]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.VISIBLE, "LineSeparatorControlsList", true)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.RESERVED, "LineSeparatorControlsListItem", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.RESERVED, "GridColumn", true)]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.RESERVED, "GridColumnSelectedByDefault", true)]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.RESERVED, "AttributeName", true)]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.RESERVED, "ColumnTitle", true)]
	[VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.RESERVED, "SELDAZOFilterValuesSDT_{InternalName}", true)]
	[VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.RESERVED, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.RESERVED, "MultipleFilterItem_{InternalName}", true)]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.RESERVED, "ConfirmationRequired", true)]
	[VariableDef("ActivityLogProperties"),VariableDef("ActivityLogProperty")]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.RESERVED, "WizardItemIndex", true)]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.RESERVED, "WizardMainSDT", true)]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.RESERVED, "WizardItemInCollection", true)]
	[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.RESERVED, "PopOverControls", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.RESERVED, "GridColumns", true)]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.RESERVED, "CurrentColumn", true)]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.RESERVED, "FoundColumn", true)]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.RESERVED, "PopOverControlsItem", true)]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.RESERVED, "PopOverSelectedUrl", true)]
	[MethodDef("StartPage", MethodType_Enum.NAMED, MethodVisibilityType_Enum.NO_VISIBLE, "'U_StartPage'", false)]
	[MethodDef("RefreshPage", MethodType_Enum.NAMED, MethodVisibilityType_Enum.NO_VISIBLE, "'U_RefreshPage'", false)]
	[MethodDef("OpenPage", MethodType_Enum.NAMED, MethodVisibilityType_Enum.NO_VISIBLE, "'U_OpenPage'", false)]
	[MethodDef("Refresh", MethodType_Enum.MAIN_ACTION, MethodVisibilityType_Enum.VISIBLE, "Refresh", false)]
	[MethodDef("Start", MethodType_Enum.MAIN_ACTION, MethodVisibilityType_Enum.VISIBLE, "Start", false)]
	[MethodDef("ConfirmYes", MethodType_Enum.MAIN_ACTION, MethodVisibilityType_Enum.MAIN_ACTION, "'ConfirmYes'", true)]
	[MethodDef("ConfirmNo", MethodType_Enum.MAIN_ACTION, MethodVisibilityType_Enum.MAIN_ACTION, "'ConfirmNo'", true)]
	[MethodDef("PopOverClearComponent", MethodType_Enum.MAIN_ACTION, MethodVisibilityType_Enum.VISIBLE, "PopOver_UC.ClearComponent", true)]
	[MethodDef("PopOverActivateComponent", MethodType_Enum.MAIN_ACTION, MethodVisibilityType_Enum.VISIBLE, "PopOver_UC.ActivateComponent", true)]
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.MAIN_ACTION, MethodVisibilityType_Enum.MAIN_ACTION, "GlobalEvents.SELDAZO_WizardConfirm", true)]
	[MethodDef("UserWizardConfirm", MethodType_Enum.NAMED, MethodVisibilityType_Enum.NO_VISIBLE, "'U_WizardConfirm'", true)]
    public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator,
		IRulesGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator,
		ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor,
        IDynamicVariablesGenerator, IPopOverGenerator, IForm
	{

        #region ILanviRaPreview Members

		// Returns the whole Start event body as one string. Layout code comes first, then the
		// fragments for the main or non-main path, then the dynamic layout code, so changing the
		// call order changes the order of statements in the generated event.
		[BaseDesignerNodeMethodImplementer("Start")]
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string GenerateStartEvent()
        {
            // The node is compared with the designer root of its KBObject; the result picks which
            // of the two branches below runs.
            bool isMainForm = IsMainForm(GetDesignerRoot(KBObject) as WebFormNode);
            StringBuilder sb = new StringBuilder();
            // Layout-supplied Start code is appended before anything generated here, so it runs
            // ahead of the security and initialization statements.
            AppendEventCodeFromLayout(sb, "Start");

            if (isMainForm)
            {
                // Everything appended between this call and AppendEndObjectSecurityCode sits
                // between the start and end security code in the output.
                AppendStartObjectSecurityCode(sb);
                AppendInitializeGridRowsPerPageCode(sb);
                AppendWizardMainStartCode(sb);
                AppendWizardStepStartCode(sb);
                // The wizard SDT is loaded only when the form is inside a wizard; the wizard main
                // and step start code above is appended either way.
                if (IsInsideWizard())
                {
                    AppendWizardSDTLoad(sb);
                }

                // No line break is appended before or after this statement here, so it lands
                // directly after whatever the previous fragment ended with.
                sb.Append("Do " + GetMethodName("OpenPage"));
                AppendStartEventGridInitializationCode(sb);
                AppendStandaloneActionStartEventInitializationCode(sb);
                // Ends the line that holds the OpenPage call and the grid and standalone-action
                // code appended after it.
                sb.AppendLine();

                if (HasConditionalConfirm())
                {
                    // When a conditional confirm exists, its table starts hidden, so the generated
                    // Start event emits a Visible=False assignment for the control's generated
                    // name.
                    sb.Append(GetControlName("TableConditionalConfirm") + ".Visible=False");
                }

                // Line separator, attributes-section and pop-over code is appended after the
                // confirm table is hidden and before the activity log, all still inside the
                // security block.
                AppendLineSeparatorUserControlStartCode(sb);
                AppendAttributesSectionsInitializationCode(sb);

                if (this.HasPopOverControls())
                {
                    AppendPopOverControlsCode(sb);
                }

                // Takes the activity log value, the default and configured items and the node's
                // full name, and appends the start activity-log code just before the security
                // block is closed.
                ActivityLogClass.AppendStartActivityLog(ActivityLogValue, ActivityLogDefaultItems, ActivityLogItems, this.GetFullName(), sb);
                AppendEndObjectSecurityCode(sb);
            }
            else
            {
                // On the non-main path these initializations sit outside the GET guard below, so
                // the generated code runs them on every Start, whatever the request method.
                InitializeConditionalConfirm(sb);
                CodeGridsInitialization(sb);
                CodeAttributesInitialization(sb);
                AppendMultipleSelectionInitializationCode(sb);
                CodeVariablesInitialization(sb);
                AppendStandaloneActionStartEventInitializationCode(sb);

                // Opens an If on the HTTP request method; everything appended up to the EndIf runs
                // only for GET requests. Each appended piece starts with "\r\n", so every
                // statement begins on its own line.
                sb.Append(string.Format("\r\nIf &{0}.Method = SELDAZOHttpMethod.Get", GetVariableName("HttpRequest")));
                AppendStartObjectSecurityCode(sb);
                // The tab indents the OpenPage call inside the If block.
                sb.AppendFormat("\r\n\tDo {0}", GetMethodName("OpenPage"));

                // Each grid returned by SelectGrids appends its own Start initialization inside
                // the GET block. With no grids, nothing is added here.
                foreach (BaseGridNode gridNode in SelectGrids())
                {
                    gridNode.AppendInitializeGridCodeInStart(sb);
                }

                ActivityLogClass.AppendStartActivityLog(ActivityLogValue, ActivityLogDefaultItems, ActivityLogItems, this.GetFullName(), sb);
                AppendEndObjectSecurityCode(sb);
                // Closes the GET block after the security end code, so the security bracket lies
                // wholly inside the If.
                sb.Append("\r\nEndIf");
                // StartPage is called after EndIf, so the generated event calls it for every
                // request method.
                sb.AppendFormat("\r\nDo {0}", GetMethodName("StartPage"));
            }

            // Runs for both branches, after all other Start code.
            AppendDynamicLayoutStandardCode(sb, "Start");
            return sb.ToString();
        }

		#endregion

		// Hands pop-over generation to a StringBuilder extension, passing this node and false. It
		// is called only when the node has pop-over controls.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void AppendPopOverControlsCode(StringBuilder sb)
		{
			sb.AppendPopOverMethodCode(this, false);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void AppendAttributesSectionsInitializationCode(StringBuilder sb)
		{
			// The XPath "//Attributes" matches Attributes elements at any depth under this node,
			// not only its direct children. Each match appends its own section initialization
			// code; with no matches, nothing is appended.
			foreach (AttributesNode attributesNode in base.SelectElements("//Attributes"))
			{
				attributesNode.AppendAttributesSectionInitializeCode(sb);
			}
		}

		// Copies the body of one named method, such as "Start", from the layout object's events
		// source into sb. It appends nothing when the layout type is not flagged as having events
		// code, when the source is only whitespace, or when no parsed fragment is a method with
		// that exact name.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void AppendEventCodeFromLayout(StringBuilder sb, string methodId)
		{
			// A direct cast, so a layout object that is not a WebPanel throws InvalidCastException
			// rather than skipping the layout code.
			Jalnora.Genexus.Common.Objects.WebPanel webpanelObj = (Jalnora.Genexus.Common.Objects.WebPanel)GetLayoutObject();
			if (webpanelObj.GetPropertyValue<bool>("LanviRa_LayoutTypeHasEventsCode"))
			{
				// The events part's source holds the text that is parsed below.
				string eventsCode = webpanelObj.Parts.Get<Jalnora.Genexus.Common.Parts.EventsPart>().Source;
				// The source is trimmed before the check, so a source made only of spaces or line
				// breaks counts as empty.
				if (!string.IsNullOrEmpty(eventsCode.Trim()))
				{
					// The source is parsed into fragments, and FirstOrDefault keeps only the first
					// MethodCode whose Name equals methodId; the match is an ordinary string
					// equality, so it is case-sensitive. With two "Start" methods in the source,
					// only the first is used.
					Jalnora.SELDAZO.Common.CodeParseHelper.MethodCode methodCodeItem = System.Linq.Enumerable.FirstOrDefault<Jalnora.SELDAZO.Common.CodeParseHelper.CodeFragment>(Jalnora.SELDAZO.Common.CodeParseHelper.CodeFragment.GetParsedEventLines(eventsCode), fragment => fragment is Jalnora.SELDAZO.Common.CodeParseHelper.MethodCode && ((Jalnora.SELDAZO.Common.CodeParseHelper.MethodCode)fragment).Name == methodId) as Jalnora.SELDAZO.Common.CodeParseHelper.MethodCode;
					if (methodCodeItem != null)
					{
						// Unconditional code is appended before grid-related code, and both come
						// from the same matched method.
						this.AppendUnconditionalEventCodeFromLayout(sb, methodCodeItem);
						this.AppendGridRelatedEventCodeFromLayout(sb, methodCodeItem);
					}
				}
			}
		}
	}
}
