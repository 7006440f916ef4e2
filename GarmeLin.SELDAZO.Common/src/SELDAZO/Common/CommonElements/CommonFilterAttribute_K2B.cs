// CommonFilterAttribute (partial): the filter's settings as its element gives them, its previous-value variables and its control in the classic and abstract form (plain, multiple, date range and numeric range filters).
using Artech.Architecture.Common.Objects;
using Artech.Common.Diagnostics;
using Artech.Common.Helpers;
using Artech.Common.Helpers.Structure;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Types;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.ControlInfoHelpers;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Jalnora.SELDAZO.Common.PropertyDefinitions.FilterAttribute;
using Jalnora.SELDAZO.Common.PropertyDefinitions.Pills;
using Jalnora.SELDAZO.Common.Resolvers;
using Jalnora.SELDAZO.Common.Types;
using Artech.Packages.Patterns;
using GarmeLin.SELDAZO.Common.Helpers;
using GarmeLin.SELDAZO.Common.Helpers.Attribute_Variable;
using GarmeLin.SELDAZO.Common.Helpers.Form;
using LanviRa.Resources;
using LanviRa.Utils.Helpers;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using GarmeLin.SELDAZO.Common;
using GarmeLin.SELDAZO.Common.CommonElements;
using GarmeLin.SELDAZO.Common.Item;
using CommonLink = Jalnora.SELDAZO.Common.CommonLink;

namespace GarmeLin.SELDAZO.Common.CommonElements
{
    public abstract partial class CommonFilterAttribute : BaseVariableElement, IComparable<CommonFilterAttribute>, IElementRelativePositionItem, IBaseItem, IDataItemWithControlInfo, IFilterAttribute, IVariableInWebForm, IDataItemWithPills
    {
        /// <summary>
        /// Property name for the filter's visibility.
        /// </summary>
        internal const string IsVisiblePropertyName = "visible";
        /// <summary>
        /// Appended to a filter name to build the name of the variable holding its previous value.
        /// </summary>
        public const string PreviousValueSuffix = "_PreviousValue";

        private IList<IK2BInstanceElement> m_CellElements;

        /// <summary>
        /// Explicit implementation so callers through IDataItemWithControlInfo reach the same
        /// GetControlInfo as direct callers.
        /// </summary>
        IControlInfoProperties IDataItemWithControlInfo.GetControlInfo()
        {
            return GetControlInfo();
        }

        public bool IsDynamicControlInfo => Helper.ItemHelper.IsDynamicControlInfo(this);

        public abstract CommonFilter GetRelatedFilterContainer();

        public abstract IK2BInstanceElementContainer GetElementContainer();

        public abstract string GetName();

        public abstract KBObject GetBasedOn();

        public abstract string GetBasedOnName();

        public abstract bool GetReadOnly();

        public abstract string GetDescriptionThemeClass();

        public abstract string GetDefault();

        public abstract bool GetAllValue();

        public abstract bool GetSaveState();

        public abstract CommonPromptInItem GetPrompt();

        public abstract bool GetDatePicker();

        public abstract bool GetDisplayFlat();

        public abstract string GetInviteMessage();

        public abstract int GetMaxNumberOfLines();

        public abstract string GetTooltip();

        /// <summary>A filter field shows no image, so it has no alternate text (IBaseItem asks it of every item).</summary>
        public string GetAlternateText()
        {
            return null;
        }

        public abstract string GetCondition();

        public abstract string GetLeftText();

        public abstract string GetRightText();

        public abstract string GetId();

        public abstract string GetBaseItemName();

        public abstract ITypedObject GetTypeInfo();

        public abstract string GetDescription();

        public abstract string GetThemeClass();

        public abstract string GetContextualHelpValue();

        /// <summary>
        /// Filters are always rendered as variables, never as attributes, whatever they are based
        /// on.
        /// </summary>
        public bool GetIsVariable()
        {
            return true;
        }

        public abstract DescriptionLayoutValue DescriptionLayout();

        public abstract ElementRelativePositionEnum GetElementRelativePosition();

        /// <summary>
        /// Null when the element has no control info.
        /// </summary>
        public CT_GXTXVAL_type CommonControlInfoValues => GetControlInfo()?.Values;

        /// <summary>
        /// Date ranges keep two previous-value variables, one for each bound, both typed from this
        /// element's TypeInfo. Multiple-selection filters and collections get none. Every other
        /// filter gets a single variable under PreviousValueVariableName.
        /// </summary>
        internal void DefinePreviousValueVariable(IDictionary<string, string> varDefinitions)
        {
            if (GetFilterType() == FilterType.DateRange)
            {
                Helper.AddVariable(varDefinitions, GetDataRangeFromPreviousVariableName(), Helper.ItemHelper.DefineVariable(GetDataRangeFromPreviousVariableName(), Helper.TypeInfo(GetDataRangeFromPreviousVariableName(), this.TypeInfo, Model)));
                Helper.AddVariable(varDefinitions, GetDataRangeToPreviousVariableName(), Helper.ItemHelper.DefineVariable(GetDataRangeToPreviousVariableName(), Helper.TypeInfo(GetDataRangeToPreviousVariableName(), this.TypeInfo, Model)));
            }
            else if (GetFilterType() != FilterType.MultipleSelection && !IsCollection)
            {
                Helper.AddVariable(varDefinitions, PreviousValueVariableName, Helper.ItemHelper.DefineVariable(PreviousValueVariableName, Helper.TypeInfo(PreviousValueVariableName, TypeInfo, Model)));
            }
        }

        /// <summary>
        /// Filters are never required; the required-field theme step therefore never applies to
        /// them.
        /// </summary>
        public bool IsRequired() => false;

        #region Manual Format and Manual Contextual Help

        /// <summary>
        /// Filters have no manual format or link of their own.
        /// </summary>
        public string GetFormat()
        {
            return "<default>";
        }

        public CommonLink GetLink()
        {
            return null;
        }

        /// <summary>
        /// Null when no filter container is related; the same holds for
        /// GetRelatedBusinessAnalysisView.
        /// </summary>
        public CommonGridGenerationHelper GetRelatedGrid()
        {
            return GetRelatedFilterContainer()?.GetRelatedGrid();
        }

        #endregion

        #region IFormVariable members

        /// <summary>
        /// suffixAttAsVarName is not used: a filter is already a variable.
        /// </summary>
        public string HtmlVariableValue( Dictionary <string, object> properties, string suffixAttAsVarName )
        {
            return HtmlValue( properties );
        }

        public string AbstractLayoutVariableValue( Dictionary <string, object> properties, string suffixAttAsVarName )
        {
            return AbstractLayoutValue( properties );
        }


        /// <summary>
        /// Renders the filter for the classic web form. Multiple-selection, date-range and
        /// numeric-range filters each use their own builders. Any other filter becomes one
        /// variable, wrapped in a table when left or right text is set.
        /// </summary>
        public string HtmlValue(Dictionary<string, object> properties)
        {
            ITabularSectionThemeHelper itemHelper = GetIGetItemHelper().GetItemHelper(this as IK2BInstanceElement);
            string effectiveThemeClass = Helper.MergeProperty(GetThemeClass(), itemHelper.StandardThemeClass(new Dictionary<string, object>(), this));

            // Properties are updated with the merged theme class before the date-picker keys are
            // added, so those keys come on top of whatever UpdateProperties leaves.
            UpdateProperties(properties, effectiveThemeClass);

            // Only added when absent: a USE_DATEPICKER value already put in by the caller or by
            // UpdateProperties is kept.
            if (!properties.ContainsKey("USE_DATEPICKER"))
            {
                properties.Add("USE_DATEPICKER", GetDatePicker());
            }
            // FLAT_DATEPICKER only matters with a date picker. It is left out when the picker is
            // off, and a value already present is kept.
            if (GetDatePicker() && !properties.ContainsKey("FLAT_DATEPICKER"))
            {
                properties.Add("FLAT_DATEPICKER", GetDisplayFlat());
            }

            if (GetFilterType() == FilterType.MultipleSelection)
            {
                // A multiple filter type not listed here leaves the switch without returning. It
                // then falls through to the plain variable at the end of the method.
                switch (GetMultipleFilterType())
                {
                    case MultipleFilterType.MultipleCombo:
                        return GetWebFormMultipleComboFilter();
                    case MultipleFilterType.MultipleList:
                        // Multiple lists are only produced by AbstractLayoutValue; this
                        // classic-form path throws for them.
                        throw new NotImplementedException("Multiple List only supported in abstract forms");
                    case MultipleFilterType.TagsCollection:
                        return GetWebFormTagsCollectionFilter();
                }
            }
            else if (GetFilterType() == FilterType.DateRange)
            {
                return GetWebFormForDateRangeFilter();
            }
            else if (GetFilterType() == FilterType.NumericRange)
            {
                return GetWebFormForNumericRangeFilter();
            }
            else if (!string.IsNullOrEmpty(GetRightText()) || !string.IsNullOrEmpty(GetLeftText()))
            {
                string name = GetName();
                StringBuilder sb = new StringBuilder();
                sb.Append(WebForm.BeginTable());

                sb.Append("<TR>");

                if (!string.IsNullOrEmpty(GetLeftText()))
                {
                    sb.Append("<TD>");
                    sb.Append(WebForm.TextBlock(GetLeftTextControlId(name), CommonAttribute.GetLeftTextClasses(itemHelper, this), GetLeftText()));
                    sb.Append("</TD>");
                }

                sb.Append("<TD>");
                sb.Append(WebForm.Variable(GetName(), effectiveThemeClass, null, properties));
                sb.Append("</TD>");

                if (!string.IsNullOrEmpty(GetRightText()))
                {
                    sb.Append("<TD>");
                    sb.Append(WebForm.TextBlock(GetRightTextControlId(name), CommonAttribute.GetRightTextClasses(itemHelper, this), GetRightText()));
                    sb.Append("</TD>");
                }

                sb.Append("</TR>");

                sb.Append(WebForm.EndTable());

                return sb.ToString();
            }

            return WebForm.Variable(GetName(), effectiveThemeClass, null, properties);
        }

        /// <summary>
        /// Manual ranges show only the from/to inputs. Semantic ranges show the range selector
        /// variable, plus the manual from/to inputs when the manual option is included. Any other
        /// range type throws.
        /// </summary>
        private string GetWebFormForDateRangeFilter()
        {
            switch (GetDateRangeType())
            {
                case DateRangeType_Enum.Manual:
                    return GetWebFormForManualRangeFilter(GetDateRangeFilterMainTableControlName());
                case DateRangeType_Enum.Semantic:
                {
                    if (GetIncludeManualOption())
                    {
                        return GetWebFormForCombinedRangeFilter(GetDateRangeFilterMainTableControlName(), GetDateRangeManualDefinitionTableControlName(), GetDateRangeVariableName());
                    }
                    else
                    {
                        return GetWebFormForSemanticRangeFilter(GetDateRangeVariableName());
                    }
                }
                default:
                    throw new PatternApplicationException(string.Format(CultureInfo.CurrentUICulture, Messages.DateRangeTypeNotSupportedExceptionMessage, GetDateRangeType(), GetBasedOnName()));

            }
        }

        /// <summary>
        /// Numeric ranges follow the same three layouts as date ranges. The main table and manual
        /// definition table take their names from the numeric getters.
        /// </summary>
        private string GetWebFormForNumericRangeFilter()
        {
            switch (GetNumericRangeType())
            {
                case NumericRangeType_Enum.Manual:
                    return GetWebFormForManualRangeFilter(GetNumericRangeFilterMainTableControlName());
                case NumericRangeType_Enum.Semantic:
                    if (GetNumericRangeIncludeManualOption())
                    {
                        return GetWebFormForCombinedRangeFilter(GetNumericRangeFilterMainTableControlName(), GetNumericRangeFilterManualDefinitionTable(), GetNumericRangeVariableName());
                    }
                    else
                    {
                        return GetWebFormForSemanticRangeFilter(GetNumericRangeVariableName());
                    }
                default:
                    throw new PatternApplicationException(string.Format(CultureInfo.CurrentUICulture, Messages.DateRangeTypeNotSupportedExceptionMessage, GetNumericRangeType(), GetBasedOnName()));
            }
        }

        /// <summary>
        /// Semantic-only range: just the range selector variable. The table, row and cell wrapping
        /// is added only when a left or right text exists. Each of the three checks must agree, or
        /// the begin and end tags would not pair up.
        /// </summary>
        private string GetWebFormForSemanticRangeFilter(string variableName)
        {
            StringBuilder sb = new StringBuilder();
            if (!string.IsNullOrEmpty(GetLeftText()) || !string.IsNullOrEmpty(GetRightText()))
            {
                sb.Append(WebForm.BeginTable());

                sb.Append(WebForm.BeginTableRow());
            }

            if (!string.IsNullOrEmpty(GetLeftText()))
            {
                sb.Append(WebForm.BeginTableCell());
                sb.Append(WebForm.TextBlock(GetLeftTextControlName(), GetLeftTextTheme() != null ? GetLeftTextTheme().ToString() : string.Empty, GetLeftText()));
                sb.Append(WebForm.EndTableCell());
            }

            if (!string.IsNullOrEmpty(GetLeftText()) || !string.IsNullOrEmpty(GetRightText()))
            {
                sb.Append(WebForm.BeginTableCell());
            }

            sb.Append(WebForm.Variable(variableName));

            if (!string.IsNullOrEmpty(GetLeftText()) || !string.IsNullOrEmpty(GetRightText()))
            {
                sb.Append(WebForm.EndTableCell());
            }

            if (!string.IsNullOrEmpty(GetRightText()))
            {
                sb.Append(WebForm.BeginTableCell());
                sb.Append(WebForm.TextBlock(GetRightTextControlName(), GetRightTextTheme() != null ? GetRightTextTheme().ToString() : string.Empty, GetRightText()));
                sb.Append(WebForm.EndTableCell());
            }

            if (!string.IsNullOrEmpty(GetLeftText()) || !string.IsNullOrEmpty(GetRightText()))
            {
                sb.Append(WebForm.EndTableRow());
                sb.Append(WebForm.EndTable());
            }

            return sb.ToString();
        }

        /// <summary>
        /// Manual range: the main table is always emitted. It holds the optional left text, the
        /// from and to variables in adjacent cells, and the optional right text. No separator is
        /// placed between the two bounds here, unlike the combined layout.
        /// </summary>
        private string GetWebFormForManualRangeFilter(string maintableControlName)
        {
            SELDAZOGeneralSettings settings = SELDAZOGeneralSettings.Get(this.GetIK2BInstance().Model);
            StringBuilder sb = new StringBuilder();
            // The date-range main table class from the general settings is used for numeric ranges
            // too, since this method serves both.
            sb.Append(WebForm.BeginTable(maintableControlName, settings.GetPropertyValue<string>("DateRangeFilterMainTableClass")));
            sb.Append(WebForm.BeginTableRow());

            if (!string.IsNullOrEmpty(GetLeftText()))
            {
                sb.Append(WebForm.BeginTableCell());
                sb.Append(WebForm.TextBlock(GetLeftTextControlName(), GetLeftTextTheme() != null ? GetLeftTextTheme().ToString() : string.Empty, GetLeftText()));
                sb.Append(WebForm.EndTableCell());
            }

            sb.Append(WebForm.BeginTableCell());
            sb.Append(WebForm.Variable(GetRangeFromVariableName()));
            sb.Append(WebForm.EndTableCell());
            sb.Append(WebForm.BeginTableCell());
            sb.Append(WebForm.Variable(GetRangeToVariableName()));
            sb.Append(WebForm.EndTableCell());

            if (!string.IsNullOrEmpty(GetRightText()))
            {
                sb.Append(WebForm.BeginTableCell());
                sb.Append(WebForm.TextBlock(GetRightTextControlName(), GetRightTextTheme() != null ? GetRightTextTheme().ToString() : string.Empty, GetRightText()));
                sb.Append(WebForm.EndTableCell());
            }
            sb.Append(WebForm.EndTableRow());

            sb.Append(WebForm.EndTable());

            return sb.ToString();
        }

        /// <summary>
        /// Combined range: the outer row holds the optional left text, the range selector variable,
        /// and a cell with a nested table. That nested table holds from, separator and to. It is
        /// closed before its enclosing cell, then the optional right text is added.
        /// </summary>
        private string GetWebFormForCombinedRangeFilter(string mainTableControlName, string manualDefinitionTableName, string rangeVariableName)
        {
            SELDAZOGeneralSettings settings = SELDAZOGeneralSettings.Get(this.GetIK2BInstance().Model);
            StringBuilder sb = new StringBuilder();
            sb.Append(WebForm.BeginTable(mainTableControlName, settings.GetPropertyValue<string>("DateRangeFilterMainTableClass")));
            sb.Append(WebForm.BeginTableRow());

            if (!string.IsNullOrEmpty(GetLeftText()))
            {
                sb.Append(WebForm.BeginTableCell());
                sb.Append(WebForm.TextBlock(GetLeftTextControlName(), GetLeftTextTheme() != null ? GetLeftTextTheme().ToString() : string.Empty, GetLeftText()));
                sb.Append(WebForm.EndTableCell());
            }

            sb.Append(WebForm.BeginTableCell());
            sb.Append(WebForm.Variable(rangeVariableName));
            sb.Append(WebForm.EndTableCell());
            sb.Append(WebForm.BeginTableCell());
            // K2BT_DRFMDT is always present on the manual definition table. The configurable class
            // from the settings is added after it.
            CssClasses cssClasses = new CssClasses("K2BT_DRFMDT");
            cssClasses.AddClass(settings.GetPropertyValue<string>("DateRangeFilterManualDefinitionTableClass"));
            sb.Append(WebForm.BeginTable(manualDefinitionTableName, cssClasses.GetValueForWebFormProperty()));
            sb.Append(WebForm.BeginTableRow());
            sb.Append(WebForm.BeginTableCell());
            sb.Append(WebForm.Variable(GetRangeFromVariableName()));
            sb.Append(WebForm.EndTableCell());
            sb.Append(WebForm.BeginTableCell());
            // The separator's class and text both come from the general settings, not from this
            // filter.
            sb.Append(WebForm.TextBlock(GetDateRangeSeparatorControlName(), settings.GetPropertyValue<string>("DateRangeSeparatorClass"), settings.GetPropertyValue<string>("DateRangeSeparatorText")));
            sb.Append(WebForm.EndTableCell());
            sb.Append(WebForm.BeginTableCell());
            sb.Append(WebForm.Variable(GetRangeToVariableName()));
            sb.Append(WebForm.EndTableCell());
            sb.Append(WebForm.EndTableRow());
            sb.Append(WebForm.EndTable());
            sb.Append(WebForm.EndTableCell());

            if (!string.IsNullOrEmpty(GetRightText()))
            {
                sb.Append(WebForm.BeginTableCell());
                sb.Append(WebForm.TextBlock(GetRightTextControlName(), GetRightTextTheme() != null ? GetRightTextTheme().ToString() : string.Empty, GetRightText()));
                sb.Append(WebForm.EndTableCell());
            }
            sb.Append(WebForm.EndTableRow());

            sb.Append(WebForm.EndTable());

            return sb.ToString();
        }

        /// <summary>
        /// Renders the filter for the abstract layout. Collections are handled first, so a
        /// collection variable never reaches the multiple-selection or range branches, whatever its
        /// filter type.
        /// </summary>
        public string AbstractLayoutValue( Dictionary<string, object> properties )
        {
            StringBuilder sb;
            if ( IsCollection )
            {
                sb = new StringBuilder();
                LanviRaExtendedControlsHelper.AppendCollectionVariableWebForm(this, sb);
                return sb.ToString();
            }
            if ( GetFilterType() == FilterType.MultipleSelection )
            {
                switch( GetMultipleFilterType() )
                {
                    case MultipleFilterType.MultipleList:
                        return MultipleFilterHelper.GetAbstractWebFormMultipleListFilter(this.GetMultipleComboFilterData()); 
                    case MultipleFilterType.MultipleCombo:
                        return MultipleFilterHelper.GetAbstractWebFormMultipleComboFilter(this.GetMultipleComboFilterData());
                    case MultipleFilterType.TagsCollection:
                        return GetAbstractWebFormTagsCollectionFilter( properties  );
                    // An unknown multiple filter type yields null here, not a fallback variable.
                    default:
                        return null;
                }
            }
            else if ( GetFilterType() == FilterType.DateRange )
            {
                return GetAbstractWebFormForDateRangeFilter( properties );
            }
            else if ( GetFilterType() == FilterType.NumericRange )
            {
                return GetAbstractWebFormForNumericRangeFilter( properties );
            }
            // Plain filters only. Unlike HtmlValue, the theme class here also goes through the
            // required-field step, and no date-picker keys are added.
            string effectiveThemeClass = GetEffectiveThemeClass();
            UpdateProperties( properties, effectiveThemeClass );
            sb = new StringBuilder();
            // In a column's display the variable sits inside its own section and section item.
            // The same condition opens and closes them, so the markup stays balanced.
            if ( GetEffectiveDisplayInValue() == FilterDisplayIn_Enum.Column )
            {
                sb.AppendLine( WebLayoutHelper.BeginSection(
                    GetTableContainerControlName(),
                    "LanviRaTable_TopAttributeContainer K2BT_NGA" ) );
                sb.AppendLine( WebLayoutHelper.BeginSectionItem() );
                // The label is suppressed when the filter's description equals the associated
                // column's description. The same text then does not appear twice. This writes into
                // the caller's dictionary.
                if ( GetAssociatedColumnReference().GetDescription() == GetDescription() )
                    properties ["labelPosition"] = "None";
            }

            sb.Append( WebLayoutHelper.Variable( GetName(), effectiveThemeClass, GetDescription(), null, properties ) );

            if ( GetEffectiveDisplayInValue() == FilterDisplayIn_Enum.Column )
            {
                sb.AppendLine( WebLayoutHelper.EndSectionItem() );
                sb.AppendLine( WebLayoutHelper.EndSection() );
            }

            return sb.ToString();

        }

        /// <summary>
        /// Same merge as in HtmlValue, followed by the required-field step. IsRequired is always
        /// false, so that step always sees a non-required filter.
        /// </summary>
        private string GetEffectiveThemeClass()
        {
            ITabularSectionThemeHelper itemHelper = GetIGetItemHelper().GetItemHelper(this as IK2BInstanceElement);
            string effectiveThemeClass = Helper.MergeProperty(GetThemeClass(), itemHelper.StandardThemeClass(new Dictionary<string, object>(), this));
            TabularWebFormHelper.GenerateRequiredDescriptionAndTheme(IsRequired(), ref effectiveThemeClass);
            return effectiveThemeClass;
        }

        /// <summary>
        /// Gathers control names from this element and CSS classes and captions from the general
        /// settings. Both multiple combos and multiple lists share this one data object.
        /// </summary>
        private MultipleFilterHelper.MultipleComboFilterData GetMultipleComboFilterData()
        {
            SELDAZOGeneralSettings settings = SELDAZOGeneralSettings.Get(this.GetIK2BInstance().Model);

            MultipleFilterHelper.MultipleComboFilterData aux = new MultipleFilterHelper.MultipleComboFilterData
            {
                ComboTableListContainerControlName = MultipleComboTableListContainer,
                ComboTableListContainerClass = IsMultipleCombo() ?
                    settings.GetPropertyValue<string>("MultipleFiltersComboListContainerClass") + " ControlBeautify_CollapsableTable" :
                    settings.GetPropertyValue<string>("MultipleFiltersComboListContainerClass"),
                ComboSearchInListInviteMessage = GetMultipleFiltersComboSearchInListInviteMessage(),
                ComboListFilterVariable = MultipleComboListFilterVariable,
                ComboListFilterVariableClass = settings.GetPropertyValue<string>("MultipleFiltersComboListFilterVariableClass"),
                FiltersComboGenerateClearSelectionAction = GetMultipleFiltersComboGenerateClearSelectionAction(),
                ComboActionClearListControlName = MultipleComboActionClearList,
                FiltersGenerateClearSelectionActionImage = settings.GetPropertyValue<KBObjectReference>("MultipleFiltersGenerateClearSelectionActionImage"),
                GenerateClearSelectionActionClass = settings.GetPropertyValue<string>("MultipleFilterGenerateClearSelectionActionClass"),
                ComboGenerateClearSelectionActionCaption = settings.GetPropertyValue<string>("MultipleFiltersComboGenerateClearSelectionActionCaption"),
                GenerateClearSelectionActionAlternateText = settings.GetPropertyValue<string>("MultipleFilterGenerateClearSelectionActionAlternateText"),
                GenerateClearSelectionActionTooltip = settings.GetPropertyValue<string>("MultipleFilterGenerateClearSelectionActionTooltip"),
                ClearListActionEventName = MultipleComboClearListActionEvent,
                ComboGridClass = settings.GetPropertyValue<string>("MultipleFiltersComboGridClass"),
                ComboGridControlName = MultipleComboGrid,
                ComboTableItemsToSelectContainerControlName = MultipleComboTableItemsToSelectContainer,
                ComboTableItemsToSelectContainerClass = settings.GetPropertyValue<string>("MultipleFiltersComboTableItemsToSelectContainerClass"),
                ComboSelectedItemVariable = MultipleComboSelectedItemVariable,
                variableName = GetName(),
                ComboLabelItemToSelectControlName = MultipleComboLabelItemToSelect,
                ComboLabelItemToSelectClass = settings.GetPropertyValue<string>("MultipleFiltersComboLabelItemToSelectClass"),
                isMultipleCombo = this.IsMultipleCombo(),
                isMultipleList = this.IsMultipleList(),
                ComboMainTableControlName = MultipleComboMainTable,
                ComboMainTableClass = settings.GetPropertyValue<string>("MultipleFiltersComboMainTableClass"),
                ComboTableContainerControlName = MultipleComboTableContainer,
                ComboTableContainerClass = settings.GetPropertyValue<string>("MultipleFiltersComboTableContainerClass"),
                ComboTableFilterTitleControlName = MultipleComboTableFilterTitle,
                ComboTableFilterTitleClass = settings.GetPropertyValue<string>("MultipleFiltersComboTableFilterTitleClass"),
                ComboValuesLabelControlName = MultipleComboValuesLabel,
                ComboTitleClass = settings.GetPropertyValue<string>("MultipleFiltersComboTitleClass"),
                ComboExpandLabelControlName = MultipleComboExpandLabel,
                itemContainerControlName = MultipleComboItemControlName,
                ComboExpandLabelCaption = settings.GetPropertyValue<string>("MultipleFiltersComboExpandLabelCaption"),
                ToggleListEventName = MultipleComboToogleListEvent,
                shouldGenerateMultipleComboSearchInList = this.ShouldGenerateMultipleComboSearchInList()
            };
            return aux;

        }

        private string GetAbstractWebFormForDateRangeFilter( Dictionary<string, object> properties )
        {
            return RangeFilterHelper.GetAbstractWebFormForDateRangeFilter(this, GetIK2BInstance().Model, properties );
        }

        /// <summary>
        /// Uses a fresh empty property set, so nothing from a surrounding form reaches a filter
        /// rendered inside a grid column.
        /// </summary>
        internal void AppendGridColumnFilterAbstractWebForm( StringBuilder sb )
        {
            sb.Append(AbstractLayoutValue(new Dictionary<string, object>()));
        }

        private string GetAbstractWebFormForNumericRangeFilter(Dictionary<string, object> properties)
        {
            return RangeFilterHelper.GetAbstractWebFormForNumericRangeFilter(this, GetIK2BInstance().Model, properties );
        }

        #endregion


        public abstract bool IsAdvancedFilter { get; }

        public abstract FilterType GetFilterType();

        public abstract MultipleFilterType GetMultipleFilterType();

        public abstract bool GetMultipleFiltersComboAllowSearchInList();

        public abstract bool GetMultipleFiltersComboGenerateClearSelectionAction();

        public abstract string GetMultipleFiltersComboSearchInListInviteMessage();

        public abstract string GetMultipleFiltersComboSearchInListCondition();

        public abstract string GetMultipleFiltersNoItemsSelectedLabel();

        public abstract int GetMultipleFiltersComboSummaryMaxVisibleItems();

        public abstract DateRangeType_Enum GetDateRangeType();

        public abstract bool GetIncludeManualOption();

        public abstract string GetDateRangeDefaultDateFrom();

        public abstract string GetDateRangeDefaultDateTo();

        public abstract bool GetDateRangeEmptyItem();

        public abstract string GetDateRangeEmptyItemText();

        public abstract string GetMultipleFilterDefaultValue();

        public abstract Procedure GetMultipleFilterDefaultProvider();

        public abstract DateTimeFilterGranularity_Enum GetDateTimeFilterGranularity();

        public IBusinessAnalysisView GetRelatedBusinessAnalysisView()
        {
            return GetRelatedFilterContainer()?.GetRelatedBusinessAnalysisView();
        }

        public abstract NumericRangeType_Enum GetNumericRangeType();

        public abstract DataProvider GetNumericRangeSetProvider();

        public abstract bool GetNumericRangeIncludeManualOption();

        public abstract bool GetNumericRangeIncludeEmptyItem();

        public abstract string GetNumericRangeEmptyItemText();

        public abstract string GetNumericRangeDefaultFrom();

        public abstract string GetNumericRangeDefaultTo();

        public abstract ManualInputType_Enum GetNumericRangeManualInputType();

        public abstract DateRangeManualInputType_Enum GetDateRangeManualInputType();

        public abstract string GetNumericRangeSliderMinimum();

        public abstract string GetNumericRangeSliderMaximum();

        public abstract string GetNumericRangeSliderStep();

        public KBObjectReference DateRangeSetProvider { get; set; }

        public FilterSemanticDateSet SemanticDateRangeSet { get; protected set; }

        public FilterDisplayIn_Enum DisplayIn { get; protected set; }

        public string AssociatedColumn { get; protected set; }

        public RangeSelectorControl_Enum RangeSelectorControl { get; protected set; }

        public ConditionalPills ConditionalPills { get; protected set; }

        public KBObjectReference PillProvider { get; protected set; }

        public ObjectParametersType PillProviderParameters { get; protected set; }

        public bool ShowPillsOnly { get; protected set; }

        public AttributeReferenceList ConditionAttributes { get; protected set; }

        public IncludeInFilterSummary IncludeInFilterSummary { get; set; }

        public ElementRelativePositionEnum ElementRelativePosition { get; set;  }
        public KBObjectReference SetAsContextualDefaultFor { get; protected set; }
    }
}
