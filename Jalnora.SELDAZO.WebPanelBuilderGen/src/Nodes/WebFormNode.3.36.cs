/*
 * Builds the generated source text of a web form's Refresh event. The class attributes declare the
 * variables, controls and methods that the generated object relies on. GenerateRefreshEvent writes
 * everything into one StringBuilder in a fixed order: code that the layout supplies for Refresh
 * comes first, then either the web path or the non-web path, and last the dynamic layout standard
 * code. The web path sits between start and end object-security code. It emits Do calls to the
 * start-page and refresh-page routines around per-grid updates. The non-web path emits each grid's
 * own refresh and paging code instead.
 */
using System.Text;
using System.Linq;
using System.Windows.Forms;
using System.ComponentModel.Design;


using Jalnora.Udm.Framework;
using LanviRa.Resources;
using Jalnora.Common.Framework.ErrorList;
using Jalnora.Common.Framework.Commands;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Types;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Genexus.Common.Nodes;
using Jalnora.Common.Framework.Navigation;
using Jalnora.Common.Diagnostics;

using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.Common.UDM;
using Jalnora.SELDAZO.Common.Properties;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.SecondRowNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.UI;
using Jalnora.SELDAZO.ObjectDesigner.Generator.Services;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Serializers;
using Jalnora.Common.Framework.ToolLinks;
using Jalnora.Common.Framework;
using Jalnora.GXplorer.Common;
using Jalnora.Genexus.Common.Parts.Actions;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.RevisionControl.Services;
using Jalnora.Genexus.Common.Layout;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// These attributes declare the variables, methods and controls the generated object exposes,
	// each with a visibility and a generated name. Names such as
	// SELDAZOFilterValuesSDT_{InternalName} carry an {InternalName} placeholder instead of a fixed
	// name. The generated Refresh code refers to some of these by name, for example &HttpRequest
	// in the start-load guard below.
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Private, "TrnContextAtt", false)]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.Private, "GridStateKey")]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.Private, "TrnContext", false)]
	[VariableDef("Window", VariableVisibilityType_Enum.Private, "Window", false)]
	[VariableDef("Message", VariableVisibilityType_Enum.Private, "Message", false)]

	[VariableDef("GridState", VariableVisibilityType_Enum.Public, "GridState")]
	[VariableDef("WizardData", VariableVisibilityType_Enum.Private, "WizardData")]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.Private, "WizardStepCompleted")]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Private, "ServerNowVariable")]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Private, "GridStateFilterValue")]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Private, "ServerDateVariable")]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Private, "ConfirmMessage")]

	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Public, "ControlsList")]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Public, "ConfirmationSubId")]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.Public, "ActivityList")]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.Public, "ActivityListItem")]

	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Private, "ControlsListItem")]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Public, "MultiRowCurrentIndex")]
	[VariableDef("InCollection", VariableVisibilityType_Enum.Public, "InCollection")]

	[VariableDef("HttpRequest", VariableVisibilityType_Enum.Private, "HttpRequest", false)]

	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Public, "LineSeparatorControlsList")]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Private, "LineSeparatorControlsListItem")]

	[VariableDef("GridColumn", VariableVisibilityType_Enum.Private, "GridColumn")]
	[VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.Private, "SELDAZOFilterValuesSDT_{InternalName}")]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Private, "GridColumnSelectedByDefault")]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.Private, "AttributeName")]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.Private, "ColumnTitle")]
	[VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.Private, "SELDAZOFilterValuesSDTItem_{InternalName}")]


	[MethodDef("Refresh", MethodType_Enum.None, MethodVisibilityType_Enum.ProtectedOverride, "Refresh", false)]
	[MethodDef("OpenPage", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'U_OpenPage'", false)]
	[MethodDef("Start", MethodType_Enum.None, MethodVisibilityType_Enum.ProtectedOverride, "Start", false)]

	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Private, "MultipleFilterItem_{InternalName}")]

	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Private, "ConfirmationRequired")]

	[ControlDef("Section_CondConf_DialogInner", ControlType_Enum.Generated, ControlVisibilityType_Enum.Protected, "Section_CondConf_Dialog_Inner")]
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Title")]

	[ControlDef("TableConditionalConfirm", ControlType_Enum.Generated, ControlVisibilityType_Enum.Protected, "TableConditionalConfirm")]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.Generated, ControlVisibilityType_Enum.Protected, "LineSeparatorUserControl")]
	[ControlDef("ContextHelpUserControl", ControlType_Enum.Generated, ControlVisibilityType_Enum.Protected, "ContextHelpUserControl")]

	[MethodDef("PopOverClearComponent", MethodType_Enum.None, MethodVisibilityType_Enum.Protected, "PopOver_UC.ClearComponent")]
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.None, MethodVisibilityType_Enum.Public, "GlobalEvents.SELDAZO_WizardConfirm")]
	[MethodDef("UserWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'U_WizardConfirm'")]
	[MethodDef("PopOverActivateComponent", MethodType_Enum.None, MethodVisibilityType_Enum.Protected, "PopOver_UC.ActivateComponent")]

	[ControlDef("Confirm_Hidden_ActionsTable", ControlType_Enum.Generated, ControlVisibilityType_Enum.Protected, "Confirm_Hidden_ActionsTable")]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Generated, ControlVisibilityType_Enum.Protected, "Table_LineSeparator_ContextHelp_Container")]

	[ControlDef("PopOverSection", ControlType_Enum.Generated, ControlVisibilityType_Enum.Protected, "PopOver_Section")]
	[ControlDef("PopOverWebComponent", ControlType_Enum.Generated, ControlVisibilityType_Enum.Protected, "PopOver_WC")]
	[ControlDef("ButtonConfirmYes", ControlType_Enum.Generated, ControlVisibilityType_Enum.Protected, "I_ButtonConfirmYes")]
	[ControlDef("ButtonConfirmNo", ControlType_Enum.Generated, ControlVisibilityType_Enum.Protected, "I_ButtonConfirmNo")]

	[ControlDef("Section_CondConf_Dialog", ControlType_Enum.Generated, ControlVisibilityType_Enum.Protected, "Section_CondConf_Dialog")]

	[VariableDef("ActivityLogProperties")]
	[VariableDef("ActivityLogProperty")]
	[ControlDef("PopOverUserControlName", ControlType_Enum.Generated, ControlVisibilityType_Enum.Protected, "PopOver_UC")]
	[MethodDef("ConfirmYes", MethodType_Enum.None, MethodVisibilityType_Enum.Public, "'ConfirmYes'")]
	[MethodDef("StartPage", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'U_StartPage'", false)]
	[MethodDef("RefreshPage", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'U_RefreshPage'", false)]
	[MethodDef("ConfirmNo", MethodType_Enum.None, MethodVisibilityType_Enum.Public, "'ConfirmNo'")]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Private, "WizardItemIndex")]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Private, "WizardMainSDT")]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Private, "WizardItemInCollection")]
	[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Private, "PopOverControls")]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.Private, "GridColumns")]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.Private, "CurrentColumn")]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.Private, "FoundColumn")]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Private, "PopOverControlsItem")]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Private, "PopOverSelectedUrl")]

	public class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator,
							   IRulesGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator,
							   ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor,
							   IDynamicVariablesGenerator, IPopOverGenerator, IForm
	{

		// Links this generator to the method declared as "Refresh" in the class attributes. It
		// returns the whole body of that event as a single string.
		[BaseDesignerNodeMethodImplementerAttribute("Refresh")]
		public string GenerateRefreshEvent()
		{
			StringBuilder bld;
			bool isWeb;

			// The web or non-web choice depends on the wizard main node cast to WebFormNode, not
			// on this node itself. If that node is missing or is not a WebFormNode, the cast
			// passes null to IsWebProc.
			isWeb = IsWebProc(GetWizardMainNode() as WebFormNode);

			bld = new StringBuilder();
			// Code contributed by the layout for the Refresh event is written before any generated
			// code on both paths. It therefore runs ahead of the security checks and the StartPage
			// call.
			AppendEventCodeFromLayout(bld, "Refresh");

			if (isWeb)
			{
				// Everything from here to AppendEndObjectSecurityCode at the end of this branch is
				// enclosed by the start and end security code. Moving a step outside that pair
				// would place it outside the generated security block.
				AppendStartObjectSecurityCode(bld);

				// The wizard SDT is loaded only when this form belongs to a wizard. This keeps the
				// load ahead of StartPage, so user start code can read the loaded data.
				if (GetWizardMainNode() != null)
				{
					AppendWizardSDTLoad(bld);
				}
				// Each Do line starts with "\r\n", so it lands on its own line whatever the
				// builder ended with before.
				bld.AppendFormat("\r\nDo {0}", StartPage);

				// These initializations follow the StartPage call, so they are emitted after the
				// user's start-page code in the generated event.
				InitializeConditionalConfirm(bld);
				CodeGridsInitialization(bld);
				AppendMultipleSelectionInitializationCode(bld);
				CodeAttributesInitialization(bld);
				CodeVariablesInitialization(bld);

				CodeInitializeStandAloneActionsRefresh(bld);

				// Each grid gets multiple-selection, run-time selection and SDT routine updates in
				// this order, followed by a blank line that separates one grid's block from the
				// next.
				foreach (BaseGridNode g in SelectGrids())
				{
					CodeUpdateMultipleSelectionVariables(bld, g);

					CodeUpdateRunTimeSelection(bld, g);
					CodeUpdateSDTRoutines(bld, g);
					bld.AppendLine();

					// Start-load code is generated into a separate builder first, so the HTTP
					// guard is added only when there is something to guard. An empty result
					// produces no If/EndIf pair at all.
					if (g.RequiresStartLoad)
					{
						StringBuilder startLoadCode = new StringBuilder();
						g.GenerateStartLoadCode(startLoadCode);
						if (!string.IsNullOrEmpty(startLoadCode.ToString()))
						{
							// The guard tests the generated &HttpRequest variable, so the
							// start-load code runs only on GET requests. Postbacks with other
							// methods skip it.
							bld.AppendLine("If &HttpRequest.Method = HttpMethod.Get");
							bld.Append(startLoadCode);
							bld.AppendLine("EndIf");
						}
					}
				}

				// On this path the security check comes before the attribute SDT updates. The
				// non-web path emits the same two calls in the opposite order.
				CodeInitializeComboActions(bld);
				CodeCheckAllSecurity(bld);
				CodeUpdateAttributesSDTRoutines(bld);
				// RefreshPage is called after every grid and attribute update, so user refresh
				// code sees the updated state. A line break follows it before the end security
				// code.
				bld.AppendFormat("\r\nDo {0}", RefreshPage);
				bld.AppendLine();
				// This closes the security block opened by AppendStartObjectSecurityCode near the
				// top of this branch.
				AppendEndObjectSecurityCode(bld);
			}
			else
			{
				// Unlike the web path, each grid here emits its own refresh code and
				// paging-control updates. There is no StartPage call and no start-load code.
				foreach (BaseGridNode g in SelectGrids())
				{
					g.GenerateRefreshCode(bld);
					CodeUpdatePagingControls(bld, g);
					CodeUpdateMultipleSelectionVariables(bld, g);
					CodeUpdateRunTimeSelection(bld, g);
					CodeUpdateSDTRoutines(bld, g);
				}

				// Conditional-confirm variables are updated here rather than initialized as on the
				// web path.
				CodeUpdateConditionalConfirmVariables(bld);
				CodeInitializeComboActions(bld);
				CodeUpdateAttributesSDTRoutines(bld);
				CodeCheckAllSecurity(bld);
				// RefreshPage is again the last generated call of this branch, after all per-grid
				// and form-level updates. No trailing line break is added here.
				bld.AppendFormat("\r\nDo {0}", RefreshPage);
			}

			// Both paths end with the dynamic layout standard code for Refresh, so it always
			// follows the RefreshPage call.
			AppendDynamicLayoutStandardCode(bld, "Refresh");
			return bld.ToString();
		}
	}
}
