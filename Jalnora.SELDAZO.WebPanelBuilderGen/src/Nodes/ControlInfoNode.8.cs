/*
 * Holds the control settings for a variable, attribute or SDT variable node in a web form designer
 * tree, and checks them before generation. Every property reads and writes through a singleton
 * property definition against the node's shared Attributes collection, so the node keeps no values
 * of its own and two accessors for the same definition see the same stored value.
 * InternalValidateData reads those values by control type. It appends each problem to the supplied
 * OutputMessages as an error tied to a FormDesignerPosition for this node, and returns false if
 * any check failed. FieldIsEditable and GetTypedObject answer from the type and read-only flag of
 * the Parent node: the first reports false and the second throws when the parent is none of the
 * expected node kinds.
 */
using System;
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Common.Diagnostics;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Properties.ATT;
using Jalnora.SELDAZO.Common.ControlInfoHelpers;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using LanviRa.Resources;
using ControlTypeProperty = Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions.ControlTypeProperty;
using ImageRegionsDefinitionDataproviderProperty = Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions.ImageRegionsDefinitionDataproviderProperty;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// Declares the node under the name ControlInfo with an icon from the Icons resource type,
	/// hides its internal name, and names ControlType as the property for both its image and its
	/// caption.
	/// </summary>
	[NodeDefinition("ControlInfo", false, "LanviRa.Resources.Icons, ControlInfo", typeof(global::LanviRa.Resources.Icons), InternalNameVisible = false, ImageProperties = "ControlType", CaptionProperties = "ControlType")]
	public class ControlInfoNode: BaseDesignerNode, IGetTypedObject, IControlInfoProperties
	{
		/// <summary>
		/// The caption comes from the description registered for the current ControlType, not from
		/// a stored name, so it follows any change of control type.
		/// </summary>
		public override string InternalCaption
		{
			get => Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.ControlTypeProperty.GetControlTypeDescription(ControlType);
		}

		/// <summary>
		/// Drives nearly every branch of InternalValidateData and HasAddItemEnabled, so changing it
		/// alters which of the other properties get checked.
		/// </summary>
		public LanviRaControlType_Enum ControlType
		{
			// Like every accessor in this class, the value lives in this.Attributes under the
			// definition's key rather than in a field of the node.
			get => ControlTypeProperty.Instance.GetValue(this.Attributes);
			set => ControlTypeProperty.Instance.SetValue(this.Attributes, value);
		}
		public int MaxSelectionSize
		{
			get => ControlInfoCollectionMaxSelectionSizeProperty.Instance.GetValue(this.Attributes);
			set => ControlInfoCollectionMaxSelectionSizeProperty.Instance.SetValue(this.Attributes, value);
		}
		public Suggest_Enum Suggest
		{
			get => SuggestProperty.Instance.GetValue(this.Attributes);
			set => SuggestProperty.Instance.SetValue(this.Attributes, value);
		}
		/// <summary>
		/// Where NodePropertyDefinition is present it names the same definition class that the
		/// accessor uses; accessors without it still read and write the same Attributes.
		/// </summary>
		[NodePropertyDefinition(Definition = typeof(NotifyContextChangeProperty))]
		public bool NotifyContextChange
		{
			get => NotifyContextChangeProperty.Instance.GetValue(this.Attributes);
			set => NotifyContextChangeProperty.Instance.SetValue(this.Attributes, value);
		}
		/// <summary>
		/// Validation reads this only when ControlType is EDIT, and then only the Descriptions
		/// value matters, because it brings EDIT into the data provider checks.
		/// </summary>
		public InputType_Enum InputType
		{
			get => InputTypeProperty.Instance.GetValue(this.Attributes);
			set => InputTypeProperty.Instance.SetValue(this.Attributes, value);
		}
		/// <summary>
		/// When this equals DataProvider and the control is a dynamic combo or list kind, or EDIT
		/// with InputType Descriptions, validation requires DataProvider and checks the item field
		/// names against its output SDT.
		/// </summary>
		public ControlDataSourceFrom_Enum DataSourceFrom
		{
			get => DatasourceFromProperty.Instance.GetValue(this.Attributes);
			set => DatasourceFromProperty.Instance.SetValue(this.Attributes, value);
		}
		/// <summary>
		/// A null reference fails validation with DataProviderPropertyCannotBeEmpty. A reference
		/// that does not resolve to a DataProvider object is reported as an output SDT not found,
		/// with a null name in the message.
		/// </summary>
		[NodePropertyDefinition(Definition = typeof(DatasourceDataProviderProperty))]
		public KBObjectReference DataProvider
		{
			get => DatasourceDataProviderProperty.Instance.GetValue(this.Attributes);
			set => DatasourceDataProviderProperty.Instance.SetValue(this.Attributes, value);
		}
		[NodePropertyDefinition(Definition = typeof(DatasourceDataproviderParametersProperty))]
		public ObjectParametersType Parameters
		{
			get => DatasourceDataproviderParametersProperty.Instance.GetValue(this.Attributes);
			set => DatasourceDataproviderParametersProperty.Instance.SetValue(this.Attributes, value);
		}
		public BasedOnReference ItemValues
		{
			get => ItemValuesProperty.Instance.GetValue(this.Attributes);
			set => ItemValuesProperty.Instance.SetValue(this.Attributes, value);
		}
		[NodePropertyDefinition(Definition = typeof(ItemDescriptionsProperty))]
		public BasedOnReference ItemDescriptions
		{
			get => ItemDescriptionsProperty.Instance.GetValue(this.Attributes);
			set => ItemDescriptionsProperty.Instance.SetValue(this.Attributes, value);
		}
		[NodePropertyDefinition(Definition = typeof(ItemImagesProperty))]
		public BasedOnReference ItemImages
		{
			get => ItemImagesProperty.Instance.GetValue(this.Attributes);
			set => ItemImagesProperty.Instance.SetValue(this.Attributes, value);
		}
		[NodePropertyDefinition(Definition = typeof(ItemDetailsProperty))]
		public BasedOnReference ItemDetails
		{
			get => ItemDetailsProperty.Instance.GetValue(this.Attributes);
			set => ItemDetailsProperty.Instance.SetValue(this.Attributes, value);
		}
		[NodePropertyDefinition(Definition = typeof(ItemTrailingTextProperty))]
		public BasedOnReference ItemTrailingText
		{
			get => ItemTrailingTextProperty.Instance.GetValue(this.Attributes);
			set => ItemTrailingTextProperty.Instance.SetValue(this.Attributes, value);
		}
		[NodePropertyDefinition(Definition = typeof(ItemCategoryProperty))]
		public BasedOnReference ItemCategory
		{
			get => ItemCategoryProperty.Instance.GetValue(this.Attributes);
			set => ItemCategoryProperty.Instance.SetValue(this.Attributes, value);
		}
		/// <summary>
		/// Names a field among the items of the data provider's output SDT root. Matching ignores
		/// case, so Id and ID both match a field named id, and an empty value is an error whenever
		/// the field checks run.
		/// </summary>
		public string DataProviderItemValues
		{
			get => DataProviderItemValuesProperty.Instance.GetValue(this.Attributes);
			set => DataProviderItemValuesProperty.Instance.SetValue(this.Attributes, value);
		}
		/// <summary>
		/// Besides existing in the output SDT, the named field must be of type CHARACTER, VARCHAR
		/// or LONGVARCHAR.
		/// </summary>
		[NodePropertyDefinition(Definition = typeof(DataProviderItemDescriptionsProperty))]
		public string DataProviderItemDescriptions
		{
			get => DataProviderItemDescriptionsProperty.Instance.GetValue(this.Attributes);
			set => DataProviderItemDescriptionsProperty.Instance.SetValue(this.Attributes, value);
		}
		/// <summary>
		/// Images, Details and TrailingText are optional: empty passes, a non-empty name must exist
		/// in the output SDT, and no type is checked for them.
		/// </summary>
		[NodePropertyDefinition(Definition = typeof(DataproviderItemImagesProperty))]
		public string DataProviderItemImages
		{
			get => DataproviderItemImagesProperty.Instance.GetValue(this.Attributes);
			set => DataproviderItemImagesProperty.Instance.SetValue(this.Attributes, value);
		}
		[NodePropertyDefinition(Definition = typeof(DataproviderItemDetailsProperty))]
		public string DataProviderItemDetails
		{
			get => DataproviderItemDetailsProperty.Instance.GetValue(this.Attributes);
			set => DataproviderItemDetailsProperty.Instance.SetValue(this.Attributes, value);
		}
		[NodePropertyDefinition(Definition = typeof(DataproviderItemTrailingTextProperty))]
		public string DataProviderItemTrailingText
		{
			get => DataproviderItemTrailingTextProperty.Instance.GetValue(this.Attributes);
			set => DataproviderItemTrailingTextProperty.Instance.SetValue(this.Attributes, value);
		}
		public bool SortDescriptions
		{
			get => SortDescriptionsProperty.Instance.GetValue(this.Attributes);
			set => SortDescriptionsProperty.Instance.SetValue(this.Attributes, value);
		}
		public FilterOperator_Enum FilterOperator
		{
			get => FilterOperatorProperty.Instance.GetValue(this.Attributes);
			set => FilterOperatorProperty.Instance.SetValue(this.Attributes, value);
		}
		public bool CaseSensitive
		{
			get => CaseSensitiveProperty.Instance.GetValue(this.Attributes);
			set => CaseSensitiveProperty.Instance.SetValue(this.Attributes, value);
		}
		public int SuggestMaxItems
		{
			get => SuggestMaxItemsProperty.Instance.GetValue(this.Attributes);
			set => SuggestMaxItemsProperty.Instance.SetValue(this.Attributes, value);
		}
		public bool EmptyItem
		{
			get => EmptyItemProperty.Instance.GetValue(this.Attributes);
			set => EmptyItemProperty.Instance.SetValue(this.Attributes, value);
		}
		public string EmptyItemText
		{
			get => EmptyItemTextProperty.Instance.GetValue(this.Attributes);
			set => EmptyItemTextProperty.Instance.SetValue(this.Attributes, value);
		}
		[NodePropertyDefinition(Definition = typeof(ControlTitleProperty))]
		public string ControlTitle
		{
			get => ControlTitleProperty.Instance.GetValue(this.Attributes);
			set => ControlTitleProperty.Instance.SetValue(this.Attributes, value);
		}
		[NodePropertyDefinition(Definition = typeof(SwitchCheckedValueProperty))]
		public string SwitchCheckedValue
		{
			get => SwitchCheckedValueProperty.Instance.GetValue(this.Attributes);
			set => SwitchCheckedValueProperty.Instance.SetValue(this.Attributes, value);
		}
		[NodePropertyDefinition(Definition = typeof(SwitchUncheckedValueProperty))]
		public string SwitchUncheckedValue
		{
			get => SwitchUncheckedValueProperty.Instance.GetValue(this.Attributes);
			set => SwitchUncheckedValueProperty.Instance.SetValue(this.Attributes, value);
		}
		[NodePropertyDefinition(Definition = typeof(CheckedValueProperty))]
		public string CheckedValue
		{
			get => CheckedValueProperty.Instance.GetValue(this.Attributes);
			set => CheckedValueProperty.Instance.SetValue(this.Attributes, value);
		}
		[NodePropertyDefinition(Definition = typeof(UncheckValueProperty))]
		public string UncheckValue
		{
			get => UncheckValueProperty.Instance.GetValue(this.Attributes);
			set => UncheckValueProperty.Instance.SetValue(this.Attributes, value);
		}
		[NodePropertyDefinition(Definition = typeof(RadioDirectionProperty))]
		public RadioDirection_Enum RadioDirection
		{
			get => RadioDirectionProperty.Instance.GetValue(this.Attributes);
			set => RadioDirectionProperty.Instance.SetValue(this.Attributes, value);
		}
		public ConditionType Conditions
		{
			get => ConditionsProperty.Instance.GetValue(this.Attributes);
			set => ConditionsProperty.Instance.SetValue(this.Attributes, value);
		}
		[NodePropertyDefinition(Definition = typeof(InstantiatedAttributesProperty))]
		public ParseAttributesList InstantiatedAttributes
		{
			get => InstantiatedAttributesProperty.Instance.GetValue(this.Attributes);
			set => InstantiatedAttributesProperty.Instance.SetValue(this.Attributes, value);
		}
		public CT_GXTXVAL_type Values
		{
			get => ControlInfoValuesProperty.Instance.GetValue(this.Attributes);
			set => ControlInfoValuesProperty.Instance.SetValue(this.Attributes, value);
		}
		/// <summary>
		/// Min, max and step are kept as strings. For STEPPER each must be non-empty, but their
		/// contents are not parsed or compared here.
		/// </summary>
		public string NumericControlTypeMinValue
		{
			get => NumericControlTypeMinProperty.Instance.GetValue(this.Attributes);
			set => NumericControlTypeMinProperty.Instance.SetValue(this.Attributes, value);
		}
		public string NumericControlTypeMaxValue
		{
			get => NumericControlTypeMaxProperty.Instance.GetValue(this.Attributes);
			set => NumericControlTypeMaxProperty.Instance.SetValue(this.Attributes, value);
		}
		public string NumericControlTypeStep
		{
			get => NumericControlTypeStepProperty.Instance.GetValue(this.Attributes);
			set => NumericControlTypeStepProperty.Instance.SetValue(this.Attributes, value);
		}
		[NodePropertyDefinition(Definition = typeof(NumericSliderNumberVisibleProperty))]
		public bool NumericSliderNumberVisible
		{
			get => NumericSliderNumberVisibleProperty.Instance.GetValue(this.Attributes);
			set => NumericSliderNumberVisibleProperty.Instance.SetValue(this.Attributes, value);
		}
		[NodePropertyDefinition(Definition = typeof(NumericSliderNumberReadonlyProperty))]
		public bool NumericSliderNumberReadonly
		{
			get => NumericSliderNumberReadonlyProperty.Instance.GetValue(this.Attributes);
			set => NumericSliderNumberReadonlyProperty.Instance.SetValue(this.Attributes, value);
		}
		[NodePropertyDefinition(Definition = typeof(NoResultsFoundTextProperty))]
		public string NoResultsFoundText
		{
			get => NoResultsFoundTextProperty.Instance.GetValue(this.Attributes);
			set => NoResultsFoundTextProperty.Instance.SetValue(this.Attributes, value);
		}
		[NodePropertyDefinition(Definition = typeof(IncludeSearchProperty))]
		public bool IncludeSearch
		{
			get => IncludeSearchProperty.Instance.GetValue(this.Attributes);
			set => IncludeSearchProperty.Instance.SetValue(this.Attributes, value);
		}
		[NodePropertyDefinition(Definition = typeof(SearchFieldInviteMessageProperty))]
		public string SearchFieldInviteMessage
		{
			get => SearchFieldInviteMessageProperty.Instance.GetValue(this.Attributes);
			set => SearchFieldInviteMessageProperty.Instance.SetValue(this.Attributes, value);
		}
		/// <summary>
		/// For SELDAZO_COMBOBOX, SELDAZO_DYNAMIC_COMBO and SUGGEST, enabling this without a
		/// NewItemComponent fails validation. HasAddItemEnabled also reads it only for those three
		/// types.
		/// </summary>
		[NodePropertyDefinition(Definition = typeof(EnableAddItemProperty))]
		public bool EnableAddItem
		{
			get => EnableAddItemProperty.Instance.GetValue(this.Attributes);
			set => EnableAddItemProperty.Instance.SetValue(this.Attributes, value);
		}
		[NodePropertyDefinition(Definition = typeof(AddItemCaptionProperty))]
		public string AddItemCaption
		{
			get => AddItemCaptionProperty.Instance.GetValue(this.Attributes);
			set => AddItemCaptionProperty.Instance.SetValue(this.Attributes, value);
		}
		[NodePropertyDefinition(Definition = typeof(NewItemComponentProperty))]
		public KBObjectReference NewItemComponent
		{
			get => NewItemComponentProperty.Instance.GetValue(this.Attributes);
			set => NewItemComponentProperty.Instance.SetValue(this.Attributes, value);
		}
		[NodePropertyDefinition(Definition = typeof(NewItemComponentParametersProperty))]
		public ObjectParametersType NewItemParameters
		{
			get => NewItemComponentParametersProperty.Instance.GetValue(this.Attributes);
			set => NewItemComponentParametersProperty.Instance.SetValue(this.Attributes, value);
		}
		public bool ShowSelectionAsTags
		{
			get => ShowSelectionAsTagsProperty.Instance.GetValue(this.Attributes);
			set => ShowSelectionAsTagsProperty.Instance.SetValue(this.Attributes, value);
		}
		public int HeaderMaxVisibleItems
		{
			get => HeaderMaxVisibleItemsProperty.Instance.GetValue(this.Attributes);
			set => HeaderMaxVisibleItemsProperty.Instance.SetValue(this.Attributes, value);
		}
		[NodePropertyDefinition(Definition = typeof(ToggleStyleProperty))]
		public ToggleStyle ToggleStyle
		{
			get => ToggleStyleProperty.Instance.GetValue(this.Attributes);
			set => ToggleStyleProperty.Instance.SetValue(this.Attributes, value);
		}
		[NodePropertyDefinition(Definition = typeof(SwitchOnProperty))]
		public string SwitchOn
		{
			get => SwitchOnProperty.Instance.GetValue(this.Attributes);
			set => SwitchOnProperty.Instance.SetValue(this.Attributes, value);
		}
		[NodePropertyDefinition(Definition = typeof(SwitchOffProperty))]
		public string SwitchOff
		{
			get => SwitchOffProperty.Instance.GetValue(this.Attributes);
			set => SwitchOffProperty.Instance.SetValue(this.Attributes, value);
		}
		[NodePropertyDefinition(Definition = typeof(MaskProperty))]
		public string Mask
		{
			get => MaskProperty.Instance.GetValue(this.Attributes);
			set => MaskProperty.Instance.SetValue(this.Attributes, value);
		}
		[NodePropertyDefinition(Definition = typeof(IsNumericMaskProperty))]
		public bool IsNumericMask
		{
			get => IsNumericMaskProperty.Instance.GetValue(this.Attributes);
			set => IsNumericMaskProperty.Instance.SetValue(this.Attributes, value);
		}
		[NodePropertyDefinition(Definition = typeof(CasingProperty))]
		public CasingValue Casing
		{
			get => CasingProperty.Instance.GetValue(this.Attributes);
			set => CasingProperty.Instance.SetValue(this.Attributes, value);
		}
		[NodePropertyDefinition(Definition = typeof(OutputValueProperty))]
		public OutputValue OutputValue
		{
			get => OutputValueProperty.Instance.GetValue(this.Attributes);
			set => OutputValueProperty.Instance.SetValue(this.Attributes, value);
		}
		[NodePropertyDefinition(Definition = typeof(DecimalSeparatorInputProperty))]
		public DecimalSeparatorInput DecimalSeparatorInput
		{
			get => DecimalSeparatorInputProperty.Instance.GetValue(this.Attributes);
			set => DecimalSeparatorInputProperty.Instance.SetValue(this.Attributes, value);
		}
		/// <summary>
		/// Checked only for IMAGE_REGION_SELECTOR, by the definition in the common ControlInfo
		/// namespace rather than the aliased one this accessor uses.
		/// </summary>
		[NodePropertyDefinition(Definition = typeof(ImageRegionsDefinitionDataproviderProperty))]
		public KBObjectReference ImageRegionsDefinitionDataprovider
		{
			get => ImageRegionsDefinitionDataproviderProperty.Instance.GetValue(this.Attributes);
			set => ImageRegionsDefinitionDataproviderProperty.Instance.SetValue(this.Attributes, value);
		}
		[NodePropertyDefinition(Definition = typeof(ImageRegionsDefinitionDataproviderParametersProperty))]
		public ObjectParametersType ImageRegionsDefinitionDataproviderParameters
		{
			get => ImageRegionsDefinitionDataproviderParametersProperty.Instance.GetValue(this.Attributes);
			set => ImageRegionsDefinitionDataproviderParametersProperty.Instance.SetValue(this.Attributes, value);
		}
		public bool EnableClearSelectionAction
		{
			get => EnableClearSelectionActionProperty.Instance.GetValue(this.Attributes);
			set => EnableClearSelectionActionProperty.Instance.SetValue(this.Attributes, value);
		}
		public string ClearSelectionActionCaption
		{
			get => ClearSelectionActionCaptionProperty.Instance.GetValue(this.Attributes);
			set => ClearSelectionActionCaptionProperty.Instance.SetValue(this.Attributes, value);
		}

		/// <summary>
		/// True only for a writable VariableNode or SDTVariableNode parent. Attribute parents,
		/// read-only variables, any other parent kind and a null parent all give false.
		/// </summary>
		public bool FieldIsEditable
		{
			get
			{
				if(this.Parent is AttributeNode)
					return false;
				if(this.Parent is VariableNode)
					return !(this.Parent as VariableNode).Readonly;
				if(this.Parent is SDTVariableNode)
					return !(this.Parent as SDTVariableNode).Readonly;
				return false;
			}
		}
		/// <summary>
		/// Runs separate groups of checks keyed on ControlType and DataSourceFrom. Most failures
		/// add an error and clear isOk but carry on, so one call reports every problem it finds.
		/// Only the three empty-value checks under STEPPER return at once, which skips every later
		/// group.
		/// </summary>
		protected override bool InternalValidateData(OutputMessages output)
		{
			bool isOk = true;

			// The as cast yields null for parents that are not variables, so attribute and SDT
			// variable parents count as non-collections here.
			VariableNode variable = this.Parent as VariableNode;
			bool isCollection = variable != null && variable.IsCollection;

			// A collection variable passes only if the control type supports collection variables.
			// The message shows the parent's internal name and the control type.
			if(isCollection && !Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.ControlTypeProperty.SupportsCollectionVariables(ControlType))
			{
				output.Add(new OutputError(String.Format(Messages.VariableControlTypeNotValidForCollection, this.Parent.InternalName, ControlType), MessageLevel.Error, new FormDesignerPosition(this)));
				isOk = false;
			}

			if(ControlType == LanviRaControlType_Enum.STEPPER)
			{
				// STEPPER, the SELDAZO combos, SUGGEST, SWITCH and IMAGE_REGION_SELECTOR each
				// require the root web form to use the RichWebDesigner generator, and each group
				// repeats this test with its own message.
				if(!((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.RichWebDesigner))
				{
					output.Add(new OutputError(Messages.StepperOnlyAvailableInRWD, MessageLevel.Error, new FormDesignerPosition(this)));
					isOk = false;
				}

				// Read-only is tested on variable and SDT variable parents only, so an attribute
				// parent passes this check.
				if((this.Parent is VariableNode && (this.Parent as VariableNode).Readonly) || (this.Parent is SDTVariableNode && (this.Parent as SDTVariableNode).Readonly))
				{
					output.Add(new OutputError(Messages.StepperCannotBeUsedInReadonlyAttributesOrVariables, MessageLevel.Error, new FormDesignerPosition(this)));
					isOk = false;
				}

				// Looks up a user control named K2BT_Stepper in the model. Its absence is an
				// error, but the checks after it still run.
				UserControl userControl = UserControl.Get(this.Model, new QualifiedName("K2BT_Stepper"));

				if(userControl == null)
				{
					output.Add(new OutputError(Messages.StepperUserControlNotFoundInKB, MessageLevel.Error, new FormDesignerPosition(this)));
					isOk = false;
				}

				// From here each missing value returns false at once. An empty step hides any
				// report on an empty min or max, and no later group, such as the data provider
				// checks, runs.
				if(string.IsNullOrEmpty(NumericControlTypeStep))
				{
					output.Add(new OutputError(Messages.StepPropertyCannotBeEmpty, MessageLevel.Error, new FormDesignerPosition(this)));
					return false;
				}

				if(string.IsNullOrEmpty(NumericControlTypeMinValue))
				{
					output.Add(new OutputError(Messages.MinValuePropertyCannotBeEmpty, MessageLevel.Error, new FormDesignerPosition(this)));
					return false;
				}

				if(string.IsNullOrEmpty(NumericControlTypeMaxValue))
				{
					output.Add(new OutputError(Messages.MaxValuePropertyCannotBeEmpty, MessageLevel.Error, new FormDesignerPosition(this)));
					return false;
				}
			}

			// Both SELDAZO combo types share these three checks. SUGGEST below repeats them with
			// its own messages, apart from the shared NewItemComponentCannotBeEmpty.
			if(ControlType == LanviRaControlType_Enum.SELDAZO_COMBOBOX || ControlType == LanviRaControlType_Enum.SELDAZO_DYNAMIC_COMBO)
			{
				if(!((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.RichWebDesigner))
				{
					output.Add(new OutputError(Messages.DynamicComboLanviRaOnlySupportedInRWD, MessageLevel.Error, new FormDesignerPosition(this)));
					isOk = false;
				}
				// Rejected when IsInsideParentType reports a GridColumnsNode or a
				// FreeStyleSectionNode for this node.
				if(this.IsInsideParentType<GridColumnsNode>() || this.IsInsideParentType<FreeStyleSectionNode>())
				{
					output.Add(new OutputError(Messages.DynamicComboLanviRaNotSupportedInsideGrids, MessageLevel.Error, new FormDesignerPosition(this)));
					isOk = false;
				}
				if(EnableAddItem && NewItemComponent == null)
				{
					output.Add(new OutputError(Messages.NewItemComponentCannotBeEmpty, MessageLevel.Error, new FormDesignerPosition(this)));
					isOk = false;
				}
			}

			// Same three rules as the SELDAZO combos, reported under SUGGEST-specific messages.
			if(ControlType == LanviRaControlType_Enum.SUGGEST)
			{
				if(!((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.RichWebDesigner))
				{
					output.Add(new OutputError(Messages.SuggestLanviRaOnlySupportedInRWD, MessageLevel.Error, new FormDesignerPosition(this)));
					isOk = false;
				}
				if(this.IsInsideParentType<GridColumnsNode>() || this.IsInsideParentType<FreeStyleSectionNode>())
				{
					output.Add(new OutputError(Messages.SuggestLanviRaNotSupportedInsideGrids, MessageLevel.Error, new FormDesignerPosition(this)));
					isOk = false;
				}
				if(EnableAddItem && NewItemComponent == null)
				{
					output.Add(new OutputError(Messages.NewItemComponentCannotBeEmpty, MessageLevel.Error, new FormDesignerPosition(this)));
					isOk = false;
				}
			}

			// SWITCH has only the generator requirement; its checked and unchecked values are not
			// validated here.
			if(ControlType == LanviRaControlType_Enum.SWITCH)
			{
				if(!((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.RichWebDesigner))
				{
					output.Add(new OutputError(Messages.SwitchOnlyAvailableInRWD, MessageLevel.Error, new FormDesignerPosition(this)));
					isOk = false;
				}
			}

			// EDIT counts only with InputType Descriptions. Other control types skip the data
			// provider checks even when DataSourceFrom is DataProvider.
			if(DataSourceFrom == ControlDataSourceFrom_Enum.DataProvider &&
				(ControlType == LanviRaControlType_Enum.DYNAMIC_COMBO_BOX
				|| ControlType == LanviRaControlType_Enum.DYNAMIC_LIST_BOX
				|| ControlType == LanviRaControlType_Enum.SELDAZO_COMBOBOX
				|| ControlType == LanviRaControlType_Enum.SELDAZO_DYNAMIC_COMBO
				|| (ControlType == LanviRaControlType_Enum.EDIT && InputType == InputType_Enum.Descriptions)))
			{
				if(this.DataProvider == null)
				{
					output.Add(new OutputError(Messages.DataProviderPropertyCannotBeEmpty, MessageLevel.Error, new FormDesignerPosition(this)));
					isOk = false;
				}
				else
				{
					// The reference is resolved against the designer part's model. The result is
					// null if the object is not a DataProvider, and the null-conditional chain
					// below then leaves the SDT null too.
					DataProvider dataProvider = this.DataProvider.GetKBObject(this.FormDesignerPart.Model) as DataProvider;
					// OutputSDT is read as a property value and resolved in the data provider's
					// own model. A null property value, or a resolved object that is not an SDT,
					// gives null.
					SDT dataProviderOutputSDT = dataProvider?.GetPropertyValue<KBObjectReference>("OutputSDT")?.GetKBObject(dataProvider.Model) as SDT;

					if(dataProviderOutputSDT == null)
					{
						output.Add(new OutputError(String.Format(Messages.DataProviderOutputSDTNotFound, dataProvider?.Name), MessageLevel.Error, new FormDesignerPosition(this)));
						isOk = false;
					}
					else
					{
						// Passes when the data provider's OutputCollection flag is set or the SDT
						// root itself is a collection. Only when both are false is it an error.
						if(!dataProvider.GetPropertyValue<bool>("OutputCollection") && !dataProviderOutputSDT.SDTStructure.Root.IsCollection)
						{
							output.Add(new OutputError(Messages.TheSDTReturnedByDataproviderMustBeCollection, MessageLevel.Error, new FormDesignerPosition(this)));
							isOk = false;
						}

						// For the two SELDAZO combo types the field checks run only when the
						// output SDT is named K2BT_ExtendedControlValues; for the other types in
						// this branch they always run. Example: a SELDAZO_COMBOBOX whose data
						// provider returns any other SDT skips all five field checks.
						if((ControlType != LanviRaControlType_Enum.SELDAZO_COMBOBOX && ControlType != LanviRaControlType_Enum.SELDAZO_DYNAMIC_COMBO) || dataProviderOutputSDT.Name == "K2BT_ExtendedControlValues")
						{
							string itemValue = this.DataProviderItemValues;

							if(String.IsNullOrEmpty(itemValue))
							{
								output.Add(new OutputError(Messages.ItemValueCannotBeEmptyIfDataSourceIsDataProvider, MessageLevel.Error, new FormDesignerPosition(this)));
								isOk = false;
							}
							else if(!(dataProviderOutputSDT.SDTStructure.Root.Items.FirstOrDefault(i => i.Name.Equals(itemValue, StringComparison.InvariantCultureIgnoreCase)) is SDTItem))
							{
								output.Add(new OutputError(String.Format(Messages.FieldNotFoundInDataProvider, itemValue, dataProvider.Name), MessageLevel.Error, new FormDesignerPosition(this)));
								isOk = false;
							}

							string itemName = this.DataProviderItemDescriptions;

							if(String.IsNullOrEmpty(itemName))
							{
								output.Add(new OutputError(Messages.ItemDescriptionCannotBeEmptyIfDataSourceIsDataProvider, MessageLevel.Error, new FormDesignerPosition(this)));
								isOk = false;
							}
							else
							{
								// Same case-insensitive lookup as for the value field, kept as an
								// SDTItem so that its Type can be checked.
								SDTItem itemSDTDescription = dataProviderOutputSDT.SDTStructure.Root.Items.FirstOrDefault(i => i.Name.Equals(itemName, StringComparison.InvariantCultureIgnoreCase)) as SDTItem;

								if(itemSDTDescription == null)
								{
									output.Add(new OutputError(String.Format(Messages.FieldNotFoundInDataProvider, itemName, dataProvider.Name), MessageLevel.Error, new FormDesignerPosition(this)));
									isOk = false;
								}
								else if(itemSDTDescription.Type != eDBType.CHARACTER && itemSDTDescription.Type != eDBType.LONGVARCHAR && itemSDTDescription.Type != eDBType.VARCHAR)
								{
									output.Add(new OutputError(String.Format(Messages.DataProviderItemDescriptionMustBeString, itemName), MessageLevel.Error, new FormDesignerPosition(this)));
									isOk = false;
								}
							}

							// The call sits before && isOk so that it still runs after an earlier
							// failure. With isOk already false, a missing image field is still
							// reported and the result stays false.
							isOk = this.ValidateThatSDTFieldExists(output, dataProvider, dataProviderOutputSDT, this.DataProviderItemImages) && isOk;
							isOk = this.ValidateThatSDTFieldExists(output, dataProvider, dataProviderOutputSDT, this.DataProviderItemDetails) && isOk;
							isOk = this.ValidateThatSDTFieldExists(output, dataProvider, dataProviderOutputSDT, this.DataProviderItemTrailingText) && isOk;
						}
					}
				}
			}

			// These checks still run after data provider failures, because only the STEPPER branch
			// returns early.
			if(ControlType == LanviRaControlType_Enum.IMAGE_REGION_SELECTOR)
			{
				if(!((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.RichWebDesigner))
				{
					// Here isOk is cleared before the message is added; the order has no effect on
					// the result.
					isOk = false;
					output.Add(new OutputError(Messages.ImageRegionSelectorCanInlyBeUsedInRWD, MessageLevel.Error, new FormDesignerPosition(this)));
				}

				// The &= operator evaluates its right side even when isOk is already false, so the
				// definition's own messages are always added for this control type.
				isOk &= Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.ImageRegionsDefinitionDataproviderProperty.IsValidPropertyValue(this.Model, this.ImageRegionsDefinitionDataprovider, output, new FormDesignerPosition(this));
			}

			// False if any group cleared isOk; true means no check above added an error.
			return isOk;
		}

		/// <summary>
		/// Shared by the optional item fields. Null or empty means not configured and passes.
		/// Otherwise the name must match an item of the SDT root, ignoring case, and a miss adds
		/// FieldNotFoundInDataProvider naming the field and dp.
		/// </summary>
		private bool ValidateThatSDTFieldExists(OutputMessages output, DataProvider dp, SDT dataProviderSDT, string fieldName)
		{
			if(String.IsNullOrEmpty(fieldName))
				return true;

			SDTItem itemSDT = dataProviderSDT.SDTStructure.Root.Items.FirstOrDefault(i => i.Name.Equals(fieldName, StringComparison.InvariantCultureIgnoreCase)) as SDTItem;

			if(itemSDT == null)
			{
				output.Add(new OutputError(String.Format(Messages.FieldNotFoundInDataProvider, fieldName, dp.Name), MessageLevel.Error, new FormDesignerPosition(this)));
				return false;
			}

			return true;
		}

		/// <summary>
		/// Returns the type information of the node the control is attached to. An AttributeNode
		/// whose Attribute is null yields null rather than an exception. Any parent that is not a
		/// variable, attribute or SDT variable node, including no parent at all, throws
		/// WebPanelDesignerException.
		/// </summary>
		public ITypedObject GetTypedObject()
		{
			// VariableNode is tested first, so a parent that matches both VariableNode and a later
			// type takes this branch.
			if(this.Parent is VariableNode)
				return (this.Parent as VariableNode).TypeInfo;
			else if(this.Parent is AttributeNode && (this.Parent as AttributeNode).Attribute != null)
				return ((this.Parent as AttributeNode).TypeInfo);
			else if(this.Parent is AttributeNode && (this.Parent as AttributeNode).Attribute == null)
				return null;
			// Reached only when the parent is neither a VariableNode nor an AttributeNode, since
			// both of those cases return above.
			if(this.Parent is SDTVariableNode)
				return (this.Parent as SDTVariableNode).TypeInfo;
			else
				throw new WebPanelDesignerException(Messages.PELRETECUnableToGetTypeInformationControlInfo);
		}

		/// <summary>
		/// True only when EnableAddItem is set and the control is a SELDAZO_COMBOBOX, SUGGEST or
		/// SELDAZO_DYNAMIC_COMBO. For example, EnableAddItem set on a SWITCH gives false.
		/// </summary>
		public bool HasAddItemEnabled()
		{
			return (ControlType == LanviRaControlType_Enum.SELDAZO_COMBOBOX || ControlType == LanviRaControlType_Enum.SUGGEST || ControlType == LanviRaControlType_Enum.SELDAZO_DYNAMIC_COMBO) && this.EnableAddItem;
		}

		/// <summary>
		/// Returns a fixed help page identifier for this node type, independent of ControlType or
		/// any other setting.
		/// </summary>
		public override int GetHelpPageId()
        {
            return 20028;
        }

		/// <summary>
		/// Explicit implementation for IControlInfoProperties that exposes the base Model through a
		/// direct cast to KBModel.
		/// </summary>
		KBModel IControlInfoProperties.Model
        {
            get
            {
                return (KBModel)base.Model;
            }
        }
    }
}
