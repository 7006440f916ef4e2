/*
 * Emits generated event-code text into caller-supplied StringBuilders for a web form node that is
 * declared through a long list of method, variable and control definition attributes. One method
 * writes a transaction-context setup block for each select grid whose filters need contextual
 * default code. The other writes one visibility-update subroutine call per action group that is
 * not inside a grid, and does so only when the form is built by the select web form generator.
 * Neither method keeps state of its own: both read the node tree and properties and only append
 * text.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;

using Jalnora.Architecture.Common.Collections;
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Common.Framework.ObjectTypes;
using Jalnora.Common.Framework.Packaging;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Entities;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Parts.Web;
using Jalnora.Genexus.Common.Parts.UIControls;
using Jalnora.Genexus.Common.Properties;
using Jalnora.Common.Diagnostics;
using Jalnora.Genexus.Common.WebStyles;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Conventions;


using Jalnora.Udm.Framework;
using Jalnora.Udm.Framework.Models;
using Jalnora.Architecture.Common.Events;
using Jalnora.Common.Helpers;
using Jalnora.Common.Helpers.IO;
using Jalnora.SELDAZO.Common.ActivityGroup;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Packaging;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.Udm.Framework.References;
using LanviRa.Utils;
using MethodDefAttribute = Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute;
using MethodType_Enum = Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum;
using MethodVisibilityType_Enum = Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each definition attribute pairs a logical name with the name used in generated code, and the
	// two can differ, as with "StepCompleted" becoming "WizardStepCompleted" or
	// "ContextualHelpControlsList" becoming "ControlsList". Some generated names carry an
	// "{InternalName}" placeholder, such as "SELDAZOFilterValuesSDT_{InternalName}". Renaming the
	// generated name here changes what emitted code refers to. Several attributes give only a
	// logical name, such as "OutFile", "Guid" and "Session".
	[MethodDef("ConfirmDialogCancel", MethodType_Enum.Regular, MethodVisibilityType_Enum.Private, "K2BT_ConfirmDialog.OnCancelClicked", true)]
	[MethodDef("ConfirmNo", MethodType_Enum.Regular, MethodVisibilityType_Enum.Private, "'ConfirmNo'", true)]
	[MethodDef("RefreshPage", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'U_RefreshPage'", false)]
	[MethodDef("ConfirmDialogOK", MethodType_Enum.Regular, MethodVisibilityType_Enum.Private, "K2BT_ConfirmDialog.OnOKClicked", true)]
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.Regular, MethodVisibilityType_Enum.Private, "GlobalEvents.SELDAZO_WizardConfirm", true)]
	[MethodDef("UserWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'U_WizardConfirm'", true)]
	[MethodDef("ConfirmYes", MethodType_Enum.Regular, MethodVisibilityType_Enum.Private, "'ConfirmYes'", true)]
	[MethodDef("PopOverClearComponent", MethodType_Enum.Regular, MethodVisibilityType_Enum.ContextualDefaults, "PopOver_UC.ClearComponent", true)]
	[MethodDef("PopOverActivateComponent", MethodType_Enum.Regular, MethodVisibilityType_Enum.ContextualDefaults, "PopOver_UC.ActivateComponent", true)]
	[MethodDef("ModalWindowCloseEvent", MethodType_Enum.Regular, MethodVisibilityType_Enum.ContextualDefaults, "K2BT_ModalWindow.OnClose", true)]
	[MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.Regular, MethodVisibilityType_Enum.ContextualDefaults, "GlobalEvents.K2BT_ModalConfirmed", true)]
	[MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.Regular, MethodVisibilityType_Enum.ContextualDefaults, "GlobalEvents.K2BT_ModalCancelled", true)]
	[VariableDefAttribute("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.ContextualDefaults, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
	[VariableDefAttribute("MultipleFilterItem", VariableVisibilityType_Enum.ContextualDefaults, "MultipleFilterItem_{InternalName}", true)]
	[VariableDefAttribute("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.ContextualDefaults, "SELDAZOFilterValuesSDT_{InternalName}", true)]
	[VariableDefAttribute("ModalWindowOrigin", VariableVisibilityType_Enum.ContextualDefaults, "ModalWindowOrigin", true)]
	[VariableDefAttribute("ModalEventReturnValues", VariableVisibilityType_Enum.ContextualDefaults, "ModalEventReturnValues", true)]
	[VariableDefAttribute("ModalEventProgramName", VariableVisibilityType_Enum.ContextualDefaults, "ModalEventProgramName", true)]
	[ControlDef("PopOverWebComponent", ControlType_Enum.Undefined, ControlVisibilityType_Enum.Undefined, "PopOver_WC", true)]
	[ControlDef("PopOverUserControlName", ControlType_Enum.Undefined, ControlVisibilityType_Enum.Undefined, "PopOver_UC", true)]
	[ControlDef("ModalWindow", ControlType_Enum.Undefined, ControlVisibilityType_Enum.Undefined, "K2BT_ModalWindow", true)]
	[ControlDef("ModalWebComponent", ControlType_Enum.Undefined, ControlVisibilityType_Enum.Undefined, "K2BT_ModalWindowComponent", true)]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.Undefined, ControlVisibilityType_Enum.Undefined, "LineSeparatorUserControl", true)]
	[ControlDef("ConditionalConfirmDialog", ControlType_Enum.Undefined, ControlVisibilityType_Enum.Undefined, "K2BT_ConfirmDialog", true)]
	[ControlDef("ContextHelpUserControl", ControlType_Enum.Undefined, ControlVisibilityType_Enum.Undefined, "ContextHelpUserControl", true)]
	[ControlDef("PopOverSection", ControlType_Enum.Undefined, ControlVisibilityType_Enum.Undefined, "PopOver_Section", true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Undefined, ControlVisibilityType_Enum.Undefined, "Table_LineSeparator_ContextHelp_Container", true)]
	[MethodDef("Refresh", MethodType_Enum.Regular, MethodVisibilityType_Enum.ContextualDefaults, "Refresh", false)]
	[MethodDef("OpenPage", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'U_OpenPage'", false)]
	[MethodDef("Start", MethodType_Enum.Regular, MethodVisibilityType_Enum.ContextualDefaults, "Start", false)]
	[MethodDefAttribute("StartPage", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'U_StartPage'", false)]
	[VariableDefAttribute("WizardItemIndex", VariableVisibilityType_Enum.ContextualDefaults, "WizardItemIndex", true)]
	[VariableDefAttribute("WizardItemInCollection", VariableVisibilityType_Enum.ContextualDefaults, "WizardItemInCollection", true)]
	[VariableDefAttribute("SavedGridView", VariableVisibilityType_Enum.ContextualDefaults, "SavedGridView", true)]
	[VariableDefAttribute("AttributeName", VariableVisibilityType_Enum.ContextualDefaults, "AttributeName", true)]
	[VariableDefAttribute("WizardMainSDT", VariableVisibilityType_Enum.ContextualDefaults, "WizardMainSDT", true)]
	[VariableDefAttribute("GridStateFilterValue", VariableVisibilityType_Enum.ContextualDefaults, "GridStateFilterValue", true)]
	[VariableDefAttribute("PopOverControlsSDT", VariableVisibilityType_Enum.ContextualDefaults, "PopOverControls", true)]
	[VariableDefAttribute("PopOverControlsSDTItem", VariableVisibilityType_Enum.ContextualDefaults, "PopOverControlsItem", true)]
	[VariableDefAttribute("OutFile")]
	[VariableDefAttribute("GridConfiguration", VariableVisibilityType_Enum.ContextualDefaults, "GridConfiguration", true)]
	[VariableDefAttribute("CurrentColumn", VariableVisibilityType_Enum.ContextualDefaults, "CurrentColumn", true)]
	[VariableDefAttribute("GridColumns", VariableVisibilityType_Enum.ContextualDefaults, "GridColumns", true)]
	[VariableDefAttribute("PopOverSelectedUrl", VariableVisibilityType_Enum.ContextualDefaults, "PopOverSelectedUrl", true)]
	[VariableDefAttribute("FoundColumn", VariableVisibilityType_Enum.ContextualDefaults, "FoundColumn", true)]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.Private, "ActivityList", true)]
	[VariableDefAttribute("Guid")]
	[VariableDefAttribute("Window", VariableVisibilityType_Enum.ContextualDefaults, "Window", false)]
	[VariableDefAttribute("ConfirmMessage", VariableVisibilityType_Enum.ContextualDefaults, "ConfirmMessage", true)]
	[VariableDefAttribute("TrnContext", VariableVisibilityType_Enum.ContextualDefaults, "TrnContext", false)]
	[VariableDefAttribute("TrnContextAtt", VariableVisibilityType_Enum.ContextualDefaults, "TrnContextAtt", false)]
	[VariableDef("Message", VariableVisibilityType_Enum.ContextualDefaults, "Message", false)]
	[VariableDef("GridState", VariableVisibilityType_Enum.Private, "GridState", true)]
	[VariableDefAttribute("GridStateKey", VariableVisibilityType_Enum.ContextualDefaults, "GridStateKey", true)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.ContextualDefaults, "LineSeparatorControlsListItem", true)]
    [NodeDefinition("WebForm", false, "WebPanel", InternalNameVisible = false, CaptionProperties = "Title")]
	[VariableDefAttribute("InCollection", VariableVisibilityType_Enum.Private, "InCollection", true)]
	[VariableDefAttribute("MultiRowCurrentIndex", VariableVisibilityType_Enum.Private, "MultiRowCurrentIndex", true)]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.ContextualDefaults, "ConfirmationRequired", true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.ContextualDefaults, "WizardData", true)]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.ContextualDefaults, "WizardStepCompleted", true)]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Private, "LineSeparatorControlsList", true)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.ContextualDefaults, "ControlsListItem", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.ContextualDefaults, "GridColumn", true)]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.ContextualDefaults, "ColumnTitle", true)]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.ContextualDefaults, "GridColumnSelectedByDefault", true)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Private, "ConfirmationSubId", true)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.Private, "ActivityListItem", true)]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Private, "ControlsList", true)]
	[VariableDef("HttpRequest")]
	[VariableDef("Session")]
	[VariableDef("ActivityLogProperty")]
	[VariableDef("ActivityLogProperties")]
    [VariableDefAttribute("ServerNowVariable", VariableVisibilityType_Enum.ContextualDefaults, "ServerNowVariable", true)]
    [VariableDefAttribute("ServerDateVariable", VariableVisibilityType_Enum.ContextualDefaults, "ServerDateVariable", true)]
	public partial class WebFormNode : BaseDesignerRootNode, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IVariablesDefinitionGenerator, IVariablesGenerator, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
	{
		// NoInlining keeps this method as its own frame in stack traces. The method appends
		// nothing when SelectGrids yields no grids or when no grid's filters need code, so callers
		// can pass any builder without checking first.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void InitializeContextualDefaults(StringBuilder sb)
		{
			// Each qualifying grid gets its own self-contained block. For a grid with ID "Grid1",
			// the block starts with a blank line and "// Set context for transaction Grid1" and
			// ends with SELDAZOSetTrnContextByName(!"Grid1", &TrnContext).
			foreach (BaseGridNode selectGrid in SelectGrids())
			{
				// ContextualDefault.CodeRequired decides from the grid's full filter list whether
				// any setup text is needed. When it returns false, the grid is skipped entirely,
				// including the blank line and the header comment.
				if (!ContextualDefault.CodeRequired(selectGrid.GetAllFilters()))
				{
					continue;
				}
				// The leading blank line separates this block from whatever the builder already
				// holds, including a previous grid's block.
				sb.AppendLine();
				sb.AppendLine("// Set context for transaction " + selectGrid.ID);
				// The context variable is re-created for every grid. Without this, assignments
				// written for one grid's filters would still be set when the next grid's context
				// is stored.
				sb.AppendLine(StandardVariables.TrnContext.Name + " = new()");
				// The caller URL is rebuilt in generated code from the request's script name, a
				// "?" literal and the query string. The literal is emitted with a leading "!", in
				// the same way as the grid ID literal below.
				sb.AppendLine(StandardVariables.TrnContext.Name + ".CallerUrl = " + StandardVariables.HttpRequest.Name + ".ScriptName + !\"?\" + " + StandardVariables.HttpRequest.Name + ".QueryString");
				// The return mode is fixed to the caller-object value for every grid. Only the
				// filter-specific assignments vary between grids.
				sb.AppendLine(StandardVariables.TrnContext.Name + ".ReturnMode = SELDAZOTrnReturnMode.CallerObject");
				// Filter-specific assignments come from ContextualDefault using the knowledge-base
				// model. This call must stay between the new() line and the
				// SELDAZOSetTrnContextByName call, so the values are on the context before it is
				// stored under the grid ID.
				ContextualDefault.InitializeTrnContext(selectGrid.GetAllFilters(), KBModel, sb);
				// The grid ID is written as a literal, so the stored context is keyed by exactly
				// the string in selectGrid.ID. Any quote inside the ID would land unescaped in the
				// emitted code.
				sb.AppendLine("SELDAZOSetTrnContextByName(!\"" + selectGrid.ID + "\", &TrnContext)");
			}
		}
		

		// NoInlining keeps this method as its own frame in stack traces. It appends to the
		// refresh-event builder it is given, and it appends nothing when the condition below fails
		// or no action group qualifies.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AppendActionGroupVisibilityUpdates(StringBuilder sbRefresh)
		{
			// Forms built by any other WebFormGenerator value get no visibility-update calls from
			// this method.
			if (WebFormGenerator == WebFormGenerators_Enum.SelectWebForm)
			{
				// The ".//ActionGroup" selection reaches action groups at any depth under this
				// node. Groups nested inside any BaseGridNode are filtered out, so only groups
				// outside grids get a call here. Calls are emitted in the order SelectElements
				// returns the groups.
				foreach (ActionGroupNode actionGroup in SelectElements<ActionGroupNode>(".//ActionGroup").Where((ActionGroupNode g) => !g.IsInsideParentType<BaseGridNode>()))
				{
					// Each emitted line is a "Do" call to the subroutine name the action group
					// derives from "UpdateVisibility". The target subroutine's name therefore
					// depends entirely on ActionGroupNode.GetMethodName, and a change there
					// changes the calls emitted here.
					sbRefresh.AppendLine("Do " + actionGroup.GetMethodName("UpdateVisibility"));
				}
			}
		}
	}
}
