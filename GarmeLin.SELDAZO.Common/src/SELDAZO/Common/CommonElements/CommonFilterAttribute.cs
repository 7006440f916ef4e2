/*
 * Generates, as lines of script text appended to a StringBuilder, the code a generated web panel
 * runs for one filter. That code covers start-up defaults, clearing, saving to and restoring from
 * a grid state, the test for whether the filter is active, and refresh hooks.
 * LoadPropertiesFromElement copies the filter's settings from its pattern element, and the
 * generators read them through fields and Get accessors. Most generators check IsCollection first,
 * then branch on GetFilterType, and for ranges on whether the range type is Dynamic. The Dynamic
 * case adds a third saved value and a call to the range's update subroutine. Save and load code
 * must use the same filter names: the plain name, or name:From, name:To and name:Range.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Types;
using GarmeLin.SELDAZO.Common.Helpers;
using Artech.Udm.Framework;
using LanviRa.Utils;
using LanviRa.Utils.Helpers;
using LanviRa.Utils.PropertiesDefinition;
using Jalnora.SELDAZO.Common;
using GarmeLin.SELDAZO.Common.PropertyDefinitions;
using Artech.Common.Helpers.Structure;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Artech.Architecture.Common;
using Jalnora.SELDAZO.Common.Entities;
using Artech.Packages.Patterns.Objects;
using Jalnora.SELDAZO.Common.ControlInfoHelpers;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.PropertyDefinitions.FilterAttribute;
using Jalnora.SELDAZO.Common.PropertyDefinitions.Pills;
using Strings = LanviRa.Utils.Helpers.Strings;
using ControlInfoPropertiesHelper = Jalnora.SELDAZO.Common.ControlInfoHelpers.ControlInfoPropertiesHelper;

namespace GarmeLin.SELDAZO.Common.CommonElements
{
	public abstract partial class CommonFilterAttribute : GarmeLin.SELDAZO.Common.Helpers.Attribute_Variable.BaseVariableElement, IComparable<CommonFilterAttribute>, Item.IElementRelativePositionItem, Item.IBaseItem, IDataItemWithControlInfo, IFilterAttribute, IVariableInWebForm, IDataItemWithPills
	{
		/// <summary>
		/// A filter is a variable: as for CommonVariable, its grid column control is the variable itself.
		/// </summary>
		public string GetGridColumnControlName(bool shouldGenerateGridWithoutBaseTable)
		{
			// The flag is not consulted, so the name is the same whichever grid layout is being
			// generated.
			return GetBaseItemName();
		}

		/// <summary>
		/// Overwrites each filter setting from the element's attribute bag. The generators below
		/// read several of these fields, such as IsCollection and SemanticDateRangeSet, so they see
		/// whatever this call last loaded.
		/// </summary>
		public void LoadPropertiesFromElement(PatternInstanceElement element)
		{
			// The first five values are read by raw key through GetPropertyValue, while the rest
			// go through property-definition singletons that take the same attribute bag.
			SemanticDateRangeSet = element.Attributes.GetPropertyValue<Jalnora.SELDAZO.Common.Types.FilterSemanticDateSet>("semanticDateRangeSet");
			DisplayIn = element.Attributes.GetPropertyValue<FilterDisplayIn_Enum>("displayIn");
			AssociatedColumn = element.Attributes.GetPropertyValue<string>("associatedColumn");
			RangeSelectorControl = element.Attributes.GetPropertyValue<RangeSelectorControl_Enum>("rangeSelectorControl");
			ConditionAttributes = element.Attributes.GetPropertyValue<Jalnora.SELDAZO.Common.Types.AttributeReferenceList>("conditionAttributes");
			ElementRelativePosition = GarmeLin.SELDAZO.Common.PropertyDefinitions.ElementRelativePositionProperty.Instance.GetValue(element.Attributes);
			IsCollection = PropertyDefinitions.VariableIsCollectionProperty.Instance.GetValue(element.Attributes);
			DateRangeSetProvider = PropertyDefinitions.DateRangeSetProviderProperty.Instance.GetValue(element.Attributes);
			SetAsContextualDefaultFor = PropertyDefinitions.SetAsContextualDefaultForProperty.Instance.GetValue(element.Attributes);
			ConditionalPills = PropertyDefinitions.Pills.ConditionalPillsProperty.Instance.GetValue(element.Attributes);
			PillProvider = PropertyDefinitions.Pills.PillProviderProperty.Instance.GetValue(element.Attributes);
			PillProviderParameters = PropertyDefinitions.Pills.PillProviderParametersProperty.Instance.GetValue(element.Attributes);
			ShowPillsOnly = PropertyDefinitions.Pills.ShowPillsOnlyProperty.Instance.GetValue(element.Attributes);
			IncludeInFilterSummary = PropertiesDefinition.IncludeInFilterSummaryProperty.Instance.GetValue(element.Attributes);
		}
		
		/// <summary>
		/// Fills a control property dictionary. The readonly, AddEmptyItem and EmptyItemText keys
		/// are written with Dictionary.Add, so they must not already be present or an
		/// ArgumentException is thrown. Later keys use the indexer and may overwrite.
		/// </summary>
		private void UpdateProperties(Dictionary<string, object> properties, string themeClass)
		{
			properties.Add("readonly", GetReadOnly());
			if (GetAllValue())
			{
				properties.Add("AddEmptyItem", true);
				properties.Add("EmptyItemText", "GX_AllItems");
			}
			// Control info may add further keys, including inviteMessage or title, which the steps
			// below then leave as they are.
			CommonControlInfo ci = GetControlInfo();
			if (ci != null)
				ControlInfoPropertiesHelper.ControlInfoProperties(ci, properties, themeClass);

			// An empty or null description hides the label, overwriting any labelPosition the
			// control info set.
			if (string.IsNullOrEmpty(GetDescription()))
				properties["labelPosition"] = "None";
			// Only a positive line count is written, so zero or a negative value leaves
			// MaxTextNumberLines as it was.
			if (GetMaxNumberOfLines() > 0)
				properties["MaxTextNumberLines"] = GetMaxNumberOfLines();

			// The invite message is skipped when blank or whitespace, but the tooltip is skipped
			// only when empty. A tooltip of a single space therefore still sets title.
			if (!string.IsNullOrWhiteSpace(GetInviteMessage()) && !properties.ContainsKey("inviteMessage"))
				properties["inviteMessage"] = Helper.ParseQuotesInText(GetInviteMessage());
			if (!string.IsNullOrEmpty(GetTooltip()) && !properties.ContainsKey("title"))
				properties["title"] = Helper.ParseQuotesInText(GetTooltip());
		}

		public string HtmlDescription( Dictionary<string, object> properties)
		{
			// The control name is "SELDAZOFilterText" followed by the filter name, so a filter
			// named Country yields SELDAZOFilterTextCountry.
			return Artech.Genexus.Common.Helpers.WebForm.TextBlock("SELDAZOFilterText" + GetName(), GetDescriptionTheme(), GetDescription());
		}

		/// <summary>
		/// Returns true only when the filter is based on a Domain or an Attribute whose type is
		/// DATE or DATETIME. Any other base, including null, gives false. The default branch of the
		/// save code uses this to choose ToFormattedString.
		/// </summary>
		public bool SerializeUsingToFormattedString()
		{
			KBObject basedOn = GetBasedOn();
			if (basedOn is Domain)
			{
				Domain domain = basedOn as Domain;
				if (domain.Type != eDBType.DATE && domain.Type != eDBType.DATETIME)
					return false;
				return true;
			}
			else if (basedOn is Artech.Genexus.Common.Objects.Attribute)
			{
				Artech.Genexus.Common.Objects.Attribute attribute = basedOn as Artech.Genexus.Common.Objects.Attribute;
				if (attribute.Type != eDBType.DATE && attribute.Type != eDBType.DATETIME)
					return false;
				return true;
			}
			else
				return false;
		}

		/// <summary>
		/// Appends code that adds one or more FilterValue entries to &amp;GridState.FilterValues,
		/// reusing the same variable for every entry. Nothing is emitted when save state is off.
		/// </summary>
		public void AppendFilterValueSaveCode(StringBuilder sb, string gridStateFilterValueVarName)
		{
			if (!GetSaveState())
				return;

			// A collection is stored whole as JSON under the plain filter name. This check comes
			// before the filter-type switch, so a collection never reaches the range branches.
			if (IsCollection)
			{
				sb.AppendLine("&" + gridStateFilterValueVarName + " = new SELDAZOGridState.FilterValue()");
				sb.AppendLine("&" + gridStateFilterValueVarName + ".FilterName = !\"" + GetName() + "\"");
				sb.AppendLine("&" + gridStateFilterValueVarName + ".Value = &" + GetName() + ".ToJSon()");
				sb.AppendLine("&GridState.FilterValues.Add(&" + gridStateFilterValueVarName + ")");
				return;
			}

			switch (GetFilterType())
			{
				// A multiple combo saves its selected-items collection rather than VariableName,
				// also as JSON.
				case FilterType.MultipleCombo:
					sb.AppendLine("&" + gridStateFilterValueVarName + " = new SELDAZOGridState.FilterValue()");
					sb.AppendLine("&" + gridStateFilterValueVarName + ".FilterName = !\"" + GetName() + "\"");
					sb.AppendLine("&" + gridStateFilterValueVarName + ".Value = &" + MultipleFilterSelectedItemsCollectionVariable + ".ToJSon()");
					sb.AppendLine("&GridState.FilterValues.Add(&" + gridStateFilterValueVarName + ")");
					break;
				// A date range saves two entries. For a filter named OrderDate they are
				// "OrderDate:From" and "OrderDate:To", each written with ToFormattedString. A
				// Dynamic range adds "OrderDate:Range" holding the selected range via ToString.
				case FilterType.DateTimeRange:
					sb.AppendLine("&" + gridStateFilterValueVarName + " = new SELDAZOGridState.FilterValue()");
					sb.AppendLine("&" + gridStateFilterValueVarName + ".FilterName = !\"" + GetName() + ":From\"");
					sb.AppendLine("&" + gridStateFilterValueVarName + ".Value = &" + GetRangeFromVariableName() + ".ToFormattedString()");
					sb.AppendLine("&GridState.FilterValues.Add(&" + gridStateFilterValueVarName + ")");
					sb.AppendLine("&" + gridStateFilterValueVarName + " = new SELDAZOGridState.FilterValue()");
					sb.AppendLine("&" + gridStateFilterValueVarName + ".FilterName = !\"" + GetName() + ":To\"");
					sb.AppendLine("&" + gridStateFilterValueVarName + ".Value = &" + GetRangeToVariableName() + ".ToFormattedString()");
					sb.AppendLine("&GridState.FilterValues.Add(&" + gridStateFilterValueVarName + ")");
					if (GetDateRangeType() == DateRangeType_Enum.Dynamic)
					{
						sb.AppendLine("&" + gridStateFilterValueVarName + " = new SELDAZOGridState.FilterValue()");
						sb.AppendLine("&" + gridStateFilterValueVarName + ".FilterName = !\"" + GetName() + ":Range\"");
						sb.AppendLine("&" + gridStateFilterValueVarName + ".Value = &" + GetDateRangeVariableName() + ".ToString()");
						sb.AppendLine("&GridState.FilterValues.Add(&" + gridStateFilterValueVarName + ")");
					}
					break;
				case FilterType.NumericRange:
					// The numeric range entries use the short "new()" form, while the other
					// branches name SELDAZOGridState.FilterValue explicitly.
					sb.AppendLine("&" + gridStateFilterValueVarName + " = new()");
					sb.AppendLine("&" + gridStateFilterValueVarName + ".FilterName = !\"" + GetName() + ":From\"");
					// Numeric bounds are written with ToString, where date bounds use
					// ToFormattedString.
					sb.AppendLine("&" + gridStateFilterValueVarName + ".Value = &" + GetRangeFromVariableName() + ".ToString()");
					sb.AppendLine("&GridState.FilterValues.Add(&" + gridStateFilterValueVarName + ")");
					sb.AppendLine("&" + gridStateFilterValueVarName + " = new()");
					sb.AppendLine("&" + gridStateFilterValueVarName + ".FilterName = !\"" + GetName() + ":To\"");
					sb.AppendLine("&" + gridStateFilterValueVarName + ".Value = &" + GetRangeToVariableName() + ".ToString()");
					sb.AppendLine("&GridState.FilterValues.Add(&" + gridStateFilterValueVarName + ")");
					if (GetNumericRangeType() == NumericRangeType_Enum.Dynamic)
					{
						sb.AppendLine("&" + gridStateFilterValueVarName + " = new()");
						sb.AppendLine("&" + gridStateFilterValueVarName + ".FilterName = !\"" + GetName() + ":Range\"");
						sb.AppendLine("&" + gridStateFilterValueVarName + ".Value = &" + GetNumericRangeVariableName() + ".ToString()");
						sb.AppendLine("&GridState.FilterValues.Add(&" + gridStateFilterValueVarName + ")");
					}
					break;				
				// VariableName is written without an added "&", as everywhere in this class, while
				// names built from GetName() or the range getters get one.
				default:
					sb.AppendLine("&" + gridStateFilterValueVarName + " = new SELDAZOGridState.FilterValue()");
					sb.AppendLine("&" + gridStateFilterValueVarName + ".FilterName = !\"" + GetName() + "\"");
					// Date-based filters keep their formatted form, and all others are saved with
					// plain ToString.
					if (SerializeUsingToFormattedString())
						sb.AppendLine("&" + gridStateFilterValueVarName + ".Value = " + VariableName + ".ToFormattedString()");
					else
						sb.AppendLine("&" + gridStateFilterValueVarName + ".Value = " + VariableName + ".ToString()");
					sb.AppendLine("&GridState.FilterValues.Add(&" + gridStateFilterValueVarName + ")");
					break;
			}
		}

		/// <summary>
		/// Appends Case branches, each matching one saved FilterName and restoring that value. The
		/// branches only work inside a Do Case on the entry's FilterName, which this method does
		/// not emit. As with saving, nothing is emitted when save state is off.
		/// </summary>
		public void AppendFilterValueLoadCode(StringBuilder sb, string gridStateFilterValueVarName)
		{
			if (!GetSaveState())
				return;
			// Mirrors the save code: the collection is restored with FromJSon under the plain
			// name.
			if (IsCollection)
			{
				sb.AppendLine("Case &" + gridStateFilterValueVarName + ".FilterName = !\"" + GetName() + "\"");
				sb.AppendLine("&" + GetName() + ".FromJSon(&" + gridStateFilterValueVarName + ".Value)");
				return;
			}
			switch (GetFilterType())
			{
				case FilterType.MultipleCombo:
					sb.AppendLine("Case &" + gridStateFilterValueVarName + ".FilterName = !\"" + GetName() + "\"");
					sb.AppendLine("&" + MultipleFilterSelectedItemsCollectionVariable + ".FromJSon(&" + gridStateFilterValueVarName + ".Value)");
					// The labels refresh subroutine is called only when IsMultipleCombo() is true,
					// and only after the collection has been restored.
					if (IsMultipleCombo())
						sb.AppendLine("Do " + MultipleComboRefreshLabelsEvent);
					break;
				case FilterType.DateTimeRange:
					sb.AppendLine("Case &" + gridStateFilterValueVarName + ".FilterName = !\"" + GetName() + ":From\"");
					sb.AppendLine("&" + GetRangeFromVariableName() + ".FromString(&" + gridStateFilterValueVarName + ".Value)");
					sb.AppendLine("Case &" + gridStateFilterValueVarName + ".FilterName = !\"" + GetName() + ":To\"");
					sb.AppendLine("&" + GetRangeToVariableName() + ".FromString(&" + gridStateFilterValueVarName + ".Value)");
					// Each saved entry matches one Case, so From, To and Range are restored
					// independently. The update subroutine is called only after the Range value
					// arrives.
					if (GetDateRangeType() == DateRangeType_Enum.Dynamic)
					{
						sb.AppendLine("Case &" + gridStateFilterValueVarName + ".FilterName = !\"" + GetName() + ":Range\"");
						sb.AppendLine("&" + GetDateRangeVariableName() + ".FromString(&" + gridStateFilterValueVarName + ".Value)");
						sb.AppendLine("Do " + GetUpdateDateRangeEventName());
					}
					break;
				case FilterType.NumericRange:
					sb.AppendLine("Case &" + gridStateFilterValueVarName + ".FilterName = !\"" + GetName() + ":From\"");
					sb.AppendLine("&" + GetRangeFromVariableName() + ".FromString(&" + gridStateFilterValueVarName + ".Value)");
					sb.AppendLine("Case &" + gridStateFilterValueVarName + ".FilterName = !\"" + GetName() + ":To\"");
					sb.AppendLine("&" + GetRangeToVariableName() + ".FromString(&" + gridStateFilterValueVarName + ".Value)");
					if (GetNumericRangeType() == NumericRangeType_Enum.Dynamic)
					{
						sb.AppendLine("Case &" + gridStateFilterValueVarName + ".FilterName = !\"" + GetName() + ":Range\"");
						sb.AppendLine("&" + GetNumericRangeVariableName() + ".FromString(&" + gridStateFilterValueVarName + ".Value)");
						sb.AppendLine("Do " + GetUpdateNumericRangeEventName());
					}
					break;
				// FromString is used whether the value was saved with ToString or
				// ToFormattedString.
				default:
					sb.AppendLine("Case &" + gridStateFilterValueVarName + ".FilterName = !\"" + GetName() + "\"");
					sb.AppendLine(VariableName + ".FromString(&" + gridStateFilterValueVarName + ".Value)");
					break;
			}
		}

		/// <summary>
		/// Returns a condition, in the generated language, that is true when the filter holds a
		/// value. For a non-dynamic range with bound variables F and T, it yields "not
		/// &amp;F.IsEmpty() or not &amp;T.IsEmpty()", so one bound is enough to make the filter
		/// active.
		/// </summary>
		public string GetIsActiveFilterCondition()
		{
			if (IsCollection)
				return VariableName + ".Count > 0";

			switch (GetFilterType())
			{
				case FilterType.None:
				case FilterType.TextBox:
					return "not " + VariableName + ".IsEmpty()";
				case FilterType.DateTimeRange:
					// A Dynamic range counts as inactive when its selector is empty or holds the
					// LanviRaDateRangeEmpty marker. AppendCleanFilterCode assigns that marker when
					// the empty item is enabled.
					if (GetDateRangeType() == DateRangeType_Enum.Dynamic)
						return "not (&" + GetDateRangeVariableName() + ".IsEmpty() or &" + GetDateRangeVariableName() + " = !\"LanviRaDateRangeEmpty\")";
					return "not &" + GetRangeFromVariableName() + ".IsEmpty() or not &" + GetRangeToVariableName() + ".IsEmpty()";
				case FilterType.MultipleCombo:
					return "&" + MultipleFilterSelectedItemsCollectionVariable + ".Count > 0";
				case FilterType.NumericRange:
					if (GetNumericRangeType() == NumericRangeType_Enum.Dynamic)
						return "not (&" + GetNumericRangeVariableName() + ".IsEmpty() or &" + GetNumericRangeVariableName() + " = !\"LanviRaNumericRangeEmpty\")";
					return "not &" + GetRangeFromVariableName() + ".IsEmpty() or not &" + GetRangeToVariableName() + ".IsEmpty()";

				// Any filter type not listed throws, with the filter name in the message.
				default:
					throw new NotImplementedException("IsActiveFilterCondition not implemented for " + GetName());
			}
		}

		/// <summary>
		/// Picks the control that stands for the filter inside its item container, which HideFilter
		/// then hides. An unlisted multiple-filter subtype gives null. A date range uses its main
		/// table when it is non-dynamic or offers a manual option, and otherwise uses its range
		/// variable with an "&amp;" added.
		/// </summary>
		public string GetControlInItemContainer()
		{
			if (GetFilterType() == FilterType.MultipleCombo)
			{
				switch (GetMultipleFilterType())
				{
					case MultipleFilterType.CheckboxList:
						return MultipleComboMainTable;
					case MultipleFilterType.Tags:
						return TagsCollectionTableContainer;
					case MultipleFilterType.AdvancedGrid:
						return MultipleComboGrid;
					default:
						return null;
				}
			}
			else if (GetFilterType() == FilterType.DateTimeRange)
			{
				if (GetDateRangeType() == DateRangeType_Enum.NonDynamic)
					return GetDateRangeFilterMainTableControlName();
				else
					if (GetIncludeManualOption())
						return GetDateRangeFilterMainTableControlName();
					else
						return "&" + GetDateRangeVariableName();
			}
			return VariableName;
		}

		/// <summary>
		/// When detailed filters are visible during responsive generation, ShouldHideItem decides
		/// between hiding just the control and hiding the whole table container. In every other
		/// case only the control is hidden.
		/// </summary>
		public void HideFilter(StringBuilder sb)
		{
			if (GetRelatedFilterContainer().HasVisibleDetailedFilters && GetIK2BInstance().IsGeneratingResponsive)
				if (GarmeLin.SELDAZO.Common.Helpers.Form.TabularWebFormHelper.ShouldHideItem(this, GetElementContainer()))
					sb.AppendLine(GetControlInItemContainer() + ".Visible = False");
				else	
					sb.AppendLine(GetTableContainerControlName() + ".Visible = False");
			else 
				sb.AppendLine(GetControlInItemContainer() + ".Visible = False");
		}

		/// <summary>
		/// The steps run in a fixed order: hide if invisible, load the default, add contextual help
		/// for visible filters only, run the extended-control initialization, run the date and
		/// numeric range initialization, then set the caption.
		/// </summary>
		public void ItemStartCode(StringBuilder sb)
		{
			if (!GetVisible())
				HideFilter(sb);

			AppendLoadDefaultValueForFilter(sb);

			if (!string.IsNullOrEmpty(GetContextualHelpValue()) && GetVisible())
				AppendContextualHelpValueStartCode(sb);

			AppendLanviRaExtendedControlInitialization(sb);
			AppendDateRangeFilterInitializationCode(sb);
			AppendNumericRangeFilterInitializationCode(sb);
			// The caption is written only when FilterHelper.SetCheckboxCaption agrees. The
			// description is turned into a literal with DelimitText rather than pasted in as an
			// expression.
			if (FilterHelper.SetCheckboxCaption(IVariableInWebFormHelpers.GetControlType(this), FilterHelper.GetDescriptionValue(this), CaptionControlName, IsAdvancedFilter, GetVisible(), GetIK2BInstance().IsGeneratingResponsive))
				sb.AppendLine(CaptionControlName + ".Caption = " + Strings.DelimitText(FilterHelper.GetDescriptionValue(this)));
		}

		/// <summary>
		/// A non-empty Default is pasted in as an expression in an assignment. Without one, a
		/// collection is cleared, and other variables are set empty only when they support it.
		/// Otherwise nothing is emitted and the variable keeps its initial value.
		/// </summary>
		private void AppendLoadDefaultValueForFilter(StringBuilder sb)
		{
			if (GetFilterType() == FilterType.MultipleCombo)
				AppendMultipleFilterInitializationCode(sb);
			else
			{
				if (!string.IsNullOrEmpty(GetDefault()))
					sb.AppendLine(VariableName + " = " + GetDefault());
				else
				{
					if (IsCollection)
						sb.AppendLine(VariableName + ".Clear()");
					else if (IVariableInWebFormHelpers.SupportsEmptyValue(this))
						sb.AppendLine(VariableName + ".SetEmpty()");
				}
			}
		}

		/// <summary>
		/// Always starts from a fresh collection, then adds one Add line per parsed default value.
		/// Two parsed values give two Add lines. A default provider, when set, is called afterwards
		/// on the same collection, so its result is applied after the literal values.
		/// </summary>
		internal void AppendMultipleFilterInitializationCode(StringBuilder sb)
		{
			sb.AppendLine("&" + MultipleFilterSelectedItemsCollectionVariable + " = new()");
			if (!string.IsNullOrEmpty(GetMultipleFilterDefaultValue()))
			{
				foreach (string value in Jalnora.SELDAZO.Common.Helpers.MultipleFilterDefaultValuesParser.GetDefaultValuesList(GetMultipleFilterDefaultValue()))
					sb.AppendLine("&" + MultipleFilterSelectedItemsCollectionVariable + ".Add(" + value + ")");
			}
			if (GetMultipleFilterDefaultProvider() != null)
				sb.AppendLine(GetMultipleFilterDefaultProvider().Name + ".Call(&" + MultipleFilterSelectedItemsCollectionVariable + ")");
		}

		/// <summary>
		/// A collection is cleared whatever the behavior value. For each filter type, a behavior
		/// other than EmptyFilters or LoadDefaultValue emits no value reset.
		/// </summary>
		internal void AppendCleanFilterCode(StringBuilder sb, CleanFiltersActionBehavior_Enum behavior)
		{
			if (IsCollection)
			{
				sb.AppendLine(VariableName + ".Clear()");
				return;
			}

			switch (GetFilterType())
			{
				case FilterType.None:
				case FilterType.TextBox:

					// A boolean base is reset to False, while other types use SetEmpty.
					// GetBasedOn() must return an ITypedObject here, or the as cast gives null and
					// reading Type throws.
					if (behavior == CleanFiltersActionBehavior_Enum.EmptyFilters)
					{
						if ((GetBasedOn() as ITypedObject).Type == eDBType.BOOLEAN)
							sb.AppendLine(VariableName + " = False");
						else
							sb.AppendLine(VariableName + ".SetEmpty()");
					}
					else if (behavior == CleanFiltersActionBehavior_Enum.LoadDefaultValue)
						AppendLoadDefaultValueForFilter(sb);
					break;

				case FilterType.MultipleCombo:
					if (behavior == CleanFiltersActionBehavior_Enum.EmptyFilters)
						sb.AppendLine("&" + MultipleFilterSelectedItemsCollectionVariable + ".Clear()");
					else if (behavior == CleanFiltersActionBehavior_Enum.LoadDefaultValue)
						AppendMultipleFilterInitializationCode(sb);

					// After resetting the collection, the grid that shows it is refreshed.
					// CheckboxList and AdvancedGrid share MultipleComboGrid, and only CheckboxList
					// also refreshes its labels. Every other subtype refreshes TagsCollectionGrid.
					if (GetMultipleFilterType() == MultipleFilterType.CheckboxList || GetMultipleFilterType() == MultipleFilterType.AdvancedGrid)
					{
						sb.AppendLine(MultipleComboGrid + ".Refresh()");
						if (GetMultipleFilterType() == MultipleFilterType.CheckboxList)
							sb.AppendLine("Do " + MultipleComboRefreshLabelsEvent);
					}
					else
						sb.AppendLine(TagsCollectionGrid + ".Refresh()");
					break;
				// Both bounds are emptied for every behavior. For Dynamic or Set types the
				// selector gets the empty marker when the empty item is enabled. Otherwise a
				// Dynamic range selects its first semantic range, which throws
				// InvalidOperationException if GetSemanticDateRanges is empty, and a Set range is
				// emptied.
				case FilterType.DateTimeRange:
					sb.AppendLine("&" + GetRangeFromVariableName() + ".SetEmpty()");
					sb.AppendLine("&" + GetRangeToVariableName() + ".SetEmpty()");
					if (GetDateRangeType() == DateRangeType_Enum.Dynamic || GetDateRangeType() == DateRangeType_Enum.Set)
					{
						if (GetDateRangeEmptyItem())
							sb.AppendLine("&" + GetDateRangeVariableName() + " = !\"LanviRaDateRangeEmpty\"");
						else
						{
							if (GetDateRangeType() == DateRangeType_Enum.Dynamic)
								sb.AppendLine("&" + GetDateRangeVariableName() + " = !\"" + GetSemanticDateRanges().First().InternalName + "\"");
							else
								sb.AppendLine("&" + GetDateRangeVariableName() + ".SetEmpty()");
						}
					}
					// Defaults are applied after the reset above. A Dynamic range uses the
					// non-manual helper, and every other range type uses the manual one.
					if (behavior == CleanFiltersActionBehavior_Enum.LoadDefaultValue)
					{
						if (GetDateRangeType() == DateRangeType_Enum.Dynamic)
							Jalnora.SELDAZO.Common.RangeFilterHelper.AppendLoadDefaultValueForNonManualDateRangeFilter(this, sb);
						else
							Jalnora.SELDAZO.Common.RangeFilterHelper.AppendLoadDefaultValueForManualDateRangeFilter(this, sb);
					}
					// The update subroutine call comes after all assignments, so it sees the final
					// selector and bound values.
					if (GetDateRangeType() == DateRangeType_Enum.Dynamic)
						sb.AppendLine("Do " + GetUpdateDateRangeEventName());
					break;
				// As with dates, both bounds are emptied for every behavior before any defaults
				// are written.
				case FilterType.NumericRange:
					sb.AppendLine("&" + GetRangeFromVariableName() + ".SetEmpty()");
					sb.AppendLine("&" + GetRangeToVariableName() + ".SetEmpty()");
					if (behavior == CleanFiltersActionBehavior_Enum.LoadDefaultValue)
					{
						// The default expressions are pasted in as they are, so an empty default
						// is skipped and its bound stays empty.
						if (!string.IsNullOrEmpty(GetNumericRangeDefaultFrom()))
							sb.AppendLine("&" + GetRangeFromVariableName() + " = " + GetNumericRangeDefaultFrom());
						if (!string.IsNullOrEmpty(GetNumericRangeDefaultTo()))
							sb.AppendLine("&" + GetRangeToVariableName() + " = " + GetNumericRangeDefaultTo());
					}
					// A Dynamic selector gets the empty marker or is set empty, and then the
					// update subroutine is called.
					if (GetNumericRangeType() == NumericRangeType_Enum.Dynamic)
					{
						if (GetNumericRangeIncludeEmptyItem())
							sb.AppendLine("&" + GetNumericRangeVariableName() + " = \"LanviRaNumericRangeEmpty\"");
						else
							sb.AppendLine("&" + GetNumericRangeVariableName() + ".SetEmpty()");
						sb.AppendLine("Do " + GetUpdateNumericRangeEventName());
					}
					break;
			}
		}

		/// <summary>
		/// In responsive generation the help value is set as the tooltip of the help image.
		/// Otherwise, except for date ranges and checkbox-list multiple combos, a ControlsListItem
		/// attaches the help HTML to the variable's control. The value is pasted in as an
		/// expression, not as a literal.
		/// </summary>
		private void AppendContextualHelpValueStartCode(StringBuilder sb)
		{
			if (GetIK2BInstance().IsGeneratingResponsive)
				sb.AppendLine(GetContextualHelpImageControlName() + ".TooltipText = " + GetContextualHelpValue());
			else
				if (GetFilterType() != FilterType.DateTimeRange && (GetFilterType() != FilterType.MultipleCombo || GetMultipleFilterType() != MultipleFilterType.CheckboxList))
				{
					sb.AppendLine("&ControlsListItem = new SELDAZOControlsList.ControlsListItem()");
					sb.AppendLine(string.Format("&ControlsListItem.AttachedControl = {0}.InternalName", VariableName));
					sb.AppendLine(string.Format("&ControlsListItem.Html = {0}", GetContextualHelpValue()));
					// Dynamic control info and combo boxes place the help with Position "up".
					if (Helper.ItemHelper.IsDynamicControlInfo(this) || Helper.ItemHelper.IsControlInfo(this, (int)Jalnora.SELDAZO.Common.Types.LanviRaControlType_Enum.ComboBox))
						sb.AppendLine("&ControlsListItem.Position = \"up\"");
					sb.AppendLine("&ControlsList.Add(&ControlsListItem)");
				}
		}

		/// <summary>
		/// Delegates to RangeFilterHelper, which receives this filter and reads its settings.
		/// </summary>
		private void AppendDateRangeFilterInitializationCode(StringBuilder sb)
		{
			Jalnora.SELDAZO.Common.RangeFilterHelper.AppendDateRangeFilterInitializationCode(this, sb);
		}

		/// <summary>
		/// Same delegation as for date ranges, except the model is also passed.
		/// </summary>
		private void AppendNumericRangeFilterInitializationCode(StringBuilder sb)
		{
			Jalnora.SELDAZO.Common.RangeFilterHelper.AppendNumericRangeFilterInitializationCode(this, GetIK2BInstance().Model, sb);
		}

		/// <summary>
		/// A date range filter whose manual input is a Calendar, either non-dynamic or with a
		/// manual option, is forced to Day granularity. Every other case returns the configured
		/// granularity.
		/// </summary>
		public DateTimeFilterGranularity_Enum GetEffectiveDateTimeFilterGranularity()
		{
			if (GetFilterType() == FilterType.DateTimeRange && ((GetDateRangeType() == DateRangeType_Enum.NonDynamic && GetDateRangeManualInputType() == DateRangeManualInputType_Enum.Calendar) || (GetIncludeManualOption() && GetDateRangeManualInputType() == DateRangeManualInputType_Enum.Calendar)))
				return DateTimeFilterGranularity_Enum.Day;
			else
				return GetDateTimeFilterGranularity();
		}

		/// <summary>
		/// Resolves the semantic ranges in order: manually defined ranges win when there is at
		/// least one. Otherwise the set named by DefaultSetName is looked up in the model's general
		/// settings by exact name, and its ranges are returned. A null set, an empty name or no
		/// match gives an empty sequence.
		/// </summary>
		public IEnumerable<Jalnora.SELDAZO.Common.Types.SemanticDateRange> GetSemanticDateRanges()
		{
			Jalnora.SELDAZO.Common.Types.FilterSemanticDateSet semanticDateRangeSet = SemanticDateRangeSet;

			if (semanticDateRangeSet != null)
			{
				if (semanticDateRangeSet.ManuallyDefinedRanges.Count > 0)
					return semanticDateRangeSet.ManuallyDefinedRanges;

				if (!string.IsNullOrEmpty(semanticDateRangeSet.DefaultSetName))
				{
					Jalnora.SELDAZO.Common.Types.DefaultSemanticDateRangeSetCollection col = SELDAZOGeneralSettings.Get(GetIK2BInstance().Model).GetPropertyValue<Jalnora.SELDAZO.Common.Types.DefaultSemanticDateRangeSetCollection>("DefaultSemanticDateRanges");

					// FirstOrDefault takes the first set with that name when names repeat, and
					// gives null when none match.
					Jalnora.SELDAZO.Common.Types.DefaultSemanticDateRangeSet matchingSet = col.DefaultSets.FirstOrDefault(s => s.Name == semanticDateRangeSet.DefaultSetName);

					if (matchingSet != null)
						return matchingSet.Ranges;
				}
			}
			return Enumerable.Empty<Jalnora.SELDAZO.Common.Types.SemanticDateRange>();
		}

		#region GetRefreshCode

		/// <summary>
		/// Refresh only re-runs the update subroutines of Dynamic date and numeric ranges, and
		/// emits nothing for other filters.
		/// </summary>
		public void AppendGridRefreshCode(StringBuilder sb)
		{
			if (GetFilterType() == FilterType.DateTimeRange && GetDateRangeType() == DateRangeType_Enum.Dynamic)
				sb.AppendLine("Do " + GetUpdateDateRangeEventName());
			if (GetFilterType() == FilterType.NumericRange && GetNumericRangeType() == NumericRangeType_Enum.Dynamic)
				sb.AppendLine("Do " + GetUpdateNumericRangeEventName());
		}

		#endregion GetRefreshCode

		#region UpdateDateRangeSubroutine

		/// <summary>
		/// The Sub and EndSub wrapper is emitted only for date ranges of the Dynamic or Set type,
		/// and RangeFilterHelper writes the body between them.
		/// </summary>
		public void GenerateUpdateDateRangeSubroutine(StringBuilder sb)
		{
			if (GetFilterType() == FilterType.DateTimeRange)
			{
				if (GetDateRangeType() == DateRangeType_Enum.Dynamic || GetDateRangeType() == DateRangeType_Enum.Set)
				{
					sb.AppendLine("Sub " + GetUpdateDateRangeEventName());
					Jalnora.SELDAZO.Common.RangeFilterHelper.GetUpdateDateRangeSubContent(this, sb);
					sb.AppendLine("EndSub");
				}
			}
		}
		#endregion UpdateDateRangeSubroutine
	}
}
