/*
 * Builds the text of a web form's Start event as one string. It starts with event code taken from
 * the layout object's events part and adds generated initialization code after it.
 * GenerateStartEvent follows one of two paths, chosen by whether the node's base root instance is
 * itself a WebFormNode. Layout code is parsed into method fragments. Lines inside the "//+
 * If.Grid" and "//+ If.Filters" blocks, plus the layout properties for filters and action regions,
 * are repeated once per grid, with identifiers replaced for that grid.
 */
using System;
using System.Linq;
using System.Text;
using Jalnora.Common.Collections;
using Jalnora.Common.Helpers;
using Jalnora.Common.Properties;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using LanviRa.Resources;
using LanviRa.Utils;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	#region Attributes Definitions

	// The ids declared in these attributes are the keys that GetVariableName, GetMethodName and
	// GetControlName take below, for example "HttpRequest", "OpenPage", "StartPage" and
	// "TableConditionalConfirm".
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Title")]

	[VariableDef("Window", VariableVisibilityType_Enum.Public, "Window", false)]
	[VariableDef("Message", VariableVisibilityType_Enum.Public, "Message", false)]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Private, "MultiRowCurrentIndex", true)]
	[VariableDef("InCollection", VariableVisibilityType_Enum.Private, "InCollection", true)]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.Public, "TrnContext", false)]
	[VariableDef("GridState", VariableVisibilityType_Enum.Private, "GridState", true)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Public, "GridStateFilterValue", true)]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Public, "TrnContextAtt", false)]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.Public, "GridStateKey", true)]
	[VariableDef("HttpRequest", VariableVisibilityType_Enum.Public, "HttpRequest", false)]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Public, "ConfirmationRequired", true)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.Private, "ActivityListItem", true)]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Public, "ConfirmMessage", true)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Private, "ConfirmationSubId", true)]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.Private, "ActivityList", true)]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Private, "LineSeparatorControlsList", true)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Public, "LineSeparatorControlsListItem", true)]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Private, "ControlsList", true)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Public, "ControlsListItem", true)]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Public, "ServerDateVariable", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.Public, "GridColumn", true)]
	[VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.Public, "SELDAZOFilterValuesSDT_{InternalName}", true)]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.Public, "ColumnTitle", true)]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Public, "GridColumnSelectedByDefault", true)]
	[VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.Public, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]

	[MethodDef("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.Standard, "Refresh", false)]
	[MethodDef("OpenPage", MethodType_Enum.UserCode, MethodVisibilityType_Enum.Hardsetted, "'U_OpenPage'", false)]

	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Public, "MultipleFilterItem_{InternalName}", true)]
	[MethodDef("Start", MethodType_Enum.Event, MethodVisibilityType_Enum.Standard, "Start", false)]

	[VariableDef("AttributeName", VariableVisibilityType_Enum.Public, "AttributeName", true)]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.Public, "WizardStepCompleted", true)]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Public, "WizardMainSDT", true)]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Public, "ServerNowVariable", true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.Public, "WizardData", true)]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Public, "WizardItemInCollection", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.Public, "GridColumns", true)]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.Public, "CurrentColumn", true)]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Public, "WizardItemIndex", true)]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.Public, "FoundColumn", true)]

	[MethodDef("StartPage", MethodType_Enum.UserCode, MethodVisibilityType_Enum.Hardsetted, "'U_StartPage'", false)]
	[MethodDef("RefreshPage", MethodType_Enum.UserCode, MethodVisibilityType_Enum.Hardsetted, "'U_RefreshPage'", false)]

	[MethodDef("GlobalWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "GlobalEvents.SELDAZO_WizardConfirm", true)]
	[MethodDef("UserWizardConfirm", MethodType_Enum.UserCode, MethodVisibilityType_Enum.Hardsetted, "'U_WizardConfirm'", true)]

	[ControlDef("Section_CondConf_Dialog", ControlType_Enum.UIControl, ControlVisibilityType_Enum.Private, "Section_CondConf_Dialog", true)]
	[ControlDef("Section_CondConf_DialogInner", ControlType_Enum.UIControl, ControlVisibilityType_Enum.Private, "Section_CondConf_Dialog_Inner", true)]
	[ControlDef("ButtonConfirmYes", ControlType_Enum.UIControl, ControlVisibilityType_Enum.Private, "I_ButtonConfirmYes", true)]
	[ControlDef("ButtonConfirmNo", ControlType_Enum.UIControl, ControlVisibilityType_Enum.Private, "I_ButtonConfirmNo", true)]
	[ControlDef("Confirm_Hidden_ActionsTable", ControlType_Enum.UIControl, ControlVisibilityType_Enum.Private, "Confirm_Hidden_ActionsTable", true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.UIControl, ControlVisibilityType_Enum.Private, "Table_LineSeparator_ContextHelp_Container", true)]
	[ControlDef("ContextHelpUserControl", ControlType_Enum.UIControl, ControlVisibilityType_Enum.Private, "ContextHelpUserControl", true)]
	[ControlDef("TableConditionalConfirm", ControlType_Enum.UIControl, ControlVisibilityType_Enum.Private, "TableConditionalConfirm", true)]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.UIControl, ControlVisibilityType_Enum.Private, "LineSeparatorUserControl", true)]
	[MethodDef("ConfirmNo", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'ConfirmNo'", true)]
	[MethodDef("ConfirmYes", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'ConfirmYes'", true)]

	#endregion Attributes Definitions

	public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, ObjectDesigner.Commands.IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator
	{
		// Binds this generator to the "Start" MethodDef declared above. The returned string
		// becomes the body of that event.
		[BaseDesignerNodeMethodImplementer("Start")]
		public string GenerateStartEvent()
		{
			StringBuilder sb;

			//para que se pueda sobrescribir el start event, y utilizar todas las variables
			// generadas sigo trabajando con el instance node
			WebFormNode instance = GetInstance<WebFormNode>();

			//es para evitar el stack overflow, si el metodo heredado no es un
			//override es porque es el mismo objeto
			bool IsNotOverride = instance.GetInstance<BaseDesignerRootNode>() as WebFormNode == null;

			//construyo el getstart de este objeto
			sb = new StringBuilder();
			// Layout event code is appended before anything else, so in both branches the layout's
			// Start lines come ahead of the generated initialization.
			AppendEventCodeFromLayout(sb, "Start");

			// The flag is true when the instance's base root node cannot be cast to WebFormNode.
			// In that case the full inline sequence is generated, and no StartPage call is
			// emitted.
			if (IsNotOverride)
			{
				// The order of these four matters for the emitted code: security checks run first,
				// then grid rows-per-page setup, then wizard main and wizard step start code.
				AppendMainObjectSecurityCode(sb);
				AppendInitializeGridRowsPerPageCode(sb);
				AppendWizardMainStartCode(sb);
				AppendWizardStepStartCode(sb);

				// The wizard data structure is loaded only when this form sits inside a wizard, so
				// a standalone form emits no wizard load lines.
				if (IsInsideWizard())
				{
					AppendWizardSDTLoad(sb);
				}

				// The OpenPage user method is called after security and wizard setup but before
				// grid initialization, so code in it can still affect what the grids start with.
				sb.AppendLine("Do " + GetMethodName("OpenPage"));

				AppendStartEventGridInitializationCode(sb);

				AppendStandaloneActionStartEventInitializationCode(sb);
				sb.AppendLine();

				// The conditional confirmation table is emitted as hidden at start. It is only
				// referenced when the form actually has a conditional confirm.
				if (this.HasConditionalConfirm())
				{
					sb.AppendLine(GetControlName("TableConditionalConfirm") + ".Visible=False");
				}

				AppendLineSeparatorUserControlStartCode(sb);

				AppendAttributesSectionsInitializationCode(sb);
			}
			else
			{
				// In this branch, initialization of confirm, grids, attributes, multiple selection
				// and variables is emitted first. Security, OpenPage and grid loading are all
				// wrapped in the HTTP GET check that follows.
				InitializeConditionalConfirm(sb);

				CodeGridsInitialization(sb);

				CodeAttributesInitialization(sb);

				AppendMultipleSelectionInitializationCode(sb);

				CodeVariablesInitialization(sb);

				AppendStandaloneActionStartEventInitializationCode(sb);

				// Emits an If on the request method, using the resolved HttpRequest variable name
				// with the "&" prefix. For example, "&HttpRequest.Method = SELDAZOHttpMethod.Get".
				// Because of this, the code inside runs only for GET requests.
				sb.AppendLine(String.Format("\r\nIf &{0}.Method = SELDAZOHttpMethod.Get", GetVariableName("HttpRequest")));
				AppendMainObjectSecurityCode(sb);
				sb.AppendLine(String.Format("\r\n\tDo {0}", GetMethodName("OpenPage")));

				// Each grid gets its load code inside the GET block, so grids are not reloaded on
				// other request methods.
				foreach (BaseGridNode g in SelectGrids())
				{
					CodeGridLoad(sb, g);
				}
				sb.AppendLine("\r\nEndIf");

				// StartPage is called outside the If block, so it runs for every request method.
				// AppendFormat adds no trailing newline here.
				sb.AppendFormat("\r\nDo {0}", GetMethodName("StartPage"));
			}

			// Dynamic layout code for "Start" is appended last in both branches.
			AppendDynamicLayoutStandardCode(sb, "Start");
			return sb.ToString();
		}

		// Emits section initialization for every Attributes node found anywhere under this node,
		// in the order SelectElements returns them.
		private void AppendAttributesSectionsInitializationCode(StringBuilder sb)
		{
			foreach (AttributesNode attributesNode in SelectElements("//Attributes"))
			{
				AppendSectionInitializationCode(attributesNode, sb);
			}
		}

		/// <summary>
		/// Appends the event code from layout. Normally the event is placed in layout properties
		/// with model lines (//+) and code of the event (visible to the user)
		/// </summary>
		/// <param name="sb">String builder.</param>
		/// <param name="methodId">Event search in layout</param>
		private void AppendEventCodeFromLayout(StringBuilder sb, string methodId)
		{			
			// The layout object is cast to WebPanel. Nothing is appended unless the layout type
			// declares that it carries event code.
			WebPanel layout = (WebPanel)GetLayoutObject();

			//Obtengo la llamada del evento
			if (!layout.GetPropertyValue<bool>("LanviRa_LayoutTypeHasEventsCode"))
			{
				return;
			}
			
			// The events source text is read from the layout's events part. A null, empty or
			// whitespace-only source ends the method with nothing appended.
			var events = (EventsPart) layout.Parts.Get<EventsPart>();
			var eventsCode = (string)events.Source;
			if (String.IsNullOrWhiteSpace(eventsCode))
				return;

			// The source is parsed into fragments and the first one whose Id equals methodId is
			// taken. If there is no match, or the match is not a MethodCode, the result is null
			// and nothing is appended.
			var currentMethod = CodeFragment.GetParsedEventLines(eventsCode)
				.FirstOrDefault(cf => cf.Id == methodId) as MethodCode;

			if (currentMethod == null)
				return;

			// Unconditional code goes first, then the per-grid expansions, so lines that apply to
			// the whole form come ahead of grid-specific ones.
			AppendUnconditionalEventCodeFromLayout(sb, currentMethod);

			AppendGridRelatedEventCodeFromLayout(sb, currentMethod);
		}

		private void AppendGridRelatedEventCodeFromLayout(StringBuilder sb, MethodCode currentMethod)
		{
			// Without grids, none of the grid blocks or layout properties are used.
			var grids = this.SelectGrids();
			if (grids.IsEmpty())
				return;

			// Collects the lines between a "//+ If.Filters" marker and the next "//-" marker. The
			// grid lines below are collected the same way from "//+ If.Grid" blocks.
			var gridGenericFilters = new BasicParser(currentMethod.ToString())
				.GetLinesInsideBlocks(new string[] { "//+ If.Filters" }, new string[] { "//-" });

			var gridActionsGenerics = new BasicParser(currentMethod.ToString())
				.GetLinesInsideBlocks(new string[] { "//+ If.Grid" }, new string[] { "//-" });

			// For each grid, the generic grid lines come first, then the filter lines, then the
			// action region code. Every line is passed through ReplaceIdentifier with that grid.
			// With two grids and three If.Grid lines, six lines are emitted.
			foreach (var grid in grids)
			{
				foreach (var actionLine in gridActionsGenerics)
				{
					sb.AppendLine(CodeUtil.ReplaceIdentifier(grid, actionLine));
				}

				var filters = grid.GetChildByType<FiltersNode>();

				if (filters != null)
				{
					// Generic filter lines are emitted only for grids whose filters node has
					// detailed filters. A grid without a filters node skips the whole filter
					// section.
					if (filters.HasDetailedFilters())
					{
						foreach (var genericFilterLine in gridGenericFilters)
						{
							sb.AppendLine(CodeUtil.ReplaceIdentifier(grid, genericFilterLine));
						}
					}
					
					//Load programmatically set layout grid filter values
					if (this.GetLayoutObject().HasGridLayoutWithFilters)
					{
						// The grid's filter layout selects which layout property supplies the code
						// that loads preset filter values. Layout values not listed in the switch
						// emit nothing.
						var filtersLayoutType = filters.FilterLayout;

						switch (filtersLayoutType)
						{
							case FilterLayoutEnum.Combined:
								var loadLayoutCombinedFilterCode = (string)currentMethod.GetProperty("CombinedFilters");
								sb.AppendLine(CodeUtil.ReplaceIdentifier(grid, loadLayoutCombinedFilterCode));
								break;

							case FilterLayoutEnum.OnlyGeneric:
								var loadLayoutGenericFilterCode = (string)currentMethod.GetProperty("OnlyGenericFilter");
								sb.AppendLine(CodeUtil.ReplaceIdentifier(grid, loadLayoutGenericFilterCode));
								break;

							case FilterLayoutEnum.OnlyDetailed:
								var loadLayoutDetailedFilterCode = (string)currentMethod.GetProperty("OnlyDetailedFilter");
								sb.AppendLine(CodeUtil.ReplaceIdentifier(grid, loadLayoutDetailedFilterCode));
								break;
						}
					}
				}

				ActionsNode actionsNode = grid.GetChildByType<ActionsNode>();

				// A grid without an actions node emits no region code.
				if (actionsNode != null)
				{
					// Each action region the layout offers is checked in turn. Its property code
					// is appended once per grid, provided at least one action under the grid has a
					// name that is valid for that region, however many actions match.
					foreach (string actionsRegion in this.GetLayoutObject().AvailableActionsRegions)
					{
						if (actionsNode.Nodes.Any((n) => Action.IsValidActionName(n.Name, actionsRegion)))
						{
							string gridLayoutActionsCode =
								(string)currentMethod.GetProperty(actionsRegion.GetRegionProperty());
							sb.AppendLine(CodeUtil.ReplaceIdentifier(grid, gridLayoutActionsCode));
						}
					}
				}
			}
		}
	}
}
