/*
 * Models the display settings of a single form field in the web panel designer tree and checks
 * them before generation. Each public setting reads and writes one entry in the node's Attributes
 * bag through a singleton property definition, so the node keeps no fields of its own.
 * InternalValidateData reads those settings, the parent field node, the form root's generator and
 * the model, and adds an error to the supplied OutputMessages for each rule that fails. It returns
 * false if any rule failed. GetTypedObject, FieldIsEditable and HasAddItemEnabled work out their
 * answers from the kind of parent node or from ControlType.
 */
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Common.Diagnostics;
using Artech.Common.Helpers.Structure;
using Artech.Core.UI.UIParts.Lists.Viewers;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.ControlInfoHelpers;
using Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// Designer node for a field's control settings; its parent is expected to be an attribute,
	/// variable or SDT variable node, and several members behave differently or throw depending on
	/// which one it is.
	/// </summary>
	[NodeDefinition("ControlInfo", false, "LanviRa.Resources.Icons, ControlInfo", typeof(Icons), ImageProperties = "ControlType", CaptionProperties = "ControlType", InternalNameVisible = false)]
	public class ControlInfoNode : BaseDesignerNode, IGetTypedObject, IControlInfoProperties
	{
		/// <summary>
		/// The caption is looked up from the current ControlType each time it is read, so changing
		/// ControlType changes the displayed name with no extra bookkeeping.
		/// </summary>
		public override string InternalCaption { get { return (string)Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.ControlTypeProperty.GetControlTypeDescription(ControlType); } }

		/// <summary>
		/// ControlType selects which validation branches in InternalValidateData run, and
		/// HasAddItemEnabled only honours the add-item setting for the three combo and suggest
		/// types.
		/// </summary>
		public LanviRaControlType_Enum ControlType
		{
			// The prefix picks this project's ControlTypeProperty, because the Common ControlInfo
			// namespace, also imported, has a class of the same name and a bare name would be
			// ambiguous.
			get { return PropertyDefinitions.ControlTypeProperty.Instance.GetValue(Attributes); }
			set { PropertyDefinitions.ControlTypeProperty.Instance.SetValue(Attributes, value); }
		}

		public int MaxSelectionSize
		{
			get { return ControlInfoCollectionMaxSelectionSizeProperty.Instance.GetValue(Attributes); }
			set { ControlInfoCollectionMaxSelectionSizeProperty.Instance.SetValue(Attributes, value); }
		}

		public Genexus.Common.Properties.ATT.Suggest_Enum Suggest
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

		public Genexus.Common.Properties.ATT.InputType_Enum InputType
		{
			get { return InputTypeProperty.Instance.GetValue(Attributes); }
			set { InputTypeProperty.Instance.SetValue(Attributes, value); }
		}

		/// <summary>
		/// When this is DataProvider, InternalValidateData checks DataProvider, its output SDT and
		/// the DataProviderItem* field names for list-style control types.
		/// </summary>
		public ControlDataSourceFrom_Enum DataSourceFrom
		{
			get { return DatasourceFromProperty.Instance.GetValue(Attributes); }
			set { DatasourceFromProperty.Instance.SetValue(Attributes, value); }
		}

		[NodePropertyDefinition(Definition = typeof(DatasourceDataProviderProperty))]
		public KBObjectReference DataProvider
		{
			get { return DatasourceDataProviderProperty.Instance.GetValue(Attributes); }
			set { DatasourceDataProviderProperty.Instance.SetValue(Attributes, value); }
		}

		[NodePropertyDefinition(Definition = typeof(DatasourceDataproviderParametersProperty))]
		public Genexus.Common.CustomTypes.ObjectParametersType Parameters
        {
			get { return DatasourceDataproviderParametersProperty.Instance.GetValue(Attributes); }
			set { DatasourceDataproviderParametersProperty.Instance.SetValue(Attributes, value); }
		}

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
		/// Name of a top-level item of the data provider's output SDT. It is matched ignoring case
		/// and is required when the source is a data provider, unless a combo uses the extended
		/// control values SDT.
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

		public bool SortDescriptions
        {
			get { return SortDescriptionsProperty.Instance.GetValue(Attributes); }
			set { SortDescriptionsProperty.Instance.SetValue(Attributes, value); }
		}

		public Genexus.Common.Properties.ATT.FilterOperator_Enum FilterOperator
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

		[NodePropertyDefinition(Definition = typeof(ControlTitleProperty))]
		public string ControlTitle
        {
			get { return ControlTitleProperty.Instance.GetValue(Attributes); }
			set { ControlTitleProperty.Instance.SetValue(Attributes, value); }
		}

		[NodePropertyDefinition(Definition = typeof(SwitchCheckedValueProperty))]
		public string SwitchCheckedValue
        {
			get { return SwitchCheckedValueProperty.Instance.GetValue(Attributes); }
			set { SwitchCheckedValueProperty.Instance.SetValue(Attributes, value); }
		}

		[NodePropertyDefinition(Definition = typeof(SwitchUncheckedValueProperty))]
		public string SwitchUncheckedValue
        {
			get { return SwitchUncheckedValueProperty.Instance.GetValue(Attributes); }
			set { SwitchUncheckedValueProperty.Instance.SetValue(Attributes, value); }
		}

		[NodePropertyDefinition(Definition = typeof(CheckedValueProperty))]
		public string CheckedValue
        {
			get { return CheckedValueProperty.Instance.GetValue(Attributes); }
			set { CheckedValueProperty.Instance.SetValue(Attributes, value); }
		}

		[NodePropertyDefinition(Definition = typeof(UncheckValueProperty))]
		public string UncheckValue
        {
			get { return UncheckValueProperty.Instance.GetValue(Attributes); }
			set { UncheckValueProperty.Instance.SetValue(Attributes, value); }
		}

		[NodePropertyDefinition(Definition = typeof(RadioDirectionProperty))]
		public Genexus.Common.Properties.ATT.RadioDirection_Enum RadioDirection
        {
			get { return RadioDirectionProperty.Instance.GetValue(Attributes); }
			set { RadioDirectionProperty.Instance.SetValue(Attributes, value); }
		}

		public ConditionType Conditions
        {
			get { return ConditionsProperty.Instance.GetValue(Attributes); }
			set { ConditionsProperty.Instance.SetValue(Attributes, value); }
		}

		[NodePropertyDefinition(Definition = typeof(InstantiatedAttributesProperty))]
		public Genexus.Common.CustomTypes.ParseAttributesList InstantiatedAttributes
		{
			get { return InstantiatedAttributesProperty.Instance.GetValue(Attributes); }
			set { InstantiatedAttributesProperty.Instance.SetValue(Attributes, value); }
		}

		public Genexus.Common.CustomTypes.CT_GXTXVAL_type Values
        {
			get { return ControlInfoValuesProperty.Instance.GetValue(Attributes); }
			set { ControlInfoValuesProperty.Instance.SetValue(Attributes, value); }
		}

		/// <summary>
		/// Min, max and step are kept as strings. Validation only checks that they are non-empty
		/// for the stepper and does not parse them as numbers.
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
		/// Validation does not read this raw flag directly; it asks ControlInfoPropertiesHelper for
		/// the effective add-item value.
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

		/// <summary>
		/// Required whenever the effective add-item value is true for a combo, dynamic combo or
		/// suggest control; a null reference is then reported as an error.
		/// </summary>
		public KBObjectReference NewItemComponent
        {
			get { return NewItemComponentProperty.Instance.GetValue(Attributes); }
			set { NewItemComponentProperty.Instance.SetValue(Attributes, value); }
		}

		public Genexus.Common.CustomTypes.ObjectParametersType NewItemParameters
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
		/// Qualified for the same reason as ControlType: Common also defines an
		/// ImageRegionsDefinitionDataproviderProperty, which validation uses below to check this
		/// stored value.
		/// </summary>
		[NodePropertyDefinition(Definition = typeof(PropertyDefinitions.ImageRegionsDefinitionDataproviderProperty))]
		public KBObjectReference ImageRegionsDefinitionDataprovider
        {
			get { return PropertyDefinitions.ImageRegionsDefinitionDataproviderProperty.Instance.GetValue(Attributes); }
			set { PropertyDefinitions.ImageRegionsDefinitionDataproviderProperty.Instance.SetValue(Attributes, value); }
		}

		[NodePropertyDefinition(Definition = typeof(ImageRegionsDefinitionDataproviderParametersProperty))]
		public Genexus.Common.CustomTypes.ObjectParametersType ImageRegionsDefinitionDataproviderParameters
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
		public Genexus.Common.CustomTypes.ObjectParametersType ColorOptionPickerDataproviderParameters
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
		/// Editable only when the parent is a variable or SDT variable that is not read-only.
		/// Attribute parents and any other parent type give false.
		/// </summary>
		public bool FieldIsEditable
        {
			get
			{
				// The type patterns discard their variable and cast Parent again; the default arm
				// catches null and unknown parents as well.
				switch (Parent)
				{
					case AttributeNode _:
						return false;
					case VariableNode _:
						return !((VariableNode)Parent).Readonly;
					case SDTVariableNode _:
						return !((SDTVariableNode)Parent).Readonly;
					default:
						return false;
				}
			}
		}

		/// <summary>
		/// Runs the checks for the current control type and data source. Most failed checks add an
		/// error positioned at this node, set ret to false and go on, so one pass can report
		/// several problems. The stepper's empty step, min or max checks return at once instead,
		/// skipping every later check. Example: a stepper inside a non-default generator form with
		/// an empty step reports both the generator error and the step error, and never reaches the
		/// data provider checks.
		/// </summary>
		protected override bool InternalValidateData(OutputMessages output)
		{
			bool ret = true;
			Genexus.Common.Objects.DataProvider dataProvider = null;
			Genexus.Common.Objects.SDT sdtFromDataProvider = null;

			// Only variable parents can be collections here; attribute and SDT variable parents
			// always count as non-collections.
			bool collection = Parent is VariableNode variableNode && variableNode.IsCollection;

			// Because collection is true only for a VariableNode parent, the cast in the message
			// below always succeeds.
			if (collection && !Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.ControlTypeProperty.SupportsCollectionVariables(ControlType))
			{
				output.Add(new OutputError(string.Format(Messages.VariableControlTypeNotValidForCollection, (Parent as VariableNode).InternalName, ControlType), MessageLevel.Error, new FormDesignerPosition(this)));
				ret = false;
			}

			if (ControlType == LanviRaControlType_Enum.LanviRa_Stepper)
			{
				// Only the default value of WebFormGenerators_Enum is accepted for the stepper;
				// any other generator set on the form root gives an error. The same test is
				// repeated for combos, suggest, switch and image region selector.
				if ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != default(WebFormGenerators_Enum))
				{
					output.Add(new OutputError(Messages.StepperOnlyAvailableInRWD, MessageLevel.Error, new FormDesignerPosition(this)));
					ret = false;
				}

				// Stays false for attribute parents, so the read-only rule only applies to
				// variables and SDT variables.
				bool readOnly = false;
				if (Parent is VariableNode)
				{
					readOnly = (Parent as VariableNode).Readonly;
				}
				else if (Parent is SDTVariableNode)
				{
					readOnly = (Parent as SDTVariableNode).Readonly;
				}

				if (readOnly)
				{
					output.Add(new OutputError(Messages.StepperCannotBeUsedInReadonlyAttributesOrVariables, MessageLevel.Error, new FormDesignerPosition(this)));
					ret = false;
				}

				// The stepper depends on a user control with this exact name existing in the
				// model; a missing one is reported but does not stop the remaining stepper checks.
				QualifiedName userControlName = new QualifiedName("K2BT_Stepper");
				Genexus.Common.Objects.UserControl userControlFromKB = Genexus.Common.Objects.UserControl.Get(Model, userControlName);
				if (userControlFromKB == null)
				{
					output.Add(new OutputError(Messages.StepperUserControlNotFoundInKB, MessageLevel.Error, new FormDesignerPosition(this)));
					ret = false;
				}

				// Unlike the checks above, these three return right away, so at most one of step,
				// min and max is reported per run and the checks after the stepper block never
				// run.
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

			// Combo and dynamic combo share one set of rules: default generator only, not under a
			// grid or free-style section, and a component when adding items is effectively on.
			if (ControlType == LanviRaControlType_Enum.LanviRa_Combo || ControlType == LanviRaControlType_Enum.LanviRa_DynamicCombo)
			{
				if ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != default(WebFormGenerators_Enum))
				{
					output.Add(new OutputError(Messages.DynamicComboLanviRaOnlySupportedInRWD, MessageLevel.Error, new FormDesignerPosition(this)));
					ret = false;
				}
				// Nesting is checked through IsInsideParentType for both grid column and
				// free-style section node types; either one triggers the same error.
				if (IsInsideParentType<GridColumnsNode>() || IsInsideParentType<FreeStyleSectionNode>())
				{
					output.Add(new OutputError(Messages.DynamicComboLanviRaNotSupportedInsideGrids, MessageLevel.Error, new FormDesignerPosition(this)));
					ret = false;
				}
				if (ControlInfoPropertiesHelper.GetEnableAddItemEffectiveValue(this) && NewItemComponent == null)
				{
					output.Add(new OutputError(Messages.NewItemComponentCannotBeEmpty, MessageLevel.Error, new FormDesignerPosition(this)));
					ret = false;
				}
			}

			// Suggest follows the same three rules as the combos but reports them with its own
			// messages.
			if (ControlType == LanviRaControlType_Enum.LanviRa_Suggest)
			{
				if ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != default(WebFormGenerators_Enum))
				{
					output.Add(new OutputError(Messages.SuggestLanviRaOnlySupportedInRWD, MessageLevel.Error, new FormDesignerPosition(this)));
					ret = false;
				}
				if (IsInsideParentType<GridColumnsNode>() || IsInsideParentType<FreeStyleSectionNode>())
				{
					output.Add(new OutputError(Messages.SuggestLanviRaNotSupportedInsideGrids, MessageLevel.Error, new FormDesignerPosition(this)));
					ret = false;
				}
				if (ControlInfoPropertiesHelper.GetEnableAddItemEffectiveValue(this) && NewItemComponent == null)
				{
					output.Add(new OutputError(Messages.NewItemComponentCannotBeEmpty, MessageLevel.Error, new FormDesignerPosition(this)));
					ret = false;
				}
			}

			// Switch only carries the generator rule.
			if (ControlType == LanviRaControlType_Enum.Switch)
			{
				if ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != default(WebFormGenerators_Enum))
				{
					output.Add(new OutputError(Messages.SwitchOnlyAvailableInRWD, MessageLevel.Error, new FormDesignerPosition(this)));
					ret = false;
				}
			}

			// The data provider checks run for list box, radio, both combo variants, and plain
			// Combo only when InputType is Descriptions. For example, a plain Combo with any other
			// input type skips every check in this block.
			if (DataSourceFrom == ControlDataSourceFrom_Enum.DataProvider)
			{
				if (ControlType == LanviRaControlType_Enum.ListBox ||
					ControlType == LanviRaControlType_Enum.Radio ||
					ControlType == LanviRaControlType_Enum.LanviRa_Combo ||
					ControlType == LanviRaControlType_Enum.LanviRa_DynamicCombo ||
					(ControlType == LanviRaControlType_Enum.Combo && InputType == Genexus.Common.Properties.ATT.InputType_Enum.Descriptions))
				{
					if (DataProvider == null)
					{
						output.Add(new OutputError(Messages.DataProviderPropertyCannotBeEmpty, MessageLevel.Error, new FormDesignerPosition(this)));
						ret = false;
					}
					else
					{
						// A reference that does not resolve to a DataProvider leaves dataProvider
						// null. The null-conditional chain then leaves sdtFromDataProvider null as
						// well, without throwing.
						dataProvider = DataProvider.GetKBObject(FormDesignerPart.Model) as Genexus.Common.Objects.DataProvider;
						sdtFromDataProvider = dataProvider?.GetPropertyValue<KBObjectReference>("OutputSDT")?.GetKBObject(dataProvider.Model) as Genexus.Common.Objects.SDT;

						if (sdtFromDataProvider == null)
						{
							// A null sdtFromDataProvider has two causes: an unresolvable provider,
							// which reuses the empty-provider message, or a resolved provider
							// whose OutputSDT is missing, which names the provider.
							output.Add(new OutputError(dataProvider == null ? Messages.DataProviderPropertyCannotBeEmpty : string.Format(Messages.DataProviderOutputSDTNotFound, dataProvider.Name), MessageLevel.Error, new FormDesignerPosition(this)));
							ret = false;
						}
						else
						{
							// Either setting satisfies the rule: a provider with OutputCollection
							// true, or an output SDT whose root is itself a collection. Only when
							// both are false is an error raised.
							if (!dataProvider.GetPropertyValue<bool>("OutputCollection") && !sdtFromDataProvider.SDTStructure.Root.IsCollection)
							{
								output.Add(new OutputError(Messages.TheSDTReturnedByDataproviderMustBeCollection, MessageLevel.Error, new FormDesignerPosition(this)));
								ret = false;
							}

							// When a combo's provider returns the SDT named
							// K2BT_ExtendedControlValues, the item field names are not checked at
							// all.
							bool extendedControlValues = (ControlType == LanviRaControlType_Enum.LanviRa_DynamicCombo || ControlType == LanviRaControlType_Enum.LanviRa_Combo) &&
								sdtFromDataProvider.Name == "K2BT_ExtendedControlValues";

							if (!extendedControlValues)
							{
								// The names are copied into locals for the lambdas. Matching
								// compares only the root's direct items, ignoring case, so "code"
								// matches an item named "Code". FirstOrDefault gives null for no
								// match, which fails the is SDTItem test.
								string dpItemValue = DataProviderItemValues;
								if (string.IsNullOrEmpty(dpItemValue))
								{
									output.Add(new OutputError(Messages.ItemValueCannotBeEmptyIfDataSourceIsDataProvider, MessageLevel.Error, new FormDesignerPosition(this)));
									ret = false;
								}
								else if (!(sdtFromDataProvider.SDTStructure.Root.Items.FirstOrDefault(i => i.Name.Equals(dpItemValue, System.StringComparison.InvariantCultureIgnoreCase)) is SDTItem))
								{
									output.Add(new OutputError(string.Format(Messages.FieldNotFoundInDataProvider, dpItemValue, dataProvider.Name), MessageLevel.Error, new FormDesignerPosition(this)));
									ret = false;
								}

								string dpItemDescription = DataProviderItemDescriptions;
								if (string.IsNullOrEmpty(dpItemDescription))
								{
									output.Add(new OutputError(Messages.ItemDescriptionCannotBeEmptyIfDataSourceIsDataProvider, MessageLevel.Error, new FormDesignerPosition(this)));
									ret = false;
								}
								else
								{
									// Existence is checked first. The type test runs only for a
									// found item, so a missing description gives only the
									// not-found error.
									SDTItem descriptionItem = sdtFromDataProvider.SDTStructure.Root.Items.FirstOrDefault(i => i.Name.Equals(dpItemDescription, System.StringComparison.InvariantCultureIgnoreCase)) as SDTItem;
									if (descriptionItem == null)
									{
										output.Add(new OutputError(string.Format(Messages.FieldNotFoundInDataProvider, dpItemDescription, dataProvider.Name), MessageLevel.Error, new FormDesignerPosition(this)));
										ret = false;
									}
									else if (descriptionItem.Type != eDBType.CHARACTER && descriptionItem.Type != eDBType.VARCHAR && descriptionItem.Type != eDBType.LONGVARCHAR)
									{
										output.Add(new OutputError(string.Format(Messages.DataProviderItemDescriptionMustBeString, dpItemDescription), MessageLevel.Error, new FormDesignerPosition(this)));
										ret = false;
									}
								}

								// The non-short-circuit & makes each optional field check run and
								// report even after an earlier failure. Putting ret on the right
								// keeps any earlier false.
								ret = ValidateThatSDTFieldExists(output, dataProvider, sdtFromDataProvider, DataProviderItemImages) & ret;
								ret = ValidateThatSDTFieldExists(output, dataProvider, sdtFromDataProvider, DataProviderItemDetails) & ret;
								ret = ValidateThatSDTFieldExists(output, dataProvider, sdtFromDataProvider, DataProviderItemTrailingText) & ret;
							}
						}
					}
				}
			}

			// The image region selector has the generator rule plus a check of its regions data
			// provider, done by the Common property definition.
			if (ControlType == LanviRaControlType_Enum.LanviRa_ImageRegionSelector)
			{
				if ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != default(WebFormGenerators_Enum))
				{
					output.Add(new OutputError(Messages.ImageRegionSelectorCanInlyBeUsedInRWD, MessageLevel.Error, new FormDesignerPosition(this)));
					ret = false;
				}
				// The call comes before && ret, so the data provider check still runs and adds its
				// messages when ret is already false.
				ret = Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.ImageRegionsDefinitionDataproviderProperty.IsValidPropertyValue(
						Model as KBModel,
						ImageRegionsDefinitionDataprovider,
						output,
						new FormDesignerPosition(this)) && ret;
			}
			return ret;
		}

		/// <summary>
		/// Reports a not-found error only for a non-empty name that matches no top-level item of
		/// the SDT, ignoring case; an empty or null name counts as valid.
		/// </summary>
		private bool ValidateThatSDTFieldExists(OutputMessages output, Genexus.Common.Objects.DataProvider dp, Genexus.Common.Objects.SDT dataProviderSDT, string fieldName)
		{
			if (!string.IsNullOrEmpty(fieldName) &&
				!(dataProviderSDT.SDTStructure.Root.Items.FirstOrDefault(i => i.Name.Equals(fieldName, System.StringComparison.InvariantCultureIgnoreCase)) is SDTItem))
			{
				output.Add(new OutputError(string.Format(Messages.FieldNotFoundInDataProvider, fieldName, dp.Name), MessageLevel.Error, new FormDesignerPosition(this)));
				return false;
			}
			return true;
		}

		/// <summary>
		/// Gives the type information of the field this control belongs to, read from the parent
		/// node.
		/// </summary>
		public ITypedObject GetTypedObject()
		{
			switch (Parent)
			{
				case VariableNode _:
					return ((VariableNode)Parent).TypeInfo;
				// An attribute node whose Attribute is null yields null instead of type
				// information, so callers must handle a null result.
				case AttributeNode _:
					if (((AttributeNode)Parent).Attribute != null)
						return ((AttributeNode)Parent).TypeInfo;
					return null;
				case SDTVariableNode _:
					return ((SDTVariableNode)Parent).TypeInfo;
				// Any other parent, including null, throws a WebPanelDesignerException instead of
				// returning null.
				default:
					throw new WebPanelDesignerException(Messages.PELRETECUnableToGetTypeInformationControlInfo);
			}
		}

		/// <summary>
		/// Only combo, dynamic combo and suggest can have add-item enabled; for them the helper's
		/// effective value decides, and every other control type returns false.
		/// </summary>
		public bool HasAddItemEnabled()
		{
			if (ControlType == LanviRaControlType_Enum.LanviRa_Combo || ControlType == LanviRaControlType_Enum.LanviRa_Suggest || ControlType == LanviRaControlType_Enum.LanviRa_DynamicCombo)
			{
				return ControlInfoPropertiesHelper.GetEnableAddItemEffectiveValue(this);
			}

			return false;
		}

		/// <summary>
		/// Returns a fixed help page id for this node type.
		/// </summary>
		public override int GetHelpPageId() => 20028;

		/// <summary>
		/// Explicit interface implementation that exposes the base Model as the KBModel required by
		/// IControlInfoProperties.
		/// </summary>
		KBModel IControlInfoProperties.Model
        {
			get { return Model; }
        }
	}
}
