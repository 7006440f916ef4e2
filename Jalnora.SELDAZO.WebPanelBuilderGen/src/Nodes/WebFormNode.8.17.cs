/*
 * Generates the source text of a web form's Start event, plus calls that update action group
 * visibility, as part of a partial node class. The class attributes declare the variables, events,
 * subroutines and controls by key, and the generator methods later refer to them through
 * K2BGetVariableName, K2BGetMethodInternalName and K2BGetControlName. GenerateStartEvent fills one
 * StringBuilder in a fixed order: layout code first, then one of two bodies, then dynamic layout
 * code last. Which body it writes depends on whether the parent object is a WebFormNode flagged as
 * empty. AppendActionGroupVisibilityUpdates appends subroutine calls for the action groups.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Properties;
using Artech.Architecture.Common.Services;
using Artech.Common.Helpers.Controls;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Properties;
using Artech.Genexus.Common.Services;
using Artech.Udm.Framework;
using Artech.Common;
using Artech.Common.Helpers;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Entities.DataSelector;
using Jalnora.SELDAZO.Common.GridColumnsConfiguration;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.Common.K2BGridView.Filters;
using Jalnora.SELDAZO.Common.K2BGridView.Source;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Search;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Nodes;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Nodes.AbstractNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Entities.CodeParseHelper;
using Jalnora.SELDAZO.WebPanelBuilderGen.HelperEntities;
using Jalnora.SELDAZO.WebPanelBuilderGen.HelperEntities.ControlProperties;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.AbstractNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.AbstractNodes.AbstractProfileNodes;

using Jalnora.SELDAZO.ObjectDesigner.Entities.Fields;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Nodes.ActionNodes;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Nodes.GridNodes;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Nodes.ModalNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.HelperEntities.Block;
using Jalnora.SELDAZO.WebPanelBuilderGen.Profile;
using Jalnora.SELDAZO.WebPanelBuilderGen.ProxyNodes;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The keys in the VariableDef, MethodDef and ControlDef attributes below are the same strings
	// the generator passes to K2BGetVariableName, K2BGetMethodInternalName and K2BGetControlName,
	// such as "HttpRequest", "OpenPage", "StartPage", "ConditionalConfirmDialog", "ModalWindow"
	// and "ModalWebComponent". Renaming a key here without renaming its uses leaves those lookups
	// with nothing to match.
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons), CaptionProperties = "Title", InternalNameVisible = false)]
	// Variables Attributes

	[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Private, "PopOverControls", true)]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Private, "PopOverControlsItem", true)]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Private, "ConfirmMessage", true)]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.Private, "GridStateKey", true)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Public, "ConfirmationSubId", true)]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.Public, "ActivityList", true)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.Public, "ActivityListItem", true)]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Private, "TrnContextAtt", false)]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Public, "LineSeparatorControlsList", true)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Private, "LineSeparatorControlsListItem", true)]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Public, "ControlsList", true)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Private, "ControlsListItem", true)]
	[VariableDef("InCollection", VariableVisibilityType_Enum.Public, "InCollection", true)]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Public, "MultiRowCurrentIndex", true)]
	[VariableDef("HttpRequest", VariableVisibilityType_Enum.Private, "HttpRequest", false)]
	[VariableDef("Message", VariableVisibilityType_Enum.Private, "Message", false)]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.Private, "TrnContext", false)]
	[VariableDef("Window", VariableVisibilityType_Enum.Private, "Window", false)]
	[VariableDef("K2BFilterValuesSDT", VariableVisibilityType_Enum.Private, "K2BFilterValuesSDT_{InternalName}", true)]
	[VariableDef("K2BFilterValuesSDTItem", VariableVisibilityType_Enum.Private, "K2BFilterValuesSDTItem_{InternalName}", true)]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.Private, "ColumnTitle", true)]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Private, "GridColumnSelectedByDefault", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.Private, "GridColumn", true)]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Private, "MultipleFilterItem_{InternalName}", true)]
	[VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.Private, "ModalWindowOrigin", true)]
	[VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.Private, "ModalEventReturnValues", true)]
	[VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.Private, "ModalEventProgramName", true)]
	[VariableDef("OutFile")]
	[VariableDef("Session")]
	[VariableDef("ActivityLogProperties")]
	[VariableDef("ActivityLogProperty")]
	[VariableDef("Guid")]
	[VariableDef("GridConfiguration", VariableVisibilityType_Enum.Private, "GridConfiguration", true)]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.Private, "CurrentColumn", true)]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.Private, "AttributeName", true)]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Private, "PopOverSelectedUrl", true)]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.Private, "FoundColumn", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.Private, "GridColumns", true)]
	[VariableDef("SavedGridView", VariableVisibilityType_Enum.Private, "SavedGridView", true)]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Private, "WizardItemIndex", true)]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Private, "WizardItemInCollection", true)]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Private, "ConfirmationRequired", true)]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Private, "ServerNowVariable", true)]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Private, "ServerDateVariable", true)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Private, "GridStateFilterValue", true)]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Private, "WizardMainSDT", true)]
	[VariableDef("GridState", VariableVisibilityType_Enum.Public, "GridState", true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.Private, "WizardData", true)]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.Private, "WizardStepCompleted", true)]
	// Methods Attributes

	[MethodDef("ConfirmDialogCancel", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "K2BT_ConfirmDialog.OnCancelClicked", true)]
	[MethodDef("ConfirmDialogOK", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "K2BT_ConfirmDialog.OnOKClicked", true)]
	[MethodDef("ConfirmYes", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'ConfirmYes'", true)]
	[MethodDef("ConfirmNo", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'ConfirmNo'", true)]
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "GlobalEvents.K2B_WizardConfirm", true)]
	[MethodDef("UserWizardConfirm", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Protected, "'U_WizardConfirm'", true)]
	[MethodDef("ModalWindowCloseEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "K2BT_ModalWindow.OnClose", true)]
	[MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "GlobalEvents.K2BT_ModalCancelled", true)]
	[MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "GlobalEvents.K2BT_ModalConfirmed", true)]
	[MethodDef("PopOverActivateComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "PopOver_UC.ActivateComponent", true)]
	[MethodDef("PopOverClearComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "PopOver_UC.ClearComponent", true)]
	[MethodDef("Start", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "Start", false)]
	[MethodDef("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "Refresh", false)]
	[MethodDef("OpenPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Protected, "'U_OpenPage'", false)]
	[MethodDef("StartPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Protected, "'U_StartPage'", false)]
	[MethodDef("RefreshPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Protected, "'U_RefreshPage'", false)]

	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Default, ControlVisibilityType_Enum.Public, "Table_LineSeparator_ContextHelp_Container", true)]
	[ControlDef("PopOverSection", ControlType_Enum.Default, ControlVisibilityType_Enum.Public, "PopOver_Section", true)]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.Default, ControlVisibilityType_Enum.Public, "LineSeparatorUserControl", true)]
	[ControlDef("ContextHelpUserControl", ControlType_Enum.Default, ControlVisibilityType_Enum.Public, "ContextHelpUserControl", true)]
	[ControlDef("ConditionalConfirmDialog", ControlType_Enum.Default, ControlVisibilityType_Enum.Public, "K2BT_ConfirmDialog", true)]
	[ControlDef("PopOverUserControlName", ControlType_Enum.Default, ControlVisibilityType_Enum.Public, "PopOver_UC", true)]
	[ControlDef("PopOverWebComponent", ControlType_Enum.Default, ControlVisibilityType_Enum.Public, "PopOver_WC", true)]
	[ControlDef("ModalWebComponent", ControlType_Enum.Default, ControlVisibilityType_Enum.Public, "K2BT_ModalWindowComponent", true)]
	[ControlDef("ModalWindow", ControlType_Enum.Default, ControlVisibilityType_Enum.Public, "K2BT_ModalWindow", true)]
	public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator,
									IVariablesDefinitionGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator,
									INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm


	{
		// Writes one "Do <subroutine>" line per action group into the given builder, in the order
		// SelectElements returns them. It writes nothing unless the form uses the GeneXus web
		// editor generator.
		void AppendActionGroupVisibilityUpdates(StringBuilder sbRefresh)
		{
			// For any other WebFormGenerator value the method returns without touching the
			// builder, so callers can call it unconditionally.
			if (WebFormGenerator == WebFormGenerators_Enum.GeneXusWebEditor)
			{
				// ".//ActionGroup" selects action groups at any depth below this node. The filter
				// then drops every group nested anywhere under a BaseGridNode, so grid-contained
				// groups get no call from here.
				List<ActionGroupNode> lstActionGroupNodes = SelectElements<ActionGroupNode>(".//ActionGroup")
					.Where(g => !g.IsInsideParentType<BaseGridNode>()).ToList();

				// With two qualifying groups, two lines are appended, each naming that group's own
				// "UpdateVisibility" method as resolved by K2BGetMethodInternalName. With no
				// qualifying groups, nothing is appended.
				foreach (ActionGroupNode actionGroupNode in lstActionGroupNodes)
					AppendLine(sbRefresh, "Do " + actionGroupNode.K2BGetMethodInternalName("UpdateVisibility"));
			}
		}

		#region GenerateStartEvent

		// Binds this method to the "Start" MethodDef declared on the class, whose event name is
		// "Start". It returns the complete event body as one string.
		[BaseDesignerNodeMethodImplementer("Start")]
		public string GenerateStartEvent()
		{
			// The cast yields null when the parent object is not a WebFormNode. In that case
			// emptyObject is false and the second branch is generated.
			WebFormNode webFormNode = ParentObject as WebFormNode;
			bool emptyObject = webFormNode != null ? webFormNode.IsEmptyObject : false;

			StringBuilder sbStart = new StringBuilder();
			// Code from the layout's own Start handling always comes first, ahead of both
			// generated bodies.
			AppendEventCodeFromLayout(sbStart, "Start");

			// An empty object gets a flat body with no HTTP method check. Every other object gets
			// initialization code followed by a GET-only block.
			if (emptyObject)
			{
				// Start and end security code bracket this body. Everything appended between here
				// and the end-security call lands inside that bracket.
				AppendStartObjectSecurityCode(sbStart);
				AppendInitializeGridRowsPerPageCode(sbStart);
				AppendWizardMainStartCode(sbStart);
				AppendWizardStepStartCode(sbStart);

				// The wizard data load is added only when the node sits inside a wizard. The two
				// wizard start calls above run regardless and decide their own output.
				if (IsInsideWizard())
					AppendWizardSDTLoad(sbStart);

				// The user OpenPage subroutine is called after security and wizard setup but
				// before grid and action initialization.
				AppendLine(sbStart, "Do " + K2BGetMethodInternalName("OpenPage"));
				AppendStartEventGridInitializationCode(sbStart);
				AppendStandaloneActionStartEventInitializationCode(sbStart);
				sbStart.AppendLine();

				// The confirm dialog is hidden at start only when the form has a conditional
				// confirm, since otherwise the control name is not needed.
				if (HasConditionalConfirm())
					AppendLine(sbStart, K2BGetControlName("ConditionalConfirmDialog") + ".Visible=False");

				AppendLineSeparatorUserControlStartCode(sbStart);
				AppendAttributesSectionsInitializationCode(sbStart);

				// Popover control code is emitted only when the form contains popover controls.
				if (ContainsPopOverControls())
					AppendPopOverControlsCode(sbStart);

				// The activity log call comes after all page setup, so logging happens once the
				// rest of the start code has been written.
				SetAddActivityLog(ActivityLogClass, ActivityLogValue, ActivityLogDefaultItems, ActivityLogItems, StandaloneNode, sbStart);
				// This closes the security section opened at the top of this branch. Grid settings
				// and the dynamic combo code follow it, outside the bracket.
				AppendEndObjectSecurityCode(sbStart);
				AppendGridSettingsInitializationCode(sbStart);

				// The dynamic combo add-item code receives the resolved names of the modal window
				// and its web component as arguments.
				if (ContainsK2BDynamiccomboControlWithAddItem())
					AppendDynamicComboAddItemCode(sbStart, K2BGetControlName("ModalWindow"), K2BGetControlName("ModalWebComponent"));
			}
			else
			{
				// These initialization steps are emitted unconditionally, before the HTTP method
				// check, so they run on every request.
				InitializeConditionalConfirm(sbStart);
				CodeGridsInitialization(sbStart);
				CodeAttributesInitialization(sbStart);
				AppendMultipleSelectionInitializationCode(sbStart);
				CodeVariablesInitialization(sbStart);
				AppendStandaloneActionStartEventInitializationCode(sbStart);

				// Opens a generated If that limits security, OpenPage, grid generation and
				// activity logging to GET requests. For example, with the variable resolving to
				// HttpRequest, the line reads "If &HttpRequest.Method = K2BHttpMethod.Get".
				AppendLine(sbStart, "If &" + K2BGetVariableName("HttpRequest") + ".Method = K2BHttpMethod.Get");
				AppendStartObjectSecurityCode(sbStart);
				AppendLine(sbStart, "Do " + K2BGetMethodInternalName("OpenPage"));

				// Each grid writes its own Start code into the same builder, inside the GET block,
				// in the order SelectGrids yields them.
				foreach (BaseGridNode gridNode in SelectGrids())
					gridNode.Generate(sbStart);

				SetAddActivityLog(ActivityLogClass, ActivityLogValue, ActivityLogDefaultItems, ActivityLogItems, StandaloneNode, sbStart);
				AppendEndObjectSecurityCode(sbStart);
				// Closes the If opened above. The two lines must stay paired, or the generated
				// event has an unbalanced block.
				AppendLine(sbStart, "EndIf");

				// StartPage is called after EndIf, so it runs on every request rather than only on
				// GET.
				AppendLine(sbStart, "Do " + K2BGetMethodInternalName("StartPage"));
			}

			// The dynamic layout code is appended last in both branches.
			AppendDynamicLayoutStandardCode(sbStart, "Start");

			// The result is the concatenated text, ending with a trailing line break only if the
			// last append added one.
			return sbStart.ToString();
		}

		#endregion

	}	//end class
}	//end namespace
