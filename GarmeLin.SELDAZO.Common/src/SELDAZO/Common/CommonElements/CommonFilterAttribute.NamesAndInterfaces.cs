/*
 * Defines the generated variables for a filter element, builds the names of its controls,
 * variables and events, and exposes the filter through the interfaces that other generators read.
 * The definition methods add entries to a shared varDefinitions dictionary through
 * Helper.AddVariable. Each variable's type depends on the filter type, the multiple-filter kind,
 * and whether values come from a data provider or from a description attribute. The name builders
 * derive every string from GetName(), so a filter named Country yields Country_RangeList,
 * DateRangeFilterMainTable_Country and so on, and definitions and uses must share a builder.
 * GetEffectiveDisplayInValue decides whether the filter lives in a grid column or in the form, and
 * several members depend on that answer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Common.Helpers;
using Artech.Common.Helpers.Structure;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.ControlInfoHelpers;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Types;
using GarmeLin.SELDAZO.Common.Helpers.Form;
using GarmeLin.SELDAZO.Common.Item;
using LanviRa.Utils;
using Attribute = Artech.Genexus.Common.Objects.Attribute;
using Variables = Artech.Genexus.Common.Helpers.Variables;

namespace GarmeLin.SELDAZO.Common.CommonElements
{
    public abstract partial class CommonFilterAttribute : GarmeLin.SELDAZO.Common.Helpers.Attribute_Variable.BaseVariableElement, IComparable<CommonFilterAttribute>,
                                                       IElementRelativePositionItem, IBaseItem, IDataItemWithControlInfo, IFilterAttribute, IVariableInWebForm, IDataItemWithPills
    {
        /// <summary>
        /// Defines local variables used for the generation of the <see cref="MultipleFilterType"/> <see cref="MultipleFilterType.MultipleCombo"/> 
        /// or <see cref="MultipleFilterType.MultipleList"/>
        /// </summary>
        private void DefineVariablesForMultipleFilter(IDictionary<string, string> varDefinitions)
        {
            // One dictionary, with AttCollection set to true, is passed to the three calls below.
            // It makes the selected-items, collection-validation and check-value variables
            // collections of the filter's own type rather than single values.
            Dictionary<string, object> extraProperties = new Dictionary<string, object>
            {
                {"AttCollection", true}
            };
            // All three variables receive the same extraProperties instance, so any change to that
            // dictionary affects each of them.
            AddVariableWithSameTypeAsFilter(varDefinitions, MultipleFilterSelectedItemsCollectionVariable, extraProperties);
            AddVariableWithSameTypeAsFilter(varDefinitions, GetAuxVariableForCollectionValidationVariableName(), extraProperties);
            AddVariableWithSameTypeAsFilter(varDefinitions, CheckControlValueVariableName, extraProperties);

            // The index and report variables have plain numeric and character types that do not
            // follow the filter's type, because they hold a position and serialized text.
            Helper.AddVariable(varDefinitions, MultipleFilterIndexInCollectionVariable, Variables.Basic(MultipleFilterIndexInCollectionVariable, MultipleFilterIndexInCollectionVariable, eDBType.NUMERIC));
            Helper.AddVariable(varDefinitions, MultipleFilterReportJSonCollectionVariable, Variables.Basic(MultipleFilterReportJSonCollectionVariable, MultipleFilterReportJSonCollectionVariable, eDBType.CHARACTER));
            // The description-id variable is typed like the filter but without the collection
            // flag, since it holds one value at a time whose description is looked up.
            AddVariableWithSameTypeAsFilter(varDefinitions, MultipleFilterGetItemDescriptionIdVariable);

            // attBasedOn is read once and reused by every branch below. It may be null, and then
            // each description variable either falls back to the filter's type or is not added.
            Attribute attBasedOn = GetItemDescription();

            // A data provider source takes precedence over the description attribute. If neither
            // applies, MultipleFilterGetItemDescriptionDescVariable is not defined by this method.
            if (GetDataSourceFrom() == ControlDataSourceFrom_Enum.DataProvider)
            {
                AddVariableBasedOnDataProviderDescription(varDefinitions, MultipleFilterGetItemDescriptionDescVariable);
            }
            else if (attBasedOn != null)
            {
                Helper.AddVariable(varDefinitions, MultipleFilterGetItemDescriptionDescVariable, Variables.BasedOnAttribute(MultipleFilterGetItemDescriptionDescVariable, attBasedOn));
            }

            if (GetMultipleFilterType() == MultipleFilterType.MultipleCombo ||
                GetMultipleFilterType() == MultipleFilterType.MultipleCombo)
            {
                // The selected item of a multiple combo is always a VARCHAR carrying the default
                // description, whatever the filter's own type is.
                Helper.AddVariable(varDefinitions, MultipleComboSelectedItemVariable, Variables.Basic(MultipleComboSelectedItemVariable, LanviRa.Utils.Variables.DefaultDescription, eDBType.VARCHAR));

                // Enum-typed filters whose values are not listed in the control info node get an
                // auxiliary variable of the filter's type, used to walk the enum values.
                if (IsEnumDataType() && !HasEnumDefinedInControlInfoNode())
                {
                    AddVariableWithSameTypeAsFilter(varDefinitions, MultipleComboEnumAuxVar);
                }

                // The search variable's type is chosen in order: enum filters get a 20-character
                // string, data-provider sources get the provider's description type, a description
                // attribute supplies its type, and otherwise the filter's own type is used.
                if (ShouldGenerateMultipleComboSearchInList())
                {
                    if (IsEnumDataType())
                    {
                        Helper.AddVariable(varDefinitions, MultipleComboListFilterVariable, Variables.Basic(MultipleComboListFilterVariable, LanviRa.Utils.Variables.DefaultDescription, eDBType.CHARACTER, 20));
                    }
                    else if (GetDataSourceFrom() == ControlDataSourceFrom_Enum.DataProvider)
                    {
                        AddVariableBasedOnDataProviderDescription(varDefinitions, MultipleComboListFilterVariable);
                    }
                    else if (attBasedOn != null)
                    {
                        Helper.AddVariable(varDefinitions, MultipleComboListFilterVariable, Variables.BasedOnAttribute(MultipleComboListFilterVariable, attBasedOn));
                    }
                    else
                    {
                        AddVariableWithSameTypeAsFilter(varDefinitions, MultipleComboListFilterVariable);
                    }
                }
            }
            else if (GetMultipleFilterType() == MultipleFilterType.MultipleList)
            {
                // For a multiple list, the selected value is typed like the filter. The
                // description follows the same data-provider-then-attribute precedence but falls
                // back to the filter's type instead of being omitted.
                AddVariableWithSameTypeAsFilter(varDefinitions, MultipleTagsCollectionSelectedValueVariable);

                if (GetDataSourceFrom() == ControlDataSourceFrom_Enum.DataProvider)
                {
                    AddVariableBasedOnDataProviderDescription(varDefinitions, MultipleTagsCollectionSelectedDescriptionVariable);
                }
                else if (attBasedOn != null)
                {
                    Helper.AddVariable(varDefinitions, MultipleTagsCollectionSelectedDescriptionVariable, Variables.BasedOnAttribute(MultipleTagsCollectionSelectedDescriptionVariable, attBasedOn));
                }
                else
                {
                    AddVariableWithSameTypeAsFilter(varDefinitions, MultipleTagsCollectionSelectedDescriptionVariable);
                }
            }
        }

        private void AddRangeListVariables(IDictionary<string, string> varDefinitions)
        {
            // The range list and its item are defined only for the SELDAZO range selector user
            // control; other range selectors need neither variable.
            if (RangeSelectorControl == RangeSelectorControl_Enum.SELDAZORangeSelectorUserControl)
            {
                // The list is a value/description SDT collection, and its item variable uses the
                // collection's Item type so it can be appended to the list.
                Helper.AddVariable(varDefinitions, GetRangeListVariableName(), Variables.Sdt(GetRangeListVariableName(), "SELDAZOValueDescriptionCollection"));
                Helper.AddVariable(varDefinitions, GetRangeListItemVariableName(), Variables.Sdt(GetRangeListItemVariableName(), "SELDAZOValueDescriptionCollection.Item"));
            }
        }

        /// <summary>
        /// Adds one variable per optional filter row, numbered 1 through rowAmount inclusive. For
        /// example, rowAmount 3 defines rows 1, 2 and 3, while zero or a negative amount adds
        /// nothing. Every row variable gets the filter's own type information.
        /// </summary>
        internal void DefineVariables(IDictionary<string, string> varDefinitions, int rowAmount)
        {
            for (int i = 1; i <= rowAmount; i++)
            {
                Helper.AddVariable(varDefinitions, GetVariableNameForOptionalFilterRow(i), Helper.ItemHelper.DefineVariable(GetVariableNameForOptionalFilterRow(i), Helper.TypeInfo(K2BItemName, TypeInfo, Model)));
            }
        }

        /// <summary>
        /// Determines if the column is the one related to this filter (s)
        /// </summary>
        internal bool IsFilterForColumn(CommonAttribute item)
        {
            // A null column never matches. A match also requires the effective display to be
            // Column and the column's attribute name to equal AssociatedColumn exactly.
            return item != null && GetEffectiveDisplayInValue() == FilterDisplayIn_Enum.Column &&
                item.GetAttributeName() == AssociatedColumn;
        }

        private CommonAttribute GetAssociatedColumnReference()
        {
            // Returns the first grid attribute this filter belongs to, or null when none matches.
            // GetRelatedGrid() must be non-null here, or the chained calls throw.
            return GetRelatedGrid().GetAttributes().GetAttributes().FirstOrDefault(i => IsFilterForColumn(i));
        }

        /// <summary>
        /// A tri-state override read by GetEffectiveDisplayInValue. True forces the configured
        /// DisplayIn, false forces None, and null lets the instance and the grid decide.
        /// </summary>
        public bool? ForceDisplayInPropertyValidity { get; set; }

        public FilterDisplayIn_Enum GetEffectiveDisplayInValue()
        {
            // With the override null, DisplayIn is kept only when there is no instance or the
            // instance generates responsive output, and a related grid with attributes exists. A
            // non-responsive instance, or a missing grid, therefore yields None.
            if (ForceDisplayInPropertyValidity != null && ForceDisplayInPropertyValidity.Value ||
                (ForceDisplayInPropertyValidity == null &&
                (GetIK2BInstance() == null || GetIK2BInstance().IsGeneratingResponsive) && GetRelatedGrid() != null && GetRelatedGrid().GetAttributes() != null))
            {
                return DisplayIn;
            }

            return FilterDisplayIn_Enum.None;
        }

        public bool FilterHasControlInfoValues()
        {
            CommonControlInfo controlInfo = GetControlInfo();

            // True only for an HTMLSelect control whose Values collection exists and holds at
            // least one entry. A null Values or empty Data gives false.
            return controlInfo != null &&
                controlInfo.ControlType == LanviRaControlType_Enum.HTMLSelect &&
                controlInfo.Values != null &&
                controlInfo.Values.Data.Any();
        }

        private bool ShouldGenerateMultipleComboSearchInList()
        {
            // All four conditions must hold: search-in-list is enabled, the filter is a multiple
            // combo or list, the filter container refreshes automatically, and the values do not
            // come from a data provider.
            if (GetMultipleFiltersComboAllowSearchInList())
            {
                if (IsMultipleCombo() || IsMultipleList())
                {
                    if (GetRelatedFilterContainer().HasAutomaticRefresh())
                    {
                        return GetDataSourceFrom() != ControlDataSourceFrom_Enum.DataProvider;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// The name builders below join GetName() with a fixed prefix or suffix. A filter named
        /// Country gives DateRangeFilterMainTable_Country, and generated code refers to the result
        /// by that exact string.
        /// </summary>
        public string GetDateRangeFilterMainTableControlName()
        {
            return "DateRangeFilterMainTable_" + GetName();
        }

        public string GetNumericRangeFilterMainTableControlName()
        {
            return "NumericRangeFilterMainTable_" + GetName();
        }

        public string GetDateRangeVariableName()
        {
            return GetName() + "_DateRange";
        }

        public string GetRangeListVariableName()
        {
            return GetName() + "_RangeList";
        }

        /// <summary>
        /// Returns the same string as GetRangeListVariableName, so the list control and the list
        /// variable share one name.
        /// </summary>
        public string GetRangeFilterListUCControlName()
        {
            return GetName() + "_RangeList";
        }

        public string GetRangeListItemVariableName()
        {
            return GetName() + "_RangeListItem";
        }

        public string GetNumericRangeVariableName()
        {
            return GetName() + "_NumericRange";
        }

        public string GetRangeSetItemVariableName()
        {
            return GetName() + "_RangeSetItem";
        }

        public string GetRangeSetDefinitionVariableName()
        {
            return GetName() + "_RangeSetDefinition";
        }

        public string GetSliderUCControlName()
        {
            return GetName() + "_SliderUC";
        }

        public string GetDateRangePickerUCControlName()
        {
            return GetName() + "_DateRangePicker";
        }

        public string GetSliderMaximumVariableName()
        {
            return GetName() + "_SliderMaximum";
        }

        public string GetSliderMinimumVariableName()
        {
            return GetName() + "_SliderMinimum";
        }

        public string GetSliderStepVariableName()
        {
            return GetName() + "_SliderStep";
        }

        public string GetDateRangeManualDefinitionTableControlName()
        {
            return "DateRangeFilterManualDefinitionTable_" + GetName();
        }

        public string GetNumericRangeFilterManualDefinitionTable()
        {
            return "NumericRangeFilterManualDefinitionTable_" + GetName();
        }

        /// <summary>
        /// Previous-value names append PreviousValueSuffix to the from and to names that
        /// ConditionsHelper derives from the filter name.
        /// </summary>
        public string GetDataRangeFromPreviousVariableName()
        {
            return GetRangeFromVariableName() + PreviousValueSuffix;
        }

        public string GetDataRangeToPreviousVariableName()
        {
            return GetRangeToVariableName() + PreviousValueSuffix;
        }

        public string GetRangeFromVariableName()
        {
            return ConditionsHelper.GetFromVariable(GetName());
        }

        public string GetRangeToVariableName()
        {
            return ConditionsHelper.GetToVariable(GetName());
        }

        public string GetDataProviderItemVariableName()
        {
            return GetName() + "_DataProviderItem";
        }

        public string GetDateRangeSeparatorControlName()
        {
            return "DateRangeSeparator_" + GetName();
        }

        public string GetNumericRangeSeparatorControlName()
        {
            return "NumericRangeSeparator_" + GetName();
        }

        /// <summary>
        /// The quotes and parentheses are part of the returned text, so the filter Country yields
        /// 'E_UpdateDateRange(Country)' ready to be written as an event name.
        /// </summary>
        public string GetUpdateDateRangeEventName()
        {
            return "'E_UpdateDateRange(" + GetName() + ")'";
        }

        public string GetUpdateNumericRangeEventName()
        {
            return "'E_UpdateNumericRange(" + GetName() + ")'";
        }

        public string GetDateRangeReportValueVariableName()
        {
            return GetName() + "_ReportDescription";
        }

        /// <summary>
        /// Multiple and collection filters track their previous state through the selected-items
        /// collection. All other filters use the item name plus PreviousValueSuffix.
        /// </summary>
        internal string PreviousValueVariableName
        {
            get
            {
                if (GetFilterType() == FilterType.Multiple || IsCollection)
                {
                    return MultipleFilterSelectedItemsCollectionVariable + PreviousValueSuffix;
                }

                return K2BItemName + PreviousValueSuffix;
            }
        }

        /// <summary>
        /// Multiple filters produce no text. Date ranges produce a condition comparing both bounds
        /// with their previous values. Every other type returns the text built by
        /// GeneratePreviousValueAssignment.
        /// </summary>
        public string GeneratePreviousValueComparission()
        {
            if (GetFilterType() == FilterType.Multiple)
            {
                return string.Empty;
            }
            else if (GetFilterType() == FilterType.DateRange)
            {
                return "&" + GetRangeFromVariableName() + " = &" + GetDataRangeFromPreviousVariableName() + " and &" + GetRangeToVariableName() + " =&" + GetDataRangeToPreviousVariableName();
            }

            return GeneratePreviousValueAssignment();
        }

        public string GeneratePreviousValueAssignment()
        {
            // Produces empty text for multiple or collection filters and two copy lines, from and
            // to, for date ranges. Any other filter gets the single line
            // &{name}{PreviousValueSuffix} = &{name}.
            if (GetFilterType() == FilterType.Multiple || IsCollection)
            {
                return string.Empty;
            }
            else if (GetFilterType() == FilterType.DateRange)
            {
                return "&" + GetDataRangeFromPreviousVariableName() + " =  &" + GetRangeFromVariableName() + Environment.NewLine +
                       "&" + GetDataRangeToPreviousVariableName() + "  = &" + GetRangeToVariableName() + " ";
            }

            return "&" + PreviousValueVariableName + " = &" + K2BItemName;
        }

        IGetItemHelper GetIGetItemHelper()
        {
            // The as-casts yield null when the element's instance does not implement
            // IGetItemHelper.
            return (this as IK2BInstanceElement).Instance as IGetItemHelper;
        }
        #region IK2BItem

        public override string K2BItemName
        {
            get { return GetName(); }
        }

        public override KBObject K2BBasedOn
        {
            get { return GetBasedOn(); }
        }

        public string Id
        {
            get
            {
                // Id and BaseItemName both derive from GetName() through the Variables helper, so
                // renaming the filter changes both.
                return Variables.VariableId(GetName());
            }
        }

        public string BaseItemName
        {
            get
            {
                return Variables.VariableName(GetName());
            }
        }
        public string BaseItemBasedOn
        {
            get
            {
                // Produces a Kind:Name text. With no based-on object, an attribute named like the
                // filter is looked up in the model, so filter CustomerId gives
                // Attribute:CustomerId, and a missing attribute raises ArgumentException. A Domain
                // or an Attribute gives its own name, and any other object type throws.
                KBObject basedOn = GetBasedOn();

                if (basedOn == null)
                {
                    Attribute attribute = Attribute.Get(GetIK2BInstance().Model, GetName()) ?? throw new ArgumentException(LanviRa.Resources.Messages.NoAttributeNamedAsVariableExistsExceptionMessage);
                    return $"Attribute:{attribute.Name}";
                }
                else if (basedOn is Domain)
                {
                    return $"Domain:{(basedOn as Domain).Name}";
                }
                else if (basedOn is Attribute)
                {
                    return $"Attribute:{(basedOn as Attribute).Name}";
                }

                throw new Exception(LanviRa.Resources.Messages.BasedOnAttributeExceptionMessage);
            }
        }

        #endregion

        #region IComparable

        public int CompareTo(CommonFilterAttribute other)
        {
            // Orders filters by BaseItemName using an invariant-culture comparison. The other
            // filter must not be null, because its BaseItemName is read directly.
            return string.Compare(this.BaseItemName, other.BaseItemName, StringComparison.InvariantCulture);
        }

        #endregion

        #region IBaseItem

        public bool ShouldBeIncludedInForm()
        {
            // Only filters effectively displayed in a grid column stay out of the form; every
            // other display value, including None, is included.
            return GetEffectiveDisplayInValue() != FilterDisplayIn_Enum.Column;
        }

        public string GetDescriptionTheme()
        {
            // The standard class is computed with an empty property dictionary, then merged with
            // the description theme class configured on the filter.
            string standardClass =
                GetIGetItemHelper().GetItemHelper(this as IK2BInstanceElement).StandardDescriptionThemeClass(new Dictionary<string, object>(), this);
            return Helper.MergeProperty<string>(GetDescriptionThemeClass(), standardClass);
        }

        #endregion

        #region Auxiliar Content

        #region Attribute

        public string GetTableContainerControlName()
        {
            return LanviRa.Utils.Constants.ControlPrefix.AttributeContainerTable + GetName();
        }

        public string GetOtherOptionTextblockControlName()
        {
            return "RangeFilterOtherTextblock_" + GetName();
        }

        /// <summary>
        /// The from and to container names share the DateRange prefix and differ only in From and
        /// To.
        /// </summary>
        public string GetRangeFromContainerControlName()
        {
            return "DateRangeFrom_" + GetName();
        }

        public string GetRangeToContainerControlName()
        {
            return "DateRangeTo_" + GetName();
        }

        public string GetLabelControlName()
        {
            return TabularWebFormHelper.GetDescriptionTextBlockControlId(GetName());
        }

        public string GetLeftTextControlName()
        {
            return GetLeftTextControlId(GetName());
        }

        public string GetLeftTextTheme()
        {
            return CommonAttribute.GetLeftTextClasses(GetIGetItemHelper().GetItemHelper(this as IK2BInstanceElement), this);
        }

        public string GetRightTextControlName()
        {
            return GetRightTextControlId(GetName());
        }

        public string GetRightTextTheme()
        {
            return CommonAttribute.GetRightTextClasses(GetIGetItemHelper().GetItemHelper(this as IK2BInstanceElement), this);
        }
        #endregion

        #region Static Methods

        /// <summary>
        /// Gets the id of the right text control.
        /// </summary>
        /// <param name="variableName">The name of the variable.</param>
        private static string GetRightTextControlId(string variableName)
        {
            return variableName + "RightText";
        }

        /// <summary>
        /// Gets the id of the left text control.
        /// </summary>
        /// <param name="variableName">The name of the variable.</param>
        private static string GetLeftTextControlId(string variableName)
        {
            return variableName + "LeftText";
        }
        #endregion

        public string GetContextualHelpImageControlName()
        {
            return "Att_" + GetName() + "_ContextualHelpImage";
        }
        
        /// <summary>
        /// Gets the description that will be displayed in the column sizes variable's grid
        /// </summary>
        public string GetResponsiveSizesDescription(KBModel model)
        {
            // The label shown in the column-sizes grid is the text "Variable: " followed by the
            // filter name.
            return "Variable: " + GetName();
        }

        public bool ForceGenerateSeparateDescription()
        {
            // Collections, multiple filters, slider or manual date and numeric ranges, and the
            // SELDAZO range selector all get a description rendered apart from the control.
            if (IsCollection ||
                GetFilterType() == FilterType.Multiple ||
                (GetFilterType() == FilterType.DateRange && (GetDateRangeType() == DateRangeType_Enum.Slider || this.GetIncludeManualOption())) ||
                RangeSelectorControl == RangeSelectorControl_Enum.SELDAZORangeSelectorUserControl ||
                (GetFilterType() == FilterType.NumericRange && (GetNumericRangeType() == NumericRangeType_Enum.Slider || this.GetNumericRangeIncludeManualOption() || RangeSelectorControl == RangeSelectorControl_Enum.SELDAZORangeSelectorUserControl)))
            {
                return true;
            }

            return false;
        }
        #endregion

        #region IDataItemWithControlInfo

        Jalnora.SELDAZO.Common.Types.LanviRaControlType_Enum IDataItemWithControlInfo.ControlType
        {
            get
            {
                // Falls back to Automatic when the filter has no control info.
                return GetControlInfo()?.ControlType ?? LanviRaControlType_Enum.Automatic;
            }
        }

        string IDataItemWithControlInfo.GetSetValuesSubroutineName()
        {
            return GetSetValuesSubroutineName();
        }


        string IDataItemWithControlInfo.GetControlName()
        {
            // A collection filter's control is bound to the item name, while a scalar filter's
            // control is bound to VariableName.
            return IsCollection ? K2BItemName : VariableName;
        }

        string IDataItemWithControlInfo.GetK2BDynamicComboValuesVariableName()
        {
            return GetK2BDynamicComboValuesVariableName();
        }

        ControlDataSourceFrom_Enum IDataItemWithControlInfo.GetDataSourceFrom()
        {
            return GetDataSourceFrom();
        }

        string IDataItemWithControlInfo.GetK2BDynamicComboCategoryValueVariableName()
        {
            return GetK2BDynamicComboCategoryValueVariableName();
        }

        string IDataItemWithControlInfo.GetK2BDynamicComboValueVariableName()
        {
            return GetK2BDynamicComboValueVariableName();
        }

        DataProvider IDataItemWithControlInfo.GetValuesDataProvider()
        {
            return GetValuesDataProvider();
        }

        string IDataItemWithControlInfo.GetK2BDynamicComboSourceDataProviderItemVariableName()
        {
            // A fixed prefix plus the filter name keeps each filter's data-provider value variable
            // distinct.
            return "SELDAZODynCombo_DPValue_Var_" + GetName();
        }

        string IDataItemWithControlInfo.GetControlInfoItemCategory()
        {
            var ci = GetControlInfo();
            if (ci == null)
            {
                return null;
            }

            // Yields null when there is no control info or no item category attribute is
            // configured.
            return ControlInfoPropertiesHelper.GetItemCategoryAttribute(ci)?.Name;
        }

        bool IDataItemWithControlInfo.GetControlInfoEnableAddItem()
        {
            var ci = GetControlInfo();
            if (ci == null)
            {
                return false;
            }

            // Without control info, adding items is disabled. Otherwise the helper computes the
            // effective setting from the control info.
            return ControlInfoPropertiesHelper.GetEnableAddItemEffectiveValue(ci);
        }

        KBObject IDataItemWithControlInfo.GetControlInfoNewItemComponent()
        {
            // Each ?. short-circuits, so the result is null when control info or its add-item
            // component is absent.
            return GetControlInfo()?.AddItemComponent?.GetKBObject(Model);
        }

        string IDataItemWithControlInfo.GetDomainElementVariableName()
        {
            return GetDomainElementVariableName();
        }

        Domain IDataItemWithControlInfo.GetEnumeratedBasedOnDomain()
        {
            // Only the domain delivered through the out parameter is returned to the caller.
            EDBTypeHelper.IsBasedOnEnumeratedDomain(GetBasedOn() as ITypedObject, out Domain domain);
            return domain;
        }
        #endregion

        #region IFilterAttribute

        string IFilterAttribute.Condition
        {
            get { return GetCondition(); }
        }

        DataProvider IFilterAttribute.GetColorOptionsDefinitionDataprovider()
        {
            // The as DataProvider cast yields null when the referenced object is of another kind.
            return GetControlInfo()?.ColorOptionPickerDataprovider.GetKBObject(Model) as DataProvider;
        }

        string IFilterAttribute.GetColorOptionsDefinitionDataproviderParameters()
        {
            // Returns an empty string rather than null when control info or its parameters are
            // missing.
            return GetControlInfo()?.ColorOptionPickerDataproviderParameters?.ToString() ?? string.Empty;
        }

        public string GetFieldName()
        {
            return VariableName;
        }

        public string GetCollectionItemVariableName()
        {
            return CollectionItemVariableName;
        }

        IBusinessAnalysisView IFilterAttribute.BusinessAnalysisView
        {
            get { return GetRelatedBusinessAnalysisView(); }
        }

        FilterType IFilterAttribute.FilterType
        {
            get { return GetFilterType(); }
        }

        KBObject IVariableInWebForm.BasedOn
        {
            get
            {
                return GetBasedOn();
            }
        }

        public Artech.Genexus.Common.ITypedObject TypedObject
        {
            get { return GetTypeInfo(); }
        }

        bool IVariableInWebForm.Visible
        {
            get
            {
                return GetVisible();
            }
        }

        string IVariableInWebForm.InviteMessage
        {
            get
            {
                return GetInviteMessage();
            }
        }

        string IFilterAttribute.FieldName
        {
            get { return BaseItemName; }
        }

        DateRangeType_Enum IFilterAttribute.DateRangeType
        {
            get { return GetDateRangeType(); }
        }

        NumericRangeType_Enum IFilterAttribute.NumericRangeType
        {
            get { return GetNumericRangeType(); }
        }

        DateRangeManualInputType_Enum IFilterAttribute.DateRangeManualInputType
        {
            get { return GetDateRangeManualInputType(); }
        }

        ManualInputType_Enum IFilterAttribute.NumericRangeManualInputType
        {
            get { return GetNumericRangeManualInputType(); }
        }

        DateTimeFilterGranularity_Enum IFilterAttribute.DateTimeFilterGranularity
        {
            get { return GetDateTimeFilterGranularity(); }
        }

        MultipleFilterType IFilterAttribute.MultipleFilterType
        {
            get { return GetMultipleFilterType(); }
        }

        IControlInfo IVariableInWebForm.ControlInfo
        {
            get
            {
                return GetControlInfo();
            }
        }

        bool IFilterAttribute.MultipleFiltersComboAllowSearchInList
        {
            get { return GetMultipleFiltersComboAllowSearchInList(); }
        }

        bool IVariableInWebForm.Readonly
        {
            get
            {
                return GetReadOnly();
            }
        }

        string IFilterAttribute.GetSELDAZOFilterValuesSDTVariableName()
        {
            // These fixed names, like the multiple-filter item and server date/now names below,
            // are shared by every filter rather than derived from its name.
            return "SELDAZOFilterValuesSDT";
        }

        string IFilterAttribute.GetSELDAZOFilterValuesSDTItem()
        {
            return "SELDAZOFilterValuesSDTItem";
        }

        string IFilterAttribute.GetControlInfoDataProviderItemVariableName()
        {
            return GetDataProviderItemVariableName();
        }

        public string CheckControlValueVariableName
        {
            get { return GetName() + "_CheckControlValue"; }
        }

        string IFilterAttribute.GetMultipleFilterItemVariableName()
        {
            return "MultipleFilterItem";
        }

        string IFilterAttribute.GetMultipleFilterSelectedItemsCollectionVariableName()
        {
            // A collection filter is itself the selected-items collection, so its own name is
            // returned. Scalar multiple filters use the dedicated collection variable.
            return IsCollection ? GetName() : MultipleFilterSelectedItemsCollectionVariable;
        }

        string IFilterAttribute.GetMultipleFilterGetItemDescriptionIdVariableName()
        {
            // A collection filter describes each entry through its collection item variable, while
            // a scalar filter describes its own value.
            return IsCollection ? CollectionItemVariableName : GetName();
        }

        bool IFilterAttribute.DateRangeIncludeManualOption
        {
            get { return GetIncludeManualOption(); }
        }

        KBModel IVariableInWebForm.Model
        {
            get { return GetIK2BInstance().Model; }
        }

        string IFilterAttribute.GetDateRangeManualDefinitionOptionText()
        {
            // This date-range text and the class names below are read per model from the general
            // settings, by the property key given.
            return SELDAZOGeneralSettings.Get(GetIK2BInstance().Model).GetPropertyValue<string>("DateRangeManualDefinitionOptionText");
        }

        string IFilterAttribute.GetServerDateVariableName()
        {
            return "ServerDateVariable";
        }

        string IFilterAttribute.GeterverNowVariableName()
        {
            return "ServerNowVariable";
        }

        string IFilterAttribute.GetDateRangeFilterMainTableClassName()
        {
            return SELDAZOGeneralSettings.Get(GetIK2BInstance().Model).GetPropertyValue<string>("DateRangeFilterMainTableClass");
        }

        string IFilterAttribute.GetDateRangeSeparatorText()
        {
            return SELDAZOGeneralSettings.Get(GetIK2BInstance().Model).GetPropertyValue<string>("DateRangeSeparatorText");
        }

        string IFilterAttribute.GetDateRangeSeparatorClass()
        {
            return SELDAZOGeneralSettings.Get(GetIK2BInstance().Model).GetPropertyValue<string>("DateRangeSeparatorClass");
        }

        string IFilterAttribute.GetDateRangeFilterManualDefinitionTableClass()
        {
            return SELDAZOGeneralSettings.Get(GetIK2BInstance().Model).GetPropertyValue<string>("DateRangeFilterManualDefinitionTableClass");
        }

        bool IFilterAttribute.DisplayFlat
        {
            get { return GetDisplayFlat(); }
        }

        string IVariableInWebForm.Name
        {
            get
            {
                return GetName();
            }
        }

        string IVariableInWebForm.Description
        {
            get
            {
                return GetDescription();
            }
        }

        string IFilterAttribute.NumericRangeEmptyItemText
        {
            get { return GetNumericRangeEmptyItemText(); }
        }

        bool IFilterAttribute.NumericRangeIncludeEmptyItem
        {
            get { return GetNumericRangeIncludeEmptyItem(); }
        }

        string IFilterAttribute.NumericRangeDefaultFrom
        {
            get { return GetNumericRangeDefaultFrom(); }
        }

        string IFilterAttribute.NumericRangeDefaultTo
        {
            get { return GetNumericRangeDefaultTo(); }
        }

        string IFilterAttribute.NumericRangeSliderStep
        {
            get { return GetNumericRangeSliderStep(); }
        }

        string IFilterAttribute.NumericRangeSliderMaximum
        {
            get { return GetNumericRangeSliderMaximum(); }
        }

        string IFilterAttribute.NumericRangeSliderMinimum
        {
            get { return GetNumericRangeSliderMinimum(); }
        }

        DataProvider IFilterAttribute.NumericRangeSetProvider
        {
            get { return GetNumericRangeSetProvider(); }
        }

        bool IFilterAttribute.NumericRangeIncludeManualOption
        {
            get { return GetNumericRangeIncludeManualOption(); }
        }

        bool IFilterAttribute.DateRangeEmptyItem
        {
            get { return GetDateRangeEmptyItem(); }
        }

        string IFilterAttribute.DateRangeEmptyItemText
        {
            get { return GetDateRangeEmptyItemText(); }
        }

        string IFilterAttribute.DateRangeDefaultDateFrom
        {
            get { return GetDateRangeDefaultDateFrom(); }
        }

        string IFilterAttribute.DateRangeDefaultDateTo
        {
            get { return GetDateRangeDefaultDateTo(); }
        }

        bool IFilterAttribute.DatePicker
        {
            get { return GetDatePicker(); }
        }
    
        public string GetAuxVariableForValidationVariableName()
        {
            return GetName() + "_AuxVariableForValidation";
        }

        public string GetAuxVariableForCollectionValidationVariableName()
        {
            return GetName() + "_AuxVariableForCollectionValidation";
        }
        #endregion

        #region IVariableInWebForm

        eDBType IVariableInWebForm.GetEDBType()
        {
            // The based-on object is cast to ITypedObject to read its type. Filters based on
            // anything else yield a null from the cast, so the dereference throws.
            return (GetBasedOn() as ITypedObject).Type;
        }
        #endregion

        #region IDataItemWithPills implementation
        public System.Collections.Generic.IList<IK2BInstanceElement> CellElements
        {
            get
            {
                // The cell elements are computed on first access and cached in m_CellElements.
                // Later reads return the same list even if the container changes.
                if (m_CellElements == null)
                {
                    m_CellElements = TabularWebFormHelper.GetCurrentCell(this, GetElementContainer());
                }
                return m_CellElements;
            }
        }
        #endregion
    }
}
