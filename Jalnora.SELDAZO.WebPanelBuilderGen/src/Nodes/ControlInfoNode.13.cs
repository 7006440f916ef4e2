/*
 * Holds and checks the control settings of a web form designer node whose parent is a variable,
 * attribute or SDT variable node. Every property in the Properties region keeps no field of its
 * own: it reads or writes one value in the node's Attributes store through a singleton property
 * definition, so the stored values live wherever Attributes keeps them. InternalValidateData
 * weighs ControlType against the form's generator, the parent node, the node's place in the tree
 * and the data-source settings, adding one error per problem to the output and returning whether
 * all checks passed. ValidateThatSDTFieldExists helps it match optional field names against a data
 * provider's output SDT. GetTypedObject and FieldIsEditable take type information and editability
 * from the parent node, and InternalCaption turns ControlType into a display text.
 */
using System;
using System.Linq;
using Artech.Common.Diagnostics;
using Artech.Common.Helpers.Structure;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Objects.Attributes;
using Artech.Genexus.Common.Objects.UserControls;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.ControlInfoHelpers;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions;
using Artech.Architecture.Common.Objects;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    /// <summary>
    /// Registers the node kind "ControlInfo" with an icon from the Icons resources, hides the
    /// internal name and takes both the tree image and the caption from the ControlType property,
    /// so changing ControlType changes how the node shows in the designer.
    /// </summary>
    [NodeDefinition("ControlInfo",
                    false,
                    "LanviRa.Resources.Icons, ControlInfo",
                    typeof(Icons),
                    InternalNameVisible = false, ImageProperties = "ControlType", CaptionProperties = "ControlType")]
    public class ControlInfoNode : BaseDesignerNode,IGetTypedObject, IControlInfoProperties
    {
        /// <summary>
        /// Worked out again on every read from the current ControlType, so the caption follows the
        /// control type without being stored separately.
        /// </summary>
        public override string InternalCaption
        {
            get { return Common.PropertyDefinitions.ControlInfo.ControlTypeProperty.GetControlTypeDescription(ControlType); }
        }

        #region Properties

        /// <summary>
        /// Most checks in InternalValidateData are chosen by this value, and it also feeds
        /// InternalCaption and HasAddItemEnabled, so adding a new control type means revisiting
        /// those branches.
        /// </summary>
        public LanviRaControlType_Enum ControlType
        {
            get { return WebPanelBuilderGen.PropertyDefinitions.ControlTypeProperty.Instance.GetValue(Attributes); }
            set { WebPanelBuilderGen.PropertyDefinitions.ControlTypeProperty.Instance.SetValue(Attributes, value); }
        }
        /// <summary>
        /// Like the other properties in this region, the getter and setter go straight to the
        /// property definition's singleton, which keeps the value in Attributes; nothing here
        /// clamps or checks the number.
        /// </summary>
        public int MaxSelectionSize{
            get { return ControlInfoCollectionMaxSelectionSizeProperty.Instance.GetValue(Attributes); }
            set { ControlInfoCollectionMaxSelectionSizeProperty.Instance.SetValue(Attributes, value); }
        }

        public Jalnora.Genexus.Common.Properties.ATT.Suggest_Enum Suggest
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
        /// Only matters to validation for the Edit control type: an Edit whose InputType is
        /// Descriptions is treated like the list controls and must have a valid data provider when
        /// DataSourceFrom is Datasource.
        /// </summary>
        public Jalnora.Genexus.Common.Properties.ATT.InputType_Enum InputType
        {
            get { return InputTypeProperty.Instance.GetValue(Attributes); }
            set { InputTypeProperty.Instance.SetValue(Attributes, value); }
        }
        /// <summary>
        /// When this is Datasource and ControlType is ComboBox, ListBox, DynamicCombobox,
        /// MultiSelection, or Edit with Descriptions input, InternalValidateData requires
        /// DataProvider to resolve to a data provider with a usable output SDT.
        /// </summary>
        public ControlDataSourceFrom_Enum DataSourceFrom
        {
            get { return DatasourceFromProperty.Instance.GetValue(Attributes); }
            set { DatasourceFromProperty.Instance.SetValue(Attributes, value); }
        }

        /// <summary>
        /// Held as a reference, not as the object, so InternalValidateData resolves it against the
        /// form's model each time; a reference that is null or resolves to some other kind of
        /// object is reported as an empty data provider.
        /// </summary>
        [NodePropertyDefinition(Definition = typeof(DatasourceDataProviderProperty))]
        public KBObjectReference DataProvider
        {
            get { return DatasourceDataProviderProperty.Instance.GetValue(Attributes); }
            set { DatasourceDataProviderProperty.Instance.SetValue(Attributes, value); }
        }

        [NodePropertyDefinition(Definition = typeof(DatasourceDataproviderParametersProperty))]
        public Jalnora.Genexus.Common.CustomTypes.ObjectParametersType Parameters
        {
            get { return DatasourceDataproviderParametersProperty.Instance.GetValue(Attributes); }
            set { DatasourceDataproviderParametersProperty.Instance.SetValue(Attributes, value); }
        }

        /// <summary>
        /// The BasedOnReference item properties in this group are stored and returned as given;
        /// InternalValidateData does not look at any of them.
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
        /// Names a field of the data provider's output SDT that supplies the item values;
        /// validation matches it against the SDT's root items ignoring case, and requires it
        /// whenever the data-provider field checks run.
        /// </summary>
        public string DataProviderItemValues
        {
            get { return DataProviderItemValuesProperty.Instance.GetValue(Attributes); }
            set { DataProviderItemValuesProperty.Instance.SetValue(Attributes, value); }
        }

        /// <summary>
        /// Required like DataProviderItemValues, and the matched SDT field must also be of a
        /// character, varchar or long varchar type.
        /// </summary>
        [NodePropertyDefinition(Definition = typeof(DataProviderItemDescriptionsProperty))]
        public string DataProviderItemDescriptions
        {
            get { return DataProviderItemDescriptionsProperty.Instance.GetValue(Attributes); }
            set { DataProviderItemDescriptionsProperty.Instance.SetValue(Attributes, value); }
        }
        /// <summary>
        /// This one and the details and trailing-text names that follow are optional: an empty
        /// value passes, and a non-empty value must name an item of the output SDT's root.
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
        public bool SortDescriptions
        {
            get { return SortDescriptionsProperty.Instance.GetValue(Attributes); }
            set { SortDescriptionsProperty.Instance.SetValue(Attributes, value); }
        }
        public Jalnora.Genexus.Common.Properties.ATT.FilterOperator_Enum FilterOperator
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

        /// <summary>
        /// The properties declared with a fully qualified Common definition use the definition
        /// classes of the shared library rather than this project's definitions of the same area,
        /// and store their values in the same Attributes store.
        /// </summary>
        [NodePropertyDefinition(Definition = typeof(Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.ControlTitleProperty))]
        public string ControlTitle
        {
            get { return Common.PropertyDefinitions.ControlInfo.ControlTitleProperty.Instance.GetValue(Attributes); }
            set { Common.PropertyDefinitions.ControlInfo.ControlTitleProperty.Instance.SetValue(Attributes, value); }
        }

        [NodePropertyDefinition(Definition = typeof(Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.SwitchCheckedValueProperty))]
        public string SwitchCheckedValue
        {
            get { return Common.PropertyDefinitions.ControlInfo.SwitchCheckedValueProperty.Instance.GetValue(Attributes); }
            set { Common.PropertyDefinitions.ControlInfo.SwitchCheckedValueProperty.Instance.SetValue(Attributes, value); }
        }

        [NodePropertyDefinition(Definition = typeof(Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.SwitchUncheckedValueProperty))]
        public string SwitchUncheckedValue
        {
            get { return Common.PropertyDefinitions.ControlInfo.SwitchUncheckedValueProperty.Instance.GetValue(Attributes); }
            set { Common.PropertyDefinitions.ControlInfo.SwitchUncheckedValueProperty.Instance.SetValue(Attributes, value); }
        }

        [NodePropertyDefinition(Definition = typeof(Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.CheckedValueProperty))]
        public string CheckedValue
        {
            get { return Common.PropertyDefinitions.ControlInfo.CheckedValueProperty.Instance.GetValue(Attributes); }
            set { Common.PropertyDefinitions.ControlInfo.CheckedValueProperty.Instance.SetValue(Attributes, value); }
        }

        [NodePropertyDefinition(Definition = typeof(Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.UncheckValueProperty))]
        public string UncheckValue
        {
            get { return Common.PropertyDefinitions.ControlInfo.UncheckValueProperty.Instance.GetValue(Attributes); }
            set { Common.PropertyDefinitions.ControlInfo.UncheckValueProperty.Instance.SetValue(Attributes, value); }
        }

        [NodePropertyDefinition(Definition = typeof(Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.RadioDirectionProperty))]
        public Jalnora.Genexus.Common.Properties.ATT.RadioDirection_Enum RadioDirection
        {
            get { return Common.PropertyDefinitions.ControlInfo.RadioDirectionProperty.Instance.GetValue(Attributes); }
            set { Common.PropertyDefinitions.ControlInfo.RadioDirectionProperty.Instance.SetValue(Attributes, value); }
        }

        /// <summary>
        /// Both this project and the Common library define a ConditionsProperty, so the prefix
        /// picks this project's definition.
        /// </summary>
        public Jalnora.SELDAZO.Common.Types.ConditionType Conditions
        {
            get { return WebPanelBuilderGen.PropertyDefinitions.ConditionsProperty.Instance.GetValue(Attributes); }
            set { WebPanelBuilderGen.PropertyDefinitions.ConditionsProperty.Instance.SetValue(Attributes, value); }
        }
        [NodePropertyDefinition(Definition = typeof(InstantiatedAttributesProperty))]
        public Jalnora.Genexus.Common.CustomTypes.ParseAttributesList InstantiatedAttributes
        {
            get { return InstantiatedAttributesProperty.Instance.GetValue(Attributes); }
            set { InstantiatedAttributesProperty.Instance.SetValue(Attributes, value); }
        }

        public Jalnora.Genexus.Common.CustomTypes.CT_GXTXVAL_type Values
        {
            get { return ControlInfoValuesProperty.Instance.GetValue(Attributes); }
            set { ControlInfoValuesProperty.Instance.SetValue(Attributes, value); }
        }

        /// <summary>
        /// The numeric settings are kept as strings; for a Stepper, validation only checks that
        /// step, minimum and maximum are not null or empty, and does not parse them as numbers.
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
        /// For DynamicCombobox, MultiSelection and ComboBoxWithSuggest, turning this on makes
        /// NewItemComponent required during validation; HasAddItemEnabled reports it only for those
        /// three types.
        /// </summary>
        [NodePropertyDefinition(Definition = typeof(EnableAddItemProperty))]
        public bool EnableAddItem
        {
            get { return EnableAddItemProperty.Instance.GetValue(Attributes); }
            set { EnableAddItemProperty.Instance.SetValue(Attributes, value); }
        }

        [NodePropertyDefinition(Definition = typeof(AddItemCaptionProperty))]
        public string AddItemCaption
        {
            get { return AddItemCaptionProperty.Instance.GetValue(Attributes); }
            set { AddItemCaptionProperty.Instance.SetValue(Attributes, value); }
        }

        [NodePropertyDefinition(Definition = typeof(NewItemComponentProperty))]
        public KBObjectReference NewItemComponent
        {
            get { return NewItemComponentProperty.Instance.GetValue(Attributes); }
            set { NewItemComponentProperty.Instance.SetValue(Attributes, value); }
        }

        [NodePropertyDefinition(Definition = typeof(NewItemComponentParametersProperty))]
        public Jalnora.Genexus.Common.CustomTypes.ObjectParametersType NewItemParameters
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
        /// Checked by the Common property definition's IsValidPropertyValue when ControlType is
        /// ImageRegionSelector, which writes its own messages to the output.
        /// </summary>
        [NodePropertyDefinition(Definition = typeof(ImageRegionsDefinitionDataproviderProperty))]
        public KBObjectReference ImageRegionsDefinitionDataprovider
        {
            get { return ImageRegionsDefinitionDataproviderProperty.Instance.GetValue(Attributes); }
            set { ImageRegionsDefinitionDataproviderProperty.Instance.SetValue(Attributes, value); }
        }

        [NodePropertyDefinition(Definition = typeof(ImageRegionsDefinitionDataproviderParametersProperty))]
        public Jalnora.Genexus.Common.CustomTypes.ObjectParametersType ImageRegionsDefinitionDataproviderParameters
        {
            get { return ImageRegionsDefinitionDataproviderParametersProperty.Instance.GetValue(Attributes); }
            set { ImageRegionsDefinitionDataproviderParametersProperty.Instance.SetValue(Attributes, value); }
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

        #endregion

        /// <summary>
        /// True only when the parent is a VariableNode or SDTVariableNode that is not read-only; an
        /// AttributeNode parent, any other parent, or no parent at all gives false.
        /// </summary>
        public bool FieldIsEditable
        {
            get
            {
                var node = Parent;
                // Filters out every other parent type first, including a null parent, before the
                // casts below run.
                if (!(node is VariableNode || node is AttributeNode || node is SDTVariableNode)) return false;
                // Attribute parents are never editable here, whatever their own settings.
                if (node is AttributeNode) return false;
                if (node is VariableNode) return !((VariableNode)node).Readonly;
                if (node is SDTVariableNode) return !((SDTVariableNode)node).Readonly;
                return false;
            }
        }

        /// <summary>
        /// Validate the data of a node. This function should check required fields, invalid values etc.
        /// </summary>
        /// <param name="output">Warning or error messages must be stored in this parameter</param>
        /// <returns>True if the data is valid, false if it is not.</returns>
        protected override bool InternalValidateData(OutputMessages output)
        {
            // Collects the result: most failed checks add an error and set this to false but keep
            // going, so one run can report several problems; the Stepper checks on empty step,
            // minimum and maximum are the cases that return at once instead.
            bool valid = true;

            // Only a VariableNode parent is checked for collections; SDT variable and attribute
            // parents skip this test.
            var variableNode = Parent as VariableNode;
            if (variableNode != null && variableNode.IsCollection)
            {
                // The Common control type definition decides which control types can show a
                // collection variable; the message carries the variable's internal name and the
                // control type.
                if (!Common.PropertyDefinitions.ControlInfo.ControlTypeProperty.SupportsCollectionVariables(ControlType))
                {
                    output.Add(new OutputError(string.Format(Messages.VariableControlTypeNotValidForCollection, variableNode.InternalName, ControlType), MessageLevel.Error,
                            new FormDesignerPosition(this)));
                    valid = false;
                }
            }

            // Stepper checks run in this order: generator, read-only parent, the user control in
            // the model, then the three numeric settings.
            if (ControlType == LanviRaControlType_Enum.Stepper)
            {
                // The root element of the form designer part is cast to WebFormNode to read which
                // generator the form uses; only the Rwd generator allows a Stepper.
                if (((this.FormDesignerPart.RootElement as WebFormNode)).WebFormGenerator != WebFormGenerators_Enum.Rwd)
                {
                    output.Add(new OutputError(Messages.StepperOnlyAvailableInRWD, MessageLevel.Error,
                        new FormDesignerPosition(this)));
                    valid = false;
                }
                // Read-only is tested on variable and SDT variable parents only; an attribute
                // parent does not trigger this message.
                if ((Parent is VariableNode && ((VariableNode)Parent).Readonly) ||
                    (Parent is SDTVariableNode && ((SDTVariableNode)Parent).Readonly))
                {
                    output.Add(new OutputError(Messages.StepperCannotBeUsedInReadonlyAttributesOrVariables, MessageLevel.Error,
                        new FormDesignerPosition(this)));
                    valid = false;
                }
                // Looks up a user control by the qualified name "K2BT_Stepper" in the current
                // model; a null result means the knowledge base lacks it, which is reported but
                // does not stop the remaining checks.
                var userControl = UserControl.Get(Model, new QualifiedName("K2BT_Stepper"));
                if (userControl == null)
                {
                    output.Add(new OutputError(Messages.StepperUserControlNotFoundInKB, MessageLevel.Error,
                        new FormDesignerPosition(this)));
                    valid = false;                    
                }
                // From here an empty setting returns false at once, so the errors already added
                // stay in the output but no later check runs; for example, with step and minimum
                // both empty, only the step message is added and the data-source and image checks
                // are not reached.
                if (string.IsNullOrEmpty(this.NumericControlTypeStep))
                {
                    output.Add(new OutputError(Messages.StepPropertyCannotBeEmpty, MessageLevel.Error,
                        new FormDesignerPosition(this)));
                    return false;
                }
                if (string.IsNullOrEmpty(this.NumericControlTypeMinValue))
                {
                    output.Add(new OutputError(Messages.MinValuePropertyCannotBeEmpty, MessageLevel.Error,
                        new FormDesignerPosition(this)));
                    return false;
                }
                if (string.IsNullOrEmpty(this.NumericControlTypeMaxValue))
                {
                    output.Add(new OutputError(Messages.MaxValuePropertyCannotBeEmpty, MessageLevel.Error,
                        new FormDesignerPosition(this)));
                    return false;
                }
            }

            // DynamicCombobox and MultiSelection share the same three rules: Rwd generator only,
            // not placed under grid columns or a free style section, and a new item component when
            // adding items is enabled.
            if (ControlType == LanviRaControlType_Enum.DynamicCombobox || ControlType == LanviRaControlType_Enum.MultiSelection)
            {
                if (((this.FormDesignerPart.RootElement as WebFormNode)).WebFormGenerator != WebFormGenerators_Enum.Rwd)
                {
                    output.Add(new OutputError(Messages.DynamicComboLanviRaOnlySupportedInRWD,
                        MessageLevel.Error,
                        new FormDesignerPosition(this)));
                    valid = false;
                }

                // IsInsideParentType checks the node's ancestors, so the control is rejected
                // anywhere beneath those containers, not only as their direct child.
                if (this.IsInsideParentType<GridColumnsNode>() || this.IsInsideParentType<FreeStyleSectionNode>())
                {
                    output.Add(new OutputError(Messages.DynamicComboLanviRaNotSupportedInsideGrids,
                        MessageLevel.Error,
                        new FormDesignerPosition(this)));
                    valid = false;
                }

                // A null NewItemComponent is only an error while EnableAddItem is true; with
                // adding turned off the component may stay empty.
                if (EnableAddItem && NewItemComponent == null)
                {
                    output.Add(new OutputError(Messages.NewItemComponentCannotBeEmpty, MessageLevel.Error, new FormDesignerPosition(this)));
                    valid = false;
                }
            }

            // ComboBoxWithSuggest repeats the DynamicCombobox rules but with its own messages for
            // the generator and the grid placement.
            if (ControlType == LanviRaControlType_Enum.ComboBoxWithSuggest)
            {
                if (((this.FormDesignerPart.RootElement as WebFormNode)).WebFormGenerator != WebFormGenerators_Enum.Rwd)
                {
                    output.Add(new OutputError(Messages.SuggestLanviRaOnlySupportedInRWD,
                            MessageLevel.Error,
                            new FormDesignerPosition(this)));
                    valid = false;
                }

                if (this.IsInsideParentType<GridColumnsNode>() || this.IsInsideParentType<FreeStyleSectionNode>())
                {
                    output.Add(new OutputError(Messages.SuggestLanviRaNotSupportedInsideGrids,
                            MessageLevel.Error,
                            new FormDesignerPosition(this)));
                    valid = false;
                }

                if (EnableAddItem && NewItemComponent == null)
                {
                    output.Add(new OutputError(Messages.NewItemComponentCannotBeEmpty, MessageLevel.Error, new FormDesignerPosition(this)));
                    valid = false;
                }
            }

            // A Switch needs only the Rwd generator; its on and off values are not checked here.
            if (ControlType == LanviRaControlType_Enum.Switch)
            {
                if (((this.FormDesignerPart.RootElement as WebFormNode)).WebFormGenerator != WebFormGenerators_Enum.Rwd)
                {
                    output.Add(new OutputError(Messages.SwitchOnlyAvailableInRWD,
                        MessageLevel.Error,
                        new FormDesignerPosition(this)));
                    valid = false;
                }
            }

            // Example: an Edit control with InputType Descriptions and DataSourceFrom Datasource
            // enters this block, while an Edit with any other input type skips it even if the data
            // source is set.
            if (DataSourceFrom == ControlDataSourceFrom_Enum.Datasource &&
                (ControlType == LanviRaControlType_Enum.ComboBox ||
                 ControlType == LanviRaControlType_Enum.ListBox ||
                 ControlType == LanviRaControlType_Enum.DynamicCombobox ||
                 ControlType == LanviRaControlType_Enum.MultiSelection ||
                 (ControlType == LanviRaControlType_Enum.Edit && InputType == Jalnora.Genexus.Common.Properties.ATT.InputType_Enum.Descriptions)))
            {
                // Covers both a missing reference and one that resolves to another kind of object
                // with a single message, so the else branch only runs with a real data provider.
                if (DataProvider == null || !(DataProvider.GetKBObject(this.FormDesignerPart.Model) is Jalnora.Genexus.Common.Objects.DataProvider))
                {
                    output.Add(new OutputError(Messages.DataProviderPropertyCannotBeEmpty, MessageLevel.Error, new FormDesignerPosition(this)));
                    valid = false;
                }
                else
                {
                    // DataProvider is a reference, so it is resolved against the current model.
                    // The check above ensures that the referenced object resolves to a
                    // DataProvider before the lines below run.
                    var dp = DataProvider.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.DataProvider;
                    // The output SDT is read from the data provider's "OutputSDT" property as a
                    // reference and resolved against the data provider's own model.
                    var outputSDTReference = dp.GetPropertyValue<KBObjectReference>("OutputSDT");
                    // A null reference or one that is not an SDT both leave dataProviderSDT null
                    // and produce the same output-not-found message.
                    var dataProviderSDT = outputSDTReference == null ? null : outputSDTReference.GetKBObject(dp.Model) as SDT;
                    if (dataProviderSDT == null)
                    {
                        output.Add(new OutputError(string.Format(Messages.DataProviderOutputSDTNotFound, dp.Name), MessageLevel.Error,
                            new FormDesignerPosition(this)));
                        valid = false;
                    }
                    else
                    {
                        // The items must form a collection one way or another: either the data
                        // provider's "OutputCollection" property is set or the SDT's root level is
                        // itself a collection; the error appears only when neither holds.
                        if (!dp.GetPropertyValue<bool>("OutputCollection") && !dataProviderSDT.SDTStructure.Root.IsCollection)
                        {
                            output.Add(new OutputError(Messages.TheSDTReturnedByDataproviderMustBeCollection, MessageLevel.Error,
                                new FormDesignerPosition(this)));
                            valid = false;
                        }

                        // Field checks run for every other control type, but for MultiSelection
                        // and DynamicCombobox only when the output SDT is named
                        // "K2BT_ExtendedControlValues"; for example, a MultiSelection bound to any
                        // other SDT skips all field-name checks.
                        if ((ControlType != LanviRaControlType_Enum.MultiSelection && ControlType != LanviRaControlType_Enum.DynamicCombobox) ||
                            dataProviderSDT.Name == "K2BT_ExtendedControlValues")
                        {
                            // Field names are matched against the root items of the output SDT
                            // ignoring case, and the match must be an SDTItem; FirstOrDefault
                            // returns null when nothing matches, which also fails the type test.
                            var dpItemValue = DataProviderItemValues;
                            if (string.IsNullOrEmpty(dpItemValue))
                            {
                                output.Add(new OutputError(Messages.ItemValueCannotBeEmptyIfDataSourceIsDataProvider, MessageLevel.Error,
                                    new FormDesignerPosition(this)));
                                valid = false;
                            }
                            else if (!(dataProviderSDT.SDTStructure.Root.Items.FirstOrDefault(i => i.Name.Equals(dpItemValue, StringComparison.InvariantCultureIgnoreCase)) is SDTItem))
                            {
                                output.Add(new OutputError(string.Format(Messages.FieldNotFoundInDataProvider, dpItemValue, dp.Name), MessageLevel.Error,
                                    new FormDesignerPosition(this)));
                                valid = false;
                            }

                            // The description field is checked in two steps: it must be named, and
                            // the named item must exist with a string type.
                            var dpItemDescription = DataProviderItemDescriptions;
                            if (string.IsNullOrEmpty(dpItemDescription))
                            {
                                output.Add(new OutputError(Messages.ItemDescriptionCannotBeEmptyIfDataSourceIsDataProvider, MessageLevel.Error,
                                    new FormDesignerPosition(this)));
                                valid = false;
                            }
                            else
                            {
                                // Example: a description field of a numeric type exists and is
                                // found, but falls through to the string-type message because only
                                // CHARACTER, VARCHAR and LONGVARCHAR pass.
                                var descriptionItem = dataProviderSDT.SDTStructure.Root.Items.FirstOrDefault(i => i.Name.Equals(dpItemDescription, StringComparison.InvariantCultureIgnoreCase)) as SDTItem;
                                if (descriptionItem == null)
                                {
                                    output.Add(new OutputError(string.Format(Messages.FieldNotFoundInDataProvider, dpItemDescription, dp.Name), MessageLevel.Error,
                                        new FormDesignerPosition(this)));
                                    valid = false;
                                }
                                else if (descriptionItem.Type != eDBType.CHARACTER &&
                                         descriptionItem.Type != eDBType.VARCHAR &&
                                         descriptionItem.Type != eDBType.LONGVARCHAR)
                                {
                                    output.Add(new OutputError(string.Format(Messages.DataProviderItemDescriptionMustBeString, dpItemDescription), MessageLevel.Error,
                                        new FormDesignerPosition(this)));
                                    valid = false;
                                }
                            }

                            // The helper is called before "&& valid" so that it still runs and
                            // adds its message when valid is already false; writing "valid && ..."
                            // would skip it after any earlier failure.
                            valid = ValidateThatSDTFieldExists(output, dp, dataProviderSDT, DataProviderItemImages) && valid;
                            valid = ValidateThatSDTFieldExists(output, dp, dataProviderSDT, DataProviderItemDetails) && valid;
                            valid = ValidateThatSDTFieldExists(output, dp, dataProviderSDT, DataProviderItemTrailingText) && valid;
                        }
                    }
                }
            }

            // Both the generator test and the data provider test run even if the first fails, so
            // both messages can appear together.
            if (ControlType == LanviRaControlType_Enum.ImageRegionSelector)
            {
                if (((this.FormDesignerPart.RootElement as WebFormNode)).WebFormGenerator != WebFormGenerators_Enum.Rwd)
                {
                    valid = false;
                    output.Add(new OutputError(Messages.ImageRegionSelectorCanInlyBeUsedInRWD,
                        MessageLevel.Error,
                        new FormDesignerPosition(this)));
                }

                // The shared definition checks the image regions data provider against the model
                // and adds its own errors at this node's position; the result is combined with "&&
                // valid" so it is always evaluated.
                valid = Common.PropertyDefinitions.ControlInfo.ImageRegionsDefinitionDataproviderProperty
                    .IsValidPropertyValue(
                    this.Model,
                    this.ImageRegionsDefinitionDataprovider,
                    output,
                    new FormDesignerPosition(this)) && valid;
            }

            // True only if every check that ran passed.
            return valid;
        }

        /// <summary>
        /// Returns true for a null or empty field name, since these fields are optional; otherwise
        /// the name must match a root item of the SDT ignoring case, and a failure adds one error
        /// naming the field and the data provider.
        /// </summary>
        private bool ValidateThatSDTFieldExists(OutputMessages output, Jalnora.Genexus.Common.Objects.DataProvider dp, SDT dataProviderSDT, string fieldName) {
            if (!string.IsNullOrEmpty(fieldName))
            {
                // A match that exists but is not an SDTItem fails the test just like no match at
                // all.
                if (!(dataProviderSDT.SDTStructure.Root.Items
                        .FirstOrDefault(i => i.Name.Equals(fieldName, StringComparison.InvariantCultureIgnoreCase)) is SDTItem))
                {
                    output.Add(new OutputError(string.Format(Messages.FieldNotFoundInDataProvider, fieldName, dp.Name), MessageLevel.Error,
                        new FormDesignerPosition(this)));
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Gives the type information of the parent that the control displays; the parent kinds are
        /// tried in the same order as in FieldIsEditable.
        /// </summary>
        public Jalnora.Genexus.Common.ITypedObject GetTypedObject()
        {
            if (Parent is VariableNode)
            {
                return ((VariableNode)Parent).TypeInfo;
            }
            else if (Parent is AttributeNode)
            {
                // An AttributeNode with no attribute set returns null rather than throwing, so
                // callers must allow for a null result.
                if (((AttributeNode)Parent).Attribute != null)
                    return ((AttributeNode)Parent).TypeInfo;
                return null;
            }
            else if (Parent is SDTVariableNode)
            {
                return ((SDTVariableNode)Parent).TypeInfo;
            }
            // Any other parent, including no parent, is treated as an error in the designer tree
            // and raises the designer exception.
            throw new WebPanelDesignerException(Messages.PELRETECUnableToGetTypeInformationControlInfo);
        }

        /// <summary>
        /// EnableAddItem counts only for the three control types that offer adding items; for any
        /// other type this returns false even if the stored flag is true.
        /// </summary>
        public bool HasAddItemEnabled()
        {
            if (ControlType == LanviRaControlType_Enum.DynamicCombobox || ControlType == LanviRaControlType_Enum.ComboBoxWithSuggest || ControlType == LanviRaControlType_Enum.MultiSelection)
            {
                return EnableAddItem;
            }
            return false;
        }

        /// <summary>
        /// Returns a fixed help page id for this node kind.
        /// </summary>
        public override int GetHelpPageId()
        {
            return 20028;
        }

        /// <summary>
        /// Implemented explicitly so the interface's Model member returns the node's own Model
        /// without adding a second public Model member to the class.
        /// </summary>
        Jalnora.Architecture.Common.Objects.KBModel IControlInfoProperties.Model
        {
            get { return this.Model; }
        }
    }
}
