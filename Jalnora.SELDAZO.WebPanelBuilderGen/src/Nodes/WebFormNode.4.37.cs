/*
 * Generates the text of the web form's Start event by appending code fragments to one
 * StringBuilder in a fixed order. GenerateStartEvent first copies matching Start code from the
 * layout object's events part, then builds one of two event shapes chosen by the web-transparent
 * flag, and finally appends dynamic layout code. The private helpers either delegate to another
 * helper or loop over child Attributes nodes. AppendEventCodeFromLayout has three early exits and
 * adds nothing unless the layout has a parsed method with the requested name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Artech.Common.Helpers.Structure;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers.Structure;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Generator.Controls;
using Jalnora.SELDAZO.ObjectDesigner.Generator.Interfaces;
using Jalnora.SELDAZO.ObjectDesigner.Generator.Variables;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner.Generator.Methods;
using Jalnora.SELDAZO.Common.PartObjects.WebPanel;
using Artech.Common.Controls;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers.GridColumns;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.ObjectDesigner.Programs;
using Jalnora.SELDAZO.ObjectDesigner.Grid;
using Jalnora.SELDAZO.WebPanelBuilderGen.Controls;
using Artech.Genexus.Common.Types;
using Jalnora.SELDAZO.WebPanelBuilderGen.Actions;
using Jalnora.SELDAZO.WebPanelBuilderGen.WebComponentNodes;
using Artech.Genexus.Common.Interfaces;
using Jalnora.SELDAZO.ObjectDesigner.Utils.SDT;
using Artech.Architecture.Common.Objects;
using Artech.Common.Framework.References;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The first argument of each ControlDef, VariableDef and MethodDef below is the id that the
	// generator code passes to GetControlName, GetVariableName and GetMethodName. For example,
	// HttpRequest, OpenPage, StartPage and TableConditionalConfirm are used that way in the Start
	// event. Several variable names carry an {InternalName} placeholder in their name text.
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Title")]
	[ControlDef("Confirm_Hidden_ActionsTable", ControlType_Enum.WebControl, ControlVisibilityType_Enum.Private, "Confirm_Hidden_ActionsTable", true)]
	[ControlDef("Section_CondConf_Dialog", ControlType_Enum.WebControl, ControlVisibilityType_Enum.Private, "Section_CondConf_Dialog", true)]
	[ControlDef("Section_CondConf_DialogInner", ControlType_Enum.WebControl, ControlVisibilityType_Enum.Private, "Section_CondConf_Dialog_Inner", true)]
	[ControlDef("PopOverUserControlName", ControlType_Enum.WebControl, ControlVisibilityType_Enum.Private, "PopOver_UC", true)]
	[ControlDef("PopOverSection", ControlType_Enum.WebControl, ControlVisibilityType_Enum.Private, "PopOver_Section", true)]
	[ControlDef("PopOverWebComponent", ControlType_Enum.WebControl, ControlVisibilityType_Enum.Private, "PopOver_WC", true)]
	[ControlDef("ButtonConfirmNo", ControlType_Enum.WebControl, ControlVisibilityType_Enum.Private, "I_ButtonConfirmNo", true)]
	[ControlDef("ButtonConfirmYes", ControlType_Enum.WebControl, ControlVisibilityType_Enum.Private, "I_ButtonConfirmYes", true)]
	[ControlDef("TableConditionalConfirm", ControlType_Enum.WebControl, ControlVisibilityType_Enum.Private, "TableConditionalConfirm", true)]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.WebControl, ControlVisibilityType_Enum.Private, "LineSeparatorUserControl", true)]
	[ControlDef("ContextHelpUserControl", ControlType_Enum.WebControl, ControlVisibilityType_Enum.Private, "ContextHelpUserControl", true)]
    [ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.WebControl, ControlVisibilityType_Enum.Private, "Table_LineSeparator_ContextHelp_Container", true)]
    [VariableDef("TrnContextAtt", VariableVisibilityType_Enum.PrivateWithSession, "TrnContextAtt", false)]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.PrivateWithSession, "TrnContext", false)]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.PrivateWithSession, "GridStateKey", true)]
	[VariableDef("GridState", VariableVisibilityType_Enum.Public, "GridState", true)]
	[VariableDef("Window", VariableVisibilityType_Enum.PrivateWithSession, "Window", false)]
	[VariableDef("HttpRequest", VariableVisibilityType_Enum.PrivateWithSession, "HttpRequest", false)]
	[VariableDef("Message", VariableVisibilityType_Enum.PrivateWithSession, "Message", false)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.PrivateWithSession, "WizardData", true)]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.PrivateWithSession, "WizardStepCompleted", true)]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.PrivateWithSession, "ServerNowVariable", true)]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.PrivateWithSession, "ServerDateVariable", true)]
    [VariableDef("ConfirmMessage", VariableVisibilityType_Enum.PrivateWithSession, "ConfirmMessage", true)]
    [VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.PrivateWithSession, "ConfirmationRequired", true)]
    [VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Public, "ConfirmationSubId", true)]
    [VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.PrivateWithSession, "GridStateFilterValue", true)]
    [MethodDef("Refresh", MethodType_Enum.ApiMethod, MethodVisibilityType_Enum.Private, "Refresh", isOptional:false)]
    [MethodDef("Start", MethodType_Enum.ApiMethod, MethodVisibilityType_Enum.Private, "Start", isOptional:false)]
    [MethodDef("OpenPage", MethodType_Enum.WebMethod, MethodVisibilityType_Enum.PrivateWithSessionKB, "'U_OpenPage'", isOptional:false)]
	[MethodDef("StartPage", MethodType_Enum.WebMethod, MethodVisibilityType_Enum.PrivateWithSessionKB, "'U_StartPage'", isOptional:false)]
	[MethodDef("RefreshPage", MethodType_Enum.WebMethod, MethodVisibilityType_Enum.PrivateWithSessionKB, "'U_RefreshPage'", isOptional:false)]
	[MethodDef("UserWizardConfirm", MethodType_Enum.WebMethod, MethodVisibilityType_Enum.PrivateWithSessionKB, "'U_WizardConfirm'")]
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.ApiMethod, MethodVisibilityType_Enum.Public, "GlobalEvents.SELDAZO_WizardConfirm")]
	[MethodDef("ConfirmYes", MethodType_Enum.ApiMethod, MethodVisibilityType_Enum.Public, "'ConfirmYes'")]
	[MethodDef("ConfirmNo", MethodType_Enum.ApiMethod, MethodVisibilityType_Enum.Public, "'ConfirmNo'")]
	[MethodDef("PopOverClearComponent", MethodType_Enum.ApiMethod, MethodVisibilityType_Enum.Private, "PopOver_UC.ClearComponent")]
	[MethodDef("PopOverActivateComponent", MethodType_Enum.ApiMethod, MethodVisibilityType_Enum.Private, "PopOver_UC.ActivateComponent")]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.PrivateWithSession, "WizardItemInCollection", true)]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.Public, "ActivityList", true)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.Public, "ActivityListItem", true)]
	[VariableDef("ActivityLogProperties")]
	[VariableDef("ActivityLogProperty")]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Public, "LineSeparatorControlsList", true)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.PrivateWithSession, "LineSeparatorControlsListItem", true)]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Public, "ControlsList", true)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.PrivateWithSession, "ControlsListItem", true)]
	[VariableDef("InCollection", VariableVisibilityType_Enum.Public, "InCollection", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.PrivateWithSession, "GridColumns", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.PrivateWithSession, "GridColumn", true)]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.PrivateWithSession, "GridColumnSelectedByDefault", true)]
	[VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.PrivateWithSession, "SELDAZOFilterValuesSDT_{InternalName}", true)]
	[VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.PrivateWithSession, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.PrivateWithSession, "AttributeName", true)]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.PrivateWithSession, "ColumnTitle", true)]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Public, "MultiRowCurrentIndex", true)]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.PrivateWithSession, "WizardItemIndex", true)]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.PrivateWithSession, "WizardMainSDT", true)]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.PrivateWithSession, "MultipleFilterItem_{InternalName}", true)]
	[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.PrivateWithSession, "PopOverControls", true)]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.PrivateWithSession, "PopOverControlsItem", true)]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.PrivateWithSession, "CurrentColumn", true)]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.PrivateWithSession, "FoundColumn", true)]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.PrivateWithSession, "PopOverSelectedUrl", true)]
	public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
	{
		#region StartEvent

		// Tied to the Start method declared by the MethodDef with that id. It returns the event
		// body as plain text, and the order of the appends is the order of the lines in the
		// generated event.
		[BaseDesignerNodeMethodImplementer("Start")]
		public string GenerateStartEvent()
		{
			// The transparency flag is read from the parent web form node's object, or from this
			// node when it has no such parent, and it picks which of the two event shapes below is generated.
			bool isTransparent = ((base.GetParentNode() as WebFormNode) ?? this).ObjectIsWebTransparent();
			// One builder collects every fragment, so each helper's output lands directly after
			// the previous helper's output.
			StringBuilder sb = new StringBuilder();
			// Layout-supplied Start code is emitted ahead of either shape, so it comes first in
			// the event. It adds nothing when the layout has no such code.
			AppendEventCodeFromLayout(sb, "Start");
			// Non-transparent shape: the initialization calls come first, then a block that
			// applies only to GET requests, then the StartPage call.
			if (!isTransparent)
			{
				// These initializations sit before the GET check, so the generated code runs them
				// on every request, including posts.
				InitializeConditionalConfirm(sb);
				// This parameterless overload runs once here; the per-grid overload runs further
				// down, inside the GET block.
				CodeGridsInitialization(sb);
				CodeAttributesInitialization(sb);
				AppendMultipleSelectionInitializationCode(sb);
				CodeVariablesInitialization(sb);
				AppendStandaloneActionStartEventInitializationCode(sb);
				// Opens the GET-only block. If the HttpRequest variable's name resolves to
				// HttpRequest, the emitted line is "If &HttpRequest.Method =
				// SELDAZOHttpMethod.Get".
				sb.Append(string.Format("\r\nIf &{0}.Method = SELDAZOHttpMethod.Get", GetVariableName("HttpRequest")));
				// The security start and end fragments bracket the OpenPage call, the grid setup
				// and the activity log, all inside the If. Their pairing has to stay matched.
				AppendStartObjectSecurityCode(sb);
				// OpenPage runs only on GET in this shape.
				sb.Append(string.Format("\r\n\tDo {0}", GetMethodName("OpenPage")));
				// Each grid returned by SelectGrids gets its own initialization, in the order the
				// grids are returned.
				foreach (BaseGridNode grid in SelectGrids())
				{
					CodeGridsInitialization(grid, sb);
				}
				// Uses the same activity log arguments as the transparent shape, but here the code
				// sits inside the GET block.
				AppendActivityLogCode(ActivityLogClass, ActivityLogValue, ActivityLogDefaultItems, ActivityLogItems, InternalName, sb);
				AppendEndObjectSecurityCode(sb);
				// Closes the If opened by the HttpMethod check. Any fragment added between the two
				// must leave the If/EndIf nesting balanced.
				sb.AppendLine("\r\nEndIf");
				// Placed after EndIf, so StartPage runs on every request and not just on GET.
				sb.AppendFormat("\r\nDo {0}", GetMethodName("StartPage"));
			}
            else 
            {
				// Transparent shape: there is no HTTP method check, and the security start and end
				// fragments wrap the whole branch.
				AppendStartObjectSecurityCode(sb);
				AppendInitializeGridRowsPerPageCode(sb);
				AppendWizardMainStartCode(sb);
				AppendWizardStepStartCode(sb);
				// The wizard SDT load is emitted only when the node is inside a wizard. The main
				// and step wizard start code above is appended regardless.
				if (IsInsideWizard())
				{
					AppendWizardSDTLoad(sb);
				}
				// OpenPage runs unconditionally in this shape, after the wizard code and before
				// the grid start code.
				sb.Append("Do " + GetMethodName("OpenPage"));
				AppendStartEventGridInitializationCode(sb);
				AppendStandaloneActionStartEventInitializationCode(sb);
                AppendStartWebTransparentXMLPropReference(sb);
				// When a conditional confirm exists, the generated code hides its table at start.
				if (HasConditionalConfirm())
				{
					sb.Append(GetControlName("TableConditionalConfirm") + ".Visible=False");
				}
				AppendLineSeparatorUserControlStartCode(sb);
				AppendAttributesSectionsInitializationCode(sb);
				// Pop-over control code is added only when the form has pop-overs.
				if (HasPopOvers)
				{
					AppendPopOverControlsCode(sb);
				}
				AppendActivityLogCode(ActivityLogClass, ActivityLogValue, ActivityLogDefaultItems, ActivityLogItems, InternalName, sb);
				AppendEndObjectSecurityCode(sb);
			}
			// Appended after either shape, so dynamic layout Start code always closes the event
			// text.
			AppendDynamicLayoutStandardCode(sb, "Start");
			return sb.ToString();
		}

		// Passes this node and a false flag to the shared helper, which writes straight into the
		// same builder.
		private void AppendPopOverControlsCode(StringBuilder sb)
		{
			PopOverHelper.AppendPopOverControlsCode(sb, this, false);
		}

		// Asks for all elements matching //Attributes and lets each one append its own start code,
		// in the order the query returns them. Each match is cast to AttributesNode, so a match of
		// another type would throw InvalidCastException.
		private void AppendAttributesSectionsInitializationCode(StringBuilder sb)
		{
			foreach (BaseDesignerNode node in (IEnumerable<BaseDesignerNode>)base.SelectElements("//Attributes"))
			{
				((AttributesNode)node).AppendStartInitializationCode(sb);
			}
		}

		// Copies the layout's code for the method named methodId. It returns early, adding
		// nothing, when the layout flag LanviRa_LayoutTypeHasEventsCode is false, when the events
		// source is blank after trimming, or when no parsed fragment matches.
		private void AppendEventCodeFromLayout(StringBuilder sb, string methodId)
		{
			// A direct cast, so a layout object that is not a WebPanel throws rather than being
			// skipped.
			WebPanel layoutObject = (WebPanel)GetLayoutObject();
			if (!layoutObject.GetPropertyValue<bool>("LanviRa_LayoutTypeHasEventsCode"))
			{
				return;
			}
			// The raw events source is parsed on every call, with no caching.
			string eventsSource = layoutObject.Parts.Get<EventsPart>().Source;
			if (string.IsNullOrEmpty(eventsSource.Trim()))
			{
				return;
			}
			// Takes the first MethodCode whose Name equals methodId under case-sensitive string
			// equality. If the source defines the method twice, only the first one is used.
			MethodCode methodCode = CodeFragment.GetParsedEventLines(eventsSource).FirstOrDefault(fragment => fragment is MethodCode && ((MethodCode)fragment).Name == methodId) as MethodCode;
			if (methodCode == null)
			{
				return;
			}
			// Unconditional code is appended first, then the grid-related code, both taken from
			// the same parsed method.
			AppendUnconditionalEventCodeFromLayout(sb, methodCode);
			AppendGridRelatedEventCodeFromLayout(sb, methodCode);
		}
		#endregion
		
	}
}
