/*
 * Turns a layout object's actions and action groups into generated artifacts: HTML or
 * abstract-layout markup, variable definitions, start-event code, confirm-dialog events, and
 * subroutines that show or hide actions as grid rows are selected. Subclasses supply the raw
 * actions, groups, grid attributes, instance, model and parent layout. GetAllActions flattens
 * direct actions and grouped actions into one list. Filter methods split that list by layout, row
 * selection and scope, then wrap the results in IActionImplementation objects that emit each
 * fragment. Refresh code branches on the SmoothUX setting: a value of "SMOOTH" selects the
 * &AllSelectedRows scheme with per-region visibility subroutines, and any other value selects the
 * RefreshGridActions scheme. The string constants name generated subroutines and variables, and
 * the same names are used both where a Sub is defined and where it is called with Do.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Helpers;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.BasicLayout;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.Common.Helpers;
using GarmeLin.SELDAZO.Common.Helpers.Actions;
using GarmeLin.SELDAZO.Common.Item;
using GarmeLin.SELDAZO.Common.SettingInterfaces;
using LanviRa.Utils;
using CommonGenerationHelpers_Action = Jalnora.SELDAZO.Common.CommonGenerationHelpers.Actions;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Artech.Common.Collections;
using Artech.Genexus.Common.Properties;
using GarmeLin.SELDAZO.Common.CommonElements;
using WebForm = Artech.Genexus.Common.Helpers.WebForm;
using Variables = Artech.Genexus.Common.Helpers.Variables;
namespace GarmeLin.SELDAZO.Common.CommonElements {
	#pragma warning disable CA1012, CS0108, CA1028, RCS1157, RCS1110
	/// <summary>
	/// Concrete subclasses must also implement IK2BInstanceElement, because the theme lookup casts
	/// this object to that interface.
	/// </summary>
	public abstract class CommonActions {

		/// <summary>
		/// Layout sentinel that switches off the layout filter in the helper getters, so they
		/// return every candidate.
		/// </summary>
		public const string All = "all";
		public const string ConfirmMessage = "ConfirmMessage";
		public const string ConfirmationSubId = "ConfirmationSubId";
		public const string TableConditionalConfirm = "TableConditionalConfirm";

		/// <summary>
		/// Sub emitted by GenerateDeprecatedRefreshGridActionsSubrutineCode and called from the
		/// click event of the non-smooth selection scheme.
		/// </summary>
		public const string RefreshActionsSubName = "RefreshGridActions"; //Obsolete
		public const string DisplayMultipleActions = "DisplayMultipleActions"; //Obsolete
		public const string DisplayMultipleGlobalActions = "DisplayMultipleGlobalActions";
		/// <summary>
		/// The generated Sub name is the string value "DisplayMultipleRowSelectedActions", not the
		/// constant's identifier, so generated code has to refer to it through this constant.
		/// </summary>
		public const string DisplayMultiplePageRelatedActions = "DisplayMultipleRowSelectedActions";
		public const string RefreshGlobalRelatedActions = "RefreshGlobalRelatedActions";
		public const string RefreshPageRelatedActions = "RefreshPageRelatedActions";
		public const string DisplaySingleActions = "DisplaySingleActions";
		public const string DisplayPersistentActions = "DisplayPersistentActions";
		public const string DisplayInGridActions = "DisplayInGridActions";
		public const string HideSingleActions = "HideSingleActions";
		public const string HideMultipleActions = "HideMultipleActions"; //Obsolete
		public const string HideMultipleGlobalActions = "HideMultipleGlobalActions";
		public const string HideMultiplePageRelatedActions = "HideMultiplePageRelatedActions";
		
		/// <summary>
		/// Generated Sub run from the row-checkbox click event; it resynchronises
		/// &amp;AllSelectedRows for every grid line.
		/// </summary>
		public const string ProcessSelectionSubroutineName = "ProcessSelection";
		/// <summary>
		/// Generated numeric variable that counts selected rows and drives the single and multiple
		/// visibility branches.
		/// </summary>
		public const string SelectedRowsAmountVariableName = "SelectedRowsAmount";
		/// <summary>
		/// Per-row boolean grid variable bound to each line's selection checkbox.
		/// </summary>
		public const string IsRowSelectedVariable = "Selected";
		public const string CheckAllVariable = "CheckAll";
		public const string ExecutionConditionFlag = "ExecutionConditionFlag";

		/// <summary>
		/// Used both as the name of the generated collection of selected rows and as the
		/// row-selection scope value that marks an action as "global" in GetMultipleGlobalActions.
		/// </summary>
		public const string AllSelectedRows = "AllSelectedRows";
		public const string LoadSelectedRowsSubroutineName = "LoadSelectedRows";
		/// <summary>
		/// Only the actions placed directly on the layout; actions inside groups are reached
		/// through GetActionGroups.
		/// </summary>
		public abstract IBaseCollection<CommonAction> GetActions();
		public abstract IBaseCollection<CommonActionGroup> GetActionGroups();
		/// <summary>
		/// Grid columns whose values get copied into each selected-row SDT item; those flagged as
		/// selected keys form the match condition.
		/// </summary>
		public abstract IEnumerable<IGenericGridItem> GetAssociatedGridAttributes();
		public abstract bool GetGenerateAnyActionSecurity();
		protected abstract LayoutObject GetParentLayoutObject();

		/// <summary>
		/// Checks only direct actions, not grouped ones: true when any of them is InGrid and its
		/// overflow setting is other than Never.
		/// </summary>
		public bool HasOverflowGridActions() {
			return GetActions().Any(a => a.GetLayout() == GeneratorConstants.InGrid && a.GetMoveToOverflowMenu() != GeneratorConstants.Never);
		}

		/// <summary>
		/// Resolves the theme through the instance, which must implement IGetObjectTheme; the
		/// TableActions* class names used for container tables come from here.
		/// </summary>
		private IActionsTheme GetIActionsTheme() {
			IActionsTheme theme;
			theme = ((this as IK2BInstanceElement).Instance as IGetObjectTheme).GetObjectTheme<IActionsTheme>(this as IK2BInstanceElement);
			return theme;
		}

		/// <summary>
		/// Selects actions that render inside grid rows: inline InGrid actions and any action with
		/// a link attribute. For the primary grid, actions inside an InGrid group are added as well
		/// and get their normal implementation. The secondary-grid branch leaves out group
		/// membership and asks for the secondary-grid implementation instead.
		/// </summary>
		public IEnumerable<IActionImplementation> GetGridActionHelpers(bool isGeneratingSecondaryGrid) {
			if (isGeneratingSecondaryGrid) {
				return GetAllActions().Where(action => ((action as CommonAction)?.GetLayout() == GeneratorConstants.InGrid) // inline
				  || action.LinkAttribute != null).Select(a => (a as CommonAction)?.GetImplementationForSecondaryGrid());
			} else {
				return GetAllActions().Where(action => ((action as CommonAction)?.GetLayout() == GeneratorConstants.InGrid) // inline
				  || action.GetActionGroup()?.GetLayout() == GeneratorConstants.InGrid
				  || action.LinkAttribute != null).Select(a => (a as CommonAction).GetImplementation());
			}
		}

		public abstract IK2BInstance GetInstance();
		public abstract KBModel GetKBModel();

		/// <summary>
		/// True when at least one standalone action (not in-grid, not a link, not inside an InGrid
		/// group) has the TwoPane layout.
		/// </summary>
		public bool ContainsMasterDetailActions() {
			return GetStandaloneActionHelpers(GeneratorConstants.TwoPane).Count() > 0;
		}


		/// <summary>
		/// Standalone actions exclude inline InGrid actions, link-attribute actions and members of
		/// InGrid groups. Every action from GetAllActions is treated as a CommonAction here, so
		/// non-CommonAction entries are not supported. A grouped action in a non-InGrid group stays
		/// in and is then filtered by its own layout, not its group's. For example, with layout
		/// "Top" only survivors whose GetLayout() is "Top" are returned, while All returns every
		/// survivor.
		/// </summary>
		private IEnumerable<IActionImplementation> GetStandaloneActionHelpers(string layout) {
			var actions = GetAllActions().Where(action => (action as CommonAction).GetLayout() != GeneratorConstants.InGrid // inline
													&& action.LinkAttribute == null
													&& (action.GetActionGroup() == null || action.GetActionGroup().GetLayout() != GeneratorConstants.InGrid)).Cast<CommonAction>();
			if (layout == All)
				return actions.Select(a => a.GetImplementation());

			return actions.Where(a => a.GetLayout() == layout).Select(a => a.GetImplementation());
		}

		/// <summary>
		/// Includes InGrid groups, unlike GetStandaloneActionGroupHelpers. The Select is lazy, so
		/// every enumeration builds new ActionGroup wrappers rather than reusing earlier ones.
		/// </summary>
		private IEnumerable<IActionImplementation> GetActionGroupHelpers(string layout) {
			var actions = GetActionGroups();
			if (layout == All)
				return actions.Select(a => new GarmeLin.SELDAZO.Common.Helpers.Actions.ActionGroup(a));

			return actions.Where(a => a.GetLayout() == layout).Select(a => new GarmeLin.SELDAZO.Common.Helpers.Actions.ActionGroup(a));
		}

		/// <summary>
		/// Same as GetActionGroupHelpers but with InGrid groups removed before the layout filter;
		/// used for markup, load code and initialization code.
		/// </summary>
		private IEnumerable<IActionImplementation> GetStandaloneActionGroupHelpers(string layout) {
			var actions = GetActionGroups().Where(a => a.GetLayout() != GeneratorConstants.InGrid);
			if (layout == All)
				return actions.Select(a => new GarmeLin.SELDAZO.Common.Helpers.Actions.ActionGroup(a));

			return actions.Where(a => a.GetLayout() == layout).Select(a => new GarmeLin.SELDAZO.Common.Helpers.Actions.ActionGroup(a));
		}

		/// <summary>
		/// Appends each helper's load code in enumeration order into the shared builder.
		/// </summary>
		private void LoadCodeAction(StringBuilder sb, IEnumerable<IActionImplementation> actionHelpers) {
			foreach (var action in actionHelpers)
				action.LoadAction(sb);
		}

		/// <summary>
		/// Scans grouped actions too, so a selection-enabled action inside a group also turns on
		/// row selection support.
		/// </summary>
		public bool HasRowSelection(string rowSelectionValue) {
			return GetAllActions().Any((a) => a.GetRowSelection() == rowSelectionValue);
		}

		/// <summary>
		/// Determines if an action related to the given position exists within the layout object
		/// </summary>
		/// <param name="position"></param>
		/// <returns></returns>
		public bool HasActionInPosition(string position) {
			// Compares the layout of direct actions and of the groups themselves; actions nested
			// in a group are not inspected individually.
			return GetActions().Any((a) => a.GetLayout() == position) || GetActionGroups().Any((ca) => ca.GetLayout() == position);
		}

		/// <summary>
		/// Applies only to the non-smooth scheme with a Multiple-selection action: it turns the
		/// Selected column title into a raw HTML check-all checkbox wired to a client checkall
		/// handler.
		/// </summary>
		public void InitializationCodeActions(StringBuilder sb, KBModel model) {
			if (HasRowSelection(GeneratorConstants.Multiple) && ShouldGenerateDeprecatedRowSelection(model)) {
				sb.AppendLine("&" + IsRowSelectedVariable + ".TitleFormat = 1");
				sb.AppendLine("&" + IsRowSelectedVariable + ".Title = '<input name=\"allbox\" type=\"checkbox\" value=\"Check All\" onClick=\"checkall(event);\" class=\"SELDAZOCheckBoxInGrid\" >'");
			}
		}
		/// <summary>
		/// Applies when some confirm action exists and this is not the secondary grid view, or when
		/// any in-grid action asks for confirmation. The same condition appears in
		/// DefineConfirmVariables, ConfirmOkCancelEvents and AppendConfirmAuxiliarySubroutines, so
		/// the dialog, its variables and its events are generated together.
		/// </summary>
		public void InitializeConfirmDialog(StringBuilder sb, bool isGeneratingSecondaryGridView) {
			if (((!isGeneratingSecondaryGridView) && HasConfirmAction()) || HasInGridConfirmAction()) {
				sb.AppendLine(TableConditionalConfirm + ".Visible = " + GeneratorConstants.False);
				// The ConfirmationSubId variable is hidden separately only in non-responsive
				// generation.
				if (!GetInstance().IsGeneratingResponsive) {
					sb.AppendLine("&" + ConfirmationSubId + ".Visible = " + GeneratorConstants.False);
				}
			}
		}
		public void LoadCodeStandaloneActions(StringBuilder sb, string layout) {
			LoadCodeAction(sb, GetStandaloneActionHelpers(layout));
		}
		/// <summary>
		/// Uses the group list without InGrid groups; grouped in-grid actions get their load code
		/// through LoadCodeGridActions instead.
		/// </summary>
		public void LoadCodeActionGroups(StringBuilder sb, string layout) {
			LoadCodeAction(sb, GetStandaloneActionGroupHelpers(layout));
		}
		public void LoadCodeGridActions(StringBuilder sb, bool isGeneratingSecondaryGrid) {
			LoadCodeAction(sb, GetGridActionHelpers(isGeneratingSecondaryGrid));
		}

		#region ActionsWebLayout methods

		/// <summary>
		/// Generates confirm modal dialog.
		/// </summary>
		/// <param name="model"></param>
		/// <param name="sb"></param>
		public static void FormConfirmHtml(KBModel model, ref StringBuilder sb) {
			SELDAZOGeneralSettings SELDAZOGeneralSettings = SELDAZOGeneralSettings.Get(model);
			sb.Append(WebForm.BeginTable(TableConditionalConfirm, "Table_ConditionalConfirm"));
			sb.Append("<TR align=\"center\" valign=\"middle\"><TD>");
			Dictionary<string, object> prop = new Dictionary<string, object> { { "visible", false } };
			sb.Append(WebForm.Variable(ConfirmationSubId, string.Empty, null, prop));
			// The dictionary is replaced, not edited, so the hidden flag stays on
			// ConfirmationSubId and only the message variable becomes read-only.
			prop = new Dictionary<string, object> { { "readonly", true } };
			sb.Append(WebForm.BeginSection(GeneratorConstants.Section_CondConf_Dialog, GeneratorConstants.Section_CondConf_Dialog));
			sb.Append(WebForm.BeginSection(GeneratorConstants.Section_CondConf_DialogInner, GeneratorConstants.Section_CondConf_DialogInner));
			sb.Append(WebForm.Variable(ConfirmMessage, "Attribute_ConditionalConfirm", null, prop));
			sb.Append(WebFormHelper.BeginSection("ConditionalConfirmButtons", GeneratorConstants.Section_CondConf_Buttons));
			sb.Append(WebForm.Button("I_ButtonConfirmYes", SELDAZOGeneralSettings.GetPropertyValue<string>("ConfirmOKClass"), SELDAZOGeneralSettings.GetPropertyValue<string>("ConfirmOK"), GeneratorConstants.ConfirmYes));
			sb.Append(WebForm.Button("I_ButtonConfirmNo", SELDAZOGeneralSettings.GetPropertyValue<string>("ConfirmCancelClass"), SELDAZOGeneralSettings.GetPropertyValue<string>("ConfirmCancel"), GeneratorConstants.ConfirmNo));
			// Three sections were opened (dialog, inner, buttons), so these three EndSection calls
			// close them innermost first before the cell and table are closed.
			sb.Append(WebFormHelper.EndSection());
			sb.Append(WebFormHelper.EndSection());
			sb.Append(WebFormHelper.EndSection());
			sb.Append("</TD></TR>");
			sb.Append(WebForm.EndTable());
		}


		public static void FormConfirmActions(KBModel model, ref StringBuilder sb) {
			FormConfirmHtml(model, ref sb);
		}

		/// <summary>
		/// Returns an empty string when neither groups nor standalone actions produce HTML for
		/// "Bottom"; otherwise a one-row table with the groups cell before the standalone cell,
		/// each cell present only if it has content.
		/// </summary>
		public string ToHtmlActionsBottom() {
			StringBuilder mainSB = new StringBuilder();
			string actionHtmlGroup = FormActionGroups("Bottom");
			string actionHtml = FormStandaloneActions("Bottom");
			if (!string.IsNullOrEmpty(actionHtml) || !string.IsNullOrEmpty(actionHtmlGroup)) {
				mainSB.Append(WebForm.BeginTable("SELDAZOTableActionsBottomContainer", GetIActionsTheme().TableActionsBottom));
				mainSB.Append("<TR>");
				if (!string.IsNullOrEmpty(actionHtmlGroup)) {
					mainSB.Append("<TD>");
					mainSB.Append(actionHtmlGroup);
					mainSB.Append("</TD>");
				}
				if (!string.IsNullOrEmpty(actionHtml)) {
					mainSB.Append("<TD>");
					mainSB.Append(actionHtml);
					mainSB.Append("</TD>");
				}
				mainSB.Append("</TR>");
				mainSB.Append(WebForm.EndTable());
			}
			return mainSB.ToString();
		}

		/// <summary>
		/// Unlike the bottom variant, always emits the container table with both cells even when
		/// nothing is placed at "Top (Left)".
		/// </summary>
		public string ToHtmlActionsLeft() {
			StringBuilder mainSB = new StringBuilder();
			mainSB.Append(WebForm.BeginTable("SELDAZOTableActionsLeftContainer", GetIActionsTheme().TableActionsLeft));
			mainSB.Append("<TR>");
			mainSB.Append("<TD>");
			mainSB.Append(FormActionGroups("Top (Left)"));
			mainSB.Append("</TD><TD>");
			mainSB.Append(FormStandaloneActions("Top (Left)"));
			mainSB.Append("</TD>");
			mainSB.Append("</TR>");
			mainSB.Append(WebForm.EndTable());
			return mainSB.ToString();
		}

		/// <summary>
		/// Always emits the container for "Top", with groups in the first cell and standalone
		/// actions in the second.
		/// </summary>
		public string ToHtmlActionsTop() {
			StringBuilder mainSB = new StringBuilder();
			mainSB.Append(WebForm.BeginTable("SELDAZOTableActionsTopContainer", GetIActionsTheme().TableActionsTop));
			mainSB.Append("<TR><TD>");
			mainSB.Append(FormActionGroups("Top"));
			mainSB.Append("</TD><TD>");
			mainSB.Append(FormStandaloneActions("Top"));
			mainSB.Append("</TD></TR>");
			mainSB.Append(WebForm.EndTable());
			return mainSB.ToString();
		}

		/// <summary>
		/// Always emits the container for "Top (Right)", with the same group-then-standalone cell
		/// order.
		/// </summary>
		public string ToHtmlActionsRight() {
			StringBuilder mainSB = new StringBuilder();
			mainSB.Append(WebForm.BeginTable("SELDAZOTableActionsRightContainer", GetIActionsTheme().TableActionsRight));
			mainSB.Append("<TR>");
			mainSB.Append("<TD>");
			mainSB.Append(FormActionGroups("Top (Right)"));
			mainSB.Append("</TD><TD>");
			mainSB.Append(FormStandaloneActions("Top (Right)"));
			mainSB.Append("</TD>");
			mainSB.Append("</TR>");
			mainSB.Append(WebForm.EndTable());
			return mainSB.ToString();
		}


		#endregion


		#region ToAbstractMethods

		/// <summary>
		/// The conditional-confirm web form for the abstract layout is delegated to the shared
		/// generation helper, keyed by the TableConditionalConfirm control name.
		/// </summary>
		public static void FormConfirmAbstract(KBModel model, StringBuilder sbConditionalConfirm) {
			CommonGenerationHelpers_Action.AppendConfirmActionWebForm(sbConditionalConfirm, model, TableConditionalConfirm);
		}

		/// <summary>
		/// Counts only actions that implement IActionNoInsideCombo with layout InGrid; see
		/// GetInGridActions.
		/// </summary>
		internal bool HasInGridAction() {
			return GetInGridActions(GetAllActions()).Any();
		}

		/// <summary>
		/// True when an inline in-grid CommonAction has security generation turned on.
		/// </summary>
		public bool HasInGridActionWithSecurity() {
			return GetInGridActions(GetAllActions()).Where(a => a is CommonAction).Any(a => ((a as CommonAction).GetGenerateSecurity()));
		}

		public static void AbstractFormConfirmActions(KBModel model, StringBuilder sbConditionalConfirm) {
			FormConfirmAbstract(model, sbConditionalConfirm);
		}

		/// <summary>
		/// Returns null, not an empty string, when the region has no standalone or group markup.
		/// Otherwise the result is a flex table named and classed from the region, with standalone
		/// actions placed before groups (the reverse of the HTML bottom order). For a region not
		/// listed in GetActionsTableClass the class passed is null.
		/// </summary>
		public string ToAbstractLayoutActionsForRegion(string region) {
			string actionHtml = AbstractFormStandaloneActions(region);
			string actionHtmlGroup = AbstractFormActionGroups(region);
			if (!string.IsNullOrEmpty(actionHtml) || !string.IsNullOrEmpty(actionHtmlGroup)) {
				StringBuilder mainSB = new StringBuilder();

				mainSB.Append(WebLayoutHelper.BeginFlexTable(ActionLayoutHelper.GetActionsTableControlName(region),
					GetActionsTableClass(region),
					FlexClassThemeStyle.AlignItems_Enum.Middle));

				mainSB.Append(WebLayoutHelper.BeginTableRow());
				if (!string.IsNullOrEmpty(actionHtml)) { mainSB.Append(actionHtml); }
				if (!string.IsNullOrEmpty(actionHtmlGroup)) { mainSB.Append(actionHtmlGroup); }
				mainSB.Append(WebLayoutHelper.EndTableRow());
				mainSB.Append(WebLayoutHelper.EndTable());

				return mainSB.ToString();
			}
			return null;
		}

		public string AbstractFormActionGroups(string layout) {
			return AbstractFormAction(GetStandaloneActionGroupHelpers(layout));
		}

		public string FormActionGroups(string layout) {
			return FormAction(GetStandaloneActionGroupHelpers(layout));
		}

		/// <summary>
		/// Always uses the primary-grid selection of in-grid actions.
		/// </summary>
		public string AbstractFormGridActions() {
			return AbstractFormAction(GetGridActionHelpers(isGeneratingSecondaryGrid: false));
		}

		/// <summary>
		/// Concatenates each helper's abstract-layout output in enumeration order with no
		/// separator.
		/// </summary>
		private string AbstractFormAction(IEnumerable<IActionImplementation> actionHelpers) {
			StringBuilder html = new StringBuilder();
			foreach (var action in actionHelpers)
				html.Append(action.ToAbstractLayout());

			return html.ToString();
		}

		/// <summary>
		/// Same concatenation as AbstractFormAction but with each helper's HTML output.
		/// </summary>
		private string FormAction(IEnumerable<IActionImplementation> actionHelpers) {
			StringBuilder html = new StringBuilder();
			foreach (var action in actionHelpers)
				html.Append(action.ToHtml());

			return html.ToString();
		}

		/// <summary>
		/// The comparison is exact and case-sensitive: any SmoothUX value other than "SMOOTH"
		/// selects the deprecated row-selection scheme.
		/// </summary>
		public bool ShouldGenerateDeprecatedRowSelection(KBModel model) {
			return SELDAZOGeneralSettings.Get(model).GetSmoothUXValue() != "SMOOTH";
		}

		/// <summary>
		/// The &amp;CheckAll header checkbox is generated only in smooth mode, only when some
		/// action uses Multiple selection, and only for OnePageAtATime paging.
		/// </summary>
		public bool ShouldGenerateNewCheckAll(KBModel model, string gridPagingMode) {
			return (!ShouldGenerateDeprecatedRowSelection(model)) && HasRowSelection(GeneratorConstants.Multiple) && gridPagingMode == GeneratorConstants.OnePageAtATime;
		}

		/// <summary>
		/// In smooth mode, any Single or Multiple selection action requires the generated
		/// &amp;Selected.Click handling and UpdateSelection.
		/// </summary>
		public bool GenerateSelectedClick(KBModel model) {
			return !ShouldGenerateDeprecatedRowSelection(model) && (HasRowSelection(GeneratorConstants.Multiple) || HasRowSelection(GeneratorConstants.Single));
		}

		public string FormGridActions() {
			return FormAction(GetGridActionHelpers(isGeneratingSecondaryGrid: false));
		}

		public string FormStandaloneActions(string layout) {
			return FormAction(GetStandaloneActionHelpers(layout));
		}

		public string AbstractFormStandaloneActions(string layout) {
			return AbstractFormAction(GetStandaloneActionHelpers(layout));
		}

		public void DefineVariablesStandaloneActions(string layout, IDictionary<string, string> varDefinitions) {
			DefineActionVariables(GetStandaloneActionHelpers(layout), varDefinitions);
		}

		/// <summary>
		/// Uses the full group list including InGrid groups, whereas load and initialization code
		/// use the list without them.
		/// </summary>
		public void DefineVariablesActionGroups(string layout, IDictionary<string, string> varDefinitions) {
			DefineActionVariables(GetActionGroupHelpers(layout), varDefinitions);
		}

		public void DefineVariablesGridActions(IDictionary<string, string> varDefinitions, bool isGeneratingSecondaryGrid) {
			DefineActionVariables(GetGridActionHelpers(isGeneratingSecondaryGrid), varDefinitions);

		}

		private void DefineActionVariables(IEnumerable<IActionImplementation> actionHelpers, IDictionary<string, string> varDefinitions) {
			foreach (var action in actionHelpers)
				action.DefineVariable(varDefinitions);
		}

		/// <summary>
		/// The Window variable is defined when an action targets a popup, or unconditionally when
		/// force is set.
		/// </summary>
		public void DefineWindowsVariable(IDictionary<string, string> varDefinitions, bool force) {
			if (HasWindowsAction() || force) {
				Helper.AddVariable(varDefinitions, "Window", Variables.Extended("Window", "Window", "Window"));
			}
		}

		/// <summary>
		/// Uses the same guard as InitializeConfirmDialog. For in-grid confirmations it defines one
		/// variable per selected-key grid column, named through GridAction and typed from that
		/// column's attribute, so the row key can be kept while the dialog is open. The two dialog
		/// variables are then defined as character(20).
		/// </summary>
		public void DefineConfirmVariables(IDictionary<string, string> varDefinitions, bool isGeneratingSecondaryGrid) {
			if (((!isGeneratingSecondaryGrid) && HasConfirmAction()) || HasInGridConfirmAction()) {
				if (HasInGridConfirmAction()) {
					foreach (var item in GetAssociatedGridAttributes()) {
						if (item.GetIsSelectedKey()) {
							Helper.AddVariable(varDefinitions, GridAction.GetSelectedKeyName(item.GetColumnName()), Variables.BasedOnAttribute(GridAction.GetSelectedKeyName(item.GetColumnName()), item.GetAttribute()));
						}
					}
				}
				Helper.AddVariable(varDefinitions, ConfirmationSubId, Variables.Basic(ConfirmationSubId, ConfirmationSubId, eDBType.CHARACTER, 20));
				Helper.AddVariable(varDefinitions, ConfirmMessage, Variables.Basic(ConfirmMessage, ConfirmMessage, eDBType.CHARACTER, 20));
			}
		}

		/// <summary>
		/// Popup-targeted actions need the Window variable (see DefineWindowsVariable).
		/// </summary>
		private bool HasWindowsAction() {
			return GetAllActions().Any((a) => a.GetTarget() == GeneratorConstants.PopUp);
		}

		/// <summary>
		/// Runs start-event initialization for every group wrapper, InGrid groups included.
		/// </summary>
		public void AppendStartEventInitializationCode(StringBuilder sb) {
			foreach (ActionGroup actionImplementation in GetActionGroupHelpers(All).Cast<ActionGroup>()) {
				actionImplementation.AppendStartEventInitializationCode(sb);
			}
		}


		#endregion
		#region InitializeActions
		/// <summary>
		/// Generates code snipet which should be located inside the start event
		/// </summary>
		/// <param name="sb">Actions SB</param>
		public void InitializeActions(StringBuilder sb) {
			// The order is fixed: the legacy check-all title first, then standalone actions,
			// non-InGrid groups and grid actions, with the confirm dialog hidden last.
			InitializationCodeActions(sb, GetKBModel());
			InitializationCodeStandaloneActions(sb, All);
			InitializationCodeActionGroups(sb, All);
			InitializationCodeGridActions(sb);
			if (HasConfirmAction()) {
				// Outside smooth UX, hiding the confirm dialog is wrapped in an If on the HTTP
				// request method, so it runs only on GET requests.
				bool isSmoothUX = SELDAZOGeneralSettings.Get(GetKBModel()).HasSmoothUX();
				if (!isSmoothUX) {
					sb.AppendLine($"If {StandardVariables.HttpRequest.Name}.Method = HttpMethod.Get");
				}
				InitializeConfirmDialog(sb, false);
				if (!isSmoothUX) {
					sb.AppendLine("EndIf");
				}
			}
		}
		#endregion InitializeActions
		#region ActionEvents

		public void StandaloneActionEvents(ref StringBuilder sb, string layout) {
			ActionEvents(ref sb, GetStandaloneActionHelpers(layout));
		}

		/// <summary>
		/// Forwards the caller's builder by ref, so a helper that replaced the builder would be
		/// seen by the caller.
		/// </summary>
		public void GridActionEvents(StringBuilder sb, bool isGeneratingSecondaryGrid) {
			ActionEvents(ref sb, GetGridActionHelpers(isGeneratingSecondaryGrid));
		}

		/// <summary>
		/// Emits events for every group, InGrid groups included.
		/// </summary>
		public void ActionGroupEvents(ref StringBuilder sb, string layout) {
			ActionEvents(ref sb, GetActionGroupHelpers(layout));
		}

		public void InitializationCodeGridActions(StringBuilder sb) {
			InitializationCode(sb, GetGridActionHelpers(isGeneratingSecondaryGrid: false));
		}

		public void InitializationCodeStandaloneActions(StringBuilder sb, string layout) {
			InitializationCode(sb, GetStandaloneActionHelpers(layout));
		}

		public void InitializationCodeActionGroups(StringBuilder sb, string layout) {
			InitializationCode(sb, GetStandaloneActionGroupHelpers(layout));
		}

		/// <summary>
		/// Each helper receives the same ref builder in turn, so event text is appended in helper
		/// order.
		/// </summary>
		private void ActionEvents(ref StringBuilder sb, IEnumerable<IActionImplementation> actionHelpers) {
			foreach (IActionImplementation action in actionHelpers)
				action.Event(ref sb);
		}

		private void InitializationCode(StringBuilder sb, IEnumerable<IActionImplementation> actionHelpers) {
			foreach (IActionImplementation action in actionHelpers) {
				action.InitializationCode(ref sb);
			}
		}

		#endregion ActionEvents
		#region ActionLogic


		/// <summary>
		/// In smooth mode returns an empty string, because grid-action security is loaded in the
		/// refresh event instead (see LoadActivityListSDTRefreshEvent). Otherwise it emits one line
		/// per grid action, adding a newline even when an action's security code is empty.
		/// </summary>
		public string LoadActivityListSDTStartEvent(KBModel model) {
			StringBuilder sb = new StringBuilder();
			if (SELDAZOGeneralSettings.Get(model).GetSmoothUXValue() == "SMOOTH") {
				return sb.ToString();
			}
			foreach (IActionImplementation action in GetGridActionHelpers(isGeneratingSecondaryGrid: false)) {
				sb.AppendLine(action.LoadSecurityAction());
			}
			return sb.ToString();
		}

		/// <summary>
		/// Grid-action security lines are added here only in smooth mode, mirroring the start-event
		/// variant. Standalone actions and every group, including InGrid groups, are always loaded
		/// at refresh.
		/// </summary>
		public string LoadActivityListSDTRefreshEvent(KBModel model) {
			StringBuilder sb = new StringBuilder();
			if (SELDAZOGeneralSettings.Get(model).GetSmoothUXValue() == "SMOOTH") {
				foreach (IActionImplementation action in GetGridActionHelpers(isGeneratingSecondaryGrid: false)) {
					sb.AppendLine(action.LoadSecurityAction());
				}
			}

			foreach (IActionImplementation action in GetStandaloneActionHelpers(All)) {
				sb.AppendLine(action.LoadSecurityAction());
			}
			foreach (IActionImplementation action in GetActionGroupHelpers(All)) {
				sb.AppendLine(action.LoadSecurityAction());
			}
			return sb.ToString();
		}


		/// <summary>
		/// The LoadSelectedRows subroutine rebuilds &amp;SelectedRows from scratch by walking the
		/// grid and copying every associated column of each selected line into a new
		/// &amp;SelectedRow item. Confirm subroutines for the primary view are always appended
		/// afterwards, so the result may hold only those, or nothing.
		/// </summary>
		public string AuxiliarSubroutines(KBModel model, bool shouldGenerateWithoutBaseTable) {
			StringBuilder auxiliarSubroutines = new StringBuilder();
			if (ShouldGenerateLoadSelectedRowsSubroutine(model)) {
				auxiliarSubroutines.AppendLine($"Sub '{LoadSelectedRowsSubroutineName}'");
				auxiliarSubroutines.AppendLine("&SelectedRows = new()");
				auxiliarSubroutines.AppendLine("For Each line In Grid");
				auxiliarSubroutines.AppendLine($"If &{IsRowSelectedVariable} = True");
				auxiliarSubroutines.AppendLine("&SelectedRow = new()");
				foreach (IGenericGridItem item in GetAssociatedGridAttributes()) {
					// Attribute columns are read through their grid control name, which depends on
					// shouldGenerateWithoutBaseTable; other grid items use their plain column
					// name.
					string itemValue = item is CommonAttribute ? (item as CommonAttribute).GetGridColumnControlName(shouldGenerateWithoutBaseTable) : item.GetColumnName();
					auxiliarSubroutines.AppendLine($"&SelectedRow.{item.GetMultiRowSdtMemberName()} = {itemValue}");
				}
				auxiliarSubroutines.AppendLine("&SelectedRows.Add(&SelectedRow)");
				auxiliarSubroutines.AppendLine("EndIf");
				auxiliarSubroutines.AppendLine("EndFor");
				auxiliarSubroutines.AppendLine("EndSub");
			}
			AppendConfirmAuxiliarySubroutines(auxiliarSubroutines, isGeneratingSecondaryGridView: false);
			return auxiliarSubroutines.ToString();
		}


		/// <summary>
		/// Grid-action confirm subroutines always come from the primary-grid selection, even for
		/// the secondary view; standalone confirm subroutines are added only outside the secondary
		/// view.
		/// </summary>
		public void AppendConfirmAuxiliarySubroutines(StringBuilder sb, bool isGeneratingSecondaryGridView) {
			if (((!isGeneratingSecondaryGridView) && HasConfirmAction()) || HasInGridConfirmAction()) {
				foreach (IActionImplementation action in GetGridActionHelpers(isGeneratingSecondaryGrid: false)) {
					action.GetConfirmSubroutines(sb);
				}
				if (!isGeneratingSecondaryGridView) {
					foreach (IActionImplementation action in GetStandaloneActionHelpers(All)) {
						action.GetConfirmSubroutines(sb);
					}
				}
			}
		}


		/// <summary>
		/// In the deprecated scheme any Single or Multiple selection action needs LoadSelectedRows.
		/// In smooth mode it is needed for Single selection, or for Multiple selection with
		/// OnlyVisibleRows scope; Multiple actions scoped to all selected rows do not trigger it on
		/// their own.
		/// </summary>
		private bool ShouldGenerateLoadSelectedRowsSubroutine(KBModel model) {
			if (ShouldGenerateDeprecatedRowSelection(model)) {
				if (HasRowSelection(GeneratorConstants.Single) || HasRowSelection(GeneratorConstants.Multiple)) {
					return true;
				}
				return false;
			}

			if (HasRowSelection(GeneratorConstants.Single)) {
				return true;
			} else {
				return GetAllActions().Any((ac) => (ac.GetRowSelection() == GeneratorConstants.Multiple) && (ac.GetRowSelectionScope() == GeneratorConstants.OnlyVisibleRows));
			}


		}

		/// <summary>
		/// Emits the cancel and confirm handlers for the dialog. Responsive generation hooks the
		/// table control's OnCancelClicked and OnOKClicked events, and otherwise the user events
		/// named by ConfirmNo and ConfirmYes, which are the event names given to the buttons in
		/// FormConfirmHtml. Cancel clears the pending &amp;ConfirmationSubId and hides the dialog;
		/// confirm hides it and opens a Do Case that each action fills with its own branch.
		/// </summary>
		public void ConfirmOkCancelEvents(StringBuilder sb, bool isGeneratingSecondaryGrid) {
			if (((!isGeneratingSecondaryGrid) && HasConfirmAction()) || HasInGridConfirmAction()) {

				if (GetInstance().IsGeneratingResponsive) {
					sb.AppendLine("Event " + TableConditionalConfirm + ".OnCancelClicked");
				} else
					sb.AppendLine("Event '" + GeneratorConstants.ConfirmNo + "'");
				sb.AppendLine("&" + ConfirmationSubId + " = \"\"");
				sb.AppendLine(TableConditionalConfirm + ".Visible = " + GeneratorConstants.False);
				sb.AppendLine("EndEvent");

				if (GetInstance().IsGeneratingResponsive) {
					sb.AppendLine("Event " + TableConditionalConfirm + ".OnOKClicked");
				} else
					sb.AppendLine("Event '" + GeneratorConstants.ConfirmYes + "'");
				sb.AppendLine(TableConditionalConfirm + ".Visible = " + GeneratorConstants.False);
				sb.AppendLine("Do Case");
				foreach (IActionImplementation action in GetGridActionHelpers(isGeneratingSecondaryGrid: false)) {
					action.GetSubroutineToCallInConfirmYesEvent(ref sb);
				}
				if (!isGeneratingSecondaryGrid) {
					// Standalone actions add their confirm branch only outside the secondary grid
					// view, matching the subroutines emitted by AppendConfirmAuxiliarySubroutines.
					foreach (IActionImplementation action in GetStandaloneActionHelpers(All)) {
						action.GetSubroutineToCallInConfirmYesEvent(ref sb);
					}
				}
				sb.AppendLine("EndCase");
				sb.AppendLine("EndEvent");
			}
		}

		/// <summary>
		/// Computed over all actions including grouped ones; it is separate from the abstract
		/// GetGenerateAnyActionSecurity that subclasses implement.
		/// </summary>
		public bool GenerateAnyActionSecurity => GetAllActions().Any((a) => a.GetGenerateSecurity());

		/// <summary>
		/// Casts every action to CommonAction; returns at the first action with confirmation
		/// enabled.
		/// </summary>
		public bool HasConfirmAction() {
			foreach (CommonAction action in GetAllActions().Cast<CommonAction>()) {
				if (action.GetConfirm()) {
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Like HasConfirmAction but also requires the action's own layout to be InGrid, so members
		/// of an InGrid group count only if their own layout is InGrid.
		/// </summary>
		public bool HasInGridConfirmAction() {
			foreach (CommonAction action in GetAllActions().Cast<CommonAction>()) {
				if (action.GetConfirm() && action.GetLayout() == GeneratorConstants.InGrid)
					return true;
			}
			return false;
		}

		/// <summary>
		/// Materialised once into a list: direct actions in their collection order, then each
		/// group's members group by group. Callers can enumerate the result repeatedly without
		/// calling the abstract getters again.
		/// </summary>
		public IEnumerable<IAction> GetAllActions() {
			List<IAction> result = new List<IAction>();
			GetActions().ForEach(action => result.Add(action));
			GetActionGroups().ForEach(c => c.GetActionsInGroup().ForEach(action => result.Add(action)));
			return result;
		}

		/// <summary>
		/// Multiple-selection actions whose scope is AllSelectedRows; their visibility depends on
		/// &amp;AllSelectedRows.Count, which spans pages, rather than on the current page.
		/// </summary>
		private IEnumerable<IAction> GetMultipleGlobalActions(IEnumerable<IAction> allActions) {
			return GetMultipleActions(allActions).Where(a => a.GetRowSelectionScope() == AllSelectedRows);
		}

		/// <summary>
		/// Multiple-selection actions scoped to OnlyVisibleRows; their visibility depends on
		/// selections in the current grid page.
		/// </summary>
		private IEnumerable<IAction> GetMultiplePageRelatedActions(IEnumerable<IAction> allActions) {
			return GetMultipleActions(allActions).Where(a => a.GetRowSelectionScope() == GeneratorConstants.OnlyVisibleRows);
		}

		/// <summary>
		/// Only actions shown "only if available" count as Multiple; the others fall into the
		/// persistent set.
		/// </summary>
		private IEnumerable<IAction> GetMultipleActions(IEnumerable<IAction> allActions) {
			return GetActionsOutsideGrid(allActions).Where(a => a.GetRowSelection() == GeneratorConstants.Multiple && a.GetShowActionOnlyIfAvailable());
		}

		private IEnumerable<IAction> GetSingleActions(IEnumerable<IAction> allActions) {
			return GetActionsOutsideGrid(allActions).Where(a => a.GetRowSelection() == GeneratorConstants.Single && a.GetShowActionOnlyIfAvailable());
		}

		/// <summary>
		/// Complements the single and multiple sets for outside-grid actions. For example,
		/// ShowActionOnlyIfAvailable false goes here whatever the selection mode, while true with
		/// selection None also goes here; true with Single goes to GetSingleActions.
		/// </summary>
		private IEnumerable<IAction> GetPersistentActions(IEnumerable<IAction> allActions) {
			return GetActionsOutsideGrid(allActions).Where(a => a.GetRowSelection() == GeneratorConstants.None || !(a.GetShowActionOnlyIfAvailable()));
		}

		/// <summary>
		/// A grouped action is judged by its group's layout, an ungrouped IActionNoInsideCombo by
		/// its own layout, and any other action is always treated as outside the grid. The method
		/// is a lazy iterator, so it re-reads layouts on each enumeration.
		/// </summary>
		private IEnumerable<IAction> GetActionsOutsideGrid(IEnumerable<IAction> allActions) {
			foreach (IAction action in allActions) {
				if (action.GetActionGroup() != null) {
					if (action.GetActionGroup().GetLayout() != GeneratorConstants.InGrid)
						yield return action;
				} else if (action is IActionNoInsideCombo) {
					if ((action as IActionNoInsideCombo).GetLayout() != GeneratorConstants.InGrid) {
						yield return action;
					}
				} else {
					yield return action;
				}
			}
		}

		/// <summary>
		/// Only IActionNoInsideCombo actions whose own layout is InGrid qualify; membership in an
		/// InGrid group alone does not.
		/// </summary>
		private IEnumerable<IAction> GetInGridActions(IEnumerable<IAction> allActions) {
			return allActions.Where(a => a is IActionNoInsideCombo && (a as IActionNoInsideCombo).GetLayout() == GeneratorConstants.InGrid);
		}

		/// <summary>
		/// Union removes duplicates by default equality and keeps first-seen order: single actions
		/// first, then page-scoped multiple actions.
		/// </summary>
		private IEnumerable<IAction> GetPageRelatedActions(IEnumerable<IAction> allActions) {
			return GetSingleActions(allActions).Union(GetMultiplePageRelatedActions(allActions));
		}

		/// <summary>
		/// Everything whose visibility does not depend on the current page selection: persistent,
		/// inline in-grid, and multiple actions scoped to all selected rows.
		/// </summary>
		private IEnumerable<IAction> GetGlobalRelatedActions(IEnumerable<IAction> allActions) {
			return GetPersistentActions(allActions).Union(GetInGridActions(allActions)).Union(GetMultipleGlobalActions(allActions));
		}

		public bool HasGlobalRelatedActions() {
			return GetGlobalRelatedActions(GetAllActions()).Count() > 0;
		}

		/// <summary>
		/// Emits refresh-time code in a fixed order. It clears &amp;AllSelectedRows unless
		/// selection persists or this is the main refresh, reruns RefreshGlobalRelatedActions,
		/// hides selection-dependent actions and resets &amp;SelectedRowsAmount to 0. The reset is
		/// needed before the per-row load code from GridLoadPersistRowsAndUpdateActions counts
		/// selected rows again. Only the regions and groups touched by these sets are re-evaluated
		/// at the end.
		/// </summary>
		public void InitializeShowInGridRefreshActions(StringBuilder sb, bool persistSelectedRows, bool calledFromMainRefresh, KBModel model, string gridPagingMode) {
			IEnumerable<IAction> allActions = GetAllActions();
			IEnumerable<IAction> globalRelatedActions = GetGlobalRelatedActions(allActions);
			IEnumerable<IAction> singleActions = GetSingleActions(allActions);
			IEnumerable<IAction> multiplePageRelatedActions = GetMultiplePageRelatedActions(allActions);
			if (ShouldGenerateNewCheckAll(model, gridPagingMode) && !persistSelectedRows && !calledFromMainRefresh) {
				sb.AppendLine($"&{AllSelectedRows}.Clear()");
			}
			if (globalRelatedActions.Count() > 0) {
				sb.AppendLine($"Do '{RefreshGlobalRelatedActions}'");
			}
			if (singleActions.Count() > 0) {
				sb.AppendLine($"Do '{HideSingleActions}'");
			}
			if (multiplePageRelatedActions.Count() > 0) {
				sb.AppendLine($"Do '{HideMultiplePageRelatedActions}'");
			}
			if (singleActions.Count() > 0 || multiplePageRelatedActions.Count() > 0) {
				sb.AppendLine($"&{SelectedRowsAmountVariableName} = 0 ");
			}
			AppendRegionVisiblityUpdatesInvokationAfterActionsVisibilityUpdate(sb, singleActions.Union(globalRelatedActions).Union(multiplePageRelatedActions));
		}

		/// <summary>
		/// Emitted into grid load, so it runs once per loaded row. It marks the row selected when
		/// its keys match an entry in &amp;AllSelectedRows and leaves the loop at the first match.
		/// For example, with rows A and B both stored, loading A makes the count 1 and shows single
		/// and page-scoped multiple actions. Loading B makes it 2, which hides the single actions
		/// and keeps the multiple ones shown.
		/// </summary>
		public void GridLoadPersistRowsAndUpdateActions(StringBuilder sb, bool generateCheckAll, bool shouldGenerateWithoutBaseTable) {
			IEnumerable<IAction> allActions = GetAllActions();
			IEnumerable<IAction> singleActions = GetSingleActions(allActions);
			IEnumerable<IAction> multiplePageRelatedActions = GetMultiplePageRelatedActions(allActions);
			sb.AppendLine($"&{IsRowSelectedVariable} = {GeneratorConstants.False}");
			sb.AppendLine($"For &SelectedRow in &{AllSelectedRows}");
			sb.AppendLine($"If {GetSelectedKeyCondition("&SelectedRow", shouldGenerateWithoutBaseTable)}");
			sb.AppendLine($"&{IsRowSelectedVariable} = {GeneratorConstants.True}");
			sb.AppendLine($"&{SelectedRowsAmountVariableName} += 1");
			// The count = 1 branch is emitted only when single or page-scoped multiple actions
			// exist, because it only changes their visibility.
			if (singleActions.Count() > 0 || multiplePageRelatedActions.Count() > 0) {
				sb.AppendLine($"If &{SelectedRowsAmountVariableName} = 1");
				if (singleActions.Count() > 0) {
					sb.AppendLine($"Do '{DisplaySingleActions}'");
				}
				if (multiplePageRelatedActions.Count() > 0) {
					sb.AppendLine($"Do '{DisplayMultiplePageRelatedActions}'");
				}
				AppendRegionVisiblityUpdatesInvokationAfterActionsVisibilityUpdate(sb, singleActions.Union(multiplePageRelatedActions));
				sb.AppendLine("EndIf");
			}

			if (!singleActions.IsEmpty() || !multiplePageRelatedActions.IsEmpty()) {
				sb.AppendLine($"If &{SelectedRowsAmountVariableName} = 2");
				if (!singleActions.IsEmpty()) {
					sb.AppendLine($"Do '{HideSingleActions}'");
				}
				if (!multiplePageRelatedActions.IsEmpty()) {
					sb.AppendLine($"Do '{DisplayMultiplePageRelatedActions}'");
				}
				AppendRegionVisiblityUpdatesInvokationAfterActionsVisibilityUpdate(sb, singleActions.Concat(multiplePageRelatedActions));
				sb.AppendLine("EndIf");
			}
			sb.AppendLine($"Exit");
			sb.AppendLine("EndIf");
			sb.AppendLine("EndFor");
			// Any loaded row not found in the stored selection turns the header &CheckAll off, so
			// it stays checked only if every loaded row was selected.
			if (generateCheckAll) {
				sb.AppendLine($"If &{IsRowSelectedVariable} = {GeneratorConstants.False}");
				sb.AppendLine($"&{CheckAllVariable} = {GeneratorConstants.False}");
				sb.AppendLine("EndIf");
			}
		}

		/// <summary>
		/// For every group, looks up its wrapper by name among fresh wrappers and emits its clear
		/// code; if two groups share a name, the first wrapper found is used for both.
		/// </summary>
		public void GenerateActionGroupClearCode(StringBuilder sb) {
			foreach (CommonActionGroup combo in GetActionGroups()) {
				sb.AppendLine((GetActionGroupHelpers(All).First(hlp => (hlp as ActionGroup).ActionGroupElement.GetName() == combo.GetName()) as ActionGroup).GenerateClearCode());
			}
		}

		/// <summary>
		/// For each grouped action, finds its group's wrapper by group name, then the member
		/// implementation by action name, and emits its load code. The lookups match on names only,
		/// so a duplicate name resolves to the first match.
		/// </summary>
		public void GenerateActionGroupAddCode(StringBuilder checkSB) {
			foreach (CommonAction action in GetAllActions().Where(a => a.GetActionGroup() != null).Cast<CommonAction>()) {
				((GetActionGroupHelpers(All).First(hlp => (hlp as ActionGroup).ActionGroupElement.GetName() == action.GetActionGroup().GetName()) as ActionGroup).ActionImplementations.First(hlp => hlp.Action.GetName() == action.GetName()) as IActionImplementation).LoadAction(checkSB);
			}
		}

		/// <summary>
		/// Returns null when the layout has no actions at all. Smooth mode emits, in order:
		/// UpdateSelection, RefreshGlobalRelatedActions, RefreshPageRelatedActions, the row and
		/// check-all click events, the Hide* and Display* subroutines, and the region visibility
		/// subroutines. Any other SmoothUX value emits the deprecated RefreshGridActions set
		/// instead.
		/// </summary>
		public string GenerateRefreshActionsCode(KBModel model, bool generateCheckAll, bool shouldGenerateWithoutBaseTable, CommonGridGenerationHelper gridHelper) {
			IEnumerable<IAction> allActions = GetAllActions();
			if (allActions.Count() > 0) {
				IEnumerable<IAction> persistentActions = GetPersistentActions(allActions);
				IEnumerable<IAction> singleActions = GetSingleActions(allActions);
				IEnumerable<IAction> multipleActions = GetMultipleActions(allActions);
				IEnumerable<IAction> inGridActions = GetInGridActions(allActions);
				IEnumerable<IAction> multipleGlobalActions = GetMultipleGlobalActions(allActions);
				IEnumerable<IAction> multiplePageRelatedActions = GetMultiplePageRelatedActions(allActions);
				IEnumerable<IAction> globalRelatedActions = GetGlobalRelatedActions(allActions);
				IEnumerable<IAction> pageRelatedActions = GetPageRelatedActions(allActions);
				StringBuilder refreshGridActionsSB = new StringBuilder();

				if (!ShouldGenerateDeprecatedRowSelection(model)) {
					refreshGridActionsSB.AppendLine();
					// Inside the smooth branch this holds exactly when some action uses Single or
					// Multiple selection.
					if (GenerateSelectedClick(model)) {
						refreshGridActionsSB.AppendLine(GenerateUpdateSelectionSubroutineCode(generateCheckAll, shouldGenerateWithoutBaseTable));
					}

					refreshGridActionsSB.Append(GenerateGlobalRelatedActionsSubrutineCode(persistentActions, inGridActions, multipleGlobalActions));
					refreshGridActionsSB.Append(GeneratePageRelatedActionsSubrutineCode(singleActions, multiplePageRelatedActions));
					if (GenerateSelectedClick(model)) {
						AppendSelectedCheckClickEvent(refreshGridActionsSB, pageRelatedActions, globalRelatedActions, generateCheckAll, gridHelper);
					}
					if (generateCheckAll) {
						refreshGridActionsSB.AppendLine(GenerateCheckAllClickEvent(singleActions, multiplePageRelatedActions, multipleGlobalActions, gridHelper));
					}
					refreshGridActionsSB.Append(GenerateHideActionsSubrutineCodeForActionSet(HideSingleActions, singleActions));
					refreshGridActionsSB.Append(GenerateHideActionsSubrutineCodeForActionSet(HideMultipleGlobalActions, multipleGlobalActions));
					refreshGridActionsSB.Append(GenerateHideActionsSubrutineCodeForActionSet(HideMultiplePageRelatedActions, multiplePageRelatedActions));

					refreshGridActionsSB.Append(GenerateDisplayActionsSubrutineCodeForActionSet(DisplayMultipleGlobalActions, multipleGlobalActions, isGeneratingSecondaryGridView: false));
					refreshGridActionsSB.AppendLine();
					refreshGridActionsSB.Append(GenerateDisplayActionsSubrutineCodeForActionSet(DisplayMultiplePageRelatedActions, multiplePageRelatedActions, isGeneratingSecondaryGridView: false));
					refreshGridActionsSB.AppendLine();
					refreshGridActionsSB.Append(GenerateDisplayActionsSubrutineCodeForActionSet(DisplaySingleActions, singleActions, isGeneratingSecondaryGridView: false));
					refreshGridActionsSB.AppendLine();
					refreshGridActionsSB.Append(GenerateDisplayActionsSubrutineCodeForActionSet(DisplayPersistentActions, persistentActions, isGeneratingSecondaryGridView: false));
					refreshGridActionsSB.AppendLine();
					refreshGridActionsSB.Append(GenerateDisplayActionsSubrutineCodeForActionSet(DisplayInGridActions, inGridActions, isGeneratingSecondaryGridView: false));
					refreshGridActionsSB.AppendLine();

					AppendUpdateRegionVisibilitySubroutinesForUsedRegions(refreshGridActionsSB);
				} else {
					GenerateDeprecatedActionsCode(refreshGridActionsSB, persistentActions, singleActions, multipleActions, inGridActions);
				}

				return refreshGridActionsSB.ToString();
			}
			return null;
		}

		/// <summary>
		/// Emits one visibility subroutine per parent region that has a container; a blank line is
		/// appended for every region, even when no subroutine was written for it.
		/// </summary>
		public void AppendUpdateRegionVisibilitySubroutinesForUsedRegions (StringBuilder sb) {
			IEnumerable<IAction> allActions = GetAllActions();
			foreach (string region in GetParentLayoutObject().LayoutRegionsWithContainer) {
				AppendUpdateRegionVisiblitySubroutine(sb, allActions, region);
				sb.AppendLine();
			}
		}

		/// <summary>
		/// Only CommonActions whose own layout equals the region are considered; with none, no Sub
		/// is written. Their visibility conditions are joined with " or ", so conditions c1 and c2
		/// give "If c1 or c2", and the region container is shown when any action in it is visible.
		/// </summary>
		private void AppendUpdateRegionVisiblitySubroutine(StringBuilder sb, IEnumerable<IAction> allActions, string region) {
			IEnumerable<CommonAction> regionRelatedActions = allActions.Where(action => action is CommonAction && (action as CommonAction).GetLayout() == region).Convert<IAction, CommonAction> ();
			if (!regionRelatedActions.IsEmpty()) {
				sb.AppendLine($"Sub '{ActionLayoutHelper.GetRegionVisibilitySubroutineNameForRegion(region)}'");
				string visibilityCheckCondition = string.Join(" or ",
					regionRelatedActions.Select(action => action.GetImplementation()).Select(ai => ai.GetVisibilityCheckCondition()));
				sb.AppendLine($"If {visibilityCheckCondition}");
				sb.AppendLine($"{ActionLayoutHelper.GetContainerTableControlNameForRegion(region)}.Visible = True");
				sb.AppendLine($"Else");
				sb.AppendLine($"{ActionLayoutHelper.GetContainerTableControlNameForRegion(region)}.Visible = False");
				sb.AppendLine($"EndIf");
				sb.AppendLine($"EndSub");
			}
		}

		/// <summary>
		/// Re-evaluates every region and, in responsive generation, every group that has member
		/// actions.
		/// </summary>
		public void AppendRegionVisiblityUpdatesInvokationAfterActionsVisibilityUpdate(StringBuilder sb) {
			AppendRegionVisiblityUpdatesInvokationAfterActionsVisibilityUpdate(sb, GetAllActions());
		}

		//Updates region visibilty and action group visibility for only those actions specifically updated.
		private void AppendRegionVisiblityUpdatesInvokationAfterActionsVisibilityUpdate(StringBuilder sb, IEnumerable<IAction> updatedActions) {
			// Groups are updated before regions, so a region's visibility check sees the groups'
			// updated state.
			if (GetInstance().IsGeneratingResponsive) {
				AppendActionGroupVisibilityUpdatesAfterActionVisibilityChange(sb, updatedActions);
			}

			// A Do is emitted only for regions where an updated action has that exact layout; the
			// matching Sub exists whenever AppendUpdateRegionVisibilitySubroutinesForUsedRegions
			// was emitted for the same actions.
			foreach (string region in GetParentLayoutObject().LayoutRegionsWithContainer) {
				if (updatedActions.Any(a => a is CommonAction && (a as CommonAction).GetLayout() == region)) {
					sb.AppendLine($"Do '{ActionLayoutHelper.GetRegionVisibilitySubroutineNameForRegion(region)}'");
				}
			}
		}
		/// <summary>
		/// Collects the distinct groups of the updated actions, skipping ungrouped actions and
		/// groups laid out as "InGrid", and calls each group's visibility-update subroutine.
		/// </summary>
		private void AppendActionGroupVisibilityUpdatesAfterActionVisibilityChange(StringBuilder sb, IEnumerable<IAction> updatedActions) {
			foreach (CommonActionGroup actionGroup in updatedActions.Select(a => a.GetActionGroup()).Distinct().Where(g => g != null && g.GetLayout() != "InGrid")) {
				sb.AppendLine($"Do {new ActionGroup(actionGroup).GetUpdateVisibilitySubroutineName()}");
			}
		}

		/// <summary>
		/// The generated click handler sets every line's &amp;Selected to the header value and runs
		/// UpdateSelection only on lines that change, which keeps &amp;AllSelectedRows in step. The
		/// count ends as the number of lines when checking and 0 when unchecking. Visibility, grid
		/// selection styling and the selection counter are then refreshed.
		/// </summary>
		private string GenerateCheckAllClickEvent(IEnumerable<IAction> singleActions, IEnumerable<IAction> multiplePageRelatedActions, IEnumerable<IAction> multipleGlobalActions, CommonGridGenerationHelper gridHelper) {
			StringBuilder sb = new StringBuilder();
			sb.AppendLine($"Event &{CheckAllVariable}.Click");
			sb.AppendLine($"&{SelectedRowsAmountVariableName} = 0");
			sb.AppendLine("For Each Line In Grid");
			sb.AppendLine($"If &{IsRowSelectedVariable} <> &{CheckAllVariable}");
			sb.AppendLine($"&{IsRowSelectedVariable} = &{CheckAllVariable}");
			sb.AppendLine("Do 'UpdateSelection'");
			sb.AppendLine("EndIf");
			sb.AppendLine($"If &{CheckAllVariable}");
			sb.AppendLine($"&{SelectedRowsAmountVariableName} += 1");
			sb.AppendLine("EndIf");
			sb.AppendLine("EndFor");
			GenerateGlobalRelatedActionsVisiblityCode(sb, multipleGlobalActions);
			GeneratePageRelatedActionsVisibilityCode(sb, singleActions, multiplePageRelatedActions);
			AppendRegionVisiblityUpdatesInvokationAfterActionsVisibilityUpdate(sb, multipleGlobalActions.Union(singleActions).Union(multiplePageRelatedActions));
			gridHelper.AppendGridSelectionUIUpdate(sb);
			if (gridHelper.ShouldSetGridContainerClassesInRuntime(isGeneratingSecondaryView: false)) {
				GridContainerClassesHelper.SetClassesToGridContainer(sb, gridHelper.GetContainerTableName(), "ClassCollection");
			}
			gridHelper.AppendUpdateSelectionCount(sb, false);
			sb.AppendLine("EndEvent");
			return sb.ToString();
		}

		/// <summary>
		/// Builds a key-match expression from the columns flagged as selected keys, joined with "
		/// and ". For example, keys Id and Code with "&amp;SelectedRow" give "&amp;SelectedRow.Id =
		/// &lt;Id column&gt; and &amp;SelectedRow.Code = &lt;Code column&gt;".
		/// </summary>
		private string GetSelectedKeyCondition(string varSDTITemName, bool shouldGenerateWithoutBaseTable) {
			return string.Join(" and ", GetAssociatedGridAttributes().Where(att => att.GetIsSelectedKey()).Select(item => $"{varSDTITemName}.{item.GetMultiRowSdtMemberName()} = {GetColumnValueExpression(item, shouldGenerateWithoutBaseTable)}"));
		}

		private string GetColumnValueExpression(IGenericGridItem item, bool shouldGenerateWithoutBaseTable) {
			return (item is CommonAttribute) ? (item as CommonAttribute).GetGridColumnControlName(shouldGenerateWithoutBaseTable) : item.GetColumnName();
		}

		/// <summary>
		/// The generated loop first removes every stored entry whose keys match the current line.
		/// &amp;Index advances only when nothing was removed, because Remove shifts the later items
		/// down. For example, with [X, Y, Z] and Y matching, &amp;Index stays at 2 after removal
		/// and Z is checked next. The line is re-added if still selected, so it is stored once;
		/// when check-all exists, an unselected line turns &amp;CheckAll off.
		/// </summary>
		private string GenerateUpdateSelectionSubroutineCode(bool generateCheckAll, bool shouldGenerateWithoutBaseTable) {
			StringBuilder sb = new StringBuilder();
			sb.AppendLine("Sub 'UpdateSelection'");
			sb.AppendLine("&Index = 1");
			sb.AppendLine($"Do While &Index <= &{AllSelectedRows}.Count");
			sb.AppendLine($"If {GetSelectedKeyCondition($"&{AllSelectedRows}.Item(&Index)", shouldGenerateWithoutBaseTable)}");
			sb.AppendLine($"&{AllSelectedRows}.Remove(&Index)");
			sb.AppendLine("Else");
			sb.AppendLine("&Index +=1");
			sb.AppendLine("EndIf");
			sb.AppendLine("EndDo");
			sb.AppendLine($"If &{IsRowSelectedVariable}");
			sb.AppendLine($"&SelectedRow = new()");
			foreach (IGenericGridItem item in GetAssociatedGridAttributes()) {
				string itemValue = item is CommonAttribute ? (item as CommonAttribute).GetGridColumnControlName(shouldGenerateWithoutBaseTable) : item.GetColumnName();
				sb.AppendLine($"&SelectedRow.{item.GetMultiRowSdtMemberName()} = {itemValue}");
			}
			sb.AppendLine($"&{AllSelectedRows}.Add(&SelectedRow)");
			if (generateCheckAll) {
				sb.AppendLine("Else");
				sb.AppendLine($"&{CheckAllVariable} = {GeneratorConstants.False}");
			}
			sb.AppendLine("EndIf");
			sb.AppendLine("EndSub");
			return sb.ToString();
		}

		/// <summary>
		/// Emitted only when some global or page-scoped action exists. The row click runs
		/// ProcessSelection, which sets &amp;CheckAll to true (when check-all exists) before
		/// UpdateSelection walks every line. Any unselected line turns it back off, so it ends true
		/// only when all lines are selected. Global and page-related actions and their regions are
		/// refreshed afterwards.
		/// </summary>
		private void AppendSelectedCheckClickEvent(StringBuilder sb, IEnumerable<IAction> pageRelatedActions, IEnumerable<IAction> globalRelatedActions, bool generateCheckAll, CommonGridGenerationHelper gridHelper) {
			if (globalRelatedActions.Count() > 0 || pageRelatedActions.Count() > 0) {
				sb.AppendLine($"Event &{IsRowSelectedVariable}.Click");
				gridHelper.AppendItemUIUpdateAfterSelectionUpdate(sb);
				sb.AppendLine("Do '" + ProcessSelectionSubroutineName + "'");
				gridHelper.AppendUpdateSelectionCount(sb, false);
				sb.AppendLine("EndEvent");
				sb.AppendLine($"Sub '{ProcessSelectionSubroutineName}'");
				if (generateCheckAll) {
					sb.AppendLine($"&{CheckAllVariable} = {GeneratorConstants.True}");
				}
				sb.AppendLine("For Each Line In Grid");
				sb.AppendLine($"Do 'UpdateSelection'");
				sb.AppendLine("EndFor");
				if (globalRelatedActions.Count() > 0) {
					sb.AppendLine($"Do '{RefreshGlobalRelatedActions}'");
				}
				if (pageRelatedActions.Count() > 0) {
					sb.AppendLine($"Do '{RefreshPageRelatedActions}'");
				}
				AppendRegionVisiblityUpdatesInvokationAfterActionsVisibilityUpdate(sb, pageRelatedActions.Union(globalRelatedActions));
				gridHelper.AppendGridSelectionUIUpdate(sb);
				gridHelper.AppendUpdateSelectionCount(sb, false);
				if (gridHelper.ShouldSetGridContainerClassesInRuntime(isGeneratingSecondaryView: false)) {
					GridContainerClassesHelper.SetClassesToGridContainer(sb, gridHelper.GetContainerTableName(), "ClassCollection");
				}
				sb.AppendLine("EndSub");
			}
		}


		/// <summary>
		/// Works from a &amp;SelectedRowsAmount computed before this code runs. A count above 0
		/// shows page-scoped multiple actions. Single actions are shown only when the count is
		/// exactly 1, from inside a loop that reaches the selected line, so their display code runs
		/// with that line current; otherwise they are hidden. A count of 0 hides both sets.
		/// </summary>
		private void GeneratePageRelatedActionsVisibilityCode(StringBuilder sb, IEnumerable<IAction> singleActions, IEnumerable<IAction> multiplePageRelatedActions) {
			if (singleActions.Count() > 0 || multiplePageRelatedActions.Count() > 0) {
				sb.AppendLine("&SelectedRows.Clear()");
				sb.AppendLine($"If &{SelectedRowsAmountVariableName} > 0");
				if (multiplePageRelatedActions.Count() > 0) {
					sb.AppendLine($"Do '{DisplayMultiplePageRelatedActions}'");
				}
				if (singleActions.Count() > 0) {
					sb.AppendLine($"If &{SelectedRowsAmountVariableName} = 1");
					sb.AppendLine($"For Each Line In Grid");
					sb.AppendLine($"If &{IsRowSelectedVariable}");
					sb.AppendLine($"Do '{DisplaySingleActions}'");
					sb.AppendLine($"EndIf");
					sb.AppendLine($"EndFor");
					sb.AppendLine($"Else");
					sb.AppendLine($"Do '{HideSingleActions}'");
					sb.AppendLine($"EndIf");
				}
				sb.AppendLine($"Else");
				if (multiplePageRelatedActions.Count() > 0) {
					sb.AppendLine($"Do '{HideMultiplePageRelatedActions}'");
				}
				if (singleActions.Count() > 0) {
					sb.AppendLine($"Do '{HideSingleActions}'");
				}
				sb.AppendLine($"EndIf");
			}
		}

		/// <summary>
		/// Wraps a fresh count of the selected lines on the current page, followed by the
		/// visibility code, into RefreshPageRelatedActions. Returns an empty string when there are
		/// no page-related actions, the only case where callers do not emit a Do for that Sub.
		/// </summary>
		private string GeneratePageRelatedActionsSubrutineCode(IEnumerable<IAction> singleActions, IEnumerable<IAction> multiplePageRelatedActions) {
			if (singleActions.Count() > 0 || multiplePageRelatedActions.Count() > 0) {
				StringBuilder pageRelatedActionsSB = new StringBuilder();
				pageRelatedActionsSB.AppendLine($"&{SelectedRowsAmountVariableName} = 0");
				pageRelatedActionsSB.AppendLine("For Each Line In Grid");
				pageRelatedActionsSB.AppendLine($"If &{IsRowSelectedVariable}");
				pageRelatedActionsSB.AppendLine($"&{SelectedRowsAmountVariableName} += 1");
				pageRelatedActionsSB.AppendLine("EndIf");
				pageRelatedActionsSB.AppendLine("EndFor");
				GeneratePageRelatedActionsVisibilityCode(pageRelatedActionsSB, singleActions, multiplePageRelatedActions);
				StringBuilder sb = new StringBuilder();
				sb.AppendLine($"Sub '{RefreshPageRelatedActions}'");
				sb.AppendLine(pageRelatedActionsSB.ToString());
				sb.AppendLine("EndSub");
				return sb.ToString();
			}
			return string.Empty;
		}

		/// <summary>
		/// Global multiple actions are shown whenever &amp;AllSelectedRows holds anything,
		/// including rows selected on other pages.
		/// </summary>
		public void GenerateGlobalRelatedActionsVisiblityCode(StringBuilder sb, IEnumerable<IAction> multipleGlobalActions) {
			if (multipleGlobalActions.Count() > 0) {
				sb.AppendLine($"If &{AllSelectedRows}.Count > 0");
				sb.AppendLine($"Do '{DisplayMultipleGlobalActions}'");
				sb.AppendLine("Else");
				sb.AppendLine($"Do '{HideMultipleGlobalActions}'");
				sb.AppendLine("EndIf");
			}
		}
		/// <summary>
		/// Always emits RefreshGlobalRelatedActions, even when every set is empty. The body clears
		/// every group first, so the Display* subroutines that follow can repopulate them. It then
		/// shows persistent and in-grid actions and applies the global multiple-selection
		/// visibility. The whole Sub is passed through the event-code indenter.
		/// </summary>
		private string GenerateGlobalRelatedActionsSubrutineCode(IEnumerable<IAction> persistentActions, IEnumerable<IAction> inGridActions, IEnumerable<IAction> multipleGlobalActions) {
			StringBuilder globalRelatedActionsSB = new StringBuilder();
			foreach (CommonActionGroup combo in GetActionGroups()) {
				globalRelatedActionsSB.AppendLine((GetActionGroupHelpers(All).First(hlp => (hlp as ActionGroup).ActionGroupElement.GetName() == combo.GetName()) as ActionGroup).GenerateClearCode());
			}

			if (persistentActions.Count() > 0) {
				globalRelatedActionsSB.AppendLine($"Do '{DisplayPersistentActions}'");
			}
			if (inGridActions.Count() > 0) {
				globalRelatedActionsSB.AppendLine($"Do '{DisplayInGridActions}'");
			}
			GenerateGlobalRelatedActionsVisiblityCode(globalRelatedActionsSB, multipleGlobalActions);
			StringBuilder sb = new StringBuilder();
			sb.AppendLine($"Sub '{RefreshGlobalRelatedActions}'");
			sb.AppendLine(globalRelatedActionsSB.ToString());
			sb.AppendLine("EndSub");
			return EventCodeIndenter.IndentEventCode(sb.ToString());
		}

		/// <summary>
		/// Defines DisplayInGridActions for the secondary grid view, using each action's
		/// secondary-grid implementation.
		/// </summary>
		public void AppendDisplayGridActionsForSecondaryGridObject(StringBuilder sb) {
			IEnumerable<IAction> allActions = GetAllActions();
			IEnumerable<IAction> inGridActions = GetInGridActions(allActions);
			sb.Append(GenerateDisplayActionsSubrutineCodeForActionSet(DisplayInGridActions, inGridActions, isGeneratingSecondaryGridView: true));
		}

		/// <summary>
		/// Returns an empty string when the set is empty, but writes an empty Sub when every action
		/// is filtered out. Each action with security on and non-empty security code gets a 1-based
		/// index, and the others get -1. For example, A with security, B without and C with
		/// security get 1, -1 and 2. Their security lines fill one &amp;ActivityList, authorised by
		/// a single call before the display code runs.
		/// </summary>
		private string GenerateDisplayActionsSubrutineCodeForActionSet(string subrutineName, IEnumerable<IAction> actions, bool isGeneratingSecondaryGridView) {
			if (actions.Count() > 0) {
				int securityActionIndex = 0;
				StringBuilder sbSecurity = new StringBuilder();
				StringBuilder actionDisplaySB = new StringBuilder();
				// Link-attribute actions are kept only when no event name is set; actions without
				// a link attribute are always kept.
				foreach (CommonAction action in actions.Where(a => a is CommonAction && (a.LinkAttribute == null || a.LinkAttribute != null && !a.GetEventNameSet())).Cast<CommonAction>()) {
					IActionImplementation actionImplementation = isGeneratingSecondaryGridView ? action.GetImplementationForSecondaryGrid() : action.GetImplementation();
					int actionIndex = -1;
					if (action.GetGenerateSecurity()) {
						string securityActionCode = actionImplementation.LoadSecurityAction();
						if (!string.IsNullOrEmpty(securityActionCode)) {
							securityActionIndex++;
							sbSecurity.AppendLine(securityActionCode);
							actionIndex = securityActionIndex;
						}
					}
					actionDisplaySB.AppendLine(actionImplementation.GenerateDisplayActionCode(actionIndex));
				}

				StringBuilder displayActionsSB = new StringBuilder();
				displayActionsSB.AppendLine($"Sub '{subrutineName}'");

				string sbSecurityText = sbSecurity.ToString();
				if (!string.IsNullOrEmpty(sbSecurityText)) {
					displayActionsSB.AppendLine("&ActivityList = new SELDAZOActivityList()");
					displayActionsSB.Append(sbSecurityText);
					displayActionsSB.AppendLine();
					displayActionsSB.Append("SELDAZOIsAuthorizedActivityList.Call(&ActivityList)");
					displayActionsSB.AppendLine();
				}
				displayActionsSB.Append(actionDisplaySB.ToString());
				displayActionsSB.AppendLine("EndSub");
				return displayActionsSB.ToString();

			}
			return string.Empty;
		}
		/// <summary>
		/// Direct inline in-grid actions must have a GridAction implementation, and members of
		/// InGrid groups an ActionInActionGroup implementation, because the result of each cast is
		/// used directly.
		/// </summary>
		internal void AppendColumnHeaderInitialization(StringBuilder sb) {
			foreach (CommonAction action in GetActions().Where(a => a.GetLayout() == GeneratorConstants.InGrid && a.LinkAttribute == null)) {
				(action.GetImplementation() as GridAction).AppendColumnHeaderInitialization(sb);
			}
			foreach (var action in GetActionGroups().Where(g => g.GetLayout() == GeneratorConstants.InGrid).SelectMany(g => g.GetActionsInGroup())) {
				(action.GetImplementation() as ActionInActionGroup).AppendColumnHeaderInitialization(sb);
			}
		}

		/// <summary>
		/// Same split as AppendColumnHeaderInitialization: direct in-grid actions through
		/// GridAction, then InGrid-group members through ActionInActionGroup, each given the row
		/// class.
		/// </summary>
		internal void AppendConditionalCellClassCode(StringBuilder sb, string rowClass) {
			foreach (CommonAction action in GetActions().Where(a => a.GetLayout() == GeneratorConstants.InGrid && a.LinkAttribute == null)) {
				(action.GetImplementation() as GridAction).AppendConditionalCellClassCode(sb, rowClass);
			}
			foreach (CommonAction action in GetActionGroups().Where(g => g.GetLayout() == GeneratorConstants.InGrid).SelectMany(g => g.GetActionsInGroup())) {
				(action.GetImplementation() as ActionInActionGroup).AppendConditionalCellClassCode(sb, rowClass);
			}
		}

		/// <summary>
		/// Casts every action in the set to CommonAction, and writes one hide line per action
		/// inside the named Sub.
		/// </summary>
		private string GenerateHideActionsSubrutineCodeForActionSet(string subrutineName, IEnumerable<IAction> actions) {
			if (actions.Count() > 0) {
				StringBuilder hideActionsSB = new StringBuilder();
				hideActionsSB.AppendLine($"Sub '{subrutineName}'");
				foreach (CommonAction action in actions.Cast<CommonAction>()) {
					hideActionsSB.AppendLine(action.GetImplementation().GenerateHideActionCode());
				}
				hideActionsSB.AppendLine("EndSub");
				return hideActionsSB.ToString();
			}
			return string.Empty;
		}

		/// <summary>
		/// The row counter variable is defined only when smooth mode uses selection clicks.
		/// </summary>
		public void DefineVariablesForActionsRefresh(IDictionary<string, string> varDefinitions, KBModel model) {
			if (GenerateSelectedClick(model)) {
				Helper.AddVariable(varDefinitions, SelectedRowsAmountVariableName, Variables.Basic(SelectedRowsAmountVariableName, SelectedRowsAmountVariableName, eDBType.NUMERIC));
			}
		}
		#endregion ActionLogic
		#region Deprecated Actions

		/// <summary>
		/// Deprecated scheme: one RefreshGridActions Sub, a row click that reruns it, and
		/// Hide/Display subroutines for single, multiple (both scopes together), persistent and
		/// in-grid sets, each followed by a blank line.
		/// </summary>
		private void GenerateDeprecatedActionsCode(StringBuilder sb, IEnumerable<IAction> persistentActions, IEnumerable<IAction> singleActions, IEnumerable<IAction> multipleActions, IEnumerable<IAction> inGridActions) {
			sb.AppendLine();
			sb.Append(GenerateDeprecatedRefreshGridActionsSubrutineCode(persistentActions, singleActions, multipleActions, inGridActions));
			sb.AppendLine();
			sb.Append(GenerateDeprecatedSelectedCheckClickEvent(singleActions, multipleActions));
			sb.AppendLine();
			sb.Append(GenerateDeprecatedHideActionsSubrutineCodeForActionSet(HideSingleActions, singleActions));
			sb.AppendLine();
			sb.Append(GenerateDeprecatedHideActionsSubrutineCodeForActionSet(HideMultipleActions, multipleActions));
			sb.AppendLine();
			sb.Append(GenerateDisplayActionsSubrutineCodeForActionSet(DisplayMultipleActions, multipleActions, isGeneratingSecondaryGridView: false));
			sb.AppendLine();
			sb.Append(GenerateDisplayActionsSubrutineCodeForActionSet(DisplaySingleActions, singleActions, isGeneratingSecondaryGridView: false));
			sb.AppendLine();
			sb.Append(GenerateDisplayActionsSubrutineCodeForActionSet(DisplayPersistentActions, persistentActions, isGeneratingSecondaryGridView: false));
			sb.AppendLine();
			sb.Append(GenerateDisplayActionsSubrutineCodeForActionSet(DisplayInGridActions, inGridActions, isGeneratingSecondaryGridView: false));
			sb.AppendLine();
		}

		/// <summary>
		/// Always emits RefreshGridActions. It counts selected lines when single or multiple
		/// actions exist, clears every group and shows persistent and in-grid actions. It then
		/// applies the same count rules as the smooth page-related code: above 0 shows multiple
		/// actions, exactly 1 shows single actions from the selected line, and 0 hides both sets.
		/// </summary>
		private string GenerateDeprecatedRefreshGridActionsSubrutineCode(IEnumerable<IAction> persistentActions, IEnumerable<IAction> singleActions, IEnumerable<IAction> multipleActions, IEnumerable<IAction> inGridActions) {
			StringBuilder refreshGridActionsSB = new StringBuilder();
			if (singleActions.Count() > 0 || multipleActions.Count() > 0) {
				refreshGridActionsSB.AppendLine($"&{SelectedRowsAmountVariableName} = 0");
				refreshGridActionsSB.AppendLine("For Each Line In Grid");
				refreshGridActionsSB.AppendLine($"If &{IsRowSelectedVariable}");
				refreshGridActionsSB.AppendLine($"&{SelectedRowsAmountVariableName} += 1");
				refreshGridActionsSB.AppendLine("EndIf");
				refreshGridActionsSB.AppendLine("EndFor");
			}
			foreach (CommonActionGroup combo in GetActionGroups()) {
				refreshGridActionsSB.AppendLine((GetActionGroupHelpers(All).First(hlp => (hlp as ActionGroup).ActionGroupElement.GetName() == combo.GetName()) as ActionGroup).GenerateClearCode());
			}
			if (persistentActions.Count() > 0) {
				refreshGridActionsSB.AppendLine($"Do '{DisplayPersistentActions}'");
			}
			if (inGridActions.Count() > 0) {
				refreshGridActionsSB.AppendLine($"Do '{DisplayInGridActions}'");
			}
			if (multipleActions.Count() > 0 || singleActions.Count() > 0) {
				refreshGridActionsSB.AppendLine($"If &{SelectedRowsAmountVariableName} > 0");
				if (multipleActions.Count() > 0) {
					refreshGridActionsSB.AppendLine($"Do '{DisplayMultipleActions}'");
				}
				if (singleActions.Count() > 0) {
					refreshGridActionsSB.AppendLine($"If &{SelectedRowsAmountVariableName} = 1");
					refreshGridActionsSB.AppendLine("For Each Line In Grid");
					refreshGridActionsSB.AppendLine($"If &{IsRowSelectedVariable}");
					refreshGridActionsSB.AppendLine($"Do '{DisplaySingleActions}'");
					refreshGridActionsSB.AppendLine("EndIf");
					refreshGridActionsSB.AppendLine("EndFor");
					refreshGridActionsSB.AppendLine("Else");
					refreshGridActionsSB.AppendLine($"Do '{HideSingleActions}'");
					refreshGridActionsSB.AppendLine("EndIf");
				}
				refreshGridActionsSB.AppendLine("Else");
				if (multipleActions.Count() > 0) {
					refreshGridActionsSB.AppendLine($"Do '{HideMultipleActions}'");
				}
				if (singleActions.Count() > 0) {
					refreshGridActionsSB.AppendLine($"Do '{HideSingleActions}'");
				}
				refreshGridActionsSB.AppendLine("EndIf");
			}

			StringBuilder sb = new StringBuilder();
			sb.AppendLine($"Sub '{RefreshActionsSubName}'");
			sb.AppendLine(refreshGridActionsSB.ToString());
			sb.AppendLine("EndSub");
			return sb.ToString();
		}

		/// <summary>
		/// The row click simply reruns the whole RefreshGridActions Sub, and is emitted only when
		/// selection-dependent actions exist.
		/// </summary>
		private string GenerateDeprecatedSelectedCheckClickEvent(IEnumerable<IAction> singleActions, IEnumerable<IAction> multipleActions) {
			if (singleActions.Count() > 0 || multipleActions.Count() > 0) {
				StringBuilder sb = new StringBuilder();
				sb.AppendLine($"Event &{IsRowSelectedVariable}.Click");
				sb.AppendLine($"Do '{RefreshActionsSubName}'");
				sb.AppendLine("EndEvent");
				return sb.ToString();
			}
			return string.Empty;
		}

		/// <summary>
		/// Unlike the smooth variant, it filters out non-CommonAction entries instead of casting
		/// them.
		/// </summary>
		private string GenerateDeprecatedHideActionsSubrutineCodeForActionSet(string subrutineName, IEnumerable<IAction> actions) {
			if (actions.Count() > 0) {
				StringBuilder hideActionsSB = new StringBuilder();
				hideActionsSB.AppendLine($"Sub '{subrutineName}'");
				foreach (CommonAction action in actions.Where(a => a is CommonAction).Cast<CommonAction>()) {
					hideActionsSB.AppendLine(action.GetImplementation().GenerateHideActionCode());
				}
				hideActionsSB.AppendLine("EndSub");
				return hideActionsSB.ToString();
			}
			return string.Empty;
		}


		#endregion Deprecated Actions


		/// <summary>
		/// Maps region names to theme table classes. The grid-associated left and right regions
		/// share the top-left and top-right classes, "Downloads Section" uses the right class, and
		/// any other region gets null.
		/// </summary>
		public string GetActionsTableClass(string region) {
			switch (region) {
				case "Bottom":
					return GetIActionsTheme().TableActionsBottom;
				case "Top (Left)":
				case "Grid-Associated (Left)":
					return GetIActionsTheme().TableActionsLeft;
				case "Top":
					return GetIActionsTheme().TableActionsTop;
				case "Top (Right)":
				case "Grid-Associated (Right)":
				case "Downloads Section":
					return GetIActionsTheme().TableActionsRight;
				default:
					return null;
			}
		}
	}
}
