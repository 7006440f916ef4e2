/*
 * Builds the text of a web form node's generated Start event by appending code fragments to one
 * StringBuilder. GenerateStartEvent first copies the public Start method found in the layout web
 * panel's events source. It then follows one of two sequences, chosen by whether the node's static
 * parent is a WebFormNode, and ends with the dynamic layout code for "Start". Every helper writes
 * into the same builder, so the order of the calls fixes the order of the statements in the
 * generated event.
 */
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Common.Properties;
using Artech.Udm.Framework;
using Artech.Genexus.Common.Objects;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Descriptors;
using Artech.Genexus.Common.Parts;
using Artech.Common.Drawing;
using Artech.Genexus.Common.Parts.WebForm;
using System.Linq;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.DataSelectorFilters;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers.HTMLLayoutProcessor;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.Common.Helpers.RecordsSecurity;
using Jalnora.SELDAZO.Common.Helpers.WebSecurityUM;
using Jalnora.SELDAZO.Common.HttpRequest;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using System;
using LanviRa.Resources;
using Jalnora.SELDAZO.Common.UM;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using System.Text;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using Jalnora.SELDAZO.Common.Utils;
		

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// Element that represents a WebForm.
	/// <para></para>
	/// This class is responsible for:
	/// <para></para>
	/// - Source code generation for WebForm components
	/// <para></para>
	/// - Preview generation for WebForm components
	/// <para></para>
	/// - Provide control over the Contextual Menu options for the WebForm component
	/// </summary>
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), InternalNameVisible=false, CaptionProperties="Title")]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Protected, "TrnContextAtt", false)]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.Protected, "GridStateKey")]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.Protected, "TrnContext", false)]
	[VariableDef("Window", VariableVisibilityType_Enum.Protected, "Window", false)]
	[VariableDef("Message", VariableVisibilityType_Enum.Protected, "Message", false)]
	[VariableDef("GridState", VariableVisibilityType_Enum.Both, "GridState")]
	[VariableDef("WizardData", VariableVisibilityType_Enum.Protected, "WizardData")] //member of generated SDT f__WizardData.wptwf
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.Protected, "WizardStepCompleted")] //member of generated SDT f__WizardData.wptwf
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Protected, "ServerNowVariable")]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Protected, "GridStateFilterValue")]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Protected, "ServerDateVariable")]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Protected, "ConfirmMessage")]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Both, "ControlsList")] //SDT "Controls" defined in cothps.wsdt
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Both, "ConfirmationSubId")]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.Both, "ActivityList")]  //SDT "Activities" defined in actions.wsdt
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.Both, "ActivityListItem")] //SDT "Activity" defined in actions.wsdt
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Protected, "ControlsListItem")] //SDT "Control" defined in cothps.wsdt
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Both, "MultiRowCurrentIndex")]
	[VariableDef("InCollection", VariableVisibilityType_Enum.Both, "InCollection")] //SDT "InCollection" is DisplayableCollection of long int valued elements, which is used as the second parameter in call to ToggleCheckableGrid
	[VariableDef("HttpRequest", VariableVisibilityType_Enum.Protected, "HttpRequest", false)]   //HttpRequest is a string, which contains a URL
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Both, "LineSeparatorControlsList")] //SDT "LineSeparators" defined in line_separator.wsdt
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Protected, "LineSeparatorControlsListItem")] //SDT "LineSeparator" defined in line_separator.wsdt
	//Filter variables
	[VariableDef("GridColumn", VariableVisibilityType_Enum.Protected, "GridColumn")] //SDT "GridColumn" defined in f__filters.wsdt
	[VariableDef("K2BFilterValuesSDT", VariableVisibilityType_Enum.Protected, "K2BFilterValuesSDT_{InternalName}")] //SDT "K2BFilterValue" defined in f__filters.wsdt
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Protected, "GridColumnSelectedByDefault")]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.Protected, "AttributeName")]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.Protected, "ColumnTitle")]
	[VariableDef("K2BFilterValuesSDTItem", VariableVisibilityType_Enum.Protected, "K2BFilterValuesSDTItem_{InternalName}")]
	//Grid Multiple Filter variable
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Protected, "MultipleFilterItem_{InternalName}")] //SDT "MultipleFilterItem" defined in f__filters.wsdt
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Protected, "ConfirmationRequired")]
	//Activity Log variables
	[VariableDef("ActivityLogProperties")]
	[VariableDef("ActivityLogProperty")]
	//----------------------Wizard variables-------------------------------//
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Protected, "WizardItemIndex")]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Protected, "WizardMainSDT")]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Protected, "WizardItemInCollection")]
	[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Protected, "PopOverControls")] //SDT "PopOver" defined in popover.wsdt
	//----------------------SubTables and grids variables-------------------------------//
	[VariableDef("GridColumns", VariableVisibilityType_Enum.Protected, "GridColumns")] //Collection of GridColumn of an Attribute
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.Protected, "CurrentColumn")] //Current element GridColumn
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.Protected, "FoundColumn")] //Found column on GridColumns
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Protected, "PopOverControlsItem")] //SDT "PopOver" defined in popover.wsdt
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Protected, "PopOverSelectedUrl")] //SDT "PopOverSelectedUrl" defined in popover.wsdt
	[ControlDef("Section_CondConf_DialogInner", ControlType_Enum.Section, ControlVisibilityType_Enum.Inner, "Section_CondConf_Dialog_Inner", true)]
	[ControlDef("TableConditionalConfirm", ControlType_Enum.Table, ControlVisibilityType_Enum.Inner, "TableConditionalConfirm", true)]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Inner, "LineSeparatorUserControl", true)]
	[ControlDef("ContextHelpUserControl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Inner, "ContextHelpUserControl", true)]
	[ControlDef("Confirm_Hidden_ActionsTable", ControlType_Enum.Table, ControlVisibilityType_Enum.Inner, "Confirm_Hidden_ActionsTable", true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Table, ControlVisibilityType_Enum.Inner, "Table_LineSeparator_ContextHelp_Container", true)]
	[ControlDef("PopOverSection", ControlType_Enum.Section, ControlVisibilityType_Enum.Inner, "PopOver_Section", true)]
	[ControlDef("PopOverWebComponent", ControlType_Enum.WebComponent, ControlVisibilityType_Enum.Inner, "PopOver_WC", true)]
	[ControlDef("PopOverUserControlName", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Inner, "PopOver_UC", true)]
	[ControlDef("ButtonConfirmYes", ControlType_Enum.Button, ControlVisibilityType_Enum.Inner, "I_ButtonConfirmYes", true)]
	[ControlDef("ButtonConfirmNo", ControlType_Enum.Button, ControlVisibilityType_Enum.Inner, "I_ButtonConfirmNo", true)]
	[ControlDef("Section_CondConf_Dialog", ControlType_Enum.Section, ControlVisibilityType_Enum.Inner, "Section_CondConf_Dialog", true)]
	//methods for standalone actions
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Outer, "GlobalEvents.K2B_WizardConfirm")] //method defined in global events
	[MethodDef("ConfirmYes", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Outer, "'ConfirmYes'")]
	[MethodDef("StartPage", MethodType_Enum.Method, MethodVisibilityType_Enum.Method, "'U_StartPage'", false)]
	[MethodDef("RefreshPage", MethodType_Enum.Method, MethodVisibilityType_Enum.Method, "'U_RefreshPage'", false)]
	[MethodDef("UserWizardConfirm", MethodType_Enum.Method, MethodVisibilityType_Enum.Method, "'U_WizardConfirm'", true)] //methods 'U_', which are defined in user code
	[MethodDef("ConfirmNo", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Outer, "'ConfirmNo'")]
	[MethodDef("PopOverClearComponent", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Inner, "PopOver_UC.ClearComponent")]
	[MethodDef("PopOverActivateComponent", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Inner, "PopOver_UC.ActivateComponent")]
	#region Public methods generated by all WebPanels
		[MethodDef("Refresh", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Inner, "Refresh", false)]
		[MethodDef("OpenPage", MethodType_Enum.Method, MethodVisibilityType_Enum.Method, "'U_OpenPage'", false)]
		//Called from default EvtStart
		[MethodDef("Start", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Inner, "Start", false)]
    #endregion

	public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview,
		IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
	{
#region Generate standalone action macros. IWebFormGenerator implementation.
// The attribute ties this method to the "Start" method id, the same id a MethodDef attribute on
// the class declares as an inner subroutine.
[BaseDesignerNodeMethodImplementer("Start")]
		public string GenerateStartEvent()
		{
			// The "as" cast gives null both when StaticParent is null and when it is some other
			// node type, so the flag is true in both of those cases. It is false only when this
			// form sits directly under another WebFormNode.
			bool isCallOrTransactionCreate = (this.StaticParent as WebFormNode) == null;
			StringBuilder sb = new StringBuilder();
			// Layout code is appended before anything else, so its statements run first in the
			// generated Start event.
			AppendEventCodeFromLayout(sb, "Start");

			if (isCallOrTransactionCreate)
			{
				// Opens the object security block that AppendEndObjectSecurityCode closes further
				// down, so every statement appended in between falls inside it.
				AppendStartObjectSecurityCode(sb);
				AppendInitializeGridRowsPerPageCode(sb);
				AppendWizardMainStartCode(sb);
				AppendWizardStepStartCode(sb);
				// The wizard SDT is loaded only for forms inside a wizard, and only after the
				// wizard main and step start code.
				if (this.IsInsideWizard())
				{
					AppendWizardSDTLoad(sb);
				}
				// OpenPage expands to the user's 'U_OpenPage' method. It is emitted after the
				// wizard data is loaded and before grid initialization, so the user method runs at
				// that point in the generated sequence.
				sb.Append("Do " + MethodDef("OpenPage"));
				AppendStartEventGridInitializationCode(sb);
				AppendStandaloneActionStartEventInitializationCode(sb);
				// Ends the current line, because the visibility statement below is appended
				// without a leading line break.
				sb.AppendLine();
				if (this.HasConditionalConfirm())
				{
					// The conditional confirmation table starts hidden. The statement is only
					// emitted when this form has a conditional confirm configured.
					sb.Append(ControlDef("TableConditionalConfirm") + ".Visible=False");
				}
				AppendLineSeparatorUserControlStartCode(sb);
				AppendAttributesSectionsInitializationCode(sb);
				// Pop-over initialization is only emitted when the form has pop-over controls.
				if (this.HasPopOverControls())
				{
					AppendPopOverControlsCode(sb);
				}
				// Activity log code goes after all initialization and before the security block is
				// closed, so it is covered by the object security check.
				ActivityLogHelper.AppendActivityLogCode(ActivityLogClass, ActivityLogValue, ActivityLogDefaultItems, ActivityLogItems, this.KBObject, sb);
				AppendEndObjectSecurityCode(sb);
				// StartPage ('U_StartPage') is emitted after the security block closes, as the
				// last statement of this branch.
				sb.AppendFormat("\r\nDo {0}", MethodDef("StartPage"));
			}
			else
			{
				// These initializations are appended before the GET check below. They therefore
				// run whatever the request method is.
				InitializeConditionalConfirm(sb);
				CodeGridsInitialization(sb);
				CodeAttributesInitialization(sb);
				AppendMultipleSelectionInitializationCode(sb);
				CodeVariablesInitialization(sb);
				AppendStandaloneActionStartEventInitializationCode(sb);
				// Opens a block guarded by the request's HTTP method, read from the HttpRequest
				// variable. Everything up to the EndIf at the end of this branch runs only for GET
				// requests, which is why the nested statements carry a tab indent.
				sb.Append(string.Format("\r\nIf &{0}.Method = K2BHttpMethod.Get", VariableDef("HttpRequest")));
				// In this branch the security block sits inside the GET check, so non-GET requests
				// skip both the security code and OpenPage.
				AppendStartObjectSecurityCode(sb);
				sb.Append(string.Format("\r\n\tDo {0}", MethodDef("OpenPage")));
				// Each grid found by SelectGrids appends its own start code, in the order the
				// grids are returned, inside the GET block.
				foreach (BaseGridNode grid in SelectGrids())
				{
					grid.AppendStartEventCode(sb);
				}
				// Activity log code is emitted inside the GET block, just before the security
				// block is closed.
				ActivityLogHelper.AppendActivityLogCode(ActivityLogClass, ActivityLogValue, ActivityLogDefaultItems, ActivityLogItems, this.KBObject, sb);
				AppendEndObjectSecurityCode(sb);
				sb.Append("\r\nEndIf");
				// StartPage is placed after EndIf, so the user's start code runs for every request
				// method.
				sb.AppendFormat("\r\nDo {0}", MethodDef("StartPage"));
			}
			// Dynamic layout code for "Start" is appended after whichever branch ran, so it comes
			// last in the event.
			AppendDynamicLayoutStandardCode(sb, "Start");

			return sb.ToString();
		}
		#endregion
        // Passes this node as the target with false as the last argument; the shared pop-over
        // helper writes the initialization code.
        private void AppendPopOverControlsCode(StringBuilder sb)
        {
            AppendPopOverControlsInitializationCode(sb, this, false);
        }
        // Selects every Attributes element under this node. Each one appends the code that
        // initializes its own sections, in selection order.
        private void AppendAttributesSectionsInitializationCode(StringBuilder sb)
        {
            // The foreach casts each selected element to AttributesNode, so an element of another
            // type would throw InvalidCastException here.
            foreach (AttributesNode attributesNode in this.SelectElements("//Attributes"))
            {
                attributesNode.AppendInitializingSectionsCode(sb);
            }
        }
        // Copies the public method named methodId from the layout object's event source into sb.
        // It returns without appending anything when the layout has no event code, when the source
        // is blank, or when no matching method exists.
        private void AppendEventCodeFromLayout(StringBuilder sb, string methodId)
        {
            // This is a direct cast, so a layout object that is not a WebPanel throws
            // InvalidCastException instead of being skipped.
            WebPanel layoutWP = (WebPanel)this.GetLayoutObject();
            // The layout only contributes code when its "LanviRa_LayoutTypeHasEventsCode" property
            // is true. Otherwise its events part is never read.
            if (!layoutWP.GetPropertyValue<bool>("LanviRa_LayoutTypeHasEventsCode"))
                return;

            string evtCode = layoutWP.Parts.Get<EventsPart>().Source;
            // An empty or whitespace-only source is skipped before parsing.
            if (string.IsNullOrWhiteSpace(evtCode))
                return;

            // Takes the first parsed element that is a public MethodCode whose name matches
            // methodId ignoring case. For example, a layout method "start" matches the id "Start".
            // A private method with the same name is ignored, and when nothing matches the "as"
            // cast leaves null.
            MethodCode layoutMeth = CodeFragment.GetParsedEventLines(evtCode).FirstOrDefault(ape =>
                ape is MethodCode && ((MethodCode)ape).Name.Equals(methodId, StringComparison.OrdinalIgnoreCase) && ((MethodCode)ape).IsPublic) as MethodCode;
            if (layoutMeth == null)
                return;

            // The method's unconditional lines are appended first and its grid-related lines
            // second, so the output keeps that order.
            AppendUnconditionalEventCodeFromLayout(sb, layoutMeth);
            AppendGridRelatedEventCodeFromLayout(sb, layoutMeth);
        }
	}
}
