/*
 * Defines the designer node that holds a form field's control settings: which control renders the
 * field and the options for that control. Each settable property reads and writes its value
 * through a singleton property definition against the node's Attributes bag, so the node keeps no
 * state of its own. The parent node (a variable, SDT variable or attribute) supplies editability
 * and type information. InternalValidateData checks the settings against the form's generator, the
 * node's place in the tree, the knowledge base and, when items come from a data provider, that
 * provider's output SDT. It adds one error for each rule that fails.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Diagnostics;
using Artech.Common.Helpers.Structure;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Properties.ATT;
using Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions;
using LanviRa.Resources;
using LanviRa.Utils;
using System;
using System.Linq;
using Jalnora.SELDAZO.Common.ControlInfoHelpers;
using ControlTypeProperty = Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions.ControlTypeProperty;
using ImageRegionsDefinitionDataproviderProperty = Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions.ImageRegionsDefinitionDataproviderProperty;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes {
    /// <summary>
    /// Registers the node with the designer. Both its caption and its image come from the
    /// ControlType property, and the internal name is hidden.
    /// </summary>
    [NodeDefinition("ControlInfo", false, "LanviRa.Resources.Icons, ControlInfo", typeof(Icons), InternalNameVisible = false, ImageProperties = "ControlType", CaptionProperties = "ControlType")]
    public class ControlInfoNode : BaseDesignerNode, IGetTypedObject, IControlInfoProperties {

        /// <summary>
        /// The caption is the description of the current control type, so it follows every change
        /// to ControlType.
        /// </summary>
        public override string InternalCaption {
            get { return Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.ControlTypeProperty.GetControlTypeDescription(this.ControlType); }
        }

        /// <summary>
        /// The control type drives every type-specific rule in InternalValidateData and
        /// HasAddItemEnabled. Like the other settings it lives only in Attributes, so each get
        /// reads the bag again and each set writes to it.
        /// </summary>
        public Jalnora.SELDAZO.Common.Types.LanviRaControlType_Enum ControlType { get { return ControlTypeProperty.Instance.GetValue(this.Attributes); } set { ControlTypeProperty.Instance.SetValue(this.Attributes, value); } }
        public int MaxSelectionSize { get { return ControlInfoCollectionMaxSelectionSizeProperty.Instance.GetValue(this.Attributes); } set { ControlInfoCollectionMaxSelectionSizeProperty.Instance.SetValue(this.Attributes, value); } }
        public Suggest_Enum Suggest { get { return SuggestProperty.Instance.GetValue(this.Attributes); } set { SuggestProperty.Instance.SetValue(this.Attributes, value); } }

        /// <summary>
        /// The attribute ties this property to its definition type. Properties without it are still
        /// stored the same way, through their definition singleton.
        /// </summary>
        [NodePropertyDefinition(Definition = typeof(NotifyContextChangeProperty))]
        public bool NotifyContextChange { get { return NotifyContextChangeProperty.Instance.GetValue(this.Attributes); } set { NotifyContextChangeProperty.Instance.SetValue(this.Attributes, value); } }

        public InputType_Enum InputType { get { return InputTypeProperty.Instance.GetValue(this.Attributes); } set { InputTypeProperty.Instance.SetValue(this.Attributes, value); } }


        //Data provider new props
        public ControlDataSourceFrom_Enum DataSourceFrom { get { return DatasourceFromProperty.Instance.GetValue(this.Attributes); } set { DatasourceFromProperty.Instance.SetValue(this.Attributes, value); } }

        /// <summary>
        /// Reference to the data provider that feeds the items when DataSourceFrom is DataProvider.
        /// InternalValidateData resolves it and checks its output SDT.
        /// </summary>
        [NodePropertyDefinition(Definition = typeof(DatasourceDataProviderProperty))]
        public KBObjectReference DataProvider { get { return DatasourceDataProviderProperty.Instance.GetValue(this.Attributes); } set { DatasourceDataProviderProperty.Instance.SetValue(this.Attributes, value); } }

        [NodePropertyDefinition(Definition = typeof(DatasourceDataproviderParametersProperty))]
        public ObjectParametersType Parameters { get { return DatasourceDataproviderParametersProperty.Instance.GetValue(this.Attributes); } set { DatasourceDataproviderParametersProperty.Instance.SetValue(this.Attributes, value); } }


        /// <summary>
        /// Item sources for the non-data-provider case. InternalValidateData does not read them.
        /// </summary>
        public BasedOnReference ItemValues { get { return ItemValuesProperty.Instance.GetValue(this.Attributes); } set { ItemValuesProperty.Instance.SetValue(this.Attributes, value); } }

        [NodePropertyDefinition(Definition = typeof(ItemDescriptionsProperty))]
        public BasedOnReference ItemDescriptions { get { return ItemDescriptionsProperty.Instance.GetValue(this.Attributes); } set { ItemDescriptionsProperty.Instance.SetValue(this.Attributes, value); } }

        [NodePropertyDefinition(Definition = typeof(ItemImagesProperty))]
        public BasedOnReference ItemImages { get { return ItemImagesProperty.Instance.GetValue(this.Attributes); } set { ItemImagesProperty.Instance.SetValue(this.Attributes, value); } }

        [NodePropertyDefinition(Definition = typeof(ItemDetailsProperty))]
        public BasedOnReference ItemDetails { get { return ItemDetailsProperty.Instance.GetValue(this.Attributes); } set { ItemDetailsProperty.Instance.SetValue(this.Attributes, value); } }

        [NodePropertyDefinition(Definition = typeof(ItemTrailingTextProperty))]
        public BasedOnReference ItemTrailingText { get { return ItemTrailingTextProperty.Instance.GetValue(this.Attributes); } set { ItemTrailingTextProperty.Instance.SetValue(this.Attributes, value); } }

        [NodePropertyDefinition(Definition = typeof(ItemCategoryProperty))]
        public BasedOnReference ItemCategory { get { return ItemCategoryProperty.Instance.GetValue(this.Attributes); } set { ItemCategoryProperty.Instance.SetValue(this.Attributes, value); } }

        /// <summary>
        /// Names of fields in the data provider's output SDT, matched against the SDT root items
        /// ignoring case. Values and descriptions are required; images, details and trailing text
        /// are optional.
        /// </summary>
        public string DataProviderItemValues { get { return DataProviderItemValuesProperty.Instance.GetValue(this.Attributes); } set { DataProviderItemValuesProperty.Instance.SetValue(this.Attributes, value); } }

        [NodePropertyDefinition(Definition = typeof(DataProviderItemDescriptionsProperty))]
        public string DataProviderItemDescriptions { get { return DataProviderItemDescriptionsProperty.Instance.GetValue(this.Attributes); } set { DataProviderItemDescriptionsProperty.Instance.SetValue(this.Attributes, value); } }

        [NodePropertyDefinition(Definition = typeof(DataproviderItemImagesProperty))]
        public string DataProviderItemImages { get { return DataproviderItemImagesProperty.Instance.GetValue(this.Attributes); } set { DataproviderItemImagesProperty.Instance.SetValue(this.Attributes, value); } }

        [NodePropertyDefinition(Definition = typeof(DataproviderItemDetailsProperty))]
        public string DataProviderItemDetails { get { return DataproviderItemDetailsProperty.Instance.GetValue(this.Attributes); } set { DataproviderItemDetailsProperty.Instance.SetValue(this.Attributes, value); } }

        [NodePropertyDefinition(Definition = typeof(DataproviderItemTrailingTextProperty))]
        public string DataProviderItemTrailingText { get { return DataproviderItemTrailingTextProperty.Instance.GetValue(this.Attributes); } set { DataproviderItemTrailingTextProperty.Instance.SetValue(this.Attributes, value); } }



        public bool SortDescriptions { get { return SortDescriptionsProperty.Instance.GetValue(this.Attributes); } set { SortDescriptionsProperty.Instance.SetValue(this.Attributes, value); } }

        public FilterOperator_Enum FilterOperator { get { return FilterOperatorProperty.Instance.GetValue(this.Attributes); } set { FilterOperatorProperty.Instance.SetValue(this.Attributes, value); } }

        public bool CaseSensitive { get { return CaseSensitiveProperty.Instance.GetValue(this.Attributes); } set { CaseSensitiveProperty.Instance.SetValue(this.Attributes, value); } }

        public int SuggestMaxItems { get { return SuggestMaxItemsProperty.Instance.GetValue(this.Attributes); } set { SuggestMaxItemsProperty.Instance.SetValue(this.Attributes, value); } }

        public bool EmptyItem { get { return EmptyItemProperty.Instance.GetValue(this.Attributes); } set { EmptyItemProperty.Instance.SetValue(this.Attributes, value); } }

        public string EmptyItemText { get { return EmptyItemTextProperty.Instance.GetValue(this.Attributes); } set { EmptyItemTextProperty.Instance.SetValue(this.Attributes, value); } }

        [NodePropertyDefinition(Definition = typeof(ControlTitleProperty))]
        public string ControlTitle { get { return ControlTitleProperty.Instance.GetValue(this.Attributes); } set { ControlTitleProperty.Instance.SetValue(this.Attributes, value); } }

        [NodePropertyDefinition(Definition = typeof(SwitchCheckedValueProperty))]
        public string SwitchCheckedValue { get { return SwitchCheckedValueProperty.Instance.GetValue(this.Attributes); } set { SwitchCheckedValueProperty.Instance.SetValue(this.Attributes, value); } }

        [NodePropertyDefinition(Definition = typeof(SwitchUncheckedValueProperty))]
        public string SwitchUncheckedValue { get { return SwitchUncheckedValueProperty.Instance.GetValue(this.Attributes); } set { SwitchUncheckedValueProperty.Instance.SetValue(this.Attributes, value); } }

        [NodePropertyDefinition(Definition = typeof(CheckedValueProperty))]
        public string CheckedValue { get { return CheckedValueProperty.Instance.GetValue(this.Attributes); } set { CheckedValueProperty.Instance.SetValue(this.Attributes, value); } }

        [NodePropertyDefinition(Definition = typeof(UncheckValueProperty))]
        public string UncheckValue { get { return UncheckValueProperty.Instance.GetValue(this.Attributes); } set { UncheckValueProperty.Instance.SetValue(this.Attributes, value); } }

        [NodePropertyDefinition(Definition = typeof(RadioDirectionProperty))]
        public RadioDirection_Enum RadioDirection { get { return RadioDirectionProperty.Instance.GetValue(this.Attributes); } set { RadioDirectionProperty.Instance.SetValue(this.Attributes, value); } }

        public ConditionType Conditions { get { return ConditionsProperty.Instance.GetValue(this.Attributes); } set { ConditionsProperty.Instance.SetValue(this.Attributes, value); } }

        [NodePropertyDefinition(Definition = typeof(InstantiatedAttributesProperty))]
        public ParseAttributesList InstantiatedAttributes { get { return InstantiatedAttributesProperty.Instance.GetValue(this.Attributes); } set { InstantiatedAttributesProperty.Instance.SetValue(this.Attributes, value); } }

        public CT_GXTXVAL_type Values { get { return ControlInfoValuesProperty.Instance.GetValue(this.Attributes); } set { ControlInfoValuesProperty.Instance.SetValue(this.Attributes, value); } }


        //Numeric control props
        public string NumericControlTypeMinValue { get { return NumericControlTypeMinProperty.Instance.GetValue(this.Attributes); } set { NumericControlTypeMinProperty.Instance.SetValue(this.Attributes, value); } }

        /// <summary>
        /// Min, max and step are kept as strings. The Stepper rules only test them for null or
        /// empty, not whether they parse as numbers.
        /// </summary>
        public string NumericControlTypeMaxValue { get { return NumericControlTypeMaxProperty.Instance.GetValue(this.Attributes); } set { NumericControlTypeMaxProperty.Instance.SetValue(this.Attributes, value); } }

        public string NumericControlTypeStep { get { return NumericControlTypeStepProperty.Instance.GetValue(this.Attributes); } set { NumericControlTypeStepProperty.Instance.SetValue(this.Attributes, value); } }



        //Slider specific props
        [NodePropertyDefinition(Definition = typeof(NumericSliderNumberVisibleProperty))]
        public bool NumericSliderNumberVisible { get { return NumericSliderNumberVisibleProperty.Instance.GetValue(this.Attributes); } set { NumericSliderNumberVisibleProperty.Instance.SetValue(this.Attributes, value); } }

        [NodePropertyDefinition(Definition = typeof(NumericSliderNumberReadonlyProperty))]
        public bool NumericSliderNumberReadonly { get { return NumericSliderNumberReadonlyProperty.Instance.GetValue(this.Attributes); } set { NumericSliderNumberReadonlyProperty.Instance.SetValue(this.Attributes, value); } }



        //Search props
        [NodePropertyDefinition(Definition = typeof(NoResultsFoundTextProperty))]
        public string NoResultsFoundText { get { return NoResultsFoundTextProperty.Instance.GetValue(this.Attributes); } set { NoResultsFoundTextProperty.Instance.SetValue(this.Attributes, value); } }

        [NodePropertyDefinition(Definition = typeof(IncludeSearchProperty))]
        public bool IncludeSearch { get { return IncludeSearchProperty.Instance.GetValue(this.Attributes); } set { IncludeSearchProperty.Instance.SetValue(this.Attributes, value); } }

        [NodePropertyDefinition(Definition = typeof(SearchFieldInviteMessageProperty))]
        public string SearchFieldInviteMessage { get { return SearchFieldInviteMessageProperty.Instance.GetValue(this.Attributes); } set { SearchFieldInviteMessageProperty.Instance.SetValue(this.Attributes, value); } }


        //Cbm specific props
        public bool EnableAddItem { get { return EnableAddItemProperty.Instance.GetValue(this.Attributes); } set { EnableAddItemProperty.Instance.SetValue(this.Attributes, value); } }

        public string AddItemCaption { get { return AddItemCaptionProperty.Instance.GetValue(this.Attributes); } set { AddItemCaptionProperty.Instance.SetValue(this.Attributes, value); } }

        /// <summary>
        /// Component used to add a new item. It must be set whenever the effective add-item value
        /// is true for a dynamic combo, multiple check boxes or suggest control.
        /// </summary>
        public KBObjectReference NewItemComponent { get { return NewItemComponentProperty.Instance.GetValue(this.Attributes); } set { NewItemComponentProperty.Instance.SetValue(this.Attributes, value); } }

        public ObjectParametersType NewItemParameters { get { return NewItemComponentParametersProperty.Instance.GetValue(this.Attributes); } set { NewItemComponentParametersProperty.Instance.SetValue(this.Attributes, value); } }

        public bool ShowSelectionAsTags { get { return ShowSelectionAsTagsProperty.Instance.GetValue(this.Attributes); } set { ShowSelectionAsTagsProperty.Instance.SetValue(this.Attributes, value); } }

        public int HeaderMaxVisibleItems { get { return HeaderMaxVisibleItemsProperty.Instance.GetValue(this.Attributes); } set { HeaderMaxVisibleItemsProperty.Instance.SetValue(this.Attributes, value); } }


        //Switch Specific props
        [NodePropertyDefinition(Definition = typeof(ToggleStyleProperty))]
        public ToggleStyle ToggleStyle { get { return ToggleStyleProperty.Instance.GetValue(this.Attributes); } set { ToggleStyleProperty.Instance.SetValue(this.Attributes, value); } }

        [NodePropertyDefinition(Definition = typeof(SwitchOnProperty))]
        public string SwitchOn { get { return SwitchOnProperty.Instance.GetValue(this.Attributes); } set { SwitchOnProperty.Instance.SetValue(this.Attributes, value); } }

        [NodePropertyDefinition(Definition = typeof(SwitchOffProperty))]
        public string SwitchOff { get { return SwitchOffProperty.Instance.GetValue(this.Attributes); } set { SwitchOffProperty.Instance.SetValue(this.Attributes, value); } }



        //Numeric control props
        [NodePropertyDefinition(Definition = typeof(MaskProperty))]
        public string Mask { get { return MaskProperty.Instance.GetValue(this.Attributes); } set { MaskProperty.Instance.SetValue(this.Attributes, value); } }

        [NodePropertyDefinition(Definition = typeof(IsNumericMaskProperty))]
        public bool IsNumericMask { get { return IsNumericMaskProperty.Instance.GetValue(this.Attributes); } set { IsNumericMaskProperty.Instance.SetValue(this.Attributes, value); } }

        [NodePropertyDefinition(Definition = typeof(CasingProperty))]
        public CasingValue Casing { get { return CasingProperty.Instance.GetValue(this.Attributes); } set { CasingProperty.Instance.SetValue(this.Attributes, value); } }

        [NodePropertyDefinition(Definition = typeof(OutputValueProperty))]
        public OutputValue OutputValue { get { return OutputValueProperty.Instance.GetValue(this.Attributes); } set { OutputValueProperty.Instance.SetValue(this.Attributes, value); } }

        [NodePropertyDefinition(Definition = typeof(DecimalSeparatorInputProperty))]
        public DecimalSeparatorInput DecimalSeparatorInput { get { return DecimalSeparatorInputProperty.Instance.GetValue(this.Attributes); } set { DecimalSeparatorInputProperty.Instance.SetValue(this.Attributes, value); } }


        //Image Regions Definition props
        [NodePropertyDefinition(Definition = typeof(ImageRegionsDefinitionDataproviderProperty))]
        public KBObjectReference ImageRegionsDefinitionDataprovider { get { return ImageRegionsDefinitionDataproviderProperty.Instance.GetValue(this.Attributes); } set { ImageRegionsDefinitionDataproviderProperty.Instance.SetValue(this.Attributes, value); } }

        /// <summary>
        /// The getter above uses the alias declared at the top of the file, while validation calls
        /// the Common definition's IsValidPropertyValue by full name. These parameters are not
        /// validated in this class.
        /// </summary>
        [NodePropertyDefinition(Definition = typeof(ImageRegionsDefinitionDataproviderParametersProperty))]
        public ObjectParametersType ImageRegionsDefinitionDataproviderParameters { get { return ImageRegionsDefinitionDataproviderParametersProperty.Instance.GetValue(this.Attributes); } set { ImageRegionsDefinitionDataproviderParametersProperty.Instance.SetValue(this.Attributes, value); } }


        //Color Option Picker props
        [NodePropertyDefinition(Definition = typeof(ColorOptionPickerDataproviderProperty))]
        public KBObjectReference ColorOptionPickerDataprovider { get { return ColorOptionPickerDataproviderProperty.Instance.GetValue(this.Attributes); } set { ColorOptionPickerDataproviderProperty.Instance.SetValue(this.Attributes, value); } }

        [NodePropertyDefinition(Definition = typeof(ColorOptionPickerDataproviderParametersProperty))]
        public ObjectParametersType ColorOptionPickerDataproviderParameters { get { return ColorOptionPickerDataproviderParametersProperty.Instance.GetValue(this.Attributes); } set { ColorOptionPickerDataproviderParametersProperty.Instance.SetValue(this.Attributes, value); } }


        public bool EnableClearSelectionAction { get { return EnableClearSelectionActionProperty.Instance.GetValue(this.Attributes); } set { EnableClearSelectionActionProperty.Instance.SetValue(this.Attributes, value); } }

        public string ClearSelectionActionCaption { get { return ClearSelectionActionCaptionProperty.Instance.GetValue(this.Attributes); } set { ClearSelectionActionCaptionProperty.Instance.SetValue(this.Attributes, value); } }



        /// <summary>
        /// Editability comes entirely from the parent node. A read-only variable or SDT variable is
        /// not editable, and an attribute parent is never editable.
        /// </summary>
        public bool FieldIsEditable {
            get {
                // The AttributeNode test comes first. Any parent other than the three known kinds
                // is treated as not editable.
                if (Parent is AttributeNode) return false;
                else if ((Parent as VariableNode) != null) return !(Parent as VariableNode).Readonly;
                else if (Parent is SDTVariableNode) return !(Parent as SDTVariableNode).Readonly;
                else return false;
            }
        }

        //Internal logic
        protected override bool InternalValidateData(OutputMessages output) {
            // Holds the overall result. Most failed rules add a message and clear the flag but let
            // validation continue, so one pass reports several problems. Only the empty Stepper
            // values return at once.
            bool flag = true;

            //Collection variables validations
            VariableNode parentVariable = this.Parent as VariableNode;
            // Only a collection variable parent is checked here; attribute and SDT variable
            // parents skip this rule. A control type that SupportsCollectionVariables rejects
            // produces an error naming both the variable and the control type.
            if (parentVariable != null && parentVariable.IsCollection && !Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.ControlTypeProperty.SupportsCollectionVariables(this.ControlType)) {
                output.Add(new OutputError(string.Format(Messages.VariableControlTypeNotValidForCollection, this.Parent.InternalName, this.ControlType), MessageLevel.Error, new FormDesignerPosition(this)));
                flag = false;
            }

            //Controltype specific validations
            if (this.ControlType == LanviRaControlType_Enum.Stepper) {
                // A Stepper requires the RichWeb generator. The form's root element is read as a
                // WebFormNode to get that generator, and the same lookup is repeated for the other
                // RWD-only controls below.
                if (!(this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator.Equals(WebFormGenerators_Enum.RichWeb)) {
                    output.Add(new OutputError(Messages.StepperOnlyAvailableInRWD, MessageLevel.Error, new FormDesignerPosition(this)));
                    flag = false;
                }

                // Unlike FieldIsEditable, an AttributeNode parent does not fail this check; only
                // read-only variable or SDT variable parents do.
                if ((this.Parent is VariableNode && (this.Parent as VariableNode).Readonly) || (this.Parent is SDTVariableNode && (this.Parent as SDTVariableNode).Readonly)) {
                    output.Add(new OutputError(Messages.StepperCannotBeUsedInReadonlyAttributesOrVariables, MessageLevel.Error, new FormDesignerPosition(this)));
                    flag = false;
                }

                // The stepper depends on a user control with exactly this name in the knowledge
                // base. A null lookup result means that control is absent.
                if (UserControl.Get((KBModel)this.Model, new QualifiedName("K2BT_Stepper")) == null) {
                    output.Add(new OutputError(Messages.StepperUserControlNotFoundInKB, MessageLevel.Error, new FormDesignerPosition(this)));
                    flag = false;
                }

                // Checked in the order step, min, max, and the first empty value returns false at
                // once. At most one of these three messages appears, and errors already added stay
                // in output. Example: step "1" with min and max both empty reports only the min
                // message.
                if (string.IsNullOrEmpty(this.NumericControlTypeStep)) {
                    output.Add(new OutputError(Messages.StepPropertyCannotBeEmpty, MessageLevel.Error, new FormDesignerPosition(this)));
                    return false;
                }

                if (string.IsNullOrEmpty(this.NumericControlTypeMinValue)) {
                    output.Add(new OutputError(Messages.MinValuePropertyCannotBeEmpty, MessageLevel.Error, new FormDesignerPosition(this)));
                    return false;
                }

                if (string.IsNullOrEmpty(this.NumericControlTypeMaxValue)) {
                    output.Add(new OutputError(Messages.MaxValuePropertyCannotBeEmpty, MessageLevel.Error, new FormDesignerPosition(this)));
                    return false;
                }
            }

            // Dynamic combo and multiple check boxes share one set of rules and messages: RichWeb
            // only, not inside grids, and a new-item component when add-item is effectively on.
            if (this.ControlType == LanviRaControlType_Enum.DynamicComboBox || this.ControlType == LanviRaControlType_Enum.MultipleCheckBoxes) {
                if (!(this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator.Equals(WebFormGenerators_Enum.RichWeb)) {
                    output.Add(new OutputError(Messages.DynamicComboLanviRaOnlySupportedInRWD, MessageLevel.Error, new FormDesignerPosition(this)));
                    flag = false;
                }

                // Grid columns and free-style sections give the same "inside grids" message.
                if (this.IsInsideParentType<GridColumnsNode>() || this.IsInsideParentType<FreeStyleSectionNode>()) {
                    output.Add(new OutputError(Messages.DynamicComboLanviRaNotSupportedInsideGrids, MessageLevel.Error, new FormDesignerPosition(this)));
                    flag = false;
                }

                // The effective add-item value comes from the helper, not from EnableAddItem
                // directly. When it is true, a new-item component must be chosen.
                if (ControlInfoPropertiesHelper.GetEnableAddItemEffectiveValue(this) && this.NewItemComponent == null) {
                    output.Add(new OutputError(Messages.NewItemComponentCannotBeEmpty, MessageLevel.Error, new FormDesignerPosition(this)));
                    flag = false;
                }
            }

            // Suggest repeats the dynamic combo rules with its own generator and grid messages,
            // but shares the new-item component message.
            if (this.ControlType == LanviRaControlType_Enum.Suggest) {
                if (!(this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator.Equals(WebFormGenerators_Enum.RichWeb)) {
                    output.Add(new OutputError(Messages.SuggestLanviRaOnlySupportedInRWD, MessageLevel.Error, new FormDesignerPosition(this)));
                    flag = false;
                }

                if (this.IsInsideParentType<GridColumnsNode>() || this.IsInsideParentType<FreeStyleSectionNode>()) {
                    output.Add(new OutputError(Messages.SuggestLanviRaNotSupportedInsideGrids, MessageLevel.Error, new FormDesignerPosition(this)));
                    flag = false;
                }

                if (ControlInfoPropertiesHelper.GetEnableAddItemEffectiveValue(this) && this.NewItemComponent == null) {
                    output.Add(new OutputError(Messages.NewItemComponentCannotBeEmpty, MessageLevel.Error, new FormDesignerPosition(this)));
                    flag = false;
                }
            }

            //Not allowed controls
            if (this.ControlType == LanviRaControlType_Enum.Switch) {
                // A Switch has only the generator rule.
                if (!(this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator.Equals(WebFormGenerators_Enum.RichWeb)) {
                    output.Add(new OutputError(Messages.SwitchOnlyAvailableInRWD, MessageLevel.Error, new FormDesignerPosition(this)));
                    flag = false;
                }
            }

            //Data props validations
            if (this.DataSourceFrom == ControlDataSourceFrom_Enum.DataProvider &&
                (this.ControlType == LanviRaControlType_Enum.ComboBox || this.ControlType == LanviRaControlType_Enum.ListBox
                || this.ControlType == LanviRaControlType_Enum.DynamicComboBox || this.ControlType == LanviRaControlType_Enum.MultipleCheckBoxes
                || (this.ControlType == LanviRaControlType_Enum.Edit && this.InputType == InputType_Enum.Descriptions))) {
                // Reached only when items come from a data provider and the control lists items:
                // combo box, list box, dynamic combo, multiple check boxes, or an Edit whose input
                // type is Descriptions. A missing reference ends the data checks here.
                if (this.DataProvider == null) {
                    output.Add(new OutputError(Messages.DataProviderPropertyCannotBeEmpty, MessageLevel.Error, new FormDesignerPosition(this)));
                    flag = false;
                }
                else {
                    // The reference is resolved against the form designer part's model. The result
                    // is cast to DataProvider, and a reference that does not resolve to one gives null.
                    Jalnora.Genexus.Common.Objects.DataProvider dp = this.DataProvider.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.DataProvider;
                    // The ?. operator makes sdt null when dp is null, so both failures reach the
                    // one branch below. Otherwise the provider's OutputSDT reference is resolved
                    // against the provider's own model and must resolve to an SDT.
                    Jalnora.Genexus.Common.Objects.SDT sdt = dp?.GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(dp.Model) as Jalnora.Genexus.Common.Objects.SDT;

                    if (sdt == null) {
                        // The message tells the two cases apart. A provider that did not resolve
                        // reuses the empty-property message, while a provider without a resolvable
                        // SDT is named.
                        output.Add(new OutputError(dp == null ? Messages.DataProviderPropertyCannotBeEmpty : string.Format(Messages.DataProviderOutputSDTNotFound, dp.Name), MessageLevel.Error, new FormDesignerPosition(this)));
                        flag = false;
                    }
                    else {
                        // Either source is enough to count as a collection: the provider's
                        // OutputCollection property or a collection SDT root. It is an error only
                        // when both are false, and the field checks still run afterwards.
                        if (!dp.GetPropertyValue<bool>("OutputCollection") && !sdt.SDTStructure.Root.IsCollection) {
                            output.Add(new OutputError(Messages.TheSDTReturnedByDataproviderMustBeCollection, MessageLevel.Error, new FormDesignerPosition(this)));
                            flag = false;
                        }

                        // Only dynamic combo and multiple check boxes skip the field-name checks,
                        // and only when the SDT has this exact name. Any other control type using
                        // that SDT goes through the checks below.
                        bool usesExtendedControlValues = (this.ControlType == LanviRaControlType_Enum.DynamicComboBox || this.ControlType == LanviRaControlType_Enum.MultipleCheckBoxes)
                            && sdt.Name == "K2BT_ExtendedControlValues";

                        if (!usesExtendedControlValues) {
                            // The value field is required and must match a root item name,
                            // compared ignoring case under the invariant culture.
                            string itemValue = this.DataProviderItemValues;
                            if (string.IsNullOrEmpty(itemValue)) {
                                output.Add(new OutputError(Messages.ItemValueCannotBeEmptyIfDataSourceIsDataProvider, MessageLevel.Error, new FormDesignerPosition(this)));
                                flag = false;
                            }
                            else if (!(sdt.SDTStructure.Root.Items.FirstOrDefault(i => i.Name.Equals(itemValue, StringComparison.InvariantCultureIgnoreCase)) is SDTItem)) {
                                // A name match that is not an SDTItem counts as missing, the same
                                // as no match at all.
                                output.Add(new OutputError(string.Format(Messages.FieldNotFoundInDataProvider, itemValue, dp.Name), MessageLevel.Error, new FormDesignerPosition(this)));
                                flag = false;
                            }

                            // The description field is required, must exist among the root items
                            // and must have a character type.
                            string itemDescription = this.DataProviderItemDescriptions;
                            if (string.IsNullOrEmpty(itemDescription)) {
                                output.Add(new OutputError(Messages.ItemDescriptionCannotBeEmptyIfDataSourceIsDataProvider, MessageLevel.Error, new FormDesignerPosition(this)));
                                flag = false;
                            }
                            else {
                                // FirstOrDefault takes the first name match, so if two items
                                // differ only in case, the first one decides.
                                SDTItem descriptionItem = sdt.SDTStructure.Root.Items.FirstOrDefault(i => i.Name.Equals(itemDescription, StringComparison.InvariantCultureIgnoreCase)) as SDTItem;
                                if (descriptionItem == null) {
                                    output.Add(new OutputError(string.Format(Messages.FieldNotFoundInDataProvider, itemDescription, dp.Name), MessageLevel.Error, new FormDesignerPosition(this)));
                                    flag = false;
                                }
                                else if (descriptionItem.Type != eDBType.CHARACTER && descriptionItem.Type != eDBType.VARCHAR && descriptionItem.Type != eDBType.LONGVARCHAR) {
                                    // Only CHARACTER, VARCHAR and LONGVARCHAR count as strings
                                    // here; any other eDBType on the description field lands in
                                    // this branch.
                                    output.Add(new OutputError(string.Format(Messages.DataProviderItemDescriptionMustBeString, itemDescription), MessageLevel.Error, new FormDesignerPosition(this)));
                                    flag = false;
                                }
                            }

                            // These three fields are optional, and the helper accepts an empty
                            // name. The call is on the left of &, so it always runs and adds its
                            // own message, and flag stays false once any earlier check has failed.
                            flag = ValidateThatSDTFieldExists(output, dp, sdt, this.DataProviderItemImages) & flag;
                            flag = ValidateThatSDTFieldExists(output, dp, sdt, this.DataProviderItemDetails) & flag;
                            flag = ValidateThatSDTFieldExists(output, dp, sdt, this.DataProviderItemTrailingText) & flag;
                        }
                    }
                }
            }

            // The image region selector needs RichWeb and a valid regions-definition data
            // provider. Both are checked even if the first one fails.
            if (this.ControlType == LanviRaControlType_Enum.ImageRegionSelector) {
                if (!(this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator.Equals(WebFormGenerators_Enum.RichWeb)) {
                    output.Add(new OutputError(Messages.ImageRegionSelectorCanInlyBeUsedInRWD, MessageLevel.Error, new FormDesignerPosition(this)));
                    flag = false;
                }

                // The Common definition checks the reference and adds its own messages. With the
                // call on the left of &&, it still runs after earlier failures.
                flag = Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.ImageRegionsDefinitionDataproviderProperty.IsValidPropertyValue((KBModel)this.Model, this.ImageRegionsDefinitionDataprovider, output, new FormDesignerPosition(this)) && flag;
            }

            // True only if no rule above cleared the flag.
            return flag;
        }

        /// <summary>
        /// Checks one optional SDT field name against the provider's output SDT. It returns true
        /// when the name is empty or found, and adds an error naming the field and provider
        /// otherwise.
        /// </summary>
        private bool ValidateThatSDTFieldExists(OutputMessages output, Jalnora.Genexus.Common.Objects.DataProvider dp, Jalnora.Genexus.Common.Objects.SDT dataProviderSDT, string fieldName) {
            // A null or empty name means the field was left unset, which is allowed.
            if (string.IsNullOrEmpty(fieldName)) return true;
            // Uses the same case-insensitive, SDTItem-only match as the value and description
            // checks.
            if (dataProviderSDT.SDTStructure.Root.Items.FirstOrDefault(i => i.Name.Equals(fieldName, StringComparison.InvariantCultureIgnoreCase)) is Jalnora.Genexus.Common.Parts.SDT.SDTItem) return true;
            else output.Add(new OutputError(string.Format(Messages.FieldNotFoundInDataProvider, fieldName, dp.Name), MessageLevel.Error, new FormDesignerPosition(this)));

            return false;
        }

        /// <summary>
        /// Returns the type information of the field this control belongs to, taken from the parent
        /// node. The parent kind decides the outcome: variable, attribute or SDT variable.
        /// </summary>
        public ITypedObject GetTypedObject() {
            if (Parent as VariableNode != null)
                return (Parent as VariableNode).TypeInfo;

            // An attribute parent with no resolved Attribute gives null rather than an exception,
            // so callers must handle a null result.
            if (Parent is AttributeNode)
                if ((Parent as AttributeNode).Attribute != null) return (Parent as AttributeNode).TypeInfo;
                else return null;

            if (Parent is SDTVariableNode)
                return (Parent as SDTVariableNode).TypeInfo;

            // Any other parent kind has no type to offer and raises a designer exception.
            throw new Jalnora.SELDAZO.WebPanelBuilderGen.Exception.WebPanelDesignerException(Messages.PELRETECUnableToGetTypeInformationControlInfo);
        }

        /// <summary>
        /// Add-item applies only to dynamic combo, suggest and multiple check boxes. For those it
        /// gives the same effective value the validation rules use; for every other control type it
        /// is false.
        /// </summary>
        public bool HasAddItemEnabled() {
            if (this.ControlType == LanviRaControlType_Enum.DynamicComboBox || this.ControlType == LanviRaControlType_Enum.Suggest || this.ControlType == LanviRaControlType_Enum.MultipleCheckBoxes)
                return ControlInfoPropertiesHelper.GetEnableAddItemEffectiveValue(this);
            else return false;
        }

        //Help pages
        public override int GetHelpPageId() {
            return 20028; //ControlInfo help
        }
        /// <summary>
        /// Exposes the node's model through the interface as a KBModel. The cast throws if the
        /// model is of another type.
        /// </summary>
        Jalnora.Architecture.Common.Objects.KBModel IControlInfoProperties.Model => (Jalnora.Architecture.Common.Objects.KBModel)Model;
    }
}
