/*
 * Models the control settings of one form field in the panel designer and checks that those
 * settings fit the field, the form and the chosen data source. The node has no fields of its own:
 * every property reads and writes its value in the inherited Attributes bag through the static
 * Instance of a property definition. ControlType is the central setting. It drives the caption,
 * whether add-item applies, and which blocks of InternalValidateData run. The parent node
 * (variable, SDT variable or attribute) decides editability and the type information returned by
 * GetTypedObject.
 */
using System;
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Common.Diagnostics;
using Artech.Common.Helpers.Structure;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    /// <summary>
    /// Registers the node under the name "ControlInfo" and names ControlType as the property for
    /// both the image and the caption. Changing the control type therefore changes how the node is
    /// shown; InternalCaption supplies the caption text itself.
    /// </summary>
    [NodeDefinition("ControlInfo",
        false,
        @"LanviRa.Resources.Icons, ControlInfo",
        typeof(Icons),
        InternalNameVisible = false,
        ImageProperties = "ControlType",
        CaptionProperties = "ControlType"
        )]

    public class ControlInfoNode : BaseDesignerNode, IGetTypedObject, Jalnora.SELDAZO.Common.ControlInfoHelpers.IControlInfoProperties
    {
        #region Properties

        /// <summary>
        /// The caption is never stored. It is computed on each read from the current ControlType,
        /// so it always matches the selected control type.
        /// </summary>
        public override string InternalCaption
        {
            get { return Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.ControlTypeProperty.GetControlTypeDescription(ControlType); }
        }

        /// <summary>
        /// This value selects which validation blocks in InternalValidateData run and whether
        /// HasAddItemEnabled can return true. Setting it does not clear settings that belong to
        /// other control types; those stay in Attributes.
        /// </summary>
        public LanviRaControlType_Enum ControlType
        {
            // Each property in this region follows this pattern: a definition's Instance reads or
            // writes the value in this.Attributes. Any default for an unset value is whatever the
            // definition's GetValue returns.
            get { return ControlTypeProperty.Instance.GetValue(this.Attributes); }
            set { ControlTypeProperty.Instance.SetValue(this.Attributes, value); }
        }

        public int MaxSelectionSize
        {
            get { return ControlInfoCollectionMaxSelectionSizeProperty.Instance.GetValue(this.Attributes); }
            set { ControlInfoCollectionMaxSelectionSizeProperty.Instance.SetValue(this.Attributes, value); }
        }

        public Jalnora.Genexus.Common.Properties.ATT.Suggest_Enum Suggest
        {
            get
            {
                return SuggestProperty.Instance.GetValue(this.Attributes);
            }

            set
            {
                SuggestProperty.Instance.SetValue(this.Attributes, value);
            }
        }


        /// <summary>
        /// Properties marked with NodePropertyDefinitionAttribute name their definition type
        /// explicitly. Properties without it still store their value through a definition Instance
        /// in the same way.
        /// </summary>
        [NodePropertyDefinitionAttribute(Definition = typeof(NotifyContextChangeProperty))]
        public bool NotifyContextChange
        {
            get { return NotifyContextChangeProperty.Instance.GetValue(this.Attributes); }
            set { NotifyContextChangeProperty.Instance.SetValue(this.Attributes, value); }
        }

        public Jalnora.Genexus.Common.Properties.ATT.InputType_Enum InputType
        {
            get { return InputTypeProperty.Instance.GetValue(this.Attributes); }
            set { InputTypeProperty.Instance.SetValue(this.Attributes, value); }
        }

        /// <summary>
        /// When this is DataProvider and the control type is one of the list-style types checked in
        /// InternalValidateData, the DataProvider reference and the DataProviderItem* field names
        /// below become required or checked.
        /// </summary>
        public ControlDataSourceFrom_Enum DataSourceFrom
        {
            get { return DatasourceFromProperty.Instance.GetValue(this.Attributes); }
            set { DatasourceFromProperty.Instance.SetValue(this.Attributes, value); }
        }

        /// <summary>
        /// A null reference counts as unset. For the data-provider control types, validation
        /// reports DataProviderPropertyCannotBeEmpty and then skips every output-SDT check.
        /// </summary>
        [NodePropertyDefinitionAttribute(Definition = typeof(DatasourceDataProviderProperty))]
        public KBObjectReference DataProvider
        {
            get { return DatasourceDataProviderProperty.Instance.GetValue(this.Attributes); }
            set { DatasourceDataProviderProperty.Instance.SetValue(this.Attributes, value); }
        }

        [NodePropertyDefinitionAttribute(Definition = typeof(DatasourceDataproviderParametersProperty))]
        public ObjectParametersType Parameters
        {
            get { return DatasourceDataproviderParametersProperty.Instance.GetValue(this.Attributes); }
            set { DatasourceDataproviderParametersProperty.Instance.SetValue(this.Attributes, value); }
        }

        public BasedOnReference ItemValues
        {
            get { return ItemValuesProperty.Instance.GetValue(this.Attributes); }
            set { ItemValuesProperty.Instance.SetValue(this.Attributes, value); }
        }

        [NodePropertyDefinitionAttribute(Definition = typeof(ItemDescriptionsProperty))]
        public BasedOnReference ItemDescriptions
        {
            get { return ItemDescriptionsProperty.Instance.GetValue(this.Attributes); }
            set { ItemDescriptionsProperty.Instance.SetValue(this.Attributes, value); }
        }

        [NodePropertyDefinitionAttribute(Definition = typeof(ItemImagesProperty))]
        public BasedOnReference ItemImages
        {
            get { return ItemImagesProperty.Instance.GetValue(this.Attributes); }
            set { ItemImagesProperty.Instance.SetValue(this.Attributes, value); }
        }

        [NodePropertyDefinitionAttribute(Definition = typeof(ItemDetailsProperty))]
        public BasedOnReference ItemDetails
        {
            get { return ItemDetailsProperty.Instance.GetValue(this.Attributes); }
            set { ItemDetailsProperty.Instance.SetValue(this.Attributes, value); }
        }

        [NodePropertyDefinitionAttribute(Definition = typeof(ItemTrailingTextProperty))]
        public BasedOnReference ItemTrailingText
        {
            get { return ItemTrailingTextProperty.Instance.GetValue(this.Attributes); }
            set { ItemTrailingTextProperty.Instance.SetValue(this.Attributes, value); }
        }

        [NodePropertyDefinitionAttribute(Definition = typeof(ItemCategoryProperty))]
        public BasedOnReference ItemCategory
        {
            get { return ItemCategoryProperty.Instance.GetValue(this.Attributes); }
            set { ItemCategoryProperty.Instance.SetValue(this.Attributes, value); }
        }

        /// <summary>
        /// Holds the name of a top-level field of the data provider's output SDT. Validation
        /// requires it to be non-empty and matches it against field names ignoring case, so "code"
        /// finds a field named "Code".
        /// </summary>
        public string DataProviderItemValues
        {
            get { return DataProviderItemValuesProperty.Instance.GetValue(this.Attributes); }
            set { DataProviderItemValuesProperty.Instance.SetValue(this.Attributes, value); }
        }

        /// <summary>
        /// Must name a top-level output-SDT field whose type is CHARACTER, VARCHAR or LONGVARCHAR.
        /// A numeric field with this name is rejected with DataProviderItemDescriptionMustBeString.
        /// </summary>
        [NodePropertyDefinitionAttribute(Definition = typeof(DataProviderItemDescriptionsProperty))]
        public string DataProviderItemDescriptions
        {
            get { return DataProviderItemDescriptionsProperty.Instance.GetValue(this.Attributes); }
            set { DataProviderItemDescriptionsProperty.Instance.SetValue(this.Attributes, value); }
        }

        /// <summary>
        /// This field and the Details and TrailingText fields are optional.
        /// ValidateThatSDTFieldExists checks them only when they are non-empty.
        /// </summary>
        [NodePropertyDefinitionAttribute(Definition = typeof(DataproviderItemImagesProperty))]
        public string DataProviderItemImages
        {
            get { return DataproviderItemImagesProperty.Instance.GetValue(this.Attributes); }
            set { DataproviderItemImagesProperty.Instance.SetValue(this.Attributes, value); }
        }

        [NodePropertyDefinitionAttribute(Definition = typeof(DataproviderItemDetailsProperty))]
        public string DataProviderItemDetails
        {
            get { return DataproviderItemDetailsProperty.Instance.GetValue(this.Attributes); }
            set { DataproviderItemDetailsProperty.Instance.SetValue(this.Attributes, value); }
        }

        [NodePropertyDefinitionAttribute(Definition = typeof(DataproviderItemTrailingTextProperty))]
        public string DataProviderItemTrailingText
        {
            get { return DataproviderItemTrailingTextProperty.Instance.GetValue(this.Attributes); }
            set { DataproviderItemTrailingTextProperty.Instance.SetValue(this.Attributes, value); }
        }

        public bool SortDescriptions
        {
            get { return SortDescriptionsProperty.Instance.GetValue(this.Attributes); }
            set { SortDescriptionsProperty.Instance.SetValue(this.Attributes, value); }
        }

        public Jalnora.Genexus.Common.Properties.ATT.FilterOperator_Enum FilterOperator
        {
            get { return FilterOperatorProperty.Instance.GetValue(this.Attributes); }
            set { FilterOperatorProperty.Instance.SetValue(this.Attributes, value); }
        }

        public Boolean CaseSensitive
        {
            get { return CaseSensitiveProperty.Instance.GetValue(this.Attributes); }
            set { CaseSensitiveProperty.Instance.SetValue(this.Attributes, value); }
        }

        public int SuggestMaxItems
        {
            get { return SuggestMaxItemsProperty.Instance.GetValue(this.Attributes); }
            set { SuggestMaxItemsProperty.Instance.SetValue(this.Attributes, value); }
        }

        public bool EmptyItem
        {
            get { return EmptyItemProperty.Instance.GetValue(this.Attributes); }
            set { EmptyItemProperty.Instance.SetValue(this.Attributes, value); }
        }

        public string EmptyItemText
        {
            get { return EmptyItemTextProperty.Instance.GetValue(this.Attributes); }
            set { EmptyItemTextProperty.Instance.SetValue(this.Attributes, value); }
        }

        /// <summary>
        /// From here through RadioDirection the values go through definitions in the Common
        /// ControlInfo definitions namespace, which is written out in full. The other properties
        /// use the definitions of this generator's PropertyDefinitions namespace.
        /// </summary>
        [NodePropertyDefinitionAttribute(Definition = typeof(Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.ControlTitleProperty))]
        public string ControlTitle
        {
            get { return Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.ControlTitleProperty.Instance.GetValue(this.Attributes); }
            set { Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.ControlTitleProperty.Instance.SetValue(this.Attributes, value); }
        }

        [NodePropertyDefinitionAttribute(Definition = typeof(Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.SwitchCheckedValueProperty))]
        public string SwitchCheckedValue
        {
            get { return Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.SwitchCheckedValueProperty.Instance.GetValue(this.Attributes); }
            set { Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.SwitchCheckedValueProperty.Instance.SetValue(this.Attributes, value); }
        }

        [NodePropertyDefinitionAttribute(Definition = typeof(Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.SwitchUncheckedValueProperty))]
        public string SwitchUncheckedValue
        {
            get { return Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.SwitchUncheckedValueProperty.Instance.GetValue(this.Attributes); }
            set { Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.SwitchUncheckedValueProperty.Instance.SetValue(this.Attributes, value); }
        }

        [NodePropertyDefinitionAttribute(Definition = typeof(Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.CheckedValueProperty))]
        public string CheckedValue
        {
            get { return Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.CheckedValueProperty.Instance.GetValue(this.Attributes); }
            set { Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.CheckedValueProperty.Instance.SetValue(this.Attributes, value); }
        }

        [NodePropertyDefinitionAttribute(Definition = typeof(Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.UncheckValueProperty))]
        public string UncheckValue
        {
            get { return Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.UncheckValueProperty.Instance.GetValue(this.Attributes); }
            set { Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.UncheckValueProperty.Instance.SetValue(this.Attributes, value); }
        }

        [NodePropertyDefinitionAttribute(Definition = typeof(Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.RadioDirectionProperty))]
        public Genexus.Common.Properties.ATT.RadioDirection_Enum RadioDirection
        {
            get { return Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.RadioDirectionProperty.Instance.GetValue(this.Attributes); }
            set { Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.RadioDirectionProperty.Instance.SetValue(this.Attributes, value); }
        }

        public ConditionType Conditions
        {
            get { return ConditionsProperty.Instance.GetValue(this.Attributes); }
            set { ConditionsProperty.Instance.SetValue(this.Attributes, value); }
        }

        [NodePropertyDefinitionAttribute(Definition = typeof(InstantiatedAttributesProperty))]
        public Jalnora.Genexus.Common.CustomTypes.ParseAttributesList InstantiatedAttributes
        {
            get { return InstantiatedAttributesProperty.Instance.GetValue(this.Attributes); }
            set { InstantiatedAttributesProperty.Instance.SetValue(this.Attributes, value); }
        }

        public Jalnora.Genexus.Common.CustomTypes.CT_GXTXVAL_type Values
        {
            get { return ControlInfoValuesProperty.Instance.GetValue(this.Attributes); }
            set { ControlInfoValuesProperty.Instance.SetValue(this.Attributes, value); }
        }

        /// <summary>
        /// Min, max and step are kept as strings. The stepper checks in InternalValidateData only
        /// test that they are non-empty, not that they parse as numbers or that min is at most max.
        /// </summary>
        public string NumericControlTypeMinValue
        {
            get { return Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions.NumericControlTypeMinProperty.Instance.GetValue(this.Attributes); }
            set { Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions.NumericControlTypeMinProperty.Instance.SetValue(this.Attributes, value); }
        }

        public string NumericControlTypeMaxValue
        {
            get { return Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions.NumericControlTypeMaxProperty.Instance.GetValue(this.Attributes); }
            set { Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions.NumericControlTypeMaxProperty.Instance.SetValue(this.Attributes, value); }
        }

        public string NumericControlTypeStep
        {
            get { return Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions.NumericControlTypeStepProperty.Instance.GetValue(this.Attributes); }
            set { Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions.NumericControlTypeStepProperty.Instance.SetValue(this.Attributes, value); }
        }

        [NodePropertyDefinitionAttribute(Definition = typeof(NumericSliderNumberVisibleProperty))]
        public bool NumericSliderNumberVisible
        {
            get { return NumericSliderNumberVisibleProperty.Instance.GetValue(this.Attributes); }
            set { NumericSliderNumberVisibleProperty.Instance.SetValue(this.Attributes, value); }
        }

        [NodePropertyDefinitionAttribute(Definition = typeof(NumericSliderNumberReadonlyProperty))]
        public bool NumericSliderNumberReadonly
        {
            get { return NumericSliderNumberReadonlyProperty.Instance.GetValue(this.Attributes); }
            set { NumericSliderNumberReadonlyProperty.Instance.SetValue(this.Attributes, value); }
        }

        [NodePropertyDefinitionAttribute(Definition = typeof(NoResultsFoundTextProperty))]
        public string NoResultsFoundText
        {
            get { return NoResultsFoundTextProperty.Instance.GetValue(this.Attributes); }
            set { NoResultsFoundTextProperty.Instance.SetValue(this.Attributes, value); }
        }

        [NodePropertyDefinitionAttribute(Definition = typeof(IncludeSearchProperty))]
        public bool IncludeSearch
        {
            get { return IncludeSearchProperty.Instance.GetValue(this.Attributes); }
            set { IncludeSearchProperty.Instance.SetValue(this.Attributes, value); }
        }

        [NodePropertyDefinitionAttribute(Definition = typeof(SearchFieldInviteMessageProperty))]
        public string SearchFieldInviteMessage
        {
            get { return SearchFieldInviteMessageProperty.Instance.GetValue(this.Attributes); }
            set { SearchFieldInviteMessageProperty.Instance.SetValue(this.Attributes, value); }
        }

        /// <summary>
        /// This flag only has an effect for DynamicCombo, AutocompleteControlType and ComboBox2
        /// (see HasAddItemEnabled). For those types, validation also requires NewItemComponent to
        /// be set when the flag is true.
        /// </summary>
        [NodePropertyDefinitionAttribute(Definition = typeof(EnableAddItemProperty))]
        public bool EnableAddItem
        {
            get { return EnableAddItemProperty.Instance.GetValue(this.Attributes); }
            set { EnableAddItemProperty.Instance.SetValue(this.Attributes, value); }
        }

        [NodePropertyDefinitionAttribute(Definition = typeof(AddItemCaptionProperty))]
        public string AddItemCaption
        {
            get { return AddItemCaptionProperty.Instance.GetValue(this.Attributes); }
            set { AddItemCaptionProperty.Instance.SetValue(this.Attributes, value); }
        }

        /// <summary>
        /// A null value means no component has been chosen. Validation rejects that combination
        /// only when EnableAddItem is on and the control type is a dynamic combo, ComboBox2 or
        /// autocomplete.
        /// </summary>
        [NodePropertyDefinitionAttribute(Definition = typeof(NewItemComponentProperty))]
        public Architecture.Common.Objects.KBObjectReference NewItemComponent
        {
            get { return NewItemComponentProperty.Instance.GetValue(this.Attributes); }
            set { NewItemComponentProperty.Instance.SetValue(this.Attributes, value); }
        }

        [NodePropertyDefinitionAttribute(Definition = typeof(NewItemComponentParametersProperty))]
        public Genexus.Common.CustomTypes.ObjectParametersType NewItemParameters
        {
            get { return NewItemComponentParametersProperty.Instance.GetValue(this.Attributes); }
            set { NewItemComponentParametersProperty.Instance.SetValue(this.Attributes, value); }
        }

        public bool ShowSelectionAsTags
        {
            get { return ShowSelectionAsTagsProperty.Instance.GetValue(this.Attributes); }
            set { ShowSelectionAsTagsProperty.Instance.SetValue(this.Attributes, value); }
        }

        public int HeaderMaxVisibleItems
        {
            get { return HeaderMaxVisibleItemsProperty.Instance.GetValue(this.Attributes); }
            set { HeaderMaxVisibleItemsProperty.Instance.SetValue(this.Attributes, value); }
        }

        [NodePropertyDefinitionAttribute(Definition = typeof(ToggleStyleProperty))]
        public ToggleStyle ToggleStyle
        {
            get { return ToggleStyleProperty.Instance.GetValue(this.Attributes); }
            set { ToggleStyleProperty.Instance.SetValue(this.Attributes, value); }
        }

        [NodePropertyDefinitionAttribute(Definition = typeof(SwitchOnProperty))]
        public string SwitchOn
        {
            get { return SwitchOnProperty.Instance.GetValue(this.Attributes); }
            set { SwitchOnProperty.Instance.SetValue(this.Attributes, value); }
        }

        [NodePropertyDefinitionAttribute(Definition = typeof(SwitchOffProperty))]
        public string SwitchOff
        {
            get { return SwitchOffProperty.Instance.GetValue(this.Attributes); }
            set { SwitchOffProperty.Instance.SetValue(this.Attributes, value); }
        }

        [NodePropertyDefinitionAttribute(Definition = typeof(MaskProperty))]
        public string Mask
        {
            get { return MaskProperty.Instance.GetValue(this.Attributes); }
            set { MaskProperty.Instance.SetValue(this.Attributes, value); }
        }

        [NodePropertyDefinitionAttribute(Definition = typeof(IsNumericMaskProperty))]
        public bool IsNumericMask
        {
            get { return IsNumericMaskProperty.Instance.GetValue(this.Attributes); }
            set { IsNumericMaskProperty.Instance.SetValue(this.Attributes, value); }
        }

        [NodePropertyDefinitionAttribute(Definition = typeof(CasingProperty))]
        public CasingValue Casing
        {
            get { return CasingProperty.Instance.GetValue(this.Attributes); }
            set { CasingProperty.Instance.SetValue(this.Attributes, value); }
        }

        [NodePropertyDefinitionAttribute(Definition = typeof(OutputValueProperty))]
        public OutputValue OutputValue
        {
            get { return OutputValueProperty.Instance.GetValue(this.Attributes); }
            set { OutputValueProperty.Instance.SetValue(this.Attributes, value); }
        }

        [NodePropertyDefinitionAttribute(Definition = typeof(DecimalSeparatorInputProperty))]
        public DecimalSeparatorInput DecimalSeparatorInput
        {
            get { return DecimalSeparatorInputProperty.Instance.GetValue(this.Attributes); }
            set { DecimalSeparatorInputProperty.Instance.SetValue(this.Attributes, value); }
        }

        /// <summary>
        /// The value is stored through this generator's definition. Validation of an
        /// ImageRegionsDefinition control checks it through IsValidPropertyValue of the Common
        /// ControlInfo definition class, which receives the model, the value, the output and this
        /// node's position.
        /// </summary>
        [NodePropertyDefinitionAttribute(Definition = typeof(Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions.ImageRegionsDefinitionDataproviderProperty))]
        public Jalnora.Architecture.Common.Objects.KBObjectReference ImageRegionsDefinitionDataprovider
        {
            get { return ImageRegionsDefinitionDataproviderProperty.Instance.GetValue(this.Attributes); }
            set { ImageRegionsDefinitionDataproviderProperty.Instance.SetValue(this.Attributes, value); }
        }

        [NodePropertyDefinitionAttribute(Definition = typeof(Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions.ImageRegionsDefinitionDataproviderParametersProperty))]
        public Genexus.Common.CustomTypes.ObjectParametersType ImageRegionsDefinitionDataproviderParameters
        {
            get { return ImageRegionsDefinitionDataproviderParametersProperty.Instance.GetValue(this.Attributes); }
            set { ImageRegionsDefinitionDataproviderParametersProperty.Instance.SetValue(this.Attributes, value); }
        }

        public bool EnableClearSelectionAction
        {
            get { return EnableClearSelectionActionProperty.Instance.GetValue(this.Attributes); }
            set { EnableClearSelectionActionProperty.Instance.SetValue(this.Attributes, value); }
        }

        public String ClearSelectionActionCaption
        {
            get { return ClearSelectionActionCaptionProperty.Instance.GetValue(this.Attributes); }
            set { ClearSelectionActionCaptionProperty.Instance.SetValue(this.Attributes, value); }
        }

        /// <summary>
        /// The answer depends only on the parent node. An attribute parent gives false. A variable
        /// or SDT variable parent gives the inverse of its Readonly flag. Any other parent,
        /// including none, gives false. Example: a VariableNode parent with Readonly false gives
        /// true.
        /// </summary>
        public bool FieldIsEditable
        {
            get
            {
                if (this.Parent is AttributeNode)
                {
                    return false;
                }

                if (this.Parent is VariableNode)
                {
                    return !((VariableNode)this.Parent).Readonly;
                }

                if (this.Parent is SDTVariableNode)
                {
                    return !((SDTVariableNode)this.Parent).Readonly;
                }

                return false;
            }
        }

        #endregion

        #region Abstract properties overrides

        /// <summary>
        /// Runs independent checks grouped by ControlType and adds an OutputError positioned at
        /// this node for each failure. Most failures only clear valid, so one pass can report
        /// several problems. The three empty-value stepper checks return false at once instead,
        /// which skips every later check, including the data-provider and image-region checks.
        /// </summary>
        protected override bool InternalValidateData(OutputMessages output)
        {
            bool valid = true;

            // The collection check only applies to variable parents. SDT variables and attributes
            // are not checked here. The message is built from the parent's InternalName and the
            // control type.
            if (this.Parent is VariableNode)
            {
                VariableNode vparent = this.Parent as VariableNode;
                if (vparent != null && vparent.IsCollection &&
                    !Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.ControlTypeProperty.SupportsCollectionVariables(this.ControlType))
                {
                    output.Add(new OutputError(String.Format(Messages.VariableControlTypeNotValidForCollection, this.Parent.InternalName, this.ControlType), MessageLevel.Error,
                        new FormDesignerPosition(this)));
                    valid = false;
                }
            }

            // The cast below assumes the form's root element is a WebFormNode; any other root type
            // throws InvalidCastException. The same assumption holds in each generator check
            // further down.
            if (ControlType == LanviRaControlType_Enum.Stepper)
            {
                if (((WebFormNode)this.FormDesignerPart.RootElement).WebFormGenerator != WebFormGenerators_Enum.WebForm)
                {
                    output.Add(new OutputError(Messages.StepperOnlyAvailableInRWD, MessageLevel.Error, 
                        new FormDesignerPosition(this)));
                    valid = false;
                }

                // This rejects read-only variables and SDT variables. Attribute parents are not
                // rejected here, even though FieldIsEditable treats them as not editable.
                if ((this.Parent is VariableNode && ((VariableNode)this.Parent).Readonly) ||
                    (this.Parent is SDTVariableNode && ((SDTVariableNode)this.Parent).Readonly))
                {
                    output.Add(new OutputError(Messages.StepperCannotBeUsedInReadonlyAttributesOrVariables, MessageLevel.Error, 
                        new FormDesignerPosition(this)));
                    valid = false;
                }

                // The stepper depends on a user control with this qualified name existing in the
                // node's model. A null lookup result means it is absent.
                if (UserControl.Get(this.Model, new QualifiedName("K2BT_Stepper")) == null)
                {
                    output.Add(new OutputError(Messages.StepperUserControlNotFoundInKB, MessageLevel.Error, 
                        new FormDesignerPosition(this)));
                    valid = false;
                }

                // Step, min and max are tested in that order and each returns at once. Example:
                // with both step and min empty, only StepPropertyCannotBeEmpty is reported, and
                // the rest of the method does not run.
                if (String.IsNullOrEmpty(NumericControlTypeStep))
                {
                    output.Add(new OutputError(Messages.StepPropertyCannotBeEmpty, MessageLevel.Error, 
                        new FormDesignerPosition(this)));
                    return false;
                }

                if (String.IsNullOrEmpty(NumericControlTypeMinValue))
                {
                    output.Add(new OutputError(Messages.MinValuePropertyCannotBeEmpty, MessageLevel.Error, 
                        new FormDesignerPosition(this)));
                    return false;
                }

                if (String.IsNullOrEmpty(NumericControlTypeMaxValue))
                {
                    output.Add(new OutputError(Messages.MaxValuePropertyCannotBeEmpty, MessageLevel.Error, 
                        new FormDesignerPosition(this)));
                    return false;
                }
            }

            // DynamicCombo and ComboBox2 share the same three rules: the generator must be
            // WebForm, the control must not sit inside grid columns or a free style section, and
            // add-item needs a component.
            if (ControlType == LanviRaControlType_Enum.DynamicCombo || ControlType == LanviRaControlType_Enum.ComboBox2)
            {
                if (((WebFormNode)this.FormDesignerPart.RootElement).WebFormGenerator != WebFormGenerators_Enum.WebForm)
                {
                    output.Add(new OutputError(Messages.DynamicComboLanviRaOnlySupportedInRWD, MessageLevel.Error, 
                        new FormDesignerPosition(this)));
                    valid = false;
                }

                // IsInsideParentType is inherited. The check rejects the control when it is placed
                // under either of the two named node types.
                if (IsInsideParentType<GridColumnsNode>() || IsInsideParentType<FreeStyleSectionNode>())
                {
                    output.Add(new OutputError(Messages.DynamicComboLanviRaNotSupportedInsideGrids, MessageLevel.Error, 
                        new FormDesignerPosition(this)));
                    valid = false;
                }

                if (EnableAddItem && NewItemComponent == null)
                {
                    output.Add(new OutputError(Messages.NewItemComponentCannotBeEmpty, MessageLevel.Error, 
                        new FormDesignerPosition(this)));
                    valid = false;
                }
            }

            // The autocomplete rules repeat the combo rules above, but use the Suggest-specific
            // messages for the generator and grid errors.
            if (ControlType == LanviRaControlType_Enum.AutocompleteControlType)
            {
                if (((WebFormNode)this.FormDesignerPart.RootElement).WebFormGenerator != WebFormGenerators_Enum.WebForm)
                {
                    output.Add(new OutputError(Messages.SuggestLanviRaOnlySupportedInRWD, MessageLevel.Error, 
                        new FormDesignerPosition(this)));
                    valid = false;
                }

                if (IsInsideParentType<GridColumnsNode>() || IsInsideParentType<FreeStyleSectionNode>())
                {
                    output.Add(new OutputError(Messages.SuggestLanviRaNotSupportedInsideGrids, MessageLevel.Error, 
                        new FormDesignerPosition(this)));
                    valid = false;
                }

                if (EnableAddItem && NewItemComponent == null)
                {
                    output.Add(new OutputError(Messages.NewItemComponentCannotBeEmpty, MessageLevel.Error, 
                        new FormDesignerPosition(this)));
                    valid = false;
                }
            }

            // For MetroSwitch, only the generator is checked. The switch values themselves are not
            // validated.
            if (ControlType == LanviRaControlType_Enum.MetroSwitch)
            {
                if (((WebFormNode)this.FormDesignerPart.RootElement).WebFormGenerator != WebFormGenerators_Enum.WebForm)
                {
                    output.Add(new OutputError(Messages.SwitchOnlyAvailableInRWD, MessageLevel.Error, 
                        new FormDesignerPosition(this)));
                    valid = false;
                }
            }

            // The data-provider checks apply to ComboBox, RadioButton, DynamicCombo and ComboBox2,
            // and to Edit only when InputType is Descriptions. An Edit control with any other
            // InputType skips this whole block, even when DataSourceFrom is DataProvider.
            if (this.DataSourceFrom == ControlDataSourceFrom_Enum.DataProvider &&
                (ControlType == LanviRaControlType_Enum.ComboBox ||
                 ControlType == LanviRaControlType_Enum.RadioButton ||
                 ControlType == LanviRaControlType_Enum.DynamicCombo ||
                 ControlType == LanviRaControlType_Enum.ComboBox2 ||
                 (ControlType == LanviRaControlType_Enum.Edit && InputType == Jalnora.Genexus.Common.Properties.ATT.InputType_Enum.Descriptions)))
            {
                if (this.DataProvider == null)
                {
                    output.Add(new OutputError(Messages.DataProviderPropertyCannotBeEmpty, MessageLevel.Error,
                        new FormDesignerPosition(this)));
                    valid = false;
                }
                else
                {
                    // The `as` cast turns a reference that resolves to something other than a data
                    // provider into null. Null then flows through the next two lines, so both "not
                    // a data provider" and "no output SDT" end in the same error below.
                    var dp = this.DataProvider.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.DataProvider;

                    KBObjectReference outputSDTReference = dp == null ? null : dp.GetPropertyValue<KBObjectReference>("OutputSDT");
                    // The output SDT is resolved against the data provider's own model, not
                    // against the form designer part's model used one line earlier.
                    SDT dataProviderSDT = outputSDTReference == null ? null : outputSDTReference.GetKBObject(dp.Model) as SDT;
                    if (dataProviderSDT == null)
                    {
                        // When the reference did not resolve to a data provider, its ToString is
                        // used in the message instead of a name.
                        output.Add(new OutputError(String.Format(Messages.DataProviderOutputSDTNotFound, dp != null ? dp.Name : this.DataProvider.ToString()), MessageLevel.Error, new FormDesignerPosition(this)));
                        valid = false;
                    }
                    else
                    {
                        // Either the data provider's OutputCollection property or a collection
                        // root in the SDT is enough. Only when both are false is the error
                        // reported. The field checks after it still run.
                        if (!dp.GetPropertyValue<bool>("OutputCollection") && !dataProviderSDT.SDTStructure.Root.IsCollection)
                        {
                            output.Add(new OutputError(Messages.TheSDTReturnedByDataproviderMustBeCollection, MessageLevel.Error, new FormDesignerPosition(this)));
                            valid = false;
                        }

                        // For the two combo types only, an output SDT named exactly
                        // "K2BT_ExtendedControlValues" skips all item-name checks. The name is
                        // compared with ==, so the match is case-sensitive, unlike the field-name
                        // lookups below.
                        bool extendedControlValues = (ControlType == LanviRaControlType_Enum.ComboBox2 || ControlType == LanviRaControlType_Enum.DynamicCombo) &&
                            dataProviderSDT.Name == "K2BT_ExtendedControlValues";

                        if (!extendedControlValues)
                        {
                            #region Checks the property ItemValues

                            if (string.IsNullOrEmpty(this.DataProviderItemValues))
                            {
                                output.Add(new OutputError(Messages.ItemValueCannotBeEmptyIfDataSourceIsDataProvider,
                                           MessageLevel.Error, new FormDesignerPosition(this)));
                                valid = false;
                            }
                            else
                            {
                                // Only the root's direct items are searched, not nested levels.
                                // The `as SDTItem` cast means a match that is not an SDTItem is
                                // reported as not found.
                                var itemValue = dataProviderSDT.SDTStructure.Root.Items.FirstOrDefault(i => i.Name.Equals(this.DataProviderItemValues, StringComparison.InvariantCultureIgnoreCase)) as Jalnora.Genexus.Common.Parts.SDT.SDTItem;
                                if (itemValue == null)
                                {
                                    output.Add(new OutputError(
                                        String.Format(Messages.FieldNotFoundInDataProvider, this.DataProviderItemValues, dp.Name),
                                        MessageLevel.Error, new FormDesignerPosition(this)));
                                    valid = false;
                                }
                            }

                            #endregion

                            #region Checks the property ItemDescription

                            if (String.IsNullOrEmpty(DataProviderItemDescriptions))
                            {
                                output.Add(new OutputError(Messages.ItemDescriptionCannotBeEmptyIfDataSourceIsDataProvider, MessageLevel.Error,
                                    new FormDesignerPosition(this)));
                                valid = false;
                            }
                            else
                            {
                                var itemDescriptionItem = dataProviderSDT.SDTStructure.Root.Items.FirstOrDefault(i => i.Name.Equals(this.DataProviderItemDescriptions, StringComparison.InvariantCultureIgnoreCase)) as Jalnora.Genexus.Common.Parts.SDT.SDTItem;
                                // A matching field is accepted only when its type is one of the
                                // three character types; any other type produces its own error.
                                if (itemDescriptionItem != null)
                                {
                                    if (itemDescriptionItem.Type != eDBType.CHARACTER &&
                                        itemDescriptionItem.Type != eDBType.VARCHAR &&
                                        itemDescriptionItem.Type != eDBType.LONGVARCHAR)
                                    {
                                        output.Add(new OutputError(String.Format(Messages.DataProviderItemDescriptionMustBeString, this.DataProviderItemDescriptions), MessageLevel.Error,
                                        new FormDesignerPosition(this)));
                                        valid = false;
                                    }

                                }
                                else
                                {
                                    output.Add(new OutputError(
                                       String.Format(Messages.FieldNotFoundInDataProvider, this.DataProviderItemDescriptions, dp.Name),
                                       MessageLevel.Error, new FormDesignerPosition(this)));
                                    valid = false;
                                }

                            }

                            #endregion

                            // The helper is called before `&& valid` is evaluated, so all three
                            // optional fields are always checked and reported. Putting valid first
                            // would short-circuit and hide later errors once valid is false.
                            valid = this.ValidateThatSDTFieldExists(output, dp, dataProviderSDT, DataProviderItemImages) && valid;
                            valid = this.ValidateThatSDTFieldExists(output, dp, dataProviderSDT, DataProviderItemDetails) && valid;
                            valid = this.ValidateThatSDTFieldExists(output, dp, dataProviderSDT, DataProviderItemTrailingText) && valid;
                        }
                    }
                }
            }

            // The image-region check does not return early, so both the generator error and any
            // error reported by the data provider property check can appear together.
            if (ControlType == LanviRaControlType_Enum.ImageRegionsDefinition)
            {
                if (((WebFormNode)this.FormDesignerPart.RootElement).WebFormGenerator != WebFormGenerators_Enum.WebForm)
                {
                    valid = false;
                    output.Add(new OutputError(Messages.ImageRegionSelectorCanInlyBeUsedInRWD, MessageLevel.Error, 
                        new FormDesignerPosition(this)));
                }

                // IsValidPropertyValue is passed the output and this node's position, so any
                // messages it adds point at this node. Here only its boolean result is used.
                if (!Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.ImageRegionsDefinitionDataproviderProperty.IsValidPropertyValue(this.Model, this.ImageRegionsDefinitionDataprovider, output, new FormDesignerPosition(this)))
                {
                    valid = false;
                }
            }
            // This point is reached only when no early stepper return happened. The result is
            // false if any check cleared valid.
            return valid;
        }

        /// <summary>
        /// Null or empty field names count as valid, because these fields are optional. A non-empty
        /// name must match a top-level SDT field, ignoring case, and that field must be an SDTItem.
        /// The caller only passes a dp that was resolved, because the output SDT it comes with was
        /// found through it, so dp.Name is available for the message.
        /// </summary>
        private bool ValidateThatSDTFieldExists(Jalnora.Common.Diagnostics.OutputMessages output, Jalnora.Genexus.Common.Objects.DataProvider dp, Jalnora.Genexus.Common.Objects.SDT dataProviderSDT, string fieldName)
        {
            if (!string.IsNullOrEmpty(fieldName))
            {
                Jalnora.Common.Helpers.Structure.IStructureItem disableItemSDT = dataProviderSDT.SDTStructure.Root.Items.FirstOrDefault(i => i.Name.Equals(fieldName, StringComparison.InvariantCultureIgnoreCase));
                if (!(disableItemSDT is Jalnora.Genexus.Common.Parts.SDT.SDTItem))
                {
                    output.Add(new OutputError(String.Format(Messages.FieldNotFoundInDataProvider, fieldName, dp.Name), MessageLevel.Error,
                        new FormDesignerPosition(this)));
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Returns the parent's type information. A variable or SDT variable parent always yields
        /// its TypeInfo. An attribute parent yields TypeInfo only when its Attribute is set, and
        /// null otherwise. Any other parent throws WebPanelDesignerException, so callers must
        /// handle both null and the exception.
        /// </summary>
        public Jalnora.Genexus.Common.ITypedObject GetTypedObject()
        {
            if (this.Parent is Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.VariableNode)
            {
                return ((Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.VariableNode)(this.Parent)).TypeInfo;
            }
            else if (this.Parent is Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.AttributeNode)
            {
                if (((Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.AttributeNode)(this.Parent)).Attribute != null)
                {
                    return ((Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.AttributeNode)(this.Parent)).TypeInfo;
                }
                return null;
            }
            else if (this.Parent is Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.SDTVariableNode)
            {
                return ((Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.SDTVariableNode)(this.Parent)).TypeInfo;
            }
            throw new Jalnora.SELDAZO.WebPanelBuilderGen.Exception.WebPanelDesignerException(Messages.PELRETECUnableToGetTypeInformationControlInfo);
        }

        /// <summary>
        /// EnableAddItem is ignored for every other control type. Example: a ComboBox with
        /// EnableAddItem true still returns false, while ComboBox2 with the same setting returns
        /// true.
        /// </summary>
        public bool HasAddItemEnabled()
        {
            if (this.ControlType == LanviRaControlType_Enum.DynamicCombo ||
                this.ControlType == LanviRaControlType_Enum.AutocompleteControlType ||
                this.ControlType == LanviRaControlType_Enum.ComboBox2)
            {
                return this.EnableAddItem;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// The help page id is a fixed value and does not change with ControlType.
        /// </summary>
        public override int GetHelpPageId()
        {
            return 20028;
        }

        #endregion


        /// <summary>
        /// Explicit implementation that exposes the node's model to IControlInfoProperties. Inside
        /// it, this.Model resolves to the model member the class inherits, not to this interface
        /// member, so the getter does not call itself.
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
