/*
 * Holds the design-time settings of a control attached to a variable, attribute or SDT variable
 * node in the web panel designer, and checks those settings before generation. Each stored setting
 * is a thin wrapper over the node's Attributes store. It reads with GetValue and writes with
 * SetValue, both keyed by a property-definition type, so the store owns the values rather than the
 * class. InternalValidateData reads those settings together with the parent node, the form's root
 * WebFormNode and knowledge-base objects resolved through the model, and appends one OutputError
 * for each broken rule. GetTypedObject and FieldIsEditable both branch on the parent node's type,
 * so their answers change if the node sits under a different parent.
 */
using System;
using System.Runtime.CompilerServices;
using Artech.Architecture.Common.Objects;
using Artech.Common.Diagnostics;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Artech.Genexus.Common.Properties.ATT;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Artech.Architecture.Common.Descriptors;
using Jalnora.SELDAZO.Common.Types;
using Resources = LanviRa.Resources;
using Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions;
using Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo;
using System.Linq;
using Artech.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.ObjectDesigner;
using Artech.Common.Helpers.Structure;
using Jalnora.SELDAZO.Common.ControlInfoHelpers;
using ControlTypeProperty = Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions.ControlTypeProperty;
using ImageRegionsDefinitionDataproviderProperty = Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions.ImageRegionsDefinitionDataproviderProperty;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    /// <summary>
    /// Registers the node with the designer under the name ControlInfo, with an icon taken from the
    /// resource Icons type. ImageProperties and CaptionProperties both name ControlType, the same
    /// property whose description InternalCaption returns.
    /// </summary>
    [NodeDefinition("ControlInfo",
                       false,
                       "LanviRa.Resources.Icons, ControlInfo",
                       typeof(Resources.Icons),
                       InternalNameVisible = false,
                       ImageProperties = "ControlType",
                       CaptionProperties = "ControlType"
                       )]
    public class ControlInfoNode : BaseDesignerNode, IGetTypedObject, IControlInfoProperties
    {
        /// <summary>
        /// The caption is computed on every read from the current ControlType and nothing is
        /// cached, so changing ControlType changes the caption with no extra bookkeeping.
        /// </summary>
        public override string InternalCaption
        {
            // NoInlining stops the JIT from inlining this accessor, so it stays a separate call.
            // Most accessors in this class carry the same attribute.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Calls the ControlTypeProperty from the Common definitions namespace by its full
                // name. The short name ControlTypeProperty is aliased in the using list to the
                // WebPanelBuilderGen definition, which is the key the stored value lives under.
                return Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.ControlTypeProperty.GetControlTypeDescription(ControlType);
            }
        }

        /// <summary>
        /// The control type drives almost every branch of InternalValidateData and
        /// HasAddItemEnabled. Its value is stored under the aliased ControlTypeProperty key.
        /// </summary>
        public Jalnora.SELDAZO.Common.Types.LanviRaControlType_Enum ControlType
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // GetValue takes the property-definition type as the key and the CLR type to
                // return. The stored settings below all use this same pair of calls, each with its
                // own key type.
                return this.Attributes.GetValue<ControlTypeProperty, LanviRaControlType_Enum>();
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                // SetValue keys the write by the same definition type the getter reads. If the
                // getter and setter named different property types, they would address different
                // entries and a written value would never be read back.
                this.Attributes.SetValue<ControlTypeProperty>(value);
            }
        }

        /// <summary>
        /// Maximum selection count for the collection control type, stored as an int. No range
        /// check is applied in this class, so zero or negative values are kept as given.
        /// </summary>
        public int MaxSelectionSize
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.Attributes.GetValue<ControlInfoCollectionMaxSelectionSizeProperty, int>();
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this.Attributes.SetValue<ControlInfoCollectionMaxSelectionSizeProperty>(value);
            }
        }

        /// <summary>
        /// Suggest mode, stored with the enum from the attribute properties namespace. This enum is
        /// separate from the Suggest member of LanviRaControlType_Enum that validation tests.
        /// </summary>
        public Jalnora.Genexus.Common.Properties.ATT.Suggest_Enum Suggest
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.Attributes.GetValue<SuggestProperty, Jalnora.Genexus.Common.Properties.ATT.Suggest_Enum>();
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this.Attributes.SetValue<SuggestProperty>(value);
            }
        }

        /// <summary>
        /// Properties marked with NodePropertyDefinition name their definition type in the
        /// attribute as well as in the accessors. The value still goes through Attributes, and both
        /// places must name the same type to stay in step.
        /// </summary>
        [NodePropertyDefinition(Definition = typeof(NotifyContextChangeProperty))]
        public bool NotifyContextChange
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.Attributes.GetValue<NotifyContextChangeProperty, bool>();
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this.Attributes.SetValue<NotifyContextChangeProperty>(value);
            }
        }

        /// <summary>
        /// InputType matters to validation only together with ControlType Edit. An Edit control
        /// with InputType Descriptions is treated like a list control and has its data-provider
        /// settings checked.
        /// </summary>
        public Jalnora.Genexus.Common.Properties.ATT.InputType_Enum InputType
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.Attributes.GetValue<InputTypeProperty, Jalnora.Genexus.Common.Properties.ATT.InputType_Enum>();
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this.Attributes.SetValue<InputTypeProperty>(value);
            }
        }

        /// <summary>
        /// When this holds Dataprovider, InternalValidateData checks DataProvider and the
        /// DataProviderItem field names for list-style control types. Any other value skips those
        /// checks entirely.
        /// </summary>
        public ControlDataSourceFrom_Enum DataSourceFrom
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.Attributes.GetValue<DatasourceFromProperty, ControlDataSourceFrom_Enum>();
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this.Attributes.SetValue<DatasourceFromProperty>(value);
            }
        }

        /// <summary>
        /// Reference to the data provider object. Validation resolves it through the form part's
        /// model and reports the same empty-property error whether the reference is null or
        /// resolves to something that is not a DataProvider.
        /// </summary>
        [NodePropertyDefinition(Definition = typeof(DatasourceDataProviderProperty))]
        public KBObjectReference DataProvider
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.Attributes.GetValue<DatasourceDataProviderProperty, KBObjectReference>();
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this.Attributes.SetValue<DatasourceDataProviderProperty>(value);
            }
        }

        /// <summary>
        /// Parameters passed to the data provider named in DataProvider. Validation does not
        /// inspect them.
        /// </summary>
        [NodePropertyDefinition(Definition = typeof(DatasourceDataproviderParametersProperty))]
        public ObjectParametersType Parameters
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.Attributes.GetValue<DatasourceDataproviderParametersProperty, ObjectParametersType>();
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this.Attributes.SetValue<DatasourceDataproviderParametersProperty>(value);
            }
        }

        /// <summary>
        /// ItemValues through ItemCategory hold BasedOnReference values and are stored as given.
        /// InternalValidateData does not read them, unlike the DataProviderItem string fields
        /// further down.
        /// </summary>
        public BasedOnReference ItemValues
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.Attributes.GetValue<ItemValuesProperty, BasedOnReference>();
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this.Attributes.SetValue<ItemValuesProperty>(value);
            }
        }

        [NodePropertyDefinition(Definition = typeof(ItemDescriptionsProperty))]
        public BasedOnReference ItemDescriptions
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.Attributes.GetValue<ItemDescriptionsProperty, BasedOnReference>();
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this.Attributes.SetValue<ItemDescriptionsProperty>(value);
            }
        }

        [NodePropertyDefinition(Definition = typeof(ItemImagesProperty))]
        public BasedOnReference ItemImages
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.Attributes.GetValue<ItemImagesProperty, BasedOnReference>();
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this.Attributes.SetValue<ItemImagesProperty>(value);
            }
        }

        [NodePropertyDefinition(Definition = typeof(ItemDetailsProperty))]
        public BasedOnReference ItemDetails
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.Attributes.GetValue<ItemDetailsProperty, BasedOnReference>();
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this.Attributes.SetValue<ItemDetailsProperty>(value);
            }
        }

        [NodePropertyDefinition(Definition = typeof(ItemTrailingTextProperty))]
        public BasedOnReference ItemTrailingText
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.Attributes.GetValue<ItemTrailingTextProperty, BasedOnReference>();
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this.Attributes.SetValue<ItemTrailingTextProperty>(value);
            }
        }

        [NodePropertyDefinition(Definition = typeof(ItemCategoryProperty))]
        public BasedOnReference ItemCategory
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.Attributes.GetValue<ItemCategoryProperty, BasedOnReference>();
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this.Attributes.SetValue<ItemCategoryProperty>(value);
            }
        }

        /// <summary>
        /// Name of a field at the root level of the data provider's output SDT. When data-provider
        /// fields are checked, it must be non-empty and match a root item, compared
        /// case-insensitively, so 'code' matches an item named Code.
        /// </summary>
        public string DataProviderItemValues
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.Attributes.GetValue<DataProviderItemValuesProperty, string>();
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this.Attributes.SetValue<DataProviderItemValuesProperty>(value);
            }
        }

        /// <summary>
        /// Required alongside DataProviderItemValues. Besides existing at the SDT root, the field
        /// must be of character, varchar or long varchar type.
        /// </summary>
        [NodePropertyDefinition(Definition = typeof(DataProviderItemDescriptionsProperty))]
        public string DataProviderItemDescriptions
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.Attributes.GetValue<DataProviderItemDescriptionsProperty, string>();
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this.Attributes.SetValue<DataProviderItemDescriptionsProperty>(value);
            }
        }

        /// <summary>
        /// The images, details and trailing-text field names are optional. An empty value passes,
        /// and a non-empty one must name a root-level SDT item or an error is reported.
        /// </summary>
        [NodePropertyDefinition(Definition = typeof(DataproviderItemImagesProperty))]
        public string DataProviderItemImages
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.Attributes.GetValue<DataproviderItemImagesProperty, string>();
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this.Attributes.SetValue<DataproviderItemImagesProperty>(value);
            }
        }

        [NodePropertyDefinition(Definition = typeof(DataproviderItemDetailsProperty))]
        public string DataProviderItemDetails
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.Attributes.GetValue<DataproviderItemDetailsProperty, string>();
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this.Attributes.SetValue<DataproviderItemDetailsProperty>(value);
            }
        }

        [NodePropertyDefinition(Definition = typeof(DataproviderItemTrailingTextProperty))]
        public string DataProviderItemTrailingText
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.Attributes.GetValue<DataproviderItemTrailingTextProperty, string>();
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this.Attributes.SetValue<DataproviderItemTrailingTextProperty>(value);
            }
        }

        /// <summary>
        /// SortDescriptions, FilterOperator, CaseSensitive and SuggestMaxItems are plain stored
        /// settings; InternalValidateData does not check any of them.
        /// </summary>
        public bool SortDescriptions
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.Attributes.GetValue<SortDescriptionsProperty, bool>();
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this.Attributes.SetValue<SortDescriptionsProperty>(value);
            }
        }

        public Jalnora.Genexus.Common.Properties.ATT.FilterOperator_Enum FilterOperator
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.Attributes.GetValue<FilterOperatorProperty, Jalnora.Genexus.Common.Properties.ATT.FilterOperator_Enum>();
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this.Attributes.SetValue<FilterOperatorProperty>(value);
            }
        }

        public bool CaseSensitive
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.Attributes.GetValue<CaseSensitiveProperty, bool>();
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this.Attributes.SetValue<CaseSensitiveProperty>(value);
            }
        }

        public int SuggestMaxItems
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.Attributes.GetValue<SuggestMaxItemsProperty, int>();
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this.Attributes.SetValue<SuggestMaxItemsProperty>(value);
            }
        }

        /// <summary>
        /// EmptyItem is the flag and EmptyItemText its text. The two are stored under separate
        /// keys, so the text can be kept while the flag is false.
        /// </summary>
        public bool EmptyItem
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.Attributes.GetValue<EmptyItemProperty, bool>();
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this.Attributes.SetValue<EmptyItemProperty>(value);
            }
        }

        public string EmptyItemText
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.Attributes.GetValue<EmptyItemTextProperty, string>();
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this.Attributes.SetValue<EmptyItemTextProperty>(value);
            }
        }

        [NodePropertyDefinition(Definition = typeof(ControlTitleProperty))]
        public string ControlTitle
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.Attributes.GetValue<ControlTitleProperty, string>();
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this.Attributes.SetValue<ControlTitleProperty>(value);
            }
        }

        /// <summary>
        /// SwitchCheckedValue and SwitchUncheckedValue are stored under keys distinct from those of
        /// CheckedValue and UncheckValue, so setting one pair leaves the other pair untouched.
        /// </summary>
        [NodePropertyDefinition(Definition = typeof(SwitchCheckedValueProperty))]
        public string SwitchCheckedValue
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.Attributes.GetValue<SwitchCheckedValueProperty, string>();
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this.Attributes.SetValue<SwitchCheckedValueProperty>(value);
            }
        }

        [NodePropertyDefinition(Definition = typeof(SwitchUncheckedValueProperty))]
        public string SwitchUncheckedValue
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.Attributes.GetValue<SwitchUncheckedValueProperty, string>();
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this.Attributes.SetValue<SwitchUncheckedValueProperty>(value);
            }
        }

        [NodePropertyDefinition(Definition = typeof(CheckedValueProperty))]
        public string CheckedValue
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.Attributes.GetValue<CheckedValueProperty, string>();
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this.Attributes.SetValue<CheckedValueProperty>(value);
            }
        }

        [NodePropertyDefinition(Definition = typeof(UncheckValueProperty))]
        public string UncheckValue
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.Attributes.GetValue<UncheckValueProperty, string>();
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this.Attributes.SetValue<UncheckValueProperty>(value);
            }
        }

        [NodePropertyDefinition(Definition = typeof(RadioDirectionProperty))]
        public Jalnora.Genexus.Common.Properties.ATT.RadioDirection_Enum RadioDirection
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.Attributes.GetValue<RadioDirectionProperty, Jalnora.Genexus.Common.Properties.ATT.RadioDirection_Enum>();
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this.Attributes.SetValue<RadioDirectionProperty>(value);
            }
        }

        public ConditionType Conditions
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.Attributes.GetValue<ConditionsProperty, ConditionType>();
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this.Attributes.SetValue<ConditionsProperty>(value);
            }
        }

        [NodePropertyDefinition(Definition = typeof(InstantiatedAttributesProperty))]
        public ParseAttributesList InstantiatedAttributes
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.Attributes.GetValue<InstantiatedAttributesProperty, ParseAttributesList>();
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this.Attributes.SetValue<InstantiatedAttributesProperty>(value);
            }
        }

        public CT_GXTXVAL_type Values
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.Attributes.GetValue<ControlInfoValuesProperty, CT_GXTXVAL_type>();
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this.Attributes.SetValue<ControlInfoValuesProperty>(value);
            }
        }

        /// <summary>
        /// Min, max and step are kept as strings. For the Stepper type, validation only requires
        /// each one to be non-empty and does not parse them, so a value such as 'abc' passes here.
        /// </summary>
        public string NumericControlTypeMinValue
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.Attributes.GetValue<NumericControlTypeMinProperty, string>();
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this.Attributes.SetValue<NumericControlTypeMinProperty>(value);
            }
        }

        public string NumericControlTypeMaxValue
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.Attributes.GetValue<NumericControlTypeMaxProperty, string>();
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this.Attributes.SetValue<NumericControlTypeMaxProperty>(value);
            }
        }

        public string NumericControlTypeStep
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.Attributes.GetValue<NumericControlTypeStepProperty, string>();
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this.Attributes.SetValue<NumericControlTypeStepProperty>(value);
            }
        }

        [NodePropertyDefinition(Definition = typeof(NumericSliderNumberVisibleProperty))]
        public bool NumericSliderNumberVisible
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.Attributes.GetValue<NumericSliderNumberVisibleProperty, bool>();
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this.Attributes.SetValue<NumericSliderNumberVisibleProperty>(value);
            }
        }

        [NodePropertyDefinition(Definition = typeof(NumericSliderNumberReadonlyProperty))]
        public bool NumericSliderNumberReadonly
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.Attributes.GetValue<NumericSliderNumberReadonlyProperty, bool>();
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this.Attributes.SetValue<NumericSliderNumberReadonlyProperty>(value);
            }
        }

        [NodePropertyDefinition(Definition = typeof(NoResultsFoundTextProperty))]
        public string NoResultsFoundText
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.Attributes.GetValue<NoResultsFoundTextProperty, string>();
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this.Attributes.SetValue<NoResultsFoundTextProperty>(value);
            }
        }

        [NodePropertyDefinition(Definition = typeof(IncludeSearchProperty))]
        public bool IncludeSearch
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.Attributes.GetValue<IncludeSearchProperty, bool>();
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this.Attributes.SetValue<IncludeSearchProperty>(value);
            }
        }

        [NodePropertyDefinition(Definition = typeof(SearchFieldInviteMessageProperty))]
        public string SearchFieldInviteMessage
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.Attributes.GetValue<SearchFieldInviteMessageProperty, string>();
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this.Attributes.SetValue<SearchFieldInviteMessageProperty>(value);
            }
        }

        /// <summary>
        /// Raw add-item flag. Validation and HasAddItemEnabled do not read it directly; they ask
        /// ControlInfoPropertiesHelper.GetEnableAddItemEffectiveValue, passing this node.
        /// </summary>
        public bool EnableAddItem
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.Attributes.GetValue<EnableAddItemProperty, bool>();
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this.Attributes.SetValue<EnableAddItemProperty>(value);
            }
        }

        public string AddItemCaption
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.Attributes.GetValue<AddItemCaptionProperty, string>();
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this.Attributes.SetValue<AddItemCaptionProperty>(value);
            }
        }

        /// <summary>
        /// Component used to add a new item. Validation requires it for the LanviRa combo,
        /// collection and Suggest types whenever the effective add-item value is true.
        /// </summary>
        public KBObjectReference NewItemComponent
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.Attributes.GetValue<NewItemComponentProperty, KBObjectReference>();
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this.Attributes.SetValue<NewItemComponentProperty>(value);
            }
        }

        /// <summary>
        /// Parameters for NewItemComponent, stored under their own key and not checked in this
        /// class.
        /// </summary>
        public ObjectParametersType NewItemParameters
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.Attributes.GetValue<NewItemComponentParametersProperty, ObjectParametersType>();
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this.Attributes.SetValue<NewItemComponentParametersProperty>(value);
            }
        }

        public bool ShowSelectionAsTags
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.Attributes.GetValue<ShowSelectionAsTagsProperty, bool>();
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this.Attributes.SetValue<ShowSelectionAsTagsProperty>(value);
            }
        }

        public int HeaderMaxVisibleItems
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.Attributes.GetValue<HeaderMaxVisibleItemsProperty, int>();
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this.Attributes.SetValue<HeaderMaxVisibleItemsProperty>(value);
            }
        }

        /// <summary>
        /// ToggleStyle, SwitchOn and SwitchOff are stored for the switch control. The Switch
        /// validation only checks the generator, not these values.
        /// </summary>
        [NodePropertyDefinition(Definition = typeof(ToggleStyleProperty))]
        public ToggleStyle ToggleStyle
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.Attributes.GetValue<ToggleStyleProperty, ToggleStyle>();
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this.Attributes.SetValue<ToggleStyleProperty>(value);
            }
        }

        [NodePropertyDefinition(Definition = typeof(SwitchOnProperty))]
        public string SwitchOn
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.Attributes.GetValue<SwitchOnProperty, string>();
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this.Attributes.SetValue<SwitchOnProperty>(value);
            }
        }

        [NodePropertyDefinition(Definition = typeof(SwitchOffProperty))]
        public string SwitchOff
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.Attributes.GetValue<SwitchOffProperty, string>();
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this.Attributes.SetValue<SwitchOffProperty>(value);
            }
        }

        /// <summary>
        /// Mask and IsNumericMask are separate settings; this class does not check that a mask
        /// string agrees with the numeric flag.
        /// </summary>
        [NodePropertyDefinition(Definition = typeof(MaskProperty))]
        public string Mask
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.Attributes.GetValue<MaskProperty, string>();
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this.Attributes.SetValue<MaskProperty>(value);
            }
        }

        [NodePropertyDefinition(Definition = typeof(IsNumericMaskProperty))]
        public bool IsNumericMask
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.Attributes.GetValue<IsNumericMaskProperty, bool>();
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this.Attributes.SetValue<IsNumericMaskProperty>(value);
            }
        }

        [NodePropertyDefinition(Definition = typeof(CasingProperty))]
        public CasingValue Casing
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.Attributes.GetValue<CasingProperty, CasingValue>();
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this.Attributes.SetValue<CasingProperty>(value);
            }
        }

        [NodePropertyDefinition(Definition = typeof(OutputValueProperty))]
        public OutputValue OutputValue
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.Attributes.GetValue<OutputValueProperty, OutputValue>();
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this.Attributes.SetValue<OutputValueProperty>(value);
            }
        }

        [NodePropertyDefinition(Definition = typeof(DecimalSeparatorInputProperty))]
        public DecimalSeparatorInput DecimalSeparatorInput
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.Attributes.GetValue<DecimalSeparatorInputProperty, DecimalSeparatorInput>();
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this.Attributes.SetValue<DecimalSeparatorInputProperty>(value);
            }
        }

        /// <summary>
        /// Data provider for the image region selector. InternalValidateData hands it to the Common
        /// ImageRegionsDefinitionDataproviderProperty.IsValidPropertyValue, while the storage key
        /// here is the WebPanelBuilderGen type of the same short name, chosen by the using alias.
        /// </summary>
        [NodePropertyDefinition(Definition = typeof(ImageRegionsDefinitionDataproviderProperty))]
        public KBObjectReference ImageRegionsDefinitionDataprovider
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.Attributes.GetValue<ImageRegionsDefinitionDataproviderProperty, KBObjectReference>();
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this.Attributes.SetValue<ImageRegionsDefinitionDataproviderProperty>(value);
            }
        }

        [NodePropertyDefinition(Definition = typeof(ImageRegionsDefinitionDataproviderParametersProperty))]
        public ObjectParametersType ImageRegionsDefinitionDataproviderParameters
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.Attributes.GetValue<ImageRegionsDefinitionDataproviderParametersProperty, ObjectParametersType>();
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this.Attributes.SetValue<ImageRegionsDefinitionDataproviderParametersProperty>(value);
            }
        }

        /// <summary>
        /// Data provider and parameters for the color option picker. No check on them runs in this
        /// class.
        /// </summary>
        [NodePropertyDefinition(Definition = typeof(ColorOptionPickerDataproviderProperty))]
        public KBObjectReference ColorOptionPickerDataprovider
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.Attributes.GetValue<ColorOptionPickerDataproviderProperty, KBObjectReference>();
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this.Attributes.SetValue<ColorOptionPickerDataproviderProperty>(value);
            }
        }

        [NodePropertyDefinition(Definition = typeof(ColorOptionPickerDataproviderParametersProperty))]
        public ObjectParametersType ColorOptionPickerDataproviderParameters
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.Attributes.GetValue<ColorOptionPickerDataproviderParametersProperty, ObjectParametersType>();
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this.Attributes.SetValue<ColorOptionPickerDataproviderParametersProperty>(value);
            }
        }

        /// <summary>
        /// Clear-selection flag and its caption, stored independently of each other.
        /// </summary>
        public bool EnableClearSelectionAction
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.Attributes.GetValue<EnableClearSelectionActionProperty, bool>();
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this.Attributes.SetValue<EnableClearSelectionActionProperty>(value);
            }
        }

        public string ClearSelectionActionCaption
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.Attributes.GetValue<ClearSelectionActionCaptionProperty, string>();
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this.Attributes.SetValue<ClearSelectionActionCaptionProperty>(value);
            }
        }

        /// <summary>
        /// Only variable-backed controls can be editable. An attribute parent gives false, a
        /// variable or SDT variable parent gives the inverse of its Readonly flag, and any other
        /// parent, including none, gives false.
        /// </summary>
        public bool FieldIsEditable
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Checked first, so an attribute parent is never editable regardless of any other
                // state.
                if (this.Parent is AttributeNode)
                {
                    return false;
                }

                if (this.Parent is VariableNode)
                {
                    return !(this.Parent as VariableNode).Readonly;
                }

                if (this.Parent is SDTVariableNode)
                {
                    return !(this.Parent as SDTVariableNode).Readonly;
                }
                return false;
            }
        }

        /// <summary>
        /// Runs every rule that applies to the current control type and settings, appending an
        /// OutputError positioned at this node for each failure. Most failures set ret to false and
        /// carry on, so one call can report several problems. The Stepper's empty Step, Min and Max
        /// checks instead return false at once.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override bool InternalValidateData(OutputMessages output)
        {
            // Starts as true and only ever turns false; its final value is the method's result.
            bool ret = true;

            // Only a VariableNode parent can mark the control as a collection. Attribute and SDT
            // variable parents always leave this false.
            bool isCollection = false;
            VariableNode variableNode = this.Parent as VariableNode;
            if (variableNode != null)
            {
                isCollection = variableNode.IsCollection;
            }

            // A collection variable needs a control type that the Common ControlTypeProperty
            // reports as supporting collections. The message names the parent's internal name and
            // the control type.
            if (isCollection && !Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.ControlTypeProperty.SupportsCollectionVariables(this.ControlType))
            {
                output.Add(new OutputError(string.Format(Resources.Messages.VariableControlTypeNotValidForCollection, this.Parent.InternalName, this.ControlType), new FormDesignerPosition(this)));
                ret = false;
            }

            // Stepper rules: responsive generator only, not on a read-only variable or SDT
            // variable, its user control must exist in the model, and Step, Min and Max must all
            // be filled.
            if (this.ControlType == LanviRaControlType_Enum.Stepper)
            {
                // The generator is read from the form part's root element as a WebFormNode. The
                // same read is repeated in each control-type block below.
                if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.ResponsiveWebDesign)
                {
                    output.Add(new OutputError(Resources.Messages.StepperOnlyAvailableInRWD, new FormDesignerPosition(this)));
                    ret = false;
                }

                // Read-only is tested on variable and SDT variable parents only, so an attribute
                // parent is not rejected by this check.
                if (((this.Parent is VariableNode) && (this.Parent as VariableNode).Readonly) || ((this.Parent is SDTVariableNode) && (this.Parent as SDTVariableNode).Readonly))
                {
                    output.Add(new OutputError(Resources.Messages.StepperCannotBeUsedInReadonlyAttributesOrVariables, new FormDesignerPosition(this)));
                    ret = false;
                }

                // Looks up the stepper user control by qualified name in this node's model. A null
                // result means it is not present in the knowledge base.
                if (UserControl.Get(this.Model, new QualifiedName("K2BT_Stepper")) == null)
                {
                    output.Add(new OutputError(Resources.Messages.StepperUserControlNotFoundInKB, new FormDesignerPosition(this)));
                    ret = false;
                }

                // These three checks return false at once, so only the first empty one is
                // reported. With Step '1', Min empty and Max empty, only the Min message is added.
                // Errors already added above stay in output, and no later block applies to
                // Stepper, so the early return skips no other rule.
                if (string.IsNullOrEmpty(NumericControlTypeStep))
                {
                    output.Add(new OutputError(Resources.Messages.StepPropertyCannotBeEmpty, new FormDesignerPosition(this)));
                    return false;
                }

                if (string.IsNullOrEmpty(NumericControlTypeMinValue))
                {
                    output.Add(new OutputError(Resources.Messages.MinValuePropertyCannotBeEmpty, new FormDesignerPosition(this)));
                    return false;
                }

                if (string.IsNullOrEmpty(NumericControlTypeMaxValue))
                {
                    output.Add(new OutputError(Resources.Messages.MaxValuePropertyCannotBeEmpty, new FormDesignerPosition(this)));
                    return false;
                }
            }

            // LanviRa combo and collection controls share the same layout rules: responsive
            // generator only, not inside grid columns or free-style sections, and a new-item
            // component whenever add-item is in effect.
            if ((this.ControlType == LanviRaControlType_Enum.LanviRaCombo) || (this.ControlType == LanviRaControlType_Enum.ControlInfoCollection))
            {
                if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.ResponsiveWebDesign)
                {
                    output.Add(new OutputError(Resources.Messages.DynamicComboLanviRaOnlySupportedInRWD, new FormDesignerPosition(this)));
                    ret = false;
                }

                // Rejected when any ancestor is a grid-columns node or a free-style section node,
                // found through IsInsideParentType.
                if (this.IsInsideParentType<GridColumnsNode>() || this.IsInsideParentType<FreeStyleSectionNode>())
                {
                    output.Add(new OutputError(Resources.Messages.DynamicComboLanviRaNotSupportedInsideGrids, new FormDesignerPosition(this)));
                    ret = false;
                }

                // The effective add-item value comes from ControlInfoPropertiesHelper rather than
                // the raw EnableAddItem setting. A missing NewItemComponent is an error only when
                // that value is true.
                if (Jalnora.SELDAZO.Common.ControlInfoHelpers.ControlInfoPropertiesHelper.GetEnableAddItemEffectiveValue(this) && (NewItemComponent == null))
                {
                    output.Add(new OutputError(Resources.Messages.NewItemComponentCannotBeEmpty, new FormDesignerPosition(this)));
                    ret = false;
                }
            }

            // Suggest follows the same layout and add-item rules as the LanviRa combo, but
            // reports them with its own messages.
            if (this.ControlType == LanviRaControlType_Enum.Suggest)
            {
                // Mirrors the combo generator check above with a Suggest-specific message. A
                // control never reaches both blocks, because each one tests a different single
                // control type.
                if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.ResponsiveWebDesign)
                {
                    output.Add(new OutputError(Resources.Messages.SuggestLanviRaOnlySupportedInRWD, new FormDesignerPosition(this)));
                    ret = false;
                }

                if (this.IsInsideParentType<GridColumnsNode>() || this.IsInsideParentType<FreeStyleSectionNode>())
                {
                    output.Add(new OutputError(Resources.Messages.SuggestLanviRaNotSupportedInsideGrids, new FormDesignerPosition(this)));
                    ret = false;
                }

                if (Jalnora.SELDAZO.Common.ControlInfoHelpers.ControlInfoPropertiesHelper.GetEnableAddItemEffectiveValue(this) && (NewItemComponent == null))
                {
                    output.Add(new OutputError(Resources.Messages.NewItemComponentCannotBeEmpty, new FormDesignerPosition(this)));
                    ret = false;
                }
            }

            // Switch has only the generator rule here.
            if (this.ControlType == LanviRaControlType_Enum.Switch)
            {
                if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.ResponsiveWebDesign)
                {
                    output.Add(new OutputError(Resources.Messages.SwitchOnlyAvailableInRWD, new FormDesignerPosition(this)));
                    ret = false;
                }
            }

            // Data-provider settings are only checked for control types that list items: combo
            // box, radio button, LanviRa combo, collection, and Edit with InputType Descriptions.
            // Other types ignore DataProvider even when DataSourceFrom says Dataprovider.
            if (DataSourceFrom == ControlDataSourceFrom_Enum.Dataprovider)
            {
                if ((ControlType == LanviRaControlType_Enum.ComboBox) || (ControlType == LanviRaControlType_Enum.RadioButton) || (ControlType == LanviRaControlType_Enum.LanviRaCombo) || (ControlType == LanviRaControlType_Enum.ControlInfoCollection) || ((ControlType == LanviRaControlType_Enum.Edit) && (InputType == Jalnora.Genexus.Common.Properties.ATT.InputType_Enum.Descriptions)))
                {
                    // A null reference gives the empty-property error without resolving anything.
                    if (DataProvider == null)
                    {
                        output.Add(new OutputError(Resources.Messages.DataProviderPropertyCannotBeEmpty, new FormDesignerPosition(this)));
                        ret = false;
                    }
                    else
                    {
                        // Resolves the reference in the form part's model. The as-cast yields null
                        // when the object is missing or is not a DataProvider, and that case
                        // reports the same message as a null reference.
                        DataProvider dataProvider = DataProvider.GetKBObject(this.FormDesignerPart.Model) as DataProvider;
                        // The output SDT comes from the data provider's OutputSDT property,
                        // resolved in the data provider's own model. It is only read when the data
                        // provider itself resolved.
                        SDT dataProviderSDT = (dataProvider == null) ? null : dataProvider.GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(dataProvider.Model) as SDT;
                        if (dataProvider == null)
                        {
                            output.Add(new OutputError(Resources.Messages.DataProviderPropertyCannotBeEmpty, new FormDesignerPosition(this)));
                            ret = false;
                        }
                        else if (dataProviderSDT == null)
                        {
                            // The message includes the data provider's name, so the user can tell
                            // which object has no resolvable output SDT.
                            output.Add(new OutputError(string.Format(Resources.Messages.DataProviderOutputSDTNotFound, dataProvider.Name), new FormDesignerPosition(this)));
                            ret = false;
                        }
                        else
                        {
                            // The data provider must return a list: either its OutputCollection
                            // property is true or the SDT root level is itself a collection. This
                            // error is added only when both are false, and the field checks below
                            // still run.
                            if (!dataProvider.GetPropertyValue<bool>("OutputCollection") && !dataProviderSDT.SDTStructure.Root.IsCollection)
                            {
                                output.Add(new OutputError(Resources.Messages.TheSDTReturnedByDataproviderMustBeCollection, new FormDesignerPosition(this)));
                                ret = false;
                            }

                            // Field-name checks are skipped only when the control type is
                            // collection or LanviRa combo and the output SDT carries the specific
                            // name in this literal. A combo box or radio button using that same
                            // SDT is still checked.
                            if (!(((ControlType == LanviRaControlType_Enum.ControlInfoCollection) || (ControlType == LanviRaControlType_Enum.LanviRaCombo)) && (dataProviderSDT.Name == "K2BT_ExtendedControlValues")))
                            {
                                // The lambda below captures this local, so the property is read
                                // once rather than once per SDT item.
                                string dpItemValue = DataProviderItemValues;
                                if (string.IsNullOrEmpty(dpItemValue))
                                {
                                    // After this error the description check below still runs, so
                                    // a missing value field and a missing description field can
                                    // both be reported in one pass.
                                    output.Add(new OutputError(Resources.Messages.ItemValueCannotBeEmptyIfDataSourceIsDataProvider, new FormDesignerPosition(this)));
                                    ret = false;
                                }
                                else if (!(dataProviderSDT.SDTStructure.Root.Items.FirstOrDefault((i) => { return (bool)(i.Name.Equals(dpItemValue, StringComparison.InvariantCultureIgnoreCase)); }) is SDTItem))
                                {
                                    // Only items directly under the SDT root are searched. A match
                                    // whose object is not an SDTItem counts as not found, just as
                                    // no match does.
                                    output.Add(new OutputError(string.Format(Resources.Messages.FieldNotFoundInDataProvider, dpItemValue, dataProvider.Name), new FormDesignerPosition(this)));
                                    ret = false;
                                }

                                string dpItemDescription = DataProviderItemDescriptions;
                                if (string.IsNullOrEmpty(dpItemDescription))
                                {
                                    output.Add(new OutputError(Resources.Messages.ItemDescriptionCannotBeEmptyIfDataSourceIsDataProvider, new FormDesignerPosition(this)));
                                    ret = false;
                                }
                                else
                                {
                                    // Same root-level, case-insensitive lookup as for the value
                                    // field, but the matched item is kept so its type can be
                                    // checked next.
                                    SDTItem descriptionItem = dataProviderSDT.SDTStructure.Root.Items.FirstOrDefault((i) => { return (bool)(i.Name.Equals(dpItemDescription, StringComparison.InvariantCultureIgnoreCase)); }) as SDTItem;
                                    if (descriptionItem == null)
                                    {
                                        output.Add(new OutputError(string.Format(Resources.Messages.FieldNotFoundInDataProvider, dpItemDescription, dataProvider.Name), new FormDesignerPosition(this)));
                                        ret = false;
                                    }
                                    else if ((descriptionItem.Type != eDBType.CHARACTER) && (descriptionItem.Type != eDBType.VARCHAR) && (descriptionItem.Type != eDBType.LONGVARCHAR))
                                    {
                                        // Only CHARACTER, VARCHAR and LONGVARCHAR descriptions
                                        // pass. A numeric field fails here even though it exists
                                        // in the SDT.
                                        output.Add(new OutputError(string.Format(Resources.Messages.DataProviderItemDescriptionMustBeString, dpItemDescription), new FormDesignerPosition(this)));
                                        ret = false;
                                    }
                                }

                                // Each call sits on the left of the non-short-circuit &, so it
                                // always runs and reports its own error. The & keeps any false
                                // already in ret: false & true stays false.
                                ret = this.ValidateThatSDTFieldExists(output, dataProvider, dataProviderSDT, DataProviderItemImages) & ret;
                                ret = this.ValidateThatSDTFieldExists(output, dataProvider, dataProviderSDT, DataProviderItemDetails) & ret;
                                ret = this.ValidateThatSDTFieldExists(output, dataProvider, dataProviderSDT, DataProviderItemTrailingText) & ret;
                            }
                        }
                    }
                }
            }

            // Image region selector: the responsive generator is required, plus whatever
            // IsValidPropertyValue reports about its data provider.
            if (ControlType == LanviRaControlType_Enum.ImageRegionSelector)
            {
                if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.ResponsiveWebDesign)
                {
                    ret = false;
                    output.Add(new OutputError(Resources.Messages.ImageRegionSelectorCanInlyBeUsedInRWD, new FormDesignerPosition(this)));
                }
                // IsValidPropertyValue adds its own messages to output at this node's position.
                // Its result is combined with &, so an earlier failure is not lost.
                ret = Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.ImageRegionsDefinitionDataproviderProperty.IsValidPropertyValue(Model, ImageRegionsDefinitionDataprovider, output, new FormDesignerPosition(this)) & ret;
            }
            // True only when no rule above set ret to false.
            return ret;
        }

        /// <summary>
        /// Checks an optional field name against the root-level items of the output SDT,
        /// case-insensitively. A null or empty name passes. A name with no match adds a
        /// FieldNotFoundInDataProvider error naming the field and the data provider, and returns
        /// false.
        /// </summary>
        private bool ValidateThatSDTFieldExists(OutputMessages output, DataProvider dp, SDT dataProviderSDT, string fieldName)
        {
            if (string.IsNullOrEmpty(fieldName))
            {
                return true;
            }
            // A match counts only when it is an SDTItem; no match, or a match of another type,
            // fails.
            if (!(dataProviderSDT.SDTStructure.Root.Items.FirstOrDefault((i) => { return (bool)(i.Name.Equals(fieldName, StringComparison.InvariantCultureIgnoreCase)); }) is SDTItem))
            {
                output.Add(new OutputError(string.Format(Resources.Messages.FieldNotFoundInDataProvider, fieldName, dp.Name), new FormDesignerPosition(this)));
                return false;
            }
            return true;
        }


        /// <summary>
        /// Type information comes from the parent node. A variable or SDT variable parent returns
        /// its TypeInfo, and an attribute parent returns its TypeInfo only when it has an
        /// Attribute. Any other parent throws WebPanelDesignerException.
        /// </summary>
        public ITypedObject GetTypedObject()
        {
            if (this.Parent is VariableNode)
            {
                return (this.Parent as VariableNode).TypeInfo;
            }
            else
            {
                if (this.Parent is AttributeNode)
                {
                    // An attribute parent with a null Attribute falls through to the final return
                    // null instead of throwing, so callers must handle null as well as the
                    // exception.
                    if ((this.Parent as AttributeNode).Attribute != null)
                    {

                        return (this.Parent as AttributeNode).TypeInfo;
                    }
                }
                else
                {
                    if (this.Parent is SDTVariableNode)
                    {
                        return (this.Parent as SDTVariableNode).TypeInfo;
                    }
                    else
                    {
                        // Thrown for every parent type other than the three handled, including a
                        // missing parent, since no is-test matches null.
                        throw new WebPanelDesignerException(Resources.Messages.PELRETECUnableToGetTypeInformationControlInfo);
                    }
                }
            }
            // Reached only from the attribute branch when Attribute is null.
            return null;
        }

        /// <summary>
        /// Add-item applies only to the LanviRa combo, Suggest and collection control types. For
        /// every other type this is false, whatever EnableAddItem holds.
        /// </summary>
        public bool HasAddItemEnabled()
        {
            if ((ControlType == LanviRaControlType_Enum.LanviRaCombo) || (ControlType == LanviRaControlType_Enum.Suggest) || (ControlType == LanviRaControlType_Enum.ControlInfoCollection))
            {
                return Jalnora.SELDAZO.Common.ControlInfoHelpers.ControlInfoPropertiesHelper.GetEnableAddItemEffectiveValue(this);
            }

            return false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int GetHelpPageId()
        {
            // Returns the same constant for every node of this class, whatever its control type.
            return 20028;
        }

        /// <summary>
        /// Explicit interface member that returns the node's own Model, for code that holds this
        /// node through IControlInfoProperties.
        /// </summary>
        Jalnora.Architecture.Common.Objects.KBModel IControlInfoProperties.Model
        {
            get
            {
                return this.Model;
            }
        }
    }
}
