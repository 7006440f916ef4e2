/*
 * Part of the WebFormNode designer node that writes generated web-panel source text into
 * StringBuilder buffers for the panel's Start and Refresh code, and supplies parameter lists for
 * some of its declared events. Each helper queries the node tree (SelectGrids, SelectElements,
 * SelectSingleElement), then appends one text line per AppendLine call, so the emitted lines
 * follow the order in which the matching nodes are returned. Generated variable and subroutine
 * names are not hard-coded here: they come from indexer lookups on child nodes, GetVariableName
 * and GetSubroutineName. The wizard helpers share one lookup that finds a WizardMain element
 * anywhere in the tree.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each MethodDef, VariableDef and ControlDef attribute declares a member of the generated
	// panel, pairing a key with the name written into code. The switch in GetMethodParameters
	// compares against strings equal to the first argument of two of these attributes, so renaming
	// either key means changing that switch as well.
	[MethodDefAttribute("GlobalWizardConfirm",MethodType_Enum.EventType,MethodVisibilityType_Enum.Public,"GlobalEvents.K2B_WizardConfirm",true)]
	[MethodDefAttribute("ModalCancelledGlobalEvent",MethodType_Enum.EventType,MethodVisibilityType_Enum.ProtectedOverride,"GlobalEvents.K2BT_ModalCancelled",true)]
	[MethodDefAttribute("TransactionConfirmedGlobalEvent",MethodType_Enum.EventType,MethodVisibilityType_Enum.ProtectedOverride,"GlobalEvents.K2BT_ModalConfirmed",true)]
	[MethodDefAttribute("PopOverActivateComponent",MethodType_Enum.EventType,MethodVisibilityType_Enum.ProtectedOverride,"PopOver_UC.ActivateComponent",true)]
	[MethodDefAttribute("UserWizardConfirm",MethodType_Enum.Method,MethodVisibilityType_Enum.Private,"'U_WizardConfirm'",true)]
	[MethodDefAttribute("PopOverClearComponent",MethodType_Enum.EventType,MethodVisibilityType_Enum.ProtectedOverride,"PopOver_UC.ClearComponent",true)]
	[MethodDefAttribute("ConfirmYes",MethodType_Enum.EventType,MethodVisibilityType_Enum.Public,"'ConfirmYes'",true)]
	[MethodDefAttribute("RefreshPage",MethodType_Enum.Method,MethodVisibilityType_Enum.Private,"'U_RefreshPage'",false)]
	[MethodDefAttribute("ConfirmDialogOK",MethodType_Enum.EventType,MethodVisibilityType_Enum.Public,"K2BT_ConfirmDialog.OnOKClicked",true)]
	[MethodDefAttribute("OpenPage",MethodType_Enum.Method,MethodVisibilityType_Enum.Private,"'U_OpenPage'",false)]
	[MethodDefAttribute("StartPage",MethodType_Enum.Method,MethodVisibilityType_Enum.Private,"'U_StartPage'",false)]
	[MethodDefAttribute("ConfirmDialogCancel",MethodType_Enum.EventType,MethodVisibilityType_Enum.Public,"K2BT_ConfirmDialog.OnCancelClicked",true)]
	[VariableDefAttribute("ModalEventProgramName",VariableVisibilityType_Enum.GeneratedQuestionMark,"ModalEventProgramName",true)]
	[MethodDefAttribute("Refresh",MethodType_Enum.EventType,MethodVisibilityType_Enum.ProtectedOverride,"Refresh",false)]
	[MethodDefAttribute("ConfirmNo",MethodType_Enum.EventType,MethodVisibilityType_Enum.Public,"'ConfirmNo'",true)]
	[MethodDefAttribute("Start",MethodType_Enum.EventType,MethodVisibilityType_Enum.ProtectedOverride,"Start",false)]
	[MethodDefAttribute("ModalWindowCloseEvent",MethodType_Enum.EventType,MethodVisibilityType_Enum.ProtectedOverride,"K2BT_ModalWindow.OnClose",true)]
	[NodeDefinitionAttribute("WebForm",false,"LanviRa.Resources.Icons, WebPanel",typeof(Icons),InternalNameVisible=false,CaptionProperties="Title")]
	[VariableDefAttribute("ConfirmMessage",VariableVisibilityType_Enum.GeneratedQuestionMark,"ConfirmMessage",true)]
	[ControlDefAttribute("PopOverSection",ControlType_Enum.CustomControl,ControlVisibilityType_Enum.GeneratedQuestionMark,"PopOver_Section",true)]
	[ControlDefAttribute("PopOverUserControlName",ControlType_Enum.CustomControl,ControlVisibilityType_Enum.GeneratedQuestionMark,"PopOver_UC",true)]
	[ControlDefAttribute("PopOverWebComponent",ControlType_Enum.CustomControl,ControlVisibilityType_Enum.GeneratedQuestionMark,"PopOver_WC",true)]
	[ControlDefAttribute("Table_LineSeparator_ContextHelp_Container",ControlType_Enum.CustomControl,ControlVisibilityType_Enum.GeneratedQuestionMark,"Table_LineSeparator_ContextHelp_Container",true)]
	[ControlDefAttribute("ConditionalConfirmDialog",ControlType_Enum.CustomControl,ControlVisibilityType_Enum.GeneratedQuestionMark,"K2BT_ConfirmDialog",true)]
	[ControlDefAttribute("LineSeparatorUserControl",ControlType_Enum.CustomControl,ControlVisibilityType_Enum.GeneratedQuestionMark,"LineSeparatorUserControl",true)]
	[ControlDefAttribute("ContextHelpUserControl",ControlType_Enum.CustomControl,ControlVisibilityType_Enum.GeneratedQuestionMark,"ContextHelpUserControl",true)]
	[ControlDefAttribute("ModalWindow",ControlType_Enum.CustomControl,ControlVisibilityType_Enum.GeneratedQuestionMark,"K2BT_ModalWindow",true)]
	[ControlDefAttribute("ModalWebComponent",ControlType_Enum.CustomControl,ControlVisibilityType_Enum.GeneratedQuestionMark,"K2BT_ModalWindowComponent",true)]
	[VariableDefAttribute("ServerNowVariable",VariableVisibilityType_Enum.GeneratedQuestionMark,"ServerNowVariable",true)]
	[VariableDefAttribute("WizardData",VariableVisibilityType_Enum.GeneratedQuestionMark,"WizardData",true)]
	[VariableDefAttribute("ServerDateVariable",VariableVisibilityType_Enum.GeneratedQuestionMark,"ServerDateVariable",true)]
	[VariableDefAttribute("GridState",VariableVisibilityType_Enum.Public,"GridState",true)]
	[VariableDefAttribute("GridStateFilterValue",VariableVisibilityType_Enum.GeneratedQuestionMark,"GridStateFilterValue",true)]
	[VariableDefAttribute("StepCompleted",VariableVisibilityType_Enum.GeneratedQuestionMark,"WizardStepCompleted",true)]
	[VariableDefAttribute("SavedGridView",VariableVisibilityType_Enum.GeneratedQuestionMark,"SavedGridView",true)]
	[VariableDefAttribute("ActivityLogProperties")]
	[VariableDefAttribute("WizardItemIndex",VariableVisibilityType_Enum.GeneratedQuestionMark,"WizardItemIndex",true)]
	[VariableDefAttribute("WizardMainSDT",VariableVisibilityType_Enum.GeneratedQuestionMark,"WizardMainSDT",true)]
	[VariableDefAttribute("WizardItemInCollection",VariableVisibilityType_Enum.GeneratedQuestionMark,"WizardItemInCollection",true)]
	[VariableDefAttribute("GridStateKey",VariableVisibilityType_Enum.GeneratedQuestionMark,"GridStateKey",true)]
	[VariableDefAttribute("LineSeparatorControlsListItem",VariableVisibilityType_Enum.GeneratedQuestionMark,"LineSeparatorControlsListItem",true)]
	[VariableDefAttribute("HttpRequest",VariableVisibilityType_Enum.GeneratedQuestionMark,"HttpRequest",false)]
	[VariableDefAttribute("LineSeparatorControlsList",VariableVisibilityType_Enum.Public,"LineSeparatorControlsList",true)]
	[VariableDefAttribute("ContextualHelpControlsList",VariableVisibilityType_Enum.Public,"ControlsList",true)]
	[VariableDefAttribute("ContextualHelpControlsListItem",VariableVisibilityType_Enum.GeneratedQuestionMark,"ControlsListItem",true)]
	[VariableDefAttribute("MultiRowCurrentIndex",VariableVisibilityType_Enum.Public,"MultiRowCurrentIndex",true)]
	[VariableDefAttribute("TrnContext",VariableVisibilityType_Enum.GeneratedQuestionMark,"TrnContext",false)]
	[VariableDefAttribute("TrnContextAtt",VariableVisibilityType_Enum.GeneratedQuestionMark,"TrnContextAtt",false)]
	[VariableDefAttribute("Message",VariableVisibilityType_Enum.GeneratedQuestionMark,"Message",false)]
	[VariableDefAttribute("InCollection",VariableVisibilityType_Enum.Public,"InCollection",true)]
	[VariableDefAttribute("Window",VariableVisibilityType_Enum.GeneratedQuestionMark,"Window",false)]
	[VariableDefAttribute("ActivityLogProperty")]
	[VariableDefAttribute("ConfirmationRequired",VariableVisibilityType_Enum.GeneratedQuestionMark,"ConfirmationRequired",true)]
	[VariableDefAttribute("ActivityListItem",VariableVisibilityType_Enum.Public,"ActivityListItem",true)]
	[VariableDefAttribute("ConfirmationSubId",VariableVisibilityType_Enum.Public,"ConfirmationSubId",true)]
	[VariableDefAttribute("SelectedByDefault",VariableVisibilityType_Enum.GeneratedQuestionMark,"GridColumnSelectedByDefault",true)]
	[VariableDefAttribute("GridColumn",VariableVisibilityType_Enum.GeneratedQuestionMark,"GridColumn",true)]
	[VariableDefAttribute("ActivityList",VariableVisibilityType_Enum.Public,"ActivityList",true)]
	[VariableDefAttribute("ModalWindowOrigin",VariableVisibilityType_Enum.GeneratedQuestionMark,"ModalWindowOrigin",true)]
	[VariableDefAttribute("ModalEventReturnValues",VariableVisibilityType_Enum.GeneratedQuestionMark,"ModalEventReturnValues",true)]
	[VariableDefAttribute("MultipleFilterItem",VariableVisibilityType_Enum.GeneratedQuestionMark,"MultipleFilterItem_{InternalName}",true)]
	[VariableDefAttribute("K2BFilterValuesSDT",VariableVisibilityType_Enum.GeneratedQuestionMark,"K2BFilterValuesSDT_{InternalName}",true)]
	[VariableDefAttribute("K2BFilterValuesSDTItem",VariableVisibilityType_Enum.GeneratedQuestionMark,"K2BFilterValuesSDTItem_{InternalName}",true)]
	[VariableDefAttribute("ColumnTitle",VariableVisibilityType_Enum.GeneratedQuestionMark,"ColumnTitle",true)]
	[VariableDefAttribute("PopOverControlsSDT",VariableVisibilityType_Enum.GeneratedQuestionMark,"PopOverControls",true)]
	[VariableDefAttribute("PopOverControlsSDTItem",VariableVisibilityType_Enum.GeneratedQuestionMark,"PopOverControlsItem",true)]
	[VariableDefAttribute("Session")]
	[VariableDefAttribute("Guid")]
	[VariableDefAttribute("OutFile")]
	[VariableDefAttribute("PopOverSelectedUrl",VariableVisibilityType_Enum.GeneratedQuestionMark,"PopOverSelectedUrl",true)]
	[VariableDefAttribute("CurrentColumn",VariableVisibilityType_Enum.GeneratedQuestionMark,"CurrentColumn",true)]
	[VariableDefAttribute("AttributeName",VariableVisibilityType_Enum.GeneratedQuestionMark,"AttributeName",true)]
	[VariableDefAttribute("GridConfiguration",VariableVisibilityType_Enum.GeneratedQuestionMark,"GridConfiguration",true)]
	[VariableDefAttribute("FoundColumn",VariableVisibilityType_Enum.GeneratedQuestionMark,"FoundColumn",true)]
	[VariableDefAttribute("GridColumns",VariableVisibilityType_Enum.GeneratedQuestionMark,"GridColumns",true)]
	public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IVariablesDefinitionGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, LayoutNodes.IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
	{
		// Emits rows-per-page setup for every grid that pages and lets the user change the page
		// size: load a saved value, fall back to the design-time value if nothing was loaded, then
		// copy the result into the settings variable. For example, with design RowsPerPage 10, the
		// fallback block reads "If not &<loaded-var>", "&<rows-var> = 10", "EndIf".
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AppendInitializeGridRowsPerPageCode(StringBuilder sb)
		{
			foreach (BaseGridNode gridNode in SelectGrids())
			{
				// A grid without paging, or with a fixed page size, gets no code at all, so its
				// rows stay at whatever other code sets.
				if (!gridNode.Paging || !gridNode.UserCanChangeRowsPerPage)
				{
					continue;
				}
				// The grid's friendly name is written as a quoted literal, while the three grid
				// variables are passed with "&" so the call can fill the rows value and the loaded
				// flag.
				AppendLine(sb, "K2BLoadRowsPerPage.Call(&PgmName, !\"" + gridNode.GetFriendlyNameAttribute("Grid") + "\", &" + gridNode["RowsPerPage"] + ", &" + gridNode["RowsPerPageLoaded"] + ")");
				AppendLine(sb, "If not &" + gridNode["RowsPerPageLoaded"]);
				// The literal comes from the design-time RowsPerPage property, not from a
				// variable, and is used only when no saved value was loaded.
				AppendLine(sb, String.Format("&{0} = {1}", gridNode["RowsPerPage"], gridNode.RowsPerPage));
				AppendLine(sb, "EndIf");
				// Runs after the fallback block, so the settings variable receives the effective
				// value whether it was loaded or defaulted.
				AppendLine(sb, "&" + gridNode["GridSettingsRowsPerPage"] + " = &" + gridNode["RowsPerPage"]);
				// Only grids with a base table or an SDT get their Rows property set from the
				// variable; other grid types keep just the variables.
				if ((gridNode.GridType == BaseGridNode.GridType_Enum.WithBaseTable) || (gridNode.GridType == BaseGridNode.GridType_Enum.SDTGrid))
				{
					AppendLine(sb, gridNode.GetFriendlyNameAttribute("Grid") + ".Rows = &" + gridNode["RowsPerPage"]);
				}
			}
		}
		
		// Line separator start code is produced only for the GxWeb generator; every other
		// generator gets nothing from this method.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AppendLineSeparatorUserControlStartCode(StringBuilder sb)
		{
			if (WebFormGenerator == WebFormGenerators_Enum.GxWeb)
			{
				// The "//" query matches LineSeparator nodes anywhere in the tree, not just under
				// this node.
				foreach (LineSeparatorNode lineSeparatorNode in SelectElements("//LineSeparator"))
				{
					GenerateStartCodeForLineSeparather(lineSeparatorNode, sb);
				}
			}
		}
		
		// Adds a "Do" call to the SDT load subroutine of each Attributes node below this node,
		// using a relative ".//" query.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void CodeUpdateAttributesSDTRoutines(StringBuilder sbRefresh)
		{
			foreach (AttributesNode attributeNode in SelectElements(".//Attributes"))
			{
				// Both conditions are required: a node without an SDT or without LoadSDTOnRefresh
				// set is skipped.
				if ((attributeNode.SDT != null) && attributeNode.LoadSDTOnRefresh)
				{
					AppendLine(sbRefresh, "Do " + attributeNode.GetSubroutineName("UserSDTLoad"));
				}
			}
		}
		
		// Adds Refresh code for one grid, and only if it is an SDT grid flagged to reload its SDT
		// on refresh; any other grid leaves the buffer untouched.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AppendRefreshCodeForGridsBasedOnSDT(StringBuilder sbRefresh, BaseGridNode baseGridNode)
		{
			if ((baseGridNode.GridType != BaseGridNode.GridType_Enum.SDTGrid) || !baseGridNode.LoadSDTOnRefresh)
			{
				return;
			}
			// The blank line separates this grid's block from whatever was appended before it.
			sbRefresh.AppendLine();
			AppendLine(sbRefresh, "Do " + baseGridNode.GetSubroutineName("UserSDTLoad"));
			// The extra refresh invocation is written here only for a linked grid with a custom
			// SDT procedure, and only when IssueGridSdtRefreshCalls returns false for that grid.
			if (IsLinkedGridWithCustomGridUserSdtProc(baseGridNode) && !baseGridNode.IssueGridSdtRefreshCalls())
			{
				AppendRefreshInvocationCode(baseGridNode, sbRefresh);
			}
		}
		
		// Builds the parameter text for a declared method by matching its Name. For
		// TransactionConfirmedGlobalEvent the result is two "&"-prefixed variables joined by ", ",
		// for example "&ModalEventProgramName, &ModalEventReturnValues" when GetVariableName
		// returns the names declared above. Every other method name returns null.
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetMethodParameters(MethodDefAttribute method)
		{
			var methodName = (string) method.Name;
			switch (methodName)
			{
				case "TransactionConfirmedGlobalEvent":
				{
					return "&" + GetVariableName("ModalEventProgramName") + ", &" + GetVariableName("ModalEventReturnValues");
				}
				case "ModalCancelledGlobalEvent":
				{
					return "&" + GetVariableName("ModalEventProgramName");
				}
			}
			return null;
		}
		
		// Returns false for every method, whatever is passed in.
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool KeepUserParameters(MethodDefAttribute method)
		{
			return false;
		}
		
		// Wizard start code is generated only when a WizardMain node exists; otherwise the buffer
		// is left unchanged.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AppendWizardMainStartCode(StringBuilder sb)
		{
			WizardMainNode wizardNode = GetWizardMainNode();
			if (wizardNode != null)
			{
				GenerateWizardMainStartCode(wizardNode, sb);
			}
		}

		// Counts every WizardMain element in the whole tree. GetWizardMainNode returns at most one
		// of them, so this count is the only way here to see how many exist.
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal int GetWizardNodesQuantity()
		{
			return this.SelectElements("//WizardMain").Count();
		}
		
		// Yields null when no WizardMain element exists, or when the element found is not a
		// WizardMainNode, because the "as" cast returns null instead of throwing.
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal WizardMainNode GetWizardMainNode()
		{
			return this.SelectSingleElement("//WizardMain") as WizardMainNode;
		}
	}
}
