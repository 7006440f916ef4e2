/*
 * Holds the control settings of one field in a web-form designer tree and checks them before
 * generation. Almost every property keeps no field of its own: it reads and writes the node's
 * Attributes collection through the singleton Instance of a property-definition class. That
 * attribute bag is the only state, and it is shared with any helper handed this node or that
 * collection. The parent node decides editability and type information, while the form root's
 * generator setting and the data provider's output SDT drive InternalValidateData. Validation adds
 * errors to the OutputMessages passed in and mostly keeps going, so one run can report several
 * problems.
 */
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.CustomTypes;
using static Artech.Genexus.Common.Properties.ATT;
using LanviRa.Utils;
using LanviRa.Utils.PropertiesDefinition;
using System.Linq;
using Artech.Architecture.Common;
using Artech.Common.Diagnostics;
using Artech.Common.Helpers.Structure;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.Common.ControlInfoHelpers;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using System;
using System.Linq;
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Artech.GXplorer.Common;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using LanviRa.Resources;
using System;

namespace Jalnora.SELDAZO.WebPanelBuilderGen
{
    namespace Nodes
    {
        using Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions;
        using Messages = LanviRa.Resources.Messages;
        using OutputError = Artech.Common.Diagnostics.OutputError;
        using BasedOnReference = Jalnora.SELDAZO.Common.Types.BasedOnReference;
        using ToggleStyle = Jalnora.SELDAZO.Common.Types.ToggleStyle;
        using OutputValue = Jalnora.SELDAZO.Common.Types.OutputValue;
        using DecimalSeparatorInput = Jalnora.SELDAZO.Common.Types.DecimalSeparatorInput;
        using CasingValue = Jalnora.SELDAZO.Common.Types.CasingValue;
        using ConditionType = Jalnora.SELDAZO.Common.Types.ConditionType;
        /// <summary>
        /// ImageProperties and CaptionProperties both name ControlType, the same property that
        /// InternalCaption turns into text. Because these names are plain strings, renaming the
        /// ControlType property would not update them.
        /// </summary>
        [NodeDefinition("ControlInfo", false, "ControlInfo",
            ImageProperties = "ControlType",
            InternalNameVisible = false,
            CaptionProperties = "ControlType")]
        public class ControlInfoNode : BaseDesignerNode, IGetTypedObject, IControlInfoProperties
        {
            /// <summary>
            /// Passes the parent node and the owning designer part to the base. Parent is what
            /// FieldIsEditable, GetTypedObject and the collection and readonly checks in validation
            /// inspect, and FormDesignerPart supplies the model and form root used there.
            /// </summary>
            public ControlInfoNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart)
                : base(parent, formDesignerPart)
            { }

            /// <summary>
            /// The caption comes from a description of the current ControlType, not from any stored
            /// name, so it follows every change to that property.
            /// </summary>
            public override string InternalCaption
            {
                get
                {
                    // The full namespace selects the Common ControlInfo ControlTypeProperty. That
                    // is a different class from the builder-local
                    // PropertyDefinitions.ControlTypeProperty that stores the value.
                    return Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.ControlTypeProperty.GetControlTypeDescription(ControlType);
                }
            }

            #region Node Properties
            /// <summary>
            /// The PropertyDefinitions prefix resolves to this builder's own PropertyDefinitions
            /// namespace. Storage therefore goes through that definition, while the description and
            /// the collection-support check are asked of the Common ControlInfo one.
            /// </summary>
            [NodePropertyDefinition(Definition = typeof(PropertyDefinitions.ControlTypeProperty))]
            public LanviRaControlType_Enum ControlType
            {
                // The cast assumes the attribute bag holds a LanviRaControlType_Enum for this key.
                // Each read goes back to the bag, so validation, which branches on this value many
                // times, always sees the current stored value.
                get { return (LanviRaControlType_Enum)PropertyDefinitions.ControlTypeProperty.Instance.GetValue(Attributes); }
                set { PropertyDefinitions.ControlTypeProperty.Instance.SetValue(Attributes, value); }
            }

            /// <summary>
            /// In validation, InputType is passed with ControlType to Helpers.HasItemDescriptions,
            /// so it helps decide whether the data-provider field checks run at all.
            /// </summary>
            [NodePropertyDefinition(Definition = typeof(InputTypeProperty))]
            public InputType_Enum InputType
            {
                get { return (InputType_Enum)InputTypeProperty.Instance.GetValue(Attributes); }
                set { InputTypeProperty.Instance.SetValue(Attributes, value); }
            }

            /// <summary>
            /// Only the DataProvider value turns on the data-provider checks in
            /// InternalValidateData; any other value skips that whole block.
            /// </summary>
            [NodePropertyDefinition(Definition = typeof(DatasourceFromProperty))]
            public ControlDataSourceFrom_Enum DataSourceFrom
            {
                get { return (ControlDataSourceFrom_Enum)DatasourceFromProperty.Instance.GetValue(Attributes); }
                set { DatasourceFromProperty.Instance.SetValue(Attributes, value); }
            }

            /// <summary>
            /// Stores only the reference. It is resolved to an object inside InternalValidateData
            /// on each run, where a null reference, a null resolution and an object that is not a
            /// DataProvider all give the same empty-provider error.
            /// </summary>
            [NodePropertyDefinition(Definition = typeof(DatasourceDataProviderProperty))]
            public KBObjectReference DataProvider
            {
                get { return (KBObjectReference)DatasourceDataProviderProperty.Instance.GetValue(Attributes); }
                set { DatasourceDataProviderProperty.Instance.SetValue(Attributes, value); }
            }

            /// <summary>
            /// The parameters of the data-provider call are stored next to the reference;
            /// InternalValidateData does not inspect them.
            /// </summary>
            [NodePropertyDefinition(Definition = typeof(DatasourceDataproviderParametersProperty))]
            public ObjectParametersType Parameters
            {
                get { return (ObjectParametersType)DatasourceDataproviderParametersProperty.Instance.GetValue(Attributes); }
                set { DatasourceDataproviderParametersProperty.Instance.SetValue(Attributes, value); }
            }

            /// <summary>
            /// InternalValidateData reads none of the six BasedOnReference Item* properties
            /// directly. Its field checks use the DataProviderItem* strings further down, which
            /// name fields of the provider's output.
            /// </summary>
            [NodePropertyDefinition(Definition = typeof(ItemValuesProperty))]
            public BasedOnReference ItemValues
            {
                get { return (BasedOnReference)ItemValuesProperty.Instance.GetValue(Attributes); }
                set { ItemValuesProperty.Instance.SetValue(Attributes, value); }
            }

            [NodePropertyDefinition(Definition = typeof(ItemDescriptionsProperty))]
            public BasedOnReference ItemDescriptions
            {
                get { return (BasedOnReference)ItemDescriptionsProperty.Instance.GetValue(Attributes); }
                set { ItemDescriptionsProperty.Instance.SetValue(Attributes, value); }
            }

            [NodePropertyDefinition(Definition = typeof(ItemImagesProperty))]
            public BasedOnReference ItemImages
            {
                get { return (BasedOnReference)ItemImagesProperty.Instance.GetValue(Attributes); }
                set { ItemImagesProperty.Instance.SetValue(Attributes, value); }
            }

            [NodePropertyDefinition(Definition = typeof(ItemDetailsProperty))]
            public BasedOnReference ItemDetails
            {
                get { return (BasedOnReference)ItemDetailsProperty.Instance.GetValue(Attributes); }
                set { ItemDetailsProperty.Instance.SetValue(Attributes, value); }
            }

            [NodePropertyDefinition(Definition = typeof(ItemTrailingTextProperty))]
            public BasedOnReference ItemTrailingText
            {
                get { return (BasedOnReference)ItemTrailingTextProperty.Instance.GetValue(Attributes); }
                set { ItemTrailingTextProperty.Instance.SetValue(Attributes, value); }
            }

            [NodePropertyDefinition(Definition = typeof(ItemCategoryProperty))]
            public BasedOnReference ItemCategory
            {
                get { return (BasedOnReference)ItemCategoryProperty.Instance.GetValue(Attributes); }
                set { ItemCategoryProperty.Instance.SetValue(Attributes, value); }
            }

            /// <summary>
            /// Names the output SDT field that supplies item values. When the data-provider checks
            /// apply, it must be non-empty and match a top-level item name regardless of case, so
            /// "id" matches a field named "Id".
            /// </summary>
            [NodePropertyDefinition(Definition = typeof(DataProviderItemValuesProperty))]
            public string DataProviderItemValues
            {
                get { return (string)DataProviderItemValuesProperty.Instance.GetValue(Attributes); }
                set { DataProviderItemValuesProperty.Instance.SetValue(Attributes, value); }
            }

            /// <summary>
            /// Names the field that supplies item descriptions. Beyond the existence check,
            /// validation also requires that field to be a text type.
            /// </summary>
            [NodePropertyDefinition(Definition = typeof(DataProviderItemDescriptionsProperty))]
            public string DataProviderItemDescriptions
            {
                get { return (string)DataProviderItemDescriptionsProperty.Instance.GetValue(Attributes); }
                set { DataProviderItemDescriptionsProperty.Instance.SetValue(Attributes, value); }
            }

            /// <summary>
            /// Optional. Left empty it passes validation, but a non-empty name must match a
            /// top-level output field, as checked by ValidateThatSDTFieldExists.
            /// </summary>
            [NodePropertyDefinition(Definition = typeof(DataproviderItemImagesProperty))]
            public string DataProviderItemImages
            {
                get { return (string)DataproviderItemImagesProperty.Instance.GetValue(Attributes); }
                set { DataproviderItemImagesProperty.Instance.SetValue(Attributes, value); }
            }

            /// <summary>
            /// Follows the same optional rule as the images field: empty is accepted, and a
            /// non-empty name must exist among the output SDT's root items.
            /// </summary>
            [NodePropertyDefinition(Definition = typeof(DataproviderItemDetailsProperty))]
            public string DataProviderItemDetails
            {
                get { return (string)DataproviderItemDetailsProperty.Instance.GetValue(Attributes); }
                set { DataproviderItemDetailsProperty.Instance.SetValue(Attributes, value); }
            }

            /// <summary>
            /// Also optional and checked like the images and details fields. All three checks run
            /// even after an earlier failure, because their results are combined with a
            /// non-short-circuiting &amp;=.
            /// </summary>
            [NodePropertyDefinition(Definition = typeof(DataproviderItemTrailingTextProperty))]
            public string DataProviderItemTrailingText
            {
                get { return (string)DataproviderItemTrailingTextProperty.Instance.GetValue(Attributes); }
                set { DataproviderItemTrailingTextProperty.Instance.SetValue(Attributes, value); }
            }

            /// <summary>
            /// The bool getters unbox directly, so they rely on the definition returning a boolean
            /// for this key. Unboxing a null would throw rather than read as false.
            /// </summary>
            [NodePropertyDefinition(Definition = typeof(SortDescriptionsProperty))]
            public bool SortDescriptions
            {
                get { return (bool)SortDescriptionsProperty.Instance.GetValue(Attributes); }
                set { SortDescriptionsProperty.Instance.SetValue(Attributes, value); }
            }

            [NodePropertyDefinition(Definition = typeof(FilterOperatorProperty))]
            public FilterOperator_Enum FilterOperator
            {
                get { return (FilterOperator_Enum)FilterOperatorProperty.Instance.GetValue(Attributes); }
                set { FilterOperatorProperty.Instance.SetValue(Attributes, value); }
            }

            [NodePropertyDefinition(Definition = typeof(CaseSensitiveProperty))]
            public bool CaseSensitive
            {
                get { return (bool)CaseSensitiveProperty.Instance.GetValue(Attributes); }
                set { CaseSensitiveProperty.Instance.SetValue(Attributes, value); }
            }

            /// <summary>
            /// Read with an int unboxing cast. The value is stored and returned as given, with no
            /// range check in this class.
            /// </summary>
            [NodePropertyDefinition(Definition = typeof(SuggestMaxItemsProperty))]
            public int SuggestMaxItems
            {
                get { return (int)SuggestMaxItemsProperty.Instance.GetValue(Attributes); }
                set { SuggestMaxItemsProperty.Instance.SetValue(Attributes, value); }
            }

            /// <summary>
            /// EmptyItem pairs with EmptyItemText below, but nothing in this class ties the two
            /// together or checks the text.
            /// </summary>
            [NodePropertyDefinition(Definition = typeof(EmptyItemProperty))]
            public bool EmptyItem
            {
                get { return (bool)EmptyItemProperty.Instance.GetValue(Attributes); }
                set { EmptyItemProperty.Instance.SetValue(Attributes, value); }
            }

            [NodePropertyDefinition(Definition = typeof(EmptyItemTextProperty))]
            public string EmptyItemText
            {
                get { return (string)EmptyItemTextProperty.Instance.GetValue(Attributes); }
                set { EmptyItemTextProperty.Instance.SetValue(Attributes, value); }
            }

            /// <summary>
            /// The fully qualified name selects the Common ControlInfo ControlTitleProperty
            /// explicitly, in both the attribute and the accessors, instead of leaving the simple
            /// name to be resolved by the imports.
            /// </summary>
            [NodePropertyDefinition(Definition = typeof(Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.ControlTitleProperty))]
            public string ControlTitle
            {
                get { return (string)Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.ControlTitleProperty.Instance.GetValue(Attributes); }
                set { Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.ControlTitleProperty.Instance.SetValue(Attributes, value); }
            }

            /// <summary>
            /// The switch and checkbox value pairs are free text. This class applies no format or
            /// type check to them.
            /// </summary>
            [NodePropertyDefinition(Definition = typeof(SwitchCheckedValueProperty))]
            public string SwitchCheckedValue
            {
                get { return (string)SwitchCheckedValueProperty.Instance.GetValue(Attributes); }
                set { SwitchCheckedValueProperty.Instance.SetValue(Attributes, value); }
            }

            [NodePropertyDefinition(Definition = typeof(SwitchUncheckedValueProperty))]
            public string SwitchUncheckedValue
            {
                get { return (string)SwitchUncheckedValueProperty.Instance.GetValue(Attributes); }
                set { SwitchUncheckedValueProperty.Instance.SetValue(Attributes, value); }
            }

            [NodePropertyDefinition(Definition = typeof(CheckedValueProperty))]
            public string CheckedValue
            {
                get { return (string)CheckedValueProperty.Instance.GetValue(Attributes); }
                set { CheckedValueProperty.Instance.SetValue(Attributes, value); }
            }

            [NodePropertyDefinition(Definition = typeof(UncheckValueProperty))]
            public string UncheckValue
            {
                get { return (string)UncheckValueProperty.Instance.GetValue(Attributes); }
                set { UncheckValueProperty.Instance.SetValue(Attributes, value); }
            }

            [NodePropertyDefinition(Definition = typeof(RadioDirectionProperty))]
            public RadioDirection_Enum RadioDirection
            {
                get { return (RadioDirection_Enum)RadioDirectionProperty.Instance.GetValue(Attributes); }
                set { RadioDirectionProperty.Instance.SetValue(Attributes, value); }
            }

            [NodePropertyDefinition(Definition = typeof(ConditionsProperty))]
            public ConditionType Conditions
            {
                get { return (ConditionType)ConditionsProperty.Instance.GetValue(Attributes); }
                set { ConditionsProperty.Instance.SetValue(Attributes, value); }
            }

            [NodePropertyDefinition(Definition = typeof(InstantiatedAttributesProperty))]
            public ParseAttributesList InstantiatedAttributes
            {
                get { return (ParseAttributesList)InstantiatedAttributesProperty.Instance.GetValue(Attributes); }
                set { InstantiatedAttributesProperty.Instance.SetValue(Attributes, value); }
            }

            [NodePropertyDefinition(Definition = typeof(ControlInfoValuesProperty))]
            public CT_GXTXVAL_type Values
            {
                get { return (CT_GXTXVAL_type)ControlInfoValuesProperty.Instance.GetValue(Attributes); }
                set { ControlInfoValuesProperty.Instance.SetValue(Attributes, value); }
            }

            /// <summary>
            /// Min, max and step are kept as strings. The only check in this class is the Stepper
            /// rule that none of the three be empty; no parsing or min-below-max ordering is done
            /// here.
            /// </summary>
            [NodePropertyDefinition(Definition = typeof(NumericControlTypeMinProperty))]
            public string NumericControlTypeMinValue
            {
                get { return (string)NumericControlTypeMinProperty.Instance.GetValue(Attributes); }
                set { NumericControlTypeMinProperty.Instance.SetValue(Attributes, value); }
            }

            [NodePropertyDefinition(Definition = typeof(NumericControlTypeMaxProperty))]
            public string NumericControlTypeMaxValue
            {
                get { return (string)NumericControlTypeMaxProperty.Instance.GetValue(Attributes); }
                set { NumericControlTypeMaxProperty.Instance.SetValue(Attributes, value); }
            }

            [NodePropertyDefinition(Definition = typeof(NumericControlTypeStepProperty))]
            public string NumericControlTypeStep
            {
                get { return (string)NumericControlTypeStepProperty.Instance.GetValue(Attributes); }
                set { NumericControlTypeStepProperty.Instance.SetValue(Attributes, value); }
            }

            /// <summary>
            /// Both slider flags are only stored and returned; neither takes part in validation in
            /// this class.
            /// </summary>
            [NodePropertyDefinition(Definition = typeof(NumericSliderNumberVisibleProperty))]
            public bool NumericSliderNumberVisible
            {
                get { return (bool)NumericSliderNumberVisibleProperty.Instance.GetValue(Attributes); }
                set { NumericSliderNumberVisibleProperty.Instance.SetValue(Attributes, value); }
            }

            [NodePropertyDefinition(Definition = typeof(NumericSliderNumberReadonlyProperty))]
            public bool NumericSliderNumberReadonly
            {
                get { return (bool)NumericSliderNumberReadonlyProperty.Instance.GetValue(Attributes); }
                set { NumericSliderNumberReadonlyProperty.Instance.SetValue(Attributes, value); }
            }

            /// <summary>
            /// NoResultsFoundText, IncludeSearch and SearchFieldInviteMessage are stored and
            /// returned unchecked. Nothing here makes the invite message depend on IncludeSearch.
            /// </summary>
            [NodePropertyDefinition(Definition = typeof(NoResultsFoundTextProperty))]
            public string NoResultsFoundText
            {
                get { return (string)NoResultsFoundTextProperty.Instance.GetValue(Attributes); }
                set { NoResultsFoundTextProperty.Instance.SetValue(Attributes, value); }
            }

            [NodePropertyDefinition(Definition = typeof(IncludeSearchProperty))]
            public bool IncludeSearch
            {
                get { return (bool)IncludeSearchProperty.Instance.GetValue(Attributes); }
                set { IncludeSearchProperty.Instance.SetValue(Attributes, value); }
            }

            [NodePropertyDefinition(Definition = typeof(SearchFieldInviteMessageProperty))]
            public string SearchFieldInviteMessage
            {
                get { return (string)SearchFieldInviteMessageProperty.Instance.GetValue(Attributes); }
                set { SearchFieldInviteMessageProperty.Instance.SetValue(Attributes, value); }
            }

            /// <summary>
            /// This is the raw stored flag. Validation and HasAddItemEnabled ask
            /// ControlInfoPropertiesHelper.GetEnableAddItemEffectiveValue instead, so a true value
            /// here does not by itself make add-item active.
            /// </summary>
            [NodePropertyDefinition(Definition = typeof(EnableAddItemProperty))]
            public bool EnableAddItem
            {
                get { return (bool)EnableAddItemProperty.Instance.GetValue(Attributes); }
                set { EnableAddItemProperty.Instance.SetValue(Attributes, value); }
            }

            [NodePropertyDefinition(Definition = typeof(AddItemCaptionProperty))]
            public string AddItemCaption
            {
                get { return (string)AddItemCaptionProperty.Instance.GetValue(Attributes); }
                set { AddItemCaptionProperty.Instance.SetValue(Attributes, value); }
            }

            /// <summary>
            /// For DynamicCombo, CheckBoxesCombo and SuggestLanviRa, a null reference here is an
            /// error whenever the effective add-item value is true.
            /// </summary>
            [NodePropertyDefinition(Definition = typeof(AddItemComponentProperty))]
            public KBObjectReference AddItemComponent
            {
                get { return (KBObjectReference)AddItemComponentProperty.Instance.GetValue(Attributes); }
                set { AddItemComponentProperty.Instance.SetValue(Attributes, value); }
            }

            [NodePropertyDefinition(Definition = typeof(AddItemComponentParametersProperty))]
            public ObjectParametersType AddItemParameters
            {
                get { return (ObjectParametersType)AddItemComponentParametersProperty.Instance.GetValue(Attributes); }
                set { AddItemComponentParametersProperty.Instance.SetValue(Attributes, value); }
            }

            [NodePropertyDefinition(Definition = typeof(AddItemComponentTitleProperty))]
            public string AddItemComponentTitle
            {
                get { return (string)AddItemComponentTitleProperty.Instance.GetValue(Attributes); }
                set { AddItemComponentTitleProperty.Instance.SetValue(Attributes, value); }
            }

            /// <summary>
            /// Holds only the reference. SetAsContextualDefaultForAttribute resolves it, and a
            /// non-null value makes validation look up the related transaction and check the
            /// attribute against it, whatever the control type.
            /// </summary>
            [NodePropertyDefinition(Definition = typeof(SetAsContextualDefaultForCtlProperty))]
            public KBObjectReference SetAsContextualDefaultFor
            {
                get { return (KBObjectReference)SetAsContextualDefaultForCtlProperty.Instance.GetValue(Attributes); }
                set { SetAsContextualDefaultForCtlProperty.Instance.SetValue(Attributes, value); }
            }

            /// <summary>
            /// Returns null when no reference is set, and also when the reference resolves to an
            /// object that is not an Attribute, because of the as-cast. Each read resolves again
            /// against FormDesignerPart.Model.
            /// </summary>
            public Artech.Genexus.Common.Objects.Attribute SetAsContextualDefaultForAttribute
            {
                get { return (SetAsContextualDefaultFor != null) ? (SetAsContextualDefaultFor.GetKBObject(FormDesignerPart.Model)) as Artech.Genexus.Common.Objects.Attribute : null; }
            }

            [NodePropertyDefinition(Definition = typeof(ShowSelectionAsTagsProperty))]
            public bool ShowSelectionAsTags
            {
                get { return (bool)ShowSelectionAsTagsProperty.Instance.GetValue(Attributes); }
                set { ShowSelectionAsTagsProperty.Instance.SetValue(Attributes, value); }
            }

            /// <summary>
            /// Read as an int with no bound enforced here, so zero or negative values come back
            /// unchanged.
            /// </summary>
            [NodePropertyDefinition(Definition = typeof(HeaderMaxVisibleItemsProperty))]
            public int HeaderMaxVisibleItems
            {
                get { return (int)HeaderMaxVisibleItemsProperty.Instance.GetValue(Attributes); }
                set { HeaderMaxVisibleItemsProperty.Instance.SetValue(Attributes, value); }
            }

            /// <summary>
            /// The getter casts to the Common.Types ToggleStyle aliased above, while the setter
            /// converts to the same-named type in the Common ControlInfo namespace before storing.
            /// Callers therefore only ever handle the Types version.
            /// </summary>
            [NodePropertyDefinition(Definition = typeof(ToggleStyleProperty))]
            public ToggleStyle ToggleStyle
            {
                get { return (ToggleStyle)ToggleStyleProperty.Instance.GetValue(Attributes); }
                set { ToggleStyleProperty.Instance.SetValue(Attributes, (Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.ToggleStyle)value); }
            }

            [NodePropertyDefinition(Definition = typeof(SwitchOnProperty))]
            public string SwitchOn
            {
                get { return (string)SwitchOnProperty.Instance.GetValue(Attributes); }
                set { SwitchOnProperty.Instance.SetValue(Attributes, value); }
            }

            [NodePropertyDefinition(Definition = typeof(SwitchOffProperty))]
            public string SwitchOff
            {
                get { return (string)SwitchOffProperty.Instance.GetValue(Attributes); }
                set { SwitchOffProperty.Instance.SetValue(Attributes, value); }
            }

            [NodePropertyDefinition(Definition = typeof(MaskProperty))]
            public string Mask
            {
                get { return (string)MaskProperty.Instance.GetValue(Attributes); }
                set { MaskProperty.Instance.SetValue(Attributes, value); }
            }

            [NodePropertyDefinition(Definition = typeof(IsNumericMaskProperty))]
            public bool IsNumericMask
            {
                get { return (bool)IsNumericMaskProperty.Instance.GetValue(Attributes); }
                set { IsNumericMaskProperty.Instance.SetValue(Attributes, value); }
            }

            /// <summary>
            /// Follows the same two-type pattern as ToggleStyle: set converts to the ControlInfo
            /// CasingValue, and get casts to the Common.Types one.
            /// </summary>
            [NodePropertyDefinition(Definition = typeof(CasingProperty))]
            public CasingValue Casing
            {
                get { return (CasingValue)CasingProperty.Instance.GetValue(Attributes); }
                set { CasingProperty.Instance.SetValue(Attributes, (Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.CasingValue)value); }
            }

            /// <summary>
            /// OutputValue uses the same conversion on set, so the stored object is the
            /// ControlInfo-namespace type, while the getter hands back the Common.Types alias.
            /// </summary>
            [NodePropertyDefinition(Definition = typeof(OutputValueProperty))]
            public OutputValue OutputValue
            {
                get { return (OutputValue)OutputValueProperty.Instance.GetValue(Attributes); }
                set { OutputValueProperty.Instance.SetValue(Attributes, (Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.OutputValue)value); }
            }

            /// <summary>
            /// DecimalSeparatorInput is likewise stored as the ControlInfo-namespace type and read
            /// back as the Common.Types alias.
            /// </summary>
            [NodePropertyDefinition(Definition = typeof(DecimalSeparatorInputProperty))]
            public DecimalSeparatorInput DecimalSeparatorInput
            {
                get { return (DecimalSeparatorInput)DecimalSeparatorInputProperty.Instance.GetValue(Attributes); }
                set { DecimalSeparatorInputProperty.Instance.SetValue(Attributes, (Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.DecimalSeparatorInput)value); }
            }

            /// <summary>
            /// Storage goes through the builder-local PropertyDefinitions definition. Validation
            /// passes this value to the Common ControlInfo
            /// ImageRegionsDefinitionDataproviderProperty.IsValidPropertyValue instead.
            /// </summary>
            [NodePropertyDefinition(Definition = typeof(PropertyDefinitions.ImageRegionsDefinitionDataproviderProperty))]
            public KBObjectReference ImageRegionsDefinitionDataprovider
            {
                get { return (KBObjectReference)PropertyDefinitions.ImageRegionsDefinitionDataproviderProperty.Instance.GetValue(Attributes); }
                set { PropertyDefinitions.ImageRegionsDefinitionDataproviderProperty.Instance.SetValue(Attributes, value); }
            }

            [NodePropertyDefinition(Definition = typeof(ImageRegionsDefinitionDataproviderParametersProperty))]
            public ObjectParametersType ImageRegionsDefinitionDataproviderParameters
            {
                get { return (ObjectParametersType)ImageRegionsDefinitionDataproviderParametersProperty.Instance.GetValue(Attributes); }
                set { ImageRegionsDefinitionDataproviderParametersProperty.Instance.SetValue(Attributes, value); }
            }
            /// <summary>
            /// The reference and parameters for the color option picker are only stored;
            /// InternalValidateData runs no check on them.
            /// </summary>
            [NodePropertyDefinition(Definition = typeof(ColorOptionPickerDataproviderProperty))]
            public KBObjectReference ColorOptionPickerDataprovider
            {
                get { return (KBObjectReference)ColorOptionPickerDataproviderProperty.Instance.GetValue(Attributes); }
                set { ColorOptionPickerDataproviderProperty.Instance.SetValue(Attributes, value); }
            }
            
            [NodePropertyDefinition(Definition = typeof(ColorOptionPickerDataproviderParametersProperty))]
            public ObjectParametersType ColorOptionPickerDataproviderParameters
            {
                get { return (ObjectParametersType)ColorOptionPickerDataproviderParametersProperty.Instance.GetValue(Attributes); }
                set { ColorOptionPickerDataproviderParametersProperty.Instance.SetValue(Attributes, value); }
            }

            /// <summary>
            /// Each enable flag is followed by its caption. The caption is kept even when the flag
            /// is off, and this class enforces no pairing rule.
            /// </summary>
            [NodePropertyDefinition(Definition = typeof(EnableClearSelectionActionProperty))]
            public bool EnableClearSelectionAction
            {
                get { return (bool)EnableClearSelectionActionProperty.Instance.GetValue(Attributes); }
                set { EnableClearSelectionActionProperty.Instance.SetValue(Attributes, value); }
            }
            [NodePropertyDefinition(Definition = typeof(ClearSelectionActionCaptionProperty))]
            public string ClearSelectionActionCaption
            {
                get { return (string)ClearSelectionActionCaptionProperty.Instance.GetValue(Attributes); }
                set { ClearSelectionActionCaptionProperty.Instance.SetValue(Attributes, value); }
            }
            [NodePropertyDefinition(Definition = typeof(EnableSelectAllActionProperty))]
            public bool EnableSelectAllAction
            {
                get { return (bool)EnableSelectAllActionProperty.Instance.GetValue(Attributes); }
                set { EnableSelectAllActionProperty.Instance.SetValue(Attributes, value); }
            }
            [NodePropertyDefinition(Definition = typeof(SelectAllCaptionProperty))]
            public string SelectAllCaption
            {
                get { return (string)SelectAllCaptionProperty.Instance.GetValue(Attributes); }
                set { SelectAllCaptionProperty.Instance.SetValue(Attributes, value); }
            }
                                    
            [NodePropertyDefinition(Definition = typeof(NationalModeProperty))]
            public bool NationalMode
            {
                get { return (bool)NationalModeProperty.Instance.GetValue(Attributes); }
                set { NationalModeProperty.Instance.SetValue(Attributes, value); }
            }

            /// <summary>
            /// These two properties are typed by their own enums and stored as passed, with no
            /// conversion between namespaces on set, unlike ToggleStyle or Casing.
            /// </summary>
            [NodePropertyDefinition(Definition = typeof(PlaceholderNumberTypeProperty))]
            public PhoneInputPlaceholderNumberType PlaceholderNumberType
            {
                get { return (PhoneInputPlaceholderNumberType)PlaceholderNumberTypeProperty.Instance.GetValue(Attributes); }
                set { PlaceholderNumberTypeProperty.Instance.SetValue(Attributes, value); }
            }

            [NodePropertyDefinition(Definition = typeof(AutoPlaceholderProperty))]
            public PhoneInputAutoPlaceholder AutoPlaceholder
            {
                get { return (PhoneInputAutoPlaceholder)AutoPlaceholderProperty.Instance.GetValue(Attributes); }
                set { AutoPlaceholderProperty.Instance.SetValue(Attributes, value); }
            }

            /// <summary>
            /// Like HeaderMaxVisibleItems, this is read as an int with no bound check here, so zero
            /// or a negative number is returned unchanged.
            /// </summary>
            [NodePropertyDefinition(Definition = typeof(ControlInfoCollectionMaxSelectionSizeProperty))]
            public int MaxSelectionSize
            {
                get { return (int)ControlInfoCollectionMaxSelectionSizeProperty.Instance.GetValue(Attributes); }
                set { ControlInfoCollectionMaxSelectionSizeProperty.Instance.SetValue(Attributes, value); }
            }

            [NodePropertyDefinition(Definition = typeof(SuggestProperty))]
            public Suggest_Enum Suggest
            {
                get { return (Suggest_Enum)SuggestProperty.Instance.GetValue(Attributes); }
                set { SuggestProperty.Instance.SetValue(Attributes, value); }
            }

            [NodePropertyDefinition(Definition = typeof(NotifyContextChangeProperty))]            
            public bool NotifyContextChange
            {
                get { return (bool)NotifyContextChangeProperty.Instance.GetValue(Attributes); }
                set { NotifyContextChangeProperty.Instance.SetValue(Attributes, value); }
            }            
            /// <summary>
            /// Width and height are kept as text and are not parsed in this class.
            /// </summary>
            [NodePropertyDefinition(Definition = typeof(FCKEditorWidthProperty))]
            public string FCKEditorWidth
            {
                get { return (string)FCKEditorWidthProperty.Instance.GetValue(Attributes); }
                set { FCKEditorWidthProperty.Instance.SetValue(Attributes, value); }
            }
            [NodePropertyDefinition(Definition = typeof(FCKEditorHeightProperty))]
            public string FCKEditorHeight
            {
                get { return (string)FCKEditorHeightProperty.Instance.GetValue(Attributes); }
                set { FCKEditorHeightProperty.Instance.SetValue(Attributes, value); }
            }
            [NodePropertyDefinition(Definition = typeof(FCKEditorToolbarProperty))]
            public FCKEditorToolbarValues FCKEditorToolbar
            {
                get { return (FCKEditorToolbarValues)FCKEditorToolbarProperty.Instance.GetValue(Attributes); }
                set { FCKEditorToolbarProperty.Instance.SetValue(Attributes, value); }
            }
            [NodePropertyDefinition(Definition = typeof(FCKEditorToolbarCanCollapseProperty))]
            public bool FCKEditorToolbarCanCollapse
            {
                get { return (bool)FCKEditorToolbarCanCollapseProperty.Instance.GetValue(Attributes); }
                set { FCKEditorToolbarCanCollapseProperty.Instance.SetValue(Attributes, value); }
            }
            [NodePropertyDefinition(Definition = typeof(FCKEditorToolbarExpandedProperty))]
            public bool FCKEditorToolbarExpanded
            {
                get { return (bool)FCKEditorToolbarExpandedProperty.Instance.GetValue(Attributes); }
                set { FCKEditorToolbarExpandedProperty.Instance.SetValue(Attributes, value); }
            }
            /// <summary>
            /// The date limits are expressions stored as text. For SplitDatepickerLanviRa,
            /// validation hands the whole Attributes collection to SplitDatepickerValidationHelper
            /// rather than reading these getters.
            /// </summary>
            [NodePropertyDefinition(Definition = typeof(MinimumDateExpressionProperty))]
            public string MinimumDateExpression
            {
                get { return (string)MinimumDateExpressionProperty.Instance.GetValue(Attributes); }
                set { MinimumDateExpressionProperty.Instance.SetValue(Attributes, value); }
            }
            [NodePropertyDefinition(Definition = typeof(MaximumDateExpressionProperty))]
            public string MaximumDateExpression
            {
                get { return (string)MaximumDateExpressionProperty.Instance.GetValue(Attributes); }
                set { MaximumDateExpressionProperty.Instance.SetValue(Attributes, value); }
            }
            [NodePropertyDefinition(Definition = typeof(DayInviteMessageProperty))]
            public string DayInviteMessage
            {
                get { return (string)DayInviteMessageProperty.Instance.GetValue(Attributes); }
                set { DayInviteMessageProperty.Instance.SetValue(Attributes, value); }
            }
            [NodePropertyDefinition(Definition = typeof(MonthInviteMessageProperty))]
            public string MonthInviteMessage
            {
                get { return (string)MonthInviteMessageProperty.Instance.GetValue(Attributes); }
                set { MonthInviteMessageProperty.Instance.SetValue(Attributes, value); }
            }
            [NodePropertyDefinition(Definition = typeof(YearInviteMessageProperty))]
            public string YearInviteMessage
            {
                get { return (string)YearInviteMessageProperty.Instance.GetValue(Attributes); }
                set { YearInviteMessageProperty.Instance.SetValue(Attributes, value); }
            }
            [NodePropertyDefinition(Definition = typeof(HourInviteMessageProperty))]
            public string HourInviteMessage
            {
                get { return (string)HourInviteMessageProperty.Instance.GetValue(Attributes); }
                set { HourInviteMessageProperty.Instance.SetValue(Attributes, value); }
            }
            [NodePropertyDefinition(Definition = typeof(MinuteInviteMessageProperty))]
            public string MinuteInviteMessage
            {
                get { return (string)MinuteInviteMessageProperty.Instance.GetValue(Attributes); }
                set { MinuteInviteMessageProperty.Instance.SetValue(Attributes, value); }
            }
            /// <summary>
            /// ShowMonthAs, FieldControlType, DateFieldOrder and HourFormat are stored as passed.
            /// InternalValidateData does not read them directly.
            /// </summary>
            [NodePropertyDefinition(Definition = typeof(ShowMonthAsProperty))]
            public ShowMonthAs ShowMonthAs
            {
                get { return (ShowMonthAs)ShowMonthAsProperty.Instance.GetValue(Attributes); }
                set { ShowMonthAsProperty.Instance.SetValue(Attributes, value); }
            }
            [NodePropertyDefinition(Definition = typeof(FieldControlTypeProperty))]
            public FieldControlType FieldControlType
            {
                get { return (FieldControlType)FieldControlTypeProperty.Instance.GetValue(Attributes); }
                set { FieldControlTypeProperty.Instance.SetValue(Attributes, value); }
            }
            [NodePropertyDefinition(Definition = typeof(DateFieldOrderProperty))]
            public DateFieldOrder DateFieldOrder
            {
                get { return (DateFieldOrder)DateFieldOrderProperty.Instance.GetValue(Attributes); }
                set { DateFieldOrderProperty.Instance.SetValue(Attributes, value); }
            }
            [NodePropertyDefinition(Definition = typeof(HourFormatProperty))]
            public HourFormat HourFormat
            {
                get { return (HourFormat)HourFormatProperty.Instance.GetValue(Attributes); }
                set { HourFormatProperty.Instance.SetValue(Attributes, value); }
            }
            /// <summary>
            /// The start hour, end hour and minute step are expressions kept as strings, stored
            /// like the date limits above.
            /// </summary>
            [NodePropertyDefinition(Definition = typeof(StartHourProperty))]
            public string StartHourExpression
            {
                get { return (string)StartHourProperty.Instance.GetValue(Attributes); }
                set { StartHourProperty.Instance.SetValue(Attributes, value); }
            }
            [NodePropertyDefinition(Definition = typeof(EndHourProperty))]
            public string EndHourExpression
            {
                get { return (string)EndHourProperty.Instance.GetValue(Attributes); }
                set { EndHourProperty.Instance.SetValue(Attributes, value); }
            }
            [NodePropertyDefinition(Definition = typeof(MinuteStepProperty))]
            public string MinuteStepExpression
            {
                get { return (string)MinuteStepProperty.Instance.GetValue(Attributes); }
                set { MinuteStepProperty.Instance.SetValue(Attributes, value); }
            }
            #endregion

            /// <summary>
            /// Only a variable or SDT-variable parent that is not Readonly counts as editable. An
            /// attribute parent, and any other parent type, give false.
            /// </summary>
            public bool FieldIsEditable
            {
                get
                {
                    // The attribute parent is tested first and returns false whatever its
                    // settings, before any Readonly flag is consulted.
                    if (Parent is AttributeNode)
                        return false;
                    else if (Parent is VariableNode)
                        return !((Parent as VariableNode).Readonly);
                    else if (Parent is SDTVariableNode)
                        return !((Parent as SDTVariableNode).Readonly);

                    return false;
                }
            }

            /// <summary>
            /// Runs every rule that applies to the current ControlType and data source, adding an
            /// error positioned on this node for each failure. ret is cleared but checking
            /// continues, except for the Stepper's empty-value checks, which return false at once.
            /// </summary>
            protected override bool InternalValidateData(OutputMessages output)
            {
                // ret starts true and is only ever set to false or combined with later results, so
                // once false it stays false until the return.
                bool ret = true;

                // The null-conditional makes any non-variable parent compare as null, so only
                // collection variables are tested. For those, the Common helper must confirm that
                // the control type supports collections.
                if ((Parent as VariableNode)?.IsCollection == true && !Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.ControlTypeProperty.SupportsCollectionVariables(ControlType))
                {
                    // The message is formatted with the parent's InternalName first and the
                    // control type second.
                    output.Add(new OutputError(string.Format(Messages.VariableControlTypeNotValidForCollection, Parent.InternalName, this.ControlType), MessageLevel.Error, new FormDesignerPosition(this)));
                    ret = false;
                }

                // A Stepper needs the RichWeb generator, a parent variable that is not Readonly,
                // the named user control in the model, and non-empty step, min and max values.
                if (this.ControlType == LanviRaControlType_Enum.StepperLanviRa)
                {
                    // Assumes the form root is a WebFormNode; otherwise the as-cast gives null and
                    // the member access throws. Every generator check below makes the same
                    // assumption.
                    if ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.RichWeb)
                    {
                        output.Add(new OutputError(Messages.StepperOnlyAvailableInRWD, MessageLevel.Error, new FormDesignerPosition(this)));
                        ret = false;
                    }

                    // An attribute parent passes this check; only Readonly variable and
                    // SDT-variable parents fail it.
                    if ((Parent is VariableNode && (Parent as VariableNode).Readonly) ||
                        (Parent is SDTVariableNode && (Parent as SDTVariableNode).Readonly))
                    {
                        output.Add(new OutputError(Messages.StepperCannotBeUsedInReadonlyAttributesOrVariables, MessageLevel.Error, new FormDesignerPosition(this)));
                        ret = false;
                    }

                    // Looks the user control up by qualified name in the current model. If it is
                    // absent, the error is added and checking carries on.
                    if (UserControl.Get(Model, new QualifiedName("K2BT_Stepper")) == null)
                    {
                        output.Add(new OutputError(Messages.StepperUserControlNotFoundInKB, MessageLevel.Error, new FormDesignerPosition(this)));
                        ret = false;
                    }

                   

                    // Unlike the earlier checks, these return immediately. Only the first empty
                    // value among step, min and max is reported, and the data-provider,
                    // image-region, split-datepicker and contextual-default rules do not run for
                    // this node.
                    if (string.IsNullOrEmpty(NumericControlTypeStep))
                    {
                        output.Add(new OutputError(Messages.StepPropertyCannotBeEmpty, MessageLevel.Error, new FormDesignerPosition(this)));
                        return false;
                    }

                    if (string.IsNullOrEmpty(NumericControlTypeMinValue))
                    {
                        output.Add(new OutputError(Messages.MinValuePropertyCannotBeEmpty, MessageLevel.Error, new FormDesignerPosition(this)));
                        return false;
                    }

                    if (string.IsNullOrEmpty(NumericControlTypeMaxValue))
                    {
                        output.Add(new OutputError(Messages.MaxValuePropertyCannotBeEmpty, MessageLevel.Error, new FormDesignerPosition(this)));
                        return false;
                    }
                }

                // Both combo types share three rules: RichWeb generator only, not inside a
                // GridColumnsNode or FreeStyleSectionNode as reported by IsInsideParentType, and
                // an add-item component whenever add-item is effectively on.
                if (this.ControlType == LanviRaControlType_Enum.DynamicCombo || this.ControlType == LanviRaControlType_Enum.CheckBoxesCombo)
                {
                    if ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.RichWeb)
                    {
                        output.Add(new OutputError(Messages.DynamicComboLanviRaOnlySupportedInRWD, MessageLevel.Error, new FormDesignerPosition(this)));
                        ret = false;
                    }
                    if (this.IsInsideParentType<GridColumnsNode>() || this.IsInsideParentType<FreeStyleSectionNode>())
                    {
                        output.Add(new OutputError(Messages.DynamicComboLanviRaNotSupportedInsideGrids, MessageLevel.Error, new FormDesignerPosition(this)));
                        ret = false;
                    }
                    // Uses the effective add-item value from ControlInfoPropertiesHelper, not the
                    // raw EnableAddItem property, so whether this error appears depends on what
                    // that helper decides.
                    if (ControlInfoPropertiesHelper.GetEnableAddItemEffectiveValue(this) && AddItemComponent == null)
                    {
                        output.Add(new OutputError(Messages.NewItemComponentCannotBeEmpty, MessageLevel.Error, new FormDesignerPosition(this)));
                        ret = false;
                    }
                }
                // SuggestLanviRa mirrors the combo block line for line; only the message keys
                // differ.
                if (this.ControlType == LanviRaControlType_Enum.SuggestLanviRa)
                {
                    if ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.RichWeb)
                    {
                        output.Add(new OutputError(Messages.SuggestLanviRaOnlySupportedInRWD, MessageLevel.Error, new FormDesignerPosition(this)));
                        ret = false;
                    }
                    if (this.IsInsideParentType<GridColumnsNode>() || this.IsInsideParentType<FreeStyleSectionNode>())
                    {
                        output.Add(new OutputError(Messages.SuggestLanviRaNotSupportedInsideGrids, MessageLevel.Error, new FormDesignerPosition(this)));
                        ret = false;
                    }
                    if (ControlInfoPropertiesHelper.GetEnableAddItemEffectiveValue(this) && AddItemComponent == null)
                    {
                        output.Add(new OutputError(Messages.NewItemComponentCannotBeEmpty, MessageLevel.Error, new FormDesignerPosition(this)));
                        ret = false;
                    }
                }
                // A Switch has only the generator rule; no other setting is checked for it.
                if (this.ControlType == LanviRaControlType_Enum.Switch)
                {
                    if ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.RichWeb)
                    {
                        output.Add(new OutputError(Messages.SwitchOnlyAvailableInRWD, MessageLevel.Error, new FormDesignerPosition(this)));
                        ret = false;
                    }
                }


                // Applies only when the source is DataProvider and Helpers.HasItemDescriptions
                // accepts the control and input types. Each deeper check runs only if the previous
                // lookup succeeded, so a missing provider hides all field errors.
                if (this.DataSourceFrom == ControlDataSourceFrom_Enum.DataProvider &&
                    Jalnora.SELDAZO.Common.Helpers.Helpers.HasItemDescriptions(this.ControlType, this.InputType))
                {
                    // The null-conditional avoids calling GetKBObject on a null reference.
                    // Together with the as-cast, every failure to get a provider lands in the
                    // single null test below.
                    DataProvider dataProvider = this.DataProvider?.GetKBObject(this.FormDesignerPart.Model) as DataProvider;
                    if (dataProvider == null)
                    {
                        output.Add(new OutputError(Messages.DataProviderPropertyCannotBeEmpty, MessageLevel.Error, new FormDesignerPosition(this)));
                        ret = false;
                    }
                    else
                    {
                        // The output SDT is read from the provider's "OutputSDT" property and
                        // resolved in the provider's own model. A missing reference and a non-SDT
                        // object both give the not-found error naming the provider.
                        SDT dataProviderResponseSDT = dataProvider.GetPropertyValue<KBObjectReference>("OutputSDT")?.GetKBObject(dataProvider.Model) as SDT;
                        if (dataProviderResponseSDT == null)
                        {
                            output.Add(new OutputError(string.Format(Messages.DataProviderOutputSDTNotFound, dataProvider.Name), MessageLevel.Error, new FormDesignerPosition(this)));
                            ret = false;
                        }
                        else
                        {
                            // Fails only when both sides are single. A provider with
                            // OutputCollection true passes with a non-collection SDT, and a
                            // provider without it passes when its SDT root is a collection.
                            if (!dataProvider.GetPropertyValue<bool>("OutputCollection") &&
                                !dataProviderResponseSDT.SDTStructure.Root.IsCollection)
                            {
                                output.Add(new OutputError(Messages.TheSDTReturnedByDataproviderMustBeCollection, MessageLevel.Error, new FormDesignerPosition(this)));
                                ret = false;
                            }

                            // The field-name checks run only when the helper says they apply to
                            // this control type and output SDT; otherwise the item field settings
                            // are not validated at all.
                            if (ControlInfoPropertiesHelper.ItemFieldSpecifierPropertiesShouldBeValidated(ControlType, dataProviderResponseSDT))
                            {
                                string dpItemValue = DataProviderItemValues;
                                // string.IsNullOrEmpty treats null and "" alike as missing. A name
                                // of spaces is not empty and goes on to the lookup.
                                if (string.IsNullOrEmpty(dpItemValue))
                                {
                                    output.Add(new OutputError(Messages.ItemValueCannotBeEmptyIfDataSourceIsDataProvider, MessageLevel.Error, new FormDesignerPosition(this)));
                                    ret = false;
                                }
                                else
                                {
                                    // The lookup covers only the root's direct items and compares
                                    // names with InvariantCultureIgnoreCase. Through the as-cast,
                                    // a match that is not an SDTItem counts as missing.
                                    if (dataProviderResponseSDT.SDTStructure.Root.Items.FirstOrDefault(i => i.Name.Equals(dpItemValue, StringComparison.InvariantCultureIgnoreCase)) as SDTItem == null)
                                    {
                                        output.Add(new OutputError(string.Format(Messages.FieldNotFoundInDataProvider, dpItemValue, dataProvider.Name), MessageLevel.Error, new FormDesignerPosition(this)));
                                        ret = false;
                                    }
                                }

                                string dpItemDescription = DataProviderItemDescriptions;
                                if (string.IsNullOrEmpty(dpItemDescription))
                                {
                                    output.Add(new OutputError(Messages.ItemDescriptionCannotBeEmptyIfDataSourceIsDataProvider, MessageLevel.Error, new FormDesignerPosition(this)));
                                    ret = false;
                                }
                                else
                                {
                                    // The found field is kept in a variable because its type is
                                    // checked next.
                                    SDTItem itemDescriptionSDTField = dataProviderResponseSDT.SDTStructure.Root.Items.FirstOrDefault(i => i.Name.Equals(dpItemDescription, StringComparison.InvariantCultureIgnoreCase)) as SDTItem;
                                    // A found field must also be text. Any type other than
                                    // CHARACTER, VARCHAR or LONGVARCHAR, such as a numeric field,
                                    // gets the must-be-string error instead of the not-found one.
                                    if (itemDescriptionSDTField == null)
                                    {
                                        output.Add(new OutputError(string.Format(Messages.FieldNotFoundInDataProvider, dpItemDescription, dataProvider.Name), MessageLevel.Error, new FormDesignerPosition(this)));
                                        ret = false;
                                    }
                                    else if (itemDescriptionSDTField.Type != eDBType.CHARACTER && itemDescriptionSDTField.Type != eDBType.VARCHAR && itemDescriptionSDTField.Type != eDBType.LONGVARCHAR)
                                    {
                                        output.Add(new OutputError(string.Format(Messages.DataProviderItemDescriptionMustBeString, dpItemDescription), MessageLevel.Error, new FormDesignerPosition(this)));
                                        ret = false;
                                    }
                                }

                                // &= evaluates each call even when ret is already false, so every
                                // bad optional field gets its own message. An empty name returns
                                // true and leaves ret as it was.
                                ret &= ValidateThatSDTFieldExists(output, dataProvider, dataProviderResponseSDT, DataProviderItemImages, Messages.FieldNotFoundInDataProvider);
                                ret &= ValidateThatSDTFieldExists(output, dataProvider, dataProviderResponseSDT, DataProviderItemDetails, Messages.FieldNotFoundInDataProvider);
                                ret &= ValidateThatSDTFieldExists(output, dataProvider, dataProviderResponseSDT, DataProviderItemTrailingText, Messages.FieldNotFoundInDataProvider);
                            }
                        }
                    }
                }

                // Off RichWeb, only the generator error is reported. On RichWeb, the provider
                // reference is checked by the Common definition, which receives the output list
                // and this node's position.
                if (this.ControlType == LanviRaControlType_Enum.ImageRegionSelectorLanviRa)
                {
                    if ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.RichWeb)
                    {
                        // ret is cleared before the message is added; swapping the two would not
                        // change the outcome.
                        ret = false;
                        output.Add(new OutputError(Messages.ImageRegionSelectorCanInlyBeUsedInRWD,
                            MessageLevel.Error,
                            new FormDesignerPosition(this)));
                    }
                    else
                    {
                        // The call is written before && ret so it always runs; with ret first, an
                        // earlier failure would short-circuit and drop this rule's messages. For
                        // example, ret already false and the call returning true leaves ret false.
                        ret = Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.ImageRegionsDefinitionDataproviderProperty.IsValidPropertyValue(this.Model, this.ImageRegionsDefinitionDataprovider, output, new FormDesignerPosition(this)) && ret;
                    }
                }

                // Follows the same shape as the image-region rule, but the RichWeb branch hands
                // the raw Attributes collection to a helper.
                if (this.ControlType == LanviRaControlType_Enum.SplitDatepickerLanviRa)
                {
                    if ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.RichWeb)
                    {
                        ret = false;
                        output.Add(new OutputError(Messages.SplitDatepickerCanInlyBeUsedInRWD,
                            MessageLevel.Error,
                            new FormDesignerPosition(this)));
                    }
                    else
                    {
                        // Same ordering as the image-region rule: the helper runs first and is
                        // then combined with ret, so its errors are reported even after earlier
                        // failures.
                        ret = SplitDatepickerValidationHelper.ValidateSplitDatepickerControlInfo(this.Attributes, output, new FormDesignerPosition(this)) && ret;
                    }
                }

                // Runs whenever a contextual default is set, regardless of control type or
                // generator.
                if (this.SetAsContextualDefaultFor != null)
                {
                    // RelatedTransaction also yields a parent grid through its out parameter; only
                    // the transaction is passed on. The position names the
                    // SetAsContextualDefaultFor property, so errors point at that setting.
                    Transaction relatedTransaction = SetAsContextualDefaultForProperty.RelatedTransaction(this, out BaseGridNode parentGrid);
                    // SetAsContextualDefaultForAttribute may be null here when the reference does
                    // not resolve to an Attribute; Validate receives that null as is. Validate is
                    // placed first so it always runs.
                    ret = SetAsContextualDefaultForPropertyBase.Validate(this.SetAsContextualDefaultForAttribute, relatedTransaction, new FormDesignerPosition(this, "SetAsContextualDefaultFor"), output) && ret;
                }

                return ret;
            }

            /// <summary>
            /// Shared check for optional field names. A null or empty name is accepted; otherwise
            /// the name must match a root item of the output SDT regardless of case. The message
            /// format receives the field name as {0} and the provider name as {1}.
            /// </summary>
            private bool ValidateThatSDTFieldExists(OutputMessages output, DataProvider dp, SDT dataProviderSDT, string fieldName, string errorMessageFormat)
            {
                if (!string.IsNullOrEmpty(fieldName))
                {
                    if (dataProviderSDT.SDTStructure.Root.Items.FirstOrDefault(i => i.Name.Equals(fieldName, StringComparison.InvariantCultureIgnoreCase)) as SDTItem == null)
                    {
                        output.Add(new OutputError(string.Format(errorMessageFormat, fieldName, dp.Name), MessageLevel.Error, new FormDesignerPosition(this)));
                        return false;
                    }
                }
                return true;
            }

            #region Expose typed object
            /// <summary>
            /// Takes type information from the parent. Variable and SDT-variable parents return
            /// their TypeInfo, an attribute parent returns its TypeInfo only when its Attribute is
            /// set, and any other parent throws WebPanelDesignerException.
            /// </summary>
            public ITypedObject GetTypedObject()
            {
                if (Parent is VariableNode)
                    return (Parent as VariableNode).TypeInfo;
                else if (Parent is AttributeNode)
                {
                    if ((Parent as AttributeNode).Attribute != null)
                        return (Parent as AttributeNode).TypeInfo;

                    // Callers must handle this null, which differs from the exception thrown for
                    // an unsupported parent type.
                    return null;
                }
                else if (Parent is SDTVariableNode)
                    return (Parent as SDTVariableNode).TypeInfo;
                else
                    throw new WebPanelDesignerException(Messages.PELRETECUnableToGetTypeInformationControlInfo);
            }
            #endregion

            /// <summary>
            /// True only when the control type is in Helpers.ControlsWithAddItem and the effective
            /// add-item value is on. The &amp;&amp; skips the helper call for types outside that
            /// list, so a stored EnableAddItem of true on such a type still yields false.
            /// </summary>
            public bool HasAddItemEnabled()
            {
                return Jalnora.SELDAZO.Common.Helpers.Helpers.ControlsWithAddItem.Contains(ControlType) && ControlInfoPropertiesHelper.GetEnableAddItemEffectiveValue(this);
            }

            /// <summary>
            /// Returns the same fixed help page id for every ControlInfo node, whatever its control
            /// type.
            /// </summary>
            public override int GetHelpPageId()
            {
                return 20028;
            }
            /// <summary>
            /// An explicit implementation, reachable only through an IControlInfoProperties
            /// reference; it forwards to the node's own Model.
            /// </summary>
            KBModel IControlInfoProperties.Model => Model;
        }
    }
}
