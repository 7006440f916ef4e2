/*
 * Builds the text of the form's generated Refresh event as part of the root designer node for a
 * web form. GenerateRefreshEvent checks the root form with ShouldGenerateStartCode and then
 * follows one of two sequences: a full start sequence or a lighter refresh sequence. Each sequence
 * appends form-level helper output and per-grid output for every grid returned by SelectGrids.
 * Every helper writes into the same StringBuilder, so the order of calls is the order of lines in
 * the generated event. The class attributes declare the controls, methods and variables the node
 * contributes to the generated object, and later calls such as GetMethodName("StartPage") refer to
 * them by name.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Xml.XPath;
using Jalnora.Architecture.Common.Collections;
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Architecture.Common.Entities;
using Jalnora.Architecture.Common.Helpers;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Packaging;
using Jalnora.Architecture.Common.Services;
using Jalnora.Architecture.Common.Services.Commands;
using Jalnora.Common.Diagnostics;
using Jalnora.Common.Helpers;
using Jalnora.Common.Helpers.IO;
using Jalnora.Common.Helpers.Structure;
using Jalnora.Common.Packaging;
using Jalnora.Common.Properties;
using Jalnora.Common.Services;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Link;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Objects.WebPanel;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Entities.DataAccess;
using Jalnora.SELDAZO.Common.Exceptions;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.Common.Model;
using Jalnora.SELDAZO.Common.Model.Structures;
using Jalnora.SELDAZO.Common.Utils;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Common.Entities;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.Packages.Editors.DesignTime.SimpleEditor;
using Jalnora.SELDAZO.Packages.Editors.Model;
using Jalnora.SELDAZO.Packages.Editors.Model.WebPanelObj;
using Jalnora.SELDAZO.Packages.Editors.UI.Controls.Editors.ContextualHelp;
using Jalnora.SELDAZO.Packages.Editors.UI.Resources;
using Jalnora.SELDAZO.Packages.Editors.UI.Tabs.WebPanelBuilder;
using Jalnora.SELDAZO.Packages.Editors.UI.Tabs.WebPanelBuilder.WebControls;
using Jalnora.SELDAZO.Packages.Editors.UI.Tabs.WebPanelBuilder.WebControls.Layout;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Rules;
using LanviRa.Utils;
using LanviRa.Utils.UI.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each ControlDef, MethodDef and VariableDef pairs a logical name used in this code with a
	// name written into generated code. Some VariableDef names carry an {InternalName} token
	// instead of a fixed name. Method names passed to GetMethodName below, such as StartPage and
	// RefreshPage, are among the MethodDef names listed here.
	[NodeDefinition("WebForm",false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons), InternalNameVisible=false, CaptionProperties="Title")]
	[ControlDef("PopOverUserControlName",(ControlType_Enum)0,(ControlVisibilityType_Enum)0,"PopOver_UC",true)]
	[ControlDef("PopOverWebComponent",(ControlType_Enum)0,(ControlVisibilityType_Enum)0,"PopOver_WC",true)]
	[ControlDef("PopOverSection",(ControlType_Enum)0,(ControlVisibilityType_Enum)0,"PopOver_Section",true)]
	[ControlDef("ModalWebComponent",(ControlType_Enum)0,(ControlVisibilityType_Enum)0,"K2BT_ModalWindowComponent",true)]
	[ControlDef("ModalWindow",(ControlType_Enum)0,(ControlVisibilityType_Enum)0,"K2BT_ModalWindow",true)]
	[ControlDef("LineSeparatorUserControl",(ControlType_Enum)0,(ControlVisibilityType_Enum)0,"LineSeparatorUserControl",true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container",(ControlType_Enum)0,(ControlVisibilityType_Enum)0,"Table_LineSeparator_ContextHelp_Container",true)]
	[ControlDef("ContextHelpUserControl",(ControlType_Enum)0,(ControlVisibilityType_Enum)0,"ContextHelpUserControl",true)]
	[ControlDef("ConditionalConfirmDialog",(ControlType_Enum)0,(ControlVisibilityType_Enum)0,"K2BT_ConfirmDialog",true)]
	[MethodDef("RefreshPage",(MethodType_Enum)1,(MethodVisibilityType_Enum)1,"'U_RefreshPage'",false)]
	[MethodDef("OpenPage",(MethodType_Enum)1,(MethodVisibilityType_Enum)1,"'U_OpenPage'",false)]
	[MethodDef("StartPage",(MethodType_Enum)1,(MethodVisibilityType_Enum)1,"'U_StartPage'",false)]
	[MethodDef("ModalWindowCloseEvent",(MethodType_Enum)0,(MethodVisibilityType_Enum)3,"K2BT_ModalWindow.OnClose",true)]
	[MethodDef("PopOverActivateComponent",(MethodType_Enum)0,(MethodVisibilityType_Enum)3,"PopOver_UC.ActivateComponent",true)]
	[MethodDef("PopOverClearComponent",(MethodType_Enum)0,(MethodVisibilityType_Enum)3,"PopOver_UC.ClearComponent",true)]
	[MethodDef("Refresh",(MethodType_Enum)0,(MethodVisibilityType_Enum)3,"Refresh",false)]
	[MethodDef("Start",(MethodType_Enum)0,(MethodVisibilityType_Enum)3,"Start",false)]
	[MethodDef("ConfirmDialogOK",(MethodType_Enum)0,(MethodVisibilityType_Enum)0,"K2BT_ConfirmDialog.OnOKClicked",true)]
	[MethodDef("ConfirmDialogCancel",(MethodType_Enum)0,(MethodVisibilityType_Enum)0,"K2BT_ConfirmDialog.OnCancelClicked",true)]
	[MethodDef("ModalCancelledGlobalEvent",(MethodType_Enum)0,(MethodVisibilityType_Enum)3,"GlobalEvents.K2BT_ModalCancelled",true)]
	[MethodDef("TransactionConfirmedGlobalEvent",(MethodType_Enum)0,(MethodVisibilityType_Enum)3,"GlobalEvents.K2BT_ModalConfirmed",true)]
	[MethodDef("GlobalWizardConfirm",(MethodType_Enum)0,(MethodVisibilityType_Enum)0,"GlobalEvents.SELDAZO_WizardConfirm",true)]
	[MethodDef("UserWizardConfirm",(MethodType_Enum)1,(MethodVisibilityType_Enum)1,"'U_WizardConfirm'",true)]
	[MethodDef("ConfirmYes",(MethodType_Enum)0,(MethodVisibilityType_Enum)0,"'ConfirmYes'",true)]
	[MethodDef("ConfirmNo",(MethodType_Enum)0,(MethodVisibilityType_Enum)0,"'ConfirmNo'",true)]
	[VariableDef("ActivityLogProperty")]
	[VariableDef("ActivityLogProperties")]
	[VariableDef("Session")]
	[VariableDef("OutFile")]
	[VariableDef("Guid")]
	[VariableDef("ModalEventReturnValues",(VariableVisibilityType_Enum)2,"ModalEventReturnValues",true)]
	[VariableDef("ModalEventProgramName",(VariableVisibilityType_Enum)2,"ModalEventProgramName",true)]
	[VariableDef("WizardMainSDT",(VariableVisibilityType_Enum)2,"WizardMainSDT",true)]
	[VariableDef("WizardItemIndex",(VariableVisibilityType_Enum)2,"WizardItemIndex",true)]
	[VariableDef("WizardItemInCollection",(VariableVisibilityType_Enum)2,"WizardItemInCollection",true)]
	[VariableDef("StepCompleted",(VariableVisibilityType_Enum)2,"WizardStepCompleted",true)]
	[VariableDef("ContextualHelpControlsList",(VariableVisibilityType_Enum)0,"ControlsList",true)]
	[VariableDef("ContextualHelpControlsListItem",(VariableVisibilityType_Enum)2,"ControlsListItem",true)]
	[VariableDef("ConfirmationRequired",(VariableVisibilityType_Enum)2,"ConfirmationRequired",true)]
	[VariableDef("ConfirmMessage",(VariableVisibilityType_Enum)2,"ConfirmMessage",true)]
	[VariableDef("ConfirmationSubId",(VariableVisibilityType_Enum)0,"ConfirmationSubId",true)]
	[VariableDef("MultiRowCurrentIndex",(VariableVisibilityType_Enum)0,"MultiRowCurrentIndex",true)]
	[VariableDef("ActivityList",(VariableVisibilityType_Enum)0,"ActivityList",true)]
	[VariableDef("ActivityListItem",(VariableVisibilityType_Enum)0,"ActivityListItem",true)]
	[VariableDef("InCollection",(VariableVisibilityType_Enum)0,"InCollection",true)]
	[VariableDef("Window",(VariableVisibilityType_Enum)2,"Window",false)]
	[VariableDef("Message",(VariableVisibilityType_Enum)2,"Message",false)]
	[VariableDef("ModalWindowOrigin",(VariableVisibilityType_Enum)2,"ModalWindowOrigin",true)]
	[VariableDef("LineSeparatorControlsList",(VariableVisibilityType_Enum)0,"LineSeparatorControlsList",true)]
	[VariableDef("LineSeparatorControlsListItem",(VariableVisibilityType_Enum)2,"LineSeparatorControlsListItem",true)]
	[VariableDef("ServerDateVariable",(VariableVisibilityType_Enum)2,"ServerDateVariable",true)]
	[VariableDef("ServerNowVariable",(VariableVisibilityType_Enum)2,"ServerNowVariable",true)]
	[VariableDef("WizardData",(VariableVisibilityType_Enum)2,"WizardData",true)]
	[VariableDef("GridStateFilterValue",(VariableVisibilityType_Enum)2,"GridStateFilterValue",true)]
	[VariableDef("TrnContext",(VariableVisibilityType_Enum)2,"TrnContext",false)]
	[VariableDef("TrnContextAtt",(VariableVisibilityType_Enum)2,"TrnContextAtt",false)]
	[VariableDef("GridStateKey",(VariableVisibilityType_Enum)2,"GridStateKey",true)]
	[VariableDef("GridState",(VariableVisibilityType_Enum)0,"GridState",true)]
	[VariableDef("SavedGridView",(VariableVisibilityType_Enum)2,"SavedGridView",true)]
	[VariableDef("SELDAZOFilterValuesSDTItem",(VariableVisibilityType_Enum)2,"SELDAZOFilterValuesSDTItem_{InternalName}",true)]
	[VariableDef("MultipleFilterItem",(VariableVisibilityType_Enum)2,"MultipleFilterItem_{InternalName}",true)]
	[VariableDef("SELDAZOFilterValuesSDT",(VariableVisibilityType_Enum)2,"SELDAZOFilterValuesSDT_{InternalName}",true)]
	[VariableDef("SelectedByDefault",(VariableVisibilityType_Enum)2,"GridColumnSelectedByDefault",true)]
	[VariableDef("GridConfiguration",(VariableVisibilityType_Enum)2,"GridConfiguration",true)]
	[VariableDef("CurrentColumn",(VariableVisibilityType_Enum)2,"CurrentColumn",true)]
	[VariableDef("GridColumns",(VariableVisibilityType_Enum)2,"GridColumns",true)]
	[VariableDef("PopOverSelectedUrl",(VariableVisibilityType_Enum)2,"PopOverSelectedUrl",true)]
	[VariableDef("GridColumn",(VariableVisibilityType_Enum)2,"GridColumn",true)]
	[VariableDef("FoundColumn",(VariableVisibilityType_Enum)2,"FoundColumn",true)]
	[VariableDef("AttributeName",(VariableVisibilityType_Enum)2,"AttributeName",true)]
	[VariableDef("PopOverControlsSDT",(VariableVisibilityType_Enum)2,"PopOverControls",true)]
	[VariableDef("PopOverControlsSDTItem",(VariableVisibilityType_Enum)2,"PopOverControlsItem",true)]
	[VariableDef("ColumnTitle",(VariableVisibilityType_Enum)2,"ColumnTitle",true)]
	[VariableDef("HttpRequest",(VariableVisibilityType_Enum)2,"HttpRequest",false)]
	public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IVariablesDefinitionGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
	{
		// Registered as the implementer of the Refresh method declared in the attributes. Returns
		// the complete event body as one string, built by the shared StringBuilder that every
		// helper call appends to.
		[MethodImpl(MethodImplOptions.NoInlining)]
		[BaseDesignerNodeMethodImplementer("Refresh")]
		public string GenerateRefreshEvent()
		{
			// The `as` cast yields null when the root found from DesignerObject is not a
			// WebFormNode, and that null is what ShouldGenerateStartCode receives in that case.
			bool generateStartCode = ShouldGenerateStartCode(FindRootForm(this.DesignerObject) as WebFormNode);
			StringBuilder sbRefresh = new StringBuilder();
			// Layout-supplied Refresh code is written before either branch, so it precedes the
			// security, initialization and grid code in the generated event.
			AppendEventCodeFromLayout(sbRefresh, "Refresh");
			if (generateStartCode)
			{
				// Paired with AppendEndObjectSecurityCode at the end of this branch, so the whole
				// start sequence is emitted between the two security blocks.
				AppendStartObjectSecurityCode(sbRefresh);
				// Wizard data is loaded only when the form has a wizard main node, and it is
				// emitted ahead of the StartPage call.
				if (GetWizardMainNode() != null)
				{
					AppendWizardSDTLoad(sbRefresh);
				}
				// The StartPage subroutine call comes before every grid, attribute and variable
				// initialization emitted below.
				sbRefresh.AppendLine("Do " + this.GetMethodName("StartPage"));
				InitializeConditionalConfirm(sbRefresh);
				CodeGridsInitialization(sbRefresh);
				AppendMultipleSelectionInitializationCode(sbRefresh);
				CodeAttributesInitialization(sbRefresh);
				CodeVariablesInitialization(sbRefresh);
				CodeInitializeStandAloneActionsRefresh(sbRefresh);
				// Per-grid order in the start branch is: multiple-selection variables, grid
				// configuration, SDT-based refresh, a blank line, an optional GET-only block, the
				// grid's own refresh code, then load code only for SDT grids.
				foreach (BaseGridNode grid in this.SelectGrids())
				{
					CodeUpdateMultipleSelectionVariables(sbRefresh, grid);
					AppendApplyGridConfigurationInvokation(sbRefresh, grid);
					AppendRefreshCodeForGridsBasedOnSDT(sbRefresh, grid);
					sbRefresh.AppendLine();
					// The GET-only code is built in a separate buffer so that an empty result
					// produces no empty If/EndIf wrapper in the output.
					if (grid.HasGetRequestRefreshCode)
					{
						StringBuilder sbGetRequest = new StringBuilder();
						grid.AppendGetRequestRefreshCode(sbGetRequest);
						if (!string.IsNullOrEmpty(sbGetRequest.ToString()))
						{
							// The wrapped code runs only when the request method is GET, so it is
							// skipped on other requests such as posts.
							sbRefresh.AppendLine("If &HttpRequest.Method = HttpMethod.Get");
							sbRefresh.Append(sbGetRequest);
							sbRefresh.AppendLine("EndIf");
						}
					}
					grid.AppendRefreshCode(sbRefresh);
					// In this branch only SDT grids get their load code here, after their refresh
					// code. The other branch emits load code for every grid, as its first step.
					if (grid.GridType == BaseGridNode.GridType_Enum.SDTGrid)
					{
						grid.AppendLoadCode(sbRefresh);
					}
				}
				// Combo actions, security checks, attribute SDT routines and action-group
				// visibility are all emitted after every grid has been handled, and RefreshPage is
				// called after all of them.
				CodeInitializeComboActions(sbRefresh);
				CodeCheckAllSecurity(sbRefresh);
				CodeUpdateAttributesSDTRoutines(sbRefresh);
				AppendActionGroupVisibilityUpdates(sbRefresh);
				sbRefresh.AppendLine("Do " + this.GetMethodName("RefreshPage"));
				sbRefresh.AppendLine();
				AppendEndObjectSecurityCode(sbRefresh);
			}
			else
			{
				// The refresh-only branch skips start initialization and security wrapping. For
				// each grid it emits load code first and then paging controls, and paging controls
				// are emitted only in this branch.
				foreach (BaseGridNode grid in this.SelectGrids())
				{
					grid.AppendLoadCode(sbRefresh);
					CodeUpdatePagingControls(sbRefresh, grid);
					CodeUpdateMultipleSelectionVariables(sbRefresh, grid);
					AppendApplyGridConfigurationInvokation(sbRefresh, grid);
					AppendRefreshCodeForGridsBasedOnSDT(sbRefresh, grid);
				}
				// Here conditional-confirm variables are updated rather than initialized, and
				// action-group visibility updates are not emitted. Attribute SDT routines come
				// before the security checks, which is the reverse of the start branch.
				CodeUpdateConditionalConfirmVariables(sbRefresh);
				CodeInitializeComboActions(sbRefresh);
				CodeUpdateAttributesSDTRoutines(sbRefresh);
				CodeCheckAllSecurity(sbRefresh);
				sbRefresh.AppendLine("Do " + this.GetMethodName("RefreshPage"));
			}
			// Dynamic layout code is appended last in both branches, after the RefreshPage call.
			AppendDynamicLayoutStandardCode(sbRefresh, "Refresh");

			return sbRefresh.ToString();
		}

		// Emits one "Do" call to the UpdateVisibility routine of each qualifying action group.
		// Called only from the start branch of GenerateRefreshEvent.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AppendActionGroupVisibilityUpdates(StringBuilder sbRefresh)
		{
		    // Nothing is emitted unless WebFormGenerator equals the enum's default value. Any
		    // other generator kind leaves the builder untouched.
		    if (this.WebFormGenerator != default(WebFormGenerators_Enum))
		    {
		        return;
		    }
		    // ".//ActionGroup" selects action groups at any depth under this node. Groups for
		    // which IsInsideParentType<BaseGridNode> is true are skipped. For example, with three
		    // groups of which one sits inside a grid, two "Do ..." lines are written, in selection
		    // order.
		    foreach (var actionGroup in base.SelectElements<ActionGroupNode>(".//ActionGroup").Where(g => !g.IsInsideParentType<BaseGridNode>()))
		    {
		        sbRefresh.AppendLine("Do " + actionGroup.GetMethodName("UpdateVisibility"));
		    }
		}
	}
}
