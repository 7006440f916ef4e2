/*
 * Represents the control settings of one attribute or variable on a web form in the panel
 * designer. Every property is a thin wrapper that reads or writes a singleton property definition
 * against the node's Attributes bag, so the node keeps no state of its own beyond that bag.
 * InternalValidateData checks those values against one another, against the form's generator,
 * against the kind of parent node and against the output SDT of any chosen data provider. It adds
 * one OutputError per failed rule to the shared OutputMessages. GetTypedObject, FieldIsEditable
 * and the validation all depend on the parent being an AttributeNode, VariableNode or
 * SDTVariableNode.
 */
#pragma warning disable

using System;
using System.Linq;
using Jalnora.Common.Helpers;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts.SDT;
using Jalnora.Architecture.Common;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Genexus.Common;
using Jalnora.Common;
using Jalnora.Udm.Framework;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.Common.Diagnostics;
using Jalnora.Common.Location;
using Jalnora.Genexus.Common.Properties.ATT;
using Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.WebPanelBuilderGen.Data;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.Genexus.Common.Nodes.ObjectProcedure.Variables;
using Jalnora.SELDAZO.Common.ControlInfoHelpers;
using LanviRa.Utils;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    /// <summary>
    /// Both ImageProperties and CaptionProperties name ControlType, so the node's image and caption
    /// follow that one property.
    /// </summary>
    [NodeDefinition(
            "ControlInfo",
            false, "LanviRa.Resources.Icons, ControlInfo", typeof(LanviRa.Resources.Icons),
            InternalNameVisible = false,
            ImageProperties = "ControlType",
            CaptionProperties = "ControlType")]
    public class ControlInfoNode : BaseDesignerNode, IGetTypedObject, IControlInfoProperties
    {
        #region BaseDesignerNode methods

        /// <summary>
        /// Derived on every read from the current ControlType, using the shared ControlInfo
        /// definition's description lookup rather than a stored caption.
        /// </summary>
        public override string InternalCaption
        {
            get { return Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.ControlTypeProperty.GetControlTypeDescription(ControlType); }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the control type.
        /// </summary>
        public LanviRaControlType_Enum ControlType
        {
            // This resolves to the builder's own PropertyDefinitions namespace, not the shared
            // ControlInfo.ControlTypeProperty that InternalCaption and the collection check in
            // InternalValidateData call.
            get { return PropertyDefinitions.ControlTypeProperty.Instance.GetValue(Attributes); }
            set { PropertyDefinitions.ControlTypeProperty.Instance.SetValue(Attributes, value); }
        }

        /// <summary>
        /// Like every property below, this has no backing field: the value lives only in
        /// Attributes, so any code that copies or replaces Attributes also changes what this
        /// returns.
        /// </summary>
        public int MaxSelectionSize
        {
            get { return ControlInfoCollectionMaxSelectionSizeProperty.Instance.GetValue(Attributes); }
            set { ControlInfoCollectionMaxSelectionSizeProperty.Instance.SetValue(Attributes, value); }
        }

        public Suggest_Enum Suggest
        {
            get { return SuggestProperty.Instance.GetValue(Attributes); }
            set { SuggestProperty.Instance.SetValue(Attributes, value); }
        }

        [NodePropertyDefinition(
            Definition = typeof(NotifyContextChangeProperty))]
        public bool NotifyContextChange
        {
            get { return NotifyContextChangeProperty.Instance.GetValue(Attributes); }
            set { NotifyContextChangeProperty.Instance.SetValue(Attributes, value); }
        }

        public InputType_Enum InputType
        {
            get { return InputTypeProperty.Instance.GetValue(Attributes); }
            set { InputTypeProperty.Instance.SetValue(Attributes, value); }
        }

        public ControlDataSourceFrom_Enum DataSourceFrom
        {
            // Selects where list items come from; InternalValidateData checks DataProvider and the
            // DataProviderItem* field names only when this is DataProvider.
            get { return DatasourceFromProperty.Instance.GetValue(Attributes); }
            set { DatasourceFromProperty.Instance.SetValue(Attributes, value); }
        }

        [NodePropertyDefinition(
            Definition = typeof(DatasourceDataProviderProperty))]
        public KBObjectReference DataProvider
        {
            // When the data source is DataProvider for a list control, validation requires this to
            // be non-null and to resolve in the form's model to a DataProvider object.
            get { return DatasourceDataProviderProperty.Instance.GetValue(Attributes); }
            set { DatasourceDataProviderProperty.Instance.SetValue(Attributes, value); }
        }

        [NodePropertyDefinition(
            Definition = typeof(DatasourceDataproviderParametersProperty))]
        public ObjectParametersType Parameters
        {
            get { return DatasourceDataproviderParametersProperty.Instance.GetValue(Attributes); }
            set { DatasourceDataproviderParametersProperty.Instance.SetValue(Attributes, value); }
        }

        public BasedOnReference ItemValues
        {
            // A BasedOnReference, separate from the string DataProviderItemValues that names a
            // field of the data provider's output SDT.
            get { return ItemValuesProperty.Instance.GetValue(Attributes); }
            set { ItemValuesProperty.Instance.SetValue(Attributes, value); }
        }

        [NodePropertyDefinition(
            Definition = typeof(ItemDescriptionsProperty))]
        public BasedOnReference ItemDescriptions
        {
            get { return ItemDescriptionsProperty.Instance.GetValue(Attributes); }
            set { ItemDescriptionsProperty.Instance.SetValue(Attributes, value); }
        }

        [NodePropertyDefinition(
            Definition = typeof(ItemImagesProperty))]
        public BasedOnReference ItemImages
        {
            get { return ItemImagesProperty.Instance.GetValue(Attributes); }
            set { ItemImagesProperty.Instance.SetValue(Attributes, value); }
        }

        [NodePropertyDefinition(
            Definition = typeof(ItemDetailsProperty))]
        public BasedOnReference ItemDetails
        {
            get { return ItemDetailsProperty.Instance.GetValue(Attributes); }
            set { ItemDetailsProperty.Instance.SetValue(Attributes, value); }
        }

        [NodePropertyDefinition(
            Definition = typeof(ItemTrailingTextProperty))]
        public BasedOnReference ItemTrailingText
        {
            get { return ItemTrailingTextProperty.Instance.GetValue(Attributes); }
            set { ItemTrailingTextProperty.Instance.SetValue(Attributes, value); }
        }

        [NodePropertyDefinition(
            Definition = typeof(ItemCategoryProperty))]
        public BasedOnReference ItemCategory
        {
            get { return ItemCategoryProperty.Instance.GetValue(Attributes); }
            set { ItemCategoryProperty.Instance.SetValue(Attributes, value); }
        }

        public string DataProviderItemValues
        {
            // Holds the name of a top-level item of the data provider's output SDT. Validation
            // matches it ignoring case with the invariant culture and requires it to be non-empty,
            // except in the extended-control-values case described in InternalValidateData.
            get { return DataProviderItemValuesProperty.Instance.GetValue(Attributes); }
            set { DataProviderItemValuesProperty.Instance.SetValue(Attributes, value); }
        }

        [NodePropertyDefinition(
            Definition = typeof(DataProviderItemDescriptionsProperty))]
        public string DataProviderItemDescriptions
        {
            // Must name a top-level SDT item of character, varchar or longvarchar type when the
            // data source is a data provider; for example, a field of a numeric type is rejected
            // with DataProviderItemDescriptionMustBeString.
            get { return DataProviderItemDescriptionsProperty.Instance.GetValue(Attributes); }
            set { DataProviderItemDescriptionsProperty.Instance.SetValue(Attributes, value); }
        }

        [NodePropertyDefinition(
            Definition = typeof(DataproviderItemImagesProperty))]
        public string DataProviderItemImages
        {
            // Optional: an empty value skips the field check in ValidateThatSDTFieldExists, while
            // a non-empty value must match an SDT item. The same holds for details and trailing
            // text.
            get { return DataproviderItemImagesProperty.Instance.GetValue(Attributes); }
            set { DataproviderItemImagesProperty.Instance.SetValue(Attributes, value); }
        }

        [NodePropertyDefinition(
            Definition = typeof(DataproviderItemDetailsProperty))]
        public string DataProviderItemDetails
        {
            get { return DataproviderItemDetailsProperty.Instance.GetValue(Attributes); }
            set { DataproviderItemDetailsProperty.Instance.SetValue(Attributes, value); }
        }

        [NodePropertyDefinition(
            Definition = typeof(DataproviderItemTrailingTextProperty))]
        public string DataProviderItemTrailingText
        {
            get { return DataproviderItemTrailingTextProperty.Instance.GetValue(Attributes); }
            set { DataproviderItemTrailingTextProperty.Instance.SetValue(Attributes, value); }
        }

        public bool SortDescriptions
        {
            get { return SortDescriptionsProperty.Instance.GetValue(Attributes); }
            set { SortDescriptionsProperty.Instance.SetValue(Attributes, value); }
        }

        public FilterOperator_Enum FilterOperator
        {
            get { return FilterOperatorProperty.Instance.GetValue(Attributes); }
            set { FilterOperatorProperty.Instance.SetValue(Attributes, value); }
        }

        public bool CaseSensitive
        {
            get { return CaseSensitiveProperty.Instance.GetValue(Attributes); }
            set { CaseSensitiveProperty.Instance.SetValue(Attributes, value); }
        }

        public int SuggestMaxItems
        {
            get { return SuggestMaxItemsProperty.Instance.GetValue(Attributes); }
            set { SuggestMaxItemsProperty.Instance.SetValue(Attributes, value); }
        }

        public bool EmptyItem
        {
            get { return EmptyItemProperty.Instance.GetValue(Attributes); }
            set { EmptyItemProperty.Instance.SetValue(Attributes, value); }
        }

        public string EmptyItemText
        {
            get { return EmptyItemTextProperty.Instance.GetValue(Attributes); }
            set { EmptyItemTextProperty.Instance.SetValue(Attributes, value); }
        }

        [NodePropertyDefinition(
            Definition = typeof(ControlTitleProperty))]
        public string ControlTitle
        {
            get { return ControlTitleProperty.Instance.GetValue(Attributes); }
            set { ControlTitleProperty.Instance.SetValue(Attributes, value); }
        }

        [NodePropertyDefinition(
            Definition = typeof(SwitchCheckedValueProperty))]
        public string SwitchCheckedValue
        {
            get { return SwitchCheckedValueProperty.Instance.GetValue(Attributes); }
            set { SwitchCheckedValueProperty.Instance.SetValue(Attributes, value); }
        }

        [NodePropertyDefinition(
            Definition = typeof(SwitchUncheckedValueProperty))]
        public string SwitchUncheckedValue
        {
            get { return SwitchUncheckedValueProperty.Instance.GetValue(Attributes); }
            set { SwitchUncheckedValueProperty.Instance.SetValue(Attributes, value); }
        }

        [NodePropertyDefinition(
            Definition = typeof(CheckedValueProperty))]
        public string CheckedValue
        {
            get { return CheckedValueProperty.Instance.GetValue(Attributes); }
            set { CheckedValueProperty.Instance.SetValue(Attributes, value); }
        }

        [NodePropertyDefinition(
            Definition = typeof(UncheckValueProperty))]
        public string UncheckValue
        {
            get { return UncheckValueProperty.Instance.GetValue(Attributes); }
            set { UncheckValueProperty.Instance.SetValue(Attributes, value); }
        }

        [NodePropertyDefinition(
            Definition = typeof(RadioDirectionProperty))]
        public RadioDirection_Enum RadioDirection
        {
            get { return RadioDirectionProperty.Instance.GetValue(Attributes); }
            set { RadioDirectionProperty.Instance.SetValue(Attributes, value); }
        }

        public ConditionType Conditions
        {
            get { return ConditionsProperty.Instance.GetValue(Attributes); }
            set { ConditionsProperty.Instance.SetValue(Attributes, value); }
        }

        [NodePropertyDefinition(
            Definition = typeof(InstantiatedAttributesProperty))]
        public ParseAttributesList InstantiatedAttributes
        {
            get { return InstantiatedAttributesProperty.Instance.GetValue(Attributes); }
            set { InstantiatedAttributesProperty.Instance.SetValue(Attributes, value); }
        }

        public CT_GXTXVAL_type Values
        {
            get { return ControlInfoValuesProperty.Instance.GetValue(Attributes); }
            set { ControlInfoValuesProperty.Instance.SetValue(Attributes, value); }
        }

        public string NumericControlTypeMinValue
        {
            // Kept as a string and never parsed in this class; Stepper validation only checks that
            // it is not null or empty.
            get { return NumericControlTypeMinProperty.Instance.GetValue(Attributes); }
            set { NumericControlTypeMinProperty.Instance.SetValue(Attributes, value); }
        }
        public string NumericControlTypeMaxValue
        {
            get { return NumericControlTypeMaxProperty.Instance.GetValue(Attributes); }
            set { NumericControlTypeMaxProperty.Instance.SetValue(Attributes, value); }
        }
        public string NumericControlTypeStep
        {
            // For a Stepper this is checked before the min and max values, and the check returns
            // at once, so at most one of the three empty-value errors is reported per run.
            get { return NumericControlTypeStepProperty.Instance.GetValue(Attributes); }
            set { NumericControlTypeStepProperty.Instance.SetValue(Attributes, value); }
        }

        [NodePropertyDefinition(
            Definition = typeof(NumericSliderNumberVisibleProperty))]
        public bool NumericSliderNumberVisible
        {
            get { return NumericSliderNumberVisibleProperty.Instance.GetValue(Attributes); }
            set { NumericSliderNumberVisibleProperty.Instance.SetValue(Attributes, value); }
        }

        [NodePropertyDefinition(
            Definition = typeof(NumericSliderNumberReadonlyProperty))]
        public bool NumericSliderNumberReadonly
        {
            get { return NumericSliderNumberReadonlyProperty.Instance.GetValue(Attributes); }
            set { NumericSliderNumberReadonlyProperty.Instance.SetValue(Attributes, value); }
        }

        [NodePropertyDefinition(
            Definition = typeof(NoResultsFoundTextProperty))]
        public string NoResultsFoundText
        {
            get { return NoResultsFoundTextProperty.Instance.GetValue(Attributes); }
            set { NoResultsFoundTextProperty.Instance.SetValue(Attributes, value); }
        }

        [NodePropertyDefinition(
            Definition = typeof(IncludeSearchProperty))]
        public bool IncludeSearch
        {
            get { return IncludeSearchProperty.Instance.GetValue(Attributes); }
            set { IncludeSearchProperty.Instance.SetValue(Attributes, value); }
        }

        [NodePropertyDefinition(
            Definition = typeof(SearchFieldInviteMessageProperty))]
        public string SearchFieldInviteMessage
        {
            get { return SearchFieldInviteMessageProperty.Instance.GetValue(Attributes); }
            set { SearchFieldInviteMessageProperty.Instance.SetValue(Attributes, value); }
        }

        public bool EnableAddItem
        {
            // Raw stored flag. Validation and HasAddItemEnabled do not read it directly; they go
            // through ControlInfoPropertiesHelper.GetEnableAddItemEffectiveValue.
            get { return EnableAddItemProperty.Instance.GetValue(Attributes); }
            set { EnableAddItemProperty.Instance.SetValue(Attributes, value); }
        }

        public string AddItemCaption
        {
            get { return AddItemCaptionProperty.Instance.GetValue(Attributes); }
            set { AddItemCaptionProperty.Instance.SetValue(Attributes, value); }
        }

        public KBObjectReference NewItemComponent
        {
            // Validation requires this to be non-null for DynamicCombo, MultipleSelectionCombo and
            // SuggestEx whenever the effective add-item value is true.
            get { return NewItemComponentProperty.Instance.GetValue(Attributes); }
            set { NewItemComponentProperty.Instance.SetValue(Attributes, value); }
        }

        public ObjectParametersType NewItemParameters
        {
            get { return NewItemComponentParametersProperty.Instance.GetValue(Attributes); }
            set { NewItemComponentParametersProperty.Instance.SetValue(Attributes, value); }
        }

        public bool ShowSelectionAsTags
        {
            get { return ShowSelectionAsTagsProperty.Instance.GetValue(Attributes); }
            set { ShowSelectionAsTagsProperty.Instance.SetValue(Attributes, value); }
        }

        public int HeaderMaxVisibleItems
        {
            get { return HeaderMaxVisibleItemsProperty.Instance.GetValue(Attributes); }
            set { HeaderMaxVisibleItemsProperty.Instance.SetValue(Attributes, value); }
        }

        [NodePropertyDefinition(
            Definition = typeof(ToggleStyleProperty))]
        public ToggleStyle ToggleStyle {
            get { return ToggleStyleProperty.Instance.GetValue(Attributes); }
            set { ToggleStyleProperty.Instance.SetValue(Attributes, value); }
        }

        [NodePropertyDefinition(
            Definition = typeof(SwitchOnProperty))]
        public string SwitchOn
        {
            get { return SwitchOnProperty.Instance.GetValue(Attributes); }
            set { SwitchOnProperty.Instance.SetValue(Attributes, value); }
        }
        [NodePropertyDefinition(
            Definition = typeof(SwitchOffProperty))]
        public string SwitchOff
        {
            get { return SwitchOffProperty.Instance.GetValue(Attributes); }
            set { SwitchOffProperty.Instance.SetValue(Attributes, value); }
        }

        [NodePropertyDefinition(
            Definition = typeof(MaskProperty))]
        public string Mask
        {
            get { return MaskProperty.Instance.GetValue(Attributes); }
            set { MaskProperty.Instance.SetValue(Attributes, value); }
        }
        [NodePropertyDefinition(
            Definition = typeof(IsNumericMaskProperty))]
        public bool IsNumericMask
        {
            get { return IsNumericMaskProperty.Instance.GetValue(Attributes); }
            set { IsNumericMaskProperty.Instance.SetValue(Attributes, value); }
        }
        [NodePropertyDefinition(
            Definition = typeof(CasingProperty))]
        public Jalnora.SELDAZO.Common.Types.CasingValue Casing
        {
            get { return CasingProperty.Instance.GetValue(Attributes); }
            set { CasingProperty.Instance.SetValue(Attributes, value); }
        }

        [NodePropertyDefinition(
            Definition = typeof(OutputValueProperty))]
        public Jalnora.SELDAZO.Common.Types.OutputValue OutputValue {
            get { return OutputValueProperty.Instance.GetValue(Attributes); }
            set { OutputValueProperty.Instance.SetValue(Attributes, value); }
        }
        [NodePropertyDefinition(
           Definition = typeof(DecimalSeparatorInputProperty))]
        public Jalnora.SELDAZO.Common.Types.DecimalSeparatorInput DecimalSeparatorInput
        {
            get { return DecimalSeparatorInputProperty.Instance.GetValue(Attributes); }
            set { DecimalSeparatorInputProperty.Instance.SetValue(Attributes, value); }
        }

        [NodePropertyDefinition(
                    Definition = typeof(PropertyDefinitions.ImageRegionsDefinitionDataproviderProperty))]
        public KBObjectReference ImageRegionsDefinitionDataprovider
        {
            // Reads and writes through the builder's own definition, while validation of the
            // ImageRegion control calls IsValidPropertyValue on the shared ControlInfo definition
            // with this value.
            get { return PropertyDefinitions.ImageRegionsDefinitionDataproviderProperty.Instance.GetValue(Attributes); }
            set { PropertyDefinitions.ImageRegionsDefinitionDataproviderProperty.Instance.SetValue(Attributes, value); }
        }
        [NodePropertyDefinition(
                    Definition = typeof(ImageRegionsDefinitionDataproviderParametersProperty))]
        public ObjectParametersType ImageRegionsDefinitionDataproviderParameters
        {
            get { return ImageRegionsDefinitionDataproviderParametersProperty.Instance.GetValue(Attributes); }
            set { ImageRegionsDefinitionDataproviderParametersProperty.Instance.SetValue(Attributes, value); }
        }

        [NodePropertyDefinition(
            Definition = typeof(ColorOptionPickerDataproviderProperty))]
        public KBObjectReference ColorOptionPickerDataprovider
        {
            get { return ColorOptionPickerDataproviderProperty.Instance.GetValue(Attributes); }
            set { ColorOptionPickerDataproviderProperty.Instance.SetValue(Attributes, value); }
        }
        [NodePropertyDefinition(
            Definition = typeof(ColorOptionPickerDataproviderParametersProperty))]
        public ObjectParametersType ColorOptionPickerDataproviderParameters
        {
            get { return ColorOptionPickerDataproviderParametersProperty.Instance.GetValue(Attributes); }
            set { ColorOptionPickerDataproviderParametersProperty.Instance.SetValue(Attributes, value); }
        }


        public bool EnableClearSelectionAction
        {
            get { return EnableClearSelectionActionProperty.Instance.GetValue(Attributes); }
            set { EnableClearSelectionActionProperty.Instance.SetValue(Attributes, value); }
        }
        public string ClearSelectionActionCaption
        {
            get { return ClearSelectionActionCaptionProperty.Instance.GetValue(Attributes); }
            set { ClearSelectionActionCaptionProperty.Instance.SetValue(Attributes, value); }
        }

        /// <summary>
        /// Read-only and computed from the parent on each access rather than stored in Attributes.
        /// </summary>
        public bool FieldIsEditable
        {
            get
            {
                // An attribute parent is never editable here. A variable or SDT variable parent is
                // editable unless marked Readonly, and any other parent, including none, gives
                // false.
                if (this.Parent is AttributeNode)
                    return false;
                else if (this.Parent is VariableNode)
                    return !(this.Parent as VariableNode).Readonly;
                else if (this.Parent is SDTVariableNode)
                    return !(this.Parent as SDTVariableNode).Readonly;
                return false;
            }
        }

        #endregion

        #region Validations

        /// <summary>
        /// Most failed rules set result to false and carry on, so one run reports every problem it
        /// finds. The empty Step, MinValue and MaxValue checks for a Stepper are the exception and
        /// return straight away.
        /// </summary>
        protected override bool InternalValidateData(OutputMessages output)
        {
            bool result = true;

            // The collection check uses only a VariableNode parent; an SDTVariableNode or
            // AttributeNode parent gives null here and skips the check.
            VariableNode collectionVariable = this.Parent as VariableNode;
            if (collectionVariable != null && collectionVariable.IsCollection &&
                !Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.ControlTypeProperty.SupportsCollectionVariables(this.ControlType))
            {
                // The message is formatted with the parent's internal name followed by the control
                // type.
                output.Add(new OutputError(string.Format(Messages.VariableControlTypeNotValidForCollection, this.Parent.InternalName, this.ControlType), MessageLevel.Error, new FormDesignerPosition(this)));
                result = false;
            }

            // For a Stepper, generator, readonly state, user control and the three numeric values
            // are checked in that order.
            if (this.ControlType == LanviRaControlType_Enum.Stepper)
            {
                // Assumes the designer's root element is a WebFormNode. The same cast and
                // generator check is repeated for each control type that works only with the RWD
                // generator.
                if ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.RWD)
                {
                    output.Add(new OutputError(Messages.StepperOnlyAvailableInRWD, MessageLevel.Error, new FormDesignerPosition(this)));
                    result = false;
                }

                // Both casts are taken because a Readonly flag is read only from a VariableNode or
                // SDTVariableNode parent. An AttributeNode parent passes this step with no
                // readonly check.
                VariableNode v = this.Parent as VariableNode;
                SDTVariableNode sdt = this.Parent as SDTVariableNode;
                if (v != null && v.Readonly)
                {
                    output.Add(new OutputError(Messages.StepperCannotBeUsedInReadonlyAttributesOrVariables, MessageLevel.Error, new FormDesignerPosition(this)));
                    result = false;
                }
                else if (sdt != null && sdt.Readonly)
                {
                    output.Add(new OutputError(Messages.StepperCannotBeUsedInReadonlyAttributesOrVariables, MessageLevel.Error, new FormDesignerPosition(this)));
                    result = false;
                }


                // Looks the user control up by qualified name in the current model. When it is
                // missing an error is added, but validation still goes on to the numeric checks.
                UserControl UC = UserControl.Get(this.Model, new QualifiedName("K2BT_Stepper"));
                if (UC == null)
                {
                    output.Add(new OutputError(Messages.StepperUserControlNotFoundInKB, MessageLevel.Error, new FormDesignerPosition(this)));
                    result = false;
                }

                // The early returns here skip only the remaining Stepper checks. None of the later
                // blocks applies to a Stepper, so nothing else is left out. For example, with Step
                // and MinValue both empty, only the Step error is reported.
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

            // DynamicCombo and MultipleSelectionCombo share one set of checks: RWD generator only,
            // not placed under grid columns or a free-style section, and a new-item component when
            // adding items is effectively enabled.
            if (this.ControlType == LanviRaControlType_Enum.DynamicCombo ||
                this.ControlType == LanviRaControlType_Enum.MultipleSelectionCombo)
            {
                if ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.RWD)
                {
                    output.Add(new OutputError(Messages.DynamicComboLanviRaOnlySupportedInRWD, MessageLevel.Error, new FormDesignerPosition(this)));
                    result = false;
                }
                // IsInsideParentType looks for an ancestor of the given type, so the control is
                // rejected when it sits inside a GridColumnsNode or FreeStyleSectionNode.
                if (this.IsInsideParentType<GridColumnsNode>() || this.IsInsideParentType<FreeStyleSectionNode>())
                {
                    output.Add(new OutputError(Messages.DynamicComboLanviRaNotSupportedInsideGrids, MessageLevel.Error, new FormDesignerPosition(this)));
                    result = false;
                }
                if (ControlInfoPropertiesHelper.GetEnableAddItemEffectiveValue(this) && this.NewItemComponent == null)
                {
                    output.Add(new OutputError(Messages.NewItemComponentCannotBeEmpty, MessageLevel.Error, new FormDesignerPosition(this)));
                    result = false;
                }
            }
            // SuggestEx repeats the combo checks with its own messages. It is not in the
            // data-provider list below, so its DataProvider settings are not checked there.
            if (this.ControlType == LanviRaControlType_Enum.SuggestEx)
            {
                if ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.RWD)
                {
                    output.Add(new OutputError(Messages.SuggestLanviRaOnlySupportedInRWD, MessageLevel.Error, new FormDesignerPosition(this)));
                    result = false;
                }
                if (this.IsInsideParentType<GridColumnsNode>() || this.IsInsideParentType<FreeStyleSectionNode>())
                {
                    output.Add(new OutputError(Messages.SuggestLanviRaNotSupportedInsideGrids, MessageLevel.Error, new FormDesignerPosition(this)));
                    result = false;
                }
                if (ControlInfoPropertiesHelper.GetEnableAddItemEffectiveValue(this) && this.NewItemComponent == null)
                {
                    output.Add(new OutputError(Messages.NewItemComponentCannotBeEmpty, MessageLevel.Error, new FormDesignerPosition(this)));
                    result = false;
                }
            }
            // A Switch has no checks other than the RWD generator requirement.
            if (this.ControlType == LanviRaControlType_Enum.Switch)
            {
                if ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.RWD)
                {
                    output.Add(new OutputError(Messages.SwitchOnlyAvailableInRWD, MessageLevel.Error, new FormDesignerPosition(this)));
                    result = false;
                }
            }

            // Data-provider checks apply to combo boxes, radio buttons, the two dynamic combos,
            // and an Edit control only when its InputType is Descriptions; for example, an Edit
            // with any other input type skips this block.
            if (this.DataSourceFrom == ControlDataSourceFrom_Enum.DataProvider &&
                (this.ControlType == LanviRaControlType_Enum.ComboBox ||
                 this.ControlType == LanviRaControlType_Enum.RadioButton ||
                 this.ControlType == LanviRaControlType_Enum.DynamicCombo ||
                 this.ControlType == LanviRaControlType_Enum.MultipleSelectionCombo ||
                 (this.ControlType == LanviRaControlType_Enum.Edit && this.InputType == InputType_Enum.Descriptions)))
            {
                // A null reference and a reference that resolves to another kind of object, or to
                // nothing, both give the same empty-property error.
                if (this.DataProvider == null || !(this.DataProvider.GetKBObject(this.FormDesignerPart.Model) is Jalnora.Genexus.Common.Objects.DataProvider))
                {
                    output.Add(new OutputError(Messages.DataProviderPropertyCannotBeEmpty, MessageLevel.Error, new FormDesignerPosition(this)));
                    result = false;
                }
                else
                {
                    Jalnora.Genexus.Common.Objects.DataProvider dp = this.DataProvider.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.DataProvider;
                    // Reads the provider's output SDT through its "OutputSDT" property and
                    // resolves it in the provider's own model.
                    SDT dataProviderSDT = dp.GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(dp.Model) as SDT;
                    if (dataProviderSDT == null)
                    {
                        output.Add(new OutputError(string.Format(Messages.DataProviderOutputSDTNotFound, dp.Name), MessageLevel.Error, new FormDesignerPosition(this)));
                        result = false;
                    }
                    else
                    {
                        // The output counts as a collection if either the provider's
                        // OutputCollection flag is set or the SDT root is itself a collection; the
                        // error is added only when neither holds.
                        if (!dp.GetPropertyValue<bool>("OutputCollection") && !dataProviderSDT.SDTStructure.Root.IsCollection)
                        {
                            output.Add(new OutputError(Messages.TheSDTReturnedByDataproviderMustBeCollection, MessageLevel.Error, new FormDesignerPosition(this)));
                            result = false;
                        }

                        // When a dynamic or multiple-selection combo uses the SDT with the name
                        // given here, all field-name checks below are skipped. Other control types
                        // with that same SDT are still checked.
                        bool usesExtendedControlValues =
                            (this.ControlType == LanviRaControlType_Enum.DynamicCombo ||
                             this.ControlType == LanviRaControlType_Enum.MultipleSelectionCombo) &&
                            dataProviderSDT.Name == "K2BT_ExtendedControlValues";

                        if (!usesExtendedControlValues)
                        {
                            string dpItemValue = this.DataProviderItemValues;
                            if (string.IsNullOrEmpty(dpItemValue))
                            {
                                output.Add(new OutputError(Messages.ItemValueCannotBeEmptyIfDataSourceIsDataProvider, MessageLevel.Error, new FormDesignerPosition(this)));
                                result = false;
                            }
                            else if (!(dataProviderSDT.SDTStructure.Root.Items.FirstOrDefault(i => i.Name.Equals(dpItemValue, StringComparison.InvariantCultureIgnoreCase)) is SDTItem))
                            {
                                output.Add(new OutputError(string.Format(Messages.FieldNotFoundInDataProvider, dpItemValue, dp.Name), MessageLevel.Error, new FormDesignerPosition(this)));
                                result = false;
                            }

                            string dpItemDescription = this.DataProviderItemDescriptions;
                            if (string.IsNullOrEmpty(dpItemDescription))
                            {
                                output.Add(new OutputError(Messages.ItemDescriptionCannotBeEmptyIfDataSourceIsDataProvider, MessageLevel.Error, new FormDesignerPosition(this)));
                                result = false;
                            }
                            else
                            {
                                // Looked up again rather than reused from the value check, because
                                // the type of this item is needed next.
                                SDTItem descriptionItem = dataProviderSDT.SDTStructure.Root.Items.FirstOrDefault(i => i.Name.Equals(dpItemDescription, StringComparison.InvariantCultureIgnoreCase)) as SDTItem;
                                if (descriptionItem == null)
                                {
                                    output.Add(new OutputError(string.Format(Messages.FieldNotFoundInDataProvider, dpItemDescription, dp.Name), MessageLevel.Error, new FormDesignerPosition(this)));
                                    result = false;
                                }
                                else
                                {
                                    eDBType type = descriptionItem.Type;
                                    // Accepted types are exactly CHARACTER, LONGVARCHAR and
                                    // VARCHAR; every other eDBType fails.
                                    if (type != eDBType.CHARACTER && type != eDBType.LONGVARCHAR && type != eDBType.VARCHAR)
                                    {
                                        output.Add(new OutputError(string.Format(Messages.DataProviderItemDescriptionMustBeString, dpItemDescription), MessageLevel.Error, new FormDesignerPosition(this)));
                                        result = false;
                                    }
                                }
                            }

                            // The call comes before & result and & does not short-circuit, so each
                            // optional field is checked and can add its own error even when result
                            // is already false.
                            result = ValidateThatSDTFieldExists(output, dp, dataProviderSDT, this.DataProviderItemImages) & result;
                            result = ValidateThatSDTFieldExists(output, dp, dataProviderSDT, this.DataProviderItemDetails) & result;
                            result = ValidateThatSDTFieldExists(output, dp, dataProviderSDT, this.DataProviderItemTrailingText) & result;
                        }
                    }
                }
            }

            // The image-region selector must run under RWD, and its definition data provider is
            // checked by the shared property definition, which adds its own messages to output.
            if (ControlType == LanviRaControlType_Enum.ImageRegion)
            {
                if ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.RWD)
                {
                    output.Add(new OutputError(Messages.ImageRegionSelectorCanInlyBeUsedInRWD, MessageLevel.Error, new FormDesignerPosition(this)));
                    result = false;
                }

                // IsValidPropertyValue is the left operand of &&, so it always runs and reports
                // its errors even when an earlier rule already failed.
                result = Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.ImageRegionsDefinitionDataproviderProperty.IsValidPropertyValue(this.Model, this.ImageRegionsDefinitionDataprovider, output, new FormDesignerPosition(this)) && result;
            }

            return result;
        }

        /// <summary>
        /// Returns true for a null or empty name, since these fields are optional. Otherwise it
        /// needs a top-level SDTItem whose name matches ignoring case with the invariant culture,
        /// so "Image" matches an item named "IMAGE".
        /// </summary>
        private bool ValidateThatSDTFieldExists(OutputMessages output, Jalnora.Genexus.Common.Objects.DataProvider dp, SDT dataProviderSDT, string fieldName)
        {
            if (string.IsNullOrEmpty(fieldName))
                return true;

            if (!(dataProviderSDT.SDTStructure.Root.Items.FirstOrDefault(i => i.Name.Equals(fieldName, System.StringComparison.InvariantCultureIgnoreCase)) is SDTItem))
            {
                output.Add(new OutputError(string.Format(Messages.FieldNotFoundInDataProvider, fieldName, dp.Name), MessageLevel.Error, new FormDesignerPosition(this)));
                return false;
            }
            return true;
        }
        #endregion

        #region Methods

        /// <summary>
        /// Takes the type information from the parent node. An AttributeNode whose Attribute is
        /// null gives null, so callers must handle a null result, and any parent kind other than
        /// the three handled here throws WebPanelDesignerException.
        /// </summary>
        public ITypedObject GetTypedObject()
        {
            if (this.Parent is VariableNode)
            {
                return (this.Parent as VariableNode).TypeInfo;
            }
            else if (this.Parent is AttributeNode)
            {
                if ((this.Parent as AttributeNode).Attribute != null)
                {
                    return (this.Parent as AttributeNode).TypeInfo;
                }
                else
                    return null;
            }
            else if (this.Parent is SDTVariableNode)
            {
                return (Parent as SDTVariableNode).TypeInfo;
            }
            throw new WebPanelDesignerException(Messages.PELRETECUnableToGetTypeInformationControlInfo);
        }

        /// <summary>
        /// The conditional operator binds looser than ||, so all three type tests together form the
        /// condition. Any other control type gives false whatever EnableAddItem holds.
        /// </summary>
        public bool HasAddItemEnabled()
        {
            return this.ControlType == LanviRaControlType_Enum.DynamicCombo ||
                this.ControlType == LanviRaControlType_Enum.SuggestEx ||
                this.ControlType == LanviRaControlType_Enum.MultipleSelectionCombo
                ? ControlInfoPropertiesHelper.GetEnableAddItemEffectiveValue(this) : false;
        }

        /// <summary>
        /// Returns the same fixed help page id for every control type.
        /// </summary>
        public override int GetHelpPageId()
        {
            return 20028;
        }
        #endregion

        /// <summary>
        /// Explicit implementation for IControlInfoProperties. Inside it this.Model binds to the
        /// inherited Model member, not to this interface member, so the getter forwards instead of
        /// calling itself.
        /// </summary>
        Jalnora.Architecture.Common.Objects.KBModel Jalnora.SELDAZO.Common.ControlInfoHelpers.IControlInfoProperties.Model
        {
            get
            {
                return this.Model;
            }
        }
    }
}
