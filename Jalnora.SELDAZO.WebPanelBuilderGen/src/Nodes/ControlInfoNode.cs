/*
 * Holds the control settings of one form field in the web panel designer and checks them. Each
 * public property is a thin wrapper that reads or writes one value in the node's Attributes bag
 * through the Instance singleton of a matching property-definition class. The node therefore keeps
 * no state of its own beyond that bag. The parent node (a variable, SDT variable or attribute)
 * determines editability, type information and collection status. InternalValidateData applies the
 * rules for the chosen ControlType in a fixed order, adds an OutputError positioned at this node
 * for each broken rule, and returns whether all rules passed; most checks carry on after a
 * failure, so one pass can report several problems.
 */
using System.Linq;
using Artech.Common.Framework;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common;
using Artech.Architecture.Common.Services;
using Artech.Architecture.Common.Objects;
using LanviRa.Utils;
using LanviRa.Utils.PropertiesDefinition;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.ControlInfoHelpers;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Properties;
using Artech.Genexus.Common.Properties.ATT;
using Artech.GXplorer.Common;
using LanviRa.Resources;
using Artech.Udm.Framework;
using System;
using Artech.Common.Diagnostics;
using Artech.Common.Location;
using Artech.Common.Properties;
using CommonControlInfo = Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo;


namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// Registers the node under the name ControlInfo with its internal name hidden; both the tree
	/// image and the caption are bound to the ControlType property.
	/// </summary>
	[NodeDefinition("ControlInfo", false, "ControlInfo", InternalNameVisible = false,
		ImageProperties = "ControlType", CaptionProperties = "ControlType")]
	public class ControlInfoNode : BaseDesignerNode, IGetTypedObject, IControlInfoProperties
	{
		/// <summary>
		/// Caption shown for the node: the readable description of the current ControlType,
		/// obtained from the shared ControlTypeProperty helper rather than the raw enum name.
		/// </summary>
		public override string InternalCaption
		{
			get
			{				
				return CommonControlInfo.ControlTypeProperty.GetControlTypeDescription(ControlType);
			}
		}

		/// <summary>
		/// Selected control kind; it decides which rules InternalValidateData applies and whether
		/// HasAddItemEnabled can be true. Like every wrapper below, the value lives in Attributes,
		/// so a set is seen at once by any code reading the same bag.
		/// </summary>
		public LanviRaControlType_Enum ControlType
		{
			get { return ControlTypeProperty.Instance.GetValue(Attributes); }
			set { ControlTypeProperty.Instance.SetValue(Attributes, value); }
		}

		public InputType_Enum InputType
		{
			get { return InputTypeProperty.Instance.GetValue(Attributes); }
			set { InputTypeProperty.Instance.SetValue(Attributes, value); }
		}

		/// <summary>
		/// Source of item values; only when this is DataProvider, and the control and input types
		/// use item descriptions, does validation require DataProvider and check its SDT fields.
		/// </summary>
		public ControlDataSourceFrom_Enum DataSourceFrom
		{
			get { return DatasourceFromProperty.Instance.GetValue(Attributes); }
			set { DatasourceFromProperty.Instance.SetValue(Attributes, value); }
		}

		/// <summary>
		/// Data provider whose output SDT supplies the items; validation resolves it against
		/// FormDesignerPart.Model and expects it to be a DataProvider with an OutputSDT.
		/// </summary>
		[NodePropertyDefinition(Definition = typeof(DatasourceDataProviderProperty))]
		public KBObjectReference DataProvider
		{
			get { return DatasourceDataProviderProperty.Instance.GetValue(Attributes); }
			set { DatasourceDataProviderProperty.Instance.SetValue(Attributes, value); }
		}

		/// <summary>
		/// Parameters passed to DataProvider; InternalValidateData does not inspect them.
		/// </summary>
		[NodePropertyDefinition(Definition = typeof(DatasourceDataproviderParametersProperty))]
		public ObjectParametersType Parameters
		{
			get { return DatasourceDataproviderParametersProperty.Instance.GetValue(Attributes); }
			set { DatasourceDataproviderParametersProperty.Instance.SetValue(Attributes, value); }
		}

		/// <summary>
		/// Item fields stored as BasedOnReference values, kept alongside the DataProviderItem*
		/// strings below; only those string names are checked against the data provider SDT.
		/// </summary>
		public BasedOnReference ItemValues
		{
			get { return ItemValuesProperty.Instance.GetValue(Attributes); }
			set { ItemValuesProperty.Instance.SetValue(Attributes, value); }
		}
		[NodePropertyDefinition(Definition = typeof(ItemDescriptionsProperty))]
		public BasedOnReference ItemDescriptions
		{
			get { return ItemDescriptionsProperty.Instance.GetValue(Attributes); }
			set { ItemDescriptionsProperty.Instance.SetValue(Attributes, value); }
		}

		[NodePropertyDefinition(Definition = typeof(ItemImagesProperty))]
		public BasedOnReference ItemImages
		{
			get { return ItemImagesProperty.Instance.GetValue(Attributes); }
			set { ItemImagesProperty.Instance.SetValue(Attributes, value); }
		}

		[NodePropertyDefinition(Definition = typeof(ItemDetailsProperty))]
		public BasedOnReference ItemDetails
		{
			get { return ItemDetailsProperty.Instance.GetValue(Attributes); }
			set { ItemDetailsProperty.Instance.SetValue(Attributes, value); }
		}

		[NodePropertyDefinition(Definition = typeof(ItemTrailingTextProperty))]
		public BasedOnReference ItemTrailingText
		{
			get { return ItemTrailingTextProperty.Instance.GetValue(Attributes); }
			set { ItemTrailingTextProperty.Instance.SetValue(Attributes, value); }
		}

		[NodePropertyDefinition(Definition = typeof(ItemCategoryProperty))]
		public BasedOnReference ItemCategory
		{
			get { return ItemCategoryProperty.Instance.GetValue(Attributes); }
			set { ItemCategoryProperty.Instance.SetValue(Attributes, value); }
		}

		/// <summary>
		/// Name of the SDT field that holds item values; unless the extended control values SDT is
		/// used, it must be non-empty and match a root item of the output SDT, ignoring case.
		/// </summary>
		public string DataProviderItemValues
		{
			get { return DataProviderItemValuesProperty.Instance.GetValue(Attributes); }
			set { DataProviderItemValuesProperty.Instance.SetValue(Attributes, value); }
		}

		[NodePropertyDefinition(Definition = typeof(DataProviderItemDescriptionsProperty))]
		public string DataProviderItemDescriptions
		{
			get { return DataProviderItemDescriptionsProperty.Instance.GetValue(Attributes); }
			set { DataProviderItemDescriptionsProperty.Instance.SetValue(Attributes, value); }
		}

		/// <summary>
		/// Optional SDT field names for images, details and trailing text: an empty value passes
		/// validation, while a non-empty one must name an item on the SDT root level.
		/// </summary>
		[NodePropertyDefinition(Definition = typeof(DataproviderItemImagesProperty))]
		public string DataProviderItemImages
		{
			get { return DataproviderItemImagesProperty.Instance.GetValue(Attributes); }
			set { DataproviderItemImagesProperty.Instance.SetValue(Attributes, value); }
		}

		[NodePropertyDefinition(Definition = typeof(DataproviderItemDetailsProperty))]
		public string DataProviderItemDetails
		{
			get { return DataproviderItemDetailsProperty.Instance.GetValue(Attributes); }
			set { DataproviderItemDetailsProperty.Instance.SetValue(Attributes, value); }
		}

		[NodePropertyDefinition(Definition = typeof(DataproviderItemTrailingTextProperty))]
		public string DataProviderItemTrailingText
		{
			get { return DataproviderItemTrailingTextProperty.Instance.GetValue(Attributes); }
			set { DataproviderItemTrailingTextProperty.Instance.SetValue(Attributes, value); }
		}

		/// <summary>
		/// Sorting and filtering settings; they are stored and exposed here, but
		/// InternalValidateData does not examine them.
		/// </summary>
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

		/// <summary>
		/// Maximum number of suggestions as a plain int; this node applies no range check to it.
		/// </summary>
		public int SuggestMaxItems
		{
			get { return SuggestMaxItemsProperty.Instance.GetValue(Attributes); }
			set { SuggestMaxItemsProperty.Instance.SetValue(Attributes, value); }
		}

		/// <summary>
		/// Optional blank entry and its caption; stored only, with no check that the text is set
		/// when the flag is on.
		/// </summary>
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

		/// <summary>
		/// These members use definition classes from the common ControlInfo namespace through the
		/// CommonControlInfo alias, not local ones.
		/// </summary>
		[NodePropertyDefinition(Definition = typeof(CommonControlInfo.ControlTitleProperty))]
		public string ControlTitle
		{
			get { return CommonControlInfo.ControlTitleProperty.Instance.GetValue(Attributes); }
			set { CommonControlInfo.ControlTitleProperty.Instance.SetValue(Attributes, value); }
		}

		[NodePropertyDefinition(Definition = typeof(CommonControlInfo.SwitchCheckedValueProperty))]
		public string SwitchCheckedValue
		{
			get { return CommonControlInfo.SwitchCheckedValueProperty.Instance.GetValue(Attributes); }
			set { CommonControlInfo.SwitchCheckedValueProperty.Instance.SetValue(Attributes, value); }
		}

		[NodePropertyDefinition(Definition = typeof(CommonControlInfo.SwitchUncheckedValueProperty))]
		public string SwitchUncheckedValue
		{
			get { return CommonControlInfo.SwitchUncheckedValueProperty.Instance.GetValue(Attributes); }
			set { CommonControlInfo.SwitchUncheckedValueProperty.Instance.SetValue(Attributes, value); }
		}

		[NodePropertyDefinition(Definition = typeof(CommonControlInfo.CheckedValueProperty))]
		public string CheckedValue
		{
			get { return CommonControlInfo.CheckedValueProperty.Instance.GetValue(Attributes); }
			set { CommonControlInfo.CheckedValueProperty.Instance.SetValue(Attributes, value); }
		}

		[NodePropertyDefinition(Definition = typeof(CommonControlInfo.UncheckValueProperty))]
		public string UncheckValue
		{
			get { return CommonControlInfo.UncheckValueProperty.Instance.GetValue(Attributes); }
			set { CommonControlInfo.UncheckValueProperty.Instance.SetValue(Attributes, value); }
		}

		[NodePropertyDefinition(Definition = typeof(CommonControlInfo.RadioDirectionProperty))]
		public RadioDirection_Enum RadioDirection
		{
			get { return CommonControlInfo.RadioDirectionProperty.Instance.GetValue(Attributes); }
			set { CommonControlInfo.RadioDirectionProperty.Instance.SetValue(Attributes, value); }
		}

		/// <summary>
		/// Conditions and instantiated attributes are stored only; InternalValidateData does not
		/// inspect them.
		/// </summary>
		public ConditionType Conditions
		{
			get { return ConditionsProperty.Instance.GetValue(Attributes); }
			set { ConditionsProperty.Instance.SetValue(Attributes, value); }
		}

		[NodePropertyDefinition(Definition = typeof(InstantiatedAttributesProperty))]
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

		/// <summary>
		/// Stepper minimum, maximum and step are kept as strings. For the Step control type each
		/// one must be non-empty, and validation stops at the first empty one. Their numeric
		/// content is not checked here.
		/// </summary>
		public string NumericControlTypeMinValue
		{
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
			get { return NumericControlTypeStepProperty.Instance.GetValue(Attributes); }
			set { NumericControlTypeStepProperty.Instance.SetValue(Attributes, value); }
		}

		/// <summary>
		/// Slider number display flags; stored only.
		/// </summary>
		[NodePropertyDefinition(Definition = typeof(NumericSliderNumberVisibleProperty))]
		public bool NumericSliderNumberVisible
		{
			get { return NumericSliderNumberVisibleProperty.Instance.GetValue(Attributes); }
			set { NumericSliderNumberVisibleProperty.Instance.SetValue(Attributes, value); }
		}

        [NodePropertyDefinition(Definition = typeof(NumericSliderNumberReadonlyProperty))]
		public bool NumericSliderNumberReadonly
		{
			get { return NumericSliderNumberReadonlyProperty.Instance.GetValue(Attributes); }
			set { NumericSliderNumberReadonlyProperty.Instance.SetValue(Attributes, value); }
		}

        /// <summary>
        /// Texts and flags for search inside the list; no validation depends on them.
        /// </summary>
        [NodePropertyDefinition(Definition = typeof(NoResultsFoundTextProperty))]
        public string NoResultsFoundText
		{
			get { return NoResultsFoundTextProperty.Instance.GetValue(Attributes); }
			set { NoResultsFoundTextProperty.Instance.SetValue(Attributes, value); }
		}

		[NodePropertyDefinition(Definition = typeof(IncludeSearchProperty))]
		public bool IncludeSearch
		{
			get { return IncludeSearchProperty.Instance.GetValue(Attributes); }
			set { IncludeSearchProperty.Instance.SetValue(Attributes, value); }
		}

		[NodePropertyDefinition(Definition = typeof(SearchFieldInviteMessageProperty))]
		public string SearchFieldInviteMessage
		{
			get { return SearchFieldInviteMessageProperty.Instance.GetValue(Attributes); }
			set { SearchFieldInviteMessageProperty.Instance.SetValue(Attributes, value); }
		}

		/// <summary>
		/// Add-item settings. For Combobox, Select and Suggest, an effectively enabled add-item
		/// with no AddItemComponent is a validation error.
		/// </summary>
		public bool EnableAddItem
		{
			get { return EnableAddItemProperty.Instance.GetValue(Attributes); }
			set { EnableAddItemProperty.Instance.SetValue(Attributes, value); }
		}

		public string AddItemCaption
		{
			get { return AddItemCaptionProperty.Instance.GetValue(Attributes); }
			set { AddItemCaptionProperty.Instance.SetValue(Attributes, value); }
		}

		public KBObjectReference AddItemComponent
		{
			get { return AddItemComponentProperty.Instance.GetValue(Attributes); }
			set { AddItemComponentProperty.Instance.SetValue(Attributes, value); }
		}

		public ObjectParametersType AddItemParameters
		{
			get { return AddItemComponentParametersProperty.Instance.GetValue(Attributes); }
			set { AddItemComponentParametersProperty.Instance.SetValue(Attributes, value); }
		}

		public string AddItemComponentTitle
		{
			get { return AddItemComponentTitleProperty.Instance.GetValue(Attributes); }
			set { AddItemComponentTitleProperty.Instance.SetValue(Attributes, value); }
		}

		/// <summary>
		/// Reference to the object this control is the contextual default for; when it is set,
		/// validation checks it together with the related transaction.
		/// </summary>
		[NodePropertyDefinition(Definition = typeof(SetAsContextualDefaultForCtlProperty))]
		public KBObjectReference SetAsContextualDefaultFor
		{
			get { return SetAsContextualDefaultForCtlProperty.Instance.GetValue(Attributes); }
			set { SetAsContextualDefaultForCtlProperty.Instance.SetValue(Attributes, value); }
		}

		/// <summary>
		/// Resolves SetAsContextualDefaultFor in the form designer's model. It yields null when the
		/// reference is null or the resolved object is not an Attribute, so callers must handle
		/// null.
		/// </summary>
		public Artech.Genexus.Common.Objects.Attribute SetAsContextualDefaultForAttribute
		{
			get
			{
				return SetAsContextualDefaultFor?.GetKBObject(FormDesignerPart.Model) as Artech.Genexus.Common.Objects.Attribute;
			}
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

		/// <summary>
		/// Toggle presentation and on/off labels; for the Switch type, validation checks only the
		/// web form generator, not these values.
		/// </summary>
		[NodePropertyDefinition(Definition = typeof(ToggleStyleProperty))]
        public ToggleStyle ToggleStyle
		{
			get { return ToggleStyleProperty.Instance.GetValue(Attributes); }
			set { ToggleStyleProperty.Instance.SetValue(Attributes, value); }
		}

		[NodePropertyDefinition(Definition = typeof(SwitchOnProperty))]
		public string SwitchOn
		{
			get { return SwitchOnProperty.Instance.GetValue(Attributes); }
			set { SwitchOnProperty.Instance.SetValue(Attributes, value); }
		}

		[NodePropertyDefinition(Definition = typeof(SwitchOffProperty))]
		public string SwitchOff
		{
			get { return SwitchOffProperty.Instance.GetValue(Attributes); }
			set { SwitchOffProperty.Instance.SetValue(Attributes, value); }
		}

		/// <summary>
		/// Input mask, casing, output and decimal-separator settings; stored only, with no
		/// consistency check between Mask and IsNumericMask here.
		/// </summary>
		[NodePropertyDefinition(Definition = typeof(MaskProperty))]
		public string Mask
		{
			get { return MaskProperty.Instance.GetValue(Attributes); }
			set { MaskProperty.Instance.SetValue(Attributes, value); }
		}

		[NodePropertyDefinition(Definition = typeof(IsNumericMaskProperty))]
		public bool IsNumericMask
		{
			get { return IsNumericMaskProperty.Instance.GetValue(Attributes); }
			set { IsNumericMaskProperty.Instance.SetValue(Attributes, value); }
		}

		[NodePropertyDefinition(Definition = typeof(CasingProperty))]
		public CasingValue Casing
		{
			get { return CasingProperty.Instance.GetValue(Attributes); }
			set { CasingProperty.Instance.SetValue(Attributes, value); }
		}

		[NodePropertyDefinition(Definition = typeof(OutputValueProperty))]
		public OutputValue OutputValue
		{
			get { return OutputValueProperty.Instance.GetValue(Attributes); }
			set { OutputValueProperty.Instance.SetValue(Attributes, value); }
		}

		[NodePropertyDefinition(Definition = typeof(DecimalSeparatorInputProperty))]
		public DecimalSeparatorInput DecimalSeparatorInput
		{
			get { return DecimalSeparatorInputProperty.Instance.GetValue(Attributes); }
			set { DecimalSeparatorInputProperty.Instance.SetValue(Attributes, value); }
		}

		/// <summary>
		/// Data provider that defines the regions for the ImageRegionSelector control; it is
		/// validated by the shared CommonControlInfo property helper.
		/// </summary>
		[NodePropertyDefinition(Definition = typeof(ImageRegionsDefinitionDataproviderProperty))]
		public KBObjectReference ImageRegionsDefinitionDataprovider
		{
			get { return ImageRegionsDefinitionDataproviderProperty.Instance.GetValue(Attributes); }
			set { ImageRegionsDefinitionDataproviderProperty.Instance.SetValue(Attributes, value); }
		}

		[NodePropertyDefinition(Definition = typeof(ImageRegionsDefinitionDataproviderParametersProperty))]
		public ObjectParametersType ImageRegionsDefinitionDataproviderParameters
		{
			get { return ImageRegionsDefinitionDataproviderParametersProperty.Instance.GetValue(Attributes); }
			set { ImageRegionsDefinitionDataproviderParametersProperty.Instance.SetValue(Attributes, value); }
		}

		[NodePropertyDefinition(Definition = typeof(ColorOptionPickerDataproviderProperty))]
		public KBObjectReference ColorOptionPickerDataprovider
		{
			get { return ColorOptionPickerDataproviderProperty.Instance.GetValue(Attributes); }
			set { ColorOptionPickerDataproviderProperty.Instance.SetValue(Attributes, value); }
		}

		[NodePropertyDefinition(Definition = typeof(ColorOptionPickerDataproviderParametersProperty))]
		public ObjectParametersType ColorOptionPickerDataproviderParameters
		{
			get { return ColorOptionPickerDataproviderParametersProperty.Instance.GetValue(Attributes); }
			set { ColorOptionPickerDataproviderParametersProperty.Instance.SetValue(Attributes, value); }
		}

		/// <summary>
		/// Clear-selection and select-all actions with their captions; validation does not require
		/// a caption when an action is enabled.
		/// </summary>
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

		public bool EnableSelectAllAction
		{
			get { return EnableSelectAllActionProperty.Instance.GetValue(Attributes); }
			set { EnableSelectAllActionProperty.Instance.SetValue(Attributes, value); }
		}

		public string SelectAllCaption
		{
			get { return SelectAllCaptionProperty.Instance.GetValue(Attributes); }
			set { SelectAllCaptionProperty.Instance.SetValue(Attributes, value); }
		}
		
		/// <summary>
		/// Phone input settings; stored only.
		/// </summary>
		public bool NationalMode
		{
			get { return NationalModeProperty.Instance.GetValue(Attributes); }
			set { NationalModeProperty.Instance.SetValue(Attributes, value); }
		}

		public CommonControlInfo.PhoneInputPlaceholderNumberType PlaceholderNumberType
		{
			get { return PlaceholderNumberTypeProperty.Instance.GetValue(Attributes); }
			set { PlaceholderNumberTypeProperty.Instance.SetValue(Attributes, value); }
		}

		public CommonControlInfo.PhoneInputAutoPlaceholder AutoPlaceholder
		{
			get { return AutoPlaceholderProperty.Instance.GetValue(Attributes); }
			set { AutoPlaceholderProperty.Instance.SetValue(Attributes, value); }
		}

		/// <summary>
		/// Limit on selected items for collection controls; stored only, with no range check in
		/// this node.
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

		[NodePropertyDefinition(Definition = typeof(NotifyContextChangeProperty))]
		public bool NotifyContextChange
		{
			get { return NotifyContextChangeProperty.Instance.GetValue(Attributes); }
			set { NotifyContextChangeProperty.Instance.SetValue(Attributes, value); }
		}

		/// <summary>
		/// Whether the bound field accepts input. Variables and SDT variables are editable unless
		/// marked Readonly; an attribute parent, or any other parent type, is treated as not
		/// editable.
		/// </summary>
		public bool FieldIsEditable
		{
			get
			{
				switch (Parent)
				{
					case VariableNode _:
						return !((VariableNode) Parent).Readonly;
					case AttributeNode _:
						return false;
					case SDTVariableNode _:
						return !((SDTVariableNode) Parent).Readonly;
					default:
						return false;
				}
			}
		}

		/// <summary>
		/// Applies every rule for the current configuration and collects the errors into output;
		/// the result is true only if no rule failed. Rules that set isValid to false let the pass
		/// continue, but the three empty-field checks of the Step type return at once and skip all
		/// later rules.
		/// </summary>
		protected override bool InternalValidateData(OutputMessages output)
		{
			bool isValid = true;

			// Only a VariableNode parent can count as a collection here. A collection variable
			// whose control type doesn't support collections is rejected, and the message names
			// the parent and the control type.
			bool isCollection = Parent is VariableNode && ((VariableNode) Parent).IsCollection;
			if (isCollection && !CommonControlInfo.ControlTypeProperty.SupportsCollectionVariables(ControlType))
			{
				output.Add(new OutputError(
					string.Format(Messages.VariableControlTypeNotValidForCollection, Parent.InternalName, ControlType),
					MessageLevel.Error, new FormDesignerPosition(this)));
				isValid = false;
			}

			// Step requires the responsive web generator, a writable field, the stepper user
			// control in the model, and non-empty step, minimum and maximum values.
			if (ControlType == LanviRaControlType_Enum.Step)
			{
				if ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.ResponsiveWebDesign)
				{
					output.Add(new OutputError(Messages.StepperOnlyAvailableInRWD,
						MessageLevel.Error, new FormDesignerPosition(this)));
					isValid = false;
				}

				if ((Parent is VariableNode && ((VariableNode) Parent).Readonly) ||
				    (Parent is SDTVariableNode && ((SDTVariableNode) Parent).Readonly))
				{
					output.Add(new OutputError(Messages.StepperCannotBeUsedInReadonlyAttributesOrVariables,
						MessageLevel.Error, new FormDesignerPosition(this)));
					isValid = false;
				}

				// Looks up the user control by qualified name in the model; a null result means it
				// is absent, which is an error.
				if (Artech.Genexus.Common.Objects.UserControl.Get((Artech.Architecture.Common.Objects.KBModel) Model,
					    new QualifiedName("K2BT_Stepper")) == null)
				{
					output.Add(new OutputError(Messages.StepperUserControlNotFoundInKB,
						MessageLevel.Error, new FormDesignerPosition(this)));
					isValid = false;
				}

				//Step property cannot be empty
				if (String.IsNullOrEmpty(this.NumericControlTypeStep))
				{
					output.Add(new OutputError(Messages.StepPropertyCannotBeEmpty,
						MessageLevel.Error, new FormDesignerPosition(this)));
					// Returning here means an empty step reports no errors beyond those already
					// added, even if the minimum, maximum or later rules are also broken.
					return false;
				}

				//Min value property cannot be empty
				if (String.IsNullOrEmpty(this.NumericControlTypeMinValue))
				{
					output.Add(new OutputError(Messages.MinValuePropertyCannotBeEmpty,
						MessageLevel.Error, new FormDesignerPosition(this)));
					return false;
				}

				//Max value property cannot be empty
				if (String.IsNullOrEmpty(this.NumericControlTypeMaxValue))
				{
					output.Add(new OutputError(Messages.MaxValuePropertyCannotBeEmpty,
						MessageLevel.Error, new FormDesignerPosition(this)));
					return false;
				}
			}

			// Combobox and Select share two constraints: they need the responsive generator, and
			// they may not sit inside a GridColumnsNode or FreeStyleSectionNode, as tested by
			// IsInsideParentType.
			if (ControlType == LanviRaControlType_Enum.Combobox || ControlType == LanviRaControlType_Enum.Select)
			{
				if ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.ResponsiveWebDesign)
				{
					output.Add(new OutputError(Messages.DynamicComboLanviRaOnlySupportedInRWD, MessageLevel.Error, new FormDesignerPosition(this)));
					isValid = false;
				}

				if (IsInsideParentType<GridColumnsNode>() || IsInsideParentType<FreeStyleSectionNode>())
				{
					output.Add(new OutputError(Messages.DynamicComboLanviRaNotSupportedInsideGrids, MessageLevel.Error, new FormDesignerPosition(this)));
					isValid = false;
				}
			}

			// Suggest has the same two constraints as the combo types, reported with its own
			// messages.
			if (ControlType == LanviRaControlType_Enum.Suggest)
			{
				if ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.ResponsiveWebDesign)
				{
					output.Add(new OutputError(Messages.SuggestLanviRaOnlySupportedInRWD, MessageLevel.Error, new FormDesignerPosition(this)));
					isValid = false;
				}

				if (IsInsideParentType<GridColumnsNode>() || IsInsideParentType<FreeStyleSectionNode>())
				{
					output.Add(new OutputError(Messages.SuggestLanviRaNotSupportedInsideGrids, MessageLevel.Error, new FormDesignerPosition(this)));
					isValid = false;
				}
			}

			// For the three selection types, an add-item flag that ControlInfoPropertiesHelper
			// reports as effectively on requires AddItemComponent to be set.
			if ((ControlType == LanviRaControlType_Enum.Combobox || ControlType == LanviRaControlType_Enum.Select ||
			     ControlType == LanviRaControlType_Enum.Suggest) &&
			    ControlInfoPropertiesHelper.GetEnableAddItemEffectiveValue(this) && AddItemComponent == null)
			{
				output.Add(new OutputError(Messages.NewItemComponentCannotBeEmpty, MessageLevel.Error, new FormDesignerPosition(this)));
				isValid = false;
			}

			// Switch is allowed only with the responsive web generator.
			if (ControlType == LanviRaControlType_Enum.Switch &&
			    (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.ResponsiveWebDesign)
			{
				output.Add(new OutputError(Messages.SwitchOnlyAvailableInRWD, MessageLevel.Error, new FormDesignerPosition(this)));
				isValid = false;
			}

			// The data provider checks run only when items come from a data provider and
			// Helpers.HasItemDescriptions is true for this control and input type pair.
			if (DataSourceFrom == ControlDataSourceFrom_Enum.DataProvider &&
			    Jalnora.SELDAZO.Common.Helpers.Helpers.HasItemDescriptions(ControlType, InputType))
			{
				if (DataProvider == null)
				{
					output.Add(new OutputError(Messages.DataProviderPropertyCannotBeEmpty, MessageLevel.Error,
						new FormDesignerPosition(this)));
					isValid = false;
				}
				else
				{
					// If the reference resolves to something other than a DataProvider, the
					// as-cast yields null. Control then falls into the output-SDT-not-found
					// branch, where the message gets a null name.
					Artech.Genexus.Common.Objects.DataProvider dp =
						DataProvider.GetKBObject(FormDesignerPart.Model) as Artech.Genexus.Common.Objects.DataProvider;

					// Reads the OutputSDT reference and resolves it in the provider's own model. A
					// null anywhere along the chain (no provider, no reference, or not an SDT)
					// leaves dataProviderSDT null.
					SDT dataProviderSDT = dp?.GetPropertyValue<KBObjectReference>("OutputSDT")
						?.GetKBObject(dp.Model) as SDT;
					if (dataProviderSDT == null)
					{
						output.Add(new OutputError(string.Format(Messages.DataProviderOutputSDTNotFound, dp?.Name),
							MessageLevel.Error, new FormDesignerPosition(this)));
						isValid = false;
					}
					else
					{
						// Every field lookup below searches only the items of the SDT root level.
						SDTLevel level = (SDTLevel) dataProviderSDT.SDTStructure.Root;

						// The output counts as a collection if either the provider's
						// OutputCollection property is true or the SDT root level is itself a
						// collection; it is an error only when both are false.
						if (!dp.GetPropertyValue<bool>("OutputCollection") && !level.IsCollection)
						{
							output.Add(new OutputError(Messages.TheSDTReturnedByDataproviderMustBeCollection,
								MessageLevel.Error, new FormDesignerPosition(this)));
							isValid = false;
						}

						// For Select and Combobox, an output SDT named K2BT_ExtendedControlValues
						// skips all of the item-field name checks below.
						bool isExtendedControlValues =
							(ControlType == LanviRaControlType_Enum.Select || ControlType == LanviRaControlType_Enum.Combobox) &&
							dataProviderSDT.Name == "K2BT_ExtendedControlValues";

						if (!isExtendedControlValues)
						{
							// The value field must be set and must match a root item by name,
							// ignoring case; for example "id" matches an item named Id. A member
							// with a matching name that is not an SDTItem also fails.
							var dpItemValue = DataProviderItemValues;
							if (string.IsNullOrEmpty(dpItemValue))
							{
								output.Add(new OutputError(
									Messages.ItemValueCannotBeEmptyIfDataSourceIsDataProvider, MessageLevel.Error,
									new FormDesignerPosition(this)));
								isValid = false;
							}
							else if (
								!(level.Items.FirstOrDefault(i => i.Name.Equals(dpItemValue,
									StringComparison.InvariantCultureIgnoreCase)) is SDTItem))
							{
								output.Add(new OutputError(
									string.Format(Messages.FieldNotFoundInDataProvider, dpItemValue, dp.Name),
									MessageLevel.Error, new FormDesignerPosition(this)));
								isValid = false;
							}

							// The description field goes through the same lookup and must then be
							// a CHARACTER, VARCHAR or LONGVARCHAR item; naming a numeric item
							// produces DataProviderItemDescriptionMustBeString.
							var dpItemDescription = DataProviderItemDescriptions;
							if (string.IsNullOrEmpty(dpItemDescription))
							{
								output.Add(new OutputError(
									Messages.ItemDescriptionCannotBeEmptyIfDataSourceIsDataProvider, MessageLevel.Error,
									new FormDesignerPosition(this)));
								isValid = false;
							}
							else
							{
								SDTItem itemDesc =
									level.Items.FirstOrDefault(i =>
										i.Name.Equals(dpItemDescription,
											StringComparison.InvariantCultureIgnoreCase)) as SDTItem;
								if (itemDesc == null)
								{
									output.Add(new OutputError(
										string.Format(Messages.FieldNotFoundInDataProvider, dpItemDescription, dp.Name),
										MessageLevel.Error, new FormDesignerPosition(this)));
									isValid = false;
								}
								else if (itemDesc.Type != eDBType.CHARACTER && itemDesc.Type != eDBType.LONGVARCHAR &&
								         itemDesc.Type != eDBType.VARCHAR)
								{
									output.Add(new OutputError(
										string.Format(Messages.DataProviderItemDescriptionMustBeString, dpItemDescription),
										MessageLevel.Error, new FormDesignerPosition(this)));
									isValid = false;
								}
							}

							// The helper call comes before && isValid, so it always runs and adds
							// its message even when an earlier rule has failed. With the operands
							// reversed, short-circuiting would hide these errors.
							isValid = ValidateThatSDTFieldExists(output, dp, dataProviderSDT, DataProviderItemImages) &&
							          isValid;
							isValid = ValidateThatSDTFieldExists(output, dp, dataProviderSDT, DataProviderItemDetails) &&
							          isValid;
							isValid = ValidateThatSDTFieldExists(output, dp, dataProviderSDT, DataProviderItemTrailingText) &&
							          isValid;
						}
					}
				}
			}

			// ImageRegionSelector requires the responsive generator, and its region data provider
			// is checked by the shared property helper, which writes its own messages to output.
			if (ControlType == LanviRaControlType_Enum.ImageRegionSelector)
			{
				if ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.ResponsiveWebDesign)
				{
					isValid = false;
					output.Add(new OutputError(Messages.ImageRegionSelectorCanInlyBeUsedInRWD, MessageLevel.Error, new FormDesignerPosition(this)));
				}

				// Same call-first ordering as above, so the helper's messages are produced
				// whatever isValid already holds.
				isValid = CommonControlInfo.ImageRegionsDefinitionDataproviderProperty.IsValidPropertyValue(
					          (Artech.Architecture.Common.Objects.KBModel) Model,
					          ImageRegionsDefinitionDataprovider, output,
					          new FormDesignerPosition(this)) &&
				          isValid;
			}

			// Runs only when a contextual-default reference is set. The related transaction is
			// found from this node, with its out result discarded, and passed with the resolved
			// attribute to the shared validator; errors are positioned at the
			// SetAsContextualDefaultFor property.
			if (SetAsContextualDefaultFor != null)
			{
				Transaction relatedTransaction = SetAsContextualDefaultForProperty.RelatedTransaction(this, out _);
				isValid = SetAsContextualDefaultForPropertyBase.Validate(SetAsContextualDefaultForAttribute, relatedTransaction, new FormDesignerPosition(this, "SetAsContextualDefaultFor"), output) && isValid;
			}

			return isValid;
		}

		/// <summary>
		/// Checks an optional SDT field name: null or empty passes; otherwise the name must match
		/// an SDTItem on the root level, ignoring case. It adds at most one error and returns false
		/// only in that case.
		/// </summary>
		private bool ValidateThatSDTFieldExists(OutputMessages output, Artech.Genexus.Common.Objects.DataProvider dp,
			SDT dataProviderSDT, string fieldName)
		{
			SDTLevel level = (SDTLevel)dataProviderSDT.SDTStructure.Root;
			if (!String.IsNullOrEmpty(fieldName))
			{
				if (!(level.Items.FirstOrDefault(i => i.Name.Equals(fieldName,
					StringComparison.InvariantCultureIgnoreCase)) is SDTItem))
				{
					output.Add(new OutputError(
						String.Format(Messages.FieldNotFoundInDataProvider, fieldName, dp.Name),
						MessageLevel.Error, new FormDesignerPosition(this)));
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Supplies type information from the parent. Variables and SDT variables return their
		/// TypeInfo; an attribute parent returns TypeInfo only when its Attribute is set, and null
		/// otherwise; any other parent throws WebPanelDesignerException. Callers must therefore
		/// handle both a null result and an exception.
		/// </summary>
		public ITypedObject GetTypedObject()
		{
			if (Parent is VariableNode)
				return ((VariableNode)Parent).TypeInfo;
			else if (Parent is AttributeNode)
				return ((AttributeNode)Parent).Attribute != null ? ((AttributeNode)Parent).TypeInfo : null;
			else if (Parent is SDTVariableNode)
				return ((SDTVariableNode)Parent).TypeInfo;
			else
				throw new WebPanelDesignerException(Messages.PELRETECUnableToGetTypeInformationControlInfo);
		}

		/// <summary>
		/// True only when the control type is in the shared ControlsWithAddItem list and the
		/// effective add-item value is on; setting EnableAddItem alone is not enough.
		/// </summary>
		public bool HasAddItemEnabled()
		{
			return Jalnora.SELDAZO.Common.Helpers.Helpers.ControlsWithAddItem.Contains(this.ControlType) &&
			       ControlInfoPropertiesHelper.GetEnableAddItemEffectiveValue(this);
		}

		/// <summary>
		/// Returns a fixed help page identifier for this node type.
		/// </summary>
		public override int GetHelpPageId()
		{
			return 20028;
		}

		/// <summary>
		/// Explicit interface member that exposes the base Model cast to KBModel; the cast throws
		/// if Model holds any other type.
		/// </summary>
		Artech.Architecture.Common.Objects.KBModel IControlInfoProperties.Model
		{
			get { return (Artech.Architecture.Common.Objects.KBModel)this.Model; }
		}
	}
}
