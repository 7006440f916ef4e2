/*
 * Builds the generated source of a web form's Refresh event by appending code fragments to one
 * StringBuilder in a fixed order and returning the text. The class-level attributes pair designer
 * names with the names used in generated code, including the StartPage and RefreshPage events that
 * the Refresh code calls. The layout's own Refresh code comes first. Next come the object security
 * opening code, an optional wizard data load and the StartPage call. Initialization code and
 * per-grid update code follow, with record security checks limited to GET requests. The
 * RefreshPage call, the closing security code and dynamic layout code finish the text.
 */
using Jalnora.Architecture.Common.Locations;
using Jalnora.Architecture.Common.Objects;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers.Properties;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.ObjectConstants;
using Jalnora.SELDAZO.WebPanelBuilderGen.OuterNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Utility;
using LanviRa.Resources;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using static Jalnora.SELDAZO.Common.CodeParseHelper;
using static Jalnora.SELDAZO.Common.CommonConstants;
using static Jalnora.SELDAZO.Common.CommonConstants.EventNames;
using static Jalnora.SELDAZO.Common.WebConstants.WebEventGeneratorConstants.UserControls;
using static Jalnora.SELDAZO.ObjectDesigner.Generator.NodeOnlineHelper;
using static Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.WidgetProperties;
using static Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.WidgetProperties.Activity;
using static Jalnora.SELDAZO.WebPanelBuilderGen.ObjectConstants.MetadataConstants.WebComponent;
using static Jalnora.SELDAZO.WebPanelBuilderGen.ObjectConstants.MetadataConstants.WebPanel;
using static Jalnora.SELDAZO.WebPanelBuilderGen.ObjectConstants.SpecializedSystemEvents.FilterIconOptions;
using static Jalnora.SELDAZO.WebPanelBuilderGen.ObjectConstants.TemplatesConstants.StandardLayoutsAndColumns;
using static Jalnora.SELDAZO.WebPanelBuilderGen.ObjectConstants.TemplatesConstants.StandardLayoutsAndColumns.ContextualHelp;
using static Jalnora.SELDAZO.WebPanelBuilderGen.ObjectConstants.TemplatesConstants.StandardLayoutsAndColumns.Wizard;
using static Jalnora.SELDAZO.WebPanelBuilderGen.ObjectConstants.TemplatesConstants.StandardLayoutsAndColumns.Wizard.ControlNames;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each ControlDef, MethodDef and VariableDef pairs a designer-side name with the name used in
	// generated code. Generated names containing {InternalName}, such as
	// MultipleFilterItem_{InternalName}, are templates rather than fixed names.
	[ControlDef("ButtonConfirmYes", ControlType_Enum.Standard_UI, ControlVisibilityType_Enum.Public, "I_ButtonConfirmYes", true)]
	[ControlDef("ButtonConfirmNo", ControlType_Enum.Standard_UI, ControlVisibilityType_Enum.Public, "I_ButtonConfirmNo", true)]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.Standard_UI, ControlVisibilityType_Enum.Public, "LineSeparatorUserControl", true)]
	[ControlDef("ContextHelpUserControl", ControlType_Enum.Standard_UI, ControlVisibilityType_Enum.Public, "ContextHelpUserControl", true)]

	[ControlDef("Section_CondConf_Dialog", ControlType_Enum.Standard_UI, ControlVisibilityType_Enum.Public, "Section_CondConf_Dialog", true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Standard_UI, ControlVisibilityType_Enum.Public, "Table_LineSeparator_ContextHelp_Container", true)]
	[ControlDef("PopOverSection", ControlType_Enum.Standard_UI, ControlVisibilityType_Enum.Public, "PopOver_Section", true)]
	[ControlDef("Section_CondConf_DialogInner", ControlType_Enum.Standard_UI, ControlVisibilityType_Enum.Public, "Section_CondConf_Dialog_Inner", true)]
	[ControlDef("Confirm_Hidden_ActionsTable", ControlType_Enum.Standard_UI, ControlVisibilityType_Enum.Public, "Confirm_Hidden_ActionsTable", true)]
	[ControlDef("TableConditionalConfirm", ControlType_Enum.Standard_UI, ControlVisibilityType_Enum.Public, "TableConditionalConfirm", true)]

	[MethodDef("RefreshPage", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "'U_RefreshPage'",false)]
	[MethodDef("ConfirmNo", MethodType_Enum.System, MethodVisibilityType_Enum.Public, "'ConfirmNo'", true)]
	[MethodDef("OpenPage", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "'U_OpenPage'",false)]
	[MethodDef("StartPage", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "'U_StartPage'",false)]
	[MethodDef("ConfirmYes", MethodType_Enum.System, MethodVisibilityType_Enum.Public, "'ConfirmYes'", true)]

	[ControlDef("PopOverUserControlName", ControlType_Enum.Standard_UI, ControlVisibilityType_Enum.Public, "PopOver_UC", true)]
	[ControlDef("PopOverWebComponent", ControlType_Enum.Standard_UI, ControlVisibilityType_Enum.Public, "PopOver_WC", true)]
	[MethodDef("PopOverActivateComponent", MethodType_Enum.System, MethodVisibilityType_Enum.Call, "PopOver_UC.ActivateComponent")]
	[MethodDef("PopOverClearComponent", MethodType_Enum.System, MethodVisibilityType_Enum.Call, "PopOver_UC.ClearComponent")]

	[MethodDef("GlobalWizardConfirm", MethodType_Enum.System, MethodVisibilityType_Enum.Public, "GlobalEvents.SELDAZO_WizardConfirm", true)]
	[MethodDef("UserWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "'U_WizardConfirm'", true)]

	[VariableDef("Message", VariableVisibilityType_Enum.System, "Message", false)]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.System, "TrnContext", false)]
	[VariableDef("Window", VariableVisibilityType_Enum.System, "Window", false)]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.User, "MultiRowCurrentIndex")]
	[VariableDef("InCollection", VariableVisibilityType_Enum.User, "InCollection")]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.System, "TrnContextAtt", false)]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.System, "ServerDateVariable")]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.System, "ServerNowVariable")]

	// System Filters variables.
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.System, "GridStateFilterValue")]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.System, "GridStateKey")]

	// Activity
	[VariableDef("GridState", VariableVisibilityType_Enum.User, "GridState")]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.User, "ActivityListItem")]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.User, "ActivityList")]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.System, "ConfirmationRequired")]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.System, "ConfirmMessage")]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.User, "ConfirmationSubId")]

	//LineSeparator
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.System, "LineSeparatorControlsListItem")]

	[VariableDef("HttpRequest", VariableVisibilityType_Enum.System, "HttpRequest", false)]

	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.User, "LineSeparatorControlsList")]

	//ContextHelp
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.User, "ControlsList")]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.System, "ControlsListItem")]

	//Wizard
	[VariableDef("WizardData", VariableVisibilityType_Enum.System, "WizardData")]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.System, "ColumnTitle")]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.System, "GridColumnSelectedByDefault")]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.System, "AttributeName")]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.System, "GridColumns")]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.System, "CurrentColumn")]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.System, "GridColumn")]
	[MethodDef("Start", MethodType_Enum.System, MethodVisibilityType_Enum.Call, "Start", false)]

	// Grid Control.
	[MethodDef("Refresh", MethodType_Enum.System, MethodVisibilityType_Enum.Call, "Refresh", false)]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.System, "MultipleFilterItem_{InternalName}")]
	[VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.System, "SELDAZOFilterValuesSDT_{InternalName}")]
	[VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.System, "SELDAZOFilterValuesSDTItem_{InternalName}")]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.System, "FoundColumn")]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.System, "WizardStepCompleted")]
	[VariableDef("SavedGridView", VariableVisibilityType_Enum.System, "SavedGridView")]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.System, "WizardItemIndex")]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.System, "WizardMainSDT")]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.System, "WizardItemInCollection")]
	[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.System, "PopOverControls")]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.System, "PopOverControlsItem")]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.System, "PopOverSelectedUrl")]
	[VariableDef("ActivityLogProperties")]
	[VariableDef("ActivityLogProperty")]
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "Title")]
	public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IGetCommands,
		INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, 
		PopOver.IPopOverGenerator, Common.IForm
	{                
		// NoInlining stops the JIT from inlining this method. The implementer attribute carries
		// the same "Refresh" name as the Refresh MethodDef declared on the class.
		[MethodImpl(MethodImplOptions.NoInlining)]
        [BaseDesignerNodeMethodImplementer("Refresh")]
        public string GenerateRefreshEvent()
		{
			StringBuilder sb;

			bool isForm = this is WebFormNode;
			sb = new StringBuilder();
			// Layout-supplied Refresh code is appended before anything else, so in the generated
			// text it comes ahead of the object security opening code.
			AppendEventCodeFromLayout(sb, "Refresh");

			if(isForm)
			{
				// Security opening code goes here, and AppendEndObjectSecurityCode is the last
				// step of this branch, so every fragment in between sits inside that pair; new
				// form steps belong before the closing call.
				AppendStartObjectSecurityCode(sb);

				// Wizard data load code is emitted only when a wizard main node exists; without
				// one, no wizard code is written.
				if(GetWizardMainNode() != null)				
				{
					AppendWizardSDTLoad(sb);
				}

				// The leading CRLF puts the Do statement on its own line whatever the previous
				// fragment ended with. StartPage is emitted before the initialization steps below,
				// so the user's StartPage call precedes the grid, attribute and variable
				// initialization code.
				sb.AppendFormat("\r\nDo {0}", this.CreateInternalCall("StartPage"));
				// Conditional confirm setup is emitted ahead of grid initialization and the
				// per-grid loop, keeping it near the start of the generated event.
				InitializeConditionalConfirm(sb);
				CodeGridsInitialization(sb);
				AppendMultipleSelectionInitializationCode(sb);
				CodeAttributesInitialization(sb);
				CodeVariablesInitialization(sb);
				CodeInitializeStandAloneActionsRefresh(sb);

				// Every grid returned by SelectGrids gets its own block of multiple-selection,
				// run-time selection and SDT update code; with no grids, the loop adds nothing.
				foreach(BaseGridNode grid in this.SelectGrids())
				{
					CodeUpdateMultipleSelectionVariables(sb, grid);
					CodeUpdateRunTimeSelection(sb, grid);
					CodeUpdateSDTRoutines(sb, grid);
					// A blank line after each grid's update code separates it from the security
					// check or the next grid's block.
					sb.AppendLine();

					// Record security code is considered only for grids with HasSecurity set;
					// other grids get just the update calls above.
					if (grid.HasSecurity)
					{
						// A separate builder lets the code find out whether the grid produced any
						// check before it writes the surrounding If and EndIf.
						StringBuilder securityCheck = new StringBuilder();
						grid.AppendCheckRecordSecurityCode(securityCheck);

						// An empty check produces no If/EndIf pair at all, so a secured grid with
						// nothing to check leaves no empty block in the generated event.
						if(!string.IsNullOrEmpty(securityCheck.ToString()))
						{
							// The grid's record check is wrapped in a test of the request method,
							// so at run time it runs only for GET requests.
							sb.AppendLine("If &HttpRequest.Method = HttpMethod.Get");
							sb.Append(securityCheck);
							sb.AppendLine("EndIf");
						}
					}
				}

				// Combo actions, the overall security check and attribute SDT routines come after
				// the grid loop, so their code follows every grid's block.
				CodeInitializeComboActions(sb);
				CodeCheckAllSecurity(sb);
				CodeUpdateAttributesSDTRoutines(sb);
				// RefreshPage is emitted after all initialization, grid updates and security
				// checks, making it the last generated call before the closing security code.
				sb.AppendFormat("\r\nDo {0}", this.CreateInternalCall("RefreshPage"));
				// AppendLine ends the Do line, so the closing security code starts on a fresh line
				// instead of running on after the call.
				sb.AppendLine();
				AppendEndObjectSecurityCode(sb);
			}
			else
			{
				foreach(BaseGridNode grid in this.SelectGrids())
				{
					grid.AppendRefreshEventCode(sb);
					CodeUpdatePagingControls(sb, grid);
					CodeUpdateMultipleSelectionVariables(sb, grid);
					CodeUpdateRunTimeSelection(sb, grid);
					CodeUpdateSDTRoutines(sb, grid);
				}
				CodeUpdateConditionalConfirmVariables(sb);
				CodeInitializeComboActions(sb);
				CodeUpdateAttributesSDTRoutines(sb);
				CodeCheckAllSecurity(sb);
				sb.AppendFormat("\r\nDo {0}", this.CreateInternalCall("RefreshPage"));
			}

			// This runs after either branch and appends the dynamic layout Refresh code last,
			// after the closing security code when the form branch was taken.
			AppendDynamicLayoutStandardCode(sb, "Refresh");

			// The returned string is the complete generated Refresh event, with each fragment in
			// the order it was appended above.
			return sb.ToString();
		}
	}
}
