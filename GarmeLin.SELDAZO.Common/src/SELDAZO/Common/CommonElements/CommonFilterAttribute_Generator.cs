// CommonFilterAttribute (partial): the code generated for the filter: its range click, update and slider events and subroutines, its control info methods, its data source readers and the names of its generation variables.
using System.Linq;
using System.Text;
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Properties;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.ControlInfoHelpers;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo;
using Jalnora.SELDAZO.Common.Types;
using ConditionType = Jalnora.SELDAZO.Common.Types.ConditionType;
using GarmeLin.SELDAZO.Common.CommonElements;

namespace GarmeLin.SELDAZO.Common.CommonElements
{
	public abstract partial class CommonFilterAttribute : IDataItemWithControlInfo
	{
		private void GenerateRangeListOtherClickSubroutine(StringBuilder sb)
		{
			// Operator precedence makes this (date range with manual option) OR (numeric range
			// with manual option); the inner parentheses only group the numeric half. The event is
			// emitted only when the range selector is the user control, since the native control
			// has no separate "other" textblock.
			if (GetFilterType() == FilterType.DateRange
			    && GetDateRangeType() != DateRangeType_Enum.NoAllowManual
			    && GetIncludeManualOption()
			    || (GetFilterType() == FilterType.NumericRange
			        && GetNumericRangeType() != NumericRangeType_Enum.NoNumericRange
			        && GetNumericRangeIncludeManualOption()))
			{
				if (RangeSelectorControl == RangeSelectorControl_Enum.UserControl)
				{
					sb.AppendLine("Event " + GetOtherOptionTextblockControlName() + ".Click");
					if (GetFilterType() == FilterType.DateRange)
					{
						// Selecting the "other" textblock forces the range variable to the manual
						// code so the update subroutine takes its manual branch and shows the
						// manual definition table.
						sb.AppendLine("&" + GetDateRangeVariableName() + " = !\"LanviRaDateRangeManual\"");
						sb.AppendLine("Do " + GetUpdateDateRangeEventName());
					}
					else
					{
						sb.AppendLine("&" + GetNumericRangeVariableName() + " = !\"LanviRaNumericRangeManual\"");
						sb.AppendLine("Do " + GetUpdateNumericRangeEventName());
					}

					// The previous-value assignment is written only when paging is on and the page
					// count is hidden; the same condition is repeated in every range click event,
					// so all of them must be changed together.
					if ((this.GetRelatedGrid().ShouldGeneratePaging(false)) && (!this.GetRelatedGrid().GetDisplayPageCount()))
					{
						sb.AppendLine(GeneratePreviousValueAssignment());
					}
					// The grid refresh call must come after the range update so the grid reads the
					// new from/to values.
					GetRelatedGrid().AppendForceRefresh(sb);
					sb.AppendLine("EndEvent");
				}
			}
		}

		/// <summary>
		/// Emits the click event for a date range selector, unless the range type is NoAllowManual.
		/// A native control is bound through its variable ("&amp;name.Click"); the user control is
		/// bound through its control name.
		/// </summary>
		public void GenerateDateRangeClickSubroutine(StringBuilder sb)
		{
			if (GetFilterType() == FilterType.DateRange
			    && GetDateRangeType() != DateRangeType_Enum.NoAllowManual)
			{
				if (RangeSelectorControl == RangeSelectorControl_Enum.NativeControl)
					sb.AppendLine("Event " + "&" + GetDateRangeVariableName() + ".Click");
				else
					sb.AppendLine("Event " + GetRangeFilterListUCControlName() + ".Click");

				sb.AppendLine("Do " + GetUpdateDateRangeEventName());
				if ((this.GetRelatedGrid().ShouldGeneratePaging(false)) && (!this.GetRelatedGrid().GetDisplayPageCount()))
				{
					sb.AppendLine(GeneratePreviousValueAssignment());
				}
				GetRelatedGrid().AppendForceRefresh(sb);
				sb.AppendLine("EndEvent");
			}
		}

		/// <summary>
		/// Mirrors the date range click event for numeric ranges, and is skipped when the range
		/// type is NoNumericRange.
		/// </summary>
		public void GenerateNumericRangeClickSubroutine(StringBuilder sb)
		{
			if (GetFilterType() == FilterType.NumericRange
			    && GetNumericRangeType() != NumericRangeType_Enum.NoNumericRange)
			{
				if (RangeSelectorControl == RangeSelectorControl_Enum.NativeControl)
					sb.AppendLine("Event " + "&" + GetNumericRangeVariableName() + ".Click");
				else
					sb.AppendLine("Event " + GetRangeFilterListUCControlName() + ".Click");

				sb.AppendLine("Do " + GetUpdateNumericRangeEventName());
				if ((this.GetRelatedGrid().ShouldGeneratePaging(false)) && (!this.GetRelatedGrid().GetDisplayPageCount()))
				{
					sb.AppendLine(GeneratePreviousValueAssignment());
				}
				GetRelatedGrid().AppendForceRefresh(sb);
				sb.AppendLine("EndEvent");
			}
		}

		/// <summary>
		/// Emits a subroutine that turns the selected range code into from/to values. Example: with
		/// both the empty item and the manual option, the output is Do Case / Case empty: clear
		/// both bounds / Case manual: show the manual table / Otherwise: look the code up in the
		/// provider / EndCase. With neither option there is no Do Case and the lookup runs
		/// unconditionally.
		/// </summary>
		public void GenerateUpdateNumericRangeSubroutine(StringBuilder sb)
		{
			if (GetFilterType() == FilterType.NumericRange
			    && GetNumericRangeType() != NumericRangeType_Enum.NoNumericRange)
			{
				sb.AppendLine("Sub " + GetUpdateNumericRangeEventName());

				// The manual table is hidden first so that every branch except the manual case
				// leaves it hidden.
				if (GetNumericRangeIncludeManualOption())
				{
					sb.AppendLine(GetNumericRangeFilterManualDefinitionTable() + ".Visible = False");
				}

				// The Do Case wrapper is needed only when at least one special case exists; it
				// would be empty otherwise.
				bool conditional = GetNumericRangeIncludeEmptyItem() || GetNumericRangeIncludeManualOption();

				if (conditional)
				{
					sb.AppendLine("Do Case");
				}

				if (GetNumericRangeIncludeEmptyItem())
				{
					// An unselected variable is treated the same as the explicit empty code, so
					// both clear the bounds.
					sb.AppendLine("Case &" + GetNumericRangeVariableName() + " = !\"LanviRaNumericRangeEmpty\" or &" +
					              GetNumericRangeVariableName() + ".IsEmpty()");
					sb.AppendLine("&" + GetRangeFromVariableName() + ".SetEmpty()");
					sb.AppendLine("&" + GetRangeToVariableName() + ".SetEmpty()");
				}

				if (GetNumericRangeIncludeManualOption())
				{
					sb.AppendLine("Case &" + GetNumericRangeVariableName() + " = !\"LanviRaNumericRangeManual\"");
					sb.AppendLine(GetNumericRangeFilterManualDefinitionTable() + ".Visible = True");
				}

				if (conditional)
				{
					sb.AppendLine("Otherwise");
				}

				// Linear search of the provider's items. The first matching Code wins and Exit
				// stops the loop. If nothing matches, from/to keep their previous values.
				sb.AppendLine("For &" + GetRangeSetItemVariableName() + " in " +
				              GetNumericRangeSetProvider().Name + "()");
				sb.AppendLine("If &" + GetRangeSetItemVariableName() + ".Code = &" + GetNumericRangeVariableName());
				// Bounds are held as strings in the provider items and converted with FromString.
				sb.AppendLine("&" + GetRangeFromVariableName() + ".FromString(&" + GetRangeSetItemVariableName() +
				              ".FromValue)");
				sb.AppendLine("&" + GetRangeToVariableName() + ".FromString(&" + GetRangeSetItemVariableName() +
				              ".ToValue)");
				sb.AppendLine("Exit");
				sb.AppendLine("EndIf");
				sb.AppendLine("EndFor");
				
				if (conditional)
				{
					sb.AppendLine("EndCase");
				}

				sb.AppendLine("EndSub");					
			}
		}

		/// <summary>
		/// Order matters only for the layout of the generated source; each part writes complete
		/// events or subroutines.
		/// </summary>
		public void AppendControlInfoRelatedMethods(StringBuilder sb)
		{
			AppendMultipleFilterCode(sb);
			AppendRangeFiltersCode(sb);
			AppendControlTypeSpecificMethods(sb);
		}

		public string ControlName
		{
			get
			{
				// Collection items are addressed by their K2B item name and single items by their
				// variable, so the generated event names depend on IsCollection.
				return IsCollection ? K2BItemName : VariableName;
			}
		}

		private void AppendLanviRaExtendedControlInitialization(StringBuilder sb)
		{
			CommonControlInfo controlInfo = GetControlInfo();
			// The null-conditional makes a missing control info fall through with no output.
			switch (controlInfo?.ControlType)
			{
				case LanviRaControlType_Enum.RadioButton:
				case LanviRaControlType_Enum.Tags:
				case LanviRaControlType_Enum.Dropdown:
				case LanviRaControlType_Enum.AutocompleteText:
				{
					// The set-values subroutine name is passed as the suggest source, which ties
					// initialization to the subroutine emitted in
					// AppendControlTypeSpecificMethods.
					string suggestDataProviderName = GetSetValuesSubroutineName();
					string emptyItemsText = controlInfo.EmptyItemText;
					string noResultsFoundText = controlInfo.NoResultsFoundText;
					string addItemCaption = controlInfo.AddItemCaption;
					string searchFieldInviteMessage = controlInfo.SearchFieldInviteMessage;

					LanviRaExtendedControlsHelper.AppendLanviRaExtendedControlInitialization(sb, controlInfo.ControlType, suggestDataProviderName, ControlName, emptyItemsText, noResultsFoundText, addItemCaption, searchFieldInviteMessage);
				}
					break;
				case LanviRaControlType_Enum.ImageRegionSelectorLanviRa:
				{
					LanviRaExtendedControlsHelper.AppendImageRegionSelectorInitialization(sb, ControlName, ControlInfoPropertiesHelper.GetImageRegionsDefinitionDataprovider(controlInfo), controlInfo.ImageRegionsDefinitionDataproviderParameters?.Data);
				}
					break;
				case LanviRaControlType_Enum.ColorOptionPickerLanviRa:
				{
					LanviRaExtendedControlsHelper.AppendColorOptionPickerInitialization(sb, ControlName, ControlInfoPropertiesHelper.GetColorOptionPickerDataprovider(controlInfo), controlInfo.ColorOptionPickerDataproviderParameters?.Data);
				}
					break;
				case LanviRaControlType_Enum.NumericSliderLanviRa:
				{
					LanviRaExtendedControlsHelper.AppendNumericSliderInitialization(sb, ControlName, controlInfo.NumericControlTypeMinValue, controlInfo.NumericControlTypeMaxValue, controlInfo.NumericControlTypeStep, controlInfo.NumericSliderNumberVisible, controlInfo.NumericSliderNumberReadonly);
				}
					break;
				case LanviRaControlType_Enum.SplitDatepickerLanviRa:
					LanviRaExtendedControlsHelper.AppendSplitDatepickerInitialization(sb, ControlName, controlInfo);
					break;
			}
		}

		private void AppendControlTypeSpecificMethods(StringBuilder sb)
		{
			// Only these four control types get a set-values subroutine. This list must stay the
			// same as the first group of cases in AppendLanviRaExtendedControlInitialization, or
			// initialization would call a subroutine that is never emitted.
			if (GetControlInfo()?.ControlType != LanviRaControlType_Enum.RadioButton
			    && GetControlInfo()?.ControlType != LanviRaControlType_Enum.Tags
			    && GetControlInfo()?.ControlType != LanviRaControlType_Enum.Dropdown
			    && GetControlInfo()?.ControlType != LanviRaControlType_Enum.AutocompleteText)
				return;

			CommonControlInfo controlInfo = GetControlInfo();
			string dynamicComboValuesVariableName = GetK2BDynamicComboValuesVariableName();
			string dynamicComboCategoryValueVariableName =
				GetK2BDynamicComboCategoryValueVariableName();
			string dynamicComboValueVariableName = GetK2BDynamicComboValueVariableName();
			string suggestPendingValuesVariableName = GetSuggestPendingValuesVariableName();
			string dynamicComboSourceDataProviderItemVariableName =
				((IDataItemWithControlInfo)this).GetK2BDynamicComboSourceDataProviderItemVariableName();

			ITypedObject basedOn = GetBasedOn() as ITypedObject;

			sb.AppendLine("Sub " + GetSetValuesSubroutineName());
			LanviRaExtendedControlsHelper.AppendSetValuesSubroutine(sb, Model, GetDataSourceFrom(), controlInfo, dynamicComboValuesVariableName, dynamicComboCategoryValueVariableName, dynamicComboValueVariableName, suggestPendingValuesVariableName, dynamicComboSourceDataProviderItemVariableName, ControlName, IsCollection, basedOn, GetDomainElementVariableName(), GetCollectionItemVariableName(), GetMatchCountVariableName(), GetIteratorVariableName());
			sb.AppendLine("EndSub");
			sb.AppendLine();

			// Only autocomplete requests values again as the user types; the other types load them
			// once.
			if (GetControlInfo()?.ControlType == LanviRaControlType_Enum.AutocompleteText)
			{
				sb.AppendLine("Event "+ ControlName+".SeekSuggestValues");
				sb.AppendLine("Do "+ GetSetValuesSubroutineName());
				sb.AppendLine("EndEvent");
			}

			if (ControlInfoPropertiesHelper.GetEnableAddItemEffectiveValue(GetControlInfo()))
			{
				CommonControlInfo controlInfoTag = GetControlInfo();
				sb.AppendLine("Event " + ControlName + ".CreateItem");
				// Opens the add-item component in the shared modal window. The origin value is the
				// variable name, and the typed prefix becomes the contextual default value.
				LanviRaExtendedControlsHelper.AppendCreateItemCode(new LanviRaExtendedControlsHelper.CreateItemCodeParameters
				{
					createItemOriginValue = VariableName,
					createItemOriginVariableName = "ModalWindowOrigin",
					modalWindowControlName = "K2BT_ModalWindow",
					modalWebComponentControlName = "K2BT_ModalWindowComponent",
					ModalWindowTitle = controlInfoTag.AddItemComponentTitle,
					WebComponent = controlInfoTag.AddItemComponent?.GetKBObject(Model),
					WebComponentParameters = controlInfoTag.AddItemParameters?.Data,
					SetAsContextualDefaultForAttribute = controlInfoTag.SetAsContextualDefaultForAttribute,
					ContextualValueExpression = ControlName + ".Prefix"
				}, sb);
				sb.AppendLine("EndEvent");
			}
		}

		/// <summary>
		/// These helper names derive from K2BItemName or GetName, so two filters with the same name
		/// would produce the same generated variables.
		/// </summary>
		public string GetIteratorVariableName()
		{
			return K2BItemName + "_Iterator";
		}

		public string GetMatchCountVariableName()
		{
			return K2BItemName + "_MatchCount";
		}

		public string GetDomainElementVariableName()
		{
			return GetName() + "_DomainElement";
		}

		private string GetK2BDynamicComboValueVariableName()
		{
			return GetName() + "_DynamicComboValue";
		}

		private string GetK2BDynamicComboCategoryValueVariableName()
		{
			return GetName() + "_DynamicComboCategoryValue";
		}

		private string GetK2BDynamicComboValuesVariableName()
		{
			return GetName() + "_DynamicComboValues";
		}

		public string GetSetValuesSubroutineName()
		{
			// The name is quoted because quoted names are used when calling it with Do and when
			// declaring it with Sub.
			return "'" + GetName() + "_SetValues'";
		}

		public string GetControlName()
		{
			return VariableName;
		}

		public void AppendRangeFiltersCode(StringBuilder sb)
		{
			// Every range generator checks its own filter type, so calling all of them here emits
			// only the events that apply.
			if (GetFilterType() == FilterType.DateRange
			    || GetFilterType() == FilterType.NumericRange
				|| IsCollection)
			{
				GenerateUpdateDateRangeSubroutine(sb);
				GenerateDateRangeClickSubroutine(sb);
				GenerateDateRangeSliderChangeEvent(sb);
				GenerateUpdateNumericRangeSubroutine(sb);
				GenerateNumericRangeClickSubroutine(sb);
				GenerateNumericRangeSliderChangeEvent(sb);
				GenerateRangeListOtherClickSubroutine(sb);
				GenerateCollectionControlValueChangedEvent(sb);
			}
		}

		private void GenerateCollectionControlValueChangedEvent(StringBuilder sb)
		{
			// Collection value changes refresh the grid only when the container refreshes
			// automatically; otherwise the user applies filters explicitly.
			if (IsCollection && GetRelatedFilterContainer().HasAutomaticRefresh())
			{				
				sb.AppendLine("Event " + GetName() + ".ControlValueChanged");

				GetRelatedGrid().AppendForceRefresh(sb);

				sb.AppendLine("EndEvent");
			}
		}

		private void GenerateDateRangeSliderChangeEvent(StringBuilder sb)
		{
			if (GetFilterType() == FilterType.DateRange)
			{
				// The slider event applies when manual entry is possible through a slider and the
				// container refreshes automatically.
				if (GetDateRangeType() == DateRangeType_Enum.NoAllowManual || GetIncludeManualOption())
				{
					if (GetDateRangeManualInputType() == DateRangeManualInputType_Enum.Slider && GetRelatedFilterContainer().HasAutomaticRefresh())
					{
						sb.AppendLine("Event " + GetDateRangePickerUCControlName() + ".ValueChanged");
						GetRelatedGrid().AppendForceRefresh(sb);
						sb.AppendLine("EndEvent");
					}
				}
			}
		}

		private void GenerateNumericRangeSliderChangeEvent(StringBuilder sb)
		{
			// A numeric slider exists only when no predefined ranges are used (NoNumericRange),
			// unlike the date case.
			if (GetFilterType() == FilterType.NumericRange &&
			    GetNumericRangeType() == NumericRangeType_Enum.NoNumericRange &&
			    GetNumericRangeManualInputType() == ManualInputType_Enum.Slider
			    && GetRelatedFilterContainer().HasAutomaticRefresh())
			{
				sb.AppendLine("Event " + GetSliderUCControlName() + ".ValueChanged");
				GetRelatedGrid().AppendForceRefresh(sb);
				sb.AppendLine("EndEvent");
			}
		}

        internal bool IsEnumDataType()
        {
			if (Helper.ItemHelper.IsControlInfo(this, 0) || Helper.ItemHelper.IsControlInfo(this, 1) ||
				Helper.ItemHelper.IsControlInfo(this, 6))
			{
				return true;
			}
			return false;
		}

		public Attribute GetItemDescription()
		{
			if (!Helper.ItemHelper.IsDynamicControlInfoWithDescription(this))
				return null;

			CommonControlInfo controlInfoObject = GetControlInfo();
			if (controlInfoObject != null)
			{
				// Control info takes priority over the based-on object's properties. A
				// DynamicComboBox supplies a description only when its input type is Descriptions;
				// otherwise null is returned. The same rule is repeated in the methods that
				// follow.
				if (controlInfoObject.ControlType != LanviRaControlType_Enum.DynamicComboBox || controlInfoObject.InputType == ATT.InputType_Enum.Descriptions)
					return ControlInfoPropertiesHelper.GetItemDescriptionsAttribute(controlInfoObject);
			}
			else if (GetBasedOn() != null)
			{
				// Only an attribute reference is resolved here; a variable reference yields null.
				AttributeVariableReference descriptionAttributeProperty = GetBasedOn().GetPropertyValue<AttributeVariableReference>("ControlItemDescription");
				if ((descriptionAttributeProperty != null) && (descriptionAttributeProperty.IsAttribute))
					return Attribute.Get(GetIK2BInstance().Model, descriptionAttributeProperty.Name);
			}
			return null;
		}

		public string GetInstantiatedAttributes()
		{
			if (Helper.ItemHelper.IsDynamicControlInfoWithDescription(this))
			{
				CommonControlInfo controlInfoObject = this.GetControlInfo();
				if (controlInfoObject != null)
				{
					if (controlInfoObject.ControlType != LanviRaControlType_Enum.DynamicComboBox || controlInfoObject.InputType == ATT.InputType_Enum.Descriptions)
						return controlInfoObject.InstantiatedAttributes?.Data;
				}
				else if (GetBasedOn() != null)
				{
					ParseAttributesList parseAttributesList = GetBasedOn().GetPropertyValue<ParseAttributesList>("ControlRestrictedBy");
					return parseAttributesList?.Data;
				}
			}
			return null;
		}

		public Attribute GetItemValue()
		{
			if (!Helper.ItemHelper.IsDynamicControlInfoWithDescription(this))
				return GetBasedOn() as Attribute;

			CommonControlInfo controlInfoObject = this.GetControlInfo();
			if (controlInfoObject != null)
				return ControlInfoPropertiesHelper.GetItemValuesAttribute(controlInfoObject);
			else if (GetBasedOn() != null)
			{
				AttributeVariableReference descriptionAttributeProperty = GetBasedOn().GetPropertyValue<AttributeVariableReference>("ControlItemValues");
				if ((descriptionAttributeProperty != null) && (descriptionAttributeProperty.IsAttribute))
					return Attribute.Get(GetIK2BInstance().Model, descriptionAttributeProperty.Name);
			}
			return null;
		}

		public ControlDataSourceFrom_Enum GetDataSourceFrom()
		{
			CommonControlInfo controlInfoObject = this.GetControlInfo();

			if (Helper.ItemHelper.IsDynamicControlInfoWithDescription(this))
			{
				if (controlInfoObject != null)
				{
					if (controlInfoObject.ControlType != LanviRaControlType_Enum.DynamicComboBox || controlInfoObject.InputType == ATT.InputType_Enum.Descriptions)
						return controlInfoObject.DataSourceFrom;
				}
				else if (GetBasedOn() != null)
				{
					return DatasourceFromProperty.GetDataSourceFrom(GetBasedOn().GetPropertyValue<string>("DataSourceFrom"));
				}
			}
			// Outside the dynamic-with-description branches, the result falls back to
			// DefinedInForm unless the control info explicitly asks for generated code.
			if (controlInfoObject != null && controlInfoObject.DataSourceFrom == ControlDataSourceFrom_Enum.DefinedInGeneratedCode)
				return ControlDataSourceFrom_Enum.DefinedInGeneratedCode;
			return ControlDataSourceFrom_Enum.DefinedInForm;
		}

		public string GetDataProviderItemDescription()
		{
			if (Helper.ItemHelper.IsDynamicControlInfoWithDescription(this))
			{
				CommonControlInfo controlInfoObject = this.GetControlInfo();
				if (controlInfoObject != null)
				{
					if (controlInfoObject.ControlType != LanviRaControlType_Enum.DynamicComboBox || controlInfoObject.InputType == ATT.InputType_Enum.Descriptions)
						return controlInfoObject.DataProviderItemDescriptions;
				}
				else if (GetBasedOn() != null)
					return GetBasedOn().GetPropertyValue<string>("DPItemDescriptionFieldSpecifier");
			}
			return null;
		}

		public string GetDataProviderItemValue()
		{
			if (Helper.ItemHelper.IsDynamicControlInfoWithDescription(this))
			{
				CommonControlInfo controlInfoObject = this.GetControlInfo();
				if (controlInfoObject != null)
				{
					if (controlInfoObject.ControlType != LanviRaControlType_Enum.DynamicComboBox || controlInfoObject.InputType == ATT.InputType_Enum.Descriptions)
						return controlInfoObject.DataProviderItemValues;
				}
				else if (GetBasedOn() != null)
					return GetBasedOn().GetPropertyValue<string>("DPItemValuesFieldSpecifier");
			}
			return null;
		}

		public DataProvider GetValuesDataProvider()
		{
			if (Helper.ItemHelper.IsDynamicControlInfoWithDescription(this))
			{
				CommonControlInfo controlInfoObject = this.GetControlInfo();
				if (controlInfoObject != null)
				{
					if (controlInfoObject.ControlType != LanviRaControlType_Enum.DynamicComboBox || controlInfoObject.InputType == ATT.InputType_Enum.Descriptions)
						return ControlInfoPropertiesHelper.GetDataProvider(controlInfoObject);
				}
				else if (GetBasedOn() != null)
					return GetBasedOn().GetPropertyValue<KBObjectReference>("DataProvider").GetKBObject(this.GetIK2BInstance().Model) as DataProvider;
			}
			return null;
		}

		public string GetDataProviderParameters()
		{
			if (Helper.ItemHelper.IsDynamicControlInfoWithDescription(this))
			{
				CommonControlInfo controlInfoObject = this.GetControlInfo();
				if (controlInfoObject != null)
				{
					if (controlInfoObject.ControlType != LanviRaControlType_Enum.DynamicComboBox || controlInfoObject.InputType == ATT.InputType_Enum.Descriptions)
						return controlInfoObject.Parameters?.Data;
				}
				else if (GetBasedOn() != null)
				{
					string parameters = GetBasedOn().GetPropertyValue<ObjectParametersType>("DataProviderParameters")?.Data;
					// Based-on parameters are trimmed, and a missing value becomes an empty string
					// rather than null.
					return parameters != null ? parameters.Trim() : string.Empty;
				}
			}
			return string.Empty;
		}

		public bool DynamicControlHasSortedDescription()
		{
			if (!Helper.ItemHelper.IsDynamicControlInfo(this))
				return false;

			CommonControlInfo controlInfoObject = this.GetControlInfo();
			if (controlInfoObject != null)
				return controlInfoObject.SortDescriptions;
			else
				return GetBasedOn().GetPropertyValue<bool>("ControlSortDescription");
		}

		public string GetControlInfoConditionString()
		{
			if (!Helper.ItemHelper.IsDynamicControlInfo(this))
				return null;

			CommonControlInfo controlInfoObject = this.GetControlInfo();
			if (controlInfoObject != null)
				return controlInfoObject.Conditions?.Data;
			else
				return ConditionType.GetConditionTypePropertyValue(GetBasedOn(), "ControlWhere")?.Data;
		}

		public bool HasEnumDefinedInControlInfoNode()
		{
			CommonControlInfo controlInfoObject = this.GetControlInfo();
			if (controlInfoObject != null)
			{
				switch (controlInfoObject.ControlType)
				{
					case LanviRaControlType_Enum.RadioButton:
					case LanviRaControlType_Enum.MultipleEnum:
					case LanviRaControlType_Enum.ComboBox:
				{
					// An enum counts as defined in the node only if at least one value is listed.
					if (controlInfoObject.Values != null &&
					    controlInfoObject.Values.Data.Any())
					{
							return true;
					}
				}
					break;
				}
			}
			return false;
		}

		// VARIABLES				
		public string MultipleFilterSelectedItemsCollectionVariable
		{
			get{ return GetName() + "_Collection";}
		}

		public string MultipleFilterIndexInCollectionVariable
		{
			get{ return "MultipleFilterIndexInCollection_" + GetName();}
		}

		public string MultipleComboListFilterVariable
		{
			get { return "MultipleComboList_" + GetName() + "_Filter"; }
		}

		public string MultipleComboSelectedItemVariable
		{
			get { return "MultipleComboSelectedItem_" + GetName(); }
		}

		public string MultipleFilterGetItemDescriptionIdVariable
		{
			get { return "GetItemDescription_" + GetName() + "_Id"; }
		}

		public string MultipleFilterGetItemDescriptionDescVariable
		{
			get { return "GetItemDescription_" + GetName() + "_Description"; }
		}

		public string MultipleTagsCollectionSelectedValueVariable
		{
			get { return "MultipleTagsCollection_" + GetName() + "_Value"; }
		}

		public string MultipleTagsCollectionSelectedDescriptionVariable
		{
			get { return "MultipleTagsCollection_" + GetName() + "_Description"; }
		}

		public string MultipleFilterReportJSonCollectionVariable
		{
			get { return "MultipleFilter_" + GetName() + "JSon"; }
		}

		public string MultipleFilterReportValueToShowVariable
		{
			get { return "MultipleFilter_" + GetName() + "_ValueToShow"; }
		}

		public string MultipleComboEnumAuxVar
		{
			get{ return "MultipleComboEnum_" + GetName() + "_AuxVar";}
		}

		public string MultipleComboMainTable
		{
			get { return "MultipleComboMain_Table_" + GetName(); }
		}

		public string MultipleComboTableContainer
		{
			get { return "MultipleComboContainer_Table_" + GetName(); }
		}

		public string MultipleComboTableFilterTitle
		{
			get { return "MultipleComboFilter_Table_" + GetName(); }
		}
		public string MultipleComboTableListContainer
		{
			get { return "MultipleFilterList_Table_" + GetName(); }
		}

		public string MultipleComboListActionsContainer
		{
			get { return "MultipleComboListActionsContainer_Table_" + GetName(); }
		}

		public string MultipleComboGrid
		{
			get { return "MultipleComboFilter_Grid_" + GetName(); }
		}

		public string MultipleComboTableItemsToSelectContainer
		{
			get { return "MultipleComboItemsToSelectContainer_Table_" + GetName(); }
		}

		public string MultipleComboLabelItemToSelect
		{
			get { return "LabelItemsToSelect_TextBlock_" + GetName(); }
		}

		public string MultipleComboValuesLabel
		{
			get{ return "MultileComboValuesLabel_TextBlock_" + GetName();}
		}

		public string MultipleComboExpandLabel
		{
			get { return "MultipleComboExpandLabel_TextBlock_" + GetName(); }
		}

		public string MultipleComboItemControlName
		{
			get { return "MultipleComboItemControlName_" + GetName(); }
		}

		public string MultipleComboActionClearList
		{
			get { return "MultipleComboClearList_Action_" + GetName(); }
		}

		public string TagsCollectionTableContainer
		{
			get{ return "TagsCollectionTableContainer_" + GetName();}
		}

		public string TagsCollectionTableGridContainer
		{
			get { return "TagsCollectionTableGridContainer_" + GetName(); }
		}

		public string TagsCollectionGrid
		{
			get{ return "TagsCollectionGrid_" + GetName();}
		}

		public string TagsCollectionResponsiveTableInsideGrid
		{
			get { return "TagsCollectionResponsiveTableGrid_" + GetName();}
		}

		public string TagsCollectionTableAllItems
		{
			get { return  "TagsCollectionAllItems_" + GetName();}
		}

		public string TagsCollectionTableSelectedItemsContainer
		{
			get { return "TagsCollectionSelectedItems_" + GetName();}
		}

		public string TagsCollectionTableItemsToSelect
		{
			get { return "TagsCollectionItemsToSelect_" + GetName(); }
		}

		public string TagsCollectionRemoveItemAction
		{
			get { return "TagsCollectionRemoveItemAction_" + GetName(); }
		}

		public string TagsCollectionAddItemAction
		{
			get { return "TagsCollectionAddItemAction_" + GetName(); }
		}
		
		// EVENTS & SUBRS
		public string MultipleComboClearListActionEvent
		{
			// Quoted user event name; the quotes are part of the event identifier in the generated
			// source.
			get { return "'E_" + GetName() + "_MultipleComboClearList'"; }
		}

		public string MultipleComboGridLoadEvent
		{
			get{ return "MultipleComboFilter_Grid_" + GetName() + ".Load"; }
		}

		public string MultipleComboSelectedItemVariableClickEvent
		{
			get{ return "&MultipleComboSelectedItem_" + GetName() + ".Click";}
		}

		public string MultipleComboToogleListEvent
		{
			get { return "'E_Toogle" + GetName() + "'"; }
		}
	}
}
