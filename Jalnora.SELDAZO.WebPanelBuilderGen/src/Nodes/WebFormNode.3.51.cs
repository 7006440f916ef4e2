/*
 * Builds the text of the Start event for a web form designer node. GenerateStartEvent copies any
 * Start code written in the layout object's Events part first, then follows one of two paths,
 * chosen by IsNotLayoutInfReference on the designer's root web form, and ends with the dynamic
 * layout standard code. The private helpers either call shared Append methods or, for the layout
 * copy, parse the layout's event source and pick the fragment for a method id. The KBObject
 * property gives the activity log step the designer's knowledge base object.
 */
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The ids that the code below passes to GetMethodName, GetVariableName and GetControlName,
	// such as "OpenPage", "StartPage", "HttpRequest" and "TableConditionalConfirm", are the ids
	// declared in these attributes. Renaming an id here without changing those calls breaks the
	// lookup.
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Title")]
	[VariableDef("Message", VariableVisibilityType_Enum.Event, "Message", false)]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.Event, "TrnContext", false)]
	[VariableDef("Window", VariableVisibilityType_Enum.Event, "Window", false)]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.ToPreserveBetweenUserEvents, "MultiRowCurrentIndex", true)]
	[VariableDef("InCollection", VariableVisibilityType_Enum.ToPreserveBetweenUserEvents, "InCollection", true)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Event, "GridStateFilterValue", true)]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Event, "ServerDateVariable", true)]
	[VariableDef("GridState", VariableVisibilityType_Enum.ToPreserveBetweenUserEvents, "GridState", true)]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Event, "TrnContextAtt", false)]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.Event, "GridStateKey", true)]
	[VariableDef("HttpRequest", VariableVisibilityType_Enum.Event, "HttpRequest", false)]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Event, "ConfirmationRequired", true)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.ToPreserveBetweenUserEvents, "ConfirmationSubId", true)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.ToPreserveBetweenUserEvents, "ActivityListItem", true)]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.ToPreserveBetweenUserEvents, "ActivityList", true)]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.ToPreserveBetweenUserEvents, "LineSeparatorControlsList", true)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Event, "LineSeparatorControlsListItem", true)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Event, "ControlsListItem", true)]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Event, "ConfirmMessage", true)]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.ToPreserveBetweenUserEvents, "ControlsList", true)]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.Event, "CurrentColumn", true)]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.Event, "AttributeName", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.Event, "GridColumns", true)]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Event, "PopOverSelectedUrl", true)]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.Event, "FoundColumn", true)]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.Event, "ColumnTitle", true)]
	[VariableDef("K2BFilterValuesSDTItem", VariableVisibilityType_Enum.Event, "K2BFilterValuesSDTItem_{InternalName}", true)]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Event, "MultipleFilterItem_{InternalName}", true)]
	[VariableDef("K2BFilterValuesSDT", VariableVisibilityType_Enum.Event, "K2BFilterValuesSDT_{InternalName}", true)]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Event, "GridColumnSelectedByDefault", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.Event, "GridColumn", true)]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Event, "ServerNowVariable", true)]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Event, "WizardItemInCollection", true)]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Event, "WizardMainSDT", true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.Event, "WizardData", true)]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.Event, "WizardStepCompleted", true)]
	[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Event, "PopOverControls", true)]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Event, "PopOverControlsItem", true)]
	[VariableDef("ActivityLogProperty")]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Event, "WizardItemIndex", true)]
	[VariableDef("ActivityLogProperties")]
	[ControlDef("ContextHelpUserControl", ControlType_Enum.Table, ControlVisibilityType_Enum.Read, "ContextHelpUserControl", true)]
	[ControlDef("ButtonConfirmYes", ControlType_Enum.Table, ControlVisibilityType_Enum.Read, "I_ButtonConfirmYes", true)]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.Table, ControlVisibilityType_Enum.Read, "LineSeparatorUserControl", true)]
	[MethodDef("PopOverClearComponent", MethodType_Enum.Modifier, MethodVisibilityType_Enum.Write, "PopOver_UC.ClearComponent", true)]
	[ControlDef("TableConditionalConfirm", ControlType_Enum.Table, ControlVisibilityType_Enum.Read, "TableConditionalConfirm", true)]
	[ControlDef("Confirm_Hidden_ActionsTable", ControlType_Enum.Table, ControlVisibilityType_Enum.Read, "Confirm_Hidden_ActionsTable", true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Table, ControlVisibilityType_Enum.Read, "Table_LineSeparator_ContextHelp_Container", true)]
	[ControlDef("Section_CondConf_DialogInner", ControlType_Enum.Table, ControlVisibilityType_Enum.Read, "Section_CondConf_Dialog_Inner", true)]
	[ControlDef("ButtonConfirmNo", ControlType_Enum.Table, ControlVisibilityType_Enum.Read, "I_ButtonConfirmNo", true)]
	[ControlDef("Section_CondConf_Dialog", ControlType_Enum.Table, ControlVisibilityType_Enum.Read, "Section_CondConf_Dialog", true)]
	[MethodDef("StartPage", MethodType_Enum.Statement, MethodVisibilityType_Enum.Both, "'U_StartPage'", false)]
	[MethodDef("RefreshPage", MethodType_Enum.Statement, MethodVisibilityType_Enum.Both, "'U_RefreshPage'", false)]
	[MethodDef("OpenPage", MethodType_Enum.Statement, MethodVisibilityType_Enum.Both, "'U_OpenPage'", false)]
	[MethodDef("Start", MethodType_Enum.Modifier, MethodVisibilityType_Enum.Write, "Start", false)]
	[MethodDef("Refresh", MethodType_Enum.Modifier, MethodVisibilityType_Enum.Write, "Refresh", false)]
	[MethodDef("UserWizardConfirm", MethodType_Enum.Statement, MethodVisibilityType_Enum.Both, "'U_WizardConfirm'", true)]
	[MethodDef("PopOverActivateComponent", MethodType_Enum.Modifier, MethodVisibilityType_Enum.Write, "PopOver_UC.ActivateComponent", true)]
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.Modifier, MethodVisibilityType_Enum.Modifier, "GlobalEvents.K2B_WizardConfirm", true)]
	[MethodDef("ConfirmNo", MethodType_Enum.Modifier, MethodVisibilityType_Enum.Modifier, "'ConfirmNo'", true)]
	[MethodDef("ConfirmYes", MethodType_Enum.Modifier, MethodVisibilityType_Enum.Modifier, "'ConfirmYes'", true)]
	[ControlDef("PopOverSection", ControlType_Enum.Table, ControlVisibilityType_Enum.Read, "PopOver_Section", true)]
	[ControlDef("PopOverUserControlName", ControlType_Enum.Table, ControlVisibilityType_Enum.Read, "PopOver_UC", true)]
	[ControlDef("PopOverWebComponent", ControlType_Enum.Table, ControlVisibilityType_Enum.Read, "PopOver_WC", true)]
	public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator,
	 IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator
	{
		// The implementer attribute names "Start", which is the same id as the Start modifier in
		// the MethodDef list. The method returns the full Start body as one string, built in a
		// single StringBuilder in a fixed order.
		[MethodImpl(MethodImplOptions.NoInlining)]
		[BaseDesignerNodeMethodImplementer("Start")]
		public string GenerateStartEvent()
		{
			StringBuilder sb;

			// The root node is fetched through the designer and cast with "as", so a root that is
			// not a WebFormNode reaches IsNotLayoutInfReference as null.
			bool trueInfRef = IsNotLayoutInfReference(GetDesignerRootNode(GetDesigner()) as WebFormNode);

			sb = new StringBuilder();
			// Code taken from the layout is appended before anything generated, so in both
			// branches it comes first in the emitted Start event.
			AppendEventCodeFromLayout(sb, "Start");

			// When true, the Start code is emitted with no request-method guard. When false, the
			// else branch wraps most of it in a GET check.
			if (trueInfRef)
			{
				// The start and end object security calls bracket every step in this branch, so
				// generated code added between them stays inside that security block.
				AppendStartObjectSecurityCode(sb);
				AppendInitializeGridRowsPerPageCode(sb);
				AppendWizardMainStartCode(sb);
				AppendWizardStepStartCode(sb);
				// The wizard SDT load is written before the "Do OpenPage" line, so in the
				// generated event the data is loaded before that call runs.
				if (IsInsideWizard())
				{
					AppendWizardSDTLoad(sb);
				}
				sb.AppendLine("Do " + GetMethodName("OpenPage"));
				AppendStartEventGridInitializationCode(sb);
				AppendStandaloneActionStartEventInitializationCode(sb);
				AppendCommonStartCode(sb);
				// The conditional confirm table is hidden only when the form has a conditional
				// confirm. Other forms get no line referring to that control.
				if (HasConditionalConfirm())
				{
					sb.AppendLine(GetControlName("TableConditionalConfirm") + ".Visible=False");
				}
				AppendLineSeparatorUserControlStartCode(sb);
				AppendAttributesSectionsInitializationCode(sb);
				// Pop-over code is added only when pop-over controls exist. It still comes after
				// the line separator and attribute section setup and before the activity log.
				if (HasPopOverControls())
				{
					AppendPopOverControlsCode(sb);
				}
				// The activity log values and KBObject are passed in here, and the same call
				// appears in the else branch, so the two paths emit this part the same way.
				AppendActivityLogStartCode(ActivityLogValue, ActivityLogDefaultItems, ActivityLogItems, KBObject, sb);
				AppendEndObjectSecurityCode(sb);
			}
			else
			{
				// These initializations are emitted before the HttpRequest check, so the generated
				// code runs them on every request, not only on GET.
				InitializeConditionalConfirm(sb);
				CodeGridsInitialization(sb);
				CodeAttributesInitialization(sb);
				AppendMultipleSelectionInitializationCode(sb);
				CodeVariablesInitialization(sb);
				AppendStandaloneActionStartEventInitializationCode(sb);
				// The emitted "If &<HttpRequest>.Method = K2BHttpMethod.Get" starts with a line
				// break. It opens the block that the "EndIf" appended after the security end
				// closes.
				sb.AppendLine(string.Format("\r\nIf &{0}.Method = K2BHttpMethod.Get", GetVariableName("HttpRequest")));
				AppendStartObjectSecurityCode(sb);
				// The tab in front of "Do" indents the OpenPage call under the emitted If, inside
				// the GET-only block.
				sb.AppendLine(string.Format("\r\n\tDo {0}", GetMethodName("OpenPage")));
				// Every grid returned by SelectGrids gets its start code inside the GET block, in
				// the order SelectGrids gives them.
				foreach (BaseGridNode grid in SelectGrids())
				{
					AppendGridStartCode(grid, sb);
				}
				AppendActivityLogStartCode(ActivityLogValue, ActivityLogDefaultItems, ActivityLogItems, KBObject, sb);
				AppendEndObjectSecurityCode(sb);
				sb.Append("\r\nEndIf");
				// StartPage is called after "EndIf", so the generated code runs it for every
				// request method. OpenPage and the grid start code run only on GET.
				sb.AppendFormat("\r\nDo {0}", GetMethodName("StartPage"));
			}

			// Both branches end with the dynamic layout standard code for "Start", so it is always
			// the last part of the returned text.
			AppendDynamicLayoutStandardCode(sb, "Start");

			return sb.ToString();
		}
		// The cast is a direct cast, so a designer object that is not a KBObject throws
		// InvalidCastException instead of returning null.
		private KBObject KBObject
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return (KBObject)GetDesignerKBObject(GetDesigner()); }
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AppendPopOverControlsCode(StringBuilder sb)
		{
			// Passes this node and false to the shared pop-over generator. The same generator may
			// be called with other arguments elsewhere.
			AppendPopOverCode(sb, this, false);
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AppendAttributesSectionsInitializationCode(StringBuilder sb)
		{
			// Each element matched by "//Attributes" is cast to AttributesNode by the foreach.
			// Each matching section gets its own initialization code, in the order SelectElements
			// returns them.
			foreach (AttributesNode attributesNode in SelectElements("//Attributes"))
			{
				AppendAttributesInitializationCode(attributesNode, sb);
			}
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AppendEventCodeFromLayout(StringBuilder sb, string methodId)
		{
			MethodCode methodCode = null;

			// The layout object is cast directly to WebPanel. A layout of another type throws
			// instead of being skipped.
			WebPanel layoutObject = (WebPanel)ToLayoutKBObject(GetLayoutObject());
			// Layout types whose "LanviRa_LayoutTypeHasEventsCode" property is false add nothing,
			// even if their Events part holds source.
			if (!layoutObject.GetPropertyValue<bool>("LanviRa_LayoutTypeHasEventsCode"))
			{
				return;
			}

			string eventLines = layoutObject.Parts.Get<EventsPart>().Source;

			// A source that is empty or only whitespace returns before parsing, so the parser
			// never sees such a source.
			if (string.IsNullOrEmpty(eventLines.Trim()))
			{
				return;
			}

			// Only the first fragment that matches methodId is used. If no fragment matches,
			// FirstOrDefault gives null. If the match is not a MethodCode, "as" also gives null.
			// In either case nothing is appended.
			methodCode = CodeFragment.GetParsedEventLines(eventLines)
				.FirstOrDefault(delegate (CodeFragment x) { return IsMethodFragment(x, methodId); }) as MethodCode;
			if (methodCode != null)
			{
				// Unconditional code is appended before grid-related code, so in the output the
				// grid-related lines from the layout always follow the unconditional ones.
				AppendUnconditionalEventCodeFromLayout(sb, methodCode);
				AppendGridRelatedEventCodeFromLayout(sb, methodCode);
			}
		}
	}
}
