/*
 * Builds the generated source of a grid-based web object from the IGridElement passed to the
 * constructor. It writes hidden HTML form items, event and subroutine text into StringBuilders,
 * and variable declarations into a dictionary. Most members delegate to the grid element's filter,
 * actions, orders, attributes or grid generation helper and add the code around their output.
 * AppendMethodsDefinition and StartEventInitializationCode emit code that reads variables, and
 * DefineVariables must declare those variables under matching conditions (for example the two-pane
 * master-detail branch). LoadActivityListSDT resets the instance's auto-number before it numbers
 * the activity list item it generates.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Collections;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.ControlInfoHelpers;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers.Calendar;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using Artech.Packages.Patterns;
using GarmeLin.SELDAZO.Common;
using GarmeLin.SELDAZO.Common.CommonElements;
using GarmeLin.SELDAZO.Common.Helpers;
using GarmeLin.SELDAZO.Common.Helpers.Actions;
using GarmeLin.SELDAZO.Common.Helpers.ObjectLayout;
using GarmeLin.SELDAZO.Common.Item;
using GarmeLin.SELDAZO.Common.SettingInterfaces;
using GarmeLin.GarroTix.Helpers.Parameters_Arguments.Arguments;
using Artech.Udm.Framework;
using LanviRa.Resources;
using LanviRa.Utils;
using LanviRa.Utils.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using Messages = LanviRa.Resources.Messages;
using WebForm = Artech.Genexus.Common.Helpers.WebForm;

namespace GarmeLin.GarroTix
{
	/// <summary>
	/// Abstract base for grid objects: subclasses supply the title bar flag, the no-item caption
	/// and the two layout helpers, and everything else is derived from the IGridElement stored at
	/// construction. As an IPopOverGenerator it exposes the pop-over control names and nodes that
	/// PopOverHelper reads when it generates pop-over events, variables and code for this object.
	/// </summary>
	public abstract class BaseGridObject : WebObjectWithActions, IPopOverGenerator, IReplaceObjectLayoutObject
	{
		public const string FilterTableControlName = "K2BTableFiltersContainer";
		public const string FilterCollapseButtonName = "K2BHideFilters";
		/// <summary>
		/// Control name of the table that AbstractHiddenFilters opens around the invisible column
		/// filters.
		/// </summary>
		public const string HiddenFiltersContainerTable = "MainHiddenFiltersContainer";
		/// <summary>
		/// HTML attribute that UpdateGridThemeClasses reads, or creates when missing, on the main
		/// table node.
		/// </summary>
		private const string ClassAttribute = "class";

		public abstract bool HasTitleBar { get; }

		public abstract string NoItemSelectedCaption { get; }

		public abstract BaseObjectLayoutHelper ObjectLayoutHelper { get; }

		public abstract BaseObjectLayoutHelper AbstractWebFormLayoutHelper { get; }

		/// <summary>
		/// Matches filter attribute elements whose Visible flag is false, so callers can pass it to
		/// predicate-based searches to pick out hidden filters.
		/// </summary>
		public System.Predicate<FilterAttributeElement> predicateInvisibleFilterAtt = (filterItem) => !filterItem.Visible; 

		/// <summary>
		/// gridElement is dereferenced for its Variables, Events and Rules before the base
		/// constructor runs, so a null element throws before the property below is assigned.
		/// </summary>
		protected BaseGridObject(KBModel model, IGridElement gridElement) : base(model, gridElement, gridElement.Variables, gridElement.Events, gridElement.Rules)
		{
			IGridElement = gridElement;
		}

		/// <summary>
		/// Assigned only in the constructor; every generator method below reads the grid definition
		/// through it.
		/// </summary>
		public IGridElement IGridElement { get; private set; }

		public override string GeneratedObjectName => IGridElement.Name;

		public override bool GenerateConditionsInConditionsPart()
		{
			// With no Attributes section there is nothing to ask, and conditions are placed in the
			// conditions part by default.
			return IGridElement.Attributes?.GenerateConditionsInConditionsPart() ?? true;
		}

		/// <summary>
		/// Empty when the grid has no Attributes section, so no conditions are defined.
		/// </summary>
		public override string DefineConditions => IGridElement.Attributes?.DefineConditions() ?? string.Empty;

		public bool HasEntityManager => IGridElement.EntityManagerElement != null;

		/// <summary>
		/// Returns the image markup for the column-selection button only when the attributes
		/// section allows runtime column selection. The button's theme is resolved through the
		/// attributes element's object-theme service, so each grid can style it differently.
		/// Without attributes, or with selection off, the result is an empty string.
		/// </summary>
		public string RuntimeColumnsManagerHtmlCode()
		{
			if (IGridElement.Attributes != null && IGridElement.Attributes.AllowRuntimeColumnSelection)
			{
				var theme = IGridElement.Attributes.GetInstance<IGetObjectTheme>().GetObjectTheme<IGridObjectTheme>(IGridElement.Attributes);				
				return WebForm.Image("K2BSelectAttributes", theme.RuntimeColumnSelectionButtonTheme, "K2BSelectColumn", null);
			}
			else
				return string.Empty;
		}
        /// <summary>
		/// This Subroutine is used for migrating the Invisible Filters to hidden fields to keep the filter values on Ajax refreshes
		/// </summary>


		public void AbstractHiddenFilters(StringBuilder sb)
		{
			var FilterElement = IGridElement.Filter;
			// Runs only when none of the detailed filters is visible. The query keeps items that
			// are invisible and whose effective display place is Column, and gives each one its
			// own cell in a single table row.
			if (FilterElement != null && !FilterElement.HasVisibleDetailedFilters)
			{
				sb.Append(WebLayoutHelper.BeginTable(HiddenFiltersContainerTable, ""));
				sb.Append(WebLayoutHelper.BeginTableRow());
				foreach (CommonFilterAttribute filterItem in from v in FilterElement.GetIItems() where
						!v.GetVisible() && (v as CommonFilterAttribute).GetEffectiveDisplayInValue() == FilterDisplayIn_Enum.Column
						select v as CommonFilterAttribute) {					
					sb.Append(WebLayoutHelper.BeginTableCell());
					// A fresh empty options dictionary per item keeps one filter's layout options
					// from leaking into the next.
					sb.Append(filterItem.AbstractLayoutValue(new Dictionary<string, object>()));
					sb.Append(WebLayoutHelper.EndTableCell());
				}

				sb.Append(WebLayoutHelper.EndTableRow());
				sb.Append(WebLayoutHelper.EndTable());
			}
		}

		/// <summary>
		/// Appends in a fixed order: the grid helper's own hidden items, the contextual help
		/// control, the order-by control, invisible fixed-data values, invisible column filters,
		/// and finally hidden selected-key variables. Each block is guarded by its own condition,
		/// so any of them may be absent.
		/// </summary>
		public override void FormHiddenBottomItems(StringBuilder sb)
		{
			IGridElement.GetGridGenerationHelper().FormHiddenBottomItems(sb);
			if (ShouldGenerateContextualHelpUserControl())
			{
				sb.Append(WebFormHelper.ContextualHelpUserControl());
			}
			if (ShouldGenerateOrderByUserControl())
			{
				IGridElement.Orders.AppendOrderByUserControlHTMLForm(sb);
			}

			// Only WorkWithElement grids carry fixed data. The first row is removed before
			// iterating, and only invisible items are written as hidden values.
			if (IGridElement is WorkWithElement && (IGridElement as WorkWithElement).FixedData != null)
			{

				foreach (IGarroTixInstanceElement attribute in (IGridElement as WorkWithElement).FixedData.GetRemovingFirstRow().OfType<IGarroTixInstanceElement>())
				{
					if (attribute is IElementRelativePositionItem)
					{
						var fixedDataItem = attribute as IElementRelativePositionItem;

						if (!fixedDataItem.GetVisible())
						{
							// Variables are written with HtmlValue. Attributes go through
							// HtmlVariableValue with the "_FixedDataWW" suffix, so their values
							// travel in suffixed variables rather than in the attributes
							// themselves.
							if (fixedDataItem.GetIsVariable())
								sb.AppendLine(fixedDataItem.HtmlValue(new Dictionary<string, object>()));
							else
								sb.AppendLine(fixedDataItem.HtmlVariableValue(new Dictionary<string, object>(), "_FixedDataWW"));
						}
					}
					else if (attribute is GarmeLin.SELDAZO.Common.ElementInterfaces.IItem.IItemContainer)
					{
						foreach (var item in (attribute as GarmeLin.SELDAZO.Common.ElementInterfaces.IItem.IItemContainer).GetIItems())
						{
							if (!item.GetVisible())
							{
								if (item.GetIsVariable())
									sb.AppendLine(item.HtmlValue(new Dictionary<string, object>()));
								else
									sb.AppendLine(item.HtmlVariableValue(new Dictionary<string, object>(), "_FixedDataWW"));
							}
						}
					}
				}
			}

			// Same selection as AbstractHiddenFilters (invisible items displayed in Column), but
			// here each value is appended as plain HTML without a surrounding table.
			if (IGridElement.Filter != null && !IGridElement.Filter.HasVisibleDetailedFilters)
			{
				/* Add Hidden Filters. These filters are invisible, e.g attributes from bc's */
				foreach (CommonFilterAttribute filterItem in from v in IGridElement.Filter.GetIItems()
						where !v.GetVisible() && (v as CommonFilterAttribute).GetEffectiveDisplayInValue() == FilterDisplayIn_Enum.Column
						select v as CommonFilterAttribute)
				{					
					sb.Append(filterItem.HtmlValue(new Dictionary<string, object>()));
				}
			}

			// Without smooth UX, an in-grid confirm action needs one hidden variable per
			// selected-key column. The attributes section wins, and layout content variables are
			// used only when there is no attributes section.
			// InitializeDeprecatedGridActionsConfirmCode later hides these same variables.
			if (!SELDAZOGeneralSettings.Get(IGarroTixInstanceElement.Instance.Model).HasSmoothUX())
			{
				if (IGridElement.Actions != null && IGridElement.Actions.HasInGridConfirmAction())
				{
					if (IGridElement.Attributes != null)
					{
						foreach (var att in IGridElement.Attributes.Attributes)
						{			
							if (att.GetIsSelectedKey())
								sb.Append(WebForm.Variable(GridAction.GetSelectedKeyName(att.Attribute.Name)));
						}
					}
					else if (IGridElement.LayoutContentElement != null)
					{
						foreach (var att in IGridElement.LayoutContentElement.LayoutVariables)
						{
							if (att.SelectedKey)
								sb.Append(WebForm.Variable(GridAction.GetSelectedKeyName(att.Attribute.Name)));
						}
					}					
				}
			}
		}

		public bool ShouldGenerateContextualHelpUserControl()
		{
			// Responsive generation never gets this control, whatever the sections say.
			if (IGridElement.Instance.IsGeneratingResponsive)
				return false;

			// Since && binds tighter than ||, this is true when any one of filter, form section,
			// grid attributes or fixed-data attributes exists and has contextual help.
			if (IGridElement.Filter != null && IGridElement.Filter.HasContextualHelp
				|| IGridElement.FormSection != null && IGridElement.FormSection.HasContextualHelp
				|| (IGridElement.Attributes != null && IGridElement.Attributes.HasContextualHelp)
				|| (IGridElement is WorkWithElement && (IGridElement as WorkWithElement).FixedData != null && (IGridElement as WorkWithElement).FixedData.Attributes.HasContextualHelp))
			{
				return true;
			}

			return false;
		}

		public void GenerateGridConfigurationSubroutines(StringBuilder sb)
		{
			// No attributes section means no grid configuration subroutines are appended.
			IGridElement.Attributes?.GenerateApplyGridConfigurationSubroutines(sb);
		}

		public string HideShowColumnsCode()
		{
			// Passes whether grid settings are generated and whether the grid has no base table,
			// both read from the element, so the show/hide code matches the rest of the generated
			// grid.
			if (IGridElement.Attributes != null)
				return IGridElement.Attributes.HideShowColumnsCode(IGridElement.GetGridGenerationHelper().ShouldGenerateGridSettings(), IGridElement.ShouldGenerateGridWithoutBaseTable());
			else
				return string.Empty;
		}

		public string LoadAvailableColumns()
		{
			if (IGridElement.Attributes != null)
				return IGridElement.Attributes.LoadAvailableColumns();
			else
				return string.Empty;
		}

		public bool ShouldGenerateGridSettings()
		{
			return IGridElement.GetGridGenerationHelper().ShouldGenerateGridSettings();
		}

		internal bool HasMultipleDelete()
		{
			// Drives the delete counters, the business-component variable and the message
			// variables declared in DefineVariables.
			return IGridElement.Modes.MultipleDelete;
		}

		public bool ShouldGenerateOrderByUserControl()
		{
			return IGridElement.ShouldGenerateOrderByUserControl();
		}

		internal bool ShouldGenerateGridTotalsUserControl()
		{
			return IGridElement.GetGridGenerationHelper().ShouldGenerateGridTotalsUserControl(false);
		}

		/// <summary>
		/// Lazy iterator: filter separators come first, then the separators of every attributes
		/// section of the form section. The null checks run only when a caller enumerates.
		/// </summary>
		public override IEnumerable<CommonLineSeparator> GetLineSeparators()
		{
			if (IGridElement.Filter != null)
			{
				foreach (CommonLineSeparator separator in IGridElement.Filter.GetLineSeparators())
				{
					yield return separator;
				}
			}

			if (IGridElement.FormSection != null)
			{
				foreach (var separator in IGridElement.FormSection.AttributesSections.SelectMany(att => att.Attributes.GetLineSeparators()))
				{
					yield return separator;
				}
			}
		}

		public override IEnumerable<IDataItemWithControlInfo> GetDataItemWithControlInfo()
		{
			// Variables of every form-section attributes section are united with the filter items.
			// Any missing section contributes an empty sequence, and Union drops duplicates by
			// default equality.
			return (IGridElement.FormSection?.AttributesSections?.SelectMany(a => a.Attributes?.GetVariables() ?? Enumerable.Empty<IDataItemWithControlInfo>()) ?? Enumerable.Empty<IDataItemWithControlInfo>())
				.Union(IGridElement.Filter?.GetIItems()?.Cast<IDataItemWithControlInfo>() ?? Enumerable.Empty<IDataItemWithControlInfo>());
		}

		public override IEnumerable<IDataItemWithPills> GetDataItemWithPills()
		{
			// Like GetDataItemWithControlInfo but also unites the attribute columns. OfType keeps
			// only the columns that implement IDataItemWithPills.
			return (IGridElement.FormSection?.AttributesSections?.SelectMany(a => a.Attributes?.GetVariables() ?? Enumerable.Empty<IDataItemWithPills>()) ?? Enumerable.Empty<IDataItemWithPills>())
				.Union(IGridElement.Filter?.GetIItems()?.Cast<IDataItemWithPills>() ?? Enumerable.Empty<IDataItemWithPills>())
				.Union(IGridElement.Attributes?.Columns.OfType<IDataItemWithPills>() ?? Enumerable.Empty<IDataItemWithPills>());
		}

		/// <summary>
		/// Fixed variable names the generated paging code refers to.
		/// </summary>
		public string CurrentPageVariable => "CurrentPage";
		public string MaxPages => "K2BMaxPages";

		public virtual string LoadCodeGridActions => string.Empty;

		public bool HasActions()
		{
			// Count() enumerates the actions; true only when the collection exists and holds at
			// least one.
			return IGridElement.Actions != null && IGridElement.Actions.Count() > 0;
		}

		public string GenerateRefreshActionsCode()
		{
			// Returns null, not an empty string, when the grid has no actions. The check-all flag,
			// the no-base-table flag and the grid helper come from the element so the refresh code
			// matches the grid's selection UI.
			if (IGridElement.Actions != null)
				return IGridElement.Actions.GenerateRefreshActionsCode(IGridElement.Instance.Model, IGridElement.GetGridGenerationHelper().GenerateCheckAll(), IGridElement.ShouldGenerateGridWithoutBaseTable(), IGridElement.GetGridGenerationHelper());
			else
				return null;
		}

		public string GridStateKey
		{
			get
			{
				// Read from the parameters helper viewed as the Arg_Par Parameters type.
				return (ParametersHelper as GarmeLin.SELDAZO.Common.Helpers.Arg_Par.Parameters).GridStateKey();
			}
		}

		public string RefreshActionsSubName()
		{
			return "RefreshGridActions";
		}

		public virtual string GridActionEvents()
		{
			// Collects the actions' grid events into a local builder and indents the whole block
			// before returning it. Without actions the result is empty.
			if (IGridElement.Actions != null)
			{
				StringBuilder strActions = new StringBuilder();
				IGridElement.Actions.GridActionEvents(strActions, false);

				return strActions.ToString().IndentEventCode();
			}
			return string.Empty;
		}

		public string PrepareTransactionSub()
		{
			// No related transaction means nothing to prepare.
			if (IGridElement.RelatedTransactionElement == null)
			{
				return string.Empty;
			}
			// Passes the parameter attributes, "Stack", the edit mode and the filter attributes
			// (null when there are no filters) to the transaction element, which builds the
			// subroutine text.
			return IGridElement.RelatedTransactionElement.PrepareTransaction(ParametersHelper.Attributes, "Stack", IGridElement.EditMode, IGridElement.Filters?.FilterAttributes, IGridElement.Instance.Model);
		}

		/// <summary>
		/// Emits code that creates the activity list and one List-type item for this object's
		/// entity, transaction and user activity. The out index is taken from the instance counter
		/// between creating the list and the item, and CheckProgramSecurity reads the item back
		/// with Item(n) using that same number.
		/// </summary>
		void ProgramSecurity(StringBuilder sb, out int indexFirstAction)
		{
			sb.AppendLine("&ActivityList = new K2BActivityList()");
			indexFirstAction = IGridElement.Instance.GetNextNumber;
			sb.AppendLine("&ActivityListItem = new K2BActivityList.K2BActivityListItem()");
			sb.AppendLine("&ActivityListItem.Activity.EntityName = !\"" + IGridElement.EntitySecurityName + "\"");
			sb.AppendLine("&ActivityListItem.Activity.TransactionName = !\"" + IGridElement.RelatedTransactionName + "\"");
			sb.AppendLine("&ActivityListItem.Activity.StandardActivityType = K2BStandardActivityType.List");
			sb.AppendLine("&ActivityListItem.Activity.UserActivityType = !\"" + IGridElement.UserActivityList + "\"");
			sb.AppendLine("&ActivityListItem.Activity.PgmName = &pgmName");
			sb.AppendLine("&ActivityList.Add(&ActivityListItem)");
		}


		/// <summary>
		/// Emits an If block for the item at indexFirstAction: when it is not authorized, the
		/// unauthorized access is logged and the not-authorized program is called with the item's
		/// five activity fields. All five format slots get the same index. The closing EndIf is
		/// appended without a newline, so the caller's next text continues on that line.
		/// </summary>
		void CheckProgramSecurity(StringBuilder sb, int indexFirstAction)
		{
			sb.AppendLine(string.Format("If not &ActivityList.Item({0}).IsAuthorized", indexFirstAction));
			string permission = String.Format("{0}( &ActivityList.Item({1}).Activity)", ActivityLog.GetPermissionFromActivityName, indexFirstAction);
			ActivityLog.LogUnauthorizedObjectAccess(ActivityLogClass, ActivityLogValue, ActivityLogDefaultItems, ActivityLogItemsCollection, ParametersHelper.GetObjectParameters(), permission, sb);
			sb.AppendLine(string.Format("K2BNotAuthorized.Call(&ActivityList.Item({0}).Activity.EntityName, &ActivityList.Item({1}).Activity.TransactionName,&ActivityList.Item({2}).Activity.StandardActivityType, &ActivityList.Item({3}).Activity.UserActivityType, &ActivityList.Item({4}).Activity.PgmName)", indexFirstAction, indexFirstAction, indexFirstAction, indexFirstAction, indexFirstAction));
			sb.Append("EndIf");
		}

		public string LoadActivityListSDT(string eventName)
		{
			// Resetting the instance counter first makes the index that ProgramSecurity takes
			// depend only on this call, not on earlier generation.
			IGridElement.Instance.ResetAutoNumber();
			var hasSmooth = SELDAZOGeneralSettings.Get(IGridElement.Instance.Model).HasSmoothUX();
			var sb = new StringBuilder();
			bool generateSecurityProgram = IGridElement.GenerateStandardActionsSecurity;
			// eventName is compared case-insensitively. Security goes into Start when smooth UX is
			// off and into Refresh when it is on, so with security enabled only one of the two
			// events receives it. For example "Refresh" with smooth UX on gets the full block,
			// while "Start" returns an empty string. Any other name throws.
			if (eventName.ToLowerInvariant() == "start")
			{
				if (generateSecurityProgram && !hasSmooth)
				{
					ProgramSecurity(sb, out int indexFirstAction);
					sb.AppendLine("K2BIsAuthorizedActivityList.Call(&ActivityList)");
					CheckProgramSecurity(sb, indexFirstAction);
				}
				return sb.ToString();
			}
			if (eventName.ToLowerInvariant() == "refresh")
			{
				if (generateSecurityProgram && hasSmooth)
				{
					ProgramSecurity(sb, out int indexFirstAction);
					sb.AppendLine("K2BIsAuthorizedActivityList.Call(&ActivityList)");
					CheckProgramSecurity(sb, indexFirstAction);
				}
				return sb.ToString();
			}
			throw new PatternApplicationException();
		}

		public string GenerateGridStatePersistenceSubroutines()
		{
			StringBuilder strSubroutines = new StringBuilder();
			// Load subroutine first, then save, both written by the grid generation helper.
			IGridElement.GetGridGenerationHelper().AppendLoadGridStateSubroutine(strSubroutines);
			IGridElement.GetGridGenerationHelper().AppendSaveGridStateSubroutine(strSubroutines);
			return strSubroutines.ToString();
		}

		public void GenerateFilterSummaryInitialization(StringBuilder sb)
		{
			// Emits the call only when the filter asks for a summary; the subroutine itself is
			// generated elsewhere.
			if (IGridElement.Filter != null && IGridElement.Filter.ShouldGenerateFilterSummary())
			{
				sb.AppendLine("Do 'UpdateFilterSummary'");
			}
		}

		public string InitializeRowRelatedActionsToString()
		{
			StringBuilder strRowRelatedActions = new StringBuilder();
			StringBuilder sbRowRelatedActions = new StringBuilder();
			// The helper writes into a separate builder first, so an empty result can be detected
			// before any wrapper is added.
			IGridElement.GetGridGenerationHelper().InitializeRowRelatedActions(sbRowRelatedActions, true);
			var hasSmooth = SELDAZOGeneralSettings.Get(IGridElement.Instance.Model).HasSmoothUX();
			if (!string.IsNullOrEmpty(sbRowRelatedActions.ToString()))
			{
				// With smooth UX the row-related actions run only on HTTP GET requests, guarded by
				// the standard HttpRequest variable that DefineVariables declares. Without smooth
				// UX they run unconditionally. The result is indented one level.
				if (hasSmooth)
				{
					strRowRelatedActions.AppendLine("If " + StandardVariables.HttpRequest.Name + ".Method = HttpMethod.Get");
					strRowRelatedActions.Append(sbRowRelatedActions);
					strRowRelatedActions.AppendLine("EndIf");
				}
				else
				{
					strRowRelatedActions.Append(sbRowRelatedActions);
				}
			}
			return strRowRelatedActions.ToString().IndentEventCode(1);
		}

		public string GenerateGridSettingsInitializationCode()
		{
			StringBuilder strGridSettingsInitializationCode = new StringBuilder();
			IGridElement.GetGridGenerationHelper().GenerateGridSettingsInitializationCode(strGridSettingsInitializationCode);
			return strGridSettingsInitializationCode.ToString();
		}

		/// <summary>
		/// True only when the grid has actions, uses the non-deprecated row selection, generates
		/// the selected click, and yet no column or layout variable is marked as selected key.
		/// AppendMethodsDefinition throws in that case.
		/// </summary>
		public static bool HasRowSelectionPersistanceButNoSelectedKey(IGridElement currentGridElement)
		{
			if (currentGridElement.Actions != null && currentGridElement.Actions.Count() > 0 && !currentGridElement.Actions.ShouldGenerateDeprecatedRowSelection(currentGridElement.Instance.Model) && currentGridElement.Actions.GenerateSelectedClick(currentGridElement.Instance.Model))
			{
				if (!IncludesSelectionKey(currentGridElement))
					return true;
			}
			return false;
		}

		static bool IncludesSelectionKey(IGridElement currentGridElement)
		{
			// The attributes section wins; layout content is consulted only when there is no
			// attributes section, and with neither the answer is false.
			if (currentGridElement.Attributes != null)
			{
				return currentGridElement.Attributes.Attributes.Any(a => a.SelectedKey);
			}
			if (currentGridElement.LayoutContentElement != null)
			{
				return currentGridElement.LayoutContentElement.LayoutVariables.Any(a => a.SelectedKey);
			}
			return false;
		}

		public string GetFilterEventCode()
		{
			// The null-conditional chain means IndentEventCode is called with null when there is
			// no element or filter.
			return (IGridElement?.Filter?.GenerateFilterEventCode(_model)).IndentEventCode();
		}

		public string MultipleFiltersReportArgumentsInicializationCode()
		{
			return (IGridElement?.Filter?.GetMultipleFiltersReportsArgumentsInicializationCode()).IndentEventCode();
		}

		public string AdditionalRefreshCode()
		{
			// Order matters: container classes and grid container classes are set before the
			// view-switch toolbar check and the helper's refresh code.
			var actionsCodeBuilder = new StringBuilder();

			IGridElement.GetGridGenerationHelper().AppendContainerGridClasses(actionsCodeBuilder, false);

			IGridElement.GetGridGenerationHelper().SetClassesToGridContainerCode(actionsCodeBuilder, false);

			// With alternate content views and a secured business analysis view, the toolbar is
			// first made visible and then hidden again when the security check fails.
			if (IGridElement.HasAlternateContentViews() && (IGridElement.BusinessAnalysisViewElement != null && IGridElement.BusinessAnalysisViewElement.HasSecurity))
			{
				actionsCodeBuilder.AppendLine($"{IGridExtensions.GetViewSwitchToolbarControlName(IGridElement.GetGridGenerationHelper().GetGridName())}.Visible = True");
				actionsCodeBuilder.AppendLine("If not " + Security.CheckSecurityCode(IGridElement.BusinessAnalysisViewElement));
				actionsCodeBuilder.AppendLine($"{IGridExtensions.GetViewSwitchToolbarControlName(IGridElement.GetGridGenerationHelper().GetGridName())}.Visible = False");
				actionsCodeBuilder.AppendLine("EndIf");
			}

			IGridElement.GetGridGenerationHelper().AppendRefreshEventCode(actionsCodeBuilder);

			return actionsCodeBuilder.ToString().IndentEventCode(1);
		}

		public void GenerateMultipleFiltersInicialization(StringBuilder sb)
		{
			// Nothing is appended when there is no element or filter.
			IGridElement?.Filter?.GenerateMultipleFiltersInicialization(sb);
		}

		public void GeneratePreviousValueFiltersAssignment(StringBuilder sb)
		{
			// Same condition DefineVariables uses before declaring the previous-value filter
			// variables.
			if (ShouldGeneratePreviousValueFilters())
			{
				IGridElement?.Filter?.GeneratePreviousValueFiltersInitialization(sb);
			}
		}

		public void ConfirmOkCancelEvents(StringBuilder sb)
		{
			(IGridElement as IK2BESComponent)?.Actions?.ConfirmOkCancelEvents(sb, false);
		}

		public string GenerateReportEvent()
		{
			StringBuilder jsGenerator = new StringBuilder();
			// Emits the DoReport event only when the Report standard action is generated.
			if (IGridElement.Modes.GenerateStandardAction("Report"))
			{
				var reportEventKey = IGridElement.Instance.Settings.StandardActions.Report.ActualEventKey;
				if (!string.IsNullOrEmpty(reportEventKey))
				{
					// The first character of a non-empty event key is dropped before it follows
					// the event name. An empty key stays empty.
					reportEventKey = reportEventKey.Substring(1);
				}			
				jsGenerator.AppendLine("Event 'DoReport' " + reportEventKey);
				// The opening If and the closing EndIf below test the same flag, so the block is
				// always balanced.
				if (IGridElement.GenerateStandardActionsSecurity)
				{
					jsGenerator.AppendLine("If " + ReportObject.GetReportSecurityCallCode(this.IGridElement));
				}
				jsGenerator.AppendLine(MultipleFiltersReportArgumentsInicializationCode());

				string reportUrl = IGridElement.GeneratedQualifiedReportName + ".Link(" + IGridElement.GetReportHelper().ArgumentsHelper.GenerateArguments(false) + ")";
				// In a pop-up the window either autoresizes or takes the configured height and
				// width. Otherwise the report link is opened in a new browser window through the
				// JavaScript window object.
				if (IGridElement.Instance.Settings.StandardActions.Report.GenerateInPopUp)
				{
					jsGenerator.AppendLine("&Window.Url = " + reportUrl);
					if (IGridElement.Instance.Settings.StandardActions.Report.PopUpAutoresize)
					{
						jsGenerator.AppendLine("&Window.Autoresize = true");						
					}
					else
					{
						jsGenerator.AppendLine("&Window.Autoresize = false");						
						jsGenerator.AppendLine(string.Format("&Window.Height = {0}", IGridElement.Instance.Settings.StandardActions.Report.PopUpWindowHeight));
						jsGenerator.AppendLine(string.Format("&Window.Width = {0}", IGridElement.Instance.Settings.StandardActions.Report.PopUpWindowWidth));
					}
					jsGenerator.AppendLine("&Window.Open()");					
				}
				else
				{
					jsGenerator.AppendLine("K2BT_JavaScriptWindowObject.open(" + reportUrl + ", !\"_blank\")");					
				}
				if (IGridElement.GenerateStandardActionsSecurity)
				{
					jsGenerator.AppendLine("EndIf");
				}
				jsGenerator.AppendLine("EndEvent");
			}

			return jsGenerator.ToString().IndentEventCode();
		}

		public void GenerateHeaderOrderByUCClickHandlerEvent(StringBuilder sb)
		{
			// The event is bound to the extended grid control when responsive and to the order-by
			// user control otherwise. It copies the chosen order into &OrderedBy, also into
			// &GridSettingsOrderedBy when grid settings expose ordering, and refreshes the grid.
			if (ShouldGenerateOrderByUserControl())
			{
				if (IGridElement.Instance.IsGeneratingResponsive)
					sb.AppendLine("Event ExtendedGridUC.OrderByChanged()");
				else
					sb.AppendLine("Event " + CommonOrders.GetSELDAZOOrderByUserControlControlName() + ".OrderByChanged()");
				sb.AppendLine("&OrderedBy = &UC_OrderedBy");
				if (IGridElement.GetGridGenerationHelper().ShouldGenerateOrderByUI() && IGridElement.GetGridGenerationHelper().ShouldGenerateGridSettings())
				{
					sb.AppendLine("&GridSettingsOrderedBy = &OrderedBy");
				}
				sb.AppendLine(IGridElement.GetGridGenerationHelper().GetGridName() + ".Refresh()");
				sb.AppendLine("EndEvent");
				sb.AppendLine();
			}
		}

		public string GenerateRowsAndPaggingInitialization()
		{
			StringBuilder sb = new StringBuilder();
			IGridElement.GetGridGenerationHelper().AppendPagingInitializationCode(sb, false);

			// Hidden paging variables are added only for non-responsive generation.
			if (!IGridElement.Instance.IsGeneratingResponsive)
				IGridElement.GetGridGenerationHelper().HiddenPagingVariables(sb);
			return sb.ToString();
		}

		public override void AppendMethodsDefinition(StringBuilder sb)
		{
			base.AppendMethodsDefinition(sb);
			// Validates before emitting anything of its own; the exception message names the
			// element.
			if (HasRowSelectionPersistanceButNoSelectedKey(IGridElement))
				throw new PatternApplicationException(string.Format(Messages.WorkWithHasNoSelectedKey, IGridElement.Name));

			var hasSmooth = SELDAZOGeneralSettings.Get(IGridElement.Instance.Model).HasSmoothUX();

			IGridElement.GetGridGenerationHelper().AppendGridLoadEvents(sb, false, IGridElement.ShouldGenerateGridWithoutBaseTable());
			IGridElement.GetGridGenerationHelper().AppendGridEventHandling(sb, false);
			// Filter events and advanced filter events exist only with smooth UX.
			if (hasSmooth)
			{
				sb.AppendLine(GetFilterEventCode());
				GenerateAdvancedFiltersEvents(sb);
			}

			GenerateHeaderOrderByUCClickHandlerEvent(sb);
			ConfirmOkCancelEvents(sb);

			if (ShouldGenerateGridSettings())
			{
				IGridElement.GetGridGenerationHelper().GenerateGridSettingsEvents(sb);
			}

			// Two-pane subroutines and global events are emitted only in master-detail edit mode,
			// and they rely on the variables DefineVariables adds for that mode.
			if (HasTwoPaneEditMode())
			{				
				TwoPaneSubroutines(sb);
				TwoPaneGlobalEvents(sb);
			}
			AppendPagingEvents(sb);

			if (IGridElement != null && IGridElement.HasAlternateContentViews())
			{
				ICollectionViewExtensions.AlternateGridViewsEvents(IGridElement, "SelectedContentView", sb);
			}

			if (PopOverHelper.ShouldGeneratePopOverControls(this))
			{
				PopOverHelper.GenerateAllPopOverEvents(sb, this);
			}

			GenerateGridConfigurationSubroutines(sb);

			// Each export generator that will be generated contributes its caller code. It is
			// wrapped in the event of the action whose Name equals the generator Id. With no
			// matching action, the event name and key are written as empty text.
			foreach (ExportGenerators.ReportGeneratorDefinition exportGeneratorDefinition in IGridElement.ExportGenerators)
			{
				if (exportGeneratorDefinition.ObjectGenerator.ShouldBeGenerated)
				{
					var code = exportGeneratorDefinition.ObjectGenerator.CallerObjectEventCode();

					if (!String.IsNullOrEmpty(code))
					{
						var action = IGridElement.Actions.Actions.Find(x => x.Name == exportGeneratorDefinition.ObjectGenerator.Id.ToString());

						sb.AppendLine();
						sb.AppendLine("Event \"" + action?.EventName + "\" " + action?.EventKey);
						sb.AppendLine(code);
						sb.AppendLine("Endevent");
					}
				}
			}

			// Calendar events are appended only when the grid has a calendar view.
			IGridElement.CalendarViewElement?.AppendCalendarEvents(sb, IGridElement.Instance.Model);
		}

		void AppendPagingEvents(StringBuilder sb)
		{
			IGridElement.GetGridGenerationHelper().ToEventsPagingSubAndEvents(sb, false);
		}

		public string StartEventInitializationCode()
		{
			StringBuilder sb = new StringBuilder();

			// Base initialization first. The order of the following steps sets the order of
			// statements in the generated Start event.
			AppendInitializationCode(sb);

			// Filter values are fixed on start only when filter state is saved and smooth UX is
			// on.
			if(IGridElement.HasSaveFilterState() && SELDAZOGeneralSettings.Get(IGridElement.Instance.Model).HasSmoothUX())
			{
				IGridElement.Filter?.AppendFixFilterValuesInvokation(sb);
			}

			GenerateMultipleFiltersInicialization(sb);
			GeneratePreviousValueFiltersAssignment(sb);
			GenerateFilterSummaryInitialization(sb);
			if (HasTwoPaneEditMode())
			{
				TwoPaneStartCode(sb);
			}
			IGridElement.GetGridGenerationHelper().AppendStartEventInitializationCode(sb, false);

			if (IGridElement.HasAlternateContentViews())
			{
				// The standard grid content is preferred, and layout content is used when there is
				// none.
				var gridContent = IGridElement.StandardGridContent ?? IGridElement.LayoutContent;
				ICollectionViewExtensions.AddSwitchGridViewCode(gridContent, "SelectedContentView", IGridElement.GetAvailableContentViewOptions(), sb);
			}
			
			if (PopOverHelper.ShouldGeneratePopOverControls(this))
			{
				PopOverHelper.AppendPopOverPlainCode(sb, this, false);
			}

			IGridElement.Actions?.AppendStartEventInitializationCode(sb);
			// Closing code is always appended last.
			StartEventEndCode(sb);

			return sb.ToString();
		}

		protected override void DefineVariables(IDictionary<string, string> varDefinitions)
		{
			// Base variables come first. AddVariable is then called for each variable the events
			// in this class refer to, under the same conditions that generate those events.
			base.DefineVariables(varDefinitions);
			GarmeLin.SELDAZO.Common.Helper.AddVariable(varDefinitions, StandardVariables.HttpRequest);
			IGridElement.GetGridGenerationHelper().DefineVariablesRelatedToGrid(varDefinitions, false);

			PopOverHelper.DefineAllVariablesForPopOver(varDefinitions, this);
			CommonPopOver.DefinePopOverSecurityVariables(varDefinitions, this);

			if (IGridElement.Filter != null)
			{
				IGridElement.Filter.DefineVariables(varDefinitions, false);
				if (ShouldGeneratePreviousValueFilters())
					IGridElement.Filter.DefinePreviousValuesFilters(varDefinitions);
			}

			IGridElement.Orders?.DefineVariables(varDefinitions, IGridElement.GetGridGenerationHelper().ShouldGenerateOrderByUI() && IGridElement.GetGridGenerationHelper().ShouldGenerateGridSettings(), IGridElement.Attributes != null && IGridElement.Attributes.ShouldGenerateOrderByUserControl());

			// Master-detail mode declares the key-value collection, its item, the transaction
			// event arguments, the found flag and one p-prefixed variable per primary key
			// attribute. The two-pane subroutines and global events read all of these.
			if (IGridElement.EditMode == LanviRa.Utils.PatternPropertyConstants.EditModeValue.MasterDetail)
			{
				varDefinitions.AddVariable("AttributeValue", Artech.Genexus.Common.Helpers.Variables.Sdt(StandardVariables.AttributeValue.Name, StandardVariables.AttributeValue.Datatype));
				varDefinitions.AddVariable("AttributeValueItem", Artech.Genexus.Common.Helpers.Variables.Sdt(StandardVariables.AttributeValueItem.Name, StandardVariables.GetAttributeValueItemDefinition(IGridElement.Instance.Model)));
				varDefinitions.AddVariable("TransactionEventArgs", Artech.Genexus.Common.Helpers.Variables.Sdt("TransactionEventArgs", "TransactionEventArgs, LanviRa.TransactionUtils"));
				varDefinitions.AddVariable("RecordFound", Artech.Genexus.Common.Helpers.Variables.Basic("RecordFound", "RecordFound", eDBType.BOOLEAN));
				foreach (TransactionAttribute pk in IGridElement.RelatedTransaction.Structure.Root.PrimaryKey)
				{
					// For a primary key attribute named CustomerId the variable is pCustomerId,
					// based on that attribute's type.
					string varPKName = $"p{pk.Name}";
					varDefinitions.AddVariable(varPKName, Artech.Genexus.Common.Helpers.Variables.BasedOnAttribute(varPKName, pk.Attribute));
				}
			}

			if (IGridElement.Actions != null)
			{
				// Single or multiple row selection needs a selected flag and row variables typed
				// by the grid SDT and its item. The item type name is "<sdt>.<sdt>Item", for
				// example Grid1Sdt.Grid1SdtItem, both qualified by the parent object's module.
				if (IGridElement.Actions.HasRowSelection(SELDAZOActionElement.RowSelectionValue.Single) || IGridElement.Actions.HasRowSelection(SELDAZOActionElement.RowSelectionValue.Multiple))
				{
					varDefinitions.AddVariable("Selected", Artech.Genexus.Common.Helpers.Variables.Basic("Selected", null, eDBType.BOOLEAN));
					var gridSDTName = IGridElement.GeneratedGridSdtName;
					var gridSdtQualifiedName = Jalnora.SELDAZO.Common.Helpers.ModuleHelper.GetSDTQualifiedName(IGridElement.Instance.ParentObject, gridSDTName);
					var gridItemSdtQualifiedName = Jalnora.SELDAZO.Common.Helpers.ModuleHelper.GetSDTQualifiedName(IGridElement.Instance.ParentObject, $"{gridSDTName}.{gridSDTName}Item");

					varDefinitions.AddVariable("SelectedRows", Artech.Genexus.Common.Helpers.Variables.Sdt("SelectedRows", gridSdtQualifiedName));
					varDefinitions.AddVariable("SelectedRow", Artech.Genexus.Common.Helpers.Variables.Sdt("SelectedRow", gridItemSdtQualifiedName));
					if (IGridElement.GetGridGenerationHelper().GenerateCheckAll())
					{
						varDefinitions.AddVariable("CheckAll", Artech.Genexus.Common.Helpers.Variables.Basic("CheckAll", null, eDBType.BOOLEAN));
					}
					// The index and all-selected-rows collection exist only for the non-deprecated
					// row selection.
					if (!IGridElement.Actions.ShouldGenerateDeprecatedRowSelection(IGridElement.Instance.Model))
					{
						varDefinitions.AddVariable("Index", Artech.Genexus.Common.Helpers.Variables.Basic("Index", null, eDBType.SHORTINTEGER));
						varDefinitions.AddVariable("AllSelectedRows", Artech.Genexus.Common.Helpers.Variables.Sdt("AllSelectedRows", gridSdtQualifiedName));
					}
				}
			}
			foreach (ExportGenerators.ReportGeneratorDefinition exportGeneratorDefinition in IGridElement.ExportGenerators)
			{
				if (exportGeneratorDefinition.ObjectGenerator.ShouldBeGenerated)
				{
					// Adds every variable each generated export generator's caller code expects.
					foreach ((VariableDefinition varDefinition, bool required) in exportGeneratorDefinition.ObjectGenerator.CallerObjectVariables)
					{
						var variableDefinition = varDefinition;
						varDefinitions.AddVariable(variableDefinition);
					}
				}
			}
			IGridElement.Actions?.DefineVariablesForActionsRefresh(varDefinitions, IGridElement.Instance.Model);

			var editMode = IGridElement.EditMode;
			if (editMode == LanviRa.Utils.PatternPropertyConstants.EditModeValue.Inline)
				InlineEditModeHelper.DefineVariables(varDefinitions, IGridElement.RelatedTransaction);

			var generateMessageQueue = SELDAZOGeneralSettings.Get(IGridElement.Instance.Model).GetPropertyValue<bool>("GenerateMessageQueueDisplayCode");
			// Message collections are needed for multiple delete, for message-queue display, or
			// for inline editing.
			if (HasMultipleDelete() || generateMessageQueue || IGridElement.EditMode == LanviRa.Utils.PatternPropertyConstants.EditModeValue.Inline)
			{
				varDefinitions.AddVariable("Messages", Artech.Genexus.Common.Helpers.Variables.Sdt("Messages", "Messages, GeneXus.Common"));
				varDefinitions.AddVariable("Message", Artech.Genexus.Common.Helpers.Variables.Sdt("Message", "Messages.Message, GeneXus.Common"));
			}
			if (HasMultipleDelete())
			{
				// Names come from the static getters below so the generated delete code and these
				// declarations cannot drift apart; the error message is a 1000-character VARCHAR.
				varDefinitions.AddVariable(GetDeletedCountVariable(), Artech.Genexus.Common.Helpers.Variables.Basic(GetDeletedCountVariable(), GetDeletedCountVariable(), eDBType.SHORTINTEGER));
				varDefinitions.AddVariable(GetErrorCountVariable(), Artech.Genexus.Common.Helpers.Variables.Basic(GetErrorCountVariable(), GetErrorCountVariable(), eDBType.SHORTINTEGER));
				varDefinitions.AddVariable(GetMultipleDeleteBCVariable(), Jalnora.SELDAZO.Common.Helpers.Helpers.VariablesHelper.BusinessComponent(GetMultipleDeleteBCVariable(), IGridElement.RelatedTransaction));
				varDefinitions.AddVariable(GetErrorMessageVariable(), Artech.Genexus.Common.Helpers.Variables.Basic(GetErrorMessageVariable(), GetErrorMessageVariable(), eDBType.VARCHAR, 1000));
			}
			if (IGridElement.HasAlternateContentViews())
			{
				varDefinitions.AddVariable("SelectedContentView", Artech.Genexus.Common.Helpers.Variables.Basic("SelectedContentView", LanviRa.Utils.Variables.DefaultDescription, eDBType.VARCHAR, 100));
			}

			if (IGridElement.Actions != null)
			{
				IGridElement.Actions.DefineVariablesGridActions(varDefinitions, false);
				IGridElement.Actions.DefineConfirmVariables(varDefinitions, false);
			}

			varDefinitions.AddVariable("TrnContext", Artech.Genexus.Common.Helpers.Variables.Sdt("TrnContext", "K2BTrnContext"));
			varDefinitions.AddVariable("TrnContextAtt", Artech.Genexus.Common.Helpers.Variables.Sdt("TrnContextAtt", "K2BTrnContext.Attribute"));

			// ActivityList is declared for any action security and AutoLinksActivityList for
			// autolink security. ActivityListItem is declared whenever either one is.
			if (IGridElement.GenerateAnyNoStandardActionsSecurity ||
				IGridElement.GenerateStandardActionsSecurity ||
				(IGridElement.Attributes != null && IGridElement.Attributes.HasAutolinkSecurity()))
			{
				if (IGridElement.GenerateAnyNoStandardActionsSecurity ||
					IGridElement.GenerateStandardActionsSecurity)
				{
					varDefinitions.AddVariable("ActivityList", Artech.Genexus.Common.Helpers.Variables.Sdt("ActivityList", "K2BActivityList"));
				}
				if (IGridElement.Attributes != null && IGridElement.Attributes.HasAutolinkSecurity())
				{
					varDefinitions.AddVariable("AutoLinksActivityList", Artech.Genexus.Common.Helpers.Variables.Sdt("AutoLinksActivityList", "K2BActivityList"));
				}
				varDefinitions.AddVariable("ActivityListItem", Artech.Genexus.Common.Helpers.Variables.Sdt("ActivityListItem", "K2BActivityList.K2BActivityListItem"));
			}

			// A grid without a calendar view declares no calendar variables (as its events, above, write no calendar events).
			if (IGridElement.CalendarViewElement != null)
			foreach (var variableDefinition in CalendarViewHelper.GetVariables(IGridElement.CalendarViewElement).ConvertVariableDefinitionsToKWMDictionary())
			{
				varDefinitions.AddVariable(variableDefinition.Key, variableDefinition.Value);
			}
		}

		bool ShouldGeneratePreviousValueFilters()
		{
			// Forwarded to the grid generation helper; both the Start event assignments and the
			// variable declarations depend on it.
			return IGridElement.GetGridGenerationHelper().ShouldGeneratePreviuosValueFilters();
		}

		internal bool ShouldGenerateGridOverflowMenu()
		{
			// False when the grid has no attributes section.
			return IGridElement.Attributes?.ShouldGenerateGridOverflowMenu() ?? false;
		}

		internal bool ShouldGenerateGridFiltersUserControl()
		{
			// False when the grid has no filter.
			return IGridElement.Filter?.ContainsColumnFilters() ?? false;
		}

		/// <summary>
		/// Fixed variable names shared by the multiple-delete code; static so other generators can
		/// use them without an instance.
		/// </summary>
		public static string GetDeletedCountVariable()
		{
			return "DeletedCount";
		}

		public static string GetErrorCountVariable()
		{
			return "ErrorCount";
		}

		public static string GetMultipleDeleteBCVariable()
		{
			return "MultipleDelete_BC";
		}

		public static string GetErrorMessageVariable()
		{
			return "ErrorMessage";
		}

		protected override void InitializeDeprecatedGridActionsConfirmCode(StringBuilder sb)
		{
			// Counterpart of the selected-key variables written in FormHiddenBottomItems: same
			// smooth UX and confirm-action conditions, and each one is set invisible.
			if (!SELDAZOGeneralSettings.Get(IGridElement.Instance.Model).HasSmoothUX())
			{
				if (IGridElement.Actions != null && IGridElement.Actions.HasInGridConfirmAction())
				{
					foreach (var att in IGridElement.Attributes.Attributes)
					{
						if (att.GetIsSelectedKey())
							sb.AppendLine("&" + GridAction.GetSelectedKeyName(att.Attribute.Name) + ".Visible = False");
					}
				}
			}
		}

		public string GenerateGridViewsAbstractForm()
		{
			// Attributes section first, layout content second; null when the grid has neither.
			var attributeElements = IGridElement.Attributes;
			if (attributeElements != null)
			{
				return attributeElements.GetAbstractWebForm();
			}

			var layoutContentElement = IGridElement.LayoutContentElement;
			if (layoutContentElement != null)
			{
				// Layout content needs to know whether to show the no-results label and whether
				// the grid is multirow.
				return layoutContentElement.ToAbstractLayout(IGridElement.GetGridGenerationHelper().ShouldGenerateShowNoResultsLabel(), IGridElement.GetGridGenerationHelper().ShouldGenerateMultirow());
			}

			return null;
		}

		public void AppendAdvancedFiltersAfterLoadGridStateCode(StringBuilder sb)
		{
			// Skipped when there is no filter or no advanced filters.
			IGridElement.Filter?.GetAdvancedFilters()?.AppendAdvancedFiltersAfterFilterValueChangeCode(sb);
		}

		public void GenerateAdvancedFiltersEvents(StringBuilder sb)
		{
			CommonAdvancedFilters advancedFilters = IGridElement.Filter?.GetAdvancedFilters();
			// Only with advanced filters and smooth UX. The automatic-refresh flag affects only
			// the delete-filter-row events.
			if (advancedFilters != null && SELDAZOGeneralSettings.Get(IGarroTixInstanceElement.Instance.Model).HasSmoothUX())
			{
				bool valueAutomaticRefresh = IGridElement.ValueAutomaticRefresh;			
				advancedFilters.GenerateShowEnabledFiltersSubroutine(sb);
				advancedFilters.GenerateAddFilterEvent(sb);
				advancedFilters.GenerateToggleFilterSectionEvent(sb);
				advancedFilters.GenerateAddSavedFilterSubroutine(sb);
				advancedFilters.GenerateDeleteFilterRowEvents(valueAutomaticRefresh, sb);
				advancedFilters.GenerateFilterOptionClickEvents(sb);
			}
		}

		public String GeneratePagingInitialization()
		{
			StringBuilder sb = new StringBuilder();

			GarroTixSettings languagePropertiesSettings = IGridElement.Instance.Settings;
			// Page and "of" labels and the translation scheme come from the instance settings.
			IGridElement.GetGridGenerationHelper().AppendPagingRefreshCode(sb, languagePropertiesSettings.Labels.UseDeprecatedTranslationScheme, languagePropertiesSettings.Labels.Page, languagePropertiesSettings.Labels.Of, false);
			return sb.ToString();
		}

		public void TwoPaneStartCode(StringBuilder sb)
		{
			sb.AppendLine("Do 'DetailShowEmptyState'");
		}

		public string TwoPaneRefreshCode()
		{
			// Returns null, so no two-pane code is added to Refresh.
			return null;
		}

		public void TwoPaneGlobalEvents(StringBuilder sb)
		{
			// Confirmed handler first, then cancelled.
			TwoPaneGlobalEventTransactionConfirmed(sb);
			TwoPaneGlobalEventsTransactionCancelled(sb);
		}

		void TwoPaneGlobalEventsTransactionCancelled(StringBuilder sb)
		{
			// Reacts only to the related transaction. The key from the event reloads the
			// p-variables through SetPKForDetail, and the empty state is shown when the record is
			// no longer found.
			sb.AppendLine($"Event {Artech.Architecture.Common.Objects.GlobalEventsHelper.GetGlobalEventsQualifiedName(_model)}.K2BT_TransactionCancelled(&TransactionEventArgs)");
			sb.AppendLine($"If &TransactionEventArgs.ProgramName = !\"{IGridElement.RelatedTransaction.QualifiedName}\"");
			sb.AppendLine("&AttributeValue = &TransactionEventArgs.KeyValue");
			sb.AppendLine("Do 'SetPKForDetail'");
			sb.AppendLine("If not &RecordFound");
			sb.AppendLine ("Do 'DetailShowEmptyState'");
			sb.AppendLine ("EndIf");			
			sb.AppendLine("EndIf");
			sb.AppendLine("EndEvent");
		}

		void TwoPaneGlobalEventTransactionConfirmed(StringBuilder sb)
		{
			// Only for the related transaction: shows queued messages when message-queue code is
			// generated. After a delete the detail pane is emptied; otherwise the record is
			// selected again and the pane is emptied if it is gone. The grid is refreshed in both
			// cases.
			sb.AppendLine($"Event {Artech.Architecture.Common.Objects.GlobalEventsHelper.GetGlobalEventsQualifiedName(_model)}.K2BT_TransactionConfirmed(&TransactionEventArgs)");
			sb.AppendLine($"If &TransactionEventArgs.ProgramName = !\"{IGridElement.RelatedTransaction.QualifiedName}\"");
			if (Jalnora.SELDAZO.Common.Helpers.MessageQueueHelper.GenerateMessageQueueCode(_model))
				Jalnora.SELDAZO.Common.Helpers.MessageQueueHelper.AppendShowAllMessagesCode(sb);
			sb.AppendLine("&AttributeValue = &TransactionEventArgs.KeyValue");			sb.AppendLine("If &TransactionEventArgs.Mode = K2BTrnMode.Delete");
			sb.AppendLine("Do 'DetailShowEmptyState'");
			sb.AppendLine("Else");
			sb.AppendLine("Do 'SetPKForDetail'");
			sb.AppendLine("If not &RecordFound");
			sb.AppendLine("Do 'DetailShowEmptyState'");
			sb.AppendLine ("EndIf");
			sb.AppendLine ("EndIf");
			sb.AppendLine(IGridElement.GetGridGenerationHelper().GetGridName() + ".Refresh()");
			sb.AppendLine("EndIf");	
			sb.AppendLine("EndEvent");
		}

		public void TwoPaneSubroutines(StringBuilder sb)
		{
			// Emits SelectRecord, SaveSelectedRecord, DetailShowEmptyState and SetPKForDetail, the
			// subroutines the two-pane events call by name.
			TwoPaneSelectRecordSubroutine(sb);
			TwoPaneSaveSelectedRecordSubroutine(sb);
			TwoPaneShowEmptyStateSubroutine(sb);
			TwoPaneSetPrimaryKey(sb);
		}

		void TwoPaneSetPrimaryKey(StringBuilder sb)
		{
			// Copies each name/value pair into the matching p-variable through one Case per key
			// attribute, then searches the transaction with one Where per key. RecordFound becomes
			// true and SelectRecord runs only when a row matches. For a key of A and B there are
			// two Case branches and two Where lines. An empty collection leaves RecordFound
			// unchanged.
			sb.AppendLine("Sub 'SetPKForDetail'");
			sb.AppendLine("if &AttributeValue.Count > 0");
			sb.AppendLine("For &AttributeValueItem in &AttributeValue");
			sb.AppendLine("Do Case");
			foreach (TransactionAttribute pk in IGridElement.RelatedTransaction.Structure.Root.PrimaryKey)
			{
				sb.AppendLine($"Case &AttributeValueItem.AttributeName= !\"{pk.Name}\"");
				sb.AppendLine($"&p{pk.Name}.FromString(&AttributeValueItem.AttributeValue)");
			}
			sb.AppendLine("EndCase");
			sb.AppendLine("EndFor");
			sb.AppendLine("&RecordFound = False");
			sb.AppendLine($"For Each {IGridElement.RelatedTransaction.QualifiedName}");
			foreach (TransactionAttribute pk in IGridElement.RelatedTransaction.Structure.Root.PrimaryKey)
			{
				sb.AppendLine($"Where {pk.Name} = &p{pk.Name}");
			}
			sb.AppendLine("&RecordFound = True");
			sb.AppendLine($"Do 'SelectRecord'");
			sb.AppendLine($"EndFor");
			sb.AppendLine($"EndIf");
			sb.AppendLine("EndSub");
		}

		void TwoPaneShowEmptyStateSubroutine(StringBuilder sb)
		{
			// Hides the component and title and shows the no-item container. The actions container
			// and the more-information link are hidden only when they are generated.
			sb.AppendLine("Sub 'DetailShowEmptyState'");
			sb.AppendLine("TwoPaneComponent.Visible = False");
			sb.AppendLine("TwoPaneTitle.Visible = False");
			sb.AppendLine("TwoPaneNoItemSelectedContainer.Visible = True");
			if (HasTwoPaneActions)
			{
				sb.AppendLine("TwoPaneActionsContainer.Visible  = False");
			}
			if (IGridElement.HasMasterDetailMoreInformationAction)
			{
				sb.AppendLine("TwoPaneMoreInformation.Visible = False");
			}
			sb.AppendLine("EndSub");
			sb.AppendLine();
		}

		void TwoPaneSaveSelectedRecordSubroutine(StringBuilder sb)
		{
			// Rebuilds the key collection from the p-variables, one item per primary key
			// attribute, and hands it to K2BSetTransactionPK along with the transaction's
			// qualified name.
			sb.AppendLine("Sub 'SaveSelectedRecord'");
			sb.AppendLine("&AttributeValue = new()");
			foreach (TransactionAttribute pk in IGridElement.RelatedTransaction.Structure.Root.PrimaryKey)
			{
				sb.AppendLine("&AttributeValueItem = new()");
				sb.AppendLine($"&AttributeValueItem.AttributeName = !\"{pk.Name}\"");
				sb.AppendLine($"&AttributeValueItem.AttributeValue = &p{pk.Name}.ToString()");
				sb.AppendLine("&AttributeValue.Add(&AttributeValueItem)");
			}
			sb.AppendLine($"K2BSetTransactionPK.Call(!\"{IGridElement.RelatedTransaction.QualifiedName.ToString()}\", &AttributeValue)");
			sb.AppendLine("EndSub");
			sb.AppendLine();
		}

		string TwoPaneComponentDisplayCreate()
		{
			// Display-mode arguments for the transaction component. Key arguments get the "p"
			// prefix, so the component is created from the variables SetPKForDetail filled.
			IDictionary<string, object> argumentsInfo = new Dictionary<string, object>();
			argumentsInfo.Add("StandardAction", "Display");
			argumentsInfo.Add("NullValueArgument", new BaseCollection<string>());
			argumentsInfo.Add("VariableArgument", new BaseCollection<string>());
			argumentsInfo.Add("EmptyArgument", new string[1]);

			var arguments = TransactionArguments.GetArgumentsList(IGridElement.RelatedTransaction, argumentsInfo);
			var argumentsPrefixed = TransactionArguments.AddPrefixToPKArguments("p", IGridElement.RelatedTransaction, arguments);

			StringBuilder sb = new StringBuilder();
			sb.AppendLine("TwoPaneComponent.Visible = True");
			sb.AppendLine($"TwoPaneComponent.Object = {IGridElement.RelatedTransaction.QualifiedName}.Create(" + BaseArguments.GenerateArguments(false, argumentsPrefixed) + ")");
			return sb.ToString();
		}

		string TwoPaneMoreInformationLink()
		{
			// Builds the link to the entity manager named by the related transaction element, in
			// the transaction's module. Key arguments are prefixed with "p" as for the component.
			IDictionary<string, object> argumentsInfo = new Dictionary<string, object>();
			argumentsInfo.Add("StandardAction", "Display");
			argumentsInfo.Add("NullValueArgument", new BaseCollection<string>());
			argumentsInfo.Add("VariableArgument", new BaseCollection<string>());
			argumentsInfo.Add("EmptyArgument", new string[] { "&Tab.Code" });

			var arguments = EntityManagerArguments.GetArgumentsList(EntityManagerArguments.GetArgumentsList(IGridElement.RelatedTransactionElement.ParametersCollection, IGridElement.RelatedTransaction), argumentsInfo, null);
			var argumentsPrefixed = TransactionArguments.AddPrefixToPKArguments("p", IGridElement.RelatedTransaction, arguments);

			return $"TwoPaneMoreInformation.Link = {new QualifiedName (IGridElement.RelatedTransaction.Module, IGridElement.RelatedTransactionElement.EntityManagerName).ToString()}.Link(" + BaseArguments.GenerateArguments(false, argumentsPrefixed) + ")";
		}

		void TwoPaneSelectRecordSubroutine(StringBuilder sb)
		{
			// Sets the title from the transaction's display title property, creates the display
			// component and hides the no-item container. Actions and the more-information link are
			// shown and linked only when they exist.
			sb.AppendLine("Sub 'SelectRecord'");
			sb.AppendLine("TwoPaneTitle.Caption = " + IGridElement.RelatedTransaction.GetPropertyValue<string>("LanviRa_DisplayTitle"));
			sb.AppendLine(TwoPaneComponentDisplayCreate());
			sb.AppendLine("TwoPaneNoItemSelectedContainer.Visible = False");
			if (HasTwoPaneActions)
			{
				sb.AppendLine("TwoPaneActionsContainer.Visible = True");
			}
			if (IGridElement.HasMasterDetailMoreInformationAction)
			{
				sb.AppendLine("TwoPaneMoreInformation.Visible = True");
			}

			if (IGridElement.HasMasterDetailMoreInformationAction)
			{
				sb.AppendLine(TwoPaneMoreInformationLink());
			}

			sb.AppendLine("EndSub");
			sb.AppendLine();
		}

		public bool HasTwoPaneActions
		{
			// True when the grid actions include master-detail actions; decides whether the
			// actions container is toggled.
			get { return IGridElement.Actions.ContainsMasterDetailActions(); }
		}

		bool HasTwoPaneEditMode()
		{
			// Compared against the literal "Master Detail"; this gates all two-pane event and
			// subroutine output.
			return (IGridElement.EditMode == "Master Detail");
		}

		/// <summary>
		/// Fixed control and variable names that PopOverHelper uses when it generates pop-over code
		/// for this object.
		/// </summary>
		public string PopOverUCName => "PopOver_UC";

		public string PopOverWebComponentName => "PopOver_WC";

		public string PopOverSectionName => "PopOver_Section";

		public string PopOverControlsSDT => "PopOverControls";

		public string PopOverControlsSDTITem => "PopOverControlsItem";

		public string PopOverSelectedUrl => "PopOverSelectedURL";

		/// <summary>
		/// Always false for a grid object.
		/// </summary>
		public bool HasParent => false;

		public IEnumerable<IPopOverGenerator> GetPopOverGenerators()
		{
			// The grid element is the only nested pop-over generator.
			yield return this.IGridElement;
		}

		public IEnumerable<IPopOverNode> GetPopOverDirectElements()
		{
			// Yields the pop-over of every attribute and variable in the form section's attribute
			// sections that has one; nothing is yielded without a form section.
			if ((this.IGridElement as IK2BESComponent)?.FormSection?.GetAttributesSections() != null)
			{
				foreach (var attSection in IGridElement.FormSection?.GetAttributesSections())
				{
					var commonAtt = attSection.GetAttributes();
					if (commonAtt != null)
					{
						foreach (var att in commonAtt?.GetAttributes())
						{
							if (att.GetPopOver() != null)
								yield return att.GetPopOver();
						}

						foreach (var variable in commonAtt?.GetVariables())
						{
							if (variable.GetPopOver() != null)
								yield return variable.GetPopOver();
						}
					}
				}
			}
		}

		private bool HasGridInfiniteScrolling()
        {
            // Infinite scrolling inside the grid means paging mode InfiniteScrolling with the
            // scroll bar on the grid. The attributes section is checked first, then layout
            // content.
            if (IGridElement.Attributes != null)
                return IGridElement?.Attributes?.GetPagingMode() == "InfiniteScrolling" ? IGridElement?.Attributes?.GetScrollBar() == "Grid" : false;
            if(IGridElement.LayoutContentElement != null)
                return IGridElement?.LayoutContentElement?.GetPagingMode() == "InfiniteScrolling" ? IGridElement?.LayoutContentElement?.GetScrollBar() == "Grid" : false;
            return false;
        }

        public void UpdateGridThemeClasses(XmlDocument xmlDocument)
        {
            if (HasGridInfiniteScrolling())
            {
                // Finds the table whose controlName is MainTable and appends the vertical-scroll
                // class, creating the class attribute when it is missing. For example "Table"
                // becomes "Table K2BT_GridVerticalScrollContainer", and an empty value becomes
                // just the new class.
                XmlNode gridNode = xmlDocument.SelectSingleNode("//table[@controlName=\"MainTable\"]");
                string existingClassesInGridNode = (gridNode.Attributes[ClassAttribute] ?? gridNode.Attributes.Append(gridNode.OwnerDocument.CreateAttribute(ClassAttribute))).Value;
                if (!string.IsNullOrEmpty(existingClassesInGridNode))
                    gridNode.Attributes[ClassAttribute].Value = existingClassesInGridNode + " K2BT_GridVerticalScrollContainer";
                else
                    gridNode.Attributes[ClassAttribute].Value = "K2BT_GridVerticalScrollContainer";
            }
        }

        public bool ShouldGenerateGridWithoutBaseTable()
		{
			return IGridElement.ShouldGenerateGridWithoutBaseTable();
		}

		/// <summary>
		/// Parameters and arguments are both taken from the grid element.
		/// </summary>
		public override GarmeLin.SELDAZO.Common.Helpers.Arg_Par.BaseParameters ParametersHelper => IGridElement.ParametersHelper;

		public override BaseArguments ArgumentsHelper => IGridElement.ArgumentsHelper;
	}
}
