/*
 * Exposes a control-info node's settings as typed properties. Each one reads and writes the node's
 * Attributes through a singleton property definition's GetValue and SetValue, so the node keeps no
 * fields of its own. The NodeDefinition attribute takes the icon and caption from ControlType, and
 * InternalCaption turns the same value into a description. A few members are computed from the
 * tree instead: FieldIsEditable from the parent node's kind, and HasAddItemEnabled from the
 * control type and a helper's effective value. Model is exposed to IControlInfoProperties through
 * an explicit implementation.
 */
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Properties;
using Jalnora.SELDAZO.Common.ControlInfoHelpers;
using Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinition("ControlInfo", false, "LanviRa.Resources.Icons, ControlInfo", typeof(Icons), InternalNameVisible = false, ImageProperties = "ControlType", CaptionProperties = "ControlType")]
    public partial class ControlInfoNode : BaseDesignerNode, IControlInfoProperties
    {

		/// <summary>
		/// Caption text comes from the control type, matching the CaptionProperties and
		/// ImageProperties named on the NodeDefinition attribute.
		/// </summary>
		public override string InternalCaption => Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.ControlTypeProperty.GetControlTypeDescription(ControlType);

		public LanviRaControlType_Enum ControlType
		{
            // The value is stored through the builder's own ControlTypeProperty, while
            // InternalCaption uses the common ControlTypeProperty for its text. Both are written
            // in full because both namespaces are imported and each has a class with that name.
            get => Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions.ControlTypeProperty.Instance.GetValue(Attributes);
            set => Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions.ControlTypeProperty.Instance.SetValue(Attributes, value);
		}

		public int MaxSelectionSize
		{
			get => ControlInfoCollectionMaxSelectionSizeProperty.Instance.GetValue(Attributes);
			set => ControlInfoCollectionMaxSelectionSizeProperty.Instance.SetValue(Attributes, value);
		}

		public ATT.Suggest_Enum Suggest
		{
            get => SuggestProperty.Instance.GetValue(Attributes);
            set => SuggestProperty.Instance.SetValue(Attributes, value);
        }

        [NodePropertyDefinition(Definition = typeof(Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions.NotifyContextChangeProperty))]
		public bool NotifyContextChange
		{
			get => NotifyContextChangeProperty.Instance.GetValue(Attributes);
			set => NotifyContextChangeProperty.Instance.SetValue(Attributes, value);
		}

		/// <summary>
		/// Also read by validation: an EditBox whose InputType is Descriptions is checked against
		/// its data provider like the list controls.
		/// </summary>
		public ATT.InputType_Enum InputType
		{
			get => InputTypeProperty.Instance.GetValue(Attributes);
			set => InputTypeProperty.Instance.SetValue(Attributes, value);
		}

		/// <summary>
		/// Only UseDataProvider turns on the data provider checks in InternalValidateData. Other
		/// sources leave DataProvider and the DataProviderItem names unchecked there.
		/// </summary>
		public ControlDataSourceFrom_Enum DataSourceFrom
		{
			get => DatasourceFromProperty.Instance.GetValue(Attributes);
			set => DatasourceFromProperty.Instance.SetValue(Attributes, value);
		}

        [NodePropertyDefinition(Definition = typeof(Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions.DatasourceDataProviderProperty))]
		public KBObjectReference DataProvider
		{
			get => DatasourceDataProviderProperty.Instance.GetValue(Attributes);
			set => DatasourceDataProviderProperty.Instance.SetValue(Attributes, value);
		}

		[NodePropertyDefinition(Definition = typeof(Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions.DatasourceDataproviderParametersProperty))]
		public ObjectParametersType Parameters
		{
			get => DatasourceDataproviderParametersProperty.Instance.GetValue(Attributes);
			set => DatasourceDataproviderParametersProperty.Instance.SetValue(Attributes, value);
		}

		public Jalnora.SELDAZO.Common.Types.BasedOnReference ItemValues
		{
			get => ItemValuesProperty.Instance.GetValue(Attributes);
			set => ItemValuesProperty.Instance.SetValue(Attributes, value);
		}

		[NodePropertyDefinition(Definition = typeof(Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions.ItemDescriptionsProperty))]
		public Jalnora.SELDAZO.Common.Types.BasedOnReference ItemDescriptions
		{
			get => ItemDescriptionsProperty.Instance.GetValue(Attributes);
			set => ItemDescriptionsProperty.Instance.SetValue(Attributes, value);
		}

        [NodePropertyDefinition(Definition = typeof(Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions.ItemImagesProperty))]
		public Jalnora.SELDAZO.Common.Types.BasedOnReference ItemImages
		{
			get => ItemImagesProperty.Instance.GetValue(Attributes);
			set => ItemImagesProperty.Instance.SetValue(Attributes, value);
		}

		[NodePropertyDefinition(Definition = typeof(Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions.ItemDetailsProperty))]
		public Jalnora.SELDAZO.Common.Types.BasedOnReference ItemDetails
		{
			get => ItemDetailsProperty.Instance.GetValue(Attributes);
			set => ItemDetailsProperty.Instance.SetValue(Attributes, value);
		}

		[NodePropertyDefinition(Definition = typeof(Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions.ItemTrailingTextProperty))]
		public Jalnora.SELDAZO.Common.Types.BasedOnReference ItemTrailingText
		{
			get => ItemTrailingTextProperty.Instance.GetValue(Attributes);
			set => ItemTrailingTextProperty.Instance.SetValue(Attributes, value);
		}

		[NodePropertyDefinition(Definition = typeof(Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions.ItemCategoryProperty))]
		public Jalnora.SELDAZO.Common.Types.BasedOnReference ItemCategory
		{
			get => ItemCategoryProperty.Instance.GetValue(Attributes);
			set => ItemCategoryProperty.Instance.SetValue(Attributes, value);
		}

		public string DataProviderItemValues
		{
			// Names an item of the provider's output SDT. Validation requires this name and
			// matches it case-insensitively against the SDT root items, except for a dynamic combo
			// or tree view that uses the one SDT whose field checks are skipped.
			get => DataProviderItemValuesProperty.Instance.GetValue(Attributes);
			set => DataProviderItemValuesProperty.Instance.SetValue(Attributes, value);
		}
		[NodePropertyDefinition(Definition = typeof(Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions.DataProviderItemDescriptionsProperty))]
		public string DataProviderItemDescriptions
		{
			// Required like the item value name, and the matched item must be a character, varchar
			// or longvarchar field.
			get => DataProviderItemDescriptionsProperty.Instance.GetValue(Attributes);
			set => DataProviderItemDescriptionsProperty.Instance.SetValue(Attributes, value);
		}

		[NodePropertyDefinition(Definition = typeof(Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions.DataproviderItemImagesProperty))]
		public string DataProviderItemImages
		{
			// This name and the details and trailing-text names are optional. An empty value
			// passes validation, while a non-empty one must name a root item of the output SDT.
			get => DataproviderItemImagesProperty.Instance.GetValue(Attributes);
			set => DataproviderItemImagesProperty.Instance.SetValue(Attributes, value);
		}

		[NodePropertyDefinition(Definition = typeof(Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions.DataproviderItemDetailsProperty))]
		public string DataProviderItemDetails
		{
			get => DataproviderItemDetailsProperty.Instance.GetValue(Attributes);
			set => DataproviderItemDetailsProperty.Instance.SetValue(Attributes, value);
		}

		[NodePropertyDefinition(Definition = typeof(Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions.DataproviderItemTrailingTextProperty))]
		public string DataProviderItemTrailingText
		{
			get => DataproviderItemTrailingTextProperty.Instance.GetValue(Attributes);
			set => DataproviderItemTrailingTextProperty.Instance.SetValue(Attributes, value);
		}

		public bool SortDescriptions
		{
			get => SortDescriptionsProperty.Instance.GetValue(Attributes);
			set => SortDescriptionsProperty.Instance.SetValue(Attributes, value);
		}

		public ATT.FilterOperator_Enum FilterOperator
		{
			get => FilterOperatorProperty.Instance.GetValue(Attributes);
			set => FilterOperatorProperty.Instance.SetValue(Attributes, value);
		}

		public bool CaseSensitive
		{
            get => CaseSensitiveProperty.Instance.GetValue(Attributes);
            set => CaseSensitiveProperty.Instance.SetValue(Attributes, value);
		}

		public int SuggestMaxItems
		{
			get => SuggestMaxItemsProperty.Instance.GetValue(Attributes);
			set => SuggestMaxItemsProperty.Instance.SetValue(Attributes, value);
		}

		public bool EmptyItem
		{
			get => EmptyItemProperty.Instance.GetValue(Attributes);
			set => EmptyItemProperty.Instance.SetValue(Attributes, value);
		}

		public string EmptyItemText
		{
			get => EmptyItemTextProperty.Instance.GetValue(Attributes);
			set => EmptyItemTextProperty.Instance.SetValue(Attributes, value);
		}

        [NodePropertyDefinition(Definition = typeof(Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.ControlTitleProperty))]
		public string ControlTitle
		{
			get => ControlTitleProperty.Instance.GetValue(Attributes);
			set => ControlTitleProperty.Instance.SetValue(Attributes, value);
		}

		[NodePropertyDefinition(Definition = typeof(Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.SwitchCheckedValueProperty))]
		public string SwitchCheckedValue
		{
			get => SwitchCheckedValueProperty.Instance.GetValue(Attributes);
			set => SwitchCheckedValueProperty.Instance.SetValue(Attributes, value);
		}

		[NodePropertyDefinition(Definition = typeof(Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.SwitchUncheckedValueProperty))]
		public string SwitchUncheckedValue
		{
			get => SwitchUncheckedValueProperty.Instance.GetValue(Attributes);
			set => SwitchUncheckedValueProperty.Instance.SetValue(Attributes, value);
		}

		[NodePropertyDefinition(Definition = typeof(Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.CheckedValueProperty))]
		public string CheckedValue
		{
			get => CheckedValueProperty.Instance.GetValue(Attributes);
			set => CheckedValueProperty.Instance.SetValue(Attributes, value);
		}

		[NodePropertyDefinition(Definition = typeof(Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.UncheckValueProperty))]
		public string UncheckValue
		{
			get => UncheckValueProperty.Instance.GetValue(Attributes);
			set => UncheckValueProperty.Instance.SetValue(Attributes, value);
		}

		[NodePropertyDefinition(Definition = typeof(Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.RadioDirectionProperty))]
		public Jalnora.Genexus.Common.Properties.ATT.RadioDirection_Enum RadioDirection
		{
			get => RadioDirectionProperty.Instance.GetValue(Attributes);
			set => RadioDirectionProperty.Instance.SetValue(Attributes, value);
		}

		public ConditionType Conditions
		{
			get => ConditionsProperty.Instance.GetValue(Attributes);
			set => ConditionsProperty.Instance.SetValue(Attributes, value);
		}

        [NodePropertyDefinition(Definition = typeof(Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions.InstantiatedAttributesProperty))]
		public ParseAttributesList InstantiatedAttributes
		{
			get => InstantiatedAttributesProperty.Instance.GetValue(Attributes);
			set => InstantiatedAttributesProperty.Instance.SetValue(Attributes, value);
		}

		public CT_GXTXVAL_type Values
		{
			get => ControlInfoValuesProperty.Instance.GetValue(Attributes);
			set => ControlInfoValuesProperty.Instance.SetValue(Attributes, value);
		}

		public string NumericControlTypeMinValue
		{
			// Min, max and step are kept as strings. For a Stepper, validation only tests that
			// each one is non-empty, and it stops at the first empty one in the order step, min,
			// max.
			get => NumericControlTypeMinProperty.Instance.GetValue(Attributes);
			set => NumericControlTypeMinProperty.Instance.SetValue(Attributes, value);
		}

		public string NumericControlTypeMaxValue
		{
			get => NumericControlTypeMaxProperty.Instance.GetValue(Attributes);
			set => NumericControlTypeMaxProperty.Instance.SetValue(Attributes, value);
		}

		public string NumericControlTypeStep
		{
			get => NumericControlTypeStepProperty.Instance.GetValue(Attributes);
			set => NumericControlTypeStepProperty.Instance.SetValue(Attributes, value);
		}

        [NodePropertyDefinition(Definition = typeof(Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions.NumericSliderNumberVisibleProperty))]
		public bool NumericSliderNumberVisible
		{
			get => NumericSliderNumberVisibleProperty.Instance.GetValue(Attributes);
			set => NumericSliderNumberVisibleProperty.Instance.SetValue(Attributes, value);
		}

		[NodePropertyDefinition(Definition = typeof(Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions.NumericSliderNumberReadonlyProperty))]
		public bool NumericSliderNumberReadonly
		{
			get => NumericSliderNumberReadonlyProperty.Instance.GetValue(Attributes);
			set => NumericSliderNumberReadonlyProperty.Instance.SetValue(Attributes, value);
		}

        [NodePropertyDefinition(Definition = typeof(Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions.NoResultsFoundTextProperty))]
		public string NoResultsFoundText
		{
			get => NoResultsFoundTextProperty.Instance.GetValue(Attributes);
			set => NoResultsFoundTextProperty.Instance.SetValue(Attributes, value);
		}

		[NodePropertyDefinition(Definition = typeof(Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions.IncludeSearchProperty))]
		public bool IncludeSearch
		{
			get => IncludeSearchProperty.Instance.GetValue(Attributes);
			set => IncludeSearchProperty.Instance.SetValue(Attributes, value);
		}

		[NodePropertyDefinition(Definition = typeof(Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions.SearchFieldInviteMessageProperty))]
		public string SearchFieldInviteMessage
		{
			get => SearchFieldInviteMessageProperty.Instance.GetValue(Attributes);
			set => SearchFieldInviteMessageProperty.Instance.SetValue(Attributes, value);
		}

		public bool EnableAddItem
		{
			// This is the stored flag. Validation and HasAddItemEnabled read
			// GetEnableAddItemEffectiveValue from ControlInfoPropertiesHelper instead of this
			// property.
			get => EnableAddItemProperty.Instance.GetValue(Attributes);
			set => EnableAddItemProperty.Instance.SetValue(Attributes, value);
		}

		public string AddItemCaption
		{
			get => AddItemCaptionProperty.Instance.GetValue(Attributes);
			set => AddItemCaptionProperty.Instance.SetValue(Attributes, value);
		}

		public KBObjectReference NewItemComponent
		{
			// Must be set whenever the effective add-item value is true for a dynamic combo, tree
			// view or suggest control, or validation reports it as empty.
			get => NewItemComponentProperty.Instance.GetValue(Attributes);
			set => NewItemComponentProperty.Instance.SetValue(Attributes, value);
		}

		public ObjectParametersType NewItemParameters
		{
			get => NewItemComponentParametersProperty.Instance.GetValue(Attributes);
			set => NewItemComponentParametersProperty.Instance.SetValue(Attributes, value);
		}

		public bool ShowSelectionAsTags
		{
			get => ShowSelectionAsTagsProperty.Instance.GetValue(Attributes);
			set => ShowSelectionAsTagsProperty.Instance.SetValue(Attributes, value);
		}

		public int HeaderMaxVisibleItems
		{
			get => HeaderMaxVisibleItemsProperty.Instance.GetValue(Attributes);
			set => HeaderMaxVisibleItemsProperty.Instance.SetValue(Attributes, value);
		}

        [NodePropertyDefinition(Definition = typeof(Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions.ToggleStyleProperty))]
		public ToggleStyle ToggleStyle
		{
			get => ToggleStyleProperty.Instance.GetValue(Attributes);
			set => ToggleStyleProperty.Instance.SetValue(Attributes, value);
		}

        [NodePropertyDefinition(Definition = typeof(Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions.SwitchOnProperty))]
		public string SwitchOn
		{
			get => SwitchOnProperty.Instance.GetValue(Attributes);
			set => SwitchOnProperty.Instance.SetValue(Attributes, value);
		}

        [NodePropertyDefinition(Definition = typeof(Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions.SwitchOffProperty))]
		public string SwitchOff
		{
			get => SwitchOffProperty.Instance.GetValue(Attributes);
			set => SwitchOffProperty.Instance.SetValue(Attributes, value);
		}

        [NodePropertyDefinition(Definition = typeof(Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions.MaskProperty))]
		public string Mask
		{
			get => MaskProperty.Instance.GetValue(Attributes);
			set => MaskProperty.Instance.SetValue(Attributes, value);
		}

        [NodePropertyDefinition(Definition = typeof(Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions.IsNumericMaskProperty))]
		public bool IsNumericMask
		{
			get => IsNumericMaskProperty.Instance.GetValue(Attributes);
			set => IsNumericMaskProperty.Instance.SetValue(Attributes, value);
		}

        [NodePropertyDefinition(Definition = typeof(Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions.CasingProperty))]
		public Jalnora.SELDAZO.Common.Types.CasingValue Casing
		{
			get => CasingProperty.Instance.GetValue(Attributes);
			set => CasingProperty.Instance.SetValue(Attributes, value);
		}

        [NodePropertyDefinition(Definition = typeof(Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions.OutputValueProperty))]
		public OutputValue OutputValue
		{
			get => OutputValueProperty.Instance.GetValue(Attributes);
			set => OutputValueProperty.Instance.SetValue(Attributes, value);
		}

        [NodePropertyDefinition(Definition = typeof(Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions.DecimalSeparatorInputProperty))]
		public DecimalSeparatorInput DecimalSeparatorInput
		{
			get => DecimalSeparatorInputProperty.Instance.GetValue(Attributes);
			set => DecimalSeparatorInputProperty.Instance.SetValue(Attributes, value);
		}

        [NodePropertyDefinition(Definition = typeof(Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions.ImageRegionsDefinitionDataproviderProperty))]
        public KBObjectReference ImageRegionsDefinitionDataprovider
        {
			// For ImageRegionSelector controls, validation passes this reference and the model to
			// ImageRegionsDefinitionDataproviderProperty.IsValidPropertyValue, which adds its own
			// messages.
			get => Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions.ImageRegionsDefinitionDataproviderProperty.Instance.GetValue(Attributes);
			set => Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions.ImageRegionsDefinitionDataproviderProperty.Instance.SetValue(Attributes, value);
		}

        [NodePropertyDefinition(Definition = typeof(Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions.ImageRegionsDefinitionDataproviderParametersProperty))]
		public ObjectParametersType ImageRegionsDefinitionDataproviderParameters
		{
			get => ImageRegionsDefinitionDataproviderParametersProperty.Instance.GetValue(Attributes);
			set => ImageRegionsDefinitionDataproviderParametersProperty.Instance.SetValue(Attributes, value);
		}

        [NodePropertyDefinition(Definition = typeof(Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions.ColorOptionPickerDataproviderProperty))]
        public KBObjectReference ColorOptionPickerDataprovider
        {
			get => ColorOptionPickerDataproviderProperty.Instance.GetValue(Attributes);
			set => ColorOptionPickerDataproviderProperty.Instance.SetValue(Attributes, value);
		}

        [NodePropertyDefinition(Definition = typeof(Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions.ColorOptionPickerDataproviderParametersProperty))]
		public ObjectParametersType ColorOptionPickerDataproviderParameters
		{
			get => ColorOptionPickerDataproviderParametersProperty.Instance.GetValue(Attributes);
			set => ColorOptionPickerDataproviderParametersProperty.Instance.SetValue(Attributes, value);
		}

		public bool EnableClearSelectionAction
		{
			get => EnableClearSelectionActionProperty.Instance.GetValue(Attributes);
			set => EnableClearSelectionActionProperty.Instance.SetValue(Attributes, value);
		}

		public string ClearSelectionActionCaption
		{
			get => ClearSelectionActionCaptionProperty.Instance.GetValue(Attributes);
			set => ClearSelectionActionCaptionProperty.Instance.SetValue(Attributes, value);
		}

		public bool FieldIsEditable
        {
            // Derived from the parent, not stored. An attribute parent is never editable, a
            // variable or SDT variable is editable unless it is readonly, and any other parent,
            // including none, gives false.
            get
            {
				if (Parent is AttributeNode)
				{
					return false;
				}
				else if (Parent is VariableNode)
				{
					return !(Parent as VariableNode).Readonly;
				}
				else if (Parent is SDTVariableNode)
                {
					return !((Parent as SDTVariableNode).Readonly);
				}
				
                return false;
            }
        }

		public bool HasAddItemEnabled()
		{
			// Only dynamic combo, suggest and tree view can report add-item; a combo box, for
			// example, returns false even when EnableAddItem is set. These are the same three
			// types whose validation requires NewItemComponent.
			if (ControlType == LanviRaControlType_Enum.DynamicCombo ||
				ControlType == LanviRaControlType_Enum.Suggest ||
				ControlType == LanviRaControlType_Enum.TreeView)
			{
				return ControlInfoPropertiesHelper.GetEnableAddItemEffectiveValue(this);
			}

			return false;
		}

		public override int GetHelpPageId()
		{
			// Returns a fixed page id for this node type.
			return 20028;
		}

		/// <summary>
		/// The explicit implementation lets code holding the node as IControlInfoProperties reach
		/// the same model that the node uses.
		/// </summary>
		KBModel IControlInfoProperties.Model => Model;
	}
}
