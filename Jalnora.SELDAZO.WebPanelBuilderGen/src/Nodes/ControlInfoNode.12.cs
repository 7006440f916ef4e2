/*
 * Defines the designer node that holds the control settings for an attribute, variable or SDT
 * variable shown on a web panel, and checks those settings. Each setting property is a thin
 * accessor with no backing field. It reads or writes one entry in the node's Attributes collection
 * through the shared Instance of a matching property-definition class. Behaviour depends on the
 * Parent node: FieldIsEditable and GetTypedObject branch on whether the parent is an
 * AttributeNode, VariableNode or SDTVariableNode. InternalValidateData runs three groups of checks
 * and adds each problem it finds to the output messages as an error: collection support first,
 * then per-control-type rules, then, for selection controls fed by a data provider, that the
 * provider, its output SDT and the named SDT fields all exist.
 */
using System;
using Artech.Architecture.Common.Diagnostics;
using Artech.Architecture.Common.Objects;
using Artech.Common.Diagnostics;
using Artech.Common.Helpers.Attributes;
using Artech.Common.Location;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Properties.ATT;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Artech.Common.Utils;
using Artech.Common.Errors;
using System.Linq;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Types;
using Artech.Genexus.Common.Parts.SDT;
using LanviRa.Resources;
using Jalnora.SELDAZO.Common.ControlInfoHelpers;
using Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo;
using Artech.Common.Helpers;
using Artech.Common.Helpers.Structure;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Core.Notifications;
using Artech.Genexus.Common.Notifications;
using Artech.Architecture.Notifications;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// The node's caption and image both come from the ControlType property, and the internal name
	/// is hidden, so the designer tree shows the control type instead of a name.
	/// </summary>
	[NodeDefinition("ControlInfo", false, "LanviRa.Resources.Icons, ControlInfo", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, ImageProperties = "ControlType", CaptionProperties = "ControlType")]
	public class ControlInfoNode : BaseDesignerNode, IGetTypedObject,IControlInfoProperties
	{
        /// <summary>
        /// The caption is the description that the common ControlType definition gives for the
        /// current ControlType, so it follows the control type as soon as that is set.
        /// </summary>
        public override string InternalCaption
        {
            get { return Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.ControlTypeProperty.GetControlTypeDescription(ControlType); }
        }

        /// <summary>
        /// Stored in Attributes through this project's own ControlTypeProperty definition;
        /// InternalCaption and InternalValidateData use the common definition of the same name only
        /// to describe and classify the value, not to store it.
        /// </summary>
        public LanviRaControlType_Enum ControlType
        {
            get
            {
                return PropertyDefinitions.ControlTypeProperty.Instance.GetValue(this.Attributes);
            }
            set
            {
                PropertyDefinitions.ControlTypeProperty.Instance.SetValue(this.Attributes, value);
            }
        }
		/// <summary>
		/// Like every setting below, this has no field of its own: the getter and setter go
		/// straight to the definition's shared Instance with this node's Attributes, so the value
		/// lives in the attribute bag and any default comes from the definition.
		/// </summary>
		public int MaxSelectionSize
		{
			get
			{
				return ControlInfoCollectionMaxSelectionSizeProperty.Instance.GetValue(this.Attributes);
			}
			set
			{
				ControlInfoCollectionMaxSelectionSizeProperty.Instance.SetValue(this.Attributes, value);
			}
		}
		public Suggest_Enum Suggest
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
		/// NodePropertyDefinition names the definition class for this property; properties without
		/// the attribute still store their value through a definition class in the same way.
		/// </summary>
		[NodePropertyDefinition(Definition = typeof(NotifyContextChangeProperty))]
		public bool NotifyContextChange
		{
			get
			{
				return NotifyContextChangeProperty.Instance.GetValue(this.Attributes);
			}
			set
			{
				NotifyContextChangeProperty.Instance.SetValue(this.Attributes, value);
			}
		}
		/// <summary>
		/// InputType affects validation only for Edit controls, where the Descriptions value brings
		/// in the data provider checks of InternalValidateData.
		/// </summary>
		public InputType_Enum InputType
		{
			get
			{
				return InputTypeProperty.Instance.GetValue(this.Attributes);
			}
			set
			{
				InputTypeProperty.Instance.SetValue(this.Attributes, value);
			}
		}
		/// <summary>
		/// When this is DataProvider for one of the dynamic or combo control types,
		/// InternalValidateData requires DataProvider and the DataProviderItem field names below to
		/// match the provider's output SDT.
		/// </summary>
		public ControlDataSourceFrom_Enum DataSourceFrom
		{
			get
			{
				return DatasourceFromProperty.Instance.GetValue(this.Attributes);
			}
			set
			{
				DatasourceFromProperty.Instance.SetValue(this.Attributes, value);
			}
		}
		/// <summary>
		/// A reference only, resolved against the model during validation; a null reference is
		/// reported as an empty property whenever the data provider checks apply.
		/// </summary>
		[NodePropertyDefinition(Definition = typeof(DatasourceDataProviderProperty))]
		public KBObjectReference DataProvider
		{
			get
			{
				return DatasourceDataProviderProperty.Instance.GetValue(this.Attributes);
			}
			set
			{
				DatasourceDataProviderProperty.Instance.SetValue(this.Attributes, value);
			}
		}
		[NodePropertyDefinition(Definition = typeof(DatasourceDataproviderParametersProperty))]
		public ObjectParametersType Parameters
		{
			get
			{
				return DatasourceDataproviderParametersProperty.Instance.GetValue(this.Attributes);
			}
			set
			{
				DatasourceDataproviderParametersProperty.Instance.SetValue(this.Attributes, value);
			}
		}
		public BasedOnReference ItemValues
		{
			get
			{
				return ItemValuesProperty.Instance.GetValue(this.Attributes);
			}
			set
			{
				ItemValuesProperty.Instance.SetValue(this.Attributes, value);
			}
		}
		[NodePropertyDefinition(Definition = typeof(ItemDescriptionsProperty))]
		public BasedOnReference ItemDescriptions
		{
			get
			{
				return ItemDescriptionsProperty.Instance.GetValue(this.Attributes);
			}
			set
			{
				ItemDescriptionsProperty.Instance.SetValue(this.Attributes, value);
			}
		}
		[NodePropertyDefinition(Definition = typeof(ItemImagesProperty))]
		public BasedOnReference ItemImages
		{
			get
			{
				return ItemImagesProperty.Instance.GetValue(this.Attributes);
			}
			set
			{
				ItemImagesProperty.Instance.SetValue(this.Attributes, value);
			}
		}
		[NodePropertyDefinition(Definition = typeof(ItemDetailsProperty))]
		public BasedOnReference ItemDetails
		{
			get
			{
				return ItemDetailsProperty.Instance.GetValue(this.Attributes);
			}
			set
			{
				ItemDetailsProperty.Instance.SetValue(this.Attributes, value);
			}
		}
		[NodePropertyDefinition(Definition = typeof(ItemTrailingTextProperty))]
		public BasedOnReference ItemTrailingText
		{
			get
			{
				return ItemTrailingTextProperty.Instance.GetValue(this.Attributes);
			}
			set
			{
				ItemTrailingTextProperty.Instance.SetValue(this.Attributes, value);
			}
		}
		[NodePropertyDefinition(Definition = typeof(ItemCategoryProperty))]
		public BasedOnReference ItemCategory
		{
			get
			{
				return ItemCategoryProperty.Instance.GetValue(this.Attributes);
			}
			set
			{
				ItemCategoryProperty.Instance.SetValue(this.Attributes, value);
			}
		}
		/// <summary>
		/// Name of the output SDT field that holds each item's value; validation matches it
		/// case-insensitively against the top-level items of the SDT root, so "code" matches a
		/// field named Code.
		/// </summary>
		public string DataProviderItemValues
		{
			get
			{
				return DataProviderItemValuesProperty.Instance.GetValue(this.Attributes);
			}
			set
			{
				DataProviderItemValuesProperty.Instance.SetValue(this.Attributes, value);
			}
		}
		[NodePropertyDefinition(Definition = typeof(DataProviderItemDescriptionsProperty))]
		public string DataProviderItemDescriptions
		{
			get
			{
				return DataProviderItemDescriptionsProperty.Instance.GetValue(this.Attributes);
			}
			set
			{
				DataProviderItemDescriptionsProperty.Instance.SetValue(this.Attributes, value);
			}
		}
		/// <summary>
		/// Optional, like DataProviderItemDetails and DataProviderItemTrailingText: checked only
		/// when non-empty, and then only for existence in the SDT, never for type.
		/// </summary>
		[NodePropertyDefinition(Definition = typeof(DataproviderItemImagesProperty))]
		public string DataProviderItemImages
		{
			get
			{
				return DataproviderItemImagesProperty.Instance.GetValue(this.Attributes);
			}
			set
			{
				DataproviderItemImagesProperty.Instance.SetValue(this.Attributes, value);
			}
		}
		[NodePropertyDefinition(Definition = typeof(DataproviderItemDetailsProperty))]
		public string DataProviderItemDetails
		{
			get
			{
				return DataproviderItemDetailsProperty.Instance.GetValue(this.Attributes);
			}
			set
			{
				DataproviderItemDetailsProperty.Instance.SetValue(this.Attributes, value);
			}
		}
		[NodePropertyDefinition(Definition = typeof(DataproviderItemTrailingTextProperty))]
		public string DataProviderItemTrailingText
		{
			get
			{
				return DataproviderItemTrailingTextProperty.Instance.GetValue(this.Attributes);
			}
			set
			{
				DataproviderItemTrailingTextProperty.Instance.SetValue(this.Attributes, value);
			}
		}
		public bool SortDescriptions
		{
			get
			{
				return SortDescriptionsProperty.Instance.GetValue(this.Attributes);
			}
			set
			{
				SortDescriptionsProperty.Instance.SetValue(this.Attributes, value);
			}
		}
		public FilterOperator_Enum FilterOperator
		{
			get
			{
				return FilterOperatorProperty.Instance.GetValue(this.Attributes);
			}
			set
			{
				FilterOperatorProperty.Instance.SetValue(this.Attributes, value);
			}
		}
		public bool CaseSensitive
		{
			get
			{
				return CaseSensitiveProperty.Instance.GetValue(this.Attributes);
			}
			set
			{
				CaseSensitiveProperty.Instance.SetValue(this.Attributes, value);
			}
		}
		public int SuggestMaxItems
		{
			get
			{
				return SuggestMaxItemsProperty.Instance.GetValue(this.Attributes);
			}
			set
			{
				SuggestMaxItemsProperty.Instance.SetValue(this.Attributes, value);
			}
		}
		public bool EmptyItem
		{
			get
			{
				return EmptyItemProperty.Instance.GetValue(this.Attributes);
			}
			set
			{
				EmptyItemProperty.Instance.SetValue(this.Attributes, value);
			}
		}
		public string EmptyItemText
		{
			get
			{
				return EmptyItemTextProperty.Instance.GetValue(this.Attributes);
			}
			set
			{
				EmptyItemTextProperty.Instance.SetValue(this.Attributes, value);
			}
		}
		[NodePropertyDefinition(Definition = typeof(ControlTitleProperty))]
		public string ControlTitle
		{
			get
			{
				return ControlTitleProperty.Instance.GetValue(this.Attributes);
			}
			set
			{
				ControlTitleProperty.Instance.SetValue(this.Attributes, value);
			}
		}
		/// <summary>
		/// These switch and checked/unchecked values are free strings; nothing in this class
		/// validates their content.
		/// </summary>
		[NodePropertyDefinition(Definition = typeof(SwitchCheckedValueProperty))]
		public string SwitchCheckedValue
		{
			get
			{
				return SwitchCheckedValueProperty.Instance.GetValue(this.Attributes);
			}
			set
			{
				SwitchCheckedValueProperty.Instance.SetValue(this.Attributes, value);
			}
		}
		[NodePropertyDefinition(Definition = typeof(SwitchUncheckedValueProperty))]
		public string SwitchUncheckedValue
		{
			get
			{
				return SwitchUncheckedValueProperty.Instance.GetValue(this.Attributes);
			}
			set
			{
				SwitchUncheckedValueProperty.Instance.SetValue(this.Attributes, value);
			}
		}
		[NodePropertyDefinition(Definition = typeof(CheckedValueProperty))]
		public string CheckedValue
		{
			get
			{
				return CheckedValueProperty.Instance.GetValue(this.Attributes);
			}
			set
			{
				CheckedValueProperty.Instance.SetValue(this.Attributes, value);
			}
		}
		[NodePropertyDefinition(Definition = typeof(UncheckValueProperty))]
		public string UncheckValue
		{
			get
			{
				return UncheckValueProperty.Instance.GetValue(this.Attributes);
			}
			set
			{
				UncheckValueProperty.Instance.SetValue(this.Attributes, value);
			}
		}
		[NodePropertyDefinition(Definition = typeof(RadioDirectionProperty))]
		public RadioDirection_Enum RadioDirection
		{
			get
			{
				return RadioDirectionProperty.Instance.GetValue(this.Attributes);
			}
			set
			{
				RadioDirectionProperty.Instance.SetValue(this.Attributes, value);
			}
		}
		public ConditionType Conditions
		{
			get
			{
				return ConditionsProperty.Instance.GetValue(this.Attributes);
			}
			set
			{
				ConditionsProperty.Instance.SetValue(this.Attributes, value);
			}
		}
		[NodePropertyDefinition(Definition = typeof(InstantiatedAttributesProperty))]
		public ParseAttributesList InstantiatedAttributes
		{
			get
			{
				return InstantiatedAttributesProperty.Instance.GetValue(this.Attributes);
			}
			set
			{
				InstantiatedAttributesProperty.Instance.SetValue(this.Attributes, value);
			}
		}
		public CT_GXTXVAL_type Values
		{
			get
			{
				return ControlInfoValuesProperty.Instance.GetValue(this.Attributes);
			}
			set
			{
				ControlInfoValuesProperty.Instance.SetValue(this.Attributes, value);
			}
		}
		/// <summary>
		/// Min, max and step are kept as strings; for StepperUserControl validation only requires
		/// each to be non-empty and never parses them, so a value such as "abc" passes.
		/// </summary>
		public string NumericControlTypeMinValue
		{
			get
			{
				return NumericControlTypeMinProperty.Instance.GetValue(this.Attributes);
			}
			set
			{
				NumericControlTypeMinProperty.Instance.SetValue(this.Attributes, value);
			}
		}
		public string NumericControlTypeMaxValue
		{
			get
			{
				return NumericControlTypeMaxProperty.Instance.GetValue(this.Attributes);
			}
			set
			{
				NumericControlTypeMaxProperty.Instance.SetValue(this.Attributes, value);
			}
		}
		public string NumericControlTypeStep
		{
			get
			{
				return NumericControlTypeStepProperty.Instance.GetValue(this.Attributes);
			}
			set
			{
				NumericControlTypeStepProperty.Instance.SetValue(this.Attributes, value);
			}
		}
		[NodePropertyDefinition(Definition = typeof(NumericSliderNumberVisibleProperty))]
		public bool NumericSliderNumberVisible
		{
			get
			{
				return NumericSliderNumberVisibleProperty.Instance.GetValue(this.Attributes);
			}
			set
			{
				NumericSliderNumberVisibleProperty.Instance.SetValue(this.Attributes, value);
			}
		}
		[NodePropertyDefinition(Definition = typeof(NumericSliderNumberReadonlyProperty))]
		public bool NumericSliderNumberReadonly
		{
			get
			{
				return NumericSliderNumberReadonlyProperty.Instance.GetValue(this.Attributes);
			}
			set
			{
				NumericSliderNumberReadonlyProperty.Instance.SetValue(this.Attributes, value);
			}
		}
		[NodePropertyDefinition(Definition = typeof(NoResultsFoundTextProperty))]
		public string NoResultsFoundText
		{
			get
			{
				return NoResultsFoundTextProperty.Instance.GetValue(this.Attributes);
			}
			set
			{
				NoResultsFoundTextProperty.Instance.SetValue(this.Attributes, value);
			}
		}
		[NodePropertyDefinition(Definition = typeof(IncludeSearchProperty))]
		public bool IncludeSearch
		{
			get
			{
				return IncludeSearchProperty.Instance.GetValue(this.Attributes);
			}
			set
			{
				IncludeSearchProperty.Instance.SetValue(this.Attributes, value);
			}
		}
		[NodePropertyDefinition(Definition = typeof(SearchFieldInviteMessageProperty))]
		public string SearchFieldInviteMessage
		{
			get
			{
				return SearchFieldInviteMessageProperty.Instance.GetValue(this.Attributes);
			}
			set
			{
				SearchFieldInviteMessageProperty.Instance.SetValue(this.Attributes, value);
			}
		}
		/// <summary>
		/// When true for DynamicCombo, MultipleSelectionCombo or Suggest, validation requires
		/// NewItemComponent to be set; HasAddItemEnabled reports the same combination of type and
		/// flag.
		/// </summary>
		[NodePropertyDefinition(Definition = typeof(EnableAddItemProperty))]
		public bool EnableAddItem
		{
			get
			{
				return EnableAddItemProperty.Instance.GetValue(this.Attributes);
			}
			set
			{
				EnableAddItemProperty.Instance.SetValue(this.Attributes, value);
			}
		}
		[NodePropertyDefinition(Definition = typeof(AddItemCaptionProperty))]
		public string AddItemCaption
		{
			get
			{
				return AddItemCaptionProperty.Instance.GetValue(this.Attributes);
			}
			set
			{
				AddItemCaptionProperty.Instance.SetValue(this.Attributes, value);
			}
		}
		[NodePropertyDefinition(Definition = typeof(NewItemComponentProperty))]
		public KBObjectReference NewItemComponent
		{
			get
			{
				return NewItemComponentProperty.Instance.GetValue(this.Attributes);
			}
			set
			{
				NewItemComponentProperty.Instance.SetValue(this.Attributes, value);
			}
		}
		[NodePropertyDefinition(Definition = typeof(NewItemComponentParametersProperty))]
		public ObjectParametersType NewItemParameters
		{
			get
			{
				return NewItemComponentParametersProperty.Instance.GetValue(this.Attributes);
			}
			set
			{
				NewItemComponentParametersProperty.Instance.SetValue(this.Attributes, value);
			}
		}
		public bool ShowSelectionAsTags
		{
			get
			{
				return ShowSelectionAsTagsProperty.Instance.GetValue(this.Attributes);
			}
			set
			{
				ShowSelectionAsTagsProperty.Instance.SetValue(this.Attributes, value);
			}
		}
		public int HeaderMaxVisibleItems
		{
			get
			{
				return HeaderMaxVisibleItemsProperty.Instance.GetValue(this.Attributes);
			}
			set
			{
				HeaderMaxVisibleItemsProperty.Instance.SetValue(this.Attributes, value);
			}
		}
		[NodePropertyDefinition(Definition = typeof(ToggleStyleProperty))]
		public ToggleStyle ToggleStyle
		{
			get
			{
				return ToggleStyleProperty.Instance.GetValue(this.Attributes);
			}
			set
			{
				ToggleStyleProperty.Instance.SetValue(this.Attributes, value);
			}
		}
		[NodePropertyDefinition(Definition = typeof(SwitchOnProperty))]
		public string SwitchOn
		{
			get
			{
				return SwitchOnProperty.Instance.GetValue(this.Attributes);
			}
			set
			{
				SwitchOnProperty.Instance.SetValue(this.Attributes, value);
			}
		}
		[NodePropertyDefinition(Definition = typeof(SwitchOffProperty))]
		public string SwitchOff
		{
			get
			{
				return SwitchOffProperty.Instance.GetValue(this.Attributes);
			}
			set
			{
				SwitchOffProperty.Instance.SetValue(this.Attributes, value);
			}
		}
		[NodePropertyDefinition(Definition = typeof(MaskProperty))]
		public string Mask
		{
			get
			{
				return MaskProperty.Instance.GetValue(this.Attributes);
			}
			set
			{
				MaskProperty.Instance.SetValue(this.Attributes, value);
			}
		}
		[NodePropertyDefinition(Definition = typeof(IsNumericMaskProperty))]
		public bool IsNumericMask
		{
			get
			{
				return IsNumericMaskProperty.Instance.GetValue(this.Attributes);
			}
			set
			{
				IsNumericMaskProperty.Instance.SetValue(this.Attributes, value);
			}
		}
		[NodePropertyDefinition(Definition = typeof(CasingProperty))]
		public CasingValue Casing
		{
			get
			{
				return CasingProperty.Instance.GetValue(this.Attributes);
			}
			set
			{
				CasingProperty.Instance.SetValue(this.Attributes, value);
			}
		}
		[NodePropertyDefinition(Definition = typeof(OutputValueProperty))]
		public OutputValue OutputValue
		{
			get
			{
				return OutputValueProperty.Instance.GetValue(this.Attributes);
			}
			set
			{
				OutputValueProperty.Instance.SetValue(this.Attributes, value);
			}
		}
		[NodePropertyDefinition(Definition = typeof(DecimalSeparatorInputProperty))]
		public DecimalSeparatorInput DecimalSeparatorInput
		{
			get
			{
				return DecimalSeparatorInputProperty.Instance.GetValue(this.Attributes);
			}
			set
			{
				DecimalSeparatorInputProperty.Instance.SetValue(this.Attributes, value);
			}
		}
		/// <summary>
		/// Stored through this project's ImageRegionsDefinitionDataproviderProperty, while
		/// validation for ImageRegionSelector hands the value read here to the common definition's
		/// IsValidPropertyValue.
		/// </summary>
		[NodePropertyDefinition(Definition = typeof(PropertyDefinitions.ImageRegionsDefinitionDataproviderProperty))]
		public KBObjectReference ImageRegionsDefinitionDataprovider
		{
			get
			{
				return PropertyDefinitions.ImageRegionsDefinitionDataproviderProperty.Instance.GetValue(this.Attributes);
			}
			set
			{
				PropertyDefinitions.ImageRegionsDefinitionDataproviderProperty.Instance.SetValue(this.Attributes, value);
			}
		}
		[NodePropertyDefinition(Definition = typeof(ImageRegionsDefinitionDataproviderParametersProperty))]
		public ObjectParametersType ImageRegionsDefinitionDataproviderParameters
		{
			get
			{
				return ImageRegionsDefinitionDataproviderParametersProperty.Instance.GetValue(this.Attributes);
			}
			set
			{
				ImageRegionsDefinitionDataproviderParametersProperty.Instance.SetValue(this.Attributes, value);
			}
		}
		public bool EnableClearSelectionAction
		{
			get
			{
				return EnableClearSelectionActionProperty.Instance.GetValue(this.Attributes);
			}
			set
			{
				EnableClearSelectionActionProperty.Instance.SetValue(this.Attributes, value);
			}
		}
		public string ClearSelectionActionCaption
		{
			get
			{
				return ClearSelectionActionCaptionProperty.Instance.GetValue(this.Attributes);
			}
			set
			{
				ClearSelectionActionCaptionProperty.Instance.SetValue(this.Attributes, value);
			}
		}
		/// <summary>
		/// Editable only when the parent is a VariableNode or SDTVariableNode that is not Readonly;
		/// an AttributeNode parent and any other parent type both give false.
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
					return !(this.Parent as VariableNode).Readonly;
				}
				else if (this.Parent is SDTVariableNode)
				{
					return !(this.Parent as SDTVariableNode).Readonly;
				}
				return false;
			} 
		}
		/// <summary>
		/// Reports problems by adding errors to output rather than throwing, and returns false if
		/// any check failed. Most checks set isValid and carry on so all problems appear together;
		/// the three empty-property checks for StepperUserControl return false at once, so nothing
		/// after them runs, including the data provider checks.
		/// </summary>
		protected override bool InternalValidateData(OutputMessages output)
        {
            bool isValid = true;

            // The as cast leaves variableNode null for attribute and SDT variable parents, so the
            // collection check below applies only to VariableNode parents.
            var variableNode = this.Parent as VariableNode;
            if((variableNode != null && variableNode.IsCollection) && !Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.ControlTypeProperty.SupportsCollectionVariables(ControlType))
            {
                output.Add(new OutputError(string.Format(Messages.VariableControlTypeNotValidForCollection, this.Parent.InternalName, this.ControlType),
                    MessageLevel.Error, new FormDesignerPosition(this)));
                isValid = false;
            }

            // Only the control types listed as cases get extra rules; any other type passes
            // through the switch with no checks.
            switch (ControlType)
            {
                case LanviRaControlType_Enum.StepperUserControl:
                    // The stepper needs the root WebFormNode's generator to be ResponsiveDesign;
                    // each case below repeats this test with its own message.
                    if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.ResponsiveDesign)
                    {
                        output.Add(new OutputError(Messages.StepperOnlyAvailableInRWD, MessageLevel.Error,
                            new FormDesignerPosition(this)));
                        isValid = false;
                    }
                    // A stepper is rejected when the parent variable or SDT variable is Readonly;
                    // attribute parents are not rejected by this test.
                    if ((this.Parent is VariableNode && (this.Parent as VariableNode).Readonly) || (this.Parent is SDTVariableNode && (this.Parent as SDTVariableNode).Readonly))
                    {
                        output.Add(new OutputError(Messages.StepperCannotBeUsedInReadonlyAttributesOrVariables, MessageLevel.Error,
                            new FormDesignerPosition(this)));
                        isValid = false;
                    }
                    // The stepper user control must exist in the model under the fixed qualified
                    // name; a null lookup adds an error, but validation continues.
                    var stepperControl = Jalnora.Genexus.Common.Objects.UserControl.Get(this.Model, new QualifiedName("K2BT_Stepper"));
                    if (stepperControl == null)
                    {
                        output.Add(new OutputError(Messages.StepperUserControlNotFoundInKB, MessageLevel.Error,
                            new FormDesignerPosition(this)));
                        isValid = false;
                    }
                    // Step, min and max are checked in this order, and the first empty one ends
                    // validation, so at most one of these three messages appears; with step and
                    // max both empty, only the step error is reported.
                    if (string.IsNullOrEmpty(NumericControlTypeStep))
                    {
                        output.Add(new OutputError(Messages.StepPropertyCannotBeEmpty, MessageLevel.Error,
                            new FormDesignerPosition(this)));
                        return false;
                    }
                    if (string.IsNullOrEmpty(NumericControlTypeMinValue))
                    {
                        output.Add(new OutputError(Messages.MinValuePropertyCannotBeEmpty, MessageLevel.Error,
                            new FormDesignerPosition(this)));
                        return false;
                    }
                    if (string.IsNullOrEmpty(NumericControlTypeMaxValue))
                    {
                        output.Add(new OutputError(Messages.MaxValuePropertyCannotBeEmpty, MessageLevel.Error,
                            new FormDesignerPosition(this)));
                        return false;
                    }
                    break;
                // DynamicCombo and MultipleSelectionCombo share one set of rules through case
                // fall-through.
                case LanviRaControlType_Enum.DynamicCombo:
                case LanviRaControlType_Enum.MultipleSelectionCombo:
                    if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.ResponsiveDesign)
                    {
                        output.Add(new OutputError(Messages.DynamicComboLanviRaOnlySupportedInRWD, MessageLevel.Error,
                            new FormDesignerPosition(this)));
                        isValid = false;
                    }
                    // IsInsideParentType searches the ancestors, so the combo is rejected anywhere
                    // below a grid columns node or a free-style section node, not only as a direct
                    // child.
                    if (this.IsInsideParentType<GridColumnsNode>() || this.IsInsideParentType<FreeStyleSectionNode>())
                    {
                        output.Add(new OutputError(Messages.DynamicComboLanviRaNotSupportedInsideGrids, MessageLevel.Error,
                            new FormDesignerPosition(this)));
                        isValid = false;
                    }
                    // Turning on add item without choosing a component is an error; only the null
                    // test on NewItemComponent is made here, and its parameters are not checked.
                    if (this.EnableAddItem && NewItemComponent == null)
                    {
                        output.Add(new OutputError(Messages.NewItemComponentCannotBeEmpty,
                            MessageLevel.Error, new FormDesignerPosition(this)));
                        isValid = false;
                    }
                    break;
                // Suggest has the same three rules as the combos, with its own messages for the
                // generator and grid checks.
                case LanviRaControlType_Enum.Suggest:
                    if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.ResponsiveDesign)
                    {
                        output.Add(new OutputError(Messages.SuggestLanviRaOnlySupportedInRWD, MessageLevel.Error,
                            new FormDesignerPosition(this)));
                        isValid = false;
                    }
                    if (this.IsInsideParentType<GridColumnsNode>() || this.IsInsideParentType<FreeStyleSectionNode>())
                    {
                        output.Add(new OutputError(Messages.SuggestLanviRaNotSupportedInsideGrids, MessageLevel.Error,
                            new FormDesignerPosition(this)));
                        isValid = false;
                    }
                    if (this.EnableAddItem && NewItemComponent == null)
                    {
                        output.Add(new OutputError(Messages.NewItemComponentCannotBeEmpty,
                            MessageLevel.Error, new FormDesignerPosition(this)));
                        isValid = false;
                    }
                    break;
                case LanviRaControlType_Enum.Switch:
                    if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.ResponsiveDesign)
                    {
                        output.Add(new OutputError(Messages.SwitchOnlyAvailableInRWD, MessageLevel.Error,
                            new FormDesignerPosition(this)));
                        isValid = false;
                    }
                    break;
                case LanviRaControlType_Enum.ImageRegionSelector:
                    if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.ResponsiveDesign)
                    {
                        isValid = false;
                        output.Add(new OutputError(Messages.ImageRegionSelectorCanInlyBeUsedInRWD, MessageLevel.Error,
                                new FormDesignerPosition(this)));
                    }
                    // The property check is called first and then combined with && isValid, so its
                    // messages are always added even when the generator test already failed; with
                    // the operands swapped, short-circuiting would skip the call.
                    isValid = Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.ImageRegionsDefinitionDataproviderProperty.IsValidPropertyValue(this.Model, this.ImageRegionsDefinitionDataprovider, output, new FormDesignerPosition(this)) && isValid;
                    break;
            }

            // Data provider checks run only when the source is DataProvider and the control is
            // DynamicComboBox, DynamicListBox, DynamicCombo, MultipleSelectionCombo, or an Edit
            // whose InputType is Descriptions; a Suggest, or an Edit with any other InputType, is
            // not checked here.
            if (DataSourceFrom == ControlDataSourceFrom_Enum.DataProvider &&
                (ControlType == LanviRaControlType_Enum.DynamicComboBox || ControlType == LanviRaControlType_Enum.DynamicListBox
                || ControlType == LanviRaControlType_Enum.DynamicCombo || ControlType == LanviRaControlType_Enum.MultipleSelectionCombo
                || (ControlType == LanviRaControlType_Enum.Edit && InputType == InputType_Enum.Descriptions)))
            {
                if (DataProvider == null)
                {
                    isValid = false;
                    output.Add(new OutputError(Messages.DataProviderPropertyCannotBeEmpty, MessageLevel.Error, new FormDesignerPosition(this)));
                }
                else
                {
                    // dp is null when the reference cannot be resolved or is not a DataProvider.
                    // The null-conditional chain then leaves sdt null, so both cases give the
                    // output-SDT-not-found error, with a null name formatted into the message when
                    // dp is null.
                    DataProvider dp = DataProvider.GetKBObject(this.FormDesignerPart.Model) as DataProvider;
                    SDT sdt = dp?.GetPropertyValue<KBObjectReference>("OutputSDT")?.GetKBObject(dp.Model) as SDT;
                    if (sdt == null)
                    {
                        isValid = false;
                        output.Add(new OutputError(string.Format(Messages.DataProviderOutputSDTNotFound, dp?.Name), MessageLevel.Error, 
                            new FormDesignerPosition(this)));
                    }
                    else
                    {
                        // The items must form a collection one way or the other: OutputCollection
                        // false with a non-collection SDT root fails, while OutputCollection true
                        // with a plain SDT, or false with a collection SDT root, passes.
                        if (!dp.GetPropertyValue<bool>("OutputCollection") && !sdt.SDTStructure.Root.IsCollection)
                        {
                            output.Add(new OutputError(Messages.TheSDTReturnedByDataproviderMustBeCollection, MessageLevel.Error,
                                new FormDesignerPosition(this)));
                            isValid = false;
                        }

                        // Field-name checks are skipped only when the control is DynamicCombo or
                        // MultipleSelectionCombo and the output SDT has the specific name compared
                        // here; a DynamicComboBox using that same SDT is still checked, and so is
                        // a DynamicCombo with any other SDT.
                        if ((ControlType != LanviRaControlType_Enum.MultipleSelectionCombo && ControlType != LanviRaControlType_Enum.DynamicCombo)
                            || sdt.Name != "K2BT_ExtendedControlValues")
                        {
                            string dpItemValue = DataProviderItemValues;
                            if (string.IsNullOrEmpty(dpItemValue))
                            {
                                output.Add(new OutputError(Messages.ItemValueCannotBeEmptyIfDataSourceIsDataProvider, MessageLevel.Error,
                                    new FormDesignerPosition(this)));
                                isValid = false;
                            }
                            else if (!(sdt.SDTStructure.Root.Items.FirstOrDefault(i => i.Name.Equals(dpItemValue, StringComparison.InvariantCultureIgnoreCase)) is SDTItem))
                            {
                                output.Add(new OutputError(string.Format(Messages.FieldNotFoundInDataProvider, dpItemValue, dp.Name), MessageLevel.Error,
                                    new FormDesignerPosition(this)));
                                isValid = false;
                            }

                            string dpItemDescription = DataProviderItemDescriptions;
                            if (string.IsNullOrEmpty(dpItemDescription))
                            {
                                output.Add(new OutputError(Messages.ItemDescriptionCannotBeEmptyIfDataSourceIsDataProvider, MessageLevel.Error,
                                    new FormDesignerPosition(this)));
                                isValid = false;
                            }
                            else
                            {
                                // The description field must exist and must be CHARACTER, VARCHAR
                                // or LONGVARCHAR; a numeric field with the right name still fails,
                                // with the must-be-string message.
                                SDTItem descriptionItem = sdt.SDTStructure.Root.Items.FirstOrDefault(i => i.Name.Equals(dpItemDescription, StringComparison.InvariantCultureIgnoreCase)) as SDTItem;
                                if (descriptionItem == null)
                                {
                                    output.Add(new OutputError(string.Format(Messages.FieldNotFoundInDataProvider, dpItemDescription, dp.Name), MessageLevel.Error,
                                        new FormDesignerPosition(this)));
                                    isValid = false;
                                }
                                else if (descriptionItem.Type != eDBType.CHARACTER && descriptionItem.Type != eDBType.VARCHAR && descriptionItem.Type != eDBType.LONGVARCHAR)
                                {
                                    output.Add(new OutputError(string.Format(Messages.DataProviderItemDescriptionMustBeString, dpItemDescription), MessageLevel.Error,
                                        new FormDesignerPosition(this)));
                                    isValid = false;
                                }
                            }

                            // Each optional field is checked only when set, and each result is
                            // ANDed after the call, so every missing field gets its own message.
                            if (DataProviderItemImages != null && DataProviderItemImages.Length > 0)
                            {
                                isValid = ValidateThatSDTFieldExists(output, dp, sdt, DataProviderItemImages) && isValid;
                            }

                            if (DataProviderItemDetails != null && DataProviderItemDetails.Length > 0)
                            {
                                isValid = ValidateThatSDTFieldExists(output, dp, sdt, DataProviderItemDetails) && isValid;
                            }

                            if (DataProviderItemTrailingText != null && DataProviderItemTrailingText.Length > 0)
                            {
                                isValid = ValidateThatSDTFieldExists(output, dp, sdt, DataProviderItemTrailingText) && isValid;
                            }
                        }
                    }
                }
            }

            // True only if none of the checks above set isValid to false.
            return isValid;
        }

		/// <summary>
		/// Returns true for a null or empty fieldName and when a direct child of the SDT root
		/// matches case-insensitively; otherwise it adds a not-found error naming the field and the
		/// data provider, then returns false.
		/// </summary>
		private bool ValidateThatSDTFieldExists(OutputMessages output, DataProvider dp, SDT dataProviderSDT, string fieldName)
		{
			if (!string.IsNullOrEmpty(fieldName))
			{
				SDTItem fieldNode = dataProviderSDT.SDTStructure.Root.Items.FirstOrDefault(i => i.Name.Equals(fieldName, StringComparison.InvariantCultureIgnoreCase)) as SDTItem;
				if (fieldNode == null)
				{
					output.Add(new OutputError(string.Format(Messages.FieldNotFoundInDataProvider, fieldName, dp.Name), MessageLevel.Error,
							new FormDesignerPosition(this)));
					return false;
				}
			}
			return true;
		}

        /// <summary>
        /// Takes the type information from the parent. VariableNode and SDTVariableNode return
        /// their TypeInfo, an AttributeNode returns null while its Attribute is unset, and any
        /// other parent throws WebPanelDesignerException.
        /// </summary>
        public ITypedObject GetTypedObject()
        {
            if (this.Parent is VariableNode)
                return (this.Parent as VariableNode).TypeInfo;
            else if (this.Parent is AttributeNode)
            {
                if ((this.Parent as AttributeNode).Attribute == null)
                    return null;
                return (this.Parent as AttributeNode).TypeInfo;
            }
            else if (this.Parent is SDTVariableNode)
                return (this.Parent as SDTVariableNode).TypeInfo;
            else
                throw new WebPanelDesignerException(Messages.PELRETECUnableToGetTypeInformationControlInfo);
		}

		/// <summary>
		/// True only for DynamicCombo, Suggest or MultipleSelectionCombo with EnableAddItem set;
		/// the flag on any other control type gives false.
		/// </summary>
		public bool HasAddItemEnabled()
		{
			if ((this.ControlType == LanviRaControlType_Enum.DynamicCombo || this.ControlType == LanviRaControlType_Enum.Suggest || this.ControlType == LanviRaControlType_Enum.MultipleSelectionCombo) &&
				this.EnableAddItem)
				return true;
			return false;
		}
		/// <summary>
		/// Fixed help page identifier for this node type.
		/// </summary>
		public override int GetHelpPageId()
		{
			return 20028;
		}
        /// <summary>
        /// Explicit interface implementation, so callers holding IControlInfoProperties get the
        /// same model this node uses for its lookups during validation.
        /// </summary>
        KBModel IControlInfoProperties.Model
        {
            get
            {
                return (this.Model);
            }
        }
    }
}
