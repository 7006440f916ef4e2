/*
 * Holds the settings of one input control in a web form designer: what kind of control it is,
 * where its list items come from, and many per-control options. Each property reads or writes a
 * value in the node's `Attributes` bag through a singleton property definition.
 * `InternalValidateData` reads those values together with the parent node, the form's root node
 * and the model, and adds a positioned error for each rule that fails. `FieldIsEditable` and
 * `GetTypedObject` take their answers from the kind of parent node, that is, attribute, variable
 * or SDT variable.
 */
using System;
using System.Linq;

using Artech.Architecture.Common.Diagnostics;
using Artech.Architecture.Common.Services;
using Artech.Common.Diagnostics;
using Artech.Common.Framework.Commands;
using Artech.Common.Helpers.Errors;
using Artech.Common.Helpers.Structure;
using Artech.Common.Properties;
using Artech.Udm.Framework;
using Artech.Architecture.Common.Objects;
using Artech.Common;
using Artech.Common.Location;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Parts.WebForm;
using Artech.Genexus.Common.Properties.ATT;
using Artech.Genexus.Common.Types;
using Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo;
using LanviRa.Resources;
using LanviRa.Utils;
using LanviRa.Utils.PropertiesDefinition;
using Jalnora.SELDAZO.Common.ControlInfoHelpers;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.Common.PropObjs;
using Jalnora.SELDAZO.Common.Interfaces;

using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;

using PELRETEC = Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Jalnora.SELDAZO.Common.Helpers.ControlInfoToXmlWriterHelper;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    /// <summary>
    /// Designer node whose caption and image both come from `ControlType`, with the internal name
    /// hidden. Properties carrying `NodePropertyDefinition` name their definition class explicitly.
    /// The others are plain accessors over the same `Attributes` storage.
    /// </summary>
    [NodeDefinition("ControlInfo", false, "ControlInfo", ImageProperties = "ControlType", CaptionProperties = "ControlType", InternalNameVisible = false)]
    public class ControlInfoNode : BaseDesignerNode, IGetTypedObject, IControlInfoProperties
    {
        #region Properties
        /// <summary>
        /// The caption is a description of the current control type taken from the Common
        /// `ControlTypeProperty`. Changing `ControlType` therefore changes the caption shown for
        /// the node.
        /// </summary>
        public override string InternalCaption
        {
            get { return Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.ControlTypeProperty.GetControlTypeDescription(this.ControlType); }
        }

        /// <summary>
        /// The `PELRETEC` alias selects the WebPanelBuilderGen `ControlTypeProperty` for storage,
        /// while the caption and validation helpers use the Common one. Almost every rule in
        /// `InternalValidateData` branches on this value.
        /// </summary>
        public LanviRaControlType_Enum ControlType
        {
            get { return PELRETEC.ControlTypeProperty.Instance.GetValue(((BaseDesignerNode)this).Attributes); }
            set { PELRETEC.ControlTypeProperty.Instance.SetValue(((BaseDesignerNode)this).Attributes, value); }
        }

        /// <summary>
        /// Used together with `ControlType` in `Helpers.HasItemDescriptions`, which decides whether
        /// the data provider checks run at all.
        /// </summary>
        public InputType_Enum InputType
        {
            get { return InputTypeProperty.Instance.GetValue(((BaseDesignerNode)this).Attributes); }
            set { InputTypeProperty.Instance.SetValue(((BaseDesignerNode)this).Attributes, value); }
        }
        
        /// <summary>
        /// Only the `DataProvider` value makes validation inspect `DataProvider` and the
        /// `DataProviderItem*` field names. Other values leave those settings unchecked here.
        /// </summary>
        public ControlDataSourceFrom_Enum DataSourceFrom
        {
            get { return DatasourceFromProperty.Instance.GetValue(((BaseDesignerNode)this).Attributes); }
            set { DatasourceFromProperty.Instance.SetValue(((BaseDesignerNode)this).Attributes, value); }
        }

        /// <summary>
        /// Reference to the data provider that feeds the item list. Validation resolves it against
        /// `FormDesignerPart.Model` and expects a `DataProvider` whose `OutputSDT` property names a
        /// collection SDT.
        /// </summary>
        [NodePropertyDefinition(Definition = typeof(DatasourceDataProviderProperty))]
        public KBObjectReference DataProvider
        {
            get { return DatasourceDataProviderProperty.Instance.GetValue(((BaseDesignerNode)this).Attributes); }
            set { DatasourceDataProviderProperty.Instance.SetValue(((BaseDesignerNode)this).Attributes, value); }
        }
        
        /// <summary>
        /// Parameters passed to `DataProvider`. They are stored only; `InternalValidateData` does
        /// not check them.
        /// </summary>
        [NodePropertyDefinition(Definition = typeof(DatasourceDataproviderParametersProperty))]
        public ObjectParametersType Parameters
        {
            get { return DatasourceDataproviderParametersProperty.Instance.GetValue(((BaseDesignerNode)this).Attributes); }
            set { DatasourceDataproviderParametersProperty.Instance.SetValue(((BaseDesignerNode)this).Attributes, value); }
        }
        
        /// <summary>
        /// Item sources held as `BasedOnReference` values. `InternalValidateData` does not read any
        /// of these six properties, so they are stored without checks in this class.
        /// </summary>
        public BasedOnReference ItemValues
        {
            get { return ItemValuesProperty.Instance.GetValue(((BaseDesignerNode)this).Attributes); }
            set { ItemValuesProperty.Instance.SetValue(((BaseDesignerNode)this).Attributes, value); }
        }

        [NodePropertyDefinition(Definition = typeof(ItemDescriptionsProperty))]
        public BasedOnReference ItemDescriptions
        {
            get { return ItemDescriptionsProperty.Instance.GetValue(((BaseDesignerNode)this).Attributes); }
            set { ItemDescriptionsProperty.Instance.SetValue(((BaseDesignerNode)this).Attributes, value); }
        }

        [NodePropertyDefinition(Definition = typeof(ItemImagesProperty))]
        public BasedOnReference ItemImages
        {
            get { return ItemImagesProperty.Instance.GetValue(((BaseDesignerNode)this).Attributes); }
            set { ItemImagesProperty.Instance.SetValue(((BaseDesignerNode)this).Attributes, value); }
        }

        [NodePropertyDefinition(Definition = typeof(ItemDetailsProperty))]
        public BasedOnReference ItemDetails
        {
            get { return ItemDetailsProperty.Instance.GetValue(((BaseDesignerNode)this).Attributes); }
            set { ItemDetailsProperty.Instance.SetValue(((BaseDesignerNode)this).Attributes, value); }
        }

        [NodePropertyDefinition(Definition = typeof(ItemTrailingTextProperty))]
        public BasedOnReference ItemTrailingText
        {
            get { return ItemTrailingTextProperty.Instance.GetValue(((BaseDesignerNode)this).Attributes); }
            set { ItemTrailingTextProperty.Instance.SetValue(((BaseDesignerNode)this).Attributes, value); }
        }

        [NodePropertyDefinition(Definition = typeof(ItemCategoryProperty))]
        public BasedOnReference ItemCategory
        {
            get { return ItemCategoryProperty.Instance.GetValue(((BaseDesignerNode)this).Attributes); }
            set { ItemCategoryProperty.Instance.SetValue(((BaseDesignerNode)this).Attributes, value); }
        }

        /// <summary>
        /// Names of fields in the data provider's output SDT that supply each part of an item.
        /// Validation matches them case-insensitively against the direct children of the SDT's root
        /// level only. Values and descriptions are required, while images, details and trailing
        /// text may be left empty.
        /// </summary>
        public string DataProviderItemValues
        {
            get { return DataProviderItemValuesProperty.Instance.GetValue(((BaseDesignerNode)this).Attributes); }
            set { DataProviderItemValuesProperty.Instance.SetValue(((BaseDesignerNode)this).Attributes, value); }
        }

        [NodePropertyDefinition(Definition = typeof(DataProviderItemDescriptionsProperty))]
        public string DataProviderItemDescriptions
        {
            get { return DataProviderItemDescriptionsProperty.Instance.GetValue(((BaseDesignerNode)this).Attributes); }
            set { DataProviderItemDescriptionsProperty.Instance.SetValue(((BaseDesignerNode)this).Attributes, value); }
        }

        [NodePropertyDefinition(Definition = typeof(DataproviderItemImagesProperty))]
        public string DataProviderItemImages
        {
            get { return DataproviderItemImagesProperty.Instance.GetValue(((BaseDesignerNode)this).Attributes); }
            set { DataproviderItemImagesProperty.Instance.SetValue(((BaseDesignerNode)this).Attributes, value); }
        }

        [NodePropertyDefinition(Definition = typeof(DataproviderItemDetailsProperty))]
        public string DataProviderItemDetails
        {
            get { return DataproviderItemDetailsProperty.Instance.GetValue(((BaseDesignerNode)this).Attributes); }
            set { DataproviderItemDetailsProperty.Instance.SetValue(((BaseDesignerNode)this).Attributes, value); }
        }

        [NodePropertyDefinition(Definition = typeof(DataproviderItemTrailingTextProperty))]
        public string DataProviderItemTrailingText
        {
            get { return DataproviderItemTrailingTextProperty.Instance.GetValue(((BaseDesignerNode)this).Attributes); }
            set { DataproviderItemTrailingTextProperty.Instance.SetValue(((BaseDesignerNode)this).Attributes, value); }
        }

        /// <summary>
        /// The following list and search options are stored only. No method in this class reads
        /// `SortDescriptions`, `FilterOperator`, `CaseSensitive`, `SuggestMaxItems` or the
        /// empty-item settings.
        /// </summary>
        public bool SortDescriptions
        {
            get { return SortDescriptionsProperty.Instance.GetValue(((BaseDesignerNode)this).Attributes); }
            set { SortDescriptionsProperty.Instance.SetValue(((BaseDesignerNode)this).Attributes, value); }
        }

        public FilterOperator_Enum FilterOperator
        {
            get { return FilterOperatorProperty.Instance.GetValue(((BaseDesignerNode)this).Attributes); }
            set { FilterOperatorProperty.Instance.SetValue(((BaseDesignerNode)this).Attributes, value); }
        }

        public bool CaseSensitive
        {
            get { return CaseSensitiveProperty.Instance.GetValue(((BaseDesignerNode)this).Attributes); }
            set { CaseSensitiveProperty.Instance.SetValue(((BaseDesignerNode)this).Attributes, value); }
        }

        public int SuggestMaxItems
        {
            get { return SuggestMaxItemsProperty.Instance.GetValue(((BaseDesignerNode)this).Attributes); }
            set { SuggestMaxItemsProperty.Instance.SetValue(((BaseDesignerNode)this).Attributes, value); }
        }

        public bool EmptyItem
        {
            get { return EmptyItemProperty.Instance.GetValue(((BaseDesignerNode)this).Attributes); }
            set { EmptyItemProperty.Instance.SetValue(((BaseDesignerNode)this).Attributes, value); }
        }

        public string EmptyItemText
        {
            get { return EmptyItemTextProperty.Instance.GetValue(((BaseDesignerNode)this).Attributes); }
            set { EmptyItemTextProperty.Instance.SetValue(((BaseDesignerNode)this).Attributes, value); }
        }

        [NodePropertyDefinition(Definition = typeof(ControlTitleProperty))]
        public string ControlTitle
        {
            get { return ControlTitleProperty.Instance.GetValue(((BaseDesignerNode)this).Attributes); }
            set { ControlTitleProperty.Instance.SetValue(((BaseDesignerNode)this).Attributes, value); }
        }

        [NodePropertyDefinition(Definition = typeof(SwitchCheckedValueProperty))]
        public string SwitchCheckedValue
        {
            get { return SwitchCheckedValueProperty.Instance.GetValue(((BaseDesignerNode)this).Attributes); }
            set { SwitchCheckedValueProperty.Instance.SetValue(((BaseDesignerNode)this).Attributes, value); }
        }

        [NodePropertyDefinition(Definition = typeof(SwitchUncheckedValueProperty))]
        public string SwitchUncheckedValue
        {
            get { return SwitchUncheckedValueProperty.Instance.GetValue(((BaseDesignerNode)this).Attributes); }
            set { SwitchUncheckedValueProperty.Instance.SetValue(((BaseDesignerNode)this).Attributes, value); }
        }

        [NodePropertyDefinition(Definition = typeof(CheckedValueProperty))]
        public string CheckedValue
        {
            get { return CheckedValueProperty.Instance.GetValue(((BaseDesignerNode)this).Attributes); }
            set { CheckedValueProperty.Instance.SetValue(((BaseDesignerNode)this).Attributes, value); }
        }

        [NodePropertyDefinition(Definition = typeof(UncheckValueProperty))]
        public string UncheckValue
        {
            get { return UncheckValueProperty.Instance.GetValue(((BaseDesignerNode)this).Attributes); }
            set { UncheckValueProperty.Instance.SetValue(((BaseDesignerNode)this).Attributes, value); }
        }

        [NodePropertyDefinition(Definition = typeof(RadioDirectionProperty))]
        public RadioDirection_Enum RadioDirection
        {
            get { return RadioDirectionProperty.Instance.GetValue(((BaseDesignerNode)this).Attributes); }
            set { RadioDirectionProperty.Instance.SetValue(((BaseDesignerNode)this).Attributes, value); }
        }

        /// <summary>
        /// Conditions and instantiated attributes go through the same `Attributes` storage, and
        /// validation here does not inspect either of them.
        /// </summary>
        public ConditionType Conditions
        {
            get { return ConditionsProperty.Instance.GetValue(((BaseDesignerNode)this).Attributes); }
            set { ConditionsProperty.Instance.SetValue(((BaseDesignerNode)this).Attributes, value); }
        }

        [NodePropertyDefinition(Definition = typeof(InstantiatedAttributesProperty))]
        public ParseAttributesList InstantiatedAttributes
        {
            get { return InstantiatedAttributesProperty.Instance.GetValue(((BaseDesignerNode)this).Attributes); }
            set { InstantiatedAttributesProperty.Instance.SetValue(((BaseDesignerNode)this).Attributes, value); }
        }

        public CT_GXTXVAL_type Values
        {
            get { return ControlInfoValuesProperty.Instance.GetValue(((BaseDesignerNode)this).Attributes); }
            set { ControlInfoValuesProperty.Instance.SetValue(((BaseDesignerNode)this).Attributes, value); }
        }

        /// <summary>
        /// Min, max and step are stored as strings. Stepper validation only requires that each is
        /// non-empty and does not parse or compare them, so a value such as "abc" or a min above
        /// max passes this check.
        /// </summary>
        public string NumericControlTypeMinValue
        {
            get { return NumericControlTypeMinProperty.Instance.GetValue(((BaseDesignerNode)this).Attributes); }
            set { NumericControlTypeMinProperty.Instance.SetValue(((BaseDesignerNode)this).Attributes, value); }
        }

        public string NumericControlTypeMaxValue
        {
            get { return NumericControlTypeMaxProperty.Instance.GetValue(((BaseDesignerNode)this).Attributes); }
            set { NumericControlTypeMaxProperty.Instance.SetValue(((BaseDesignerNode)this).Attributes, value); }
        }

        public string NumericControlTypeStep
        {
            get { return NumericControlTypeStepProperty.Instance.GetValue(((BaseDesignerNode)this).Attributes); }
            set { NumericControlTypeStepProperty.Instance.SetValue(((BaseDesignerNode)this).Attributes, value); }
        }

        [NodePropertyDefinition(Definition = typeof(NumericSliderNumberVisibleProperty))]
        public bool NumericSliderNumberVisible
        {
            get { return NumericSliderNumberVisibleProperty.Instance.GetValue(((BaseDesignerNode)this).Attributes); }
            set { NumericSliderNumberVisibleProperty.Instance.SetValue(((BaseDesignerNode)this).Attributes, value); }
        }

        [NodePropertyDefinition(Definition = typeof(NumericSliderNumberReadonlyProperty))]
        public bool NumericSliderNumberReadonly
        {
            get { return NumericSliderNumberReadonlyProperty.Instance.GetValue(((BaseDesignerNode)this).Attributes); }
            set { NumericSliderNumberReadonlyProperty.Instance.SetValue(((BaseDesignerNode)this).Attributes, value); }
        }

        [NodePropertyDefinition(Definition = typeof(NoResultsFoundTextProperty))]
        public string NoResultsFoundText
        {
            get { return NoResultsFoundTextProperty.Instance.GetValue(((BaseDesignerNode)this).Attributes); }
            set { NoResultsFoundTextProperty.Instance.SetValue(((BaseDesignerNode)this).Attributes, value); }
        }

        [NodePropertyDefinition(Definition = typeof(IncludeSearchProperty))]
        public bool IncludeSearch
        {
            get { return IncludeSearchProperty.Instance.GetValue(((BaseDesignerNode)this).Attributes); }
            set { IncludeSearchProperty.Instance.SetValue(((BaseDesignerNode)this).Attributes, value); }
        }

        [NodePropertyDefinition(Definition = typeof(SearchFieldInviteMessageProperty))]
        public string SearchFieldInviteMessage
        {
            get { return SearchFieldInviteMessageProperty.Instance.GetValue(((BaseDesignerNode)this).Attributes); }
            set { SearchFieldInviteMessageProperty.Instance.SetValue(((BaseDesignerNode)this).Attributes, value); }
        }

        /// <summary>
        /// Add-item settings. Validation and `HasAddItemEnabled` do not read `EnableAddItem`
        /// directly. They ask `ControlInfoPropertiesHelper.GetEnableAddItemEffectiveValue`, and
        /// when that returns true for a DynamicCombo, MultipleSelectionDynamicCombo or Suggest
        /// control, `AddItemComponent` must not be null.
        /// </summary>
        public bool EnableAddItem
        {
            get { return EnableAddItemProperty.Instance.GetValue(((BaseDesignerNode)this).Attributes); }
            set { EnableAddItemProperty.Instance.SetValue(((BaseDesignerNode)this).Attributes, value); }
        }

        public string AddItemCaption
        {
            get { return AddItemCaptionProperty.Instance.GetValue(((BaseDesignerNode)this).Attributes); }
            set { AddItemCaptionProperty.Instance.SetValue(((BaseDesignerNode)this).Attributes, value); }
        }

        public KBObjectReference AddItemComponent
        {
            get { return AddItemComponentProperty.Instance.GetValue(((BaseDesignerNode)this).Attributes); }
            set { AddItemComponentProperty.Instance.SetValue(((BaseDesignerNode)this).Attributes, value); }
        }

        public ObjectParametersType AddItemParameters
        {
            get { return AddItemComponentParametersProperty.Instance.GetValue(((BaseDesignerNode)this).Attributes); }
            set { AddItemComponentParametersProperty.Instance.SetValue(((BaseDesignerNode)this).Attributes, value); }
        }

        public string AddItemComponentTitle
        {
            get { return AddItemComponentTitleProperty.Instance.GetValue(((BaseDesignerNode)this).Attributes); }
            set { AddItemComponentTitleProperty.Instance.SetValue(((BaseDesignerNode)this).Attributes, value); }
        }

        /// <summary>
        /// Reference stored through `SetAsContextualDefaultForCtlProperty`. When it is set,
        /// validation resolves it through `SetAsContextualDefaultForAttribute` and checks it
        /// against the related transaction.
        /// </summary>
        [NodePropertyDefinition(Definition = typeof(SetAsContextualDefaultForCtlProperty))]
        public KBObjectReference SetAsContextualDefaultFor
        {
            get { return SetAsContextualDefaultForCtlProperty.Instance.GetValue(((BaseDesignerNode)this).Attributes); }
            set { SetAsContextualDefaultForCtlProperty.Instance.SetValue(((BaseDesignerNode)this).Attributes, value); }
        }

        /// <summary>
        /// Resolves `SetAsContextualDefaultFor` to a knowledge base attribute in the form's model.
        /// The result is null when the reference is unset or when it resolves to an object that is
        /// not an `Attribute`.
        /// </summary>
        public Jalnora.Genexus.Common.Objects.Attribute SetAsContextualDefaultForAttribute
        {
            get
            {
                return SetAsContextualDefaultFor?.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
            }
        }

        public bool ShowSelectionAsTags
        {
            get { return ShowSelectionAsTagsProperty.Instance.GetValue(((BaseDesignerNode)this).Attributes); }
            set { ShowSelectionAsTagsProperty.Instance.SetValue(((BaseDesignerNode)this).Attributes, value); }
        }

        public int HeaderMaxVisibleItems
        {
            get { return HeaderMaxVisibleItemsProperty.Instance.GetValue(((BaseDesignerNode)this).Attributes); }
            set { HeaderMaxVisibleItemsProperty.Instance.SetValue(((BaseDesignerNode)this).Attributes, value); }
        }

        [NodePropertyDefinition(Definition = typeof(ToggleStyleProperty))]
        public ToggleStyle ToggleStyle
        {
            get { return ToggleStyleProperty.Instance.GetValue(((BaseDesignerNode)this).Attributes); }
            set { ToggleStyleProperty.Instance.SetValue(((BaseDesignerNode)this).Attributes, value); }
        }

        [NodePropertyDefinition(Definition = typeof(SwitchOnProperty))]
        public string SwitchOn
        {
            get { return SwitchOnProperty.Instance.GetValue(((BaseDesignerNode)this).Attributes); }
            set { SwitchOnProperty.Instance.SetValue(((BaseDesignerNode)this).Attributes, value); }
        }

        [NodePropertyDefinition(Definition = typeof(SwitchOffProperty))]
        public string SwitchOff
        {
            get { return SwitchOffProperty.Instance.GetValue(((BaseDesignerNode)this).Attributes); }
            set { SwitchOffProperty.Instance.SetValue(((BaseDesignerNode)this).Attributes, value); }
        }

        [NodePropertyDefinition(Definition = typeof(MaskProperty))]
        public string Mask
        {
            get { return MaskProperty.Instance.GetValue(((BaseDesignerNode)this).Attributes); }
            set { MaskProperty.Instance.SetValue(((BaseDesignerNode)this).Attributes, value); }
        }

        [NodePropertyDefinition(Definition = typeof(IsNumericMaskProperty))]
        public bool IsNumericMask
        {
            get { return IsNumericMaskProperty.Instance.GetValue(((BaseDesignerNode)this).Attributes); }
            set { IsNumericMaskProperty.Instance.SetValue(((BaseDesignerNode)this).Attributes, value); }
        }

        [NodePropertyDefinition(Definition = typeof(CasingProperty))]
        public CasingValue Casing
        {
            get { return CasingProperty.Instance.GetValue(((BaseDesignerNode)this).Attributes); }
            set { CasingProperty.Instance.SetValue(((BaseDesignerNode)this).Attributes, value); }
        }

        [NodePropertyDefinition(Definition = typeof(OutputValueProperty))]
        public OutputValue OutputValue
        {
            get { return OutputValueProperty.Instance.GetValue(((BaseDesignerNode)this).Attributes); }
            set { OutputValueProperty.Instance.SetValue(((BaseDesignerNode)this).Attributes, value); }
        }

        [NodePropertyDefinition(Definition = typeof(DecimalSeparatorInputProperty))]
        public DecimalSeparatorInput DecimalSeparatorInput
        {
            get { return DecimalSeparatorInputProperty.Instance.GetValue(((BaseDesignerNode)this).Attributes); }
            set { DecimalSeparatorInputProperty.Instance.SetValue(((BaseDesignerNode)this).Attributes, value); }
        }

        /// <summary>
        /// The stored value uses the `PELRETEC` definition. Validation passes it to the Common
        /// `ImageRegionsDefinitionDataproviderProperty.IsValidPropertyValue` for
        /// ImageRegionSelector controls only.
        /// </summary>
        [NodePropertyDefinition(Definition = typeof(PELRETEC.ImageRegionsDefinitionDataproviderProperty))]
        public KBObjectReference ImageRegionsDefinitionDataprovider
        {
            get { return PELRETEC.ImageRegionsDefinitionDataproviderProperty.Instance.GetValue(((BaseDesignerNode)this).Attributes); }
            set { PELRETEC.ImageRegionsDefinitionDataproviderProperty.Instance.SetValue(((BaseDesignerNode)this).Attributes, value); }
        }

        [NodePropertyDefinition(Definition = typeof(ImageRegionsDefinitionDataproviderParametersProperty))]
        public ObjectParametersType ImageRegionsDefinitionDataproviderParameters
        {
            get { return ImageRegionsDefinitionDataproviderParametersProperty.Instance.GetValue(((BaseDesignerNode)this).Attributes); }
            set { ImageRegionsDefinitionDataproviderParametersProperty.Instance.SetValue(((BaseDesignerNode)this).Attributes, value); }
        }

        [NodePropertyDefinition(Definition = typeof(ColorOptionPickerDataproviderProperty))]
        public KBObjectReference ColorOptionPickerDataprovider
        {
            get { return ColorOptionPickerDataproviderProperty.Instance.GetValue(((BaseDesignerNode)this).Attributes); }
            set { ColorOptionPickerDataproviderProperty.Instance.SetValue(((BaseDesignerNode)this).Attributes, value); }
        }

        [NodePropertyDefinition(Definition = typeof(ColorOptionPickerDataproviderParametersProperty))]
        public ObjectParametersType ColorOptionPickerDataproviderParameters
        {
            get { return ColorOptionPickerDataproviderParametersProperty.Instance.GetValue(((BaseDesignerNode)this).Attributes); }
            set { ColorOptionPickerDataproviderParametersProperty.Instance.SetValue(((BaseDesignerNode)this).Attributes, value); }
        }

        public bool EnableClearSelectionAction
        {
            get { return EnableClearSelectionActionProperty.Instance.GetValue(((BaseDesignerNode)this).Attributes); }
            set { EnableClearSelectionActionProperty.Instance.SetValue(((BaseDesignerNode)this).Attributes, value); }
        }

        public string ClearSelectionActionCaption
        {
            get { return ClearSelectionActionCaptionProperty.Instance.GetValue(((BaseDesignerNode)this).Attributes); }
            set { ClearSelectionActionCaptionProperty.Instance.SetValue(((BaseDesignerNode)this).Attributes, value); }
        }

        public bool EnableSelectAllAction
        {
            get { return EnableSelectAllActionProperty.Instance.GetValue(((BaseDesignerNode)this).Attributes); }
            set { EnableSelectAllActionProperty.Instance.SetValue(((BaseDesignerNode)this).Attributes, value); }
        }

        public string SelectAllCaption
        {
            get { return SelectAllCaptionProperty.Instance.GetValue(((BaseDesignerNode)this).Attributes); }
            set { SelectAllCaptionProperty.Instance.SetValue(((BaseDesignerNode)this).Attributes, value); }
        }

        public bool NationalMode
        {
            get { return NationalModeProperty.Instance.GetValue(((BaseDesignerNode)this).Attributes); }
            set { NationalModeProperty.Instance.SetValue(((BaseDesignerNode)this).Attributes, value); }
        }

        public PhoneInputPlaceholderNumberType PlaceholderNumberType
        {
            get { return PlaceholderNumberTypeProperty.Instance.GetValue(((BaseDesignerNode)this).Attributes); }
            set { PlaceholderNumberTypeProperty.Instance.SetValue(((BaseDesignerNode)this).Attributes, value); }
        }

        public PhoneInputAutoPlaceholder AutoPlaceholder
        {
            get { return AutoPlaceholderProperty.Instance.GetValue(((BaseDesignerNode)this).Attributes); }
            set { AutoPlaceholderProperty.Instance.SetValue(((BaseDesignerNode)this).Attributes, value); }
        }

        /// <summary>
        /// Backed by `ControlInfoCollectionMaxSelectionSizeProperty`. It is stored only and is not
        /// checked against anything in this class.
        /// </summary>
        public int MaxSelectionSize
        {
            get { return ControlInfoCollectionMaxSelectionSizeProperty.Instance.GetValue(((BaseDesignerNode)this).Attributes); }
            set { ControlInfoCollectionMaxSelectionSizeProperty.Instance.SetValue(((BaseDesignerNode)this).Attributes, value); }
        }

        public Suggest_Enum Suggest
        {
            get { return SuggestProperty.Instance.GetValue(((BaseDesignerNode)this).Attributes); }
            set { SuggestProperty.Instance.SetValue(((BaseDesignerNode)this).Attributes, value); }
        }

        [NodePropertyDefinition(Definition = typeof(NotifyContextChangeProperty))]
        public bool NotifyContextChange
        {
            get { return NotifyContextChangeProperty.Instance.GetValue(((BaseDesignerNode)this).Attributes); }
            set { NotifyContextChangeProperty.Instance.SetValue(((BaseDesignerNode)this).Attributes, value); }
        }

        /// <summary>
        /// Editability depends only on the kind of parent. Under an attribute it is always false.
        /// Under a variable or SDT variable it is the inverse of that parent's `Readonly` flag.
        /// Under any other parent it is false.
        /// </summary>
        public bool FieldIsEditable
        {
            get
            {
                if (this.Parent is AttributeNode)
                {
                    return false;
                }
                else if (this.Parent is VariableNode)
                {
                    return !((VariableNode)this.Parent).Readonly;
                }
                else if (this.Parent is SDTVariableNode)
                {
                    return !((SDTVariableNode)this.Parent).Readonly;
                }
                return false;
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Runs every rule for the current control type and data source. A failing rule adds an
        /// `OutputError` positioned at this node and clears `result`, but checking continues so one
        /// pass can report several errors. The exception is the Stepper step, min and max checks,
        /// which return at once. Because of that early return, the data provider, image region and
        /// contextual default checks are skipped for that node.
        /// </summary>
        protected override bool InternalValidateData(OutputMessages output)
        {
            // Starts true and only ever moves to false. The value returned at the end is true only
            // when no rule reported an error.
            bool result = true;

            VariableNode variable = this.Parent as VariableNode;
            // Applies only when the parent is a `VariableNode` marked as a collection. SDT
            // variables and attributes are not checked against `SupportsCollectionVariables`.
            if (variable != null && variable.IsCollection && !Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.ControlTypeProperty.SupportsCollectionVariables(this.ControlType))
            {
                output.Add(new OutputError(String.Format(Messages.VariableControlTypeNotValidForCollection, variable.InternalName, this.ControlType), MessageLevel.Error, new FormDesignerPosition(this)));
                result = false;
            }

            // Stepper needs the AbstractLayout generator, an editable variable, the `K2BT_Stepper`
            // user control in the model, and non-empty step, min and max values.
            if (this.ControlType == LanviRaControlType_Enum.Stepper)
            {
                // Reads the generator from the form's root node, which must be a `WebFormNode`.
                // Any generator other than AbstractLayout is rejected. The same test is repeated
                // for dynamic combos, Suggest, Switch and ImageRegionSelector.
                if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.AbstractLayout)
                {
                    output.Add(new OutputError(Messages.StepperOnlyAvailableInRWD, MessageLevel.Error, new FormDesignerPosition(this)));
                    result = false;
                }

                // Only readonly variables and readonly SDT variables are rejected here. An
                // attribute parent does not trigger this error even though `FieldIsEditable` is
                // false for it.
                if ((this.Parent is VariableNode && ((VariableNode)this.Parent).Readonly) || (this.Parent is SDTVariableNode && ((SDTVariableNode)this.Parent).Readonly))
                {
                    output.Add(new OutputError(Messages.StepperCannotBeUsedInReadonlyAttributesOrVariables, MessageLevel.Error, new FormDesignerPosition(this)));
                    result = false;
                }

                // Looks the user control up by its qualified name in the node's model. A null
                // result means it is missing, and an error is reported.
                if (Jalnora.Genexus.Common.Objects.UserControl.Get(this.Model, new QualifiedName("K2BT_Stepper")) == null)
                {
                    output.Add(new OutputError(Messages.StepperUserControlNotFoundInKB, MessageLevel.Error, new FormDesignerPosition(this)));
                    result = false;
                }

                // Checked in the order step, min, max, and the first empty one ends validation.
                // Example: step "1", min "" and max "" reports only the min error and returns
                // false.
                if (string.IsNullOrEmpty(this.NumericControlTypeStep))
                {
                    output.Add(new OutputError(Messages.StepPropertyCannotBeEmpty, MessageLevel.Error, new FormDesignerPosition(this)));
                    return false;
                }

                if (string.IsNullOrEmpty(this.NumericControlTypeMinValue))
                {
                    output.Add(new OutputError(Messages.MinValuePropertyCannotBeEmpty, MessageLevel.Error, new FormDesignerPosition(this)));
                    return false;
                }

                if (string.IsNullOrEmpty(this.NumericControlTypeMaxValue))
                {
                    output.Add(new OutputError(Messages.MaxValuePropertyCannotBeEmpty, MessageLevel.Error, new FormDesignerPosition(this)));
                    return false;
                }
            }

            // Both dynamic combo kinds share three rules: the AbstractLayout generator, no
            // placement under grid columns or a free style section, and an add-item component
            // whenever add-item is effectively enabled.
            if (this.ControlType == LanviRaControlType_Enum.DynamicCombo || this.ControlType == LanviRaControlType_Enum.MultipleSelectionDynamicCombo)
            {
                if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.AbstractLayout)
                {
                    output.Add(new OutputError(Messages.DynamicComboLanviRaOnlySupportedInRWD, MessageLevel.Error, new FormDesignerPosition(this)));
                    result = false;
                }

                // Any node for which `IsInsideParentType` finds `GridColumnsNode` or
                // `FreeStyleSectionNode` is rejected.
                if (this.IsInsideParentType<GridColumnsNode>() || this.IsInsideParentType<FreeStyleSectionNode>())
                {
                    output.Add(new OutputError(Messages.DynamicComboLanviRaNotSupportedInsideGrids, MessageLevel.Error, new FormDesignerPosition(this)));
                    result = false;
                }

                // The effective value comes from the helper and may differ from the raw
                // `EnableAddItem` property. Only an enabled add-item with no component is an
                // error.
                if (ControlInfoPropertiesHelper.GetEnableAddItemEffectiveValue(this) && this.AddItemComponent == null)
                {
                    output.Add(new OutputError(Messages.NewItemComponentCannotBeEmpty, MessageLevel.Error, new FormDesignerPosition(this)));
                    result = false;
                }
            }

            // Suggest has the same three rules as the dynamic combos but reports its own messages.
            if (this.ControlType == LanviRaControlType_Enum.Suggest)
            {
                if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.AbstractLayout)
                {
                    output.Add(new OutputError(Messages.SuggestLanviRaOnlySupportedInRWD, MessageLevel.Error, new FormDesignerPosition(this)));
                    result = false;
                }

                if (this.IsInsideParentType<GridColumnsNode>() || this.IsInsideParentType<FreeStyleSectionNode>())
                {
                    output.Add(new OutputError(Messages.SuggestLanviRaNotSupportedInsideGrids, MessageLevel.Error, new FormDesignerPosition(this)));
                    result = false;
                }

                if (ControlInfoPropertiesHelper.GetEnableAddItemEffectiveValue(this) && this.AddItemComponent == null)
                {
                    output.Add(new OutputError(Messages.NewItemComponentCannotBeEmpty, MessageLevel.Error, new FormDesignerPosition(this)));
                    result = false;
                }
            }

            // Switch only has the generator rule.
            if (this.ControlType == LanviRaControlType_Enum.Switch)
            {
                if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.AbstractLayout)
                {
                    output.Add(new OutputError(Messages.SwitchOnlyAvailableInRWD, MessageLevel.Error, new FormDesignerPosition(this)));
                    result = false;
                }
            }

            // Data provider settings are checked only when the source is a data provider and the
            // helper says this control type and input type take item descriptions. Otherwise the
            // provider and its field names are ignored.
            if (this.DataSourceFrom == ControlDataSourceFrom_Enum.DataProvider && Jalnora.SELDAZO.Common.Helpers.Helpers.HasItemDescriptions(this.ControlType, this.InputType))
            {
                // An unset reference is reported with the same message as a reference that does
                // not resolve to a data provider, shown just below.
                if (DataProvider == null)
                {
                    output.Add(new OutputError(Messages.DataProviderPropertyCannotBeEmpty, MessageLevel.Error, new FormDesignerPosition(this)));
                    result = false;
                }
                else
                {
                    // If the reference does not resolve to a DataProvider, dp is null and is
                    // reported below.
                    Jalnora.Genexus.Common.Objects.DataProvider dp = DataProvider.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.DataProvider;
                    // The output SDT is read through the generic property "OutputSDT". A missing
                    // SDT object or reference value becomes null and is reported below.
                    Jalnora.Genexus.Common.Objects.SDT dataProviderSDT = dp == null ? null : ((PropertiesObject)dp).GetPropertyValue<KBObjectReference>("OutputSDT")?.GetKBObject(dp.Model) as Jalnora.Genexus.Common.Objects.SDT;

                    // The SDT is null either because the data provider did not resolve or because
                    // its output SDT is missing. The message chosen depends on which of the two
                    // happened.
                    if (dataProviderSDT == null)
                    {
                        // When `dp` is null, the empty-data-provider message is reused. Otherwise
                        // the message names the data provider whose output SDT was not found.
                        output.Add(new OutputError(dp == null ? Messages.DataProviderPropertyCannotBeEmpty : String.Format(Messages.DataProviderOutputSDTNotFound, dp.Name), MessageLevel.Error, new FormDesignerPosition(this)));
                        result = false;
                    }
                    else
                    {
                        // The item list must be a collection. It passes when the data provider's
                        // `OutputCollection` property is true or when the SDT root itself is a
                        // collection, and it fails only when both are false.
                        if (dp.GetPropertyValue<bool>("OutputCollection") == false && !dataProviderSDT.SDTStructure.Root.IsCollection)
                        {
                            output.Add(new OutputError(Messages.TheSDTReturnedByDataproviderMustBeCollection, MessageLevel.Error, new FormDesignerPosition(this)));
                            result = false;
                        }

                        // Field-name checks run for every control type except the two dynamic
                        // combos. They also run for dynamic combos when the SDT's name equals
                        // "K2BT_ExtendedControlValues" exactly, since `==` is a case-sensitive
                        // comparison. Dynamic combos fed by any other SDT skip these checks
                        // entirely.
                        if ((this.ControlType != LanviRaControlType_Enum.DynamicCombo && this.ControlType != LanviRaControlType_Enum.MultipleSelectionDynamicCombo) || dataProviderSDT.Name == "K2BT_ExtendedControlValues")
                        {
                            string dpItemValue = this.DataProviderItemValues;
                            // An empty item value is reported here instead of being passed to
                            // `ValidateThatSDTFieldExists`, which would accept an empty name as
                            // valid.
                            if (string.IsNullOrEmpty(dpItemValue))
                            {
                                output.Add(new OutputError(Messages.ItemValueCannotBeEmptyIfDataSourceIsDataProvider, MessageLevel.Error, new FormDesignerPosition(this)));
                                result = false;
                            }
                            else
                            {
                                // The helper is called before `&& result`, so it still runs and
                                // adds its message when `result` is already false. Writing it as
                                // `result && ...` would short-circuit and hide that error.
                                result = ValidateThatSDTFieldExists(output, dp, dataProviderSDT, dpItemValue) && result;
                            }

                            string dpItemDescription = this.DataProviderItemDescriptions;
                            if (string.IsNullOrEmpty(dpItemDescription))
                            {
                                output.Add(new OutputError(Messages.ItemDescriptionCannotBeEmptyIfDataSourceIsDataProvider, MessageLevel.Error, new FormDesignerPosition(this)));
                                result = false;
                            }
                            else
                            {
                                result = ValidateThatSDTFieldExists(output, dp, dataProviderSDT, dpItemDescription) && result;
                                // Finds the description field by a case-insensitive name match
                                // among the root's direct items, so "name" matches an item called
                                // "Name". A match that is not an `SDTItem` becomes null.
                                var Item = dataProviderSDT.SDTStructure.Root.Items.FirstOrDefault(i => i.Name.Equals(dpItemDescription, StringComparison.InvariantCultureIgnoreCase)) as SDTItem;

                                // The description must be a character, varchar or longvarchar
                                // field. When `Item` is null the type test is skipped, because the
                                // missing field was already reported just above.
                                if (Item != null && Item.Type != eDBType.CHARACTER && Item.Type != eDBType.VARCHAR && Item.Type != eDBType.LONGVARCHAR)
                                {
                                    output.Add(new OutputError(String.Format(Messages.DataProviderItemDescriptionMustBeString, dpItemDescription), MessageLevel.Error, new FormDesignerPosition(this)));
                                    result = false;
                                }
                            }

                            // Optional fields. An empty name passes, while a non-empty name that
                            // matches no root item adds an error. Each call comes before `&&
                            // result` so all three are checked.
                            result = ValidateThatSDTFieldExists(output, dp, dataProviderSDT, this.DataProviderItemImages) && result;
                            result = ValidateThatSDTFieldExists(output, dp, dataProviderSDT, this.DataProviderItemDetails) && result;
                            result = ValidateThatSDTFieldExists(output, dp, dataProviderSDT, this.DataProviderItemTrailingText) && result;
                        }
                    }
                }
            }

            // ImageRegionSelector requires the AbstractLayout generator and a data provider value
            // accepted by the Common property's `IsValidPropertyValue`. That method adds its own
            // messages to `output`.
            if (this.ControlType == LanviRaControlType_Enum.ImageRegionSelector)
            {
                if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.AbstractLayout)
                {
                    output.Add(new OutputError(Messages.ImageRegionSelectorCanInlyBeUsedInRWD, MessageLevel.Error, new FormDesignerPosition(this)));
                    result = false;
                }

                // The validator runs first and then combines with `result`, so its messages appear
                // even after earlier failures.
                result = Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.ImageRegionsDefinitionDataproviderProperty.IsValidPropertyValue(Model, ImageRegionsDefinitionDataprovider, output, new FormDesignerPosition(this)) && result;
            }

            // Checked only when a contextual default reference is set. An unset reference adds no
            // error.
            if (this.SetAsContextualDefaultFor != null)
            {
                BaseGridNode grid;
                // Finds the transaction this control relates to. The grid is returned through
                // `out`, and only the transaction is used here.
                Jalnora.Genexus.Common.Objects.Transaction transaction = PELRETEC.SetAsContextualDefaultForProperty.RelatedTransaction(this, out grid);
                // Validates the resolved attribute against that transaction. The position includes
                // the property name "SetAsContextualDefaultFor" so the error can point at that
                // property.
                result = SetAsContextualDefaultForPropertyBase.Validate(this.SetAsContextualDefaultForAttribute, transaction, new FormDesignerPosition(this, "SetAsContextualDefaultFor"), output) && result;
            }

            return result;
        }

        /// <summary>
        /// Returns true for a null or empty field name, or when the first case-insensitive name
        /// match among the root's direct items is an `SDTItem`. Otherwise it adds an error naming
        /// the field and the data provider and returns false. Callers reach it only after
        /// `dataProviderSDT` is known to be non-null, which also means `dp` resolved.
        /// </summary>
        private bool ValidateThatSDTFieldExists(OutputMessages output, Jalnora.Genexus.Common.Objects.DataProvider dp, Jalnora.Genexus.Common.Objects.SDT dataProviderSDT, string fieldName)
        {
            if (string.IsNullOrEmpty(fieldName))
                return true;

            // `FirstOrDefault` returns null when nothing matches, and `is SDTItem` is false for
            // null. A missing field and a match of another item kind therefore both fall through
            // to the error.
            if (dataProviderSDT.SDTStructure.Root.Items.FirstOrDefault(i => i.Name.Equals(fieldName, StringComparison.InvariantCultureIgnoreCase)) is SDTItem)
                return true;

            output.Add(new OutputError(String.Format(Messages.FieldNotFoundInDataProvider, fieldName, dp.Name), MessageLevel.Error, new FormDesignerPosition(this)));
            return false;
        }

        /// <summary>
        /// Returns the type information of the parent field. For an attribute parent whose
        /// `Attribute` is null it returns null. For any parent that is not a variable, attribute or
        /// SDT variable it throws `WebPanelDesignerException`, unlike `FieldIsEditable`, which
        /// returns false in that case.
        /// </summary>
        public ITypedObject GetTypedObject()
        {
            if (this.Parent is VariableNode)
            {
                return (this.Parent as VariableNode).TypeInfo;
            }
            else if (this.Parent is AttributeNode)
            {
                // Without a resolved attribute there is no type to report, so null is returned
                // before `TypeInfo` is read.
                if ((this.Parent as AttributeNode).Attribute == null)
                    return null;
                return (this.Parent as AttributeNode).TypeInfo as ITypedObject;
            }
            else if (this.Parent is SDTVariableNode)
            {
                return (this.Parent as SDTVariableNode).TypeInfo;
            }
            else
                throw new WebPanelDesignerException(Messages.PELRETECUnableToGetTypeInformationControlInfo);
        }
        
        #region IControlInfoProperties implementation
        /// <summary>
        /// Explicit interface implementation that exposes the node's `Model` to code typed against
        /// `IControlInfoProperties`.
        /// </summary>
        KBModel IControlInfoProperties.Model { get { return this.Model; } }
        #endregion

        /// <summary>
        /// True only when the control type is listed in `Helpers.ControlsWithAddItem` and the
        /// helper's effective add-item value is true. Because of the `&amp;&amp;`, the helper is
        /// not called for control types outside that list.
        /// </summary>
        public bool HasAddItemEnabled()
        {
            return Jalnora.SELDAZO.Common.Helpers.Helpers.ControlsWithAddItem.Contains(this.ControlType) && ControlInfoPropertiesHelper.GetEnableAddItemEffectiveValue(this);
        }
        /// <summary>
        /// Returns a constant that does not depend on control type or any other node state.
        /// </summary>
        public override int GetHelpPageId()
        {
           return 20028;
        }
        #endregion

    }

}
