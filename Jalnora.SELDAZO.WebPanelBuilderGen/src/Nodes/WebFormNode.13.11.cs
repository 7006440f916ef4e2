/*
 * Builds generated event code as text for a web form node, with the class attributes declaring the
 * variables, methods and controls the node contributes. Each helper here appends lines to a
 * StringBuilder supplied by the caller, so its output sits after whatever that caller already
 * wrote. One helper strips conditional sections out of a method's code, another collects each
 * layout content's unconditional code for one event inside start and end marker lines, and the
 * third writes Start event setup for date variables and then lets each grid add its own code.
 */
#pragma warning disable 0105
using System.Text;
using System.Resources;
using System.Windows.Forms;
using System.Xml.XPath;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using LanviRa.Utils.Helpers;
using LanviRa.Resources;
using VarVisibilityType=Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum;
using ConType=Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum;
using ConVisibilityType=Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum;
using MethodDef=Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute;
using MethodVisibilityType=Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum;
using MethodType=Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum;
using MethodCode=Jalnora.SELDAZO.Common.CodeParseHelper.MethodCode;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The first argument of each VariableDef is the key code passes to GetVariableName, as with
	// ServerDateVariable and ServerNowVariable below. The generated name in the fourth argument
	// can differ from that key, for example SelectedByDefault against GridColumnSelectedByDefault
	// or ContextualHelpControlsList against ControlsList.
	[VariableDef("ColumnTitle", VarVisibilityType.Protected, "ColumnTitle", true)]
	[VariableDef("AttributeName", VarVisibilityType.Protected, "AttributeName", true)]
	[VariableDef("SelectedByDefault", VarVisibilityType.Protected, "GridColumnSelectedByDefault", true)]
	[VariableDef("GridConfiguration", VarVisibilityType.Protected, "GridConfiguration", true)]
	[VariableDef("CurrentColumn", VarVisibilityType.Protected, "CurrentColumn", true)]
	[VariableDef("ActivityLogProperty")]
	[VariableDef("PopOverControlsSDT", VarVisibilityType.Protected, "PopOverControls", true)]
	[VariableDef("SavedGridView", VarVisibilityType.Protected, "SavedGridView", true)]
	[VariableDef("ActivityLogProperties")]
	[VariableDef("FoundColumn", VarVisibilityType.Protected, "FoundColumn", true)]
	[VariableDef("GridColumns", VarVisibilityType.Protected, "GridColumns", true)]
	[VariableDef("PopOverControlsSDTItem", VarVisibilityType.Protected, "PopOverControlsItem", true)]
	[VariableDef("PopOverSelectedUrl", VarVisibilityType.Protected, "PopOverSelectedUrl", true)]
	[MethodDef("Refresh", MethodType.Event, MethodVisibilityType.Hidden, "Refresh", false)]
	[MethodDef("Start", MethodType.Event, MethodVisibilityType.Hidden, "Start", false)]
	[VariableDef("ModalEventProgramName", VarVisibilityType.Protected, "ModalEventProgramName", true)]
	[MethodDef("RefreshPage", MethodType.Callable, MethodVisibilityType.Public, "'U_RefreshPage'", false)]
	[MethodDef("StartPage", MethodType.Callable, MethodVisibilityType.Public, "'U_StartPage'", false)]
	[MethodDef("OpenPage", MethodType.Callable, MethodVisibilityType.Public, "'U_OpenPage'", false)]
	[VariableDef("ModalEventReturnValues", VarVisibilityType.Protected, "ModalEventReturnValues", true)]
	[VariableDef("SELDAZOFilterValuesSDTItem", VarVisibilityType.Protected, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
	[VariableDef("SELDAZOFilterValuesSDT", VarVisibilityType.Protected, "SELDAZOFilterValuesSDT_{InternalName}", true)]
	[VariableDef("GridColumn", VarVisibilityType.Protected, "GridColumn", true)]
	[VariableDef("ModalWindowOrigin", VarVisibilityType.Protected, "ModalWindowOrigin", true)]
	[MethodDef("ConfirmNo", MethodType.Event, MethodVisibilityType.Private, "'ConfirmNo'", true)]
	[VariableDef("MultipleFilterItem", VarVisibilityType.Protected, "MultipleFilterItem_{InternalName}", true)]
	[VariableDef("ActivityListItem", VarVisibilityType.Private, "ActivityListItem", true)]
	[VariableDef("ConfirmationRequired", VarVisibilityType.Protected, "ConfirmationRequired", true)]
	[VariableDef("ConfirmMessage", VarVisibilityType.Protected, "ConfirmMessage", true)]
	[VariableDef("Window", VarVisibilityType.Protected, "Window", false)]
	[VariableDef("ConfirmationSubId", VarVisibilityType.Private, "ConfirmationSubId", true)]
	[VariableDef("ActivityList", VarVisibilityType.Private, "ActivityList", true)]
	[VariableDef("ContextualHelpControlsList", VarVisibilityType.Private, "ControlsList", true)]
	[VariableDef("HttpRequest", VarVisibilityType.Protected, "HttpRequest", false)]
	[VariableDef("MultiRowCurrentIndex", VarVisibilityType.Private, "MultiRowCurrentIndex", true)]
	[VariableDef("InCollection", VarVisibilityType.Private, "InCollection", true)]
	[VariableDef("ContextualHelpControlsListItem", VarVisibilityType.Protected, "ControlsListItem", true)]
	[VariableDef("LineSeparatorControlsList", VarVisibilityType.Private, "LineSeparatorControlsList", true)]
	[VariableDef("LineSeparatorControlsListItem", VarVisibilityType.Protected, "LineSeparatorControlsListItem", true)]
	[VariableDef("StepCompleted", VarVisibilityType.Protected, "WizardStepCompleted", true)]
	[VariableDef("WizardData", VarVisibilityType.Protected, "WizardData", true)]
	[VariableDef("ServerNowVariable", VarVisibilityType.Protected, "ServerNowVariable", true)]
	[VariableDef("WizardItemIndex", VarVisibilityType.Protected, "WizardItemIndex", true)]
	[VariableDef("WizardItemInCollection", VarVisibilityType.Protected, "WizardItemInCollection", true)]
	[VariableDef("WizardMainSDT", VarVisibilityType.Protected, "WizardMainSDT", true)]
	[VariableDef("ServerDateVariable", VarVisibilityType.Protected, "ServerDateVariable", true)]
	[VariableDef("TrnContextAtt", VarVisibilityType.Protected, "TrnContextAtt", false)]
	[VariableDef("TrnContext", VarVisibilityType.Protected, "TrnContext", false)]
	[VariableDef("Message", VarVisibilityType.Protected, "Message", false)]
	[VariableDef("GridStateFilterValue", VarVisibilityType.Protected, "GridStateFilterValue", true)]
	[VariableDef("GridState", VarVisibilityType.Private, "GridState", true)]
	[VariableDef("GridStateKey", VarVisibilityType.Protected, "GridStateKey", true)]
	[MethodDef("ConfirmYes", MethodType.Event, MethodVisibilityType.Private, "'ConfirmYes'", true)]
	[ControlDef("ModalWebComponent", ConType.Default, ConVisibilityType.Private, "K2BT_ModalWindowComponent", true)]
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Title")]
	[MethodDef("ModalWindowCloseEvent", MethodType.Event, MethodVisibilityType.Hidden, "K2BT_ModalWindow.OnClose", true)]
	[MethodDef("ModalCancelledGlobalEvent", MethodType.Event, MethodVisibilityType.Hidden, "GlobalEvents.K2BT_ModalCancelled", true)]
	[ControlDef("TableConditionalConfirm", ConType.Default, ConVisibilityType.Private, "TableConditionalConfirm", true)]
	[ControlDef("ContextHelpUserControl", ConType.Default, ConVisibilityType.Private, "ContextHelpUserControl", true)]
	[ControlDef("LineSeparatorUserControl", ConType.Default, ConVisibilityType.Private, "LineSeparatorUserControl", true)]
	[MethodDef("UserWizardConfirm", MethodType.Callable, MethodVisibilityType.Public, "'U_WizardConfirm'", true)]
	[MethodDef("GlobalWizardConfirm", MethodType.Event, MethodVisibilityType.Private, "GlobalEvents.SELDAZO_WizardConfirm", true)]
	[MethodDef("PopOverActivateComponent", MethodType.Event, MethodVisibilityType.Hidden, "PopOver_UC.ActivateComponent", true)]
	[MethodDef("TransactionConfirmedGlobalEvent", MethodType.Event, MethodVisibilityType.Hidden, "GlobalEvents.K2BT_ModalConfirmed", true)]
	[MethodDef("PopOverClearComponent", MethodType.Event, MethodVisibilityType.Hidden, "PopOver_UC.ClearComponent", true)]
	[ControlDef("PopOverSection", ConType.Default, ConVisibilityType.Private, "PopOver_Section", true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ConType.Default, ConVisibilityType.Private, "Table_LineSeparator_ContextHelp_Container", true)]
	[ControlDef("PopOverUserControlName", ConType.Default, ConVisibilityType.Private, "PopOver_UC", true)]
	[ControlDef("ModalWindow", ConType.Default, ConVisibilityType.Private, "K2BT_ModalWindow", true)]
	[ControlDef("PopOverWebComponent", ConType.Default, ConVisibilityType.Private, "PopOver_WC", true)]
	[ControlDef("ButtonConfirmNo", ConType.Default, ConVisibilityType.Private, "I_ButtonConfirmNo", true)]
	[ControlDef("ButtonConfirmYes", ConType.Default, ConVisibilityType.Private, "I_ButtonConfirmYes", true)]
	[ControlDef("Section_CondConf_Dialog", ConType.Default, ConVisibilityType.Private, "Section_CondConf_Dialog", true)]
	[ControlDef("Confirm_Hidden_ActionsTable", ConType.Default, ConVisibilityType.Private, "Confirm_Hidden_ActionsTable", true)]
	[ControlDef("Section_CondConf_DialogInner", ConType.Default, ConVisibilityType.Private, "Section_CondConf_Dialog_Inner", true)]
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
								IDynamicVariablesGenerator
								, IPopOverGenerator, IForm
	{
		#region  Private Methods
		
		
		
		// Appends a method's code after removing every section that only applies under a
		// condition, leaving the code that runs regardless of grids, filters or action regions.
		// The caller's method object is only read through its text form.
		void AppendUnconditionalEventCodeFromLayout(StringBuilder sb, MethodCode currentMethod)
		{ 
			BasicParser parser;
			
			string code;
			
			// The parser holds the method text, and each CutSection call below removes the block
			// that opens with the given start marker and ends at the next "//-" marker.
			parser = new BasicParser(currentMethod.ToString());
			// These five cuts cover the fixed grid and filter variants and run before any
			// region-specific cut.
			parser.CutSection(new string[] { "//+ If.Grid" }, new string[] { "//-" });
			parser.CutSection(new string[] { "//+ If.Filters" }, new string[] { "//-" });
			parser.CutSection(new string[] { "//+ If.CombinedFilters" }, new string[] { "//-" });
			parser.CutSection(new string[] { "//+ If.OnlyDetailedFilter" }, new string[] { "//-" });
			parser.CutSection(new string[] { "//+ If.OnlyGenericFilter" }, new string[] { "//-" });
			
			// The regions come from the layout object, so the number of cuts depends on it. With
			// two available action regions, seven CutSection calls run in all: five fixed ones and
			// two here.
			foreach (string region in GetLayoutObject().AvailableActionsRegions)
			{
				parser.CutSection(new string[] { "//+ If." + region }, new string[] { "//-" });
			}
			
			// The remaining text is appended only when it is not empty, so a method made entirely
			// of conditional sections adds no blank line to the output.
			code = parser.ToString();
			if (!string.IsNullOrEmpty(code))
			{
				sb.AppendLine(code);
			}
		}
		
		// Collects, for one event id, the unconditional code that each LayoutContent element under
		// this node supplies, in the order SelectElements returns them. Elements that return null
		// or empty code add nothing at all, not even marker lines.
		void AppendDynamicLayoutStandardCode(StringBuilder sb, string eventId)
		{
			string code;
			
			foreach(LayoutContentNode layoutContent in SelectElements(".//LayoutContent"))
			{
				// The result is cast rather than converted, so a non-null value that is not a
				// string throws InvalidCastException, while null passes through and is skipped by
				// the check below.
				code = (string) layoutContent.GetUnconditionalEventCode(eventId);
				if (!string.IsNullOrEmpty(code))
				{
					// The leading blank line separates each inherited block from the text before
					// it.
					sb.AppendLine();
					// The start and end markers name the block by the layout content's internal
					// name joined to this node's name. For a layout content called Main on a node
					// whose GetName returns Page, the marker reads "//+ Code inherited form layout
					// Main.Page start".
					sb.AppendLine(string.Format("//+ Code inherited form layout {0} start", layoutContent.InternalName + "." + GetName()));
					sb.AppendLine(code);
					sb.AppendLine(string.Format("//- Code inherited form layout {0} end", layoutContent.InternalName + "." + GetName()));
				}
			}
		}
		#endregion //Private Methods
		#region Private methods
		
		// Writes the Start event's grid setup. Any date variable assignments come first, and each
		// grid's own start code follows.
		void AppendStartEventGridInitializationCode(StringBuilder sb )
		{
			// The server date and datetime variables are assigned only when a semantic date range
			// filter is present. Because they are written before the grid code, any grid start
			// code that reads them comes after the assignments in the output.
			if (IncludesSemanticDateRangeFilter())
			{
				// The variable names are looked up through GetVariableName and prefixed with "&"
				// to form the generated assignment target.
				sb.AppendLine("&" + GetVariableName("ServerDateVariable") + " = SELDAZOGetCurrentDate.Udp()");
				sb.AppendLine("&" + GetVariableName("ServerNowVariable") + " = SELDAZOGetCurrentDateTime.Udp()");
			}
			
			// Each grid returned by SelectGrids appends its own start code in turn, so the grid
			// order in the output follows the order SelectGrids yields.
			foreach (BaseGridNode grid in SelectGrids())
			{
				grid.AppendStartEventCode(sb);
			}
		}
		
		#endregion
		
		
	}
}
