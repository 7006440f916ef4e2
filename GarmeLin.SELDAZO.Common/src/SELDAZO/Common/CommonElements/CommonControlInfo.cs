/*
 * Holds a control's display and data-source settings, read from the attributes of a pattern
 * instance element, and exposes them through IControlInfo and IControlInfoProperties. Subclasses
 * supply the model, typed object, editability and attribute class, and call
 * LoadPropertiesFromPatternElement to fill the settings. That method reads each setting from
 * element.Attributes through the singleton Instance of a property definition and stores it in a
 * property with a protected setter. IsDynamicControlInfo and IsDynamicControlInfoWithDescription
 * pass the loaded ControlType, Suggest, InputType and DataSourceFrom to helpers, so before loading
 * they see only default values.
 */
using System;

using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Common.Helpers.Structure;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.BL.Framework.Services;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Parts.WebForm;
using Artech.Genexus.Common.Helpers;

using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.ControlInfoHelpers;
using Artech.Packages.Patterns.Objects;

using GarmeLin.SELDAZO.Common.PropertyDefinitions;
using Jalnora.SELDAZO.Common.PropertyDefinitions;

using Attribute = Artech.Genexus.Common.Objects.Attribute;
using ConditionType = Jalnora.SELDAZO.Common.Types.ConditionType;

namespace GarmeLin.SELDAZO.Common.CommonElements
{
    /// <summary>
    /// Abstract base whose settings start at their type defaults (null, false, zero or the zero
    /// enum value) until a subclass calls LoadPropertiesFromPatternElement. Every property declared
    /// here has a protected setter, so subclasses may also overwrite values after loading.
    /// </summary>
    public abstract class CommonControlInfo : IControlInfo,  IControlInfoProperties
    {
        /// <summary>
        /// Each subclass supplies the model. LoadPropertiesFromPatternElement does not use this
        /// property; it resolves the contextual default attribute against element.Instance.Model
        /// instead.
        /// </summary>
        public abstract KBModel Model { get; }
        public abstract ITypedObject GetTypedObject();
        public abstract bool FieldIsEditable { get;  }
        public abstract string GetAttributeClass();

        /// <summary>
        /// Set from ControlTypeProperty during loading. IsControlInfo compares against it by its
        /// integer value, and IsDynamicControlInfo and IsDynamicControlInfoWithDescription pass it
        /// to their helpers.
        /// </summary>
        public LanviRaControlType_Enum ControlType { get; protected set; }
        /// <summary>
        /// Filled from ControlInfoCollectionMaxSelectionSizeProperty, not from a property named
        /// after this member.
        /// </summary>
        public int MaxSelectionSize { get; protected set; }
        public Artech.Genexus.Common.Properties.ATT.Suggest_Enum Suggest { get; protected set; }
        public bool NotifyContextChange { get; protected set; }
        public Artech.Genexus.Common.Properties.ATT.InputType_Enum InputType { get; protected set; }
        public ControlDataSourceFrom_Enum DataSourceFrom { get; protected set; }
        /// <summary>
        /// Read from DatasourceDataProviderProperty. The explicit IControlInfo.ValuesDataProvider
        /// returns this same reference, so both names always agree.
        /// </summary>
        public KBObjectReference DataProvider { get; protected set; }
        /// <summary>
        /// Parameters for DataProvider, read from DatasourceDataproviderParametersProperty.
        /// </summary>
        public ObjectParametersType Parameters { get; protected set; }
        public BasedOnReference ItemValues { get; protected set; }
        public BasedOnReference ItemDescriptions { get; protected set; }
        public BasedOnReference ItemImages { get; protected set; }
        public BasedOnReference ItemDetails { get; protected set; }
        public BasedOnReference ItemTrailingText { get; protected set; }
        public BasedOnReference ItemCategory { get; protected set; }
        /// <summary>
        /// This and the next four strings come from the DataProviderItem/DataproviderItem property
        /// definitions, separately from the BasedOnReference Item* properties above.
        /// </summary>
        public string DataProviderItemValues { get; protected set; }
        public string DataProviderItemDescriptions { get; protected set; }
        public string DataProviderItemImages { get; protected set; }
        public string DataProviderItemDetails { get; protected set; }
        public string DataProviderItemTrailingText { get; protected set; }
        public bool SortDescriptions { get; protected set; }
        public Artech.Genexus.Common.Properties.ATT.FilterOperator_Enum FilterOperator { get; protected set; }
        public bool CaseSensitive { get; protected set; }
        public int SuggestMaxItems { get; protected set; }
        public bool EmptyItem { get; protected set; }
        public string EmptyItemText { get; protected set; }
        public string ControlTitle { get; protected set; }
        public string SwitchCheckedValue { get; protected set; }
        public string SwitchUncheckedValue { get; protected set; }
        public string CheckedValue { get; protected set; }
        /// <summary>
        /// Name kept as UncheckValue; it is filled from UncheckValueProperty, alongside
        /// CheckedValue.
        /// </summary>
        public string UncheckValue { get; protected set; }
        public Artech.Genexus.Common.Properties.ATT.RadioDirection_Enum RadioDirection { get; protected set; }
        public ConditionType Conditions { get; protected set; }
        public ParseAttributesList InstantiatedAttributes { get; protected set; }
        public CT_GXTXVAL_type Values { get; protected set; }
        public string NumericControlTypeMinValue { get; protected set; }
        public string NumericControlTypeMaxValue { get; protected set; }
        public string NumericControlTypeStep { get; protected set; }
        public bool NumericSliderNumberVisible { get; protected set; }
        public bool NumericSliderNumberReadonly { get; protected set; }
        public string NoResultsFoundText { get; protected set; }
        public bool IncludeSearch { get; protected set; }
        public string SearchFieldInviteMessage { get; protected set; }
        public bool EnableAddItem { get; protected set; }
        public string AddItemCaption { get; protected set; }
        public KBObjectReference AddItemComponent { get; protected set; }
        public string AddItemComponentTitle { get; protected set; }
        public ObjectParametersType AddItemParameters { get; protected set; }
        /// <summary>
        /// Null when no attribute is configured or when the configured reference resolves to an
        /// object that is not an Attribute.
        /// </summary>
        public Attribute SetAsContextualDefaultForAttribute { get; protected set; }
        /// <summary>
        /// Set through an explicit cast from ToggleStyleProperty's value. OutputValue, Casing and
        /// DecimalSeparatorInput are read the same way.
        /// </summary>
        public ToggleStyle ToggleStyle { get; protected set; }
        public string SwitchOn { get; protected set; }
        public string SwitchOff { get; protected set; }
        public string Mask { get; protected set; }
        public bool IsNumericMask { get; protected set; }
        public CasingValue Casing { get; protected set; }
        public OutputValue OutputValue { get; protected set; }
        public DecimalSeparatorInput DecimalSeparatorInput { get; protected set; }
        public KBObjectReference ImageRegionsDefinitionDataprovider { get; protected set; }
        public KBObjectReference ColorOptionPickerDataprovider { get; protected set; }
        public ObjectParametersType ImageRegionsDefinitionDataproviderParameters { get; protected set; }
        public ObjectParametersType ColorOptionPickerDataproviderParameters { get; protected set; }
        public bool ShowSelectionAsTags { get; protected set; }
        public int HeaderMaxVisibleItems { get; protected set; }
        public bool EnableClearSelectionAction { get; protected set; }
        public string ClearSelectionActionCaption { get; protected set; }
        public bool EnableSelectAllAction { get; protected set; }
        public string SelectAllCaption { get; protected set; }
        public bool NationalMode { get; protected set; }
        public Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.PhoneInputPlaceholderNumberType PlaceholderNumberType { get; protected set; }
        public Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.PhoneInputAutoPlaceholder AutoPlaceholder { get; protected set; }
        public string FCKEditorWidth { get; protected set; }
        public string FCKEditorHeight { get; protected set; }
        public Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.FCKEditorToolbarValues FCKEditorToolbar { get; protected set; }
        public bool FCKEditorToolbarCanCollapse { get; protected set; }
        public bool FCKEditorToolbarExpanded { get; protected set; }
        /// <summary>
        /// Computed on every access rather than stored, so it reflects the current ControlType,
        /// Suggest and InputType, including changes a subclass makes after loading.
        /// </summary>
        public bool IsDynamicControlInfo
        {
            get
            {
                return Jalnora.SELDAZO.Common.Helpers.Helpers.IsDynamicControlInfo(ControlType, Suggest, InputType);
            }
        }

        #region IControlInfo

        /// <summary>
        /// Always true for every instance of this class and its subclasses, since no branch here
        /// can return false.
        /// </summary>
        bool IControlInfo.HasControlTypeNode => true;

        /// <summary>
        /// Explicit interface member that only forwards to the public DataSourceFrom, so callers
        /// that hold an IControlInfo read the loaded value.
        /// </summary>
        ControlDataSourceFrom_Enum IControlInfo.DataSourceFrom
        {
            get
            {
                return DataSourceFrom;
            }
        }

        /// <summary>
        /// Explicit interface member that maps the interface's ValuesDataProvider name onto
        /// DataProvider.
        /// </summary>
        KBObjectReference IControlInfo.ValuesDataProvider
        {
            get
            {
                return DataProvider;
            }
        }
        #endregion

        /// <summary>
        /// The minute step, hours, and minimum and maximum dates below are kept as unevaluated
        /// strings exactly as read from the element.
        /// </summary>
        public string MinuteStepExpression { get; protected set; }
        public string EndHourExpression { get; protected set; }
        public string StartHourExpression { get; protected set; }
        public Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.HourFormat HourFormat { get; protected set; }
        public Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.DateFieldOrder DateFieldOrder { get; protected set; }
        public Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.FieldControlType FieldControlType { get; protected set; }
        public Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.ShowMonthAs ShowMonthAs { get; protected set; }
        public string MinuteInviteMessage { get; protected set; }
        public string HourInviteMessage { get; protected set; }
        public string YearInviteMessage { get; protected set; }
        public string MonthInviteMessage { get; protected set; }
        public string DayInviteMessage { get; protected set; }
        public string MaximumDateExpression { get; protected set; }
        public string MinimumDateExpression { get; protected set; }
        
        /// <summary>
        /// Unlike IsDynamicControlInfo, this checks DataSourceFrom instead of Suggest, alongside
        /// ControlType and InputType, and it is a method, so its result is worked out again on each
        /// call.
        /// </summary>
        public bool IsDynamicControlInfoWithDescription()
        {
            return ControlInfoDynamicControlsHelper.IsDynamicControlInfoWithDescription(ControlType, DataSourceFrom, InputType);
        }

        /// <summary>
        /// Casts the enum to int and compares. For example, if ControlType's underlying value is 3,
        /// IsControlInfo(3) returns true and IsControlInfo(4) returns false.
        /// </summary>
        public bool IsControlInfo(int ControlType_Value)
        {
            return ControlType_Value == (int)ControlType;
        }
        /// <summary>
        /// Assigns every settable property declared in this class from element.Attributes,
        /// overwriting earlier values, so calling it again with another element fully reloads the
        /// settings. The assignments do not read one another, so their order among themselves does
        /// not matter. Each one depends only on its own property definition's GetValue. The element
        /// must not be null, and element.Instance is needed for the contextual default attribute.
        /// </summary>
        protected void LoadPropertiesFromPatternElement(PatternInstanceElement element)
        {
            #region base props
            // DataSourceFrom tells IControlInfo callers where values come from, and it feeds
            // IsDynamicControlInfoWithDescription.
            DataSourceFrom = DatasourceFromProperty.Instance.GetValue(element.Attributes);
            AddItemCaption = AddItemCaptionProperty.Instance.GetValue(element.Attributes);
            SearchFieldInviteMessage = SearchFieldInviteMessageProperty.Instance.GetValue(element.Attributes);
            NoResultsFoundText = NoResultsFoundTextProperty.Instance.GetValue(element.Attributes);
            IncludeSearch = IncludeSearchProperty.Instance.GetValue(element.Attributes);
            EnableAddItem = EnableAddItemProperty.Instance.GetValue(element.Attributes);
            AddItemComponent = AddItemComponentProperty.Instance.GetValue(element.Attributes);
            AddItemComponentTitle = AddItemComponentTitleProperty.Instance.GetValue(element.Attributes);
            AddItemParameters = AddItemComponentParametersProperty.Instance.GetValue(element.Attributes);
            // The null-conditional call skips resolution when GetValue returns null, and the "as"
            // cast turns a resolved object of another type into null instead of throwing.
            SetAsContextualDefaultForAttribute = SetAsContextualDefaultForCtlProperty.Instance.GetValue(element.Attributes)?.GetKBObject(element.Instance.Model) as Attribute;

            // These six BasedOnReference values are loaded regardless of DataSourceFrom. Choosing
            // between them and the data provider settings is left to consumers.
            ItemValues = ItemValuesProperty.Instance.GetValue(element.Attributes);
            ItemDescriptions =ItemDescriptionsProperty.Instance.GetValue(element.Attributes);
            ItemImages = ItemImagesProperty.Instance.GetValue(element.Attributes);
            ItemDetails = ItemDetailsProperty.Instance.GetValue(element.Attributes);
            ItemTrailingText = ItemTrailingTextProperty.Instance.GetValue(element.Attributes);
            ItemCategory = ItemCategoryProperty.Instance.GetValue(element.Attributes);
            Conditions = ConditionsProperty.Instance.GetValue(element.Attributes);
            // Loaded next to Conditions as a ParseAttributesList; it is stored as read, with no
            // check that its attributes exist in the model.
            InstantiatedAttributes = InstantiatedAttributesProperty.Instance.GetValue(element.Attributes);
            SortDescriptions = SortDescriptionsProperty.Instance.GetValue(element.Attributes);
            // Both DataProvider and its Parameters are stored even when DataSourceFrom points
            // elsewhere.
            DataProvider =  DatasourceDataProviderProperty.Instance.GetValue(element.Attributes);
            Parameters = DatasourceDataproviderParametersProperty.Instance.GetValue(element.Attributes);
            DataProviderItemValues = DataProviderItemValuesProperty.Instance.GetValue(element.Attributes);
            DataProviderItemDescriptions = DataProviderItemDescriptionsProperty.Instance.GetValue(element.Attributes);
            DataProviderItemImages = DataproviderItemImagesProperty.Instance.GetValue(element.Attributes);
            DataProviderItemDetails = DataproviderItemDetailsProperty.Instance.GetValue(element.Attributes);
            DataProviderItemTrailingText = DataproviderItemTrailingTextProperty.Instance.GetValue(element.Attributes);
            // The cast is needed because the result is assigned to this class's ToggleStyle type
            // rather than used as returned.
            ToggleStyle = (ToggleStyle)ToggleStyleProperty.Instance.GetValue(element.Attributes);
            SwitchOn = SwitchOnProperty.Instance.GetValue(element.Attributes);
            SwitchOff = SwitchOffProperty.Instance.GetValue(element.Attributes);
            OutputValue = (OutputValue)OutputValueProperty.Instance.GetValue(element.Attributes);
            Casing = (CasingValue)CasingProperty.Instance.GetValue(element.Attributes);
            // IsNumericMask and Mask are read independently, so a numeric flag can be stored
            // alongside an empty or null mask.
            IsNumericMask = IsNumericMaskProperty.Instance.GetValue(element.Attributes);
            Mask = MaskProperty.Instance.GetValue(element.Attributes);
            // Cast like ToggleStyle, OutputValue and Casing, with the same dependence on the
            // returned value converting to the target type.
            DecimalSeparatorInput = (DecimalSeparatorInput)DecimalSeparatorInputProperty.Instance.GetValue(element.Attributes);
            // Each of the image regions and color picker data providers is paired with its own
            // parameter list, loaded in the lines that follow.
            ImageRegionsDefinitionDataprovider =  ImageRegionsDefinitionDataproviderProperty.Instance.GetValue(element.Attributes);
            ImageRegionsDefinitionDataproviderParameters = ImageRegionsDefinitionDataproviderParametersProperty.Instance.GetValue(element.Attributes);
            ColorOptionPickerDataprovider = ColorOptionPickerDataproviderProperty.Instance.GetValue(element.Attributes);
            ColorOptionPickerDataproviderParameters = ColorOptionPickerDataproviderParametersProperty.Instance.GetValue(element.Attributes);

            // Step, minimum and maximum are kept as strings, so no numeric parsing or range check
            // happens here; a minimum above the maximum is stored unchanged.
            NumericControlTypeStep = NumericControlTypeStepProperty.Instance.GetValue(element.Attributes);
            NumericControlTypeMinValue = NumericControlTypeMinProperty.Instance.GetValue(element.Attributes);
            NumericControlTypeMaxValue = NumericControlTypeMaxProperty.Instance.GetValue(element.Attributes);
            // These two flags are loaded independently, so a number can be stored as both hidden
            // and read-only.
            NumericSliderNumberReadonly = NumericSliderNumberReadonlyProperty.Instance.GetValue(element.Attributes);
            NumericSliderNumberVisible = NumericSliderNumberVisibleProperty.Instance.GetValue(element.Attributes);
            #endregion

            #region LanviRa ControlInfo
            // ControlType, Suggest and InputType together decide IsDynamicControlInfo. Loading
            // them here means that property reflects this element from now on.
            ControlType = ControlTypeProperty.Instance.GetValue(element.Attributes);
            Suggest = SuggestProperty.Instance.GetValue(element.Attributes);
            NotifyContextChange = NotifyContextChangeProperty.Instance.GetValue(element.Attributes);
            InputType = InputTypeProperty.Instance.GetValue(element.Attributes);
             
            // Filter operator and case sensitivity are stored whatever Suggest was set to above.
            FilterOperator = FilterOperatorProperty.Instance.GetValue(element.Attributes);
            CaseSensitive = CaseSensitiveProperty.Instance.GetValue(element.Attributes);
             
            // Stored as read, with no clamping, so zero or a negative value passes through
            // unchanged.
            SuggestMaxItems = SuggestMaxItemsProperty.Instance.GetValue(element.Attributes);
             
            // EmptyItemText is loaded even when EmptyItem is false.
            EmptyItem = EmptyItemProperty.Instance.GetValue(element.Attributes);
            EmptyItemText = EmptyItemTextProperty.Instance.GetValue(element.Attributes);
             
            // The definitions from here on are named with the full Jalnora ControlInfo namespace,
            // which picks them explicitly over the two imported PropertyDefinitions namespaces.
            ControlTitle = Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.ControlTitleProperty.Instance.GetValue(element.Attributes);
            CheckedValue = Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.CheckedValueProperty.Instance.GetValue(element.Attributes);
            UncheckValue = Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.UncheckValueProperty.Instance.GetValue(element.Attributes);
            // The switch checked and unchecked values are kept separate from CheckedValue and
            // UncheckValue and from SwitchOn and SwitchOff, so all three pairs can differ.
            SwitchCheckedValue = Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.SwitchCheckedValueProperty.Instance.GetValue(element.Attributes);
            SwitchUncheckedValue = Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.SwitchUncheckedValueProperty.Instance.GetValue(element.Attributes);
             
            RadioDirection = Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.RadioDirectionProperty.Instance.GetValue(element.Attributes);
            
             
            // The fixed list of values comes from ControlInfoValuesProperty as a CT_GXTXVAL_type,
            // separately from the item and data provider sources.
            Values = ControlInfoValuesProperty.Instance.GetValue(element.Attributes);

             
            // The tag display, visible header count and maximum selection size are stored as read,
            // and no limit on the counts is enforced here.
            ShowSelectionAsTags =  ShowSelectionAsTagsProperty.Instance.GetValue(element.Attributes);
            HeaderMaxVisibleItems  =  HeaderMaxVisibleItemsProperty.Instance.GetValue(element.Attributes);
            MaxSelectionSize =  ControlInfoCollectionMaxSelectionSizeProperty.Instance.GetValue(element.Attributes);
             
            // Each action flag is loaded with its caption, and a caption is stored even when its
            // action is disabled.
            EnableClearSelectionAction = EnableClearSelectionActionProperty.Instance.GetValue(element.Attributes);
            ClearSelectionActionCaption = ClearSelectionActionCaptionProperty.Instance.GetValue(element.Attributes);
            EnableSelectAllAction =  EnableSelectAllActionProperty.Instance.GetValue(element.Attributes);
            SelectAllCaption = SelectAllCaptionProperty.Instance.GetValue(element.Attributes);

            // National mode and the two placeholder settings are loaded together, and no
            // combination of them is checked here.
            NationalMode = NationalModeProperty.Instance.GetValue(element.Attributes);
            PlaceholderNumberType = PlaceholderNumberTypeProperty.Instance.GetValue(element.Attributes);
            AutoPlaceholder = AutoPlaceholderProperty.Instance.GetValue(element.Attributes);
             
            // Width and height stay strings, so any unit or format in the attribute is kept
            // unchanged.
            FCKEditorWidth = FCKEditorWidthProperty.Instance.GetValue(element.Attributes);
            FCKEditorHeight = FCKEditorHeightProperty.Instance.GetValue(element.Attributes);
            FCKEditorToolbar = FCKEditorToolbarProperty.Instance.GetValue(element.Attributes);
            FCKEditorToolbarCanCollapse = FCKEditorToolbarCanCollapseProperty.Instance.GetValue(element.Attributes);
            FCKEditorToolbarExpanded = FCKEditorToolbarExpandedProperty.Instance.GetValue(element.Attributes);

            // The minute step, end hour and start hour are stored as expressions, so an end before
            // the start is not detected here.
            MinuteStepExpression = MinuteStepProperty.Instance.GetValue(element.Attributes);
            EndHourExpression = EndHourProperty.Instance.GetValue(element.Attributes);
            StartHourExpression = StartHourProperty.Instance.GetValue(element.Attributes);
        
            // HourFormat comes from the imported HourFormatProperty. The date field settings that
            // follow use fully qualified names.
            HourFormat = HourFormatProperty.Instance.GetValue(element.Attributes);
            DateFieldOrder = Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.DateFieldOrderProperty.Instance.GetValue(element.Attributes);
            FieldControlType = Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.FieldControlTypeProperty.Instance.GetValue(element.Attributes);
            ShowMonthAs = Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.ShowMonthAsProperty.Instance.GetValue(element.Attributes);
            // The five invite messages are loaded one per date and time part, each from its own
            // property definition.
            MinuteInviteMessage = MinuteInviteMessageProperty.Instance.GetValue(element.Attributes);
            HourInviteMessage = HourInviteMessageProperty.Instance.GetValue(element.Attributes);            
            YearInviteMessage = Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.YearInviteMessageProperty.Instance.GetValue(element.Attributes);
            MonthInviteMessage = Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.MonthInviteMessageProperty.Instance.GetValue(element.Attributes);
            DayInviteMessage = Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.DayInviteMessageProperty.Instance.GetValue(element.Attributes);
            // The date bounds are stored as expressions without evaluation, so no check keeps the
            // minimum at or below the maximum.
            MaximumDateExpression = Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.MaximumDateExpressionProperty.Instance.GetValue(element.Attributes);
            MinimumDateExpression = Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.MinimumDateExpressionProperty.Instance.GetValue(element.Attributes);
            #endregion
        }

    }
}
