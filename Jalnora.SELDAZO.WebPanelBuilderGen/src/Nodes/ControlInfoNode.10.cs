/*
 * Defines a form-designer node that holds the settings of one control bound to a variable, SDT
 * variable or attribute parent, and validates those settings. Each property reads and writes
 * through a shared property-definition singleton against the node's Attributes store, so the node
 * keeps no fields of its own. InternalValidateData checks the stored settings against the control
 * type, the form generator of the root WebFormNode, the enclosing nodes and, when items come from
 * a data provider, the fields of that provider's output SDT. Failures are added to the output
 * collection. GetTypedObject, FieldIsEditable and HasAddItemEnabled answer questions about the
 * parent node and the stored settings.
 */
using System;
using System.Linq;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Common.Helpers.Structure;
using Artech.Architecture.Common.Objects;
using Artech.Common.Objects;
using Artech.Common.Helpers;
using Artech.Udm.Framework;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Properties.ATT;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Common.Visualization.HTML.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Artech.Genexus.Common.Parts.Properties;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo;
using LanviRa.Resources;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Attributes;
using Artech.Common.Diagnostics;
using Artech.Common.Properties;
using Artech.Architecture.Common.Collections;
using Artech.Genexus.Common.CustomTypes;
using Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions;
using Jalnora.SELDAZO.Common.ControlInfoHelpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using ControlTypeProperty = Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions.ControlTypeProperty;
using ImageRegionsDefinitionDataproviderProperty = Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions.ImageRegionsDefinitionDataproviderProperty;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// Both the caption and the image are taken from the ControlType property, so changing the
	/// control type changes how the node is shown in the designer tree. The internal name is not
	/// displayed.
	/// </summary>
	[NodeDefinition("ControlInfo", false, "LanviRa.Resources.Icons, ControlInfo", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, ImageProperties = "ControlType", CaptionProperties="ControlType")]
	public class ControlInfoNode : BaseDesignerNode, IGetTypedObject, IControlInfoProperties
	{
		public override string InternalCaption
		{
			// The caption is never stored. It is the description that the Common
			// ControlTypeProperty returns for the current ControlType, cast to string, so it
			// follows every change of ControlType.
			get { return (string)Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.ControlTypeProperty.GetControlTypeDescription(this.ControlType); }
		}

		/// <summary>
		/// ControlType selects which blocks of InternalValidateData run and whether
		/// HasAddItemEnabled can return true. Besides named enum members, the code compares its
		/// integer value with 400, 401, 403, 406 and 408.
		/// </summary>
		public LanviRaControlType_Enum ControlType
		{
			get { return ControlTypeProperty.Instance.GetValue(this.Attributes); }
			set { ControlTypeProperty.Instance.SetValue(this.Attributes, value); }
		}

		public int MaxSelectionSize
		{
			get { return ControlInfoCollectionMaxSelectionSizeProperty.Instance.GetValue(this.Attributes); }
			set { ControlInfoCollectionMaxSelectionSizeProperty.Instance.SetValue(this.Attributes, value); }
		}

		public Suggest_Enum Suggest
		{
			get { return SuggestProperty.Instance.GetValue(this.Attributes); }
			set { SuggestProperty.Instance.SetValue(this.Attributes, value); }
		}

		[NodePropertyDefinition(Definition = typeof(NotifyContextChangeProperty))]
		public bool NotifyContextChange
		{
			get { return NotifyContextChangeProperty.Instance.GetValue(this.Attributes); }
			set { NotifyContextChangeProperty.Instance.SetValue(this.Attributes, value); }
		}

		public InputType_Enum InputType
		{
			get { return InputTypeProperty.Instance.GetValue(this.Attributes); }
			set { InputTypeProperty.Instance.SetValue(this.Attributes, value); }
		}

		/// <summary>
		/// When this is DataProvider and the control type is one of those listed in the Data Source
		/// block of InternalValidateData, validation requires the DataProvider reference and the
		/// DataProviderItem field names below.
		/// </summary>
		public ControlDataSourceFrom_Enum DataSourceFrom
		{
			get { return DatasourceFromProperty.Instance.GetValue(this.Attributes); }
			set { DatasourceFromProperty.Instance.SetValue(this.Attributes, value); }
		}

		[NodePropertyDefinition(Definition = typeof(DatasourceDataProviderProperty))]
		public KBObjectReference DataProvider
		{
			get { return DatasourceDataProviderProperty.Instance.GetValue(this.Attributes); }
			set { DatasourceDataProviderProperty.Instance.SetValue(this.Attributes, value); }
		}

		[NodePropertyDefinition(Definition = typeof(DatasourceDataproviderParametersProperty))]
		public ObjectParametersType Parameters
		{
			get { return DatasourceDataproviderParametersProperty.Instance.GetValue(this.Attributes); }
			set { DatasourceDataproviderParametersProperty.Instance.SetValue(this.Attributes, value); }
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
		/// Names a top-level field of the data provider's output SDT. The name is matched
		/// case-insensitively, so "id" matches a field named "Id". It must be non-empty whenever
		/// the item-field checks in InternalValidateData run.
		/// </summary>
		public string DataProviderItemValues
		{	
			get { return DataProviderItemValuesProperty.Instance.GetValue(this.Attributes); }
			set { DataProviderItemValuesProperty.Instance.SetValue(this.Attributes, value); }
		}

		/// <summary>
		/// Must be non-empty when the item-field checks run. It must also name a top-level SDT
		/// field whose type is CHARACTER, VARCHAR or LONGVARCHAR.
		/// </summary>
		[NodePropertyDefinition(Definition = typeof(DataProviderItemDescriptionsProperty))]
		public string DataProviderItemDescriptions
		{	
			get { return DataProviderItemDescriptionsProperty.Instance.GetValue(this.Attributes); }
			set { DataProviderItemDescriptionsProperty.Instance.SetValue(this.Attributes, value); }
		}

		/// <summary>
		/// This field, DataProviderItemDetails and DataProviderItemTrailingText are optional. An
		/// empty value passes validation, but a non-empty value must name an existing top-level
		/// field of the output SDT.
		/// </summary>
		[NodePropertyDefinition(Definition = typeof(DataproviderItemImagesProperty))]
		public string DataProviderItemImages
		{	
			get { return DataproviderItemImagesProperty.Instance.GetValue(this.Attributes); }
			set { DataproviderItemImagesProperty.Instance.SetValue(this.Attributes, value); }
		}

		[NodePropertyDefinition(Definition = typeof(DataproviderItemDetailsProperty))]
		public string DataProviderItemDetails
		{	
			get { return DataproviderItemDetailsProperty.Instance.GetValue(this.Attributes); }
			set { DataproviderItemDetailsProperty.Instance.SetValue(this.Attributes, value); }
		}

		[NodePropertyDefinition(Definition = typeof(DataproviderItemTrailingTextProperty))]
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
		
		public FilterOperator_Enum FilterOperator
		{
			get { return FilterOperatorProperty.Instance.GetValue(this.Attributes); }
			set { FilterOperatorProperty.Instance.SetValue(this.Attributes, value); }
		}        
		
		public bool CaseSensitive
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

		[NodePropertyDefinition(Definition = typeof(ControlTitleProperty))]
		public string ControlTitle
		{
			get { return ControlTitleProperty.Instance.GetValue(this.Attributes); }
			set { ControlTitleProperty.Instance.SetValue(this.Attributes, value); }
		}

		[NodePropertyDefinition(Definition = typeof(SwitchCheckedValueProperty))]
		public string SwitchCheckedValue
		{
			get { return SwitchCheckedValueProperty.Instance.GetValue(this.Attributes); }
			set { SwitchCheckedValueProperty.Instance.SetValue(this.Attributes, value); }
		}

		[NodePropertyDefinition(Definition = typeof(SwitchUncheckedValueProperty))]
		public string SwitchUncheckedValue
		{
			get { return SwitchUncheckedValueProperty.Instance.GetValue(this.Attributes); }
			set { SwitchUncheckedValueProperty.Instance.SetValue(this.Attributes, value); }
		}

		[NodePropertyDefinition(Definition = typeof(CheckedValueProperty))]
		public string CheckedValue
		{
			get { return CheckedValueProperty.Instance.GetValue(this.Attributes); }
			set { CheckedValueProperty.Instance.SetValue(this.Attributes, value); }
		}

		[NodePropertyDefinition(Definition = typeof(UncheckValueProperty))]
		public string UncheckValue
		{
			get { return UncheckValueProperty.Instance.GetValue(this.Attributes); }
			set { UncheckValueProperty.Instance.SetValue(this.Attributes, value); }
		}

		[NodePropertyDefinition(Definition = typeof(RadioDirectionProperty))]
		public RadioDirection_Enum RadioDirection
		{
			get { return RadioDirectionProperty.Instance.GetValue(this.Attributes); }
			set { RadioDirectionProperty.Instance.SetValue(this.Attributes, value); }
		}

		public ConditionType Conditions
		{
			get { return ConditionsProperty.Instance.GetValue(Attributes); }
			set { ConditionsProperty.Instance.SetValue(Attributes, value); }
		}

		[NodePropertyDefinition(Definition=typeof(InstantiatedAttributesProperty))]
		public ParseAttributesList InstantiatedAttributes
		{
			get { return InstantiatedAttributesProperty.Instance.GetValue(this.Attributes); }
			set { InstantiatedAttributesProperty.Instance.SetValue(this.Attributes, value); }
		}

		public CT_GXTXVAL_type Values
		{
			get { return ControlInfoValuesProperty.Instance.GetValue(Attributes); }
			set { ControlInfoValuesProperty.Instance.SetValue(Attributes, value); }
		}

		/// <summary>
		/// The minimum, maximum and step are stored as strings. InternalValidateData checks only
		/// that each one is non-empty, and only when ControlType is 400.
		/// </summary>
		public string NumericControlTypeMinValue
		{
			get { return NumericControlTypeMinProperty.Instance.GetValue(this.Attributes); }
			set { NumericControlTypeMinProperty.Instance.SetValue(this.Attributes, value); }
		}

		public string NumericControlTypeMaxValue
		{
			get { return NumericControlTypeMaxProperty.Instance.GetValue(this.Attributes); }
			set { NumericControlTypeMaxProperty.Instance.SetValue(this.Attributes, value); }
		}

		public string NumericControlTypeStep
		{
			get { return NumericControlTypeStepProperty.Instance.GetValue(this.Attributes); }
			set { NumericControlTypeStepProperty.Instance.SetValue(this.Attributes, value); }
		}

		[NodePropertyDefinition(Definition = typeof(NumericSliderNumberVisibleProperty))]
		public bool NumericSliderNumberVisible
		{
			get { return NumericSliderNumberVisibleProperty.Instance.GetValue(this.Attributes); }
			set { NumericSliderNumberVisibleProperty.Instance.SetValue(this.Attributes, value); }
		}

		[NodePropertyDefinition(Definition = typeof(NumericSliderNumberReadonlyProperty))]
		public bool NumericSliderNumberReadonly
		{
			get { return NumericSliderNumberReadonlyProperty.Instance.GetValue(this.Attributes); }
			set { NumericSliderNumberReadonlyProperty.Instance.SetValue(this.Attributes, value); }
		}
	
		[NodePropertyDefinition(Definition = typeof(NoResultsFoundTextProperty))]
		public string NoResultsFoundText
		{
			get { return NoResultsFoundTextProperty.Instance.GetValue(this.Attributes); }
			set { NoResultsFoundTextProperty.Instance.SetValue(this.Attributes, value); }
		}

		[NodePropertyDefinition(Definition = typeof(IncludeSearchProperty))]
		public bool IncludeSearch
		{
			get { return IncludeSearchProperty.Instance.GetValue(this.Attributes); }
			set { IncludeSearchProperty.Instance.SetValue(this.Attributes, value); }
		}

		[NodePropertyDefinition(Definition = typeof(SearchFieldInviteMessageProperty))]
		public string SearchFieldInviteMessage
		{
			get { return SearchFieldInviteMessageProperty.Instance.GetValue(this.Attributes); }
			set { SearchFieldInviteMessageProperty.Instance.SetValue(this.Attributes, value); }
		}

		/// <summary>
		/// Only counts for control types 401, 403 and 408, which are the types HasAddItemEnabled
		/// and the matching validation blocks consider. For those types, a true value requires
		/// NewItemComponent to be set.
		/// </summary>
		[NodePropertyDefinition(Definition = typeof(EnableAddItemProperty))]
		public bool EnableAddItem
		{
			get { return EnableAddItemProperty.Instance.GetValue(this.Attributes); }
			set { EnableAddItemProperty.Instance.SetValue(this.Attributes, value); }
		}

		[NodePropertyDefinition(Definition = typeof(AddItemCaptionProperty))]
		public string AddItemCaption
		{
			get { return AddItemCaptionProperty.Instance.GetValue(this.Attributes); }
			set { AddItemCaptionProperty.Instance.SetValue(this.Attributes, value); }
		}

		/// <summary>
		/// Validation for control types 401, 403 and 408 reports an error when this is null while
		/// EnableAddItem is true.
		/// </summary>
		[NodePropertyDefinition(Definition = typeof(NewItemComponentProperty))]
		public KBObjectReference NewItemComponent
		{
			get { return NewItemComponentProperty.Instance.GetValue(this.Attributes); }
			set { NewItemComponentProperty.Instance.SetValue(this.Attributes, value); }
		}

		[NodePropertyDefinition(Definition = typeof(NewItemComponentParametersProperty))]
		public ObjectParametersType NewItemParameters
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

		[NodePropertyDefinition(Definition = typeof(ToggleStyleProperty))]
		public ToggleStyle ToggleStyle
		{
			get { return ToggleStyleProperty.Instance.GetValue(this.Attributes); }
			set { ToggleStyleProperty.Instance.SetValue(this.Attributes, value); }
		}

		[NodePropertyDefinition(Definition = typeof(SwitchOnProperty))]
		public string SwitchOn
		{
			get { return SwitchOnProperty.Instance.GetValue(this.Attributes); }
			set { SwitchOnProperty.Instance.SetValue(this.Attributes, value); }
		}

		[NodePropertyDefinition(Definition = typeof(SwitchOffProperty))]
		public string SwitchOff
		{
			get { return SwitchOffProperty.Instance.GetValue(this.Attributes); }
			set { SwitchOffProperty.Instance.SetValue(this.Attributes, value); }
		}


		[NodePropertyDefinition(Definition = typeof(MaskProperty))]
		public string Mask
		{
			get { return MaskProperty.Instance.GetValue(this.Attributes); }
			set { MaskProperty.Instance.SetValue(this.Attributes, value); }
		}

		[NodePropertyDefinition(Definition = typeof(IsNumericMaskProperty))]
		public bool IsNumericMask
		{
			get { return IsNumericMaskProperty.Instance.GetValue(this.Attributes); }
			set { IsNumericMaskProperty.Instance.SetValue(this.Attributes, value); }
		}

		[NodePropertyDefinition(Definition = typeof(CasingProperty))]
		public CasingValue Casing
		{
			get { return CasingProperty.Instance.GetValue(this.Attributes); }
			set { CasingProperty.Instance.SetValue(this.Attributes, value); }
		}

		[NodePropertyDefinition(Definition = typeof(OutputValueProperty))]
		public OutputValue OutputValue
		{
			get { return OutputValueProperty.Instance.GetValue(this.Attributes); }
			set { OutputValueProperty.Instance.SetValue(this.Attributes, value); }
		}

		[NodePropertyDefinition(Definition = typeof(DecimalSeparatorInputProperty))]
		public DecimalSeparatorInput DecimalSeparatorInput
		{
			get { return DecimalSeparatorInputProperty.Instance.GetValue(this.Attributes); }
			set { DecimalSeparatorInputProperty.Instance.SetValue(this.Attributes, value); }
		}


		/// <summary>
		/// Validated only for ControlType 406, by the Common
		/// ImageRegionsDefinitionDataproviderProperty.IsValidPropertyValue, which receives this
		/// model and this node's position for its messages.
		/// </summary>
		[NodePropertyDefinition(Definition = typeof(ImageRegionsDefinitionDataproviderProperty))]
		public KBObjectReference ImageRegionsDefinitionDataprovider
		{
			get { return ImageRegionsDefinitionDataproviderProperty.Instance.GetValue(this.Attributes); }
			set { ImageRegionsDefinitionDataproviderProperty.Instance.SetValue(this.Attributes, value); }
		}

		[NodePropertyDefinition(Definition = typeof(ImageRegionsDefinitionDataproviderParametersProperty))]
		public ObjectParametersType ImageRegionsDefinitionDataproviderParameters
		{
			get { return ImageRegionsDefinitionDataproviderParametersProperty.Instance.GetValue(this.Attributes); }
			set { ImageRegionsDefinitionDataproviderParametersProperty.Instance.SetValue(this.Attributes, value); }
		}

		public bool EnableClearSelectionAction
		{
			get { return EnableClearSelectionActionProperty.Instance.GetValue(this.Attributes); }
			set { EnableClearSelectionActionProperty.Instance.SetValue(this.Attributes, value); }
		}

		public string ClearSelectionActionCaption
		{
			get { return ClearSelectionActionCaptionProperty.Instance.GetValue(this.Attributes); }
			set { ClearSelectionActionCaptionProperty.Instance.SetValue(this.Attributes, value); }
		}

		/// <summary>
		/// Derived from the parent node rather than stored. A variable or SDT variable parent is
		/// editable unless it is marked Readonly. An attribute parent, or any other parent, gives
		/// false.
		/// </summary>
		public bool FieldIsEditable
		{
			get
			{
				// Attribute parents are never editable here, whatever their own settings.
				if (this.Parent is AttributeNode)
					return false;

				if (this.Parent is VariableNode)
					return !((VariableNode)this.Parent).Readonly;

				if (this.Parent is SDTVariableNode)
					return !((SDTVariableNode)this.Parent).Readonly;

				// Also reached when Parent is null, because the is tests are false for null.
				return false;
			}
		}
	
		/// <summary>
		/// Starts from valid = true and clears the flag on each failed check, adding an OutputError
		/// positioned at this node. Most checks keep going after a failure, so one pass can report
		/// several problems. The Stepper block's three empty-value checks are the exception: they
		/// return false at once.
		/// </summary>
		protected override bool InternalValidateData(Jalnora.Common.Diagnostics.OutputMessages output)
		{
			bool valid = true;

			#region Varibles Validations
			// The as cast gives null for non-variable parents, so the collection restriction
			// applies only to VariableNode parents whose IsCollection is true.
			VariableNode varNode = (this.Parent as VariableNode);
			if (varNode != null && varNode.IsCollection && !Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.ControlTypeProperty.SupportsCollectionVariables(this.ControlType))
			{
				output.Add(new OutputError(String.Format(Messages.VariableControlTypeNotValidForCollection, this.Parent.InternalName, this.ControlType),
											MessageLevel.Error,
											new FormDesignerPosition(this)));
				valid = false;
			}
			#endregion

			#region Stepper
			// Each per-type block repeats the same generator test: the form's root element, taken
			// as a WebFormNode, must use the ResponsiveWebDesign generator.
			if ((int)this.ControlType == 400)
			{
				if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.ResponsiveWebDesign)
				{
					output.Add(new OutputError(Messages.StepperOnlyAvailableInRWD
												, MessageLevel.Error
												, new FormDesignerPosition(this)));
					valid = false;
				}

				// Only variable and SDT variable parents are tested for Readonly here. An
				// attribute parent does not trigger this error.
				if (((this.Parent is VariableNode) && ((VariableNode)this.Parent).Readonly) ||
				((this.Parent is SDTVariableNode) && ((SDTVariableNode)this.Parent).Readonly)
				)
				{
					output.Add(new OutputError(Messages.StepperCannotBeUsedInReadonlyAttributesOrVariables, MessageLevel.Error, new FormDesignerPosition(this)));
					valid = false;
				}

				// The user control is looked up by qualified name in this node's model. A null
				// result means it is not present, and the error is reported.
				if (UserControl.Get(this.Model, new QualifiedName("K2BT_Stepper")) == null)
				{
					output.Add(new OutputError(Messages.StepperUserControlNotFoundInKB
												, MessageLevel.Error
												, new FormDesignerPosition(this)));
					valid = false;
				}

				// These three checks return immediately, so only the first empty value among step,
				// min and max is reported, and the Data Source and Image Region checks are
				// skipped. Example: step "1" with empty min and max yields only the min-value
				// error.
				if (String.IsNullOrEmpty(this.NumericControlTypeStep))
				{
					output.Add(new OutputError(Messages.StepPropertyCannotBeEmpty, MessageLevel.Error, new FormDesignerPosition(this)));
					return false;
				}
				if (String.IsNullOrEmpty(this.NumericControlTypeMinValue))
				{
					output.Add(new OutputError(Messages.MinValuePropertyCannotBeEmpty, MessageLevel.Error, new FormDesignerPosition(this)));
					return false;
				}
				if (String.IsNullOrEmpty(this.NumericControlTypeMaxValue))
				{
					output.Add(new OutputError(Messages.MaxValuePropertyCannotBeEmpty, MessageLevel.Error, new FormDesignerPosition(this)));
					return false;
				}
			}
			#endregion

			#region Dynamic Combo
			// Types 401 and 408 share one block. Type 403 below runs the same three checks but
			// uses its own messages.
			if ((int)this.ControlType == 401 || (int)this.ControlType == 408)
			{
				if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.ResponsiveWebDesign)
				{
					output.Add(new OutputError(Messages.DynamicComboLanviRaOnlySupportedInRWD
																, MessageLevel.Error
																, new FormDesignerPosition(this)));
					valid = false;
				}

				// Rejected whenever IsInsideParentType reports a GridColumnsNode or a
				// FreeStyleSectionNode for this node.
				if (base.IsInsideParentType<GridColumnsNode>() || base.IsInsideParentType<FreeStyleSectionNode>())
				{
					output.Add(new OutputError(Messages.DynamicComboLanviRaNotSupportedInsideGrids
																, MessageLevel.Error
																, new FormDesignerPosition(this)));
					valid = false;
				}

				// Turning on add-item without choosing the component to open is an error.
				if (this.EnableAddItem && this.NewItemComponent == null)
				{
					output.Add(new OutputError(Messages.NewItemComponentCannotBeEmpty
																			, MessageLevel.Error
																			, new FormDesignerPosition(this)));
					valid = false;
				}
			}
			#endregion

			#region suggest
			if ((int)this.ControlType == 403)
			{
				if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.ResponsiveWebDesign)
				{
					output.Add(new OutputError(Messages.SuggestLanviRaOnlySupportedInRWD
																			, MessageLevel.Error
																			, new FormDesignerPosition(this)));
					valid = false;
				}

				if (base.IsInsideParentType<GridColumnsNode>() || base.IsInsideParentType<FreeStyleSectionNode>())
				{
					output.Add(new OutputError(Messages.SuggestLanviRaNotSupportedInsideGrids
																			, MessageLevel.Error
																			, new FormDesignerPosition(this)));
					valid = false;
				}

				if (this.EnableAddItem && this.NewItemComponent == null)
				{
					output.Add(new OutputError(Messages.NewItemComponentCannotBeEmpty
																			, MessageLevel.Error
																			, new FormDesignerPosition(this)));
					valid = false;
				}
			}
			#endregion

			#region Switch
			if (this.ControlType == LanviRaControlType_Enum.Switcher)
			{
				if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.ResponsiveWebDesign)
				{
					output.Add(new OutputError(Messages.SwitchOnlyAvailableInRWD
																			, MessageLevel.Error
																			, new FormDesignerPosition(this)));
					valid = false;
				}
			}
			#endregion

			#region Data Source
			// The data-provider checks run only when items come from a data provider and the
			// control is a ComboBox, a ListBox, type 401, type 408, or an Edit whose InputType is
			// Descriptions. An Edit with any other InputType skips them.
			if (this.DataSourceFrom == ControlDataSourceFrom_Enum.DataProvider &&
				(this.ControlType == LanviRaControlType_Enum.ComboBox
				|| this.ControlType == LanviRaControlType_Enum.ListBox
				|| (int)this.ControlType == 401
				|| (int)this.ControlType == 408
				|| (this.ControlType == LanviRaControlType_Enum.Edit && this.InputType == InputType_Enum.Descriptions)))
			{
				if (this.DataProvider == null)
				{
					output.Add(new OutputError(Messages.DataProviderPropertyCannotBeEmpty, MessageLevel.Error, new FormDesignerPosition(this)));
					valid = false;
				}
				else
				{
					// A reference that does not resolve to a DataProvider in this model is reported
					// as an error; otherwise its OutputSDT property is read.
					Jalnora.Genexus.Common.Objects.DataProvider dataProviderObj = this.DataProvider.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.DataProvider;
					// The output SDT is resolved from the provider's OutputSDT reference in the
					// provider's own model. The conditional leaves it null when the provider
					// itself did not resolve.
					SDT dataProviderSDT = dataProviderObj == null ? null : ((PropertiesObject)dataProviderObj).GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(dataProviderObj.Model) as SDT;

					// A reference that does not resolve to a DataProvider gets the same message as
					// an empty property.
					if (dataProviderObj == null)
					{
						output.Add(new OutputError(Messages.DataProviderPropertyCannotBeEmpty, MessageLevel.Error, new FormDesignerPosition(this)));
						valid = false;
					}
					else if (dataProviderSDT == null)
					{
						output.Add(new OutputError(String.Format(Messages.DataProviderOutputSDTNotFound, dataProviderObj.Name), MessageLevel.Error, new FormDesignerPosition(this)));
						valid = false;
					}
					else
					{
						// The error appears only when the provider's OutputCollection flag is
						// false and the SDT root is not a collection. Either one being true is
						// enough.
						if (!((PropertiesObject)dataProviderObj).GetPropertyValue<bool>("OutputCollection") && !dataProviderSDT.SDTStructure.Root.IsCollection)
						{
							output.Add(new OutputError(Messages.TheSDTReturnedByDataproviderMustBeCollection, MessageLevel.Error, new FormDesignerPosition(this)));
							valid = false;
						}

						// The item-field checks are skipped only for types 401 and 408 whose
						// output SDT has that exact name. Example: a type 401 control with that
						// SDT skips them, a type 401 control with any other SDT runs them, and a
						// ComboBox always runs them.
						if (((int)this.ControlType != 401 && (int)this.ControlType != 408) || dataProviderSDT.Name != "K2BT_ExtendedControlValues")
						{
							string dpItemValue = this.DataProviderItemValues;
							if (String.IsNullOrEmpty(dpItemValue))
							{
								output.Add(new OutputError(Messages.ItemValueCannotBeEmptyIfDataSourceIsDataProvider, MessageLevel.Error, new FormDesignerPosition(this)));
								valid = false;
							}
							else
							{
								// The call comes before && valid so that it always runs and adds
								// its message, even when an earlier check has already cleared
								// valid.
								valid = ValidateThatSDTFieldExists(output, dataProviderObj, dataProviderSDT, dpItemValue) && valid;
							}

							string dpItemDescription = this.DataProviderItemDescriptions;
							if (String.IsNullOrEmpty(dpItemDescription))
							{
								output.Add(new OutputError(Messages.ItemDescriptionCannotBeEmptyIfDataSourceIsDataProvider, MessageLevel.Error, new FormDesignerPosition(this)));
								valid = false;
							}
							else
							{
								// The search covers only the root's direct items and takes the
								// first case-insensitive name match. A match that is not an
								// SDTItem counts as not found.
								SDTItem descriptionItem = dataProviderSDT.SDTStructure.Root.Items.FirstOrDefault(i => i.Name.Equals(dpItemDescription, StringComparison.InvariantCultureIgnoreCase)) as SDTItem;
								if (descriptionItem == null)
								{
									output.Add(new OutputError(String.Format(Messages.FieldNotFoundInDataProvider, dpItemDescription, dataProviderObj.Name), MessageLevel.Error, new FormDesignerPosition(this)));
									valid = false;
								}
								else if (descriptionItem.Type != eDBType.CHARACTER && descriptionItem.Type != eDBType.LONGVARCHAR && descriptionItem.Type != eDBType.VARCHAR)
								{
									output.Add(new OutputError(String.Format(Messages.DataProviderItemDescriptionMustBeString, dpItemDescription), MessageLevel.Error, new FormDesignerPosition(this)));
									valid = false;
								}
							}

							// Each optional field is checked independently, and each call runs
							// before && valid, so all missing fields are reported in the same
							// pass.
							valid = ValidateThatSDTFieldExists(output, dataProviderObj, dataProviderSDT, this.DataProviderItemImages) && valid;
							valid = ValidateThatSDTFieldExists(output, dataProviderObj, dataProviderSDT, this.DataProviderItemDetails) && valid;
							valid = ValidateThatSDTFieldExists(output, dataProviderObj, dataProviderSDT, this.DataProviderItemTrailingText) && valid;
						}
					}
				}
			}
			#endregion

			#region Image Region
			// Type 406 must use the responsive generator and also needs a valid image-regions data
			// provider.
			if ((int)this.ControlType == 406)
			{
				if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.ResponsiveWebDesign)
				{
					valid = false;
					output.Add(new OutputError(Messages.ImageRegionSelectorCanInlyBeUsedInRWD,
												MessageLevel.Error,
												new FormDesignerPosition(this)));
				}

				// The &= operator does not short-circuit, so IsValidPropertyValue runs and can add
				// its messages even when valid is already false.
				valid &= Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.ImageRegionsDefinitionDataproviderProperty.IsValidPropertyValue(this.Model, this.ImageRegionsDefinitionDataprovider, output, new FormDesignerPosition(this));
			}
			#endregion

			// The result is true only if no check above cleared valid. Messages for every failure
			// that was reached are already in output.
			return valid;
		}

	    /// <summary>
	    /// Returns true for an empty or null name, so optional fields pass. Otherwise it looks for
	    /// a top-level SDT item with that name, compared case-insensitively. If none is found, it
	    /// adds a FieldNotFoundInDataProvider error naming the field and the provider and returns
	    /// false. Example: "Image" passes when the root holds an item named "image".
	    /// </summary>
	    private bool ValidateThatSDTFieldExists(OutputMessages output, Jalnora.Genexus.Common.Objects.DataProvider dp, SDT dataProviderSDT, string fieldName)
	    {
	        if (String.IsNullOrEmpty(fieldName))
	            return true;

	        // The is test rejects a null result and also any matching item that is not an SDTItem.
	        if (dataProviderSDT.SDTStructure.Root.Items.FirstOrDefault(i => i.Name.Equals(fieldName, StringComparison.InvariantCultureIgnoreCase)) is SDTItem)
	            return true;

	        output.Add(new OutputError(String.Format(Messages.FieldNotFoundInDataProvider, fieldName, dp.Name), MessageLevel.Error, new FormDesignerPosition(this)));

	        return false;
	    }
        
		/// <summary>
		/// Returns the TypeInfo of the variable, attribute or SDT variable parent. For an attribute
		/// parent with no Attribute it returns null instead of failing. For any other parent,
		/// including null, it throws WebPanelDesignerException, so callers need one of those three
		/// parent types or must handle the exception.
		/// </summary>
		public ITypedObject GetTypedObject()
		{
			if (this.Parent is VariableNode)
				return ((VariableNode)this.Parent).TypeInfo;

			if (this.Parent is AttributeNode)
			{
				if ((this.Parent as AttributeNode).Attribute != null)
                    return (this.Parent as AttributeNode).TypeInfo;
                else
                {
                    return null;
                }
            }
            

			if (this.Parent is SDTVariableNode)
				return ((SDTVariableNode)this.Parent).TypeInfo;

            throw new WebPanelDesignerException(Messages.PELRETECUnableToGetTypeInformationControlInfo
                                                        );
        }

	    /// <summary>
	    /// EnableAddItem counts only for control types 401, 403 and 408. Any other type returns
	    /// false even when the stored flag is true.
	    /// </summary>
	    public bool HasAddItemEnabled()
	    {
	        if ((int)this.ControlType == 401 || (int)this.ControlType == 403 || (int)this.ControlType == 408)
	        {
	            return this.EnableAddItem;
	        }

	        return false;
	    }

		/// <summary>
		/// Returns a fixed help page id whatever the node's settings.
		/// </summary>
		public override int GetHelpPageId()
		{
			return 20028;
		}

		/// <summary>
		/// The explicit implementation exposes this node's model only through
		/// IControlInfoProperties, which the interface requires.
		/// </summary>
		KBModel IControlInfoProperties.Model
		{
			get { return this.Model; }
		}
    }
}
