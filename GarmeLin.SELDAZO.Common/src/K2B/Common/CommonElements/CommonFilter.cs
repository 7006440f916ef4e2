/*
 * Generates the filter part of a grid object as text. It covers variable definitions, conditions,
 * event and subroutine code, and HTML or abstract-layout markup, with subclasses supplying
 * settings through the abstract members. Nearly every method walks the flattened, cached item list
 * from GetIItems, mostly its CommonFilterAttribute entries. Pieces emitted by different methods
 * must agree: variables from DefineVariables are the ones the generated code uses, and Do calls
 * from AppendGridRefreshCode name subroutines that GenerateFilterEventCode writes only under the
 * same conditions. Grid-state save and load must also use the same filter names. Most choices
 * route through ShouldIncludeGenericFilter, GetFiltersLayout and ShouldGenerateFilterSummary.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Collections;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Properties;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.PropertyDefinitions.FilterAttribute;
using Jalnora.SELDAZO.Common.Types;
using Artech.Packages.Patterns;
using GarmeLin.SELDAZO.Common.Helpers.Form;
using GarmeLin.SELDAZO.Common.SettingInterfaces;
using Artech.Udm.Framework;
using LanviRa.Resources;
using LanviRa.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using GarmeLin.SELDAZO.Common;
using GarmeLin.SELDAZO.Common.CommonElements;
using Messages = LanviRa.Resources.Messages;

namespace GarmeLin.SELDAZO.Common.CommonElements {
	/// <summary>
	/// Base for filter sections. Subclasses provide layout, theme-independent settings and the raw
	/// item list; this class turns them into generated code and markup.
	/// </summary>
	public abstract class CommonFilter : GarmeLin.SELDAZO.Common.ElementInterfaces.IItem.IItemContainer, ILayoutGenerator, IK2BInstanceElementContainer, Jalnora.SELDAZO.Common.IFiltersComponent {

		/// <summary>
		/// Used as the control name of the flex table that ToAbstractLayout opens around the filter
		/// attributes and search button.
		/// </summary>
		public const string LanviRaFiltersContainer = "LanviRaFiltersContainer";
		/// <summary>
		/// Matches the subroutine name written by AppendUpdateFilterSummarySubroutine and called
		/// from AppendGridRefreshCode.
		/// </summary>
		public const string UpdateFilterSummarySubroutineName = "UpdateFilterSummary";

		public abstract LanviRaResponsiveSizes GetLanviRaResponsiveSizes();

		/// <summary>
		/// May return null; callers here check with null tests or the null-conditional operator
		/// before using the advanced filters.
		/// </summary>
		public abstract CommonAdvancedFilters GetAdvancedFilters();

		public abstract bool GetGenerateSearchButton();		

		public abstract IBusinessAnalysisView GetRelatedBusinessAnalysisView();

		public abstract bool HasAutomaticRefresh();

		/// <summary>
		/// Reported by the subclass. The summary decision itself in ShouldGenerateFilterSummary
		/// asks the layout object instead.
		/// </summary>
		public abstract bool LayoutSupportsFilterSummary();

		/// <summary>
		/// Combined with GetIncludeGenericFilter in ShouldIncludeGenericFilter; also selects the
		/// plain "FilterSummary" textblock name when false.
		/// </summary>
		public abstract bool LayoutSupportsGenericFilter();

		public abstract LayoutObject GetLayoutObject();

		/// <summary>
		/// Raw elements of the section, which may include nested item containers; GetIItems
		/// flattens them and caches the result.
		/// </summary>
		public abstract IBaseCollection<IK2BInstanceElement> IItems { get; }

		/// <summary>
		/// A null generator turns off the filter summary entirely, because
		/// ShouldGenerateFilterSummary requires it to be set.
		/// </summary>
		public abstract Procedure GetSummaryGenerator();

		/// <summary>
		/// An empty or null message means no empty-state branch is written around the summary
		/// generator call.
		/// </summary>
		public abstract string GetSummaryEmptyStateMessage();

		public virtual string SearchButtonEvent {
			// Event name wired to the search button in both HTML and abstract layout output;
			// subclasses can override it.
			get { return "Enter"; }
		}

		public abstract bool GetIncludeGenericFilter();

		public abstract string GridName { get; }

		public abstract AttributeReferenceList GetGenericFilterConditionAttributes();

		public abstract string GetGenericFilterCondition();

		public abstract string GetGenericFilterInviteMessage();

		public abstract bool GetGenericFilterSaveState();

		public abstract bool GetIncludeCleanFiltersAction();

		public abstract CommonGridGenerationHelper GetRelatedGrid();


		#region Variable definitions
		/// <summary>
		/// Defines the report-side variables of each filter, then the generic search field when the
		/// generic filter applies.
		/// </summary>
		public void DefineVariablesForReport(IDictionary<string, string> varDefinitions) {
			foreach (CommonFilterAttribute var in GetIItems().OfType<CommonFilterAttribute>()) {
				var.DefineVariableForReport(varDefinitions);
			}
			DefineGenericFilterIfNeeded(varDefinitions);
		}

		/// <summary>
		/// The report copy of the generic search field is a 200-character string, while the
		/// previous-value copy defined in DefinePreviousValuesFilters has 100 characters.
		/// </summary>
		public void DefineGenericFilterIfNeeded(IDictionary<string, string> varDefinitions) {
			if (ShouldIncludeGenericFilter()) {
				string name = "LanviRaGenericSearchField";
				Helper.AddVariable(varDefinitions, name, Artech.Genexus.Common.Helpers.Variables.Basic(name, LanviRa.Utils.Variables.DefaultDescription, eDBType.CHARACTER, 200));
			}
		}

		/// <summary>
		/// Builds one parameter declaration per value carried by each filter, each prefixed with
		/// prefix. Multiple-value and collection filters contribute one collection variable, range
		/// filters contribute two (from and to), and other filters contribute their base item name.
		/// The generic field is added last. AddFilterRelatedArguments emits in the same order, so
		/// the two lists line up position by position.
		/// </summary>
		public void AddFilterRelatedParameters(string prefix, IBaseCollection<string> result, bool addJsonForMultipleSelectionVariables) {
			foreach (GarmeLin.SELDAZO.Common.Item.IElementRelativePositionItem item in GetIItems()) {
				if (item is CommonFilterAttribute) {
					CommonFilterAttribute var = (item as CommonFilterAttribute);
					// Multiple-value and collection filters are matched first, so a collection
					// filter with a range type still produces a single collection parameter rather
					// than from and to.
					if (var.GetFilterType() == FilterType.MULTIPLE_VALUES || var.IsCollection) {
						// The flag picks between the JSON collection variable and the
						// selected-items collection variable as the declared parameter.
						if (addJsonForMultipleSelectionVariables) {
							result.Add(String.Format("{0} &{1}", prefix, var.MultipleFilterReportJSonCollectionVariable));
						} else {
							result.Add(String.Format("{0} &{1}", prefix, var.MultipleFilterSelectedItemsCollectionVariable));
						}
					} else if (var.GetFilterType() == FilterType.DateRange || var.GetFilterType() == FilterType.HOUR_RANGE) {
						// Date and hour ranges pass both bounds, from first and then to;
						// AddFilterRelatedArguments keeps the same order.
						result.Add(String.Format("{0} &{1}", prefix, var.GetRangeFromVariableName()));
						result.Add(String.Format("{0} &{1}", prefix, var.GetRangeToVariableName()));
					} else {
						// No ampersand is prepended here, unlike the other branches, so the base
						// item name is used as returned.
						result.Add(String.Format("{0} {1}", prefix, item.GetBaseItemName()));
					}
				}
			}
			if (ShouldIncludeGenericFilter()) {
				result.Add(prefix + " &LanviRaGenericSearchField");
			}
		}

		/// <summary>
		/// Mirror of AddFilterRelatedParameters for the calling side. Each emitted argument must
		/// correspond to the parameter at the same position, so branch order and the final generic
		/// field must stay aligned with that method.
		/// </summary>
		public void AddFilterRelatedArguments(IBaseCollection<string> result, bool useJSonAuxVar) {
			foreach (GarmeLin.SELDAZO.Common.Item.IElementRelativePositionItem item in GetIItems()) {
				CommonFilterAttribute var = item as CommonFilterAttribute;
				if (var.GetFilterType() == FilterType.MULTIPLE_VALUES || var.IsCollection) {
					// With useJSonAuxVar the JSON auxiliary variable is passed directly. Otherwise
					// the selected-items collection is serialized inline with ToJSon().
					if (useJSonAuxVar) {
						result.Add("&" + var.MultipleFilterReportJSonCollectionVariable);
					} else {
						result.Add("&" + var.MultipleFilterSelectedItemsCollectionVariable + ".ToJSon()");
					}
				} else if (var.GetFilterType() == FilterType.DateRange || var.GetFilterType() == FilterType.HOUR_RANGE) {
					result.Add("&" + var.GetRangeFromVariableName());
					result.Add("&" + var.GetRangeToVariableName());
				} else {
					result.Add(item.GetBaseItemName());
				}
			}
			if (ShouldIncludeGenericFilter()) {
				result.Add("&LanviRaGenericSearchField");
			}
		}

		
		public void AppendDeserializeMultipleFiltersCode(StringBuilder sb) {
			// Only MULTIPLE_VALUES filters are restored here; collection filters of other types
			// are not included. Each line rebuilds the selected-items collection from its JSON
			// variable, undoing the ToJSon used when passing arguments.
			foreach (CommonFilterAttribute var in GetIItems().Where(i => i is CommonFilterAttribute).Convert<GarmeLin.SELDAZO.Common.Item.IElementRelativePositionItem, CommonFilterAttribute>().Where(f => f.GetFilterType() == FilterType.MULTIPLE_VALUES)) {
				sb.AppendLine("&" + var.MultipleFilterSelectedItemsCollectionVariable + ".FromJSon(&" + var.MultipleFilterReportJSonCollectionVariable + ")");
			}
		}

		/// <summary>
		/// Collects every variable the generated filter code references. Skipping any block leaves
		/// the code that uses those names without declarations, so each condition here mirrors the
		/// condition used where the matching code is emitted.
		/// </summary>
		public void DefineVariables(IDictionary<string, string> varDefinitions, bool isGeneratingSecondaryGrid) {
			// The server date and time variables are needed only when some date-range filter uses
			// semantic ranges, the same test ItemsStartCode uses before assigning them.
			if (IncludesSemanticDateRanges()) {
				DefineSemanticDateRangeGlobalVariables(varDefinitions);
			}
			foreach (CommonFilterAttribute var in GetIItems().OfType<CommonFilterAttribute>()) {
				var.DefineVariable(varDefinitions);				
			}
			GetAdvancedFilters()?.DefineVariables(varDefinitions);
			// A secondary grid does not get the summary variables, even when the summary would
			// otherwise be generated.
			if (ShouldGenerateFilterSummary() && !isGeneratingSecondaryGrid) {
				DefineFilterSummaryVariables(varDefinitions);
			}
			if (ShouldIncludeGenericFilter()) {
				Helper.AddVariable(varDefinitions, IGridExtensions.GenericSearchFieldVariable);
				// Besides the search field itself, enumerated-domain attributes in the generic
				// condition need extra string-search variables, which are initialized by
				// AppendStringSearchDomainUpdateCode.
				foreach (VariableDefinition varDefinition in ConditionsHelper.GetEnumeratedDomainStringSearchVariables(GetIK2BInstance().Model, "LanviRaGenericSearchField", GetGenericFilterConditionAttributes())) {
					Helper.AddVariable(varDefinitions, varDefinition);
				}
			}

			// Enumerated-domain filters get the same kind of string-search variables, keyed by
			// each filter's own item name and condition attributes.
			foreach (CommonFilterAttribute var in GetIItems().Where(i => i is CommonFilterAttribute).Cast<CommonFilterAttribute>().Where(f => f.GetFilterType() == FilterType.ENUMERATED_DOMAIN)) {
				foreach (VariableDefinition varDefinition in ConditionsHelper.GetEnumeratedDomainStringSearchVariables(GetIK2BInstance().Model, var.K2BItemName, var.ConditionAttributes)) {
					Helper.AddVariable(varDefinitions, varDefinition);
				}
			}
		}

		/// <summary>
		/// Declares the SDT and item variables the summary subroutine fills. The multiple-values
		/// item is added only when some filter holds several values, and the tag collection and
		/// deleted-tag variables are added only for the pills rendering.
		/// </summary>
		private void DefineFilterSummaryVariables(IDictionary<string, string> varDefinitions) {
			Dictionary<string, object> pars = LanviRa.Utils.Variables.SetDefaultDescription(new Dictionary<string, object>());
			Helper.AddVariable(varDefinitions, "K2BFilterValuesSDT", Artech.Genexus.Common.Helpers.Variables.Sdt("K2BFilterValuesSDT", "K2BFilterValuesSDT", pars));
			Helper.AddVariable(varDefinitions, "K2BFilterValuesSDTItem", Artech.Genexus.Common.Helpers.Variables.Sdt("K2BFilterValuesSDTItem", "K2BFilterValuesSDT.K2BFilterValuesSDTItem", pars));

			// The check is true when at least one filter is a collection or has the
			// MULTIPLE_VALUES type.
			if (GetIItems().OfType<CommonFilterAttribute>().Any(i => (i.IsCollection) || i.GetFilterType() == FilterType.MULTIPLE_VALUES)) {
				Helper.AddVariable(varDefinitions, "MultipleFilterItem", Artech.Genexus.Common.Helpers.Variables.Sdt("MultipleFilterItem", "K2BFilterValuesSDT.K2BFilterValuesSDTItem.MultipleValuesItem"));
			}

			if (ShouldGenerateFilterSummaryTags()) {
				Helper.AddVariable(varDefinitions, "FilterTags", Artech.Genexus.Common.Helpers.Variables.Sdt("FilterTags", "K2BValueDescriptionCollection"));
				Helper.AddVariable(varDefinitions, "DeletedTag", Artech.Genexus.Common.Helpers.Variables.Basic("DeletedTag", LanviRa.Utils.Variables.DefaultDescription, eDBType.CHARACTER, 30));
			}
		}

		/// <summary>
		/// Previous-value variables let the refresh code detect that a filter changed and reset
		/// paging. The generic field's copy is defined only when the generic filter applies.
		/// </summary>
		public void DefinePreviousValuesFilters(IDictionary<string, string> varDefinitions) {
			if (ShouldIncludeGenericFilter()) {
				Helper.AddVariable(varDefinitions, IGridExtensions.GenericSearchFieldPreviousVariableName(), Artech.Genexus.Common.Helpers.Variables.Basic(IGridExtensions.GenericSearchFieldPreviousVariableName(), LanviRa.Utils.Variables.DefaultDescription, eDBType.CHARACTER, 100));
			}
			foreach (CommonFilterAttribute filter in GetIItems().OfType<CommonFilterAttribute>()) {
				filter.DefinePreviousValueVariable(varDefinitions);
			}
		}

		/// <summary>
		/// The server date is declared as a DATE variable and the server time as a DATETIME
		/// variable. ItemsStartCode assigns them at start.
		/// </summary>
		private void DefineSemanticDateRangeGlobalVariables(IDictionary<string, string> varDefinitions) {
			Helper.AddVariable(varDefinitions, "ServerDateVariable", Artech.Genexus.Common.Helpers.Variables.Basic("ServerDateVariable", LanviRa.Utils.Variables.DefaultDescription, eDBType.DATE));
			Helper.AddVariable(varDefinitions, "ServerNowVariable", Artech.Genexus.Common.Helpers.Variables.Basic("ServerNowVariable", LanviRa.Utils.Variables.DefaultDescription, eDBType.DATETIME));
		}

		/// <summary>
		/// Each condition string produced by GetFilterConditions is added with a trailing semicolon
		/// appended.
		/// </summary>
		public void DefineConditions(IBaseCollection<string> conditions) {
			foreach (string condition in this.GetFilterConditions()) {
				conditions.Add(condition + ";");
			}
		}

		#endregion Variable definitions

		#region Generate Events Code

		/// <summary>
		/// When previous-value tracking is on, each comparison that finds a changed value copies
		/// the new value and sets both &amp;CurrentPage and Grid.CurrentPage to 1, so a new filter
		/// value restarts paging. Pill initialization for items outside the grid is emitted in
		/// every case.
		/// </summary>
		public void AppendRefreshEventCode(StringBuilder sb, bool shouldGeneratePreviousValueFilters) {
			if (shouldGeneratePreviousValueFilters) {
				if (ShouldIncludeGenericFilter()) {
					sb.AppendLine("If &" + IGridExtensions.GenericSearchFieldPreviousVariableName() + " <> &LanviRaGenericSearchField");
						GenerateGenericFilterPreviousValueAssignment(sb);
						sb.AppendLine("&CurrentPage = 1");
						sb.AppendLine("Grid.CurrentPage = 1");
					sb.AppendLine("EndIf");
				}
				foreach (CommonFilterAttribute var in GetIItems().Cast<CommonFilterAttribute>()) {
					// Multiple-value and collection filters get no previous-value comparison here,
					// so changing them does not reset paging through this code.
					if (var.GetFilterType() != FilterType.MULTIPLE_VALUES && !var.IsCollection) {
						sb.AppendLine("If Not (" + var.GeneratePreviousValueComparission() + ")");
							// A null assignment becomes an empty line rather than an exception
							// from AppendLine.
							sb.AppendLine(var.GeneratePreviousValueAssignment() ?? string.Empty);
							sb.AppendLine("&CurrentPage = 1");
							sb.AppendLine("Grid.CurrentPage = 1");
						sb.AppendLine("EndIf");
					}
				}
			}
			foreach (IDataItemWithPills var in GetIItems().OfType<IDataItemWithPills>()) {
				DataItemWithPillsHelper.AppendPillOusideGridInitialization(var, sb);
			}
		}

		/// <summary>
		/// Emits refresh code in a fixed order: advanced filters, string-search collections, the
		/// fix-values call, then each filter, and the summary last. Because of this order the
		/// summary subroutine runs after the values have been adjusted.
		/// </summary>
		public void AppendGridRefreshCode(StringBuilder sb) {
			if (GetAdvancedFilters() != null) {
				sb.AppendLine(GetAdvancedFilters().GenerateAdvancedFiltersGridRefreshCode());
			}
			AppendStringSearchDomainUpdateCode(sb);
			// The call is written only under the same conditions that make
			// AppendFixFilterValuesSubroutine write the subroutine.
			AppendFixFilterValuesInvokation(sb);
			foreach (CommonFilterAttribute var in GetIItems().Cast<CommonFilterAttribute>()) {
				var.AppendGridRefreshCode(sb);
			}
			// Mirrors the condition in AppendUpdateFilterSummarySubroutine, so the Do statement
			// never refers to a subroutine that was not generated.
			if (ShouldGenerateFilterSummary()) {
				sb.AppendLine("Do 'UpdateFilterSummary'");
			}
		}

		/// <summary>
		/// Initializes the enumerated-domain string-search collections declared in DefineVariables,
		/// first for the generic field and then for each enumerated-domain filter.
		/// </summary>
		public void AppendStringSearchDomainUpdateCode(StringBuilder sb) {
			if (ShouldIncludeGenericFilter()) {
				ConditionsHelper.AppendEnumeratedDomainStringSearchCollectionInitializationCode(sb, GetIK2BInstance().Model, "LanviRaGenericSearchField", GetGenericFilterConditionAttributes());
			}

			foreach (CommonFilterAttribute var in GetIItems().Cast<CommonFilterAttribute>().Where(f => f.GetFilterType() == FilterType.ENUMERATED_DOMAIN)) {
				ConditionsHelper.AppendEnumeratedDomainStringSearchCollectionInitializationCode(sb, GetIK2BInstance().Model, var.K2BItemName, var.ConditionAttributes);
			}
		}

		/// <summary>
		/// Produces the standalone blocks (summary subroutine and tag event, clean-filters event,
		/// fix-values subroutine) that other generated code calls. Any of them may be empty when
		/// its condition is false.
		/// </summary>
		public string GenerateFilterEventCode(KBModel model) {
			StringBuilder sb = new StringBuilder();
			AppendUpdateFilterSummarySubroutine(sb);
			AppendCleanFilterActionEvent(sb, model);
			AppendFixFilterValuesSubroutine(sb);
			return sb.ToString();
		}

		/// <summary>
		/// Written only with the smooth UX setting and when at least one filter can be validated
		/// from its control info. Once written, the subroutine still passes every filter to the
		/// helper.
		/// </summary>
		private void AppendFixFilterValuesSubroutine(StringBuilder sb) {
			if (SELDAZOGeneralSettings.Get(GetIK2BInstance().Model).HasSmoothUX()) {
				if (GetIItems().Cast<CommonFilterAttribute>().Any(v => FilterHelper.CanBeValidatedBasedOnControlInfo(v))) {
					sb.AppendLine($"Sub {GetFixFilterValuesSubroutineName()}");
					foreach (CommonFilterAttribute var in GetIItems().Cast<CommonFilterAttribute>()) {
						FilterHelper.AppendFilterValidationAndAutofixCode(var, sb);
					}
					sb.AppendLine("EndSub");
				}
			}
		}

		public void AppendFixFilterValuesInvokation(StringBuilder sb) {
			if (SELDAZOGeneralSettings.Get(GetIK2BInstance().Model).HasSmoothUX()) {
				if (GetIItems().Cast<CommonFilterAttribute>().Any(v => FilterHelper.CanBeValidatedBasedOnControlInfo(v))) {
					sb.AppendLine($"Do {GetFixFilterValuesSubroutineName()}");
				}
			}
		}

		/// <summary>
		/// Single quotes are part of the returned name because the generated Sub and Do statements
		/// need the name quoted.
		/// </summary>
		private object GetFixFilterValuesSubroutineName() {
			return "'FixFilterValues'";
		}

		/// <summary>
		/// Generates the 'DoCleanFilters' event. It resets advanced filters, empties the generic
		/// field, and clears each filter according to the clean-filters behavior from the general
		/// settings. It then runs the advanced filters' after-change code and forces the related
		/// grid to refresh.
		/// </summary>
		private void AppendCleanFilterActionEvent(StringBuilder sb, KBModel model) {
			if (ShouldGenerateCleanFilterAction()) {
				CleanFiltersActionBehavior_Enum behavior = SELDAZOGeneralSettings.Get(model).GetPropertyValue<CleanFiltersActionBehavior_Enum>("CleanFiltersActionBehavior");
				sb.AppendLine("Event 'DoCleanFilters'");
				if (GetAdvancedFilters() != null) {
					sb.AppendLine(GetAdvancedFilters().GenerateAdvancedFiltersInitialization());
				}
				if (ShouldIncludeGenericFilter()) {
					sb.AppendLine("&LanviRaGenericSearchField.SetEmpty()");
				}
				foreach (CommonFilterAttribute var in GetIItems().Cast<CommonFilterAttribute>()) {					
					var.AppendCleanFilterCode(sb, behavior);
				}
				GetAdvancedFilters()?.AppendAdvancedFiltersAfterFilterValueChangeCode(sb);
				GetRelatedGrid().AppendForceRefresh(sb);
				sb.AppendLine("EndEvent");
			}
		}

		/// <summary>
		/// The action is off for a layout object that is not an abstract layout, or when the
		/// subclass excludes it. Otherwise global support wins. Failing that, the answer depends on
		/// the current filters layout. For example, a layout with only detailed filters uses
		/// SupportsCleanFiltersActionOnlyDetailed.
		/// </summary>
		public bool ShouldGenerateCleanFilterAction() {
			if (GetLayoutObject()?.IsAbstractLayout == false) {
				return false;
			}
			if (!GetIncludeCleanFiltersAction()) {
				return false;
			}
			if (GetLayoutObject().SupportsCleanFiltersActionGlobal) {
				return true;
			}
			switch (GetFiltersLayout()) {
				case FilterLayoutEnum.NoFilters:
					return false;
				case FilterLayoutEnum.Combined:
					return GetLayoutObject().SupportsCleanFiltersActionCombined;
				case FilterLayoutEnum.OnlyDetailed:
					return GetLayoutObject().SupportsCleanFiltersActionOnlyDetailed;
				case FilterLayoutEnum.OnlyGeneric:
					return GetLayoutObject().SupportsCleanFiltersActionOnlyGeneric;
				case FilterLayoutEnum.OnlyColumns:
					return GetLayoutObject().SupportsCleanFiltersActionOnlyOffSection;
				default:
					return false;
			}
		}

		/// <summary>
		/// Concatenates the report-argument setup for every multiple-value or collection filter. It
		/// returns an empty string when there are none.
		/// </summary>
		public string GetMultipleFiltersReportsArgumentsInicializationCode() {
			StringBuilder sb = new StringBuilder();
			foreach (CommonFilterAttribute var in GetIItems().OfType<CommonFilterAttribute>()) {
				if (var.GetFilterType() == FilterType.MULTIPLE_VALUES || var.IsCollection) {
					var.GetMultipleReportArgumentInicializationCode(sb);
				}
			}
			return sb.ToString();
		}

		/// <summary>
		/// Unlike the report argument setup, only MULTIPLE_VALUES filters get initialization here,
		/// not other collection filters.
		/// </summary>
		public void GenerateMultipleFiltersInicialization(StringBuilder sb) {
			foreach (CommonFilterAttribute var in GetIItems().OfType<CommonFilterAttribute>()) {
				if (var.GetFilterType() == FilterType.MULTIPLE_VALUES) {
					var.AppendMultipleFilterInitializationCode(sb);
				}
			}
		}

		public void GenerateGenericFilterPreviousValueAssignment(StringBuilder sb) {
			sb.AppendLine("&" + IGridExtensions.GenericSearchFieldPreviousVariableName() + " = &LanviRaGenericSearchField");
		}

		/// <summary>
		/// Seeds every previous-value variable at start, so the first refresh does not see a change
		/// and reset the page.
		/// </summary>
		public void GeneratePreviousValueFiltersInitialization(StringBuilder sb) {
			if (ShouldIncludeGenericFilter()) {
				GenerateGenericFilterPreviousValueAssignment(sb);
			}
			foreach (CommonFilterAttribute var in GetIItems().OfType<CommonFilterAttribute>()) {
				sb.AppendLine(var.GeneratePreviousValueAssignment());
			}
		}

		/// <summary>
		/// The server date and time are assigned before each filter's start code runs, so semantic
		/// date ranges can use them.
		/// </summary>
		public void ItemsStartCode(StringBuilder sb) {
			if (IncludesSemanticDateRanges()) {
				sb.AppendLine("&ServerDateVariable = K2BGetCurrentDate.Udp()");
				sb.AppendLine("&ServerNowVariable = K2BGetCurrentDateTime.Udp()");
			}
			foreach (CommonFilterAttribute var in GetIItems().OfType<CommonFilterAttribute>()) {
				var.ItemStartCode(sb);
			}
		}

		/// <summary>
		/// Writes the 'UpdateFilterSummary' subroutine. It fills &amp;K2BFilterValuesSDT from
		/// visible filters and calls the summary generator with &amp;PgmName, "Grid" and that SDT.
		/// With pills the result goes to &amp;FilterTags; otherwise it becomes the summary
		/// textblock's caption. If an empty-state message is set, the call is wrapped in "If
		/// &amp;K2BFilterValuesSDT.Count &gt; 0". The caption variant adds an Else branch that
		/// shows the message, while the pills variant sets the message on the tags control instead.
		/// </summary>
		public void AppendUpdateFilterSummarySubroutine(StringBuilder sb) {
			if (ShouldGenerateFilterSummary()) {
				sb.AppendLine("Sub 'UpdateFilterSummary'");
				sb.AppendLine("&K2BFilterValuesSDT = new()");
				foreach (CommonFilterAttribute var in GetIItems().Cast<CommonFilterAttribute>().Where(i => i.GetVisible())) {
					FilterHelper.AppendFilterValueSDTLoadCode(var, sb);
				}
				if (!String.IsNullOrEmpty(GetSummaryEmptyStateMessage())) {
					if (ShouldGenerateFilterSummaryTags()) {
						sb.AppendLine(GetFilterSummaryTagsViewerControlName() + ".EmptyStateMessage = \"" + GetSummaryEmptyStateMessage() + "\"");
					}
					sb.AppendLine("If &K2BFilterValuesSDT.Count > 0");
				}

				if (ShouldGenerateFilterSummaryTags()) {
					sb.AppendLine(String.Format("&{0} = {1}.Udp(&PgmName, \"{2}\", &{3})", 
						                            "FilterTags", 
						                            GetSummaryGenerator().QualifiedName,
						                            "Grid",
						                            "K2BFilterValuesSDT"));
				} else {
					sb.AppendLine(string.Format("{0}.Caption = {1}.Udp(&PgmName, \"{2}\", &{3})", 
						                            GetFilterSummaryTextblockName(), 
						                            GetSummaryGenerator().QualifiedName,
						                            "Grid",
						                            "K2BFilterValuesSDT"));
				}

				if (!String.IsNullOrEmpty(GetSummaryEmptyStateMessage())) {
					if (ShouldGenerateFilterSummaryTags()) {
						sb.AppendLine("EndIf");
					} else {
						sb.AppendLine("Else");
						sb.AppendLine(string.Format("{0}.Caption = \"{1}\"", GetFilterSummaryTextblockName(), GetSummaryEmptyStateMessage()));
						sb.AppendLine("EndIf");
					}
				}
				sb.AppendLine("EndSub");

				// With pills, a TagDeleted event is also written. Each visible filter not marked
				// Never for the summary gets a Case on its name that clears only that filter, and
				// then the grid is forced to refresh.
				if (ShouldGenerateFilterSummaryTags()) {
					sb.AppendLine("Event " + GetFilterSummaryTagsViewerControlName() + ".TagDeleted");
					if (GetAdvancedFilters() != null) {
						sb.AppendLine(GetAdvancedFilters().GenerateAdvancedFiltersInitialization());
					}
					sb.AppendLine("Do Case");
					foreach (CommonFilterAttribute var in GetIItems().Cast<CommonFilterAttribute>().Where(v => v.GetVisible() && v.IncludeInFilterSummary != IncludeInFilterSummary.Never)) {
						sb.AppendLine("Case &DeletedTag = !\"" + var.GetName() + "\"");
						var.AppendCleanFilterCode(sb, CleanFiltersActionBehavior_Enum.OnlyDetailedFilters);
					}
					sb.AppendLine("EndCase");
					GetAdvancedFilters()?.AppendAdvancedFiltersAfterFilterValueChangeCode(sb);
					GetRelatedGrid().AppendForceRefresh(sb);
					sb.AppendLine("EndEvent");
				}
			}
		}

		/// <summary>
		/// Without generic filter support the name is always "FilterSummary"; otherwise it varies
		/// by layout, e.g. Combined gives "FilterSummary_Combined". NoFilters falls through to the
		/// exception.
		/// </summary>
		public object GetFilterSummaryTextblockName() {
			if (!LayoutSupportsGenericFilter()) {
				return "FilterSummary";
			}
			switch (GetFiltersLayout()) {
				case FilterLayoutEnum.Combined:
					return "FilterSummary_Combined";
				case FilterLayoutEnum.OnlyDetailed:
					return "FilterSummary_OnlyDetailed";
				case FilterLayoutEnum.OnlyColumns:
					return "FilterSummary_OnlyOffSection";
				case FilterLayoutEnum.OnlyGeneric:
					return "FilterSummary_OnlyGeneric";
			}
			throw new PatternApplicationException(Messages.CannotGetSummaryTBNameWithoutDetailedFiltersExceptionMessage);
		}

		/// <summary>
		/// Loops over the saved grid-state values and dispatches on FilterName. Each persistent
		/// filter, meaning one that is visible and saves state, reads its own entry. The generic
		/// field is restored from the string value. Nothing is written when there is nothing to
		/// load.
		/// </summary>
		public void AppendLoadFilterStateCode(StringBuilder sb) {
			IEnumerable<CommonFilterAttribute> savedFilters = GetPersistentFilters();
			if (!savedFilters.IsEmpty() || ShouldSaveGenericFilterState()) {
				sb.AppendLine("For &GridStateFilterValue in &GridState.FilterValues");
					sb.AppendLine("Do Case");
					foreach (CommonFilterAttribute var in savedFilters) {
						var.AppendFilterValueLoadCode(sb, "GridStateFilterValue");
					}
					if (ShouldSaveGenericFilterState()) {
						sb.AppendLine("Case &GridStateFilterValue.FilterName = !\"LanviRaGenericSearchField\"");
						string varName = "LanviRaGenericSearchField";
						sb.AppendLine("&" + varName + ".FromString(&GridStateFilterValue.Value)");
					}
					sb.AppendLine("EndCase");
				sb.AppendLine("EndFor");
			}
		}

		/// <summary>
		/// Must write the same FilterName keys that AppendLoadFilterStateCode reads, including
		/// "LanviRaGenericSearchField" for the generic filter.
		/// </summary>
		public void AppendSaveFiltersStateCode(StringBuilder sb) {
			foreach (CommonFilterAttribute var in GetPersistentFilters()) {
				var.AppendFilterValueSaveCode(sb, "GridStateFilterValue");
			}
			if (ShouldSaveGenericFilterState()) {
				sb.AppendLine("&GridStateFilterValue = new K2BGridState.FilterValue()");
				sb.AppendLine("&GridStateFilterValue.FilterName = !\"LanviRaGenericSearchField\"");
				string varName = "LanviRaGenericSearchField";
				sb.AppendLine("&GridStateFilterValue.Value = &" + varName);
				sb.AppendLine("&GridState.FilterValues.Add(&GridStateFilterValue)");
			}
		}
		#endregion Generate Events Code

		#region Generate Filter Graphic interface code
		/// <summary>
		/// Returns an empty string unless at least one visible filter is shown in the detailed
		/// section. The SearchButtonLayout setting places the button in a cell to the right
		/// ("Right"), in a new row below ("Bottom"), or nowhere for any other value.
		/// </summary>
		public string ToHtml(GarmeLin.SELDAZO.Common.Helpers.Form.ItemInForm itemInForm) {
			if (HasVisibleDetailedFilters) {
				StringBuilder sb = new StringBuilder();
				IGridObjectTheme objectTheme = GetIGridObjectTheme();
				SELDAZOGeneralSettings k2bGeneralSettings = SELDAZOGeneralSettings.Get(GetIK2BInstance().Model);
				sb.Append(Artech.Genexus.Common.Helpers.WebForm.BeginTable("K2BTableFiltersContainer", objectTheme.TableFilterContainer, 0, 0));
				sb.Append("<TR><TD>");
				sb.Append(AttributesToHtml(itemInForm));
				if (k2bGeneralSettings.GetPropertyValue<string>("SearchButtonLayout") == "Right") {
					sb.Append("</TD><TD class=\"SearchButtonCell\">");
					sb.Append(SearchButtonToHtml());
				} else if (k2bGeneralSettings.GetPropertyValue<string>("SearchButtonLayout") == "Bottom") {
					sb.Append("</TD></TR>");
					sb.Append("<TR><TD class=\"SearchButtonCell\">");
					sb.Append(SearchButtonToHtml());
				}
				sb.Append("</TD></TR>");
				sb.Append(Artech.Genexus.Common.Helpers.WebForm.EndTable());
				return sb.ToString();
			}
			return String.Empty;
		}

		/// <summary>
		/// Without a configured image a themed button with the caption is produced; with an image,
		/// the tooltip, when non-empty, also becomes its alt text.
		/// </summary>
		private string SearchButtonToHtml() {
			IGridSettings gridSettings = GetIGridSettings();
			if (GetGenerateSearchButton()) {
				if (gridSettings.SearchButtonImage == null) {
					ISearchButtonTheme objectTheme = GetISearchButtonTheme();
					return Artech.Genexus.Common.Helpers.WebForm.Button("SearchButton", objectTheme.SearchButton, gridSettings.SearchButtonCaption, SearchButtonEvent);
				} else {
					Dictionary<string, object> imageProperties = new Dictionary<string, object>();
					if (!string.IsNullOrEmpty(gridSettings.SearchButtonTooltip)) {
						imageProperties.Add("alt", gridSettings.SearchButtonTooltip);
					}
					return Artech.Genexus.Common.Helpers.WebForm.Image("SearchButton", null, gridSettings.SearchButtonImageName, SearchButtonEvent, gridSettings.SearchButtonTooltip, imageProperties);
				}
			}
			return String.Empty;
		}

		/// <summary>
		/// Builds the flex-table version of the filter section. When a search button is generated,
		/// the layout setting adds one extra class to the container's theme class, e.g.
		/// TableFilterContainer plus " K2BT_FilterContainerRight" for "Right".
		/// </summary>
		public string ToAbstractLayout(GarmeLin.SELDAZO.Common.Helpers.Form.ItemInForm itemInForm) {
			if (HasVisibleDetailedFilters) {
				StringBuilder sb = new StringBuilder();
				IGridObjectTheme objectTheme = GetIGridObjectTheme();
				SELDAZOGeneralSettings k2bGeneralSettings = SELDAZOGeneralSettings.Get(GetIK2BInstance().Model);
				string additionalClasses = string.Empty;
				if (GetGenerateSearchButton()) {
					if (k2bGeneralSettings.GetPropertyValue<string>("SearchButtonLayout") == "Right") {
						additionalClasses = "K2BT_FilterContainerRight";
					} else if (k2bGeneralSettings.GetPropertyValue<string>("SearchButtonLayout") == "Bottom") {
						additionalClasses = "K2BT_FilterContainerBottom";
					}
				}
				string tableClasses = String.IsNullOrWhiteSpace(additionalClasses) ? objectTheme.TableFilterContainer : objectTheme.TableFilterContainer + " " + additionalClasses;
				sb.Append(WebLayoutHelper.BeginFlexTable(LanviRaFiltersContainer, tableClasses, FlexClassThemeStyle.AlignItems_Enum.Start));
				sb.Append(WebLayoutHelper.BeginTableRow());
				sb.Append(WebLayoutHelper.BeginTableCell());
				sb.Append(AttributesToAbstractLayout(itemInForm));
				sb.Append(WebLayoutHelper.EndTableCell());
				if (GetGenerateSearchButton()) {
					sb.Append(WebLayoutHelper.BeginFlexTableCell(0,0));
					sb.Append(SearchButtonToAbstractLayout());
					sb.Append(WebLayoutHelper.EndTableCell());
				}
				sb.Append(WebLayoutHelper.EndTableRow());
				sb.Append(WebLayoutHelper.EndResponsiveTable());
				return sb.ToString();
			}
			return String.Empty;
		}

		private string SearchButtonToAbstractLayout() {
			IGridSettings gridSettings = GetIGridSettings();
			if (GetGenerateSearchButton()) {
				if (gridSettings.SearchButtonImage == null) {
					ISearchButtonTheme objectTheme = GetISearchButtonTheme();
					return WebLayoutHelper.Button("SearchButton", objectTheme.SearchButton, gridSettings.SearchButtonCaption, SearchButtonEvent);
				} else {
					IButtonTheme objectTheme = GetIButtonTheme();

					Dictionary<string, object> imageProperties = new Dictionary<string, object>()
					{
						["eventGX"] = SearchButtonEvent,
						["title"] = gridSettings.SearchButtonTooltip,
						["alt"] = gridSettings.SearchButtonTooltip
					};
					// Here the image is referenced by its key, whereas the HTML variant uses
					// SearchButtonImageName.
					return WebLayoutHelper.Image("SearchButton", objectTheme.Button, gridSettings.SearchButtonImage.Key.ToString(), imageProperties);
				}
			}
			return String.Empty;
		}

		/// <summary>
		/// Binds the tags viewer to &amp;FilterTags and &amp;DeletedTag, the variables declared for
		/// the pills summary and read in the TagDeleted event.
		/// </summary>
		public string GetFilterTagsUserControlAbstractForm() {
			Dictionary<string, object> ucProperties = new Dictionary<string, object>()
			{
				["TagValues"] = "&FilterTags",
				["DeletedTag"] = "&DeletedTag"
			};
			return WebLayoutHelper.UserControl(GetIK2BInstance().Model, GetFilterSummaryTagsViewerControlName(), "K2BTagsViewer", ucProperties);
		}
		#endregion Generate Filter Graphic interface code

		public string GetFilterSummaryTagsViewerControlName() {
			return "FilterSummaryTagsUC";
		}

		public bool ContainsColumnFilters() {
			// True when some filter's effective display place is a grid column rather than a
			// filter section.
			return GetIItems().OfType<CommonFilterAttribute>().Any(a => a.GetEffectiveDisplayInValue() == FilterDisplayIn_Enum.Column);
		}

		internal IEnumerable<CommonFilterAttribute> GetColumnFiltersForColumn(GarmeLin.SELDAZO.Common.Item.IStandardGridItem item) {
			return GetIItems().OfType<CommonFilterAttribute>().Where(v => v.IsFilterForColumn(item as CommonAttribute));
		}

		internal string GetContainsActiveFilterConditionForColumn(GarmeLin.SELDAZO.Common.Item.IStandardGridItem item) {
			// Combines the active-filter conditions of all filters on the column with "or". For
			// example, two filters with conditions A and B give "(A) or (B)", and no filters give
			// an empty string.
			return string.Join(" or ", GetColumnFiltersForColumn(item).Select(var => "(" + var.GetIsActiveFilterCondition() + ")"));
		}

		public bool ShouldGenerateFilterSummaryTags() {
			SELDAZOGeneralSettings settings = SELDAZOGeneralSettings.Get(GetIK2BInstance().Model);
			// Pills need all three: a summary, the FilterSummaryRender setting set to Text_Pills,
			// and a generator recognized as a tag summary generator.
			return (ShouldGenerateFilterSummary() && settings.GetPropertyValue<FilterSummaryRender_Enum>("FilterSummaryRender") == FilterSummaryRender_Enum.Text_Pills && FilterHelper.IsTagSummaryGenerator(GetSummaryGenerator()));
		}

		public bool ShouldGenerateFilterSummary() {
			// Requires some visible or column filter and a summary generator. The layout object
			// then decides for the current filters layout, and a missing layout object means no
			// summary.
			if (HasVisibleFilters && GetSummaryGenerator() != null) {
				return GetLayoutObject()?.SupportsFilterSummary(GetFiltersLayout()) ?? false;
			}
			return false;
		}

		private bool IncludesSemanticDateRanges() {
			return GetIItems().Where(i => i is CommonFilterAttribute).Convert<GarmeLin.SELDAZO.Common.Item.IElementRelativePositionItem, CommonFilterAttribute>().Any(f => f.GetFilterType() == FilterType.DateRange && f.GetDateRangeType() == DateRangeType_Enum.Semantic);
		}

		/// <summary>
		/// Both the subclass option and the layout support must hold. Nearly every generic-field
		/// block in this class depends on this test.
		/// </summary>
		public bool ShouldIncludeGenericFilter() {
			return GetIncludeGenericFilter() && LayoutSupportsGenericFilter();
		}

		public bool ShouldSaveGenericFilterState() {
			return ShouldIncludeGenericFilter() && GetGenericFilterSaveState();
		}

		private IK2BInstance GetIK2BInstance() {
			// Relies on the concrete subclass also implementing IK2BInstanceElement; the theme and
			// settings lookups below use the same instance.
			return (this as IK2BInstanceElement).Instance;
		}

		private IGridObjectTheme GetIGridObjectTheme() {
			return ((this as IK2BInstanceElement).Instance as IGetObjectTheme).GetObjectTheme<IGridObjectTheme>(this as IK2BInstanceElement);
		}

		private ISearchButtonTheme GetISearchButtonTheme() {
			return ((this as IK2BInstanceElement).Instance as IGetObjectTheme).GetObjectTheme<ISearchButtonTheme>(this as IK2BInstanceElement);
		}

		private IButtonTheme GetIButtonTheme() {
			return ((this as IK2BInstanceElement).Instance as IGetObjectTheme).GetObjectTheme<IButtonTheme>(this as IK2BInstanceElement);
		}

		private IGridSettings GetIGridSettings() {
			return ((this as IK2BInstanceElement).Instance as IGetGridSettings).GetGridSettings<IGridSettings>(this as IK2BInstanceElement);
		}

		/// <summary>
		/// Persistent filters are those that are visible and have state saving enabled. Save and
		/// load both use this list, so they see the same filters in the same order.
		/// </summary>
		private IEnumerable<CommonFilterAttribute> GetPersistentFilters() {
			return GetIItems().Select(i => i as CommonFilterAttribute).Where(i => i.GetVisible() && i.GetSaveState());
		}


		/// <summary>
		/// Flattens IItems on first use and caches the result in _items. Direct relative-position
		/// items are kept, nested containers contribute their own GetIItems, and other elements are
		/// dropped. Later changes to IItems are not reflected once the cache exists.
		/// </summary>
		public IList<GarmeLin.SELDAZO.Common.Item.IElementRelativePositionItem> GetIItems() {
			if (_items == null) {
				_items = new BaseCollection<GarmeLin.SELDAZO.Common.Item.IElementRelativePositionItem>();
				foreach (IK2BInstanceElement item in IItems) {
					if (item is GarmeLin.SELDAZO.Common.Item.IElementRelativePositionItem) {
						_items.Add(item as GarmeLin.SELDAZO.Common.Item.IElementRelativePositionItem);
					} else if (item is GarmeLin.SELDAZO.Common.ElementInterfaces.IItem.IItemContainer) {
						_items.AddRange((item as GarmeLin.SELDAZO.Common.ElementInterfaces.IItem.IItemContainer).GetIItems());
					}
				}
			}
            return _items;
		}

		private IBaseCollection<GarmeLin.SELDAZO.Common.Item.IElementRelativePositionItem> _items;

		/// <summary>
		/// Separators come only from nested containers. When IItems is null an empty collection is
		/// returned.
		/// </summary>
		public IEnumerable<CommonLineSeparator> GetLineSeparators() {
			List<CommonLineSeparator> separators = new List<CommonLineSeparator>();
			if (IItems != null) {
				foreach (IK2BInstanceElement item in this.IItems) {
					if (item is GarmeLin.SELDAZO.Common.ElementInterfaces.IItem.IItemContainer) {
						separators.AddRange((item as GarmeLin.SELDAZO.Common.ElementInterfaces.IItem.IItemContainer).GetLineSeparators());
					}
				}
				return separators;
			}
			return new BaseCollection<CommonLineSeparator>();
		}


		public void RulesCode(StringBuilder sb) {
			foreach (CommonFilterAttribute var in GetIItems().OfType<CommonFilterAttribute>()) {
				// Filters without a prompt produce no rules because of the null-conditional call.
				var.GetPrompt()?.RulesCode(var.VariableName, sb);
			}
		}

		public string AttributesToHtml(GarmeLin.SELDAZO.Common.Helpers.Form.ItemInForm itemInForm) {
			return TabularWebFormHelper.PutSection(IItems, itemInForm);
		}

		public string AttributesToAbstractLayout(GarmeLin.SELDAZO.Common.Helpers.Form.ItemInForm itemInForm) {
			StringBuilder sb = new StringBuilder();
			TabularWebFormHelper.GenerateResponsiveAttributesInFormSection("FilterAttributesTable", GetLanviRaResponsiveSizes(), IItems, sb, itemInForm);
			return sb.ToString();
		}

		#region IFilterable Interface


		Procedure Jalnora.SELDAZO.Common.IFiltersComponent.SummaryGenerator => GetSummaryGenerator();

		string Jalnora.SELDAZO.Common.IFiltersComponent.GenericFilterVariableName => "LanviRaGenericSearchField";

		string Jalnora.SELDAZO.Common.IFiltersComponent.GenericFilterCondition => GetGenericFilterCondition();

		bool Jalnora.SELDAZO.Common.IFiltersComponent.IncludeGenericFilter => ShouldIncludeGenericFilter();

		IEnumerable<IFilterAttribute> Jalnora.SELDAZO.Common.IFiltersComponent.FilterAttributes => (GetIItems().Where(i => i is CommonFilterAttribute).Cast<IFilterAttribute>()) ?? System.Linq.Enumerable.Empty<IFilterAttribute>();

		IEnumerable<IFilterAttribute> Jalnora.SELDAZO.Common.IFiltersComponent.AdvancedFilterAttributes => (GetAdvancedFilters()?.GetIItems().Cast<IFilterAttribute>()) ?? System.Linq.Enumerable.Empty<IFilterAttribute>();

		/// <summary>
		/// Zero when the section has no advanced filters.
		/// </summary>
		int Jalnora.SELDAZO.Common.IFiltersComponent.OptionalAdvancedFilterAttributesCount => GetAdvancedFilters()?.GetOptionalFilterCount() ?? 0;

		AttributeReferenceList Jalnora.SELDAZO.Common.IFiltersComponent.GenericFilterConditionAttributes => GetGenericFilterConditionAttributes();

		IEnumerable<IFilterAttribute> Jalnora.SELDAZO.Common.IFiltersComponent.GetColumnFiltersForColumn(IStandardGridDataColumn iGridItem) => GetColumnFiltersForColumn(iGridItem as GarmeLin.SELDAZO.Common.Item.IStandardGridItem);

		string Jalnora.SELDAZO.Common.IFiltersComponent.GetContainsActiveFilterConditionForColumn(IStandardGridDataColumn iGridItem) => GetContainsActiveFilterConditionForColumn(iGridItem as GarmeLin.SELDAZO.Common.Item.IStandardGridItem);

		#endregion IFilterable Interface

		#region Helper Methods and Properties

		/// <summary>
		/// Checks run in priority order. Generic plus visible detailed filters gives Combined,
		/// generic alone gives OnlyGeneric, detailed alone gives OnlyDetailed, and only column
		/// filters give OnlyColumns. For example, a generic field with one column filter is
		/// reported as OnlyGeneric.
		/// </summary>
		public FilterLayoutEnum GetFiltersLayout() {
			if (ShouldIncludeGenericFilter() && HasVisibleDetailedFilters) {
				return FilterLayoutEnum.Combined;
			}
			if (ShouldIncludeGenericFilter()) {
				return FilterLayoutEnum.OnlyGeneric;
			}
			if (HasVisibleDetailedFilters) {
				return FilterLayoutEnum.OnlyDetailed;
			}
			if (ContainsColumnFilters()) {
				return FilterLayoutEnum.OnlyColumns;
			}
			return FilterLayoutEnum.NoFilters;
		}

		/// <summary>
		/// An item counts if it is visible, or if it is a filter displayed in a grid column even
		/// when not visible in the section.
		/// </summary>
		public virtual bool HasVisibleFilters => GetIItems().Any(item => ((item.GetVisible() || ((item as CommonFilterAttribute).GetEffectiveDisplayInValue() == FilterDisplayIn_Enum.Column))));

		/// <summary>
		/// Counts only visible items whose effective display place is the detailed filters section;
		/// this gates ToHtml and ToAbstractLayout.
		/// </summary>
		public virtual bool HasVisibleDetailedFilters => GetIItems().Any(item => (item.GetVisible() && ((item as CommonFilterAttribute).GetEffectiveDisplayInValue() == FilterDisplayIn_Enum.DetailedFiltersSection)));

		public bool HasContextualHelp {
			get {
				// Stops at the first filter with non-empty contextual help.
				foreach (CommonFilterAttribute var in GetIItems().OfType<CommonFilterAttribute>()) {
					if (!String.IsNullOrEmpty(var.GetContextualHelpValue())) {
						return true;
					}
				}
				return false;
			}
		}
		#endregion Helper Methods and Properties
	}
}
