/*
 * Generates the text of a web form's Refresh and Start event handlers, building each in a
 * StringBuilder from lines that start with "\r\n" and use Do, If and EndIf statements. The class
 * attributes declare the variables, methods and controls by key, and the methods pass such keys
 * on, for example to GetMethodCall. Both generators first copy any event code the layout supplies,
 * then return early for a dynamic layout or a form inside a wizard. Otherwise they emit security
 * checks, initialization of variables, attributes and grids, and calls to user-defined page
 * methods in a fixed order.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using LanviRa.Resources;
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Collections;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.Udm.Framework;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.Common.Properties;
using Jalnora.Common.Properties.Collections;
using Jalnora.Common;
using Jalnora.Common.Helpers.Structure;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Attributes;
using Jalnora.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.Common.Helpers.Components;
using MethodType = Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum;
using MethodVisibilityType = Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum;
using ControlVisibilityType = Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each VariableDef pairs a key with a visibility and the name of the generated variable; some
	// names, such as SELDAZOFilterValuesSDT_{InternalName}, carry an {InternalName} token, and the
	// two ActivityLogProperties entries give only a key. The MethodDef and ControlDef entries
	// below also pair a key with a name, and some method names are quoted, such as 'U_StartPage'.
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.ExternallyGenerated, "TrnContextAtt", false)]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.ExternallyGenerated, "GridStateKey", true)]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.ExternallyGenerated, "TrnContext", false)]
	[VariableDef("Window", VariableVisibilityType_Enum.ExternallyGenerated, "Window", false)]
	[VariableDef("Message", VariableVisibilityType_Enum.ExternallyGenerated, "Message", false)]
	[VariableDef("GridState", VariableVisibilityType_Enum.Generated, "GridState", true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.ExternallyGenerated, "WizardData", true)]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.ExternallyGenerated, "WizardStepCompleted", true)]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.ExternallyGenerated, "ServerNowVariable", true)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.ExternallyGenerated, "GridStateFilterValue", true)]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.ExternallyGenerated, "ServerDateVariable", true)]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.ExternallyGenerated, "ConfirmMessage", true)]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Generated, "ControlsList", true)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Generated, "ConfirmationSubId", true)]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.Generated, "ActivityList", true)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.Generated, "ActivityListItem", true)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.ExternallyGenerated, "ControlsListItem", true)]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Generated, "MultiRowCurrentIndex", true)]
	[VariableDef("InCollection", VariableVisibilityType_Enum.Generated, "InCollection", true)]
	[VariableDef("HttpRequest", VariableVisibilityType_Enum.ExternallyGenerated, "HttpRequest", false)]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Generated, "LineSeparatorControlsList", true)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.ExternallyGenerated, "LineSeparatorControlsListItem", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.ExternallyGenerated, "GridColumn", true)]
	[VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.ExternallyGenerated, "SELDAZOFilterValuesSDT_{InternalName}", true)]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.ExternallyGenerated, "GridColumnSelectedByDefault", true)]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.ExternallyGenerated, "AttributeName", true)]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.ExternallyGenerated, "ColumnTitle", true)]
	[VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.ExternallyGenerated, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.ExternallyGenerated, "MultipleFilterItem_{InternalName}", true)]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.ExternallyGenerated, "ConfirmationRequired", true)]
	[VariableDef("ActivityLogProperties")]
	[VariableDef("ActivityLogProperty")]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.ExternallyGenerated, "WizardItemIndex", true)]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.ExternallyGenerated, "WizardMainSDT", true)]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.ExternallyGenerated, "WizardItemInCollection", true)]
	[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.ExternallyGenerated, "PopOverControls", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.ExternallyGenerated, "GridColumns", true)]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.ExternallyGenerated, "CurrentColumn", true)]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.ExternallyGenerated, "FoundColumn", true)]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.ExternallyGenerated, "PopOverControlsItem", true)]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.ExternallyGenerated, "PopOverSelectedUrl", true)]
	[MethodDef("PopOverClearComponent", MethodType.External, MethodVisibilityType.Generated, "PopOver_UC.ClearComponent", true)]
	[MethodDef("UserWizardConfirm", MethodType.User, MethodVisibilityType.Private, "'U_WizardConfirm'", true)]
	[MethodDef("ConfirmYes", MethodType.External, MethodVisibilityType.Public, "'ConfirmYes'", true)]
	[MethodDef("Refresh", MethodType.External, MethodVisibilityType.Generated, "Refresh", false)]
	[MethodDef("GlobalWizardConfirm", MethodType.External, MethodVisibilityType.Public, "GlobalEvents.SELDAZO_WizardConfirm", true)]
	[MethodDef("StartPage", MethodType.User, MethodVisibilityType.Private, "'U_StartPage'", false)]
	[MethodDef("RefreshPage", MethodType.User, MethodVisibilityType.Private, "'U_RefreshPage'", false)]
	[MethodDef("OpenPage", MethodType.User, MethodVisibilityType.Private, "'U_OpenPage'", false)]
	[MethodDef("Start", MethodType.External, MethodVisibilityType.Generated, "Start", false)]
	[MethodDef("ConfirmNo", MethodType.External, MethodVisibilityType.Public, "'ConfirmNo'", true)]
	[MethodDef("PopOverActivateComponent", MethodType.External, MethodVisibilityType.Generated, "PopOver_UC.ActivateComponent", true)]
	[ControlDef("Confirm_Hidden_ActionsTable", 0, ControlVisibilityType.Private, "Confirm_Hidden_ActionsTable", true)]
	[ControlDef("LineSeparatorUserControl", 0, ControlVisibilityType.Private, "LineSeparatorUserControl", true)]
	[ControlDef("ContextHelpUserControl", 0, ControlVisibilityType.Private, "ContextHelpUserControl", true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", 0, ControlVisibilityType.Private, "Table_LineSeparator_ContextHelp_Container", true)]
	[ControlDef("PopOverWebComponent", 0, ControlVisibilityType.Private, "PopOver_WC", true)]
	[ControlDef("PopOverSection", 0, ControlVisibilityType.Private, "PopOver_Section", true)]
	[ControlDef("ButtonConfirmYes", 0, ControlVisibilityType.Private, "I_ButtonConfirmYes", true)]
	[ControlDef("ButtonConfirmNo", 0, ControlVisibilityType.Private, "I_ButtonConfirmNo", true)]
	[ControlDef("TableConditionalConfirm", 0, ControlVisibilityType.Private, "TableConditionalConfirm", true)]
	[ControlDef("Section_CondConf_DialogInner", 0, ControlVisibilityType.Private, "Section_CondConf_Dialog_Inner", true)]
	[ControlDef("Section_CondConf_Dialog", 0, ControlVisibilityType.Private, "Section_CondConf_Dialog", true)]
	[ControlDef("PopOverUserControlName", 0, ControlVisibilityType.Private, "PopOver_UC", true)]
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel",
														typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = new string[] {
			"Title"})]

	public class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator
																					, IRulesGenerator
																					, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator,
																					INodeIsVisibleProperty, ILanviRaPreview
																					, LayoutNodes.IHTMLFormProcessor
																					, IDynamicVariablesGenerator
																					, Common.Helpers.PopOver.IPopOverGenerator
	, Common.IForm
	{
		
		// The implementer key Refresh matches the MethodDef named Refresh above, which is declared
		// External and Generated.
		[MethodImpl(MethodImplOptions.NoInlining), BaseDesignerNodeMethodImplementer("Refresh")]
		public string GenerateRefreshEvent()
		{
			
			bool isDynamic = IsDynamicLayoutInUse();
			StringBuilder sb = new StringBuilder();
			
			// Layout event code is appended before either early return, so it heads every form of
			// the Refresh output.
			AppendEventCodeFromLayout(sb, "Refresh");
			
			if (isDynamic)
			{
				// For a dynamic layout only the standard layout code and a call to the user
				// RefreshPage method are emitted, giving layout code, then dynamic code, then
				// "\r\nDo " plus the RefreshPage call text; all security, grid and wizard code
				// below is skipped.
				AppendDynamicLayoutStandardCode(sb, "Refresh");
				
				sb.AppendFormat("\r\nDo {0}", GetMethodCall("RefreshPage")); //CALL USER DEFINED REFRESH EVENT
				return sb.ToString();
			}
			// A form inside a wizard gets only the wizard step code and returns without any call
			// to RefreshPage or StartPage.
			if (this.IsInsideWizard())
			{
				AppendWizardStepCode(sb, "Refresh");
				return sb.ToString();
			}
			
			// Emitted first after the layout code, so in the generated text these checks come
			// before every initialization step that follows.
			CodeCheckAllSecurity(sb);

			
			
			CodeAttributesInitialization(sb);
			
			
			
			AppendMultipleSelectionInitializationCode(sb);
			
			
			AppendRefreshObjectSecurityCode(sb);
			
			
			
			
			// The user RefreshPage call comes after attribute, selection and security setup but
			// before the SDT update routines and grid initialization, so in the generated handler
			// the grids are set up after the user code runs.
			sb.AppendFormat("\r\nDo {0}", GetMethodCall("RefreshPage")); //CALL USER DEFINED REFRESH EVENT

			
			
			CodeUpdateAttributesSDTRoutines(sb);

			
			
			CodeGridsInitialization(sb);
			
			
			CodeInitializeStandAloneActionsRefresh(sb);
			

			
			// Each grid from SelectGrids adds, in this order, its multiple-selection variable
			// updates, its SDT update routines and its run-time selection code; with no grids this
			// loop adds nothing.
			foreach (BaseGridNode grid in this.SelectGrids())
			{
				
				
				StringBuilder eventCode = new StringBuilder();
				
				
				{
					CodeUpdateMultipleSelectionVariables(sb, grid);
				}
				if (!string.IsNullOrEmpty(eventCode.ToString()))
					{
						sb.Append("\r\nIf &HttpRequest.Method = HttpMethod.Get");
					}
				
	
				
				
				CodeUpdateSDTRoutines(sb, grid);
				
				CodeUpdateRunTimeSelection(sb, grid);

				if (!string.IsNullOrEmpty(eventCode.ToString()))
					{
						sb.Append("\r\nEndIf");
					}
					
			}
			
			CodeInitializeComboActions(sb);
			
			
			CodeVariablesInitialization(sb);
			
			AppendRefreshObjectSecurityCode(sb);
	
			CodeCheckAllSecurity(sb);
			
			// Only the conditional confirm variables are updated here; the confirm itself is
			// initialized after the StartPage call further down.
			CodeUpdateConditionalConfirmVariables(sb);

			
			
			
			
			
			// Wizard SDT handling is added only when a wizard main node exists; otherwise none of
			// this block's code is emitted.
			if (GetWizardMainNode() != null)
			{
				if (IsInsideWizard())
				{
					AppendWizardStepRefreshCode(sb);
				}
				else
				{
					AppendWizardSDTLoad(sb);
				}
			}

			// A form kept in resources skips the start object security code, but
			// AppendEndObjectSecurityCode at the end is still called for it.
			bool isMasterPage = this.IsInResources();
			if(!isMasterPage)
				AppendStartObjectSecurityCode(sb);

			// A regular form's Refresh output calls both user methods, RefreshPage first and
			// StartPage here near the end.
			sb.AppendFormat("\r\nDo {0}", GetMethodCall("StartPage")); //CALL USER DEFINED START EVENT

			// Unlike the Start handler, which first checks HasConditionalConfirm, Refresh
			// initializes the conditional confirm without any check.
			InitializeConditionalConfirm(sb);
			
			
			CodeInitializeComboActions(sb);

			AppendEndObjectSecurityCode(sb);


			
			return sb.ToString();
		}

		// The implementer key Start links this method to the MethodDef named Start, just as
		// GenerateRefreshEvent is linked to Refresh.
		[MethodImpl(MethodImplOptions.NoInlining), BaseDesignerNodeMethodImplementer("Start")]
		public string GenerateStartEvent()
		{
			bool isDynamic = IsDynamicLayoutInUse();
			StringBuilder sb = new StringBuilder();

			AppendEventCodeFromLayout(sb, "Start");
			
			// Dynamic layouts return right after the standard code; unlike Refresh, no call to a
			// user page method is added.
			if (isDynamic)
			{
				AppendDynamicLayoutStandardCode(sb, "Start");
				return sb.ToString();
			}
				
			// As in Refresh, a wizard step form gets only its step code and none of the security
			// or initialization code below.
			if (this.IsInsideWizard()) 
			{
				AppendWizardStepCode(sb, "Start");
				return sb.ToString();
			}
			
			CodeCheckAllSecurity(sb);

			// Here start object security is emitted before any initialization, whereas Refresh
			// emits it just before the StartPage call near its end; forms in resources skip it in
			// both.
			if (! this.IsInResources())
				AppendStartObjectSecurityCode(sb);

			
			// Start initializes variables, attributes, grids and then multiple selection, while
			// Refresh initializes attributes and multiple selection early and variables only after
			// the grid loop.
			CodeVariablesInitialization(sb);





			
			CodeAttributesInitialization(sb);
			
			CodeGridsInitialization(sb);

			AppendMultipleSelectionInitializationCode(sb);

			if (this.CheckForExceptions())
				sb.AppendFormat("\r\nIf &{0}.Method = SELDAZOHttpMethod.Get", this.HttpRequestVariable);

			// Activity log code is emitted only when ActivityLogValue is True; the class, default
			// items, items and IsSDT settings are passed along with the builder.
			if (this.ActivityLogValue == Modules.WebPanel.WebPanelModule_ActivityLog.True)
				this.CodeInitializeActivityLog(ActivityLogClass, ActivityLogValue, ActivityLogDefaultItems, ActivityLogItems, this.IsSDT, sb);

			
			// OpenPage is called in both branches, before grid start initialization and before
			// StartPage, so it is the first user method the generated Start handler calls.
			if (this.HasPageActivities())
			{
				sb.AppendFormat("\r\n\tDo {0}", GetMethodCall("OpenPage")); //CALL USER DEFINED OPEN PAGE HANDLER
				sb.Append("\r\n");
			}
			else
			{
				// Unlike the branch above, this Do is not indented and gets no trailing break.
				sb.AppendFormat("\r\nDo {0}", GetMethodCall("OpenPage")); //CALL USER DEFINED OPEN PAGE HANDLER
			}

			// Grid start initialization follows OpenPage, so it appears after the user's open-page
			// handling in the output.
			AppendStartEventGridInitializationCode(sb);

			if (IsInsideWizard())
			{
				AppendWizardStepStartCode(sb); 
				AppendWizardSDTLoad(sb);
				if (HasConditionalConfirm())
					this.InitializeConditionalConfirm(sb);
					
			}
			else
			{
				// For a form outside a wizard, StartPage is called before the rows-per-page code,
				// and the conditional confirm is initialized only when HasConditionalConfirm
				// reports one.
				sb.AppendFormat("\r\nDo {0}", GetMethodCall("StartPage")); //CALL USER DEFINED START EVENT
				AppendInitializeGridRowsPerPageCode(sb);
				if (HasConditionalConfirm())
					this.InitializeConditionalConfirm(sb);
			}
			

			//Standalone Action Call
			AppendStandaloneActionStartEventInitializationCode(sb);
			foreach (BaseGridNode grid in this.SelectGrids())
			{
				bool checkForExceptions = this.CheckForExceptions();
				if (checkForExceptions) sb.Append("\r\nIf &HttpRequest.Method = HttpMethod.Get");
				AppendStandaloneActionStartEventInitializationCode(sb);
				if (checkForExceptions) sb.Append("\r\nEndIf");
			}

			//Line Separator User Control
			sb.AppendFormat("\r\n{0}.Visible=False", this.TableConditionalConfirmControl);

			// The line separator start code follows the line that hides the conditional confirm
			// table, and end object security and pop-over code come after it.
			AppendLineSeparatorUserControlStartCode(sb);

			AppendEndObjectSecurityCode(sb);

			// Pop-over control code is the last block of every Start handler that is neither
			// dynamic nor inside a wizard.
			AppendPopOverControlsCode(sb);

			return sb.ToString();
		}
	}
}
