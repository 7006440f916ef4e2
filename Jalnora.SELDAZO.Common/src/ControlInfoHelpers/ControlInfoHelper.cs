/*
 * Declares two contracts for describing an input control on a data item. IControlInfoProperties is
 * a read-only set of settings: the control type, where its items come from (a data provider with
 * parameters, based-on references, or value lists), filtering and suggest options, empty-item and
 * add-item options, masks and casing, and numeric, switch, phone, editor, hour and date settings.
 * IDataItemWithControlInfo belongs to the item that owns a control. Callers reach the settings
 * through its GetControlInfo and ask the item itself for the names of the variables, subroutines
 * and control it uses. It can also append text to a StringBuilder the caller passes in.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts.WebForm;
using static Artech.Genexus.Common.Properties.ATT;
using Jalnora.SELDAZO.Common.Types;
using Artech.Udm.Framework;
using LanviRa.Resources;
using LanviRa.Utils;


namespace Jalnora.SELDAZO.Common.ControlInfoHelpers
{
    /// <summary>
    /// Every member is a getter or the parameterless GetTypedObject call, so nothing in this
    /// contract lets a consumer change a setting.
    /// </summary>
    public interface IControlInfoProperties
    {
        LanviRaControlType_Enum ControlType { get; }
        int MaxSelectionSize { get; }
        Suggest_Enum Suggest { get; }
        bool NotifyContextChange { get; }
        InputType_Enum InputType { get; }
        /// <summary>
        /// DataSourceFrom uses ControlDataSourceFrom_Enum, whose members fall into a low range (0
        /// to 2) and a high range (400 to 405).
        /// </summary>
        ControlDataSourceFrom_Enum DataSourceFrom { get; }
        KBObjectReference DataProvider { get; }
        ObjectParametersType Parameters { get; }
        /// <summary>
        /// ItemValues through ItemCategory are BasedOnReference values, while the DataProviderItem
        /// members that follow, with matching role names, are plain strings.
        /// </summary>
        BasedOnReference ItemValues { get; }
        BasedOnReference ItemDescriptions { get; }
        BasedOnReference ItemImages { get; }
        BasedOnReference ItemDetails { get; }
        BasedOnReference ItemTrailingText { get; }
        BasedOnReference ItemCategory { get; }
        string DataProviderItemValues { get; }
        string DataProviderItemDescriptions { get; }
        string DataProviderItemImages { get; }
        string DataProviderItemDetails { get; }
        string DataProviderItemTrailingText { get; }
        bool SortDescriptions { get; }
        FilterOperator_Enum FilterOperator { get; }
        bool CaseSensitive { get; }
        /// <summary>
        /// SuggestMaxItems, like MaxSelectionSize, is a plain int; the contract itself enforces no
        /// range, so zero or negative values are not excluded here.
        /// </summary>
        int SuggestMaxItems { get; }
        bool EmptyItem { get; }
        string EmptyItemText { get; }
        string ControlTitle { get; }
        string SwitchCheckedValue { get; }
        string SwitchUncheckedValue { get; }
        string CheckedValue { get; }
        string UncheckValue { get; }
        RadioDirection_Enum RadioDirection { get; }
        /// <summary>
        /// Fully qualified as Jalnora.SELDAZO.Common.Types.ConditionType so it resolves to that
        /// type and not to another type of the same name brought into scope by the using
        /// directives.
        /// </summary>
        Jalnora.SELDAZO.Common.Types.ConditionType Conditions { get; }
        ParseAttributesList InstantiatedAttributes { get; }
        CT_GXTXVAL_type Values { get; }
        string NumericControlTypeMinValue { get; }
        string NumericControlTypeMaxValue { get; }
        string NumericControlTypeStep { get; }
        bool NumericSliderNumberVisible { get; }
        bool NumericSliderNumberReadonly { get; }
        string NoResultsFoundText { get; }
        bool IncludeSearch { get; }
        string SearchFieldInviteMessage { get; }
        bool EnableAddItem { get; }
        string AddItemCaption { get; }
        /// <summary>
        /// AddItemComponent and AddItemParameters pair an object reference with its parameter list,
        /// as DataProvider and Parameters do, and as the image-region and color-picker members
        /// below do.
        /// </summary>
        KBObjectReference AddItemComponent { get; }
        ObjectParametersType AddItemParameters { get; }
        string AddItemComponentTitle { get; }
        /// <summary>
        /// Fully qualified because using System also brings System.Attribute into scope, and a bare
        /// Attribute would be ambiguous.
        /// </summary>
        Artech.Genexus.Common.Objects.Attribute SetAsContextualDefaultForAttribute { get; }
        
        ToggleStyle ToggleStyle { get; }
        string SwitchOn { get; }
        string SwitchOff { get; }
        string Mask { get; }
        bool IsNumericMask { get; }
        CasingValue Casing { get; }
        OutputValue OutputValue { get; }
        DecimalSeparatorInput DecimalSeparatorInput { get; }
        KBObjectReference ImageRegionsDefinitionDataprovider { get; }
        ObjectParametersType ImageRegionsDefinitionDataproviderParameters { get; }
        KBObjectReference ColorOptionPickerDataprovider { get; }
        ObjectParametersType ColorOptionPickerDataproviderParameters { get; }
        /// <summary>
        /// Model and GetTypedObject give consumers the KBModel and the ITypedObject behind these
        /// settings.
        /// </summary>
        KBModel Model { get; }
        ITypedObject GetTypedObject();
        bool FieldIsEditable { get; }
        bool ShowSelectionAsTags { get; }
        int HeaderMaxVisibleItems { get; }
        bool EnableClearSelectionAction { get; }
        string ClearSelectionActionCaption { get; }
        bool EnableSelectAllAction { get; }
        string SelectAllCaption { get; }
        bool NationalMode { get; }
        /// <summary>
        /// The phone, editor, hour and date settings use enums declared under
        /// PropertyDefinitions.ControlInfo, reached here through a partial namespace path.
        /// </summary>
        PropertyDefinitions.ControlInfo.PhoneInputPlaceholderNumberType PlaceholderNumberType { get; }
        PropertyDefinitions.ControlInfo.PhoneInputAutoPlaceholder AutoPlaceholder { get; }
        string FCKEditorWidth { get; }
        string FCKEditorHeight { get; }
        PropertyDefinitions.ControlInfo.FCKEditorToolbarValues FCKEditorToolbar { get; }
        bool FCKEditorToolbarCanCollapse { get; }
        bool FCKEditorToolbarExpanded { get; }
        string MinuteStepExpression { get; }
        string EndHourExpression { get; }
        string StartHourExpression { get; }
        PropertyDefinitions.ControlInfo.HourFormat HourFormat { get; }
        PropertyDefinitions.ControlInfo.DateFieldOrder DateFieldOrder { get; }
        PropertyDefinitions.ControlInfo.FieldControlType FieldControlType { get; }
        PropertyDefinitions.ControlInfo.ShowMonthAs ShowMonthAs { get; }
        string MinuteInviteMessage { get; }
        string HourInviteMessage { get; }
        string YearInviteMessage { get; }
        string MonthInviteMessage { get; }
        string DayInviteMessage { get; }
        string MaximumDateExpression { get; }
        string MinimumDateExpression { get; }
    }

    /// <summary>
    /// GetControlInfo returns the settings object, while the remaining members return names and
    /// lookups that belong to the item itself.
    /// </summary>
    public interface IDataItemWithControlInfo
    {
        IControlInfoProperties GetControlInfo();
        /// <summary>
        /// ControlType here and GetControlInfo().ControlType share one enum type, and
        /// GetDataSourceFrom likewise mirrors DataSourceFrom; nothing in the contract ties the two
        /// together.
        /// </summary>
        LanviRaControlType_Enum ControlType { get; }
        string GetSetValuesSubroutineName();
        bool IsCollection { get; }
        string GetControlName();
        /// <summary>
        /// Writes into the caller's StringBuilder instead of returning a string, so several items
        /// can add to one buffer in turn.
        /// </summary>
        void AppendControlInfoRelatedMethods(StringBuilder sb);
        string GetK2BDynamicComboValuesVariableName();
        ControlDataSourceFrom_Enum GetDataSourceFrom();
        string GetK2BDynamicComboCategoryValueVariableName();
        string GetK2BDynamicComboValueVariableName();
        string GetDomainElementVariableName();
        /// <summary>
        /// GetValuesDataProvider, GetControlInfoNewItemComponent and GetEnumeratedBasedOnDomain
        /// return knowledge base objects; the contract does not say whether they may be null.
        /// </summary>
        DataProvider GetValuesDataProvider();
        string GetK2BDynamicComboSourceDataProviderItemVariableName();
        string GetControlInfoItemCategory();
        bool GetControlInfoEnableAddItem();
        KBObject GetControlInfoNewItemComponent();
        Domain GetEnumeratedBasedOnDomain();
        string GetFieldName();
        string GetCollectionItemVariableName();
        string GetIteratorVariableName();
        string GetMatchCountVariableName();
    }
}
